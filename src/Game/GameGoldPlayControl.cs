/*
 * Drives the on-screen gold counter, whose value is the main role's Likes from the leaderboard
 * unit. A purchase arrives as GoldBuyItemSignal. The price is then counted down while three gold
 * pieces fly from the icon to the buying button, touch input is blocked, and GoldReleaseLockSignal
 * is sent at the end. GoldUpdateSignal either reloads the value or animates a gain, and a store
 * update or re-enabling after a disable reloads it. totalPrice is the number shown and targetPrice
 * is where the running count animation ends.
 */
using UnityEngine;
using ZenmeNia;
using UnityEngine.UI;
using System.Collections;
using TabTale;
using Game.GLD;

namespace Game
{
    public class GameGoldPlayControl : GameView
    {
        [SerializeField]
        Transform m_Icon = null;

        [SerializeField]
        Text m_Count = null;

        [SerializeField]
        Transform m_FlyNumberParent = null;

        [SerializeField]
        private Transform m_PlusIcon = null;

        private Transform m_Target;

        private int perGoldPrice = 200;
        private int itemPrice;
        private int totalPrice;
        private bool isInfinity = false;
        private float moveTime = 0.4f;
        private GameButtonStateControl buttonControl;

        [Inject]
        public GoldBuyItemSignal goldBuySignal { get; set; }

        [Inject]
        public GoldReleaseLockSignal m_GoldReleaseSignal { get; set; }

        [Inject]
        public GoldUpdateSignal mGoldUpdateSignal { get; set; }
        
        [Inject]
        public GLDControl gldControl { get; set; }

        [Inject]
        public TallenorStoreUpdateStateSignal m_UpdateStateSingal { get; set; }
        
        // Use this for initialization
        override protected void Start()
        {
            base.Start();

            if (m_PlusIcon == null && m_Icon != null)
            {
                // When no plus icon is assigned, a child named "plus" of the icon's parent is
                // used, if one exists.
                m_PlusIcon = m_Icon.transform.parent.Find("plus");
            }

            InitCount();
        }

        override protected void OnEnable()
        {
            base.OnEnable();
            // CanUpdate is set in OnDisable, so re-enabling reloads a count that may have changed
            // while hidden; the first enable is covered by Start instead.
            if (CanUpdate)
            {
                InitCount();
                CanUpdate = false;
            }
        }

        override protected void AddListeners()
        {
            base.AddListeners();

            goldBuySignal.AddListener(readyToMoveGold);
            mGoldUpdateSignal.AddListener(GetGoldUpdate);
            m_UpdateStateSingal.AddListener(OnStoreUpdate); 
        }
        override protected void RemoveListeners()
        {
            goldBuySignal.RemoveListener(readyToMoveGold);
            mGoldUpdateSignal.RemoveListener(GetGoldUpdate);
            m_UpdateStateSingal.RemoveListener(OnStoreUpdate);

            base.RemoveListeners();
        }

        private void readyToMoveGold(GameButtonStateControl button)
        {
            // The button supplies both the destination and the price, and it is kept so each
            // arriving piece can call PlayGoldRelease on it.
            m_Target = button.GetGoldTrans(); 
            buttonControl = button;
            itemPrice = button.GetPrice();
            StartCoroutine(PlayGoldAnim());
        }

        void InitCount()
        {
            totalPrice = gldControl.LeaderboardUnit.MainRoleRankData.Likes;

            UpdatePriceText();
        }

        private bool CanUpdate;
        private Coroutine goldAnimCorou;
        private int targetPrice;
        protected override void OnDisable()
        {
            base.OnDisable();

            CanUpdate = true;
        }

        void GetGoldUpdate(int addGoldNum, bool isFix)
        {
            // The fixed path reloads the true value, discards any running gain animation, cancels
            // the text tweens and restores normal scale.
            if (isFix) //用於一進遊戲就進行更新（校正）
            {
                InitCount();

                if (goldAnimCorou != null)
                {
                    StopCoroutine(goldAnimCorou);
                    goldAnimCorou = null;
                    LeanTween.cancel(m_Count.gameObject);
                    LeanTween.scale(m_Count.gameObject, Vector3.one, 0.2f);
                }
            }
            else
            {
                // A gain that arrives mid-animation first jumps to the old target so gains add up:
                // showing 100 on the way to 150, a further +30 sets 150 and animates to 180.
                if (goldAnimCorou != null)
                {
                    StopCoroutine(goldAnimCorou);
                    goldAnimCorou = null;
                    totalPrice = targetPrice;
                    LeanTween.cancel(m_Count.gameObject);
                }

                // An inactive object cannot start coroutines, so in that case the value is applied
                // directly.
                if (gameObject.activeSelf == true)
                {
                    targetPrice = totalPrice + addGoldNum;
                    goldAnimCorou = StartCoroutine(TextUpdate());
                }
                else
                {
                    totalPrice += addGoldNum;
                    UpdatePriceText();
                }
            }

        }

