/*
 * Authorized endpoints that trigger power and session actions on the host. Each one awaits the
 * matching PCControlViewModel method and then returns Success true with empty Data. Success is set
 * unconditionally; an exception from the view model propagates to the framework instead of
 * producing a result. Only Shutdown starts a process itself, running the shutdown command after
 * the view model call.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using MouseLink.MVVM.ViewModel;

namespace MouseLink.Server.Api
{
    [Authorize]
    [Route("api/[controller]")]
    [ApiController]
    public class PCControlController : Controller
    {
        private readonly PCControlViewModel pCControlViewModel;
        public PCControlController(PCControlViewModel pCControlViewModel)
        {
            this.pCControlViewModel = pCControlViewModel;
        }

        [HttpGet]
        [Route("Shutdown")]
        public async Task<MA_ResultModel> Shutdown()
        {
            await pCControlViewModel.Shutdown();
            // /s asks for a shutdown and /t 0 sets a zero-second delay, so it happens right after
            // the view model call returns.
            System.Diagnostics.Process.Start("shutdown", "/s /t 0");
            MA_ResultModel result = new MA_ResultModel()
            {
                Success = true,
                Data = "",
            };
            return result;
        }
    
        [HttpGet]
        [Route("Restart")]
        public async Task<MA_ResultModel> Restart()
        {
            await pCControlViewModel.Restart();
            MA_ResultModel result = new MA_ResultModel()
            {
                Success = true,
                Data = "",
            };
            return result;
        }
    
        [HttpGet]
        [Route("Sleep")]
        public async Task<MA_ResultModel> Sleep()
        {
            await pCControlViewModel.Sleep();
            MA_ResultModel result = new MA_ResultModel()
            {
                Success = true,
                Data = "",
            };
            return result;
        }
    
        [HttpGet]
        [Route("Logout")]
        public async Task<MA_ResultModel> Logout()
        {
            await pCControlViewModel.Logout();
            MA_ResultModel result = new MA_ResultModel()
            {
                Success = true,
                Data = "",
            };
            return result;
        }

    }
}
