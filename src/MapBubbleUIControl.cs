/*
 * Shows and hides map bubbles from the main camera's Y rotation. Start makes all four bubble
 * images pulse to 0.8 of their scale and back, forever, ignoring time scale. Every frame Update
 * shows or hides the single bubble's parent by one threshold. It runs the three-bubble queue by
 * another threshold: hiding 3, 2, 1 or showing 1, 2, 3. The four bools keep a queue sequence from
 * restarting while it runs or after it has finished in the same direction.
 */
using UnityEngine;
using System.Collections;
using TabTale;

public class MapBubbleUIControl : GameView
{
    [SerializeField]
    Transform mainCamera;

    [SerializeField]
    Transform bubbleImage;
    [SerializeField]
    Transform bubbleParent;

    [SerializeField]
    Transform bubbleImage_1;
    [SerializeField]
    Transform bubbleImage_2;
    [SerializeField]
    Transform bubbleImage_3;

    /// <summary>
    /// localEulerAngles.y is in 0 to 360. Below 160 hides the single bubble and above 205 hides the
    /// queue. So 180 shows both, 100 shows only the queue and 250 only the single bubble.
    /// </summary>
    float angles = 0;
    /// <summary>
    /// isQueueShowed and isQueueHided record the last finished queue direction; each finishing
    /// sequence sets one and clears the other.
    /// </summary>
    bool isQueueShowed = false;
    bool isQueueHided = false;
    /// <summary>
    /// flag marks a hide sequence in progress and flag2 a show sequence; a sequence started while
    /// its flag is set ends without doing anything.
    /// </summary>
    bool flag = false;
    bool flag2 = false;

    void Start()
    {
        LeanTween.scale(bubbleImage.gameObject, Vector3.one * 0.8f, 0.7f).setLoopPingPong().setIgnoreTimeScale(true);
        LeanTween.scale(bubbleImage_1.gameObject, Vector3.one * 0.8f, 0.7f).setLoopPingPong().setIgnoreTimeScale(true);
        LeanTween.scale(bubbleImage_2.gameObject, Vector3.one * 0.8f, 0.7f).setLoopPingPong().setIgnoreTimeScale(true);
        LeanTween.scale(bubbleImage_3.gameObject, Vector3.one * 0.8f, 0.7f).setLoopPingPong().setIgnoreTimeScale(true);
    }

    void Update()
    {
        angles = Camera.main.transform.localEulerAngles.y;

        if (angles < 160f)
        {
            // A coroutine is started every frame; BubbleHide and BubbleShow return at once while
            // the object is still tweening, so only one scale tween runs on it at a time.
            StartCoroutine(BubbleHide(bubbleImage.parent.gameObject));
        }
        else {
            StartCoroutine(BubbleShow(bubbleImage.parent.gameObject));
        }

        if (angles > 205f)
        {
            if (!isQueueHided)
            {
                StartCoroutine(BubbleHideQueue());
            }
        }
        else {
            if (!isQueueShowed)
            {
                StartCoroutine(BubbleShowQueue());
            }
        }
    }


    IEnumerator BubbleHideQueue()
    {
        if (flag == false)
        {
            flag = true;
            StartCoroutine(BubbleHide(bubbleImage_3.parent.gameObject));
            yield return new WaitForSeconds(0.1f);
            StartCoroutine(BubbleHide(bubbleImage_2.parent.gameObject));
            yield return new WaitForSeconds(0.1f);
            StartCoroutine(BubbleHide(bubbleImage_1.parent.gameObject));
            // 0.3 s after the last bubble starts shrinking, the queue counts as hidden and a later
            // show sequence may run.
            yield return new WaitForSeconds(0.3f);

            isQueueHided = true;
            isQueueShowed = false;
            flag = false;
        }
    }

    IEnumerator BubbleShowQueue()
    {
        if (flag2 == false)
        {
            flag2 = true;
            // Showing waits 0.5 s before the first bubble, while hiding starts at once.
            yield return new WaitForSeconds(0.5f);
            StartCoroutine(BubbleShow(bubbleImage_1.parent.gameObject));
            yield return new WaitForSeconds(0.1f);
            StartCoroutine(BubbleShow(bubbleImage_2.parent.gameObject));
            yield return new WaitForSeconds(0.1f);
            StartCoroutine(BubbleShow(bubbleImage_3.parent.gameObject));
            yield return new WaitForSeconds(0.1f);

            isQueueShowed = true;
            isQueueHided = false;
            flag2 = false;
        }
    }

    /// <summary>
    /// Skips if obj has any tween, even one in the other direction. Update retries the single
    /// bubble the next frame. Each queue sequence calls this once per bubble and then sets its done
    /// flag.
    /// </summary>
    IEnumerator BubbleShow(GameObject obj)
    {
        if (LeanTween.isTweening(obj))
        {
            yield break;
        }
        LeanTween.scale(obj, Vector3.one * 1, 0.5f).setEaseInOutElastic();
    }

    IEnumerator BubbleHide(GameObject obj)
    {
        if (LeanTween.isTweening(obj))
        {
            yield break;
        }
        LeanTween.scale(obj, Vector3.one * 0, 0.5f).setEaseInOutElastic();
    }
}
