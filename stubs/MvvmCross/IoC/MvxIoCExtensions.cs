// Stand-in for MvvmCross (not served by NuGet here): registration helpers and the assembly scan (CreatableTypes ... RegisterAs...).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using MvvmCross.Base;

namespace MvvmCross.IoC
{
    public static class MvxIoCContainerExtensions
    {
        /// <summary>Lazy singleton: TType is built through the container on the first Resolve of TInterface.</summary>
        public static void LazyConstructAndRegisterSingleton<TInterface, TType>(this IMvxIoCProvider ioc)
            where TInterface : class
            where TType : class, TInterface
        {
            ioc.RegisterSingleton<TInterface>(() => ioc.IoCConstruct<TType>());
        }

        /// <summary>Lazy singleton: the constructor runs on the first Resolve of TInterface.</summary>
        public static void LazyConstructAndRegisterSingleton<TInterface>(this IMvxIoCProvider ioc, Func<TInterface> constructor)
            where TInterface : class
        {
            ioc.RegisterSingleton(constructor);
        }
    }

    /// <summary>An implementation type and the service types it is registered under.</summary>
    public class ServiceTypeAndImplementationTypePair
    {
        public ServiceTypeAndImplementationTypePair(List<Type> serviceTypes, Type implementationType)
        {
            ServiceTypes = serviceTypes;
            ImplementationType = implementationType;
        }

        public List<Type> ServiceTypes { get; }

        public Type ImplementationType { get; }
    }

    /// <summary>The assembly scan: assembly.CreatableTypes().EndingWith("Service").AsInterfaces().RegisterAsLazySingleton().</summary>
    public static class MvxTypeExtensions
    {
        /// <summary>Types of the assembly that are not abstract and have a public instance constructor.</summary>
        public static IEnumerable<Type> CreatableTypes(this Assembly assembly)
        {
            // GetTypes throws here when a type of the assembly fails to load; MvvmCross catches
            // that and yields no types instead.
            return assembly.GetTypes().Where(MvxReflection.IsCreatable);
        }

        public static IEnumerable<Type> EndingWith(this IEnumerable<Type> types, string endingWith)
        {
            return types.Where(type => type.Name.EndsWith(endingWith, StringComparison.Ordinal));
        }

        public static IEnumerable<Type> StartingWith(this IEnumerable<Type> types, string startingWith)
        {
            return types.Where(type => type.Name.StartsWith(startingWith, StringComparison.Ordinal));
        }

        /// <summary>Pairs each type with all the interfaces it implements.</summary>
        public static IEnumerable<ServiceTypeAndImplementationTypePair> AsInterfaces(this IEnumerable<Type> types)
        {
            return types.Select(type => new ServiceTypeAndImplementationTypePair(type.GetInterfaces().ToList(), type));
        }

        /// <summary>One lazy instance per implementation type, shared by all of its service types.</summary>
        public static void RegisterAsLazySingleton(this IEnumerable<ServiceTypeAndImplementationTypePair> pairs)
        {
            var ioc = Mvx.IoCProvider;
            foreach (var pair in pairs)
            {
                var implementationType = pair.ImplementationType;
                var shared = new MvxLazySingleton(() => ioc.IoCConstruct(implementationType));
                foreach (var serviceType in pair.ServiceTypes)
                {
                    ioc.RegisterSingleton(serviceType, shared.GetInstance);
                }
            }
        }

        /// <summary>A new instance of the implementation type on every Resolve.</summary>
        public static void RegisterAsDynamic(this IEnumerable<ServiceTypeAndImplementationTypePair> pairs)
        {
            var ioc = Mvx.IoCProvider;
            foreach (var pair in pairs)
            {
                foreach (var serviceType in pair.ServiceTypes)
                {
                    ioc.RegisterType(serviceType, pair.ImplementationType);
                }
            }
        }
    }
}
