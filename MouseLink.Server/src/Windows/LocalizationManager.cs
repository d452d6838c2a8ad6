using System.Resources;

namespace MouseLink.MVVM.Localization {
    /// <summary>
    /// The program's strings, from LocalizationManager.resx, in the UI culture where a translation
    /// ships.
    /// </summary>
    public static class LocalizationManager {
        private static readonly ResourceManager Strings = new(typeof(LocalizationManager));

        public static string? GetLoc(string key) => Strings.GetString(key);
    }
}
