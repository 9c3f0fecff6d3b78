/*
 * Turns drag gestures into strokes on DIY canvases. A drag that starts over a canvas (found by
 * HitMesh, which yields the canvas and a UV) creates a DIYCanvasLine inside that canvas's item
 * container. Each update adds the UV point both to the line and to a parallel list, and leaving
 * the canvas or moving onto another one ends the stroke. When a stroke ends, the brush visual and
 * sound stop and a tick with the canvas id, colour, width, raw points, target angle and duration
 * is dispatched for video recording.
 */
using ZenmeNia;
using Game.DIY.Video;
using TabTale;
using UnityEngine;
using Logic.Popups;

namespace Game.DIY
{
	public class DIYCanvasMeshLinePainter : DIYCanvasMeshPainter
	{
		#region Child
		[SerializeField]
		private DIYCanvasLine _linePrefab;
		private DIYCanvasLine _currLine;
		private DIYCanvas _currLineInCanvas;
		private System.Collections.Generic.List<Vector3> _currLinePoints;
		private bool _isStartOnTraget;
		#endregion
		
		
		#region Event
		protected override void AddListeners()
		{
			base.AddListeners();
			TouchPriorityControl.EnableGesture<DragGesture>(TallenorGestureType.Drag, OnDrag);
		}
		
		protected override void RemoveListeners()
		{
			TouchPriorityControl.DisableGesture<DragGesture>(TallenorGestureType.Drag, OnDrag);
			base.RemoveListeners();
		}
		#endregion
		
		
		#region Line
		[SerializeField]
		private float _lineWidth = 5f;
		
		private void PutInLine(Vector2 uv, DIYCanvas canvas) 
		{
			// The line is created under this object and then reparented into the canvas by
			// PutInItem; if the canvas is full it is destroyed and no stroke starts.
			_currLine = TallenorLoad.Instantiate<DIYCanvasLine>(_linePrefab.gameObject, this.transform, TallenorLoad.TransStayOption.Non);
			// UV zero puts the line's origin at the canvas's lower-left corner, so AddLinePoint's
			// uv * CanvasSize lands in place. For example, uv (0.5, 0.5) at size 256 becomes (128,
			// 128) from a corner at (-128, -128), which is the centre.
			if (!canvas.PutInItem(_currLine.gameObject, Vector3.zero))
			{
				Destroy(_currLine.gameObject);
				_currLine = null;
				return;
			}
			_currLine.LineColor = this.PaintColor;
			_currLine.LineWidth = _lineWidth;
			
			_currLineInCanvas = canvas;
			_currLinePoints = new System.Collections.Generic.List<Vector3>();
			
			AddLinePoint(uv, canvas);
			if (this.OnItemAdded != null) { this.OnItemAdded.Invoke(string.Empty); }
		}
		#endregion
		
		
		#region Events
		[Inject]
		public TallenorTouchPriorityControl TouchPriorityControl { get; set; }

		private void OnDrag(DragGesture gesture)
		{
			switch (gesture.Phase)
			{
				case ContinuousGesturePhase.Started:
					// Remembers whether the drag began on a canvas; LineMove follows only such
					// drags.
					_isStartOnTraget = this.LineStart(gesture.Position);
					break;

				case ContinuousGesturePhase.Updated:
					this.LineMove(gesture.Position);
					break;
				
				case ContinuousGesturePhase.Ended:
					this.LineEnd();
					_isStartOnTraget = false;
					break;
			}
		}
		
		private bool LineStart(Vector2 screenPos)
		{
			var hitMesh = this.HitMesh(screenPos);
			if (hitMesh == null)
			{
				return false;
			}
			
			PutInLine(hitMesh.Second, hitMesh.First);
			if (_currLine == null)
			{
				return false;
			}
			this.PrepareBrush(screenPos);
			this.StartVideoTick();
			return true;
		}
		
		private void LineMove(Vector2 screenPos)
		{
			if (!_isStartOnTraget)
			{
				return;
			}
			
			// After the finger left the canvas the line was ended, so while the drag continues,
			// the next hit on any canvas starts a new stroke.
			if (_currLine == null)
			{
				this.LineStart(screenPos);
				return;
			}

			var hitMesh = this.HitMesh(screenPos);
			// Crossing onto a different canvas ends the stroke instead of continuing it there.
			if (hitMesh == null || hitMesh.First != _currLineInCanvas)
			{
				this.LineEnd();
				return;
			}
			
			AddLinePoint(hitMesh.Second, hitMesh.First);
			this.MoveBrush(screenPos);
		}
		
		private void LineEnd()
		{
			if (_currLine == null)
			{
				return;
			}

			this.EndBrush();
			
			// The commit must run before _currLine and _currLinePoints are cleared, because it
			// reads both.
			this.EndVideoTick();
			this.CommitVideoTickData();

			_currLine = null;
			_currLinePoints = null;
		}
		
		private void AddLinePoint(Vector2 uv, DIYCanvas canvas)
		{
			Vector3 point = uv * canvas.CanvasSize;
			_currLine.AddPoint(point);
			// The recorded list keeps every point, including those the line's spacing filter
			// dropped.
			_currLinePoints.Add(point);
		}
		#endregion
		
		
		#region Record
		[Inject]
		public DIYVideoRecordPaintTickSignal RecordPaintTickSignal { get; set; }
		
		private bool _isVideoTicking;
		private float _videoTickStartTime;

		private void StartVideoTick()
		{
			// A second start while ticking keeps the earlier start time.
			if (_isVideoTicking)
			{
				return;
			}
			_isVideoTicking = true;
			_videoTickStartTime = Time.time;
		}
		private void EndVideoTick()
		{
			_isVideoTicking = false;
		}

		private void CommitVideoTickData()
		{
			if (_currLine == null)
			{
				return;
			}

			// The point list is handed over as is; LineEnd then drops its reference and the next
			// stroke builds a new list. Duration is the seconds since StartVideoTick.
			var tickData = new DIYVideoPaintTickData
			{
				CanvasId	= _currLineInCanvas.Id,
				LineColor	= _currLine.LineColor,
				LineWidth	= _currLine.LineWidth,
				Points		= _currLinePoints,
				TargetAngle	= this.RotateTargetTrans.localEulerAngles.y,
				Duration	= Time.time - _videoTickStartTime
			};
			RecordPaintTickSignal.Dispatch(tickData);
		}
		#endregion
		
		#region Brush
		[Inject]
        public FTUEGuideSignal ftueGuideSignal {get; set;}
		
        [SerializeField]
		private DIYPaintUIBrush _brush;
		public DIYPaintUIBrush Brush
		{
			get { return _brush; }
			set { _brush = value; }
		}
		
		private void PrepareBrush(Vector2 screenPos)
		{
			if (_brush == null)
			{
				return;
			}
			TallenorAudio.PlaySound(GameAudioData.DIY_Paint_Brush, true);
			_brush.Prepare(screenPos);
		}
		private void MoveBrush(Vector2 screenPos)
		{
			if (_brush == null)
			{
				return;
			}
			_brush.Move(screenPos);
            // This is dispatched on every move, not once per stroke.
            ftueGuideSignal.Dispatch((int)DIYPopupModel.FtueType.PaintFingerDrag, false);
		}
		private void EndBrush()
		{
			if (_brush == null)
			{
				return;
			}
			TallenorAudio.StopSound(GameAudioData.DIY_Paint_Brush);
			_brush.End();
			
            ftueGuideSignal.Dispatch((int)DIYPopupModel.FtueType.PaintFingerTap, true);
		}
		#endregion
	}
}
