using System;
using System.Collections.Generic;
using System.Linq;
using Braritra.Shared.Models;
using Lucy.Core.CI.Models;
using static Lucy.Core.Common.Services.Localization.Localization;
using Lucy.Core.Common.Utilities;
using Lucy.Core.Common.ViewModels.Base;

namespace Lucy.Core.CI.ViewModels.History
{
    /// <summary>
    /// Diaper change item.
    /// </summary>
    public class DiaperChangeItem : BaseListItem<DiaperChangeModel>
    {
        /// <inheritdoc />
        public DiaperChangeItem(DiaperChange change, Common.Services.Localization.Localization.Insights localization, ItemPlacement placement) : base(new DiaperChangeModel(change))
        {
            // Localization must be assigned before the events are built, because their labels read
            // it.
            Placement = placement;
            Localization = localization;

            // A changed absorbent product is left out of Events and exposed as ChangeTracked
            // instead.
            var events = new List<TrackChangeViewModel.EventItem>();
            if (Item.SkinIrritation)
            {
                events.Add(new TrackChangeViewModel.EventItem(TrackChangeViewModel.EventType.SkinIrritation, Localization.ChangeRedSkin, hiddenIcon: true));
            }
            if (Item.Leakage)
            {
                events.Add(new TrackChangeViewModel.EventItem(TrackChangeViewModel.EventType.Leakage, Localization.ChangeLeakage, hiddenIcon: true));
            }
            if (Item.ToiletVisit)
            {
                events.Add(new TrackChangeViewModel.EventItem(TrackChangeViewModel.EventType.ToiletVisit, Localization.ChangeToiletVisit, hiddenIcon: true));
            }
            if (Item.Feces)
            {
                events.Add(new TrackChangeViewModel.EventItem(TrackChangeViewModel.EventType.Feces, Localization.ChangeFaecalEpisode, hiddenIcon: true));
            }
            Events = events;
            // Events and HasEvents are fixed at construction and never change afterwards.
            HasEvents = events.Any();
            ChangeTracked = Item.ChangedAbsorbentProduct;
            // A change with no creating user counts as indicator-reported even when its flag is
            // false.
            ReportedByChangeIndicator = change.CreatedAppUserName == null || change.ReportedByChangeIndicator;
            // Tracked means the change was created by a user, or was indicator-reported and later
            // modified by someone. With no creator and no modifier, ReportedByChangeIndicator is
            // true and TrackedAlready is false.
            TrackedAlready = !ReportedByChangeIndicator || change.ModifiedAppUserName != null;
        }

        /// <summary>
        /// Gets the name of the user.
        /// </summary>
        // ReSharper disable once MemberCanBePrivate.Global
        public override string Name => IsOwner ? Localization.You : UserDisplayName;

        /// <summary>
        /// Gets the name of the user.
        /// </summary>
        // ReSharper disable once MemberCanBePrivate.Global
        public string UserDisplayName => Item?.UserDisplayName;

        /// <summary>
        /// Gets the initials of the user, that made the change.
        /// </summary>
        public string UserInitials => UsernameInitialsHelper.GetInitials(UserDisplayName);
        
        /// <summary>
        /// Gets the events.
        /// </summary>
        /// <value>The events.</value>
        public IList<TrackChangeViewModel.EventItem> Events { get; }

        /// <summary>
        /// Gets a value indicating whether this instance has events.
        /// </summary>
        /// <value><c>true</c> if this instance has events; otherwise, <c>false</c>.</value>
        public bool HasEvents { get; }

        /// <summary>
        /// Gets a value indicating whether this instance was reported by change indicator.
        /// </summary>
        /// <value><c>true</c> if this instance was reported by change indicator; otherwise, <c>false</c>.</value>
        public bool ReportedByChangeIndicator { get; }

        /// <summary>
        /// Gets a value indicating whether this instance has absorbent product changed.
        /// </summary>
        /// <value><c>true</c> if this instance has absorbent product changed; otherwise, <c>false</c>.</value>
        public bool ChangeTracked { get; }

        /// <summary>
        /// Gets a value indicating whether this instance was tracked already.
        /// </summary>
        /// <value><c>true</c> if this instance was tracked already; otherwise, <c>false</c>.</value>
        public bool TrackedAlready { get; }

        /// <summary>
        /// Notes the date.
        /// </summary>
        /// <value>The date.</value>
        public override string DateText => GetDateText();

        /// <summary>
        /// Gets the item placement.
        /// </summary>
        public ItemPlacement Placement { get; }

        /// <summary>
        /// Gets the localization.
        /// </summary>
        public Common.Services.Localization.Localization.Insights Localization { get; }

        /// <summary>
        /// Gets the DiaperChange DTO instance.
        /// </summary>
        /// <returns></returns>
        public DiaperChange GetDto() =>
            Item == null ? throw new ArgumentNullException(nameof(DiaperChangeModel)) : new DiaperChange
                                                                                        {
                                                                                            DiaperChangeId = Item.Id,
                                                                                            Timestamp = Item.Timestamp,
                                                                                            Feces = Item.Feces,
                                                                                            Leakage = Item.Leakage,
                                                                                            SkinIrritation = Item.SkinIrritation,
                                                                                            ChangedAbsorbentProduct = Item.ChangedAbsorbentProduct,
                                                                                            ToiletVisit = Item.ToiletVisit,
                                                                                            Comment = Item.Text,
                                                                                            ReportedByChangeIndicator = ReportedByChangeIndicator,
                                                                                            IsOwner = Item.IsItemOwner,
                                                                                            CreatedAppUserName = Item.CreatedAppUserName,
                                                                                            ModifiedAppUserName = Item.ModifiedAppUserName
                                                                                        };

        /// <summary>
        /// A change from today shows the localized "Today" followed by the time. Any other local
        /// date shows the day of the week with the time. The comparison uses the device's local
        /// date.
        /// </summary>
        string GetDateText()
        {
            var localTime = Item.Timestamp.ToLocalTime();
            var timeText = LucyFormat.Compose(LucyFormat.Time, Item.Timestamp.ToLocalTime());

            return localTime.Date != DateTime.Now.Date
                       ? LucyFormat.Compose(LucyFormat.DayOfTheWeekWithTime, Item.Timestamp.ToLocalTime())
                       : $"{Localization.Today} {timeText}";
        }
    }
}
