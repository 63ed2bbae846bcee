// Part of the stand-in for the Lucy backend: what the in-memory store keeps.
using System;
using System.Collections.Generic;

namespace LucyApi
{
    public class UserAccount
    {
        public int Id { get; set; }
        public string Email { get; set; }
        public string Name { get; set; }
        public string Country { get; set; }
        public string PhoneNumber { get; set; }
        public DateTime CreatedUtc { get; set; }
        public int FamilyId { get; set; }
        public DateTime? NewFamilyAssociatedUtc { get; set; }
        internal byte[] PasswordSalt { get; set; }
        internal byte[] PasswordHash { get; set; }
    }

    public class Family
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public int OwnerId { get; set; }
        public List<int> MemberIds { get; } = new List<int>();
        public List<Invitation> Invitations { get; } = new List<Invitation>();
        public LovedOne LovedOne { get; set; }
        public List<NoteRecord> Notes { get; } = new List<NoteRecord>();
        public List<ToDoRecord> ToDos { get; } = new List<ToDoRecord>();
        public List<DiaperChangeRecord> DiaperChanges { get; } = new List<DiaperChangeRecord>();
        public TransmitterRecord Transmitter { get; set; }
        public IncontinenceProductDto Product { get; set; }
        public DateTime CreatedUtc { get; set; }
        public DateTime? FamilyUpdatedUtc { get; set; }
        public DateTime? NoteUpdatedUtc { get; set; }
        public DateTime? ToDoUpdatedUtc { get; set; }
        public DateTime? DiaperChangeUpdatedUtc { get; set; }
        public DateTime? TransmitterStatusUpdatedUtc { get; set; }
    }

    public class Invitation
    {
        public int Id { get; set; }
        public int FamilyId { get; set; }
        public int InviterId { get; set; }
        public InvitationType Type { get; set; }
        public string Recipient { get; set; }
        public string Locale { get; set; }

        /// <summary>Six digits: the first three are the "user code", the last three the "invitation code" (the client splits it so).</summary>
        public string Code { get; set; }

        public DateTime CreatedUtc { get; set; }
        public DateTime ExpiresUtc { get; set; }
    }

    public class LovedOne
    {
        public string Name { get; set; }
        public string About { get; set; }
        public byte[] Photo { get; set; }
    }

    public class NoteRecord
    {
        public int Id { get; set; }
        public int AuthorId { get; set; }
        public string AuthorName { get; set; }
        public string Text { get; set; }
        public DateTime CreatedUtc { get; set; }
        public DateTime? ModifiedUtc { get; set; }
        public bool Deleted { get; set; }
        public HashSet<int> VoterIds { get; } = new HashSet<int>();
    }

    public class ToDoRecord
    {
        public int Id { get; set; }
        public int AuthorId { get; set; }
        public string AuthorName { get; set; }
        public string Title { get; set; }
        public string Comment { get; set; }
        public DateTime? Date { get; set; }
        public bool HasTime { get; set; }
        public bool Done { get; set; }
        public DateTime CreatedUtc { get; set; }
        public DateTime? ModifiedUtc { get; set; }
        public bool Deleted { get; set; }
    }

    public class DiaperChangeRecord
    {
        public int Id { get; set; }
        public DateTime Timestamp { get; set; }
        public bool Feces { get; set; }
        public bool Leakage { get; set; }
        public bool SkinIrritation { get; set; }
        public bool ChangedAbsorbentProduct { get; set; }
        public bool ToiletVisit { get; set; }
        public string Comment { get; set; }
        public DateTime CreatedUtc { get; set; }

        /// <summary>Null when the change indicator detected the change (no user registered it).</summary>
        public int? CreatedById { get; set; }
        public string CreatedByName { get; set; }
        public DateTime? ModifiedUtc { get; set; }

        /// <summary>The user who last edited it; for an indicator change, set once a user has tracked it.</summary>
        public int? ModifiedById { get; set; }
        public string ModifiedByName { get; set; }
        public bool ReportedByChangeIndicator { get; set; }
        public bool Deleted { get; set; }

        public bool IsUntracked => ReportedByChangeIndicator && ModifiedById == null;
    }

    public class TransmitterRecord
    {
        /// <summary>The 12-digit product code, without the 3-digit checksum.</summary>
        public string Code { get; set; }
        public DateTime ConnectedUtc { get; set; }

        /// <summary>Null until the app has run the connection test once.</summary>
        public bool? LastTestSucceeded { get; set; }

        /// <summary>Simulated hardware: whether the transmitter answers a connection test (default yes).</summary>
        public bool Online { get; set; } = true;

        /// <summary>Simulated hardware: the last wetness reading it sent, null before the first.</summary>
        public TransmitterStatus? Reading { get; set; }
        public DateTime? LastReceivedUtc { get; set; }
        public bool? IsBatteryFlat { get; set; }
        public string GatewayCode { get; set; }
        public DateTime StatusChangedUtc { get; set; }
    }

    public class OutboxMessage
    {
        public DateTime SentUtc { get; set; }

        /// <summary>VerificationCode, InvitationSms, InvitationEmail, SupportEmail, Survey, Instructions, MonthlyReport, LogsUploaded.</summary>
        public string Kind { get; set; }

        /// <summary>"email", "sms" or "notice" (a notice to the support desk).</summary>
        public string Channel { get; set; }
        public string Recipient { get; set; }
        public string Subject { get; set; }
        public string Text { get; set; }

        /// <summary>The code the message carries (verification or invitation code), else null.</summary>
        public string Code { get; set; }

        /// <summary>The account on whose behalf it went out (null for a code sent before the account exists).</summary>
        public int? UserId { get; set; }
    }

    public class VerificationCodeRecord
    {
        public string Email { get; set; }
        public string Code { get; set; }
        public DateTime IssuedUtc { get; set; }
        public DateTime ExpiresUtc { get; set; }
        public int FailedAttempts { get; set; }
    }

    public class TokenGrant
    {
        public string Token { get; set; }
        public int UserId { get; set; }
        public DateTime ExpiresUtc { get; set; }
    }

    public class NotificationRegistration
    {
        public string PushChannel { get; set; }

        /// <summary>"app" (registerfornotifications) or "ci" (registerfornotificationsci).</summary>
        public string Scope { get; set; }
        public int UserId { get; set; }
        public string Platform { get; set; }
        public string TemplatesJson { get; set; }
        public DateTime RegisteredUtc { get; set; }
    }

    public class UploadedLog
    {
        public int UserId { get; set; }
        public string FileName { get; set; }
        public byte[] Content { get; set; }
        public DateTime UploadedUtc { get; set; }
    }
}
