/*
 * Each time the object is enabled, waits one second and then plays the "hint_ani" animation every
 * five seconds until the object is disabled.
 */
using System.Collections;
using UnityEngine;

public class RotateGuide : MonoBehaviour
{
    Animator m_Animator;

    void Awake()
    {
        m_Animator = GetComponent<Animator>();
    }

    private void OnEnable()
    {
        this.StartCoroutine(Play());
    }

    IEnumerator Play()
    {
        yield return new WaitForSeconds(1f);

        while (true)
        {
            m_Animator.Play("hint_ani");

            yield return new WaitForSeconds(5f);
        }
    }
}
