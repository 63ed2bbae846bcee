using System;

namespace Lucy.Core.Common.Models
{
    public class ToDo
    {
        public int ToDoId { get; set; }
        public string Title { get; set; }
        public string Comment { get; set; }
        public DateTime? Date { get; set; }
        public bool HasTime { get; set; }

        public ToDo(ToDoModel model)
        {
            ToDoId = model.ToDoId;
            Title = model.Title;
            Comment = model.Comment;
            Date = model.Date;
            HasTime = model.HasTime;
        }

    }
}
