/*
 * Plays a looping hand-pointer hint on a UI Image. Each pass flips through the sprites, moves to
 * m_ToPos, then hides and snaps back. After three passes it pauses 5 s and repeats until stop() is
 * called.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
public class MakeupGestureMove : MonoBehaviour
{
    [SerializeField]
    private Sprite[] m_Sprites;
    [SerializeField]
    private float m_Time = 0.2f;
    public Vector3 m_ToPos;
    Image m_Image;
    Coroutine hand;
    Vector3 oriPos;
    void Start()
    {
        m_Image = GetComponent<Image>();
    }

    void Update()
    {
    }

    /// <summary>
    /// oriPos is captured after the optional 5 s delay. With 4 sprites at 0.2 s, one pass takes 0.8
    /// + 0.7 + 0.2 = 1.7 s, and the 0.7 s wait outlasts the 0.5 s move.
    /// </summary>
    IEnumerator PlayAnimation(bool _yield = false)
    {
        if (_yield) yield return new WaitForSeconds(5);
        oriPos = transform.position;
        while (true)
        {
            int pointer = 3;
            while (pointer > 0)
            {
                m_Image.enabled = true;
                for (int i = 0; i < m_Sprites.Length; i++)
                {
                    m_Image.sprite = m_Sprites[i];
                    yield return new WaitForSeconds(m_Time);
                }
                LeanTween.move(gameObject, m_ToPos, 0.5f);
                yield return new WaitForSeconds(0.7f);
                m_Image.enabled = false;
                transform.position = oriPos;
                yield return new WaitForSeconds(0.2f);
                pointer--;
            }
            yield return new WaitForSeconds(5);
        }
    }

    /// <summary>
    /// Stops any previous run first so only one animation coroutine drives the image.
    /// </summary>
    public void StartGesture(bool _yield=false)
    {
        if (hand != null) StopCoroutine(hand);
        hand = StartCoroutine(PlayAnimation(_yield));
    }

    /// <summary>
    /// Returns to the position captured when PlayAnimation started, hides the image, and cancels
    /// the coroutine and any running move tween.
    /// </summary>
    public void stop()
    {
        transform.position = oriPos;
        m_Image.enabled = false;
        StopCoroutine(hand);
        LeanTween.cancel(gameObject);
    }
}
