/*
 * Runs a legacy Animation through a three-phase blow sequence: a one-shot start clip, a looping
 * clip and a one-shot end clip. Callers use beginStart and beginEnd. Each one stops whatever
 * coroutine m_Coroutine holds and starts CoroutinePlay for its own clip, so only one phase runs at
 * a time. When the start clip's length has elapsed, its coroutine calls beginLoop to chain into
 * the loop. Awake must run before any begin call, because it builds the three clip descriptors.
 */
using System.Collections;
using UnityEngine;
using TabTale;

public class HairMoveAnimationControl : GameView
{
    [HideInInspector]
    public Animation m_animation;
    /// <summary>
    /// The current clip is recorded when its coroutine starts playing and cleared after the end clip;
    /// each guard below compares against it.
    /// </summary>
    private CCAnimationData m_CurrAnimData;

    private CCAnimationData startA;
    private CCAnimationData loopA;
    private CCAnimationData endA;

    private Coroutine m_Coroutine;

    void Awake()
    {
        m_animation = GetComponent<Animation>();

        startA = new CCAnimationData("blow_start", string.Empty,WrapMode.Once);
        loopA = new CCAnimationData("blow_loop", string.Empty, WrapMode.Loop);
        endA = new CCAnimationData("blow_end", string.Empty, WrapMode.Once);
    }

    public void beginStart()
    {

		if (!gameObject.activeSelf) {
			return;
		}

        // Repeated start requests during the start or loop phase are ignored, so holding the input
        // does not restart the clip. A request made during the end phase restarts the sequence.
        if (m_CurrAnimData == startA || m_CurrAnimData == loopA)
        {
            return;
        }

        // Stopping the old coroutine also cancels a pending start-to-loop chain, so a loop cannot
        // begin after beginEnd has taken over.
        if (m_Coroutine != null)
        {
            StopCoroutine(m_Coroutine);
            m_Coroutine = null;
        }

        m_Coroutine = StartCoroutine(CoroutinePlay(startA));
    }

    private void beginLoop()
    {
		if (!gameObject.activeSelf) {
			return;
		}

        if (m_CurrAnimData == loopA)
        {
            return;
        }

        if (m_Coroutine != null)
        {
            StopCoroutine(m_Coroutine);
            m_Coroutine = null;
        }

        m_Coroutine = StartCoroutine(CoroutinePlay(loopA));
    }

    public void beginEnd()
    {
		if (!gameObject.activeSelf) {
			return;
		}
        if (m_CurrAnimData == endA)
        {
            return;
        }

        if (m_Coroutine != null)
        {
            StopCoroutine(m_Coroutine);
            m_Coroutine = null;
        }

        m_Coroutine = StartCoroutine(CoroutinePlay(endA));
    }

    public IEnumerator CoroutinePlay( CCAnimationData pAnimData)
    {
        AnimationClip animClip = m_animation.GetClip(pAnimData.AnimName);
        // On a missing clip, the method returns before m_CurrAnimData is set, so the guards keep
        // seeing the previous phase.
        if (animClip == null)
        {
            Debug.LogError("Animation lost : " + pAnimData.AnimName);
            yield break;
        }
        m_CurrAnimData = pAnimData;
        m_animation.Stop();

        // The wrap mode is set before the crossfade so the 0.1 s fade-in uses the new phase's
        // looping behaviour.
        m_animation.wrapMode = pAnimData.mWrapMode;
        m_animation.CrossFade(pAnimData.AnimName,0.1f);

        float AniLength = animClip.length;
        if (pAnimData.mWrapMode == WrapMode.Loop)
        {
            // The loop coroutine never finishes by itself; it keeps waiting one clip length at a
            // time until a later begin call stops it through m_Coroutine.
            while (true)
            {
                yield return new WaitForSeconds(AniLength);
            }
        }
        else
        {
            yield return new WaitForSeconds(AniLength);
            if (pAnimData == startA)
            {
                
                // m_Coroutine still refers to this coroutine here, so beginLoop stops it and
                // stores the loop coroutine in its place.
                beginLoop();
            }
            else if (pAnimData == endA)
            {
                
                // Clearing the current clip after the end phase lets a later beginEnd play the end
                // clip again.
                m_CurrAnimData = null;
            }
        }
    }
}
