/*
 * Backs the note info dialog. It takes the selected NoteItem and leaves the delete flow to the
 * shared delete-dialog base, supplying only the note-specific service call, snackbar text and edit
 * permission.
 */
using Lucy.Core.Common.Services.Localization;
using Lucy.Core.Common.ViewModels.Base;
using Lucy.Core.Services.LucyApi;
using Lucy.Core.ViewModels.Notebook.Items;
using System.Threading.Tasks;
using Braritra.Shared.Rest.Models;
using Lucy.Core.Common.Models;
using Lucy.Core.Common.Utilities;
using Lucy.Core.Common.Services.LucyApi;

namespace Lucy.Core.ViewModels.Notebook
{
    public class NoteInfoDialogViewModel : BaseDeleteDialogViewModel<NoteItem, NoteModel>
    {
        private readonly INotebookService _notebookService;

        public bool CanEdit { get; private set; }
        public Lucy.Core.Common.Services.Localization.Localization.Notebook Localization { get; }
        
        public NoteInfoDialogViewModel(INotebookService notebookService)
        {
            _notebookService = notebookService;
            Localization = LocalizationService.Localized.Notebook;
        }

        protected override string SnackbarMessage => Localization.NoteDeletedSnackbar;

        protected override Task<ResponseData> DeleteItem(NoteItem item)
        {
            // Sends only the note's id and text, as built by GetDto, which throws if the item has
            // no model.
            return _notebookService.DeleteNoteAsync(item.GetDto());
        }

        public override void Prepare(NoteItem parameter)
        {
            base.Prepare(parameter);
            
            // Editing is offered only to the note's owner; base.Prepare runs first so the base
            // state is set before this flag.
            CanEdit = parameter.IsOwner;
        }
    }
}
