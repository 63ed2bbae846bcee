/*
 * End-to-end tests that drive the app through AppDriver's text commands ("do", "set", "notify")
 * and check both the view models on screen and the records in the shared store. Each test creates
 * fresh accounts, signs in, and walks to the loved-one or care-team screen. Helpers build a
 * two-member team directly in the store, open the members list, reduce it to a one-line layout
 * string, write photo files and read localized texts by key. Screen state that loads
 * asynchronously is awaited with AppDriver.Until, while store records are asserted as soon as the
 * command returns.
 */
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Lucy.Core.CI;
using Lucy.Core.Common.Services.Localization;
using Lucy.Core.Common.ViewModels;
using Lucy.Core.ViewModels.Family;
using Lucy.Core.ViewModels.FamilySetup;
using Lucy.Core.ViewModels.Home;
using Lucy.Core.ViewModels.LovedOne;
using LucyApi;
using Xunit;

namespace Lucy.Tests.Jobs
{
    /// <summary>
    /// J10 the loved one (set up, view, edit, photo) and J11 the care team (invite, join, remove, leave, hand over).
    /// </summary>
    public class CareTeamTests
    {
        /// <summary>
        /// The backend store shared through AppDriver; tests read and change its users, families
        /// and sent messages directly, outside the app.
        /// </summary>
        private static LucyStore Store => AppDriver.Store;

        [Fact]
        public async Task LovedOneIsSetUpGetsAPhotoIsEditedAndLosesThePhoto()
        {
            var account = AppDriver.NewAccount();
            // The family object is fetched before sign-in and kept; later asserts read this same
            // reference, so they see what the app's saves wrote into it.
            var family = Store.FamilyOf(Store.FindUser(account.Email));
            var app = await AppDriver.SignedInAsync(account);
            await app.Do("do LovedOneSection.SelectedCommand");
            await app.Do("do ContinueCommand");
            await app.Screen<EditLovedOneViewModel>();
            await app.Do("set Name Oma Jansen");
            await app.Do("set About Likes tulips");
            // The path is supplied before GetPhotoCommand so the photo step receives a 3-byte
            // file; that length is what every later Photo.Length check traces.
            app.Answer(PhotoFile(3));
            await app.Do("do GetPhotoCommand");
            await app.Do("do SaveCommand");

            var lovedOne = await app.Screen<LovedOneViewModel>();
            // The store is checked right after saving, but the loved-one screen reloads on its
            // own, so its fields are polled until loading ends.
            Assert.Equal(("Oma Jansen", "Likes tulips", 3), (family.LovedOne.Name, family.LovedOne.About, family.LovedOne.Photo.Length));
            await AppDriver.Until(() => !lovedOne.IsLoading && lovedOne.Name == "Oma Jansen" && lovedOne.Photo?.Length == 3);

            await app.Do("do EditCommand");
            await app.Do("set About Likes coffee");
            await app.Do("do SaveCommand");
            // Saving after editing only the About text must keep the photo: the 3-byte photo is
            // still held in the app's LucyContext.
            Assert.Equal(3, app.Host.IoC.Resolve<LucyContext>().LovedOne.Photo?.Length);
            Assert.Equal("Likes coffee", family.LovedOne.About);

            await app.Do("do EditCommand");
            await app.Do("do RemovePhotoCommand");
            await app.Do("do SaveCommand");
            Assert.Null(family.LovedOne.Photo);
            // After removing the photo, both the store record and the reloaded loved-one screen,
            // back on top, must have no photo.
            await AppDriver.Until(() => app.Top == lovedOne && !lovedOne.IsLoading && lovedOne.Photo == null);
        }

        /// <summary>
        /// The sizes probe both limits: 0 bytes is refused as empty, 10485760 bytes (10 × 1024 ×
        /// 1024) is the largest accepted, and one byte more is refused.
        /// </summary>
        [Theory]
        [InlineData(0, false)]
        [InlineData(10485761, false)]
        [InlineData(10485760, true)]
        public async Task PhotoMustHoldBytesAndAtMostTenMegabytes(int size, bool taken)
        {
            var app = await AppDriver.SignedInAsync(AppDriver.NewAccount());
            await app.Do("do LovedOneSection.SelectedCommand");
            await app.Do("do ContinueCommand");
            var edit = await app.Screen<EditLovedOneViewModel>();
            // The extra answer "1" is there for the dialog shown when the file is refused, so the
            // command can finish in the failing rows.
            app.Answer(PhotoFile(size), "1");
            await app.Do("do GetPhotoCommand");

            Assert.Equal(taken, edit.HasPhoto);
            // The file-size dialog title reaches the output exactly when the photo is not taken.
            Assert.Equal(!taken, app.Output.Contains(Texts(app).LovedOne.FileSizeDialogTitle));
        }

