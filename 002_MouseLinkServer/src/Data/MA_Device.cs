using System.Text.Json.Serialization;

namespace MouseLink.Server.Data
{
    public class MA_DeviceInfo
    {
        /// <summary>
        /// 裝置名稱
        /// </summary>
        public string? Name { set; get; }

        /// <summary>
        /// Ip位置
        /// </summary>
        public string? Ip { set; get; }

        /// <summary>
        /// Mac位置
        /// </summary>
        public string? Mac { set; get; }

        /// <summary>
        /// 通訊埠
        /// </summary>
        public int Port { set; get; }

        /// <summary>
        /// APP版號
        /// </summary>
        public string? Version { set; get; }

        /// <summary>
        /// APP版號編號
        /// </summary>
        public int VersionCode { set; get; }

        /// <summary>
        /// 目前的版本編號
        /// </summary>
        public int MajorVersionCode { set; get; }

        /// <summary>
        /// 裝置類型
        /// </summary>
        public enum EN_OS { Windows, MacOS, Android, IOS, Linux };

        public EN_OS OS { set; get; }

        /// <summary>
        /// 是否有密碼
        /// </summary>
        public bool HasPassword { set; get; }
    }

    public class MA_DeviceProgram
    {    
        public int Id { set; get; }

        public string? Name { set; get; }

        public string? Icon { set; get; }

        public bool UAC { set; get; }
    }
}
