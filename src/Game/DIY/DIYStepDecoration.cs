/*
 * Drives the decoration step of the DIY flow by spawning a putter that places decoration items on
 * the dress mesh, plus a scrolling UI panel with one entry per configured decoration. Setup builds
 * the dress side first and the UI second, because each UI entry is handed the putter as its drag
 * target; teardown runs in the reverse order. Putter events feed the base class's step-item usage
 * records, and pushing the step tells the putter to apply what was placed before the base push
 * runs.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using ZenmeNia;
using TabTale;

namespace Game.DIY
{
    public class DIYStepDecoration : DIYStepPaintOwner
    {
        [SerializeField]
        GameObject _uiPrefabGo;
        [SerializeField]
        DIYDecorationUIItem _itemPrefab;

        DIYStepUIControl _uiControl;
        /// <summary>
        /// Keyed by decoration id; when two config entries share an id, both get a UI entry but
        /// only the first is stored here, so lookups and lock handling use that first one.
        /// </summary>
        Dictionary<string, DIYDecorationUIItem> _items;
        ScrollRect _scrollRect;
        SkinnedMeshRenderer _dressSmr;
        [SerializeField]
        DIYDecorationPutter _putterPrefab;
        /// <summary>
        /// Created in InitDress and destroyed in CleanDress; the null checks in ApplyDress,
        /// CleanDressContent and OnDressRotateStarted let those run when no putter exists.
        /// </summary>
        DIYDecorationPutter _putter;

        public DIYStepDecoration()
            : base(DIYStepType.Decoration, CameraCutscene.CameraPoint.Decoration)
        { }

        public override void InitStep()
        {
            base.InitStep();
            // InitDress must come before InitUI: InitItems reads _putter to set each entry's
            // Draggable, and would hand out null if the order were swapped.
            InitDress();
            InitUI();
        }

        public override void CleanStep()
        {
            // Reverse of InitStep: the UI panel is destroyed before the putter.
            CleanUI();
            CleanDress();
        }

        public override void PushStep()
        {
            // Placed items are applied to the dress before the base push, so the push sees the
            // finished result.
            ApplyDress();
            base.PushStep();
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
            // The base show, and with it endAction, runs only after the panel's show animation
            // ends and FinishStep(false) has been called.
            _uiControl.Show(() =>
            {
                FinishStep(false);
                base.ShowStep(endAction);
            });
        }
            

        protected override void HideStep(Action endAction = null)
        {
            // endAction is handed to the base only once the panel's hide has completed.
            _uiControl.Hide(() =>
            {
                base.HideStep(endAction);
            });
        }

        protected override void OnStepEntered()
        {
            base.OnStepEntered();
            Owner.ShowCleanButton(true);
        }

        protected override void OnStepWillExit()
        {
            Owner.ShowCleanButton(false);
            base.OnStepWillExit();
        }

        protected override string StepAchievementId
        {
            get { return "achievement_accessorize"; }
        }

        #endregion

        #region Implementation of DIYStepPaintOwner
        void InitUI()
        {
            _uiControl = TallenorLoad.Instantiate<DIYStepUIControl>(_uiPrefabGo,
                Owner.UiCanvas.transform, TallenorLoad.TransStayOption.Local);
            InitUiScroll();

            InitItems();
        }
        void CleanUI()
        {
            CleanUiScroll();

            if (_uiControl != null)
            {
                GameObject.Destroy(_uiControl.gameObject);
                _uiControl = null;
            }
        }

        void InitItems()
        {
            // Entries are parented to the first LayoutGroup found under the panel, so they are
            // laid out in config order.
            LayoutGroup itemGrid = _uiControl.GetComponentInChildren<LayoutGroup>();
            List<DIYDecorationData> datas = DIYConfigData.Instance.DecorationConfigData.ItemDatas;
            _items = new Dictionary<string, DIYDecorationUIItem>(datas.Count);
            foreach (DIYDecorationData data in datas)
            {
                DIYDecorationUIItem item = TallenorLoad.Instantiate<DIYDecorationUIItem>(_itemPrefab.gameObject, 
                    itemGrid.transform);
                item.Data = data;
                item.Draggable = _putter;
                item.ScrollRect = UiPanelScrollRect;
                if (!_items.ContainsKey(data.Id))
                {
                    _items.Add(data.Id, item);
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

        #endregion

        #region Implementation of Dress
        void InitDress()
        {
            _dressSmr = CurrDressGo.GetComponentInChildren<SkinnedMeshRenderer>();
            _putter = TallenorLoad.Instantiate<DIYDecorationPutter>(_putterPrefab.gameObject, null, TallenorLoad.TransStayOption.Local);
            _putter.TargetRenderer = _dressSmr;
            _putter.TargetCamera = TargetCamera;
            _putter.RotateTargetTrans = RotateTargetTrans;
            _putter.EditBoxParent = Owner.UiCanvas.transform;
            // On placement the matching UI entry's lock type is used if an entry exists, and the
            // id is recorded as used either way; an id with no UI entry only skips the lock step.
            _putter.OnItemAdded += (itemId) =>
            {
                var item = _items.GetValue(itemId);
                if (item != null)
                {
                    UseLockItem(item.Data.LockType);
                }
                UseStepItem (itemId);
            };
            // Removing a placed item undoes its usage record in the base class.
            _putter.OnItemRemoved += (itemId) =>
            {
                UnUseStepItem(itemId);
            };
        }

        void CleanDress()
        {
            if(_putter != null)
            {
                GameObject.Destroy(_putter.gameObject);
                _putter = null;
            }
        }

        void ApplyDress()
        {
            if(_putter == null)
            {
                return;
            }
            _putter.ApplyContents();
        }

        void CleanDressContent()
        {
            if(_putter == null)
            {
                return;
            }
            _putter.CleanItems();
        }
        #endregion

        protected override void OnDressRotateStarted()
        {
            base.OnDressRotateStarted();
            if(_putter != null)
            {
                // Starting a dress spin deselects whatever item the putter is editing by switching
                // it to null.
                _putter.SwitchItem(null);
            }
        }
    }
}
