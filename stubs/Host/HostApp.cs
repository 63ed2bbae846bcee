// Part of the console host that plays the phone for the Lucy core: what Lucy.Droid/src/Lucy/Droid/Setup.cs does on
// the phone (the platform services, App.Initialize and the app start), and the typed commands of the user.
using System;
using System.Collections;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Input;
using Braritra.Shared.AppState;
using Braritra.Shared.Logging;
using Braritra.Shared.Rest.Services;
using Lucy.Core;
using Lucy.Core.CI.ViewModels;
using Lucy.Core.Common.Messages;
using Lucy.Core.Common.Models;
using Lucy.Core.Common.Services.Contacts;
using Lucy.Core.Common.Services.Dialogs;
using Lucy.Core.Common.Services.Localization;
using Lucy.Core.Common.Services.Misc;
using Lucy.Core.Common.Services.Notifications;
using Lucy.Core.Common.Utilities;
using Lucy.Core.Services.Cache;
using Lucy.Core.Services.Misc;
using MvvmCross.Commands;
using MvvmCross.IoC;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;
using MvvmCross.ViewModels;
using Xamarin.Essentials;

namespace Lucy.Host
{
    /// <summary>
    /// Builds an MvvmCross container filled with console-backed services and runs the app start on
    /// the MainThread, then runs each typed line on that same thread by reflecting over the
    /// presenter's targets. Dotted paths of property names and list indexes are walked to read or
    /// set values, and text is turned into values by type converters. A "do" finds an ICommand by
    /// name or name plus "Command", or else calls a same-named method, and types its argument from
    /// the command's generic parameter. Back, undo, background, foreground and notify resolve
    /// services from the container that Start builds, so StartAsync has to run first.
    /// </summary>
    public class HostApp
    {
        public const string Help = "show | set <Property> [<value> | <List> <index>] | do <Command> [<List> <index> | <value>] | back | tab <index> | undo"
            + " | background | foreground | offline | online | notify <NotificationType> | quit";

        public HostApp(System.IO.TextWriter output)
        {
            Console = new HostConsole(output);
            Presenter = new ConsolePresenter(Console);
            MainThread = new MainThread(ex => Console.Out.WriteLine($"[error] {ex.GetType().Name}: {ex.Message}"));
        }

        public HostConsole Console { get; }

        public ConsolePresenter Presenter { get; }

        public MainThread MainThread { get; }

        public IMvxIoCProvider IoC { get; private set; }

        /// <summary>
        /// Builds the app as the phone's setup does and runs the app start, on the main thread.
        /// </summary>
        public Task StartAsync()
        {
            return MainThread.InvokeAsync(Start);
        }

        /// <summary>
        /// The app ends: the work it still has for the main thread never runs.
        /// </summary>
        public void Stop()
        {
            MainThread.Stop();
        }

        /// <summary>
        /// Runs one typed command on the main thread; false when the user quits.
        /// </summary>
        public Task<bool> ExecuteAsync(string line)
        {
            return MainThread.InvokeAsync(() => RunAsync(line));
        }

