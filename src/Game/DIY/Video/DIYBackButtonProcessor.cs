/*
 * Passes the platform back button on to a DIY screen's close button. It subscribes to
 * IBackButtonService when listeners are added and unsubscribes when they are removed. On a press
 * it claims the event only while the owner reports the back button as held. It then clicks the
 * owner's close button, but only if the owner is showing and that button is active. The owner is
 * looked up lazily from the inspector field or from a component on this object.
 */
using UnityEngine;
using ZenmeNia;
using TabTale;

namespace Game.DIY.Video
{
    public class DIYBackButtonProcessor : GameView, IBackButtonListener
    {
        [SerializeField]
        private MonoBehaviour _ownerEntity;

        private IDIYBackButtonOwner _owner;
        /// <summary>
        /// The owner is cached once found; while none is found, the lookup is tried again on each
        /// access.
        /// </summary>
        private IDIYBackButtonOwner Owner {
            get {
                if (_owner == null) {
                    if (_ownerEntity == null) {
                        // With no owner set in the inspector, a back button owner on this object is tried.
                        _ownerEntity = this.GetComponent<IDIYBackButtonOwner>() as MonoBehaviour;
                    }
                    if (_ownerEntity != null) {
                        System.Type ownerType = _ownerEntity.GetType();
                        // The inspector field can hold any MonoBehaviour, and only one that
                        // implements IDIYBackButtonOwner becomes the owner.
                        if (typeof(IDIYBackButtonOwner).IsAssignableFrom(ownerType)) {
                            _owner = _ownerEntity as IDIYBackButtonOwner;
                        }
                    }
                }
                return _owner;
            }
        }

        //unity methods
        protected override void AddListeners() {
            base.AddListeners();
            SubscribeToBackButtonEvent();
        }

        protected override void RemoveListeners() {
            UnSubscribeFromBackButtonEvent();
            base.RemoveListeners();
        }
                
        private bool IsBackButtonHolded {
            get {
                return Owner != null && Owner.IsBackButtonHolded;
            }
        }

        private void TriggerCloseButton() {
            if (Owner == null || !Owner.IsShowed) {
                return;
            }
            TallenorUINormalButton closeButton = Owner.CloseButton;
            if (closeButton == null || !closeButton.gameObject.activeSelf) {
                return;
            }
            // Builds the click id from ButtonID or ButtonKey, whichever the button is set to use,
            // the same way a real click would.
            TallenorUIButtonIDProperty clickButtonId = closeButton.UseButtonID ? new TallenorUIButtonIDProperty(closeButton.ButtonID) : new TallenorUIButtonIDProperty(closeButton.ButtonKey);
            closeButton.uiButtonTriggerClickSignal.Dispatch(clickButtonId);
        }

        //back button event
        [Inject]
        public IBackButtonService BackButtonService { get; set; }

        public void SubscribeToBackButtonEvent() {
            BackButtonService.AddListener(this);
        }

        public void UnSubscribeFromBackButtonEvent() {
            BackButtonService.RemoveListener(this);
        }

        /// <summary>
        /// Returns true whenever the owner holds the back button, even when no close click was
        /// sent.
        /// </summary>
        public bool HandleBackButtonPress() {
            if (!IsBackButtonHolded) {
                return false;
            }
            TriggerCloseButton();
            return true;
        }

    }

}
