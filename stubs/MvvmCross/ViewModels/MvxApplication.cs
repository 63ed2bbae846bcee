// Stand-in for MvvmCross (not served by NuGet here): the application (registrations, startup) and the app start.
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using MvvmCross.IoC;
using MvvmCross.Navigation;

namespace MvvmCross.ViewModels
{
    public interface IMvxApplication
    {
        /// <summary>Registers the app's services in Mvx.IoCProvider.</summary>
        void Initialize();

        /// <summary>Runs once, from the app start, before the first view model.</summary>
        Task Startup();
    }

    public abstract class MvxApplication : IMvxApplication
    {
        public virtual void Initialize()
        {
        }

        public virtual Task Startup()
        {
            return Task.CompletedTask;
        }

        protected IEnumerable<Type> CreatableTypes()
        {
            return GetType().Assembly.CreatableTypes();
        }

        /// <summary>Builds TMvxAppStart now and registers it as the IMvxAppStart singleton.</summary>
        protected void RegisterCustomAppStart<TMvxAppStart>()
            where TMvxAppStart : class, IMvxAppStart
        {
            var ioc = Mvx.IoCProvider;
            ioc.RegisterSingleton<IMvxAppStart>(ioc.IoCConstruct<TMvxAppStart>());
        }
    }

    public interface IMvxAppStart
    {
        /// <summary>Awaits IMvxApplication.Startup, then navigates to the first view model. Only the first call does anything.</summary>
        Task StartAsync(object hint = null);
    }

    public abstract class MvxAppStart : IMvxAppStart
    {
        private readonly IMvxApplication _application;
        private int _started;

        protected readonly IMvxNavigationService NavigationService;

        protected MvxAppStart(IMvxApplication application, IMvxNavigationService navigationService)
        {
            _application = application ?? throw new ArgumentNullException(nameof(application));
            NavigationService = navigationService ?? throw new ArgumentNullException(nameof(navigationService));
        }

        public async Task StartAsync(object hint = null)
        {
            if (Interlocked.Exchange(ref _started, 1) == 1)
            {
                return;
            }

            await _application.Startup();
            await NavigateToFirstViewModel(hint);
        }

        protected abstract Task NavigateToFirstViewModel(object hint = null);
    }
}
