/*
 * Runs a modal form that records a new diaper change or edits an existing one. Prepare fills the
 * five event toggles, the UTC timestamp, the comment and the title from the modal parameter, and
 * Initialize then picks the button text from the edit mode that Prepare set. Each toggle tap goes
 * through SelectedEventChangedCommand, which re-evaluates whether the primary command may run.
 * SendRequest turns the current form state into a DiaperChange, adds or updates it through the
 * service, patches in the returned id and user names, then records analytics and publishes a CRUD
 * message. OnCloseAsync compares the form with the original entry and returns either a plain
 * cancel or an undoable result.
 */
using MvvmCross.ViewModels;
using MvvmCross.Commands;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MvvmCross.Plugin.Messenger;
using Lucy.Core.CI.Models;
using Lucy.Core.Common.Security;
using Lucy.Core.Common.Services.Localization;
using Lucy.Core.Common.Utilities;
using Lucy.Core.Common.ViewModels.Base;
using Lucy.Core.Common.Models;
using Lucy.Core.Common.Models.Presentation;
using Lucy.Core.CI.Services.LucyApi;
using Lucy.Core.CI.Messages;
using Lucy.Core.Common.ViewModels;
using Braritra.Shared.Localization;
using Braritra.Shared.Logging;
using Braritra.Shared.Rest.Models;
using static Lucy.Core.Common.Services.Localization.Localization;

namespace Lucy.Core.CI.ViewModels
{
    public class TrackChangeViewModel : BaseInputModalViewModel<DiaperChange>
    {
        /// <summary>
        /// One toggle in the event list; Selected raises property-changed so a bound view follows
        /// it, and CanDeselect set to false locks the toggle in its current state.
        /// </summary>
        public class EventItem : MvxNotifyPropertyChanged
        {
            private bool _selected;

            public EventItem(EventType eventType, string eventName, bool selected = false, bool canDeselect = true, bool hiddenIcon = false)
            {
                HiddenIcon = hiddenIcon;
                EventName = eventName;
                EventType = eventType;
                CanDeselect = canDeselect;
                Selected = selected;
            }

            public string EventName { get; }

            public EventType EventType { get; }

            /// <summary>
            /// Equals the enum member name, for example "Feces" for EventType.Feces.
            /// </summary>
            public string Id => EventType.ToString();

            public bool CanDeselect { get; }

            public bool HiddenIcon { get; }

            public bool Selected
            {
                get => _selected;
                set => SetProperty(ref _selected, value);
            }
        }

        /// <summary>
        /// Each member matches one boolean flag of DiaperChange, and PrepareDiaperChange reads the
        /// flags back by this type.
        /// </summary>
        public enum EventType
        {
            SkinIrritation,
            Feces,
            Leakage,
            ChangedAbsorbentProduct,
            ToiletVisit
        }

        private readonly IDiaperChangeService _diaperChangeService;
        private readonly ISecurityManager _securityManager;

        /// <summary>
        /// Read once when the view model is built, so the same value is both the default timestamp
        /// in Prepare and the baseline in OnCloseAsync; an untouched new entry therefore compares
        /// equal to its baseline.
        /// </summary>
        private readonly DateTime _defaultTimestamp = DateTimeHelper.UtcNowRoundedToMinutes;

        private DateTime _changeDateUtc;
        private string _commentText;

        /// <summary>
        /// Exposed for binding by the view; this class does not shorten CommentText itself.
        /// </summary>
        public int MaxCommentLength => 256;

        protected override string SuccessMessage => Localization.ChangeTracked;

        public TrackChangeViewModel(IDiaperChangeService diaperChangeService, IMvxMessenger messenger, ISecurityManager securityManager)
            : base(messenger)
        {
            _diaperChangeService = diaperChangeService;
            _securityManager = securityManager;

            Localization = LocalizationService.Localized.TrackChange;

            SelectedEventChangedCommand = new MvxCommand<EventItem>(OnEventChanged);
        }

        /// <summary>
        /// Toggles the item only when it may be deselected, but still refreshes the primary command
        /// each time, since CanExecutePrimaryCommand depends on whether any item is selected.
        /// </summary>
        private void OnEventChanged(EventItem item)
        {
            if (item.CanDeselect)
            {
                item.Selected = !item.Selected;
            }

            PrimaryCommand.RaiseCanExecuteChanged();
        }

        public MvxCommand<EventItem> SelectedEventChangedCommand { get; }

