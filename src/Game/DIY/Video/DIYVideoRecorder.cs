/*
 * Assembles a DIY video description from signals and saves it. InitRecordSignal opens a
 * DIYVideoContentData for a scene and item. The start and end step signals add and remove one
 * step-recorder component on this GameObject, and its collected data joins the content when the
 * step ends. CaptureRecordCoverSignal takes two screenshots against a randomly chosen background.
 * CommitRecordSignal fills in the avatars, effects, unit order, role, background and music, saves
 * everything through DIYVideoRecordData and resets the recording.
 */
using strange.extensions.signal.impl;
using UnityEngine;
using Game.DIY.Request;
using ZenmeNia;
using System.Collections.Generic;
using Game.GLD;
using TabTale;

namespace Game.DIY.Video
{
    public class DIYVideoRecorder : GameView
    {
        #region Inspector Variable

        [SerializeField]
        private DIYSceneTargetGroup _targetGroup;
        #endregion
        #region Inspector Variable
        [SerializeField]
        private Vector2 _cameraEdgeRatioY = new Vector2(0.1f, 0.1f);
        #endregion

        /// <summary>
        /// At most one step recorder is active at a time. It is a component added to this
        /// GameObject and destroyed when its step ends.
        /// </summary>
        private DIYVideoStepRecorder _currStepRecorder;
        /// <summary>
        /// Null before InitRecordSignal and after a commit. While it is null, step data and commits
        /// are ignored.
        /// </summary>
        private DIYVideoContentData _data;
        /// <summary>
        /// Cover screenshots owned by this view. CleanCoverTexture destroys them after each save,
        /// before each new capture and on destroy.
        /// </summary>
        private Texture2D   _coverTexture;
        private Texture2D _smallCoverTexture;

        /// <summary>
        /// Background id picked in the most recent cover capture; it is null if no background
        /// config item was available.
        /// </summary>
        private string    _bgId;

        protected override void OnDestroy()
        {
            // Textures are native Unity objects, so they are destroyed explicitly rather than left
            // to garbage collection.
            CleanCoverTexture();
            base.OnDestroy();
        }
        protected override void AddListeners()
        {
            base.AddListeners();

            InitRecordSignal.AddListener(OnInitRecord);
            CommitRecordSignal.AddListener(OnCommitRecord);
            StartStepRecordSignal.AddListener(OnStartStepRecord);
            EndStepRecordSignal.AddListener(OnEndStepRecord);
            CaptureRecordCoverSignal.AddListener(OnCaptureRecordCover);
        }


        protected override void RemoveListeners()
        {
            InitRecordSignal.RemoveListener(OnInitRecord);
            CommitRecordSignal.RemoveListener(OnCommitRecord);
            StartStepRecordSignal.RemoveListener(OnStartStepRecord);
            EndStepRecordSignal.RemoveListener(OnEndStepRecord);
            CaptureRecordCoverSignal.RemoveListener(OnCaptureRecordCover);
            base.RemoveListeners();
        }

        #region Step Record Signal
        [Inject]
        public DIYVideoStartStepRecordSignal StartStepRecordSignal { get; set; }
        [Inject]
        public DIYVideoEndStepRecordSignal EndStepRecordSignal { get; set; }

        private void OnStartStepRecord(DIYStepType stepType)
        {
            StartStepRecorder(stepType);
        }

        private void OnEndStepRecord()
        {
            EndStepRecorder();
        }

        /// <summary>
        /// A request for the type already being recorded keeps the current recorder, so its ticks
        /// keep accumulating. A request for another type first ends the current recorder, which
        /// commits its data. A step type with no case below leaves no recorder, so its ticks are
        /// not recorded.
        /// </summary>
        private void StartStepRecorder(DIYStepType stepType)
        {
            if (_currStepRecorder != null)
            {
                if (_currStepRecorder.StepType == stepType)
                    return;

                EndStepRecorder();
            }

            switch (stepType)
            {
                case DIYStepType.Cut:
                    _currStepRecorder = gameObject.AddComponent<DIYVideoCutRecorder>();
                    break;
                case DIYStepType.Pattern:
                    _currStepRecorder = gameObject.AddComponent<DIYVideoPatternRecorder>();
                    break;
                case DIYStepType.Custom:
                    _currStepRecorder = gameObject.AddComponent<DIYVideoPatternCustomRecorder>();
                    break;
                case DIYStepType.Sticker:
                    _currStepRecorder = gameObject.AddComponent<DIYVideoStickerRecorder>();
                    break;
                case DIYStepType.Paint:
                    _currStepRecorder = gameObject.AddComponent<DIYVideoPaintRecorder>();
                    break;
                case DIYStepType.Decoration:
                    _currStepRecorder = gameObject.AddComponent<DIYVideoDecorationRecorder>();
                    break;
            }

            if (_currStepRecorder != null)
            {
                _currStepRecorder.StartRecord();
            }
        }

