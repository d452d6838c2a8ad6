namespace MouseLink.MVVM.Data {
    /// <summary>
    /// The program's version, from the build.
    /// </summary>
    public class MLocator {
        private static readonly Version Version = typeof(MLocator).Assembly.GetName().Version!;
        public string version { get; } = Version.ToString(3);
        public int majorVersonCode { get; } = Version.Major;
    }
}
