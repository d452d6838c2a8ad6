using Microsoft.AspNetCore.Mvc;

namespace MouseLink.Server.Api
{
    /// <summary>
    /// This class is used to test the API.
    /// </summary>
    [Route("api/[controller]")]
    [ApiController]
    public class TestController : Controller
    {
        /// <summary>
        /// Call Login before test.
        /// </summary>
        [Microsoft.AspNetCore.Authorization.Authorize]
        [HttpGet]
        [Route("auth")]
        public async Task<bool> Auth(string Ip)
        {
            return true;
        }

        /// <summary>
        /// Test API.
        /// </summary>
        [HttpGet]
        [Route("noauth")]
        public async Task<bool> noAuth(string Ip)
        {
            return true;
        }
    }
}
