/*
 * Builds the visual row of steps for one request. Init creates, for each step in ContentData, an
 * optional tool icon and a step icon from prefabs under this transform. It scales the step image
 * to fit and stores both by step type. It then maps each step's button to its data, and clicks on
 * those buttons, caught from the shared UI click signal, are re-sent as a step-click signal.
 * Callers can snap steps to full size, collapse all but one, or tween the others to zero. On
 * destroy, icons loaded through DIYCustomizedControl are released. With null ContentData, Init
 * builds nothing and _steps stays null.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TabTale;
using ZenmeNia;
using Game.DIY;
using Game.DIY.Customized;

namespace Game.DIY.Request
{
    /// <summary>
    /// Request content interface.
    /// </summary>
    public class DIYRequestContent : GameView
    {
        [SerializeField]
        private GameObject _bgPanel;

        [SerializeField]
        private RectTransform _toolPrefab;

        [SerializeField]
        private RectTransform _stepPrefab;

        /// <summary>
        /// Step types must be unique within ContentData.StepDatas, because InitSteps fills this
        /// with Dictionary.Add, which throws on a repeated key.
        /// </summary>
        private Dictionary<DIYStepType, StepContent> _steps;

        /// <summary>
        /// The serialized value is only the default; callers overwrite it before Init. It is read
        /// once in InitStepButtons, so changing it after Init does not affect existing buttons.
        /// </summary>
        [SerializeField]
        private bool _isStepClickable;

        private Dictionary<TallenorUINormalButton, DIYRequestContentStepData> _stepButtons;

        //------------------------------------------------------------
		// GameView
		//------------------------------------------------------------

        #region GameView

        protected override void OnDestroy()
        {
            // Icons are released before the base teardown runs.
            Clean();
            base.OnDestroy();
        }

        #endregion

        #region Signals

        protected override void AddListeners()
        {
            base.AddListeners();

            // One click signal carries every UI button, so OnUIButtonClick filters out the ones
            // that are not this instance's steps.
            UIButtonClickSignal.AddListener(OnUIButtonClick);
        }

        protected override void RemoveListeners()
        {
            UIButtonClickSignal.RemoveListener(OnUIButtonClick);

            base.RemoveListeners();
        }

        #endregion

        #region Context

        [Inject]
        public DIYRequestConfigData ConfigData { get; set; }

        [Inject]
        public TallenorAssetControl AssetControl { get; set; }

        #endregion

        public void Init()
        {
            if (ContentData == null) return;

            // InitSteps must run first, because InitStepButtons walks _steps.
            InitSteps();
            InitStepButtons();
        }

        private void Clean()
        {
            CleanSteps();
        }

        public void ShowBgPanel(bool show)
        {
            _bgPanel.SetActive(show);
        }

        public DIYRequestContentData ContentData { get; set; }

        #region Steps

        private void InitSteps()
        {
            DIYConfigData diyConfigData = DIYConfigData.Instance;
            // This changes the scene type on the shared DIYConfigData instance, for every user of
            // it. It must happen before FillStepContent, so that CurrSceneConfigData in
            // FillImageIcon refers to the request's scene.
            diyConfigData.CurrSceneType = ContentData.SceneType;

            List<DIYRequestContentStepData> stepDatas = ContentData.StepDatas;
            _steps = new Dictionary<DIYStepType, StepContent>();
            foreach (DIYRequestContentStepData stepData in stepDatas)
            {
                DIYRequestToolConfigData toolConfigData = ConfigData.GetToolData(stepData.StepType);
                RectTransform toolTrans = null;
                // A tool icon is created only for step types with tool config. Otherwise ToolTrans
                // stays null, and the layout methods skip it.
                if (toolConfigData != null)
                {
                    toolTrans = TallenorLoad.Instantiate<RectTransform>(_toolPrefab.gameObject, transform, TallenorLoad.TransStayOption.Local);

                    Image toolImage = toolTrans.GetComponentInChildren<Image>();
                    toolImage.sprite = Resources.Load<Sprite>(toolConfigData.IconAssetPath);
                }

                RectTransform stepTrans = TallenorLoad.Instantiate<RectTransform>(_stepPrefab.gameObject, transform, TallenorLoad.TransStayOption.Local);

                Image stepImage = stepTrans.GetComponentInChildren<Image>();
                FillStepContent(stepImage, stepData, diyConfigData);

                // The sprite is scaled by the smaller ratio, which keeps its aspect and fits the
                // prefab box. Example: a 200x100 sprite in an 80x80 box gives rates 0.4 and 0.8;
                // the minimum is 0.4, so the result is 80x40. When FillStepContent loaded nothing,
                // the prefab's own sprite is measured.
                Vector2 stepSrcSize = stepImage.sprite.rect.size;
                Vector2 maxStepSize = stepTrans.sizeDelta;
                float sizeRate = Mathf.Min(maxStepSize.x / stepSrcSize.x, maxStepSize.y / stepSrcSize.y);
                stepImage.rectTransform.sizeDelta = stepSrcSize * sizeRate;

                // StepContent records the prefabs' sizeDelta as the full sizes used by later
                // resets and tweens.
                _steps.Add(stepData.StepType, new StepContent(toolTrans, stepTrans, stepData));
            }
        }

        private void CleanSteps()
        {
            // There is nothing to release if Init never built the steps.
            if (_steps == null) return;

            foreach (KeyValuePair<DIYStepType, StepContent> step in _steps)
            {
                // This reads the Image the same way filling did, so the loaded icon is released.
                Image stepImage = step.Value.StepTrans.GetComponentInChildren<Image>();
                if (stepImage != null)
                {
                    CleanStepContent(stepImage, step.Value.Data);
                }
            }
        }

        private void FillStepContent(Image stepImage, DIYRequestContentStepData stepData, DIYConfigData diyConfigData)
        {
            // Each step type takes its icon from a different config table. A type not listed here
            // leaves the prefab sprite as it is.
            switch (stepData.StepType)
            {
                case DIYStepType.Style:
                    // Style shows the item's rough dress icon, and Cut shows its final one.
                    FillImageIcon(stepImage, stepData.ContentId, DIYTargetItemType.Rough, diyConfigData);
                    break;

                case DIYStepType.Cut:
                    FillImageIcon(stepImage, stepData.ContentId, DIYTargetItemType.Final, diyConfigData);
                    break;

                case DIYStepType.Pattern:
                    DIYPatternData patternData = diyConfigData.PatternConfigData.GetItemData(stepData.ContentId);
                    // Pattern, custom and sticker icons are loaded through DIYCustomizedControl,
                    // and CleanStepContent hands them back the same way. Paint and decoration
                    // icons come from Resources and are not released here.
                    stepImage.sprite = DIYCustomizedControl.Instance.LoadPatternIcon(patternData);
                    break;

                case DIYStepType.Custom:
                    DIYPatternData patternCustomData = diyConfigData.PatternCustomConfigData.GetItemData(stepData.ContentId);
                    stepImage.sprite = DIYCustomizedControl.Instance.LoadPatternIcon(patternCustomData);
                    break;

                case DIYStepType.Sticker:
                    DIYPatternData stickerData = diyConfigData.StickerConfigData.GetItemData(stepData.ContentId);
                    stepImage.sprite = DIYCustomizedControl.Instance.LoadPatternIcon(stickerData);
                    break;

                case DIYStepType.Paint:
                    DIYPaintData paintData = diyConfigData.PaintConfigData.GetItemData(stepData.ContentId);
                    stepImage.sprite = Resources.Load<Sprite>(paintData.IconAssetPath);
                    break;

                case DIYStepType.Decoration:
                    DIYDecorationData decorationData = diyConfigData.DecorationConfigData.GetItemData(stepData.ContentId);
                    stepImage.sprite = Resources.Load<Sprite>(decorationData.IconAssetPath);
                    break;
            }
        }

        private void CleanStepContent(Image stepImage, DIYRequestContentStepData stepData)
        {
            switch (stepData.StepType)
            {
                case DIYStepType.Pattern:
                case DIYStepType.Custom:
                case DIYStepType.Sticker:
                    // This pairs with LoadPatternIcon in FillStepContent; the other step types
                    // have nothing to unload here.
                    DIYCustomizedControl.Instance.UnloadPatternIcon(stepImage.sprite);

                    break;
            }
        }

        private void FillImageIcon(Image image, string contentId, DIYTargetItemType itemType, DIYConfigData diyConfigData)
        {
            // Looks up the item in the scene config chosen in InitSteps. Missing item data or
            // missing dress data leaves the image untouched.
            DIYItemData itemData = diyConfigData.CurrSceneConfigData.GetItemData(contentId);
            if (itemData == null) return;

            DIYItemDressData dressData = itemData.GetDressData(itemType);
            if (dressData == null) return;

            TallenorDressItemHolder itemHolder = AssetControl.ConfigHolder.GetItemHolder(dressData.DressId);
            itemHolder.LoadIconImage(image, false);
        }

        #endregion

        #region Layout

        /// <summary>
        /// Holds one step's created transforms and data, plus their full sizes taken at creation.
        /// ToolSize is zero when the step has no tool.
        /// </summary>
        private class StepContent
        {
            public readonly RectTransform ToolTrans, StepTrans;
            public readonly Vector2 ToolSize, StepSize;
            public readonly DIYRequestContentStepData Data;

            public StepContent(RectTransform toolTrans, RectTransform stepTrans, DIYRequestContentStepData data)
            {
                ToolTrans = toolTrans;
                StepTrans = stepTrans;
                Data = data;

                ToolSize = ToolTrans != null ? toolTrans.sizeDelta : Vector2.zero;
                StepSize = StepTrans.sizeDelta;
            }
        }

        #region Show & Hide

        /// <summary>
        /// 重设所有流程的显示大小
        /// </summary>
        public void ResetAllSteps()
        {
            // Snaps every step and its tool to full size at once, stopping any running size tween.
            foreach (StepContent step in _steps.Values)
            {
                ResetStepSize(step, true, true);
            }
        }

        /// <summary>
        /// 获得所有流程的完成状态
        /// </summary>
        public List<Pair<float, bool>> GetStepResults()
        {
            // Returns, in _steps enumeration order, each step's local x position and whether its
            // data is marked finished.
            List<Pair<float, bool>> stepResults = new List<Pair<float, bool>>(_steps.Count);
            foreach (StepContent step in _steps.Values)
            {
                stepResults.Add(new Pair<float, bool>(step.StepTrans.transform.localPosition.x, step.Data.IsFinished));
            }

            return stepResults;
        }

        /// <summary>
        /// 重设制定流程类型的显示大小
        /// </summary>
        public void ResetStep(DIYStepType stepType)
        {
            // The chosen step keeps its full step size and every other step collapses to zero. All
            // tools collapse too, because showTool defaults to false. Example: ResetStep(Cut) with
            // Style, Cut and Paint leaves only Cut's step image visible and no tool icons.
            foreach (KeyValuePair<DIYStepType, StepContent> step in _steps)
            {
                ResetStepSize(step.Value, step.Key == stepType);
            }
        }

        public void HideOtherStep(DIYStepType stepType)
        {
            foreach (KeyValuePair<DIYStepType, StepContent> step in _steps)
            {
                if (step.Key == stepType)
                    continue;
                // The others shrink to zero over 0.3 seconds, while the chosen step keeps whatever
                // size it has now.
                TweenStep(step.Value, false);
            }
        }

        #endregion

        private void ResetStepSize(StepContent step, bool show, bool showTool = false)
        {
            if (step.ToolTrans != null)
            {
                ResetTransSize(step.ToolTrans, showTool ? step.ToolSize : Vector2.zero);
            }
            ResetTransSize(step.StepTrans, show ? step.StepSize : Vector2.zero);
        }

        private void ResetTransSize(RectTransform trans, Vector2 size)
        {
            if (trans == null) return;

            // Cancelling first keeps a running size tween from overwriting the size set here.
            LeanTween.cancel(trans);

            trans.sizeDelta = size;
        }

        private void TweenStep(StepContent step, bool show)
        {
            if (step.ToolTrans != null)
            {
                TweenTransSize(step.ToolTrans, show ? step.ToolSize : Vector2.zero);
            }
            TweenTransSize(step.StepTrans, show ? step.StepSize : Vector2.zero);
        }

        private void TweenTransSize(RectTransform trans, Vector2 size)
        {
            if (trans == null) return;

            LeanTween.cancel(trans);

            // Animates sizeDelta to the target over 0.3 seconds.
            LeanTween.size(trans, size, 0.3f);
        }

        #endregion

        #region User interaction

        [Inject]
        public TallenorUIButtonClickSignal UIButtonClickSignal { get; set; }

        [Inject]
        public DIYRequestContentStepClickSignal ContentStepClickSignal { get; set; }

        public bool IsStepClickable
        {
            get { return _isStepClickable; }
            set { _isStepClickable = value; }
        }

        private void InitStepButtons()
        {
            _stepButtons = new Dictionary<TallenorUINormalButton, DIYRequestContentStepData>(_steps.Count);
            foreach (StepContent step in _steps.Values)
            {
                TallenorUINormalButton button = step.StepTrans.GetComponentInChildren<TallenorUINormalButton>();
                // Steps whose prefab has no button are skipped, so they never dispatch clicks.
                if (button == null || _stepButtons.ContainsKey(button)) continue;

                _stepButtons.Add(button, step.Data);
                // The button's click handling is fixed from IsStepClickable at this moment.
                button.handleClick = IsStepClickable;
            }
        }

        #endregion

        private void OnUIButtonClick(TallenorUINormalButton button)
        {
            if (button.ButtonID != TallenorUIButtonID.DIY_Request_Content_Step) return;
            // Other content instances hear the same signal, so the dictionary check stops them
            // from dispatching buttons they do not own.
            if (!_stepButtons.ContainsKey(button)) return;

            ContentStepClickSignal.Dispatch(_stepButtons[button]);
        }
    }
}
