/*
 * Abstract base for a clickable tool button that switches between a normal object and a selected
 * object, and builds its own grid of content items. Subclasses give the item count and fill each
 * item. InitContents instantiates ContentPrefab under the grid once per item, hooks up the
 * caller's click handler and passes the item's index to InitContent. A click plays a sound and
 * raises Onclick with the tool, so the listener decides which tool becomes selected.
 */
using System;
using ZenmeNia;
using Game;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace DrawingBoard
{
    public abstract class DrawingTool : MonoBehaviour, IPointerClickHandler
    {
        [SerializeField] private GameObject _normalGo;
        [SerializeField] private GameObject _selectGo;
        [SerializeField] private bool _isSelected = false;

        [Header("Content")]
        public DrawingDrawer DrawerPrefab;
        public DrawingToolContent ContentPrefab;

        protected abstract int ContentCount { get; }
        protected abstract void InitContent(DrawingToolContent toolContent, int index);

        private void Start()
        {
            // Applies the serialized starting value of _isSelected, since the setter only
            // refreshes on a change.
            UpdateStatus();
        }

        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                // Setting the current value again returns early, so the objects are toggled only
                // on a real change.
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
            _normalGo.SetActive(!IsSelected);
            _selectGo.SetActive(IsSelected);
        }

        public event Action<DrawingTool> Onclick;

        void IPointerClickHandler.OnPointerClick(PointerEventData eventData)
        {
            // 点击音效
            TallenorAudio.PlaySound(TallenorAudioID.Button_Click_01);

            if (Onclick != null)
            {
                Onclick(this);
            }
        }

        public DrawingToolContent[] InitContents(GridLayoutGroup grid, Action<DrawingToolContent> onClickAction)
        {
            var contentCount = ContentCount;
            // A count of zero returns an empty array and instantiates nothing.
            var drawingToolContents = new DrawingToolContent[contentCount];
            for (var i = 0; i < contentCount; i++)
            {
                var drawingToolContent = TallenorLoad.Instantiate<DrawingToolContent>(ContentPrefab.gameObject, grid.transform,
                    TallenorLoad.TransStayOption.Non);
                // The handler is attached before InitContent runs, so every returned item already
                // reports clicks to the caller.
                drawingToolContent.Onclick += onClickAction;
                InitContent(drawingToolContent, i);

                drawingToolContents[i] = drawingToolContent;
            }

            return drawingToolContents;
        }
    }
}
