using Lucy.Core.Common.Services.Localization;
using Lucy.Core.Common.Services.Misc;
using Lucy.Core.Common.Services.Notifications;
using Lucy.Core.Common.Services.Storage;
using Lucy.Core.CI;
using Lucy.Core.Common.Utilities;
using Lucy.Core.Common.ViewModels.Base;
using System;
using System.Collections.Generic;
using System.Linq;
using MvvmCross.Commands;
using MvvmCross.ViewModels;
using System.Threading.Tasks;
using Braritra.Shared.Localization;
using Xamarin.Essentials;
using Braritra.Shared.Notifications;
using Braritra.Shared.Rest.Exceptions;
using Lucy.Core.Common.Messages;
using Lucy.Core.Common.Models;

namespace Lucy.Core.ViewModels.Reminders
{
    /// <summary>
    /// Push reminders need OS permission and a server registration. Intro-card reminders are local
    /// settings saved directly.
    /// </summary>
    public class RemindersViewModel : BaseViewModel
    {
        readonly INotificationManager _notificationManager;
        readonly IDeepLinkHandler _deepLinkHandler;
        readonly ILocalSettings _localSettings;
        readonly LucyContext _lucyContext;
        readonly QueuedTaskWorker<bool> _requestWorker;

        /// <summary>
        /// Starts as true, so if permission is denied, the first appearance counts as a change and
        /// shows the alert.
        /// </summary>
        bool _notificationsPermissionGranted = true;

        #region Bindings

        public MvxObservableCollection<RemindersSection> RemindersSections { get; } = new MvxObservableCollection<RemindersSection>();

        #endregion

        public RemindersViewModel(ILocalizationService localizationService,
                                  INotificationManager notificationManager,
                                  IDeepLinkHandler deepLinkHandler,
                                  ILocalSettings localSettings,
                                  LucyContext lucyContext)
        {
            _notificationManager = notificationManager;
            _deepLinkHandler = deepLinkHandler;
            _localSettings = localSettings;
            _lucyContext = lucyContext;
            // Unsubscribed in ViewDestroy.
            _lucyContext.TransmitterCodeUpdated += OnTransmitterCodeUpdated;

            _requestWorker = new QueuedTaskWorker<bool>();
            _requestWorker.TaskFinished += OnUpdateFinished;

            Localization = localizationService.Localized.Reminders;

            ItemSelectedCommand = new MvxAsyncCommand<object>(OnItemSelected);
            BackCommand = new MvxAsyncCommand(() => NavigationService.Close(this));

            PopulateReminders();
            PopulateRemindersStatus();
        }

        #region Bindings

        public MvxAsyncCommand<object> ItemSelectedCommand { get; }

        #endregion

        #region Overrides

        public override async void ViewAppearing()
        {
            base.ViewAppearing();

            // Don't refresh anything if the user decided to log out a session expiration animation might show at this time 
            if (_lucyContext.IsLoggingOut)
                return;

            // Update the UI current state
            var currentNotificationsPermissionsState = await _notificationManager.CheckUINotificationsAllowedAsync();
            // The alert appears only on a change to denied, not on every appearance while
            // permission stays off.
            if (currentNotificationsPermissionsState != _notificationsPermissionGranted && !currentNotificationsPermissionsState)
                await HandleNotificationsPermissionDenied();
            _notificationsPermissionGranted = currentNotificationsPermissionsState;
            // Push toggles depend on the permission flag, so they are repopulated after it
            // changes.
            PopulateRemindersStatus();
        }

        public override void ViewDestroy(bool viewFinishing = true)
        {
            _lucyContext.TransmitterCodeUpdated -= OnTransmitterCodeUpdated;
            base.ViewDestroy(viewFinishing);
        }

        #endregion

        #region Bindings

        public Localization.Reminders Localization { get; }
        public MvxAsyncCommand BackCommand { get; }
        public bool ChangeIndicatorAvailable => _lucyContext.ChangeIndicatorAvailable;