        public TrackChange Localization { get; }

        public string Title { get; private set; }

        public override async Task Initialize()
        {
            await base.Initialize();

            // Must run after Prepare, because IsEditMode is assigned there.
            SetButtonText();
        }

        private void SetButtonText()
        {
            ButtonText = IsEditMode ? Localization.Update : Localization.Add;
        }

        /// <summary>
        /// Example: with all five toggles off, or while a request is loading, the primary command
        /// is disabled; a single selected toggle is enough to enable it.
        /// </summary>
        protected override bool CanExecutePrimaryCommand => !IsLoading && Events.Any(e => e.Selected);

        /// <summary>
        /// False only for an edited entry reported by the change indicator; with no EditedItem the
        /// date can be changed.
        /// </summary>
        public bool CanChangeDate => EditedItem?.ReportedByChangeIndicator != true;

        protected override async Task<bool> SendRequest()
        {
            var request = PrepareDiaperChange();
            // An id of 0 marks a new entry, because PrepareDiaperChange uses 0 whenever there is
            // no EditedItem.
            var newChange = request.DiaperChangeId == 0;

            ResponseData<CrudResult> result = null;
            // The closure stores the response in result so it can be read after HandleRequestAsync
            // has awaited the task.
            var task = Task.Run(async () =>
            {
                if (newChange)
                {
                    result = await _diaperChangeService.AddDiaperChangeAsync(request);
                }
                else
                {
                    result = await _diaperChangeService.UpdateDiaperChangeAsync(request);
                }

                return result;
            });

            // On failure nothing is patched, tracked or published; result.Value is read only after
            // this check succeeds.
            if (!await HandleRequestAsync(task))
            {
                return false;
            }

            // Passing by ref makes the id and user-name edits land in request whether DiaperChange
            // is a class or a struct.
            UpdateDiaperChange(ref request, newChange, result.Value.Id);

            AnalyticsHelper.TrackCrudEvent(request,
                newChange ? Braritra.Shared.Models.CrudAction.Created : Braritra.Shared.Models.CrudAction.Updated,
                request.DiaperChangeId,
                ("ReportedByChangeIndicator", request.ReportedByChangeIndicator.ToString()));

            // The message carries the saved state together with EditedItem, which is null for a
            // new entry.
            _messenger.Publish(
                new DiaperChangeCrudMessage(
                    this,
                    request,
                    EditedItem,
                    newChange ? Braritra.Shared.Models.CrudAction.Created : Braritra.Shared.Models.CrudAction.Updated));

            return true;
        }

        /// <summary>
        /// A new entry gets the current user as creator and no modifier; an update keeps the
        /// creator from EditedItem and sets the current user as modifier. Both paths mark the entry
        /// as owned.
        /// </summary>
        private void UpdateDiaperChange(ref DiaperChange change, bool newChange, int id)
        {
            change.DiaperChangeId = id;
            change.CreatedAppUserName = newChange ? _securityManager.User?.Profile?.DisplayName : EditedItem?.CreatedAppUserName;
            change.ModifiedAppUserName = newChange ? null : _securityManager.User?.Profile?.DisplayName;
            change.IsOwner = true;
        }

        /// <summary>
        /// Builds a snapshot of the form: each flag is true when the matching toggle is selected,
        /// and the id and ReportedByChangeIndicator are carried over from EditedItem, or 0 and
        /// false when it is null.
        /// </summary>
        private DiaperChange PrepareDiaperChange()
        {
            return new DiaperChange
            {
                DiaperChangeId = EditedItem?.DiaperChangeId ?? 0,
                Timestamp = ChangeDateUtc,
                Feces = Events.Any(e => e.EventType == EventType.Feces && e.Selected),
                Leakage = Events.Any(e => e.EventType == EventType.Leakage && e.Selected),
                SkinIrritation = Events.Any(e => e.EventType == EventType.SkinIrritation && e.Selected),
                ChangedAbsorbentProduct = Events.Any(e => e.EventType == EventType.ChangedAbsorbentProduct && e.Selected),
                ToiletVisit = Events.Any(e => e.EventType == EventType.ToiletVisit && e.Selected),
                Comment = CommentText,
                ReportedByChangeIndicator = EditedItem?.ReportedByChangeIndicator ?? false
            };
        }

