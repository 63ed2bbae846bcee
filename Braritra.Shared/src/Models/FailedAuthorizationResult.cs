/*
 * Carries two flags describing the outcome of a failed authorization.
 */
namespace Braritra.Shared.Models
{
    public class FailedAuthorizationResult
    {
        public bool IsLocked { get; set; }
        public bool ShouldLogout { get; set; }
    }
}
