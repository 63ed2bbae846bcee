/*
 * Base for dismissable intro cards, which supply their type, title and button text.
 */
using System;

using Lucy.Core.Common.Services.Localization;
using static Lucy.Core.Common.Services.Localization.Localization;

using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.ViewModels;

namespace Lucy.Core.Common.ViewModels
{
    public abstract class IntroCard : MvxNotifyPropertyChanged
    {
        public abstract IntroCardType Type { get; }

        protected IntroCard(Action<IntroCard> itemDismissedAction)
        {
            // The command parameter is ignored; the callback always receives this card.
            DismissCommand = new MvxCommand<IntroCard>(_ =>
            {
                itemDismissedAction(this);
            });
        }

        /// <summary>
        /// Cards built with this constructor have a null DismissCommand.
        /// </summary>
        protected IntroCard()
        {
        }

        public string Title { get; protected set; }
        public string ButtonText { get; protected set; }

        /// <summary>
        /// Resolved from the IoC container when each card is constructed, so ILocalizationService
        /// must be registered before any card is created.
        /// </summary>
        protected readonly IntroCards Localization = Mvx.IoCProvider.Resolve<ILocalizationService>().Localized.IntroCards;

        public MvxCommand<IntroCard> DismissCommand { get; }
    }
}
