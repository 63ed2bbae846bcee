/*
 * Declares text slots as public string auto-properties grouped into classes nested inside one
 * static container, with no methods, constructors or validation anywhere, so each property stays
 * null until a caller assigns it. A few base classes (HeaderLocalization, HelpDetail, BaseSignIn,
 * BaseNewPassword, HardwareSetupBase, MilestoneBase) hold keys shared by related classes, so
 * anything added to a base appears on every class derived from it. Many classes repeat one
 * property name across a family of code suffixes instead of using a collection, and the suffix set
 * differs from family to family. Apart from inheritance the classes are independent: every
 * property is a string, so none refers to another class as a property type.
 */
namespace Lucy.Core.Common.Services.Localization
{
    /// <summary>
    /// Being static, Localization is never instantiated and only acts as a container. Every nested
    /// type is reached as Localization.TypeName, or through a using static directive. The nested
    /// classes themselves are ordinary instance classes with an implicit public parameterless
    /// constructor, so callers create them with new and then fill the properties.
    /// </summary>
    public static class Localization
    {
        /// <summary>
        /// A public static field that is neither const nor readonly, so any code can reassign it at
        /// run time and every reader in the process sees the new value. Its initial text is the
        /// same dotted name as the enclosing namespace. Nothing declared inside Localization reads
        /// it.
        /// </summary>
        public static string LocalizationPath = "Lucy.Core.Common.Services.Localization";

        /// <summary>
        /// The smallest shared base, holding only Header. Code typed against HeaderLocalization can
        /// read Header from any derived class. A class that declares its own Header without
        /// deriving from this one, such as SignIn, is not a HeaderLocalization, so an is or as
        /// check against this type fails for it even though the property exists.
        /// </summary>
        public class HeaderLocalization
        {
            public string Header { get; set; }
        }

        /// <summary>
        /// Adds Title on top of the inherited Header. Among the types inside Localization, only
        /// HowToUse and SetupChangeIndicator derive from it. Classes such as NewAccount, About or
        /// InstructionsForUse also have a Header and a Title, but they declare Title themselves, so
        /// they cannot be passed where a HelpDetail is expected.
        /// </summary>
        public class HelpDetail : HeaderLocalization
        {
            public string Title { get; set; }
        }

        /// <summary>
        /// Four strings with no base class, so there is no Header here. SignIn shares its name with
        /// a sibling nested class. Inside Welcome's body the simple name SignIn therefore means
        /// this string property, and the class would have to be written as Localization.SignIn.
        /// </summary>
        public class Welcome
        {
            public string WelcomeTo { get; set; }
            public string FamilyCare { get; set; }
            public string SignIn { get; set; }
            public string CreateAccount { get; set; }
        }

        /// <summary>
        /// Home, Notebook, Menu and TrackChange each share a name with a sibling nested class.
        /// Within Main's body those simple names resolve to the string properties, so code added
        /// here that needs the types must qualify them, for example Localization.Home.
        /// </summary>
        public class Main
        {
            public string Home { get; set; }
            public string History { get; set; }
            public string Notebook { get; set; }
            public string Menu { get; set; }
            public string AddToDo { get; set; }
            public string AddNote { get; set; }
            public string TrackChange { get; set; }
        }

        /// <summary>
        /// Shared base for SignIn and ReEnterPassword, holding six strings. It does not derive from
        /// HeaderLocalization, so neither subclass gets Header through the hierarchy. SignIn
        /// declares its own Header and ReEnterPassword has none.
        /// </summary>
        public class BaseSignIn
        {
            public string Title { get; set; }
            public string SignInAction { get; set; }
            public string Email { get; set; }
            public string Password { get; set; }
            public string SignInFailedError { get; set; }
            public string SignInFailedDialog { get; set; }
        }

        /// <summary>
        /// Header is declared directly here rather than inherited, so a SignIn instance exposes
        /// Header but is not a HeaderLocalization. If BaseSignIn were changed to derive from
        /// HeaderLocalization, this Header would hide the inherited one and the compiler would
        /// warn, unless this declaration were removed at the same time. The CreateAccount string
        /// here is separate from Welcome.CreateAccount, and the two must be set independently.
        /// </summary>
        public class SignIn : BaseSignIn
        {
            public string Header { get; set; }
            public string ForgotPassword { get; set; }
            public string CreateAccount { get; set; }
        }

        /// <summary>
        /// Gets the six BaseSignIn strings and adds two more. No type in its chain declares Header,
        /// so a Header value for this screen cannot be read from this type. SignOut here is
        /// separate from the SignOut string on MyAccount.
        /// </summary>
        public class ReEnterPassword : BaseSignIn
        {
            public string SignOut { get; set; }
            public string ReEnterPasswordFailedDescription { get; set; }
        }

        /// <summary>
        /// Derives from HeaderLocalization and declares its own Title instead of going through
        /// HelpDetail. PrivacyPolicy is a string property named like the nested PrivacyPolicy
        /// class, so inside NewAccount the simple name means the property. ConsentEU and ConsentNA
        /// split consent text by only two suffixes, far fewer than the per-code Description sets on
        /// TermsAndConditions.
        /// </summary>
        public class NewAccount : HeaderLocalization
        {
            public string Title { get; set; }
            public string Name { get; set; }
            public string Email { get; set; }
            public string Continue { get; set; }
            public string ConsentEU { get; set; }
            public string ConsentNA { get; set; }
            public string ConsentTermsOfUseButton { get; set; }
            public string PrivacyPolicy { get; set; }
            public string EmailDialogTitle { get; set; }
            public string EmailDialogSubtitle { get; set; }
        }

        /// <summary>
        /// Uses one Description property per suffix rather than a dictionary, so adding a suffix
        /// means declaring a new property here and another in PrivacyPolicy, which has the
        /// identical list. CA, CH and BE appear unsplit here, while the email, link and content
        /// families elsewhere split them into CAEN/CAFR, CHDE/CHFR/CHIT and BEFR/BENL. A single
        /// suffix value therefore cannot address both styles without translation.
        /// </summary>
        public class TermsAndConditions
        {
            public string Title { get; set; }
            /// <summary>
            /// NA and EU sit beside the shorter codes in the same list. These two suffixes appear
            /// only in this class, PrivacyPolicy and the Consent pair on NewAccount, and in none of
            /// the email, URL or link families.
            /// </summary>
            public string DescriptionNA { get; set; }
            public string DescriptionEU { get; set; }
            public string DescriptionPL { get; set; }
            public string DescriptionPT { get; set; }
            public string DescriptionES { get; set; }
            public string DescriptionNL { get; set; }
            public string DescriptionAT { get; set; }
            public string DescriptionFR { get; set; }
            public string DescriptionDE { get; set; }
            public string DescriptionSE { get; set; }
            public string DescriptionDK { get; set; }
            public string DescriptionNO { get; set; }
            public string DescriptionCA { get; set; }
            public string DescriptionCH { get; set; }
            public string DescriptionIT { get; set; }
            public string DescriptionBE { get; set; }
            /// <summary>
            /// SI occurs only in this class and in PrivacyPolicy. Code that picks a property in
            /// other families by the same suffix will find no SI member there, for example no
            /// EmailSI on Help and no UrlSI on InstructionsForUse.
            /// </summary>
            public string DescriptionSI { get; set; }
            public string DescriptionSK { get; set; }
            public string DescriptionCZ { get; set; }
        }

        /// <summary>
        /// Has the same suffix list, in the same order, as TermsAndConditions. Code that maps one
        /// suffix onto both classes depends on the two lists staying aligned: a suffix added to
        /// only one of them would have no value to read in the other.
        /// </summary>
        public class PrivacyPolicy
        {
            public string Title { get; set; }
            public string DescriptionNA { get; set; }
            public string DescriptionEU { get; set; }
            public string DescriptionPL { get; set; }
            public string DescriptionPT { get; set; }
            public string DescriptionES { get; set; }
            public string DescriptionNL { get; set; }
            public string DescriptionAT { get; set; }
            public string DescriptionFR { get; set; }
            public string DescriptionDE { get; set; }
            public string DescriptionSE { get; set; }
            public string DescriptionDK { get; set; }
            public string DescriptionNO { get; set; }
            public string DescriptionCA { get; set; }
            public string DescriptionCH { get; set; }
            public string DescriptionIT { get; set; }
            public string DescriptionBE { get; set; }
            public string DescriptionSI { get; set; }
            public string DescriptionSK { get; set; }
            public string DescriptionCZ { get; set; }
        }

