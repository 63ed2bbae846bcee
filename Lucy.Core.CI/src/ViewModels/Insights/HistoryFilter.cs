namespace Lucy.Core.CI.ViewModels.Insights
{
    public enum HistoryFilter
    {
        Default,

        /// <summary>
        /// Displays diaper changes with leakages
        /// </summary>
        Leakages,

        /// <summary>
        /// Displays Diaper changes with feces
        /// </summary>
        Feces,

        /// <summary>
        /// Displays Diaper changes with skin irritations
        /// </summary>
        RedSkin,

        /// <summary>
        /// Displays Diaper Changes with Toilet Visit
        /// </summary>
        ToiletVisits,

        /// <summary>
        /// Displays All Diaper Changes
        /// </summary>
        Changes
    }
}
