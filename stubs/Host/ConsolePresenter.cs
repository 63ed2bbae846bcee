// Part of the console host that plays the phone for the Lucy core: the view presenter, which shows view models as text.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Lucy.Core.CI.ViewModels.Base;
using Lucy.Core.Common.Models.Presentation;
using Lucy.Core.ViewModels;
using MvvmCross;
using MvvmCross.Navigation;
using MvvmCross.Presenters;
using MvvmCross.ViewModels;

namespace Lucy.Host
{
    /// <summary>
    /// Keeps the screens as the phone's views would: a stack of screens, where the welcome screen and the tabs
    /// start a new stack, and the tabs (the BaseTabViewModel screens) live inside the tabs screen.
    /// </summary>
    public class ConsolePresenter : IMvxViewPresenter
    {
        private static readonly Type[] RootScreens = { typeof(WelcomeViewModel), typeof(TabsRootViewModel) };

        private readonly HostConsole _console;
        private readonly List<IMvxViewModel> _stack = new List<IMvxViewModel>();
        private readonly List<IMvxViewModel> _tabs = new List<IMvxViewModel>();
        private IMvxViewModel _currentTab;
        private TaskCompletionSource<bool> _changed = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);

        public ConsolePresenter(HostConsole console)
        {
            _console = console;
        }

        /// <summary>
        /// The screen the user looks at: the top of the stack, or the chosen tab when the tabs are on top.
        /// </summary>
        public IMvxViewModel Top
        {
            get
            {
                lock (_stack)
                {
                    var top = _stack.LastOrDefault();
                    return top is TabsRootViewModel && _currentTab != null ? _currentTab : top;
                }
            }
        }

        /// <summary>
        /// The screens whose members the user can reach: the top one, and the tabs screen around a tab.
        /// </summary>
        public IList<IMvxViewModel> Targets
        {
            get
            {
                lock (_stack)
                {
                    var top = _stack.LastOrDefault();
                    return new[] { Top, top }.Where(v => v != null).Distinct().ToList();
                }
            }
        }

        /// <summary>
        /// Completes when the next screen is shown or closed.
        /// </summary>
        public Task Changed => _changed.Task;

        public IList<IMvxViewModel> Tabs
        {
            get
            {
                lock (_stack)
                {
                    return _tabs.ToList();
                }
            }
        }

        public Task<bool> Show(IMvxViewModel viewModel)
        {
            IMvxViewModel covered;
            lock (_stack)
            {
                if (viewModel is BaseTabViewModel && _stack.LastOrDefault() is TabsRootViewModel)
                {
                    _tabs.Add(viewModel);
                    if (_currentTab != null)
                    {
                        return Task.FromResult(true);
                    }

                    _currentTab = viewModel;
                    covered = null;
                }
                else
                {
                    covered = Top;
                    if (RootScreens.Contains(viewModel.GetType()))
                    {
                        DestroyAll();
                        covered = null;
                    }

                    _stack.Add(viewModel);
                }
            }

            covered?.ViewDisappeared();
            _console.Out.WriteLine($"-> {viewModel.GetType().Name}");
            // On Android it is the MvvmCross view, not the presenter, that calls ViewAppearing and
            // ViewAppeared as it comes up. Here the presenter calls both itself, one after the
            // other, before Show returns.
            viewModel.ViewAppearing();
            viewModel.ViewAppeared();
            SignalChange();
            if (viewModel is TabsRootViewModel tabsRoot)
            {
                // As the tabs view does when it is created.
                _ = tabsRoot.ShowInitialViewModelsCommand.ExecuteAsync();
            }

            return Task.FromResult(true);
        }

        public Task<bool> Close(IMvxViewModel viewModel)
        {
            bool wasTop;
            lock (_stack)
            {
                wasTop = Top == viewModel || _stack.LastOrDefault() == viewModel;
                if (!_stack.Remove(viewModel) && !_tabs.Remove(viewModel))
                {
                    return Task.FromResult(false);
                }

                if (viewModel is TabsRootViewModel)
                {
                    DestroyTabs();
                }
            }

            Destroy(viewModel);
            if (wasTop)
            {
                Reappear();
            }

            SignalChange();
            return Task.FromResult(true);
        }

