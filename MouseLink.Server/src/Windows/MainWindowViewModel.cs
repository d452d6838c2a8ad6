namespace MouseLink.MVVM.ViewModel {
    /// <summary>
    /// The main window's data context.
    /// </summary>
    public class MainWindowViewModel {
    }
}
