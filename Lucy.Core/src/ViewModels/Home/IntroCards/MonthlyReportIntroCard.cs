/*
 * Builds the home-screen card for the monthly report, titled with the name of the previous month.
 * The card should appear when it has never been dismissed or when its last dismissal fell in an
 * earlier calendar month than today.
 */
using System;
using Lucy.Core.Common.ViewModels;

namespace Lucy.Core.ViewModels.Home.IntroCards
{
    public class MonthlyReportIntroCard : IntroCard
    {
        public override IntroCardType Type => IntroCardType.MonthlyReport;

        public MonthlyReportIntroCard(Action<IntroCard> itemDismissedAction) : base(itemDismissedAction)
        {
            ButtonText = Localization.MonthlyReportButtonText;
            var month = DateTime.Today.AddMonths(-1).ToString("MMMM");
            var text = string.Format(Localization.MonthlyReportTitle, month);
            // Uppercases only the first character of the formatted title, and an empty result
            // stays an empty string.
            Title = string.IsNullOrEmpty(text) ? string.Empty : char.ToUpper(text[0]) + text.Substring(1);
        }

        /// <summary>
        /// If current date is after report became available.
        /// </summary>
        /// <param name="lastDismissedDate">Last time Monthly report card was dismissed</param>
        public static bool ShouldPresent(DateTime? lastDismissedDate)
        {
            if (lastDismissedDate == null)
            {
                return true;
            }

            var lastDismissed = lastDismissedDate.Value.Date;
            // Months are compared as year*12+month, so a dismissal in month 12 of year Y checked
            // in month 1 of Y+1 gives 12Y+12 < 12Y+13, and the card shows again.
            if (lastDismissed.Year * 12 + lastDismissed.Month < DateTime.Today.Year * 12 + DateTime.Today.Month)
            {
                return true;
            }

            return false;
        }
    }
}
