namespace Lucy.Core.Common.ViewModels
{
    /// <summary>
    /// Which text an intro card shows, from how often and how long ago it was dismissed.
    /// </summary>
    public enum IntroCardSetupType
    {
        /// <summary>
        /// Default is the zero value, so an unset field reads as Default.
        /// </summary>
        Default,
        Initial,
        Week,
        Month,
        Month2,
        AfterTwoWeeks,
        AfterFiveWeeks,
        AfterFiveWeeksRepeated,
        AfterTenWeeks,
        Recurring,
        FirstDismissal,
        SecondDismissal,
        ThirdDismissal
    }
}
