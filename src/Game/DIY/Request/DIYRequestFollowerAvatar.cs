/*
 * A button that shows a follower's avatar. On Start, after the base button setup, it looks up
 * FollowerId in the injected request config and loads the background and icon sprites from
 * Resources. FollowerId must be set before Start. With an empty id or an unknown follower, both
 * images keep their prefab sprites.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using ZenmeNia;
using ZenmeNia.Localization;
using TabTale;

namespace Game.DIY.Request
{
    public class DIYRequestFollowerAvatar : TallenorUINormalButton
    {
        [SerializeField]
        private Image _bgImage;

        [SerializeField]
        private Image _iconImage;

        protected override void Start()
        {
            base.Start();
            InitAvatar();
        }

        #region Context

        [Inject]
        public DIYRequestConfigData ConfigData { get; set; }

        #endregion

        public String FollowerId { get; set; }

        public DIYRequestContentData ContentData { get; set; }

        private void InitAvatar()
        {
            if (String.IsNullOrEmpty(FollowerId)) return;

            DIYRequestFollowerConfigData followerConfigData = ConfigData.GetFollowerData(FollowerId);
            if (followerConfigData == null) return;

            _bgImage.sprite = Resources.Load<Sprite>(followerConfigData.BgAssetPath);
            _iconImage.sprite = Resources.Load<Sprite>(followerConfigData.IconAssetPath);
        }
    }
}
