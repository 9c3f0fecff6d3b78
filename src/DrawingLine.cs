/*
 * Renders a freehand stroke through a LineRenderer. AddPoint keeps raw points spaced at least
 * offsetBetweenPoints apart. By default it rebuilds the rendered line from a Bezier interpolation
 * of all of them, placing two cap dots at its ends and turning them along the stroke. Setters
 * update both the fields and the renderer. Init, run from Start, applies the material, widths and
 * colour and, in play mode, creates the dots. With createPaintLines, extra PaintLine objects are
 * spawned from the stroke at most every 0.15 seconds.
 */
using UnityEngine;
using System.Collections.Generic;
using ZenmeNia;

[DisallowMultipleComponent]
[ExecuteInEditMode]
public class DrawingLine : MonoBehaviour
{
	public Material material;
	public Color color = Color.blue;
	public float startWidth = .2f;
	public float endWidth = .2f;

	public LineRenderer lineRenderer;

	//Prefab for the paint line that will be created when dragging the pen
	public GameObject paintLinePrefab;

	public GameObject DotPrefab;	//Prefab for the dot/end of the line
	public Sprite dotSprite;

	[Range(-20.0f, 20.0f)]
	public float pointZPosition;
	public int sortingLayerId;
	public int sortingOrder;
	public float dotWidthFactor = .42f;
	public float dotHeightFactor = .42f;
	public float offsetBetweenPoints = .05f;
	public bool createDots = true;
	public bool createPaintLines;
	public bool useBezier = true;

	List<Vector3> points = new List<Vector3>();
	List<Transform> dots = new List<Transform>();
	private float previousTime;

	void Start()
	{
		previousTime = Time.time;
		Init();
	}

	public void Init()
	{
		if (material == null)
		{
			material = new Material(Shader.Find("Sprites/Default"));
		}

		points = new List<Vector3>();
		lineRenderer = GetComponent<LineRenderer>();

		if (lineRenderer != null)
		{
			lineRenderer.material = material;
			lineRenderer.SetWidth(startWidth, endWidth);
		}

		SetColor(color);

		// Edit mode creates no dots; dots[0] becomes the start cap and dots[1] the end cap used by
		// SetLinePoints.
		if (Application.isPlaying)
			if (DotPrefab != null)
			{
				dots.Add(CreateDot(transform));
				dots.Add(CreateDot(transform));
			}
	}

	//Add point to the line renderer
	public void AddPoint(Vector3 point)
	{
		if (lineRenderer != null)
		{
			// Every point gets the same z, overriding the caller's.
			point.z = pointZPosition;

			//check if the offset between the last point and the new one is bigger than the setted offset
			if (points.Count > 1 && Vector3.Distance(point, points[points.Count - 1]) < offsetBetweenPoints)
				return;

			points.Add(point);

			if (createPaintLines && Time.time - previousTime >= .15f)
			{
				previousTime = Time.time;
				CreatePaintLine(point);
			}

			// Without Bezier the renderer grows by one vertex; with it, BezierInterpolate then
			// replaces every vertex.
			lineRenderer.SetVertexCount(points.Count);
			lineRenderer.SetPosition(points.Count - 1, point);

			if (useBezier)
				BezierInterpolate();
		}
	}

	public void SetMaterial(Material material)
	{
		this.material = material;
		if (lineRenderer != null)
		{
			lineRenderer.material = this.material;
		}
	}

	public void SetWidth(float startWidth, float endWidth)
	{
		if (lineRenderer != null)
		{
			lineRenderer.SetWidth(startWidth, endWidth);
		}
		this.startWidth = startWidth;
		this.endWidth = endWidth;
	}

	/// <summary>
	/// Dot sprite, scale, colour and sorting are copied only in CreateDot, so this,
	/// SetDotScaleFactors and SetColor leave existing dots unchanged.
	/// </summary>
	public void SetDotSprite(Sprite dotSprite)
	{
		this.dotSprite = dotSprite;
	}

	public void SetDotScaleFactors(Vector2 dotScaleFactor)
	{
		this.dotWidthFactor = dotScaleFactor.x;
		this.dotHeightFactor = dotScaleFactor.y;
	}

	public void SetColor(Color value)
	{
		if (lineRenderer != null)
		{
			lineRenderer.SetColors(value, value);
		}
		color = value;
	}

	public void SetSortLayerID(int layerId)
	{
		this.sortingLayerId = layerId;
		if (lineRenderer != null)
			lineRenderer.sortingLayerID = layerId;
	}