        /// <summary>
        /// Shared dialog text with no base type and no Header. It mixes generic button labels (OK,
        /// Yes, No, TryAgain, Agree, Undo) with many title and description strings. Each of these
        /// is an independent property, so nothing in the type keeps a title and its matching
        /// description set together.
        /// </summary>
        public class Dialogs
        {
            public string NetworkProblemsTitle { get; set; }
            public string NetworkProblemsDescription { get; set; }
            public string OK { get; set; }
            public string GeneralErrorTitle { get; set; }
            public string TryAgain { get; set; }
            public string SomethingWrong { get; set; }
            public string Yes { get; set; }
            public string No { get; set; }
            public string CancelPendingItemsTitle { get; set; }
            public string CancelPendingItemsDescription { get; set; }
            public string NoInternetConnection { get; set; }
            public string ActionFailed { get; set; }
            public string WorkOffline { get; set; }
            public string SessionExpired { get; set; }
            public string Agree { get; set; }
            public string Undo { get; set; }
            public string ForbiddenDescription { get; set; }
            /// <summary>
            /// The required-update group is a title, a description and one button. The
            /// optional-update group below adds a primary button and two secondary button strings,
            /// one of them ending in Dismiss, so the two groups have different shapes.
            /// </summary>
            public string UpdateRequiredTitle { get; set; }
            public string UpdateRequiredDescription { get; set; }
            public string UpdateRequiredButtonTitle { get; set; }
            public string UpdateOptionalTitle { get; set; }
            public string UpdateOptionalDescription { get; set; }
            public string UpdateOptionalPrimaryButtonTitle { get; set; }
            public string UpdateOptionalSecondaryButtonTitle { get; set; }
            public string UpdateOptionalSecondaryButtonDismissTitle { get; set; }
            public string Search { get; set; }
            /// <summary>
            /// The email and invite limit messages each come as a title and description pair. Any
            /// count or limit they refer to is not stored here; only the text is held.
            /// </summary>
            public string EmailLimitTitle { get; set; }
            public string EmailLimitDescription { get; set; }
            public string InviteLimitTitle { get; set; }
            public string InviteLimitDescription { get; set; }
        }

        /// <summary>
        /// Holds the message text only. No type here checks lengths, digits, formats or matching
        /// passwords, and no limits are stored. The names point at rules enforced elsewhere, and
        /// changing a rule does not update these strings.
        /// </summary>
        public class ValidationErrors
        {
            public string EmptyEmail { get; set; }
            public string EmptyPassword { get; set; }
            public string IncorrectEmailFormat { get; set; }
            public string InvalidEmail { get; set; }
            public string InvalidPassword { get; set; }
            public string EmptyName { get; set; }
            public string PasswordsDontMatch { get; set; }
            public string EmptyVerificationCode { get; set; }
            /// <summary>
            /// FamilyNameLength, VerificationCodeLength and TransmitterCodeLength hold no numbers.
            /// Whatever length a message mentions is part of its assigned text and can drift from
            /// the length actually checked.
            /// </summary>
            public string FamilyNameLength { get; set; }
            public string EmptyFamilyName { get; set; }
            public string IncorrectPhoneNumberFormat { get; set; }
            public string OnlyDigits { get; set; }
            public string VerificationCodeLength { get; set; }
            public string EmptyTransmitterCode { get; set; }
            public string InvalidTransmitterCode { get; set; }
            public string TransmitterCodeLength { get; set; }
        }

        /// <summary>
        /// Derives from HeaderLocalization. Troubleshoot, LearnMore, SetupChangeIndicator,
        /// InstructionsForUse, About and EmailSupport are string properties named like sibling
        /// nested classes, so inside Help those names mean the strings. Section1 to Section3 are
        /// three separate properties, not a collection.
        /// </summary>
        public class Help : HeaderLocalization
        {
            public string FAQ { get; set; }
            public string Section1 { get; set; }
            public string HowToUseApp { get; set; }
            public string Troubleshoot { get; set; }
            public string Section2 { get; set; }
            public string LearnMore { get; set; }
            public string SetupChangeIndicator { get; set; }
            public string InstructionsForUse { get; set; }
            public string Section3 { get; set; }
            public string About { get; set; }
            public string LeaveFeedback { get; set; }
            public string EmailSupport { get; set; }
            public string CallSupport { get; set; }
            /// <summary>
            /// The email family uses 22 suffixes in the split style (CHDE, CHFR, CHIT, CAEN, CAFR,
            /// BEFR, BENL alongside single codes). The PhoneNumber family below uses 18 suffixes
            /// with single CH, CA and BE. A lookup by one suffix must translate between the two
            /// styles: CHFR finds EmailCHFR but only PhoneNumberCH.
            /// </summary>
            public string EmailGB { get; set; }
            public string EmailUS { get; set; }
            public string EmailES { get; set; }
            public string EmailPL { get; set; }
            public string EmailPT { get; set; }
            public string EmailDK { get; set; }
            public string EmailDE { get; set; }
            public string EmailAT { get; set; }
            public string EmailCHDE { get; set; }
            public string EmailCHFR { get; set; }
            public string EmailCHIT { get; set; }
            public string EmailCAEN { get; set; }
            public string EmailCAFR { get; set; }
            public string EmailFR { get; set; }
            public string EmailIT { get; set; }
            public string EmailNL { get; set; }
            public string EmailBEFR { get; set; }
            public string EmailBENL { get; set; }
            public string EmailNO { get; set; }
            public string EmailSE { get; set; }
            public string EmailSK { get; set; }
            public string EmailCZ { get; set; }
            /// <summary>
            /// The email family also has a suffix-free member, placed after the suffixed ones. The
            /// PhoneNumber family has no suffix-free counterpart, so the two families do not line
            /// up one to one.
            /// </summary>
            public string Email { get; set; }
            /// <summary>
            /// The phone suffixes are listed in a different order from the email ones (PL first
            /// here, GB first above). Order has no effect on access by name, but it makes comparing
            /// the two lists by eye unreliable.
            /// </summary>
            public string PhoneNumberPL { get; set; }
            public string PhoneNumberGB { get; set; }
            public string PhoneNumberUS { get; set; }
            public string PhoneNumberES { get; set; }
            public string PhoneNumberPT { get; set; }
            public string PhoneNumberDK { get; set; }
            public string PhoneNumberDE { get; set; }
            public string PhoneNumberAT { get; set; }
            public string PhoneNumberCH { get; set; }
            public string PhoneNumberCA { get; set; }
            public string PhoneNumberFR { get; set; }
            public string PhoneNumberIT { get; set; }
            public string PhoneNumberNL { get; set; }
            public string PhoneNumberBE { get; set; }
            public string PhoneNumberNO { get; set; }
            public string PhoneNumberSE { get; set; }
            public string PhoneNumberSK { get; set; }
            public string PhoneNumberCZ { get; set; }
        }

        /// <summary>
        /// Gets Header and Title through HelpDetail and adds two strings named like the Onboarding
        /// and Quickguide classes. Within HowToUse those simple names refer to these properties,
        /// not to the types.
        /// </summary>
        public class HowToUse : HelpDetail
        {
            public string Onboarding { get; set; }
            public string Quickguide { get; set; }
        }

        /// <summary>
        /// Also derives from HelpDetail. The setup steps are separate named properties rather than
        /// a list, so adding or reordering a step means adding or renaming a property. Any code
        /// that shows the steps in sequence has to name each one itself.
        /// </summary>
        public class SetupChangeIndicator : HelpDetail
        {
            public string FullInstruction { get; set; }
            public string SetupGateway { get; set; }
            public string AssembleChangeIndicator { get; set; }
            public string AttachChangeIndicator { get; set; }
            public string UseOfChangeIndicator { get; set; }
            public string UseOfChangeIndicatorDescription { get; set; }
            public string CleaningChangeIndicator { get; set; }
            public string StripReplacement { get; set; }
            public string BatteryReplacement { get; set; }
        }

        /// <summary>
        /// Derives from HeaderLocalization and declares Title itself rather than through
        /// HelpDetail. It holds a suffix-free Url plus a suffixed Url family with the same 22
        /// split-style suffixes as the email family on Help. Updated, DownloadPdf and SendToEmail
        /// are labels only.
        /// </summary>
        public class InstructionsForUse : HeaderLocalization
        {
            public string Title { get; set; }
            public string Description { get; set; }
            public string Updated { get; set; }
            public string DownloadPdf { get; set; }
            public string SendToEmail { get; set; }
            /// <summary>
            /// Like every other link here, the URLs are plain strings. They are not parsed into a
            /// Uri, so a malformed value only shows up where it is used.
            /// </summary>
            public string Url { get; set; }
            public string UrlGB { get; set; }
            public string UrlUS { get; set; }
            public string UrlES { get; set; }
            public string UrlPL { get; set; }
            public string UrlPT { get; set; }
            public string UrlNL { get; set; }
            public string UrlCAEN { get; set; }
            public string UrlCAFR { get; set; }
            public string UrlAT { get; set; }
            public string UrlCHDE { get; set; }
            public string UrlCHFR { get; set; }
            public string UrlCHIT { get; set; }
            public string UrlFR { get; set; }
            public string UrlDE { get; set; }
            public string UrlIT { get; set; }
            public string UrlBEFR { get; set; }
            public string UrlBENL { get; set; }
            public string UrlSE { get; set; }
            public string UrlDK { get; set; }
            public string UrlNO { get; set; }
            public string UrlSK { get; set; }
            public string UrlCZ { get; set; }
            /// <summary>
            /// The email-sent modal is a title and description pair held next to the URL family on
            /// the same type.
            /// </summary>
            public string EmailSentModalTitle { get; set; }
            public string EmailSentModalDescription { get; set; }
        }

