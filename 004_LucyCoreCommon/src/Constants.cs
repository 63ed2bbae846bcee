using System.Reflection;

using MvvmCross.IoC;

namespace Lucy.Core.Common
{
    public class Constants
    {
        public const string LucyHost = "https://api-host.example";
    }

    public static class Setup
    {
        public static void Initialize()
        {
            var coreAssembly = typeof(Setup).GetTypeInfo().Assembly;

            coreAssembly.CreatableTypes().EndingWith("Service").AsInterfaces().RegisterAsLazySingleton();
            coreAssembly.CreatableTypes().StartingWith("Rest").EndingWith("Service").AsInterfaces().RegisterAsDynamic();
        }
    }
}
