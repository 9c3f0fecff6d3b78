/*
 * Sizes the main and recommend panels and centres them in one horizontal row. InitContents moves
 * this container to the origin, initializes both panels and subscribes to their OnSizeChanged,
 * then requests an alignment. CleanContents unsubscribes before cleaning the panels. Each
 * alignment runs two frames after its request.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using ZenmeNia;

namespace Game.DIY.Video
{
    public class DIYVideoUIContentSizeFitter : MonoBehaviour
    {

		[SerializeField]
		private DIYVideoUIMainContent _mainContent;

		[SerializeField]
		private DIYVideoUIRecommendContent _recommendContent;

		[SerializeField]
		private float _contentSpacing = 32f;

		public DIYVideoUIMainContent MainContent { get { return _mainContent; } }

		public DIYVideoUIRecommendContent RecommendContent { get { return _recommendContent; } }

		public Canvas Canvas { get; set; }

		public void InitContents()
		{
            RectTransform selftrans = transform as RectTransform;
            if (selftrans != null)
            {
                selftrans.anchoredPosition = Vector2.zero;
            }

            _mainContent.Init();
			_recommendContent.Init();
			_mainContent.OnSizeChanged = WaitForAlign;
			_recommendContent.OnSizeChanged = WaitForAlign;
			WaitForAlign();
		}

		public void CleanContents()
		{
			_mainContent.OnSizeChanged = null;
			_recommendContent.OnSizeChanged = null;

			_mainContent.Clean();
			_recommendContent.Clean();
		}

		private void WaitForAlign()
		{
			// Each request starts its own coroutine, so several size changes in one frame each
			// schedule an alignment.
			StartCoroutine(TallenorWait.WaitForFrame(2, AlignContents));
		}

		private void AlignContents()
		{
			// Canvas must be set before the first alignment runs, because panel widths are
			// fractions of its width.
			RectTransform canvasTrans = Canvas.transform as RectTransform;
			if (canvasTrans == null)
			{
				return;
			}

			DIYVideoUIBaseContent[] contents = new DIYVideoUIBaseContent[2]
			{
				MainContent,
				RecommendContent
			};

			// Example with a 1000-wide canvas: widths 625 and 195 plus one 32 spacing give 852, so
			// the left edge starts at -426; the main panel centres at -113.5 and the recommend
			// panel at 328.5, ending at 426.
			Vector2 contentSize = CollectContentSize(contents, canvasTrans.sizeDelta.x);
			contentSize.x += _contentSpacing * (contents.Length - 1);
			float leftPosX = -contentSize.x / 2f;
            
            foreach (DIYVideoUIBaseContent content in contents)
			{
				leftPosX = UpdateTransPos(content.RectTrans, leftPosX);
				leftPosX += _contentSpacing;
			}

			RectTransform selfTrans = transform as RectTransform;
			if (selfTrans == null)
			{
				return;
			}

			// The container keeps its width and takes the height of the tallest panel.
			Vector2 selfSize = selfTrans.sizeDelta;
			selfSize.y = contentSize.y;
			selfTrans.sizeDelta = selfSize;
		}

		private Vector2 CollectContentSize(DIYVideoUIBaseContent[] contents, float canvasWidth)
		{
			Vector2 totalSize = Vector2.zero;
			foreach (DIYVideoUIBaseContent content in contents)
			{
				Vector2 size = content.RectTrans.sizeDelta;
				// Widths are rounded to whole units and written back to each panel before they are
				// summed.
				float width = Mathf.Round(canvasWidth * content.SizeRatio);
				size.x = width;
				content.RectTrans.sizeDelta = size;

				totalSize.x += width;
				if (totalSize.y < size.y)
				{
					totalSize.y = size.y;
				}
			}
			return totalSize;
		}

		private float UpdateTransPos(RectTransform trans, float leftPosX)
		{
			float width = trans.sizeDelta.x;
			Vector2 pos = trans.anchoredPosition;
			pos.x = leftPosX + (width / 2);
			trans.anchoredPosition = pos;
			return leftPosX + width;

		}
    }
}
