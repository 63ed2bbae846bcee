/*
 * Collects the new user's name and email for the Username handed over from country selection and
 * requires the terms to be accepted. It then asks the user service to send a verification code
 * before moving to the code entry screen. Both text setters revalidate by copying the current name
 * and email into the Username, checking it with UsernameValidator, and routing each error to its
 * field by property name. Consent, terms and privacy texts are looked up by that Username's
 * country, so Prepare must run before they are read.
 */
using System.Threading.Tasks;
using Lucy.Core.Common.Services.LucyApi;
using Lucy.Core.Services.Misc;
using MvvmCross.Commands;
using Braritra.Shared.Localization;
using Lucy.Core.Common.Services.Localization;
using Lucy.Core.Validators;
using Xamarin.Essentials;
using Lucy.Core.Common.Models;
using Lucy.Core.Common.ViewModels.Base;

namespace Lucy.Core.ViewModels.NewAccount
{
    public class NewAccountViewModel : BaseViewModel<Username>, INewAccountViewModel
    {
        private readonly IUserService _userService;
        private readonly ILegalService _legalService;
        private Username _username;

        public NewAccountViewModel(IUserService userService, ILegalService legalService)
        {
            _userService = userService;
            _legalService = legalService;
            Localization = LocalizationService.Localized.NewAccount;

            // Continue needs accepted terms and a non-empty name and email; AcceptedTerms, Name
            // and Email each raise CanExecuteChanged when they change.
            Continue = new MvxAsyncCommand(OnContinue, () => CanExecuteContinueCommand);
            ShowTermsAndConditions = new MvxAsyncCommand(OnShowTermsAndConditions);
            ShowPrivacyPolicy = new MvxAsyncCommand(OnShowPrivacyPolicy);
            Back = new MvxAsyncCommand(OnBack);
        }

        public MvxAsyncCommand ShowTermsAndConditions { get; }
        public MvxAsyncCommand ShowPrivacyPolicy { get; }
        public MvxAsyncCommand Continue { get; }
        public MvxAsyncCommand Back { get; }
        public Localization.NewAccount Localization { get; }

        public string ConsentText => _legalService.GetConsent(_username.Country);

        private bool _acceptedTerms;
        public bool AcceptedTerms
        {
            get => _acceptedTerms;
            set
            {
                if (SetProperty(ref _acceptedTerms, value))
                {
                    Continue.RaiseCanExecuteChanged();
                }
            }
        }

        private string _nameErrorMessage;
        public string NameErrorMessage
        {
            get => _nameErrorMessage;
            set => SetProperty(ref _nameErrorMessage, value);
        }

        private string _emailErrorMessage;
        public string EmailErrorMessage
        {
            get => _emailErrorMessage;
            set => SetProperty(ref _emailErrorMessage, value);
        }
        
        private string _name;
        public string Name
        {
            get => _name;
            set
            {
                if (SetProperty(ref _name, value))
                {
                    Continue.RaiseCanExecuteChanged();
                    Validate();
                }
            }
        }

        private string _email;
        public string Email
        {
            get => _email;
            set
            {
                if (SetProperty(ref _email, value))
                {
                    Continue.RaiseCanExecuteChanged();
                    Validate();
                }
            }
        }

        private bool CanExecuteContinueCommand => AcceptedTerms && !string.IsNullOrEmpty(Name) && !string.IsNullOrEmpty(Email);

        public override void Prepare(Username parameter)
        {
            // A missing parameter is replaced by a new Username, so _username is not null
            // afterwards.
            _username = parameter ?? new Username();
            // Setting Email through its property also runs Validate here, while Name is still
            // unset.
            Email = _username?.Email;
        }

        protected override bool ValidateCore()
        {
            EmailErrorMessage = null;
            NameErrorMessage = null;

            var validator = new UsernameValidator(LocalizationService);
            // The typed values are written into the shared Username on each validation, so the
            // object later passed on carries the values last validated.
            _username.UpdateNameAndEmail(Name, Email);
            var result = validator.Validate(_username);

            if (result.IsValid)
            {
                return true;
            }

            // The switch relies on the validator reporting the property names Email and Name.
            // Errors under other names aren't displayed but still make this return false.
            foreach (var error in result.Errors)
            {
                switch (error.PropertyName)
                {
                    case nameof(Email):
                        EmailErrorMessage = error.ErrorMessage;
                        break;
                    case nameof(Name):
                        NameErrorMessage = error.ErrorMessage;
                        break;
                }
            }

            return false;
        }
        
        private Task OnShowPrivacyPolicy()
        {
            return _legalService.ShowPrivacyPolicy(_username.Country);
        }

        private async Task OnShowTermsAndConditions()
        {
            var accept = await _legalService.ShowTermsOfUse(_username.Country);
            // Declining the terms dialog doesn't reset AcceptedTerms; only an accept sets it.
            if (accept)
            {
                AcceptedTerms = true;
            }
        }

        private async Task OnBack()
        {
            await NavigationService.Close(this);
        }

        private async Task OnContinue()
        {
            ActivateValidation();

            if (!Validate())
            {
                return;
            }

            // The request runs on a thread-pool task; navigation happens only if
            // HandleRequestAsync reports success, with failures left to its Alert handling.
            var task = Task.Run(() => _userService.SendVerificationCodeAsync(Name, Email));
            var result = await HandleRequestAsync(task, ErrorAction.Alert);
            if (result)
            {
                await DialogService.ShowAlert(Localization.EmailDialogTitle, Localization.EmailDialogSubtitle,
                    DialogsLocalization.OK);

                await NavigationService.Navigate<NewAccountCodeViewModel, Username>(_username);
            }
        }
    }
}
