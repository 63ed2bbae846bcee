using System;
using Lucy.Core.Common.Models;
using MvvmCross.ViewModels;

namespace Lucy.Core.ViewModels.ToDo
{
	public class ToDoSection : MvxNotifyPropertyChanged
	{
		public MvxObservableCollection<ToDoListItem> ToDos { get; } = new MvxObservableCollection<ToDoListItem>();

		public ToDoSection(ToDoSectionType type, string title)
		{
			Title = title;
			Type = type;
		}

		public string Title { get; }

		public ToDoSectionType Type { get; }
	}
}
