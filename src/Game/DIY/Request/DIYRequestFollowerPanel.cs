/*
 * Shows a row of follower avatars, one per content in the injected request data, created in list
 * order under the animated entity. It then plays the show animation and invokes OnShowed when it
 * ends. FirstAvatar exposes the first avatar created, or null when there are no contents. As a
 * back-button owner, it offers no close button and always reports the back button as held.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TabTale;
using ZenmeNia;
using Game.DIY.Video;

namespace Game.DIY.Request
{
    public class DIYRequestFollowerPanel : GameView, IDIYBackButtonOwner
    {
        [SerializeField]
        private TallenorTweenShowOrHide _entity;

        /// <summary>
        /// Must be assigned before Start, because Show passes the delegate as it is at that moment.
        /// </summary>
        public Action OnShowed;

        [SerializeField]
        private DIYRequestFollowerAvatar _avatarPrefab;
        private DIYRequestFollowerAvatar _firstAvatar;

        [Inject]
        public DIYRequestData RequestData { get; set; }

        #region GameView

        protected override void Start()
        {
            base.Start();
            InitAvatars();
            Show();
        }

        #endregion

        private void Show()
        {
            _entity.Show(OnShowed);
        }

        public void Hide(Action endAction = null)
        {
            _entity.Hide(endAction);
        }

        public DIYRequestFollowerAvatar FirstAvatar { get { return _firstAvatar; } }

        #region Request

        private void InitAvatars()
        {
            List<DIYRequestContentData> contentDatas = RequestData.ContentDatas;
            foreach (DIYRequestContentData contentData in contentDatas)
            {
                DIYRequestFollowerAvatar avatar = TallenorLoad.Instantiate<DIYRequestFollowerAvatar>(_avatarPrefab.gameObject, _entity.transform, TallenorLoad.TransStayOption.Local);
                avatar.FollowerId = contentData.FollowerId;
                avatar.ContentData = contentData;

                // Only the first avatar is kept; it depends on the order of
                // RequestData.ContentDatas.
                if (_firstAvatar == null)
                {
                    _firstAvatar = avatar;
                }
            }
        }

        #endregion

        #region Back button owner

        public TallenorUINormalButton CloseButton { get { return null; } }

        public bool IsShowed { get { return _entity.IsShowed; } }

        public bool IsBackButtonHolded { get { return true; } }

        #endregion
    }
}
