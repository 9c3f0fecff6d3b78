/*
 * A UI button that reports clicks through Onclick with itself as the argument, plays a click
 * sound, and shrinks while pressed. IsEnabled switches between the normal and disabled child
 * objects. Every pointer handler returns early while the button is disabled, so a disabled button
 * neither scales nor raises Onclick.
 */
using ZenmeNia;
using Game;
using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace DrawingBoard
{
    public class DrawingButton : MonoBehaviour, IPointerClickHandler, IPointerDownHandler, IPointerUpHandler
    {
        public enum ButtonID
        {
            None,
            Ok,
            Clean,
            Undo,
            Redo,
        }

        [SerializeField]
        private ButtonID _buttonId;
        public ButtonID ButtonId { get { return _buttonId; } }

        [SerializeField]
        private GameObject _normalGo;
        [SerializeField]
        private GameObject _disableGo;

        private bool _isEnabled = true;
        public bool IsEnabled
        {
            get { return _isEnabled; }
            set
            {
                // Setting the same value skips UpdateStatus; Start applies the initial state
                // because the setter has not run by then.
                if(_isEnabled == value)
                {
                    return;
                }

                _isEnabled = value;
                UpdateStatus();
            }
        }

        /// <summary>
        /// Uniform X/Y scale while pressed, so 0.9 shrinks to 90%; Z stays 1, and release sets
        /// Vector3.one, not the original scale.
        /// </summary>
        [SerializeField]
        private float _pressScale = 0.9f;

        private void Start()
        {
            UpdateStatus();
        }

        private void UpdateStatus()
        {
            if(_isEnabled)
            {
                _normalGo.SetActive(true);
                _disableGo.SetActive(false);
            }
            else
            {
                _normalGo.SetActive(false);
                _disableGo.SetActive(true);
            }
        }

        /// <summary>
        /// Subscribers receive the button and can tell buttons apart by ButtonId.
        /// </summary>
        public event Action<DrawingButton> Onclick;

        void IPointerClickHandler.OnPointerClick(PointerEventData eventData)
        {
            if(!_isEnabled)
            {
                return;
            }

            TallenorAudio.PlaySound(TallenorAudioID.Button_Click_01, false);

            if (Onclick != null)
            {
                Onclick(this);
            }
        }

        void IPointerDownHandler.OnPointerDown(PointerEventData eventData)
        {
            if(!_isEnabled)
            {
                return;
            }

            transform.localScale = new Vector3(_pressScale, _pressScale, 1.0f);
        }

        void IPointerUpHandler.OnPointerUp(PointerEventData eventData)
        {
            if(!_isEnabled)
            {
                return;
            }

            transform.localScale = Vector3.one;
        }
    }
}
