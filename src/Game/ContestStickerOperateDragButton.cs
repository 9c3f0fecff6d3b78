/*
 * Drag handle for a placed sticker. Pressing it marks the owning sticker item as selected.
 * Dragging moves either the drag target freely or this handle within a circle. With isLimitRect
 * off, the offset between the touch and the handle, captured at drag start, keeps the grab point
 * under the finger. With isLimitRect on, the handle's position in its parent's space is clamped to
 * a radius of MAX_DIS.
 */
using ZenmeNia;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Game
{
	public class ContestStickerOperateDragButton : TallenorUIDragButton
	{
		public ContestStickerOperateItemView item;
		public bool isLimitRect = false;
		private Vector3 m_TouchStartPos;
		private Vector3 m_TempPos;
		private Vector3 m_offSet;
		private Vector3 m_TargetTempPos;
		
		private readonly int MAX_DIS = 100;
		private readonly float OFF_DIS = 50;

		private readonly float MIN_OFF_DIS = 35;
		private readonly float ORIGIN_WH = 70;
		
		protected override void OnButtonPress(bool press)
		{
			base.OnButtonPress(press);

			if (press && item != null)
			{
				item.isSelected = true;
			}
		}
		
		protected override void OnCCDragStart(PointerEventData eventData)
		{
			base.OnCCDragStart(eventData);
			m_TouchStartPos = (Vector3)eventData.position;
			m_TempPos = CCTool.GetUIToScreenPos(m_DragTrans.position);
			// The offset between the touch and the target's screen position. Each move subtracts
			// it, so the target does not jump to centre itself under the finger.
			m_offSet = m_TouchStartPos - m_TempPos;
		}
		
		protected override void OnCCDragMove(PointerEventData eventData)
		{
			if (!m_InDrag)
				return;

			if (!isLimitRect)
			{
				m_TargetTempPos = CCTool.GetScreenToUIWorldPos((Vector3)(eventData.position - new Vector2(m_offSet.x, m_offSet.y)));
				m_DragTrans.position = m_TargetTempPos;
				float preDis = OFF_DIS * GetComponent<RectTransform>().sizeDelta.x / ORIGIN_WH;
				preDis = Mathf.Clamp(preDis, MIN_OFF_DIS, preDis);
			}
			else
			{
				Vector3 mousePos = CCTool.GetScreenToUIWorldPos(eventData.position);
				Vector3 localPos = transform.parent.InverseTransformPoint(mousePos);
				// Example: a local point (120, 160) has length 200, which is over 100, so it is
				// scaled to (60, 80) on the circle's edge.
				if (localPos.sqrMagnitude > MAX_DIS * MAX_DIS)
				{
					localPos = localPos.normalized * MAX_DIS;
				}
				transform.localPosition = localPos;
			}
		}
		
		protected override void OnCCDragEnd(PointerEventData eventData)
		{
			if (!m_InDrag)
				return;
			
			// Clears the drag flag, so later move and end events are ignored until the next drag
			// start.
			m_InDrag = false;
		}
	}	
}
