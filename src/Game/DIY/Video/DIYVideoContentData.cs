/*
 * Stores everything needed to replay a DIY session as a video: scene and item, role and dress,
 * background ids, and the recorded steps. Step data goes into one list per step type, and
 * StepSequence records the order in which the types were added. Playback can walk StepSequence and
 * take the next entry from the matching list. The constructor sets every list and string to empty,
 * so a new instance never holds null collections.
 */
using System.Collections.Generic;
using LitJson;
using UnityEngine;
using ZenmeNia;

namespace Game.DIY.Video {

    public class DIYVideoContentData {

        public DIYVideoContentData() {
            UnitSequence = new List<DIYVideoUnitType>();
            StepSequence = new List<DIYStepType>();
            CutDatas = new List<DIYVideoCutData>();
            PatternDatas = new List<DIYVideoPatternData>();
            PatternCustomDatas = new List<DIYVideoPatternData>();
            StickerDatas = new List<DIYVideoPatternData>();
            PaintDatas = new List<DIYVideoPaintData>();
            DecorationDatas = new List<DIYVideoDecorationData>();
            AvatarDatas = new List<DIYVideoContentAvatarData>();
            EffectDatas = new List<DIYVideoContentEffectData>();

            // RoleInfo and RoleDressInfos describe the character shown in the video.
            RoleInfo = new GameRoleDB();
            RoleDressInfos = new List<string>();
            BgImageId = string.Empty;
            BgMusicId = string.Empty;
        }

        #region Properties

        public DIYSceneType SceneType { get; set; }

        public string ItemId { get; set; }

        #endregion

        #region

        public List<DIYVideoUnitType> UnitSequence;

        public List<DIYStepType> StepSequence;

        public List<DIYVideoCutData> CutDatas;

        public List<DIYVideoPatternData> PatternDatas;

        public List<DIYVideoPatternData> PatternCustomDatas;

        public List<DIYVideoPatternData> StickerDatas;

        public List<DIYVideoPaintData> PaintDatas;

        public List<DIYVideoDecorationData> DecorationDatas;

        public List<DIYVideoContentAvatarData> AvatarDatas;

        public List<DIYVideoContentEffectData> EffectDatas;

        /// <summary>
        /// Adding Cut, Paint, Cut gives two CutDatas, one PaintDatas and StepSequence [Cut, Paint,
        /// Cut]. Null or empty steps are dropped before they reach any list.
        /// </summary>
        public void AddStepData(DIYStepType stepType, DIYVideoStepData data) {
            if (data == null || !data.HasContent) {
                return;
            }
            switch (stepType) {
                case DIYStepType.Cut:
                    CutDatas.Add(data as DIYVideoCutData);
                    break;
                case DIYStepType.Pattern:
                    PatternDatas.Add(data as DIYVideoPatternData);
                    break;
                case DIYStepType.Custom:
                    // Pattern, Custom and Sticker steps share the DIYVideoPatternData type but go
                    // into separate lists.
                    PatternCustomDatas.Add(data as DIYVideoPatternData);
                    break;
                case DIYStepType.Sticker:
                    StickerDatas.Add(data as DIYVideoPatternData);
                    break;
                case DIYStepType.Paint:
                    PaintDatas.Add(data as DIYVideoPaintData);
                    break;
                case DIYStepType.Decoration:
                    DecorationDatas.Add(data as DIYVideoDecorationData);
                    break;
                default:
                    // Step types not listed above return without touching StepSequence, so the
                    // sequence only names types that have a matching list.
                    return;
            }
            StepSequence.Add(stepType);
        }

        #endregion

        #region Role

        public GameRoleDB RoleInfo;

        public List<string> RoleDressInfos;

        #endregion

        #region Bg

        public string BgImageId;

        public string BgMusicId;

        #endregion
    }

    public class DIYVideoContentAvatarData {
        public string AnimClipName = string.Empty;
    }

    public class DIYVideoContentEffectData {
        public string TransitionId = string.Empty;
    }
}
