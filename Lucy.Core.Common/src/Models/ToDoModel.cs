/*
 * A full to-do record: title, comment, an optional date with a flag for whether it has a time,
 * done state, author display name, ownership, and created and modified times.
 */
using System;

namespace Lucy.Core.Common.Models
{
    public class ToDoModel
    {
        public int ToDoId { get; set; }

        public string Title { get; set; }

        public string Comment { get; set; }

        public DateTime? Date { get; set; }

        public bool HasTime { get; set; }

        public bool Done { get; set; }

        public DateTime? ModifiedDateTime { get; set; }
        public string UserDisplayName { get; set; }
        public bool IsItemOwner { get; set; }

        public DateTime CreatedDateTime { get; set; }
    }
}
