using System.Collections;
using UnityEngine;

namespace Game
{
    /// <summary>
    /// The loading screen left over from start-up; it fades out once the first scene is ready.
    /// </summary>
    public class GameEndLoadingEffect : MonoBehaviour
    {
        [SerializeField]
        private CanvasGroup m_CanvasGroup;

        [SerializeField]
        private float m_FadeTime = 0.5f;

        public IEnumerator TransitionOut()
        {
            float time = 0f;
            while (time < m_FadeTime)
            {
                time += Time.deltaTime;
                m_CanvasGroup.alpha = 1f - Mathf.Clamp01(time / m_FadeTime);
                yield return null;
            }
            m_CanvasGroup.alpha = 0f;
            gameObject.SetActive(false);
        }
    }
}
