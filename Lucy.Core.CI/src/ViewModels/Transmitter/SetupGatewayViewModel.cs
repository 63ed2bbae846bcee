/*
 * Hardware setup step that plays the gateway video from VideoUrls.SetupGateway and, on Next, moves
 * on to transmitter code entry.
 */
using System.Threading.Tasks;
using Lucy.Core.Common.Services.Dialogs;
using Lucy.Core.Common.ViewModels;

namespace Lucy.Core.CI.ViewModels.Transmitter
{
    public class SetupGatewayViewModel : HardwareSetupBaseViewModel
    {
        public SetupGatewayViewModel() 
        : base(VideoUrls.SetupGateway)
        {
            Localization = LocalizationService.Localized.SetupGateway;
        }

        protected override async Task OnNext()
        {
            // Navigates without a parameter, so no replacement flag is passed to the code screen.
            await NavigationService.Navigate<TransmitterCodeViewModel>();
        }
    }
}
