/*
 * Orders notebook rows newest first by Date and puts a section header ahead of any note from the
 * same calendar day, so each header leads its day's notes.
 */
using System;
using System.Collections.Generic;

namespace Lucy.Core.ViewModels.Notebook.Items
{
    public class NotebookListItemComparer : IComparer<INotebookItem>
    {
        public int Compare(INotebookItem x, INotebookItem y)
        {
            if (x is NoteItem noteItemX && y is NotebookSection notebookSectionY)
            {
                // The section Date is compared to the note's Date.Date, so the header match holds
                // only when the section date has no time part.
                return noteItemX.Date.Date == notebookSectionY.Date ? 1 : y.Date.CompareTo(x.Date);
            }

            if (x is NotebookSection notebookSectionX && y is NoteItem noteItemY)
            {
                return noteItemY.Date.Date == notebookSectionX.Date ? -1 : y.Date.CompareTo(x.Date);
            }

            return y.Date.CompareTo(x.Date);
        }
    }
}
