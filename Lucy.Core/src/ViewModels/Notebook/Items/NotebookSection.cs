/*
 * A dated header row for the notebook list, whose display text is fixed when it is built.
 */
using System;
using Lucy.Core.Common.Services.Localization;
using MvvmCross.ViewModels;

namespace Lucy.Core.ViewModels.Notebook.Items
{
    public class NotebookSection : MvxNotifyPropertyChanged, INotebookItem
    {
        private const string _sectionFullDateFormat = "dddd, MMM d";
        private const string _sectionDateFormat = "MMM d";

        private string _dateText;

        public NotebookSection(DateTime date, Lucy.Core.Common.Services.Localization.Localization.Notebook localization)
        {
            Date = date;
            // Today reads as the localized today word plus the month and day, e.g. "Mar 5". Other
            // days add the weekday, e.g. "Tuesday, Mar 5". Both formats use the current culture.
            DateText = Date.Date == DateTime.Today
                ? localization.Today + ", " + Date.ToString(_sectionDateFormat)
                : Date.ToString(_sectionFullDateFormat);
        }

        public DateTime Date { get; }
        public string DateText
        {
            get => _dateText;
            set => SetProperty(ref _dateText, value);
        }
    }
}
