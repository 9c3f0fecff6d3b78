/*
 * Keeps the purchase state behind locked dress items and the store UI. Bought products persist in
 * TallenorDressStateModel. TallenorStoreControl answers ownership, with FullVersion unlocking
 * every product; it only logs purchase requests and records a product when told of a success, then
 * dispatches the update signal. The popups sell one product or list all products.
 * TallenorLockableStateControl decides an item's label and what a tap does: release when owned,
 * otherwise a rewarded-video request or the mini store. It refreshes its label whenever the update
 * signal fires.
 */
using System;
using System.Collections.Generic;
using Game;
using strange.extensions.signal.impl;
using TabTale;
using UnityEngine;
using UnityEngine.UI;

namespace ZenmeNia
{
    public enum TallenorLockType
    {
        /// <summary>
        /// Non marks an item with no lock, which always counts as purchased.
        /// </summary>
        Non,
        RV,
        IAP,
    }

    public enum TallenorMiniStoreOpenType
    {
        ItemClickMiniStore,
    }

    public class TallenorStoreUpdateStateSignal : Signal
    {
    }

    public class TallenorDressStateData : IStateData
    {
        public List<string> PurchasedItems = new List<string>();
        public List<TallenorStoreID> PurchasedProducts = new List<TallenorStoreID>();

        public string GetStateName()
        {
            return "tallenorDressState";
        }
    }

    public class TallenorDressStateModel : StateModel<TallenorDressStateData>
    {
        public bool IsItemPurchased(string itemId)
        {
            return _data.PurchasedItems.Contains(itemId);
        }

        public bool IsProductPurchased(TallenorStoreID id)
        {
            return _data.PurchasedProducts.Contains(id);
        }

        public void SetProductPurchased(TallenorStoreID id)
        {
            // Ignores duplicates and saves only when the list actually changes.
            if (!_data.PurchasedProducts.Contains(id))
            {
                _data.PurchasedProducts.Add(id);
                Save();
            }
        }
    }

    public class TallenorStoreConfigData
    {
        private readonly Dictionary<TallenorStoreID, string> m_ProductIds = new Dictionary<TallenorStoreID, string>();

        /// <summary>
        /// Protected, so only subclasses fill the table; a repeated id overwrites the earlier
        /// product id.
        /// </summary>
        protected void AddItem(TallenorStoreID id, string productId)
        {
            m_ProductIds[id] = productId;
        }

        public string GetProductId(TallenorStoreID id)
        {
            string productId;
            // Ids with no entry give an empty string.
            return m_ProductIds.TryGetValue(id, out productId) ? productId : string.Empty;
        }

        /// <summary>
        /// The products on sale, in the order they were added.
        /// </summary>
        public IEnumerable<TallenorStoreID> StoreIDs
        {
            get { return m_ProductIds.Keys; }
        }
    }

    public class TallenorStoreControl
    {
        [Inject]
        public TallenorDressStateModel dressStateModel { get; set; }

        [Inject]
        public TallenorStoreUpdateStateSignal storeUpdateStateSignal { get; set; }

        [Inject]
        public TallenorStoreConfigData storeConfigData { get; set; }

        public bool IsPurchased(TallenorStoreID id)
        {
            // None is never owned, even with FullVersion.
            if (id == TallenorStoreID.None)
            {
                return false;
            }
            // Owning FullVersion counts as owning every product: with only FullVersion bought,
            // asking for any other id returns true.
            return dressStateModel.IsProductPurchased(id) || dressStateModel.IsProductPurchased(TallenorStoreID.FullVersion);
        }

        public void Purchase(TallenorStoreID id)
        {
            // Without an injected config the enum name stands as the product id.
            string productId = storeConfigData != null ? storeConfigData.GetProductId(id) : id.ToString();
            // Nothing is charged or recorded here; ownership changes only through
            // OnPurchaseSucceeded.
            Debug.Log("TallenorStoreControl: no billing service answered for " + productId + "; not paid");
        }

        public void OnPurchaseSucceeded(TallenorStoreID id)
        {
            dressStateModel.SetProductPurchased(id);
            // The signal makes every listening lockable control recompute its label.
            storeUpdateStateSignal.Dispatch();
        }
    }

    /// <summary>
    /// A store popup opened for one product (the mini store, a scene lock): its buy button sells that product, its
    /// close button closes it and OnClosed then runs.
    /// </summary>
    public class TallenorStorePopup : TallenorGenericPopupBase
    {
        [SerializeField]
        private TallenorStoreItemButton m_BuyButton;

        public TallenorStoreID StoreID
        {
            // Forwards to the buy button assigned in the inspector; it is unset until the caller
            // provides it.
            set { m_BuyButton.StoreID = value; }
        }

        public Action OnClosed { get; set; }

        protected override void OnButtonClickWithButtonId(TallenorUIButtonID buttonID)
        {
            base.OnButtonClickWithButtonId(buttonID);
            if (buttonID == TallenorUIButtonID.Popup_Close)
            {
                CloseBtnClick();
            }
        }

        protected override void ClosePopup()
        {
            base.ClosePopup();
            // Runs after the base close, whatever triggered the close.
            if (OnClosed != null)
            {
                OnClosed();
            }
        }
    }