        #endregion

        #region Events

        async Task HandleNotificationsPermissionDenied()
        {
            if (await DialogService.ShowTwoOptionsAlert(Localization.NotificationsOffTitle,
                Localization.NotificationsOffDescription,
                Localization.NotificationsOffSettings,
                Localization.NotificationsOffDismiss))
                _deepLinkHandler.OpenAppNotificationSettings();
        }

        void OnTransmitterCodeUpdated(object sender, EventArgs e)
        {
            RaisePropertyChanged(nameof(ChangeIndicatorAvailable));
        }

        async Task OnItemSelected(object item)
        {
            // Exact type match only. Sections, nulls and subclasses are ignored.
            if (item == null || item.GetType() != typeof(RemindersItem))
                return;

            await ((RemindersItem)item).OnUpdateState();
        }

        #endregion

        #region Methods

        async Task UpdateRemoteReminder()
        {
            // Without permission, the toggle could not switch on (see canChangeState), and no
            // registration is sent.
            if (!_notificationsPermissionGranted)
            {
                // If we don't have the permission already just show message that they can enable the push notifications
                await HandleNotificationsPermissionDenied();
                return;
            }

            // The outcome is handled in OnUpdateFinished, not by awaiting this call.
            await _requestWorker.Start(RegisterForReminders);
        }

        Task UpdateLocalReminder()
        {
            UpdateLocalNotificationSettings();
            PopulateRemindersStatus();
            Messenger.Publish(new IntroCardsNotificationSettingsMessage(this));
            return Task.CompletedTask;
        }

        async Task<bool> RegisterForReminders()
        {
            // Only the seven push types are sent. Types absent from the list, such as
            // change-indicator ones when unavailable, count as off.
            var types = NotificationHelper.GetDesiredNotificationTypes(
                IsReminderOn(ReminderType.NewToDo),
                IsReminderOn(ReminderType.NewNote),
                IsReminderOn(ReminderType.LightlyWetDiaper),
                IsReminderOn(ReminderType.WetDiaper),
                IsReminderOn(ReminderType.ConsiderChangingDiaper),
                IsReminderOn(ReminderType.Errors),
                IsReminderOn(ReminderType.SomeUrineOverdue)).ToArray();
            return await _notificationManager.RegisterAsync(types);
        }

        async void OnUpdateFinished(object sender, QueuedTaskResult<bool> queuedTaskResult)
        {
            // A false result writes back StoredState, and the repopulate then resets IsOn to
            // match, undoing the toggle.
            UpdateLocalNotificationSettings(queuedTaskResult.Result);
            PopulateRemindersStatus();
            switch (queuedTaskResult.Exception)
            {
                case ServiceUnreachableException _:
                    DialogService.ShowNetworkProblemsToast();
                    break;
                // Success needs nothing more. A false result without an exception falls through to
                // the general error.
                case null when queuedTaskResult.Result:
                    // Here notifications should have been registered, we don't need to do anything else
                    break;
                default:
                    await DialogService.ShowGeneralErrorAlert();
                    break;
            }
        }

