using Lucy.Core.CI.Services.LucyApi;
using Lucy.Core.Common.ViewModels;
using System;
using Lucy.Core.CI.Models;
using Lucy.Core.Common.Services.Storage;
using Lucy.Core.Common.ViewModels.Base;
using Braritra.Shared.Localization;
using Lucy.Core.Common.Services.Localization;
using MvvmCross;
using static Lucy.Core.Common.Services.Localization.Localization;

namespace Lucy.Core.CI.ViewModels
{
    /// <summary>
    /// Represents an instance of an intro card telling the user about untracked changes that should be handled
    /// </summary>
    public class UntrackChangesIntroCard : IntroCard
    {
        public override IntroCardType Type => IntroCardType.UntrackedChanges;

        /// <inheritdoc />
        public UntrackChangesIntroCard(Action<IntroCard> itemDismissedAction, int count)
            : base(itemDismissedAction)
        {
            ButtonText = Localization.UntrackedChangesButtonText;
            // count fills the format placeholder of the title.
            Title = string.Format(Localization.UntrackedChangesTitle, count);
        }

        /// <summary>
        /// Checks if the intro card should be presented by comparing the date of last dismiss to the current day.
        /// </summary>
        /// <param name="lastDismissedDate">The nullable <see cref="DateTime"/>.</param>
        /// <returns>
        /// True if card should be presented otherwise false.
        /// </returns>
        public static bool ShouldPresent(DateTime? lastDismissedDate)
        {
            // A card that was never dismissed is shown.
            if (!lastDismissedDate.HasValue)
            {
                return true;
            }

            // Only the dates are compared. A dismissal earlier today hides the card for the rest
            // of the day, while one made late yesterday shows it again today. A future date hides
            // it.
            if (lastDismissedDate.Value.Date < DateTime.Today)
            {
                return true;
            }

            return false;
        }
    }
}
