/*
 * Modal view model for adding, editing and deleting a to-do. Prepare fills the form from the modal
 * parameter. The date is stored as UTC: a value with a time is converted as an instant, while a
 * date-only value keeps its calendar day as midnight under a relabeled Kind. The primary flow's
 * SendRequest adds when the id is 0 and updates otherwise, the secondary command deletes, and
 * closing compares the form with the original item to choose an Undo or Cancel result.
 */
using System;
using System.Threading.Tasks;
using Lucy.Core.Common.Messages;
using Lucy.Core.Common.Models;
using Lucy.Core.Common.Models.Presentation;
using Lucy.Core.Common.Utilities;
using Lucy.Core.Common.ViewModels.Base;
using Lucy.Core.Services.LucyApi;
using MvvmCross.Commands;
using MvvmCross.Plugin.Messenger;
using Braritra.Shared.Logging;
using Braritra.Shared.Models;
using Braritra.Shared.Rest.Models;
using Lucy.Core.Common.Security;

namespace Lucy.Core.ViewModels.Add
{
    public class AddToDoViewModel : BaseInputModalViewModel<ToDoModel>
    {
        private readonly IToDoService _toDoService;
        private readonly ISecurityManager _securityManager;
        /// <summary>
        /// Always of Utc kind when set. Without a time it holds the local calendar day at midnight,
        /// relabeled and not converted.
        /// </summary>
        private DateTime? _toDoDateUtc;
        private bool _hasTime;
        private string _toDoTitle;
        private string _comment;
        private bool _isOwner;
        private string _username;
        private string _createdDate;

        public AddToDoViewModel(
            IMvxMessenger messenger, 
            IToDoService toDoService,
            ISecurityManager securityManager)
            : base(messenger)
        {
            _toDoService = toDoService;
            _securityManager = securityManager;
            Localization = LocalizationService.Localized.ToDo;

            SecondaryCommand = new MvxAsyncCommand(OnSecondaryAsync);
        }

        /// <summary>
        /// These limits are exposed for the view; nothing in this class enforces them.
        /// </summary>
        public int MaxTitleLength => 50;

        public int MaxCommentLength => 800;

        #region Commands
        public Common.Services.Localization.Localization.ToDo Localization { get; }

        public MvxAsyncCommand SecondaryCommand { get; }

        public bool CanAddTime => ToDoDateUtc.HasValue;

        public DateTime? ToDoDateUtc
        {
            get => _toDoDateUtc;
            set
            {
                // Only null or Utc-kind values are accepted; Local or Unspecified kinds throw.
                if (value.HasValue && value.Value.Kind != DateTimeKind.Utc)
                {
                    throw new ArgumentOutOfRangeException();
                }
                
                SetProperty(ref _toDoDateUtc, value);

                // The dependent properties are raised on every assignment, even when the value did
                // not change.
                RaisePropertyChanged(nameof(CanAddTime));
                RaisePropertyChanged(nameof(DateText));
                RaisePropertyChanged(nameof(TimeText));
                RaisePropertyChanged(nameof(ToDoDateLocal));
            }
        }

        public DateTime? ToDoDateLocal
        {
            // With no time, the stored midnight is only relabeled Local, so the day never shifts.
            // With a time, the value is converted: 14:00 UTC reads 16:00 in a UTC+2 zone.
            get => ToDoDateUtc == null
                ? (DateTime?) null
                : !HasTime
                ? DateTime.SpecifyKind(ToDoDateUtc.Value, DateTimeKind.Local)
                : ToDoDateUtc.Value.ToLocalTime();
            set
            {
                if (value == null)
                {
                    ToDoDateUtc = null;
                    return;
                }
                
                if (value.Value.Kind != DateTimeKind.Local)
                {
                    throw new ArgumentOutOfRangeException();
                }

                // The branch depends on HasTime, so callers must set HasTime before assigning
                // here. A date-only value becomes midnight of the same calendar day labeled Utc.
                if (HasTime)
                {
                    ToDoDateUtc = value.Value.ToUniversalTime();
                }
                else
                {
                    ToDoDateUtc = DateTime.SpecifyKind(value.Value, DateTimeKind.Utc).Date;
                }
            }
        }

