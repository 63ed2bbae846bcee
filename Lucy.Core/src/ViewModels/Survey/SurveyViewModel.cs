/*
 * Collects a 1–5 rating and an optional comment and sends them, together with the country code
 * given in Prepare, through ISupportService. After a successful send it records that the survey
 * intro card was dismissed, notifies listeners, shows a thank-you message for two seconds and
 * closes. A failed request simply returns. Exceptions are logged as warnings and never rethrown,
 * and IsLoading is always reset in the finally block.
 */
using System.Threading.Tasks;
using Lucy.Core.Common.Messages;
using Lucy.Core.Common.Models;
using Lucy.Core.Common.Services.Storage;
using Lucy.Core.Common.ViewModels.Base;
using Lucy.Core.Services.LucyApi;
using MvvmCross.Base;
using MvvmCross.Commands;
using MvvmCross.ViewModels;
using LocalizationModels = Lucy.Core.Common.Services.Localization;

namespace Lucy.Core.ViewModels.Survey
{
    public class SurveyViewModel : BaseViewModel<string>
    {
        private readonly ISupportService _supportService;
        private readonly ILocalSettings _localSettings;

        private int _rating;
        private string _comment;
        private bool _displayThankYouMessage;
        /// <summary>
        /// Set only by Prepare. It is null if the navigation parameter was null.
        /// </summary>
        private string _countryCode;

        public SurveyViewModel(ISupportService supportService, ILocalSettings localSettings)
        {
            _supportService = supportService;
            _localSettings = localSettings;
            Localization = LocalizationService.Localized?.Survey;

            SendCommand = new MvxAsyncCommand(OnSendAsync, () => CanExecutePrimaryCommand);
            CloseCommand = new MvxCommand(Close);
        }

        public MvxAsyncCommand SendCommand { get; }

        public MvxCommand CloseCommand { get; }

        public LocalizationModels.Localization.Survey Localization { get; }

        /// <summary>
        /// Exposed for the view only. OnSendAsync sends Comment without checking its length.
        /// </summary>
        public int MaxCommentLength => 1024;

        public int Rating
        {
            get => _rating;
            set
            {
                SetProperty(ref _rating, value);
                // Raised on every set, even when SetProperty reports no change, so the Send button
                // follows the rating immediately.
                SendCommand.RaiseCanExecuteChanged();
            }
        }

        public string Comment
        {
            get => _comment;
            set => SetProperty(ref _comment, value);
        }

        public bool DisplayThankYouMessage
        {
            get => _displayThankYouMessage;
            set => SetProperty(ref _displayThankYouMessage, value);
        }

        /// <summary>
        /// Only ratings 1 through 5 count. For example, 0 (the default) and 6 both keep Send
        /// disabled. Sending is also blocked while a request is loading.
        /// </summary>
        private bool CanExecutePrimaryCommand => Rating > 0 && Rating < 6 && !IsLoading;

        private void Close()
        {
            NavigationService.Close(this);
        }

        private async Task OnSendAsync()
        {
            IsLoading = true;

            try
            {
                // HandleRequestAsync returning false ends the send here. The finally block still
                // clears IsLoading.
                if (!await HandleRequestAsync(_supportService.SendSurveyEmailAsync(Rating, Comment, _countryCode)))
                    return;

                RemoveSurveyIntroCard();

                // Loading is turned off before the thank-you message appears, so the message is
                // not shown alongside the loading state.
                IsLoading = false;
                DisplayThankYouMessage = true;

                await Task.Delay(2000);
                await NavigationService.Close(this);
            }
            catch (System.Exception e)
            {
                LogService.Warn("Sending survey failed", e);
            }
            finally
            {
                IsLoading = false;
            }
        }

        private void RemoveSurveyIntroCard()
        {
            // Local time is recorded, and the dismiss count goes up by one per successful survey.
            _localSettings.SurveyIntroCardDismissDate = System.DateTime.Now;
            _localSettings.SurveyIntroCardDismissCount++;

            // Published so that subscribers can refresh intro-card state now that the survey card
            // is dismissed.
            Messenger.Publish(new IntroCardsNotificationSettingsMessage(this));
        }

        public override void Prepare(string parameter)
        {
            _countryCode = parameter;
        }
    }
}
