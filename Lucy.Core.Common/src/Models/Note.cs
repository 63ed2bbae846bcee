/*
 * A note's id and text; callers can give neither, only the text (NoteId stays 0), or both.
 */
namespace Lucy.Core.Common.Models
{
    public class Note
    {
        public int NoteId { get; set; }
        public string Text { get; set; }

        public Note(){}

        public Note(string text)
        {
            Text = text;
        }

        public Note(int noteId, string text)
        {
            NoteId = noteId;
            Text = text;
        }
    }
}
