using System;
using System.Reflection;

using MvvmCross.IoC;

namespace Lucy.Core.Common
{
    public class Constants
    {
        public const string LucyHost = "https://api-host.example";

        /// <summary>
        /// The address of the Lucy service when the environment variable LUCY_API_URL names one, else null.
        /// </summary>
        public static readonly string LucyApiUrl = Environment.GetEnvironmentVariable("LUCY_API_URL");
    }

    public static class Setup
    {
        public static void Initialize()
        {
            var coreAssembly = typeof(Setup).GetTypeInfo().Assembly;

            // Every creatable type named ...Service is registered against its interfaces as a lazy
            // singleton.
            coreAssembly.CreatableTypes().EndingWith("Service").AsInterfaces().RegisterAsLazySingleton();
            // Runs after the singleton pass, so Rest...Service types end up dynamic, with a new
            // instance per resolve.
            coreAssembly.CreatableTypes().StartingWith("Rest").EndingWith("Service").AsInterfaces().RegisterAsDynamic();
        }
    }
}
