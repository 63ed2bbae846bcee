/*
 * Shows one pharmacy's details, received through Prepare, and turns its phone number, website and
 * address into actions in the device dialer, browser and maps app. Prepare stores the model and
 * formats the address text once. Every other property and command reads the stored model, so all
 * of them rely on Prepare having run first. The Has flags let the view hide actions whose data is
 * missing.
 */
using System.Threading.Tasks;
using Lucy.Core.Common.Services.Localization;
using Lucy.Core.Common.ViewModels.Base;
using Lucy.Core.Models;
using MvvmCross.Commands;
using Xamarin.Essentials;

namespace Lucy.Core.ViewModels.Help.PharmacyLocator
{
    public class PharmacyDetailsViewModel : BaseViewModel<PharmacyModel>
    {
        private PharmacyModel _pharmacyModel;

        public PharmacyDetailsViewModel()
        {
            Localization = LocalizationService.Localized.PharmacyDetails;
            CallCommand = new MvxCommand(OnCall);
            GoToWebsiteCommand = new MvxAsyncCommand(OnGoToWebsiteAsync);
            ShowMapCommand = new MvxAsyncCommand(OnShowMapAsync);
            BackCommand = new MvxAsyncCommand(OnBackAsync);
        }

        private Task OnBackAsync() => NavigationService.Close(this);

        /// <summary>
        /// Copies the stored address fields onto a Placemark and labels the map location with the
        /// pharmacy name.
        /// </summary>
        private Task OnShowMapAsync()
        {
            var placemark = new Placemark
            {
                CountryName = _pharmacyModel.Address.Country,
                AdminArea = _pharmacyModel.Address.State,
                Thoroughfare = _pharmacyModel.Address.Line1,
                SubThoroughfare = _pharmacyModel.Address.Line2,
                Locality = _pharmacyModel.Address.City,
                PostalCode = _pharmacyModel.Address.PostalCode,
            };
            var options = new MapLaunchOptions
            {
                Name = _pharmacyModel.Name
            };

            return Map.OpenAsync(placemark, options);
        }

        private Task OnGoToWebsiteAsync()
        {
            return Browser.OpenAsync(_pharmacyModel.Website);
        }

        /// <summary>
        /// Dialing is synchronous, so this uses a plain MvxCommand instead of an async one.
        /// </summary>
        private void OnCall()
        {
            PhoneDialer.Open(PhoneNumber);
        }

        public Localization.PharmacyDetails Localization { get; }

        public string Name => _pharmacyModel.Name;

        public string Address { get; private set; }

        public string PhoneNumber => _pharmacyModel.PhoneNumber;

        public bool HasPhoneNumber => !string.IsNullOrEmpty(_pharmacyModel.PhoneNumber);

        public bool HasWebsite => !string.IsNullOrEmpty(_pharmacyModel.Website);

        public bool HasAddress => _pharmacyModel.Address != null;

        public MvxCommand CallCommand { get; }

        public MvxAsyncCommand GoToWebsiteCommand { get; }

        public MvxAsyncCommand ShowMapCommand { get; }

        public MvxAsyncCommand BackCommand { get; }

        /// <summary>
        /// MvvmCross calls this with the navigation parameter before the view model is shown.
        /// Address is computed here once rather than on each read.
        /// </summary>
        public override void Prepare(PharmacyModel parameter)
        {
            _pharmacyModel = parameter;
            Address = _pharmacyModel.GetAddressText();
        }
    }
}