        private bool isPlayingArrive = false;
        IEnumerator PlayGoldAnim()
        {
            TallenorMainController.Instance.TouchEnable = false; // 增加點擊事件過濾
            int tGoldCount = 3;
            int tTotalCount = 3;   // 應付完之後應該剩下多少(理論上應該會更新，不會有變化)
            // The target is computed from the shown total, e.g. 1,000 shown and a price of 200
            // counts down to 800; the stored likes are not changed here.
            targetPrice = totalPrice - itemPrice;

            StartCoroutine(TextUpdate());

            // Three pieces start 0.15 s apart and only the last is awaited; since all share
            // moveTime, the earlier pieces have landed by the time touch is restored.
            while (tGoldCount >= 1)
            {
                if (tGoldCount == 1)
                    yield return StartCoroutine(PlayGoldCostAnim());
                else
                {
                    StartCoroutine(PlayGoldCostAnim());
                    yield return new WaitForSeconds(0.15f);
                }
                tGoldCount--;
            }
            TallenorMainController.Instance.TouchEnable = true;  // 增加點擊事件過濾
            m_GoldReleaseSignal.Dispatch();

            yield break;
        }

        IEnumerator PlayGoldCostAnim()
        {
            GameObject tGold = TallenorLoad.Instantiate("Gold_Prefab", transform, TallenorLoad.TransStayOption.Local);
            tGold.transform.position = m_Icon.position;
            tGold.transform.localScale = Vector3.one * 0.8f;

            TallenorAudio.PlaySound(TallenorAudioID.Coins_Drop, false);

            LeanTween.move(tGold, m_Target.position, moveTime).setEase(LeanTweenType.easeInOutSine);
            // The button reacts when each piece finishes shrinking, which is the moment it reaches
            // the target, because both tweens last moveTime.
            LeanTween.scale(tGold, Vector3.one * 0.4f, moveTime).setEase(LeanTweenType.easeInOutSine).onComplete = () =>
            {
                if (buttonControl != null)
                    buttonControl.PlayGoldRelease();
            };

            yield return new WaitForSeconds(moveTime);
            Destroy(tGold);

            yield break;
        }

        /// <summary>
        /// The number is tweened from totalPrice to targetPrice over 0.7 s and the text is
        /// rewritten at each step. The completion callback snaps to the exact target because tween
        /// values are truncated to int. The text pops to 1.2 scale and starts shrinking back after
        /// 0.5 s, independently of the value tween.
        /// </summary>
        IEnumerator TextUpdate()
        {
            float time = 0.7f;
            LeanTween.scale(m_Count.gameObject, Vector3.one * 1.2f, 0.2f);
            LeanTween.value(m_Count.gameObject, (float price) =>
            {
                totalPrice = (int)price;
                UpdatePriceText();
            }, totalPrice, targetPrice, time).setOnComplete(() =>
            {
                totalPrice = targetPrice;
                UpdatePriceText();
            });

            yield return new WaitForSeconds(0.5f);
            LeanTween.scale(m_Count.gameObject, Vector3.one, 0.2f);
        }

        private void UpdatePriceText()
        {
            if (isInfinity)
            {
                m_Count.text = "99,999+";

                if (m_PlusIcon != null)
                {
                    m_PlusIcon.gameObject.SetActive(false);
                }
            }
            else
            {
                // N0 adds group separators and no decimals, e.g. 12345 becomes "12,345" under an
                // English culture.
                m_Count.text = string.Format("{0:N0}", totalPrice);

                if (m_PlusIcon != null)
                {
                    m_PlusIcon.gameObject.SetActive(true);
                }
            }
        }

        public void AddGold()
        {
        }

        public void PlayGoldArrive()
        {
            // Calls are ignored while a pulse is running; the pulse's completion callback clears
            // the flag.
            if (isPlayingArrive)
            {
                return;
            }

            isPlayingArrive = true;

            m_Icon.transform.localScale = Vector3.one;
            LeanTween.cancel(m_Icon.gameObject);
            LeanTween.scale(m_Icon.gameObject, Vector3.one * 1.3f, 0.15f).setRepeat(2).setLoopPingPong().setOnComplete(() =>
            {
                isPlayingArrive = false;
            });

            var particle = m_Icon.GetComponentInChildren<ParticleSystem>();
            // Particles start only when they are not already playing, so repeated arrivals do not
            // restart them.
            if (particle != null && particle.isPlaying == false)
            { 
                particle.Play();
            }
        }

        void OnStoreUpdate()
        {
            InitCount();
        }
    }

}
