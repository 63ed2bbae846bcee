/*
 * Schedules the survey card by dismiss count and time since the last dismissal, and chooses
 * between two texts. GetSetup returns a setup type or null, and ShouldPresent is true for any
 * non-null result. SetupForDismissTime maps AfterFiveWeeks and Recurring to the first text, and
 * AfterFiveWeeksRepeated and AfterTenWeeks to the second. The thresholds are 35 days for counts 0
 * and 1, and 70 days for count 2 and above.
 */
using System;
using Lucy.Core.Common.ViewModels;

namespace Lucy.Core.ViewModels.Home.IntroCards
{
    public class SurveyIntroCard : IntroCard
    {
        public SurveyIntroCard(Action<IntroCard> itemDismissedAction) : base(itemDismissedAction)
        {
        }

        public override IntroCardType Type => IntroCardType.Survey;

        public string Description { get; private set; }

        /// <param name="dismissCount">Count how many time customer has dismissed the card</param>
        /// <param name="lastDismissedDate">Last time intro card was dismissed</param>
        public static bool ShouldPresent(int dismissCount, DateTime lastDismissedDate)
        {
            return GetSetup(dismissCount, lastDismissedDate) != null;
        }

        /// <summary>
        /// Setup the card for it to know what text to present.
        /// Has to be called after ShouldPresent and before the card is presented.
        /// </summary>
        public SurveyIntroCard SetupForDismissTime(int dismissCount, DateTime lastDismiss)
        {
            var setup = GetSetup(dismissCount, lastDismiss);

            // Title is cleared on every call, and a null setup leaves Description and ButtonText
            // as they were.
            Title = null;
            if (setup != null)
            {
                switch (setup.Value)
                {
                    case IntroCardSetupType.AfterFiveWeeks:
                    case IntroCardSetupType.Recurring:
                        Description = Localization.SurveyDescription1;
                        ButtonText = Localization.SurveyButton1Text;
                        break;
                    case IntroCardSetupType.AfterFiveWeeksRepeated:
                    case IntroCardSetupType.AfterTenWeeks:
                        Description = Localization.SurveyDescription2;
                        ButtonText = Localization.SurveyButton2Text;
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }

            return this;
        }

        private static IntroCardSetupType? GetSetup(int dismissCount, DateTime lastDismissedDate)
        {
            // Uses DateTime.Now including the time of day, so thresholds are measured in exact
            // elapsed time rather than calendar days.
            var timeSinceDismiss = DateTime.Now - lastDismissedDate;
            switch (dismissCount)
            {
                case 0:
                    if (timeSinceDismiss >= TimeSpan.FromDays(35))
                    {
                        return IntroCardSetupType.AfterFiveWeeks;
                    }

                    break;
                case 1:
                    if (timeSinceDismiss >= TimeSpan.FromDays(35))
                    {
                        return IntroCardSetupType.AfterFiveWeeksRepeated;
                    }

                    break;
                case 2:
                    // Example: count 2 at 50 days fails this check, breaks, fails the same 70-day
                    // check below and returns null. At 75 days it gives AfterTenWeeks.
                    if (timeSinceDismiss >= TimeSpan.FromDays(70))
                    {
                        return IntroCardSetupType.AfterTenWeeks;
                    }

                    break;
            }

            // Counts of 3 or more, as well as negative counts, come back only here after 70 days,
            // as Recurring, which reuses the first survey text.
            if (timeSinceDismiss >= TimeSpan.FromDays(70))
            {
                return IntroCardSetupType.Recurring;
            }

            return null;
        }
    }
}
