/*
 * Shows a hand hint that moves along four path points twice, pausing 0.3 seconds after each pass,
 * and then hides. PlayGuide restarts the run, and Stop halts it. m_PathTrans needs at least four
 * entries.
 */
using System.Collections;
using System.Collections.Generic;
using ZenmeNia;
using Game;
using UnityEngine;

public class HairPaintGuide : MonoBehaviour {

	[SerializeField]
    private GameObject m_MoveHand;
	[SerializeField]
	private float time;
	[SerializeField]
	private Transform[] m_PathTrans;

	private Coroutine m_GuideCoroutine;

	[ContextMenu("Test")]
	public void PlayGuide(){
        m_MoveHand.SetActive(true);
		// Cancels any tween still running on the hand, so a restarted guide does not overlap the
		// previous motion.
		LeanTween.cancel(m_MoveHand);
		Vector3[] ayyay = new Vector3[4] { m_PathTrans[0].position, m_PathTrans[1].position, m_PathTrans[2].position, m_PathTrans[3].position };
		if(m_GuideCoroutine!=null){
			StopCoroutine(m_GuideCoroutine);
		}
		m_GuideCoroutine = StartCoroutine(Guide(ayyay));
    }

	public void Stop(){
		// The hand is hidden only if a guide coroutine was started at some point; the tween itself
		// is not cancelled here.
		if(m_GuideCoroutine!=null){
			StopCoroutine(m_GuideCoroutine);
            m_MoveHand.gameObject.SetActive(false);
        }
	}

	IEnumerator Guide(Vector3[] ayyay){
		m_MoveHand.transform.position = ayyay[0];
		m_MoveHand.transform.localEulerAngles = Vector3.zero;
		m_MoveHand.gameObject.SetActive(true);
        LeanTween.move(m_MoveHand, ayyay, time).setOrientToPath(false);

        yield return new WaitForSeconds(time);
        yield return new WaitForSeconds(0.3f);
        // Jumps back to the first point before the second pass, so both passes start from the same
        // place.
        m_MoveHand.transform.position = ayyay[0];
        LeanTween.move(m_MoveHand, ayyay, time).setOrientToPath(false);


        yield return new WaitForSeconds(time);
        yield return new WaitForSeconds(0.3f);
        m_MoveHand.gameObject.SetActive(false);
	}
}
