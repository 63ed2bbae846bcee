// Part of the stand-in for the Lucy backend: the JSON bodies the app sends and reads (names as the client's models write them).
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace LucyApi
{
    // Enums go on the wire as names (the client's Newtonsoft reads names case-insensitively); requests may use names or integers.
    // Same order as the client's Lucy.Core.Common.Models.TransmitterStatus (names are what goes on the wire).
    public enum TransmitterStatus
    {
        NoTransmitter,
        Dry,
        SomeUrine,
        Wet,
        NoData,
        FirstDry,
        PoorDataDry,
        PoorDataSomeUrine,
        Paused,
        ActivationError
    }

    public enum StripLength
    {
        Short,
        Medium,
        Long
    }

    public enum MarketType
    {
        Europe,
        NorthAmerica
    }

    // Same order as the client's Lucy.Core.Common.Models.CommunicationType, which the app sends as an integer.
    public enum CommunicationType
    {
        Email,
        INVITE_EMAIL,
        INVITE_SMS,
        DeviceInstrucionsEmail,
        MonthlyReport,
        SurveyEmail
    }

    public enum InvitationType
    {
        Sms,
        Email
    }

    // ---- auth and account ----

    public class AuthenticationResultDto
    {
        [JsonProperty("access_token")]
        public string AccessToken { get; set; }

        [JsonProperty("refresh_token")]
        public string RefreshToken { get; set; }

        [JsonProperty("id_token")]
        public string IdToken { get; set; }

        [JsonProperty("token_type")]
        public string TokenType { get; set; }

        [JsonProperty("expires_in")]
        public int ExpiresIn { get; set; }
    }

    public class ErrorDto
    {
        [JsonProperty("error")]
        public string Error { get; set; }

        [JsonProperty("error_description")]
        public string ErrorDescription { get; set; }
    }

    public class SignInRequest
    {
        public string Username { get; set; }
        public string Password { get; set; }
    }

    public class RefreshTokenRequest
    {
        public string RefreshToken { get; set; }
    }

    public class SendVerificationCodeRequest
    {
        public string UsernameDisplayString { get; set; }
        public string Username { get; set; }
        public string Language { get; set; }
    }

    public class VerifyCodeRequest
    {
        public string Username { get; set; }
        public bool NewAccount { get; set; }
        public string Code { get; set; }
    }

    public class CreateUserRequest
    {
        public string Username { get; set; }
        public string Name { get; set; }
        public string Password { get; set; }
        public string VerificationCode { get; set; }
        public string Country { get; set; }
    }

    public class SetNewPasswordRequest
    {
        public string Username { get; set; }
        public string Code { get; set; }
        public string NewPassword { get; set; }
    }

    public class ChangePasswordRequest
    {
        public string CurrentPassword { get; set; }
        public string NewPassword { get; set; }
    }

    public class ProfileRequest
    {
        public string Name { get; set; }
        public string PhoneNumber { get; set; }
        public string Country { get; set; }
    }

    public class InstructionsRequest
    {
        public string InstructionsUrl { get; set; }
        public string Language { get; set; }
    }

    public class CommunicationTypeRequest
    {
        public CommunicationType CommunicationType { get; set; }
    }

    public class NotificationRegistrationRequest
    {
        public string PushChannel { get; set; }
        public JToken Platform { get; set; }
        public JToken Templates { get; set; }
    }

    public class AccountDto
    {
        [JsonProperty("appUserId")]
        public int Id { get; set; }

        [JsonProperty("displayName")]
        public string DisplayName { get; set; }

        [JsonProperty("email")]
        public string Email { get; set; }

        [JsonProperty("country")]
        public string Country { get; set; }

        [JsonProperty("familyGroupName")]
        public string FamilyGroupName { get; set; }

        [JsonProperty("isOwner")]
        public bool IsOwner { get; set; }

        [JsonProperty("hasTransmitter")]
        public bool HasTransmitter { get; set; }

        [JsonProperty("phoneNumber")]
        public string PhoneNumber { get; set; }
    }

    // ---- family, invitations, loved one ----

    public class CreateFamilyRequest
    {
        public string Name { get; set; }
    }

    public class RemoveFromFamilyRequest
    {
        public int AppUserId { get; set; }
        public string UICulture { get; set; }
    }

    public class TransferOwnershipRequest
    {
        public int TargetAppUserId { get; set; }
        public bool LeaveTeam { get; set; }
    }

    public class LastUpdatedTimestampsDto
    {
        public DateTime? NewFamilyGroupLastAssociated { get; set; }
        public DateTime? FamilyGroupLastUpdated { get; set; }
        public DateTime? ToDoLastUpdated { get; set; }
        public DateTime? NoteLastUpdated { get; set; }
        public DateTime? DiaperChangeLastUpdated { get; set; }
        public DateTime? TransmitterStatusLastUpdated { get; set; }
    }

    public class FamilyDto
    {
        public List<FamilyMemberDto> FamilyMembers { get; set; }
        public List<InvitationDto> PendingInvitations { get; set; }
    }

    // The client's Lucy.Core.Common.Models.Family.FamilyMember: Id is the account id it sends back as appUserId/targetAppUserId.
    public class FamilyMemberDto
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Email { get; set; }
        public string PhoneNumber { get; set; }
        public bool IsOwner { get; set; }
        public bool IsCurrentUser { get; set; }
    }

    // The client's InvitationModel reads the recipient only.
    public class InvitationDto
    {
        public string Recipient { get; set; }
    }

    public class InvitationSmsRequest
    {
        public string Locale { get; set; }
        public string Mobile { get; set; }
    }

    public class InvitationEmailRequest
    {
        public string Locale { get; set; }
        public string Email { get; set; }
    }

    public class ValidateInvitationRequest
    {
        public string InvitationCode { get; set; }
        public string UserCode { get; set; }
    }

    // ---- notebook and to-dos ----

    public class CrudResultDto
    {
        public int Id { get; set; }
    }

    public class NoteRequest
    {
        public int NoteId { get; set; }
        public string Text { get; set; }
    }

    public class NoteDto
    {
        public int Id { get; set; }
        public string UserDisplayName { get; set; }
        public DateTime CreatedDateTime { get; set; }
        public string Text { get; set; }
        public bool IsItemOwner { get; set; }
        public int VoteCount { get; set; }
        public bool HasUserVoted { get; set; }
        public string AvatarUrl { get; set; }
    }

    public class ToDoRequest
    {
        public int ToDoId { get; set; }
        public string Title { get; set; }
        public string Comment { get; set; }
        public DateTime? Date { get; set; }
        public bool HasTime { get; set; }
    }

    public class DoneStatusRequest
    {
        public int? ToDoId { get; set; }
        public bool Done { get; set; }
    }

    public class ToDoDto
    {
        public int ToDoId { get; set; }
        public string Title { get; set; }
        public string Comment { get; set; }
        public DateTime? Date { get; set; }
        public bool HasTime { get; set; }
        public bool Done { get; set; }
        public DateTime? ModifiedDateTime { get; set; }
        public string UserDisplayName { get; set; }
        public bool IsItemOwner { get; set; }
        public DateTime CreatedDateTime { get; set; }
    }

    // ---- support ----

    public class LatestAppVersionDto
    {
        public string LatestAppVersion { get; set; }
    }

    public class SupportEmailRequest
    {
        public string Title { get; set; }
        public string Comment { get; set; }
        public string CountryCode { get; set; }
    }

    public class SurveyRequest
    {
        public int Rating { get; set; }
        public string Comment { get; set; }
        public string CountryCode { get; set; }
    }

    public class PharmacyDto
    {
        [JsonProperty("address")]
        public AddressDto Address { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("phoneNumber")]
        public string PhoneNumber { get; set; }

        [JsonProperty("website")]
        public string Website { get; set; }
    }

    public class AddressDto
    {
        [JsonProperty("line1")]
        public string Line1 { get; set; }

        [JsonProperty("line2")]
        public string Line2 { get; set; }

        [JsonProperty("city")]
        public string City { get; set; }

        [JsonProperty("state")]
        public string State { get; set; }

        [JsonProperty("postalCode")]
        public string PostalCode { get; set; }

        [JsonProperty("country")]
        public string Country { get; set; }
    }

    // ---- change indicator: transmitter, diaper changes, products ----

    public class ConnectRequest
    {
        public string Identifier { get; set; }
    }

    public class StatusResultDto
    {
        public TransmitterStatus Status { get; set; }
        public string TransmitterProductCode { get; set; }
        public string GatewayProductCode { get; set; }
        public bool? IsBatteryFlat { get; set; }
        public bool HasProduct { get; set; }
        public DateTime? StatusLastReceivedDateTime { get; set; }
        public DateTime? StatusChangedDateTime { get; set; }
    }

    public class DiaperChangeDto
    {
        public int DiaperChangeId { get; set; }
        public DateTime Timestamp { get; set; }
        public bool Feces { get; set; }
        public bool Leakage { get; set; }
        public bool SkinIrritation { get; set; }
        public bool ChangedAbsorbentProduct { get; set; }
        public bool ToiletVisit { get; set; }
        public string Comment { get; set; }
        public DateTime CreatedDateTime { get; set; }
        public string CreatedAppUserName { get; set; }
        public bool IsOwner { get; set; }
        public DateTime? ModifiedDateTime { get; set; }
        public string ModifiedAppUserName { get; set; }
        public bool ReportedByChangeIndicator { get; set; }
    }

    public class MonthlyReportRequest
    {
        public string TimezoneOffset { get; set; }
        public string CultureCode { get; set; }
    }

    public class IncontinenceProductDto
    {
        public int ProductId { get; set; }
        public MarketType MarketCode { get; set; }
        public string Family { get; set; }
        public string Name { get; set; }
        public string Size { get; set; }
        public StripLength StripLength { get; set; }
        public int ThresholdCategory { get; set; }
        public string PadType { get; set; }
        public int EcpProductId { get; set; }
    }

    public class MarketDto
    {
        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("code")]
        public MarketType Code { get; set; }

        [JsonProperty("productFamilies")]
        public List<ProductFamilyDto> ProductFamilies { get; set; } = new List<ProductFamilyDto>();
    }

    public class ProductFamilyDto
    {
        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("products")]
        public List<ProductDto> Products { get; set; } = new List<ProductDto>();
    }

    public class ProductDto
    {
        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("absorptionClass")]
        public string AbsorptionClass { get; set; }

        [JsonProperty("padType")]
        public string PadType { get; set; }

        [JsonProperty("sizes")]
        public List<ProductSizeDto> Sizes { get; set; } = new List<ProductSizeDto>();
    }

    public class ProductSizeDto
    {
        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("strip")]
        public StripLength Strip { get; set; }

        [JsonProperty("thresholdCategory")]
        public int ThresholdCategory { get; set; }

        [JsonProperty("id")]
        public int Id { get; set; }
    }

    public class ReferenceData
    {
        [JsonProperty("apiVersion")]
        public string ApiVersion { get; set; }

        [JsonProperty("latestAppVersion")]
        public string LatestAppVersion { get; set; }

        [JsonProperty("markets")]
        public List<MarketDto> Markets { get; set; } = new List<MarketDto>();

        [JsonProperty("pharmacies")]
        public List<PharmacyDto> Pharmacies { get; set; } = new List<PharmacyDto>();
    }
}
