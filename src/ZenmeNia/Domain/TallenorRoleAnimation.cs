/*
 * Drives one Animator through queues of animation entries. PlayList stops any running sequence and
 * then either applies the last entry at once when the object is inactive, or starts PlaySequence,
 * which plays each entry, waits for its clip length and raises the finish callback. PlayState is
 * the one place that switches the Animator state (cross-fade or hard play), plays the entry's
 * sound and raises the play callback. With auto switch on, a sequence that reaches its end asks
 * the scene animation data for the next entry, so sequences can chain. Init must run before the
 * Animator-dependent calls.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace ZenmeNia
{
    public class TallenorRoleAnimation : MonoBehaviour
    {
        private const string AnimatorControllerPath = "animator/";
        /// <summary>
        /// Passed as the normalized transition duration of Animator.CrossFade, so it is a fraction
        /// of the target state's length, not seconds.
        /// </summary>
        private const float CrossFadeTime = 0.2f;

        /// <summary>
        /// Raised by PlayState each time an entry starts, on both the coroutine and the
        /// inactive-object path.
        /// </summary>
        public Action<CCAnimationData> m_OnPlayAnimation;
        /// <summary>
        /// Raised only inside PlaySequence after an entry's wait; never for a final looping entry,
        /// on the inactive path, or once Stop has cut a sequence short.
        /// </summary>
        public Action<CCAnimationData> m_OnFinishAnimation;

        private Animator m_Animator;
        private ISceneAnimationData m_SceneAnimData;
        private CCAnimationData m_CurrAnimData;
        private bool m_AutoSwitch;
        private bool m_CrossEnable;
        private Coroutine m_PlayRoutine;

        public Animator animator
        {
            get { return m_Animator; }
        }

        public ISceneAnimationData SceneAnimData
        {
            get { return m_SceneAnimData; }
        }

        public CCAnimationData CurrAnimData
        {
            get { return m_CurrAnimData; }
        }

        public void Init(Animator targetAnimator)
        {
            m_Animator = targetAnimator;
        }

        public void SetAnimatorController(string controllerName)
        {
            // Resources.Load gives null for a missing asset, which leaves the Animator with no
            // controller.
            m_Animator.runtimeAnimatorController = Resources.Load<RuntimeAnimatorController>(AnimatorControllerPath + controllerName);
        }

        public void CleanAnimatorController()
        {
            // Stopping first keeps a running sequence from playing states on an Animator whose
            // controller is gone.
            Stop();
            m_Animator.runtimeAnimatorController = null;
        }

        public void SetAnimationData(ISceneAnimationData data)
        {
            m_SceneAnimData = data;
        }

        public void SetAutoSwithEnable(bool enable)
        {
            m_AutoSwitch = enable;
        }

        public void SetCrossEnable(bool enable)
        {
            m_CrossEnable = enable;
        }

        public void Play(string stateName)
        {
            Play(new CCAnimationData(stateName));
        }

        public void Play(CCAnimationData data)
        {
            PlayList(new List<CCAnimationData> { data });
        }

        public void PlayList(List<CCAnimationData> list)
        {
            // Stop runs before the empty check, so a null or empty list still cancels the current
            // sequence.
            Stop();
            if (list == null || list.Count == 0)
            {
                return;
            }
            // Unity cannot start a coroutine on an inactive object, so only the last entry's state
            // is set: no waits, no finish callbacks, no auto switch.
            if (!gameObject.activeInHierarchy)
            {
                PlayState(list[list.Count - 1]);
                return;
            }
            // The copy keeps later edits to the caller's list out of the running sequence.
            m_PlayRoutine = StartCoroutine(PlaySequence(new List<CCAnimationData>(list)));
        }

        public IEnumerator StartPlay(string stateName)
        {
            Play(stateName);
            // StartCoroutine runs PlaySequence up to its first yield before returning, so
            // m_CurrAnimData is already the new entry here.
            yield return new WaitForSeconds(GetAnimatinClipLength(m_CurrAnimData));
        }

        public void Stop()
        {
            if (m_PlayRoutine != null)
            {
                StopCoroutine(m_PlayRoutine);
                m_PlayRoutine = null;
            }
        }

        public void SwitchAnimation()
        {
            if (m_SceneAnimData == null)
            {
                return;
            }
            // A null result from the scene data ends the chain.
            CCAnimationData next = m_SceneAnimData.GetNextAnimData();
            if (next != null)
            {
                Play(next);
            }
        }

        /// <summary>
        /// Finds a clip by linear search on name. With no match, or no controller, it returns a new
        /// empty clip of length 0 instead of null. AnimName serves both as the state name in
        /// PlayState and as the clip name here, so a real wait is found only when the two match.
        /// </summary>
        public AnimationClip GetAnimationClip(string clipName)
        {
            RuntimeAnimatorController controller = m_Animator != null ? m_Animator.runtimeAnimatorController : null;
            if (controller != null)
            {
                foreach (AnimationClip clip in controller.animationClips)
                {
                    if (clip != null && clip.name == clipName)
                    {
                        return clip;
                    }
                }
            }
            return new AnimationClip { name = clipName };
        }

        public float GetAnimatinClipLength(CCAnimationData data)
        {
            return data == null ? 0f : GetAnimationClip(data.AnimName).length;
        }

        private IEnumerator PlaySequence(List<CCAnimationData> list)
        {
            for (int i = 0; i < list.Count; i++)
            {
                CCAnimationData data = list[i];
                PlayState(data);
                // A looping last entry ends the sequence here, with no wait, finish callback or
                // auto switch. For [A, B(Loop)]: A plays, waits A's length, finish(A) fires, then
                // B plays and the routine ends. A looping entry that is not last is waited once.
                if (data.mWrapMode == WrapMode.Loop && i == list.Count - 1)
                {
                    m_PlayRoutine = null;
                    yield break;
                }
                float length = GetAnimatinClipLength(data);
                // A length of 0 (an unmatched clip) waits a single frame, so the sequence still
                // advances.
                if (length > 0f)
                {
                    yield return new WaitForSeconds(length);
                }
                else
                {
                    yield return null;
                }
                if (m_OnFinishAnimation != null)
                {
                    m_OnFinishAnimation(data);
                }
            }
            // Cleared before SwitchAnimation, so the Stop inside the chained Play does not stop
            // this routine while it is still executing.
            m_PlayRoutine = null;
            if (m_AutoSwitch)
            {
                SwitchAnimation();
            }
        }

        private void PlayState(CCAnimationData data)
        {
            // Recorded even when there is no Animator, so CurrAnimData and StartPlay's wait still
            // see the entry.
            m_CurrAnimData = data;
            if (m_Animator != null)
            {
                if (m_CrossEnable)
                {
                    m_Animator.CrossFade(data.AnimName, CrossFadeTime);
                }
                else
                {
                    m_Animator.Play(data.AnimName);
                }
            }
            // An audio name takes precedence over an audio ID; an entry with neither plays no
            // sound.
            if (!string.IsNullOrEmpty(data.AudioName))
            {
                TallenorAudio.PlaySound(data.AudioName);
            }
            else if (data.AudioID != Game.TallenorAudioID.None)
            {
                TallenorAudio.PlaySound(data.AudioID);
            }
            if (m_OnPlayAnimation != null)
            {
                m_OnPlayAnimation(data);
            }
        }
    }
}
