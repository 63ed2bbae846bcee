/*
 * Builds a fixed list of question-and-answer groups in the constructor by reading numbered string
 * properties from the QuestionsAnswers localization object through reflection.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Lucy.Core.Common.Services.Localization;
using Lucy.Core.Common.ViewModels.Base;
using MvvmCross.Commands;

namespace Lucy.Core.ViewModels.Help.QandA
{
    public class QuestionsAnswersViewModel : BaseViewModel
    {
        /// <summary>
        /// Number of Title/Body pairs looked up; a group is produced for every index, even when a
        /// property is missing.
        /// </summary>
        private const int _itemsCount = 25;
        private const string _titlePropertyName = "Title";
        private const string _bodyPropertyName = "Body";

        public QuestionsAnswersViewModel()
        {
            Localization = LocalizationService.Localized.QuestionsAnswers;
            Items = new ObservableCollection<QuestionsAnswersGroup>(GetQuestionsAndAnswersList());
            BackCommand = new MvxAsyncCommand(OnBack);
        }

        public MvxAsyncCommand BackCommand { get; }

        public Localization.QuestionsAnswers Localization { get; }

        public ObservableCollection<QuestionsAnswersGroup> Items { get; }

        private Task OnBack() => NavigationService.Close(this);

        /// <summary>
        /// For i = 3 this reads Title3 and Body3 and creates group item_3. A missing property
        /// yields null through ?. and a non-string value yields null through as, so such a group
        /// gets a null title or answer instead of an exception.
        /// </summary>
        private IEnumerable<QuestionsAnswersGroup> GetQuestionsAndAnswersList()
        {
            for (var i = 1; i <= _itemsCount; i++)
            {
                var propertyNameTitle = _titlePropertyName + i;
                var propertyNameText = _bodyPropertyName + i;

                var title = Localization
                    .GetType()
                    .GetProperty(propertyNameTitle)
                    ?.GetValue(Localization) as string;

                var text = Localization
                    .GetType()
                    .GetProperty(propertyNameText)
                    ?.GetValue(Localization) as string;

                yield return new QuestionsAnswersGroup($"item_{i}", title, text);
            }
        }
    }
}
