/*
 * Shows the current video's owner avatar, its title and a post button that stays visible until the
 * video is posted. The avatar is loaded once in Start and released in OnDestroy, separately from
 * Init and Clean, so it reflects the VideoData set before Start. The title and button follow
 * VideoData on every Init and on each DIYVideoUIPostCurrVideoSignal.
 */
using UnityEngine;
using UnityEngine.UI;
using strange.extensions.signal.impl;
using Game.DIY.Customized;
using Game.DIY.Request;

namespace Game.DIY.Video
{
    public class DIYVideoUITitleArea : DIYVideoUIBaseArea
    {
        [SerializeField]
        private Image _avatarImage;

        private Sprite _avatarSprite;

        [SerializeField]
        private Text _titleText;

        [SerializeField]
        private ZenmeNia.TallenorUINormalButton _postButton;


        [Inject]
        public GameGlobalData GlobalData { get; set; }

        [Inject]
        public DIYVideoUIPostCurrVideoSignal UIPostCurrVideoSignal { get; set; }

        protected override void Start()
        {
            base.Start();

            InitAvatar();
        }

        protected override void OnDestroy()
        {
            CleanAvatar();

            base.OnDestroy();
        }

        protected override void AddListeners()
        {
            base.AddListeners();
            UIPostCurrVideoSignal.AddListener(OnPostCurrVideo);
        }

        protected override void RemoveListeners()
        {
            UIPostCurrVideoSignal.RemoveListener(OnPostCurrVideo);
            base.RemoveListeners();
        }

        private void InitAvatar()
        {
            if (VideoData == null)
            {
                return;
            }

            // A null or empty OwnerId loads the main-role avatar from a file under the persistent
            // data path; otherwise the owner's follower config icon is used.
            _avatarSprite = string.IsNullOrEmpty(VideoData.OwnerId)
                ? LoadMainRoleAvatar()
                : LoadFollowerAvatar();
            // A failed load keeps the image's existing sprite and leaves nothing to unload.
            if (_avatarSprite == null)
            {
                return;
            }
            _avatarImage.sprite = _avatarSprite;
        }

        private Sprite LoadMainRoleAvatar()
        {
            string assetPath = GlobalData.GetTexturePersistentDataPath("characterAvatarImageSamll");
            Sprite sprite = DIYCustomizedHelper.LoadSprite(assetPath, true);
            return sprite;
        }

        private Sprite LoadFollowerAvatar()
        {
            DIYRequestFollowerConfigData followerData = DIYRequestConfigData.Instance.GetFollowerData(VideoData.OwnerId);
            return followerData == null
                ? null
                : DIYCustomizedControl.Instance.LoadSprite(followerData.IconAssetPath, false);
        }

        private void CleanAvatar()
        {
            if (_avatarSprite == null)
            {
                return;
            }

            // The loaded sprite, from either source, is released through DIYCustomizedControl and
            // the image is cleared.
            DIYCustomizedControl.Instance.UnloadSprite(_avatarSprite);
            _avatarImage.sprite = null;
            _avatarSprite = null;
        }

        public override void Init()
        {
            if (VideoData == null)
            {
                Clean();
                return;
            }

            _titleText.text = VideoData.Title;
            EnablePostButton(!VideoData.IsPosted);
        }   

        public override void Clean()
        {
            // Without video data the title shows a fixed placeholder and the post button is
            // hidden.
            _titleText.text = "Empty";
            EnablePostButton(false);
        }

        private void OnPostCurrVideo()
        {
            if (VideoData == null)
            {
                return;
            }
			// After a post the button hides; for an unposted video it stays.
			EnablePostButton(!VideoData.IsPosted);
        }

        private void EnablePostButton(bool enable)
        {
            _postButton.gameObject.SetActive(enable);
        }

		public void ShowPostButtonEffect()
		{
			EnablePostButtonEffect(true);
		}

		public void StopPostButtonEffect()
		{
			EnablePostButtonEffect(false);
		}

		private void EnablePostButtonEffect(bool enable)
		{
			// Calls while the button is hidden are ignored. The pulse is a TallenorTweenScale on a
			// child, turned on or off by enabling the component.
			if (!_postButton.gameObject.activeSelf)
			{
				return;
			}

			ZenmeNia.TallenorTweenScale tweenScale = _postButton.GetComponentInChildren<ZenmeNia.TallenorTweenScale>();
			tweenScale.enabled = enable;
		}
    }
}
