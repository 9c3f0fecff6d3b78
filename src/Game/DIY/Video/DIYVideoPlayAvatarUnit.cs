/*
 * Plays the avatar segments of a DIY video. A temporary role is created, dressed and shaped from
 * the content data, and each segment runs one animation clip through the serialized
 * DIYVideoAvatarPlayer. Init must run before any segment: it loads the config data, builds the
 * role, hands this unit to the player and indexes the camera points. Playback starts in Prepare
 * rather than Play. The player reports back through OnPlayerWillEnd and OnPlayerEnd, which pass
 * the base unit's end notices on to the owner. On destroy the dress is taken off the role and the
 * role is destroyed.
 */
using System.Collections.Generic;
using ZenmeNia;
using Game.DIY.Customized;
using UnityEngine;

namespace Game.DIY.Video
{
    public class DIYVideoPlayAvatarUnit : DIYVideoPlayBaseUnit<DIYVideoContentAvatarData>
    {
        private List<DIYVideoContentAvatarData> _unitDatas;
        protected override List<DIYVideoContentAvatarData> UnitDatas
        {
            // Cached on first read; ContentData comes through the owner, so Init must have run
            // before then.
            get { return _unitDatas ?? (_unitDatas = ContentData.AvatarDatas); }
        }

        public DIYVideoPlayAvatarUnit()
            : base(DIYVideoUnitType.Avatar)
        {
        }

        public override void Init(DIYVideoPlayer owner)
        {
            base.Init(owner);

            InitData();
            InitRole();
            InitPlayer();
            InitCameraPoints();
        }

        protected override void OnDestroy()
        {
            CleanRole();

            base.OnDestroy();
        }

        #region Data

        private DIYVideoAvatarConfigData _avatarConfigData;
        private DIYVideoBgImageConfigData _bgImageConfigData;

        private void InitData()
        {
            _avatarConfigData = DIYVideoAvatarConfigData.Instance;
            // Null when the content names no matching background; PlayPlayer then leaves the
            // current background in place.
            _bgImageConfigData = DIYVideoConfigData.Instance.GetBgImageData(ContentData.BgImageId);
        }

        #endregion

        /// <summary>
        /// Starting the clip here means the avatar begins when the previous unit signals it will
        /// end, before that unit has finished. Play has nothing left to do.
        /// </summary>
        protected override void Prepare(DIYVideoContentAvatarData unitData)
        {
            PlayPlayer(unitData);
        }

        protected override void Play(DIYVideoContentAvatarData unitData)
        {
        }

        #region Role

        [Inject]
        public TallenorRoleControl RoleControl { get; set; }

        [Inject]
        public GameGlobalData GlobalData { get; set; }

        [Inject]
        public ShapingRoleData ShapingRoleData { get; set; }

        public Animator RoleAnim { get; private set; }

        private TallenorRoleEntity _role;

        private void InitRole()
        {
            // Built once per unit; a second Init keeps the existing role.
            if (_role != null)
            {
                return;
            }

            var roleConfigID = GlobalData.GetRoleConfigID(GameRoleID.Tallenor);
            _role = RoleControl.CreateTempRole(roleConfigID, "video", transform, false);
            _role.transform.SetSelfAndChildLayer(gameObject.layer);

            RoleAnim = _role.Animation.animator;

            DIYCustomizedControl.Instance.AddDressToRole(ContentData.RoleDressInfos, _role);

            // Body shaping is applied only when the content carries role info; otherwise the role
            // is left as created.
            if (ContentData.RoleInfo != null)
            {
                ShapingRoleData.SetRoleData(_role, ContentData.RoleInfo);
            }
        }

        private void CleanRole()
        {
            if (_role == null)
            {
                return;
            }

            // The dress is removed through the same control that added it, before the object is
            // destroyed.
            DIYCustomizedControl.Instance.RemoveDressFromRole(ContentData.RoleDressInfos, _role);

            Destroy(_role.gameObject);

            _role = null;
        }

        #endregion

        #region Play

        /// <summary>
        /// Handle avatar anim
        /// </summary>
        [SerializeField] private DIYVideoAvatarPlayer _avatarPlayer;

        private void InitPlayer()
        {
            _avatarPlayer.Init(this);
        }

        private void PlayPlayer(DIYVideoContentAvatarData avatarData)
        {
            var avatarAnimData = _avatarConfigData.GetAvatarAnimData(avatarData.AnimClipName);
            // A clip missing from the avatar config ends the unit at once. Both notices are sent
            // in order, so the owner prepares and then plays the next unit.
            if (avatarAnimData == null)
            {
                OnUnitPlayWillEnd();
                OnUnitPlayEnd();
                return;
            }

            if (_bgImageConfigData != null)
            {
                Owner.SwitchBackground(_bgImageConfigData.BgAssetPath);
            }

            // Camera points are matched by Transform name; an unknown id leaves the scene camera
            // where it is.
            var camPoint = GetCameraPoint(avatarAnimData.CameraPointId);
            if (camPoint != null)
            {
                TallenorLoad.SetParent(Owner.SceneCamera, camPoint, TallenorLoad.TransStayOption.Non);
            }

            _avatarPlayer.Play(avatarData.AnimClipName, avatarAnimData);
        }

        public void OnPlayerEnd()
        {
            OnUnitPlayEnd();
        }

        public void OnPlayerWillEnd()
        {
            OnUnitPlayWillEnd();
        }

        [SerializeField] private Transform[] _cameraPoints;
        private Dictionary<string, Transform> _cameraPointDic;

        private void InitCameraPoints()
        {
            // Duplicate names keep the first transform in the serialized array.
            _cameraPointDic = new Dictionary<string, Transform>(_cameraPoints.Length);

            foreach (var camPoint in _cameraPoints)
            {
                if (_cameraPointDic.ContainsKey(camPoint.name))
                {
                    continue;
                }

                _cameraPointDic.Add(camPoint.name, camPoint);
            }
        }

        private Transform GetCameraPoint(string cameraId)
        {
            return _cameraPointDic.GetValue(cameraId);
        }

        #endregion
    }
}