	public void SetSortingOrder(int sortingOrder)
	{
		if (lineRenderer != null)
			lineRenderer.sortingOrder = sortingOrder;

		this.sortingOrder = sortingOrder;
	}

	private Transform CreateDot(Transform parent)
	{
		var dotSR = TallenorLoad.Instantiate<SpriteRenderer>(DotPrefab, transform);

		dotSR.name = "Dot";
		dotSR.transform.SetSelfAndChildLayer(transform.gameObject.layer);

		// E.g. width 0.2 with factor 0.42 gives 0.084 in both axes.
		dotSR.transform.localScale = new Vector3(startWidth * dotWidthFactor, endWidth * dotHeightFactor, 1);
		dotSR.sprite = dotSprite;
		dotSR.color = color;
		dotSR.sortingLayerID = sortingLayerId;
		dotSR.sortingOrder = sortingOrder;
		// Stays hidden until SetLinePoints positions it at a line end.
		dotSR.enabled = false;
		return dotSR.transform;
	}

	//Apply a Bezier interpolation
	public void BezierInterpolate()
	{
		var path = new BezierPath();
		// All raw points are passed on every call.
		path.Interpolate(points, .3f);
		var drawingPoints = path.GetDrawingPoints2();
		SetLinePoints(drawingPoints);
	}

	//Update line renderer
	private void SetLinePoints(List<Vector3> drawingPoints)
	{
		lineRenderer.SetVertexCount(drawingPoints.Count);
		for (int i = 0; i < drawingPoints.Count; i++)
		{
			// Relies on the two dots from Init whenever createDots is true.
			if (createDots)
			{
				if (i == 0)
				{
					dots[0].localPosition = drawingPoints[i];
					if (drawingPoints.Count > 1)
						SetDotLookAt(dots[0], drawingPoints[1]);
					dots[0].GetComponent<SpriteRenderer>().enabled = true;
				}
				else if (i == drawingPoints.Count - 1)
				{
					dots[1].localPosition = drawingPoints[i];
					if (drawingPoints.Count - 2 >= 0)
						SetDotLookAt(dots[1], drawingPoints[drawingPoints.Count - 2]);
					dots[1].GetComponent<SpriteRenderer>().enabled = true;
				}
			}
			lineRenderer.SetPosition(i, drawingPoints[i]);
		}
	}

	//rotate dot
	void SetDotLookAt(Transform dot, Vector3 point)
	{
		if (dot == null)
			return;

		Vector2 direction = dot.transform.localPosition - point;
		// direction points from the target to the dot; e.g. dot (1, 0) and target (0, 0) give
		// Atan2(1, 0) = 90 degrees, plus 90, so z = 180.
		dot.localEulerAngles = new Vector3(0, 0, Mathf.Atan2(direction.x, -direction.y) * Mathf.Rad2Deg + 90);
	}

	void CreatePaintLine(Vector3 position)
	{
		if (paintLinePrefab == null)
			return;
		
		var go = Instantiate(paintLinePrefab, Vector3.zero, Quaternion.identity) as GameObject;
		go.name = "PaintLine";
		go.transform.SetParent(transform);
		var paintLine = go.GetComponent<PaintLine>();

		if (paintLine == null)
			return;

		paintLine.lineRenderer.material = material;
		paintLine.lineRenderer.SetColors(color, color);
		paintLine.lineRenderer.sortingOrder = sortingOrder;
		paintLine.CreateTheDot(DotPrefab, color, sortingOrder);
		Vector3 secondPoint = position;
		// The second point drops 0.2 to 1.3 units below the stroke point.
		secondPoint.y -= Random.Range(.2f, 1.3f);

		// Widths are random fractions of startWidth, 20 to 70 percent at the start and 10 to 40 at
		// the end; one random speed drives both lerps.
		paintLine.SetWidthDetails(Random.Range(startWidth * .2f, startWidth * .7f), Random.Range(startWidth * .1f, startWidth * .4f));
		float moveAndWidthLerpSpeed = Random.Range(.1f, 6);
		paintLine.SetMoveLerpSpeed(moveAndWidthLerpSpeed);
		paintLine.SetWidthLerpSpeed(moveAndWidthLerpSpeed);
		paintLine.SetPointsDetails(position, secondPoint);

		paintLine.Begin();
	}

	public int GetPointsCount()
	{
		// Counts raw points, not the interpolated ones in the renderer.
		return points.Count;
	}
}
