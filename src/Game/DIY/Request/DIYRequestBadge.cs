/*
 * Shows a badge with the number of open DIY requests. The count is read from the injected
 * DIYRequestData on Start and again each time DIYRequestContentAmountChangedSignal fires; each
 * read updates the label, plays a sound when the count grows, and uses LeanTween to scale the
 * badge in when the count is above zero or out when it reaches zero. The message animation starts
 * after the scale-in finishes and stops before the scale-out begins.
 */
using ZenmeNia;
using Game.DIY.Video;
using strange.extensions.signal.impl;
using TabTale;
using UnityEngine;
using UnityEngine.UI;

namespace Game.DIY.Request 
{
    public class DIYRequestBadge : GameView
    {
        [SerializeField]
        private Text _numberText = null;
        /// <summary>
        /// Last count shown. Each refresh compares the new count with it to detect a newly arrived
        /// request.
        /// </summary>
        private int _num = 0;

        [SerializeField]
        private MessageAnimation _messageAnimation = null;

        /// <summary>
        /// Guards Show and Hide, so repeated refreshes that keep the same visibility do not restart
        /// the tweens.
        /// </summary>
        private bool _isShowed = false;

        protected override void Start()
        {
            base.Start();

            // Starts hidden at zero scale; only Show brings it to full size.
            transform.localScale = Vector3.zero;

            // Primes _num with the current count, so the first refresh sees no increase and plays
            // no sound.
            _num = RequestData.ContentDatas.Count;
            RefreshNumber();
        }

        protected override void AddListeners()
        {
            base.AddListeners();

            ContentAmountChangedSignal.AddListener(OnContentChanged);
        }

        protected override void RemoveListeners()
        {
            ContentAmountChangedSignal.RemoveListener(OnContentChanged);

            base.RemoveListeners();
        }

        [Inject]
        public DIYRequestContentAmountChangedSignal ContentAmountChangedSignal { get; set; }

        [Inject]
        public DIYRequestData RequestData { get; set; }

        private void OnContentChanged()
        {
            RefreshNumber();
        }

        private void RefreshNumber()
        {
            int originalNum = _num;
            _num = RequestData.ContentDatas.Count;

            _numberText.text = string.Format("{0}", _num);
            // Example: a count going from 1 to 2 plays the sound; going from 2 to 1, or staying
            // the same, does not.
            if (_num > originalNum) 
            {
                TallenorAudio.PlaySound(GameAudioData.Request_New_Content, false);
            }

            if (_num > 0)
            {
                Show();
            }
            else
            {
                Hide();
            }
        }

        private void Show()
        {
            if (_isShowed)
            {
                return;
            }
            _isShowed = true;

            // Cancels any scale tween still running on this object, so an unfinished hide cannot
            // fight the scale-in.
            LeanTween.cancel(gameObject);
            LeanTween.scale(gameObject, Vector3.one, 0.3f).setOnComplete(()=> {

                _messageAnimation.Play();
            });
        }

        private void Hide()
        {
            if (!_isShowed)
            {
                return;
            }
            _isShowed = false;

            _messageAnimation.Stop();

            LeanTween.cancel(gameObject);
            LeanTween.scale(gameObject, Vector3.zero, 0.3f);
        }
    }
}
