using System.Text.Json.Serialization;

namespace MouseLink.Server.Data {
    /// <summary>
    /// Device description with camelCase JSON names.
    /// </summary>
    public class MA_DeviceInfo {
        /// <summary>
        /// Ip位置
        /// </summary>
        [JsonPropertyName("ip")]
        public string? Ip { get; set; }
        /// <summary>
        /// Mac位置
        /// </summary>
        [JsonPropertyName("mac")]
        public string? Mac { get; set; }
        /// <summary>
        /// 裝置名稱
        /// </summary>
        [JsonPropertyName("name")]
        public string? Name { get; set; }
        /// <summary>
        /// 通訊埠
        /// </summary>
        [JsonPropertyName("port")]
        public int Port { get; set; }
        /// <summary>
        /// 是否有密碼
        /// </summary>
        [JsonPropertyName("hasPassword")]
        public bool HasPassword { get; set; }
        /// <summary>
        /// APP版號編號
        /// </summary>
        [JsonPropertyName("versionCode")]
        public int VersionCode { get; set; }
        /// <summary>
        /// 目前的版本編號
        /// </summary>
        [JsonPropertyName("majorVersionCode")]
        public int MajorVersionCode { get; set; }
        /// <summary>
        /// 裝置類型
        /// </summary>
        [JsonPropertyName("os")]
        public EN_OS OS { get; set; }
        /// <summary>
        /// Serialized as a number unless a converter says otherwise: None 0, Windows 1, MacOS 2,
        /// Linux 3, Android 4, IOS 5.
        /// </summary>
        public enum EN_OS {
            None = 0,
            Windows,
            MacOS,
            Linux,
            Android,
            IOS,
        }
        /// <summary>
        /// Defaults to local time when the object is created.
        /// </summary>
        [JsonPropertyName("time")]
        public DateTime Time { get; set; } = DateTime.Now;
        /// <summary>
        /// APP版號
        /// </summary>
        [JsonPropertyName("version")]
        public string Version { get; set; } = "";
    }
}
