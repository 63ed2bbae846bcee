/*
 * Request data for SendMonthlyReportAsync: a timezone offset and a culture code, both as strings.
 */
namespace Lucy.Core.CI.Models
{
    public class MonthlyReport
    {
        public string? TimezoneOffset { get; set; }
        public string? CultureCode { get; set; }
    }
}
