// Part of the stand-in for the Lucy backend: api/notebook/ (notes with votes) and api/todo/ (to-dos), shared by the care team.
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace LucyApi
{
    public static partial class LucyApiServer
    {
        private const int MaxNoteLength = 2000;
        private const int MaxToDoTitleLength = 50;
        private const int MaxToDoCommentLength = 800;

        private static NoteDto NoteOf(LucyStore store, UserAccount viewer, NoteRecord note)
        {
            return new NoteDto
            {
                Id = note.Id,
                UserDisplayName = store.NameOf(note.AuthorId, note.AuthorName),
                CreatedDateTime = note.CreatedUtc,
                Text = note.Text,
                IsItemOwner = note.AuthorId == viewer.Id,
                VoteCount = note.VoterIds.Count,
                HasUserVoted = note.VoterIds.Contains(viewer.Id),
                AvatarUrl = null
            };
        }

        private static ToDoDto ToDoOf(LucyStore store, UserAccount viewer, ToDoRecord todo)
        {
            return new ToDoDto
            {
                ToDoId = todo.Id,
                Title = todo.Title,
                Comment = todo.Comment,
                Date = todo.Date,
                HasTime = todo.HasTime,
                Done = todo.Done,
                ModifiedDateTime = todo.ModifiedUtc,
                UserDisplayName = store.NameOf(todo.AuthorId, todo.AuthorName),
                IsItemOwner = todo.AuthorId == viewer.Id,
                CreatedDateTime = todo.CreatedUtc
            };
        }

        private static string CheckedNoteText(string text)
        {
            Require(!string.IsNullOrWhiteSpace(text), "Text is required.");
            Require(text.Length <= MaxNoteLength, $"A note may have {MaxNoteLength} characters at most.");
            return text;
        }

        private static NoteRecord AddNote(LucyStore store, UserAccount author, Family family, string text)
        {
            var note = new NoteRecord
            {
                Id = store.NextItemId(),
                AuthorId = author.Id,
                AuthorName = author.Name,
                Text = text,
                CreatedUtc = store.UtcNow
            };
            family.Notes.Add(note);
            family.NoteUpdatedUtc = note.CreatedUtc;
            return note;
        }

        private static void CheckToDo(ToDoRequest body)
        {
            Require(!string.IsNullOrWhiteSpace(body.Title), "Title is required.");
            Require(body.Title.Length <= MaxToDoTitleLength, $"Title may have {MaxToDoTitleLength} characters at most.");
            Require(body.Comment == null || body.Comment.Length <= MaxToDoCommentLength, $"Comment may have {MaxToDoCommentLength} characters at most.");
            Require(!body.HasTime || body.Date != null, "A time needs a date.");
        }

        /// <summary>The local calendar day of a to-do: with a time, of the UTC instant; without, the date sent as midnight UTC.</summary>
        private static System.DateTime? ToDoLocalDate(ToDoRecord todo, System.TimeSpan offset)
        {
            if (todo.Date == null)
            {
                return null;
            }

            return todo.HasTime ? LocalDate(todo.Date.Value, offset) : todo.Date.Value.Date;
        }

        private static void MapNotebookAndToDos(WebApplication app, LucyStore store)
        {
            // ---- api/notebook/ ----

            // Newest first; paging by the id of the oldest note shown (lastId); always 200 (an empty list at the end).
            Map(app, store, "GET", "api/notebook/getnotebookitems", true, call =>
            {
                int count = call.Query("count") == null ? 20 : call.QueryInt("count");
                Require(count > 0 && count <= 200, "count must be between 1 and 200.");
                int? lastId = call.Query("lastId") == null ? (int?)null : call.QueryInt("lastId");
                lock (store.Sync)
                {
                    var family = store.FamilyOf(call.User);
                    IEnumerable<NoteRecord> notes = family.Notes.Where(n => !n.Deleted)
                        .OrderByDescending(n => n.CreatedUtc).ThenByDescending(n => n.Id);
                    if (lastId != null)
                    {
                        var last = family.Notes.FirstOrDefault(n => n.Id == lastId.Value);
                        notes = last == null
                            ? notes.Where(n => n.Id < lastId.Value)
                            : notes.Where(n => n.CreatedUtc < last.CreatedUtc || (n.CreatedUtc == last.CreatedUtc && n.Id < last.Id));
                    }

                    return Done(Json(notes.Take(count).Select(n => NoteOf(store, call.User, n)).ToList()));
                }
            });

            Map(app, store, "POST", "api/notebook/addnote", true, async call =>
            {
                var body = await call.Body<NoteRequest>();
                string text = CheckedNoteText(body.Text);
                lock (store.Sync)
                {
                    return Crud(AddNote(store, call.User, store.FamilyOf(call.User), text).Id);
                }
            });

            // The offline queue: a list of new notes written while offline.
            Map(app, store, "PUT", "api/notebook/addnotes", true, async call =>
            {
                var body = await call.Body<List<NoteRequest>>();
                var texts = body.Where(n => n != null).Select(n => CheckedNoteText(n.Text)).ToList();
                lock (store.Sync)
                {
                    var family = store.FamilyOf(call.User);
                    foreach (string text in texts)
                    {
                        AddNote(store, call.User, family, text);
                    }

                    return Ok();
                }
            });

            Map(app, store, "PUT", "api/notebook/updatenote", true, async call =>
            {
                var body = await call.Body<NoteRequest>();
                string text = CheckedNoteText(body.Text);
                lock (store.Sync)
                {
                    var family = store.FamilyOf(call.User);
                    var note = family.Notes.FirstOrDefault(n => n.Id == body.NoteId && !n.Deleted);
                    if (note == null)
                    {
                        return Status(StatusCodes.Status404NotFound);
                    }

                    Require(note.AuthorId == call.User.Id, "Only the author can edit a note.");
                    note.Text = text;
                    note.ModifiedUtc = store.UtcNow;
                    family.NoteUpdatedUtc = note.ModifiedUtc;
                    return Ok();
                }
            });

            Map(app, store, "DELETE", "api/notebook/deletenote", true, call => Done(SetNoteDeleted(store, call, call.QueryInt("id"), true)));
            Map(app, store, "PUT", "api/notebook/restorenote", true, call => Done(SetNoteDeleted(store, call, call.QueryInt("id"), false)));
            Map(app, store, "POST", "api/notebook/addvote", true, call => Done(SetVote(store, call, call.QueryInt("noteId"), true)));
            Map(app, store, "DELETE", "api/notebook/removevote", true, call => Done(SetVote(store, call, call.QueryInt("noteId"), false)));

            // ---- api/todo/ ----

            Map(app, store, "GET", "api/todo/gettodos", true, call =>
            {
                lock (store.Sync)
                {
                    var family = store.FamilyOf(call.User);
                    return Done(Json(family.ToDos.Where(t => !t.Deleted).OrderBy(t => t.CreatedUtc).ThenBy(t => t.Id)
                        .Select(t => ToDoOf(store, call.User, t)).ToList()));
                }
            });

            // Home's card: open to-dos due today or earlier (the app counts today's and overdue ones itself).
            Map(app, store, "GET", "api/todo/gettodocarddata", true, call =>
            {
                var offset = call.Offset();
                lock (store.Sync)
                {
                    var today = LocalDate(store.UtcNow, offset);
                    var family = store.FamilyOf(call.User);
                    return Done(Json(family.ToDos.Where(t => !t.Deleted && !t.Done && ToDoLocalDate(t, offset) <= today)
                        .OrderBy(t => t.Date).ThenBy(t => t.Id)
                        .Select(t => ToDoOf(store, call.User, t)).ToList()));
                }
            });

            Map(app, store, "POST", "api/todo/addtodo", true, async call =>
            {
                var body = await call.Body<ToDoRequest>();
                CheckToDo(body);
                lock (store.Sync)
                {
                    var family = store.FamilyOf(call.User);
                    var todo = new ToDoRecord
                    {
                        Id = store.NextItemId(),
                        AuthorId = call.User.Id,
                        AuthorName = call.User.Name,
                        Title = body.Title.Trim(),
                        Comment = body.Comment,
                        Date = body.Date,
                        HasTime = body.HasTime,
                        CreatedUtc = store.UtcNow
                    };
                    family.ToDos.Add(todo);
                    family.ToDoUpdatedUtc = todo.CreatedUtc;
                    return Crud(todo.Id);
                }
            });

            Map(app, store, "PUT", "api/todo/updatetodo", true, async call =>
            {
                var body = await call.Body<ToDoRequest>();
                CheckToDo(body);
                lock (store.Sync)
                {
                    var family = store.FamilyOf(call.User);
                    var todo = family.ToDos.FirstOrDefault(t => t.Id == body.ToDoId && !t.Deleted);
                    if (todo == null)
                    {
                        return Status(StatusCodes.Status404NotFound);
                    }

                    todo.Title = body.Title.Trim();
                    todo.Comment = body.Comment;
                    todo.Date = body.Date;
                    todo.HasTime = body.HasTime;
                    todo.ModifiedUtc = store.UtcNow;
                    family.ToDoUpdatedUtc = todo.ModifiedUtc;
                    return Ok();
                }
            });

            Map(app, store, "PUT", "api/todo/changedonestatus", true, async call =>
            {
                var body = await call.Body<DoneStatusRequest>();
                Require(body.ToDoId != null, "ToDoId is required.");
                lock (store.Sync)
                {
                    var family = store.FamilyOf(call.User);
                    var todo = family.ToDos.FirstOrDefault(t => t.Id == body.ToDoId.Value && !t.Deleted);
                    if (todo == null)
                    {
                        return Status(StatusCodes.Status404NotFound);
                    }

                    todo.Done = body.Done;
                    todo.ModifiedUtc = store.UtcNow;
                    family.ToDoUpdatedUtc = todo.ModifiedUtc;
                    return Ok();
                }
            });

            Map(app, store, "DELETE", "api/todo/deletetodo", true, call => Done(SetToDoDeleted(store, call, call.QueryInt("id"), true)));
            Map(app, store, "PUT", "api/todo/restoretodo", true, call => Done(SetToDoDeleted(store, call, call.QueryInt("id"), false)));
        }

        private static IResult SetNoteDeleted(LucyStore store, ApiCall call, int id, bool deleted)
        {
            lock (store.Sync)
            {
                var family = store.FamilyOf(call.User);
                var note = family.Notes.FirstOrDefault(n => n.Id == id);
                if (note == null)
                {
                    return Status(StatusCodes.Status404NotFound);
                }

                Require(note.AuthorId == call.User.Id, "Only the author can delete or restore a note.");
                note.Deleted = deleted;
                family.NoteUpdatedUtc = store.UtcNow;
                return Ok();
            }
        }

        private static IResult SetVote(LucyStore store, ApiCall call, int noteId, bool voted)
        {
            lock (store.Sync)
            {
                var family = store.FamilyOf(call.User);
                var note = family.Notes.FirstOrDefault(n => n.Id == noteId && !n.Deleted);
                if (note == null)
                {
                    return Status(StatusCodes.Status404NotFound);
                }

                bool changed = voted ? note.VoterIds.Add(call.User.Id) : note.VoterIds.Remove(call.User.Id);
                if (changed)
                {
                    family.NoteUpdatedUtc = store.UtcNow;
                }

                return Ok();
            }
        }

        private static IResult SetToDoDeleted(LucyStore store, ApiCall call, int id, bool deleted)
        {
            lock (store.Sync)
            {
                var family = store.FamilyOf(call.User);
                var todo = family.ToDos.FirstOrDefault(t => t.Id == id);
                if (todo == null)
                {
                    return Status(StatusCodes.Status404NotFound);
                }

                todo.Deleted = deleted;
                family.ToDoUpdatedUtc = store.UtcNow;
                return Ok();
            }
        }
    }
}
