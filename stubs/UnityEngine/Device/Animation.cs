// Stand-in for Unity's Animator, Animation and their clips and controllers: they remember what they were told, and a state with no clip ends at once (engine stand-in, stubs/UnityEngine/Device).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
    public enum WrapMode { Default = 0, Once = 1, Clamp = 1, Loop = 2, PingPong = 4, ClampForever = 8 }

    public class Motion : Object { }

    public sealed class AnimationClip : Motion
    {
        public float length { get { return 0f; } }
        public float frameRate { get; set; } = 60f;
        public WrapMode wrapMode { get; set; }
        public bool legacy { get; set; }
    }

    public class RuntimeAnimatorController : Object
    {
        public virtual AnimationClip[] animationClips { get { return new AnimationClip[0]; } }
    }

    public class AnimatorOverrideController : RuntimeAnimatorController
    {
        private readonly Dictionary<string, AnimationClip> m_Overrides = new Dictionary<string, AnimationClip>();

        public AnimatorOverrideController() { }
        public AnimatorOverrideController(RuntimeAnimatorController controller) { runtimeAnimatorController = controller; }

        public RuntimeAnimatorController runtimeAnimatorController { get; set; }

        public AnimationClip this[string name]
        {
            get { AnimationClip c; return m_Overrides.TryGetValue(name, out c) ? c : null; }
            set { m_Overrides[name] = value; }
        }

        public AnimationClip this[AnimationClip clip]
        {
            get { return this[clip.name]; }
            set { this[clip.name] = value; }
        }

        public override AnimationClip[] animationClips
        {
            get { return runtimeAnimatorController != null ? runtimeAnimatorController.animationClips : new AnimationClip[0]; }
        }
    }

    public struct AnimatorStateInfo
    {
        internal int m_FullPath, m_ShortName;
        internal float m_NormalizedTime;

        public int fullPathHash { get { return m_FullPath; } }
        public int shortNameHash { get { return m_ShortName; } }
        public float normalizedTime { get { return m_NormalizedTime; } }
        public float length { get { return 0f; } }
        public float speed { get { return 1f; } }
        public bool loop { get { return false; } }
        public bool IsName(string name)
        {
            int h = Animator.StringToHash(name);
            return h == m_FullPath || h == m_ShortName;
        }
    }

    // Play or a trigger calls OnStateEnter then OnStateExit of the behaviours added with StubAddBehaviour (for that state, or for all when no state is named);
    // asking GetBehaviours<T> for a type it has none of adds one for all states, as the placeholder prefab would have carried it;
    // such a made behaviour stands for the one authored on each state, so its public string fields (a state key) read the state's name.
    public class Animator : Behaviour
    {
        private static readonly Dictionary<int, string> s_Names = new Dictionary<int, string>();
        private static uint[] s_Crc;

        private readonly Dictionary<int, float> m_Floats = new Dictionary<int, float>();
        private readonly Dictionary<int, int> m_Ints = new Dictionary<int, int>();
        private readonly Dictionary<int, bool> m_Bools = new Dictionary<int, bool>();
        private readonly HashSet<int> m_Triggers = new HashSet<int>();
        private readonly List<KeyValuePair<StateMachineBehaviour, int>> m_Behaviours = new List<KeyValuePair<StateMachineBehaviour, int>>();
        private readonly List<StateMachineBehaviour> m_Made = new List<StateMachineBehaviour>();
        private AnimatorStateInfo m_State;
        private bool m_HasState;
        private int m_PlayFrame;

        public RuntimeAnimatorController runtimeAnimatorController { get; set; }
        public float speed { get; set; } = 1f;
        public bool applyRootMotion { get; set; }
        public bool isInitialized { get { return isActiveAndEnabled; } }
        public int layerCount { get { return 1; } }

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

        public void StubAddBehaviour(StateMachineBehaviour behaviour) { StubAddBehaviour(behaviour, null); }

        public void StubAddBehaviour(StateMachineBehaviour behaviour, string stateName)
        {
            m_Behaviours.Add(new KeyValuePair<StateMachineBehaviour, int>(behaviour, stateName == null ? 0 : StringToHash(stateName)));
        }

        public T[] GetBehaviours<T>() where T : StateMachineBehaviour
        {
            var list = new List<T>();
            foreach (var kv in m_Behaviours)
                if (kv.Key is T t) list.Add(t);
            if (list.Count == 0)
            {
                var made = (T)Activator.CreateInstance(typeof(T), true);
                StubAddBehaviour(made);
                m_Made.Add(made);
                list.Add(made);
            }
            return list.ToArray();
        }

        public void Play(string stateName) { Play(stateName, -1, float.NegativeInfinity); }
        public void Play(string stateName, int layer) { Play(stateName, layer, float.NegativeInfinity); }
        public void Play(string stateName, int layer, float normalizedTime) { Enter(stateName, StringToHash(stateName), normalizedTime); }
        public void Play(int stateNameHash) { Play(stateNameHash, -1, float.NegativeInfinity); }
        public void Play(int stateNameHash, int layer) { Play(stateNameHash, layer, float.NegativeInfinity); }
        public void Play(int stateNameHash, int layer, float normalizedTime) { Enter(NameOf(stateNameHash), stateNameHash, normalizedTime); }

        public void CrossFade(string stateName, float normalizedTransitionDuration) { Play(stateName); }
        public void CrossFade(string stateName, float normalizedTransitionDuration, int layer) { Play(stateName, layer); }
        public void CrossFade(string stateName, float normalizedTransitionDuration, int layer, float normalizedTimeOffset) { Play(stateName, layer, normalizedTimeOffset); }
        public void CrossFade(int stateHashName, float normalizedTransitionDuration) { Play(stateHashName); }
        public void CrossFade(int stateHashName, float normalizedTransitionDuration, int layer) { Play(stateHashName, layer); }
        public void CrossFade(int stateHashName, float normalizedTransitionDuration, int layer, float normalizedTimeOffset) { Play(stateHashName, layer, normalizedTimeOffset); }

        private void Enter(string name, int hash, float normalizedTime)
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
            info.m_NormalizedTime = float.IsNegativeInfinity(normalizedTime) ? 0f : normalizedTime;
            m_State = info;
            m_HasState = true;
            m_PlayFrame = Time.frameCount;

            var targets = new List<StateMachineBehaviour>();
            foreach (var kv in m_Behaviours)
                if (kv.Value == 0 || kv.Value == info.m_ShortName || kv.Value == info.m_FullPath) targets.Add(kv.Key);
            foreach (var b in targets)
                if (name != null && m_Made.Contains(b))
                    foreach (var f in b.GetType().GetFields(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance))
                        if (f.FieldType == typeof(string)) f.SetValue(b, name.Substring(name.LastIndexOf('.') + 1));
            foreach (var b in targets) b.OnStateEnter(this, info, 0);
            foreach (var b in targets) b.OnStateExit(this, info, 0);
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            var info = m_State;
            if (!m_HasState || Time.frameCount > m_PlayFrame) info.m_NormalizedTime = Mathf.Max(1f, info.m_NormalizedTime);
            return info;
        }

        public AnimatorStateInfo GetNextAnimatorStateInfo(int layerIndex) { return default(AnimatorStateInfo); }
        public bool IsInTransition(int layerIndex) { return false; }

        public void SetTrigger(string name) { SetTrigger(StringToHash(name)); }
        public void SetTrigger(int id)
        {
            m_Triggers.Add(id);
            Enter(NameOf(id), id, float.NegativeInfinity);
            m_Triggers.Remove(id);
        }
        public void ResetTrigger(string name) { ResetTrigger(StringToHash(name)); }
        public void ResetTrigger(int id) { m_Triggers.Remove(id); }

        public void SetBool(string name, bool value) { m_Bools[StringToHash(name)] = value; }
        public void SetBool(int id, bool value) { m_Bools[id] = value; }
        public bool GetBool(string name) { return GetBool(StringToHash(name)); }
        public bool GetBool(int id) { bool v; return m_Bools.TryGetValue(id, out v) && v; }

        public void SetInteger(string name, int value) { m_Ints[StringToHash(name)] = value; }
        public void SetInteger(int id, int value) { m_Ints[id] = value; }
        public int GetInteger(string name) { return GetInteger(StringToHash(name)); }
        public int GetInteger(int id) { int v; return m_Ints.TryGetValue(id, out v) ? v : 0; }

        public void SetFloat(string name, float value) { m_Floats[StringToHash(name)] = value; }
        public void SetFloat(int id, float value) { m_Floats[id] = value; }
        public float GetFloat(string name) { return GetFloat(StringToHash(name)); }
        public float GetFloat(int id) { float v; return m_Floats.TryGetValue(id, out v) ? v : 0f; }

        public void Rebind()
        {
            m_HasState = false;
            m_State = default(AnimatorStateInfo);
        }

        public void Update(float deltaTime) { }
    }

    public sealed class AnimationState
    {
        internal int m_StartFrame;
        internal float m_StartTime;
        internal bool m_Playing;

        public string name { get; set; }
        public AnimationClip clip { get; internal set; }
        public float speed { get; set; } = 1f;
        public float weight { get; set; } = 1f;
        public bool enabled { get; set; }
        public WrapMode wrapMode { get; set; }
        public float length { get { return clip != null ? clip.length : 0f; } }

        public float time
        {
            get { return m_Playing ? (Time.time - m_StartTime) * speed : 0f; }
            set { m_StartTime = Time.time - (speed != 0f ? value / speed : 0f); }
        }

        public float normalizedTime
        {
            get { return length > 0f ? time / length : (IsPlaying() ? 0f : 1f); }
            set { time = value * length; }
        }

        internal bool IsPlaying()
        {
            if (!m_Playing) return false;
            if (Time.frameCount <= m_StartFrame) return true;
            if (length <= 0f) return false;
            return wrapMode == WrapMode.Loop || wrapMode == WrapMode.PingPong || wrapMode == WrapMode.ClampForever || time < length;
        }
    }

    public sealed class Animation : Behaviour, IEnumerable
    {
        private readonly List<AnimationState> m_States = new List<AnimationState>();
        private WrapMode m_WrapMode;

        public AnimationClip clip { get; set; }
        public bool playAutomatically { get; set; } = true;
        public bool animatePhysics { get; set; }

        public WrapMode wrapMode
        {
            get { return m_WrapMode; }
            set
            {
                m_WrapMode = value;
                foreach (var s in m_States) s.wrapMode = value;
            }
        }

        public AnimationState this[string name] { get { return State(name, true); } }

        private AnimationState State(string name, bool create)
        {
            foreach (var s in m_States)
                if (s.name == name) return s;
            if (!create) return null;
            var state = new AnimationState { name = name, wrapMode = m_WrapMode };
            if (clip != null && clip.name == name) state.clip = clip;
            m_States.Add(state);
            return state;
        }

        public bool isPlaying
        {
            get
            {
                foreach (var s in m_States)
                    if (s.IsPlaying()) return true;
                return false;
            }
        }

        public bool IsPlaying(string name)
        {
            var s = State(name, false);
            return s != null && s.IsPlaying();
        }

        public bool Play() { return Play(clip != null ? clip.name : m_States.Count > 0 ? m_States[0].name : string.Empty); }

        public bool Play(string animation)
        {
            foreach (var s in m_States) { s.m_Playing = false; s.enabled = false; }
            var state = State(animation, true);
            state.m_Playing = true;
            state.enabled = true;
            state.m_StartFrame = Time.frameCount;
            state.m_StartTime = Time.time;
            return true;
        }

        public void CrossFade(string animation) { Play(animation); }
        public void CrossFade(string animation, float fadeLength) { Play(animation); }

        public void Stop()
        {
            foreach (var s in m_States) { s.m_Playing = false; s.enabled = false; }
        }

        public void Stop(string name)
        {
            var s = State(name, false);
            if (s != null) { s.m_Playing = false; s.enabled = false; }
        }

        public void Rewind() { foreach (var s in m_States) s.time = 0f; }
        public void Sample() { }

        public void AddClip(AnimationClip clip, string newName)
        {
            var state = State(newName, true);
            state.clip = clip;
        }

        public void RemoveClip(string clipName)
        {
            m_States.RemoveAll(s => s.name == clipName);
        }

        public AnimationClip GetClip(string name)
        {
            var s = State(name, false);
            return s != null ? s.clip : null;
        }

        public int GetClipCount() { return m_States.Count; }

        public IEnumerator GetEnumerator() { return m_States.ToArray().GetEnumerator(); }
    }
}
