/*
 * A decoration button in a scrolling list that tells taps, vertical scrolls and horizontal drags
 * apart. A vertical drag is passed to the ScrollRect. A horizontal drag either starts dragging the
 * decoration out through Draggable or, for a locked item, runs the lock flow. Data, ScrollRect and
 * Draggable must be set before Start, because Init and the drag handlers use them directly.
 */
using UnityEngine;
using UnityEngine.UI;
using ZenmeNia;
using UnityEngine.EventSystems;

namespace Game.DIY
{
	public class DIYDecorationUIItem : TallenorUINormalButton, IBeginDragHandler, IDragHandler, IEndDragHandler
	{
		public GameButtonStateControl m_ButtonStateControl;
		public DIYDecorationData Data { get; set; }

		public ScrollRect ScrollRect { get; set; }
		public IDIYStepItemDraggable<DIYDecorationData> Draggable { get; set; }

		[Inject]
		public TallenorDressStateModel dressStateModel { get; set; }

		[Inject]
		public FTUEGuideSignal ftueGuideSignal { get; set; }

		[Inject]
		public GameRecordStateModel gameRecordStateModel { get; set; }

		[Inject]
		public DIYConfigData DIYConfigData { get; set; }

		protected override void Start()
		{
			base.Start();
			Init();
		}

		void Init()
		{
			if (Data == null) { return; }

			// While the first-time guide is unfinished, list scrolling is disabled. It is turned
			// back on when the player first drags an item out.
			if (!gameRecordStateModel.IsFTUEFinished)
			{
				ScrollRect.enabled = false;
			}

			ButtonID = TallenorUIButtonID.DIY_DecorationItem;
			MainImage.sprite = Resources.Load<Sprite>(Data.IconAssetPath);
			InitInfo(Data.LockType);
		}

		bool _isDragging = false;
		private bool isVerticalDrag;
		private bool firstTryLock;

		protected override void OnClick()
		{
			// A drag that began vertically can still produce a release. The flag swallows that one
			// click so scrolling does not open the lock flow.
			if (isVerticalDrag)
			{
				isVerticalDrag = false;
				return;
			}
			if (!m_ButtonStateControl.IsPurchased)
			{
				m_ButtonStateControl.Work();
			}
		}

		public void OnBeginDrag(PointerEventData eventData)
		{
			if (ScrollRect != null)
			{
				// The drag is judged from the press point. For example, a press at (100,100)
				// dragged to (104,130) gives dx=4 and dy=30, so it counts as a scroll. A tie
				// counts as an item drag.
				var dx = Mathf.Abs(eventData.position.x - eventData.pressPosition.x);
				var dy = Mathf.Abs(eventData.position.y - eventData.pressPosition.y);
				if (dx < dy)
				{
					isVerticalDrag = true;
					ScrollRect.OnBeginDrag(eventData);
					return;
				}
			}
			if (!m_ButtonStateControl.IsPurchased)
			{
				m_ButtonStateControl.Work();
				// This marks the whole gesture as a lock attempt. OnDrag and OnEndDrag then ignore
				// it until it ends.
				firstTryLock = true;
				ScrollRect.StopMovement();
				return;
			}
			Draggable.OnDraggableBegin(Data, eventData.position);
			_isDragging = true;
			ftueGuideSignal.Dispatch(1, false);
			ScrollRect.enabled = true;
		}

		public void OnDrag(PointerEventData eventData)
		{
			if (firstTryLock) { return; }

			if (_isDragging)
			{
				Draggable.OnDraggableMove(eventData.position);
			}
			else
			{
				ScrollRect.OnDrag(eventData);
			}
		}

		public void OnEndDrag(PointerEventData eventData)
		{
			if (firstTryLock)
			{
				firstTryLock = false;
				return;
			}
			if (_isDragging)
			{
				Draggable.OnDraggableEnd();
				_isDragging = false;
			}
			else
			{
				ScrollRect.OnEndDrag(eventData);
			}
		}

		/// <summary>
		/// The item's id is wrapped as a lockable item with price 0. In the Dress scene the lock
		/// type is forced to Non. Routing OnReleased to OnClick makes button releases follow the
		/// same tap rules.
		/// </summary>
		void InitInfo(TallenorLockType pLockType)
		{
			var lockItemData = new TallenorLockableItemData();
			lockItemData.itemId = Data.Id;
			lockItemData.storeProductId = TallenorStoreID.AllItems;
			lockItemData.price = 0;
			if (this.DIYConfigData.CurrSceneType != DIYSceneType.Dress)
			{
				lockItemData.lockType = pLockType;
			}
			else
			{
				lockItemData.lockType = TallenorLockType.Non;
			}

			m_ButtonStateControl = GetComponentInChildren<GameButtonStateControl>();
			m_ButtonStateControl.InitState(lockItemData, dressStateModel);
			m_ButtonStateControl.OnReleased = OnClick;
		}
	}
}
