/*
 * A dress-up category tab in a scrolling list. Create loads the tab from its prefab and fills it
 * from the category's data. Every tab listens to one shared click signal, and a click dispatches
 * the clicked tab. Each tab then marks itself selected only if it is the one that was sent, and
 * swaps its icon and background between the selected and normal sprites. A selected tab ignores
 * touches until another tab is chosen.
 */
using ZenmeNia;

namespace Game
{
    using UnityEngine;
    using UnityEngine.UI;

    public class TallenorDressupCategoryButton : TallenorScrollDragButton
    {
        private const string CategoryPrefabPath = "prefabs/Dressup_Category";

        [SerializeField] protected Image m_Icon;
        [SerializeField] protected Image m_Background;

        [Inject] public TallenorDressupData dressupData { get; set; }
        [Inject] public TallenorDressupCategoryBtnClickSignal dressupCategoryBtnClickSignal { get; set; }

        private TallenorDressupCategoryData m_CategoryData;
        private bool m_IsSelect;

        public TallenorDressupCategoryData DressupCategoryData
        {
            get { return m_CategoryData; }
        }

        public static TallenorDressupCategoryButton Create(string categoryId, Transform parent)
        {
            var button = TallenorLoad.Instantiate<TallenorDressupCategoryButton>(CategoryPrefabPath, parent, TallenorLoad.TransStayOption.Non);
            // The tab is filled straight after the prefab is instantiated. If no category data is
            // found, it keeps its prefab sprites.
            button.InitInfo(categoryId);
            return button;
        }

        protected void InitInfo(string categoryId)
        {
            m_CategoryData = dressupData.GetCategoryData(categoryId);
            name = categoryId;
            ChangeStatus();
        }

        protected override void AddListeners()
        {
            base.AddListeners();
            dressupCategoryBtnClickSignal.AddListener(OnDressupCategoryBtnClick);
        }

        protected override void RemoveListeners()
        {
            dressupCategoryBtnClickSignal.RemoveListener(OnDressupCategoryBtnClick);
            base.RemoveListeners();
        }

        protected override bool IsTouchEnabled
        {
            get
            {
                // A tab that is selected or being dragged ignores touches, so the chosen tab can't
                // be clicked again or dragged.
                if (m_InDrag || m_IsSelect)
                {
                    return false;
                }
                return base.IsTouchEnabled;
            }
        }

        protected override void OnClick()
        {
            if (m_IsSelect)
            {
                return;
            }
            dressupCategoryBtnClickSignal.Dispatch(this);
        }

        void OnDressupCategoryBtnClick(TallenorDressupCategoryButton button)
        {
            // Every listening tab receives this call. The dispatched tab becomes selected and all
            // the others deselect, so at most one listening tab is selected.
            m_IsSelect = button == this;
            ChangeStatus();
        }

        void ChangeStatus()
        {
            if (m_CategoryData == null)
            {
                return;
            }
            TallenorSprite.SetSprite(m_Icon, m_IsSelect ? m_CategoryData.m_IconSelectedPath : m_CategoryData.m_IconNormalPath, true);
            TallenorSprite.SetSprite(m_Background, m_IsSelect ? m_CategoryData.m_BGSelectPath : m_CategoryData.m_BGNormalPath, true);
        }
    }
}
