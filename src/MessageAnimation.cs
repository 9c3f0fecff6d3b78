/*
 * Shakes the object around its local Z axis once every four seconds until stopped. Play starts the
 * loop only while m_InPlay is false. Stop clears the flag, ends the loop, cancels tweens and eases
 * the rotation back to zero over 0.1 s.
 */
using UnityEngine;
using System.Collections;

public class MessageAnimation : MonoBehaviour
{
    public bool m_InPlay = false;
    public void Play()
    {
        if (m_InPlay)
        {
            return;
        }
        StartCoroutine(PlayLoop());
    }

    public void Stop()
    {
        m_InPlay = false;
        StopAllCoroutines();
        LeanTween.cancel(gameObject);
        LeanTween.rotateLocal(this.gameObject, new Vector3(0f, 0f, 0f), 0.1f);
    }

    IEnumerator PlayLoop()
    {
        // StartCoroutine runs this up to the first yield at once, so the flag is already set when
        // Play returns.
        m_InPlay = true;

        while (true)
        {
            // One shake: tilt to -6 in 0.05 s, ping-pong towards +6, one more tween to +6, then
            // back to 0 in 0.05 s. The chain runs through callbacks while the 4 s wait counts
            // down.
            LeanTween.rotateLocal(this.gameObject, new Vector3(0f, 0f, -6f), 0.05f).setOnComplete(() =>
            {
                LeanTween.rotateLocal(this.gameObject, new Vector3(0f, 0f, 6f), 0.1f).setLoopPingPong(2).setOnComplete(() =>
                {
                    LeanTween.rotateLocal(this.gameObject, new Vector3(0f, 0f, 6f), 0.1f).setOnComplete(() =>
                    {
                        LeanTween.rotateLocal(this.gameObject, new Vector3(0f, 0f, 0f), 0.05f);
                    });
                });
            });

            yield return new WaitForSeconds(4f);
        }
    }
}
