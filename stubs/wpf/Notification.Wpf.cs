// Stand-in for the Notification.Wpf package, which the registry here doesn't serve: only the members
// that MouseLink calls, written from those calls. A notification is a small topmost window at the
// bottom right of the screen that shows the message, image and button, and closes on time.
using Notification.Wpf.Classes;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;

namespace Notification.Wpf {
    public class NotificationContent {
        public string? Title { get; set; }
        public string? Message { get; set; }
        public bool CloseOnClick { get; set; } = true;
        public NotificationImage? Image { get; set; }
        public object? LeftButtonContent { get; set; }
        public Action? LeftButtonAction { get; set; }
    }

    public class NotificationManager {
        /// <summary>
        /// Runs on the WPF thread. A click on the notification runs onClick, and closes it when both
        /// CloseOnClick and content.CloseOnClick allow; the button runs its action and closes it.
        /// </summary>
        public void Show(NotificationContent content, string areaName = "", TimeSpan? expirationTime = null, Action? onClick = null,
            Action? onClose = null, bool CloseOnClick = true, bool ShowXbtn = true) {
            var window = new Window() {
                Title = content.Title ?? "",
                WindowStyle = ShowXbtn ? WindowStyle.ToolWindow : WindowStyle.None,
                ResizeMode = ResizeMode.NoResize,
                SizeToContent = SizeToContent.WidthAndHeight,
                MaxWidth = 420,
                Topmost = true,
                ShowActivated = false,
            };
            var panel = new DockPanel() { Margin = new Thickness(12) };
            if (content.Image != null) {
                var image = new Image() { Source = content.Image.Source, MaxWidth = 120, MaxHeight = 120, Margin = new Thickness(0, 0, 12, 12) };
                DockPanel.SetDock(image, Dock.Left);
                panel.Children.Add(image);
            }
            if (content.LeftButtonAction != null) {
                var button = new Button() { Content = content.LeftButtonContent, Margin = new Thickness(0, 8, 0, 0), HorizontalAlignment = HorizontalAlignment.Left };
                button.Click += (_, _) => {
                    content.LeftButtonAction();
                    window.Close();
                };
                DockPanel.SetDock(button, Dock.Bottom);
                panel.Children.Add(button);
            }
            panel.Children.Add(new TextBlock() { Text = content.Message, TextWrapping = TextWrapping.Wrap });
            window.Content = panel;

            var timer = new DispatcherTimer() { Interval = expirationTime ?? TimeSpan.FromSeconds(5) };
            timer.Tick += (_, _) => window.Close();
            window.MouseLeftButtonUp += (_, _) => {
                onClick?.Invoke();
                if (CloseOnClick && content.CloseOnClick) {
                    window.Close();
                }
            };
            window.Closed += (_, _) => {
                timer.Stop();
                onClose?.Invoke();
            };
            window.Loaded += (_, _) => {
                window.Left = SystemParameters.WorkArea.Right - window.ActualWidth;
                window.Top = SystemParameters.WorkArea.Bottom - window.ActualHeight;
            };
            window.Show();
            timer.Start();
        }
    }
}

namespace Notification.Wpf.Classes {
    public enum ImagePosition { Left }

    public class NotificationImage {
        public ImageSource? Source { get; set; }
        public ImagePosition Position { get; set; }
    }
}
