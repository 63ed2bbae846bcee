namespace Lucy.Core.Common.Models
{
    /// <summary>
    /// A kind of message the service sends for the user, each with its own sending limit.
    /// </summary>
    public enum CommunicationType
    {
        Email,
        /// <summary>
        /// These two keep upper case with underscores; renaming them changes their string form.
        /// </summary>
        INVITE_EMAIL,
        INVITE_SMS,
        DeviceInstrucionsEmail,
        MonthlyReport,
        SurveyEmail
    }
}
