// Part of the stand-in for the Lucy backend: all of its state, in memory, and the rules that change it.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;

namespace LucyApi
{
    public enum CodeCheck
    {
        Correct,
        Expired,
        Wrong
    }

    /// <summary>
    /// The in-memory state of the server (one per app, registered as a singleton). Public members are for tests:
    /// snapshots of the state, the settings (mutable at run time), the outbox of everything "sent", and a few
    /// calls that play the part of the hardware. Every access goes through one lock.
    /// </summary>
    public class LucyStore
    {
        private static readonly Regex EmailPattern = new Regex(@"^[^@\s]+@[^@\s]+\.[^@\s]+$", RegexOptions.Compiled);
        private static readonly Regex PhonePattern = new Regex(@"^\+?[0-9]{7,15}$", RegexOptions.Compiled);

        private readonly object _sync = new object();
        private readonly Dictionary<int, UserAccount> _users = new Dictionary<int, UserAccount>();
        private readonly Dictionary<int, Family> _families = new Dictionary<int, Family>();
        private readonly Dictionary<string, VerificationCodeRecord> _codes = new Dictionary<string, VerificationCodeRecord>(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<string, TokenGrant> _accessTokens = new Dictionary<string, TokenGrant>(StringComparer.Ordinal);
        private readonly Dictionary<string, TokenGrant> _refreshTokens = new Dictionary<string, TokenGrant>(StringComparer.Ordinal);
        private readonly List<OutboxMessage> _outbox = new List<OutboxMessage>();
        private readonly List<NotificationRegistration> _registrations = new List<NotificationRegistration>();
        private readonly List<UploadedLog> _uploadedLogs = new List<UploadedLog>();
        private int _nextUserId = 1;
        private int _nextFamilyId = 1;
        private int _nextItemId = 1;

        public LucyStore(ReferenceData referenceData)
        {
            ReferenceData = referenceData ?? throw new ArgumentNullException(nameof(referenceData));
            LatestAppVersion = referenceData.LatestAppVersion ?? "1.0.0";
        }

        // ---- settings (from configuration at start, changeable by tests) ----

        /// <summary>The fixed reference data from data.json: API version, latest app version, catalogue, pharmacies.</summary>
        public ReferenceData ReferenceData { get; }

        public string ApiVersion => ReferenceData.ApiVersion ?? "1.1";

        public string LatestAppVersion { get; set; }

        public int AccessTokenSeconds { get; set; } = 3600;

        public int RefreshTokenSeconds { get; set; } = 30 * 24 * 3600;

        public int VerificationCodeMinutes { get; set; } = 15;

        /// <summary>Codes sent to one address within an hour before sendverificationcode answers 403 ("limit reached").</summary>
        public int VerificationCodesPerHour { get; set; } = 5;

        /// <summary>Wrong tries after which a code is dropped (the next try then answers 401: a new code is needed).</summary>
        public int VerificationCodeMaxAttempts { get; set; } = 5;

        public int InvitationDays { get; set; } = 7;

        /// <summary>Minutes without a reading after which a connected transmitter shows NoData.</summary>
        public int TransmitterSilenceMinutes { get; set; } = 60;

        /// <summary>Messages of one communication type that one user may cause within <see cref="CommunicationWindow"/>; at the limit the type is blocked.</summary>
        public Dictionary<CommunicationType, int> CommunicationLimits { get; } = new Dictionary<CommunicationType, int>
        {
            [CommunicationType.Email] = 10,
            [CommunicationType.DeviceInstrucionsEmail] = 3,
            [CommunicationType.SurveyEmail] = 3,
            [CommunicationType.INVITE_EMAIL] = 10,
            [CommunicationType.INVITE_SMS] = 10,
            [CommunicationType.MonthlyReport] = 3
        };

        public TimeSpan CommunicationWindow { get; set; } = TimeSpan.FromHours(24);

        /// <summary>Print one line per request on the console.</summary>
        public bool LogRequests { get; set; } = true;

        /// <summary>The server's clock; a test may replace it to move time.</summary>
        public Func<DateTime> Clock { get; set; } = () => DateTime.UtcNow;

        public DateTime UtcNow => DateTime.SpecifyKind(Clock(), DateTimeKind.Utc);

        internal object Sync => _sync;

        internal TokenIssuer Tokens { get; } = new TokenIssuer();

        // ---- snapshots for tests ----

        public IReadOnlyList<UserAccount> Users
        {
            get
            {
                lock (_sync)
                {
                    return _users.Values.OrderBy(u => u.Id).ToList();
                }
            }
        }

        public IReadOnlyList<Family> Families
        {
            get
            {
                lock (_sync)
                {
                    return _families.Values.OrderBy(f => f.Id).ToList();
                }
            }
        }

        public IReadOnlyList<OutboxMessage> Outbox
        {
            get
            {
                lock (_sync)
                {
                    return _outbox.ToList();
                }
            }
        }

        public IReadOnlyList<NotificationRegistration> NotificationRegistrations
        {
            get
            {
                lock (_sync)
                {
                    return _registrations.ToList();
                }
            }
        }

        public IReadOnlyList<UploadedLog> UploadedLogs
        {
            get
            {
                lock (_sync)
                {
                    return _uploadedLogs.ToList();
                }
            }
        }

        public UserAccount FindUser(string email)
        {
            lock (_sync)
            {
                string key = NormalizeEmail(email);
                return _users.Values.FirstOrDefault(u => string.Equals(u.Email, key, StringComparison.OrdinalIgnoreCase));
            }
        }

        public UserAccount FindUser(int id)
        {
            lock (_sync)
            {
                return _users.TryGetValue(id, out var user) ? user : null;
            }
        }

        public Family FamilyOf(UserAccount user)
        {
            lock (_sync)
            {
                if (_families.TryGetValue(user.FamilyId, out var family))
                {
                    return family;
                }

                return NewFamilyFor(user);
            }
        }

        /// <summary>The last message sent to an address (e-mail or phone), optionally of one kind.</summary>
        public OutboxMessage LastMessageTo(string recipient, string kind = null)
        {
            lock (_sync)
            {
                return _outbox.LastOrDefault(m => string.Equals(m.Recipient, recipient?.Trim(), StringComparison.OrdinalIgnoreCase)
                    && (kind == null || m.Kind == kind));
            }
        }

        /// <summary>The code in the last message to an address that carried one (verification or invitation code).</summary>
        public string LastCodeSentTo(string recipient)
        {
            lock (_sync)
            {
                return _outbox.LastOrDefault(m => m.Code != null && string.Equals(m.Recipient, recipient?.Trim(), StringComparison.OrdinalIgnoreCase))?.Code;
            }
        }

        /// <summary>Creates an account directly, as createuser does after a verified code (for seeding a test).</summary>
        public UserAccount CreateUser(string email, string name, string password, string country)
        {
            lock (_sync)
            {
                var user = new UserAccount
                {
                    Id = _nextUserId++,
                    Email = NormalizeEmail(email),
                    Name = name?.Trim(),
                    Country = country,
                    CreatedUtc = UtcNow
                };
                SetPassword(user, password);
                _users.Add(user.Id, user);
                NewFamilyFor(user);
                return user;
            }
        }

        public void ExpireAccessTokens()
        {
            lock (_sync)
            {
                foreach (var grant in _accessTokens.Values)
                {
                    grant.ExpiresUtc = UtcNow.AddSeconds(-1);
                }
            }
        }

        public void ExpireRefreshTokens()
        {
            lock (_sync)
            {
                foreach (var grant in _refreshTokens.Values)
                {
                    grant.ExpiresUtc = UtcNow.AddSeconds(-1);
                }
            }
        }

        public void ExpireVerificationCodes()
        {
            lock (_sync)
            {
                foreach (var code in _codes.Values)
                {
                    code.ExpiresUtc = UtcNow.AddSeconds(-1);
                }
            }
        }

        // ---- the hardware's part (a test plays the transmitter) ----

        /// <summary>
        /// A reading arrives from a connected transmitter (by its 12-digit code). Going from wet (SomeUrine, Wet,
        /// PoorDataSomeUrine) to dry (Dry, FirstDry) is a diaper change that the indicator detected: it is recorded
        /// as an untracked change. Returns false when no family has that transmitter.
        /// </summary>
        public bool ReportTransmitterReading(string transmitterCode, TransmitterStatus reading, bool? isBatteryFlat = null, string gatewayCode = null)
        {
            if (reading == TransmitterStatus.NoTransmitter || reading == TransmitterStatus.Paused || reading == TransmitterStatus.ActivationError)
            {
                throw new ArgumentException("Not a reading a transmitter sends: " + reading, nameof(reading));
            }

            lock (_sync)
            {
                var family = FamilyWithTransmitter(transmitterCode);
                if (family == null)
                {
                    return false;
                }

                var now = UtcNow;
                var transmitter = family.Transmitter;
                var before = StatusOf(family).Status;
                var previousReading = transmitter.Reading;

                transmitter.Reading = reading;
                transmitter.LastReceivedUtc = now;
                transmitter.IsBatteryFlat = isBatteryFlat ?? transmitter.IsBatteryFlat;
                transmitter.GatewayCode = gatewayCode ?? transmitter.GatewayCode;
                if (transmitter.LastTestSucceeded == false)
                {
                    transmitter.LastTestSucceeded = true;
                }

                if (StatusOf(family).Status != before)
                {
                    transmitter.StatusChangedUtc = now;
                }

                family.TransmitterStatusUpdatedUtc = now;

                bool wasWet = previousReading == TransmitterStatus.SomeUrine || previousReading == TransmitterStatus.Wet
                    || previousReading == TransmitterStatus.PoorDataSomeUrine;
                bool isDry = reading == TransmitterStatus.Dry || reading == TransmitterStatus.FirstDry;
                if (wasWet && isDry)
                {
                    AddIndicatorChange(family, now);
                }

                return true;
            }
        }

        /// <summary>Whether the transmitter answers the app's connection test.</summary>
        public bool SetTransmitterOnline(string transmitterCode, bool online)
        {
            lock (_sync)
            {
                var family = FamilyWithTransmitter(transmitterCode);
                if (family == null)
                {
                    return false;
                }

                family.Transmitter.Online = online;
                return true;
            }
        }

        /// <summary>The indicator reports a diaper change at a given time (untracked until a user tracks it).</summary>
        public DiaperChangeRecord RecordIndicatorChange(string transmitterCode, DateTime timestampUtc)
        {
            lock (_sync)
            {
                var family = FamilyWithTransmitter(transmitterCode);
                return family == null ? null : AddIndicatorChange(family, timestampUtc.ToUniversalTime());
            }
        }

        // ---- internal rules (callers hold the lock) ----

        internal int NextItemId()
        {
            return _nextItemId++;
        }

        internal static string NormalizeEmail(string email)
        {
            return email?.Trim();
        }

        internal static bool IsEmail(string value)
        {
            return !string.IsNullOrWhiteSpace(value) && EmailPattern.IsMatch(value.Trim());
        }

        /// <summary>The digits (and leading +) of a number, without the punctuation the app's validator (libphonenumber) allows: "+1 (415) 555-0303".</summary>
        internal static string NormalizePhone(string value)
        {
            return value == null ? null : new string(value.Where(c => char.IsAsciiDigit(c) || c == '+').ToArray());
        }

        internal static bool IsPhoneNumber(string value)
        {
            return !string.IsNullOrWhiteSpace(value) && PhonePattern.IsMatch(NormalizePhone(value));
        }

        /// <summary>The app's rules (ValidationResultExtensions): 8-64 characters with three of the four kinds: an upper-case letter, a lower-case letter, a digit, another character.</summary>
        internal static bool IsStrongPassword(string password)
        {
            return password != null && password.Length >= 8 && password.Length <= 64
                && new[] { password.Any(char.IsUpper), password.Any(char.IsLower), password.Any(char.IsDigit), password.Any(c => !char.IsLetterOrDigit(c)) }.Count(kind => kind) >= 3;
        }

        internal static void SetPassword(UserAccount user, string password)
        {
            user.PasswordSalt = RandomNumberGenerator.GetBytes(16);
            user.PasswordHash = Hash(password ?? string.Empty, user.PasswordSalt);
        }

        internal static bool CheckPassword(UserAccount user, string password)
        {
            return password != null && CryptographicOperations.FixedTimeEquals(Hash(password, user.PasswordSalt), user.PasswordHash);
        }

        private static byte[] Hash(string password, byte[] salt)
        {
            return Rfc2898DeriveBytes.Pbkdf2(Encoding.UTF8.GetBytes(password), salt, 10000, HashAlgorithmName.SHA256, 32);
        }

        internal string NameOf(int? userId, string fallback)
        {
            return userId != null && _users.TryGetValue(userId.Value, out var user) ? user.Name : fallback;
        }

        // tokens

        internal AuthenticationResultDto IssueTokens(UserAccount user)
        {
            var now = UtcNow;
            var accessExpires = now.AddSeconds(AccessTokenSeconds);
            var access = Tokens.CreateAccessToken(user, now, accessExpires);
            var refresh = TokenIssuer.RandomToken();
            _accessTokens[access] = new TokenGrant { Token = access, UserId = user.Id, ExpiresUtc = accessExpires };
            _refreshTokens[refresh] = new TokenGrant { Token = refresh, UserId = user.Id, ExpiresUtc = now.AddSeconds(RefreshTokenSeconds) };

            return new AuthenticationResultDto
            {
                AccessToken = access,
                RefreshToken = refresh,
                IdToken = Tokens.CreateIdToken(user, now, accessExpires),
                TokenType = "Bearer",
                ExpiresIn = AccessTokenSeconds
            };
        }

        internal UserAccount ResolveAccessToken(string token)
        {
            if (string.IsNullOrEmpty(token) || !_accessTokens.TryGetValue(token, out var grant))
            {
                return null;
            }

            if (grant.ExpiresUtc <= UtcNow || !_users.TryGetValue(grant.UserId, out var user))
            {
                _accessTokens.Remove(token);
                return null;
            }

            return user;
        }

        /// <summary>Uses up a refresh token (they rotate: each refresh hands out a new one).</summary>
        internal UserAccount RedeemRefreshToken(string token)
        {
            if (string.IsNullOrEmpty(token) || !_refreshTokens.TryGetValue(token, out var grant))
            {
                return null;
            }

            _refreshTokens.Remove(token);
            if (grant.ExpiresUtc <= UtcNow || !_users.TryGetValue(grant.UserId, out var user))
            {
                return null;
            }

            return user;
        }

        internal void RevokeTokens(int userId)
        {
            foreach (var key in _accessTokens.Where(p => p.Value.UserId == userId).Select(p => p.Key).ToList())
            {
                _accessTokens.Remove(key);
            }

            foreach (var key in _refreshTokens.Where(p => p.Value.UserId == userId).Select(p => p.Key).ToList())
            {
                _refreshTokens.Remove(key);
            }
        }

        // verification codes

        internal int CodesSentWithinHour(string email)
        {
            var since = UtcNow.AddHours(-1);
            return _outbox.Count(m => m.Kind == "VerificationCode" && m.SentUtc > since
                && string.Equals(m.Recipient, email, StringComparison.OrdinalIgnoreCase));
        }

        internal VerificationCodeRecord IssueVerificationCode(string email)
        {
            var now = UtcNow;
            var record = new VerificationCodeRecord
            {
                Email = email,
                Code = RandomNumberGenerator.GetInt32(0, 1000000).ToString("D6"),
                IssuedUtc = now,
                ExpiresUtc = now.AddMinutes(VerificationCodeMinutes)
            };
            _codes[email] = record;
            return record;
        }

        internal CodeCheck CheckVerificationCode(string email, string code)
        {
            if (email == null || !_codes.TryGetValue(email, out var record) || record.ExpiresUtc <= UtcNow)
            {
                return CodeCheck.Expired;
            }

            if (string.Equals(record.Code, code?.Trim(), StringComparison.Ordinal))
            {
                return CodeCheck.Correct;
            }

            record.FailedAttempts++;
            if (record.FailedAttempts >= VerificationCodeMaxAttempts)
            {
                _codes.Remove(email);
            }

            return CodeCheck.Wrong;
        }

        internal void ConsumeVerificationCode(string email)
        {
            _codes.Remove(email);
        }

        // outbox

        /// <summary>"Sends" a message: prints it on the console and keeps it in the outbox.</summary>
        internal OutboxMessage Send(string kind, string channel, string recipient, string subject, string text, string code, int? userId)
        {
            var message = new OutboxMessage
            {
                SentUtc = UtcNow,
                Kind = kind,
                Channel = channel,
                Recipient = recipient,
                Subject = subject,
                Text = text,
                Code = code,
                UserId = userId
            };
            _outbox.Add(message);

            var block = new StringBuilder();
            block.AppendLine($"---- {channel.ToUpperInvariant()} to {recipient} ({kind}) at {message.SentUtc:yyyy-MM-dd HH:mm:ss}Z ----");
            block.AppendLine($"Subject: {subject}");
            if (code != null)
            {
                block.AppendLine($"Code: {code}");
            }

            foreach (var line in (text ?? string.Empty).Split('\n'))
            {
                block.AppendLine("  " + line.TrimEnd('\r'));
            }

            block.Append("----");
            Console.WriteLine(block.ToString());
            return message;
        }

        internal bool IsBlocked(UserAccount user, CommunicationType type)
        {
            if (!CommunicationLimits.TryGetValue(type, out int limit))
            {
                return false;
            }

            var since = UtcNow - CommunicationWindow;
            int count = _outbox.Count(m => m.UserId == user.Id && m.SentUtc > since && CountsAs(m, type));
            return count >= limit;
        }

        private static bool CountsAs(OutboxMessage message, CommunicationType type)
        {
            switch (type)
            {
                case CommunicationType.Email:
                    return message.Channel == "email";
                case CommunicationType.DeviceInstrucionsEmail:
                    return message.Kind == "Instructions";
                case CommunicationType.SurveyEmail:
                    return message.Kind == "Survey";
                case CommunicationType.INVITE_EMAIL:
                    return message.Kind == "InvitationEmail";
                case CommunicationType.INVITE_SMS:
                    return message.Kind == "InvitationSms";
                case CommunicationType.MonthlyReport:
                    return message.Kind == "MonthlyReport";
                default:
                    return false;
            }
        }

        internal void AddUploadedLog(UploadedLog log)
        {
            _uploadedLogs.Add(log);
        }

        // notification registrations

        internal void Register(NotificationRegistration registration)
        {
            _registrations.RemoveAll(r => r.PushChannel == registration.PushChannel && r.Scope == registration.Scope);
            _registrations.Add(registration);
        }

        internal int UnregisterChannel(string pushChannel)
        {
            return _registrations.RemoveAll(r => r.PushChannel == pushChannel);
        }

        // families

        internal Family NewFamilyFor(UserAccount user)
        {
            var now = UtcNow;
            var family = new Family { Id = _nextFamilyId++, OwnerId = user.Id, CreatedUtc = now, FamilyUpdatedUtc = now };
            family.MemberIds.Add(user.Id);
            _families.Add(family.Id, family);
            user.FamilyId = family.Id;
            user.NewFamilyAssociatedUtc = now;
            return family;
        }

        /// <summary>
        /// The user leaves their family for a new one of their own. An owner who discards the team takes every
        /// member out with them (each to a family of their own) and the team's data goes; otherwise ownership
        /// passes to the longest-standing member, and a family nobody is left in is dropped.
        /// </summary>
        internal Family LeaveFamily(UserAccount user, bool discard)
        {
            RemoveFromCurrentFamily(user, discard);
            return NewFamilyFor(user);
        }

        internal void JoinFamily(UserAccount user, Family family)
        {
            if (user.FamilyId == family.Id)
            {
                return;
            }

            RemoveFromCurrentFamily(user, false);
            var now = UtcNow;
            family.MemberIds.Add(user.Id);
            family.FamilyUpdatedUtc = now;
            user.FamilyId = family.Id;
            user.NewFamilyAssociatedUtc = now;
        }

        private void RemoveFromCurrentFamily(UserAccount user, bool discard)
        {
            if (!_families.TryGetValue(user.FamilyId, out var old))
            {
                return;
            }

            old.MemberIds.Remove(user.Id);
            old.FamilyUpdatedUtc = UtcNow;
            bool wasOwner = old.OwnerId == user.Id;

            if (wasOwner && discard)
            {
                foreach (int memberId in old.MemberIds.ToList())
                {
                    if (_users.TryGetValue(memberId, out var member))
                    {
                        NewFamilyFor(member);
                    }
                }

                old.MemberIds.Clear();
            }

            if (old.MemberIds.Count == 0)
            {
                _families.Remove(old.Id);
            }
            else if (wasOwner)
            {
                old.OwnerId = old.MemberIds[0];
            }
        }

        internal void DeleteUser(UserAccount user)
        {
            RemoveFromCurrentFamily(user, false);
            _users.Remove(user.Id);
            RevokeTokens(user.Id);
            _registrations.RemoveAll(r => r.UserId == user.Id);
            _codes.Remove(user.Email);
        }

        internal IEnumerable<Invitation> ActiveInvitations(Family family)
        {
            var now = UtcNow;
            return family.Invitations.Where(i => i.ExpiresUtc > now);
        }

        internal string NewInvitationCode()
        {
            var active = new HashSet<string>(_families.Values.SelectMany(ActiveInvitations).Select(i => i.Code));
            string code;
            do
            {
                code = RandomNumberGenerator.GetInt32(0, 1000000).ToString("D6");
            }
            while (active.Contains(code));

            return code;
        }

        internal Invitation FindInvitation(string code)
        {
            return _families.Values.SelectMany(ActiveInvitations)
                .FirstOrDefault(i => string.Equals(i.Code, code, StringComparison.OrdinalIgnoreCase));
        }

        internal Family FindFamily(int id)
        {
            return _families.TryGetValue(id, out var family) ? family : null;
        }

        // transmitter

        internal Family FamilyWithTransmitter(string code)
        {
            return _families.Values.FirstOrDefault(f => f.Transmitter != null && f.Transmitter.Code == code?.Trim());
        }

        internal StatusResultDto StatusOf(Family family)
        {
            var result = new StatusResultDto { HasProduct = family.Product != null, Status = TransmitterStatus.NoTransmitter };
            var transmitter = family.Transmitter;
            if (transmitter == null)
            {
                return result;
            }

            result.TransmitterProductCode = transmitter.Code;
            result.GatewayProductCode = transmitter.GatewayCode;
            result.StatusLastReceivedDateTime = transmitter.LastReceivedUtc;
            result.StatusChangedDateTime = transmitter.StatusChangedUtc;

            if (transmitter.LastTestSucceeded == false)
            {
                result.Status = TransmitterStatus.ActivationError;
            }
            else if (transmitter.Reading == null)
            {
                result.Status = transmitter.LastTestSucceeded == true ? TransmitterStatus.NoData : TransmitterStatus.Paused;
            }
            else if (UtcNow - transmitter.LastReceivedUtc.Value > TimeSpan.FromMinutes(TransmitterSilenceMinutes))
            {
                result.Status = TransmitterStatus.NoData;
                result.StatusChangedDateTime = transmitter.LastReceivedUtc.Value.AddMinutes(TransmitterSilenceMinutes);
            }
            else
            {
                result.Status = transmitter.Reading.Value;
                result.IsBatteryFlat = transmitter.IsBatteryFlat;
            }

            return result;
        }

        private DiaperChangeRecord AddIndicatorChange(Family family, DateTime timestampUtc)
        {
            var now = UtcNow;
            var change = new DiaperChangeRecord
            {
                Id = NextItemId(),
                Timestamp = timestampUtc,
                ChangedAbsorbentProduct = true,
                CreatedUtc = now,
                ReportedByChangeIndicator = true
            };
            family.DiaperChanges.Add(change);
            family.DiaperChangeUpdatedUtc = now;
            return change;
        }
    }
}