        private Task Start()
        {
            IoC = MvxIoCContainer.Initialize();
            IoC.RegisterSingleton<IMvxMessenger>(new MvxMessengerHub());
            IoC.RegisterSingleton<IMvxNavigationService>(new MvxNavigationService(Presenter));
            IoC.RegisterSingleton(Console);
            IoC.RegisterSingleton(MainThread);

            IoC.LazyConstructAndRegisterSingleton<IContactPickerService, HostContactPickerService>();
            IoC.LazyConstructAndRegisterSingleton<IDialogService, ConsoleDialogService>();
            IoC.LazyConstructAndRegisterSingleton<IDeepLinkHandler, HostDeepLinkHandler>();
            IoC.LazyConstructAndRegisterSingleton<IHttpMessageHandlerFactory, HttpMessageHandlerFactory>();
            IoC.LazyConstructAndRegisterSingleton<ILogService, LogService>();
            IoC.LazyConstructAndRegisterSingleton<ILocalizationService, HostLocalizationService>();
            IoC.LazyConstructAndRegisterSingleton<INotificationManager, HostNotificationManager>();
            IoC.LazyConstructAndRegisterSingleton<IPhotoService, HostPhotoService>();
            IoC.LazyConstructAndRegisterSingleton<ICacheService, CacheService>();
            IoC.LazyConstructAndRegisterSingleton<IPhoneAppService, HostPhoneAppService>();
            IoC.Resolve<ILocalizationService>().Initialize(Localization.LocalizationPath);

            var app = new App();
            IoC.RegisterSingleton<IMvxApplication>(app);
            app.Initialize();

            return IoC.Resolve<IMvxAppStart>().StartAsync();
        }

        private async Task<bool> RunAsync(string line)
        {
            var words = (line ?? string.Empty).Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
            switch (words.FirstOrDefault()?.ToLowerInvariant())
            {
                case null:
                    break;
                case "quit":
                    return false;
                case "show":
                    // The console shows the screen after every command.
                    break;
                case "set" when words.Length >= 2:
                    Set(words[1], words.Length > 2 ? words[2] : string.Empty);
                    break;
                case "do" when words.Length >= 2:
                    await DoAsync(words[1], words.Length > 2 ? words[2] : null);
                    break;
                case "back":
                    await IoC.Resolve<IMvxNavigationService>().Close(Presenter.Top);
                    break;
                case "tab" when words.Length == 2 && int.TryParse(words[1], out var tab):
                    Presenter.SelectTab(tab);
                    break;
                case "undo":
                    ((ConsoleDialogService)IoC.Resolve<IDialogService>()).PressSnackbarButton();
                    break;
                case "background":
                    ((AppStateServiceBase)IoC.Resolve<IAppStateService>()).EnteredBackground();
                    break;
                case "foreground":
                    ((AppStateServiceBase)IoC.Resolve<IAppStateService>()).EnteredForeground();
                    break;
                case "offline":
                    Connectivity.SetNetworkAccess(NetworkAccess.None);
                    break;
                case "online":
                    Connectivity.SetNetworkAccess(NetworkAccess.Internet);
                    break;
                case "notify" when words.Length == 2:
                    var type = (NotificationType)Enum.Parse(typeof(NotificationType), words[1], true);
                    IoC.Resolve<IMvxMessenger>().Publish(new NotificationReceivedMessage(this, type));
                    break;
                default:
                    Console.Out.WriteLine(Help);
                    break;
            }

            return true;
        }

        private void Set(string path, string text)
        {
            var (owner, property) = FindProperty(path);
            if (property?.CanWrite != true)
            {
                Console.Out.WriteLine($"No property {path} to set here.");
                return;
            }

            if (owner is TrackChangeViewModel trackChange && property.Name == nameof(TrackChangeViewModel.ChangeDateUtc))
            {
                // As TrackChangeView's date and time pickers: a local date and time, a future one brought back to now.
                var picked = ((DateTime)Convert(text, typeof(DateTime))).ToUniversalTime();
                trackChange.ChangeDateUtc = picked > DateTimeHelper.UtcNowRoundedToMinutes ? DateTimeHelper.UtcNowRoundedToMinutes : picked;
                return;
            }

            var words = text.Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
            var item = property.PropertyType != typeof(string) && words.Length == 2 && Find(words[0]) is IEnumerable;
            property.SetValue(owner, item ? Find($"{words[0]}.{words[1]}") : Convert(text, property.PropertyType));
        }

