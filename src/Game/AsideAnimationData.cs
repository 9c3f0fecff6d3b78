/*
 * Supplies the clips for a character in the aside view: standby on the first call, one randomly
 * chosen talk clip on the second, and standby on every call after that. The sequence is held only
 * in the instance's call counter, so a new instance starts over.
 */
using System.Collections.Generic;
using TabTale;
using UnityEngine;

namespace Game
{
    public class AsideAnimationData : ISceneAnimationData
    {
        private readonly List<CCAnimationData> m_PoseData;
        private readonly CCAnimationData m_standby;
        /// <summary>
        /// Starts at -1 so the first call raises it to 0 and returns standby; the second call
        /// (index 1) is the only one that picks a talk clip.
        /// </summary>
        private int index = -1;

        public AsideAnimationData()
        {
            m_standby = new CCAnimationData("story_standby", string.Empty, WrapMode.Once);
            m_PoseData = new List<CCAnimationData>
        {
            new CCAnimationData("story_talk_01", string.Empty, WrapMode.Once),
            new CCAnimationData("story_talk_02", string.Empty, WrapMode.Once),
        };
        }

        public CCAnimationData GetNextAnimData()
        {
            index++;
            if (index == 0)
            {
                return m_standby;
            }
            else if (index == 1)
            {
                //随机播放一次动作或表情
                return m_PoseData[Random.Range(0, m_PoseData.Count)];
            }
            else
            {
                return m_standby;
            }
        }
    }
}
