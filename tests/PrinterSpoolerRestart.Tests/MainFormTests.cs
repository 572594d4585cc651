using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using PrinterSpoolerRestart;
using Xunit;

// The tests share the process environment (SERVICES_DIR) and the language file beside the exe.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PrinterSpoolerRestart.Tests {
    /// <summary>
    /// The window and the restart job, as Program joins them. Run as root, so the form restarts the
    /// service itself; the stand-in's services live in a temporary folder.
    /// </summary>
    public class MainFormTests : IDisposable {
        private readonly string sServices = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        private readonly List<string> messages = new List<string>();

        public MainFormTests() {
            Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");
            Directory.CreateDirectory(sServices);
            Environment.SetEnvironmentVariable("SERVICES_DIR", sServices);
        }

        public void Dispose() {
            Directory.Delete(sServices, true);
        }

        /// <summary>
        /// Closes each message box as it appears and keeps its text (Mono's MessageBoxForm); once
        /// a box has been closed, or after 15 seconds, the main form is closed too.
        /// </summary>
        private System.Windows.Forms.Timer CloseMessageBoxes(bool bCloseMainForm) {
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer() { Interval = 100 };
            int iTicks = 0;
            timer.Tick += delegate {
                foreach (Form form in Application.OpenForms) {
                    FieldInfo text = form.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
                    if (text != null) {
                        messages.Add(form.Text + ": " + text.GetValue(form));
                        form.Close();
                        return;
                    }
                }
                if (bCloseMainForm && (messages.Count > 0 || ++iTicks > 150)) {
                    timer.Stop();
                    Application.OpenForms[0].Close();
                }
            };
            timer.Start();
            return timer;
        }

        [Fact]
        public void WindowOpensWithTextsAndImage() {
            using (MainForm form = new MainForm(false)) {
                form.Show();
                Assert.Equal("Printer reset", form.Text);
                Assert.Equal("&Restart", form.Controls["btnRestart"].Text);
                Assert.Equal("Click the Restart button to restart the Printer Spooler.", form.Controls["lblText"].Text);
                Assert.Equal(48, ((PictureBox)form.Controls["pictureBox1"]).Image.Width);
            }
        }

        /// <summary>
        /// A spooler that is already stopped is only started.
        /// </summary>
        [Theory]
        [InlineData("Running", "Spooler Stopped|Spooler Running|")]
        [InlineData("Stopped", "Spooler Running|")]
        public void RestartSwitchRestartsSpooler(string sStatus, string sOutput) {
            string sSpooler = Path.Combine(sServices, "Spooler");
            File.WriteAllText(sSpooler, sStatus);
            StringWriter output = new StringWriter();
            TextWriter stdout = Console.Out;
            Console.SetOut(output);
            try {
                using (CloseMessageBoxes(true)) {
                    typeof(MainForm).Assembly.EntryPoint.Invoke(null, new object[] { new string[] { "/RESTART" } });
                }
            } finally {
                Console.SetOut(stdout);
            }
            Assert.Equal(sOutput.Replace("|", Environment.NewLine), output.ToString());
            Assert.Equal("Running", File.ReadAllText(sSpooler));
            Assert.Equal(new[] { "Printer restart: Printer Spooler restarted" }, messages);
        }

        [Fact]
        public void FailedRestartShowsErrorAndEnablesButton() {
            using (MainForm form = new MainForm(false))
            using (CloseMessageBoxes(false)) {
                form.Show();
                ((Button)form.Controls["btnRestart"]).PerformClick();
                Assert.Equal(new[] { "Printer restart: Service 'Spooler' is not installed on this computer." }, messages);
                Assert.True(form.Controls["btnRestart"].Enabled);
                Assert.True(form.Controls["lblText"].Visible);
                Assert.False(form.Controls["progressBar1"].Visible);
            }
        }
    }
}
