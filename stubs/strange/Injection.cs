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
        object key { get; }
        object name { get; }
        object value { get; }
        bool isSingleton { get; }
        IInjectionBinding To<T>();
        IInjectionBinding To(Type type);
        IInjectionBinding To(object value);
        IInjectionBinding ToValue(object value);
        IInjectionBinding ToSingleton();
        IInjectionBinding ToName(object name);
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
        T GetInstance<T>(object name);
        object GetInstance(Type key);
        object GetInstance(Type key, object name);
        IInjectionBinding GetBinding<T>();
        IInjectionBinding GetBinding(Type key);
        void Unbind<T>();
        void Unbind(Type key);
    }
}

namespace strange.extensions.injector.impl
{
    using strange.extensions.injector.api;

    public class InjectionBinding : IInjectionBinding
    {
        private readonly InjectionBinder _binder;
        internal object instance;
        internal bool injected;
        internal bool isValue;

        internal InjectionBinding(InjectionBinder binder, Type key)
        {
            _binder = binder;
            this.key = key;
            value = key;
        }

        public object key { get; }
        public object name { get; private set; }
        public object value { get; private set; }
        public bool isSingleton { get; private set; }

        public IInjectionBinding To<T>() => To(typeof(T));
        public IInjectionBinding To(Type type) { value = type; isValue = false; instance = null; return this; }
        public IInjectionBinding To(object value) => value is Type t ? To(t) : ToValue(value);
        public IInjectionBinding ToValue(object value)
        {
            this.value = value;
            instance = value;
            isValue = true;
            injected = false;
            return this;
        }
        public IInjectionBinding ToSingleton() { isSingleton = true; return this; }
        public IInjectionBinding ToName(object name)
        {
            _binder.Rekey(this, this.name, name);
            this.name = name;
            return this;
        }
        public IInjectionBinding CrossContext() => this;
    }

    public class InjectionBinder : IInjectionBinder, IInjector
    {
        private readonly Dictionary<(Type, object), InjectionBinding> _bindings = new Dictionary<(Type, object), InjectionBinding>();

        public IInjector injector => this;

        public IInjectionBinding Bind<T>() => Bind(typeof(T));
        public IInjectionBinding Bind(Type key)
        {
            var b = new InjectionBinding(this, key);
            _bindings[(key, null)] = b;
            return b;
        }

        internal void Rekey(InjectionBinding b, object oldName, object newName)
        {
            var k = ((Type)b.key, oldName);
            if (_bindings.TryGetValue(k, out var cur) && cur == b) _bindings.Remove(k);
            _bindings[((Type)b.key, newName)] = b;
        }

        public IInjectionBinding GetBinding<T>() => GetBinding(typeof(T));
        public IInjectionBinding GetBinding(Type key) => Find(key, null);
        private InjectionBinding Find(Type key, object name) => _bindings.TryGetValue((key, name), out var b) ? b : null;

        public void Unbind<T>() => Unbind(typeof(T));
        public void Unbind(Type key) => _bindings.Remove((key, null));

        public T GetInstance<T>() => (T)(GetInstance(typeof(T), null) ?? default(T));
        public T GetInstance<T>(object name) => (T)(GetInstance(typeof(T), name) ?? default(T));
        public object GetInstance(Type key) => GetInstance(key, null);
        public object GetInstance(Type key, object name)
        {
            var b = Find(key, name);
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
            return target;
        }

        private bool Resolve(Type type, IDictionary<Type, object> extra, out object value)
        {
            if (extra != null && extra.TryGetValue(type, out value)) return true;
            value = null;
            if (Find(type, null) == null) return false;
            value = GetInstance(type, null);
            return true;
        }
    }
}
