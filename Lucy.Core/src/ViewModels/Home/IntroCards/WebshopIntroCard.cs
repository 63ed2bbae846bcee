/*
 * Decides when the webshop card is shown and which description it uses. A card that was never
 * dismissed (null date or count 0) is always presented with the initial text. After that, GetSetup
 * spaces reappearances by dismiss count: 14 days after the first dismissal, 35 after the second,
 * and 60 after any later one. ShouldPresent and SetupForDismissTime both go through GetSetup, so
 * their schedules match.
 */
using System;
using Lucy.Core.Common.ViewModels;

namespace Lucy.Core.ViewModels.Home.IntroCards
{
    public class WebshopIntroCard : IntroCard
    {
        public WebshopIntroCard(Action<IntroCard> itemDismissedAction) : base(itemDismissedAction)
        {
        }

        public WebshopIntroCard() { }

        public override IntroCardType Type => IntroCardType.Webshop;

        public string Description { get; private set; }

        /// <param name="dismissCount">Count how many time the card has been dismissed</param>
        /// <param name="lastDismissedDate">Last time card was dismissed</param>
        public static bool ShouldPresent(int dismissCount, DateTime? lastDismissedDate)
        {
            // This shortcut gives the same answer as GetSetup, which returns Initial for these
            // same inputs.
            if (lastDismissedDate == null || dismissCount == 0)
            {
                return true;
            }

            return GetSetup(dismissCount, lastDismissedDate) != null;
        }

        /// <summary>
        /// Setup the card for it to know what text to present.
        /// Has to be called after ShouldPresent and before the card is presented.
        /// </summary>
        public WebshopIntroCard SetupForDismissTime(int dismissCount, DateTime? lastDismiss)
        {
            var setup = GetSetup(dismissCount, lastDismiss);
            // A null setup leaves Description and ButtonText unchanged, and Title is not touched
            // by this method.
            if (setup != null)
            {
                switch (setup)
                {
                    // Initial and Recurring share one description, AfterTwoWeeks and
                    // AfterFiveWeeks share the other, and all four use the same button text.
                    case IntroCardSetupType.Initial:
                        Description = Localization.WebshopDescriptionInitial;
                        ButtonText = Localization.WebshopButtonText;
                        break;
                    case IntroCardSetupType.AfterTwoWeeks:
                        Description = Localization.WebshopDescriptionAfterWeeks;
                        ButtonText = Localization.WebshopButtonText;
                        break;
                    case IntroCardSetupType.AfterFiveWeeks:
                        Description = Localization.WebshopDescriptionAfterWeeks;
                        ButtonText = Localization.WebshopButtonText;
                        break;
                    case IntroCardSetupType.Recurring:
                        Description = Localization.WebshopDescriptionInitial;
                        ButtonText = Localization.WebshopButtonText;
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }

            return this;
        }
        private static IntroCardSetupType? GetSetup(int dismissCount, DateTime? lastDismissedDate)
        {
            if (lastDismissedDate == null || dismissCount == 0)
            {
                return IntroCardSetupType.Initial;
            }

            // Both sides are cut to the date, so elapsed time counts whole calendar days whatever
            // the time of the dismissal.
            var currentDateTime = DateTime.Today;
            var timeSinceDismiss = currentDateTime - lastDismissedDate.Value.Date;
            switch (dismissCount)
            {
                case 1:

                    // Example: count 1 dismissed 20 days ago gives 20 ≥ 14, which is
                    // AfterTwoWeeks. Because this case breaks when unmet, count 1 under 14 days
                    // falls to the 60-day check and returns null.
                    if (timeSinceDismiss >= TimeSpan.FromDays(14))
                    {
                        return IntroCardSetupType.AfterTwoWeeks;
                    }

                    break;
                case 2:
                    if (timeSinceDismiss >= TimeSpan.FromDays(35))
                    {
                        return IntroCardSetupType.AfterFiveWeeks;
                    }

                    break;
            }

            // Count 2 under 35 days and counts of 3 or more land here. For example, count 4 at 61
            // days gives Recurring, and at 59 days gives null.
            if (timeSinceDismiss >= TimeSpan.FromDays(60))
            {
                return IntroCardSetupType.Recurring;
            }

            return null;
        }
    }
}