        private async Task DoAsync(string path, string argument)
        {
            var command = Find(path) as ICommand ?? Find(path + "Command") as ICommand;
            if (command == null && Call(path, argument))
            {
                return;
            }

            if (command == null)
            {
                Console.Out.WriteLine($"No command {path} here.");
                return;
            }

            var parameter = Parameter(command, argument);
            if (!command.CanExecute(parameter))
            {
                Console.Out.WriteLine($"{path} is not available now.");
                return;
            }

            if (command is IMvxAsyncCommand asyncCommand)
            {
                await asyncCommand.ExecuteAsync(parameter);
            }
            else
            {
                command.Execute(parameter);
            }
        }

        /// <summary>
        /// A method of the screen that its view calls (the date and time pickers), e.g. "do SetDate 2026-12-24".
        /// </summary>
        private bool Call(string name, string argument)
        {
            foreach (var target in Presenter.Targets)
            {
                var method = target.GetType().GetMethods().FirstOrDefault(m => m.Name.Equals(name, StringComparison.OrdinalIgnoreCase)
                    && m.DeclaringType?.Namespace?.StartsWith("Lucy") == true && m.GetParameters().Length == (argument == null ? 0 : 1));
                if (method == null)
                {
                    continue;
                }

                try
                {
                    method.Invoke(target, argument == null ? null : new[] { Convert(argument, method.GetParameters()[0].ParameterType) });
                }
                catch (TargetInvocationException ex)
                {
                    Console.Out.WriteLine($"[error] {ex.InnerException?.GetType().Name}: {ex.InnerException?.Message}");
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// The command's parameter: an item of a list ("Items 2", "Sections 0.Items.1") or a typed value.
        /// </summary>
        private object Parameter(ICommand command, string argument)
        {
            if (argument == null)
            {
                return null;
            }

            var words = argument.Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 2 && Find(words[0]) is IEnumerable && !(Find(words[0]) is string))
            {
                return Find($"{words[0]}.{words[1]}");
            }

            var type = command.GetType();
            while (type != null && !(type.IsGenericType && (type.GetGenericTypeDefinition() == typeof(MvxAsyncCommand<>) || type.GetGenericTypeDefinition() == typeof(MvxCommand<>))))
            {
                type = type.BaseType;
            }

            var parameterType = type?.GetGenericArguments()[0] ?? typeof(string);
            return parameterType == typeof(object) ? argument : Convert(argument, parameterType);
        }

        private object Find(string path)
        {
            var (owner, property) = FindProperty(path);
            if (property != null)
            {
                return property.GetValue(owner);
            }

            return owner is IEnumerable list && int.TryParse(path.Split('.').Last(), out var index) ? list.Cast<object>().ElementAtOrDefault(index) : null;
        }

        /// <summary>
        /// Walks a path of property names and list indexes from the screen the user looks at (or the tabs around it).
        /// </summary>
        private (object Owner, PropertyInfo Property) FindProperty(string path)
        {
            foreach (var target in Presenter.Targets)
            {
                object owner = target;
                var segments = path.Split('.');
                for (var i = 0; i < segments.Length && owner != null; i++)
                {
                    if (owner is IEnumerable list && !(owner is string) && int.TryParse(segments[i], out var index))
                    {
                        if (i == segments.Length - 1)
                        {
                            return (list, null);
                        }

                        owner = list.Cast<object>().ElementAtOrDefault(index);
                        continue;
                    }

                    var property = owner.GetType().GetProperty(segments[i], BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
                    if (property == null)
                    {
                        break;
                    }

                    if (i == segments.Length - 1)
                    {
                        return (owner, property);
                    }

                    owner = property.GetValue(owner);
                }
            }

            return (null, null);
        }

        private static object Convert(string text, Type type)
        {
            text = text.Trim();
            if (text == "\"\"")
            {
                text = string.Empty;
            }

            var underlying = Nullable.GetUnderlyingType(type);
            if (underlying != null && text.Length == 0)
            {
                return null;
            }

            return TypeDescriptor.GetConverter(underlying ?? type).ConvertFromInvariantString(text);
        }
    }
}
