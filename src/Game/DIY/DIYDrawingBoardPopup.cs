/*
 * A popup that sets up a drawing board and passes the texture the player draws to the DIY pattern
 * system. Opening it sets a 3x3 grid of 256-unit tiles with a 512 texture and fills the tool
 * colors from the paint config. When a texture is generated it is sent through
 * PatternTextureGenerateSignal, and the popup then closes itself.
 */
using UnityEngine;
using DrawingBoard;
using System.Collections.Generic;
using ZenmeNia;

namespace Game.DIY
{
	public class DIYDrawingBoardPopup : TallenorGenericPopupBase
	{
		[SerializeField]
		DrawingManager _drawingManager;

		[Inject]
		public DIYPatternTextureGenerateSignal PatternTextureGenerateSignal { get; set; }

		[Inject]
		public DIYConfigData ConfigData { get; set; }

		protected override void ShowPopup()
		{
			base.ShowPopup();

			if (_drawingManager == null)
			{
				_drawingManager = m_ScaleParent.GetComponent<DrawingBoard.DrawingManager>();
			}
			_drawingManager.ContentTileRowCount = 3;
			_drawingManager.ContentTileColumnCount = 3;
			_drawingManager.ContentTileSize = Vector3.one * 256;
			_drawingManager.ContentTextureSize = 512;
			_drawingManager.OnTextureGenerated += OnTextureGenerated;

			List<DIYPaintData> itemDatas = ConfigData.PaintConfigData.ItemDatas;
			// Colors are kept in the same order as the paint config's item list, so tool index i
			// matches paint item i.
			var colors = new List<Color>(itemDatas.Count);
			foreach (DIYPaintData itemData in itemDatas)
			{
				colors.Add(itemData.BrushColor);
			}

			_drawingManager.ToolContentColors = colors.ToArray();
		}

		protected override void CloseBtnClick()
		{
			if (_drawingManager != null)
			{
				// Removing the handler on close keeps a later ShowPopup from adding a second
				// subscription.
				_drawingManager.OnTextureGenerated -= OnTextureGenerated;
			}

			base.CloseBtnClick();
		}

		void OnTextureGenerated(Texture2D texture)
		{
			// A null texture is not dispatched, but the popup still closes.
			if (texture != null)
			{
				PatternTextureGenerateSignal.Dispatch(texture);
			}
			CloseBtnClick();
		}
	}
}
