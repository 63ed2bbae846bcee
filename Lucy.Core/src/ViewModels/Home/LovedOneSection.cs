/*
 * Holds the loved-one area of the home screen as bindable title, name and photo, refreshed through
 * Update. Selecting the area opens the loved one's page once a loved one has been set, and the
 * setup page otherwise.
 */
using System.Threading.Tasks;
using Lucy.Core.Common.Models.LovedOne;
using Lucy.Core.Common.Services.Localization;
using static Lucy.Core.Common.Services.Localization.Localization;
using Lucy.Core.ViewModels.LovedOne;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;

namespace Lucy.Core.ViewModels.Home
{
    public class LovedOneSection : MvxNotifyPropertyChanged
    {
        private readonly IMvxNavigationService _navigationService;
        private readonly Lucy.Core.Common.Services.Localization.Localization.LovedOne _localization;

        /// <summary>
        /// Stays false until Update receives a non-null model, so selecting before then opens
        /// setup.
        /// </summary>
        private bool _isSet;

        public LovedOneSection(ILocalizationService       localizationService,
                               IMvxNavigationService     navigationService)
        {
            _navigationService = navigationService;
            // The localized strings are read once here, so later changes to the localization
            // service do not reach this section.
            _localization      = localizationService.Localized.LovedOne;

            SelectedCommand = new MvxAsyncCommand(OnSelected);
        }

        public MvxAsyncCommand SelectedCommand { get; }

        private string _title;

        public string Title
        {
            get => _title;
            set => SetProperty(ref _title, value);
        }

        private string _name;

        public string Name
        {
            get => _name;
            set => SetProperty(ref _name, value);
        }

        private byte[] _photo;

        public byte[] Photo
        {
            get => _photo;
            set => SetProperty(ref _photo, value);
        }

        public void Update(LovedOneModel model)
        {
            _isSet = model != null;
            // A null model switches to the setup prompt and the placeholder name, and Photo
            // becomes null, clearing any earlier image.
            Title  = _isSet ? _localization.CaringFor : _localization.Setup;
            Name   = _isSet ? model.Name : _localization.DefaultLovedOne;
            Photo  = model?.Photo;
        }

        /// <summary>
        /// Navigation depends on the last model passed to Update, not on what is currently
        /// displayed.
        /// </summary>
        private Task OnSelected() =>
            _isSet
                ? _navigationService.Navigate<LovedOneViewModel>()
                : _navigationService.Navigate<SetupLovedOneViewModel>();
    }
}
