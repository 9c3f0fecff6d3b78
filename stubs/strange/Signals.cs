// Stand-in for StrangeIoC signals (outside library, stubs/strange).
using System;
using System.Collections.Generic;

namespace strange.extensions.signal.impl
{
    public abstract class BaseSignal
    {
        private readonly List<Delegate> _listeners = new List<Delegate>();
        internal event Action<BaseSignal, object[]> BaseListener;

        protected void AddDelegate(Delegate d)
        {
            if (d != null && !_listeners.Contains(d)) _listeners.Add(d);
        }

        protected void RemoveDelegate(Delegate d)
        {
            _listeners.Remove(d);
        }

        public void RemoveAllListeners()
        {
            _listeners.Clear();
        }

        protected void Fire<TD>(object[] args, Action<TD> call) where TD : Delegate
        {
            foreach (var d in _listeners.ToArray())
            {
                // A listener removed by an earlier one during this dispatch is skipped; StrangeIoC
                // invokes its multicast delegate as it stood, so that listener would still be
                // called this time.
                if (_listeners.Contains(d)) call((TD)d);
            }
            BaseListener?.Invoke(this, args);
        }
    }

    public class Signal : BaseSignal
    {
        public void AddListener(Action callback) => AddDelegate(callback);
        public void RemoveListener(Action callback) => RemoveDelegate(callback);
        public void Dispatch() => Fire<Action>(Array.Empty<object>(), d => d());
    }

    public class Signal<T> : BaseSignal
    {
        public void AddListener(Action<T> callback) => AddDelegate(callback);
        public void RemoveListener(Action<T> callback) => RemoveDelegate(callback);
        public void Dispatch(T t) => Fire<Action<T>>(new object[] { t }, d => d(t));
    }

    public class Signal<T, U> : BaseSignal
    {
        public void AddListener(Action<T, U> callback) => AddDelegate(callback);
        public void RemoveListener(Action<T, U> callback) => RemoveDelegate(callback);
        public void Dispatch(T t, U u) => Fire<Action<T, U>>(new object[] { t, u }, d => d(t, u));
    }

    public class Signal<T, U, V> : BaseSignal
    {
        public void AddListener(Action<T, U, V> callback) => AddDelegate(callback);
        public void RemoveListener(Action<T, U, V> callback) => RemoveDelegate(callback);
        public void Dispatch(T t, U u, V v) => Fire<Action<T, U, V>>(new object[] { t, u, v }, d => d(t, u, v));
    }
}
