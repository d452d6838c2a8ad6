/*
 * Describes one program entry by id, name, icon and a UAC flag, with lowercase JSON keys for each.
 */
using System.Text.Json.Serialization;

namespace MouseLink.Server.Data {
    public class MA_DeviceProgram {
        [JsonPropertyName("id")]
        public string? Id { get; set; }
        [JsonPropertyName("name")]
        public string? Name { get; set; }
        [JsonPropertyName("icon")]
        public string? Icon { get; set; }
        [JsonPropertyName("uac")]
        public bool UAC { get; set; }
    }
}
