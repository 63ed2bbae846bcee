using System;
using Lucy.Core.Common.ViewModels;

namespace Lucy.Core.ViewModels.Home.IntroCards
{
    public class ToDoIntroCard : IntroCard
    {
        public ToDoIntroCard(Action<IntroCard> itemDismissedAction) : base(itemDismissedAction)
        {
        }

        public override IntroCardType Type => IntroCardType.ToDo;

        public bool HasOverdueItems { get; private set; }

        public bool HasOnlyOverdueItems { get; private set; }


        public string OverdueText { get; private set; }

        /// <summary>
        /// Should the intro card be shown based on if it has been dismissed today</summary>
        public static bool ShouldPresent(DateTime? lastDismissedDate)
        {
            // The card is shown at most once per calendar day. A dismissal earlier today hides it
            // until local midnight.
            return lastDismissedDate == null || lastDismissedDate.Value.Date < DateTime.Today;
        }

        /// <summary>
        /// Setup the data the card needs based on what the user has in their to do list.
        /// Must be called before being presented.
        /// </summary>
        public ToDoIntroCard SetupForToDos(int today, int overdue)
        {
            ButtonText = Localization.ToDoButtonText;

            // OverdueText is set only in the mixed case. The other branches leave any earlier
            // value in place.
            if (today > 0 && overdue == 0)
            {
                HasOverdueItems = false;
                HasOnlyOverdueItems = false;
                Title = string.Format(Localization.ToDoTodayTitle, today);
            }
            else if (today > 0 && overdue > 0)
            {
                HasOverdueItems = true;
                HasOnlyOverdueItems = false;
                Title = string.Format(Localization.ToDoTodayTitle, today);
                OverdueText = string.Format(Localization.ToDoOverdue, overdue);
            }
            else
            {
                HasOverdueItems = false;
                HasOnlyOverdueItems = true;
                Title = string.Format(Localization.ToDoOverdueTitle, overdue);
            }

            return this;
        }
    }
}
