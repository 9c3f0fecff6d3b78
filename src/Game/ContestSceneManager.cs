/*
 * Runs the contest scene as a series of steps: select stage, catwalk, filter and sticker, vote,
 * and result. Each step shows one UI prefab, which ChangeStepPrefab builds under the UI parent
 * from contestData.currentStep. The scene moves forward on named button clicks, on the key of each
 * closed popup, and on ContestData signals. Most Next buttons first wait for an interstitial ad in
 * ChangeNext. Shared state lives in the injected ContestData, which PlayEnd destroys and resets.
 * When a saved result is pending, Start skips to photo generation, and the scene jumps to the VIP
 * result once generation completes.
 */
using UnityEngine;
using TabTale;
using System.Collections;
using System.Collections.Generic;
using ZenmeNia;
using System;
using System.IO;
using System.Linq;
using Game.GLD;

namespace Game
{
    public class ContestSceneManager : GameGenericSceneBase
    {
        /// <summary>
        /// Holds the instantiated 3D stage model; it is emptied before each new model is loaded.
        /// </summary>
        [SerializeField]
        private GameObject SceneParent;
        /// <summary>
        /// Parent for the step UI prefabs. It is cleared in Awake, so the only child is the prefab
        /// made by ChangeStepPrefab.
        /// </summary>
        [SerializeField]
        private GameObject m_SceneUIPreant;
        [SerializeField]
        private GameObject m_ImageShield;
        /// <summary>
        /// Destroyed on entering the vote step once at least ten vote textures exist.
        /// </summary>
        [SerializeField]
        private GameObject m_FactoryPhoto;

        /// <summary>
        /// Its Place is read when deciding whether a first-place finish shows the rate-us popup.
        /// </summary>
        public GLDVoteResultData m_ResultData_manager;
        /// <summary>
        /// Indexed by ContestAnimationData.GetPhoneIndex. An entry is shown and played when the
        /// matching role animation starts, and hidden when the loser animation interrupts it.
        /// </summary>
        [SerializeField]
        Animation[] m_PhoneAnimations;
        /// <summary>
        /// Destroyed together in Destroy3DScene when leaving the catwalk; null entries are skipped.
        /// </summary>
        [SerializeField]
        GameObject[] m_curSceneAssets;

        [Inject]
        public ContestData contestData { get; set; }
        [Inject]
        public TallenorSceneInitFinishSignal m_SceneInitFinishSignal { get; set; }
        [Inject]
        public TallenorPopupClosedSignal popupClosedSignal { get; set; }
        [Inject]
        public AsideShowSignal asideShowSignal { get; set; }
        [Inject]
        public AsideHideSignal asideHideSignal { get; set; }
        [Inject]
        public TallenorStoreControl StoreControl { get; set; }
        [Inject]
        public IRateUsService rateUsService { get; set; }
        /// <summary>
        /// The single live step UI object. ChangeStepPrefab destroys it before creating the next
        /// one, so only one step UI exists at a time.
        /// </summary>
        private GameObject curStepPrefab;


        /// <summary>
        /// Optional prop whose animation follows the role's. It is checked for null before each use
        /// and cleared in PlayEnd.
        /// </summary>
        private TallenorRoleEntity m_PropItem;
        /// <summary>
        /// Role animation data. initCharacter sets it to the ReadyUI type and OnRoleAnimation to
        /// the Game type. It is used to find the loser clip and the phone indices.
        /// </summary>
        private ContestAnimationData contestAnimData;

        protected override void Awake()
        {
            base.Awake();
            // Removes leftover UI so the first ChangeStepPrefab starts from an empty parent.
            m_SceneUIPreant.transform.RemoveAllChildren();

            // Multi-touch stays off for this scene and is turned back on in PlayEnd.
            Input.multiTouchEnabled = false;
        }