        /// <summary>
        /// No base class and no Header. Add and NoteAdded sit beside Update and EditNote, so
        /// strings for both the add form and the edit form live on one type. TrackChange uses the
        /// same pattern.
        /// </summary>
        public class NewNote
        {
            public string Title { get; set; }
            public string Placeholder { get; set; }
            public string Add { get; set; }
            public string NoteAdded { get; set; }
            /// <summary>
            /// The cancel snackbar text is separate from NoteDeletedSnackbar on Notebook, so each
            /// must be set on its own class.
            /// </summary>
            public string NoteCanceledSnackbar { get; set; }
            public string Update { get; set; }
            public string EditNote { get; set; }
        }

        /// <summary>
        /// The event labels are individual properties. Insights repeats similar labels with a
        /// Change prefix and keeps its own ChangedAbsorbentProduct, so the two classes hold
        /// separate copies that must be edited separately.
        /// </summary>
        public class TrackChange
        {
            public string Title { get; set; }
            public string Timestamp { get; set; }
            public string Events { get; set; }
            public string RedSkin { get; set; }
            public string FaecalEpisode { get; set; }
            public string ToiletVisit { get; set; }
            public string ChangedAbsorbentProduct { get; set; }
            public string Leakage { get; set; }
            /// <summary>
            /// Comment and CommentPlaceholder are plain strings. The type stores no limit on how
            /// long a comment may be.
            /// </summary>
            public string Comment { get; set; }
            public string CommentPlaceholder { get; set; }
            public string Add { get; set; }
            public string ChangeTracked { get; set; }
            public string TrackChangeCanceledSnackbar { get; set; }
            public string Update { get; set; }
            public string EditChange { get; set; }
        }

        /// <summary>
        /// Menu entries come as Title and Subtitle pairs plus three numbered section strings.
        /// Nothing ties a pair together, so a new entry means declaring both properties by hand.
        /// The class has no member named Menu, since C# forbids a member sharing its enclosing
        /// type's name.
        /// </summary>
        public class Menu : HeaderLocalization
        {
            public string Section1 { get; set; }
            public string Section2 { get; set; }
            public string Section3 { get; set; }
            public string MyAccountTitle { get; set; }
            public string MyAccountSubtitle { get; set; }
            public string NotificationsTitle { get; set; }
            public string NotificationsSubtitle { get; set; }
            public string LovedOneTitle { get; set; }
            public string LovedOneSubtitle { get; set; }
            public string HardwareTitle { get; set; }
            public string HardwareSubtitle { get; set; }
            public string ProductsTitle { get; set; }
            public string ProductsSubtitle { get; set; }
            public string HelpTitle { get; set; }
            public string HelpSubtitle { get; set; }
            public string PharmacyLocatorTitle { get; set; }
            public string PharmacyLocatorSubtitle { get; set; }
        }

        /// <summary>
        /// Gets Header from HeaderLocalization. ProfileInformation, ChangePassword, PrivacyPolicy
        /// and DeleteAccount are string properties named like nested classes, so inside MyAccount
        /// those names mean the strings. The sign-out dialog is a title and description pair.
        /// </summary>
        public class MyAccount : HeaderLocalization
        {
            public string Options { get; set; }
            public string ProfileInformation { get; set; }
            public string ChangePassword { get; set; }
            public string Terms { get; set; }
            public string PrivacyPolicy { get; set; }
            public string SignOut { get; set; }
            public string DeleteAccount { get; set; }
            public string SignOutDialogTitle { get; set; }
            public string SignOutDialogDescription { get; set; }
        }

        /// <summary>
        /// Seven field and action labels on top of Header. Edit and Save are separate strings here
        /// and also on LovedOne, and the two sets are not shared.
        /// </summary>
        public class ProfileInformation : HeaderLocalization
        {
            public string Name { get; set; }
            public string PhoneNumber { get; set; }
            public string Location { get; set; }
            public string AccountType { get; set; }
            public string Email { get; set; }
            public string Edit { get; set; }
            public string Save { get; set; }
        }

        /// <summary>
        /// Derives from BaseNewPassword, which is declared further down; C# resolves nested type
        /// names regardless of declaration order. Through that chain it gets Header, Title,
        /// Description, Continue, Password, ConfirmPassword and the three rule strings, and it adds
        /// the current-password strings here.
        /// </summary>
        public class ChangePassword : BaseNewPassword
        {
            public string CurrentPassword { get; set; }
            public string ConfirmationDialogTitle { get; set; }
            public string ConfirmationDialogDescription { get; set; }
            /// <summary>
            /// The current-password failure is split into an inline error string and a dialog
            /// string. This mirrors SignInFailedError and SignInFailedDialog on BaseSignIn, but the
            /// two pairs are not shared by type.
            /// </summary>
            public string CurrentPasswordFailedError { get; set; }
            public string CurrentPasswordFailedDialog { get; set; }
        }

        /// <summary>
        /// Derives from HeaderLocalization and declares Title itself, not through HelpDetail. Note
        /// that About is also the name of string properties on Help and LovedOne.
        /// </summary>
        public class About : HeaderLocalization
        {
            public string Title { get; set; }
            public string Description { get; set; }
            public string CurrentVersion { get; set; }
            public string CompanyInfo { get; set; }
            public string Address { get; set; }
            public string Warnings { get; set; }
            /// <summary>
            /// SendLogs is a button label followed by its confirmation dialog pair. The type holds
            /// no logging behaviour.
            /// </summary>
            public string SendLogs { get; set; }
            public string LogsSentDialogTitle { get; set; }
            public string LogsSentDialogDescription { get; set; }
        }

        /// <summary>
        /// Connect and Create each have a dialog pair and an info-dialog pair, making four title
        /// and description pairs stored as eight independent properties. Owner, CurrentUser,
        /// ActiveUsers and PendingInvitations are label strings only.
        /// </summary>
        public class Family : HeaderLocalization
        {
            public string Title { get; set; }
            public string FirstDescriptionParagraph { get; set; }
            public string SecondDescriptionParagraph { get; set; }
            public string InviteMembersButton { get; set; }
            public string CreateButton { get; set; }
            public string ConnectButton { get; set; }
            public string ConnectDialogTitle { get; set; }
            public string ConnectDialogDescription { get; set; }
            public string CreateDialogTitle { get; set; }
            public string CreateDialogDescription { get; set; }
            public string Continue { get; set; }
            public string ConnectInfoDialogTitle { get; set; }
            public string ConnectInfoDialogDescription { get; set; }
            public string CreateInfoDialogTitle { get; set; }
            public string CreateInfoDialogDescription { get; set; }
            public string Owner { get; set; }
            public string CurrentUser { get; set; }
            public string ActiveUsers { get; set; }
            public string PendingInvitations { get; set; }
        }

        /// <summary>
        /// Three actions (Remove, LeaveCareTeam, TransferOwnership) each get a dialog title,
        /// description and button triple. TransferOwnership is also a string here, named like the
        /// nested class, so inside FamilyMember the simple name means the property. TeamOwner and
        /// TeamMember are separate labels.
        /// </summary>
        public class FamilyMember : HeaderLocalization
        {
            public string Remove { get; set; }
            public string RemoveDialogTitle { get; set; }
            public string RemoveDialogDescription { get; set; }
            public string RemoveDialogButton { get; set; }
            public string AccountType { get; set; }
            public string Email { get; set; }
            public string PhoneNumber { get; set; }
            public string TransferOwnership { get; set; }
            public string LeaveCareTeam { get; set; }
            public string LeaveCareTeamDialogTitle { get; set; }
            public string LeaveCareTeamDialogDescription { get; set; }
            public string LeaveCareTeamDialogButton { get; set; }
            public string TransferOwnershipDialogTitle { get; set; }
            public string TransferOwnershipDialogDescription { get; set; }
            public string TransferOwnershipDialogButton { get; set; }
            public string TeamOwner { get; set; }
            public string TeamMember { get; set; }
        }

        /// <summary>
        /// Primary and secondary button labels sit next to a discard dialog triple of title,
        /// description and button.
        /// </summary>
        public class LeaveTeam : HeaderLocalization
        {
            public string Title { get; set; }
            public string Description { get; set; }
            public string PrimaryButton { get; set; }
            public string SecondaryButton { get; set; }
            public string DiscardDialogTitle { get; set; }
            public string DiscardDialogDescription { get; set; }
            public string DiscardDialogButton { get; set; }
        }

        /// <summary>
        /// NoMembers sits beside the transfer dialog triple. The type itself does not say when that
        /// text is used.
        /// </summary>
        public class TransferOwnership : HeaderLocalization
        {
            public string Title { get; set; }
            public string Description { get; set; }
            public string NoMembers { get; set; }
            public string PrimaryButton { get; set; }
            public string TransferDialogTitle { get; set; }
            public string TransferDialogDescription { get; set; }
            public string TransferDialogButton { get; set; }
        }

