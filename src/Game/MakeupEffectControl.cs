/*
 * Plays makeup particle effects chosen by category and camera distance. Start gathers the
 * MakeupEffectItem components on this object and its children into one dictionary for the Default
 * (far) state and one for the Near state. SetCameraState picks which dictionary Play looks in, and
 * Play then also fires the shared particle system.
 */
using System.Collections.Generic;
using UnityEngine;
using ZenmeNia;

namespace Game
{
    public class MakeupEffectControl : MonoBehaviour
    {

        /// <summary>
        /// Holds the last state passed to SetCameraState. Until that is called it keeps the enum's
        /// default value.
        /// </summary>
        private MakeupEffectState m_CameraState;

        private Dictionary<TallenorMakeupCategory, MakeupEffectItem> m_EffectDict_Near;
        private Dictionary<TallenorMakeupCategory, MakeupEffectItem> m_EffectDict_Far;

        [SerializeField]
        private ParticleSystem m_Particle;

        /// <summary>
        /// Play uses the dictionaries built here, so it must not be called before Start runs.
        /// </summary>
        private void Start()
        {
            m_EffectDict_Near = new Dictionary<TallenorMakeupCategory, MakeupEffectItem>();
            m_EffectDict_Far = new Dictionary<TallenorMakeupCategory, MakeupEffectItem>();
            var items = GetComponentsInChildren<MakeupEffectItem>();
            foreach (MakeupEffectItem it in items)
            {
                if (it.state == MakeupEffectState.Default)
                {
                    // Dictionary.Add throws if two items share a category in the same state. Items
                    // in any state other than Default or Near are not registered.
                    m_EffectDict_Far.Add(it.category, it);
                }
                else if (it.state == MakeupEffectState.Near)
                {
                    m_EffectDict_Near.Add(it.category, it);
                }
            }
        }

        public void SetCameraState(MakeupEffectState state)
        {
            m_CameraState = state;
        }

        /// <summary>
        /// 播放特效
        /// </summary>
        /// <param name="category">化妆类别</param>
        public void Play(TallenorMakeupCategory category)
        {
            if (m_CameraState == MakeupEffectState.Default)
            {
                if (m_EffectDict_Far.ContainsKey(category))
                {
                    m_EffectDict_Far[category].Play();
                }
            }
            else if (m_CameraState == MakeupEffectState.Near)
            {
                if (m_EffectDict_Near.ContainsKey(category))
                {
                    m_EffectDict_Near[category].Play();
                }
            }

            // Fires on every call, even when no category effect matched.
            m_Particle.Play();
        }

    }
}
