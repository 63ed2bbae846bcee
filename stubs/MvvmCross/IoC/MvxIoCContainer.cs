// Stand-in for MvvmCross (not served by NuGet here): IoC container with constructor injection, lazy singletons and dynamic registrations.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using MvvmCross.Base;
using MvvmCross.IoC;

namespace MvvmCross
{
    /// <summary>Static access to the current container (the one created by the last <see cref="MvxIoCContainer.Initialize"/>).</summary>
    public static class Mvx
    {
        private static volatile IMvxIoCProvider _ioCProvider;

        public static IMvxIoCProvider IoCProvider
        {
            get
            {
                return _ioCProvider
                    ?? throw new InvalidOperationException("No IoC container: call MvxIoCContainer.Initialize() first.");
            }
        }

        internal static void SetIoCProvider(IMvxIoCProvider provider)
        {
            _ioCProvider = provider;
        }
    }
}

namespace MvvmCross.IoC
{
    public interface IMvxIoCProvider
    {
        /// <summary>Returns the registered instance; throws <see cref="MvxIoCResolveException"/> when nothing is registered.</summary>
        T Resolve<T>() where T : class;

        /// <summary>Builds a new T through its public constructor with the fewest parameters, resolving each parameter.</summary>
        T IoCConstruct<T>() where T : class;

        object IoCConstruct(Type type);

        /// <summary>Dynamic registration: every Resolve builds a new TTo.</summary>
        void RegisterType<TFrom, TTo>()
            where TFrom : class
            where TTo : class, TFrom;

        void RegisterType(Type tFrom, Type tTo);

        /// <summary>Registers an existing instance.</summary>
        void RegisterSingleton<TInterface>(TInterface theObject) where TInterface : class;

        /// <summary>Lazy singleton: the constructor runs on the first Resolve, once (a failure is not cached).</summary>
        void RegisterSingleton<TInterface>(Func<TInterface> theConstructor) where TInterface : class;

        void RegisterSingleton(Type tInterface, Func<object> theConstructor);
    }

    public class MvxIoCResolveException : Exception
    {
        public MvxIoCResolveException(string message)
            : base(message)
        {
        }

        public MvxIoCResolveException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }

    /// <summary>
    /// The container. A registration for a type replaces any earlier one for that type.
    /// </summary>
    public sealed class MvxIoCContainer : IMvxIoCProvider
    {
        // Types whose constructor is running on this thread: a second entry means a circular dependency.
        [ThreadStatic]
        private static HashSet<Type> _typesUnderConstruction;

        private readonly object _lock = new object();
        private readonly Dictionary<Type, Func<object>> _resolvers = new Dictionary<Type, Func<object>>();

        private MvxIoCContainer()
        {
        }

        /// <summary>Creates a fresh, empty container and makes it <see cref="Mvx.IoCProvider"/>.</summary>
        public static IMvxIoCProvider Initialize()
        {
            var container = new MvxIoCContainer();
            Mvx.SetIoCProvider(container);
            return container;
        }

        public T Resolve<T>() where T : class
        {
            if (!TryResolve(typeof(T), out var resolved))
            {
                throw new MvxIoCResolveException($"Failed to resolve type {typeof(T).FullName}: nothing is registered for it.");
            }

            return (T)resolved;
        }

        public T IoCConstruct<T>() where T : class
        {
            return (T)IoCConstruct(typeof(T));
        }

        public object IoCConstruct(Type type)
        {
            if (type == null)
            {
                throw new ArgumentNullException(nameof(type));
            }

            var constructor = MvxReflection.FindInjectionConstructor(type)
                ?? throw new MvxIoCResolveException($"Failed to construct {type.FullName}: it has no public constructor or is abstract.");

            var underConstruction = _typesUnderConstruction ??= new HashSet<Type>();
            if (!underConstruction.Add(type))
            {
                throw new MvxIoCResolveException($"Failed to construct {type.FullName}: circular dependency.");
            }

            try
            {
                var arguments = constructor.GetParameters()
                    .Select(parameter => ResolveParameter(type, parameter))
                    .ToArray();

                try
                {
                    return constructor.Invoke(BindingFlags.DoNotWrapExceptions, null, arguments, null);
                }
                catch (Exception exception)
                {
                    throw new MvxIoCResolveException($"Failed to construct {type.FullName}: {exception.Message}", exception);
                }
            }
            finally
            {
                underConstruction.Remove(type);
            }
        }

        public void RegisterType<TFrom, TTo>()
            where TFrom : class
            where TTo : class, TFrom
        {
            RegisterType(typeof(TFrom), typeof(TTo));
        }

        public void RegisterType(Type tFrom, Type tTo)
        {
            if (tTo == null)
            {
                throw new ArgumentNullException(nameof(tTo));
            }

            SetResolver(tFrom, () => IoCConstruct(tTo));
        }

        public void RegisterSingleton<TInterface>(TInterface theObject) where TInterface : class
        {
            if (theObject == null)
            {
                throw new ArgumentNullException(nameof(theObject));
            }

            SetResolver(typeof(TInterface), () => theObject);
        }

        public void RegisterSingleton<TInterface>(Func<TInterface> theConstructor) where TInterface : class
        {
            if (theConstructor == null)
            {
                throw new ArgumentNullException(nameof(theConstructor));
            }

            RegisterSingleton(typeof(TInterface), () => theConstructor());
        }

        public void RegisterSingleton(Type tInterface, Func<object> theConstructor)
        {
            var singleton = new MvxLazySingleton(theConstructor);
            SetResolver(tInterface, singleton.GetInstance);
        }

        private void SetResolver(Type type, Func<object> resolver)
        {
            if (type == null)
            {
                throw new ArgumentNullException(nameof(type));
            }

            lock (_lock)
            {
                _resolvers[type] = resolver;
            }
        }

        private bool TryResolve(Type type, out object resolved)
        {
            Func<object> resolver;
            lock (_lock)
            {
                _resolvers.TryGetValue(type, out resolver);
            }

            // The resolver runs outside the container lock: it may construct and resolve further types.
            resolved = resolver?.Invoke();
            return resolver != null;
        }

        private object ResolveParameter(Type constructedType, ParameterInfo parameter)
        {
            if (TryResolve(parameter.ParameterType, out var resolved))
            {
                return resolved;
            }

            if (parameter.IsOptional)
            {
                return Type.Missing;
            }

            throw new MvxIoCResolveException(
                $"Failed to construct {constructedType.FullName}: nothing is registered for parameter '{parameter.Name}' of type {parameter.ParameterType.FullName}.");
        }
    }

    /// <summary>
    /// Builds its instance on the first call, under a lock. A failed construction is not cached: the next call tries again.
    /// </summary>
    internal sealed class MvxLazySingleton
    {
        private readonly object _lock = new object();
        private readonly Func<object> _constructor;
        private object _instance;
        private bool _created;
        private bool _constructing;

        public MvxLazySingleton(Func<object> constructor)
        {
            _constructor = constructor ?? throw new ArgumentNullException(nameof(constructor));
        }

        public object GetInstance()
        {
            lock (_lock)
            {
                if (!_created)
                {
                    // The lock is re-entrant: coming back here while constructing means a cycle on this thread.
                    if (_constructing)
                    {
                        throw new MvxIoCResolveException("Failed to build a singleton: circular dependency.");
                    }

                    _constructing = true;
                    try
                    {
                        _instance = _constructor();
                        _created = true;
                    }
                    finally
                    {
                        _constructing = false;
                    }
                }

                return _instance;
            }
        }
    }
}
