/*
 * Pattern step built on the fixed configured pattern list: it supplies its achievement id and drag
 * sound, and fills the panel from the pattern config after the base UI is built.
 */
using ZenmeNia;
using System.Collections.Generic;
using UnityEngine;

namespace Game.DIY
{
    public class DIYStepPattern : DIYStepPatternOwner
    {
        public DIYStepPattern()
            : base(DIYStepType.Pattern, CameraCutscene.CameraPoint.Pattern)
        { }
        protected override string StepAchievementId
        {
            get 
            {
                return "achievement_pattern";
            }
        }

        protected override string PutItemAudioName
        {
            get 
            {
                return GameAudioData.DIY_Pattern_Drag;
            }
        }

        protected override void InitUI()
        {
            base.InitUI();
            List<DIYPatternData> datas = DIYConfigData.Instance.PatternConfigData.ItemDatas;
            InitUIItems(datas);
        }
    }
}
