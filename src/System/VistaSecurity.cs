using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Security.Principal;
using System.Windows.Forms;

namespace System {
    /// <summary>
    /// Administrator rights under User Account Control: the check, the shield on a button and the
    /// elevated restart of this executable.
    /// </summary>
    static class VistaSecurity {
        [DllImport("user32")]
        private static extern IntPtr SendMessage(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);

        private const int BCM_SETSHIELD = 0x160C;

        #region IsAdmin
        /// <summary>
        /// True when this process runs in the Windows built-in Administrator role.
        /// </summary>
        public static bool IsAdmin() {
            WindowsPrincipal principal = new WindowsPrincipal(WindowsIdentity.GetCurrent());
            return principal.IsInRole(WindowsBuiltInRole.Administrator);
        }
        #endregion IsAdmin

        #region AddShieldToButton
        /// <summary>
        /// Shows the elevation shield on the button; the shield needs the system flat style.
        /// </summary>
        public static void AddShieldToButton(Button b) {
            b.FlatStyle = FlatStyle.System;
            SendMessage(b.Handle, BCM_SETSHIELD, IntPtr.Zero, new IntPtr(1));
        }
        #endregion AddShieldToButton

        #region RestartElevated
        /// <summary>
        /// Starts this executable again with the arguments through the "runas" verb
        /// </summary>
        /// <param name="sArguments">Command line arguments</param>
        /// <returns>False when the start is refused (elevation prompt declined), true when started</returns>
        public static bool RestartElevated(string sArguments) {
            ProcessStartInfo startInfo = new ProcessStartInfo();
            startInfo.UseShellExecute = true;
            startInfo.WorkingDirectory = Environment.CurrentDirectory;
            startInfo.FileName = Application.ExecutablePath;
            startInfo.Arguments = sArguments;
            startInfo.Verb = "runas";
            try {
                Process.Start(startInfo);
            } catch (Win32Exception) {
                return false;
            }
            return true;
        }
        #endregion RestartElevated
    }
}
