/*
 * Runs the catwalk photo stage of the contest, then the choice of one photo out of three. When the
 * how-to-play popup closes, the main camera is tweened into place and given
 * ContestCatwalkCameraControl. After that, contestData signals drive the photo prompts, the
 * shutter presses and the miss effects. After the third shot the camera control is removed, the 2D
 * background is shown and ChangeToSelect flies the small thumbnails up as large photos. Clicking
 * one of them copies that shot into slot 0 of contestData.playerPhotoDict and reveals the Next
 * button.
 */
#define Response
using ZenmeNia;
using Game.GLD;
using System.Collections;
using System.Collections.Generic;
using TabTale;
using UnityEngine;
using UnityEngine.UI;

namespace Game
{
    public class ContestCatwalkView : GameView
    {
        [SerializeField] private GameObject CatwalkParent;
        [SerializeField] private GameObject m_ImageShield;
        [SerializeField] private GameObject m_btnNext;
        [SerializeField] private GameObject m_GoldTarget;
        [SerializeField] private GameObject[] m_SmallPhotos;
        [SerializeField] private GameObject[] m_BigPhotos;

        [SerializeField] private GameObject takePhotoButton;
        [SerializeField] private Image CatwalkProgressImage;
        [SerializeField] private TimerFrameRotate m_Timer;

        [SerializeField] private GameObject bg_2d;
        [SerializeField] private GameObject bg_side;
        [SerializeField] private Text _textTitle;

        [Inject]
        public ContestData contestData { get; set; }

        [Inject]
        public GLDControl gldControl { get; set; }

        [Inject]
        public TallenorRoleControl roleControl { get; set; }

        [Inject]
        public TallenorPopupClosedSignal popupClosedSignal { get; set; }

        [Inject]
        public TallenorUIButtonClickSignal uiButtonClickSignal { get; set; }

        [Inject]
        public AsideShowSignal asideShowSignal { get; set; }

        [Inject]
        public AsideHideSignal asideHideSignal { get; set; }

        int needCount = 0;
        bool isFrontPhone;
        /// <summary>
        /// Set to 1 in Start. OnTakePhotoHandler sends the current value with each shot and then
        /// increments it, so it reads 4 after three shots. OnCreatePhotoItemHandler also compares
        /// against it.
        /// </summary>
        int m_CreatePhotoCount;
        bool isCanCreatePhoto;
        int missCount = 0;
        int totalCount = 0;
        bool isUIRoleMoving;
        /// <summary>
        /// Hand guides over the large photos. They are created only when no photo has been picked
        /// 2.5 s after the photos land, and all are hidden on the first pick.
        /// </summary>
        List<CCGuideManager> guideManagers;

        protected override void Start()
        {
            base.Start();

            // The progress bar group stays hidden from the start of this view.
            CatwalkProgressImage.transform.parent.gameObject.SetActive(false);

            isFrontPhone = CCRandom.Bool;
            // The first shot is sent as photo 1, which matches playerPhotoDict slots 1 to 3.
            m_CreatePhotoCount = 1;          
        }

        protected override void AddListeners()
        {
            base.AddListeners();

            // Every listener added here is removed in RemoveListeners. Keep the two lists matched
            // so that no handler outlives the view.
            popupClosedSignal.AddListener(OnPopupCloseHandler);
            uiButtonClickSignal.AddListener(OnUIButtonClick);

            contestData.signalCreatePhotoCatwalkItem.AddListener(OnCreatePhotoItemHandler);
            contestData.signalTakePhoto.AddListener(OnTakePhotoHandler);
            contestData.signalCatwalkEffect.AddListener(OnCatwalkEffectHander);
        }

        protected override void RemoveListeners()
        {
            base.RemoveListeners();

            popupClosedSignal.RemoveListener(OnPopupCloseHandler);
            uiButtonClickSignal.RemoveListener(OnUIButtonClick);

            contestData.signalCreatePhotoCatwalkItem.RemoveListener(OnCreatePhotoItemHandler);
            contestData.signalTakePhoto.RemoveListener(OnTakePhotoHandler);
            contestData.signalCatwalkEffect.RemoveListener(OnCatwalkEffectHander);

        }

        protected void OnPopupCloseHandler(string key)
        {
            // The camera intro starts only when the closed popup is ContestHowToPlay.
            if(key == "ContestHowToPlay")
            {
                StartCoroutine(MoveCamera());
            }
        }

        private void OnTakePhotoHandler()
        {            
            // Shots are sent as 1, 2 and 3. After the third dispatch the count becomes 4, which
            // hides the shutter button and runs CheckFullPhoto 2 s later.
            contestData.signalCatwalkShotPhoto.Dispatch(m_CreatePhotoCount);
            m_CreatePhotoCount++;
            if(m_CreatePhotoCount > 3)
            {
                takePhotoButton.SetActive(false);
                StartCoroutine(ZenmeNia.TallenorWait.WaitForTime(2f, CheckFullPhoto));
            }
        }

