// Stand-in for MvvmCross (not served by NuGet here): reflection helpers shared by the IoC container and the assembly scan.
using System;
using System.Linq;
using System.Reflection;

namespace MvvmCross.Base
{
    internal static class MvxReflection
    {
        public static bool IsCreatable(Type type)
        {
            return !type.IsAbstract && type.GetConstructors(BindingFlags.Public | BindingFlags.Instance).Length > 0;
        }

        /// <summary>The public constructor with the fewest parameters, or null if the type cannot be built.</summary>
        public static ConstructorInfo FindInjectionConstructor(Type type)
        {
            if (type.IsAbstract || type.IsInterface || type.ContainsGenericParameters)
            {
                return null;
            }

            return type.GetConstructors(BindingFlags.Public | BindingFlags.Instance)
                .OrderBy(constructor => constructor.GetParameters().Length)
                .FirstOrDefault();
        }
    }
}
