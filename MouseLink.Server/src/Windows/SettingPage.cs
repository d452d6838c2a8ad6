/*
 * Builds the settings page in code: a version line from MLocator and an update notice whose
 * visibility is bound to SettingPageViewModel.HasUpdate.
 */
using MouseLink.MVVM.Data;
using MouseLink.MVVM.Localization;
using MouseLink.MVVM.ViewModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace MouseLink.MVVM.Pages {
    /// <summary>
    /// Shows this program's version and, once SettingPageViewModel has found one, that an update is
    /// available.
    /// </summary>
    public class SettingPage : Page {
        public SettingPage(SettingPageViewModel viewModel, MLocator locator) {
            DataContext = viewModel;
            var update = new TextBlock() { Text = LocalizationManager.GetLoc("t_update_available") };
            // HasUpdate raises PropertyChanged, so the notice appears when a later CheckUpdate
            // finds a newer version; until then false maps to Collapsed and the notice takes no
            // space.
            update.SetBinding(VisibilityProperty, new Binding(nameof(SettingPageViewModel.HasUpdate)) { Converter = new BooleanToVisibilityConverter() });
            Content = new StackPanel() {
                Margin = new Thickness(16),
                Children = { new TextBlock() { Text = $"MouseLink {locator.version}" }, update },
            };
        }
    }
}
