// Stand-in for the WPF-UI package (Wpf.Ui), which the registry here doesn't serve: only the navigation
// that MouseLink calls, written from those calls. A page, made by the program's service provider, is
// shown as the content of the main window.
using Microsoft.Extensions.DependencyInjection;
using System.Windows;

namespace Wpf.Ui {
    public interface INavigationService {
        bool Navigate(Type pageType);
    }

    public class NavigationService : INavigationService {
        private readonly IServiceProvider serviceProvider;

        public NavigationService(IServiceProvider serviceProvider) {
            this.serviceProvider = serviceProvider;
        }

        /// <summary>
        /// Runs on the WPF thread.
        /// </summary>
        public bool Navigate(Type pageType) {
            Application.Current.MainWindow.Content = serviceProvider.GetRequiredService(pageType);
            return true;
        }
    }
}
