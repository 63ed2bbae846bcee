/*
 * Runs a modal for creating or editing a note. Prepare loads the incoming note, sets edit mode,
 * and chooses the title and button text. Each NoteText change re-checks whether the primary
 * command can run. SendRequest either queues a new note offline or sends a create or update to the
 * notebook service, then reports analytics and publishes a NoteCrudMessage. OnCloseAsync returns
 * Cancel when the text is unchanged, and otherwise returns Undo carrying both the new and the
 * original note.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Braritra.Shared.Localization;
using Braritra.Shared.Logging;
using Braritra.Shared.Models;
using Braritra.Shared.Rest.Models;
using Lucy.Core.Common.Models;
using Lucy.Core.Common.Models.Presentation;
using Lucy.Core.Common.Services.Localization;
using Lucy.Core.Common.ViewModels.Base;
using Lucy.Core.Services.LucyApi;
using Lucy.Core.Services.Notes;
using MvvmCross.Commands;
using MvvmCross.Plugin.Messenger;
using Localization = Lucy.Core.Common.Services.Localization.Localization;

namespace Lucy.Core.ViewModels.Add
{
	public class AddNoteViewModel : BaseInputModalViewModel<Note>
	{
		private readonly INotebookService _notebookService;
		private readonly IOfflineNotesStorageService _offlineNotesStorageService;
		private string _noteText;

		public int MaxTextLength => 2000;

		public AddNoteViewModel(INotebookService notebookService, IMvxMessenger messenger, IOfflineNotesStorageService offlineNotesStorageService) : base(messenger) =>
			(_notebookService, _offlineNotesStorageService, Localization) = (notebookService, offlineNotesStorageService, LocalizationService.Localized.NewNote);

		public Localization.NewNote Localization { get; }
		public string Title { get; private set; }
		protected override bool CanExecutePrimaryCommand => !string.IsNullOrEmpty(NoteText);

		protected override string SuccessMessage => Localization.NoteAdded;

		private void SetButtonText() => ButtonText = IsEditMode ? Localization.Update : Localization.Add;

		protected override async Task<bool> SendRequest()
		{
			// The edited note's NoteId is carried over so an update targets it, and a new note
			// gets 0.
			var note = new Note(NoteText) {NoteId = EditedItem?.NoteId ?? 0};
			ResponseData<CrudResult> result = null;
			// Only new notes take the offline path. An edit made without connectivity still goes
			// through the network request below.
			if (!IsEditMode && !NetworkConnectivityService.IsReachable)
			{
				await _offlineNotesStorageService.AddOfflineNoteAndSync(note, CancellationToken.None);
				return true;
			}

			// The response is captured in the lambda so its Id can be read once HandleRequestAsync
			// reports success. When it reports failure, nothing is tracked or published.
			if (!await HandleRequestAsync(Task.Run(async () => { result = IsEditMode 
							? await _notebookService.UpdateNoteAsync(note) 
							: await _notebookService.SendNoteAsync(note);
				return result; }), ErrorAction.Toast))
				return false;
			// For a created note, this replaces the placeholder 0 with the server-assigned Id
			// before analytics and the message see it.
			note.NoteId = result.Value.Id;
			AnalyticsHelper.TrackCrudEvent(note, (!IsEditMode ? CrudAction.Created : CrudAction.Updated), note.NoteId);
			_messenger.Publish(new Common.Messages.NoteCrudMessage(this, note, (!IsEditMode ? CrudAction.Created : CrudAction.Updated)));
			return true;
		}

		public override void Prepare(ModalParameter<Note> parameter)
		{
			// IsEditMode is assigned before Title and SetButtonText because both read it.
			EditedItem = parameter.OriginalPayload;
			NoteText = parameter.Payload?.Text;
			IsEditMode = parameter.IsEditMode;
			Title = IsEditMode ? Localization.EditNote : Localization.Title;
			SetButtonText();
		}

		protected override Task OnCloseAsync()
		{
			var newNote = new Note(NoteText) { NoteId = EditedItem?.NoteId ?? 0 };
			// Only the text is compared, and null counts as empty. Opening a new note and closing
			// with no text compares "" with "", so the result is Cancel. Editing "a" to "b" yields
			// Undo with the snackbar text, the new note and the original.
			var result = HaveEqualContent(newNote, EditedItem ?? new Note()) ? new ModalResult(ModalCloseType.Cancel) :
				new ModalResult(ModalCloseType.Undo, Localization.NoteCanceledSnackbar, newNote, EditedItem);
			return ReturnResult(result);
		}

		public string NoteText
		{
			get => _noteText;
			set
			{
				SetProperty(ref _noteText, value);
				// The primary command is enabled only while NoteText is non-empty, so each change
				// re-raises CanExecuteChanged.
				PrimaryCommand.RaiseCanExecuteChanged();
			}
		}

		private static bool HaveEqualContent(Note item1, Note item2) => (item1.Text ?? string.Empty) == (item2.Text ?? string.Empty);
	}
}