        public class Reminders : HeaderLocalization
        {
            public string Description { get; set; }
            public string GeneralSection { get; set; }
            public string NewToDo { get; set; }
            public string NewNote { get; set; }
            public string ChangeIndicatorSection { get; set; }
            public string SomeUrine { get; set; }
            public string Wet { get; set; }
            public string Reminder { get; set; }
            public string Errors { get; set; }
            public string SomeUrineOverdue { get; set; }
            public string RemindersSectionTitle { get; set; }
            public string RemindersSectionDescription { get; set; }
            public string ToDo { get; set; }
            public string UntrackedChange { get; set; }
            public string CareTeam { get; set; }
            public string MonthlyReport { get; set; }
            public string Webshop { get; set; }
            public string Survey { get; set; }
            public string TenaNews { get; set; }
            public string NotificationsOffTitle { get; set; }
            public string NotificationsOffDescription { get; set; }
            public string NotificationsOffDismiss { get; set; }
            public string NotificationsOffSettings { get; set; }
        }

        /// <summary>
        /// The day names Mon to Sun are seven separate properties, not an array. Code that needs a
        /// label by day index must map each day to its property itself. The monthly report dialog
        /// group has a title, a description and send and cancel labels.
        /// </summary>
        public class Insights : HeaderLocalization
        {
            public string Today { get; set; }
            public string TotalChanges { get; set; }
            public string TotalFeces { get; set; }
            public string TotalLeakage { get; set; }
            public string TotalRedSkin { get; set; }
            public string RefreshButtonText { get; set; }
            public string TotalToiletVisits { get; set; }
            public string NoTrackedEvents { get; set; }
            public string TrackedEvents { get; set; }
            public string ChangeRedSkin { get; set; }
            public string ChangeFaecalEpisode { get; set; }
            public string ChangeLeakage { get; set; }
            public string ChangeToiletVisit { get; set; }
            public string ChangedAbsorbentProduct { get; set; }
            public string ChangeDeleteButton { get; set; }
            public string ChangeEditButton { get; set; }
            public string ChangeTrackButton { get; set; }
            public string ChangeDeletedSnackbar { get; set; }
            public string TransmitterTrackedChange { get; set; }
            public string You { get; set; }
            public string Mon { get; set; }
            public string Tue { get; set; }
            public string Wed { get; set; }
            public string Thu { get; set; }
            public string Fri { get; set; }
            public string Sat { get; set; }
            public string Sun { get; set; }
            public string MonthlyReport { get; set; }
            public string MonthlyReportDialogTitle { get; set; }
            public string MonthlyReportDialogDescription { get; set; }
            public string MonthlyReportDialogSend { get; set; }
            public string MonthlyReportDialogCancel { get; set; }
        }

        public class Notebook : HeaderLocalization
        {
            public string SeeMore { get; set; }
            public string SeeLess { get; set; }
            public string Placeholder { get; set; }
            public string NoteEditButton { get; set; }
            public string NoteDeleteButton { get; set; }
            public string NoteDeletedSnackbar { get; set; }
            public string You { get; set; }
            public string RefreshButtonText { get; set; }
            public string Add { get; set; }
            public string Today { get; set; }
        }

        public class Home
        {
            public string RefreshButtonText { get; set; }
            public string CategoryTitleToDo { get; set; }
            public string CategorySubtitleToDo { get; set; }
            public string CategoryTitleCareTeam { get; set; }
            public string CategorySubtitleCareTeam { get; set; }
            public string CategoryTitleCareAdvice { get; set; }
            public string CategorySubtitleCareAdvice { get; set; }
        }

        /// <summary>
        /// No Header. Each status (Dry, SomeUrine, Wet, NoData, PoorData, SetupPaused,
        /// ActivationError) is its own property, and only some of them have a modal description.
        /// NoData and PoorData keep their modal text in NoDataModalDescription and
        /// PoorDataModalDescription at the end. SomeUrine has a second, overdue modal description.
        /// </summary>
        public class ChangeIndicator
        {
            public string ChangeIndicatorStatus { get; set; }
            public string NoInternetConnection { get; set; }
            public string StatusSince { get; set; }
            public string StatusDry { get; set; }
            public string StatusDryModalDescription { get; set; }
            public string StatusSomeUrine { get; set; }
            public string StatusSomeUrineModalDescription { get; set; }
            public string StatusSomeUrineOverdueModalDescription { get; set; }
            public string StatusWet { get; set; }
            public string StatusWetModalDescription { get; set; }
            public string StatusNoData { get; set; }
            public string StatusPoorData { get; set; }
            public string StatusSetupPaused { get; set; }
            public string StatusActivationError { get; set; }
            public string ContinueSetup { get; set; }
            public string Troubleshoot { get; set; }
            /// <summary>
            /// BatteryLow is a status label followed by its modal title, description and button.
            /// </summary>
            public string BatteryLow { get; set; }
            public string BatteryLowModalTitle { get; set; }
            public string BatteryLowModalDescription { get; set; }
            public string BatteryLowModalButtonTitle { get; set; }
            public string NoDataModalDescription { get; set; }
            public string PoorDataModalDescription { get; set; }
        }

        /// <summary>
        /// Derives from HeaderLocalization. About here is a string named like the nested About
        /// class. The file-size dialog is a title, description and OK triple. Save, Edit and
        /// SaveChanges are three distinct labels.
        /// </summary>
        public class LovedOne : HeaderLocalization
        {
            public string DefaultLovedOne { get; set; }
            public string CaringFor { get; set; }
            public string Setup { get; set; }
            public string Subtitle { get; set; }
            public string GetStarted { get; set; }
            public string AddPhoto { get; set; }
            public string Name { get; set; }
            public string About { get; set; }
            public string ChangePhoto { get; set; }
            public string RemovePhoto { get; set; }
            public string FileSizeDialogTitle { get; set; }
            public string FileSizeDialogDescription { get; set; }
            public string FileSizeDialogOk { get; set; }
            public string Save { get; set; }
            public string Edit { get; set; }
            public string SaveChanges { get; set; }
        }

        /// <summary>
        /// No base class. The first 17 properties, NotificationChannel plus eight title and body
        /// pairs, have public setters like the rest of Localization. The care-team pairs below
        /// differ in setter access.
        /// </summary>
        public class Notifications
        {
            public string NotificationChannel { get; set; }
            public string NewNoteTitle { get; set; }
            public string NewNoteBody { get; set; }
            public string NewToDoTitle { get; set; }
            public string NewToDoBody { get; set; }
            public string LightlyWetDiaperTitle { get; set; }
            public string LightlyWetDiaperBody { get; set; }
            public string WetDiaperTitle { get; set; }
            public string WetDiaperBody { get; set; }
            public string ConsiderChangingDiaperTitle { get; set; }
            public string ConsiderChangingDiaperBody { get; set; }
            public string HardwareConnectionErrorTitle { get; set; }
            public string HardwareConnectionErrorBody { get; set; }
            public string StripDetachedFromTransmitterTitle { get; set; }
            public string StripDetachedFromTransmitterBody { get; set; }
            public string SomeUrineOverdueTitle { get; set; }
            public string SomeUrineOverdueBody { get; set; }
            /// <summary>
            /// From here to the end of the class the setters are internal. Code in the same
            /// assembly can assign these eight care-team pairs, but code in any other assembly can
            /// only read them. This sets them apart from every other property declared in
            /// Localization.
            /// </summary>
            public string CareTeamYouWereRemovedTitle { get; internal set; }
            public string CareTeamYouWereRemovedBody { get; internal set; }
            public string CareTeamMemberRemovedTitle { get; internal set; }
            public string CareTeamMemberRemovedBody { get; internal set; }
            public string CareTeamDismissedTitle { get; internal set; }
            public string CareTeamDismissedBody { get; internal set; }
            public string CareTeamYouAreOwnerTitle { get; internal set; }
            public string CareTeamYouAreOwnerBody { get; internal set; }
            public string CareTeamOwnerChangedTitle { get; internal set; }
            public string CareTeamOwnerChangedBody { get; internal set; }
            public string CareTeamMemberJoinedTitle { get; internal set; }
            public string CareTeamMemberJoinedBody { get; internal set; }
            public string CareTeamMemberLeftTitle { get; internal set; }
            public string CareTeamMemberLeftBody { get; internal set; }
            public string CareTeamInviteSentTitle { get; internal set; }
            public string CareTeamInviteSentBody { get; internal set; }
        }

