/*
 * Draws one stroke as a LineRenderer plus two sprite dots marking its first and last points.
 * Points arrive through AddPoint or SetPoints, pass a z correction and a minimum-spacing filter in
 * AddPointData, and are kept in _points. UpdateLinePoint then rewrites every renderer position,
 * either from a Bezier curve fitted through the stored points or from the points themselves, and
 * moves the dots. Init is idempotent and is called from Start and from every entry point, so the
 * line can be fed, coloured and sized right after instantiation, before Start has run.
 */
using System;
using System.Collections.Generic;
using ZenmeNia;
using UnityEngine;

namespace Game.DIY
{
	public class DIYCanvasLine : MonoBehaviour
	{
		#region Data
		private List<Vector3> _points;
		
		[SerializeField]
		private float _pointPosZ;
		private bool _isInited;
		#endregion

		
		#region Line
		[SerializeField]
		private float _pointSpacingMin = 0.05f;
		[SerializeField]
		private bool _correctPosZ = true;
		[SerializeField]
		private bool _useBezier = true;
		private LineRenderer _lineRenderer;
		
		[SerializeField]
		private Color _lineColor = Color.white;
		[SerializeField]
		private float _lineWidth = 0.05f;
		public Color LineColor
		{
			get
			{
				return _lineColor;
			}
			set
			{
				_lineColor = value;
				// The setter pushes the change to the renderer and dots at once, which also
				// triggers Init.
				UpdateColor();
			}
		}
		public float LineWidth
		{
			get
			{
				return _lineWidth;
			}
			set
			{
				_lineWidth = value;
				UpdateWidth();
			}
		}
		
		private void Init()
		{
			if (_isInited)
			{
				return;
			}
			
			_points			= new List<Vector3>();
			_lineRenderer	= this.GetComponent<LineRenderer>();
			InitDots();
			_isInited		= true;
		}
		
		private void Start()
		{
			Init();
			UpdateColor();
			UpdateWidth();
		}
		
		public bool AddPoint(Vector3 point)
		{
			Init();

			// Without a LineRenderer on this object, nothing is stored or drawn and the call
			// reports failure.
			if (_lineRenderer == null)
			{
				return false;
			}

			if (!AddPointData(point))
			{
				return false;
			}

			UpdateLinePoint();
			return true;
		}
		
		private bool AddPointData(Vector3 point)
		{			
			if (_correctPosZ)
			{
				// With correction on, every point is flattened onto the same depth whatever z the
				// caller passed.
				point.z = _pointPosZ;
			}

			// The distance test runs only from the third point on, so the first two points are
			// always kept. After that, a point closer than _pointSpacingMin to the last kept one
			// is dropped; with 0.05, a step of 0.03 (0.0009 < 0.0025 squared) is rejected.
			if (_points.Count > 1)
			{
				if ((point - _points[_points.Count - 1]).sqrMagnitude < _pointSpacingMin * _pointSpacingMin)
				{
					return false;
				}
			}
			
			_points.Add(point);
			return true;
		}

		private void UpdateLinePoint()
		{
			// With no points, the renderer is left with a single position at the origin rather
			// than none.
			if (_points.Count <= 0)
			{
				_lineRenderer.positionCount = 1;
				_lineRenderer.SetPosition(0, Vector3.zero);
			}
			else if (_useBezier && _points.Count > 1)
			{
				BezierInterpolate();
			}
			else
			{
				// Every position is written from the stored points.
				this.SetLinePoints(_points);
			}
			
			UpdateDotPosition();
		}
		
		/// <summary>
		/// The stored points are replaced, not appended to. Each point still goes through the
		/// spacing filter, and the passed list must not be null.
		/// </summary>
		public void SetPoints(List<Vector3> points)
		{
			Init();

			if (_lineRenderer == null)
			{
				return;
			}

			if (_points != null)
			{
				_points.Clear();
			}

			foreach(var point in points)
			{
				this.AddPointData(point);
			}

			UpdateLinePoint();
		}
		#endregion
		
		
		#region Bezier
		private void BezierInterpolate()
		{
			// The curve is rebuilt from every stored point on each call, so each added point
			// redraws the whole stroke.
			var path = new BezierPath();
			path.Interpolate(_points, 0.3f);
			var drawPoints = path.GetDrawingPoints2();
			this.SetLinePoints(drawPoints);
		}

