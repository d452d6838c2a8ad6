/*
 * An address and port pair, with the port defaulting to 11521.
 */
using System.Net;

namespace MouseLink.Server.Data {
    public class M_Connect {
        public IPAddress Ip { get; set; }
        public int Port { get; set; } = 11521;
    }
}
