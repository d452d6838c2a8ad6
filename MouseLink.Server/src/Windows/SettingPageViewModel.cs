using MouseLink.Insight;
using MouseLink.MVVM.Data;
using System.ComponentModel;
using System.Net.Http;

namespace MouseLink.MVVM.ViewModel {
    /// <summary>
    /// The update settings: "Update:CheckWhenOpen" (on by default) and "Update:Url", an address that
    /// answers with the newest version as plain text, such as "1.2.0".
    /// </summary>
    public class SettingPageViewModel : INotifyPropertyChanged {
        private static readonly HttpClient Http = new();
        private readonly IConfiguration configuration;
        private readonly MLocator locator;
        private bool hasUpdate;

        public event PropertyChangedEventHandler? PropertyChanged;

        public bool UpdateCheckWhenOpen { get; set; }

        public bool HasUpdate {
            get => hasUpdate;
            set {
                hasUpdate = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(HasUpdate)));
            }
        }

        public SettingPageViewModel(IConfiguration configuration, MLocator locator) {
            this.configuration = configuration;
            this.locator = locator;
            UpdateCheckWhenOpen = configuration.GetValue("Update:CheckWhenOpen", true);
        }

        /// <summary>
        /// Sets HasUpdate when the newest version is above this program's. Without an address there
        /// is nothing to ask.
        /// </summary>
        public async Task CheckUpdate() {
            string? url = configuration["Update:Url"];
            if (string.IsNullOrEmpty(url)) {
                return;
            }
            try {
                var newest = Version.Parse((await Http.GetStringAsync(url)).Trim());
                HasUpdate = newest > Version.Parse(locator.version);
            } catch (Exception ex) {
                AppInsight.Error(ex, "CheckUpdate");
            }
        }
    }
}
