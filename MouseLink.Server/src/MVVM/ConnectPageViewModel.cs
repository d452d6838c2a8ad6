using MouseLink.Server.Data;
using System.Collections.ObjectModel;
using System.Net;

namespace MouseLink.MVVM.ViewModel {
    /// <summary>
    /// What the phone connects with: the PC's name, the served port and the password, read from the
    /// "Connect" settings, and the LAN addresses that NetworkIPService finds.
    /// </summary>
    public class ConnectPageViewModel {
        public string Name { get; set; }
        public int Port { get; set; }
        /// <summary>
        /// Empty means the PC has no password.
        /// </summary>
        public string Password { get; set; }
        public ObservableCollection<IPAddress> IpAddresses { get; set; } = [];
        public IPAddress? IpAddress { get; set; }

        /// <summary>
        /// Without settings, the name is the machine's, the port is M_Connect's default and there is
        /// no password.
        /// </summary>
        public ConnectPageViewModel(IConfiguration? configuration, M_Connect? connect) {
            var settings = configuration?.GetSection("Connect");
            Name = string.IsNullOrEmpty(settings?["Name"]) ? Environment.MachineName : settings["Name"]!;
            Port = settings?.GetValue<int?>("Port") ?? (connect ?? new M_Connect()).Port;
            Password = settings?["Password"] ?? "";
        }
    }
}
