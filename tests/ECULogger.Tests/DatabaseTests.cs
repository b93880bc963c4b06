/*
 * Checks how CMainForm loads the sample device database into its virtual channel list: row counts
 * under each filter radio button, search patterns, column sorting and the notes label. These are
 * read through FormAccess from private fields such as databaseCache. CDeviceXML is also checked on
 * its own, for firmware-type tokens and for the errors it raises on broken or missing files. A
 * failed load in the form must leave no database behind, and the modal error box it raises is
 * closed by CloseMessageBoxes.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace ECULogger.Tests
{
    public class DatabaseTests
    {
        /// <summary>
        /// The sample database is read from a Databases folder under the test's base directory.
        /// </summary>
        static readonly string Sample = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Databases", "SampleLogger.xml");

        static string[] Listed(CMainForm form)
        {
            // databaseCache holds the rows the current filter and sort show; column 0 is the name.
            return FormAccess.Get<ListViewItem[]>(form, "databaseCache").Select(item => item.Text).ToArray();
        }

        static string[] Speeds(CMainForm form)
        {
            // Column 2 is the rate text, such as "200 Hz".
            return FormAccess.Get<ListViewItem[]>(form, "databaseCache").Select(item => item.SubItems[2].Text).ToArray();
        }

        [Fact]
        public void LoadingTheSampleFillsTheChannelListForEachFilter()
        {
            using (CMainForm form = new CMainForm())
            {
                // LoadDeviceDatabase returns true when the file loads.
                Assert.True((bool)FormAccess.Call(form, "LoadDeviceDatabase", Sample));

                ListView list = FormAccess.Get<ListView>(form, "lstViewChannels");
                Assert.Equal(13, list.VirtualListSize);   // "Filtered" (logger channels) is checked at start
                // Row columns are name, unit, rate and description; EngineSpeed's interval shows
                // as 200 Hz.
                Assert.Equal(new[] { "EngineSpeed", "rpm", "200 Hz", "Engine speed" }, list.Items[0].SubItems.Cast<ListViewItem.ListViewSubItem>().Select(s => s.Text));
                // The form records the file's last write time.
                Assert.Equal(File.GetLastWriteTime(Sample), FormAccess.Get<DateTime>(form, "m_lastModifiedDatabase"));

                FormAccess.Get<RadioButton>(form, "btnRadioAll").Checked = true;
                // All shows 15 rows, two more than the filtered list.
                Assert.Equal(15, list.VirtualListSize);
                FormAccess.Get<RadioButton>(form, "btnRadioOffsetCorrectable").Checked = true;
                Assert.Equal(new[] { "OilPressure", "LambdaBank1", "FuelPressure" }, Listed(form));

                // selecting a channel shows its notes (a virtual list keeps its selection in its window)
                IntPtr handle = list.Handle;
                list.Items[0].Selected = true;
                // The click handler is called directly, with the list as sender and no event
                // arguments.
                FormAccess.Call(form, "OnClickLstChannels", list, null);
                Assert.Equal("Zero it with the engine off.", FormAccess.Get<Label>(form, "txtChannelNotes").Text);
            }
        }

        [Fact]
        public void SearchPatternKeepsMatchingNamesAndTheirChannels()
        {
            using (CMainForm form = new CMainForm())
            {
                FormAccess.Call(form, "LoadDeviceDatabase", Sample);
                FormAccess.Get<RadioButton>(form, "btnRadioAll").Checked = true;
                TextBox search = FormAccess.Get<TextBox>(form, "edtSearchChannel");

                // Matching ignores case: temp matches the Temp ending.
                search.Text = "*temp";
                Assert.Equal(new[] { "CoolantTemp", "IntakeAirTemp" }, Listed(form));
                // the row's channel is the listed one, not the channel at that index in the database
                Assert.Equal("IntakeAirTemp", ((CDeviceXML.Channel_t)FormAccess.Get<ListView>(form, "lstViewChannels").Items[1].Tag).VarNameEN);
                // A star pattern must match the whole name: EngineSpeed starts with Engine but
                // does not end in s, while EngineHours does.
                search.Text = "Engine*s";
                Assert.Equal(new[] { "EngineHours" }, Listed(form));
                search.Text = "*Press*";
                Assert.Equal(new[] { "OilPressure", "FuelPressure" }, Listed(form));
                // Stars can sit in the middle: L at the start, l at the end and an a between.
                search.Text = "L*a*l";
                Assert.Equal(new[] { "LateralAccel" }, Listed(form));
                // Text with no star is not matched against the whole name: speed finds both names
                // that end in Speed.
                search.Text = "speed";
                Assert.Equal(new[] { "EngineSpeed", "VehicleSpeed" }, Listed(form));
                // An empty search lists all 15 rows under All.
                search.Text = "";
                Assert.Equal(15, Listed(form).Length);
            }
        }

        [Fact]
        public void ColumnClickSortsNumbersAsNumbersThenReverses()
        {
            using (CMainForm form = new CMainForm())
            {
                FormAccess.Call(form, "LoadDeviceDatabase", Sample);
                FormAccess.Get<RadioButton>(form, "btnRadioAll").Checked = true;

                FormAccess.Call(form, "OnClickColumnLstChannels", null, new ColumnClickEventArgs(2));
                // Rates sort by value, so 3 Hz comes before 25 Hz, where text order would put it
                // after.
                Assert.Equal(new[] { "1.5 Hz", "1.5 Hz", "1.5 Hz", "3 Hz", "6 Hz", "25 Hz", "50 Hz", "50 Hz", "50 Hz" }, Speeds(form).Take(9));
                Assert.Equal("200 Hz", Speeds(form).Last());

                // A second click on the same column reverses the order.
                FormAccess.Call(form, "OnClickColumnLstChannels", null, new ColumnClickEventArgs(2));
                Assert.Equal("200 Hz", Speeds(form).First());
                Assert.Equal("1.5 Hz", Speeds(form).Last());

                // A new column sorts ascending again after the earlier descending order.
                FormAccess.Call(form, "OnClickColumnLstChannels", null, new ColumnClickEventArgs(0));
                Assert.Equal("BatteryVoltage", Listed(form).First());
                Assert.Equal("VehicleSpeed", Listed(form).Last());
            }
        }

        [Fact]
        public void CheckEcutypeFindsTheFirmwareToken()
        {
            CDeviceXML db = new CDeviceXML(Sample);

            Assert.Equal(ecutype_t.euro8, db.CheckEcutype("EFI EURO8 LOGGER 2.10"));
            // EURO8PLUS is not read as EURO8; the longer token wins.
            Assert.Equal(ecutype_t.euro8plus, db.CheckEcutype("EFI EURO8PLUS LOGGER 1.00"));
            // Without a known token the type is unknown.
            Assert.Equal(ecutype_t.unknown, db.CheckEcutype("EFI LOGGER 2.10"));
        }

        [Fact]
        public void BrokenDatabaseIsRefusedAndLeavesNothingLoaded()
        {
            string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(folder);
            try
            {
                string sample = File.ReadAllText(Sample);
                string notxml = Path.Combine(folder, "notxml.xml");
                File.WriteAllText(notxml, "EngineSpeed;rpm;5");
                string nopagesize = Path.Combine(folder, "nopagesize.xml");
                File.WriteAllText(nopagesize, sample.Replace("<PageSize>256</PageSize>", ""));
                string badtype = Path.Combine(folder, "badtype.xml");
                File.WriteAllText(badtype, sample.Replace("type=\"decimalsigned\"", "type=\"float\""));

                // Each error message names what is missing or wrong.
                Assert.Contains("PageSize", Assert.Throws<ApplicationException>(() => new CDeviceXML(nopagesize)).Message);
                Assert.Contains("float", Assert.Throws<ApplicationException>(() => new CDeviceXML(badtype)).Message);
                // A missing file also becomes ApplicationException here.
                Assert.Throws<ApplicationException>(() => new CDeviceXML(Path.Combine(folder, "missing.xml")));

                using (CMainForm form = new CMainForm())
                {
                    // A good database is loaded first, so the checks below show that the bad load
                    // drops it too.
                    FormAccess.Call(form, "LoadDeviceDatabase", Sample);
                    bool loaded;
                    using (Timer closer = CloseMessageBoxes())
                        loaded = (bool)FormAccess.Call(form, "LoadDeviceDatabase", notxml);

                    Assert.False(loaded);
                    Assert.Null(FormAccess.Get<CDeviceXML>(form, "m_devicedatabase"));
                    Assert.Equal(0, FormAccess.Get<ListView>(form, "lstViewChannels").VirtualListSize);
                    // The type label falls back to its bare "Database:" text.
                    Assert.Equal("Database:", FormAccess.Get<Label>(form, "txtDatabaseEcuType").Text);
                }
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }

        // closes the modal error box as a user would, from the message loop it runs
        static Timer CloseMessageBoxes()
        {
            // A Windows Forms timer ticks on the UI thread's message loop, which the modal box
            // keeps running, so ticks arrive while LoadDeviceDatabase is blocked.
            Timer timer = new Timer { Interval = 200 };
            timer.Tick += (s, e) =>
            {
                // ToArray copies the list first, because closing a form changes
                // Application.OpenForms during the loop.
                foreach (Form open in Application.OpenForms.Cast<Form>().Where(f => !(f is CMainForm)).ToArray())
                    open.Close();
            };
            timer.Start();
            // The caller disposes the timer, which stops it.
            return timer;
        }
    }
}
