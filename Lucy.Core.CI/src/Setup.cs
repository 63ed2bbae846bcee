/*
 * Registers this assembly's creatable types with the MvvmCross container by name: types ending in
 * Service become lazy singletons under their interfaces, and those also starting with Rest are
 * registered again as dynamic.
 */
using MvvmCross.IoC;
using System.Reflection;

namespace Lucy.Core.CI
{
    public static class Setup
    {
        public static void Initialize()
        {
            var assembly = typeof(Setup).GetTypeInfo().Assembly;

            assembly.CreatableTypes()
                    .EndingWith("Service")
                    .AsInterfaces()
                    .RegisterAsLazySingleton();

            assembly.CreatableTypes()
                    .StartingWith("Rest")
                    .EndingWith("Service")
                    .AsInterfaces()
                    .RegisterAsDynamic();
        }
    }
}
