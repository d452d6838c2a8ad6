/*
 * Sends WM_APPCOMMAND messages through a hidden form that runs its own message loop on a
 * background STA thread. The first Send starts that thread and blocks until the loop is running.
 * Each Send then marshals to the form's thread and posts the command to the form's own handle.
 * Cleanup stops the loop, and a later Send starts a fresh one.
 */
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using WindowsApplication = System.Windows.Forms.Application;

namespace MouseLink.Server.Method {
    public static class AppCommand {
        private static Form? frm;
        /// <summary>
        /// One auto-reset event serves both startup and Cleanup, so each Set wakes exactly one
        /// waiter.
        /// </summary>
        private static AutoResetEvent formSignal = new(false);
        private const int WM_APPCOMMAND = 0x0319;

        [DllImport("user32.dll", EntryPoint = "SendMessage")]
        private static extern IntPtr SendMessage(IntPtr hWnd, int msg, IntPtr wp, IntPtr lp);

        /// <summary>
        /// Not serialized between callers, so two first calls at once could each start a thread.
        /// </summary>
        public static void Send(AppCommands cmd) {
            if (frm == null) Initialize();
            _ = frm.Invoke(new MethodInvoker(() => {
                // WM_APPCOMMAND takes the command in the high word of lParam, so a command value
                // of 8 becomes 0x80000.
                _ = SendMessage(frm.Handle, WM_APPCOMMAND, frm.Handle, (int)cmd << 16);
            }));
        }

        private static void Initialize() {
            ThreadStart ts = new(() => {
                frm = new();
                // Reading Handle forces the window to be created on this thread before any Invoke
                // targets it.
                _ = frm.Handle;

                // This callback runs only once Application.Run is pumping messages, so Initialize
                // returns only when Invoke can succeed.
                frm.BeginInvoke(new MethodInvoker(() => {
                    formSignal.Set();
                }));
                WindowsApplication.Run();
            });

            Thread t = new(ts);
            t.SetApartmentState(ApartmentState.STA);
            t.IsBackground = true;
            t.Start();
            formSignal.WaitOne();
        }

        /// <summary>
        /// Waits until the form's thread has closed the form and left its loop, then clears frm so
        /// the next Send reinitializes.
        /// </summary>
        public static void Cleanup() {
            if (frm != null) {
                frm.BeginInvoke(new MethodInvoker(() => {
                    frm.Close();
                    WindowsApplication.ExitThread();
                    formSignal.Set();
                }));
                formSignal.WaitOne();
                frm = null;
            }
        }
    }
}
