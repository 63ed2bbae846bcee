/*
 * Holds one recorded diaper change: when it happened, which observations were ticked, an optional
 * comment, and who created or last modified it.
 */
using System;

namespace Lucy.Core.CI.Models
{
    public class DiaperChange
    {
        public int DiaperChangeId { get; set; }
        public DateTime Timestamp { get; set; }
        public bool Feces { get; set; }
        public bool Leakage { get; set; }
        public bool SkinIrritation { get; set; }
        public bool ChangedAbsorbentProduct { get; set; }
        public bool ToiletVisit { get; set; }
        public string? Comment { get; set; }
        public DateTime CreatedDateTime { get; set; }
        public string? CreatedAppUserName { get; set; }
        public bool IsOwner { get; set; }
        public DateTime? ModifiedDateTime { get; set; }
        /// <summary>
        /// DiaperChangeModel shows this name in place of CreatedAppUserName, and treats any
        /// non-null value as TrackedAlready.
        /// </summary>
        public string? ModifiedAppUserName { get; set; }
        public bool ReportedByChangeIndicator { get; set; }
    }
}
