/*
 * Builds the makeup category bar and item grid from the injected ITallenorMakeupData. Init creates
 * one button per category and dispatches a click for the first one. OnCategoryClick then slides
 * the item grid away and rebuilds it for that category, marks the item matching the role's stored
 * texture index as selected, and passes the category data to MakeupNewControl. Touch and scrolling
 * stay disabled while a list is rebuilt.
 */
using System.Collections.Generic;
using UnityEngine;
using TabTale;
using ZenmeNia;
using System.Collections;

namespace Game
{
    public class GameMakeupUIControl : GameView
    {
        [SerializeField]
        private TallenorScrollControl m_CategoryScroll;
        [SerializeField]
        private TallenorScrollControl m_ItemScroll;
        /// <summary>
        /// Appended to on every InitCategories call and never cleared here.
        /// </summary>
        public List<MakeupCategoryButton> CategoryButtonList = new List<MakeupCategoryButton>();


        List<MakeupItemButton> m_ButtonList = new List<MakeupItemButton>();
        public List<MakeupItemButton> ButtonList { get { return m_ButtonList; } }
        MakeupCategoryButton m_CurCategoryButton;
        public MakeupCategoryButton CurCategoryButton { get { return m_CurCategoryButton; } }

        [Inject]
        public MakeupCategoryClickSignal categoryClickSignal { get; set; }

        [Inject]
        public ITallenorMakeupData MakeupData { get; set; }

        protected override void AddListeners()
        {
            base.AddListeners();
            categoryClickSignal.AddListener(OnCategoryClick);
        }

        protected override void RemoveListeners()
        {
            categoryClickSignal.RemoveListener(OnCategoryClick);
            base.RemoveListeners();
        }

        public void Init()
        {
            InitCategories();
        }

        /// <summary>
        /// Slides the category grid down 768 units over 0.3 s, clears it, then rebuilds after one
        /// frame. Scrolling and touch come back one frame later.
        /// </summary>
        IEnumerator UpdateCategoryList()
        {
            TallenorMainController.Instance.TouchEnable = false;
            m_CategoryScroll.ScrollRect.enabled = false;
            //将下一个界面移下去
            CCAction.MoveLocalY(m_CategoryScroll.GridGroup.gameObject, -768f, 0.3f, LeanTweenType.linear);
            yield return new WaitForSeconds(0.3f);
            //销毁当前界面
            m_CategoryScroll.Clear();
            yield return new WaitForEndOfFrame();
            InitCategories();
            yield return new WaitForEndOfFrame();
            m_CategoryScroll.ScrollRect.enabled = true;
            TallenorMainController.Instance.TouchEnable = true;
        }

        /// <summary>
        /// The first created button is clicked by signal, which loads its items. An empty category
        /// list creates nothing and dispatches nothing.
        /// </summary>
        void InitCategories()
        {
            List<TallenorMakeupCategoryData> categoryList = MakeupData.GetCategoryList();
            MakeupCategoryButton firstButton = null;
            for (int i = 0; i < categoryList.Count; i++)
            {
                MakeupCategoryButton button = MakeupCategoryButton.Create(categoryList[i], m_CategoryScroll.GridGroup.transform);
                if (firstButton == null)
                {
                    firstButton = button;
                }
                CategoryButtonList.Add(button);
            }

            m_CategoryScroll.InitSize();
            if (firstButton != null)
            {
                categoryClickSignal.Dispatch(firstButton);
            }

           
        }
        void OnCategoryClick(MakeupCategoryButton pButton)
        {
            // Repeated clicks on the current category are ignored, so its list is not rebuilt.
            if (m_CurCategoryButton == pButton)
            {
                return;
            }
            m_CurCategoryButton = pButton;
            StartCoroutine(UpdateItemList(pButton.CategoryData));
            m_MakeupControl.SetCategoryData(pButton.CategoryData);
        }

        [SerializeField]
        private MakeupNewControl m_MakeupControl;
        MakeupItemButton m_SelectButton;
        /// <summary>
        /// Follows the same slide, clear and rebuild sequence as UpdateCategoryList, applied to the
        /// item grid of the given category.
        /// </summary>
        IEnumerator UpdateItemList(TallenorMakeupCategoryData data)
        {
            TallenorMainController.Instance.TouchEnable = false;
            m_ItemScroll.ScrollRect.enabled = false;
            CCAction.MoveLocalY(m_ItemScroll.GridGroup.gameObject, -768f, 0.3f, LeanTweenType.linear);
            yield return new WaitForSeconds(0.3f);
            m_ItemScroll.Clear();
            yield return new WaitForEndOfFrame();
            InitCategoryItems(data.Category);
            yield return new WaitForEndOfFrame();
            m_ItemScroll.ScrollRect.enabled = true;
            TallenorMainController.Instance.TouchEnable = true;
        }

        /// <summary>
        /// Grid layout always comes from GameMakeupFaceData.GetGridInfo, whichever data type is
        /// injected. The clear button is appended after the items even when the item list is null.
        /// </summary>
        private void InitCategoryItems(TallenorMakeupCategory category)
        {
            m_ItemScroll.GridGroup.SetInfo(GameMakeupFaceData.GetGridInfo(category));
            List<TallenorMakeupItemData> list = MakeupData.GetItemList(category);
            string prefabPath = MakeupData.GetCategoryData(category).m_ItemPrefabsPath;
            int index = MakeupRoleData.Instance.GetTextureIndex(category);
            m_ButtonList.Clear();
            if (list != null)
            {
                for (int i = 0; i < list.Count; i++)
                {
                    TallenorMakeupItemData itemData = list[i];
                    MakeupItemButton button = MakeupItemButton.Create(prefabPath, m_ItemScroll.GridGroup.transform);
                    button.InitInfo(itemData);
                    m_ButtonList.Add(button);
                    // An item whose index equals the role's stored texture index is selected. If
                    // none matches, m_SelectButton keeps its previous value.
                    if (itemData.m_Index == index)
                    {
                        m_MakeupControl.SetSelectButton(button);
                        m_SelectButton = button;
                    }
                    else
                    {
                        button.SetUnselected();
                    }
                }
            }

            MakeupClearButton clearButton = MakeupClearButton.CreateClearButton(m_ItemScroll.GridGroup.transform);
            clearButton.SetData(category);

            m_ItemScroll.InitSize();
            m_ItemScroll.SetGridEnable(true);
        }

        /// <summary>
        /// Returns null when the category is not the one shown or no item has that texture index;
        /// only the currently built buttons are searched.
        /// </summary>
        public MakeupItemButton GetItemButton(TallenorMakeupCategory category, int textureIndex)
        {
            if (m_CurCategoryButton.CategoryData.Category != category)
            {
                return null;
            }
            else
            {
                foreach (var button in m_ButtonList)
                {
                    if (button.MakeupItemData.m_Index == textureIndex)
                    {
                        return button;
                    }
                }
                return null;
            }
        }

        public MakeupItemButton SelectButton { get { return m_SelectButton; } }
    }
}