        protected override void Start()
        {
            base.Start();
            // isNeedResult marks a saved contest that is waiting for its result.
            if (this.contestData.contestSaveData.isNeedResult)
            {
                // Init is reported as not finished here; OnCreatePhotoHandler reports it finished
                // once photo progress reaches 1.
                m_SceneInitFinishSignal.Dispatch(false);
                // Asks the photo factory for two random photos; their progress arrives through
                // signalCreateFactoryPhotoProgress.
                contestData.signalPhotoFactoryCreatePhoto.Dispatch(2, ContestPhotoFactoryType.Random, string.Empty);
            }
            contestData.InFirstGuide = gameRecordStateModel.GetGuideEnable("guide_map_contest");
            // When InDirectResult is set, no step UI is made here; OnCreatePhotoHandler opens the
            // VIP result instead.
            if (!ContestData.InDirectResult)
            {
                contestData.currentStep = ContestStep.SelectScene;
                ChangeStepPrefab();
                // InReady is a one-shot flag. It is cleared before the bonus popup reopens for the
                // already chosen stage, so a later Start does not repeat it.
                if (ContestData.InReady)
                {
                    ContestData.InReady = false;
                    OnSelectStage(contestData.currentSelectStageInfo);
                }
            }
        }

        protected override void PlayStart()
        {
            base.PlayStart();

            // Resets the stored return scene to None once this scene starts playing.
            gameGlobalData.BackToSceneID = TallenorSceneID.None;
        }

        protected override void AddListeners()
        {
            base.AddListeners();
            // Each listener added here is removed in RemoveListeners, so the two lists must stay
            // matched.
            contestData.signalSelectStage.AddListener(OnSelectStage);
            this.popupClosedSignal.AddListener(OnPopupCloseHandler);
            contestData.signalCreateFactoryPhotoProgress.AddListener(OnCreatePhotoHandler);
            this.contestData.signalRolePlayLoser.AddListener(OnPlayLoser);
        }

        protected override void RemoveListeners()
        {
            base.RemoveListeners();
            contestData.signalSelectStage.RemoveListener(OnSelectStage);
            popupClosedSignal.RemoveListener(OnPopupCloseHandler);
            contestData.signalCreateFactoryPhotoProgress.RemoveListener(OnCreatePhotoHandler);
            this.contestData.signalRolePlayLoser.RemoveListener(OnPlayLoser);
        }

        protected override void initCharacter()
        {
            base.initCharacter();
            // The role is activated before its controller and data are set.
            m_CurRole.gameObject.SetActive(true);
            m_CurRole.Animation.SetAnimatorController("ContestAnimator");
            // ReadyUI data is used while the player picks a stage; OnRoleAnimation swaps in Game
            // data for the catwalk.
            contestAnimData = new ContestAnimationData(ContestAnimationData.AnimationType.ReadyUI);
            m_CurRole.Animation.SetAnimationData(contestAnimData);
            m_CurRole.Animation.SetAutoSwithEnable(true);  
        }

        protected override void OnButtonClickWithButtonName(TallenorUINormalButton button, string pButtonName)
        {
            // Each Next button sets handleClick to false, so repeated taps cannot start a second
            // ChangeNext coroutine while the ad is showing.
            switch (pButtonName)
            {
                case "btnBounsReady":
                    // ChangeToCatWalk runs at once, without the ad that ChangeNext shows.
                    button.handleClick = false;
                    ChangeToCatWalk();
                    break;
                case "btnSelectPhotoNext":
                    button.handleClick = false;
                    StartCoroutine(ChangeNext(pButtonName));
                    break;
                case "TakePhoto":
                    // The button is disabled for half a second to throttle repeated shots, while
                    // signalTakePhoto is dispatched at once.
                    button.enabled = false;
                    StartCoroutine(TallenorWait.WaitForTime(0.5f, () =>
                    {
                        button.enabled = true;
                    }));
                    contestData.signalTakePhoto.Dispatch();
                    break;
                case "btnFilterNext":
                    button.handleClick = false;
                    ((TallenorUITweenScaleButton)button).StopTweenScale();
                    StartCoroutine(ChangeNext(pButtonName));
                    break;
                case "btnStickerNext":
                    button.handleClick = false;
                    ((TallenorUITweenScaleButton)button).StopTweenScale();
                    StartCoroutine(ChangeNext(pButtonName));
                    break;
                case "btnVoteNext":
                    button.handleClick = false;
                    StartCoroutine(ChangeNext(pButtonName));
                    break;
                default:
                    base.OnButtonClickWithButtonName(button, pButtonName);
                    break;
            }
        }