		private void SetLinePoints(List<Vector3> drawingPoints)
		{
			_lineRenderer.positionCount = drawingPoints.Count;
			for (int i = 0; i < drawingPoints.Count; i++)
			{
				_lineRenderer.SetPosition(i, drawingPoints[i]);
			}
		}
		#endregion
		
		
		#region Render
		private void UpdateColor()
		{
			Init();
			if (_lineRenderer == null)
			{
				return;
			}
			_lineRenderer.startColor = _lineColor;
			_lineRenderer.endColor = _lineColor;
			this.UpdateDotColor();
		}
		
		private void UpdateWidth()
		{
			Init();
			if (_lineRenderer == null)
			{
				return;
			}
			_lineRenderer.startWidth = _lineWidth;
			_lineRenderer.endWidth = _lineWidth;
			this.UpdateDotSize();
		}

		/// <summary>
		/// Reads _lineRenderer without calling Init, so Start or a point or style call must have
		/// run first.
		/// </summary>
		public void SetTiles(Vector2 offset, Vector2 scale)
		{
			var mat = _lineRenderer.material;
			mat.mainTextureOffset = offset;
			mat.mainTextureScale = scale;
		}
		#endregion
		
		
		#region Dots
		[SerializeField]
		private SpriteRenderer _dotPrefab;
		[SerializeField]
		private float _dotSizeFactor = 1f;
		private SpriteRenderer _startDot;
		private SpriteRenderer _endDot;
		
		private void InitDots()
		{
			if (_dotPrefab == null)
			{
				return;
			}

			// No dot prefab means no dots; every dot method then returns early.
			_startDot = TallenorLoad.Instantiate<SpriteRenderer>(_dotPrefab.gameObject, this.transform, TallenorLoad.TransStayOption.Local);
			_startDot.transform.SetSelfAndChildLayer(this.gameObject.layer);
			_startDot.name = "dot_start";
			_startDot.color = _lineColor;
			_startDot.enabled = false;
			
			// The end dot is cloned from the configured start dot, so it shares its layer, colour
			// and hidden state.
			_endDot = TallenorLoad.Instantiate<SpriteRenderer>(_startDot.gameObject, this.transform, TallenorLoad.TransStayOption.Local);
			_endDot.name = "dot_end";
			_endDot.enabled = false;
			
			this.UpdateDotColor();
			this.UpdateDotSize();
		}
		
		private void UpdateDotSize()
		{
			if (_startDot == null || _endDot == null)
			{
				return;
			}
			// Dots scale with the line width; width 0.05 and factor 1 give a 0.05 dot.
			_startDot.transform.localScale = new Vector3(_lineWidth * _dotSizeFactor, _lineWidth * _dotSizeFactor, 1);
			_endDot.transform.localScale = _startDot.transform.localScale;
		}
		private void UpdateDotColor()
		{
			if (_startDot == null || _endDot == null)
			{
				return;
			}
			_startDot.color = _lineColor;
			_endDot.color = _lineColor;
		}

		private void UpdateDotPosition()
		{
			if (_startDot == null || _endDot == null)
			{
				return;
			}
			// The start dot shows once there is one point, but the end dot only from two, so a
			// one-point stroke shows a single dot.
			if (_points.Count > 0)
			{
				_startDot.transform.localPosition = _points[0];
				_startDot.enabled = true;
			}
			else
			{
				_startDot.enabled = false;
			}

			if (_points.Count > 1)
			{
				_endDot.transform.localPosition = _points[_points.Count - 1];
				_endDot.enabled = true;
			}
			else
			{
				_endDot.enabled = false;
			}
		}
		#endregion
	}
}
