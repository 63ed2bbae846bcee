/*
 * Dialog view model for a single diaper change from the history list, built on the shared delete
 * dialog base. Prepare copies the list item's tracked state into the dialog text, the button
 * caption and the displayed name, and builds the event list from the change's flags. Deleting
 * sends the item's DTO to the diaper change service and logs an analytics event recording whether
 * the indicator reported the change.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Braritra.Shared.Localization;
using Braritra.Shared.Models;
using Braritra.Shared.Rest.Models;
using Lucy.Core.CI.Models;
using Lucy.Core.CI.Services.LucyApi;
using Lucy.Core.Common.Services.Localization;
using static Lucy.Core.Common.Services.Localization.Localization;
using Lucy.Core.Common.ViewModels.Base;

namespace Lucy.Core.CI.ViewModels.History
{
    /// <summary>
    /// Diaper change info dialog.
    /// </summary>
    public class DiaperChangeInfoDialogViewModel : BaseDeleteDialogViewModel<DiaperChangeItem, DiaperChangeModel>
    {
        /// <inheritdoc />
        public DiaperChangeInfoDialogViewModel(IDiaperChangeService diaperChangeService)
        {
            // The Insights texts are resolved once here and used for the snackbar, the dialog
            // text, the button caption and the event labels.
            Localization = LocalizationService.Localized.Insights;
            _diaperChangeService = diaperChangeService;
        }

        readonly IDiaperChangeService _diaperChangeService;

        /// <summary>
        /// Gets the events.
        /// </summary>
        /// <value>The events.</value>
        public IList<TrackChangeViewModel.EventItem> Events { get; private set; }

        /// <summary>
        /// Gets a value indicating whether the change was already tracked.
        /// </summary>
        public bool TrackedAlready { get; private set; }

        /// <summary>
        /// Gets the button text.
        /// </summary>
        public string ButtonText { get; private set; }

        /// <inheritdoc />
        public Common.Services.Localization.Localization.Insights Localization { get; }

        /// <inheritdoc />
        protected override string SnackbarMessage => Localization.ChangeDeletedSnackbar;

        /// <inheritdoc />
        protected override Task<ResponseData> DeleteItem(DiaperChangeItem item) => _diaperChangeService.DeleteDiaperChangeAsync(item.GetDto());

        /// <inheritdoc />
        protected override void TrackDeleteEvent(DiaperChangeItem item) => Braritra.Shared.Logging.AnalyticsHelper.TrackCrudEvent(item, CrudAction.Deleted, item.Id, ("ReportedByChangeIndicator", item.ReportedByChangeIndicator.ToString()));

        /// <inheritdoc />
        public override void Prepare(DiaperChangeItem parameter)
        {
            // base.Prepare runs first, so the assignments below take precedence over any values it
            // sets.
            base.Prepare(parameter);

            TrackedAlready = parameter.TrackedAlready;
            // For a change that was only reported by the indicator and has not been edited, the
            // item's own text is replaced by a generic tracked-by-transmitter message. In that
            // case the button also offers tracking instead of editing.
            Text = TrackedAlready ? parameter.Text : Localization.TransmitterTrackedChange;
            ButtonText = TrackedAlready ? Localization.ChangeEditButton : Localization.ChangeTrackButton;
            // Name keeps its current value only for tracked changes and is cleared otherwise.
            Name = TrackedAlready ? Name : null;
            PopulateEvents(parameter.Item);
        }

        void PopulateEvents(DiaperChangeModel diaperChange)
        {
            // A new list is built on every Prepare. The flags are checked in a fixed order and
            // only the true ones add an entry, so a change with no flags set yields an empty list.
            // Unlike DiaperChangeItem.Events, this list includes ChangedAbsorbentProduct, and it
            // comes first.
            Events = new List<TrackChangeViewModel.EventItem>();
            if (diaperChange.ChangedAbsorbentProduct)
            {
                Events.Add(new TrackChangeViewModel.EventItem(TrackChangeViewModel.EventType.ChangedAbsorbentProduct, Localization.ChangedAbsorbentProduct, hiddenIcon: true));
            }
            if (diaperChange.SkinIrritation)
            {
                Events.Add(new TrackChangeViewModel.EventItem(TrackChangeViewModel.EventType.SkinIrritation, Localization.ChangeRedSkin, hiddenIcon: true));
            }
            if (diaperChange.Leakage)
            {
                Events.Add(new TrackChangeViewModel.EventItem(TrackChangeViewModel.EventType.Leakage, Localization.ChangeLeakage, hiddenIcon: true));
            }
            if (diaperChange.ToiletVisit)
            {
                Events.Add(new TrackChangeViewModel.EventItem(TrackChangeViewModel.EventType.ToiletVisit, Localization.ChangeToiletVisit, hiddenIcon: true));
            }
            if (diaperChange.Feces)
            {
                Events.Add(new TrackChangeViewModel.EventItem(TrackChangeViewModel.EventType.Feces, Localization.ChangeFaecalEpisode, hiddenIcon: true));
            }
        }
    }
}
