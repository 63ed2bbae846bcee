/*
 * Groups optional last-update times for the family group, to-dos, notes, diaper changes and
 * transmitter status; each stays null until assigned.
 */
using System;

namespace Lucy.Core.Common.Models
{
    public class LastUpdatedTimestamps
    {
        public DateTime? NewFamilyGroupLastAssociated { get; set; }
        public DateTime? FamilyGroupLastUpdated { get; set; }
        public DateTime? ToDoLastUpdated { get; set; }
        public DateTime? NoteLastUpdated { get; set; }
        public DateTime? DiaperChangeLastUpdated { get; set; }
        public DateTime? TransmitterStatusLastUpdated { get; set; }
    }
}