        /// <summary>
        /// EditedItem is assigned first because the absorbent-product toggle below reads it; the
        /// field values themselves come from Payload, not from OriginalPayload.
        /// </summary>
        public override void Prepare(ModalParameter<DiaperChange> parameter)
        {
            EditedItem = parameter.OriginalPayload;
            // The ChangeDateUtc setter throws for a non-UTC kind, so a payload timestamp must have
            // DateTimeKind.Utc.
            ChangeDateUtc = parameter.Payload?.Timestamp ?? _defaultTimestamp;

            // For an entry reported by the change indicator, the absorbent-product toggle is
            // forced on and cannot be turned off, so such an entry keeps at least one selected
            // event and the primary command stays enabled. The array order is the display order.
            Events = new[]
            {
                new EventItem(EventType.ChangedAbsorbentProduct, Localization.ChangedAbsorbentProduct, parameter.Payload?.ChangedAbsorbentProduct == true || EditedItem?.ReportedByChangeIndicator == true, EditedItem?.ReportedByChangeIndicator != true),
                new EventItem(EventType.SkinIrritation, Localization.RedSkin, parameter.Payload?.SkinIrritation == true),
                new EventItem(EventType.Feces, Localization.FaecalEpisode, parameter.Payload?.Feces == true),
                new EventItem(EventType.Leakage, Localization.Leakage, parameter.Payload?.Leakage == true),
                new EventItem(EventType.ToiletVisit, Localization.ToiletVisit, parameter.Payload?.ToiletVisit == true),
            };

            CommentText = parameter.Payload?.Comment;

            IsEditMode = parameter.IsEditMode;
            Title = IsEditMode ? Localization.EditChange : Localization.Title;
        }

        /// <summary>
        /// The service is disposed before the comparison and is not used again here. A new entry is
        /// compared against a blank entry with the default timestamp, so closing an untouched form
        /// yields Cancel; any difference yields Undo with the snackbar text, the edited state and
        /// the original.
        /// </summary>
        protected override Task OnCloseAsync()
        {
            _diaperChangeService.Dispose();

            var changed = PrepareDiaperChange();
            var original = EditedItem ?? new DiaperChange
            {
                Timestamp = _defaultTimestamp,
            };

            return HaveEqualContent(changed, original)
                ? ReturnResult(new ModalResult(ModalCloseType.Cancel, null, null, null))
                : ReturnResult(new ModalResult(ModalCloseType.Undo, Localization.TrackChangeCanceledSnackbar, changed, original));
        }

        /// <summary>
        /// A null comment equals an empty one. The id, ReportedByChangeIndicator and user names are
        /// not compared, so two entries that differ only in these count as equal.
        /// </summary>
        private static bool HaveEqualContent(DiaperChange item1, DiaperChange item2)
        {
            return (item1.Comment ?? string.Empty) == (item2.Comment ?? string.Empty)
                   && item1.Timestamp == item2.Timestamp
                   && item1.ChangedAbsorbentProduct == item2.ChangedAbsorbentProduct
                   && item1.Feces == item2.Feces
                   && item1.Leakage == item2.Leakage
                   && item1.SkinIrritation == item2.SkinIrritation
                   && item1.ToiletVisit == item2.ToiletVisit;
        }

        /// <summary>
        /// Rejects Local and Unspecified kinds with ArgumentException; on an actual change it also
        /// notifies DateText and TimeText, which are derived from this value.
        /// </summary>
        public DateTime ChangeDateUtc
        {
            get => _changeDateUtc;
            set
            {
                if (value.Kind != DateTimeKind.Utc)
                {
                    throw new ArgumentException();
                }

                if (SetProperty(ref _changeDateUtc, value))
                {
                    RaisePropertyChanged(nameof(DateText));
                    RaisePropertyChanged(nameof(TimeText));
                }
            }
        }

        public DateTime ChangeDateLocal => ChangeDateUtc.ToLocalTime();

        /// <summary>
        /// Both texts convert the stored UTC value to local time only for display.
        /// </summary>
        public string DateText => LucyFormat.Compose(LucyFormat.Date, ChangeDateUtc.ToLocalTime());

        public string TimeText => LucyFormat.Compose(LucyFormat.Time, ChangeDateUtc.ToLocalTime());

        /// <summary>
        /// Assigned in Prepare, so it is null before Prepare runs.
        /// </summary>
        public IList<EventItem> Events { get; private set; }

        public string CommentText
        {
            get => _commentText;
            set => SetProperty(ref _commentText, value);
        }
    }
}
