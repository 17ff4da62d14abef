/*
 * Reads a JWT's claims and returns the value of the first claim whose type equals claimName.
 */
using System;
using System.IdentityModel.Tokens.Jwt;
using System.Linq;
using System.Security.Claims;

namespace Game.Core.Helpers
{
    public static class TokenHelper
    {
        public static string GetUserIdFromToken(string token, string claimName)
        {
            try
            {
                JwtSecurityTokenHandler tokenHandler = new JwtSecurityTokenHandler();
                // A malformed token throws here and the catch turns it into null, the same result
                // as a missing claim.
                var jwtToken = tokenHandler.ReadJwtToken(token);

                var userIdClaim = jwtToken?.Claims.FirstOrDefault(c => c.Type == claimName);
                return userIdClaim?.Value;
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
