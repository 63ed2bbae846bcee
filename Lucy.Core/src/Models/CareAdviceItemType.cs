/*
 * Fixed set of categories for care-advice entries.
 */
namespace Lucy.Core.Models
{
    public enum CareAdviceItemType
    {
        CaregiverAdvice,
        CaregiverCommunity,
        SmartCare,
        Guidebook,
        Partners,
        Hygiene,
        Sustainability
    }
}
