/*
 * Lets the user create or edit the one loved one held in LucyContext, including a photo.
 * Initialize copies the stored model into the editable Name, About and Photo properties, and the
 * commands change them. OnSaveAsync then sends only what differs from the stored model, in a fixed
 * order: text fields first, then photo removal, then photo upload. When a step fails, the matching
 * properties go back to the last saved values and the save stops. _originalModel is the last state
 * the service accepted, and it is written back to the context once every step succeeds.
 */
using System.Threading.Tasks;
using Braritra.Shared.Localization;
using Lucy.Core.Common.Models.LovedOne;
using Lucy.Core.Common.Services.Localization;
using Lucy.Core.Common.ViewModels.Base;
using Lucy.Core.CI;
using Lucy.Core.Services.LucyApi;
using Lucy.Core.Services.Misc;
using MvvmCross.Commands;

namespace Lucy.Core.ViewModels.LovedOne
{
    public class EditLovedOneViewModel : BaseViewModel
    {
        /// <summary>
        /// Upper bound for a picked photo in bytes, 10 × 1024 × 1024. GetPhotoAsync rejects
        /// anything larger.
        /// </summary>
        private const int MaxFileSize = 10485760;

        private readonly ILovedOneService _lovedOneService;
        private readonly LucyContext _lucyContext;
        private readonly IPhotoService _photoService;

        /// <summary>
        /// Last saved state of the loved one. It is null when none exists yet, and Initialize and
        /// OnSaveAsync treat that as first-time creation.
        /// </summary>
        private LovedOneModel _originalModel;
        /// <summary>
        /// Set only when a newly picked photo passed the size check, which tells OnSaveAsync to
        /// upload it. Removal or a failed upload clears it.
        /// </summary>
        private bool _needsPhotoUpdate;

        private string _name;
        private string _about;
        private byte[] _photo;

        public EditLovedOneViewModel(ILovedOneService lovedOneService, LucyContext lucyContext, IPhotoService photoService)
        {
            _lovedOneService = lovedOneService;
            _lucyContext = lucyContext;
            _photoService = photoService;

            Localization = LocalizationService.Localized.LovedOne;

            GetPhotoCommand = new MvxAsyncCommand(GetPhotoAsync);
            // Clearing the flag drops a picked photo that was never sent. Deleting a photo that is
            // already saved is detected later in OnSaveAsync by comparing against
            // _originalModel.Photo.
            RemovePhotoCommand = new MvxCommand(() =>
            {
                Photo = null;
                _needsPhotoUpdate = false;
            });
            SaveCommand = new MvxAsyncCommand(OnSaveAsync, () => CanSave);
            
            BackCommand = new MvxAsyncCommand(()=>NavigationService.Close(this));
        }

        public Localization.LovedOne Localization { get; }

        public MvxAsyncCommand GetPhotoCommand { get; }

        public MvxCommand RemovePhotoCommand { get; }

        public MvxAsyncCommand SaveCommand { get; }

        public MvxAsyncCommand BackCommand { get; }

        private bool CanSave => !string.IsNullOrEmpty(Name) && Name.Length > 0;

        public bool HasPhoto => Photo != null;

        public string AddOrUpdatePhotoButtonText => HasPhoto ? Localization.ChangePhoto : Localization.AddPhoto;

        public string SaveButtonText { get; private set; }

        public string Name
        {
            get => _name;
            set
            {
                if (SetProperty(ref _name, value))
                {
                    // CanSave depends on Name, so the save button state is refreshed on every
                    // change.
                    SaveCommand.RaiseCanExecuteChanged();
                }
            }
        }

        public string About
        {
            get => _about;
            set => SetProperty(ref _about, value);
        }

        public byte[] Photo
        {
            get => _photo;
            set
            {
                if (!SetProperty(ref _photo, value))
                {
                    return;
                }

                // Both derived properties read Photo, so they are re-announced, but only when the
                // value actually changed.
                RaisePropertyChanged(nameof(HasPhoto));
                RaisePropertyChanged(nameof(AddOrUpdatePhotoButtonText));
            }
        }

