/*
 * Holds integer totals for changes and for each tracked observation, with no logic of its own.
 */
namespace Lucy.Core.CI.Models
{
    public class DiaperChangeSummary
    {
        public int TotalChanges { get; set; }
        public int Feces { get; set; }
        public int Leakages { get; set; }
        public int SkinIrritations { get; set; }
        public int ToiletVisits { get; set; }
    }
}
