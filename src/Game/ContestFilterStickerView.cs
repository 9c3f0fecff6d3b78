/*
 * Drives the filter step and then the sticker step for the photo the player picked. The view is
 * created off-screen. Start builds one filter icon per FilterDataDic entry under a holding parent,
 * and StartStep brings the view in, shows photo slot 0 and moves the icons into the filter grid.
 * Filter choices arrive through signalChangeFilter and set both the preview material and
 * contestData.playerFilterType. A Sticker step signal swaps in the sticker list, signalAddSticker
 * places editable stickers on the photo, and the download button captures the framed area to a
 * PNG.
 */
using ZenmeNia;
using System.Collections;
using System.Collections.Generic;
using TabTale;
using UnityEngine;
using UnityEngine.UI;

namespace Game
{
    public class ContestFilterStickerView : GameView
    {
        [SerializeField] private Image m_ContentImage;
        [SerializeField] private Transform m_GridFilter;
        [SerializeField] private Transform m_GridSticker;
        [SerializeField] private Transform m_Content;

        [SerializeField] private Transform m_ScorllFilter;
        [SerializeField] private Transform m_ScorllSticker;
        [SerializeField] private Transform m_RightMenu;

        [SerializeField] private Transform m_tempParent;

        [SerializeField] private Text _titleText;
        [SerializeField] private GameObject m_TitleSticker;
        [SerializeField] private GameObject m_TitleFilter;

        [SerializeField] private GameObject m_btnDownload;
        [SerializeField] private TallenorUITweenScaleButton m_btnFilterNext;
        [SerializeField] private TallenorUITweenScaleButton m_btnStickerNext;

        [SerializeField] private TallenorScrollControl m_StickerScroll;

        [SerializeField] private Transform m_StartPos;
        [SerializeField] private Transform m_EndPos;

        [Inject]
        public ContestData contestData { get; set; }

        [Inject]
        public TallenorUIButtonClickSignal uiButtonClickSignal { get; set; }

        List<GameObject> filterList;
        /// <summary>
        /// Set while a capture and save is in progress, so repeated download clicks start only one
        /// save.
        /// </summary>
        bool isSaving = false;

        #region LifeCycle
        protected override void Awake()
        {
            base.Awake();
            // Parked off-screen at x 2000 until StartStep moves it to x 0.
            transform.SetLocal_X(2000);
        }

        protected override void Start()
        {
            base.Start();

            m_ScorllSticker.gameObject.SetActive(false);
            m_ScorllFilter.gameObject.SetActive(true);

            m_btnStickerNext.gameObject.SetActive(false);
            m_btnFilterNext.gameObject.SetActive(false);
            m_btnDownload.SetActive(false);
            m_TitleFilter.SetActive(true);
            m_TitleSticker.SetActive(false);

            // The right menu waits at x 100 and slides to -115 in OnStartStep.
            m_RightMenu.transform.SetLocal_X(100);

            int cnt = contestData.FilterDataDic.Keys.Count;
            filterList = new List<GameObject>();
            // Icons are built with photo slot 1 and switched to the picked photo in OnStartStep.
            // Indices run from 0 to cnt-1, so those values cast to GameInstaFilterType must all be
            // keys of FilterDataDic.
            Sprite tmpSprite = CCTool.TextureToSprite(contestData.playerPhotoDict[1]);
            for (int i = 0; i < cnt; i++)
            {
                ContestFilterItemView prefab_filterIcon = TallenorLoad.Instantiate<ContestFilterItemView>("UIPrefabs/ContestFilterItem", m_tempParent.transform);
                prefab_filterIcon.SetData(i, tmpSprite);
                filterList.Add(prefab_filterIcon.gameObject);
            }
        }

        public void StartStep()
        {
            // Slot 0 holds the photo chosen in ContestCatwalkView.
            Sprite sprite = CCTool.TextureToSprite(contestData.playerPhotoDict[0]);
            m_ContentImage.sprite = sprite;
            transform.SetLocal_X(0);

            StartCoroutine(OnStartStep());
        }