        public override async Task Initialize()
        {
            await base.Initialize();
            _originalModel = _lucyContext.LovedOne;
            Name = _originalModel?.Name;
            About = _originalModel?.About;
            Photo = _originalModel?.Photo;
            // The button reads Save when no loved one exists yet and SaveChanges when editing one.
            // Its setter raises no notification, so the change is raised by hand below.
            SaveButtonText = _originalModel == null ? LocalizationService.Localized.LovedOne.Save 
                : LocalizationService.Localized.LovedOne.SaveChanges;
            await RaisePropertyChanged(nameof(SaveButtonText));
            await RaisePropertyChanged(nameof(HasPhoto));
            await RaisePropertyChanged(nameof(AddOrUpdatePhotoButtonText));
        }

        private async Task OnSaveAsync()
        {
            var firstTime = _originalModel == null;
            // Removal is needed only when a saved photo existed and the user cleared it. For
            // example, a saved photo with Photo now null gives true.
            var shouldRemovePhoto = _originalModel?.Photo != null && !HasPhoto;

            // The loved one is created or updated first whenever the photo changes, so
            // _originalModel is non-null before the photo steps below dereference it.
            if (_originalModel?.Name != Name || _originalModel?.About != About || shouldRemovePhoto || _needsPhotoUpdate)
            {
                if (!await UpdateLovedOneAsync())
                {
                    return;
                }
            }

            if (shouldRemovePhoto && !await RemovePhotoAsync())
            {
                return;
            }

            if (_needsPhotoUpdate && !await UpdatePhotoAsync())
            {
                return;
            }

            _lucyContext.LovedOne = _originalModel;

            // A newly created loved one opens its detail screen. An edit just closes this one.
            if (firstTime)
            {
                await NavigationService.Navigate<LovedOneViewModel>();
            }
            else
            {
                await NavigationService.Close(this);
            }
        }

        private async Task<bool> UpdatePhotoAsync()
        {
            var result = await HandleRequestAsync(_lovedOneService.UpdatePhotoAsync(Photo));

            if (result)
            {
                _originalModel.Photo = Photo;
                return true;
            }

            _needsPhotoUpdate = false;
            Photo = _originalModel?.Photo;
            return false;
        }

        private async Task<bool> UpdateLovedOneAsync()
        {
            // Only the text fields go into this request because the photo has its own calls. After
            // success, the saved photo is copied onto the new model so it is not lost.
            var model = new LovedOneModel
            {
                Name = Name,
                About = About
            };

            if (await HandleRequestAsync(_lovedOneService.CreateOrUpdateLovedOneAsync(model), ErrorAction.Alert))
            {
                model.Photo = _originalModel?.Photo;
                _originalModel = model;
                _lucyContext.LovedOne = _originalModel;
                return true;
            }

            // On failure the fields return to the last accepted values.
            Name = _originalModel?.Name;
            About = _originalModel?.About;

            return false;
        }

        private async Task<bool> RemovePhotoAsync()
        {
            var result = await HandleRequestAsync(_lovedOneService.RemovePhotoAsync());

            if (result)
            {
                _originalModel.Photo = null;
                return true;
            }

            Photo = _originalModel?.Photo;
            await RaisePropertyChanged(nameof(HasPhoto));
            await RaisePropertyChanged(nameof(AddOrUpdatePhotoButtonText));

            return false;
        }

        private async Task GetPhotoAsync()
        {
            var photo = await _photoService.GetPhotoAsync();

            if (photo == null)
            {
                return;
            }

            // Empty files and files over the limit show the same dialog. For example, 10,485,761
            // bytes is rejected and 10,485,760 is accepted. A null result, handled above, returns
            // without any dialog.
            if (photo.Length > MaxFileSize || photo.Length == 0)
            {
                await ShowFileSizeDialogAsync();
                return;
            }

            _needsPhotoUpdate = true;
            Photo = photo;
            await RaisePropertyChanged(nameof(HasPhoto));
            await RaisePropertyChanged(nameof(AddOrUpdatePhotoButtonText));
        }

        private async Task ShowFileSizeDialogAsync()
        {
            var title = Localization.FileSizeDialogTitle;
            var description = Localization.FileSizeDialogDescription;
            var ok = Localization.FileSizeDialogOk;

            await DialogService.ShowAlert(title, description, ok, true, true);
        }
    }
}
