/*
 * A makeup item button that shows an item's icons, derives its lock type and price from the item's
 * index, and hands them to a GameButtonStateControl found among its children. InitInfo stores the
 * data and runs Init. Init names the object, fills each icon and then builds the lock state. The
 * name must be set before the lock state is built, because GetButtonStateData reads it as the item
 * id. Releases reported by the state control go to OnClick, which only forwards the button to
 * bubbleAction.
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
    public class MakeupThinkItemButton : TallenorUINormalButton
    {
        [SerializeField]
        private Image[] m_Icons;
        [SerializeField]
        private GameObject m_Selected;
        private Vector3 m_TargetScale;

        /// <summary>
        /// Copied from the lock type built in GetButtonStateData; it keeps its default when no
        /// state control is found.
        /// </summary>
        public TallenorLockType m_LockType;

        protected GameButtonStateControl m_StateControl;
        protected TallenorMakeupItemData m_ItemData;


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
		[Inject]
		public TallenorGlobalRecordModel globalRecordModel {get;set;}

        public TallenorMakeupItemData MakeupItemData
        {
            get { return m_ItemData; }
        }


		/// <summary>
		/// Receives this button on every click, so it must be assigned before a click: OnClick
		/// invokes it without a null check.
		/// </summary>
		public System.Action<MakeupThinkItemButton> bubbleAction;
        protected override void Start()
        {
            base.Start();
        }

        public static MakeupThinkItemButton Create(string prefabsPath, Transform parent)
        {
            MakeupThinkItemButton button = TallenorLoad.Instantiate<MakeupThinkItemButton>(prefabsPath, parent, TallenorLoad.TransStayOption.Non);
            return button;
        }

        public void InitInfo(TallenorMakeupItemData data)
        {
            m_ItemData = data;
            Init();
        }

        protected virtual void Init()
        {
            // The index is zero-based, so an Eyebrow item at index 4 is named Eyebrow_005.
            name = string.Format(m_ItemData.Category.ToString() + "_{0:D3}", m_ItemData.m_Index + 1);
            for (int i = 0; i < m_Icons.Length; i++)
                TallenorSprite.SetSprite(m_Icons[i], m_ItemData.m_IconPaths[i], false);

            InitStatusControl();
        }

        protected void InitStatusControl()
        {
            // The state control is looked up once and cached; without one the button gets no lock
            // state and no release callback.
            if (m_StateControl == null)
                m_StateControl = GetComponentInChildren<GameButtonStateControl>();
            if (m_StateControl == null)
                return;

            TallenorLockableItemData itemData = GetButtonStateData();
            m_StateControl.InitState(itemData, dressStateModel);
            m_StateControl.OnReleased = OnClick;
        }

        private TallenorLockableItemData GetButtonStateData()
        {
            int price = 50;
            List<int[]> m_PriceList = new List<int[]>() { new int[] { 80, 60, 100 }, new int[] { 60, 100, 80 }, new int[] { 100, 80, 60 } };
            TallenorLockableItemData itemData = new TallenorLockableItemData();
            itemData.itemId = name;
            itemData.storeProductId = TallenorStoreID.AllItems;

            // Index 4 gives first 1 and second 1, so price m_PriceList[1][1] = 100 and lock type
            // RV; index 5 gives first 2 and second 1, so price 80 and lock type IAP.
            int first = m_ItemData.m_Index % 3;
            int second = (m_ItemData.m_Index / 3) % 3;
            itemData.price = m_PriceList[first][second];
            switch (first)
            {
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

            if (m_ItemData.Category == TallenorMakeupCategory.Eyebrow || m_ItemData.Category == TallenorMakeupCategory.Eyecolor || m_ItemData.Category == TallenorMakeupCategory.Eyelash)
            {
                // Index 0 already has lock type Non, so the first Eyebrow, Eyecolor or Eyelash
                // item ends up unlocked with price 0.
                if (m_ItemData.m_Index == 0)
                {
                    itemData.price = 0;
                }
            }
            // The key is the scene's flurry name joined to the item id with an underscore, for
            // example the scene name followed by _Eyebrow_001.
            itemData.flurryKey = string.Format("{0}_{1}", GameGlobalData.GetFlurrySceneName(gameGlobalData.CurSceneID), itemData.itemId);

            m_LockType = itemData.lockType;
            return itemData;
        }

		protected override void OnClick()
		{
            bubbleAction.Invoke(this);
		}

		public void SetSelected()
		{
			// Both selection methods do nothing when no highlight object is assigned.
			if (m_Selected == null)
				return;

			m_Selected.gameObject.SetActive(true);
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
