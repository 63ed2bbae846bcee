using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Braritra.Shared.Localization;
using Braritra.Shared.Rest.Models;
using Braritra.Shared.Utilities;
using Lucy.Core.Common.Models;
using Lucy.Core.Common.Services.Localization;
using Lucy.Core.Services.LucyApi;

namespace Lucy.Core.ViewModels.ToDo
{
	public class ToDoHandler
	{
		private readonly IToDoService _toDoService;
		private readonly Common.Services.Localization.Localization.ToDo _localization;

		/// <summary>
		/// Gives insertion and move positions in AddToDo and UpdateToDo; MergeLists sorts with its
		/// own instance of the same comparer.
		/// </summary>
		private readonly ToDoListComparer _comparer = new ToDoListComparer();

		/// <summary>
		/// Per-section item counts, headers excluded, plus flags saying whether each section's
		/// header row is in the list; UpdateHeaders reads both to decide which headers to insert or
		/// remove and at what index.
		/// </summary>
		private int _todayItemsCount;
		private int _upcomingItemsCount;
		private int _doneItemsCount;
		private bool _todayHeaderAdded;
		private bool _upcomingHeaderAdded;
		private bool _doneHeaderAdded;

		public ToDoHandler(IToDoService toDoService, ILocalizationService localizationService)
		{
			_toDoService = toDoService;
			_localization = localizationService.Localized.ToDo;
		}

		/// <summary>
		/// GETs the ToDos from remote service.
		/// </summary>
		public async Task<ResponseData<IList<IToDoListItem>>> GetToDos()
		{
			// We need to reset these on every request to avoid issues with cached data.
			_todayItemsCount = 0;
			_upcomingItemsCount = 0;
			_doneItemsCount = 0;
			_todayHeaderAdded = false;
			_upcomingHeaderAdded = false;
			_doneHeaderAdded = false;

			var response = await _toDoService.GetToDosAsync();
			var result = new ResponseData<IList<IToDoListItem>>
			{
				Error = response.Error,
				Source = response.Source
			};

			// With no value, the error and source are still passed back, but Value stays unset and
			// the counts and flags stay at zero and false.
			if (response.Value is null)
			{
				return result;
			}

			var todayToDoList = new List<ToDoListItem>();
			var upcomingToDoList = new List<ToDoListItem>();
			var doneToDoList = new List<ToDoListItem>();

			foreach (var todo in response.Value)
			{
				// An item that is in neither the today nor the done section goes to upcoming,
				// matching the order of tests in AdjustItemsCount and the comparer.
				var item = new ToDoListItem(todo, _localization);

				if (item.IsTodaySection)
				{
					todayToDoList.Add(item);
				}
				else if (item.IsDoneSection)
				{
					doneToDoList.Add(item);
				}
				else
				{
					upcomingToDoList.Add(item);
				}
			}

			result.Value = MergeLists(todayToDoList, upcomingToDoList, doneToDoList);

			return result;
		}

		public void AddToDo(ToDoModel toDo, IList<IToDoListItem> collection)
		{
			var item = new ToDoListItem(toDo, _localization);
			// The index from Search is used directly as the insertion point, so the new item lands
			// where the comparer places it among the existing items and headers.
			var index = collection.Search(item, _comparer);
			collection.Insert(index, item);
			// Counts must change before UpdateHeaders, which uses them to decide whether this
			// item's section now needs a header.
			AdjustItemsCount(item, true);
			UpdateHeaders(collection);
		}

		public void RemoveToDo(ToDoModel toDo, IList<IToDoListItem> collection)
		{
			// Matching is by Id; if no item matches, nothing changes, including the counts.
			var item = collection.OfType<ToDoListItem>().FirstOrDefault(i => i.Id == toDo.ToDoId);

			if (item == null)
			{
				return;
			}

			collection.Remove(item);
			AdjustItemsCount(item, false);
			UpdateHeaders(collection);
		}

		/// <summary>
		/// Update items whose state has changed on the daterange picker modal
		/// </summary>
		public void UpdateToDo(ToDoModel toDo, System.Collections.ObjectModel.ObservableCollection<IToDoListItem> collection)
		{
			if (toDo?.ToDoId == null)
			{
				return;
			}

			var currentItem = collection.OfType<ToDoListItem>().FirstOrDefault(i => i.Id == toDo.ToDoId);

			if (currentItem == null)
			{
				return;
			}

			var currentIndex = collection.IndexOf(currentItem);

			if (currentIndex < 0)
			{
				return;
			}

			AdjustItemsCount(currentItem, false);

			var updatedItem = new ToDoListItem(toDo, _localization);
			AdjustItemsCount(updatedItem, true);

			// Search runs while the item still sits at its old position, so the index it returns
			// counts that old slot.
			var newIndex = collection.Search(updatedItem, _comparer);
			currentItem.Update(toDo);

			// Since the previous item will be removed, we need to adjust the new index.
			if (newIndex > currentIndex)
			{
				// Example: currentIndex 2 and Search returns 5; once the item leaves slot 2 the
				// target shifts to 4, so the item is moved from 2 to 4.
				newIndex--;
			}

			// Index wasn't changed meaning that the item doesn't have to be moved, but its section may have changed.
			if (newIndex == currentIndex)
			{
				UpdateHeaders(collection);
				return;
			}

			// Move keeps the same item instance, so its properties, already refreshed by Update,
			// go with it to the new position.
			collection.Move(currentIndex, newIndex);
			UpdateHeaders(collection);
		}

