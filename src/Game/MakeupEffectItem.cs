/*
 * A per-category particle effect tagged with the camera state it belongs to. It plays its own
 * ParticleSystem when one is present on the object.
 */
using UnityEngine;
using ZenmeNia;

namespace Game
{
    public class MakeupEffectItem : MonoBehaviour
    {
        public TallenorMakeupCategory category;
        public MakeupEffectState state;

        private ParticleSystem m_Particle;

        private void Awake()
        {
            m_Particle = GetComponent<ParticleSystem>();
        }

        public void Play()
        {
            if (m_Particle != null)
            {
                m_Particle.Play();
            }
        }
    }
}
