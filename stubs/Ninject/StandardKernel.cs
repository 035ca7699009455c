// Stand-in for Ninject (not served here): a kernel with only the binding calls PluginContext.Initialize makes
// and Get<T>() with constructor injection of what is bound.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Ninject
{
    public interface IKernel
    {
        BindingSyntax<T> Bind<T>();
        T Get<T>();
    }

    public sealed class StandardKernel : IKernel
    {
        private readonly Dictionary<Type, Func<object>> _bindings = new Dictionary<Type, Func<object>>();

        public BindingSyntax<T> Bind<T>() => new BindingSyntax<T>(this);

        public T Get<T>() => (T)Get(typeof(T));

        internal void Set(Type service, Func<object> resolve) => _bindings[service] = resolve;

        private object Get(Type service)
        {
            // Any unbound type throws InvalidOperationException here, whereas Ninject resolves
            // unbound concrete classes itself and otherwise throws ActivationException.
            if (!_bindings.TryGetValue(service, out var resolve))
                throw new InvalidOperationException($"No binding for {service}");
            return resolve();
        }

        internal object Create(Type implementation)
        {
            // This stub takes the longest constructor even if its parameters can't be resolved,
            // whereas Ninject scores constructors by the arguments it can supply.
            var constructor = implementation.GetConstructors().OrderByDescending(c => c.GetParameters().Length).First();
            return constructor.Invoke(constructor.GetParameters().Select(p => Get(p.ParameterType)).ToArray());
        }
    }

    public sealed class BindingSyntax<T>
    {
        private readonly StandardKernel _kernel;
        private Type _implementation;

        internal BindingSyntax(StandardKernel kernel) => _kernel = kernel;

        public BindingSyntax<T> To<TImplementation>() where TImplementation : T
        {
            _implementation = typeof(TImplementation);
            _kernel.Set(typeof(T), () => _kernel.Create(_implementation));
            return this;
        }

        public void ToConstant(T value) => _kernel.Set(typeof(T), () => value);

        public void InSingletonScope()
        {
            var instance = new Lazy<object>(() => _kernel.Create(_implementation));
            _kernel.Set(typeof(T), () => instance.Value);
        }
    }
}
