/*
 * Runs the free-paint step: the player picks a colour from a scrolling panel and draws on the
 * dress mesh through a line painter, with a UI brush cursor attached to that painter. Setup goes
 * dress, brush, UI, because the brush needs the painter to attach to, and building the UI selects
 * the first colour, which sets the painter's colour and the brush's icon. A colour is selected by
 * a click, by scrolling to it, or at startup, all routed through SwitchItem, which keeps one entry
 * marked selected. Each stroke marks the selected colour as a used step item, and pushing the step
 * writes the painted canvases onto the dress.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using ZenmeNia;
using System;
using strange.extensions.signal.impl;
using TabTale;

namespace Game.DIY
{
    public class DIYStepPaint : DIYStepPaintOwner
    {
        [SerializeField]
        GameObject _uiPrefabGo;
        [SerializeField]
        DIYPaintUIItem _itemPrefab;

        DIYStepUIControl _uiControl;
        Dictionary<string, DIYPaintUIItem> _items;
        /// <summary>
        /// The selected colour entry; null before InitItems runs and after CleanUI.
        /// </summary>
        DIYPaintUIItem _currItem;
        ScrollRect _scrollRect;
        SkinnedMeshRenderer _dressSmr;
        [SerializeField]
        DIYCanvasMeshLinePainter _meshPainterPrefab;
        DIYCanvasMeshLinePainter _meshPainter;
        [SerializeField]
        DIYPaintUIBrush _brushPrefab;
        DIYPaintUIBrush _brush;

        public DIYStepPaint()
            : base(DIYStepType.Paint, CameraCutscene.CameraPoint.Paint)
        { }

        public override void InitStep()
        {
            base.InitStep();
            InitDress();
            // InitBrush needs _meshPainter from InitDress, and InitUI needs both, since selecting
            // the first colour sets the painter colour and the brush icon.
            InitBrush();
            InitUI();
        }

        public override void CleanStep()
        {
            CleanUI();
            // The brush is cleaned while the painter still exists, so CleanBrush can detach it
            // from _meshPainter.
            CleanBrush();
            CleanDress();
        }

        public override float UIPanelMinPosX
        {
            get
            {
                return _uiControl.MinPosX;
            }
        }

        public override void CleanContent()
        {
            base.CleanContent();
            CleanDressContent();
        }

        #region Implementation of DIYStepBase
        protected override void ShowStep(Action endAction = null)
        {
            _uiControl.Show(() =>
                {
                    FinishStep(false);
                    base.ShowStep(endAction);
                });
        }
            

        protected override void HideStep(Action endAction = null)
        {
            _uiControl.Hide(() =>
                {
                    base.HideStep(endAction);
                });
        }

        public override void PushStep ()
        {
            // Painted canvas textures are applied to the dress before the base push.
            ApplyDress ();
            base.PushStep ();
        }

        protected override string StepAchievementId
        {
            get 
            { 
                return string.Empty;
            }
        }
        #endregion

        #region Implementation of DIYStepPaintOwner
        [Inject]
        public TallenorUIButtonClickSignal ButtonClickSignal { get; set; }

        void InitUI()
        {
            _uiControl = TallenorLoad.Instantiate<DIYStepUIControl>(_uiPrefabGo,
                Owner.UiCanvas.transform, TallenorLoad.TransStayOption.Local);
            InitUiScroll();

            InitItems();
            // Added here and removed in CleanUI, so clicks are handled only while the panel
            // exists.
            ButtonClickSignal.AddListener(OnButtonClicked);
        }

        void CleanUI()
        {
            _currItem = null;
            ButtonClickSignal.RemoveListener(OnButtonClicked);
            CleanUiScroll();
            if (_uiControl != null)
            {
                GameObject.Destroy(_uiControl.gameObject);
                _uiControl = null;
            }
        }

        void InitItems()
        {
            LayoutGroup itemGrid = _uiControl.GetComponentInChildren<LayoutGroup>();
            List<DIYPaintData> datas = DIYConfigData.Instance.PaintConfigData.ItemDatas;
            _items = new Dictionary<string, DIYPaintUIItem>(datas.Count);
            // Remembers the first entry created so the panel opens with the first configured
            // colour selected; with no config entries it stays null, and SwitchItem(null) returns
            // at once because _currItem is also null.
            DIYPaintUIItem theFirstItem = null;
            foreach (DIYPaintData data in datas)
            {
                var item = TallenorLoad.Instantiate<DIYPaintUIItem>(_itemPrefab.gameObject, 
                    itemGrid.transform);
                item.PaintData = data;
                if (!_items.ContainsKey(data.Id))
                {
                    _items.Add(data.Id, item);
                }
                if (theFirstItem == null)
                {
                    theFirstItem = item;
                }
            }
            SwitchItem(theFirstItem);
        }

        void OnButtonClicked(TallenorUINormalButton button)
        {
            // The click signal is shared by all buttons; any other button id is ignored.
            if (button.ButtonID != TallenorUIButtonID.DIY_PaintItem)
            {
                return;
            }

            // A button with the paint-item id that is not a DIYPaintUIItem casts to null, which
            // clears the selection.
            SwitchItem(button as DIYPaintUIItem);
        }

        void SwitchItem(DIYPaintUIItem item)
        {
            // Choosing the current entry again returns here, so the painter colour and brush icon
            // are not set again.
            if (item == _currItem)
            {
                return;
            }

            if (_currItem != null)
            {
                _currItem.IsSelected = false;
            }
            _currItem = item;
            // Switching to null only deselects; the painter colour and brush icon keep their last
            // values.
            if (_currItem != null)
            {
                _currItem.IsSelected = true;
                UpdatePainterColor(_currItem.PaintData.BrushColor);
                // The icon update is skipped when no brush exists.
                if (_brush != null)
                {
                    _brush.SetIcon(_currItem.IconSprite);
                }
            }
        }

        protected override ScrollRect UiPanelScrollRect
        {
            get
            {
                return _scrollRect;
            }
        }

        private void InitUiScroll()
        {
            _scrollRect = _uiControl.GetComponentInChildren<ScrollRect>();
        }

        private void CleanUiScroll()
        {
            _scrollRect = null;
        }

        protected override TallenorUINormalButton GetUiStepItem(string stepItemId)
        {
            return _items.GetValue(stepItemId);
        }

        protected override void OnScrollReachedItem (TallenorUINormalButton stepItem)
        {
            base.OnScrollReachedItem (stepItem);
            // Reaching an entry by scrolling selects it, as a click would; items that are not
            // paint entries are ignored.
            DIYPaintUIItem item = stepItem as DIYPaintUIItem;
            if (item != null) 
            {
                SwitchItem (item);
            }
        }

        #endregion

        #region Implementation of Dress
        void InitDress()
        {
            _dressSmr = CurrDressGo.GetComponentInChildren<SkinnedMeshRenderer>();
            _meshPainter = TallenorLoad.Instantiate<DIYCanvasMeshLinePainter>(_meshPainterPrefab.gameObject, null, TallenorLoad.TransStayOption.Local);
            _meshPainter.TargetRenderer = _dressSmr;
            _meshPainter.TargetCamera = TargetCamera;
            _meshPainter.RotateTargetTrans = RotateTargetTrans;
            // The id reported by the painter is not used: the stroke is credited to whichever
            // colour is selected at that moment, and nothing is recorded when none is.
            _meshPainter.OnItemAdded += (itemId) =>
            {
                if (_currItem != null)
                {
                    UseStepItem(_currItem.PaintData.Id);
                }
            };
        }

        void CleanDress()
        {
            if(_meshPainter != null)
            {
                GameObject.Destroy(_meshPainter.gameObject);
                _meshPainter = null;
            }
        }

        void ApplyDress()
        {
            _meshPainter.ApplyCanvasTextures();
        }

        void UpdatePainterColor(Color color)
        {
            // Called from SwitchItem, which needs _meshPainter to exist; the order in InitStep
            // ensures it does.
            _meshPainter.PaintColor = color;
        }

        void CleanDressContent()
        {
            if(_meshPainter == null)
            {
                return;
            }
            _meshPainter.CleanCanvasContents();
        }
        #endregion

        #region Implementation of Brush
        void InitBrush()
        {
            // A second call keeps the existing brush instead of creating another one.
            if (_brush != null)
            {
                return;
            }
                
            _brush = TallenorLoad.Instantiate<DIYPaintUIBrush>(_brushPrefab.gameObject, 
                Owner.UiCanvas.transform);
            _brush.UICamera = Owner.UiCanvas.worldCamera;
            // The brush starts hidden.
            _brush.gameObject.SetActive(false);
            _meshPainter.Brush = _brush;
        }

        void CleanBrush()
        {
            if (_brush == null)
            {
                return;
            }

            // Detaches the brush from the painter before destroying it, so the painter keeps no
            // reference to the destroyed object.
            if (_meshPainter != null)
            {
                _meshPainter.Brush = null;
            }
            GameObject.Destroy(_brush.gameObject);
            _brush = null;
        }
        #endregion
    }
}
