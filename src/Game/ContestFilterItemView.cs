/*
 * Shows one filter choice in the contest's filter list: a thumbnail of the player's photo drawn
 * with that filter's material, with a lock state handled by GameButtonStateControl. SetData must
 * run before Start, because OnSetData reads the index and sprite it stores;
 * ContestFilterStickerView calls it right after instantiating the item. A click either goes to the
 * lock control or toggles the filter through contestData.signalChangeFilter. That signal's handler
 * in every item leaves at most one selected. The item at index 0 also cycles a hand guide until a
 * filter is chosen.
 */
using ZenmeNia;
using System.Collections;
using TabTale;
using UnityEngine;
using UnityEngine.UI;

namespace Game
{
    public class ContestFilterItemView : TallenorUISelectableButton
    {
        [SerializeField] private Image m_ContentImage;
        /// <summary>
        /// Looked up in SetData by casting the index to GameInstaFilterType, so the index must be a
        /// key of FilterDataDic.
        /// </summary>
        public GameInstaFilterData data;

        [Inject]
        public ContestData contestData { get; set; }

        private int m_Index;
        
        /// <summary>
        /// The box, in UI units, that the thumbnail is fitted into.
        /// </summary>
        readonly int MAX_W = 160;
        readonly int MAX_H = 180;

        Coroutine guideCoroutine;

        protected override void Start()
        {
            base.Start();
            StartCoroutine(OnSetData());
        }

        protected override void AddListeners()
        {
            base.AddListeners();
            contestData.signalChangeFilter.AddListener(ChangeFilterHandler);            
        }

        protected override void RemoveListeners()
        {
            base.RemoveListeners();
            contestData.signalChangeFilter.RemoveListener(ChangeFilterHandler);
        }
        Sprite m_CurSprite;

        public void SetData(int index, Sprite sprite)
        {
            m_Index = index;
            m_CurSprite = sprite;
            GameInstaFilterType type = (GameInstaFilterType)index;
            data = contestData.FilterDataDic[type];
        }

        IEnumerator OnSetData()
        {
            // Only the first item carries the hand guide.
            if (m_Index == 0)
            {
                guideCoroutine = StartCoroutine(ShowHandGuide());
            }
            
            InitStore();
            // The first five items wait one frame, and later ones wait index*2 frames. Index 7,
            // for example, waits 14 frames, so thumbnail setup is staggered across frames.
            if (m_Index < 5)
            {
                yield return TallenorWait.WaitForFrame();
            }
            else
            {
                yield return TallenorWait.WaitForFrame(m_Index * 2);
            }

            m_ContentImage.sprite = m_CurSprite;

            //SetNativeSize调整导致图片超出范围
            float tmpW = MAX_H * m_CurSprite.rect.width / m_CurSprite.rect.height;

            float tmpH;
            if (tmpW > MAX_W)
            {
                tmpH = MAX_W * m_CurSprite.rect.height / m_CurSprite.rect.width;
                tmpW = MAX_W;
            }
            else
            {
                tmpH = MAX_H;
            }

            RectTransform imgRtf = m_ContentImage.GetComponent<RectTransform>();
            imgRtf.SetSize(new Vector2(tmpW, tmpH));

            // Each item builds its own material from its filter data, so the thumbnail previews
            // that filter.
            m_ContentImage.material = data.GenerateFilterMaterial();
            m_ContentImage.SetMaterialDirty();
        }

        /// <summary>
        /// Swaps the sprite without resizing; sizing happens only in OnSetData.
        /// </summary>
        public void SetSprite(Sprite sprite)
        {
            m_CurSprite = sprite;
            m_ContentImage.sprite = m_CurSprite;
        }

        protected override void OnClick()
        {
            if(m_Index == 0)
            {
                HideHandGuide();
            }
            
            // A filter that is not purchased hands the click to the state control and stays
            // unselected.
            if(m_StateControl != null && !m_StateControl.IsPurchased)
            {
                m_StateControl.Work();
                return;
            }

            // Clicking the selected filter clears it by sending -1. Every item then updates itself
            // through ChangeFilterHandler.
            if (IsSelected)
            {
                IsSelected = false;
                contestData.signalChangeFilter.Dispatch(-1);
            }
            else
            {
                IsSelected = true;
                contestData.signalChangeFilter.Dispatch(m_Index);
            }
        }

        private void ChangeFilterHandler(int index)
        {
            // -1 matches no item, so it deselects them all.
            IsSelected = index == m_Index;

            if(m_Index == 0)
            {
                HideHandGuide();
            }
        }
        
        [Inject]
        public TallenorGlobalRecordModel globalRecordModel { get; set; }

        [Inject]
        public TallenorDressStateModel dressStateModel { get; set; }

        void InitStore()
        {
            TallenorLockableItemData itemInfo = new TallenorLockableItemData();
            // The item id is built per index, for example Contest_PostProcessing_3.
            itemInfo.itemId = "Contest_PostProcessing_" + m_Index.ToString();

            itemInfo.storeProductId = TallenorStoreID.AllItems;
            itemInfo.price = 0;

            // Even indices are left unlocked, and odd indices get the RV lock type.
            if(m_Index % 2 == 0)
            {
                itemInfo.lockType = TallenorLockType.Non;
            }
            else if(m_Index % 2 == 1)
            {
                itemInfo.lockType = TallenorLockType.RV;
            }
            
            GameButtonStateControl stateControl = GetComponentInChildren<GameButtonStateControl>();
            stateControl.InitState(itemInfo, dressStateModel);
            // Releasing a press on the state control runs OnClick, which then checks IsPurchased.
            stateControl.OnReleased = OnClick;

            m_StateControl = stateControl;
        }

        protected override void OnDestroy()
        {
            m_CurSprite = null;

            base.OnDestroy();
        }

        protected GameButtonStateControl m_StateControl;
        CCGuideManager guideManager;
        bool isHideGuide = false;

        /// <summary>
        /// Outside the first guide, the hand appears only after 3 s. It then shows for 2.5 s and
        /// hides for 5 s in a loop, until isHideGuide is set.
        /// </summary>
        IEnumerator ShowHandGuide()
        {
            if (!contestData.InFirstGuide)
            {
                yield return new WaitForSeconds(3f);
            }

            if (isHideGuide)
            {
                yield break;
            }

            guideManager = CCGuideManager.Create(transform);

            while (true)
            {
                if (!isHideGuide)
                {
                    guideManager.ShowHandClick(transform.position);
                }
                else
                {
                    yield break;
                }
                
                yield return new WaitForSeconds(2.5f);

                guideManager.HideHandClick();

                yield return new WaitForSeconds(5f);
            }
        }

        public void HideHandGuide()
        {
            // The flag also covers calls made before OnSetData has started the guide coroutine.
            // That coroutine exits at its isHideGuide check.
            isHideGuide = true;

            if(guideCoroutine != null)
            {
                StopCoroutine(guideCoroutine);
            }            

            if(guideManager != null)
            {
                guideManager.HideHandClick();
            }
        }
    }
}