        IEnumerator OnStartStep()
        {
            LeanTween.moveLocalX(m_RightMenu.gameObject, -115, 0.5f);
            // Waits 0.7 s, a little longer than the 0.5 s menu slide, before filling the grid.
            yield return new WaitForSeconds(0.7f);

            Sprite tmpSprite = m_ContentImage.sprite;

            for (int i = 0; i < filterList.Count; i++)
            {
                // Moves each icon from the holding parent into the grid and gives it the chosen
                // photo.
                filterList[i].transform.SetParent(m_GridFilter);
                filterList[i].GetComponent<ContestFilterItemView>().SetSprite(tmpSprite);
            }
            m_GridFilter.transform.SetLocal_Y(-1000);
            
            // The filter Next button appears only after the grid is filled.
            m_btnFilterNext.gameObject.SetActive(true);
        }

        #endregion

        #region Signals
        protected override void AddListeners()
        {
            base.AddListeners();

            contestData.signalChangeStep.AddListener(ChangeStepHandler);
            contestData.signalAddSticker.AddListener(AddStickerHandler);
            contestData.signalChangeFilter.AddListener(OnChangeFilterHandler);
            uiButtonClickSignal.AddListener(OnUIButtonClick);
        }

        protected override void RemoveListeners()
        {
            base.RemoveListeners();

            contestData.signalChangeStep.RemoveListener(ChangeStepHandler);
            contestData.signalAddSticker.RemoveListener(AddStickerHandler);
            contestData.signalChangeFilter.RemoveListener(OnChangeFilterHandler);
            uiButtonClickSignal.RemoveListener(OnUIButtonClick);
        }

        protected void OnUIButtonClick(TallenorUINormalButton button)
        {
            if (button.ButtonKey == "btnDownload")
            {
                if (!isSaving)
                {
                    isSaving = true;                    
                    StartCoroutine(OnSavePhoto());
                }                
            }
            else if(button.ButtonKey == "btnStickerNext")
            {
                // btnStickerNext clears the sticker hand guides only during the Sticker step.
                if(contestData.currentStep == ContestStep.Sticker)
                {
                    ContestStickerItemView[] stickers = m_GridSticker.GetComponentsInChildren<ContestStickerItemView>();
                    foreach(ContestStickerItemView sticker in stickers)
                    {
                        sticker.HideHandGuide();
                    }
                }
            }
        }
        #endregion

        #region Action
        [Inject]
        public SaveImageSignal saveImageSignal { get; set; }
        IEnumerator OnSavePhoto()
        {
            // Deselects every sticker whose GameObject still exists, then waits for the end of the
            // frame before capturing.
            contestData.Stickers.ForEach(item =>
            {
                if (item.gameObject != null)
                    item.isSelected = false;
            });

            yield return new WaitForEndOfFrame();

            m_Content.SetLocal_Y(0);

            Vector3 startPos, endPos;
            startPos = ZenmeNia.TallenorMainController.UICamera.WorldToScreenPoint(m_StartPos.position);
            endPos = ZenmeNia.TallenorMainController.UICamera.WorldToScreenPoint(m_EndPos.position);

            // The capture rect runs from the m_StartPos marker to m_EndPos in screen pixels.
            // m_EndPos must lie above and to the right of m_StartPos for the size to be positive.
            float rectW = endPos.x - startPos.x;
            float rectH = endPos.y - startPos.y;

            // The download button is hidden just for the capture call, so it does not appear in
            // the image.
            m_btnDownload.SetActive(false);
            Texture2D texture = CCShot.CaptureCameras( new Rect(startPos.x, startPos.y, rectW, rectH), new Camera[] { ZenmeNia.TallenorMainController.UICamera });
            m_btnDownload.SetActive(true);

            string path = CCShot.SaveTexture("contest_preview.png", texture);

            Debug.LogError(path + "  rect:" + startPos.x + "  " + startPos.y + "  " + rectW + "  " + rectH);

            // The texture is destroyed after saving; only the file path is kept.
            Destroy(texture);

            // In the editor isSaving clears at once. On a device it clears when the
            // saveImageSignal callback runs, whatever the result.
            if (Application.isEditor)
            {
                isSaving = false;
            }
            else
            {
                 saveImageSignal.Dispatch(path, (isSuc) =>
                {
                    isSaving = false;
                });
            }
        }

