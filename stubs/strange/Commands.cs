// Stand-in for StrangeIoC commands, the signal-to-command binder and the context (outside library, stubs/strange).
using System;
using System.Collections.Generic;
using strange.extensions.injector.api;
using strange.extensions.injector.impl;
using strange.extensions.signal.impl;

namespace strange.extensions.command.api
{
    public interface ICommandBinding
    {
        ICommandBinding To<T>();
    }

    public interface ICommandBinder
    {
        ICommandBinding Bind<T>();
        void Unbind<T>();
    }
}

namespace strange.extensions.command.impl
{
    using strange.extensions.command.api;

    public class Command
    {
        public bool retain { get; private set; }
        internal Action<Command> onRelease;

        /// <summary>
        /// Empty here; StrangeIoC's base Execute throws a command exception, so each of its
        /// commands has to override it.
        /// </summary>
        public virtual void Execute()
        {
        }

        public virtual void Retain()
        {
            retain = true;
        }

        public virtual void Release()
        {
            retain = false;
            onRelease?.Invoke(this);
        }
    }

    public class CommandBinding : ICommandBinding
    {
        internal readonly List<Type> commands = new List<Type>();
        internal BaseSignal signal;

        public ICommandBinding To<T>() { commands.Add(typeof(T)); return this; }
    }

    public class SignalCommandBinder : ICommandBinder
    {
        private readonly IInjectionBinder _injectionBinder;
        private readonly Dictionary<Type, CommandBinding> _bindings = new Dictionary<Type, CommandBinding>();
        private readonly HashSet<Command> _retained = new HashSet<Command>();

        public SignalCommandBinder(IInjectionBinder injectionBinder)
        {
            _injectionBinder = injectionBinder;
        }

        public ICommandBinding Bind<T>() => Bind(typeof(T));
        public ICommandBinding Bind(Type signalType)
        {
            Unbind(signalType);
            var existing = _injectionBinder.GetBinding(signalType);
            if (existing == null || !(existing.isSingleton || existing.value is BaseSignal))
                _injectionBinder.Bind(signalType).ToSingleton();
            var binding = new CommandBinding { signal = (BaseSignal)_injectionBinder.GetInstance(signalType) };
            binding.signal.BaseListener += OnDispatch;
            _bindings[signalType] = binding;
            return binding;
        }

        public void Unbind<T>() => Unbind(typeof(T));
        public void Unbind(Type signalType)
        {
            if (_bindings.TryGetValue(signalType, out var b))
            {
                b.signal.BaseListener -= OnDispatch;
                _bindings.Remove(signalType);
            }
        }

        private void OnDispatch(BaseSignal signal, object[] args)
        {
            if (!_bindings.TryGetValue(signal.GetType(), out var binding) || binding.signal != signal) return;
            var values = new Dictionary<Type, object>();
            var types = ValueTypes(signal.GetType());
            for (int i = 0; i < args.Length && i < types.Length; i++) values[types[i]] = args[i];
            foreach (var type in binding.commands.ToArray())
            {
                var cmd = (Command)Activator.CreateInstance(type, true);
                ((InjectionBinder)_injectionBinder).Inject(cmd, values);
                cmd.onRelease = c => _retained.Remove(c);
                cmd.Execute();
                if (cmd.retain) _retained.Add(cmd);
            }
        }

        private static Type[] ValueTypes(Type t)
        {
            for (; t != null; t = t.BaseType)
                if (t.IsGenericType && t.Namespace == typeof(BaseSignal).Namespace) return t.GetGenericArguments();
            return Type.EmptyTypes;
        }
    }
}

namespace strange.extensions.context.impl
{
    using strange.extensions.command.api;
    using strange.extensions.command.impl;

    public class Context
    {
        public static Context firstContext;
        public IInjectionBinder injectionBinder { get; set; }
        public ICommandBinder commandBinder { get; set; }

        public Context()
        {
            injectionBinder = new InjectionBinder();
            commandBinder = new SignalCommandBinder(injectionBinder);
            injectionBinder.Bind<IInjectionBinder>().ToValue(injectionBinder);
            injectionBinder.Bind<ICommandBinder>().ToValue(commandBinder);
            if (firstContext == null) firstContext = this;
        }
    }
}