		private IList<IToDoListItem> MergeLists(List<ToDoListItem> todayList, List<ToDoListItem> upcomingList, List<ToDoListItem> doneList)
		{
			_todayItemsCount = todayList.Count;
			_upcomingItemsCount = upcomingList.Count;
			_doneItemsCount = doneList.Count;

			// No headers exist yet, so UpdateHeaders inserts them among the sorted items using the
			// counts set above.
			var todoItems = new List<IToDoListItem>(todayList.Concat(upcomingList).Concat(doneList));
			todoItems.Sort(new ToDoListComparer());
			UpdateHeaders(todoItems);

			return todoItems;
		}

		/// <summary>
		/// Adds headers to the collection depending on the number of items in each section.
		/// Also removes headers that are no longer needed.
		/// </summary>
		private void UpdateHeaders(IList<IToDoListItem> collection)
		{
			// Headers are inserted in section order so each later offset can count the headers
			// already placed.
			if (_todayItemsCount > 0 && !_todayHeaderAdded)
			{
				collection.Insert(0, new ToDoListHeader(ToDoHeaderType.Today, _localization.Today));
				_todayHeaderAdded = true;
			}
			if (_upcomingItemsCount > 0 && !_upcomingHeaderAdded)
			{
				var todayOffset = _todayHeaderAdded ? _todayItemsCount + 1 : 0;
				collection.Insert(todayOffset, new ToDoListHeader(ToDoHeaderType.Upcoming, _localization.Upcoming));
				_upcomingHeaderAdded = true;
			}
			if (_doneItemsCount > 0 && !_doneHeaderAdded)
			{
				// Example: with 2 today, 3 upcoming and 1 done item, Today goes to 0, Upcoming to
				// 2 + 1 = 3, and Done to (2 + 1) + (3 + 1) = 7.
				var doneHeaderIndex = 0;
				if (_todayHeaderAdded)
				{
					doneHeaderIndex += _todayItemsCount + 1;
				}
				if (_upcomingHeaderAdded)
				{
					doneHeaderIndex += _upcomingItemsCount + 1;
				}
				collection.Insert(doneHeaderIndex, new ToDoListHeader(ToDoHeaderType.Done, _localization.Done));
				_doneHeaderAdded = true;
			}
			// Removal runs after insertion and finds each header by its type, so an emptied
			// section loses its header wherever it sits.
			if (_todayItemsCount == 0 && _todayHeaderAdded)
			{
				var header = collection.OfType<ToDoListHeader>().FirstOrDefault(h => h.Type == ToDoHeaderType.Today);
				var headerIndex = collection.IndexOf(header);
				collection.RemoveAt(headerIndex);
				_todayHeaderAdded = false;
			}
			if (_upcomingItemsCount == 0 && _upcomingHeaderAdded)
			{
				var header = collection.OfType<ToDoListHeader>().FirstOrDefault(h => h.Type == ToDoHeaderType.Upcoming);
				var headerIndex = collection.IndexOf(header);
				collection.RemoveAt(headerIndex);
				_upcomingHeaderAdded = false;
			}
			if (_doneItemsCount == 0 && _doneHeaderAdded)
			{
				var header = collection.OfType<ToDoListHeader>().FirstOrDefault(h => h.Type == ToDoHeaderType.Done);
				var headerIndex = collection.IndexOf(header);
				collection.RemoveAt(headerIndex);
				_doneHeaderAdded = false;
			}
		}

		/// <summary>
		/// Adjusts the appropriate section items count based on whether ToDo was added or removed.
		/// </summary>
		/// <param name="increment">Indicates whether an item was added or removed.</param>
		private void AdjustItemsCount(ToDoListItem item, bool increment)
		{
			// Sections are tested in the same order as in GetToDos and the comparer, so each item
			// is counted in the section where it is placed.
			if (item.IsTodaySection)
			{
				_todayItemsCount += increment ? 1 : -1;
			}
			else if (item.IsDoneSection)
			{
				_doneItemsCount += increment ? 1 : -1;
			}
			else
			{
				_upcomingItemsCount += increment ? 1 : -1;
			}
		}
	}
}
