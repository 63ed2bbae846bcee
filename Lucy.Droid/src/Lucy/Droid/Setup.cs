/*
 * Configures how the MvvmCross Android app starts. It chooses which loaded assemblies hold view
 * models and sends logging through Serilog to the Android log and a daily rolling file. It builds
 * the view presenter with its hint handlers, adds custom binding targets and a value converter,
 * registers platform services in the IoC container, and adds explicit view-model-to-view pairs.
 * The framework calls each override itself: first-chance registrations run before the core app
 * initializes, last-chance ones after it. Services are registered lazily, except localization,
 * which is resolved and loaded at the end of the first-chance step.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Android.Widget;
using Braritra.Shared.AppState;
using Braritra.Shared.Logging;
using Braritra.Shared.Notifications;
using Braritra.Shared.Rest.Services;
using Lucy.Core;
using Lucy.Core.CI.Models;
using Lucy.Core.CI.ViewModels;
using Lucy.Core.CI.ViewModels.Help;
using Lucy.Core.CI.ViewModels.History;
using Lucy.Core.CI.ViewModels.Insights;
using Lucy.Core.CI.ViewModels.ProductsSelection;
using Lucy.Core.CI.ViewModels.Transmitter;
using Lucy.Core.CI.ViewModels.Transmitter.TestConnectivity;
using Lucy.Core.CI.ViewModels.UntrackedChanges;
using Lucy.Core.Common.Models.Presentation;
using Lucy.Core.Common.Services.Contacts;
using Lucy.Core.Common.Services.Dialogs;
using Lucy.Core.Common.Services.Localization;
using Lucy.Core.Common.Services.Misc;
using Lucy.Core.Common.Services.Notifications;
using Lucy.Core.Common.ViewModels;
using Lucy.Core.Common.ViewModels.Help;
using Lucy.Core.Common.ViewModels.SignIn;
using Lucy.Core.Services.Cache;
using Lucy.Core.Services.Misc;
using Lucy.Core.ViewModels.Add;
using Lucy.Core.ViewModels.CareAdvice;
using Lucy.Core.ViewModels.Family;
using Lucy.Core.ViewModels.FamilySetup;
using Lucy.Core.ViewModels.Help;
using Lucy.Core.ViewModels.Help.PharmacyLocator;
using Lucy.Core.ViewModels.Help.QandA;
using Lucy.Core.ViewModels.Help.Troubleshoot;
using Lucy.Core.ViewModels.Home;
using Lucy.Core.ViewModels.LovedOne;
using Lucy.Core.ViewModels.Menu;
using Lucy.Core.ViewModels.Menu.MyAccount;
using Lucy.Core.ViewModels.NewAccount;
using Lucy.Core.ViewModels.Notebook;
using Lucy.Core.ViewModels.Onboarding;
using Lucy.Core.ViewModels.QuickGuide;
using Lucy.Core.ViewModels.Reminders;
using Lucy.Core.ViewModels.ResetPassword;
using Lucy.Core.ViewModels.SignIn;
using Lucy.Core.ViewModels.Survey;
using Lucy.Core.ViewModels.ToDo;
using Lucy.Droid.Bindings;
using Lucy.Droid.CI.Services;
using Lucy.Droid.CI.Views.Add;
using Lucy.Droid.CI.Views.Custom;
using Lucy.Droid.CI.Views.Help;
using Lucy.Droid.CI.Views.History;
using Lucy.Droid.CI.Views.Insights;
using Lucy.Droid.CI.Views.Menu;
using Lucy.Droid.CI.Views.Menu.ProductsSelection;
using Lucy.Droid.CI.Views.Transmitter.HardwareConnection;
using Lucy.Droid.CI.Views.Transmitter.RegisterTransmitter;
using Lucy.Droid.CI.Views.Transmitter.SelectProduct;
using Lucy.Droid.CI.Views.Transmitter.TestConnectivity;
using Lucy.Droid.Common.Bindings;
using Lucy.Droid.Common.Converters;
using Lucy.Droid.Common.Services;
using Lucy.Droid.Common.Views.Custom;
using Lucy.Droid.Services;
using Lucy.Droid.Views.Add;
using Lucy.Droid.Views.CareAdvice;
using Lucy.Droid.Views.FamilySetup;
using Lucy.Droid.Views.Help;
using Lucy.Droid.Views.Help.PharmacyLocator;
using Lucy.Droid.Views.Home;
using Lucy.Droid.Views.LovedOne;
using Lucy.Droid.Views.Menu;
using Lucy.Droid.Views.Menu.Family;
using Lucy.Droid.Views.Menu.MyAccount;
using Lucy.Droid.Views.Menu.Reminders;
using Lucy.Droid.Views.NewAccount;
using Lucy.Droid.Views.Notebook;
using Lucy.Droid.Views.Onboarding;
using Lucy.Droid.Views.QuickGuide;
using Lucy.Droid.Views.ResetPassword;
using Lucy.Droid.Views.SignIn;
using Lucy.Droid.Views.Survey;
using Lucy.Droid.Views.Todo;
using MvvmCross;
using MvvmCross.Binding.Bindings.Target.Construction;
using MvvmCross.Converters;
using MvvmCross.Droid.Support.V7.AppCompat;
using MvvmCross.Logging;
using MvvmCross.Platforms.Android.Presenters;
using MvvmCross.Presenters.Hints;
using MvvmCross.Views;
using Serilog;

namespace Lucy.Droid
{
    /// <summary>
    /// Each member overrides a hook of the AppCompat setup base, which is parameterised by App, the
    /// application type the framework creates. None of these is meant to be called from app code,
    /// and the base decides when each one runs.
    /// </summary>
    public class Setup : MvxAppCompatSetup<App>
    {
        /// <summary>
        /// Only assemblies already loaded into the current domain at the time of the call are
        /// scanned. The match is a substring test, so any full name containing "Lucy.Core" counts.
        /// An assembly that holds view models but is not loaded yet, or whose name lacks that text,
        /// is not searched.
        /// </summary>
        public override IEnumerable<Assembly> GetViewModelAssemblies()
        {
            return AppDomain.CurrentDomain.GetAssemblies().Where(x => x.FullName.Contains("Lucy.Core"));
        }

        /// <summary>
        /// Tells the framework to route its own logging through Serilog. This relies on
        /// CreateLogProvider below having configured the global Serilog logger that the provider
        /// writes to.
        /// </summary>
        public override MvxLogProviderType GetDefaultLogProviderType()
        {
            return MvxLogProviderType.Serilog;
        }

        /// <summary>
        /// Builds the process-wide Serilog logger before calling the base, so the provider the base
        /// creates already has these sinks when the framework first logs. The Information minimum
        /// level drops Debug and Verbose events for both sinks. The logcat sink has no timestamp.
        /// Both templates print the level as three capitals, such as INF, and {Message:lj} writes
        /// string values without quotes and other structured values as JSON.
        /// </summary>
        protected override IMvxLogProvider CreateLogProvider()
        {
            // The file sink starts a new file each day, each capped at 1024 * 1024 * 1024 =
            // 1,073,741,824 bytes. At most 31 files are kept, so the oldest is deleted when a 32nd
            // appears, which bounds disk use near 31 GB. rollOnFileSizeLimit is not set, so once a
            // day's file reaches the cap, further events that day are not written to it. With
            // daily rolling, Serilog adds the date to the name taken from
            // LogHelper.GetLogFilePath.
            Serilog.Log.Logger = new LoggerConfiguration()
                .MinimumLevel.Information()
                .WriteTo.AndroidLog(
                    outputTemplate: "[{Level:u3}] {Message:lj}{NewLine}{Exception}")
                .WriteTo.File(
                    LogHelper.GetLogFilePath(),
                    outputTemplate: "{Timestamp:yyyy-MM-dd HH:mm:ss.fff zzz} [{Level:u3}] {Message:lj}{NewLine}{Exception}",
                    // 1 GB
                    fileSizeLimitBytes: 1024 * 1024 * 1024,
                    rollingInterval: RollingInterval.Day,
                    retainedFileCountLimit: 31)
                .CreateLogger();

            // The base uses GetDefaultLogProviderType, Serilog here, to build the provider that
            // the framework's own log calls go through.
            return base.CreateLogProvider();
        }

        /// <summary>
        /// Builds the presenter from the Android view assemblies and wires three hints to it: pop,
        /// pop to root, and ExitPresentationHint. Each lambda captures the presenter variable and
        /// forwards to the Handle overload for that hint type. A ChangePresentation call with one
        /// of these hints therefore reaches the presenter; other hint types get no handler from
        /// here.
        /// </summary>
        protected override IMvxAndroidViewPresenter CreateViewPresenter()
        {
            var presenter = new AndroidPresenter(AndroidViewAssemblies);
            presenter.AddPresentationHintHandler<MvxPopPresentationHint>(hint => presenter.Handle(hint));
            presenter.AddPresentationHintHandler<MvxPopToRootPresentationHint>(hint => presenter.Handle(hint));
            presenter.AddPresentationHintHandler<ExitPresentationHint>(hint => presenter.Handle(hint));

            // Registered as a singleton so that code resolving IMvxAndroidViewPresenter gets this
            // same instance, hint handlers included.
            Mvx.IoCProvider.RegisterSingleton<IMvxAndroidViewPresenter>(presenter);
            return presenter;
        }

        /// <summary>
        /// The base call comes first so the framework's default target bindings exist before the
        /// entries below are added. Each registration maps a view type plus the property name used
        /// in a binding expression to a target binding class. Its lambda runs once for each bound
        /// view to create that binding.
        /// </summary>
        protected override void FillTargetFactories(IMvxTargetBindingFactoryRegistry registry)
        {
            base.FillTargetFactories(registry);

            // InputErrorView gets its own set of bindable names, from ErrorMessage through the
            // action button ones, and each name is handled by a dedicated target binding class
            // given the view instance.
            registry.RegisterCustomBindingFactory<InputErrorView>(
                "ErrorMessage",
                view => new InputErrorViewErrorMessageTargetBinding(view));

            registry.RegisterCustomBindingFactory<InputErrorView>(
                "Hint",
                view => new InputErrorViewHintTargetBinding(view));

            registry.RegisterCustomBindingFactory<InputErrorView>(
                "Label",
                view => new InputErrorViewLabelTargetBinding(view));

            registry.RegisterCustomBindingFactory<InputErrorView>(
                "Enabled",
                view => new InputErrorViewEnabledTargetBinding(view));

            registry.RegisterCustomBindingFactory<InputErrorView>(
                "Text",
                view => new InputErrorViewTextTargetBinding(view));

            registry.RegisterCustomBindingFactory<InputErrorView>(
                "ActionButtonCommand",
                view => new InputErrorViewButtonCommand(view));

            registry.RegisterCustomBindingFactory<InputErrorView>(
                "ActionButtonText",
                view => new InputErrorViewButtonTextTargetBinding(view));

            registry.RegisterCustomBindingFactory<InputErrorView>(
                "ActionButtonText",
                view => new InputErrorViewButtonTextTargetBinding(view));


            // Registered on the base Android.Views.View type. The registry looks up factories
            // along a view's type hierarchy, so BackgroundDrawableId, and ViewEnabled below, can
            // be bound on any view subclass.
            registry.RegisterCustomBindingFactory<Android.Views.View>(
                "BackgroundDrawableId",
                view => new ViewBackgroundDrawableIdTargetBinding(view));

            registry.RegisterCustomBindingFactory<LucyTabView>(
                "MenuItems",
                view => new MenuItemsBinding(view));

            registry.RegisterCustomBindingFactory<ImageView>(
                "ImageTag",
                view => new ImageViewTagBinding(view));

            // Hint here is keyed to EditText and is separate from the InputErrorView Hint above.
            // Which one a binding uses depends on the type of the bound view.
            registry.RegisterCustomBindingFactory<EditText>(
                "Hint",
                view => new EditTextHintTargetBinding(view));

            registry.RegisterCustomBindingFactory<TextView>(
                "CheckboxSelectedText",
                view => new CheckboxSelectedTextColorBinding(view));

            registry.RegisterCustomBindingFactory<Android.Views.View>(
                "ViewEnabled",
                view => new ViewEnabledTargetBinding(view));

            registry.RegisterCustomBindingFactory<TextView>(
                "Style",
                view => new StyleTextViewBinding(view));

            registry.RegisterCustomBindingFactory<CachedImageView>(
                "ByteArrayImage",
                view => new CachedImageViewByteArrayImageTargetBinding(view));
        }

        /// <summary>
        /// The base registers the built-in and scanned converters first. AddOrOverwrite then
        /// replaces any converter already under "VisibilityGone", so binding expressions get this
        /// instance by that name. A later registration under the same name would replace it in
        /// turn.
        /// </summary>
        protected override void FillValueConverters(IMvxValueConverterRegistry registry)
        {
            base.FillValueConverters(registry);

            registry.AddOrOverwrite("VisibilityGone", new VisibilityGoneValueConverter());
        }

        /// <summary>
        /// Runs before the core App initializes, so everything registered here can be resolved from
        /// App startup code and from view models. Lazy singleton registration defers construction,
        /// and the resolving of constructor dependencies, to the first Resolve. A missing
        /// dependency therefore surfaces as a failing Resolve, not as a failing registration.
        /// </summary>
        protected override void InitializeFirstChance()
        {
            base.InitializeFirstChance();

            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IContactPickerService, ContactPickerService>();
            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IDialogService, AndroidDialogService>();
            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IDeepLinkHandler, AndroidDeepLinkHandler>();

            // Registered under its concrete type rather than an interface, so it can only be
            // resolved as AndroidWorkManagerService.
            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<AndroidWorkManagerService, AndroidWorkManagerService>();

            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IHttpMessageHandlerFactory, AndroidHttpMessageHandlerFactory>();

            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IPlayerManager, PlayerManager>();

            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<ILogService, LogService>();

            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<ILocalizationService, AndroidLocalizationService>();

            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<INotificationHandler, AndroidNotificationHandler>();
            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<INotificationTypeResolver, AndroidNotificationTypeResolver>();
            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<INotificationManager, AndroidNotificationManager>();

            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IPhotoService, AndroidPhotoService>();

            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IAndroidLocalNotificationService, AndroidLocalNotificationService>();

            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<ICacheService, CacheService>();
            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IPhoneAppService, AndroidPhoneAppService>();

            // This Resolve forces the localization service, and its dependencies, to be built now.
            // It therefore comes after every registration above, because a constructor dependency
            // registered later would not yet be available. Initialize then loads from the shared
            // LocalizationPath, so strings are ready before the core app and view models start.
            var localizationService = Mvx.IoCProvider.Resolve<ILocalizationService>();
            localizationService.Initialize(Lucy.Core.Common.Services.Localization.Localization.LocalizationPath);
        }

        /// <summary>
        /// Runs after the core App initializes. The app state service is registered only here, so
        /// code that runs earlier in startup, App initialization included, cannot resolve
        /// IAppStateService. Being lazy, it is built on its first resolution after this point.
        /// </summary>
        protected override void InitializeLastChance()
        {
            base.InitializeLastChance();

            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IAppStateService, AndroidAppStateService>();
        }

        /// <summary>
        /// Adds explicit view-model-to-view pairs to the dictionary passed in by the framework,
        /// then hands it to the base to build the views container. The ContainsKey guard keeps any
        /// pair already present and avoids the ArgumentException that Dictionary.Add throws on a
        /// duplicate key. For example, if HomeViewModel is already mapped, the HomeView entry is
        /// skipped and the existing view stays.
        /// </summary>
        protected override IMvxViewsContainer InitializeViewLookup(IDictionary<Type, Type> viewModelViewLookup)
        {
            // Some keys are not named as view models. IncontinenceProduct and DiagramPage are
            // model types shown by IncontinenceProductView and InsightPageView, and these names do
            // not line up, so entries like this one provide the link.
            if (!viewModelViewLookup.ContainsKey(typeof(IncontinenceProduct)))
            {
                viewModelViewLookup.Add(typeof(IncontinenceProduct), typeof(IncontinenceProductView));
            }
            // The order of entries has no effect on the result, because each key is checked on its
            // own. Adding a screen means adding one more guarded pair, with its namespace in the
            // using list.
            if (!viewModelViewLookup.ContainsKey(typeof(TestConnectivityViewModel)))
            {
                viewModelViewLookup.Add(typeof(TestConnectivityViewModel), typeof(TestConnectivityView));
            }
            if (!viewModelViewLookup.ContainsKey(typeof(TransmitterConnectedViewModel)))
            {
                viewModelViewLookup.Add(typeof(TransmitterConnectedViewModel), typeof(TransmitterConnectedView));
            }

            if (!viewModelViewLookup.ContainsKey(typeof(AddProductViewModel)))
            {
                viewModelViewLookup.Add(typeof(AddProductViewModel), typeof(AddProductView));
            }
            if (!viewModelViewLookup.ContainsKey(typeof(AssembleIndicatorViewModel)))
            {
                viewModelViewLookup.Add(typeof(AssembleIndicatorViewModel), typeof(AssembleIndicatorView));
            }
            if (!viewModelViewLookup.ContainsKey(typeof(AttachIndicatorViewModel)))
            {
                viewModelViewLookup.Add(typeof(AttachIndicatorViewModel), typeof(AttachIndicatorView));
            }
            if (!viewModelViewLookup.ContainsKey(typeof(CodeRegisteredViewModel)))
            {
                viewModelViewLookup.Add(typeof(CodeRegisteredViewModel), typeof(CodeRegisteredView));
            }
            if (!viewModelViewLookup.ContainsKey(typeof(IndicatorVideoViewModel)))
            {
                viewModelViewLookup.Add(typeof(IndicatorVideoViewModel), typeof(IndicatorVideoView));
            }
            if (!viewModelViewLookup.ContainsKey(typeof(InsertBatteryViewModel)))
            {
                viewModelViewLookup.Add(typeof(InsertBatteryViewModel), typeof(InsertBatteryView));
            }
            if (!viewModelViewLookup.ContainsKey(typeof(ProductAddedViewModel)))
            {
                viewModelViewLookup.Add(typeof(ProductAddedViewModel), typeof(ProductAddedView));
            }
            if (!viewModelViewLookup.ContainsKey(typeof(SetupGatewayViewModel)))
            {
                viewModelViewLookup.Add(typeof(SetupGatewayViewModel), typeof(SetupGatewayView));
            }
            if (!viewModelViewLookup.ContainsKey(typeof(TransmitterCodeViewModel)))
            {
                viewModelViewLookup.Add(typeof(TransmitterCodeViewModel), typeof(TransmitterCodeView));
            }
            if (!viewModelViewLookup.ContainsKey(typeof(DiaperChangeInfoDialogViewModel)))
            {
                viewModelViewLookup.Add(typeof(DiaperChangeInfoDialogViewModel), typeof(DiaperChangeInfoDialogView));
            }
            if (!viewModelViewLookup.ContainsKey(typeof(DiagramPage)))
            {
                viewModelViewLookup.Add(typeof(DiagramPage), typeof(InsightPageView));
            }
            if (!viewModelViewLookup.ContainsKey(typeof(InsightsViewModel)))
            {
                viewModelViewLookup.Add(typeof(InsightsViewModel), typeof(InsightsView));
            }
            if (!viewModelViewLookup.ContainsKey(typeof(FindProductViewModel)))
            {
                viewModelViewLookup.Add(typeof(FindProductViewModel), typeof(FindProductView));
            }
            if (!viewModelViewLookup.ContainsKey(typeof(PickerViewModel)))
            {
                viewModelViewLookup.Add(typeof(PickerViewModel), typeof(PickerView));
            }
            if (!viewModelViewLookup.ContainsKey(typeof(ProductsViewModel)))
            {
                viewModelViewLookup.Add(typeof(ProductsViewModel), typeof(ProductsView));
            }
            if (!viewModelViewLookup.ContainsKey(typeof(SelectedProductViewModel)))
            {
                viewModelViewLookup.Add(typeof(SelectedProductViewModel), typeof(SelectedProductView));
            }
            if (!viewModelViewLookup.ContainsKey(typeof(UntrackedChangesViewModel)))
            {
                viewModelViewLookup.Add(typeof(UntrackedChangesViewModel), typeof(UntrackedChangesView));
            }
            if (!viewModelViewLookup.ContainsKey(typeof(HardwareInfoViewModel)))
            {
                viewModelViewLookup.Add(typeof(HardwareInfoViewModel), typeof(HardwareInfoView));
            }
            if (!viewModelViewLookup.ContainsKey(typeof(TrackChangeViewModel)))
            {
                viewModelViewLookup.Add(typeof(TrackChangeViewModel), typeof(TrackChangeView));
            }
            if (!viewModelViewLookup.ContainsKey(typeof(AddNoteViewModel)))
            {
                viewModelViewLookup.Add(typeof(AddNoteViewModel), typeof(AddNoteView));
            }
            if (!viewModelViewLookup.ContainsKey(typeof(AddToDoViewModel)))
            {
                viewModelViewLookup.Add(typeof(AddToDoViewModel), typeof(AddToDoView));
            }
            if (!viewModelViewLookup.ContainsKey(typeof(CareAdviceViewModel)))
            {
                viewModelViewLookup.Add(typeof(CareAdviceViewModel), typeof(CareAdviceView));
            }
            if (!viewModelViewLookup.ContainsKey(typeof(FamilyMembersViewModel)))
            {
                viewModelViewLookup.Add(typeof(FamilyMembersViewModel), typeof(FamilyMembersView));
            }
            if (!viewModelViewLookup.ContainsKey(typeof(MemberInfoViewModel)))
            {
                viewModelViewLookup.Add(typeof(MemberInfoViewModel), typeof(MemberInfoView));
            }
            if (!viewModelViewLookup.ContainsKey(typeof(OwnerLeavesFamilyViewModel)))
            {
                viewModelViewLookup.Add(typeof(OwnerLeavesFamilyViewModel), typeof(OwnerLeavesFamilyView));
            }
            if (!viewModelViewLookup.ContainsKey(typeof(TransferOwnershipViewModel)))
            {
                viewModelViewLookup.Add(typeof(TransferOwnershipViewModel), typeof(TransferOwnershipView));
            }
            if (!viewModelViewLookup.ContainsKey(typeof(JoinFamilyViewModel)))
            {
                viewModelViewLookup.Add(typeof(JoinFamilyViewModel), typeof(JoinFamilyView));
            }
            if (!viewModelViewLookup.ContainsKey(typeof(SetupNewMembersViewModel)))
            {
                viewModelViewLookup.Add(typeof(SetupNewMembersViewModel), typeof(SetupNewMembersView));
            }
            if (!viewModelViewLookup.ContainsKey(typeof(PharmacyDetailsViewModel)))
            {
                viewModelViewLookup.Add(typeof(PharmacyDetailsViewModel), typeof(PharmacyDetailsView));
            }
            if (!viewModelViewLookup.ContainsKey(typeof(PharmacyFilterViewModel)))
            {
                viewModelViewLookup.Add(typeof(PharmacyFilterViewModel), typeof(PharmacyFilterView));
            }
            if (!viewModelViewLookup.ContainsKey(typeof(PharmacyLocatorViewModel)))
            {
                viewModelViewLookup.Add(typeof(PharmacyLocatorViewModel), typeof(PharmacyLocatorView));
            }
            if (!viewModelViewLookup.ContainsKey(typeof(QuestionsAnswersViewModel)))
            {
                viewModelViewLookup.Add(typeof(QuestionsAnswersViewModel), typeof(QuestionsAnswersView));
            }
            if (!viewModelViewLookup.ContainsKey(typeof(TroubleshootViewModel)))
            {
                viewModelViewLookup.Add(typeof(TroubleshootViewModel), typeof(TroubleshootView));
            }
            if (!viewModelViewLookup.ContainsKey(typeof(HelpVideoViewModel)))
            {
                viewModelViewLookup.Add(typeof(HelpVideoViewModel), typeof(HelpVideoView));
            }
            if (!viewModelViewLookup.ContainsKey(typeof(SetupChangeIndicatorViewModel)))
            {
                viewModelViewLookup.Add(typeof(SetupChangeIndicatorViewModel), typeof(SetupChangeIndicatorView));
            }

            if (!viewModelViewLookup.ContainsKey(typeof(AboutViewModel)))
            {
                viewModelViewLookup.Add(typeof(AboutViewModel), typeof(AboutView));
            }
            if (!viewModelViewLookup.ContainsKey(typeof(EmailSupportViewModel)))
            {
                viewModelViewLookup.Add(typeof(EmailSupportViewModel), typeof(EmailSupportView));
            }
            if (!viewModelViewLookup.ContainsKey(typeof(HowToUseViewModel)))
            {
                viewModelViewLookup.Add(typeof(HowToUseViewModel), typeof(HowToUseView));
            }
            if (!viewModelViewLookup.ContainsKey(typeof(InstructionsViewModel)))
            {
                viewModelViewLookup.Add(typeof(InstructionsViewModel), typeof(InstructionsView));
            }
            if (!viewModelViewLookup.ContainsKey(typeof(HomeViewModel)))
            {
                viewModelViewLookup.Add(typeof(HomeViewModel), typeof(HomeView));
            }
            if (!viewModelViewLookup.ContainsKey(typeof(EditLovedOneViewModel)))
            {
                viewModelViewLookup.Add(typeof(EditLovedOneViewModel), typeof(EditLovedOneView));
            }
            if (!viewModelViewLookup.ContainsKey(typeof(LovedOneViewModel)))
            {
                viewModelViewLookup.Add(typeof(LovedOneViewModel), typeof(LovedOneView));
            }
            if (!viewModelViewLookup.ContainsKey(typeof(SetupLovedOneViewModel)))
            {
                viewModelViewLookup.Add(typeof(SetupLovedOneViewModel), typeof(SetupLovedOneView));
            }
            if (!viewModelViewLookup.ContainsKey(typeof(ChangePasswordViewModel)))
            {
                viewModelViewLookup.Add(typeof(ChangePasswordViewModel), typeof(ChangePasswordView));
            }
            if (!viewModelViewLookup.ContainsKey(typeof(DeleteAccountViewModel)))
            {
                viewModelViewLookup.Add(typeof(DeleteAccountViewModel), typeof(DeleteAccountView));
            }
            if (!viewModelViewLookup.ContainsKey(typeof(EditProfileViewModel)))
            {
                viewModelViewLookup.Add(typeof(EditProfileViewModel), typeof(EditProfileView));
            }
            if (!viewModelViewLookup.ContainsKey(typeof(MyAccountViewModel)))
            {
                viewModelViewLookup.Add(typeof(MyAccountViewModel), typeof(MyAccountView));
            }

            if (!viewModelViewLookup.ContainsKey(typeof(ProfileInformationViewModel)))
            {
                viewModelViewLookup.Add(typeof(ProfileInformationViewModel), typeof(ProfileInformationView));
            }
            if (!viewModelViewLookup.ContainsKey(typeof(MenuViewModel)))
            {
                viewModelViewLookup.Add(typeof(MenuViewModel), typeof(MenuView));
            }
            if (!viewModelViewLookup.ContainsKey(typeof(NewAccountCodeViewModel)))
            {
                viewModelViewLookup.Add(typeof(NewAccountCodeViewModel), typeof(NewAccountCodeView));
            }
            if (!viewModelViewLookup.ContainsKey(typeof(NewAccountViewModel)))
            {
                viewModelViewLookup.Add(typeof(NewAccountViewModel), typeof(NewAccountView));
            }
            if (!viewModelViewLookup.ContainsKey(typeof(NewPasswordViewModel)))
            {
                viewModelViewLookup.Add(typeof(NewPasswordViewModel), typeof(NewPasswordView));
            }
            if (!viewModelViewLookup.ContainsKey(typeof(NotebookViewModel)))
            {
                viewModelViewLookup.Add(typeof(NotebookViewModel), typeof(NotebookView));
            }
            if (!viewModelViewLookup.ContainsKey(typeof(NoteInfoDialogViewModel)))
            {
                viewModelViewLookup.Add(typeof(NoteInfoDialogViewModel), typeof(NoteInfoDialogView));
            }
            if (!viewModelViewLookup.ContainsKey(typeof(OnboardingRootViewModel)))
            {
                viewModelViewLookup.Add(typeof(OnboardingRootViewModel), typeof(OnboardingRootView));
            }
            if (!viewModelViewLookup.ContainsKey(typeof(QuickGuideViewModel)))
            {
                viewModelViewLookup.Add(typeof(QuickGuideViewModel), typeof(QuickGuideView));
            }
            if (!viewModelViewLookup.ContainsKey(typeof(RemindersViewModel)))
            {
                viewModelViewLookup.Add(typeof(RemindersViewModel), typeof(RemindersView));
            }
            if (!viewModelViewLookup.ContainsKey(typeof(ResetPasswordCodeViewModel)))
            {
                viewModelViewLookup.Add(typeof(ResetPasswordCodeViewModel), typeof(ResetPasswordCodeView));
            }
            if (!viewModelViewLookup.ContainsKey(typeof(ResetPasswordViewModel)))
            {
                viewModelViewLookup.Add(typeof(ResetPasswordViewModel), typeof(ResetPasswordView));
            }
            if (!viewModelViewLookup.ContainsKey(typeof(SetNewPasswordViewModel)))
            {
                viewModelViewLookup.Add(typeof(SetNewPasswordViewModel), typeof(SetNewPasswordView));
            }
            if (!viewModelViewLookup.ContainsKey(typeof(ReEnterPasswordViewModel)))
            {
                viewModelViewLookup.Add(typeof(ReEnterPasswordViewModel), typeof(ReEnterPasswordView));
            }
            if (!viewModelViewLookup.ContainsKey(typeof(SignInViewModel)))
            {
                viewModelViewLookup.Add(typeof(SignInViewModel), typeof(SignInView));
            }
            if (!viewModelViewLookup.ContainsKey(typeof(ToDoViewModel)))
            {
                viewModelViewLookup.Add(typeof(ToDoViewModel), typeof(TodoView));
            }
            if (!viewModelViewLookup.ContainsKey(typeof(TodoInfoModalViewModel)))
            {
                viewModelViewLookup.Add(typeof(TodoInfoModalViewModel), typeof(TodoInfoModalView));
            }
            if (!viewModelViewLookup.ContainsKey(typeof(SurveyViewModel)))
            {
                viewModelViewLookup.Add(typeof(SurveyViewModel), typeof(SurveyView));
            }

            // The base builds the container from the dictionary including these entries. A view
            // model with no entry, here or from the framework, has no view to show.
            return base.InitializeViewLookup(viewModelViewLookup);
        }
    }
}
