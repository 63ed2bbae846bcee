/*
 * A claims principal that also carries the account Profile and exposes its primary identity as
 * LucyIdentity; that cast throws if the identity is another type.
 */
using System.Security.Principal;
using System.Security.Claims;
using Lucy.Core.Common.Models;

namespace Lucy.Core.Common.Security
{
    public class LucyPrincipal : ClaimsPrincipal
    {
        public LucyPrincipal(IIdentity identity) : base(identity)
        {
        }

        public Account Profile { get; set; }

        public new LucyIdentity Identity => (LucyIdentity)base.Identity;
    }
}
