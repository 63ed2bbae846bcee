namespace Lucy.Core.Models
{
    /// <summary>
    /// Carries an invitation code together with a user code; both are plain, unvalidated strings.
    /// </summary>
    public class ValidateInvitation
    {
        public string InvitationCode { get; set; }
        public string UserCode { get; set; }
    }
}
