// Stand-in for the drawing asset's BezierPath (outside code, stubs/Plugins): smooths a stroke with cubic Bezier segments through its points.
using System.Collections.Generic;
using UnityEngine;

public class BezierPath
{
    const int StepsPerSegment = 8;
    readonly List<Vector3> points = new List<Vector3>();
    readonly List<Vector3> tangents = new List<Vector3>();
    float scale;

    // Each point gets a unit tangent along its neighbours; control points sit at scale x segment length along it.
    public void Interpolate(List<Vector3> segmentPoints, float scale)
    {
        this.scale = scale;
        points.Clear();
        tangents.Clear();
        points.AddRange(segmentPoints);
        int n = points.Count;
        for (int i = 0; i < n && n > 1; i++)
        {
            Vector3 prev = points[i > 0 ? i - 1 : i];
            Vector3 next = points[i < n - 1 ? i + 1 : i];
            tangents.Add((next - prev).normalized);
        }
    }

    public List<Vector3> GetDrawingPoints2()
    {
        var result = new List<Vector3>();
        if (points.Count < 2)
        {
            result.AddRange(points);
            return result;
        }
        for (int i = 0; i < points.Count - 1; i++)
        {
            Vector3 a = points[i], d = points[i + 1];
            float len = (d - a).magnitude * scale;
            Vector3 b = a + tangents[i] * len, c = d - tangents[i + 1] * len;
            for (int s = 0; s < StepsPerSegment; s++)
            {
                float t = s / (float)StepsPerSegment, u = 1f - t;
                result.Add(a * (u * u * u) + b * (3f * u * u * t) + c * (3f * u * t * t) + d * (t * t * t));
            }
        }
        result.Add(points[points.Count - 1]);
        return result;
    }
}
