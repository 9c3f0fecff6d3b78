/*
 * A popup that shows the player's shots and a progress bar while photos are being produced. Start
 * fills each content image from playerPhotoDict slots 1 onward, using m_AskSprite for any empty
 * slot, and eases the bar to 0.3 over 3 s. Each signalCreateFactoryPhotoProgress value retargets
 * the bar, and a value of 1 or more closes the popup 1.5 s later. Meanwhile, two stripe images
 * scroll sideways in Update.
 */
#define Response
using UnityEngine;
using UnityEngine.UI;
using ZenmeNia;

namespace Game
{
    public class ContestFullPhotoPanel : TallenorGenericPopupBase
    {
        [SerializeField] private Image m_ProgressMask = null;
        [SerializeField] private Image m_ProImg1 = null;
        [SerializeField] private Image m_ProImg2 = null;

        [SerializeField] private Image[] m_ContentImages;

        [SerializeField] private Sprite m_AskSprite;

        [Inject]
        public ContestData contestData { get; set; }

        readonly int PRO_IMG_W = 600;
        protected override void Start()
        {
            base.Start();
            m_ProgressMask.fillAmount = 0;

            m_ProImg1.transform.SetLocal_X(0);
            // The second stripe starts one width (600) to the left of the first, so the two tile
            // without a gap.
            m_ProImg2.transform.SetLocal_X(m_ProImg1.transform.localPosition.x - PRO_IMG_W);

            for (int i = 0; i < m_ContentImages.Length; i++)
            {
                // Image i shows slot i+1, because slot 0 holds the picked photo.
                if (contestData.playerPhotoDict.ContainsKey(i+1))
                {
                    m_ContentImages[i].sprite = CCTool.TextureToSprite(contestData.playerPhotoDict[i + 1]);
                }
                else
                {
                    m_ContentImages[i].sprite = m_AskSprite;
                    m_ContentImages[i].SetNativeSize();
                }
            }

            LeanTween.value(m_ProgressMask.gameObject, updateProgress, 0, 0.3f, 3f);
        }

        protected override void AddListeners()
        {
            base.AddListeners();

            contestData.signalCreateFactoryPhotoProgress.AddListener(createPhotoHandler);
        }

        protected override void RemoveListeners()
        {
            base.RemoveListeners();

            contestData.signalCreateFactoryPhotoProgress.RemoveListener(createPhotoHandler);
        }

        private void updateProgress(float val)
        {
            m_ProgressMask.fillAmount = val;
        }

        private void createPhotoHandler(float val)
        {
            // Cancels the running fill tween and eases from the current fill to the new value over
            // 1 s, so the bar never jumps.
            LeanTween.cancel(m_ProgressMask.gameObject);
            LeanTween.value(m_ProgressMask.gameObject, updateProgress, m_ProgressMask.fillAmount, val, 1f);

            // A value of 1 or more means done; Finish runs 1.5 s after this last tween starts.
            if (val >= 1f)
            {
                LeanTween.delayedCall(1.5f, Finish);
            }
        }

        void Update()
        {
            // Each stripe moves one unit per frame, so the scroll speed follows the frame rate. A
            // stripe past x 600 jumps to 600 left of the other one: at 601 with the other at 1, it
            // moves to -599.
            int step = 1;
            
            m_ProImg1.transform.AddLocal_X(step);
            m_ProImg2.transform.AddLocal_X(step);

            if (m_ProImg1.transform.localPosition.x > PRO_IMG_W)
            {
                m_ProImg1.transform.SetLocal_X(m_ProImg2.transform.localPosition.x - PRO_IMG_W);
            }

            if (m_ProImg2.transform.localPosition.x > PRO_IMG_W)
            {
                m_ProImg2.transform.SetLocal_X(m_ProImg1.transform.localPosition.x - PRO_IMG_W);
            }
        }

        void Finish()
        {
            // Stops any tweens on the popup object before closing.
            LeanTween.cancel(gameObject);
            ClosePopup();
        }
    }
}
