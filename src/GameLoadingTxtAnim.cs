/*
 * Bobs the loading-text objects in a wave. It records each object's start height, waits one
 * second, and then every two seconds starts an up-and-back move on each one, delayed 0.3 s more
 * per index.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GameLoadingTxtAnim : MonoBehaviour 
{
	[SerializeField] GameObject[] m_LoadingTxts;
	List<float> m_PosY;

	void Start()
	{
		StartCoroutine(Move());
	}

	IEnumerator Move()
	{
		m_PosY = new List<float>();
		foreach (GameObject item in m_LoadingTxts)
		{
			m_PosY.Add(item.transform.localPosition.y);
		}
		yield return new WaitForSeconds(1);
		while (true)
		{
			for (int i = 0; i < m_LoadingTxts.Length; i++)
			{
				GameObject _txt = m_LoadingTxts[i];
				// From index 7 on the objects rise 11 units, and earlier ones rise 22. For
				// example, index 2 targets its start y + 22 after a 0.6 s delay.
				int _offset = i >= 7 ? 11 : 22;
				float _tar_y = m_PosY[i] + (_offset);
				LeanTween.moveLocalY(_txt, _tar_y, 0.3f).setRepeat(2).setLoopPingPong().setDelay(i * 0.3f);
			}
			yield return new WaitForSeconds(2);
		}
	}

    void OnDestroy() {
        StopCoroutine(Move());
    }
}
