/*
 * Shows a looping finger hint for the shampoo, shower and dryer steps. Each hint points from a
 * start point set for that step to one shared end point. Only one hint coroutine runs at a time,
 * because a new request first stops the previous one.
 */
using UnityEngine;
using System.Collections;
using ZenmeNia;

/// <summary>
/// 剪刀染笔等等的引导控制
/// </summary>
public class HairsalonGuideControl : MonoBehaviour {
	[SerializeField]
	private CCGuideManager m_Guide;
	[SerializeField]
	private Transform ShampooStart;
	[SerializeField]
	private Transform ShowerStart;
	[SerializeField]
	private Transform DirerEnd;
	[SerializeField]
	private Transform GuideEnd;
	private Coroutine m_GuideCoroutine;

	/// <summary>
	/// Other categories start no hint; they only stop the coroutine that is running. With wait set,
	/// the first hint appears after 5 s.
	/// </summary>
	public void PlayGuide(HairsalonCategory category, bool wait = false) {
		if (m_GuideCoroutine != null) {
			StopCoroutine(m_GuideCoroutine);
		}
		if (category == HairsalonCategory.Shampoo) {
			m_GuideCoroutine = StartCoroutine(CoroutineGuide(ShampooStart, wait));
		} else if (category == HairsalonCategory.Shower) {
			m_GuideCoroutine = StartCoroutine(CoroutineGuide(ShowerStart, wait));
		} else if (category == HairsalonCategory.Direr) {
			m_GuideCoroutine = StartCoroutine(CoroutineGuide(DirerEnd, wait));
		}
	}

	public void StopGuide() {
		if (m_GuideCoroutine != null) {
			StopCoroutine(m_GuideCoroutine);
		}
		m_Guide.Stop();
	}

	/// <summary>
	/// The finger is shown again every 8 s until StopGuide or a new PlayGuide ends the loop.
	/// </summary>
	private IEnumerator CoroutineGuide(Transform start, bool wait) {
		if (wait) {
			yield return new WaitForSeconds(5);
		}
		while (true) {
			m_Guide.ShowFinger(start.position, GuideEnd.position, false);
			yield return new WaitForSeconds(8);
		}
	}
}
