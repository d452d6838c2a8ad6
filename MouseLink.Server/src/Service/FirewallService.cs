/*
 * Polls the firewall view model to learn when the app has been allowed through. The timer starts
 * at once, with a one-second period until Allow is true and a one-minute period after that. When
 * Allow first becomes true, the period switches to slow and stays slow.
 */
using MouseLink.MVVM.ViewModel;
using MouseLink.Server.Data;
using Serilog;

namespace MouseLink.Server.Service {
    public class FirewallService : BackgroundService {
        private static Timer RefreshTimer;
        private int execCount;
        private TimeSpan SlowPeriod = new TimeSpan(0, 1, 0);
        private TimeSpan QuickPeriod = new TimeSpan(0, 0, 1);
        private bool isAllow;

        private readonly FirewallViewModel firewallViewModel;

        public FirewallService() {
            if (Program.WPFServiceProvider != null) {
                firewallViewModel = Program.WPFServiceProvider.CreateScope().ServiceProvider.GetRequiredService<FirewallViewModel>();
            }
        }

        public override Task StartAsync(CancellationToken cancellationToken) {
            // Remembers whether Allow was already true, so the period switch happens only on the
            // change from false to true.
            isAllow = firewallViewModel?.Allow == true;
            RefreshTimer = new Timer(async _ => {
                // With no WPF provider there is no view model, and each tick does nothing.
                if (firewallViewModel != null) {
                    await DoWork();
                }
            }, null, TimeSpan.Zero, firewallViewModel?.Allow == true ? SlowPeriod : QuickPeriod);
            return base.StartAsync(cancellationToken);
        }

        protected override Task ExecuteAsync(CancellationToken stoppingToken) {
            return Task.CompletedTask;
        }

        public override Task StopAsync(CancellationToken cancellationToken) {
            RefreshTimer.Dispose();
            return base.StopAsync(cancellationToken);
        }

        public async Task DoWork() {
            if (Interlocked.Increment(ref execCount) == 1) {
                try {
                    // Calls GetIsAllow and then reads Allow; errors are swallowed and the next
                    // tick tries again.
                    firewallViewModel.GetIsAllow();
                    if (!isAllow) {
                        if (firewallViewModel.Allow == true) {
                            isAllow = true;
                            // isAllow is never reset, so if Allow later becomes false the timer
                            // keeps the slow period.
                            RefreshTimer.Change(TimeSpan.Zero, SlowPeriod);
                        }
                    }
                } catch (Exception) { }
            }
            Interlocked.Decrement(ref execCount);
        }
    }
}
