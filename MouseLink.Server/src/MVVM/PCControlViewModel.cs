using MouseLink.Insight;
using System.Diagnostics;

namespace MouseLink.MVVM.ViewModel {
    /// <summary>
    /// Power control with Windows' own commands. Shutdown only ends the app's telemetry run; the
    /// caller then shuts the PC down.
    /// </summary>
    public class PCControlViewModel {
        public Task Shutdown() => AppInsight.ShutdownLogging();
        public Task Restart() => Run("shutdown", "/r /t 0");
        public Task Sleep() => Run("rundll32.exe", "powrprof.dll,SetSuspendState 0,1,0");
        public Task Logout() => Run("shutdown", "/l");

        private static Task Run(string fileName, string arguments) => Process.Start(fileName, arguments).WaitForExitAsync();
    }
}