        void UpdateLocalNotificationSettings(bool requestResult = true)
        {
            var reminders = RemindersSections.SelectMany(s => s);
            foreach (var reminder in reminders)
            {
                // A failed request restores the last stored value instead of the shown one.
                var isOn = requestResult ? reminder.IsOn : reminder.StoredState;
                switch (reminder.Type)
                {
                    case ReminderType.NewToDo:
                        _localSettings.AlertNewToDo = isOn;
                        break;
                    case ReminderType.NewNote:
                        _localSettings.AlertNewNote = isOn;
                        break;
                    case ReminderType.LightlyWetDiaper:
                        _localSettings.AlertLightlyWetDiaper = isOn;
                        break;
                    case ReminderType.WetDiaper:
                        _localSettings.AlertWetDiaper = isOn;
                        break;
                    case ReminderType.ConsiderChangingDiaper:
                        _localSettings.AlertConsiderChangingDiaper = isOn;
                        break;
                    case ReminderType.Errors:
                        _localSettings.AlertErrors = isOn;
                        break;
                    case ReminderType.SomeUrineOverdue:
                        _localSettings.AlertSomeUrineOverdue = isOn;
                        break;
                    case ReminderType.ToDo:
                        _localSettings.TodoIntroCard = isOn;
                        // Turning an intro card off also clears its dismiss date, plus the dismiss
                        // count for some cards, so re-enabling starts afresh.
                        if (!isOn)
                            _localSettings.TodoIntroCardDismissDate = null;
                        break;
                    case ReminderType.UntrackedChanges:
                        _localSettings.UntrackedChangesIntroCard = isOn;
                        if (!isOn)
                            _localSettings.UntrackedChangesIntroCardDismissDate = null;
                        break;
                    case ReminderType.CareTeam:
                        _localSettings.CareTeamIntroCard = isOn;
                        if (!isOn)
                        {
                            _localSettings.CareTeamDismissCount = 0;
                            _localSettings.CareTeamIntroCardDismissDate = null;
                        }
                        break;
                    case ReminderType.MonthlyReport:
                        _localSettings.MonthlyReportIntroCard = isOn;
                        if (!isOn)
                            _localSettings.MonthlyReportIntroCardDismissDate = null;
                        break;
                    case ReminderType.Webshop:
                        _localSettings.WebshopIntroCard = isOn;
                        if (!isOn)
                        {
                            _localSettings.WebshopIntroCardDismissCount = 0;
                            _localSettings.WebshopIntroCardDismissDate = null;
                        }
                        break;
                    case ReminderType.Survey:
                        _localSettings.SurveyIntroCard = isOn;
                        if (!isOn)
                        {
                            _localSettings.SurveyIntroCardDismissCount = 0;
                            _localSettings.SurveyIntroCardDismissDate = null;
                        }
                        break;
                    case ReminderType.News:
                        _localSettings.NewsIntroCard = isOn;
                        if (!isOn)
                        {
                            _localSettings.NewsIntroCardDismissCount = 0;
                            _localSettings.NewsIntroCardDismissDate = null;
                        }
                        break;
                }
            }
        }

        void PopulateReminders()
        {
            // Local toggles save immediately and can always change. Push toggles go through remote
            // registration and can only turn on with permission.
            void AddItem(ICollection<RemindersItem> items, ReminderType type, string title, bool canAlwaysChangeState) =>
                items.Add(new RemindersItem(type, title,
                    canAlwaysChangeState ? UpdateLocalReminder : (Func<Task>)UpdateRemoteReminder,
                    canAlwaysChangeState ? null : (Func<bool>)(() => _notificationsPermissionGranted)));

            RemindersSections.Clear();

            // General reminders section
            var generalRemindersSection = new RemindersSection(ChangeIndicatorAvailable ? Localization.GeneralSection : null);
            AddItem(generalRemindersSection, ReminderType.NewToDo, Localization.NewToDo, false);
            AddItem(generalRemindersSection, ReminderType.NewNote, Localization.NewNote, false);
            RemindersSections.Add(generalRemindersSection);

            // Change indicator reminders section
            if (ChangeIndicatorAvailable)
            {
                var changeIndicatorRemindersSection = new RemindersSection(Localization.ChangeIndicatorSection);
                AddItem(changeIndicatorRemindersSection, ReminderType.LightlyWetDiaper, Localization.SomeUrine, false);
                AddItem(changeIndicatorRemindersSection, ReminderType.WetDiaper, Localization.Wet, false);
                AddItem(changeIndicatorRemindersSection, ReminderType.ConsiderChangingDiaper, Localization.Reminder, false);
                AddItem(changeIndicatorRemindersSection, ReminderType.Errors, Localization.Errors, false);
                AddItem(changeIndicatorRemindersSection, ReminderType.SomeUrineOverdue, Localization.SomeUrineOverdue, false);
                RemindersSections.Add(changeIndicatorRemindersSection);
            }

            // Other reminders section
            var otherRemindersSection = new RemindersSection(Localization.RemindersSectionTitle, Localization.RemindersSectionDescription, true);
            AddItem(otherRemindersSection, ReminderType.ToDo, Localization.ToDo, true);
            AddItem(otherRemindersSection, ReminderType.UntrackedChanges, Localization.UntrackedChange, true);
            AddItem(otherRemindersSection, ReminderType.CareTeam, Localization.CareTeam, true);
            AddItem(otherRemindersSection, ReminderType.Webshop, Localization.Webshop, true);
            AddItem(otherRemindersSection, ReminderType.MonthlyReport, Localization.MonthlyReport, true);
            AddItem(otherRemindersSection, ReminderType.News, Localization.TenaNews, true);
            AddItem(otherRemindersSection, ReminderType.Survey, Localization.Survey, true);
            RemindersSections.Add(otherRemindersSection);
        }

