using System;
using System.Globalization;
using System.IO;
using System.Text;
using System.Threading;
using Xunit;

namespace PrinterSpoolerRestart.Tests {
    /// <summary>
    /// The language file beside the exe, read through Ini and the kernel32 stand-in. MyRM loads the
    /// languages once, so each case loads it in a fresh AppDomain, as a new process would.
    /// </summary>
    public class LanguageFileTests : IDisposable {
        private static readonly string sLangFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "PrinterSpoolerRestart.lang");

        public void Dispose() {
            File.Delete(sLangFile);
        }

        /// <summary>
        /// The texts of the keys as MyRM gives them under the culture, with the language file given;
        /// a key written "culture:key" is read from that culture's table.
        /// </summary>
        private static string[] LoadTexts(string sCulture, string sLang, params string[] keys) {
            File.WriteAllText(sLangFile, sLang, new UTF8Encoding(false));
            AppDomain domain = AppDomain.CreateDomain(sCulture, null, new AppDomainSetup() { ApplicationBase = AppDomain.CurrentDomain.BaseDirectory });
            try {
                domain.SetData("culture", sCulture);
                domain.SetData("keys", keys);
                domain.DoCallBack(ReadTexts);
                return (string[])domain.GetData("texts");
            } finally {
                AppDomain.Unload(domain);
            }
        }

        private static void ReadTexts() {
            AppDomain domain = AppDomain.CurrentDomain;
            Thread.CurrentThread.CurrentCulture = new CultureInfo((string)domain.GetData("culture"));
            domain.SetData("texts", Array.ConvertAll((string[])domain.GetData("keys"), key => key.Contains(":") ? MyRM.GetStringFromCulture(key.Split(':')[0], key.Split(':')[1]) : MyRM.GetString(key)));
        }

        [Fact]
        public void CultureWithoutBuiltInTableTakesItsSection() {
            string[] texts = LoadTexts("de-DE", "[nl]\nbtnRestart=&Opnieuw\n\n[de]\nstrMainTitle = Drucker zurücksetzen\nbtnRestart=&Neu starten\n",
                "strMainTitle", "btnRestart", "strTitle", "en:btnRestart");
            Assert.Equal(new[] { "Drucker zurücksetzen", "&Neu starten", "Printer restart", "&Restart" }, texts);
        }

        [Fact]
        public void FullCultureSectionWinsAndMissingKeysKeepBuiltInText() {
            string[] texts = LoadTexts("nl-NL", "[nl]\nbtnRestart=&Opnieuw\n[nl-NL]\nbtnRestart=&Nogmaals\n",
                "btnRestart", "lblText", "nl:btnRestart");
            Assert.Equal(new[] { "&Nogmaals", "Klik de Herstarten knop om de Printer Spooler te herstarten.", "&Herstarten" }, texts);
        }

        [Fact]
        public void ValueLongerThanFirstBufferIsReadWhole() {
            string sLong = new string('x', 3000) + "ü";
            string[] texts = LoadTexts("en-US", "[en]\nlblText=" + sLong + "\n", "lblText");
            Assert.Equal(new[] { sLong }, texts);
        }
    }
}