        [Fact]
        public async Task OwnerInvitesBySmsAndEmailAndTheInviteeJoinsWithTheCode()
        {
            var anna = AppDriver.NewAccount();
            var bob = AppDriver.NewAccount("Bob Bakker");
            var app = await AppDriver.SignedInAsync(anna);
            var team = await CareTeam(app);
            // Each Answer is used by the prompt that the following command raises, so every answer
            // sits right before its command.
            app.Answer("1");
            await app.Do("do PrimaryCommand");
            await app.Screen<SetupNewMembersViewModel>();
            await app.Do("set InputData +31612345678");
            app.Answer("2");
            await app.Do("do PrimaryCommand");
            // The first invitation went to a phone number; PickEmail switches the recipient type
            // before the second address is typed.
            await PickEmail(app);
            await app.Do($"set InputData {bob.Email}");
            app.Answer("1");
            await app.Do("do PrimaryCommand");

            await app.Screen<FamilyMembersViewModel>();
            // Both invitations are listed as pending while the owner is still the only member, and
            // the phone invitation was sent over SMS.
            await AppDriver.Until(() => Layout(team) == $"Members: Anna Jansen | Pending invitations: +31612345678, {bob.Email}", app.Output);
            Assert.Equal("sms", Store.LastMessageTo("+31612345678").Channel);

            var bobsApp = await AppDriver.SignedInAsync(bob);
            var bobsTeam = await CareTeam(bobsApp);
            bobsApp.Answer("1");
            await bobsApp.Do("do SecondaryCommand");
            // The invitee enters the code the store last sent to their e-mail, which ties the join
            // to the owner's invitation.
            await bobsApp.Do($"set InvitationCode {Store.LastCodeSentTo(bob.Email)}");
            await bobsApp.Do("do Submit");

            await bobsApp.Screen<FamilyMembersViewModel>();
            // After joining, the invitee sees both members and only the phone invitation still
            // pending.
            await AppDriver.Until(() => Layout(bobsTeam) == "Members: Anna Jansen, Bob Bakker | Pending invitations: +31612345678", bobsApp.Output);
            // Both users now resolve to the very same family object in the store.
            Assert.Same(Store.FamilyOf(Store.FindUser(anna.Email)), Store.FamilyOf(Store.FindUser(bob.Email)));
        }

        [Fact]
        public async Task DoneWithOnlyTheDiallingPrefixClosesWithoutSending()
        {
            var app = await AppDriver.SignedInAsync(AppDriver.NewAccount());
            await CareTeam(app);
            app.Answer("1");
            await app.Do("do PrimaryCommand");
            var invite = await app.Screen<SetupNewMembersViewModel>();
            // Nothing has been typed, so the input holds only the dialling prefix and the primary
            // button reads Done rather than send.
            Assert.Equal(Texts(app).InviteNewMembers.Done, invite.PrimaryButtonText);

            await app.Do("do PrimaryCommand");

            await app.Screen<FamilyMembersViewModel>();
            // Pressing Done closes the screen without storing any message for the prefix-only
            // value.
            Assert.Null(Store.LastMessageTo(invite.InputData));
        }

        /// <summary>
        /// Each row gives the account's country, whether to switch to e-mail first, the recipient
        /// typed, and the localization key of the expected error.
        /// </summary>
        [Theory]
        [InlineData("NL", false, "+12125551234", "ForbiddenOperationDialogDescription")]
        [InlineData("NL", false, "+3161", "IncorrectPhoneNumberFormat")]
        [InlineData("NL", true, "bob@", "IncorrectEmailFormat")]
        [InlineData("US", false, "bob@", "IncorrectEmailFormat")]
        public async Task InvitationThatBreaksARuleIsNotSent(string country, bool pickEmail, string recipient, string error)
        {
            var app = await AppDriver.SignedInAsync(AppDriver.NewAccount(country: country));
            await CareTeam(app);
            app.Answer("1");
            await app.Do("do PrimaryCommand");
            var invite = await app.Screen<SetupNewMembersViewModel>();
            if (pickEmail)
            {
                await PickEmail(app);
            }

            await app.Do($"set InputData {recipient}");
            app.Answer("1");
            await app.Do("do PrimaryCommand");

            var texts = Texts(app);
            // The key is first looked up among inline validation errors; when that section has no
            // such property Text returns null and the expected text becomes the invite section's
            // dialog text followed by its OK option as printed to the output. Searching
            // ErrorMessage plus Output covers both places.
            Assert.Contains(Text(texts.ValidationErrors, error) ?? $"{Text(texts.InviteNewMembers, error)}\n  1) {texts.Dialogs.OK}", invite.ErrorMessage + app.Output);
            Assert.Null(Store.LastMessageTo(recipient));
            // A refused invitation leaves the invite screen on top.
            Assert.Same(invite, app.Top);
        }

