// Stand-in for Unity's UnityEvent and UnityAction (engine stand-in, stubs/UnityEngine).
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public abstract class UnityEventBase
    {
        internal readonly List<Delegate> m_Calls = new List<Delegate>();
        // The calls set in the editor (target, public method without arguments): serialized, so a copy calls its copy of the target.
        internal readonly List<KeyValuePair<Object, string>> m_Persistent = new List<KeyValuePair<Object, string>>();

        internal void Add(Delegate call) => m_Calls.Add(call);
        internal Delegate[] Calls => m_Calls.ToArray();

        public void RemoveAllListeners() => m_Calls.Clear();
    }

    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => Add(call);

        public void Invoke()
        {
            foreach (KeyValuePair<Object, string> p in m_Persistent.ToArray()) p.Key.GetType().GetMethod(p.Value, Type.EmptyTypes).Invoke(p.Key, null);
            foreach (Delegate d in Calls) ((UnityAction)d)();
        }
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => Add(call);

        public void Invoke(T0 arg0)
        {
            foreach (Delegate d in Calls) ((UnityAction<T0>)d)(arg0);
        }
    }
}
