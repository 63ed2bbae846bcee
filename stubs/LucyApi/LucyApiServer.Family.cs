// Part of the stand-in for the Lucy backend: api/familygroup/ (the care team), api/invitation/ and api/lovedone/.
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace LucyApi
{
    public static partial class LucyApiServer
    {
        private const int MaxPhotoBytes = 10 * 1024 * 1024;

        private static FamilyDto FamilyOf(LucyStore store, UserAccount viewer, Family family)
        {
            var members = family.MemberIds
                .OrderBy(id => id == family.OwnerId ? 0 : 1)
                .Select(id => store.FindUser(id))
                .Where(user => user != null)
                .Select(user => new FamilyMemberDto
                {
                    Id = user.Id,
                    Name = user.Name,
                    Email = user.Email,
                    PhoneNumber = user.PhoneNumber,
                    IsOwner = user.Id == family.OwnerId,
                    IsCurrentUser = user.Id == viewer.Id
                })
                .ToList();

            var invitations = store.ActiveInvitations(family)
                .OrderBy(i => i.CreatedUtc)
                .Select(i => new InvitationDto { Recipient = i.Recipient })
                .ToList();

            return new FamilyDto { FamilyMembers = members, PendingInvitations = invitations };
        }

        private static void MapFamily(WebApplication app, LucyStore store)
        {
            // ---- api/familygroup/ ----

            // A user always has a family (it holds their data); it is a care team, and getfamily answers, once
            // someone else is in it or invited. Alone and without invitations: 404, which the app shows as "no team".
            Map(app, store, "GET", "api/familygroup/getfamily", true, call =>
            {
                lock (store.Sync)
                {
                    var family = store.FamilyOf(call.User);
                    if (family.MemberIds.Count <= 1 && !store.ActiveInvitations(family).Any())
                    {
                        return Done(Status(StatusCodes.Status404NotFound));
                    }

                    return Done(Json(FamilyOf(store, call.User, family)));
                }
            });

            // The app sends {"name":null} to leave a team (a member) or to discard it (the owner).
            Map(app, store, "POST", "api/familygroup/createfamily", true, async call =>
            {
                var body = await call.Body<CreateFamilyRequest>();
                lock (store.Sync)
                {
                    var family = store.FamilyOf(call.User);
                    bool discard = family.OwnerId == call.User.Id;
                    var created = store.LeaveFamily(call.User, discard);
                    created.Name = string.IsNullOrWhiteSpace(body.Name) ? null : body.Name.Trim();
                    return Ok();
                }
            });

            Map(app, store, "POST", "api/familygroup/updatefamily", true, async call =>
            {
                var body = await call.Body<CreateFamilyRequest>();
                Require(!string.IsNullOrWhiteSpace(body.Name), "name is required.");
                lock (store.Sync)
                {
                    var family = store.FamilyOf(call.User);
                    Require(family.OwnerId == call.User.Id, "Only the owner can rename the care team.");
                    family.Name = body.Name.Trim();
                    family.FamilyUpdatedUtc = store.UtcNow;
                    return Ok();
                }
            });

            Map(app, store, "POST", "api/familygroup/removefromfamily", true, async call =>
            {
                var body = await call.Body<RemoveFromFamilyRequest>();
                lock (store.Sync)
                {
                    var family = store.FamilyOf(call.User);
                    Require(family.OwnerId == call.User.Id, "Only the owner can remove members.");
                    Require(body.AppUserId != call.User.Id, "The owner cannot remove themself; leave or transfer ownership instead.");
                    var member = store.FindUser(body.AppUserId);
                    if (member == null || !family.MemberIds.Contains(member.Id))
                    {
                        return Status(StatusCodes.Status404NotFound);
                    }

                    store.LeaveFamily(member, false);
                    return Ok();
                }
            });

            Map(app, store, "POST", "api/familygroup/transferownership", true, async call =>
            {
                var body = await call.Body<TransferOwnershipRequest>();
                lock (store.Sync)
                {
                    var family = store.FamilyOf(call.User);
                    Require(family.OwnerId == call.User.Id, "Only the owner can transfer ownership.");
                    Require(body.TargetAppUserId != call.User.Id, "The target must be another member.");
                    if (!family.MemberIds.Contains(body.TargetAppUserId) || store.FindUser(body.TargetAppUserId) == null)
                    {
                        return Status(StatusCodes.Status404NotFound);
                    }

                    family.OwnerId = body.TargetAppUserId;
                    family.FamilyUpdatedUtc = store.UtcNow;
                    if (body.LeaveTeam)
                    {
                        store.LeaveFamily(call.User, false);
                    }

                    return Ok();
                }
            });

            Map(app, store, "GET", "api/familygroup/getlastupdatedtimestamps", true, call =>
            {
                lock (store.Sync)
                {
                    var family = store.FamilyOf(call.User);
                    return Done(Json(new LastUpdatedTimestampsDto
                    {
                        NewFamilyGroupLastAssociated = call.User.NewFamilyAssociatedUtc,
                        FamilyGroupLastUpdated = family.FamilyUpdatedUtc,
                        ToDoLastUpdated = family.ToDoUpdatedUtc,
                        NoteLastUpdated = family.NoteUpdatedUtc,
                        DiaperChangeLastUpdated = family.DiaperChangeUpdatedUtc,

                        // A transmitter that falls silent turns NoData without a request: that counts as a status change too.
                        TransmitterStatusLastUpdated = new[] { family.TransmitterStatusUpdatedUtc, store.StatusOf(family).StatusChangedDateTime }.Max()
                    }));
                }
            });

            // ---- api/invitation/ ----

            Map(app, store, "POST", "api/invitation/sendinvitationsms", true, async call =>
            {
                var body = await call.Body<InvitationSmsRequest>();
                Require(LucyStore.IsPhoneNumber(body.Mobile), "mobile must be a phone number of 7 to 15 digits.");
                string phone = LucyStore.NormalizePhone(body.Mobile);
                lock (store.Sync)
                {
                    return Invite(store, call.User, InvitationType.Sms, phone, body.Locale);
                }
            });

            Map(app, store, "POST", "api/invitation/sendinvitationemail", true, async call =>
            {
                var body = await call.Body<InvitationEmailRequest>();
                Require(LucyStore.IsEmail(body.Email), "email must be an e-mail address.");
                lock (store.Sync)
                {
                    return Invite(store, call.User, InvitationType.Email, LucyStore.NormalizeEmail(body.Email), body.Locale);
                }
            });

            // The app splits the typed code in halves: UserCode is the first, InvitationCode the second.
            Map(app, store, "POST", "api/invitation/validateinvitationcode", true, async call =>
            {
                var body = await call.Body<ValidateInvitationRequest>();
                string code = ((body.UserCode ?? string.Empty) + (body.InvitationCode ?? string.Empty)).Trim();
                lock (store.Sync)
                {
                    var invitation = store.FindInvitation(code);
                    var family = invitation == null ? null : store.FindFamily(invitation.FamilyId);
                    if (family == null)
                    {
                        return Status(StatusCodes.Status404NotFound);
                    }

                    family.Invitations.Remove(invitation);
                    family.FamilyUpdatedUtc = store.UtcNow;
                    store.JoinFamily(call.User, family);
                    return Ok();
                }
            });

            // ---- api/lovedone/ ----

            Map(app, store, "GET", "api/lovedone/getlovedone", true, call =>
            {
                lock (store.Sync)
                {
                    var lovedOne = store.FamilyOf(call.User).LovedOne;
                    return Done(lovedOne == null
                        ? Status(StatusCodes.Status404NotFound)
                        : Json(lovedOne));
                }
            });

            // Photo null in the body leaves the stored photo alone (the app removes it with removephoto).
            Map(app, store, "POST", "api/lovedone/createorupdatelovedone", true, async call =>
            {
                var body = await call.Body<LovedOne>();
                Require(!string.IsNullOrWhiteSpace(body.Name), "Name is required.");
                Require(body.Photo == null || body.Photo.Length <= MaxPhotoBytes, "The photo may be 10 MB at most.");
                lock (store.Sync)
                {
                    var family = store.FamilyOf(call.User);
                    family.LovedOne ??= new LovedOne();
                    family.LovedOne.Name = body.Name.Trim();
                    family.LovedOne.About = body.About;
                    if (body.Photo != null && body.Photo.Length > 0)
                    {
                        family.LovedOne.Photo = body.Photo;
                    }

                    family.FamilyUpdatedUtc = store.UtcNow;
                    return Ok();
                }
            });

            Map(app, store, "PUT", "api/lovedone/updatephoto", true, async call =>
            {
                var files = await call.Files();
                var file = files.GetFile("photo") ?? files.FirstOrDefault();
                Require(file != null && file.Length > 0, "A non-empty file part named 'photo' is required.");
                Require(file.Length <= MaxPhotoBytes, "The photo may be 10 MB at most.");
                byte[] bytes;
                using (var buffer = new MemoryStream())
                {
                    await file.CopyToAsync(buffer);
                    bytes = buffer.ToArray();
                }

                lock (store.Sync)
                {
                    var family = store.FamilyOf(call.User);
                    if (family.LovedOne == null)
                    {
                        return Status(StatusCodes.Status404NotFound);
                    }

                    family.LovedOne.Photo = bytes;
                    family.FamilyUpdatedUtc = store.UtcNow;
                    return Ok();
                }
            });

            Map(app, store, "DELETE", "api/lovedone/removephoto", true, call =>
            {
                lock (store.Sync)
                {
                    var family = store.FamilyOf(call.User);
                    if (family.LovedOne != null)
                    {
                        family.LovedOne.Photo = null;
                        family.FamilyUpdatedUtc = store.UtcNow;
                    }

                    return Done(Ok());
                }
            });
        }

        /// <summary>A new invitation to the inviter's family (replacing a pending one to the same recipient), sent by SMS or e-mail.</summary>
        private static IResult Invite(LucyStore store, UserAccount inviter, InvitationType type, string recipient, string locale)
        {
            var family = store.FamilyOf(inviter);
            var now = store.UtcNow;
            family.Invitations.RemoveAll(i => string.Equals(i.Recipient, recipient, StringComparison.OrdinalIgnoreCase) || i.ExpiresUtc <= now);

            var invitation = new Invitation
            {
                Id = store.NextItemId(),
                FamilyId = family.Id,
                InviterId = inviter.Id,
                Type = type,
                Recipient = recipient,
                Locale = locale,
                Code = store.NewInvitationCode(),
                CreatedUtc = now,
                ExpiresUtc = now.AddDays(store.InvitationDays)
            };
            family.Invitations.Add(invitation);
            family.FamilyUpdatedUtc = now;

            string caringFor = family.LovedOne?.Name == null ? string.Empty : $" caring for {family.LovedOne.Name}";
            string text = $"{inviter.Name} invites you to join their care team{caringFor} in the Lucy app.\n"
                + $"In Lucy, open Care team, choose to join a team and enter the code {invitation.Code}.\n"
                + $"The code is valid until {invitation.ExpiresUtc:yyyy-MM-dd HH:mm} UTC.";
            store.Send(type == InvitationType.Sms ? "InvitationSms" : "InvitationEmail", type == InvitationType.Sms ? "sms" : "email",
                recipient, "Invitation to a Lucy care team", text, invitation.Code, inviter.Id);
            return Ok();
        }
    }
}
