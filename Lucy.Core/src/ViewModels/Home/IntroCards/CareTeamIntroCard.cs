/*
 * Decides whether the home screen's care-team intro card should be shown, based on how many times
 * it was dismissed and how long ago, and fills its text to match. ShouldPresent and
 * SetupForDismissTime both rely on GetSetup, so the two agree on which stage applies. A card that
 * has never been dismissed gets the default personalised text. After one dismissal it reappears
 * with week text, after two with month text, and after three it stays hidden.
 */
using System;
using Lucy.Core.Common.ViewModels;

namespace Lucy.Core.ViewModels.Home.IntroCards
{
    public class CareTeamIntroCard : IntroCard
    {
        public CareTeamIntroCard() {}

        public CareTeamIntroCard(Action<IntroCard> itemDismissedAction) : base(itemDismissedAction) {}

        public override IntroCardType Type => IntroCardType.CareTeam;

        public string Description { get; private set; }

        /// <summary>
        /// Returns true immediately for a card never dismissed, and false from the third dismissal
        /// on; otherwise the answer depends on whether enough days have passed.
        /// </summary>
        public static bool ShouldPresent(int       dismissCount,
                                         DateTime? lastDismissedDate)
        {
            if (!lastDismissedDate.HasValue || dismissCount == 0)
                return true;

            if (dismissCount >= 3)
                return false;

            var setup = GetSetup(dismissCount, lastDismissedDate);

            return setup != null;
        }

        /// <summary>
        /// When GetSetup returns null, no text is changed and the card is returned as it was, so
        /// callers should check ShouldPresent first. Returns this so the call can be chained after
        /// construction.
        /// </summary>
        public CareTeamIntroCard SetupForDismissTime(int       dismissCount,
                                                     DateTime? lastDismiss,
                                                     string    username)
        {
            var setup = GetSetup(dismissCount, lastDismiss);

            if (setup != null)
                switch (setup.Value)
                {
                    case IntroCardSetupType.Default:
                        // Only the default stage greets the user by name; later stages clear
                        // Title.
                        Title        = string.Format(Localization.CareTeamTitle, username);
                        Description  = Localization.CareTeamDescription;
                        ButtonText   = Localization.CareTeamButtonText;
                        break;
                    case IntroCardSetupType.Week:
                        Title        = null;
                        Description  = Localization.CareTeamDescriptionWeek;
                        ButtonText   = Localization.CareTeamButtonTextWeekAndMonth;
                        break;
                    case IntroCardSetupType.Month:
                    case IntroCardSetupType.Month2:
                        Title        = null;
                        Description  = Localization.CareTeamDescriptionMonth;
                        ButtonText   = Localization.CareTeamButtonTextWeekAndMonth;
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }

            return this;
        }

        /// <summary>
        /// Returns null when the card should stay hidden, including any dismiss count other than 0,
        /// 1 or 2.
        /// </summary>
        private static IntroCardSetupType? GetSetup(int       dismissCount,
                                                    DateTime? lastDismissedDate)
        {
            if (!lastDismissedDate.HasValue || dismissCount == 0)
                return IntroCardSetupType.Default;

            // Both sides are taken as dates, so the time of day is ignored; a dismissal late
            // yesterday still counts as one full day.
            var time = DateTime.Today - lastDismissedDate.Value.Date;

            switch (dismissCount)
            {
                case 1:
                    // Example: dismissed once 5 days ago gives 5 < 7, so null and the card stays
                    // hidden; at 10 days it returns Week.
                    if (time >= TimeSpan.FromDays(7))
                        return IntroCardSetupType.Week;
                    break;

                case 2:
                    if (time >= TimeSpan.FromDays(30))
                        return IntroCardSetupType.Month2;
                    break;
            }

            return null;
        }
    }
}
