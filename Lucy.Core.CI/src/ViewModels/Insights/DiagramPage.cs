/*
 * Models one seven-day page of a diagram. The constructor builds one item per day from a start
 * date, and the page keeps a list of diaper changes that UpdateDiagramValues filters, counts per
 * local day and scales into bar heights. Add, remove and update each change that list and then
 * recount with the given filter. Item selection is funnelled through ItemSelectionChanged, which
 * deselects every other item and then reports to the page's own callback, guarded by a flag so
 * that the deselections it causes don't re-enter it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Braritra.Shared.Utilities;
using Lucy.Core.CI.Models;
using Lucy.Core.Common.Services.Localization;
using MvvmCross.ViewModels;

namespace Lucy.Core.CI.ViewModels.Insights
{
	public class DiagramPage : MvxViewModel
	{
		private readonly Action<DiagramPage> _selectionChangedCallback;
		private bool _isLoading;

		private readonly DisposableFlag _selectionInProgress = new DisposableFlag();

		internal IList<DiaperChange> DiaperChanges { get; set; } = new List<DiaperChange>();

		public DiagramPage()
		{
			Items = new List<DiagramItem>();
		}

		public DiagramPage(DateTime startDate, Localization.Insights localization, Action<DiagramPage> selectionChangedCallback)
		{
			StartDate = startDate;
			_selectionChangedCallback = selectionChangedCallback;

			// Create 7 days, starting from the start date
			var items = new DiagramItem[7];
			for (var i = 0; i < items.Length; i++)
			{
				var date = startDate.AddDays(i);
				var dayLabel = GetLocalizedDayOfWeek(localization, date.DayOfWeek);
				// The selected label is the localized 'today' text for the current day, otherwise
				// the date in the current culture's "MMM d" form, e.g. "Mar 5".
				var selectedDayLabel = date == DateTime.Today ? localization.Today : date.ToString(DiagramItem.DateFormat);
				items[i] = new DiagramItem(date, dayLabel, selectedDayLabel, ItemSelectionChanged);
			}

			Items = items;
		}

		internal IEnumerable<DiaperChange> UpdateDiagramValues(HistoryFilter filter)
		{
			// A filter value not handled below leaves this null, so every item gets 0 and null is
			// returned.
			IEnumerable<DiaperChange> diaperChanges = null;

			switch (filter)
			{
				case HistoryFilter.Leakages:
					diaperChanges = DiaperChanges.Where(m => m.Leakage);
					break;
				case HistoryFilter.Feces:
					diaperChanges = DiaperChanges.Where(m => m.Feces);
					break;
				case HistoryFilter.RedSkin:
					diaperChanges = DiaperChanges.Where(m => m.SkinIrritation);
					break;
				case HistoryFilter.ToiletVisits:
					diaperChanges = DiaperChanges.Where(m => m.ToiletVisit);
					break;
				case HistoryFilter.Changes:
					diaperChanges = DiaperChanges.Where(m => m.ChangedAbsorbentProduct);
					break;
				case HistoryFilter.Default:
					diaperChanges = DiaperChanges;
					break;
			}

			// Changes are grouped by the calendar date of their timestamp converted to local time.
			var changesGroupByDay = diaperChanges?.GroupBy(m => m.Timestamp.ToLocalTime().Date);

			foreach (var item in Items)
			{
				// Each item's count is the size of the group whose key equals its own date
				// converted to local time, or 0 when there is none.
				item.Value = changesGroupByDay?.Where(g => g.Key == item.Date.ToLocalTime()).SelectMany(g => g).Count() ?? 0;
			}

			CalculateHeightsAndMaxScale();

			return diaperChanges;
		}

		public bool IsInitialized { get; private set; }

		public void SetInitialized()
		{
			IsInitialized = true;
			IsLoading = false;
		}

		public IReadOnlyList<DiagramItem> Items { get; }

		public bool IsLoading
		{
			get => _isLoading;
			internal set => SetProperty(ref _isLoading, value);
		}

		public DateTime StartDate { get; }

		public int MaxScale { get; private set; }

		internal void AddDiaperChange(DiaperChange diaperChange, HistoryFilter filter)
		{
			DiaperChanges.Add(diaperChange);
			UpdateDiagramValues(filter);
		}

		internal void RemoveDiaperChange(DiaperChange diaperChange, HistoryFilter filter)
		{
			// Matching is by id, not by reference, and nothing happens if no held change has that
			// id.
			var diaperChangeToRemove = DiaperChanges.FirstOrDefault(m => m.DiaperChangeId == diaperChange.DiaperChangeId);
			if (diaperChangeToRemove == null)
				return;

			DiaperChanges.Remove(diaperChangeToRemove);
			UpdateDiagramValues(filter);
		}

		internal void UpdateDiaperChange(DiaperChange diaperChange, HistoryFilter filter)
		{
			// An update replaces by id, and it adds the change even when none with that id was
			// held.
			var diaperChangeToUpdate = DiaperChanges.FirstOrDefault(m => m.DiaperChangeId == diaperChange.DiaperChangeId);
			if (diaperChangeToUpdate != null)
			{
				DiaperChanges.Remove(diaperChangeToUpdate);
			}

			DiaperChanges.Add(diaperChange);
			UpdateDiagramValues(filter);
		}

		public void CalculateHeightsAndMaxScale()
		{
			var highestValue = Items.Max(t => t.Value);

			// The scale is at least 10, and above that it is rounded up to a round number. For
			// example, 37 gives x=3, magnitude 10 and a nonzero remainder, so MaxScale=40. 50
			// stays 50, 53 gives x=5 with a remainder and so 100, and 700 gives 1000 because x=7
			// exceeds 5.
			if (highestValue <= 10)
			{
				MaxScale = 10;
			}
			else
			{
				var x = highestValue;
				var magnitude = 1;
				var needIncrement = false;
				while (x >= 10)
				{
					if (x % 10 > 0)
						needIncrement = true;
					x = x / 10;
					magnitude *= 10;
				}

				if (x > 5 || (x == 5 && needIncrement))
					MaxScale = magnitude * 10;
				else if (!needIncrement)
					MaxScale = x * magnitude;
				else
					MaxScale = (x + 1) * magnitude;
			}

			foreach (var item in Items)
			{
				// Height is the value as a fraction of the scale, between 0 and 1, so 4 out of 40
				// gives 0.1.
				item.Height = item.Value / (float)MaxScale;
			}
		}

		internal void ClearSelection()
		{
			// Passing null exempts no item, so every item is deselected and the page callback
			// fires.
			ItemSelectionChanged(null);
		}

		private void ItemSelectionChanged(DiagramItem changedItem)
		{
			// Deselecting the other items below re-enters this method through each item's
			// callback. The flag makes those nested calls return, so the page callback fires once
			// per selection.
			if (_selectionInProgress.IsSet)
				return;

			using (_selectionInProgress.Set())
			{
				foreach (var item in Items)
				{
					if (item != changedItem)
					{
						item.IsSelected = false;
					}
				}

				_selectionChangedCallback?.Invoke(this);
			}
		}

		private string GetLocalizedDayOfWeek(Localization.Insights localization, DayOfWeek dayOfWeek)
		{
			switch (dayOfWeek)
			{
				case DayOfWeek.Monday:
					return localization.Mon;
				case DayOfWeek.Tuesday:
					return localization.Tue;
				case DayOfWeek.Wednesday:
					return localization.Wed;
				case DayOfWeek.Thursday:
					return localization.Thu;
				case DayOfWeek.Friday:
					return localization.Fri;
				case DayOfWeek.Saturday:
					return localization.Sat;
				case DayOfWeek.Sunday:
					return localization.Sun;
				default:
					return string.Empty;
			}
		}
	}
}
