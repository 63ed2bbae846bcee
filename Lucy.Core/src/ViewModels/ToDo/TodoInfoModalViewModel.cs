using System;
using System.Threading.Tasks;
using Braritra.Shared.Logging;
using Braritra.Shared.Models;
using Lucy.Core.Common.Messages;
using Lucy.Core.Common.Models;
using Lucy.Core.Common.Models.Presentation;
using Lucy.Core.Common.Services.Localization;
using Lucy.Core.Common.Utilities;
using Lucy.Core.Common.ViewModels.Base;
using Lucy.Core.ViewModels.ToDo;
using MvvmCross.Commands;
using MvvmCross.ViewModels;
using Braritra.Shared.Localization;
using Lucy.Core.Services.LucyApi;

namespace Lucy.Core.ViewModels.ToDo
{
	public class TodoInfoModalViewModel : BaseViewModel, IMvxViewModel<ToDoListItem, ModalResult>
	{
		private readonly IToDoService _toDoService;
		private ToDoModel _model;

		public TodoInfoModalViewModel(IToDoService toDoService)
		{
			_toDoService = toDoService;

			Localization = LocalizationService.Localized.ToDo;
			CloseCommand = new MvxAsyncCommand(OnCloseAsync);
			PrimaryCommand = new MvxAsyncCommand(ChangeDoneStatusAsync);
			SecondaryCommand = new MvxAsyncCommand(OnSecondaryAsync);
		}

		public override bool ModalPresentation => true;

		public Common.Services.Localization.Localization.ToDo Localization { get; }

		public string Name { get; set; }

		public string Initials { get; set; }

		public bool IsOwner { get; set; }

		public string TitleDate { get; set; }

		public bool IsOverdue { get; set; }

		public string ToDoTitle => _model.Title;

		public string ToDoComment => _model.Comment;

		public bool HasComment => !string.IsNullOrEmpty(ToDoComment);

		public string ToDoDate { get; private set; }

		public bool HasDate => !string.IsNullOrEmpty(ToDoDate);

		public string PrimaryButtonText { get; private set; }

		public string SecondaryButtonText { get; private set; }

		public bool Done => _model.Done;

		public MvxAsyncCommand CloseCommand { get; }

		public MvxAsyncCommand PrimaryCommand { get; }

		public MvxAsyncCommand SecondaryCommand { get; }

		public void Prepare(ToDoListItem parameter)
		{
			_model = parameter.GetDto();
			Name = _model.IsItemOwner ? Localization.You : _model.UserDisplayName;
			Initials = _model.UserDisplayName.GetInitials();
			TitleDate = LucyFormat.Compose(LucyFormat.DateTime, parameter.CreatedDate);
			ToDoDate = parameter.DateText;
			IsOwner = parameter.IsOwner;
			IsOverdue = parameter.IsOverdue;

			PrimaryButtonText = Done ? Localization.DialogRestoreButton : Localization.DialogDoneButton;
			SecondaryButtonText = Done ? Localization.DialogDeleteButton : Localization.DialogEditButton;
		}

		public TaskCompletionSource<object> CloseCompletionSource { get; set; }

		public override void ViewDestroy(bool viewFinishing = true)
		{
			// The completion source is cancelled only when the view is finishing and its task is
			// still pending, so a result that has already been set is left alone.
			if (viewFinishing && CloseCompletionSource != null && !CloseCompletionSource.Task.IsCompleted)
			{
				CloseCompletionSource?.TrySetCanceled();
			}

			base.ViewDestroy(viewFinishing);
		}

		/// <summary>
		/// Sets the ToDo as done or undone.
		/// </summary>
		private async Task ChangeDoneStatusAsync()
		{
			// The request runs on a thread-pool task; HandleRequestAsync decides success, and on
			// failure this method does nothing more, so the modal stays open.
			var requestTask = Task.Run(async () => await _toDoService.ChangeDoneStatusAsync(_model.ToDoId, !_model.Done));

			if (await HandleRequestAsync(requestTask, ErrorAction.Toast))
			{
				// A new model: the list item keeps the old one until the list has moved it out of its old section.
				_model = new ToDoModel
				{
					ToDoId = _model.ToDoId,
					Title = _model.Title,
					Comment = _model.Comment,
					Date = _model.Date,
					HasTime = _model.HasTime,
					Done = !_model.Done,
					ModifiedDateTime = _model.ModifiedDateTime,
					UserDisplayName = _model.UserDisplayName,
					IsItemOwner = _model.IsItemOwner,
					CreatedDateTime = _model.CreatedDateTime
				};
				// The copy has Done flipped, so the event name, message and close result all
				// reflect the new state; ModifiedDateTime is carried over unchanged.
				AnalyticsHelper.TrackEvent(_model.Done ? "ToDo marked as done" : "ToDo marked as undone", _model.ToDoId);
				Messenger.Publish(new ToDoCrudMessage(this, _model, null, CrudAction.Updated));
				await NavigationService.Close(this, new ModalResult(ModalCloseType.Success, model: _model));
			}
		}

		/// <summary>
		/// Handles the delete if the to do is currently done. Otherwise, edit the to do
		/// </summary>
		private Task OnSecondaryAsync()
		{
			return Done ? DeleteToDoAsync() : NavigationService.Close(this, new ModalResult(ModalCloseType.Edit));
		}

		private Task OnCloseAsync()
		{
			_toDoService.Dispose();

			return NavigationService.Close(this, new ModalResult(ModalCloseType.Cancel));
		}

		private async Task DeleteToDoAsync()
		{
			var requestTask = Task.Run(async () => await _toDoService.DeleteToDoAsync(_model.ToDoId));

			if (await HandleRequestAsync(requestTask, ErrorAction.Toast))
			{
				AnalyticsHelper.TrackCrudEvent(_model, CrudAction.Deleted, _model.ToDoId);
				Messenger.Publish(new ToDoCrudMessage(this, _model, null, CrudAction.Deleted));
				// A successful delete closes with the Edit close type together with the deleted
				// text.
				await NavigationService.Close(this, new ModalResult(ModalCloseType.Edit, Localization.ToDoDeleted));
			}
		}
	}
}
