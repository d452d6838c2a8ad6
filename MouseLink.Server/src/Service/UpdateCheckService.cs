/*
 * Shows a single update-available notification 20 seconds after start, and only when settings ask
 * for an update check at launch and an update is known. The one-shot timer disposes itself after
 * its only run. The notification is built on the WPF dispatcher. Its button shows the main window,
 * opens the settings page and runs the update check.
 */
using MouseLink.MVVM;
using MouseLink.MVVM.Pages;
using MouseLink.MVVM.Service;
using MouseLink.MVVM.ViewModel;
using Notification.Wpf;
using Serilog;
using Wpf.Ui;
using Application = System.Windows.Application;
using Localization = MouseLink.MVVM.Localization;

namespace MouseLink.Server.Service {
    public class UpdateCheckService : BackgroundService {
        private static Timer RefreshTimer;
        private TimeSpan Period = new TimeSpan(0, 0, 20);
        private int execCount;
        private bool isAllow;

        private readonly SettingPageViewModel settingPageViewModel;
        private readonly NotificationService notificationService;
        private readonly INavigationService navigationService;

        /// <summary>
        /// Each service comes from its own new scope; without the WPF provider all three stay null
        /// and the timer does nothing.
        /// </summary>
        public UpdateCheckService() {
            if (Program.WPFServiceProvider != null) {
                settingPageViewModel = Program.WPFServiceProvider.CreateScope().ServiceProvider.GetRequiredService<SettingPageViewModel>();
                notificationService = Program.WPFServiceProvider.CreateScope().ServiceProvider.GetRequiredService<NotificationService>();
                navigationService = Program.WPFServiceProvider.CreateScope().ServiceProvider.GetRequiredService<INavigationService>();
            }
        }

        public override Task StartAsync(CancellationToken cancellationToken) {
            RefreshTimer = new Timer(async _ => {
                if (settingPageViewModel != null && settingPageViewModel.UpdateCheckWhenOpen && settingPageViewModel.HasUpdate) {
                    await DoWork();
                }

                RefreshTimer.Dispose();
            }, null, Period, TimeSpan.Zero);
            return base.StartAsync(cancellationToken);
        }

        protected override Task ExecuteAsync(CancellationToken stoppingToken) {
            return Task.CompletedTask;
        }

        public async Task DoWork() {
            Interlocked.Increment(ref execCount);
            // The count is read after the increment as a separate step, not from the value
            // Increment returns.
            if (execCount == 1) {
                try {
                    // Notification content and display belong to the UI thread, hence the
                    // dispatcher.
                    await Application.Current.Dispatcher.InvokeAsync(() => {
                        NotificationContent notification = notificationService.GetBaseContent();
                        // Missing localized strings fall back to empty text.
                        notification.Message = Localization.LocalizationManager.GetLoc("t_update_available") ?? "";

                        notification.LeftButtonAction = async () => {
                            WinControlApi.Show();
                            navigationService.Navigate(typeof(SettingPage));
                            await settingPageViewModel.CheckUpdate();
                            Log.Information("Click - Update Open Setting");
                        };
                        notification.LeftButtonContent = Localization.LocalizationManager.GetLoc("t_open_setting") ?? "";

                        notificationService.NotificationManager.Show(notification);
                    });
                } catch (Exception) { }
            }
            Interlocked.Decrement(ref execCount);
        }
    }
}