    /// <summary>
    /// The main store: a row for each product on sale, each with its buy button; its close button closes it.
    /// </summary>
    public class TallenorMainStorePopup : TallenorGenericPopupBase
    {
        [Inject]
        public TallenorStoreConfigData storeConfigData { get; set; }

        protected override void Init()
        {
            base.Init();
            // Rows are built once at Init, one per product in StoreIDs order, under m_ScaleParent.
            foreach (TallenorStoreID id in storeConfigData.StoreIDs)
            {
                GameObject row = new GameObject(id.ToString());
                row.transform.SetParent(m_ScaleParent.transform, false);
                // The row's label shows the product id string.
                row.AddComponent<Text>().text = storeConfigData.GetProductId(id);
                TallenorStoreItemButton buyButton = new GameObject("Buy" + id).AddComponent<TallenorStoreItemButton>();
                // Parented with worldPositionStays false, so the button takes the row's local
                // space.
                buyButton.transform.SetParent(row.transform, false);
                buyButton.StoreID = id;
            }
        }

        protected override void OnButtonClickWithButtonId(TallenorUIButtonID buttonID)
        {
            base.OnButtonClickWithButtonId(buttonID);
            if (buttonID == TallenorUIButtonID.Popup_Close)
            {
                CloseBtnClick();
            }
        }
    }

    public class TallenorLockableItemData
    {
        public string itemId;
        /// <summary>
        /// Used both for the ownership check and as the product the mini store offers.
        /// </summary>
        public TallenorStoreID storeProductId;
        public int price;
        public TallenorLockType lockType;
        public string flurryKey;
    }

    public class TallenorLockableStateControl : GameView
    {
        public enum LabelState
        {
            Free,
            Video,
            IAP,
            Unlocked,
        }

        [Inject]
        public TallenorStoreControl storeControl { get; set; }

        [Inject]
        public TallenorStoreUpdateStateSignal storeUpdateStateSignal { get; set; }

        /// <summary>
        /// Result of UpdateState.
        /// </summary>
        public LabelState m_LabelState;
        public Action OnReleased;

        protected TallenorLockableItemData m_ItemData;
        protected TallenorDressStateModel m_DressStateModel;

        public virtual bool IsPurchased
        {
            get
            {
                // No data or no lock counts as owned, so Work never reads null data.
                if (m_ItemData == null || m_ItemData.lockType == TallenorLockType.Non)
                {
                    return true;
                }
                // An item bought on its own unlocks it before any product check.
                if (m_DressStateModel != null && m_DressStateModel.IsItemPurchased(m_ItemData.itemId))
                {
                    return true;
                }
                // Without an injected store control, an item that is not bought on its own stays
                // locked.
                return storeControl != null && storeControl.IsPurchased(m_ItemData.storeProductId);
            }
        }

        public virtual void InitState(TallenorLockableItemData data, TallenorDressStateModel model)
        {
            m_ItemData = data;
            m_DressStateModel = model;
            // The label is computed at once instead of waiting for a store signal.
            UpdateState();
        }

        public virtual void Work()
        {
            if (IsPurchased)
            {
                Release();
                return;
            }
            // Non cannot reach here because IsPurchased already returned true for it.
            switch (m_ItemData.lockType)
            {
                case TallenorLockType.RV:
                    RequestRewardedVideo();
                    break;
                case TallenorLockType.IAP:
                    RequestPurchase();
                    break;
            }
        }

        protected override void AddListeners()
        {
            base.AddListeners();
            if (storeUpdateStateSignal != null)
            {
                // Ties label refreshes to store updates, so a purchase made in any popup relabels
                // this item.
                storeUpdateStateSignal.AddListener(UpdateState);
            }
        }

        protected override void RemoveListeners()
        {
            if (storeUpdateStateSignal != null)
            {
                // Removed before base teardown, mirroring the order in AddListeners.
                storeUpdateStateSignal.RemoveListener(UpdateState);
            }
            base.RemoveListeners();
        }

        protected virtual void RequestRewardedVideo()
        {
            // Only logs; no reward is granted, so an RV item stays locked.
            Debug.Log("TallenorLockableStateControl: no rewarded video ready for " + m_ItemData.itemId);
        }

        protected virtual void RequestPurchase()
        {
            // Opens the mini store for the item's product. A purchase reaches this control only
            // through the update signal, which refreshes the label but does not call Release.
            TallenorMainController.Instance.ShowMiniStorePopup(m_ItemData.storeProductId, TallenorMiniStoreOpenType.ItemClickMiniStore);
        }

        protected virtual void Release()
        {
            if (OnReleased != null)
            {
                OnReleased();
            }
        }

        protected virtual void UpdateState()
        {
            if (m_ItemData == null || m_ItemData.lockType == TallenorLockType.Non)
            {
                m_LabelState = LabelState.Free;
            }
            else if (IsPurchased)
            {
                // For example, an IAP item with FullVersion owned is labelled Unlocked.
                m_LabelState = LabelState.Unlocked;
            }
            else
            {
                // Any other lock type is shown as IAP.
                m_LabelState = m_ItemData.lockType == TallenorLockType.RV ? LabelState.Video : LabelState.IAP;
            }
        }
    }
}
