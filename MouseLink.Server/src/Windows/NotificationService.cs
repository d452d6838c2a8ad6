using Notification.Wpf;

namespace MouseLink.MVVM.Service {
    /// <summary>
    /// The program's notifications, shown by NotificationManager on the WPF thread.
    /// </summary>
    public class NotificationService {
        public NotificationManager NotificationManager { get; } = new();

        public NotificationContent GetBaseContent() {
            return new NotificationContent() { Title = "MouseLink" };
        }
    }
}
