/*
 * Supplies map-scene clips that alternate between a random pose and a random basic standby clip,
 * starting with a pose. random_count flips between 0 and 1 on each call. getRandomIndex keeps two
 * consecutive poses from sharing an index.
 */
using System.Collections.Generic;
using TabTale;
using UnityEngine;

namespace Game
{
    public class GameMapAnimationData : ISceneAnimationData
    {
        private readonly List<CCAnimationData> m_basicData;
        private readonly List<CCAnimationData> m_PoseData;

        public GameMapAnimationData()
        {
            m_basicData = new List<CCAnimationData>
            {
                new CCAnimationData("standby", string.Empty, WrapMode.Once),
                new CCAnimationData("standby02", string.Empty, WrapMode.Once)
            };

            m_PoseData = new List<CCAnimationData>
            {
                new CCAnimationData("standby_pose01", string.Empty, WrapMode.Once),
                new CCAnimationData("standby_pose02", string.Empty, WrapMode.Once),
                new CCAnimationData("standby_pose03", string.Empty, WrapMode.Once),
                new CCAnimationData("standby_pose04", string.Empty, WrapMode.Once)
            };
        }

        /// <summary>
        /// Only 0 and 1 are ever assigned, so the final m_basicData[0] return is reached only if
        /// this field holds some other value.
        /// </summary>
        private int random_count = 0;

        public CCAnimationData GetNextAnimData()
        {
            if (random_count == 0)
            {
                random_count = 1;

                var index = getRandomIndex();
                return m_PoseData[index];
            }
            if (random_count == 1)
            {
                random_count = 0;

                var index = Random.Range(0, m_basicData.Count);
                return m_basicData[index];
            }

            return m_basicData[0];
        }

        /// <summary>
        /// Starts at 0, so the first pose is never standby_pose01.
        /// </summary>
        private int oldIndex = 0;

        private int getRandomIndex()
        {
            // Random.Range with ints excludes the upper bound, giving 0 to 3. On a repeat it
            // redraws recursively, so m_PoseData needs at least two entries; with four, each draw
            // repeats with chance 1/4.
            var index = Random.Range(0, m_PoseData.Count);

            if (index != oldIndex)
            {
                oldIndex = index;
                return index;
            }
            else
            {
                return getRandomIndex();
            }
        }
    }
}
