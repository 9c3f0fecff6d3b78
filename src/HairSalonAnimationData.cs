/*
 * Picks the salon character's next idle animation. While poses are enabled, random_count makes
 * every third call return a pose: the first call returns a pose and sets the counter to 2, the
 * next two calls return basic clips, and the fourth call returns a pose again. While poses are
 * disabled, only basic clips are returned.
 */
using UnityEngine;
using System.Collections.Generic;

public class HairSalonAnimationData : ISceneAnimationData
{


	private List<CCAnimationData> m_basicData = new List<CCAnimationData>()
	{
		new CCAnimationData("salon_standby",string.Empty,WrapMode.Once),
	};

	private List<CCAnimationData> m_PoseData = new List<CCAnimationData>()
	{
		new CCAnimationData("salon_zhangwang",Game.GameAudioData.player_salon_zhangwang,WrapMode.Once),
		new CCAnimationData("salon_smile",Game.GameAudioData.player_salon_smile,WrapMode.Once),
		new CCAnimationData("salon_zhaojingzi",Game.GameAudioData.player_salon_zhaojingzi,WrapMode.Once)
	};

	private int random_count = 0;

	private int oldIndex = -1;

	private bool m_PoseEnable = true;

	public CCAnimationData GetNextAnimData()
	{
		if (m_PoseEnable == false) {
			// The int overload of Random.Range excludes its upper bound, so the index covers the
			// whole list.
			int i = Random.Range (0, m_basicData.Count);
			return m_basicData [i];
		}

		if (random_count <= 0) {
			random_count = 2;
			int i = getRandomIndex ();

			return m_PoseData [i];
		} else {
			random_count--;
			int i = Random.Range (0, m_basicData.Count);

			return m_basicData [i];
		}
	}

	/// <summary>
	/// Re-rolls recursively until the index differs from the last pose returned, so the same pose
	/// never plays twice in a row.
	/// </summary>
	private int getRandomIndex()
	{
		int i = Random.Range (0, m_PoseData.Count);

		if (i != oldIndex) {
			oldIndex = i;
			return i;
		} else {
			return getRandomIndex ();
		}
	}

	public void SetPoseEnable(bool enable)
	{
		m_PoseEnable = enable;
	}

}