        /// <summary>
        /// Title plus 25 numbered Title and Body pairs. The numbering exists only in the property
        /// names, so code walking the pairs must name each one or build the names as strings.
        /// Adding a 26th pair means declaring two new properties.
        /// </summary>
        public class QuestionsAnswers : HeaderLocalization
        {
            public string Title { get; set; }
            public string Title1 { get; set; }
            public string Body1 { get; set; }
            public string Title2 { get; set; }
            public string Body2 { get; set; }
            public string Title3 { get; set; }
            public string Body3 { get; set; }
            public string Title4 { get; set; }
            public string Body4 { get; set; }
            public string Title5 { get; set; }
            public string Body5 { get; set; }
            public string Title6 { get; set; }
            public string Body6 { get; set; }
            public string Title7 { get; set; }
            public string Body7 { get; set; }
            public string Title8 { get; set; }
            public string Body8 { get; set; }
            public string Title9 { get; set; }
            public string Body9 { get; set; }
            public string Title10 { get; set; }
            public string Body10 { get; set; }
            public string Title11 { get; set; }
            public string Body11 { get; set; }
            public string Title12 { get; set; }
            public string Body12 { get; set; }
            public string Title13 { get; set; }
            public string Body13 { get; set; }
            public string Title14 { get; set; }
            public string Body14 { get; set; }
            public string Title15 { get; set; }
            public string Body15 { get; set; }
            public string Title16 { get; set; }
            public string Body16 { get; set; }
            public string Title17 { get; set; }
            public string Body17 { get; set; }
            public string Title18 { get; set; }
            public string Body18 { get; set; }
            public string Title19 { get; set; }
            public string Body19 { get; set; }
            public string Title20 { get; set; }
            public string Body20 { get; set; }
            public string Title21 { get; set; }
            public string Body21 { get; set; }
            public string Title22 { get; set; }
            public string Body22 { get; set; }
            public string Title23 { get; set; }
            public string Body23 { get; set; }
            public string Title24 { get; set; }
            public string Body24 { get; set; }
            public string Title25 { get; set; }
            public string Body25 { get; set; }
        }

        /// <summary>
        /// Seven Section strings (ConnectionError, StatusIndications, Cleaning, ClinicalReactions,
        /// Faeces, Transmitter, Gateway), each followed by Title and Body pairs. The grouping
        /// exists only in declaration order; nothing in the type links a pair to its section.
        /// </summary>
        public class Troubleshoot : HeaderLocalization
        {
            public string Title { get; set; }
            public string ConnectionErrorSection { get; set; }
            public string GatewayTitle { get; set; }
            public string GatewayBody { get; set; }
            public string ChangeIndicatorTitle { get; set; }
            public string ChangeIndicatorBody { get; set; }
            public string SystemRangeTitle { get; set; }
            public string SystemRangeBody { get; set; }
            public string NetworkFailureTitle { get; set; }
            public string NetworkFailureBody { get; set; }
            public string ChangeIndicatorFallsOffTitle { get; set; }
            public string ChangeIndicatorFallsOffBody { get; set; }
            public string StatusIndicationsSection { get; set; }
            public string DontUnderstandTitle { get; set; }
            public string DontUnderstandBody { get; set; }
            public string SystemNotifiesTooLateTitle { get; set; }
            public string SystemNotifiesTooLateBody { get; set; }
            public string SystemNotifiesTooEarlyTitle { get; set; }
            public string SystemNotifiesTooEarlyBody { get; set; }
            public string NoNotificationsTitle { get; set; }
            public string NoNotificationsBody { get; set; }
            public string CleaningSection { get; set; }
            public string HowOftenTitle { get; set; }
            public string HowOftenBody { get; set; }
            public string HowToCleanTitle { get; set; }
            public string HowToCleanBody { get; set; }
            public string ClinicalReactionsSection { get; set; }
            public string SkinTurnedRedTitle { get; set; }
            public string SkinTurnedRedBody { get; set; }
            public string FaecesSection { get; set; }
            public string FilledWithFaecesTitle { get; set; }
            public string FilledWithFaecesBody { get; set; }
            public string TransmitterSection { get; set; }
            public string NoBlinkingTitle { get; set; }
            public string NoBlinkingBody { get; set; }
            public string GatewaySection { get; set; }
            public string NoGatewayBlinkingTitle { get; set; }
            public string NoGatewayBlinkingBody { get; set; }
        }

        /// <summary>
        /// Header plus four strings. Email here is separate from the Email strings on BaseSignIn
        /// and NewAccount.
        /// </summary>
        public class ResetPassword : HeaderLocalization
        {
            public string Email { get; set; }
            public string SendVerificationCode { get; set; }
            public string Title { get; set; }
            public string Subtitle { get; set; }
        }

        /// <summary>
        /// Beyond the basic code entry labels, there are title and description pairs for a newly
        /// sent code and for the password-reset limit. There is also an account-conflict
        /// description with its own button title.
        /// </summary>
        public class VerificationCode : HeaderLocalization
        {
            public string Title { get; set; }
            public string Subtitle { get; set; }
            public string Code { get; set; }
            public string Submit { get; set; }
            public string RequestNewCode { get; set; }
            public string WrongCode { get; set; }
            public string NewCodeRequired { get; set; }
            public string NewCodeSentDialogTitle { get; set; }
            public string NewCodeSentDialogDescription { get; set; }
            public string AccountConflictDialogDescription { get; set; }
            public string AccountConflictButtonTitle { get; set; }
            public string PasswordResetLimitTitle { get; set; }
            public string PasswordResetLimitDescription { get; set; }
        }

        /// <summary>
        /// TransmitterCode and GatewayCode are field labels. The codes themselves are not stored
        /// here. Replace, Disconnect and Connect are action labels, and the disconnect dialog is a
        /// title, description and button triple.
        /// </summary>
        public class HardwareInfo : HeaderLocalization
        {
            public string Description { get; set; }
            public string NotConnectedDescription { get; set; }
            public string TransmitterCode { get; set; }
            public string GatewayCode { get; set; }
            public string Replace { get; set; }
            public string Disconnect { get; set; }
            public string Connect { get; set; }
            public string LearnMore { get; set; }
            public string DisconnectDialogTitle { get; set; }
            public string DisconnectDialogDescription { get; set; }
            public string DisconnectDialogButton { get; set; }
        }

        /// <summary>
        /// Derives from HeaderLocalization. It holds a description, a Delete label and a
        /// confirmation dialog pair.
        /// </summary>
        public class DeleteAccount : HeaderLocalization
        {
            public string Description { get; set; }
            public string Delete { get; set; }
            public string DeleteAccountDialogTitle { get; set; }
            public string DeleteAccountDialogDescription { get; set; }
        }

        /// <summary>
        /// Two strings with no base class. Although BaseNewPassword also has Title and Description,
        /// the two types are unrelated, so neither can stand in for the other.
        /// </summary>
        public class PasswordNeeds
        {
            public string Title { get; set; }
            public string Description { get; set; }
        }

        /// <summary>
        /// Base for ChangePassword and SetNewPassword, so a property added here appears on both.
        /// The rule strings carry no lengths or character classes; any numbers they mention are
        /// part of the assigned text only.
        /// </summary>
        public class BaseNewPassword : HeaderLocalization
        {
            public string Title { get; set; }
            public string Description { get; set; }
            public string Continue { get; set; }
            public string Password { get; set; }
            public string ConfirmPassword { get; set; }
            public string PasswordRules { get; set; }
            public string LengthRequirement { get; set; }
            public string ComplexRequirement { get; set; }
        }

        /// <summary>
        /// The empty body means it exposes exactly the BaseNewPassword members, including Header.
        /// Having a distinct type lets callers tell it apart from ChangePassword by type and fill
        /// each separately.
        /// </summary>
        public class SetNewPassword : BaseNewPassword
        {
        }

        /// <summary>
        /// Title and Subtitle only, with no index and no base class. Nothing here records how many
        /// steps exist or their order.
        /// </summary>
        public class OnboardingStep
        {
            public string Title { get; set; }
            public string Subtitle { get; set; }
        }

        /// <summary>
        /// A single Skip string. It has no type link to OnboardingStep and no Header.
        /// </summary>
        public class Onboarding
        {
            public string Skip { get; set; }
        }

        /// <summary>
        /// Holds separate error descriptions for the SMS and email invite paths, and a
        /// forbidden-operation pair. Sms, Email and EmailTitle are channel labels. DialogTitle and
        /// DialogDescription go with InviteAnother and Done.
        /// </summary>
        public class InviteNewMembers : HeaderLocalization
        {
            public string Title { get; set; }
            public string Description { get; set; }
            public string PhoneNumberTitle { get; set; }
            public string ChooseFromContacts { get; set; }
            public string SendInvite { get; set; }
            public string DialogTitle { get; set; }
            public string DialogDescription { get; set; }
            public string InviteAnother { get; set; }
            public string Done { get; set; }
            public string SmsErrorDialogDescription { get; set; }
            public string EmailErrorDialogDescription { get; set; }
            public string ForbiddenOperationDialogTitle { get; set; }
            public string ForbiddenOperationDialogDescription { get; set; }
            public string EmailTitle { get; set; }
            public string Sms { get; set; }
            public string Email { get; set; }
            public string PickerTitle { get; set; }
        }

        /// <summary>
        /// EmptyInvitationCode and InvitationCodeTooShort are held here rather than on
        /// ValidationErrors. No minimum length is stored, so the text and the actual check can
        /// differ.
        /// </summary>
        public class JoinFamily : HeaderLocalization
        {
            public string Title { get; set; }
            public string Description { get; set; }
            public string InvitationCode { get; set; }
            public string Submit { get; set; }
            public string WrongCodeError { get; set; }
            public string EmptyInvitationCode { get; set; }
            public string InvitationCodeTooShort { get; set; }
        }

        /// <summary>
        /// Base for IndicatorVideo, RegisterTransmitter and TestConnectivity, giving each Header,
        /// Title, Subtitle and ButtonTitle.
        /// </summary>
        public class HardwareSetupBase : HeaderLocalization
        {
            public string Title { get; set; }
            public string Subtitle { get; set; }
            public string ButtonTitle { get; set; }
        }

