/*
 * Sets up the MvvmCross container and then starts the app's core services. Initialize only
 * registers types: first the convention scans, then the explicit singletons, then the custom start
 * object. Startup then resolves and initializes the security manager and notes sync. It also
 * writes app and device details to the log, configures the image cache, and hands over to the base
 * startup.
 */
using Braritra.Shared.Logging;
using FFImageLoading;
using FFImageLoading.Config;
using Lucy.Core.CI;
using Lucy.Core.Common;
using Lucy.Core.Common.Security;
using Lucy.Core.Common.Services;
using Lucy.Core.Common.Services.LanguagePicker;
using Lucy.Core.Common.Services.Misc;
using Lucy.Core.Common.Services.Notifications;
using Lucy.Core.Common.Services.Storage;
using Lucy.Core.Common.Services.Network;
using Lucy.Core.Services;
using Lucy.Core.Services.Misc;
using Lucy.Core.Services.Sync;
using Lucy.Core.ViewModels;
using Lucy.Core.ViewModels.Home.IntroCards;
using Lucy.Core.ViewModels.ToDo;
using MvvmCross;
using MvvmCross.IoC;
using MvvmCross.ViewModels;
using MvvmCross.Base;
using System;
using System.Threading.Tasks;
using Braritra.Shared.AppState;
using Lucy.Core.Services.Troubleshoot;
using Xamarin.Essentials;

namespace Lucy.Core
{
    public class App
        : MvxApplication
    {
        public override void Initialize()
        {
            // Register current App layer
            Common.Setup.Initialize();
            CI.Setup.Initialize();

            // Register type and interfaces of all *Services* as LazySingletonz
            CreatableTypes()
                .EndingWith("Service")
                .AsInterfaces()
                .RegisterAsLazySingleton();

            // Types named Rest...Service also end in Service, so the scan above already made them
            // lazy singletons. This later registration replaces that one, and each resolve of
            // their interfaces builds a new instance.
            CreatableTypes()
                .StartingWith("Rest")
                .EndingWith("Service")
                .AsInterfaces()
                .RegisterAsDynamic();

            // Services
            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<ISecurityManager, SecurityManager>();
            // Resolves to the same ISecurityManager instance, so both interfaces share one object
            // and its state.
            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<ISecurityContext>(() => Mvx.IoCProvider.Resolve<ISecurityManager>());
            // These explicit registrations come after the convention scans, so for any interface
            // registered both ways, the binding made here wins.
            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<ILocalSettings, LocalSettings>();
            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<LucyContext, LucyContext>();
            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IGatekeeper, Services.Gatekeeper.Gatekeeper>();
            Mvx.IoCProvider.RegisterType<ToDoHandler, ToDoHandler>();
            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IViewTracker, ViewTracker>();
            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IAppStateService, AppStateService>();
            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<INotificationSubscriber, NotificationSubscriber>();

            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<ILearnMoreService, LearnMoreService>();
            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IntroCardsHandler, IntroCardsHandler>();
            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<ITroubleshootNavigationService, TroubleshootNavigationService>();
            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<ILanguagePickerService, LanguagePickerService>();
            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<INetworkConnectivityService, NetworkConnectivityService>();

            // AppStart
            RegisterCustomAppStart<LucyAppStart>();
        }

        /// <summary>
        /// Runs once the registrations made in Initialize exist. Security manager setup comes
        /// before notes sync, and both run before base.Startup continues the app start.
        /// </summary>
        public override Task Startup()
        {
            // security manager
            Mvx.IoCProvider.Resolve<ISecurityManager>().Initialize();

            // notes synchronizing  
            Mvx.IoCProvider.Resolve<ISyncNotesService>().Initialize();

            //logging

            var logger = Mvx.IoCProvider.Resolve<ILogService>();
            // Logs one line for the app identity and one for the device, then the log directory,
            // so each log records which build and hardware produced it.
            logger.Info($"{AppInfo.Name} {AppInfo.VersionString} ({AppInfo.BuildString}) ({AppInfo.PackageName})");
            logger.Info($"{DeviceInfo.Manufacturer} {DeviceInfo.Model} ({DeviceInfo.Platform} {DeviceInfo.VersionString}) {DeviceInfo.DeviceType} {DeviceInfo.Idiom}");
            logger.Info("Log file dir: " + LogHelper.LogFileDirectory);

            // init FFImageLoading cache
            ImageService.Instance.Initialize(new Configuration()
            {
                DiskCacheDuration = TimeSpan.FromDays(7)
            });

            // Returned last, so the image cache is already configured with its seven-day disk
            // cache lifetime when the base startup proceeds.
            return base.Startup();
        }
    }
}
