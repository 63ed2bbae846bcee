/*
 * Turns a DiaperChange record into the list item model shown to the user. It copies the shared
 * fields into BaseItemModel's Id, Text, owner and creation properties, and the observation flags
 * into its own properties.
 */
using System;
using Lucy.Core.Common.Models;

namespace Lucy.Core.CI.Models
{
    public class DiaperChangeModel : BaseItemModel
    {
        public bool TrackedAlready { get; set; }

        public DateTime Timestamp { get; set; }
        public bool SkinIrritation { get; set; }
        public bool Feces { get; set; }
        public bool Leakage { get; set; }
        public bool ToiletVisit { get; set; }
        public bool ChangedAbsorbentProduct { get; set; }
        public bool ReportedByChangeIndicator { get; set; }

        public string? CreatedAppUserName { get; set; }
        public string? ModifiedAppUserName { get; set; }

        /// <summary>
        /// Leaves every property at its default, so TrackedAlready starts false.
        /// </summary>
        public DiaperChangeModel()
        {

        }

        public DiaperChangeModel(DiaperChange diaperChange)
        {
            Id = diaperChange.DiaperChangeId;
            // Shows the modifier when there is one, else the creator; when both are null the
            // display name is null.
            UserDisplayName = diaperChange.ModifiedAppUserName ?? diaperChange.CreatedAppUserName;
            CreatedDateTime = diaperChange.CreatedDateTime;
            Text = diaperChange.Comment;
            IsItemOwner = diaperChange.IsOwner;
            Timestamp = diaperChange.Timestamp;
            SkinIrritation = diaperChange.SkinIrritation;
            Feces = diaperChange.Feces;
            Leakage = diaperChange.Leakage;
            ToiletVisit = diaperChange.ToiletVisit;
            ChangedAbsorbentProduct = diaperChange.ChangedAbsorbentProduct;
            ReportedByChangeIndicator = diaperChange.ReportedByChangeIndicator;
            CreatedAppUserName = diaperChange.CreatedAppUserName;
            ModifiedAppUserName = diaperChange.ModifiedAppUserName;
            // True exactly when a modifier name exists, so a record that was never modified stays
            // false.
            TrackedAlready = ModifiedAppUserName != null;
        }
    }
}
