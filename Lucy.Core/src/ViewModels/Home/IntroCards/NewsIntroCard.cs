/*
 * Decides when the news card reappears after dismissals and which text it carries. GetSetup maps
 * the dismiss count and the time since the last dismissal to a setup type, or to null when the
 * card should stay hidden. ShouldPresent only tests for null. SetupForDismissTime runs the same
 * mapping to pick the description and button text, with Initial and Recurring sharing the first
 * text. Each call reads the clock on its own.
 */
using System;
using Lucy.Core.Common.ViewModels;

namespace Lucy.Core.ViewModels.Home.IntroCards
{
    public class NewsIntroCard : IntroCard
    {
        public NewsIntroCard(Action<IntroCard> itemDismissedAction) : base(itemDismissedAction)
        {
        }

        public override IntroCardType Type => IntroCardType.News;

        public string Description { get; private set; }

        /// <param name="dismissCount">Count how many time the card has been dismissed</param>
        /// <param name="lastDismissedDate">Last time card was dismissed</param>
        public static bool ShouldPresent(int dismissCount, DateTime? lastDismissedDate)
        {
            return GetSetup(dismissCount, lastDismissedDate) != null;
        }

        /// <summary>
        /// Setup the card for it to know what text to present.
        /// Has to be called after ShouldPresent and before the card is presented.
        /// </summary>
        public NewsIntroCard SetupForDismissTime(int dismissCount, DateTime lastDismiss)
        {
            var setup = GetSetup(dismissCount, lastDismiss);
            // Title is always cleared, and when the setup is null, Description and ButtonText keep
            // their earlier values.
            Title = null;
            if (setup != null)
            {
                switch (setup)
                {
                    case IntroCardSetupType.AfterFiveWeeks:
                        Description = Localization.TenaNewsDescription2;
                        ButtonText = Localization.TenaNewsButton2Text;
                        break;
                    case IntroCardSetupType.Initial:
                    case IntroCardSetupType.Recurring:
                        Description = Localization.TenaNewsDescription1;
                        ButtonText = Localization.TenaNewsButton1Text;
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();

                }
            }

            return this;
        }

        private static IntroCardSetupType? GetSetup(int dismissCount, DateTime? lastDismissedDate)
        {
            // With a null lastDismissedDate the lifted subtraction is null and every comparison
            // below is false, so the result is null and the card is not presented.
            var timeSinceDismiss = DateTime.Now - lastDismissedDate;
            switch (dismissCount)
            {
                case 0:
                    // Example: with dismissCount 0 and 22 days elapsed, 22 ≥ 21 gives Initial. At
                    // 10 days it falls through to the 35-day check and returns null.
                    if (timeSinceDismiss >= TimeSpan.FromDays(21))
                    {
                        return IntroCardSetupType.Initial;
                    }

                    break;
                case 1:
                    if (timeSinceDismiss >= TimeSpan.FromDays(35))
                    {
                        return IntroCardSetupType.AfterFiveWeeks;
                    }

                    break;
                case 2:
                    if (timeSinceDismiss >= TimeSpan.FromDays(35))
                    {
                        return IntroCardSetupType.AfterFiveWeeks;
                    }

                    break;
            }

            // This 35-day check is reached by counts outside 0 to 2 and by counts 0 to 2 whose own
            // threshold was not met. For example, count 5 at 40 days gives Recurring.
            if (timeSinceDismiss >= TimeSpan.FromDays(35))
            {
                return IntroCardSetupType.Recurring;
            }

            return null;
        }
    }
}