        /// <summary>
        /// "12" is too short, two spaces count as empty, and "000000" has a valid form but matches
        /// no issued code.
        /// </summary>
        [Theory]
        [InlineData("12", "InvitationCodeTooShort")]
        [InlineData("  ", "EmptyInvitationCode")]
        [InlineData("000000", "WrongCodeError")]
        public async Task WrongOrShortCodeGetsItsError(string code, string error)
        {
            var account = AppDriver.NewAccount();
            var family = Store.FamilyOf(Store.FindUser(account.Email));
            var app = await AppDriver.SignedInAsync(account);
            await CareTeam(app);
            app.Answer("1");
            await app.Do("do SecondaryCommand");
            var join = await app.Screen<JoinFamilyViewModel>();
            // Assigning the property and running Submit inside one main-thread call passes the
            // code exactly as given, spaces included, and waits for Submit to finish.
            await app.Host.MainThread.InvokeAsync(() =>
            {
                join.InvitationCode = code;
                return join.Submit.ExecuteAsync();
            });

            Assert.Equal(Text(Texts(app).JoinFamily, error), join.CodeErrorMessage);
            // A failed join leaves the user in their own family.
            Assert.Same(family, Store.FamilyOf(Store.FindUser(account.Email)));
        }

        /// <summary>
        /// "1" confirms the removal prompt and "0" declines it.
        /// </summary>
        [Theory]
        [InlineData("1", true)]
        [InlineData("0", false)]
        public async Task OwnerRemovesAMemberOnlyWhenConfirmed(string answer, bool removed)
        {
            var (anna, bob, family) = Team();
            var app = await AppDriver.SignedInAsync(anna);
            var team = await CareTeam(app);
            // Members are listed owner first, so item 1 of section 0 is the member that Team
            // added.
            await app.Do("do MemberSelectedCommand Sections 0.Items.1");
            var member = await app.Screen<MemberInfoViewModel>();
            app.Answer(answer);
            await app.Do("do SecondaryCommand");

            Assert.Equal(!removed, family.MemberIds.Contains(bob.Id));
            // On removal the list comes back on top with an empty layout; when declined, the
            // member's screen stays on top.
            await AppDriver.Until(() => removed ? app.Top == team && Layout(team) == string.Empty : app.Top == member, app.Output);
        }

        [Fact]
        public async Task MemberLeavesTheTeam()
        {
            var (anna, bob, family) = Team();
            var app = await AppDriver.SignedInAsync((bob.Email, anna.Password));
            var team = await CareTeam(app);
            // In the member's own view item 1 is their own row, so SecondaryCommand there means
            // leaving.
            await app.Do("do MemberSelectedCommand Sections 0.Items.1");
            app.Answer("1");
            await app.Do("do SecondaryCommand");

            // The member now points to another family and the team shrinks to the owner alone.
            Assert.NotEqual(family.Id, bob.FamilyId);
            Assert.Equal(new[] { family.OwnerId }, family.MemberIds);
            await AppDriver.Until(() => app.Top == team && Layout(team) == string.Empty, app.Output);
        }

