/*
 * Account and user calls to the service. Each returns a ResponseData wrapper, typed where a value
 * comes back, and the interface extends IDisposable, so whoever holds an instance disposes it.
 */
using System;
using System.Threading.Tasks;
using Braritra.Shared.Notifications;
using Braritra.Shared.Rest.Models;
using Lucy.Core.Common.Models;

namespace Lucy.Core.Common.Services.LucyApi
{
    public interface IUserService : IDisposable
    {
        Task<ResponseData> ValidateProfileAsync();

        /// <summary>
        /// Besides the account fields it takes the verification code and the country, and yields an
        /// AuthenticationResult.
        /// </summary>
        Task<ResponseData<AuthenticationResult>> CreateAccountAsync(string email, string password, string name, string verificationCode, string country);

        Task<ResponseData<Account>> GetAccountAsync(bool forceRefresh);

        /// <summary>
        /// Registers a push channel for a platform with one template per notification type; the CI
        /// variant takes the same arguments.
        /// </summary>
        Task<ResponseData> RegisterForNotificationsAsync(string pushChannel, NotificationPlatform platform, NotificationTemplate<NotificationType>[] templates);

        Task<ResponseData> RegisterForNotificationsCIAsync(string pushChannel, NotificationPlatform platform, NotificationTemplate<NotificationType>[] templates);

        Task<ResponseData> UnregisterFromAllNotificationsAsync(string pushChannel);

        Task<ResponseData> SendVerificationCodeAsync(string displayName, string email);

        /// <summary>
        /// newAccount tells the two code checks apart; the result is one of the VerifyCodeResult
        /// values.
        /// </summary>
        Task<ResponseData<VerifyCodeResult>> VerifyCodeAsync(string email, string code, bool newAccount);

        Task<ResponseData<AuthenticationResult>> SetNewPasswordAsync(string email, string code, string password);

        Task<ResponseData> DeleteAccount();

        Task<ResponseData<bool>> ChangePassword(string currentPassword, string newPassword);

        Task<ResponseData> UpdateProfile(ProfileModel profileModel);

        Task<ResponseData> SendInstructionsToEmail(string instructionsUrl);

        /// <summary>
        /// Asks whether the given kind of message is currently blocked for the user.
        /// </summary>
        Task<ResponseData<bool>> IsCommunicationTypeBlocked(CommunicationType communicationType);
    }
}
