/*
 * Holds clipboard text, serialized to and from JSON under the key "text".
 */
using System.Text.Json.Serialization;

namespace MouseLink.Server.Data {
    public class MA_Clipboard {
        [JsonPropertyName("text")]
        public string? Text { get; set; }
    }
}