        protected override void OnButtonClickWithButtonId(TallenorUINormalButton button, TallenorUIButtonID buttonID)
        {
            // Only Common_Back is handled. Other IDs are ignored and not passed to the base class.
            switch (buttonID)
            {
                case TallenorUIButtonID.Common_Back:
                    OnBackButtonClick();
                    break;
                default:
                    break;
            }
        }

        protected void OnPopupCloseHandler(string key)
        {
            // Closed popups drive the flow. RankPopup leads to rate-us or the store.
            // ContestUploading opens the preview. ContestHowToPlay starts the catwalk animation.
            // PanelPreview opens voting. SpecialStore or RateUSPanel leave the scene. Other keys
            // do nothing.
            if (key == "RankPopup")
            {
                ShowRateUsOrSpecailStore();
            }
            else if (key == "ContestUploading")
            {
                // All modals are closed first, so the preview opens alone.
                m_MainController.popManager.CloseAllModals();
                TallenorMainController.ShowPopup("UIPrefabs/Panel_Preview", IModalMaskType.Masked, TallenorAudioID.None);
            }
            else if (key == "ContestHowToPlay")
            {
                OnRoleAnimation();
            }
            else if (key == "PanelPreview")
            {
                OnChangeToVote();
            }
            else if (key == "SpecialStore" || key == "RateUSPanel")
            {
                EnterNextScene();
            }
        }

        /// <summary>
        /// Shows the rate-us popup at most once per ContestData, tracked by isShowedRateUS, and
        /// then returns. Otherwise it moves GameFlowStep from 3 to 4. It then shows the special
        /// store if the full version is not bought, or leaves the scene. Closing either popup
        /// reaches EnterNextScene through OnPopupCloseHandler.
        /// </summary>
        private void ShowRateUsOrSpecailStore()
        {
            m_MainController.popManager.CloseAllModals();

            // Before the game-wide IsGameShowedRateUs flag is set, only a first place sets it and
            // can show the popup. After it is set, any place can show the popup once per
            // ContestData. NeverShow suppresses the popup, and the code then falls through to the
            // store path.
            if (!gameRecordStateModel.IsGameShowedRateUs)
            {
                if (m_ResultData_manager.Place == GLDVotePlace.First)
                {
                    gameRecordStateModel.IsGameShowedRateUs = true;
                    if (!contestData.isShowedRateUS)
                    {
                        contestData.isShowedRateUS = true;
                        // The as-cast gives null when rateUsService is not a RateUsService, and
                        // reading NeverShow then throws NullReferenceException.
                        if (!(rateUsService as RateUsService).NeverShow)
                        {
                            TallenorMainController.ShowPopup("Panel_RateUSPop", IModalMaskType.NonMasked, TallenorAudioID.None);
                            return;
                        }
                    }
                }
            }
            else if (!contestData.isShowedRateUS)
            {
                contestData.isShowedRateUS = true;
                if (!(rateUsService as RateUsService).NeverShow)
                {
                    TallenorMainController.ShowPopup("Panel_RateUSPop", IModalMaskType.NonMasked, TallenorAudioID.None);
                    return;
                }
            }

            // Only step 3 advances to 4; other values are left unchanged.
            if (gameRecordStateModel.GameFlowStep ==3)
            {
                gameRecordStateModel.GameFlowStep = 4;
            }

            if (StoreControl.IsPurchased(TallenorStoreID.FullVersion) == false)
            {
                TallenorMainController.ShowPopup("Store_Special", IModalMaskType.NonMasked, TallenorAudioID.None);
            }
            else
            {
                EnterNextScene();
            }
        }

