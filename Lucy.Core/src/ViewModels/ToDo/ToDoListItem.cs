using System;
using Lucy.Core.Common.Models;
using Lucy.Core.Common.Utilities;
using MvvmCross.ViewModels;

namespace Lucy.Core.ViewModels.ToDo
{
	public class ToDoListItem : MvxNotifyPropertyChanged, IToDoListItem
	{
		private ToDoModel _model;
		private readonly Common.Services.Localization.Localization.ToDo _localization;

		public ToDoListItem(ToDoModel model, Common.Services.Localization.Localization.ToDo localization)
		{
			_model = model;
			_localization = localization;
			SetDateText();
		}

		public int? Id => _model.ToDoId;

		public string Title => _model.Title;

		public bool IsOwner => _model.IsItemOwner;

		public string DateText { get; private set; }

		public DateTime? Date => _model.GetDate();

		public bool HasTime => _model.HasTime;

		public DateTime CreatedDate => _model.CreatedDateTime.ToLocalTime();

		public DateTime? CompletedDate => _model.Done ? _model.ModifiedDateTime?.ToLocalTime() : null;

		/// <summary>
		/// An overdue item counts as today even when its date is earlier.
		/// </summary>
		public bool IsTodaySection => !IsDoneSection && (Date?.Date == DateTime.Today || IsOverdue);

		public bool Done => _model.Done;

		/// <summary>
		/// An item completed today is not yet in the done section; it stays in the today or
		/// upcoming section until the local date passes its completion date.
		/// </summary>
		public bool IsDoneSection => Done && CompletedDate?.Date < DateTime.Today;

		public bool IsOverdue => _model.IsOverdue();

		/// <summary>
		/// Gets the DTO object.
		/// </summary>
		/// <returns>The DTO object.</returns>
		public ToDoModel GetDto()
		{
			if (_model == null)
			{
				throw new ArgumentNullException($"{nameof(ToDoModel)}");
			}

			return _model;
		}

		public void Update(ToDoModel toDo)
		{
			_model = toDo;
			SetDateText();
			RaiseAllPropertiesChanged();
		}

		private void SetDateText()
		{
			if (!Date.HasValue)
			{
				DateText = null;
				return;
			}

			// Overdue text is checked before today text because overdue items also satisfy
			// IsTodaySection.
			if (IsOverdue && !IsDoneSection)
			{
				var formattedDate = HasTime ? LucyFormat.Compose(LucyFormat.DateTime, Date) : LucyFormat.Compose(LucyFormat.Date, Date);
				DateText = $"{_localization.Overdue} {formattedDate}";
			}
			else if (IsTodaySection)
			{
				DateText = _localization.Today;

				if (_model.HasTime)
				{
					DateText += $", {LucyFormat.Compose(LucyFormat.Time, Date)}";
				}
			}
			else
			{
				DateText = HasTime ? LucyFormat.Compose(LucyFormat.DateTime, Date)
						 : LucyFormat.Compose(LucyFormat.Date, Date);
			}
		}
	}
}
