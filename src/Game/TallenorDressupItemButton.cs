/*
 * Drives one item tile in the dress-up item list. Create instantiates the prefab, stores the
 * analytics prefix, then runs InitInfo, which loads the icon, syncs the selection mark and sets up
 * the optional lock state. A click either starts the unlock flow, or puts the item on or takes it
 * off the current role. It then dispatches the item-click signal, so every tile re-checks its own
 * selection mark. Drag events are ignored while isBubble is set.
 */
using ZenmeNia;
using Game;
using Game.GLD;
using Game.DIY.Customized;

namespace Game
{
	using System;
	using UnityEngine;
	using UnityEngine.UI;
	using UnityEngine.EventSystems;

	public class TallenorDressupItemButton : TallenorScrollDragButton
	{
		[SerializeField] protected Image m_Icon;
		[SerializeField] protected Image m_Select;
		[HideInInspector] public bool isBubble;
		public bool avoidForce;
		public Action<TallenorDressupItemButton> bubbleAction;
		[Inject] public GoldUpdateSignal mGoldUpdateSignal { get; set; }
		[Inject] public GLDControl gldControl { get; set; }
		[Inject] public TallenorRoleControl roleControl { get; set; }
		[Inject] public TallenorDressStateModel dressStateModel { get; set; }
		[Inject] public TallenorDressupItemBtnClickSignal dressupItemBtnClickSignal { get; set; }
		[Inject] public GameGlobalData GlobalData { get; set; }
        [Inject] public DIYCustomizedControl CustomizedControl { get; set; }

        [Inject] public GameDressupSceneManage m_GameDressSceneManeget { get; set; }
	    
		public TallenorRoleDressItemHolder DressupItemData { get { return m_DressItemData; } }
		[HideInInspector] public int price;
		protected TallenorRoleDressItemHolder m_DressItemData;
		protected GameButtonStateControl m_ButtonState;
	    public bool PlayFreeEffect;

		private string m_FlurryKeyPrefix = string.Empty;
		/// <summary>
		/// The flurry prefix has to be assigned before InitInfo runs, because InitStateControl
		/// builds the analytics key from it during initialisation.
		/// </summary>
		public static TallenorDressupItemButton Create(string prefabsPath, TallenorRoleDressItemHolder item, Transform parent, string flurryKeyPrefix)
		{
			var instance = TallenorLoad.Instantiate<TallenorDressupItemButton>(prefabsPath, parent);
			instance.m_FlurryKeyPrefix = flurryKeyPrefix;
			instance.InitInfo(item);
			return instance;
		}

		/// <summary>
		/// Clean releases the icon that Init loaded through CustomizedControl, before the base
		/// class tears the button down.
		/// </summary>
		protected override void OnDestroy()
		{
			Clean();

			base.OnDestroy();
		}

		/// <summary>
		/// Renames the GameObject to the item id and copies the price before Init reads the holder.
		/// </summary>
		protected void InitInfo(TallenorRoleDressItemHolder item)
		{
			m_DressItemData = item;
			name = item.id;
			price = item.price;
			Init();
		}

		protected void Init()
		{
            CustomizedControl.LoadIconImage(m_DressItemData.LinkedDressItemHolder, m_Icon);
		    // Any item whose id contains "diy" has its icon moved to local Y 0.
		    if (m_DressItemData.id.Contains("diy"))
		    {
		        m_Icon.transform.SetLocal_Y(0);
		    }
			ChangeStatus();
			InitStateControl();
        }

		/// <summary>
		/// Mirrors the LoadIconImage call in Init, using the same holder and Image.
		/// </summary>
		void Clean()
        {
            CustomizedControl.UnloadIconImage(m_DressItemData.LinkedDressItemHolder, m_Icon);
        }

		public GameButtonStateControl ButtonState { get { return m_ButtonState; } }

