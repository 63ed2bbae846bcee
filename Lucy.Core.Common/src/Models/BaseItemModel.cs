/*
 * Holds the fields that list items share, which NoteModel extends: id, author name, creation time,
 * text and ownership.
 */
using System;

namespace Lucy.Core.Common.Models
{
    public class BaseItemModel
    {
        public int Id { get; set; }

        public string UserDisplayName { get; set; }

        public DateTime CreatedDateTime { get; set; }

        public string Text { get; set; }

        public bool IsItemOwner { get; set; }
    }
}
