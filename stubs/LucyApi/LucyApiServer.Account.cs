// Part of the stand-in for the Lucy backend: api/auth/ (tokens) and api/appuser/ (accounts, codes, profile, push registrations).
using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace LucyApi
{
    public static partial class LucyApiServer
    {
        private static IResult InvalidGrant(string description)
        {
            return Error(StatusCodes.Status400BadRequest, "invalid_grant", description);
        }

        private static AccountDto AccountOf(LucyStore store, UserAccount user)
        {
            var family = store.FamilyOf(user);
            return new AccountDto
            {
                Id = user.Id,
                DisplayName = user.Name,
                Email = user.Email,
                Country = user.Country,
                FamilyGroupName = family.Name,
                IsOwner = family.OwnerId == user.Id,
                HasTransmitter = family.Transmitter != null,
                PhoneNumber = user.PhoneNumber
            };
        }

        private static void MapAccount(WebApplication app, LucyStore store)
        {
            // ---- api/auth/ ----

            Map(app, store, "POST", "api/auth/signin", false, async call =>
            {
                var body = await call.Body<SignInRequest>();
                lock (store.Sync)
                {
                    var user = store.FindUser(body.Username);
                    if (user == null || !LucyStore.CheckPassword(user, body.Password))
                    {
                        return InvalidGrant("Invalid username or password.");
                    }

                    return Json(store.IssueTokens(user));
                }
            });

            Map(app, store, "POST", "api/auth/refreshtoken", false, async call =>
            {
                var body = await call.Body<RefreshTokenRequest>();
                lock (store.Sync)
                {
                    var user = store.RedeemRefreshToken(body.RefreshToken);
                    return user == null ? InvalidGrant("The refresh token is invalid or has expired.") : Json(store.IssueTokens(user));
                }
            });

            // ---- api/appuser/: anonymous ----

            Map(app, store, "POST", "api/appuser/sendverificationcode", false, async call =>
            {
                var body = await call.Body<SendVerificationCodeRequest>();
                Require(LucyStore.IsEmail(body.Username), "username must be an e-mail address.");
                string email = LucyStore.NormalizeEmail(body.Username);
                lock (store.Sync)
                {
                    if (store.CodesSentWithinHour(email) >= store.VerificationCodesPerHour)
                    {
                        return Status(StatusCodes.Status403Forbidden);
                    }

                    var code = store.IssueVerificationCode(email);
                    var account = store.FindUser(email);
                    string greeting = string.IsNullOrWhiteSpace(body.UsernameDisplayString) ? account?.Name : body.UsernameDisplayString.Trim();
                    string text = (greeting == null ? "Hello," : $"Hello {greeting},") + "\n"
                        + $"Your Lucy verification code is {code.Code}. It is valid for {store.VerificationCodeMinutes} minutes."
                        + (body.Language == null ? string.Empty : $"\n(language: {body.Language})");
                    store.Send("VerificationCode", "email", email, "Your Lucy verification code", text, code.Code, account?.Id);
                    return Ok();
                }
            });

            Map(app, store, "PUT", "api/appuser/verifycode", false, async call =>
            {
                var body = await call.Body<VerifyCodeRequest>();
                string email = LucyStore.NormalizeEmail(body.Username);
                lock (store.Sync)
                {
                    switch (store.CheckVerificationCode(email, body.Code))
                    {
                        case CodeCheck.Expired:
                            return Status(StatusCodes.Status401Unauthorized);
                        case CodeCheck.Wrong:
                            return Status(StatusCodes.Status403Forbidden);
                    }

                    bool exists = store.FindUser(email) != null;
                    if (body.NewAccount && exists)
                    {
                        return Status(StatusCodes.Status409Conflict);
                    }

                    if (!body.NewAccount && !exists)
                    {
                        return Status(StatusCodes.Status404NotFound);
                    }

                    return Ok();
                }
            });

            Map(app, store, "POST", "api/appuser/createuser", false, async call =>
            {
                var body = await call.Body<CreateUserRequest>();
                Require(LucyStore.IsEmail(body.Username), "Username must be an e-mail address.");
                Require(!string.IsNullOrWhiteSpace(body.Name), "Name is required.");
                Require(!string.IsNullOrWhiteSpace(body.Country), "Country is required.");
                Require(LucyStore.IsStrongPassword(body.Password), "The password needs 8-64 characters with three of: an upper-case letter, a lower-case letter, a digit, a special character.");
                string email = LucyStore.NormalizeEmail(body.Username);
                lock (store.Sync)
                {
                    switch (store.CheckVerificationCode(email, body.VerificationCode))
                    {
                        case CodeCheck.Expired:
                            return Status(StatusCodes.Status401Unauthorized);
                        case CodeCheck.Wrong:
                            return Status(StatusCodes.Status403Forbidden);
                    }

                    if (store.FindUser(email) != null)
                    {
                        return Error(StatusCodes.Status409Conflict, "account_exists", "An account with this e-mail address exists.");
                    }

                    store.ConsumeVerificationCode(email);
                    var user = store.CreateUser(email, body.Name, body.Password, body.Country.Trim());
                    Console.WriteLine($"[LucyApi] account created: {user.Email} (id {user.Id})");
                    return Json(store.IssueTokens(user));
                }
            });

            Map(app, store, "POST", "api/appuser/setnewpassword", false, async call =>
            {
                var body = await call.Body<SetNewPasswordRequest>();
                Require(LucyStore.IsStrongPassword(body.NewPassword), "The password needs 8-64 characters with three of: an upper-case letter, a lower-case letter, a digit, a special character.");
                string email = LucyStore.NormalizeEmail(body.Username);
                lock (store.Sync)
                {
                    switch (store.CheckVerificationCode(email, body.Code))
                    {
                        case CodeCheck.Expired:
                            return Status(StatusCodes.Status401Unauthorized);
                        case CodeCheck.Wrong:
                            return Status(StatusCodes.Status403Forbidden);
                    }

                    var user = store.FindUser(email);
                    if (user == null)
                    {
                        return Status(StatusCodes.Status404NotFound);
                    }

                    store.ConsumeVerificationCode(email);
                    LucyStore.SetPassword(user, body.NewPassword);
                    store.RevokeTokens(user.Id);
                    return Json(store.IssueTokens(user));
                }
            });

            Map(app, store, "POST", "api/appuser/unregisterfromallnotifications", false, async call =>
            {
                var body = await call.Body<NotificationRegistrationRequest>();
                Require(!string.IsNullOrWhiteSpace(body.PushChannel), "pushChannel is required.");
                lock (store.Sync)
                {
                    store.UnregisterChannel(body.PushChannel);
                    return Ok();
                }
            });

            // ---- api/appuser/: signed in ----

            Map(app, store, "POST", "api/appuser/validateprofile", true, call => Done(Ok()));

            Map(app, store, "GET", "api/appuser/getappuser", true, call =>
            {
                lock (store.Sync)
                {
                    return Done(Json(AccountOf(store, call.User)));
                }
            });

            Map(app, store, "PUT", "api/appuser/updateprofile", true, async call =>
            {
                var body = await call.Body<ProfileRequest>();
                Require(!string.IsNullOrWhiteSpace(body.Name), "Name is required.");
                lock (store.Sync)
                {
                    call.User.Name = body.Name.Trim();
                    call.User.PhoneNumber = string.IsNullOrWhiteSpace(body.PhoneNumber) ? null : body.PhoneNumber.Trim();
                    if (!string.IsNullOrWhiteSpace(body.Country))
                    {
                        call.User.Country = body.Country.Trim();
                    }

                    store.FamilyOf(call.User).FamilyUpdatedUtc = store.UtcNow;
                    return Ok();
                }
            });

            Map(app, store, "POST", "api/appuser/changepassword", true, async call =>
            {
                var body = await call.Body<ChangePasswordRequest>();
                lock (store.Sync)
                {
                    if (!LucyStore.CheckPassword(call.User, body.CurrentPassword))
                    {
                        return Status(StatusCodes.Status403Forbidden);
                    }

                    Require(LucyStore.IsStrongPassword(body.NewPassword), "The new password needs 8-64 characters with three of: an upper-case letter, a lower-case letter, a digit, a special character.");
                    LucyStore.SetPassword(call.User, body.NewPassword);
                    return Ok();
                }
            });

            Map(app, store, "DELETE", "api/appuser/deleteuser", true, call =>
            {
                lock (store.Sync)
                {
                    store.DeleteUser(call.User);
                    Console.WriteLine($"[LucyApi] account deleted: {call.User.Email} (id {call.User.Id})");
                    return Done(Ok());
                }
            });

            Map(app, store, "POST", "api/appuser/sendinstructionstoemail", true, async call =>
            {
                var body = await call.Body<InstructionsRequest>();
                Require(!string.IsNullOrWhiteSpace(body.InstructionsUrl), "instructionsUrl is required.");
                lock (store.Sync)
                {
                    string text = $"Hello {call.User.Name},\nHere are the instructions for use of the Lucy change indicator:\n{body.InstructionsUrl.Trim()}"
                        + (body.Language == null ? string.Empty : $"\n(language: {body.Language})");
                    store.Send("Instructions", "email", call.User.Email, "Lucy instructions for use", text, null, call.User.Id);
                    return Ok();
                }
            });

            Map(app, store, "POST", "api/appuser/iscommunicationtypeblockedforuser", true, async call =>
            {
                var body = await call.Body<CommunicationTypeRequest>();
                lock (store.Sync)
                {
                    return Json(store.IsBlocked(call.User, body.CommunicationType));
                }
            });

            Map(app, store, "PUT", "api/appuser/registerfornotifications", true, call => Register(store, call, "app"));
            Map(app, store, "PUT", "api/appuser/registerfornotificationsci", true, call => Register(store, call, "ci"));
        }

        private static async Task<IResult> Register(LucyStore store, ApiCall call, string scope)
        {
            var body = await call.Body<NotificationRegistrationRequest>();
            Require(!string.IsNullOrWhiteSpace(body.PushChannel), "pushChannel is required.");
            Require(body.Templates == null || body.Templates.Type == Newtonsoft.Json.Linq.JTokenType.Array, "templates must be an array.");
            lock (store.Sync)
            {
                store.Register(new NotificationRegistration
                {
                    PushChannel = body.PushChannel,
                    Scope = scope,
                    UserId = call.User.Id,
                    Platform = body.Platform?.ToString(),
                    TemplatesJson = body.Templates?.ToString(Newtonsoft.Json.Formatting.None) ?? "[]",
                    RegisteredUtc = store.UtcNow
                });
                return Ok();
            }
        }
    }
}