        private void ShowRateUsOrigin()
        {
        }

        /// <summary>
        /// Waits for an interstitial ad, then runs the step change for the button name. An unknown
        /// name ends without any change.
        /// </summary>
        IEnumerator ChangeNext(string btnName)
        {

            //切换场景前播广告
            ApplicationLocation location = ApplicationLocation.NameToEvent("inScene");
            // The step change waits on whatever showInterstitial yields.
            yield return TallenorMainController.AdsControl.showInterstitial(location, null);

            switch (btnName)
            {
                case "btnSelectPhotoNext":
                    OnChangeToFilter();
                    yield break;
                case "btnFilterNext":
                    OnChangeToSticker();
                    yield break;
                case "btnStickerNext":
                    OnUploading();
                    yield break;
                case "btnVoteNext":
                    OnChangeToResult();
                    yield break;
                default:
                    yield break;
            }
        }

        private void OnSelectStage(ContestStageInfo info)
        {
            // The chosen stage is stored so the bonus popup and ChangeToCatWalk can read it.
            contestData.currentSelectStageInfo = info;

            TallenorMainController.ShowPopup("UIPrefabs/Panel_Bonus", IModalMaskType.Masked, TallenorAudioID.None);
        }

        /// <summary>
        /// Receives photo-generation progress. Only at 1 or more, and only while a saved result is
        /// pending, does it finish scene init. Example: 0.5 does nothing. 1.0 dispatches init
        /// finished as true and, if InDirectResult is set, clears that flag and opens the saved VIP
        /// stage result.
        /// </summary>
        private void OnCreatePhotoHandler(float val)
        {
            if (val >= 1f && contestData.contestSaveData.isNeedResult)
            {
                m_SceneInitFinishSignal.Dispatch(true);
                if (ContestData.InDirectResult)
                {
                    ContestData.InDirectResult = false;
                    var _vipStageInfo = contestData.getStageInfoByID(contestData.contestSaveData.vipStageID);
                    contestData.currentSelectStageInfo = _vipStageInfo;
                    OnChangeToVipResult();
                }
            }
        }

        private void ChangeToCatWalk()
        {
            // Last rankings are reset before the catwalk starts.
            gldControl.LeaderboardUnit.ResetRoleLastRankings();
            contestData.currentStep = ContestStep.Catwalk;
            ChangeStepPrefab();
            SceneParent.transform.RemoveAllChildren();
            // The stage model must have a child named SceneLightCameraName. Otherwise Find returns
            // null and reading .gameObject throws.
            GameObject _sceneModel = TallenorLoad.InstantiateOrCreate(contestData.currentSelectStageInfo.sceneModelPath, SceneParent.transform, TallenorLoad.TransStayOption.Non);
            contestData.SceneLightCamera = _sceneModel.transform.Find(contestData.SceneLightCameraName).gameObject;
            // Dispatching the close signal directly reuses OnPopupCloseHandler to start the role
            // animation.
            popupClosedSignal.Dispatch("ContestHowToPlay");
        }

        private void OnRoleAnimation()
        {
            m_CurRole.gameObject.SetActive(true);
            // Crossfade is off for normal play. OnPlayLoser turns it on for the loser clip, and
            // OnRolePlayFinishAnimation turns it off again.
            m_CurRole.Animation.SetCrossEnable(false);
            m_CurRole.Animation.SetAnimatorController("ContestAnimator");
            contestAnimData = new ContestAnimationData(ContestAnimationData.AnimationType.Game);
            m_CurRole.Animation.SetAnimationData(contestAnimData);
            m_CurRole.Animation.SetAutoSwithEnable(true);
            m_CurRole.Animation.SwitchAnimation();
            // cleanCharacter replaces these callbacks with empty lambdas.
            m_CurRole.Animation.m_OnPlayAnimation = OnRolePlayStartAnimation;
            m_CurRole.Animation.m_OnFinishAnimation = OnRolePlayFinishAnimation;

            if (m_PropItem != null)
            {
                m_PropItem.gameObject.SetActive(true);                
                m_PropItem.Animation.SetAutoSwithEnable(true);
                m_PropItem.Animation.SwitchAnimation();
            }
        }

