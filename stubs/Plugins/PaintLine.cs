// Stand-in for the drawing asset's PaintLine drip component (outside code, stubs/Plugins): inert.
using UnityEngine;

public class PaintLine : MonoBehaviour
{
    public LineRenderer lineRenderer;

    void Awake()
    {
        if (lineRenderer == null)
            lineRenderer = GetComponent<LineRenderer>();
    }

    public void CreateTheDot(GameObject dotPrefab, Color color, int sortingOrder)
    {
    }

    public void SetWidthDetails(float startWidth, float endWidth)
    {
    }

    public void SetMoveLerpSpeed(float speed)
    {
    }

    public void SetWidthLerpSpeed(float speed)
    {
    }

    public void SetPointsDetails(Vector3 startPoint, Vector3 endPoint)
    {
    }

    public void Begin()
    {
    }
}
