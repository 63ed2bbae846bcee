/*
 * Keeps a notebook's observable list ordered, holding note items beside one section header per
 * calendar day that has notes. Each method wraps NoteModel data in NoteItems that share the vote
 * command and localization given at construction, and places entries with one shared comparer,
 * either by sorting or through Search. A day's section is added with its first note and removed
 * with its last, so every change to the list should go through these methods.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Lucy.Core.Common.Models;
using Lucy.Core.Common.Services.Localization;
using Lucy.Core.ViewModels.Notebook.Items;
using MvvmCross.ViewModels;
using Braritra.Shared.Utilities;

namespace Lucy.Core.ViewModels.Notebook
{
    public class NotebookHandler
    {
        private readonly Func<NoteItem, Task> _changeVoteCommand;
        private readonly Localization.Notebook _localization;
        /// <summary>
        /// Used for every sort and every Search, so one ordering governs both notes and section
        /// headers.
        /// </summary>
        private readonly NotebookListItemComparer _itemComparer = new NotebookListItemComparer();


        public NotebookHandler(Func<NoteItem, Task> changeVoteCommand,
            Localization.Notebook localization)
        {
            _changeVoteCommand = changeVoteCommand;
            _localization = localization;
        }


        public void ReplaceItems(IEnumerable<NoteModel> newItems,
            MvxObservableCollection<INotebookItem> collection)
        {
            if (newItems == null || !newItems.Any())
            {
                collection.Clear();
            }
            else
            {
                collection.ReplaceWith(CreateListWithSections(newItems));
            }
        }

        public void InsertItem(NoteModel model,
            MvxObservableCollection<INotebookItem> collection)
        {
            var item = new NoteItem(model, _changeVoteCommand, _localization);

            // The note goes in first, so the section check and the second Search below already see
            // it in the list.
            var insertLocation = collection.Search(item, _itemComparer);
            collection.Insert(insertLocation, item);

            // Sections are matched on the calendar day only, so a note at any time of a day that
            // already has a header adds none.
            if (collection.OfType<NotebookSection>().Any(s => s.Date == item.Date.Date))
            {
                return;
            }

            var section = new NotebookSection(item.Date.Date, _localization);

            insertLocation = collection.Search(section, _itemComparer);
            collection.Insert(insertLocation, section);
        }

        public void AddRange(IEnumerable<NoteModel> models,
            MvxObservableCollection<INotebookItem> collection)
        {
            if (!models.Any())
            {
                return;
            }

            var newListItems = models.Select(i => new NoteItem(i, _changeVoteCommand, _localization))
                .ToList();
            newListItems.Sort(_itemComparer);

            // The sorted batch is appended after the existing entries rather than merged with
            // them; only the new sections are positioned through Search.
            collection.AddRange(newListItems);

            // Each distinct day in the batch gets at most one header, and only if the list has
            // none for that day yet.
            foreach (var date in newListItems.Select(i => i.Date.Date).Distinct())
            {
                if (collection.OfType<NotebookSection>()
                    .Any(s => s.Date == date))
                {
                    continue;
                }

                var section = new NotebookSection(date, _localization);
                var insertLocation = collection.Search(section, _itemComparer);
                collection.Insert(insertLocation, section);
            }
        }

        public void UpdateItem(NoteModel model,
            MvxObservableCollection<INotebookItem> collection)
        {
            // A null model or one without an Id is ignored, and a note not found in the list is
            // left alone.
            if (model?.Id == null)
            {
                return;
            }

            collection
                .OfType<NoteItem>()
                .FirstOrDefault(i => i.Id == model.Id)?
                .UpdateItem(model);
        }

        public void DeleteItem(NoteItem item,
            MvxObservableCollection<INotebookItem> collection)
        {
            var itemsWithTheSameDateCount = collection.OfType<NoteItem>()
                .Count(i => i.Date.Date == item.Date.Date);

            // When this note is the last one on its day, that day's header is removed first,
            // located with Search.
            if (itemsWithTheSameDateCount == 1)
            {
                var section = collection.OfType<NotebookSection>()
                    .FirstOrDefault(s => s.Date == item.Date.Date);

                var deleteSectionLocation = collection.Search(section, _itemComparer);

                collection.RemoveAt(deleteSectionLocation);
            }

            collection.Remove(item);
        }


        private IEnumerable<INotebookItem> CreateListWithSections(IEnumerable<NoteModel> items)
        {
            var itemsList = items
                .Select(i => new NoteItem(i, _changeVoteCommand, _localization));

            // One section per distinct calendar day: two notes on one day and one on the next give
            // two sections beside three notes.
            var sections = itemsList.GroupBy(i => i.Date.Date,
                (date, _) => new NotebookSection(date, _localization));

            var listItems = new List<INotebookItem>();

            listItems.AddRange(itemsList);
            listItems.AddRange(sections);
            listItems.Sort(_itemComparer);

            return listItems;
        }
    }
}
