/*
 * A claims identity that keeps the ID, access and refresh tokens. The ID token is parsed as a JWT
 * and all its claims are copied in. The parameterless constructor gives no authentication type, so
 * the identity is not authenticated. The four-argument one uses the type Lucy, which makes it
 * authenticated, and rejects any null argument.
 */
using System;
using System.IdentityModel.Tokens.Jwt;
using System.Security.Claims;

namespace Lucy.Core.Common.Security
{
    public class LucyIdentity : ClaimsIdentity
    {
        public LucyIdentity()
        {
        }

        public LucyIdentity(string userName, string idToken, string accessToken, string refreshToken)
            : base("Lucy")
        {
            if (userName == null)
            {
                throw new ArgumentNullException(nameof(userName));
            }

            if (idToken == null)
            {
                throw new ArgumentNullException(nameof(idToken));
            }

            if (accessToken == null)
            {
                throw new ArgumentNullException(nameof(accessToken));
            }

            if (refreshToken == null)
            {
                throw new ArgumentNullException(nameof(refreshToken));
            }

            // ReadJwtToken parses the compact JWT string and throws if it is not well formed.
            var token = new JwtSecurityTokenHandler().ReadJwtToken(idToken);
            this.IdToken = token;
            this.AccessToken = accessToken;
            this.RefreshToken = refreshToken;

            this.AddClaims(token.Claims);
            // The user name becomes the default name claim, so Name, and with it Email, return the
            // first claim of this type.
            this.AddClaim(new Claim(ClaimsIdentity.DefaultNameClaimType, userName, ClaimValueTypes.Email));
        }

        public string Email => this.Name;

        public JwtSecurityToken IdToken { get; private set; }

        public string AccessToken { get; private set; }

        public string RefreshToken { get; private set; }
    }
}
