// Part of the stand-in for the Lucy backend: the tokens it issues (HS256 JWTs and opaque refresh tokens).
using System;
using System.Collections.Generic;
using System.IdentityModel.Tokens.Jwt;
using System.Security.Claims;
using System.Security.Cryptography;
using Microsoft.IdentityModel.Tokens;

namespace LucyApi
{
    public class TokenIssuer
    {
        public const string Issuer = "lucy-api-standin";
        public const string Audience = "lucy-app";

        private readonly SigningCredentials _credentials;
        private readonly JwtSecurityTokenHandler _handler = new JwtSecurityTokenHandler();

        public TokenIssuer()
        {
            // A fresh key per server instance: tokens do not outlive the process, like the rest of the state.
            var key = new SymmetricSecurityKey(RandomNumberGenerator.GetBytes(64));
            _credentials = new SigningCredentials(key, SecurityAlgorithms.HmacSha256);
            SigningKey = key;
        }

        public SecurityKey SigningKey { get; }

        /// <summary>The id_token: sub, email, iat, exp (+ iss, aud). No name claim: the app adds its own.</summary>
        public string CreateIdToken(UserAccount user, DateTime nowUtc, DateTime expiresUtc)
        {
            var claims = new List<Claim>
            {
                new Claim(JwtRegisteredClaimNames.Sub, user.Id.ToString()),
                new Claim(JwtRegisteredClaimNames.Email, user.Email),
                new Claim(JwtRegisteredClaimNames.Iat, EpochTime.GetIntDate(nowUtc).ToString(), ClaimValueTypes.Integer64)
            };
            return Write(claims, expiresUtc);
        }

        /// <summary>The access token: a JWT too, with a random jti so that each one is unique; the store maps it to the user.</summary>
        public string CreateAccessToken(UserAccount user, DateTime nowUtc, DateTime expiresUtc)
        {
            var claims = new List<Claim>
            {
                new Claim(JwtRegisteredClaimNames.Sub, user.Id.ToString()),
                new Claim(JwtRegisteredClaimNames.Jti, RandomToken(16)),
                new Claim(JwtRegisteredClaimNames.Iat, EpochTime.GetIntDate(nowUtc).ToString(), ClaimValueTypes.Integer64),
                new Claim("token_use", "access")
            };
            return Write(claims, expiresUtc);
        }

        public static string RandomToken(int bytes = 32)
        {
            return Base64UrlEncoder.Encode(RandomNumberGenerator.GetBytes(bytes));
        }

        private string Write(IEnumerable<Claim> claims, DateTime expiresUtc)
        {
            var token = new JwtSecurityToken(Issuer, Audience, claims, null, expiresUtc, _credentials);
            return _handler.WriteToken(token);
        }
    }
}
