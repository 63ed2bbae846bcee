/*
 * One bar of a weekly diagram: it holds a day's date, a count and a normalized bar height, and it
 * switches its label between two texts as it is selected or deselected, notifying bound views of
 * each change.
 */
using System;
using MvvmCross.ViewModels;

namespace Lucy.Core.CI.ViewModels.Insights
{
	public class DiagramItem : MvxNotifyPropertyChanged
	{
		public const string DateFormat = "MMM d";

		private readonly string _selectedLabel;
		private readonly string _unselectedLabel;
		private readonly Action<DiagramItem> _selectionChangedCallback;
		private int _value;
		private float _height;
		private bool _isSelected;
		private string _label;

		public DiagramItem(DateTime date, string label, string selectedLabel, Action<DiagramItem> selectionChangedCallback)
		{
			Date = date;
			_selectedLabel = selectedLabel;
			_unselectedLabel = label;
			_selectionChangedCallback = selectionChangedCallback;
			_label = _unselectedLabel;
		}

		internal DateTime Date { get; }

		public int Value
		{
			get => _value;
			set => SetProperty(ref _value, value);
		}
		
		public float Height
		{
			get => _height;
			set => SetProperty(ref _height, value);
		}

		public bool IsSelected
		{
			get => _isSelected;
			set
			{
				// The label swap and the callback run only when the selection state actually
				// changes, so assigning the current value again raises nothing.
				if (SetProperty(ref _isSelected, value))
				{
					Label = value ? _selectedLabel : _unselectedLabel;
					_selectionChangedCallback?.Invoke(this);
				}
			}
		}

		public string Label
		{
			get => _label;
			private set => SetProperty(ref _label, value);
		}
	}
}
