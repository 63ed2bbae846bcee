/*
 * Backs ILocalSettings with Xamarin.Essentials. The user name and every plain setting go to
 * Preferences, while the three tokens go to SecureStorage, so only the identity calls are
 * asynchronous. Each setting is stored as text under its own property name. The private Get and
 * Set helpers turn booleans, integers and dates into that text and back, and fall back to a
 * default when a key is missing. The user name marks that an identity exists: it is written last
 * and removed first.
 */
using System;
using System.Globalization;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace Lucy.Core.Common.Services.Storage
{
    /// <summary>
    /// Keeps the local settings in the phone's preferences, and the signed-in user's tokens in its secure storage,
    /// so that they survive a restart.
    /// </summary>
    public class LocalSettings : ILocalSettings
    {
        /// <summary>
        /// Keeps identity keys apart from the settings keys, which are bare property names.
        /// Changing this prefix leaves stored sign-ins under keys that are no longer read.
        /// </summary>
        private const string IdentityPrefix = "Identity.";

        public async Task<LocalIdentity> GetIdentityAsync()
        {
            // The user name in Preferences decides whether an identity exists, so a missing name
            // gives null even when tokens remain in secure storage.
            var userName = Preferences.Get(IdentityPrefix + nameof(LocalIdentity.UserName), null);
            if (userName == null)
            {
                return null;
            }

            // Each token is read from SecureStorage, which yields null for a key it does not hold,
            // so a token that SetSecureAsync removed comes back as null.
            return new LocalIdentity
            {
                UserName = userName,
                IdToken = await SecureStorage.GetAsync(IdentityPrefix + nameof(LocalIdentity.IdToken)),
                AccessToken = await SecureStorage.GetAsync(IdentityPrefix + nameof(LocalIdentity.AccessToken)),
                RefreshToken = await SecureStorage.GetAsync(IdentityPrefix + nameof(LocalIdentity.RefreshToken))
            };
        }

        /// <summary>
        /// identity must not be null. A null token inside it is removed rather than stored.
        /// </summary>
        public async Task SetIdentityAsync(LocalIdentity identity)
        {
            await SetSecureAsync(IdentityPrefix + nameof(LocalIdentity.IdToken), identity.IdToken);
            await SetSecureAsync(IdentityPrefix + nameof(LocalIdentity.AccessToken), identity.AccessToken);
            await SetSecureAsync(IdentityPrefix + nameof(LocalIdentity.RefreshToken), identity.RefreshToken);
            // Written after all three tokens, so GetIdentityAsync, which tests the name first,
            // does not see a new sign-in until its tokens are stored.
            Preferences.Set(IdentityPrefix + nameof(LocalIdentity.UserName), identity.UserName);
        }

        public void ClearIdentity()
        {
            // The name goes first, so the identity already reads as absent while the tokens are
            // being removed. SecureStorage.Remove is synchronous, which lets this method return
            // void.
            Preferences.Remove(IdentityPrefix + nameof(LocalIdentity.UserName));
            SecureStorage.Remove(IdentityPrefix + nameof(LocalIdentity.IdToken));
            SecureStorage.Remove(IdentityPrefix + nameof(LocalIdentity.AccessToken));
            SecureStorage.Remove(IdentityPrefix + nameof(LocalIdentity.RefreshToken));
        }

        /// <summary>
        /// Secure storage holds no null: a token that is not there is removed.
        /// </summary>
        private static Task SetSecureAsync(string key, string value)
        {
            // SecureStorage.SetAsync rejects a null value, so a null token removes its key
            // instead. GetAsync then returns null for it, which matches what was set.
            if (value == null)
            {
                SecureStorage.Remove(key);
                return Task.CompletedTask;
            }

            return SecureStorage.SetAsync(key, value);
        }

        /// <summary>
        /// Reads false until stored, unlike the alert switches and intro-card flags below, which
        /// read true until stored.
        /// </summary>
        public bool OnboardingDone
        {
            get => GetBool(nameof(OnboardingDone), false);
            set => SetBool(nameof(OnboardingDone), value);
        }

        public string DeviceLanguage
        {
            // Keys come from nameof, so renaming a property changes its key and the value stored
            // under the old name is no longer read.
            get => Preferences.Get(nameof(DeviceLanguage), null);
            set => Preferences.Set(nameof(DeviceLanguage), value);
        }

        public string UpdateDismissVersion
        {
            get => Preferences.Get(nameof(UpdateDismissVersion), null);
            set => Preferences.Set(nameof(UpdateDismissVersion), value);
        }

        public DateTime? UpdateDismissDate
        {
            get => GetDate(nameof(UpdateDismissDate));
            set => SetDate(nameof(UpdateDismissDate), value);
        }

        public int UpdateDismissCount
        {
            get => GetInt(nameof(UpdateDismissCount));
            set => SetInt(nameof(UpdateDismissCount), value);
        }

        public bool AlertNewToDo
        {
            get => GetBool(nameof(AlertNewToDo), true);
            set => SetBool(nameof(AlertNewToDo), value);
        }

        public bool AlertNewNote
        {
            get => GetBool(nameof(AlertNewNote), true);
            set => SetBool(nameof(AlertNewNote), value);
        }

        public bool AlertLightlyWetDiaper
        {
            get => GetBool(nameof(AlertLightlyWetDiaper), true);
            set => SetBool(nameof(AlertLightlyWetDiaper), value);
        }

        public bool AlertWetDiaper
        {
            get => GetBool(nameof(AlertWetDiaper), true);
            set => SetBool(nameof(AlertWetDiaper), value);
        }

        public bool AlertConsiderChangingDiaper
        {
            get => GetBool(nameof(AlertConsiderChangingDiaper), true);
            set => SetBool(nameof(AlertConsiderChangingDiaper), value);
        }

        public bool AlertErrors
        {
            get => GetBool(nameof(AlertErrors), true);
            set => SetBool(nameof(AlertErrors), value);
        }

        public bool AlertSomeUrineOverdue
        {
            get => GetBool(nameof(AlertSomeUrineOverdue), true);
            set => SetBool(nameof(AlertSomeUrineOverdue), value);
        }

        /// <summary>
        /// Each intro card pairs a flag that reads true until set with a dismiss date that reads
        /// null until set. Where the card has a count, it reads 0 until set.
        /// </summary>
        public bool CareTeamIntroCard
        {
            get => GetBool(nameof(CareTeamIntroCard), true);
            set => SetBool(nameof(CareTeamIntroCard), value);
        }

        public int CareTeamDismissCount
        {
            get => GetInt(nameof(CareTeamDismissCount));
            set => SetInt(nameof(CareTeamDismissCount), value);
        }

        public DateTime? CareTeamIntroCardDismissDate
        {
            get => GetDate(nameof(CareTeamIntroCardDismissDate));
            set => SetDate(nameof(CareTeamIntroCardDismissDate), value);
        }

        public bool ChangeIndicatorIntroCard
        {
            get => GetBool(nameof(ChangeIndicatorIntroCard), true);
            set => SetBool(nameof(ChangeIndicatorIntroCard), value);
        }

        public int ChangeIndicatorDismissCount
        {
            get => GetInt(nameof(ChangeIndicatorDismissCount));
            set => SetInt(nameof(ChangeIndicatorDismissCount), value);
        }

        public DateTime? ChangeIndicatorIntroCardDismissDate
        {
            get => GetDate(nameof(ChangeIndicatorIntroCardDismissDate));
            set => SetDate(nameof(ChangeIndicatorIntroCardDismissDate), value);
        }

        public bool TodoIntroCard
        {
            get => GetBool(nameof(TodoIntroCard), true);
            set => SetBool(nameof(TodoIntroCard), value);
        }

        public DateTime? TodoIntroCardDismissDate
        {
            get => GetDate(nameof(TodoIntroCardDismissDate));
            set => SetDate(nameof(TodoIntroCardDismissDate), value);
        }

        public bool UntrackedChangesIntroCard
        {
            get => GetBool(nameof(UntrackedChangesIntroCard), true);
            set => SetBool(nameof(UntrackedChangesIntroCard), value);
        }

        public DateTime? UntrackedChangesIntroCardDismissDate
        {
            get => GetDate(nameof(UntrackedChangesIntroCardDismissDate));
            set => SetDate(nameof(UntrackedChangesIntroCardDismissDate), value);
        }

        public bool MonthlyReportIntroCard
        {
            get => GetBool(nameof(MonthlyReportIntroCard), true);
            set => SetBool(nameof(MonthlyReportIntroCard), value);
        }

        public DateTime? MonthlyReportIntroCardDismissDate
        {
            get => GetDate(nameof(MonthlyReportIntroCardDismissDate));
            set => SetDate(nameof(MonthlyReportIntroCardDismissDate), value);
        }

        public bool WebshopIntroCard
        {
            get => GetBool(nameof(WebshopIntroCard), true);
            set => SetBool(nameof(WebshopIntroCard), value);
        }

        public int WebshopIntroCardDismissCount
        {
            get => GetInt(nameof(WebshopIntroCardDismissCount));
            set => SetInt(nameof(WebshopIntroCardDismissCount), value);
        }

        public DateTime? WebshopIntroCardDismissDate
        {
            get => GetDate(nameof(WebshopIntroCardDismissDate));
            set => SetDate(nameof(WebshopIntroCardDismissDate), value);
        }

        public bool SurveyIntroCard
        {
            get => GetBool(nameof(SurveyIntroCard), true);
            set => SetBool(nameof(SurveyIntroCard), value);
        }

        public int SurveyIntroCardDismissCount
        {
            get => GetInt(nameof(SurveyIntroCardDismissCount));
            set => SetInt(nameof(SurveyIntroCardDismissCount), value);
        }

        public DateTime? SurveyIntroCardDismissDate
        {
            get => GetDate(nameof(SurveyIntroCardDismissDate));
            set => SetDate(nameof(SurveyIntroCardDismissDate), value);
        }

        public bool NewsIntroCard
        {
            get => GetBool(nameof(NewsIntroCard), true);
            set => SetBool(nameof(NewsIntroCard), value);
        }

        public int NewsIntroCardDismissCount
        {
            get => GetInt(nameof(NewsIntroCardDismissCount));
            set => SetInt(nameof(NewsIntroCardDismissCount), value);
        }

        public DateTime? NewsIntroCardDismissDate
        {
            get => GetDate(nameof(NewsIntroCardDismissDate));
            set => SetDate(nameof(NewsIntroCardDismissDate), value);
        }

        /// <summary>
        /// SetBool stores the text from bool.ToString, "True" or "False", and bool.TryParse reads
        /// either back whatever the case. A missing key gives null, which does not parse, so
        /// defaultValue is used. For example, AlertErrors reads true when unset and false after
        /// SetBool stores false.
        /// </summary>
        private static bool GetBool(string key, bool defaultValue)
        {
            return bool.TryParse(Preferences.Get(key, null), out var value) ? value : defaultValue;
        }

        private static void SetBool(string key, bool value)
        {
            Preferences.Set(key, value.ToString());
        }

        /// <summary>
        /// Parses with the invariant culture to match SetInt. A missing or unreadable value gives
        /// 0, so a stored "2" reads 2 and a key never written reads 0.
        /// </summary>
        private static int GetInt(string key)
        {
            return int.TryParse(Preferences.Get(key, null), NumberStyles.Integer, CultureInfo.InvariantCulture, out var value) ? value : 0;
        }

        private static void SetInt(string key, int value)
        {
            Preferences.Set(key, value.ToString(CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Unlike GetBool and GetInt there is no fallback. A missing key gives null, but text that
        /// is present and not a valid date makes DateTime.Parse throw.
        /// </summary>
        private static DateTime? GetDate(string key)
        {
            var text = Preferences.Get(key, null);
            // RoundtripKind keeps the Kind that the "o" format writes, so a UTC value comes back
            // as UTC and a local value as local, with all their ticks.
            return text == null ? (DateTime?)null : DateTime.Parse(text, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
        }

        /// <summary>
        /// value?.ToString gives null for a null date, so a null reaches Preferences.Set as the
        /// text to store.
        /// </summary>
        private static void SetDate(string key, DateTime? value)
        {
            Preferences.Set(key, value?.ToString("o", CultureInfo.InvariantCulture));
        }
    }
}
