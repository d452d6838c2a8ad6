using MouseLink.MVVM.ViewModel;
using System.ComponentModel;
using System.Windows;

namespace MouseLink.MVVM {
    /// <summary>
    /// The window that hosts the pages. Closing it only hides it, so WinControlApi.Show can bring it
    /// back while the server runs.
    /// </summary>
    public class MainWindow : Window {
        public MainWindow(MainWindowViewModel viewModel) {
            DataContext = viewModel;
            Title = "MouseLink";
            Width = 480;
            Height = 360;
        }

        protected override void OnClosing(CancelEventArgs e) {
            e.Cancel = true;
            Hide();
        }
    }

    public static class WinControlApi {
        /// <summary>
        /// Brings the main window forward, restored if it was hidden or minimized. Runs on the WPF
        /// thread.
        /// </summary>
        public static void Show() {
            var window = Application.Current.MainWindow;
            window.Show();
            if (window.WindowState == WindowState.Minimized) {
                window.WindowState = WindowState.Normal;
            }
            window.Activate();
        }
    }
}