		[Inject] public TallenorGlobalRecordModel globalRecordModel { get; set; }
		/// <summary>
		/// Without a GameButtonStateControl child, the lock setup is skipped and m_ButtonState
		/// stays null. OnRealClick then treats the item as already purchased.
		/// </summary>
		void InitStateControl()
		{
            m_ButtonState = GetComponentInChildren<GameButtonStateControl>();
			if (m_ButtonState == null)
			{
				return;
			}

			var data = new TallenorLockableItemData();
			data.itemId = m_DressItemData.id;
			data.storeProductId = TallenorStoreID.AllItems;
			data.price = m_DressItemData.price;
			data.lockType = m_DressItemData.lockType;
			// D3 pads the one-based order to three digits. For example, prefix "P" and order 0
			// gives "P_001", and order 11 gives "P_012".
			data.flurryKey = string.Format("{0}_{1:D3}", m_FlurryKeyPrefix, m_DressItemData.order + 1);

			m_ButtonState.InitState(data, dressStateModel);
			// Release events from the state control go straight to OnRealClick, which skips the
			// ad-request check in OnClick.
			m_ButtonState.OnReleased = OnRealClick;
		}

		protected override void AddListeners()
		{
			base.AddListeners();
			dressupItemBtnClickSignal.AddListener(OnDressupItemBtnClick);
		}

		protected override void RemoveListeners()
		{
			dressupItemBtnClickSignal.RemoveListener(OnDressupItemBtnClick);
			base.RemoveListeners();
		}

		/// <summary>
		/// Fires for a click on any tile, not only this one. Each tile re-reads its own worn state,
		/// so marks on other tiles follow dress changes.
		/// </summary>
		void OnDressupItemBtnClick(TallenorDressupItemButton button)
		{
			ChangeStatus();
		}

		/// <summary>
		/// The active state of m_Select is what OnRealClick later uses to decide between dressing
		/// and undressing.
		/// </summary>
		void ChangeStatus()
		{
			if (roleControl.CurRole.Dress.ItemIsDressed(m_DressItemData.id))
			{
				m_Select.gameObject.SetActive(true);
			}
			else
			{
				m_Select.gameObject.SetActive(false);
			}
		}

		protected override void OnClick()
		{
            //If other RV is playing not need to request RV
            if (TallenorMainController.AdsControl.IsRVRequesting)
            {
                return;
            }
            OnRealClick();
		}

        /// <summary>
        /// A locked item only runs m_ButtonState.Work. Otherwise the visibility of the selection
        /// mark acts as a toggle. activeInHierarchy is also false when a parent is inactive, and in
        /// that case the click dresses the item.
        /// </summary>
        void OnRealClick()
        {
            if (m_ButtonState != null && !m_ButtonState.IsPurchased)
            {
                m_ButtonState.Work();
            }
            else
            {
                TallenorAudio.PlaySound(TallenorAudioID.Button_Click_03);

                if (!m_Select.gameObject.activeInHierarchy)
                {
                    CustomizedControl.AddDressToRole(m_DressItemData.id, roleControl.CurRole);
                    // Dispatches after the role has changed, so ChangeStatus on every tile sees
                    // the new dress state.
                    dressupItemBtnClickSignal.Dispatch(this);
                    m_GameDressSceneManeget.PlayEffect(m_DressItemData.id);
                    UpdateStylingItemContestPlaceChanceState(m_DressItemData.lockType);

                }
                else
                {
                    CustomizedControl.RemoveDressFromRole(m_DressItemData.id, roleControl.CurRole);
                    dressupItemBtnClickSignal.Dispatch(this);

                }
            }
        }

	    /// <summary>
	    /// RV and IAP lock types both set the UseRV statistics flag. Any other lock type records
	    /// nothing.
	    /// </summary>
	    void UpdateStylingItemContestPlaceChanceState(TallenorLockType lockType)
	    {
	        switch (lockType)
	        {
                case TallenorLockType.RV:
	            case TallenorLockType.IAP:
	                gldControl.StatisticsUnit.CompleteFlag(GLDStatisticsFlagType.UseRV);
	                break;
	        }
	    }

        protected override void OnCCDragStart(PointerEventData eventData)
        {
            // Bubble tiles swallow drags, so the scroll view does not move under them. The same
            // guard is used in the two handlers below.
            if (isBubble) return;
            base.OnCCDragStart(eventData);
        }

        protected override void OnCCDragMove(PointerEventData eventData)
        {
            if (isBubble) return;
            base.OnCCDragMove(eventData);
        }

        protected override void OnCCDragEnd(PointerEventData eventData)
        {
            if (isBubble) return;
            base.OnCCDragEnd(eventData);
        }
        
	}
}
