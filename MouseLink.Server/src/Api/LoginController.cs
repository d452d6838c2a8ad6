/*
 * Issues a signed JWT when the supplied password matches the configured one, or when no password
 * is configured. The token returned here is what the [Authorize] controllers expect on later
 * calls. The response wraps a fresh MC_JWT whose key holds the token string.
 */
using Microsoft.AspNetCore.Mvc;
using Microsoft.IdentityModel.Tokens;
using MouseLink.MVVM.ViewModel;
using MouseLink.Server.Data;
using System.IdentityModel.Tokens.Jwt;
using System.Security.Claims;
using System.Text;

namespace MouseLink.Server.Api
{
    [Route("api/[controller]")]
    [ApiController]
    public class LoginController : Controller
    {
        private readonly MC_JWT Jwt;
        private readonly ConnectPageViewModel ConnectPageViewModel;
        public LoginController(MC_JWT Jwt, ConnectPageViewModel ConnectPageViewModel)
        {
            this.Jwt = Jwt;
            this.ConnectPageViewModel = ConnectPageViewModel;
        }

        /// <summary>
        /// Login the device.
        /// </summary>
        /// <returns><see cref="MC_JWT.key"/> is needed to call AuthorizeAttribute</returns>
        [HttpGet]
        [Route("")]
        public MA_ResultModel Login(string UserName, string Password)
        {
            MC_JWT? deviceKey = null;

            // With a null or empty configured password any Password value passes; UserName is
            // never checked and only becomes the subject claim.
            if (string.IsNullOrEmpty(ConnectPageViewModel.Password) == true || ConnectPageViewModel.Password == Password)
            {
                // A new MC_JWT is created, so the injected signing key is not sent back; its key
                // field carries the serialized token instead.
                deviceKey = new MC_JWT()
                {
                    key = CreateToken(UserName),
                };
            }
            var result = new MA_ResultModel()
            {
                Success = deviceKey != null,
                Data = deviceKey,
            };
            return result;
        }    
    
        private string CreateToken(string UserName)
        {
            // The Jti claim gets a new GUID each time, so two logins with the same name still
            // produce different tokens.
            List<Claim> claims = new List<Claim>() {
             new Claim(JwtRegisteredClaimNames.Sub, UserName),
             new Claim(JwtRegisteredClaimNames.Iss, Jwt.issuer),
             new Claim(JwtRegisteredClaimNames.Jti, Guid.NewGuid().ToString()),
             new Claim("roles", "Users")
            };
            var claimsIdentity = new ClaimsIdentity(claims);

            // The signing key is the UTF-8 bytes of the injected key string, and the same key must
            // validate tokens on the [Authorize] endpoints.
            var authSigningKey = new SymmetricSecurityKey(Encoding.UTF8.GetBytes(Jwt.key));

            var signingCredentials = new SigningCredentials(authSigningKey, SecurityAlgorithms.HmacSha256Signature);
            var securityTokenDescriptor = new SecurityTokenDescriptor
            {
                Issuer = Jwt.issuer,
                Subject = claimsIdentity,
                Expires = DateTime.Now.AddDays(1),
                SigningCredentials = signingCredentials
            };
            //產生Token
            var tokenHandler = new JwtSecurityTokenHandler();
            var securityToken = tokenHandler.CreateToken(securityTokenDescriptor);
            var serializeToken = tokenHandler.WriteToken(securityToken);

            return serializeToken;
        }
    }
}