        private void EndStepRecorder()
        {
            if (_currStepRecorder == null)
                return;

            // EndRecord is read before Destroy so the data is committed under the recorder's own
            // StepType.
            var stepData = _currStepRecorder.EndRecord();

            CommitStepData(_currStepRecorder.StepType, stepData);

            Destroy(_currStepRecorder);
            // Cleared at once because Destroy only takes effect at the end of the frame. This lets
            // StartStepRecorder add the next recorder within the same call.
            _currStepRecorder = null;
        }
        #endregion

        [Inject]
        public DIYVideoRecordData RecordData { get; set; }

        [Inject]
        public GameGlobalData GlobalData { get; set; }

        [Inject]
        public TallenorRoleControl RoleControl { get; set; }

        [Inject]
        public DIYVideoInitRecordSignal InitRecordSignal { get; set; }

        [Inject]
        public DIYVideoCommitRecordSignal CommitRecordSignal { get; set; }

        [Inject]
        public Game.GLD.GLDControl GLDControl { get; set; }

        private void OnInitRecord(DIYSceneType sceneType, string itemId)
        {
            InitVideoData(sceneType, itemId);
        }

        private void OnCommitRecord()
        {
            CommitVideoData();
        }

        private void CommitStepData(DIYStepType stepType, DIYVideoStepData stepData)
        {
            if (_data == null)
                return;

            _data.AddStepData( stepType, stepData);
        }

        private void InitVideoData(DIYSceneType sceneType, string itemId)
        {
            _data = new DIYVideoContentData {
                SceneType = sceneType,
                ItemId = itemId
            };
        }

        private void CommitVideoData()
        {
            if (_data == null)
                return;

            // Order matters here. The content is completed before saving, and the textures are
            // released only after SaveVideoData returns, so the save must use them within that
            // call.
            FillVideoContent(_data);

            var videoStatusData = GenerateVideoStatusData();

            RecordData.SaveVideoData(_data, _coverTexture, _smallCoverTexture, videoStatusData);

            // Clearing _data closes the recording. Later step data is dropped until
            // InitRecordSignal opens a new recording.
            _data = null;

            CleanCoverTexture();
        }

        private GLDLikeStatusData GenerateVideoStatusData()
        {
            // Counts the non-null steps of the current request content and how many of them are
            // finished. For example, four steps with two finished gives (4, 2). With no current
            // content both counts stay zero.
            int totalStepCount = 0;
            int finishedStepCount = 0;
            var contentData = DIYRequestData.Instance.CurrContentData;
            if (contentData != null)
            {
                foreach (DIYRequestContentStepData stepData in contentData.StepDatas)
                {
                    if (stepData == null)
                        continue;

                    totalStepCount++;

                    if (stepData.IsFinished)
                        finishedStepCount++;
                }
            }

            var data = GLDControl.LikeUnit.GenerateVideoStatusData(totalStepCount, finishedStepCount);

            return data;
        }

        private void FillVideoContent(DIYVideoContentData contnetData)
        {
            // With s recorded steps this makes s + 1 avatars and 2s effects, for 4s + 1 units in
            // total. The i % 4 pattern yields avatar, effect, step, effect, repeating and ending
            // on an avatar, so the count of each type matches the lists built here. For s = 2 the
            // nine units run A E S E A E S E A.
            int stepCount = contnetData.StepSequence.Count;
            int avtarCount = stepCount + 1;

            contnetData.AvatarDatas = GenerateContentAvatarData(avtarCount);

            int effectCount = stepCount + avtarCount - 1;
            contnetData.EffectDatas = GenerateContentEffectDatas(effectCount);

            int totalUnitCount = stepCount + avtarCount + effectCount;
            List<DIYVideoUnitType> unitList = new List<DIYVideoUnitType>();
            for (int i = 0; i < totalUnitCount; i++ )
            {
                DIYVideoUnitType type;
                switch(i % 4)
                {
                    case 0:
                        type = DIYVideoUnitType.Avatar;
                        break;
                    case 2:
                        type = DIYVideoUnitType.DIYStep;
                        break;
                    default:
                        type = DIYVideoUnitType.Effect;
                        break;
                }

                unitList.Add(type);
            }
            contnetData.UnitSequence = unitList;
            // Role, dress ids and the background from the last cover capture are taken as they
            // stand at commit time.
            contnetData.RoleInfo = GlobalData.curRoleInfos;
            contnetData.RoleDressInfos = RoleControl.CurRole.Dress.GetAllDressIds();
            contnetData.BgImageId = _bgId;
            var bgMusicData = TallenorData.GetRandomItem(DIYVideoConfigData.Instance.BgMusicDatas);
            // An empty id means no background music item was available.
            contnetData.BgMusicId = bgMusicData != null ? bgMusicData.Id : string.Empty;
        }

