/*
 * Names the day, week and month time spans; Day is the default value, zero.
 */
namespace Lucy.Core.CI.Models
{
    public enum DiaperChangePeriod
    {
        Day,
        Week,
        Month
    }
}
