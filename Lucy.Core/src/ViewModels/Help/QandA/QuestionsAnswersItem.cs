/*
 * Immutable holder for one answer text shown inside a question group.
 */
namespace Lucy.Core.ViewModels.Help.QandA
{
    public class QuestionsAnswersItem
    {
        public string Description { get; }

        public QuestionsAnswersItem(string description)
        {
            Description = description;
        }
    }
}