        void PopulateRemindersStatus()
        {
            // Push toggles show as on only when both the saved setting and the OS permission
            // allow. Intro-card toggles ignore permission.
            var reminders = RemindersSections.SelectMany(s => s);
            foreach (var reminder in reminders)
            {
                switch (reminder.Type)
                {
                    case ReminderType.NewToDo:
                        reminder.UpdateStoredState(_localSettings.AlertNewToDo && _notificationsPermissionGranted);
                        break;
                    case ReminderType.NewNote:
                        reminder.UpdateStoredState(_localSettings.AlertNewNote && _notificationsPermissionGranted);
                        break;
                    case ReminderType.LightlyWetDiaper:
                        reminder.UpdateStoredState(_localSettings.AlertLightlyWetDiaper && _notificationsPermissionGranted);
                        break;
                    case ReminderType.WetDiaper:
                        reminder.UpdateStoredState(_localSettings.AlertWetDiaper && _notificationsPermissionGranted);
                        break;
                    case ReminderType.ConsiderChangingDiaper:
                        reminder.UpdateStoredState(_localSettings.AlertConsiderChangingDiaper && _notificationsPermissionGranted);
                        break;
                    case ReminderType.Errors:
                        reminder.UpdateStoredState(_localSettings.AlertErrors && _notificationsPermissionGranted);
                        break;
                    case ReminderType.SomeUrineOverdue:
                        reminder.UpdateStoredState(_localSettings.AlertSomeUrineOverdue && _notificationsPermissionGranted);
                        break;
                    case ReminderType.ToDo:
                        reminder.UpdateStoredState(_localSettings.TodoIntroCard);
                        break;
                    case ReminderType.UntrackedChanges:
                        reminder.UpdateStoredState(_localSettings.UntrackedChangesIntroCard);
                        break;
                    case ReminderType.CareTeam:
                        reminder.UpdateStoredState(_localSettings.CareTeamIntroCard);
                        break;
                    case ReminderType.MonthlyReport:
                        reminder.UpdateStoredState(_localSettings.MonthlyReportIntroCard);
                        break;
                    case ReminderType.Webshop:
                        reminder.UpdateStoredState(_localSettings.WebshopIntroCard);
                        break;
                    case ReminderType.Survey:
                        reminder.UpdateStoredState(_localSettings.SurveyIntroCard);
                        break;
                    case ReminderType.News:
                        reminder.UpdateStoredState(_localSettings.NewsIntroCard);
                        break;
                }
            }
        }

        bool IsReminderOn(ReminderType type)
        {
            var item = RemindersSections.SelectMany(s => s).FirstOrDefault(r => r.Type == type);
            // A type not present in any section counts as off.
            return item?.IsOn ?? false;
        }

        #endregion
    }
}