        /// <summary>
        /// VideoFileName is a plain string like everything else here. Nothing checks that it names
        /// an existing file.
        /// </summary>
        public class IndicatorVideo : HardwareSetupBase
        {
            public string Skip { get; set; }
            public string VideoFileName { get; set; }
        }

        /// <summary>
        /// Derives from MilestoneBase, which is declared later; declaration order does not matter
        /// to C#. SecondaryButtonText is declared here and again, separately, on ProductAdded.
        /// Because it is not on MilestoneBase, code typed against MilestoneBase cannot read it.
        /// </summary>
        public class CodeRegistered : MilestoneBase
        {
            public string SecondaryButtonText { get; set; }
        }

        /// <summary>
        /// The Replace strings are a second title, subtitle and button set next to the inherited
        /// ones. Three dialog groups follow: a Connected pair, a CodeInUse pair and a
        /// GatewayCodeUsed triple with its own button.
        /// </summary>
        public class RegisterTransmitter : HardwareSetupBase
        {
            public string Code { get; set; }
            public string ReplaceTitle { get; set; }
            public string ReplaceSubtitle { get; set; }
            public string ReplaceButtonTitle { get; set; }
            public string ConnectedDialogTitle { get; set; }
            public string ConnectedDialogDescription { get; set; }
            public string CodeInUseDialogTitle { get; set; }
            public string CodeInUseDialogDescription { get; set; }
            public string GatewayCodeUsedDialogTitle { get; set; }
            public string GatewayCodeUsedDialogDescription { get; set; }
            public string GatewayCodeUsedDialogButton { get; set; }
        }

        /// <summary>
        /// The three light states (steady, blinking, none) are separate strings. Two error dialogs
        /// each have a title and description, and the two trailing button labels are not tied to
        /// either dialog by type.
        /// </summary>
        public class TestConnectivity : HardwareSetupBase
        {
            public string ButtonSkip { get; set; }
            public string SteadyLightText { get; set; }
            public string BlinkingLightText { get; set; }
            public string NoLightText { get; set; }
            public string TransmitterErrorDialogTitle { get; set; }
            public string TransmitterErrorDialogDescription { get; set; }
            public string ConnectionFailedDialogTitle { get; set; }
            public string ConnectionFailedDialogDescription { get; set; }
            public string SetupLaterDialogButton { get; set; }
            public string TroubleshootDialogButton { get; set; }
        }

        /// <summary>
        /// Title and TitleText are distinct members. The four Dialog button labels (Edit, Done,
        /// Delete, Restore) are separate from the plain Delete and Done labels higher up. Today,
        /// Overdue, Upcoming and Done are grouping labels held as individual strings.
        /// </summary>
        public class ToDo : HeaderLocalization
        {
            public string Title { get; set; }
            public string TitleText { get; set; }
            public string Comment { get; set; }
            public string DueDate { get; set; }
            public string AddDate { get; set; }
            public string AddTime { get; set; }
            public string Add { get; set; }
            public string AddToDoCanceledSnackbar { get; set; }
            public string ToDoAdded { get; set; }
            public string Save { get; set; }
            public string Delete { get; set; }
            public string ToDoDeleted { get; set; }
            public string ClearDate { get; set; }
            public string Today { get; set; }
            public string Overdue { get; set; }
            public string DialogEditButton { get; set; }
            public string DialogDoneButton { get; set; }
            public string DialogDeleteButton { get; set; }
            public string DialogRestoreButton { get; set; }
            public string SeeMore { get; set; }
            public string You { get; set; }
            public string Upcoming { get; set; }
            public string Done { get; set; }
            public string NoToDos { get; set; }
            public string RefreshButtonText { get; set; }
        }

        /// <summary>
        /// The remove dialog carries both RemoveDialogButton and YesRemoveDialogButton. The
        /// more-info and edit-product dialogs are title and subtitle pairs, and ReplaceDialogButton
        /// is a separate label.
        /// </summary>
        public class Products : HeaderLocalization
        {
            public string Subtitle { get; set; }
            public string FindProduct { get; set; }
            public string RemoveDialogTitle { get; set; }
            public string RemoveDialogSubtitle { get; set; }
            public string RemoveDialogButton { get; set; }
            public string YesRemoveDialogButton { get; set; }
            public string MoreInfoDialogTitle { get; set; }
            public string MoreInfoDialogSubtitle { get; set; }
            public string EditProductDialogTitle { get; set; }
            public string EditProductDialogSubtitle { get; set; }
            public string ReplaceDialogButton { get; set; }
        }

        /// <summary>
        /// Selection field labels, with NorthAmerica and Europe as two market labels. The type does
        /// not link them to the NA/EU suffixes on TermsAndConditions or to any suffix elsewhere.
        /// </summary>
        public class FindProduct : HeaderLocalization
        {
            public string Title { get; set; }
            public string Market { get; set; }
            public string ProductType { get; set; }
            public string ProductName { get; set; }
            public string AbsorptionLevel { get; set; }
            public string Size { get; set; }
            public string Continue { get; set; }
            public string Replace { get; set; }
            public string NorthAmerica { get; set; }
            public string Europe { get; set; }
        }

        /// <summary>
        /// Derives from HeaderLocalization and adds Title, AddProduct and Replace labels.
        /// </summary>
        public class SelectedProduct : HeaderLocalization
        {
            public string Title { get; set; }
            public string AddProduct { get; set; }
            public string Replace { get; set; }
        }

        /// <summary>
        /// No base class and no Header. Short, Medium and Long are three label strings; no length
        /// values are stored. DifferentStripLengthUrl is a single link with no suffix family.
        /// </summary>
        public class IncontinenceProduct
        {
            public string AbsorptionLevel { get; set; }
            public string ProductType { get; set; }
            public string Size { get; set; }
            public string Short { get; set; }
            public string Medium { get; set; }
            public string Long { get; set; }
            public string RequiredLength { get; set; }
            public string VisitTenaWebshop { get; set; }
            public string ExternalPage { get; set; }
            public string DifferentStripLength { get; set; }
            public string DifferentStripLengthUrl { get; set; }
        }

        /// <summary>
        /// Primary and secondary button texts plus a dialog with title, subtitle and button text.
        /// </summary>
        public class AddProduct : HeaderLocalization
        {
            public string Title { get; set; }
            public string Subtitle { get; set; }
            public string PrimaryButtonText { get; set; }
            public string SecondaryButtonText { get; set; }
            public string DialogTitle { get; set; }
            public string DialogSubtitle { get; set; }
            public string DialogButtonText { get; set; }
        }

        /// <summary>
        /// Same shape as CodeRegistered, with its own SecondaryButtonText. The two classes share
        /// only what MilestoneBase declares.
        /// </summary>
        public class ProductAdded : MilestoneBase
        {
            public string SecondaryButtonText { get; set; }
        }

        /// <summary>
        /// Declared after both of its subclasses. It holds Title, Subtitle and PrimaryButtonText.
        /// Moving SecondaryButtonText up here would make it reachable through the base type, but
        /// the subclass declarations would then hide it unless they were removed.
        /// </summary>
        public class MilestoneBase : HeaderLocalization
        {
            public string Title { get; set; }
            public string Subtitle { get; set; }
            public string PrimaryButtonText { get; set; }
        }

        /// <summary>
        /// Derives from HeaderLocalization. LocatorNotAvailable is a message string; nothing here
        /// decides when it applies.
        /// </summary>
        public class PharmacyLocator : HeaderLocalization
        {
            public string Subtitle { get; set; }
            public string Filters { get; set; }
            public string LocatorNotAvailable { get; set; }
        }

        /// <summary>
        /// Country, State and City field labels, with All as a shared choice label and two buttons.
        /// </summary>
        public class PharmacyLocatorFilters : HeaderLocalization
        {
            public string Title { get; set; }
            public string Country { get; set; }
            public string State { get; set; }
            public string City { get; set; }
            public string All { get; set; }
            public string ClearButton { get; set; }
            public string PrimaryButton { get; set; }
        }

        /// <summary>
        /// ExternalApp and ExternalPage are separate labels. IncontinenceProduct also has its own
        /// ExternalPage string.
        /// </summary>
        public class PharmacyDetails : HeaderLocalization
        {
            public string ExternalApp { get; set; }
            public string ExternalPage { get; set; }
            public string ViewLocationRoute { get; set; }
            public string VisitWebsite { get; set; }
        }

        /// <summary>
        /// No base class and no Header. Content has a suffix-free member and a family of 22
        /// split-style suffixes, the same set as the email family on Help, listed here in a
        /// different order.
        /// </summary>
        public class LearnMore
        {
            public string Content { get; set; }
            public string ContentPL { get; set; }
            public string ContentUS { get; set; }
            public string ContentPT { get; set; }
            public string ContentES { get; set; }
            public string ContentGB { get; set; }
            public string ContentNL { get; set; }
            public string ContentAT { get; set; }
            public string ContentFR { get; set; }
            public string ContentDE { get; set; }
            public string ContentIT { get; set; }
            public string ContentSE { get; set; }
            public string ContentDK { get; set; }
            public string ContentNO { get; set; }
            public string ContentCAEN { get; set; }
            public string ContentCAFR { get; set; }
            public string ContentCHDE { get; set; }
            public string ContentCHFR { get; set; }
            public string ContentCHIT { get; set; }
            public string ContentBEFR { get; set; }
            public string ContentBENL { get; set; }
            public string ContentSK { get; set; }
            public string ContentCZ { get; set; }
        }

