/*
 * Runs a DIY customization scene as an ordered series of step components found among its children,
 * moving one step forward or back through SwitchStep. Each switch hides the navigation buttons,
 * ends the current step's recording, and exits that step. It then either leaves the scene, when
 * the index falls below zero or past the end, or activates the next step, using a cutscene
 * transition only when the camera point changes. _isStepSwitching blocks overlapping switches
 * until the entered step's callback clears it. Leaving forward commits the customized dress,
 * request usage and video record before the base class moves on.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

using ZenmeNia;

using CameraCutscene;

using Game.DIY.Customized;
using Game.DIY.Video;
using Game.DIY.Request;

namespace Game.DIY {
	public class DIYSceneManager : GameGenericSceneBase {
		[SerializeField]
		private DIYSceneTargetGroup _targetGroup;

		[Header("Step")]
		[SerializeField]
		private DIYStepType[] _stepSequence;

		/// <summary>
		/// Indices into _stepSequence, where -1 means no step is active. _nextStepIndex holds the
		/// target while a transition plays and is copied to _currStepIndex in SwitchCurrStep.
		/// </summary>
		private int _currStepIndex = -1;
		private int _nextStepIndex = -1;

		private DIYStepBase _currStep;
		private DIYStepBase _nextStep;

		/// <summary>
		/// Set at the start of SwitchStep and cleared only in the EnterStep callback. While it is
		/// set, SwitchStep and back presses are ignored.
		/// </summary>
		private bool _isStepSwitching;

		/// <summary>
		/// Holds one registered step component per StepType. Every type in _stepSequence has an
		/// entry here, so indexing it by sequence never misses.
		/// </summary>
		private Dictionary<DIYStepType, DIYStepBase> _stepDict;

		[SerializeField]
		private FTUEGuideControl _guideControl;

		[SerializeField]
		private DIYCameraControl _cameraControl;

		private CutsceneControl _cutsceneControl;

		/// <summary>
		/// Destination and callbacks of the pending cutscene transition. The transition signal
		/// handlers run a callback only when the signalled transform matches this point's
		/// transform.
		/// </summary>
		private CameraPoint _transitionToPoint;
		private System.Action _transitionInAction;
		private System.Action _transitionEndAction;

		private DIYItemData _dressItemData;

		[Header("UI")]
		[SerializeField]
		private Canvas _uiCanvas;

		[SerializeField]
		private Image _screenMask;

		[SerializeField]
		private TallenorTweenShowOrHide _prevButton;

		[SerializeField]
		private TallenorTweenShowOrHide _nextButton;
	
		[SerializeField]
		private TallenorTweenShowOrHide _cleanButton;
		
		[SerializeField]
		private GameObject _nextButtonNextEntity;

		[SerializeField]
		private GameObject _nextButtonkOkEntity;

		[SerializeField]
		private ParticleSystem _nextButtonEffect;

		[SerializeField]
		private CanvasGroup _rotateHint;
		/// <summary>
		/// Once OnRotateHintUsed sets this, ShowRotateHint and HideRotateHint do nothing for the
		/// rest of the scene.
		/// </summary>
		private bool _isRotateHintUsed;

		[Header("Common")]
		[SerializeField]
		private DIYSceneType _initSceneType = DIYSceneType.Top;

		/// <summary>
		/// Base camera edge ratios. ResetCameraPosition adds the current step's panel share to y.
		/// </summary>
		[SerializeField]
		private Vector2 _cameraEdgeXBaseRatio = new Vector2(0.05f, 0.05f);

		private string _customizedDressId = string.Empty;

		/// <summary>
		/// Added to the step's UIPanelMinPosX to get the next button's local x. With -53 and a
		/// panel min x of -300, x becomes -353.
		/// </summary>
		[SerializeField]
		private float _nextButtonOffsetX = -53f;

		///////////////////////////////////////////////////////////


		protected override void OnRegister() {
			base.OnRegister();

			Input.multiTouchEnabled = true;

			// Builds _stepDict and the final step order before InitSceneTargets and before any
			// step can be switched.
			InitStepSequence();

			InitSceneTargets();

			InitRotateHint();
		}

		protected override void AddListeners() {
			base.AddListeners();

			TransitionPlayInSignal.AddListener(OnTransitionPlayIn);
			TransitionPlayEndSignal.AddListener(OnTransitionPlayEnd);
		}

		protected override void RemoveListeners() {
			TransitionPlayEndSignal.RemoveListener(OnTransitionPlayEnd);
			TransitionPlayInSignal.RemoveListener(OnTransitionPlayIn);
			
			base.RemoveListeners();
		}

		protected override void OnLoadingFinished() {
			base.OnLoadingFinished();

			// SceneConfigData stays null when InitSceneTargets found no config, and then no camera
			// is set up and no step starts.
			if (SceneConfigData == null) {
				return;
			}

			// Reaching this scene at flow step 4 marks the FTUE finished, which is what enables
			// back navigation between steps.
			if (gameRecordStateModel.GameFlowStep == 4) {
				gameRecordStateModel.GameFlowStep = 5;
				gameRecordStateModel.IsFTUEFinished = true;
			}

			InitCamera();

			// Resetting to -1 makes SwitchNextStep start at index 0.
			_currStepIndex = -1;
			SwitchNextStep();
		}

		protected override void initCharacter() {
			base.initCharacter();

			InitDress();
		}

		protected override void EnterNextScene() {
			if (gameRecordStateModel.GameFlowStep == 0) {
				gameRecordStateModel.GameFlowStep = 1;
				gameRecordStateModel.IsIntroFinished = true;
			}

			// CommitCustomizedDress produces the id that AddCustomizedDress gives to the role, so
			// this order must hold.
			CommitCustomizedDress();
			AddCustomizedDress();
			CommitRequestUsage();

			CommitVideoRecord();
			gldControl.StatisticsUnit.IncreaseCount(GLD.GLDStatisticsCountType.CompleteDIY, true);

			base.EnterNextScene();
		}

		private void ReturnBackScene() {
			OnBackButtonClick();
		}

		/// <summary>
		/// Always reports the press as handled. The press is ignored while touch is disabled or a
		/// switch is running. During the FTUE it falls back to the base behaviour. Otherwise it
		/// moves to the previous non-skipped step, which leaves the scene when there is none.
		/// </summary>
		protected override bool OnBackButtonPress() {
			if (!m_MainController.TouchEnable) {
				return true;
			}

			if (_isStepSwitching) {
				return true;
			}

			// only ftue back is enabled
			if (!gameRecordStateModel.IsFTUEFinished) {
				base.OnBackButtonPress();
				return true;
			}

			SwitchPrevStep();

			return true;
		}

		[Inject]
		public DIYConfigData ConfigData {
			get; set;
		}

		public DIYSceneConfigData SceneConfigData {
			get; private set;
		}

		private void InitSceneTargets() {
			// An Undefined type on the shared config takes the serialized default. Otherwise the
			// config's type overwrites the field, so both agree before _targetGroup is set.
			if (ConfigData.CurrSceneType == DIYSceneType.Undefined) {
				ConfigData.CurrSceneType = _initSceneType;
			}
			else {
				_initSceneType = ConfigData.CurrSceneType;
			}

			SceneConfigData = ConfigData.CurrSceneConfigData;
			if (SceneConfigData == null) {
				Debug.LogErrorFormat("{0}->InitSceneTargets: scene config data NOT found!", GetType().Name);
				return;
			}

			_targetGroup.CurrSceneType = _initSceneType;

			if (!_targetGroup.HasCurrTarget) {
				Debug.LogErrorFormat("{0}->InitSceneTargets: scene [{1}] target NOT found!", GetType().Name, _initSceneType);
			}
		}

		[Inject]
		public FTUEGuideSignal FTUEGuideSignal {
			get; set;
		}

		/// <summary>
		/// Registers each child step once per StepType and destroys duplicate components. It then
		/// merges the mission-generated types and the serialized types into a HashSet, dropping
		/// types without a component. For example, generated [A, C] and serialized [A, B, D], with
		/// components only for A, B and C, gives an array holding A, B and C once each.
		/// </summary>
		private void InitStepSequence() {
			var dressContentData = DIYRequestData.Instance.CurrContentData;

			var generateSequence = gldControl.MissionUnit.GenerateSceneStepSequence(dressContentData);

			var stepArray = GetComponentsInChildren<DIYStepBase>();
			_stepDict = new Dictionary<DIYStepType, DIYStepBase>(stepArray.Length);
			foreach (var s in stepArray) {
				if (_stepDict.ContainsKey(s.StepType)) {
					Destroy(s);
					continue;
				}

				s.RegisterStep(this);
				_stepDict.Add(s.StepType, s);
			}

			var newSequence = new HashSet<DIYStepType>();
			
			foreach (var s in generateSequence) {
				if (_stepDict.ContainsKey(s)) {
					newSequence.Add(s);
				}
			}

			foreach (var s in _stepSequence) {
				if (_stepDict.ContainsKey(s)) {
					newSequence.Add(s);
				}
			}

			_stepSequence = newSequence.ToArray();
		}

		private void SwitchStep(int newStepIndex) {
			if (_isStepSwitching) {
				return;
			}
			_isStepSwitching = true;

			ShowPrevButton(false);
			ShowNextButton(false);

			// Below zero means stepping back past the first step, and past the end means
			// finishing. Both leave the scene only from the current step's ExitStep callback; with
			// no current step, nothing happens.
			bool isFirst = newStepIndex < 0;
			bool isLast = newStepIndex >= _stepSequence.Length;
			
			if (_currStep != null) {
				EndStepRecord();

				// The video cover is captured only when leaving forward from the last step, and
				// before that step is pushed and exited.
				if (isLast) {
					CaptureVideoRecordCover();
				}

				_currStep.PushStep();

				_currStep.ExitStep(() => {
					if (isFirst) {
						ReturnBackScene();
					}
					else if (isLast) {
						EnterNextScene();
					}
				});
			}

			if (isFirst || isLast) {
				return;
			}

			_nextStepIndex = newStepIndex;
			_nextStep = _stepDict[_stepSequence[_nextStepIndex]];

			// only when camera point is different, switch to cutscene
			if (_currStep != null && _currStep.CameraPoint != _nextStep.CameraPoint) {
				ShowTransition(_nextStep.CameraPoint, SwitchCurrStep, EnterCurrStep);
			}
			else {
				// The first switch has no transition, so the main camera is parented straight to
				// the first step's camera point.
				if (_currStep == null) {
					var pointTrans = _targetGroup.GetPointTrans(_nextStep.CameraPoint);
					if (pointTrans != null) {
						TallenorLoad.SetParent(MainCamera, pointTrans);
					}
				}

				SwitchCurrStep();
				EnterCurrStep();
			}
		}

		/// <summary>
		/// Cleans the outgoing step, hides its target location and unloads unused assets. It then
		/// pulls and initialises the next step, re-frames the camera, moves the next button and
		/// starts that step's recording. This runs immediately or as the transition's play-in
		/// callback.
		/// </summary>
		private void SwitchCurrStep() {
			if (_currStep != null) {
				_currStep.CleanStep();
				ActivateTargetLocation(_currStep.TargetItemType, false);
				
				_currStep = null;
				
				Resources.UnloadUnusedAssets();
			}

			_currStep = _nextStep;
			_currStepIndex = _nextStepIndex;

			// reset req content, used when return back to first step
			if (_currStepIndex <= 0) {
				ResetRequestUsage();
			}

			var bgData = ConfigData.GetBackgroundData(_currStep.StepType);
			if (bgData != null) {
				_targetGroup.SwitchBackground(bgData.BgAssetPath);
			}

			ActivateTargetLocation(_currStep.TargetItemType, true);

			_currStep.PullStep();
			_currStep.InitStep();

			ResetCameraPosition();

			ResetNextButton();

			StartStepRecord(_currStep.StepType);
		}

		/// <summary>
		/// The previous button appears only after entry completes, and only when an earlier
		/// non-skipped step exists and the FTUE is finished. Clearing _isStepSwitching here
		/// re-enables navigation.
		/// </summary>
		private void EnterCurrStep() {
			_currStep.EnterStep(() => {
				if (PrevStepIndex >= 0 && gameRecordStateModel.IsFTUEFinished) {
					ShowPrevButton(true);
				}
				_isStepSwitching = false;
			});

			if (!gameRecordStateModel.IsFTUEFinished) {
				_guideControl.ShowGuide(_currStep.StepType);
			}
		}

		private void SwitchPrevStep() {
			SwitchStep(PrevStepIndex);
		}

		public void SwitchNextStep() {
			SwitchStep(_currStepIndex+1);
		}

		/// <summary>
		/// Walks back from the current index to the nearest step whose ShouldSkipBack is false, or
		/// returns -1. For example, with [A, B, C] at index 2 and B skipped, the result is 0.
		/// </summary>
		private int PrevStepIndex {
			get {
				for (int i = _currStepIndex-1; i >= 0; --i) {
					var stepType = _stepSequence[i];
					if (!_stepDict[stepType].ShouldSkipBack) {
						return i;
					}
				}
				return -1;
			}
		}

		private void CleanStepContent() {
			if (_currStep == null) {
				return;
			}

			_currStep.CleanContent();
		}
		
		[Inject]
		public CutsceneModule CutsceneModule {
			get; set;
		}

		[Inject]
		public PlayTransitionSignal PlayTransitionSignal {
			get; set;
		}

		[Inject]
		public TransitionPlayInSignal TransitionPlayInSignal {
			get; set;
		}

		[Inject]
		public TransitionPlayEndSignal TransitionPlayEndSignal {
			get; set;
		}

		public Camera MainCamera {
			get; private set;
		}

		private void InitCamera() {
			if (!_targetGroup.HasCurrTarget) {
				Debug.LogErrorFormat("{0}->InitCamera: scene target NOT exist!", GetType().Name);
				return;
			}

			MainCamera = _targetGroup.SceneCamera;
			_cameraControl.Camera = MainCamera;

			// The cutscene control comes from the injected module and is pointed at this scene's
			// camera and fade mask before any transition plays.
			_cutsceneControl = CutsceneModule.Control;
			_cutsceneControl.TargetCamera = MainCamera;
			_cutsceneControl.SetTransitionFadeMask(_screenMask);
		}

		/// <summary>
		/// When the point has no transform, nothing is dispatched and neither callback runs.
		/// </summary>
		private void ShowTransition(CameraPoint toTPoint, System.Action inAction, System.Action endAction) {
			var toTrans = _targetGroup.GetPointTrans(toTPoint);
			if (toTrans == null) {
				return;
			}

			_transitionToPoint = toTPoint;
			_transitionInAction = inAction;
			_transitionEndAction = endAction;
			
			PlayTransitionSignal.Dispatch(toTrans, string.Empty);
		}

		private void OnTransitionPlayIn(Transform trans, string transitionId) {
			RunTransitionAction(trans, _transitionInAction);
		}

		private void OnTransitionPlayEnd(Transform trans, string transitionId) {
			RunTransitionAction(trans, _transitionEndAction);
		}

		/// <summary>
		/// Runs the action only if the signal's transform equals the transform of the last
		/// requested point, so signals for other destinations are ignored.
		/// </summary>
		private void RunTransitionAction(Transform toTrans, System.Action action) {
			if (toTrans == null || action == null) {
				return;
			}

			var pointTrans = _targetGroup.GetPointTrans(_transitionToPoint);
			if (toTrans == pointTrans) {
				action();
			}
		}

		/// <summary>
		/// Adds the share of the canvas width taken by the step's UI panel to the y edge ratio.
		/// With base (0.05, 0.05), UIPanelMinPosX -270 and canvas width 1080, the ratio becomes
		/// (0.05, 0.3); the camera then aligns to the step's renderers.
		/// </summary>
		public void ResetCameraPosition() {
			if (_currStep == null) {
				return;
			}

			var canvasTrans = UiCanvas.transform as RectTransform;
			if (canvasTrans == null) {
				return;
			}

			float eRatioX = Mathf.Abs(_currStep.UIPanelMinPosX) / canvasTrans.sizeDelta.x;

			var edgeXRatio = _cameraEdgeXBaseRatio;
			edgeXRatio.y += eRatioX;

			_cameraControl.EdgeXRatio = edgeXRatio;
			
			_cameraControl.AlignTargetRenderers = _currStep.AlignTargetRenderers;
			_cameraControl.AlignTargetEdgeXRatio = _currStep.AlignTargetEdgeXRatio;
			_cameraControl.AlignTargetEdgeYRatio = _currStep.AlignTargetEdgeYRatio;

			_cameraControl.Align();
		}

		/// <summary>
		/// Assigning a different item updates the target's dress and dispatches video record setup
		/// for it. Assigning the same reference does nothing.
		/// </summary>
		public DIYItemData DressItemData {
			get {
				return _dressItemData;
			}
			set {
				if (_dressItemData == value) {
					return;
				}

				_dressItemData = value;

				_targetGroup.UpdateDressIdByData(_dressItemData);

				InitVideoRecord();
			}
		}

		private void InitDress() {
			if (!_targetGroup.HasCurrTarget) {
				Debug.LogErrorFormat("{0}->InitDress: scene target NOT exist!", GetType().Name);
				return;
			}

			// Takes the first key the item dictionary enumerates. An empty ItemDatas makes keys[0]
			// throw.
			var keys = new List<string>(SceneConfigData.ItemDatas.Keys);
			string dressId = keys[0];

			DressItemData = SceneConfigData.GetItemData(dressId);
		}

		public void LoadTargetItemGo(DIYTargetItemType itemType, System.Action<GameObject> endAction) {
			_targetGroup.LoadTargetItemGo(itemType, endAction);
		}

		public void UnloadTargetItemGo(DIYTargetItemType itemType) {
			_targetGroup.UnloadTargetItemGo(itemType);
		}

		public Transform GetTargetItemParent(DIYTargetItemType itemType) {
			return _targetGroup.GetTargetItemParent(itemType);
		}

		private void ActivateTargetLocation(DIYTargetItemType itemType, bool active) {
			_targetGroup.ActivateTargetLocation(itemType, active);
		}

		[Inject]
		public DIYCustomizedControl CustomizedControl {
			get; set;
		}

		private void CommitCustomizedDress() {
			// With no final dress pair there is no commit, _customizedDressId stays empty, and
			// AddCustomizedDress skips.
			var dressPair = _targetGroup.GetTargetItemDress(DIYTargetItemType.Final);
			if (dressPair == null) {
				return;
			}

			_customizedDressId = CustomizedControl.CommitDressData(dressPair.First.DressId, dressPair.Second);
		}

		private void AddCustomizedDress() {
			if (string.IsNullOrEmpty(_customizedDressId)) {
				return;
			}

			CustomizedControl.AddDressToRole(_customizedDressId, CurRole);
		}

		public List<DIYPatternData> CustomizedPatternDatas {
			get {
				return CustomizedControl.AllCustomizedPatternDatas;
			}
		}

		public string CommitCustomizedPattern(Texture2D texture) {
			return CustomizedControl.CommitPatternTexture(texture);
		}

		public Canvas UiCanvas {
			get {
				return _uiCanvas;
			}
		}

		protected override void OnButtonClickWithButtonId(TallenorUINormalButton button, TallenorUIButtonID buttonID) {
			base.OnButtonClickWithButtonId(button, buttonID);

			// Both step buttons also hide the FTUE click-next and hand guides.
			switch (buttonID) {
			case TallenorUIButtonID.DIY_StepPrev:
				SwitchPrevStep();
				FTUEGuideSignal.Dispatch(FTUEGuideType.ClickNext, false);
				FTUEGuideSignal.Dispatch(FTUEGuideType.ClickHand, false);
				break;
			case TallenorUIButtonID.DIY_StepNext:
				SwitchNextStep();
				FTUEGuideSignal.Dispatch(FTUEGuideType.ClickNext, false);
				FTUEGuideSignal.Dispatch(FTUEGuideType.ClickHand, false);
				break;
			case TallenorUIButtonID.DIY_StepCleanContent:
				CleanStepContent();
				break;
			}
		}

		private void ShowPrevButton(bool show) {
			ShowButton(_prevButton, show);
		}

		public void ShowNextButton(bool show) {
			// Checked before the tween starts, so the effect and the FTUE click-next guide play
			// only on a hidden-to-shown change, after the show tween completes.
			bool shouldShowEffect = show && _nextButton.IsHided;

			ShowButton(_nextButton, show, () => {
				if (shouldShowEffect) {
					_nextButtonEffect.Play(true);
					if (!gameRecordStateModel.IsFTUEFinished) {
						FTUEGuideSignal.Dispatch(FTUEGuideType.ClickNext, true);
					}
				}
			});
		}

		public void ShowCleanButton(bool show) {
			ShowButton(_cleanButton, show);
		}

		private void ShowButton(TallenorTweenShowOrHide button, bool show, System.Action endAction = null) {
			if (show) {
				button.Show(endAction);
			}
			else {
				button.Hide(endAction);
			}
		}

		/// <summary>
		/// Places the button relative to the step's panel and shows the OK entity on the last step
		/// instead of next. For example, with 3 steps, index 2 shows OK.
		/// </summary>
		private void ResetNextButton() {
			if (_currStep == null) {
				return;
			}

			var tf = _nextButton.transform;

			var localPos = tf.localPosition;
			localPos.x = _currStep.UIPanelMinPosX + _nextButtonOffsetX;
			tf.localPosition = localPos;

			bool isLast = _currStepIndex >= _stepSequence.Length-1;

			_nextButtonNextEntity.SetActive(!isLast);
			_nextButtonkOkEntity.SetActive(isLast);
		}

		public void OnRVItemUsed() {
			gldControl.StatisticsUnit.CompleteFlag(GLD.GLDStatisticsFlagType.UseRV, true);
		}

		private void InitRotateHint() {
			_rotateHint.alpha = 0f;
		}

		public void ShowRotateHint(Vector3 targetWorldPos) {
			if (_isRotateHintUsed) {
				return;
			}

			var rotateTf = _rotateHint.transform;

			// Maps the world point through the scene camera to UI space, then into the hint's
			// parent space. Only x is applied, so the hint keeps its laid-out height.
			var pos = TallenorRay.ConvertCameraPos(targetWorldPos, MainCamera, UiCanvas.worldCamera);
			pos = rotateTf.parent.InverseTransformPoint(pos);

			var localPos = rotateTf.localPosition;
			localPos.x = pos.x;
			rotateTf.localPosition = localPos;

			TweenRotateHint(1f);
		}

		public void HideRotateHint() {
			if (_isRotateHintUsed) {
				return;
			}

			TweenRotateHint(0f);
		}

		public void OnRotateHintUsed() {
			if (_isRotateHintUsed) {
				return; 
			}

			HideRotateHint();

			_isRotateHintUsed = true;
		}
		
		private void TweenRotateHint(float alpha) {
			// Cancelling first stops an earlier fade from overriding the new target alpha over the
			// 0.3 s tween.
			LeanTween.cancel(_rotateHint.gameObject);
			LeanTween.alphaCanvas(_rotateHint, alpha, 0.3f);
		}

		[Inject]
		public DIYVideoInitRecordSignal InitRecordSignal {
			get; set;
		}

		[Inject]
		public DIYVideoCommitRecordSignal CommitRecordSignal {
			get; set;
		}

		[Inject]
		public DIYVideoStartStepRecordSignal StartStepRecordSignal {
			get; set;
		}

		[Inject]
		public DIYVideoEndStepRecordSignal EndStepRecordSignal {
			get; set;
		}

		[Inject]
		public DIYVideoCaptureRecordCoverSignal CaptureRecordCoverSignal {
			get; set;
		}

		/// <summary>
		/// Nothing is dispatched until a dress item is set. The DressItemData setter calls this.
		/// </summary>
		private void InitVideoRecord() {
			if (DressItemData == null) {
				return;
			}
			InitRecordSignal.Dispatch(SceneConfigData.SceneType, DressItemData.Id);
		}

		private void CommitVideoRecord() {
			CommitRecordSignal.Dispatch();
		}

		private void StartStepRecord(DIYStepType stepType) {
			StartStepRecordSignal.Dispatch(stepType);
		}

		private void EndStepRecord() {
			EndStepRecordSignal.Dispatch();
		}

		private void CaptureVideoRecordCover() {
			CaptureRecordCoverSignal.Dispatch(_cameraControl);
		}

		[Inject]
		public DIYRequestResetContentUsageSignal RequestResetContentUsageSignal {
			get; set;
		}

		[Inject]
		public DIYRequestCommitContentUsageSignal RequestCommitContentUsageSignal {
			get; set;
		}

		private void ResetRequestUsage() {
			RequestResetContentUsageSignal.Dispatch();
		}

		private void CommitRequestUsage() {
			RequestCommitContentUsageSignal.Dispatch();
		}

		/// <summary>
		/// The lock flag comes from one check. The scene-lock popup, with the scene's store id, is
		/// shown separately when the current scene and DIY scene type are locked.
		/// </summary>
		protected override void AddSceneLock() {
			m_SceneLock = gameGlobalData.IsFlurrySceneLocked(gameGlobalData.CurSceneID);
			if (gameGlobalData.IsSceneLock(gameGlobalData.CurSceneID, ConfigData.CurrSceneType)) {
				TallenorMainController.ShowSceneLockPopup(gameGlobalData.GetSceneStoreID(gameGlobalData.CurSceneID));
			}
		}
	}
}
