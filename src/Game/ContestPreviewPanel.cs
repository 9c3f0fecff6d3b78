/*
 * Popup that previews the player's contest photo and animates a vote count. Start builds the photo
 * from playerPhotoDict key 0, the player's stickers and filter, then shows the contest aside.
 * OnShowFinished starts ShowCount, which tweens the number, plays hearts and a looping sound. It
 * allows manual close after 2 s and closes itself after 4.5 s. CloseBtnClick stops the sound and
 * hides the aside.
 */
using System.Collections;
using System.Collections.Generic;
using ZenmeNia;
using TabTale;
using UnityEngine;
using UnityEngine.UI;

namespace Game
{
    public class ContestPreviewPanel : TallenorGenericPopupBase
    {
        [Inject]
        public ContestData contestData { get; set; }

        [Inject]
        public Game.GLD.GLDControl gldControl { get; set; }


        [SerializeField]
        private Text txtCount;
        [SerializeField]
        private Text m_TitleText;
        [SerializeField]
        private Image m_ContentImage;

        [SerializeField]
        private ParticleSystem m_PsHeart;

        [Inject]
        public AsideShowSignal asideShowSignal { get; set; }
        [Inject]
        public AsideHideSignal asideHideSignal { get; set; }

        /// <summary>
        /// Set by ShowCount after 2 s; until then OnBtnClose ignores presses.
        /// </summary>
        bool isCanClose;

        protected override void Start()
        {
            base.Start();
            txtCount.text = "0";

            m_TitleText.text = contestData.currentSelectStageInfo.titleName;
            m_ContentImage.sprite = CCTool.TextureToSprite(contestData.playerPhotoDict[0]);
            contestData.CreateStickers(m_ContentImage.transform.parent, contestData.playerStickerSaveInfos);

            int filterType = contestData.playerFilterType;
            // -1 means no filter; other values index FilterDataDic through the GameInstaFilterType
            // cast.
            if (filterType != -1)
            {
                var filterConfig = contestData.FilterDataDic[(GameInstaFilterType)filterType];
                m_ContentImage.material = filterConfig.GenerateFilterMaterial();
                m_ContentImage.SetMaterialDirty();
            }

            asideShowSignal.Dispatch(AsideType.Contest_VoteForOther);
        }

        protected override void OnShowFinished()
        {
            base.OnShowFinished();

            StartCoroutine(ShowCount());
        }

        IEnumerator ShowCount()
        {
            float total = 100;
            float targetVal = UnityEngine.Random.Range(0.1f, 0.25f);
            // Tween length is 10 to 25 s, but the coroutine cancels it and closes after 4.5 s.
            // With easeOutExpo most of the count to 100 is already shown by then. Example:
            // targetVal 0.2 gives a 20 s tween.
            float time = total * targetVal;
            LeanTween.value(txtCount.gameObject, val =>
            {
                txtCount.text = Mathf.CeilToInt(val).ToString();
            }, 0, total, time).setEase(LeanTweenType.easeOutExpo).setDelay(0.5f);
            m_PsHeart.Play();
            TallenorAudio.PlayOnTarget(txtCount.gameObject, TallenorAudioID.Contest_Score_Raising , true);

            yield return new WaitForSeconds(2.0f);
            isCanClose = true;

            yield return new WaitForSeconds(2.5f);
            m_PsHeart.Stop();
            LeanTween.cancel(txtCount.gameObject);
            CloseBtnClick();
        }

        public void OnBtnClose()
        {
            if (isCanClose)
            {
                CloseBtnClick();
            }
        }

        protected override void CloseBtnClick()
        {
            // The score sound is started with looping in ShowCount, so it must be stopped here on
            // either close path.
            TallenorAudio.StopOnTarget(txtCount.gameObject);

            asideHideSignal.Dispatch(false);
            base.CloseBtnClick();
        }
    }
}
