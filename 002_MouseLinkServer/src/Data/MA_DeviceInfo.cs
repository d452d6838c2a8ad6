using System.Text.Json.Serialization;

namespace MouseLink.Server.Data {
    /// <summary>
    /// Device description with camelCase JSON names.
    /// </summary>
    public class MA_DeviceInfo {
        [JsonPropertyName("ip")]
        public string? Ip { get; set; }
        [JsonPropertyName("mac")]
        public string? Mac { get; set; }
        [JsonPropertyName("name")]
        public string? Name { get; set; }
        [JsonPropertyName("port")]
        public int Port { get; set; }
        [JsonPropertyName("hasPassword")]
        public bool HasPassword { get; set; }
        [JsonPropertyName("versionCode")]
        public int VersionCode { get; set; }
        [JsonPropertyName("majorVersionCode")]
        public int MajorVersionCode { get; set; }
        [JsonPropertyName("os")]
        public EN_OS OS { get; set; }
        /// <summary>
        /// Serialized as a number unless a converter says otherwise: None 0, Windows 1, MacOS 2,
        /// Linux 3.
        /// </summary>
        public enum EN_OS {
            None = 0,
            Windows,
            MacOS,
            Linux,
        }
        /// <summary>
        /// Defaults to local time when the object is created.
        /// </summary>
        [JsonPropertyName("time")]
        public DateTime Time { get; set; } = DateTime.Now;
        [JsonPropertyName("version")]
        public string Version { get; set; } = "";
    }
}
