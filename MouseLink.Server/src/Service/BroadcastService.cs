/*
 * Makes the server discoverable on the local network in two ways, both driven by timers rather
 * than ExecuteAsync. A UDP broadcast of "MOUSE_LINK_SERVER:<port>" goes every two seconds to each
 * broadcast address currently in M_Boardcast. Alongside it, an mDNS service is advertised under
 * "_mouselink._tcp" and queried once a minute. StartAsync starts the advertising and both timers;
 * StopAsync disposes the timers and withdraws the advertisement.
 */
using MouseLink.MVVM.ViewModel;
using MouseLink.Server.Data;
using MouseLink.Server.Method;
using Makaretu.Dns;
using Microsoft.Extensions.Hosting;
using System.Net;
using System.Text;
using System.Net.Sockets;
using System.Linq;
using Serilog;
using MouseLink.MVVM;
using MouseLink.Insight;
using System.Net.NetworkInformation;
using System.Threading;

namespace MouseLink.Server.Service {
    public class BroadcastService : BackgroundService {
        private const string BCKEY = "MOUSE_LINK_SERVER";
        private static Timer BroadcastTimer;
        private static Timer mDNSTimer;
        private readonly MDns mDns = new();
        private int execCount;
        private readonly M_Boardcast mBoardcast;
        private readonly ConnectPageViewModel ConnectPageViewModel;

        /// <summary>
        /// Without the WPF provider, a fallback view model is built, and the port is read from it.
        /// </summary>
        public BroadcastService(IServiceProvider serviceProvider) {
            mBoardcast = serviceProvider.GetRequiredService<M_Boardcast>();
            if (Program.WPFServiceProvider != null) {
                ConnectPageViewModel = Program.WPFServiceProvider.CreateScope().ServiceProvider.GetRequiredService<ConnectPageViewModel>();
            } else {
                ConnectPageViewModel = new(null, null);
            }
        }

        public override Task StartAsync(CancellationToken cancellationToken) {
            // The advertised port and address list are fixed here; later address changes do not
            // update the profile.
            mDns.Start((ushort)ConnectPageViewModel.Port);

            // Starts immediately and repeats every two seconds.
            BroadcastTimer = new Timer(async _ => await DoWork(), null, TimeSpan.Zero, new TimeSpan(0, 0, 2));
            // First query after one second, then every minute. A failing query logs and disposes
            // its own timer, which ends querying.
            mDNSTimer = new Timer((o) => {
                try {
                    mDns.Query();
                } catch (Exception ex) {
                    AppInsight.Error(ex, "mDNS Query");
                    mDNSTimer.Dispose();
                }
            }, null, new TimeSpan(0, 0, 1), new TimeSpan(0, 1, 0));
            return base.StartAsync(cancellationToken);
        }

        protected override Task ExecuteAsync(CancellationToken stoppingToken) {
            return Task.CompletedTask;
        }

        public override Task StopAsync(CancellationToken cancellationToken) {
            BroadcastTimer.Dispose();
            mDNSTimer.Dispose();
            mDns.Stop();
            return base.StopAsync(cancellationToken);
        }

        /// <summary>
        /// The counter skips a tick while the previous broadcast is still running, and the
        /// decrement runs in every case so the count returns to zero.
        /// </summary>
        public async Task DoWork() {
            if (Interlocked.Increment(ref execCount) == 1) {
                try {
                    // With port 11521, clients receive the ASCII text "MOUSE_LINK_SERVER:11521" on
                    // UDP port 11521.
                    await BroadcastMessage($"{BCKEY}:{ConnectPageViewModel.Port}", ConnectPageViewModel.Port);
                } catch (Exception) { }
            }
            Interlocked.Decrement(ref execCount);
        }
        private async Task BroadcastMessage(string message, int port) {
            await BroadcastMessage(Encoding.ASCII.GetBytes(message), port);
        }
        /// <summary>
        /// The list is read on each tick, so address changes show up on the next broadcast. One
        /// failing send aborts the remaining addresses for that tick.
        /// </summary>
        private async Task BroadcastMessage(byte[] message, int port) {
            foreach (var ip in mBoardcast.BroadcastAddresses) {
                using Socket sock = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
                sock.EnableBroadcast = true;
                sock.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.Broadcast, true);

                IPEndPoint ep = new IPEndPoint(ip, port);
                await sock.SendToAsync(message, ep);
            }
        }

        private class MDns {
            public const string domainName = "_mouselink._tcp";
            private ServiceDiscovery serviceDiscovery;
            private MulticastService mDns;

            public void Start(ushort port) {
                try {
                    // Limits multicast to up interfaces that have a gateway and an IPv4 address.
                    mDns = new MulticastService(
                        x => IpTools.GetNetworkInterface()
                    );
                    serviceDiscovery = new ServiceDiscovery(mDns);

                    ServiceProfile serviceProfile = GetServiceProfile(port);
                    serviceDiscovery.Advertise(serviceProfile);
                    mDns.Start();
                } catch (Exception ex) {
                    AppInsight.Error(ex, ex.Message);
                }
            }
            /// <summary>
            /// Errors are logged; if Start failed, the fields may be null and the exception is
            /// caught here.
            /// </summary>
            public void Stop() {
                try {
                    serviceDiscovery.Unadvertise();
                    mDns.Stop();
                } catch (Exception ex) {
                    AppInsight.Error(ex, "mDNS Stop");
                }
            }
            private ServiceProfile GetServiceProfile(ushort port) {
                // The instance name is the first GUID segment, eight hex characters, so it differs
                // on every start.
                var instanceName = Guid.NewGuid().ToString().Split("-").First();
                List<IPAddress> addresses = IpTools.GetLocalIp();
                var serviceProfile = new ServiceProfile(instanceName, domainName, port, addresses);
                return serviceProfile;
            }
            public void Query() {
                serviceDiscovery.QueryUnicastServiceInstances(new DomainName(domainName));
            }
        }
    }
}
