using System.Diagnostics;
using System.Text.RegularExpressions;

namespace MouseLink.MVVM.ViewModel {
    /// <summary>
    /// Whether Windows' firewall lets the server in, by the program's inbound rule.
    /// </summary>
    public class FirewallViewModel {
        private const string RuleName = "MouseLink";
        /// <summary>
        /// Null until first asked.
        /// </summary>
        public bool? Allow { get; set; }

        /// <summary>
        /// Allowed when netsh finds the inbound rule, enabled and with the action Allow.
        /// </summary>
        public void GetIsAllow() {
            using var netsh = Process.Start(new ProcessStartInfo("netsh", $"advfirewall firewall show rule name={RuleName} dir=in") {
                RedirectStandardOutput = true,
                CreateNoWindow = true,
            })!;
            string rule = netsh.StandardOutput.ReadToEnd();
            netsh.WaitForExit();
            Allow = netsh.ExitCode == 0
                && Regex.IsMatch(rule, @"^Enabled:\s+Yes\s*$", RegexOptions.Multiline)
                && Regex.IsMatch(rule, @"^Action:\s+Allow\s*$", RegexOptions.Multiline);
        }
    }
}