        private List<DIYVideoContentAvatarData> GenerateContentAvatarData(int count)
        {
            // Builds one entry per avatar slot. An animation group is chosen by indexing AnimDatas
            // with the generator's RandomId, then one clip name is picked from that group at
            // random.
            var avtarList = new List<DIYVideoContentAvatarData>(count);

            var animDatas = DIYVideoAvatarConfigData.Instance.AnimDatas;
            TallenorRandomIdGenerator idGenerator = new TallenorRandomIdGenerator(animDatas.Count);
            for (int i = 0; i < count; i++ )
            {
                var animData = animDatas[idGenerator.RandomId];
                avtarList.Add(new DIYVideoContentAvatarData() { AnimClipName = TallenorData.GetRandomItem(animData.ClipNames) });
            }

            return avtarList;
        }

        private List<DIYVideoContentEffectData> GenerateContentEffectDatas(int count)
        {
            // Builds one transition per effect slot, chosen the same way from TransitionDatas
            // using the generator's RandomId.
            var effectList = new List<DIYVideoContentEffectData>(count);

            var transitionDatas = DIYVideoEffectConfigData.Instance.TransitionDatas;
            TallenorRandomIdGenerator idGenerator = new TallenorRandomIdGenerator(transitionDatas.Count);
            for (int i = 0; i < count; i++)
            {
                var transitionData = transitionDatas[idGenerator.RandomId];
                effectList.Add(new DIYVideoContentEffectData() { TransitionId = transitionData.Id });
            }

            return effectList;
        }

        [Inject]
        public DIYVideoCaptureRecordCoverSignal CaptureRecordCoverSignal { get; set; }


        private void OnCaptureRecordCover(DIYCameraControl cameraControl)
        {
            // Releases any earlier pair first, so a repeated capture does not leave the old
            // textures alive.
            CleanCoverTexture();
            CaptureCoverTexture(cameraControl);
        }

        private void CaptureCoverTexture(DIYCameraControl cameraControl)
        {
            // The camera's edge ratios and target transform are saved here and restored at the
            // end. This keeps the capture's framing and background swap from changing the scene
            // the player sees afterwards.
            var originalEdgeXRatio = cameraControl.EdgeXRatio;
            var originalEdgeYRatio = cameraControl.EdgeYRatio;

            TallenorTransformInfo originalCameraTransformInfo = new TallenorTransformInfo(cameraControl.CameraTargetTrans, true);

            cameraControl.EdgeXRatio = Vector2.zero;
            cameraControl.EdgeYRatio = _cameraEdgeRatioY;

            cameraControl.Align();
            // Saved before LoadBackground switches the background, so the original can be put back
            // after the shots.
            string origBgAssetPath = _targetGroup.BackgroundAssetPath;

            _bgId = LoadBackground();


            var camera = cameraControl.Camera;
            var rect = new Rect(0, 0, Screen.width, Screen.height);

            _coverTexture = TallenorShot.CaptureScreen(rect, camera);
            _smallCoverTexture = TallenorShot.CaptureScreen(rect, camera, 0.195f);

            _targetGroup.SwitchBackground(origBgAssetPath);

            cameraControl.EdgeXRatio = originalEdgeXRatio;
            cameraControl.EdgeYRatio = originalEdgeYRatio;

            // The transform is restored directly rather than by calling Align again with the old
            // ratios.
            originalCameraTransformInfo.ApplyToTransform(cameraControl.CameraTargetTrans);
        }

        /// <summary>
        /// Picks a random background entry, switches to it and returns its id. With no entry the
        /// background is left as it was and null is returned.
        /// </summary>
        private string LoadBackground()
        {
            var bgConfigData = TallenorData.GetRandomItem(DIYVideoConfigData.Instance.BgImageDatas);
            if (bgConfigData == null)
                return null;

            _targetGroup.SwitchBackground(bgConfigData.BgAssetPath);
            return bgConfigData.Id;
        }

        /// <summary>
        /// Each texture is set to null after Destroy, so repeated calls skip it.
        /// </summary>
        private void CleanCoverTexture()
        {
            if (_coverTexture != null)
            {
                Destroy(_coverTexture);
                _coverTexture = null;
            }

            if (_smallCoverTexture != null)
            {
                Destroy(_smallCoverTexture);
                _smallCoverTexture = null;
            }
        }
    }
}