        /// <summary>
        /// Switches the role to the loser animation only when a clip is playing, that clip is not
        /// already the loser, and the phase is Normal. Any phone animation tied to the current clip
        /// is stopped and hidden first.
        /// </summary>
        void OnPlayLoser()
        {
            if (m_CurRole.Animation.CurrAnimData != null &&
              m_CurRole.Animation.CurrAnimData.AnimName != contestAnimData.loser.AnimName &&
              ContestAnimationData.gamePhase == ContestAnimationData.GameAnimationPhase.Normal)
            {
                int index = contestAnimData.GetPhoneIndex(m_CurRole.Animation.CurrAnimData);
                if (index != -1)
                {
                    var animator = m_PhoneAnimations[index];
                    if (animator.isPlaying)
                    {
                        animator.Stop();
                    }
                    animator.gameObject.SetActive(false);
                }
                m_CurRole.Animation.SetCrossEnable(true);
                m_CurRole.Animation.Play(contestAnimData.loser);
            }
        }

        private void OnRolePlayStartAnimation(CCAnimationData data)
        {
            // GetPhoneIndex returns -1 when the clip has no phone animation. Otherwise the phone
            // animation is stopped before Play, so it restarts from the beginning.
            int index = contestAnimData.GetPhoneIndex(data);
            if (index != -1)
            {
                var animator = m_PhoneAnimations[index];
                if (animator.isPlaying)
                {
                    animator.Stop();
                }
                animator.gameObject.SetActive(true);
                animator.Play();
            }

            // For picture poses during the catwalk, the photo item is created one second before
            // the clip's middle. Example: a 4-second clip gives 4*0.5-1 = 1 second, and a 1-second
            // clip gives -0.5, clamped to 0.
            if (contestAnimData.isPicPose(data) && contestData.currentStep == ContestStep.Catwalk)
            {
                float _length = m_CurRole.Animation.GetAnimatinClipLength(data);
                contestData.roleUsedPoseName = data.AnimName;
                float delayTime = (_length) * 0.5f - 1f;
                // Using the value itself as the maximum only raises negatives to 0 and leaves
                // positives unchanged.
                delayTime = Mathf.Clamp(delayTime, 0, delayTime);
                StartCoroutine(CreatePhotoCatwalkItem(delayTime));
            }
        }

        IEnumerator CreatePhotoCatwalkItem(float time)
        {
            yield return new WaitForSeconds(time);
            contestData.signalCreatePhotoCatwalkItem.Dispatch();
            yield break;
        }

        /// <summary>
        /// Crossfade is turned off once the loser clip ends, so the next animation starts without
        /// blending.
        /// </summary>
        private void OnRolePlayFinishAnimation(CCAnimationData data)
        {
            if (contestAnimData.loser.AnimName == data.AnimName)
            {
                m_CurRole.Animation.SetCrossEnable(false);
            }
        }



        private void OnChangeToFilter()
        {
            // Destroys every photo except the one at key 0; key 0 must exist, or
            // KeyNotFoundException is thrown. The entries stay in the dictionary until PlayEnd
            // clears it.
            foreach (var _photo in contestData.playerPhotoDict.Values)
            {
                if (_photo != contestData.playerPhotoDict[0])
                {
                    UnityEngine.Object.Destroy(_photo);
                }
            }
            // Marks the animation finished, switches to the filter step UI, and removes the 3D
            // stage.
            contestAnimData.isFinish = true;
            contestData.currentStep = ContestStep.ApplyFilter;
            ChangeStepPrefab();
            Destroy3DScene();

        }