        private void OnChangeFilterHandler(int index)
        {
            // -1 means no filter, so the material is cleared. Any other index gets a new material
            // from its FilterDataDic entry.
            if(index != -1)
            {
                GameInstaFilterType type = (GameInstaFilterType)index;
                GameInstaFilterData data = contestData.FilterDataDic[type];

                m_ContentImage.material = data.GenerateFilterMaterial();
                m_ContentImage.SetMaterialDirty();
            }
            else
            {
                m_ContentImage.material = null;
            }

            // Stored as sent, so playerFilterType is -1 when no filter is applied.
            contestData.playerFilterType = index;

            // The Next button pulses on each change unless a pulse is already playing.
            if (!m_btnFilterNext.isTweenScaleing)
            {
                m_btnFilterNext.PlayTweenScale();
            }
        }

        private void ChangeStepHandler(ContestStep step)
        {
            // Only the Sticker step is handled here; other steps leave the view unchanged.
            if(step == ContestStep.Sticker)
            {
                m_ScorllFilter.gameObject.SetActive(false);
                m_ScorllSticker.gameObject.SetActive(true);

                m_btnStickerNext.gameObject.SetActive(true);
                m_btnFilterNext.gameObject.SetActive(false);

                m_TitleFilter.SetActive(false);
                m_TitleSticker.SetActive(true);
                _titleText.text = GameLocalization.Get("txt_addstickers");

                // One sticker icon is created for each entry in stickerFileNames, and each is
                // given its index.
                for (int i = 0; i < contestData.stickerFileNames.Count; i++)
                {
                    GameObject prefab_stickerIcon = TallenorLoad.Instantiate("UIPrefabs/ContestStickerItem", m_GridSticker.transform);
                    prefab_stickerIcon.GetComponent<ContestStickerItemView>().SetData(i);
                }

                m_StickerScroll.InitSize();
                m_StickerScroll.SetGridEnable(true);

                m_GridSticker.transform.SetLocal_Y(-10000);
                m_btnDownload.SetActive(true);

                // The download button grows from zero to full size over 0.7 s after a 0.5 s delay.
                m_btnDownload.transform.localScale = Vector3.zero;

                LeanTween.scale(m_btnDownload, Vector3.one, 0.7f).setEase(LeanTweenType.easeOutBack).setDelay(0.5f);
            }
        }

        private void AddStickerHandler(int index, Vector3 worldPos)
        {
            // A zero worldPos means there is no drop point, so a random position from contestData
            // is used.
            Vector3 tmpPos = contestData.getRandomStickerPostion();

            if (!worldPos.Equals(Vector3.zero))
            {
                tmpPos = m_ContentImage.transform.parent.InverseTransformPoint(worldPos);

                // A drop is kept only inside a 292x316 area centred on the origin of the photo's
                // parent, x from -146 to 146 and y from -158 to 158. A drop at local (150, 0) is
                // ignored.
                Rect whiteZone = new Rect(-146, -158, 292, 316);

                if (!(whiteZone.Contains(tmpPos)))
                {
                    return;
                }
            }

            GameObject prefab_stickerOperatateIcon = TallenorLoad.Instantiate("UIPrefabs/ContestStickerOperateItem", m_ContentImage.transform.parent);
            ContestStickerOperateItemView stickerView = prefab_stickerOperatateIcon.GetComponent<ContestStickerOperateItemView>();
            // The new sticker is recorded in contestData.Stickers, which OnSavePhoto walks
            // through, and it starts out selected.
            contestData.Stickers.Add(stickerView);
            stickerView.SetData(index);
            stickerView.isSelected = true;
            prefab_stickerOperatateIcon.transform.localPosition = tmpPos;

            // Adding a sticker hides every sticker icon's hand guide and pulses the Next button.
            ContestStickerItemView[] stickers = m_GridSticker.GetComponentsInChildren<ContestStickerItemView>();
            foreach(ContestStickerItemView sticker in stickers)
            {
                sticker.HideHandGuide();
            }
            
            if (!m_btnStickerNext.isTweenScaleing)
            {
                m_btnStickerNext.PlayTweenScale();
            }
        }
        #endregion
    }
}