        public async Task<bool> ChangePresentation(MvxPresentationHint hint)
        {
            switch (hint)
            {
                case MvxPopPresentationHint pop:
                    return PopAbove(_stack.FindLastIndex(v => pop.ViewModelToPopTo.IsInstanceOfType(v)));
                case MvxPopToRootPresentationHint _:
                    return PopAbove(0);
                case ExitPresentationHint _:
                    lock (_stack)
                    {
                        DestroyAll();
                    }

                    // The phone starts again from its first screen.
                    return await Mvx.IoCProvider.Resolve<IMvxNavigationService>().Navigate<WelcomeViewModel>();
                default:
                    return false;
            }
        }

        /// <summary>
        /// Shows the given tab of the tabs screen.
        /// </summary>
        public bool SelectTab(int index)
        {
            IMvxViewModel previous;
            IMvxViewModel tab;
            lock (_stack)
            {
                if (index < 0 || index >= _tabs.Count)
                {
                    return false;
                }

                previous = _currentTab;
                tab = _currentTab = _tabs[index];
            }

            previous?.ViewDisappeared();
            tab.ViewAppearing();
            tab.ViewAppeared();
            return true;
        }

        /// <summary>
        /// The screen as text: its type, its readable properties, its lists with their items' indexes and its commands.
        /// </summary>
        public string Describe(IMvxViewModel viewModel)
        {
            var text = new StringBuilder();
            lock (_stack)
            {
                if (_stack.LastOrDefault() is TabsRootViewModel tabsRoot && _tabs.Contains(viewModel))
                {
                    text.AppendLine($"== {tabsRoot.GetType().Name}: tabs {string.Join(", ", _tabs.Select((t, i) => $"{i}) {t.GetType().Name}{(t == viewModel ? " *" : "")}"))}");
                    AppendCommands(text, tabsRoot, "  ");
                }
            }

            text.AppendLine($"== {viewModel?.GetType().Name}");
            if (viewModel != null)
            {
                AppendObject(text, viewModel, "  ", 0);
            }

