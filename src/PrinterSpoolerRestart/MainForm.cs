/*
 * Restarts the Windows print spooler service, either when the button is clicked or right after the
 * form loads if it was built with the restart flag. Without admin rights, DoRestart passes
 * "/restart" to VistaSecurity.RestartElevated, and Program.Main reads that argument back as the
 * flag. With admin rights, the stop and start run on a worker thread while the UI thread keeps
 * pumping messages. The worker reports back only through the bSuccess and sError fields, which are
 * read after it ends. All visible texts come from MyRM.
 */
using System;
using System.Windows.Forms;
using System.ServiceProcess;
using System.Threading;

namespace PrinterSpoolerRestart {
    public partial class MainForm : Form {
        /// <summary>
        /// The flag is stored here and read later by MainForm_Load.
        /// </summary>
        public MainForm(bool bRestart) {
            m_bRestart = bRestart;
            InitializeComponent();
        }

        private void MainForm_Load(object sender, EventArgs e) {
            if (!VistaSecurity.IsAdmin()) {
                VistaSecurity.AddShieldToButton(btnRestart);
            }
            // Show comes before DoRestart so that a restart started from the command line has a
            // visible window while DoRestart loops.
            Show();
            LoadLanguageToScreen();
            if (m_bRestart) {
                DoRestart();
            }
        }

        private void btnRestart_Click(object sender, EventArgs e) {
            DoRestart();
        }

        #region LoadLanguageToScreen
        /// <summary>
        /// These texts replace the ones the designer resources applied; a key missing from the
        /// current language falls back as described in MyRM.GetString.
        /// </summary>
        void LoadLanguageToScreen() {
            this.Text = MyRM.GetString("strMainTitle");
            btnRestart.Text = MyRM.GetString("btnRestart");
            lblText.Text = MyRM.GetString("lblText");
        }
        #endregion LoadLanguageToScreen

        /// <summary>
        /// Restart the printer spooler
        /// </summary>
        private void DoRestart() {
            // In this branch the current instance restarts nothing itself; it only shows
            // strActionAborted when RestartElevated returns false.
            if (!VistaSecurity.IsAdmin()) {
                if (!VistaSecurity.RestartElevated("/restart")) {
                    MessageBox.Show(MyRM.GetString("strActionAborted"), MyRM.GetString("strTitle"), System.Windows.Forms.MessageBoxButtons.OK,
                        System.Windows.Forms.MessageBoxIcon.Exclamation);
                }
            } else {
                try {
                    this.Cursor = System.Windows.Forms.Cursors.WaitCursor;
                    Application.DoEvents();
                    Show();
                    BringToFront();
                    Application.DoEvents();
                    btnRestart.Enabled = false;
                    lblText.Visible = false;
                    progressBar1.Value = 0;
                    progressBar1.Style = ProgressBarStyle.Marquee;
                    progressBar1.Visible = true;
                    Thread thread = new Thread(RestartServiceThread);
                    thread.Start(this);
                    // Polling every 100 ms with DoEvents keeps the window repainting and the
                    // marquee moving; the button was disabled first, so clicks handled by DoEvents
                    // cannot start a second restart.
                    while (thread.IsAlive) {
                        Thread.Sleep(100);
                        Application.DoEvents();
                    }
                    progressBar1.Style = ProgressBarStyle.Blocks;
                    progressBar1.Value = 100;
                    // bSuccess and sError are written by the worker and are read only once IsAlive
                    // is false.
                    if (bSuccess) {
                        MessageBox.Show(MyRM.GetString("strSuccess"), MyRM.GetString("strTitle"), System.Windows.Forms.MessageBoxButtons.OK,
                            System.Windows.Forms.MessageBoxIcon.Information);
                    } else {
                        MessageBox.Show(sError, MyRM.GetString("strTitle"), System.Windows.Forms.MessageBoxButtons.OK,
                            System.Windows.Forms.MessageBoxIcon.Stop);
                    }
                } finally {
                    // Runs even if a message box throws, so the button and label always come back.
                    progressBar1.Enabled = false;
                    progressBar1.Visible = false;
                    lblText.Visible = true;
                    btnRestart.Enabled = true;
                    this.Cursor = System.Windows.Forms.Cursors.Default;
                    BringToFront();
                }
            }
        }

        /// <summary>
        /// Stops the service unless it is already stopped, waits up to 5 s for Stopped, pauses 2 s,
        /// then starts it and waits up to 5 s for Running. A timeout, a missing service or denied
        /// access throws, and the message lands in sError.
        /// </summary>
        private void RestartServiceThread(object dlg) {
            try {
                Application.DoEvents();
                using (ServiceController sc = new ServiceController("Spooler")) {
                    TimeSpan timeout = TimeSpan.FromMilliseconds(5 * 1000);
                    // A service that is already stopped, or has crashed, is only started.
                    if (sc.Status != ServiceControllerStatus.Stopped) {
                        sc.Stop();
                    }
                    sc.WaitForStatus(ServiceControllerStatus.Stopped, timeout);
                    Application.DoEvents();
                    Thread.Sleep(2000); // Wait 2 seconds before starting again
                    Application.DoEvents();
                    sc.Start();
                    sc.WaitForStatus(ServiceControllerStatus.Running, timeout);
                    Application.DoEvents();
                }
                bSuccess = true;
            } catch (Exception ex) {
                bSuccess = false;
                sError = ex.Message;
            }
        }
    }
}
