/*
 * Shared lists of local IPv4 addresses and the broadcast addresses derived from them.
 */
using System.Net;

namespace MouseLink.Server.Data {
    public class M_Boardcast {
        public List<IPAddress> IPs { get; set; } = [];
        public List<IPAddress> BroadcastAddresses { get; set; } = [];
    }
}
