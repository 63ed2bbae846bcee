/*
 * A question group that is itself a read-only list holding exactly one item built from the
 * description. A grouped list can therefore show the title as a header with the answer as its
 * single child.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Lucy.Core.ViewModels.Help.QandA
{
    public class QuestionsAnswersGroup : ReadOnlyCollection<QuestionsAnswersItem>
    {
        public string Title { get; }
        public string Id { get; }

        public QuestionsAnswersGroup(string id, string title, string description) : base(GetItems(description))
        {
            Id = id;
            Title = title;
            Description = description;
        }

        public string Description { get; }

        private static List<QuestionsAnswersItem> GetItems(string description)
        {
            return new List<QuestionsAnswersItem>
            {
                new QuestionsAnswersItem(description)
            };
        }
    }
}
