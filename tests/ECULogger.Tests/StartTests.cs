/*
 * Builds the main form against a fresh settings folder and checks what starting leaves behind: the
 * title, the settings file, the storage folders, an offline status after one timer tick, and a
 * temp log that records the start. The environment variable and the folder are restored and
 * removed even if an assertion fails.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Xunit;

namespace ECULogger.Tests
{
    public class StartTests
    {
        /// <summary>
        /// The start as the program joins it: settings in a fresh application-data folder (Mono
        /// takes it from XDG_CONFIG_HOME), no device database, no comm server.
        /// </summary>
        [Fact]
        public void StartCreatesSettingsAndLogAndShowsCommServerOffline()
        {
            // A new GUID for each run keeps the folder unique, so no run inherits settings from
            // another.
            string appdata = Path.Combine(Path.GetTempPath(), "ECULoggerStart" + Guid.NewGuid().ToString("N"));
            string saved = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
            // This is set before the form is constructed, because the constructor already writes
            // settings.txt under this folder.
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", appdata);
            try
            {
                string logfile;
                using (CMainForm form = new CMainForm())
                {
                    Assert.Equal("ECU Logger v5.4", form.Text);
                    Assert.True(File.Exists(Path.Combine(appdata, "ECULogger", "settings.txt")));
                    UserSettings settings = FormAccess.Get<UserSettings>(form, "m_usersettings");
                    Assert.True(Directory.Exists(settings.getStoragePathDatabase()));
                    Assert.True(Directory.Exists(settings.getStoragePathConfig()));
                    Assert.True(Directory.Exists(settings.getStoragePathDatalog()));
                    Assert.True(Directory.Exists(settings.getStoragePathDumpFile()));

                    // Calls the timer handler directly with the form as sender; with no comm
                    // server running, one tick sets the status label to the offline text.
                    FormAccess.Call(form, "PeriodicTimer100Msec", form, EventArgs.Empty);
                    Assert.Equal(strings.txtStatusCommServerOffline, FormAccess.Get<Label>(form, "txtStatusMsg").Text);

                    // The log path is captured while the form is still open, because the file is
                    // only read after disposing the form closes it.
                    logfile = ((FileStream)FormAccess.Get<StreamWriter>(form, "m_tempfile").BaseStream).Name;
                }
                // closing the form closes the temp log file
                Assert.Contains("ECULogger Started", File.ReadAllText(logfile));
                File.Delete(logfile);
            }
            finally
            {
                Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", saved);
                Directory.Delete(appdata, true);
            }
        }
    }
}
