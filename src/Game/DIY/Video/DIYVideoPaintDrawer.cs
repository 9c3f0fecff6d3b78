/*
 * Replays one recorded paint stroke. A DIYCanvasLine is created on the canvas named by the tick,
 * and the rotate target is turned to the recorded angle. A coroutine then adds the recorded points
 * one by one and calls endAction after the last. If the canvas is missing or refuses the line,
 * endAction runs immediately, so the caller's chain still advances.
 */
using ZenmeNia;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Game.DIY.Video
{
	/// <summary>
	/// 视频涂鸦绘制器
	/// </summary>
	public class DIYVideoPaintDrawer : DIYCanvasMeshPainter
	{
		#region Attribute

		[SerializeField]
		private DIYCanvasLine _linePrefab;

		#endregion

		/// <summary>
		/// 根据视频涂鸦数据绘制一笔
		/// </summary>
		public void PaintTick(DIYVideoPaintTickData tickData, float interval, Action endAction)
		{
			var line = GenerateLine(tickData);
			if (line == null)
			{
				if (endAction != null)
				{
					endAction();
				}
				return;
			}
			UpdateTargetRotateAngle(tickData.TargetAngle);
			StartCoroutine(PaintLinePoints(line, tickData.Points, interval, endAction));
		}

		/// <summary>
		/// Waits after every point, including the last, so n points take about n times interval. An
		/// empty list calls endAction immediately.
		/// </summary>
		private IEnumerator PaintLinePoints(DIYCanvasLine line, List<Vector3> points, float interval, Action endAction)
		{
			foreach (var point in points)
			{
				line.AddPoint(point);
				yield return new WaitForSeconds(interval);
			}
			if (endAction != null)
			{
				endAction();
			}
		}

		/// <summary>
		/// 生成线条
		/// </summary>
		private DIYCanvasLine GenerateLine(DIYVideoPaintTickData tickData)
		{
			var canvas = GetCanvas(tickData.CanvasId);
			if (canvas == null)
				return null;
			var line = TallenorLoad.Instantiate<DIYCanvasLine>(_linePrefab.gameObject, canvas.transform, TallenorLoad.TransStayOption.Non);
			// A line the canvas does not accept is destroyed, so nothing is left under the canvas.
			if (!canvas.PutInItem(line.gameObject, Vector3.zero))
			{
				Destroy(line.gameObject);
				return null;
			}
			line.LineColor = tickData.LineColor;
			line.LineWidth = tickData.LineWidth;
			return line;
		}

		private void UpdateTargetRotateAngle(float angle)
		{
			RotateTargetTrans.localEulerAngles = new Vector3(0f, angle, 0f);
		}
	}
}
