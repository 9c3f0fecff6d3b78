/*
 * Drives a DIY video from start to end. On Start it loads the content data for the current
 * recorded video and sets up the step, avatar and effect units, the scene camera and the
 * background music. When the start signal arrives, it plays units in the order given by
 * ContentData.UnitSequence. Playback is a handshake: when a unit says it will end, the cursor
 * moves on and the next unit is prepared. When that same unit says it has ended, the prepared unit
 * is played. Once the sequence is spent the player-end signal is dispatched, and on destroy the
 * scene's own music is requested again.
 */
using System.Collections.Generic;
using ZenmeNia;
using TabTale;
using UnityEngine;
using Game.DIY.Customized;

namespace Game.DIY.Video
{
    public class DIYVideoPlayer : GameView
    {
        /// <summary>
        /// For debug
        /// </summary>
        [SerializeField] private int _initVideoIndex;

        [SerializeField] private Camera _uiCamera;

        #region Core

        [Inject]
        public DIYVideoRecordData RecordData { get; set; }

        [Inject]
        public DIYConfigData DIYConfigData { get; set; }

        public DIYVideoContentData ContentData { get; private set; }

        private void InitData()
        {
            // The serialized index is used only when no video was chosen and it lies within
            // VideoDatas. For example, with 3 videos an index of 3 or -1 leaves CurrVideoData
            // null, and the error below is logged.
            if (RecordData.CurrVideoData == null && _initVideoIndex >= 0 && _initVideoIndex < RecordData.VideoDatas.Count)
            {
                RecordData.CurrVideoData = RecordData.VideoDatas[_initVideoIndex];
            }

            var videoData = RecordData.CurrVideoData;
            if (videoData == null)
            {
                Debug.LogErrorFormat("{0}->InitData: there is NOT specified video data.", GetType().Name);
                return;
            }

            // A failed load returns before the scene type is set.
            ContentData = DIYVideoRecordData.LoadContentData(videoData.ContentAssetPath);
            if (ContentData == null)
            {
                Debug.LogErrorFormat("{0}->InitData: NOT found content data in path [{1}] for video [{2}].",
                                     GetType().Name, videoData.ContentAssetPath, videoData.Title);
                return;
            }

            DIYConfigData.CurrSceneType = ContentData.SceneType;
        }

        #endregion

        #region Units

        [SerializeField] private DIYVideoPlayStepUnit _stepUnit;
        [SerializeField] private DIYVideoPlayAvatarUnit _avatarUnit;
        [SerializeField] private DIYVideoPlayEffectUnit _effectUnit;

        private Dictionary<DIYVideoUnitType, DIYVideoPlayBaseUnit> _unitDic;

        private void InitUnits()
        {
            _unitDic = new Dictionary<DIYVideoUnitType, DIYVideoPlayBaseUnit>();

            InitUnit(_stepUnit);
            InitUnit(_avatarUnit);
            InitUnit(_effectUnit);

            _nextUnitIndex = 0;
        }

        /// <summary>
        /// Units are keyed by their own UnitType, so a second unit of the same type is neither
        /// initialised nor stored.
        /// </summary>
        private void InitUnit(DIYVideoPlayBaseUnit unit)
        {
            if (_unitDic.ContainsKey(unit.UnitType))
            {
                return;
            }

            unit.Init(this);

            _unitDic.Add(unit.UnitType, unit);
        }

        private int _nextUnitIndex;
        private DIYVideoPlayBaseUnit _nextUnit;
        private DIYVideoUnitType _endingUnitType;

        private bool IsOver
        {
            // The cursor runs over UnitSequence rather than over units, so one unit can appear
            // several times and takes its next data item each time.
            get { return _nextUnitIndex >= ContentData.UnitSequence.Count; }
        }

        private void PrepareNextUnit()
        {
            if (IsOver)
            {
                return;
            }

            _nextUnit = null;
            // Any sequence entry other than DIYStep or Avatar selects the effect unit.
            switch (ContentData.UnitSequence[_nextUnitIndex])
            {
                case DIYVideoUnitType.DIYStep:
                    _nextUnit = _stepUnit;
                    break;
                case DIYVideoUnitType.Avatar:
                    _nextUnit = _avatarUnit;
                    break;
                default:
                    _nextUnit = _effectUnit;
                    break;
            }

            if (_nextUnit == null)
            {
                return;
            }

            _nextUnit.PrepareNext();
        }

