/*
 * One selectable item in a tool's content grid. On Start it tints every indicator image with Color
 * and applies its selection state. Setting IsSelected shows or hides the select object and sets
 * the Animator's "RunScale" bool. A click plays a sound and raises Onclick with this item, leaving
 * the selection choice to the listener.
 */
using System;
using ZenmeNia;
using Game;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace DrawingBoard
{
    public class DrawingToolContent : MonoBehaviour, IPointerClickHandler
    {
        [SerializeField] private Image[] _indicatorImages;
        [SerializeField] private GameObject _selectGo;
        private Animator _selectionAnimator;
        [SerializeField] private bool _isSelected = false;
        /// <summary>
        /// Read only in Start, so changing it afterwards does not retint the images.
        /// </summary>
        public Color Color = Color.white;

        // Use this for initialization
        void Start()
        {
            // Tinting runs before UpdateStatus, and both run once, when Unity first starts this
            // component.
            InitIndicatorColors();
            UpdateStatus();
        }

        public Image[] IndicatorImages
        {
            get { return _indicatorImages; }
        }

        private void InitIndicatorColors()
        {
            if (_indicatorImages == null || _indicatorImages.Length <= 0)
            {
                return;
            }

            foreach (var image in _indicatorImages)
            {
                image.color = Color;
            }
        }

        public Animator SelectionAnimator
        {
            // Finds the Animator on the same GameObject on first use and keeps it for later calls.
            get { return _selectionAnimator ?? (_selectionAnimator = GetComponent<Animator>()); }
        }

        public Boolean IsSelected
        {
            get { return _isSelected; }
            set
            {
                if (_isSelected == value)
                {
                    return;
                }

                _isSelected = value;
                UpdateStatus();
            }
        }

        private void UpdateStatus()
        {
            _selectGo.SetActive(IsSelected);
            // The animator bool follows the selection state, so the scale animation runs while the
            // item is selected.
            SelectionAnimator.SetBool("RunScale", IsSelected);
        }

        public event Action<DrawingToolContent> Onclick;

        void IPointerClickHandler.OnPointerClick(PointerEventData eventData)
        {
            // 点击音效
            TallenorAudio.PlaySound(TallenorAudioID.Button_Click_01);

            if (Onclick != null)
            {
                Onclick(this);
            }
        }
    }
}
