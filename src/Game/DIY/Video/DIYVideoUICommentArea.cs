/*
 * Builds one comment row from CommentData: an avatar for the commenting follower, the localized
 * comment text and a row of emoji icons. Init must run after CommentData is set, since all three
 * steps read it. Config lookups go through the shared DIYVideoUICommentConfigData instance fetched
 * at Init.
 */
using TabTale;
using UnityEngine;
using System.Collections.Generic;
using ZenmeNia;
using UnityEngine.UI;
using ZenmeNia.Localization;
using Game.DIY.Request;

namespace Game.DIY.Video
{
	public class DIYVideoUICommentArea : DIYVideoUIBaseArea
	{
		[SerializeField]
		private Transform _avatarParent;

		[SerializeField]
		private DIYRequestFollowerAvatar _avatarPrefab;

		[SerializeField]
		private Text _text;

		[SerializeField]
		private Transform _emojiParent;

		[SerializeField]
		private Image _emojiPrefab;

		private DIYVideoUICommentConfigData _configData;

		public DIYVideoCommentData CommentData { get; set; }

		public override void Init()
		{
            _configData = DIYVideoUICommentConfigData.Instance;

            InitAvatar();
			InitText();
			InitEmojis();
		}

		public override void Clean()
		{
		}

		private void InitAvatar()
		{
			DIYRequestFollowerAvatar avatar = TallenorLoad.Instantiate<DIYRequestFollowerAvatar>(_avatarPrefab.gameObject, _avatarParent, TallenorLoad.TransStayOption.Non);
			avatar.FollowerId = CommentData.FollowerId;
		}

		private void InitText()
		{
            // An unknown text id leaves the text component as the prefab has it instead of
            // failing.
            DIYVideoUICommentTextData textData = _configData.GetTextData(CommentData.TextId);
            if (textData == null)
            {
                return;
            }

            _text.text = TallenorLocalization.Get(textData.Text);
        }

        private void InitEmojis()
        {
            List<string> emojiIds = CommentData.EmojiIds;
            foreach (string emojiId in emojiIds)
            {
                // Emoji ids without config data are skipped, so the row shows only icons that
                // resolve; each icon sprite is loaded from Resources by its asset path.
                DIYVideoUICommentEmojiData emojiData = _configData.GetEmojiData(emojiId);
                if (emojiData == null)
                {
                    continue;
                }

                Image emoji = TallenorLoad.Instantiate<Image>(_emojiPrefab.gameObject, _emojiParent, TallenorLoad.TransStayOption.Local);
                emoji.sprite = Resources.Load<Sprite>(emojiData.IconAssetPath);
            }
        }

	}
}
