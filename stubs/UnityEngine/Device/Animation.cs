// Stand-in for Unity's Animator, Animation and their clips and controllers: they remember what they were told, and a state with no clip ends at once (engine stand-in, stubs/UnityEngine/Device).
using System;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
    public enum WrapMode { Once = 1, Loop = 2 }

    public sealed class AnimationClip : Object
    {
        /// <summary>
        /// Always 0 in this stub, unlike Unity, which gives the clip's duration in seconds.
        /// </summary>
        public float length { get { return 0f; } }
    }

    public class RuntimeAnimatorController : Object
    {
        /// <summary>
        /// Always empty here, unlike Unity, which lists the controller's clips.
        /// </summary>
        public virtual AnimationClip[] animationClips { get { return new AnimationClip[0]; } }
    }

    public class AnimatorOverrideController : RuntimeAnimatorController
    {
        private readonly Dictionary<string, AnimationClip> m_Overrides = new Dictionary<string, AnimationClip>();

        public AnimatorOverrideController(RuntimeAnimatorController controller) { runtimeAnimatorController = controller; }

        public RuntimeAnimatorController runtimeAnimatorController { get; set; }

        public AnimationClip this[string name]
        {
            get { AnimationClip c; return m_Overrides.TryGetValue(name, out c) ? c : null; }
            set { m_Overrides[name] = value; }
        }

        public override AnimationClip[] animationClips
        {
            get { return runtimeAnimatorController != null ? runtimeAnimatorController.animationClips : new AnimationClip[0]; }
        }
    }

    public struct AnimatorStateInfo
    {
        internal int m_FullPath, m_ShortName;

        public int fullPathHash { get { return m_FullPath; } }
        public bool IsName(string name)
        {
            int h = Animator.StringToHash(name);
            return h == m_FullPath || h == m_ShortName;
        }
    }

    // Play calls OnStateEnter then OnStateExit of the animator's behaviours; asking GetBehaviours<T> for a type it has none of adds one,
    // as the placeholder prefab would have carried it; such a made behaviour stands for the one authored on each state, so its public
    // string fields (a state key) read the state's name.
    public class Animator : Behaviour
    {
        private static readonly Dictionary<int, string> s_Names = new Dictionary<int, string>();
        private static uint[] s_Crc;

        private readonly List<StateMachineBehaviour> m_Behaviours = new List<StateMachineBehaviour>();
        private AnimatorStateInfo m_State;

        public RuntimeAnimatorController runtimeAnimatorController { get; set; }
        public float speed { get; set; } = 1f;

        public static int StringToHash(string name)
        {
            if (s_Crc == null)
            {
                var table = new uint[256];
                for (uint i = 0; i < 256; i++)
                {
                    uint c = i;
                    for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
                    table[i] = c;
                }
                s_Crc = table;
            }
            uint crc = 0xFFFFFFFFu;
            foreach (byte b in Encoding.UTF8.GetBytes(name ?? string.Empty)) crc = s_Crc[(crc ^ b) & 0xFF] ^ (crc >> 8);
            int hash = (int)(crc ^ 0xFFFFFFFFu);
            lock (s_Names) s_Names[hash] = name;
            return hash;
        }

        private static string NameOf(int hash)
        {
            string n;
            lock (s_Names) return s_Names.TryGetValue(hash, out n) ? n : null;
        }

        public T[] GetBehaviours<T>() where T : StateMachineBehaviour
        {
            var list = new List<T>();
            foreach (var b in m_Behaviours)
                if (b is T t) list.Add(t);
            if (list.Count == 0)
            {
                var made = (T)Activator.CreateInstance(typeof(T), true);
                m_Behaviours.Add(made);
                list.Add(made);
            }
            return list.ToArray();
        }

        public void Play(string stateName) { Enter(stateName, StringToHash(stateName)); }
        /// <summary>
        /// Layer and normalizedTime are ignored here, unlike Unity, which starts the state at that
        /// point in that layer.
        /// </summary>
        public void Play(string stateName, int layer, float normalizedTime) { Play(stateName); }
        public void Play(int stateNameHash) { Enter(NameOf(stateNameHash), stateNameHash); }

        /// <summary>
        /// Switches at once in this stub, unlike Unity, which blends over the given duration.
        /// </summary>
        public void CrossFade(string stateName, float normalizedTransitionDuration) { Play(stateName); }

        private void Enter(string name, int hash)
        {
            var info = new AnimatorStateInfo();
            if (name == null)
            {
                info.m_FullPath = hash;
                info.m_ShortName = hash;
            }
            else
            {
                int dot = name.LastIndexOf('.');
                info.m_FullPath = dot < 0 ? StringToHash("Base Layer." + name) : hash;
                info.m_ShortName = dot < 0 ? hash : StringToHash(name.Substring(dot + 1));
            }
            m_State = info;

            var targets = m_Behaviours.ToArray();
            if (name != null)
                foreach (var b in targets)
                    foreach (var f in b.GetType().GetFields(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance))
                        if (f.FieldType == typeof(string)) f.SetValue(b, name.Substring(name.LastIndexOf('.') + 1));
            foreach (var b in targets) b.OnStateEnter(this, info, 0);
            foreach (var b in targets) b.OnStateExit(this, info, 0);
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) { return m_State; }

        /// <summary>
        /// Empty in this stub, unlike Unity, which sets the animator's bool parameter.
        /// </summary>
        public void SetBool(string name, bool value) { }

        /// <summary>
        /// Empty here, unlike Unity, which advances the animator by deltaTime.
        /// </summary>
        public void Update(float deltaTime) { }
    }

    // A legacy Animation without clips: the state played runs during the frame it starts and then ends.
    public sealed class Animation : Behaviour
    {
        private readonly List<string> m_Played = new List<string>();
        private string m_Current;
        private bool m_Playing;
        private int m_StartFrame;

        public WrapMode wrapMode { get; set; }

        public bool isPlaying { get { return m_Playing && Time.frameCount <= m_StartFrame; } }

        public bool IsPlaying(string name) { return isPlaying && m_Current == name; }

        public bool Play() { return Play(m_Played.Count > 0 ? m_Played[0] : string.Empty); }

        public bool Play(string animation)
        {
            if (!m_Played.Contains(animation)) m_Played.Add(animation);
            m_Current = animation;
            m_Playing = true;
            m_StartFrame = Time.frameCount;
            // Always true here, unlike Unity, which gives false when the named animation cannot be
            // played.
            return true;
        }

        public void CrossFade(string animation, float fadeLength) { Play(animation); }

        public void Stop() { m_Playing = false; }

        /// <summary>
        /// Always null in this stub, unlike Unity, which gives the clip of that name.
        /// </summary>
        public AnimationClip GetClip(string name) { return null; }
    }
}