        private void OnChangeToSticker()
        {
            // The sticker step reuses the filter and sticker UI. Only the step value changes, and
            // signalChangeStep tells that UI, with no new prefab built.
            if (contestData.currentStep != ContestStep.Sticker)
            {
                contestData.currentStep = ContestStep.Sticker;
                contestData.signalChangeStep.Dispatch(contestData.currentStep);
            }

        }

        private void OnUploading()
        {
            TallenorMainController.ShowPopup("UIPrefabs/Panel_Uploading", IModalMaskType.Masked, TallenorAudioID.None);//弹出过渡界面
            // Stickers whose transform is gone are skipped; the rest are saved as sticker infos.
            for (int i = 0; i < contestData.Stickers.Count; i++)
            {
                ContestStickerOperateItemView _item = contestData.Stickers[i];
                //如果trans不存在，则表示贴纸已被删除了
                if (_item.transform != null)
                {
                    contestData.playerStickerSaveInfos.Add(_item.CreateStickerSaveInfo());
                }
            }

            Resources.UnloadUnusedAssets();
            // ToList copies the list, so later changes to playerStickerSaveInfos do not alter the
            // saved VIP stickers.
            contestData.contestSaveData.VIPStickerInfos = contestData.playerStickerSaveInfos.ToList();//将选中的装扮数据存储起来
            contestData.contestSaveData.VIPFilterType = contestData.playerFilterType;
            // Asks the photo factory for ten random photos. When the uploading popup closes, the
            // flow moves to the preview.
            contestData.signalPhotoFactoryCreatePhoto.Dispatch(10, ContestPhotoFactoryType.Random, string.Empty);
        }
        private void OnChangeToVote()
        {
            // This guard keeps the vote step from being entered twice if the preview closes more
            // than once.
            if (contestData.currentStep == ContestStep.Vote)
            {
                return;
            }
            contestData.currentStep = ContestStep.Vote;
            ChangeStepPrefab();
            // The factory photo object is removed once ten vote textures exist, the count
            // requested in OnUploading.
            if (m_FactoryPhoto != null && contestData.votePhotoTextureList.Count >= 10)
            {
                UnityEngine.Object.Destroy(m_FactoryPhoto);
            }
        }

        /// <summary>
        /// 销毁3D场景资源
        /// </summary>
        private void Destroy3DScene()
        {
            // Null entries are skipped. The role animation is stopped after the assets are
            // removed.
            m_curSceneAssets.ForEach(item =>
            {
                if (item != null)
                {
                    UnityEngine.GameObject.Destroy(item);
                }
            });
            CurRole.Animation.Stop();
            Debug.LogError("已销毁3D场景资源！");
        }

        //游戏完成
        private void OnFinishGame()
        {
            // After a contest, a new random stage of the same type is saved for next time, and
            // then the save is written. Stage types other than VIP and Normal change no stage ID.
            if (contestData.currentSelectStageInfo.type == ContestStageType.VIP)
            {
                ContestStageID _newStageID = contestData.getRandomStageInfo(ContestStageType.VIP).stageID;
                _newStageID = contestData.getRandomStageInfo(ContestStageType.VIP).stageID;
                contestData.contestSaveData.vipStageID = _newStageID;
            }
            else if (contestData.currentSelectStageInfo.type == ContestStageType.Normal)
            {
                ContestStageID _newStageID = contestData.getRandomStageInfo(ContestStageType.Normal).stageID;
                _newStageID = contestData.getRandomStageInfo(ContestStageType.Normal).stageID;
                contestData.contestSaveData.normalStageID = _newStageID;
            }
            contestData.contestSaveData.OnSave();

            // The contest guide is marked finished only if it was enabled when this run started.
            if (contestData.InFirstGuide)
            {
                gameRecordStateModel.SetGuideFinished("guide_map_contest");
            }

            SetTimeOnComplete();
        }

