/*
 * Once a minute, starting at once, refreshes the local IPv4 addresses into M_Boardcast and the
 * connect page's address list. It keeps the selected address if it is still present, and otherwise
 * selects the first address. It also computes each address's broadcast address, which the
 * broadcast service sends to. Computed broadcast addresses are cached per address string for the
 * life of the service.
 */
using MouseLink.MVVM.ViewModel;
using MouseLink.Server.Data;
using MouseLink.Server.Method;
using Serilog;
using System.Collections.ObjectModel;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Threading;

namespace MouseLink.Server.Service {
    public class NetworkIPService : BackgroundService {
        private static Timer RefreshTimer;
        private TimeSpan Period = new TimeSpan(0, 1, 0);
        private int execCount;
        /// <summary>
        /// Keys are address strings. A cached entry is never recomputed, so a later mask change on
        /// the same address is not picked up.
        /// </summary>
        private Dictionary<string, IPAddress> SavedBroadcastAddress = [];
        private readonly M_Boardcast mBoardcast;
        private readonly ConnectPageViewModel ConnectPageViewModel;

        public NetworkIPService(IServiceProvider serviceProvider) {
            mBoardcast = serviceProvider.GetRequiredService<M_Boardcast>();
            if (Program.WPFServiceProvider != null) {
                ConnectPageViewModel = Program.WPFServiceProvider.CreateScope().ServiceProvider.GetRequiredService<ConnectPageViewModel>();
            } else {
                ConnectPageViewModel = new(null, null);
            }
        }

        public override Task StartAsync(CancellationToken cancellationToken) {
            RefreshTimer = new Timer(async _ => await DoWork(), null, TimeSpan.Zero, Period);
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
                    mBoardcast.IPs = IpTools.GetLocalIp();
                    var broadcastAddresses = new List<IPAddress>();

                    // A new collection replaces the old one rather than changing it in place.
                    ConnectPageViewModel.IpAddresses = new ObservableCollection<IPAddress>(mBoardcast.IPs);

                    // Compares by string; when the selection is gone, it falls back to the first
                    // address, or null when the list is empty.
                    if (!ConnectPageViewModel.IpAddresses.ToList().Exists((x) => { return x.ToString() == ConnectPageViewModel.IpAddress?.ToString(); })) {
                        ConnectPageViewModel.IpAddress = null;
                    }
                    ConnectPageViewModel.IpAddress ??= ConnectPageViewModel.IpAddresses?.FirstOrDefault();

                    foreach (IPAddress ip in mBoardcast.IPs) {
                        IPAddress broadcastAddress = null;
                        if (!SavedBroadcastAddress.ContainsKey(ip.ToString())) {
                            // An address whose mask is not found is left out of this tick and
                            // tried again on the next.
                            IPAddress subnetMask;
                            try { subnetMask = IpTools.GetSubnetMask(ip); } catch (ArgumentException) { continue; }
                            broadcastAddress = IpTools.GetBroadcastAddress(ip, subnetMask);
                            SavedBroadcastAddress.Add(ip.ToString(), broadcastAddress);
                        } else {
                            broadcastAddress = SavedBroadcastAddress[ip.ToString()];
                        }
                        if (broadcastAddress != null) { broadcastAddresses.Add(broadcastAddress); }
                    }

                    // The new list replaces the old one in a single assignment, so a reader sees
                    // either the old list or the new one in full.
                    mBoardcast.BroadcastAddresses = broadcastAddresses;
                } catch (Exception) { }
            }
            Interlocked.Decrement(ref execCount);
        }
    }
}