        private void PlayNextUnit()
        {
            // Ends the whole video once the sequence is spent. For example, with 2 entries, the
            // second unit's will-end moves the cursor to 2, and its end notice then lands here.
            if (IsOver || _nextUnit == null)
            {
                OnPlayerEnd();
                return;
            }

            _nextUnit.PlayNext();
        }

        /// <summary>
        /// Must come before OnUnitEnd from the same unit, because it records which unit is ending
        /// and prepares the following one.
        /// </summary>
        public void OnUnitWillEnd(DIYVideoUnitType unitType)
        {
            _endingUnitType = unitType;

            _nextUnitIndex ++;
            PrepareNextUnit();
        }

        public void OnUnitEnd(DIYVideoUnitType unitType)
        {
            // End notices from any other unit are ignored, so an end without a matching will-end
            // does nothing.
            if (unitType != _endingUnitType)
            {
                return;
            }

            // Cleared so a repeated end notice from the same unit does not play the next unit
            // twice.
            _endingUnitType = DIYVideoUnitType.None;
            PlayNextUnit();
        }

        #endregion

        #region Camera

        public Camera SceneCamera { get; private set; }

        private void InitCamera()
        {
            // The scene camera comes from the step unit's target group and gets depth 10, with the
            // UI camera one higher so the UI renders after it.
            SceneCamera = _stepUnit.TargetGroup.SceneCamera;
            SceneCamera.depth = 10f;

            _uiCamera.depth = SceneCamera.depth + 1f;
        }

        #endregion

        #region Background

        public void SwitchBackground(string bgAssetPath)
        {
            _stepUnit.TargetGroup.SwitchBackground(bgAssetPath);
        }

        #endregion

        #region Bgm

        [Inject]
        public GameGlobalData GlobalData { get; set; }

        [Inject]
        public ITallenorAudioData AudioData { get; set; }

        private void InitBgm()
        {
            var bgMusicData = DIYVideoConfigData.Instance.GetBgMusicData(ContentData.BgMusicId);
            if (bgMusicData == null)
            {
                return;
            }

            TallenorAudio.PlayBgMusic(bgMusicData.AudioId);
        }

        private void CleanBgm()
        {
            // Requests the music assigned to the current scene; without both injected values and a
            // GameAudioData instance it does nothing.
            if (GlobalData == null || AudioData == null)
            {
                return;
            }

            var gameAudioData = AudioData as GameAudioData;
            if (gameAudioData == null)
            {
                return;
            }

            TallenorAudioID sceneBgMusicId = gameAudioData.GetSceneBgMusicID(GlobalData.CurSceneID);
            TallenorAudio.PlayBgMusic(sceneBgMusicId);
        }

        #endregion

        #region Core Handle

        [Inject]
        public DIYVideoStartPlayerSignal StartPlayerSignal { get; set; }

        [Inject]
        public DIYVideoExitPlayerSignal ExitPlayerSignal { get; set; }

        [Inject]
        public DIYVideoPlayerEndSignal PlayerEndSignal { get; set; }

        /// <summary>
        /// Prepares the first unit and plays it straight away; after that, the units drive the
        /// sequence through their notices.
        /// </summary>
        private void OnStartPlayer()
        {
            PrepareNextUnit();
            PlayNextUnit();
        }

        private void OnExitPlayer()
        {

        }

        private void OnPlayerEnd()
        {
            PlayerEndSignal.Dispatch();
        }

        #endregion

        #region Life Cycle

        protected override void Start()
        {
            base.Start();

            // Order matters: unit Init reads ContentData, as does InitBgm, so the data must be
            // loaded first.
            InitData();
            InitUnits();
            InitCamera();
            InitBgm();
        }

        protected override void OnDestroy()
        {
            CleanBgm();

            base.OnDestroy();
        }

        protected override void AddListeners()
        {
            base.AddListeners();

            StartPlayerSignal.AddListener(OnStartPlayer);
            ExitPlayerSignal.AddListener(OnExitPlayer);
        }

        protected override void RemoveListeners()
        {
            StartPlayerSignal.RemoveListener(OnStartPlayer);
            ExitPlayerSignal.RemoveListener(OnExitPlayer);

            base.RemoveListeners();
        }

        #endregion
    }
}