        [Fact]
        public async Task OwnerMakesAMemberTheOwnerAndStays()
        {
            var (anna, bob, family) = Team();
            var app = await AppDriver.SignedInAsync(anna);
            var team = await CareTeam(app);
            await app.Do("do MemberSelectedCommand Sections 0.Items.1");
            app.Answer("1");
            await app.Do("do PrimaryCommand");

            // Ownership moves to the member while both stay in the team.
            Assert.Equal(bob.Id, family.OwnerId);
            Assert.Equal(2, family.MemberIds.Count);
            // The null-conditional chain keeps the check false while sections are still loading
            // instead of throwing.
            await AppDriver.Until(() => team.Sections.FirstOrDefault()?.Items.OfType<FamilyMemberItem>().SingleOrDefault(m => m.IsOwner)?.Title == "Bob Bakker", app.Output);
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public async Task OwnerLeavesByHandingOverOrDiscardingTheTeam(bool handOver)
        {
            var (anna, bob, family) = Team();
            var app = await AppDriver.SignedInAsync(anna);
            var team = await CareTeam(app);
            // Item 0 is the owner's own row; leaving from it opens OwnerLeavesFamilyViewModel
            // instead of leaving at once.
            await app.Do("do MemberSelectedCommand Sections 0.Items.0");
            await app.Do("do SecondaryCommand");
            await app.Screen<OwnerLeavesFamilyViewModel>();
            if (handOver)
            {
                // Handing over opens the transfer screen and picks its first candidate, then
                // PrimaryCommand below confirms; otherwise SecondaryCommand discards the team.
                await app.Do("do PrimaryCommand");
                await app.Screen<TransferOwnershipViewModel>();
                await app.Do("do ItemSelectedCommand Items 0");
            }

            app.Answer("1");
            await app.Do(handOver ? "do PrimaryCommand" : "do SecondaryCommand");

            await AppDriver.Until(() => app.Top == team && Layout(team) == string.Empty, app.Output);
            Assert.DoesNotContain(Store.FindUser(anna.Email).Id, family.MemberIds);
            // Only a hand-over leaves the member in the family as its new owner.
            Assert.Equal(handOver, family.MemberIds.Contains(bob.Id) && family.OwnerId == bob.Id);
        }

        [Theory]
        [InlineData("AlertCareTeamMemberJoined", true)]
        [InlineData("AlertCareTeamMemberRemoved", true)]
        [InlineData("AlertNewNote", false)]
        public async Task CareTeamNotificationsRefreshTheMembersList(string notification, bool refreshes)
        {
            var (anna, bob, family) = Team();
            var app = await AppDriver.SignedInAsync(anna);
            var team = await CareTeam(app);
            await AppDriver.Until(() => Layout(team) == "Members: Anna Jansen, Bob Bakker");
            // The member is removed in the store only, without any notice, so the list on screen
            // is stale until something reloads it.
            family.MemberIds.Remove(bob.Id);
            await app.Do($"notify {notification}");
            await app.SettledAsync();

            // Only the two care-team notifications reload the list, which then shows the empty
            // layout; a note notification leaves both names listed.
            await AppDriver.Until(() => Layout(team) == (refreshes ? string.Empty : "Members: Anna Jansen, Bob Bakker"));
        }

        /// <summary>
        /// Builds a two-member team straight in the store by moving a second account into the
        /// owner's family: its FamilyId is set and its Id appended to MemberIds. Returns the
        /// owner's credentials for signing in, the member's record and the shared family.
        /// </summary>
        private static ((string Email, string Password) Anna, UserAccount Bob, Family Family) Team()
        {
            var anna = AppDriver.NewAccount();
            var family = Store.FamilyOf(Store.FindUser(anna.Email));
            var bob = Store.FindUser(AppDriver.NewAccount("Bob Bakker").Email);
            bob.FamilyId = family.Id;
            family.MemberIds.Add(bob.Id);
            return (anna, bob, family);
        }

        /// <summary>
        /// Waits for the home categories, opens category 1, which leads to the members list, and
        /// waits until that list has finished loading.
        /// </summary>
        private static async Task<FamilyMembersViewModel> CareTeam(AppDriver app)
        {
            var home = await app.Screen<HomeViewModel>();
            await AppDriver.Until(() => home.HasCategories, app.Output);
            await app.Do("do CategorySelectedCommand Categories 1");
            var team = await app.Screen<FamilyMembersViewModel>();
            await AppDriver.Until(() => !team.IsLoading);
            return team;
        }

        private static async Task PickEmail(AppDriver app)
        {
            // The command is started but not awaited yet, since it completes only after the picker
            // returns; item 1 is chosen, then the pending command is awaited.
            var picking = app.Do("do PickInvitationTypeCommand");
            await app.Screen<PickerViewModel>();
            await app.Do("do ItemSelectedCommand Items 1");
            await picking;
        }

        /// <summary>
        /// Renders sections as "Title: a, b | Title: c"; no sections give an empty string. ToArray
        /// takes a snapshot of Sections before it is enumerated.
        /// </summary>
        private static string Layout(FamilyMembersViewModel team)
        {
            return string.Join(" | ", team.Sections.ToArray().Select(s => $"{s.Title}: {string.Join(", ", s.Items.Select(i => i.Title))}"));
        }

        /// <summary>
        /// Writes a zero-filled file of the given size to the temp folder; the name depends on the
        /// size, so a repeated size overwrites the earlier file.
        /// </summary>
        private static string PhotoFile(int size)
        {
            var path = Path.Combine(Path.GetTempPath(), $"lucy-photo-{size}.jpg");
            File.WriteAllBytes(path, new byte[size]);
            return path;
        }

        private static LocalizationData Texts(AppDriver app)
        {
            return app.Host.IoC.Resolve<ILocalizationService>().Localized;
        }

        /// <summary>
        /// Reads a string property by name through reflection; null when the property is missing or
        /// not a string.
        /// </summary>
        private static string Text(object section, string key)
        {
            return section.GetType().GetProperty(key)?.GetValue(section) as string;
        }
    }
}
