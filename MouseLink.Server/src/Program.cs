using Microsoft.AspNetCore.Authentication.JwtBearer;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Microsoft.IdentityModel.Tokens;
using MouseLink.Insight;
using MouseLink.MVVM.Data;
using MouseLink.MVVM.ViewModel;
using MouseLink.Server.Data;
using MouseLink.Server.Method;
using MouseLink.Server.Service;
using MouseLink.Server.Signalr;
using Serilog;
using System.Text;
#if WINDOWS
using MouseLink.MVVM;
using MouseLink.MVVM.Pages;
using MouseLink.MVVM.Service;
using Wpf.Ui;
#endif

namespace MouseLink.Server {
    public class Program {
        /// <summary>
        /// The WPF side's view models and services. The web host hands its controllers the same
        /// instances.
        /// </summary>
        public static IServiceProvider? WPFServiceProvider;

        public static void Main(string[] args) {
            Log.Logger = new LoggerConfiguration().WriteTo.Console().CreateLogger();
            var builder = WebApplication.CreateBuilder(args);

            var wpfServices = new ServiceCollection()
                .AddSingleton<IConfiguration>(builder.Configuration)
                .AddSingleton<M_Connect>()
                .AddSingleton<MLocator>()
                .AddSingleton<ConnectPageViewModel>()
                .AddSingleton<ProgramPageViewModel>()
                .AddSingleton<PCControlViewModel>()
                .AddSingleton<FirewallViewModel>();
#if WINDOWS
            wpfServices.AddSingleton<MainWindowViewModel>()
                .AddSingleton<SettingPageViewModel>()
                .AddSingleton<NotificationService>()
                .AddSingleton<INavigationService, NavigationService>()
                .AddSingleton<MainWindow>()
                .AddSingleton<SettingPage>();
#endif
            WPFServiceProvider = wpfServices.BuildServiceProvider();
            foreach (var service in wpfServices) {
                builder.Services.TryAddSingleton(service.ServiceType, _ => WPFServiceProvider.GetRequiredService(service.ServiceType));
            }

            var locator = WPFServiceProvider.GetRequiredService<MLocator>();
            AppInsight.InitializeLogging(locator.version, UserId());

            // Served on the first free port from the settings' one, so broadcasts and device info
            // give the port that is really served.
            var connect = WPFServiceProvider.GetRequiredService<ConnectPageViewModel>();
            connect.Port = IpTools.FindCanUsePort(connect.Port);
            builder.WebHost.UseUrls($"http://*:{connect.Port}");

            var jwt = builder.Configuration.GetSection("Jwt").Get<MC_JWT>() ?? new MC_JWT();
            builder.Services.AddSingleton(jwt);
            builder.Services.AddSingleton<M_Boardcast>();
            builder.Services.AddAuthentication(JwtBearerDefaults.AuthenticationScheme).AddJwtBearer(options => {
                options.TokenValidationParameters = new TokenValidationParameters() {
                    ValidIssuer = jwt.issuer,
                    ValidateAudience = false,
                    IssuerSigningKey = new SymmetricSecurityKey(Encoding.UTF8.GetBytes(jwt.key)),
                };
            });
            // A missing or empty string parameter reaches the action, which checks it itself.
            builder.Services.AddControllers(options => options.SuppressImplicitRequiredAttributeForNonNullableReferenceTypes = true);
            builder.Services.AddSignalR();
            builder.Services.AddHostedService<NetworkIPService>();
            builder.Services.AddHostedService<BroadcastService>();
            builder.Services.AddHostedService<FirewallService>();
#if WINDOWS
            builder.Services.AddHostedService<UpdateCheckService>();
            builder.Services.AddSingleton<VolumeControl>();
            StartWPF();
#endif

            var app = builder.Build();
            app.UseStaticFiles();
            app.MapControllers();
            app.MapHub<MainHub>("/MainHub");
#if WINDOWS
            app.Services.GetRequiredService<VolumeControl>();
            app.Lifetime.ApplicationStopping.Register(AppCommand.Cleanup);
#endif
            app.Run();
            AppInsight.ShutdownLogging().Wait();
            Log.CloseAndFlush();
        }

        /// <summary>
        /// The same id on every run: a hash of the machine and user names.
        /// </summary>
        private static string UserId() {
            var hash = System.Security.Cryptography.SHA256.HashData(Encoding.UTF8.GetBytes($"{Environment.MachineName}\\{Environment.UserName}"));
            return Convert.ToHexString(hash, 0, 16);
        }

#if WINDOWS
        /// <summary>
        /// Runs the WPF Application on its own STA thread, so Application.Current.Dispatcher exists for
        /// the clipboard and the notifications, and checks for an update once when that is on.
        /// </summary>
        private static void StartWPF() {
            var started = new ManualResetEventSlim();
            var thread = new Thread(() => {
                var application = new System.Windows.Application() { ShutdownMode = System.Windows.ShutdownMode.OnExplicitShutdown };
                application.MainWindow = WPFServiceProvider!.GetRequiredService<MainWindow>();
                started.Set();
                application.Run();
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.IsBackground = true;
            thread.Start();
            started.Wait();

            var settingPageViewModel = WPFServiceProvider!.GetRequiredService<SettingPageViewModel>();
            if (settingPageViewModel.UpdateCheckWhenOpen) {
                _ = settingPageViewModel.CheckUpdate();
            }
        }
#endif
    }
}