        /// <summary>
        /// Issue and comment labels for a support form, plus a confirmation dialog with title,
        /// description and button text.
        /// </summary>
        public class EmailSupport : HeaderLocalization
        {
            public string Title { get; set; }
            public string IssueTitle { get; set; }
            public string CommentTitle { get; set; }
            public string CommentPlaceholder { get; set; }
            public string ButtonText { get; set; }
            public string DialogTitle { get; set; }
            public string DialogDescription { get; set; }
            public string DialogButtonText { get; set; }
        }

        /// <summary>
        /// Derives from HeaderLocalization, adding a title, a placeholder and a button label.
        /// </summary>
        public class CountrySelection : HeaderLocalization
        {
            public string Title { get; set; }
            public string Placeholder { get; set; }
            public string ButtonText { get; set; }
        }

        /// <summary>
        /// Four strings with no Header: a prompt label, two source choices and Cancel.
        /// </summary>
        public class SelectPhoto
        {
            public string Source { get; set; }
            public string Camera { get; set; }
            public string Gallery { get; set; }
            public string Cancel { get; set; }
        }

        /// <summary>
        /// No base class. WebshopLink and NewsLink are families of the 22 split-style suffixes and,
        /// unlike LearnMore.Content, neither has a suffix-free member. The survey and news groups
        /// use numbered descriptions and button texts (1 and 2), held as separate properties.
        /// </summary>
        public class IntroCards
        {
            public string CareTeamTitle { get; set; }
            public string CareTeamDescription { get; set; }
            /// <summary>
            /// CareTeamDescription has Week and Month variants, and the button text has a combined
            /// WeekAndMonth variant. These are independent strings, and no period value is stored.
            /// </summary>
            public string CareTeamDescriptionWeek { get; set; }
            public string CareTeamDescriptionMonth { get; set; }
            public string CareTeamButtonText { get; set; }
            public string CareTeamButtonTextWeekAndMonth { get; set; }
            public string ChangeIndicatorTitle { get; set; }
            public string ChangeIndicatorButtonText { get; set; }
            public string ChangeIndicatorLearnMore { get; set; }
            public string ToDoButtonText { get; set; }
            public string ToDoTodayTitle { get; set; }
            public string ToDoOverdueTitle { get; set; }
            public string ToDoOverdue { get; set; }
            public string UntrackedChangesTitle { get; set; }
            public string UntrackedChangesButtonText { get; set; }
            public string MonthlyReportTitle { get; set; }
            public string MonthlyReportButtonText { get; set; }
            public string WebshopDescriptionInitial { get; set; }
            public string WebshopDescriptionAfterWeeks { get; set; }
            public string WebshopButtonText { get; set; }
            /// <summary>
            /// The webshop link family starts here. Code choosing a link by suffix has no
            /// suffix-free member to use when a suffix is not matched.
            /// </summary>
            public string WebshopLinkPL { get; set; }
            public string WebshopLinkGB { get; set; }
            public string WebshopLinkUS { get; set; }
            public string WebshopLinkES { get; set; }
            public string WebshopLinkPT { get; set; }
            public string WebshopLinkDK { get; set; }
            public string WebshopLinkDE { get; set; }
            public string WebshopLinkAT { get; set; }
            public string WebshopLinkCHDE { get; set; }
            public string WebshopLinkCHFR { get; set; }
            public string WebshopLinkCHIT { get; set; }
            public string WebshopLinkCAEN { get; set; }
            public string WebshopLinkCAFR { get; set; }
            public string WebshopLinkFR { get; set; }
            public string WebshopLinkIT { get; set; }
            public string WebshopLinkNL { get; set; }
            public string WebshopLinkBEFR { get; set; }
            public string WebshopLinkBENL { get; set; }
            public string WebshopLinkNO { get; set; }
            public string WebshopLinkSE { get; set; }
            public string WebshopLinkSK { get; set; }
            public string WebshopLinkCZ { get; set; }
            public string SurveyTitle { get; set; }
            public string SurveyDescription1 { get; set; }
            public string SurveyDescription2 { get; set; }
            public string SurveyButton1Text { get; set; }
            public string SurveyButton2Text { get; set; }
            public string TenaNewsDescription1 { get; set; }
            public string TenaNewsDescription2 { get; set; }
            public string TenaNewsButton1Text { get; set; }
            public string TenaNewsButton2Text { get; set; }
            /// <summary>
            /// The news link family uses the same 22 suffixes in the same order as the webshop
            /// links above, so the two families can be indexed by the same suffix.
            /// </summary>
            public string NewsLinkPL { get; set; }
            public string NewsLinkGB { get; set; }
            public string NewsLinkUS { get; set; }
            public string NewsLinkES { get; set; }
            public string NewsLinkPT { get; set; }
            public string NewsLinkDK { get; set; }
            public string NewsLinkDE { get; set; }
            public string NewsLinkAT { get; set; }
            public string NewsLinkCHDE { get; set; }
            public string NewsLinkCHFR { get; set; }
            public string NewsLinkCHIT { get; set; }
            public string NewsLinkCAEN { get; set; }
            public string NewsLinkCAFR { get; set; }
            public string NewsLinkFR { get; set; }
            public string NewsLinkIT { get; set; }
            public string NewsLinkNL { get; set; }
            public string NewsLinkBEFR { get; set; }
            public string NewsLinkBENL { get; set; }
            public string NewsLinkNO { get; set; }
            public string NewsLinkSE { get; set; }
            public string NewsLinkSK { get; set; }
            public string NewsLinkCZ { get; set; }
        }

        /// <summary>
        /// No base class. It holds two action button texts and a dismiss modal with title,
        /// description and button text.
        /// </summary>
        public class UntrackedChanges
        {
            public string Title { get; set; }
            public string Description { get; set; }
            public string AlwaysDismissButtonText { get; set; }
            public string TrackSelectedButtonText { get; set; }
            public string DismissModalTitle { get; set; }
            public string DismissModalDescription { get; set; }
            public string DismissButtonText { get; set; }
        }

