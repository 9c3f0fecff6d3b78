/*
 * Two scrollable, draggable buttons for the makeup screen. MakeupCategoryButton instances share
 * one MakeupCategoryClickSignal: a click dispatches it, and every listening button compares the
 * clicked category with its own. Buttons with the matching category turn selected, and the rest
 * revert to their normal art. MakeupItemButton is a brush item that builds its lock state from its
 * index. It sends interactions on unpurchased items to the state control. While dragged, it sends
 * the brush tip's screen position with its category on each move, and a paint-end signal on
 * release.
 */
using System;
using System.Collections.Generic;
using ZenmeNia;
using strange.extensions.command.impl;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace Game
{
	public class MakeupCategoryButton : TallenorScrollDragButton
	{
		/// <summary>
		/// Prefab that every category button is instantiated from.
		/// </summary>
		private const string DefaultMakeupCategoryPath = "prefabs/Makeup_Category";
		private TallenorMakeupCategoryData m_CategoryData;
		/// <summary>
		/// Starts false, so a new button shows its normal icon and background until a click signal
		/// selects it.
		/// </summary>
		private bool m_IsSelect = false;

		[SerializeField] private Image m_CategoryIcon;

		[SerializeField] private Image m_CategoryBG;
		
		[Inject]
		public MakeupCategoryClickSignal makeupCategoryBtnClick {
			get;set;
		}
		protected override void AddListeners() 
		{
			base.AddListeners();
			// Every category button subscribes, so one dispatch reaches all of them, including the
			// button that sent it.
			makeupCategoryBtnClick.AddListener(OnMakeupCategoryBtnClick);
		}

		protected override void RemoveListeners()
		{
			makeupCategoryBtnClick.RemoveListener(OnMakeupCategoryBtnClick);
			base.RemoveListeners();
		}

		public static MakeupCategoryButton Create(TallenorMakeupCategoryData data, Transform parent)
		{
			MakeupCategoryButton button = TallenorLoad.Instantiate<MakeupCategoryButton>(DefaultMakeupCategoryPath,parent,TallenorLoad.TransStayOption.Non);
			button.InitInfo(data);
			return button;
		}

		private void InitInfo(TallenorMakeupCategoryData data)
		{
			m_CategoryData = data;
			name = m_CategoryData.Category.ToString();

			TallenorSprite.SetSprite(m_CategoryIcon, m_CategoryData.m_IconNormalPath, true);
			ChangeStatus();
		}

		public TallenorMakeupCategoryData CategoryData
		{
			get
			{
				return m_CategoryData;
			}
		}


		private void OnMakeupCategoryBtnClick(MakeupCategoryButton pBtn)
		{
			// The sender is also a listener, so it marks itself selected through this same path.
			if(pBtn.CategoryData.Category ==  CategoryData.Category) {
				m_IsSelect = true;
			} else m_IsSelect = false;
			ChangeStatus();
		}

		private void ChangeStatus() {
			if(m_IsSelect) {
				TallenorSprite.SetSprite(m_CategoryIcon,m_CategoryData.m_IconSelectedPath, true);
				TallenorSprite.SetSprite(m_CategoryBG,"btn_sidebar_focus", true);
			} else {
				TallenorSprite.SetSprite(m_CategoryIcon,m_CategoryData.m_IconNormalPath, true);
				TallenorSprite.SetSprite(m_CategoryBG,"btn_sidebar_normal", true);
			}
		}
		protected override bool IsTouchEnabled {get {
			// A button that is selected or being dragged takes no touch, so the current category
			// cannot be clicked again; OnClick also returns early when selected.
			if(m_InDrag || m_IsSelect) return false;
			return base.IsTouchEnabled;
		}
		}
		protected override void OnClick() {
			if(m_IsSelect) return;
			makeupCategoryBtnClick.Dispatch(this);
		}

	}

	public class MakeupItemButton : TallenorScrollDragButton
	{
		[SerializeField] private Image[] m_Icons;
		public GameObject m_Selected;
		private Vector3 m_TargetScale;
		
		public TallenorLockType m_LockType;
        protected GameButtonStateControl m_StateControl;
        public TallenorLockableStateControl.LabelState LabelState;
        protected TallenorMakeupItemData m_ItemData;
		/// <summary>
		/// Rebuilt on each GetButtonStateData call: one table for the MakeupFace scene and another
		/// for every other scene.
		/// </summary>
		private List<int[]> m_PriceList;



		

		[SerializeField] protected Transform m_PaintTrans;
		[SerializeField] protected Transform m_MoveTrans;
		[SerializeField] protected Transform m_NormalTrans;
		[SerializeField] private Transform m_DragBrush;


		[Inject]
		public GameGlobalData GlobalData { get; set; }
		[Inject]
		public TallenorDressStateModel dressStateModel {get;set;}
		[Inject]
		public MakeupItemClickSignal makeupItemClickSignal {
			get;set;
		}
		[Inject]
		public GameGlobalData gameGlobalData {
			get;set;
		}
		[Inject]
		public Game.GLD.GLDControl gldControl{ get; set;}

		public TallenorMakeupItemData MakeupItemData {
			get {
				return m_ItemData;
			}
		}

		protected override void Start()
		{
			base.Start();
			// Captured here so that OnMoveBackFinish can restore the drag transform's scale after
			// a drag.
			m_TargetScale = m_DragTrans.localScale;
		}

		public static MakeupItemButton Create(string prefabsPath, Transform parent)
		{
			MakeupItemButton button = TallenorLoad.Instantiate<MakeupItemButton>(prefabsPath,parent,TallenorLoad.TransStayOption.Non);
			return button;
		}

		public   void InitInfo(TallenorMakeupItemData data)
		{
			m_ItemData = data;
			Init();
		}

		protected virtual void Init() {
			name = string.Format(m_ItemData.Category.ToString()+"_{0:D3}", m_ItemData.m_Index + 1);
			for (int i = 0; i < m_Icons.Length; i++)
				TallenorSprite.SetSprite (m_Icons [i], m_ItemData.m_IconPaths[i], false);

			InitStatusControl();
		}

		protected void InitStatusControl()
		{
			if (m_StateControl == null)
				m_StateControl = GetComponentInChildren<GameButtonStateControl>();
            if (m_StateControl == null)
                return;

			TallenorLockableItemData itemData = GetButtonStateData();
            m_StateControl.InitState(itemData, dressStateModel);
            m_StateControl.OnReleased = OnClick;
            // Copies the label state the control holds once InitState has run.
            LabelState = m_StateControl.m_LabelState;
		}
        

        [Inject]
        public TallenorGlobalRecordModel globalRecordModel { get; set; }

        private TallenorLockableItemData GetButtonStateData()
		{
			int price = 50;
            if (gameGlobalData.CurSceneID == TallenorSceneID.MakeupFace)
            {
                m_PriceList = new List<int[]>() { new int[] { 80, 60, 100 }, new int[] { 60, 100, 80 }, new int[] { 100, 80, 60 } };
            }
            else
            {
                m_PriceList = new List<int[]>() { new int[] { 100, 80, 150 }, new int[] { 80, 150, 100 }, new int[] { 150, 100, 80 } };
            }
			TallenorLockableItemData itemData = new TallenorLockableItemData();
			itemData.itemId = name;
			itemData.storeProductId = TallenorStoreID.AllItems;

			// first picks the lock type from the index modulo 3; index 7 gives first 1, which
			// means RV, and second (7/3)%3 = 2.
			int first = m_ItemData.m_Index % 3;
			int second = (m_ItemData.m_Index / 3) % 3;
			// The price handed to the state control is 0 for every index.
			itemData.price = 0;
			switch (first) {
			case 0:
				itemData.lockType = TallenorLockType.Non;
				break;
			case 1:
				itemData.lockType = TallenorLockType.RV;
				break;
			default:
				itemData.lockType = TallenorLockType.IAP;
				break;
			}

			if (m_ItemData.Category == TallenorMakeupCategory.Eyebrow||m_ItemData.Category == TallenorMakeupCategory.Eyecolor||m_ItemData.Category == TallenorMakeupCategory.Eyelash ) {
				if (m_ItemData.m_Index == 0) {
					itemData.price = 0;
				}
			}
			// curPrice keeps the price that was passed to the state control.
			curPrice = itemData.price;
			itemData.flurryKey = string.Format ("{0}_{1}", GameGlobalData.GetFlurrySceneName (gameGlobalData.CurSceneID), itemData.itemId);
            m_LockType = itemData.lockType;
            return itemData;
		}

		private int curPrice;

		[Inject]
		public MakeupItemDragStartSignal m_DragStartSignal{get;set;}
		[Inject]
		public TallenorMakeupPaintSignal makeupPaintSignal{get;set;}
		[Inject]
		public TallenorMakeupPaintEndSignal  makeupPaintEndSignal{get;set;}
		
		/// <summary>
		/// Public entry that runs the same path as a touch click.
		/// </summary>
		public void Click() {
			OnClick ();
		}
		protected override void OnClick() {
			
			base.OnClick();
            // An unpurchased item starts the state control's unlock flow instead of being applied,
            // and justOne is cleared to mark this.
            if (m_StateControl != null && !m_StateControl.IsPurchased)
            {
                m_StateControl.Work();
                justOne = false;
                return;
            }

            // Only Eyebrow and Eyecolor items dispatch the click signal; other categories get no
            // click signal and are painted through drags.
            if ((MakeupItemData.Category == TallenorMakeupCategory.Eyebrow)||(MakeupItemData.Category == TallenorMakeupCategory.Eyecolor))
			{
				makeupItemClickSignal.Dispatch(this);
				// An RV or IAP item sets the UseRV statistics flag when it is applied.
				UpdateStylingItemContestPlaceChanceState(m_LockType);
				TallenorAudio.PlaySound(TallenorAudioID.Button_Click_03, false);
			}
            justOne = true;

		}


        private bool justOne = true;

		protected override void OnCCDragStart(PointerEventData eventData)
		{
            // While bubble is set, drag start, move and end are ignored, but clicks still run
            // OnClick.
            if (bubble)
            { return; }
			base.OnCCDragStart(eventData);
		}

		protected override void OnStartDarg()
		{
            if (bubble)
            { return; }
            // A locked item opens the unlock flow and ends the drag at once through OnCCDragEnd,
            // which also sends the paint-end signal and the statistics flag.
            if (m_StateControl != null && !m_StateControl.IsPurchased)
            {
                justOne = false;
                m_StateControl.Work();
                OnCCDragEnd(null);
                return;
            }
            base.OnStartDarg();

			TallenorAudio.PlaySound(TallenorAudioID.Button_Click_03, false);
			m_DragStartSignal.Dispatch(this);

			// The brush takes the m_MoveTrans pose for the drag and returns to the m_NormalTrans
			// pose in OnMoveBackFinish.
			m_DragBrush.transform.localPosition = m_MoveTrans.localPosition;
			m_DragBrush.transform.localEulerAngles = m_MoveTrans.localEulerAngles;

            justOne = true;
            
		}

		private Vector3 m_StartEulerAngles;

		public bool bubble;
		public System.Action<MakeupItemButton> bubbleAction;
		public bool PlayFreeEffect;

		protected override void OnCCDragMove(PointerEventData eventData)
		{
            if (bubble)
            { return; }
            base.OnCCDragMove(eventData);
			if(!m_InDrag) return;

			// Painting only happens during an active drag whose move type is the default drag
			// type.
			if(m_DefaultDragType != CurMoveType) return;

			// The paint tip's world position is converted through the UI camera, so listeners
			// receive screen coordinates.
			var scrrenPos = TallenorMainController.UICamera.WorldToScreenPoint (m_PaintTrans.position);
		makeupPaintSignal.Dispatch(scrrenPos,m_ItemData.Category);
		}

		protected override void OnCCDragEnd(PointerEventData eventData) 
		{
            if (bubble)
            { return; }
            base.OnCCDragEnd(eventData);
		makeupPaintEndSignal.Dispatch(m_ItemData.Category);

			// This runs at every drag end, so an RV or IAP item sets the UseRV flag each time it
			// is dragged.
			UpdateStylingItemContestPlaceChanceState(m_LockType);
		}
		
		protected override void OnMoveBackFinish()
		{
			base.OnMoveBackFinish();
			// Puts the brush back in its resting pose and restores the scale captured in Start.
			m_DragBrush.transform.localPosition = m_NormalTrans.localPosition;
			m_DragBrush.transform.localEulerAngles = m_NormalTrans.localEulerAngles;
			m_DragTrans.localScale = m_TargetScale;
		}

        public void SetSelected()
        {
            if (m_Selected == null)
                return;

            m_Selected.gameObject.SetActive(true);
			UnityEngine.Debug.Log (m_Selected + "被选中---------->,给它实例化一个底座吧");
        }


        public void SetUnselected()
        {
            if (m_Selected == null)
                return;

            m_Selected.gameObject.SetActive(false);
        }

		private void UpdateStylingItemContestPlaceChanceState(TallenorLockType lockType)
		{
			switch (lockType)
			{
			case TallenorLockType.RV:
			case TallenorLockType.IAP:
				gldControl.StatisticsUnit.CompleteFlag (GLD.GLDStatisticsFlagType.UseRV, true);
				break;
			}
		}
    }
}