        public void ClearDate()
        {
            HasTime = false;
            ToDoDateUtc = null;
        }

        public void ClearTime()
        {
            // The local value is read before HasTime changes, because the getter's meaning depends
            // on HasTime. Stored 14:00 UTC in UTC+2 reads 16:00 local, and its day is then stored
            // as midnight labeled Utc.
            var date = ToDoDateLocal;
            HasTime = false;
            ToDoDateLocal = date?.Date;
        }

        public void SetDate(DateTime date)
        {
            date = DateTime.SpecifyKind(date, DateTimeKind.Local);

            if (HasTime)
            {
                // When a time is already set, the new day keeps the existing local time of day.
                date = date.Date.Add(ToDoDateLocal.Value.TimeOfDay);
            }
            
            ToDoDateLocal = date;
        }

        public void SetTime(TimeSpan time)
        {
            if (!CanAddTime)
            {
                throw new InvalidOperationException();
            }

            var date = ToDoDateLocal.Value.Date.Add(time);
            
            // HasTime is set first so that the setter below converts the value as an instant
            // instead of truncating it to the date.
            HasTime = true;

            ToDoDateLocal = date;
        }

        #endregion

        #region Properties

        public bool HasTime
        {
            get => _hasTime;
            set
            {
                // TimeText is raised only when HasTime actually changes.
                if (SetProperty(ref _hasTime, value))
                {
                    RaisePropertyChanged(nameof(TimeText));
                }
            }
        }

        public string DateText => !ToDoDateLocal.HasValue
            ? Localization.AddDate
            : LucyFormat.Compose(LucyFormat.Date, ToDoDateLocal);

        public string TimeText => !HasTime
            ? Localization.AddTime
            : LucyFormat.Compose(LucyFormat.Time, ToDoDateLocal);

        public string ToDoTitle
        {
            get => _toDoTitle;

            set
            {
                // Primary command availability depends on the title through
                // CanExecutePrimaryCommand.
                if (SetProperty(ref _toDoTitle, value))
                {
                    PrimaryCommand.RaiseCanExecuteChanged();
                }
            }
        }

        public string Comment
        {
            get => _comment;
            set => SetProperty(ref _comment, value);
        }

        public bool IsOwner
        {
            get => _isOwner;
            set => SetProperty(ref _isOwner, value);
        }

        public string Username
        {
            get => _username;
            set => SetProperty(ref _username, value);
        }

        public string CreatedDate
        {
            get => _createdDate;
            set => SetProperty(ref _createdDate, value);
        }

        public string Initials { get; set; }

        #endregion

        /// <summary>
        /// A null, empty or whitespace-only title disables the primary command.
        /// </summary>
        protected override bool CanExecutePrimaryCommand =>
            !string.IsNullOrWhiteSpace(ToDoTitle);

        protected override async Task<bool> SendRequest()
        {
            var toDo = PrepareToDo();
            var isAdding = toDo.ToDoId == 0;
            // result is assigned inside the Task.Run lambda and read only after HandleRequestAsync
            // reports success.
            ResponseData<CrudResult> result = null;

            if (!await HandleRequestAsync(Task.Run(async () =>
                result = isAdding
                    ? await _toDoService.AddToDoAsync(new Common.Models.ToDo(toDo))
                    : await _toDoService.UpdateToDoAsync(new Common.Models.ToDo(toDo)))))
            {
                return false;
            }

            // For an add, this takes the server-assigned id; the model published below carries
            // that id.
            toDo.ToDoId = result.Value.Id;

            AnalyticsHelper.TrackCrudEvent(toDo, isAdding ? CrudAction.Created : CrudAction.Updated, toDo.ToDoId);

            // The message carries both the new model and the original item (null when adding).
            _messenger.Publish(new ToDoCrudMessage(this, toDo, EditedItem, isAdding ? CrudAction.Created : CrudAction.Updated));

            return true;
        }

