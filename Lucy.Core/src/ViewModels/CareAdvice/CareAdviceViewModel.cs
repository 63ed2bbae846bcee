/*
 * Shows a list of care advice items and opens the selected item's page in an external browser.
 * Initialize fills Items from the care advice service. Selecting an item builds a lookup key from
 * its Type and resolves it through the language picker service against the CareAdvice
 * localization. The resulting URL is then handed to BrowserHelper.
 */
using System;
using System.Threading.Tasks;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using Braritra.Shared.Logging;
using Braritra.Shared.Models;
using Braritra.Shared.Localization;
using Lucy.Core.Common.Services.LanguagePicker;
using Lucy.Core.Common.Services.Dialogs;
using Lucy.Core.Common.Services.Localization;
using Lucy.Core.Services.Misc;
using Lucy.Core.Common.ViewModels.Base;
using Lucy.Core.Models;
using Lucy.Core.Common.Utilities;
using Xamarin.Essentials;
using Localization = Lucy.Core.Common.Services.Localization.Localization;

namespace Lucy.Core.ViewModels.CareAdvice
{
	public class CareAdviceViewModel : MvxViewModel
	{
		private readonly ICareAdviceService _careAdviceService;
		private readonly IDialogService _dialogService;
		private readonly ILanguagePickerService _languagePickerService;

		/// <summary>
		/// The collection is created once and only its contents are replaced, so bindings to Items
		/// stay attached.
		/// </summary>
		public MvxObservableCollection<CareAdviceItem> Items { get; } = new MvxObservableCollection<CareAdviceItem>();

		public CareAdviceViewModel(ICareAdviceService careAdviceService, ILocalizationService localizationService, IMvxNavigationService navigationService, IDialogService dialogService, ILanguagePickerService languagePickerService)
		{ 
			_careAdviceService = careAdviceService;
			_dialogService = dialogService;
			Localization = localizationService.Localized.CareAdvice;

            _languagePickerService = languagePickerService;

			ItemSelectedCommand = new MvxAsyncCommand<CareAdviceItem>(OnItemSelected);
			// Back closes only this view model through the injected navigation service.
			BackCommand = new MvxAsyncCommand(() => navigationService.Close(this));
		}

		public Localization.CareAdvice Localization { get; }

		public MvxAsyncCommand<CareAdviceItem> ItemSelectedCommand { get; }

		public MvxAsyncCommand BackCommand { get; }

		public override Task Initialize()
		{
			Items.ReplaceWith(_careAdviceService.GetItems());
			return base.Initialize();
		}

		private async Task OnItemSelected(CareAdviceItem item)
		{
            // The key is the item's Type followed by "Url", so a Type of Diet looks up "DietUrl".
            var url = await _languagePickerService.GetValueForKey(item.Type + "Url", true, Localization);
            // The page opens in the device's external browser rather than inside the app.
            await BrowserHelper.TryOpenBrowser(url, null, BrowserLaunchMode.External);
        }

    }
}