        private void SetTimeOnComplete()
        {
        }

        /// <summary>
        /// OnFinishGame runs on every call, even when the step is already Result; only the step
        /// change is guarded.
        /// </summary>
        private void OnChangeToResult()
        {
            OnFinishGame();
            if (contestData.currentStep != ContestStep.Result)
            {
                // Keeps only the last two vote textures and destroys older ones from the front.
                // Example: with five textures, the first three are destroyed and the last two
                // remain for the result.
                while (contestData.votePhotoTextureList.Count > 2)
                {
                    Texture2D texture2D = contestData.votePhotoTextureList[0];
                    contestData.votePhotoTextureList.RemoveAt(0);
                    UnityEngine.Object.Destroy(texture2D);
                }
                Debug.LogError("切换！！");
                contestData.currentStep = ContestStep.Result;
                ChangeStepPrefab();
            }
        }

        /// <summary>
        /// Restores a saved VIP contest. It puts the VIP photo at key 0, reloads the stage model,
        /// restarts the catwalk animation, clears the pending flag and saves, then loads the saved
        /// stickers and filter before showing the result UI.
        /// </summary>
        private void OnChangeToVipResult()
        {
            gameGlobalData.isShowedMapVIPAside = false;
            contestData.playerPhotoDict[0] = contestData.vipPhotoTexture2D;
            SceneParent.transform.RemoveAllChildren();
            GameObject _sceneModel = TallenorLoad.InstantiateOrCreate(contestData.currentSelectStageInfo.sceneModelPath, SceneParent.transform, TallenorLoad.TransStayOption.Non);
            contestData.SceneLightCamera = _sceneModel.transform.Find(contestData.SceneLightCameraName).gameObject;
            OnRoleAnimation();
            // isNeedResult is cleared before saving, so the next launch does not open the result
            // again.
            contestData.contestSaveData.isNeedResult = false;
            contestData.contestSaveData.OnSave();
            // This assigns the saved list itself, not a copy.
            contestData.playerStickerSaveInfos = contestData.contestSaveData.VIPStickerInfos;
            contestData.playerFilterType = contestData.contestSaveData.VIPFilterType;
            contestData.currentStep = ContestStep.Result;
            ChangeStepPrefab();
        }

        /// <summary>
        /// Replaces the previous step UI with the prefab for the current step, loaded from
        /// UIPrefabs/. Sticker and None have no prefab, so those steps only destroy the old one.
        /// For ApplyFilter, a prebuilt StepFilterSticker object is taken over, and its field
        /// cleared, instead of loading a prefab.
        /// </summary>
        private void ChangeStepPrefab()
        {
            if (curStepPrefab != null)
            {
                GameObject.Destroy(curStepPrefab);
                curStepPrefab = null;
            }
            string _path = string.Empty;
            if (contestData.currentStep == ContestStep.SelectScene)
            {
                _path = "Prefab_SelectTheme";
            }
            else if (contestData.currentStep == ContestStep.Catwalk)
            {
                _path = "Prefab_Contest";
            }
            else if (contestData.currentStep == ContestStep.ApplyFilter)
            {
                _path = "Prefab_FilterSticker";
            }
            else if (contestData.currentStep == ContestStep.Vote)
            {
                _path = "Prefab_Vote";
            }
            else if (contestData.currentStep == ContestStep.Result)
            {
                _path = "Prefab_Result";
            }

            if (contestData.currentStep == ContestStep.ApplyFilter && contestData.StepFilterSticker != null)
            {
                curStepPrefab = contestData.StepFilterSticker;
                contestData.StepFilterSticker = null;
                curStepPrefab.GetComponent<ContestFilterStickerView>().StartStep();
            }
            else if (_path != string.Empty)
            {
                _path = "UIPrefabs/" + _path;
                curStepPrefab = TallenorLoad.InstantiateOrCreate(_path, m_SceneUIPreant.transform, TallenorLoad.TransStayOption.Local);
                curStepPrefab.SetActive(true);
            }

            // Unused assets are unloaded two seconds after each step change, after the old
            // prefab's destruction has taken effect.
            LeanTween.delayedCall(2, () =>
            {
                Resources.UnloadUnusedAssets();
            });
        }

