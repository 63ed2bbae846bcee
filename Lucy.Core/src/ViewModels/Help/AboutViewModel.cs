/*
 * Backs the About screen: it exposes localized texts, the app version with a "v" prefix, a command
 * that closes the screen and a command that uploads recent log files through the support service.
 * Sending logs gathers the paths, uploads them, and shows a confirmation only when the upload
 * reports success.
 */
using System.Threading.Tasks;
using Braritra.Shared.Logging;
using Braritra.Shared.Rest.Models;
using Lucy.Core.Common.ViewModels.Base;
using Lucy.Core.Services.LucyApi;
using MvvmCross.Commands;
using Xamarin.Essentials;

namespace Lucy.Core.ViewModels.Help
{
    public class AboutViewModel : BaseViewModel
    {
        private readonly ISupportService _supportService;

        public AboutViewModel(ISupportService supportService)
        {
            _supportService = supportService;
            Localization = LocalizationService.Localized.About;

            BackCommand = new MvxAsyncCommand(() => NavigationService.Close(this));
            SendLogsCommand = new MvxAsyncCommand(OnSendLogs);
        }

        public Common.Services.Localization.Localization.About Localization { get; }

        public MvxAsyncCommand BackCommand { get; }

        public MvxAsyncCommand SendLogsCommand { get; }

        public string AppVersion => "v" + AppInfo.VersionString;


        /// <summary>
        /// Asks LogHelper for recent log paths with an argument of 3, and with no paths returns
        /// before any request or dialog. The alert appears only when HandleRequestAsync yields
        /// exactly true, so a false or null result shows nothing.
        /// </summary>
        private async Task OnSendLogs()
        {
            var logFilePaths = LogHelper.GetRecentLogFilePaths(3);
            if (logFilePaths.Length == 0)
            {
                return;
            }

            var success = await HandleRequestAsync<ResponseData>(_supportService.UploadLogs(logFilePaths));
            if (success == true)
            {
                await DialogService.ShowAlert(Localization.LogsSentDialogTitle,
                    Localization.LogsSentDialogDescription,
                    DialogsLocalization.OK,
                    false,
                    false);
            }
        }
    }
}
