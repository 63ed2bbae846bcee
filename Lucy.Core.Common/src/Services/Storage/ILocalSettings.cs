/*
 * Declares the state the app keeps between runs. The signed-in identity is read and written
 * asynchronously but cleared synchronously. Plain properties cover onboarding, language, the
 * update prompt, the alert switches and each intro card. Every card has a flag and a dismiss date,
 * and five of them also have a dismiss count.
 */
using System;
using System.Threading.Tasks;

namespace Lucy.Core.Common.Services.Storage
{
    /// <summary>
    /// The settings kept on the phone: the signed-in identity, the user's choices and when each tip was dismissed.
    /// </summary>
    public interface ILocalSettings
    {
        /// <summary>
        /// LocalSettings returns null here when no user name is stored, even if tokens are still
        /// kept.
        /// </summary>
        Task<LocalIdentity> GetIdentityAsync();

        /// <summary>
        /// LocalSettings stores the tokens before the user name, so a reader sees the new identity
        /// only once its tokens are written.
        /// </summary>
        Task SetIdentityAsync(LocalIdentity identity);

        /// <summary>
        /// LocalSettings removes the user name and all three tokens here without awaiting anything.
        /// </summary>
        void ClearIdentity();

        bool OnboardingDone { get; set; }

        string DeviceLanguage { get; set; }

        string UpdateDismissVersion { get; set; }

        DateTime? UpdateDismissDate { get; set; }

        int UpdateDismissCount { get; set; }

        bool AlertNewToDo { get; set; }

        bool AlertNewNote { get; set; }

        bool AlertLightlyWetDiaper { get; set; }

        bool AlertWetDiaper { get; set; }

        bool AlertConsiderChangingDiaper { get; set; }

        bool AlertErrors { get; set; }

        bool AlertSomeUrineOverdue { get; set; }

        bool CareTeamIntroCard { get; set; }

        int CareTeamDismissCount { get; set; }

        DateTime? CareTeamIntroCardDismissDate { get; set; }

        bool ChangeIndicatorIntroCard { get; set; }

        int ChangeIndicatorDismissCount { get; set; }

        DateTime? ChangeIndicatorIntroCardDismissDate { get; set; }

        bool TodoIntroCard { get; set; }

        DateTime? TodoIntroCardDismissDate { get; set; }

        bool UntrackedChangesIntroCard { get; set; }

        DateTime? UntrackedChangesIntroCardDismissDate { get; set; }

        bool MonthlyReportIntroCard { get; set; }

        DateTime? MonthlyReportIntroCardDismissDate { get; set; }

        bool WebshopIntroCard { get; set; }

        int WebshopIntroCardDismissCount { get; set; }

        DateTime? WebshopIntroCardDismissDate { get; set; }

        bool SurveyIntroCard { get; set; }

        int SurveyIntroCardDismissCount { get; set; }

        DateTime? SurveyIntroCardDismissDate { get; set; }

        bool NewsIntroCard { get; set; }

        int NewsIntroCardDismissCount { get; set; }

        DateTime? NewsIntroCardDismissDate { get; set; }
    }
}
