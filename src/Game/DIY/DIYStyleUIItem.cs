/*
 * Selectable button for one DIY style. Start loads the icon from the dress holder of the item's
 * Rough variant, then sets the lock state. It then makes the button and its selection image as
 * tall as the icon's preferred height. If no holder is found, both the icon load and the state
 * setup are skipped. A click on an unpurchased item goes to the state control, and a purchased one
 * falls through to the base selection.
 */
using ZenmeNia;
using TabTale;
using UnityEngine;


namespace Game.DIY
{
    public class DIYStyleUIItem : TallenorUISelectableButton
    {
        [Inject] public TallenorAssetControl AssetControl { get; set; }
        [Inject] public DIYConfigData DIYConfigData { get; set; }
        
        public DIYItemData ItemData { get; set; }

        [Inject] public TallenorDressStateModel dressStateModel { get; set; }
        
        public GameButtonStateControl m_ButtonStateControl;

        [SerializeField] public Transform selfSelectImage;

        protected override void Start()
        {
            base.Start();
            
            Init();
            // Runs even when Init returned early, sizing from whatever MainImage holds.
            SetSelfHeight();
        }

        private void Init()
        {
            if (ItemData == null)
            {
                return;
            }

            ButtonID = TallenorUIButtonID.DIY_StyleItem;

            DIYItemDressData focusedDressData = ItemData.GetDressData(DIYTargetItemType.Rough);
            TallenorDressItemHolder holder = AssetControl.ConfigHolder.GetItemHolder(focusedDressData.DressId);
            if (holder == null)
            {
                return;
            }
            holder.LoadIconImage(MainImage, true);

            InitInfo(ItemData.LockType);
        }

        private void SetSelfHeight()
        {
            if (MainImage != null)
            {
                gameObject.GetComponent<RectTransform>().SetHeight(MainImage.preferredHeight);
                selfSelectImage.GetComponent<RectTransform>().SetHeight(MainImage.preferredHeight);
            }
        }
                
        private void InitInfo(TallenorLockType pLockType)
        {
            TallenorLockableItemData data = new TallenorLockableItemData();
            data.itemId = ItemData.Id;
            data.storeProductId = TallenorStoreID.AllItems;
            data.price = 0;
            
            // In the Dress scene the lock type is forced to Non, so the style shows as unlocked
            // there.
            if (DIYConfigData.CurrSceneType != DIYSceneType.Dress)
            {
                data.lockType = pLockType;
            }
            else
            {
                data.lockType = TallenorLockType.Non;
            }
            
            m_ButtonStateControl = GetComponentInChildren<GameButtonStateControl>();
            m_ButtonStateControl.InitState(data, dressStateModel);

            this.m_ButtonStateControl.OnReleased = OnClick;
        }
        
        protected override void OnClick()
        {
            if (!m_ButtonStateControl.IsPurchased)
            {
                m_ButtonStateControl.Work();
                return;
            }
            
            // Only purchased items reach the base selection behaviour.
            base.OnClick();
        }
    }
}