        /// <summary>
        /// Starts the timer only when the Contest store item is not purchased.
        /// </summary>
        private void OnStartTimer(GLDTimerID pTimerID)
        {
            bool _isVIPPurchased = StoreControl.IsPurchased(TallenorStoreID.Contest);
            if (!_isVIPPurchased)
            {
                gldControl.TimerUnit.StartTimer(pTimerID, true);
            }
        }

        protected override void EnterNextScene()
        {
            base.EnterNextScene();
        }

        /// <summary>
        /// Releases what the contest kept in ContestData. It destroys all vote textures, photos,
        /// and the step UI, then resets the data to its starting values so the next contest starts
        /// fresh.
        /// </summary>
        protected override void PlayEnd()
        {
            base.PlayEnd();

            Input.multiTouchEnabled = true;

            TallenorMainController.Instance.ResumeGame();

            // Textures are destroyed before the collections are cleared below; clearing them first
            // would lose the references.
            for (int i = contestData.votePhotoTextureList.Count - 1; i >= 0; i--)
            {
                var _tex = contestData.votePhotoTextureList[i];
                UnityEngine.Object.Destroy(_tex);
            }
            foreach (var _item in contestData.playerPhotoDict.Values)
            {
                UnityEngine.Object.Destroy(_item);
            }
            if (curStepPrefab != null)
            {
                GameObject.Destroy(curStepPrefab);
                curStepPrefab = null;
            }
            contestData.InFirstGuide = false;
            contestData.playerPhotoDict.Clear();
            contestData.Stickers.Clear();
            contestData.votePhotoTextureList.Clear();
            contestData.playerStickerSaveInfos.Clear();
            contestData.roleUsedPoseName = string.Empty;
            contestData.SceneLightCamera = null;
            contestData.MiniGameMissCount = 0;
            contestData.playerFilterType = -1;
            contestData.currentStep = ContestStep.None;
            contestData.StepFilterSticker = null;

            if (m_PropItem != null)
            {
                m_PropItem.Animation.Stop();
                m_PropItem = null;
            }
        }

        /// <summary>
        /// The callbacks become empty lambdas so the role's animation no longer calls back into
        /// this scene after cleanup.
        /// </summary>
        protected override void cleanCharacter()
        {
            m_CurRole.Animation.Stop();
            m_CurRole.Animation.m_OnPlayAnimation = (t) => { };
            m_CurRole.Animation.m_OnFinishAnimation = (t) => { };
            base.cleanCharacter();
        }

        /// <summary>
        /// Key A saves a 100x100 screenshot from the UI camera under a name built from the time.
        /// Key B captures 200x200 from the UI camera and writes a PNG to the temporary cache path.
        /// Both keys log the saved path.
        /// </summary>
        private void Update()
        {
            if (Input.GetKeyDown(KeyCode.A))
            {
                Texture2D _tex2d = CCShot.GetScreenShotWithRect(new Rect(0, 0, 100, 100), TallenorMainController.UICamera, TextureFormat.RGB24);
                string _imageName = string.Format("file_{0}.png", Time.time);
                string _path = CCShot.SaveTexture(_imageName, _tex2d);
                Debug.LogError(_path);
            }
            else if (Input.GetKeyDown(KeyCode.B))
            {
                var _texture2d = CCShot.CaptureCameras(new Rect(0, 0, 200, 200), new Camera[] { TallenorMainController.UICamera });
                string _path = UnityEngine.Application.temporaryCachePath + "/" + Time.time + ".png";
                File.WriteAllBytes(_path, _texture2d.EncodeToPNG());
                Debug.LogError(_path);
            }
        }
    }
}
