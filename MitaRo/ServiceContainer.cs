using System;
using System.Collections.Generic;

namespace MitaRo
{
    /// <summary>
    /// Each type's factory runs once, on the first Resolve; later calls return that same instance.
    /// </summary>
    public static class ServiceContainer
    {
        static readonly Dictionary<Type, Lazy<object>> services = new Dictionary<Type, Lazy<object>>();

        public static void Register<T>(Func<T> factory)
            => services[typeof(T)] = new Lazy<object>(() => factory());

        public static T Resolve<T>()
            => (T)services[typeof(T)].Value;
    }
}
