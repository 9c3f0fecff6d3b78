// Stand-in for StrangeIoC's [Inject] attribute, injection binder and injector (outside library, stubs/strange).
using System;
using System.Collections.Generic;
using System.Reflection;

[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
public class InjectAttribute : Attribute
{
}

namespace strange.extensions.injector.api
{
    public interface IInjectionBinding
    {
        object value { get; }
        bool isSingleton { get; }
        IInjectionBinding To<T>();
        IInjectionBinding ToValue(object value);
        IInjectionBinding ToSingleton();
        IInjectionBinding CrossContext();
    }

    public interface IInjector
    {
        object Inject(object target);
    }

    public interface IInjectionBinder
    {
        IInjector injector { get; }
        IInjectionBinding Bind<T>();
        IInjectionBinding Bind(Type key);
        T GetInstance<T>();
        object GetInstance(Type key);
        IInjectionBinding GetBinding(Type key);
        void Unbind<T>();
    }
}

namespace strange.extensions.injector.impl
{
    using strange.extensions.injector.api;

    public class InjectionBinding : IInjectionBinding
    {
        internal object instance;
        internal bool injected;
        internal bool isValue;

        internal InjectionBinding(Type key)
        {
            value = key;
        }

        public object value { get; private set; }
        public bool isSingleton { get; private set; }

        public IInjectionBinding To<T>() { value = typeof(T); isValue = false; instance = null; return this; }
        public IInjectionBinding ToValue(object value)
        {
            this.value = value;
            instance = value;
            isValue = true;
            injected = false;
            return this;
        }
        public IInjectionBinding ToSingleton() { isSingleton = true; return this; }
        /// <summary>
        /// Only returns the binding here; in StrangeIoC it shares the binding with other contexts
        /// through the cross-context binder.
        /// </summary>
        public IInjectionBinding CrossContext() => this;
    }

    public class InjectionBinder : IInjectionBinder, IInjector
    {
        private readonly Dictionary<Type, InjectionBinding> _bindings = new Dictionary<Type, InjectionBinding>();

        public IInjector injector => this;

        public IInjectionBinding Bind<T>() => Bind(typeof(T));
        public IInjectionBinding Bind(Type key)
        {
            var b = new InjectionBinding(key);
            _bindings[key] = b;
            return b;
        }

        public IInjectionBinding GetBinding(Type key) => Find(key);
        private InjectionBinding Find(Type key) => _bindings.TryGetValue(key, out var b) ? b : null;

        public void Unbind<T>() => _bindings.Remove(typeof(T));

        public T GetInstance<T>() => (T)(GetInstance(typeof(T)) ?? default(T));
        public object GetInstance(Type key)
        {
            var b = Find(key);
            // An unbound key gives null here, where StrangeIoC's binder throws an injection
            // exception.
            if (b == null) return null;
            if (b.isValue)
            {
                if (!b.injected && b.instance != null)
                {
                    b.injected = true;
                    Inject(b.instance);
                }
                return b.instance;
            }
            if (b.isSingleton && b.instance != null) return b.instance;
            var o = Activator.CreateInstance((Type)b.value, true);
            if (b.isSingleton) b.instance = o;
            Inject(o);
            return o;
        }

        public object Inject(object target) => Inject(target, null);

        internal object Inject(object target, IDictionary<Type, object> extra)
        {
            if (target == null) return null;
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (var t = target.GetType(); t != null && t != typeof(object); t = t.BaseType)
            {
                foreach (var p in t.GetProperties(flags))
                {
                    if (!p.CanWrite || !p.IsDefined(typeof(InjectAttribute), true)) continue;
                    if (Resolve(p.PropertyType, extra, out var v)) p.SetValue(target, v);
                }
                foreach (var f in t.GetFields(flags))
                {
                    if (!f.IsDefined(typeof(InjectAttribute), true)) continue;
                    if (Resolve(f.FieldType, extra, out var v)) f.SetValue(target, v);
                }
            }
            // No [PostConstruct] methods are called after injection, unlike StrangeIoC's injector.
            return target;
        }

        private bool Resolve(Type type, IDictionary<Type, object> extra, out object value)
        {
            if (extra != null && extra.TryGetValue(type, out value)) return true;
            value = null;
            // An [Inject] member whose type has no binding keeps its value here; StrangeIoC throws
            // instead.
            if (Find(type) == null) return false;
            value = GetInstance(type);
            return true;
        }
    }
}
