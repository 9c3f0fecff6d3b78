/*
 * Supplies the idle animations for the dress-up scene. The constructor fills a basic list and a
 * pose list from the TallenorDressupData instance held by TallenorRoot. GetNextAnimData picks
 * between the two lists on a coin flip.
 */
using ZenmeNia;
using System.Collections.Generic;
using UnityEngine;

namespace Game
{
    public class DressupAnimationData : ISceneAnimationData
    {
        List<CCAnimationData> m_basicData;
        List<CCAnimationData> m_PoseData;
        int random_count;
        /// <summary>
        /// Starts at -1 so that the first index GetRandomIndex draws always differs from it and is
        /// accepted.
        /// </summary>
        int oldIndex = -1;

        public DressupAnimationData()
        {
            m_basicData = new List<CCAnimationData>() { TallenorRoot.GetInstance<TallenorDressupData>().CA_Dressup_Standby };
            m_PoseData = new List<CCAnimationData>() { TallenorRoot.GetInstance<TallenorDressupData>().CA_Dressup_Standby2, TallenorRoot.GetInstance<TallenorDressupData>().CA_Dressup_hair };
        }

        /// <summary>
        /// Random.value lies in [0, 1]. Above 0.5 it returns the standby animation, and otherwise
        /// the first pose entry, so the odds are about even. Only index 0 of each list is ever
        /// returned here.
        /// </summary>
        public CCAnimationData GetNextAnimData()
        {
            if (Random.value > 0.5f)
            {
                return m_basicData[0];
            }
            else
            {
                return m_PoseData[0];
            }
        }

        /// <summary>
        /// Draws an index from the pose list and calls itself again until the draw differs from the
        /// previous one. It records the accepted index in oldIndex, so two calls in a row never
        /// return the same index.
        /// </summary>
        int GetRandomIndex()
        {
            int index = Random.Range(0, m_PoseData.Count);
            if (index != oldIndex)
            {
                if (DressupData.instance.CateGoryID == "accessories" || DressupData.instance.CateGoryID == "shoes")
                {
                    if (index == 1)
                    {
                        if (Random.value > 0.5f)
                        {
                            index = 0;
                        }
                        else
                        {
                            index = 2;
                        }
                    }
                }
                oldIndex = index;
                return index;
            }
            return GetRandomIndex();
        }
    }
    
}
