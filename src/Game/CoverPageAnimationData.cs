/*
 * Gives the cover-page character its next animation clip, from a standby list and a pose list that
 * each hold one clip here.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Game
{
	public class CoverPageAnimationData : ISceneAnimationData
	{
		public CCAnimationData CA_CoverPage_Standby = new CCAnimationData("cover_l_standby", string.Empty, WrapMode.Once);
		public CCAnimationData CA_CoverPage_Pose = new CCAnimationData("cover_l", string.Empty, WrapMode.Once);

		List<CCAnimationData> m_basicData;
		private List<CCAnimationData> m_PoseData;

		int random_count = 1;

		public CoverPageAnimationData()
		{
			m_basicData = new List<CCAnimationData>()
			{
				CA_CoverPage_Standby
			};
			m_PoseData = new List<CCAnimationData>()
			{
				CA_CoverPage_Pose
			};
		}

		/// <summary>
		/// The counter starts at 1, so call 1 gives standby, call 2 gives the pose and resets the
		/// counter to 2, and calls 3 and 4 give standby. After that a pose comes on every third
		/// call.
		/// </summary>
		public CCAnimationData GetNextAnimData()
		{
			if (random_count<=0)
			{
				random_count = 2;

				int _ran_index = getRandomIndex();
				return m_PoseData[_ran_index];
			}
			else
			{
				random_count--;

				int _ran_index = Random.Range(0, m_basicData.Count);
				return m_basicData[_ran_index];
			}
		}

		int oldIndex = -1;
		private int getRandomIndex()
		{
			int _ran_index = Random.Range(0, m_PoseData.Count);
			return _ran_index;
		}
	}
}
