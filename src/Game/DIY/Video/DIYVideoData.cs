/*
 * Holds one saved video's record: view, like and dislike counts, viewing time, post and status
 * flags, file names of the content and covers, its title, and follower comments.
 * GenerateContentCommentData builds a random comment at a given level from the follower and
 * comment configs.
 */
using System.Collections.Generic;
using UnityEngine;
using LitJson;
using Game.DIY.Request;
using ZenmeNia.Localization;

namespace Game.DIY.Video {
    public class DIYVideoData {
        public int ViewCount;
        public int LikeCount;
        public int DislikeCount;

        public float ViewTime;

        public bool IsPosted;

        public bool IsStatusShowed;

        public string ContentAssetPath = string.Empty;
        public string CoverAssetPath = string.Empty;
        public string SmallCoverAssetPath = string.Empty;

        public string TitleId = string.Empty;

        public string Title = string.Empty;

        #region Comment

        public string OwnerId = string.Empty;

        public List<DIYVideoCommentData> CommentDatas = new List<DIYVideoCommentData>();

        /// <summary>
        /// Appends without any limit check.
        /// </summary>
        public void AddCommentData(DIYVideoCommentData commentData) {
            CommentDatas.Add(commentData);
        }

        public DIYVideoCommentData GenerateContentCommentData(DIYVideoUICommentLevel level, string followerId = null) {
            // With no follower given, a random follower from the request config is used. If that
            // list gives nothing, followerId stays null or empty.
            if (string.IsNullOrEmpty(followerId)) {
                var followerConfigs = DIYRequestConfigData.Instance.FollowerDatas;
                var followerData = ZenmeNia.TallenorData.GetRandomItem(followerConfigs);
                if (followerData != null) {
                    followerId = followerData.Id;
                }
            }

            var commentConfig = DIYVideoUICommentConfigData.Instance;
            var textData = commentConfig.GetRandomTextData(level);
            // When the comment config has no text for this level, no comment is produced.
            if (textData == null) {
                return null;
            }

            // Emoji ids fixed by the text config are used as they are. Random emojis are drawn
            // only when that list is empty.
            var emojiDatas = textData.EmojiSpecifiedIds;
            if (emojiDatas.Count <= 0) {
                int emojiCount = textData.EmojiRandomMin;
                if (textData.EmojiRandomMin < textData.EmojiRandomMax) {
                    // Unity's integer Random.Range excludes the max, so min 1 and max 3 yields 1
                    // or 2. When min is not below max, exactly min emojis are drawn.
                    emojiCount = Random.Range(textData.EmojiRandomMin, textData.EmojiRandomMax);
                }
                emojiDatas = new List<string>(emojiCount);
                for (int j = 0; j < emojiCount; j++) {
                    var emojiData = commentConfig.GetRandomEmojiData(level);
                    // Draws that return nothing are skipped, so the comment can carry fewer emojis
                    // than emojiCount.
                    if (emojiData == null) {
                        continue;
                    }
                    emojiDatas.Add(emojiData.Id);
                }
            }

            // The new comment is only returned; callers add it to the video with AddCommentData.
            var result = new DIYVideoCommentData() {
                FollowerId = followerId,
                Level = level,
                TextId = textData.Id,
                EmojiIds = emojiDatas,
            };
            return result;
        }

        #endregion
    }

    public class DIYVideoCommentData {
        public DIYVideoUICommentLevel Level;
        public string FollowerId = string.Empty;

        public string TextId = string.Empty;

        public List<string> EmojiIds = new List<string>();
    }
}