        private void OnCreatePhotoItemHandler()
        {
            // Nothing is spawned once the count reaches MAX_PHOTO_COUNT (3) or while
            // isCanCreatePhoto is false.
            if(m_CreatePhotoCount >= MAX_PHOTO_COUNT || !isCanCreatePhoto)
            {
                return;
            }
            
            float progres = CatwalkProgressImage.fillAmount;
            // An item spawns when the progress fill has passed the threshold for an item that has
            // not yet been made. For example, fill 0.5 with count 1 passes Phase_Second (0.48) and
            // 1 < 2, so the count becomes 2 and one item spawns.
            if( (progres > Phase_First && m_CreatePhotoCount < 1) || (progres > Phase_Second && m_CreatePhotoCount < 2) || (progres > Phase_Third && m_CreatePhotoCount < 3))
            {                                
                m_CreatePhotoCount++;

                ContestAnimationData animData = (ContestAnimationData) roleControl.CurRole.Animation.SceneAnimData;
                // Sets the static animation phase shared through ContestAnimationData back to
                // Normal before the item appears.
                ContestAnimationData.gamePhase = ContestAnimationData.GameAnimationPhase.Normal;

                GameObject prefab_CCItem = TallenorLoad.InstantiateOrCreate("UIPrefabs/ContestCatwalkItem", CatwalkParent.transform);
                // The item is placed at a random catwalk position taken from contestData and is
                // given m_GoldTarget.
                prefab_CCItem.GetComponent<ContestCatwalkItemView>().SetData(contestData.getCatwalkRandomPostion(true), false, m_GoldTarget, true, false);
            }
            
        }

        #region CheckFullPhoto
        private IEnumerator MoveCamera()
        {
            // The camera snaps to the start pose first, so both 2 s tweens run from the same pose
            // every time.
            Camera.main.transform.localPosition = new Vector3(0, 2.29f, 8.2f);
            Camera.main.transform.localEulerAngles = new Vector3(10, 180, 0);

            LeanTween.moveLocal(Camera.main.gameObject, new Vector3(0, 1.44f, 3.05f), 2f).setEase(LeanTweenType.easeOutQuad);
            LeanTween.rotateLocal(Camera.main.gameObject, new Vector3(11.56f, 180, 0), 2f).setEase(LeanTweenType.easeOutQuad);
            yield return new WaitForSeconds(2f);

            // The control component is added only after the tweens end. CheckFullPhoto removes it
            // again.
            Camera.main.gameObject.AddComponent<ContestCatwalkCameraControl>();
        }

        void OnCatwalkEffectHander(ContestCatwalkEffectType effectType)
        {
             
            // Every third miss (3, 6, 9, ...) plays the miss sound and dispatches
            // signalRolePlayLoser. totalCount counts every effect, misses included.
            if (effectType == ContestCatwalkEffectType.Miss)
            {
                missCount++;
                if(missCount > 0 && missCount % 3 == 0)
                {
                    TallenorAudio.PlayOnTarget(gameObject, TallenorAudioID.Contest_Miss);
                    contestData.signalRolePlayLoser.Dispatch();
                }                
            }
            totalCount++;
        }

        private void CheckFullPhoto()
        {
            // Hides the catwalk items, removes the camera control if it is still attached and
            // swaps the side background for the 2D one before the photos are laid out.
            CatwalkParent.SetActive(false);

            ContestCatwalkCameraControl ctrl = Camera.main.gameObject.GetComponent<ContestCatwalkCameraControl>();
            if (ctrl != null)
            {
                Destroy(ctrl);
            }
            bg_2d.SetActive(true);
            bg_side.SetActive(false);
            StartCoroutine(ChangeToSelect());
           
        }

        bool isMoving;

