/*
 * Connection details read from or written into a QR code: address, port and password, under
 * lowercase JSON keys.
 */
using System.Text.Json.Serialization;

namespace MouseLink.Server.Data {
    public class M_QrCode {
        [JsonPropertyName("ip")]
        public string? Ip { get; set; }
        [JsonPropertyName("port")]
        public int Port { get; set; }
        [JsonPropertyName("password")]
        public string? Password { get; set; }
    }
}
