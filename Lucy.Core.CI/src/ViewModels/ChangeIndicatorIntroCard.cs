/*
 * An intro card inviting the user to set up the change indicator, shown again after longer waits
 * each time it is dismissed. ShouldPresent and SetupForDismissTime both rely on GetSetup, which
 * maps the dismiss count and last dismiss date to a stage: 7 days after the first dismissal, 30
 * after the second, 90 after the third or later. The setup command opens the indicator video
 * screen.
 */
using System;
using System.Threading.Tasks;
using Lucy.Core.Common.ViewModels;
using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.Navigation;

namespace Lucy.Core.CI.ViewModels
{
    public class ChangeIndicatorIntroCard : IntroCard
    {
        public ChangeIndicatorIntroCard(Action<IntroCard> itemDismissedAction) : base(itemDismissedAction)
        {
            SetupCommand = new MvxAsyncCommand(OnSetupAsync);
        }

        public ChangeIndicatorIntroCard()
        {
            
        }
        
        public override IntroCardType Type => IntroCardType.ChangeIndicator;
        
        public string SetupButtonText => Localization.ChangeIndicatorButtonText;
        
        public bool ShowImages { get; private set; }
        
        public MvxAsyncCommand SetupCommand { get; }

        /// <summary>
        /// True when the card was never dismissed or the wait for the current dismiss count has
        /// passed; GetSetup returns null only while that wait is still running.
        /// </summary>
        public static bool ShouldPresent(int dismissCount, DateTime? lastDismissedDate)
        {
            if (lastDismissedDate == null || dismissCount == 0)
            {
                return true;
            }

            if (GetSetup(dismissCount, lastDismissedDate) != null)
            {
                return true;
            }

            return false;
        }

        public ChangeIndicatorIntroCard SetupForDismissTime(int dismissCount, DateTime? lastDismiss = null)
        {
            Title = Localization.ChangeIndicatorTitle;
            ButtonText = Localization.ChangeIndicatorLearnMore;

            // Images show only at the first and second dismissal stages; the initial card, the
            // stage after three or more dismissals and a card still waiting show none. The throw
            // arm covers enum values not listed here.
            ShowImages = GetSetup(dismissCount, lastDismiss) switch
            {
                IntroCardSetupType.Initial => false,
                IntroCardSetupType.FirstDismissal => true,
                IntroCardSetupType.SecondDismissal => true,
                IntroCardSetupType.ThirdDismissal => false,
                null => false,
                _ => throw new ArgumentOutOfRangeException()
            };

            return this;
        }

        private static IntroCardSetupType? GetSetup(int dismissCount, DateTime? lastDismissedDate)
        {
            if (lastDismissedDate == null || dismissCount == 0)
            {
                return IntroCardSetupType.Initial;
            }

            // Compares calendar dates only, so a dismissal late on one day checked early seven
            // calendar days later already counts as seven full days.
            var daysSinceLastDismiss = (DateTime.Today - lastDismissedDate.Value.Date);

            // A negative count reaches the default branch and is treated like three or more
            // dismissals.
            switch (dismissCount)
            {
                case 1: // 1'st dismiss
                {
                    if (daysSinceLastDismiss >= TimeSpan.FromDays(7))
                    {
                        return IntroCardSetupType.FirstDismissal;
                    }
                }
                break;
                case 2: // 2'nd dismiss
                {
                    if (daysSinceLastDismiss >= TimeSpan.FromDays(30))
                    {
                        return IntroCardSetupType.SecondDismissal;
                    }
                }
                break;
                default: // 3'rd+ dismiss
                {
                    if (daysSinceLastDismiss >= TimeSpan.FromDays(90))
                    {
                        return IntroCardSetupType.ThirdDismissal;
                    }
                }
                break;
            }

            return null;
        }

        /// <summary>
        /// The navigation service is resolved from the container at the moment the command runs.
        /// </summary>
        private Task OnSetupAsync()
        {
            return Mvx.IoCProvider.Resolve<IMvxNavigationService>().Navigate<Transmitter.IndicatorVideoViewModel>();
        }
    }
}