        private IEnumerator ChangeToSelect()
        {
            // While isMoving is true, OnUIButtonClick ignores photo clicks, until every large
            // photo has arrived.
            isMoving = true;

            yield return new WaitForEndOfFrame();
            // Target x for each large photo. m_BigPhotos may hold at most three entries, each
            // paired by index with an entry of m_SmallPhotos.
            int[] endPosX = { -330, 0, 330 };
            float time = 0.4f;

            for (int i = 0; i < m_BigPhotos.Length; i++)
            {
               
                m_BigPhotos[i].SetActive(true);
                Image ContentImage = m_BigPhotos[i].transform.Find("content").GetComponent<Image>();
                ContentImage.sprite = m_SmallPhotos[i].GetComponent<ContestCatwalkPhotoItemView>().m_Photo.sprite;
                m_SmallPhotos[i].transform.gameObject.SetActive(false);

                // Each large photo starts where its thumbnail sits, converted into the large
                // photo's parent space, at half scale. It then moves to its slot at full size over
                // 0.4 s. Photos go one after another, so three take 1.2 s.
                Vector3 FromPos = m_BigPhotos[i].transform.parent.InverseTransformPoint(m_SmallPhotos[i].transform.position);

                m_BigPhotos[i].transform.localPosition = FromPos;
                m_BigPhotos[i].transform.localScale = Vector3.one * 0.5f;

                LeanTween.moveLocal(m_BigPhotos[i], new Vector3(endPosX[i], 0, 0), time);
                LeanTween.scale(m_BigPhotos[i], Vector3.one, time);

                yield return new WaitForSeconds(time);
            }

            isMoving = false;

            // The title text changes to the photo-selection prompt once all photos are in place.
            _textTitle.text = GameLocalization.Get("txt_covershoot_select_photo");

            // The filter and sticker view is spawned here but parks off-screen. Its Start reads
            // photo slot 1 for the filter icons, and slot 0 is read only later, by its StartStep.
            CreateFilterSticker();

            yield return new WaitForSeconds(2.5f);

            // An active Next button means a pick has already been made. Without one, a hand guide
            // points at each large photo.
            if (!m_btnNext.activeSelf)
            {
                guideManagers = new List<CCGuideManager>();

                for (int i = 0; i < m_BigPhotos.Length; i++)
                {
                    CCGuideManager guideManager = CCGuideManager.Create(m_BigPhotos[i].transform.parent);
                    guideManager.ShowHandClick(m_BigPhotos[i].transform.position);
                    guideManagers.Add(guideManager);
                }
            }
        }

        #endregion
        #region Tools
        private void CreateFilterSticker()
        {
            string prefabName = "UIPrefabs/Prefab_FilterSticker";
            // Instantiated under this view's parent and stored on contestData.StepFilterSticker.
            GameObject prefab_obj = TallenorLoad.InstantiateOrCreate(prefabName, transform.parent, TallenorLoad.TransStayOption.Local);
            prefab_obj.SetActive(true);
            contestData.StepFilterSticker = prefab_obj;
        }
        /// <summary>
        /// Fill thresholds of CatwalkProgressImage that gate the three photo items in
        /// OnCreatePhotoItemHandler.
        /// </summary>
        readonly float Phase_First = 0.2f;
        readonly float Phase_Second = 0.48f;
        readonly float Phase_Third = 0.73f;
        readonly int MAX_PHOTO_COUNT = 3;
        #endregion

        #region IFilter
        protected void OnUIButtonClick(TallenorUINormalButton button)
        {
            // Ignored while the view is inactive, for buttons flagged UseButtonID, and while
            // ChangeToSelect is still moving the photos.
            if (!gameObject.activeInHierarchy || button.UseButtonID || isMoving)
                return;

            string buttonKey = button.ButtonKey;

            int selectIndex = -1;

            // Only the three photo keys map to an index. Any other key leaves selectIndex at -1
            // and does nothing.
            switch (buttonKey)
            {
                case "btnSelectPhoto1": selectIndex = 0; break;
                case "btnSelectPhoto2": selectIndex = 1; break;
                case "btnSelectPhoto3": selectIndex = 2; break;
            }

            if (selectIndex != -1)
            {
                for (int i = 0; i < m_BigPhotos.Length; i++)
                {
                    var photo = m_BigPhotos[i].GetComponent<TallenorUISelectableButton>();
                    photo.IsSelected = selectIndex == i;
                }

                // Slot 0 holds the chosen photo and slots 1 to 3 hold the shots. Picking
                // btnSelectPhoto2 (index 1) copies slot 2 into slot 0, and each later pick
                // overwrites slot 0 again.
                contestData.playerPhotoDict[0] = contestData.playerPhotoDict[selectIndex + 1];
                
                // On the first pick only, this reveals Next, dispatches asideHideSignal with false
                // and puts a hand guide on Next.
                if (!m_btnNext.activeSelf)
                {
                    m_btnNext.SetActive(true);

                    asideHideSignal.Dispatch(false);

                    CCGuideManager guideManager = CCGuideManager.Create(m_btnNext.transform);
                    guideManager.ShowHandClick(m_btnNext.transform.position);
                }

                // Any pick hides the hand guides over the photos.
                if(guideManagers != null)
                {
                    foreach (CCGuideManager guide in guideManagers)
                    {
                        guide.HideHandClick();
                    }
                }
            }
        }        
        #endregion
    }
}