        /// <summary>
        /// Seven link groups (CaregiverAdvice, CaregiverCommunity, SmartCare, Guidebook, Partners,
        /// Hygiene, Sustainability), each with a Title, a Description, a suffix-free Url and
        /// suffixed Urls. Every group except Partners covers the same 22 split-style suffixes, so a
        /// lookup that works for one of them does not always work for Partners.
        /// </summary>
        public class CareAdvice : HeaderLocalization
        {
            public string CaregiverAdviceTitle { get; set; }
            public string CaregiverAdviceDescription { get; set; }
            public string CaregiverAdviceUrl { get; set; }
            public string CaregiverAdviceUrlGB { get; set; }
            public string CaregiverAdviceUrlUS { get; set; }
            public string CaregiverAdviceUrlES { get; set; }
            public string CaregiverAdviceUrlPL { get; set; }
            public string CaregiverAdviceUrlPT { get; set; }
            public string CaregiverAdviceUrlDK { get; set; }
            public string CaregiverAdviceUrlDE { get; set; }
            public string CaregiverAdviceUrlAT { get; set; }
            public string CaregiverAdviceUrlCHDE { get; set; }
            public string CaregiverAdviceUrlCHFR { get; set; }
            public string CaregiverAdviceUrlCHIT { get; set; }
            public string CaregiverAdviceUrlCAEN { get; set; }
            public string CaregiverAdviceUrlCAFR { get; set; }
            public string CaregiverAdviceUrlFR { get; set; }
            public string CaregiverAdviceUrlIT { get; set; }
            public string CaregiverAdviceUrlNL { get; set; }
            public string CaregiverAdviceUrlBEFR { get; set; }
            public string CaregiverAdviceUrlBENL { get; set; }
            public string CaregiverAdviceUrlNO { get; set; }
            public string CaregiverAdviceUrlSE { get; set; }
            public string CaregiverAdviceUrlSK { get; set; }
            public string CaregiverAdviceUrlCZ { get; set; }
            public string CaregiverCommunityTitle { get; set; }
            public string CaregiverCommunityDescription { get; set; }
            public string CaregiverCommunityUrl { get; set; }
            public string CaregiverCommunityUrlGB { get; set; }
            public string CaregiverCommunityUrlUS { get; set; }
            public string CaregiverCommunityUrlES { get; set; }
            public string CaregiverCommunityUrlPL { get; set; }
            public string CaregiverCommunityUrlPT { get; set; }
            public string CaregiverCommunityUrlDK { get; set; }
            public string CaregiverCommunityUrlDE { get; set; }
            public string CaregiverCommunityUrlAT { get; set; }
            public string CaregiverCommunityUrlCHDE { get; set; }
            public string CaregiverCommunityUrlCHFR { get; set; }
            public string CaregiverCommunityUrlCHIT { get; set; }
            public string CaregiverCommunityUrlCAEN { get; set; }
            public string CaregiverCommunityUrlCAFR { get; set; }
            public string CaregiverCommunityUrlFR { get; set; }
            public string CaregiverCommunityUrlIT { get; set; }
            public string CaregiverCommunityUrlNL { get; set; }
            public string CaregiverCommunityUrlBEFR { get; set; }
            public string CaregiverCommunityUrlBENL { get; set; }
            public string CaregiverCommunityUrlNO { get; set; }
            public string CaregiverCommunityUrlSE { get; set; }
            public string CaregiverCommunityUrlSK { get; set; }
            public string CaregiverCommunityUrlCZ { get; set; }
            public string SmartCareTitle { get; set; }
            public string SmartCareDescription { get; set; }
            public string SmartCareUrl { get; set; }
            public string SmartCareUrlGB { get; set; }
            public string SmartCareUrlUS { get; set; }
            public string SmartCareUrlES { get; set; }
            public string SmartCareUrlPL { get; set; }
            public string SmartCareUrlPT { get; set; }
            public string SmartCareUrlDK { get; set; }
            public string SmartCareUrlDE { get; set; }
            public string SmartCareUrlAT { get; set; }
            public string SmartCareUrlCHDE { get; set; }
            public string SmartCareUrlCHFR { get; set; }
            public string SmartCareUrlCHIT { get; set; }
            public string SmartCareUrlCAEN { get; set; }
            public string SmartCareUrlCAFR { get; set; }
            public string SmartCareUrlFR { get; set; }
            public string SmartCareUrlIT { get; set; }
            public string SmartCareUrlNL { get; set; }
            public string SmartCareUrlBEFR { get; set; }
            public string SmartCareUrlBENL { get; set; }
            public string SmartCareUrlNO { get; set; }
            public string SmartCareUrlSE { get; set; }
            public string SmartCareUrlSK { get; set; }
            public string SmartCareUrlCZ { get; set; }
            public string GuidebookTitle { get; set; }
            public string GuidebookDescription { get; set; }
            public string GuidebookUrl { get; set; }
            public string GuidebookUrlGB { get; set; }
            public string GuidebookUrlUS { get; set; }
            public string GuidebookUrlES { get; set; }
            public string GuidebookUrlPL { get; set; }
            public string GuidebookUrlPT { get; set; }
            public string GuidebookUrlDK { get; set; }
            public string GuidebookUrlDE { get; set; }
            public string GuidebookUrlAT { get; set; }
            public string GuidebookUrlCHDE { get; set; }
            public string GuidebookUrlCHFR { get; set; }
            public string GuidebookUrlCHIT { get; set; }
            public string GuidebookUrlCAEN { get; set; }
            public string GuidebookUrlCAFR { get; set; }
            public string GuidebookUrlFR { get; set; }
            public string GuidebookUrlIT { get; set; }
            public string GuidebookUrlNL { get; set; }
            public string GuidebookUrlBEFR { get; set; }
            public string GuidebookUrlBENL { get; set; }
            public string GuidebookUrlNO { get; set; }
            public string GuidebookUrlSE { get; set; }
            public string GuidebookUrlSK { get; set; }
            public string GuidebookUrlCZ { get; set; }
            public string PartnersTitle { get; set; }
            public string PartnersDescription { get; set; }
            /// <summary>
            /// Partners has only five suffixes (GB, US, ES, PL, PT) next to its suffix-free Url.
            /// For any other suffix there is no PartnersUrl member to read.
            /// </summary>
            public string PartnersUrl { get; set; }
            public string PartnersUrlGB { get; set; }
            public string PartnersUrlUS { get; set; }
            public string PartnersUrlES { get; set; }
            public string PartnersUrlPL { get; set; }
            public string PartnersUrlPT { get; set; }
            public string HygieneTitle { get; set; }
            public string HygieneDescription { get; set; }
            public string HygieneUrl { get; set; }
            public string HygieneUrlGB { get; set; }
            public string HygieneUrlUS { get; set; }
            public string HygieneUrlES { get; set; }
            public string HygieneUrlPL { get; set; }
            public string HygieneUrlPT { get; set; }
            public string HygieneUrlDK { get; set; }
            public string HygieneUrlDE { get; set; }
            public string HygieneUrlAT { get; set; }
            public string HygieneUrlCHDE { get; set; }
            public string HygieneUrlCHFR { get; set; }
            public string HygieneUrlCHIT { get; set; }
            public string HygieneUrlCAEN { get; set; }
            public string HygieneUrlCAFR { get; set; }
            public string HygieneUrlFR { get; set; }
            public string HygieneUrlIT { get; set; }
            public string HygieneUrlNL { get; set; }
            public string HygieneUrlBEFR { get; set; }
            public string HygieneUrlBENL { get; set; }
            public string HygieneUrlNO { get; set; }
            public string HygieneUrlSE { get; set; }
            public string HygieneUrlSK { get; set; }
            public string HygieneUrlCZ { get; set; }
            public string SustainabilityTitle { get; set; }
            public string SustainabilityDescription { get; set; }
            /// <summary>
            /// Sustainability lists the full 22 suffixes in a different order from the other
            /// groups. The set itself is the same, so only the reading order differs.
            /// </summary>
            public string SustainabilityUrl { get; set; }
            public string SustainabilityUrlGB { get; set; }
            public string SustainabilityUrlUS { get; set; }
            public string SustainabilityUrlES { get; set; }
            public string SustainabilityUrlPL { get; set; }
            public string SustainabilityUrlPT { get; set; }
            public string SustainabilityUrlNL { get; set; }
            public string SustainabilityUrlAT { get; set; }
            public string SustainabilityUrlFR { get; set; }
            public string SustainabilityUrlDE { get; set; }
            public string SustainabilityUrlIT { get; set; }
            public string SustainabilityUrlSE { get; set; }
            public string SustainabilityUrlDK { get; set; }
            public string SustainabilityUrlNO { get; set; }
            public string SustainabilityUrlCAEN { get; set; }
            public string SustainabilityUrlCAFR { get; set; }
            public string SustainabilityUrlCHDE { get; set; }
            public string SustainabilityUrlCHFR { get; set; }
            public string SustainabilityUrlCHIT { get; set; }
            public string SustainabilityUrlBEFR { get; set; }
            public string SustainabilityUrlBENL { get; set; }
            public string SustainabilityUrlCZ { get; set; }
            public string SustainabilityUrlSK { get; set; }
        }

        /// <summary>
        /// No base class. Each guide screen is a Title and Description pair, and the Close, Back,
        /// Next and Skip labels are shared across them. The example names are display strings only.
        /// </summary>
        public class Quickguide
        {
            public string WelcomeTitle { get; set; }
            public string WelcomeDescription { get; set; }
            public string StartButtonText { get; set; }
            public string Skip { get; set; }
            public string ExampleUsername { get; set; }
            public string LovedOneExampleName { get; set; }
            public string YourLovedOneTitle { get; set; }
            public string YourLovedOneDescription { get; set; }
            public string Close { get; set; }
            public string Back { get; set; }
            public string Next { get; set; }
            public string ChangeIndicatorTitle { get; set; }
            public string ChangeIndicatorDescription { get; set; }
            public string RemindersTitle { get; set; }
            public string RemindersDescription { get; set; }
            public string CategoriesTitle { get; set; }
            public string CategoriesDescription { get; set; }
            public string NavigationTitle { get; set; }
            public string NavigationDescription { get; set; }
            public string AddTitle { get; set; }
            public string AddDescription { get; set; }
            public string ThatsAllTitle { get; set; }
            public string ThatsAllDescription { get; set; }
            public string ThatsAllAdditionalSubtitle { get; set; }
            public string StartUsingAppButtonText { get; set; }
        }

        /// <summary>
        /// Title plus exactly the seven split suffixes used by the split-style families elsewhere
        /// (CHDE, CHFR, CHIT, CAEN, CAFR, BEFR, BENL). It holds one label per choice and no
        /// single-code entries.
        /// </summary>
        public class LanguagePicker
        {
            public string Title { get; set; }
            public string CHDE { get; set; }
            public string CHFR { get; set; }
            public string CHIT { get; set; }
            public string CAEN { get; set; }
            public string CAFR { get; set; }
            public string BEFR { get; set; }
            public string BENL { get; set; }
        }

        /// <summary>
        /// Rating and comment headers with a placeholder, a send label and a thank-you message. No
        /// rating scale is stored.
        /// </summary>
        public class Survey
        {
            public string Title { get; set; }
            public string Description { get; set; }
            public string RatingHeader { get; set; }
            public string CommentHeader { get; set; }
            public string CommentPlaceholder { get; set; }
            public string SendButtonText { get; set; }
            public string ThankYouMessage { get; set; }
        }

        /// <summary>
        /// Declares no members, so an instance carries no data and only its type distinguishes it
        /// from the other classes.
        /// </summary>
        public class External
        {
        }
    }
}