            return text.ToString();
        }

        private void SignalChange()
        {
            Interlocked.Exchange(ref _changed, new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously)).TrySetResult(true);
        }

        private bool PopAbove(int index)
        {
            if (index < 0)
            {
                return false;
            }

            List<IMvxViewModel> popped;
            lock (_stack)
            {
                popped = _stack.Skip(index + 1).ToList();
                _stack.RemoveRange(index + 1, popped.Count);
            }

            if (popped.Count == 0)
            {
                return true;
            }

            foreach (var viewModel in Enumerable.Reverse(popped))
            {
                Destroy(viewModel);
            }

            Reappear();
            SignalChange();
            return true;
        }

        private void Reappear()
        {
            var top = Top;
            if (top != null)
            {
                _console.Out.WriteLine($"-> {top.GetType().Name}");
                top.ViewAppearing();
                top.ViewAppeared();
            }
        }

        private void DestroyAll()
        {
            DestroyTabs();
            foreach (var viewModel in Enumerable.Reverse(_stack.ToList()))
            {
                Destroy(viewModel);
            }

            _stack.Clear();
        }

        private void DestroyTabs()
        {
            foreach (var tab in _tabs)
            {
                tab.ViewDestroy(true);
            }

            _tabs.Clear();
            _currentTab = null;
        }

        private void Destroy(IMvxViewModel viewModel)
        {
            _console.Out.WriteLine($"<- {viewModel.GetType().Name}");
            viewModel.ViewDisappeared();
            // On Android the MvvmCross view calls ViewDestroy from its own OnDestroy, passing
            // whether the activity is finishing. Here it is called at once when the screen is
            // closed, always with true.
            viewModel.ViewDestroy(true);
        }

        private static void AppendObject(StringBuilder text, object value, string indent, int depth)
        {
            foreach (var property in ReadableProperties(value.GetType()))
            {
                var propertyValue = Read(property, value);
                if (IsSimple(property.PropertyType))
                {
                    text.AppendLine($"{indent}{property.Name}: {Format(propertyValue)}");
                }
                else if (propertyValue is byte[] bytes)
                {
                    text.AppendLine($"{indent}{property.Name}: {bytes.Length} bytes");
                }
                else if (propertyValue is IEnumerable list && depth < 3)
                {
                    AppendItems(text, property.Name, list, indent, item => AppendLists(text, item, indent + "      ", depth + 1));
                }
                else if (propertyValue != null && !(propertyValue is ICommand) && depth < 2)
                {
                    text.AppendLine($"{indent}{property.Name}:");
                    AppendObject(text, propertyValue, indent + "  ", depth + 1);
                }
            }

            AppendCommands(text, value, indent);
        }

        private static void AppendLists(StringBuilder text, object item, string indent, int depth)
        {
            if (item == null || IsSimple(item.GetType()))
            {
                return;
            }

            if (item is IEnumerable elements && depth < 3)
            {
                // An item that is itself a list (a section of switches): its elements.
                AppendItems(text, null, elements, indent);
            }

            foreach (var property in ReadableProperties(item.GetType()).Where(p => !IsSimple(p.PropertyType)))
            {
                if (Read(property, item) is IEnumerable list && depth < 3)
                {
                    AppendItems(text, property.Name, list, indent);
                }
            }
        }

        /// <summary>
        /// A list's items with their indexes, under a line naming the list (when it has a name).
        /// </summary>
        private static void AppendItems(StringBuilder text, string name, IEnumerable list, string indent, Action<object> appendInside = null)
        {
            var items = list.Cast<object>().ToList();
            if (name != null)
            {
                text.AppendLine($"{indent}{name} ({items.Count}):");
                indent += "  ";
            }

            for (var i = 0; i < items.Count; i++)
            {
                text.AppendLine($"{indent}[{i}] {Summary(items[i])}");
                appendInside?.Invoke(items[i]);
            }
        }

        private static void AppendCommands(StringBuilder text, object value, string indent)
        {
            var commands = ReadableProperties(value.GetType())
                .Select(p => (p.Name, Command: Read(p, value) as ICommand))
                .Where(c => c.Command != null)
                .Select(c => CanExecute(c.Command) ? c.Name : $"({c.Name})")
                .ToList();

            if (commands.Count > 0)
            {
                text.AppendLine($"{indent}commands: {string.Join(", ", commands)}");
            }
        }

        private static bool CanExecute(ICommand command)
        {
            try
            {
                return command.CanExecute(null);
            }
            catch (Exception)
            {
                return true;
            }
        }

        private static string Summary(object item)
        {
            if (item == null || IsSimple(item.GetType()))
            {
                return Format(item);
            }

            var parts = ReadableProperties(item.GetType())
                .Where(p => IsSimple(p.PropertyType))
                .Select(p => (p.Name, Value: Read(p, item)))
                .Where(p => p.Value != null && !(p.Value is string s && s.Length == 0))
                .Select(p => $"{p.Name}={Format(p.Value)}");
            var commands = ReadableProperties(item.GetType()).Where(p => typeof(ICommand).IsAssignableFrom(p.PropertyType)).Select(p => p.Name).ToList();
            return $"{item.GetType().Name}: {string.Join(", ", parts)}{(commands.Count > 0 ? $" | commands: {string.Join(", ", commands)}" : "")}";
        }

        private static IEnumerable<PropertyInfo> ReadableProperties(Type type)
        {
            return type.GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Where(p => p.CanRead && p.GetIndexParameters().Length == 0)
                .Where(p => p.DeclaringType?.Namespace?.StartsWith("MvvmCross") != true)
                .Where(p => p.PropertyType.DeclaringType?.Name != "Localization" && !p.PropertyType.Name.EndsWith("Service"))
                .Where(p => p.PropertyType != typeof(Type) && !p.PropertyType.Name.StartsWith("TaskCompletionSource"));
        }

        private static object Read(PropertyInfo property, object value)
        {
            try
            {
                return property.GetValue(value);
            }
            catch (Exception ex)
            {
                return $"<{(ex.InnerException ?? ex).GetType().Name}>";
            }
        }

        private static bool IsSimple(Type type)
        {
            type = Nullable.GetUnderlyingType(type) ?? type;
            return type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal) || type == typeof(DateTime) || type == typeof(TimeSpan);
        }

        private static string Format(object value)
        {
            switch (value)
            {
                case null:
                    return "-";
                case string text:
                    return text.Length > 120 ? $"\"{text.Substring(0, 117).Replace("\n", " ")}...\"" : $"\"{text.Replace("\n", " ")}\"";
                case DateTime date:
                    return date.ToString("yyyy-MM-dd HH:mm") + (date.Kind == DateTimeKind.Utc ? "Z" : "");
                default:
                    return value.ToString();
            }
        }
    }
}
