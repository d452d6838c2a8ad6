/*
 * Answers unauthenticated discovery requests that a client makes before it logs in. Info only
 * builds the device description when a MAC address resolves for the given IP. Otherwise it returns
 * Success false with null Data. Application converts the program list into transport objects whose
 * icon paths work as web-relative URLs.
 */
using Microsoft.AspNetCore.Mvc;
using MouseLink.MVVM.Data;
using MouseLink.MVVM.ViewModel;
using MouseLink.Server.Data;
using MouseLink.Server.Method;

namespace MouseLink.Server.Api
{
    [Route("api/[controller]")]
    [ApiController]
    public class DeviceController : Controller
    {
        private readonly ConnectPageViewModel connectPageViewModel;
        private readonly ProgramPageViewModel programPageViewModel;
        private readonly MLocator locator;

        public DeviceController(ConnectPageViewModel connectPageViewModel, ProgramPageViewModel programPageViewModel, MLocator locator)
        {
            this.connectPageViewModel = connectPageViewModel;
            this.programPageViewModel = programPageViewModel;
            this.locator = locator;
        }

        [HttpGet]
        [Route("Info")]
        public Task<MA_ResultModel> Info(string Ip)
        {
            // The IP comes from the query string; when GetMAC yields null, deviceInfo stays null
            // and Success is false.
            string? mac = IpTools.GetMAC(Ip);
            MA_DeviceInfo? deviceInfo = null;

            if (mac != null)
            {
                deviceInfo = new MA_DeviceInfo()
                {
                    Ip = Ip,
                    Mac = mac ?? "",
                    Name = this.connectPageViewModel.Name,
                    Port = this.connectPageViewModel.Port,
                    Version = locator.version,
                    VersionCode = locator.majorVersonCode,
                    MajorVersionCode = locator.majorVersonCode,
                    HasPassword = string.IsNullOrEmpty(this.connectPageViewModel.Password) == false,
                    OS = MA_DeviceInfo.EN_OS.Windows,
                };
            }
            var result = new MA_ResultModel()
            {
                Success = deviceInfo != null,
                Data = deviceInfo,
            };
            return Task.FromResult(result);
        }

        [HttpGet]
        [Route("Application")]
        public MA_ResultModel Application()
        {
            List<MA_DeviceProgram>? applications = null;
            // A null program list gives Success false, while an empty list gives Success true with
            // an empty array.
            if (this.programPageViewModel.Programs != null)
            {
                applications = new List<MA_DeviceProgram>();
                foreach (var item in this.programPageViewModel.Programs)
                {
                    applications.Add(new MA_DeviceProgram()
                    {
                        Id = item.Id,
                        Name = item.Name,
                        Icon = item.Icon.Replace("wwwroot\\", "").Replace("\\", "/"),
                        UAC = item.UAC,
                    });
                }
            }
            var result = new MA_ResultModel()
            {
                Success = applications != null,
                Data = applications,
            };
            return result;
        }        
    }
}
