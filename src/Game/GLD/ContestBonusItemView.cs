/*
 * Shows one bonus row for the styling category set in m_StateType. A single completion check
 * drives its icon, colours, background, OK mark and enter button. The percentage comes from the
 * like unit's contest styling factor. The enter button is hidden when the category is complete or
 * during the first guide.
 */
using UnityEngine;
using ZenmeNia;
using UnityEngine.UI;
using TabTale;

namespace Game.GLD
{
    public class ContestBonusItemView : GameView
    {
        [SerializeField]
        private Image imgIcon;
        [SerializeField]
        private Image imgStatus;
        [SerializeField]
        private Image imgOK;
        [SerializeField]
        private Image imgBg;
        [SerializeField]
        private Text txtValue;
        [SerializeField]
        private Text txtTitle;
        [SerializeField]
        private GameObject btnEnter;
        [SerializeField]
        private GameObject goHeart;

        [SerializeField]
        private Sprite sprDUDone;
        [SerializeField]
        private Sprite sprHairDone;
        [SerializeField]
        private Sprite sprMUDone;
        [SerializeField]
        private Sprite sprDUDoing;
        [SerializeField]
        private Sprite sprHairDoing;
        [SerializeField]
        private Sprite SprMuDoing;

        [SerializeField]
        private Sprite sprBgGreen;
        [SerializeField]
        private Sprite sprBgRed;


        [SerializeField]
        private GLDStatisticsFlagType m_StateType = GLDStatisticsFlagType.DressUp;

        [Inject]
        public ContestData contestData { get; set; }

        [Inject]
        public GLDControl gldControl { get; set; }

        protected override void Start()
        {
            base.Start();

            // Every visual below depends on this one value.
            var isFull = gldControl.StatisticsUnit.IsFlagCompleted(m_StateType);
            Debug.LogError(m_StateType + " bonus is full?---->" + isFull);


            // Types other than DressUp, Hair and MakeUp keep the icon's existing sprite, which is
            // still resized to native size.
            if (m_StateType == GLDStatisticsFlagType.DressUp)
            {
                imgIcon.sprite = isFull ? sprDUDone : sprDUDoing;
            }
            else if (m_StateType == GLDStatisticsFlagType.Hair)
            {
                imgIcon.sprite = isFull ? sprHairDone : sprHairDoing;
            }
            else if (m_StateType == GLDStatisticsFlagType.MakeUp)
            {
                imgIcon.sprite = isFull ? sprMUDone : SprMuDoing;
            }
            imgIcon.SetNativeSize();

            var _factor = gldControl.LikeUnit.ContestStylingBonusFactor;
            // The factor is scaled to a percent with no decimals, so 0.15 shows as "+15%".
            txtValue.text = string.Format("+{0:N0}%", _factor * 100);
            // The value and title share one opaque colour when complete and another otherwise.
            txtValue.color = isFull ? CCTool.Color255To1(0x22, 0x81, 0x15, 0xFF) : CCTool.Color255To1(0x76, 0x30, 0x00, 0xFF);
            txtTitle.color = isFull ? CCTool.Color255To1(0x22, 0x81, 0x15, 0xFF) : CCTool.Color255To1(0x76, 0x30, 0x00, 0xFF);

            btnEnter.SetActive(!isFull);
            imgBg.sprite = isFull ? sprBgGreen : sprBgRed;
            imgOK.gameObject.SetActive(isFull);

            // Applied after the completion check, so the first guide hides the enter button even
            // when incomplete.
            if (contestData.InFirstGuide)
            {
                btnEnter.SetActive(false);
            }

        }

        /// <summary>
        /// Both listener overrides only call the base, so this row subscribes to nothing itself.
        /// </summary>
        protected override void AddListeners()
        {
            base.AddListeners();
        }

        protected override void RemoveListeners()
        {
            base.RemoveListeners();
        }

    }
}