        /// <summary>
        /// Builds the model from the form. Fields this modal does not edit come from EditedItem, or
        /// from defaults for a new item: owner true, created now in UTC, and the display name from
        /// the current user's profile.
        /// </summary>
        private ToDoModel PrepareToDo()
        {
            return new ToDoModel
            {
                ToDoId = EditedItem?.ToDoId ?? 0,
                Title = ToDoTitle,
                Comment = Comment,
                Date = !HasTime ? ToDoDateUtc?.Date : ToDoDateUtc,
                HasTime = HasTime,
                Done = EditedItem?.Done ?? false,
                UserDisplayName = EditedItem?.UserDisplayName ?? _securityManager.User.Profile?.DisplayName,
                IsItemOwner = EditedItem?.IsItemOwner ?? true,
                CreatedDateTime = EditedItem?.CreatedDateTime ?? DateTime.UtcNow,
                ModifiedDateTime = EditedItem?.ModifiedDateTime
            };
        }

        #region Overridden

        public override void Prepare(ModalParameter<ToDoModel> parameter)
        {
            // The form's values come from Payload, while EditedItem, which supplies the id, the
            // unedited fields and the baseline on close, comes from OriginalPayload.
            EditedItem = parameter.OriginalPayload;
            IsEditMode = parameter.IsEditMode;
            // The date is assigned before HasTime; a payload Date that is not null and not Utc
            // kind throws here.
            ToDoDateUtc = parameter.Payload?.Date;
            HasTime = parameter.Payload?.HasTime ?? false;
            ToDoTitle = parameter.Payload?.Title;
            Comment = parameter.Payload?.Comment;
            IsOwner = parameter.Payload?.IsItemOwner ?? false;
            Username = IsOwner ? Localization.You : parameter.Payload?.UserDisplayName;
            Initials = UsernameInitialsHelper.GetInitials(parameter.Payload?.UserDisplayName);
            CreatedDate = LucyFormat.Compose(LucyFormat.DateTime, parameter.Payload?.CreatedDateTime);
            SetButtonText();
        }

        protected override string SuccessMessage => Localization.ToDoAdded;

        #endregion

        private void SetButtonText()
        {
            ButtonText = IsEditMode ? Localization.Save : Localization.Add;
        }

        protected override Task OnCloseAsync()
        {
            // The service is disposed before the close result is produced.
            _toDoService.Dispose();

            var model = PrepareToDo();

            // A new item is compared with an empty model, so any typed title, comment or date
            // makes closing return Undo.
            var previousModel = EditedItem ?? new ToDoModel();

            if (!HaveEqualContent(model, previousModel))
            {
                return ReturnResult(new ModalResult(ModalCloseType.Undo, Localization.AddToDoCanceledSnackbar, model, previousModel));
            }

            return ReturnResult(new ModalResult(ModalCloseType.Cancel));

        }

        /// <summary>
        /// Null and empty strings count as equal. Done, ownership and timestamps are not compared.
        /// </summary>
        private static bool HaveEqualContent(ToDoModel item1, ToDoModel item2)
        {
            return (item1.Comment ?? string.Empty) == (item2.Comment ?? string.Empty) && 
                   Nullable.Equals(item1.Date, item2.Date) && 
                   item1.HasTime == item2.HasTime &&
                   (item1.Title ?? string.Empty) == (item2.Title ?? string.Empty);
        }

        #region Secondary Commands

        /// <summary>
        /// Deletes by the id from PrepareToDo, which is EditedItem's id or 0. On success the modal
        /// closes with an Undo result that carries the deleted model.
        /// </summary>
        private async Task OnSecondaryAsync()
        {
            var toDo = PrepareToDo();

            if (await HandleRequestAsync(Task.Run(() =>
                _toDoService.DeleteToDoAsync(toDo.ToDoId))))
            {
                await ReturnResult(new ModalResult(ModalCloseType.Undo, Localization.ToDoDeleted, toDo));
            }
        }

        #endregion
    }
}
