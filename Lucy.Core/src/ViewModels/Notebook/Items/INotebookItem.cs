/*
 * Declares a notebook item whose only exposed member is its date.
 */
namespace Lucy.Core.ViewModels.Notebook.Items
{
    using System;

    public interface INotebookItem
    {
        DateTime Date { get; }
    }
}
