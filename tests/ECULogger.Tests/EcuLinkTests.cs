/*
 * Drives CEcbClient and the ECU jobs of CMainForm against a CommServer that each test instance
 * starts in its constructor on CEcbClient.DefaultPort and stops in Dispose. Every test therefore
 * gets a fresh server and memory image. The form tests run inside WithForm, start jobs through
 * their handlers with Run or ReadConfigKey, and wait with Pump. Pump keeps the WinForms message
 * loop turning so the form's timer, the workers' completions and the Answer timer that dismisses
 * modal boxes all run on the test thread. Pointer reads the server's memory directly to see what
 * the jobs did to the logged range, and the last tests call CEcbClient alone.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using CommServerStandIn;
using Xunit;

namespace ECULogger.Tests
{
    /// <summary>
    /// The ECU link and the ECU jobs against the comm-server stand-in, hosted in the test on the
    /// default port with the sample image and the sample database.
    /// </summary>
    public class EcuLinkTests : IDisposable
    {
        const int CanId = 0x7E0;
        /// <summary>
        /// Addresses of two big-endian pointers that bound the logged data; equal values mean an
        /// empty log, which the write and erase checks look for.
        /// </summary>
        const uint DataBegin = 0x00013004, DataEnd = 0x00013008;
        static readonly string Sample = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Databases", "SampleLogger.xml");
        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own server loaded from
        /// the same image file.
        /// </summary>
        readonly CommServer m_server = new CommServer(Path.Combine(CommServer.Folder, "ecu-image.txt"));

        public EcuLinkTests()
        {
            m_server.Start(CEcbClient.DefaultPort);
        }

        public void Dispose()
        {
            m_server.Stop();
        }

        uint Pointer(uint address)
        {
            // Assembles four bytes most significant first, so the bytes 00 01 30 04 give
            // 0x00013004.
            return (uint)(m_server.Memory[address] << 24 | m_server.Memory[address + 1] << 16 | m_server.Memory[address + 2] << 8 | m_server.Memory[address + 3]);
        }

        // pumps the form's message loop (its 100 ms timer and the jobs' completions) until done
        static void Pump(Func<bool> done)
        {
            // Each pass runs the pending messages and then sleeps 5 ms; after 20 s the assertion
            // fails the test.
            Stopwatch sw = Stopwatch.StartNew();
            while (!done())
            {
                Assert.True(sw.ElapsedMilliseconds < 20000, "timed out");
                Application.DoEvents();
                System.Threading.Thread.Sleep(5);
            }
        }

        // answers the modal boxes as a user would, from the message loop they run: clicks the
        // given button where there is one, else closes the box (file dialogs, export dialog)
        static Timer Answer(string button)
        {
            // A WinForms timer ticks from the thread's message loop, so it still fires while a
            // modal box runs its own loop. It keeps firing every 100 ms until the caller disposes
            // it, so it also answers boxes that appear later.
            Timer timer = new Timer { Interval = 100 };
            timer.Tick += (s, e) =>
            {
                // ToArray copies the list first, because clicking or closing changes
                // Application.OpenForms during the loop.
                foreach (Form open in Application.OpenForms.Cast<Form>().Where(f => !(f is CMainForm)).ToArray())
                {
                    // The button is matched by its exact text; a box without such a button is
                    // closed instead, which leaves a modal box with the Cancel result.
                    Button b = open.Controls.OfType<Button>().FirstOrDefault(c => c.Text == button);
                    if (b != null)
                        b.PerformClick();
                    else
                        open.Close();
                }
            };
            timer.Start();
            return timer;
        }

        static string Status(CMainForm form)
        {
            return FormAccess.Get<Label>(form, "txtStatusMsg").Text;
        }

        // a form with the sample database, on standby when asked, closed as the user closes it
        // (the jobs finish first, the configuration is not saved)
        static void WithForm(bool standby, Action<CMainForm> test)
        {
            CMainForm form = new CMainForm();
            try
            {
                FormAccess.Call(form, "LoadDeviceDatabase", Sample);
                if (standby)
                    Pump(() => FormAccess.Get<ecustate_t>(form, "m_ecustate") == ecustate_t.ECU_STANDBY);
                test(form);
            }
            finally
            {
                using (Timer boxes = Answer("No"))
                    FormAccess.Call(form, "CMainForm_FormClosed", form, new FormClosedEventArgs(CloseReason.UserClosing));
                form.Dispose();
            }
        }

        // runs a job from its button or key and waits until the form releases the ECU; gives the
        // texts the status line showed meanwhile, as the timer's next tick may already have
        // replaced the job's own by the logger's state
        static List<string> Run(CMainForm form, string answer, string handler, params object[] args)
        {
            Label status = FormAccess.Get<Label>(form, "txtStatusMsg");
            List<string> shown = new List<string>();
            // Pump only checks the transfer flag, so a status text shown briefly between two
            // checks would be missed; the handler records every change instead.
            EventHandler collect = (s, e) => shown.Add(status.Text);
            status.TextChanged += collect;
            try
            {
                using (Timer boxes = Answer(answer))
                {
                    FormAccess.Call(form, handler, args);
                    Pump(() => !FormAccess.Get<bool>(form, "m_bDataTransferECU"));
                }
            }
            finally
            {
                // Removed in finally so that a failing job leaves no handler on the label for
                // later calls.
                status.TextChanged -= collect;
            }
            return shown;
        }

        // Ctrl+R once the read button is enabled again
        static List<string> ReadConfigKey(CMainForm form, string answer)
        {
            Pump(() => FormAccess.Get<Button>(form, "btnReadECUConfig").Enabled);
            return Run(form, answer, "OnKeyDownMainForm", form, new KeyEventArgs(Keys.Control | Keys.R));
        }

        static string[] Channels(CMainForm form)
        {
            CConfigurationFile config = FormAccess.Get<CConfigurationFile>(form, "m_configfile");
            // Each channel becomes its name, selected interval and an optional zero marker, such
            // as "OilPressure 20 zero", so that whole configurations compare as string arrays.
            return Enumerable.Range(0, config.GetNrOfChannels()).Select(i => config.GetChannel(i)).Select(c => c.channelName + " " + c.selectedSpeed + (c.zeroflag ? " zero" : "")).ToArray();
        }

        [Fact]
        public void StatusLineFollowsTheLinkToStandby()
        {
            // The server is down before the form exists, so the first state is offline, and each
            // later flag change moves the status one step nearer standby.
            m_server.Stop();
            WithForm(false, form =>
            {
                Pump(() => Status(form) == strings.txtStatusCommServerOffline);
                m_server.InterfaceOn = false;
                m_server.Start(CEcbClient.DefaultPort);
                Pump(() => Status(form) == strings.txtStatusInterfaceMissing);
                m_server.InterfaceOn = true;
                m_server.EcuOn = false;
                Pump(() => Status(form) == strings.txtStatusNoECU);
                // With the ECU back, the status reaches standby: 2510 frames * 640 ms = 1606.4 s,
                // shown as 00:26:46 with the tenths dropped.
                m_server.EcuOn = true;

                // 1044416 free bytes / 416 bytes a frame = 2510 frames of 640 ms
                Pump(() => Status(form) == strings.txtStatusStandbyLogger + " (" + strings.txtStatusRemaingCaptureTime + ": 00:26:46)");
                Assert.Equal("ECU: EURO8", FormAccess.Get<Label>(form, "txtDeviceEcuType").Text);
                Assert.Equal(strings.txtEcuTypeVerificationOK, FormAccess.Get<Label>(form, "txtEcuTypeVerification").Text);
            });
        }

        [Fact]
        public void ReadConfigGivesTheImageConfiguration()
        {
            WithForm(true, form =>
            {
                // The next timer tick may already have replaced the read job's own text, so it is
                // looked for among all the texts Run collected.
                Assert.Contains(strings.txtStatusReadConfigOK, ReadConfigKey(form, "OK"));
                Assert.Equal("EFI EURO8 LOGGER 2.10", FormAccess.Get<CECUConfiguration>(form, "m_ecuconfigfile").GetFirmwareName());
                // The image's five channels in form order with their intervals; only OilPressure
                // carries the zero flag.
                Assert.Equal(new[] { "EngineSpeed 10", "ThrottlePosition 10", "LambdaBank1 10", "CoolantTemp 20", "OilPressure 20 zero" }, Channels(form));
                // the offset-correctable list starts collapsed, its title carries the count
                Assert.Equal(strings.txtOffsetCorrChannels + ": 1", FormAccess.Get<Label>(form, "txtTitleOffsetCorrChannels").Text);

                // the live zero value of OilPressure is kept raw (12) and shown scaled: 12 / 100
                CConfigurationFile config = FormAccess.Get<CConfigurationFile>(form, "m_configfile");
                ListView offsetlist = FormAccess.Get<ListView>(form, "lstViewOffsetCorrChannels");
                // This polls because the live zero value arrives after the read has finished. The
                // expected text goes through String.Format without a culture, so it uses the
                // current culture's decimal separator.
                Pump(() => config.GetOffsetCorrectableChannel(0).zeroconst == 12f && offsetlist.Items[0].SubItems[2].Text == String.Format("{0}", 0.12f));
            });
        }

        [Fact]
        public void LoadingAConfigurationWaitsForTheRunningPeriodicJob()
        {
            WithForm(true, form =>
            {
                ReadConfigKey(form, "OK");
                BackgroundWorker periodic = FormAccess.Get<BackgroundWorker>(form, "m_ecujob_periodic");
                BackgroundWorker connection = FormAccess.Get<BackgroundWorker>(form, "m_ecujob_connection");
                CConfigurationFile live = FormAccess.Get<CConfigurationFile>(form, "m_configfile");
                // Starts from a quiet form, with the live zero value read and neither worker busy,
                // so the run below is the only one.
                Pump(() => live.GetOffsetCorrectableChannel(0).zeroconst == 12f && !periodic.IsBusy && !connection.IsBusy);

                // a periodic job held at its live zero read (the stand-in answers under a lock on
                // its memory) while the stored configuration, zero constant 0, is loaded again
                FormAccess.Set(form, "m_bDataTransferECU", true);
                // held lets release run only once: both the tick and the finally may call it, and
                // a second Monitor.Exit without an Enter would throw.
                bool held = true;
                Action release = () => { if (held) { held = false; System.Threading.Monitor.Exit(m_server.Memory); } };
                // The lock is taken on the test thread; the timer tick and the finally run on that
                // same thread, which Monitor.Exit requires.
                System.Threading.Monitor.Enter(m_server.Memory);
                using (Timer timer = new Timer { Interval = 200 })
                {
                    try
                    {
                        // The periodic job now waits for the server's answer until the lock is
                        // released.
                        periodic.RunWorkerAsync(false);
                        // The tick can fire only while LoadECUConfigChannels lets messages
                        // through; it then lets the server answer the held request about 200 ms
                        // after the start.
                        timer.Tick += (s, e) => release();
                        timer.Start();
                        FormAccess.Call(form, "LoadECUConfigChannels");
                    }
                    finally
                    {
                        release();
                    }
                }
                Pump(() => !periodic.IsBusy);
                // 0 is the stored configuration's zero constant; a 12 here would mean the held
                // periodic job wrote its live value after the load.
                Assert.Equal(0f, FormAccess.Get<CConfigurationFile>(form, "m_configfile").GetOffsetCorrectableChannel(0).zeroconst);
            });
        }

        [Fact]
        public void WriteConfigThenReadConfigGivesItBack()
        {
            // Without this grant the write fails, as the permission test shows.
            m_server.GrantPermission("CHANGECONFIG");
            WithForm(true, form =>
            {
                ReadConfigKey(form, "OK");
                CConfigurationFile config = FormAccess.Get<CConfigurationFile>(form, "m_configfile");
                CDeviceXML db = FormAccess.Get<CDeviceXML>(form, "m_devicedatabase");
                Assert.True(config.AddChannel(CConfigurationFile.FromDatabaseChannel(db.GetChannel(5), true), 32, 16));  // VehicleSpeed, 20 ms
                Assert.True(config.UpdateSelectedChannelLoggingSpeed(0, 5, 16));   // EngineSpeed to 200 Hz
                // A snapshot of the edited configuration, to compare with what the ECU gives back.
                string[] written = Channels(form);

                Assert.Contains(strings.txtStatusWriteConfigOK, Run(form, "OK", "ClickedBtnWriteECUConfig", form, EventArgs.Empty));
                // writing clears the log
                Assert.Equal(Pointer(DataBegin), Pointer(DataEnd));

                // This second read is answered No where the first was answered OK. The channel
                // list must match the snapshot exactly, order and intervals included.
                Assert.Contains(strings.txtStatusReadConfigOK, ReadConfigKey(form, "No"));
                Assert.Equal(written, Channels(form));
            });
        }

        [Fact]
        public void ReverseAndPitlaneDownloadsLeaveTheLogInTheDumpThenEraseEmptiesIt()
        {
            m_server.GrantPermission("DOWNLOAD");
            // The logged bytes are taken from the server image before any job runs, as the range
            // between the two pointers.
            byte[] logged = m_server.Memory.Skip((int)Pointer(DataBegin)).Take((int)(Pointer(DataEnd) - Pointer(DataBegin))).ToArray();
            WithForm(true, form =>
            {
                string dumps = FormAccess.Get<UserSettings>(form, "m_usersettings").getStoragePathDumpFile();
                Action<bool> checkDump = reverse =>
                {
                    // Single fails the test if a download left more or fewer than one dump;
                    // deleting the dump lets the next check see only the next download.
                    string dump = Directory.GetFiles(dumps, "dump_*.bin").Single();
                    (byte[] data, int start, int end, bool reversed, DateTime time) = new CECUConfiguration(null, Encoding.GetEncoding(1252)).LoadECUConfigDump(dump);
                    // Only the range the loader reports is compared, so the buffer may be longer
                    // than the data.
                    Assert.Equal(logged, data.Skip(start).Take(end - start));
                    Assert.Equal(reverse, reversed);
                    File.Delete(dump);
                };

                // newest first ("R"), no erase
                Run(form, "No", "ClickedBtnReadDataReverse", form, EventArgs.Empty);
                checkDump(true);

                // pit-lane mode (Ctrl+P) waits for the ECU, then downloads forward and erases
                m_server.EcuOn = false;
                Pump(() => Status(form) == strings.txtStatusNoECU);
                // Yes answers each box that the pit-lane run raises while it waits, downloads and
                // erases.
                using (Timer boxes = Answer("Yes"))
                {
                    FormAccess.Call(form, "OnKeyDownMainForm", form, new KeyEventArgs(Keys.Control | Keys.P));
                    Pump(() => Status(form) == strings.txtStatusPitlaneMode);
                    m_server.EcuOn = true;
                    // Waits both for a dump file and for the transfer flag to clear before the
                    // checks below.
                    Pump(() => Directory.GetFiles(dumps, "dump_*.bin").Any() && !FormAccess.Get<bool>(form, "m_bDataTransferECU"));
                }
                Assert.False(FormAccess.Get<bool>(form, "m_bPitlaneModeActive"));
                checkDump(false);
                // Equal pointers show that the erase left the log empty.
                Assert.Equal(Pointer(DataBegin), Pointer(DataEnd));
            });
        }

        [Fact]
        public void FullDiskEndsTheDownloadWithTheError()
        {
            m_server.GrantPermission("DOWNLOAD");
            WithForm(true, form =>
            {
                // every dump name of the next minute leads to a full disk
                string dumps = FormAccess.Get<UserSettings>(form, "m_usersettings").getStoragePathDumpFile();
                // Dump names carry the time to the second, so links run from 2 s before to 59 s
                // after now, covering whichever second the job uses.
                DateTime now = DateTime.Now;
                string[] names = Enumerable.Range(-2, 62).Select(s => Path.Combine(dumps, string.Format("dump_{0:yyyyMMdd_HHmmss}.bin", now.AddSeconds(s)))).ToArray();
                try
                {
                    foreach (string name in names)
                        Process.Start("ln", "-s /dev/full " + name).WaitForExit();
                    Assert.Contains(strings.txtStatusReadLoggerDataErr, Run(form, "OK", "ClickedBtnReadData", form, EventArgs.Empty));
                }
                finally
                {
                    // File.Delete on a symbolic link removes the link itself, not the device.
                    foreach (string name in names)
                        File.Delete(name);
                }
            });
        }

        [Fact]
        public void WithoutPermissionWriteAndDownloadStopAtTheMessage()
        {
            // A copy of the whole memory image, compared byte for byte afterwards.
            byte[] memory = m_server.Memory.ToArray();
            WithForm(true, form =>
            {
                // This test grants no permission, so both jobs stop at their error status.
                Assert.Contains(strings.txtStatusWriteConfigErr, Run(form, "OK", "ClickedBtnWriteECUConfig", form, EventArgs.Empty));
                Assert.Contains(strings.txtStatusReadLoggerDataErr, Run(form, "OK", "ClickedBtnReadData", form, EventArgs.Empty));
            });
            // the logger was neither stopped nor written
            Assert.Equal(memory, m_server.Memory);
        }

        [Fact]
        public void ReadsAndWritesInBlocksWithOffsets()
        {
            CEcbClient client = new CEcbClient();
            // channel info and CRC, read as the read-config job does: block address, moving offset
            byte[] buffer = new byte[1762];
            for (int offset = 0; offset < buffer.Length; offset += 256)
                client.readECUMemory(CanId, ref buffer, offset, 0x00012000, Math.Min(256, buffer.Length - offset));
            Assert.Equal(m_server.Memory.Skip(0x00012000).Take(1762), buffer);

            // the table entry's address in both byte orders, and its size byte
            Assert.Equal((0x00011000u, (byte)38, 0), client.GetStaticTableChannelInfo(CanId, 0x00010000, 0, true));
            Assert.Equal((0x00100100u, (byte)38, 0), client.GetStaticTableChannelInfo(CanId, 0x00010000, 0, false));
            // 1760 is the channel-info record area, 55 * 32.
            Assert.Equal(((short)1760, 0), client.readSHORTFromECU(CanId, 0x0001300C, true));

            byte[] block = { 1, 2, 3, 4, 5, 6, 7, 8 };
            // Offset 4 selects block bytes 5 to 8 and also moves the target to 0x00015004; the
            // four bytes before it and the byte after stay zero.
            Assert.Equal((0, 0, 0), client.writeECUMemoryAck(CanId, ref block, 4, 0x00015000, 4));
            Assert.Equal(new byte[] { 0, 0, 0, 0, 5, 6, 7, 8, 0 }, m_server.Memory.Skip(0x00015000).Take(9));
        }

        [Fact]
        public void NoEcuGivesMaxValueAndReadsFail()
        {
            CEcbClient client = new CEcbClient();
            m_server.EcuOn = false;
            // Without an ECU the address comes back as uint.MaxValue with 3, while a direct byte
            // read throws.
            Assert.Equal((uint.MaxValue, 3), client.GetStaticTableAddress(CanId));
            Assert.Throws<ApplicationException>(() => client.readBYTEFromECU(CanId, 0x00013001));

            m_server.EcuOn = true;
            Assert.Equal((0x00010000u, 0), client.GetStaticTableAddress(CanId));
        }

        [Fact]
        public void LostCommServerThrowsAndReconnects()
        {
            CEcbClient client = new CEcbClient();
            // With the server stopped, each of these calls throws or returns false, and a new
            // CEcbClient cannot even be constructed.
            m_server.Stop();
            Assert.Throws<ApplicationException>(() => client.IsInterfaceConnected());
            Assert.False(client.ConnectToCommServer());
            Assert.Throws<ApplicationException>(() => new CEcbClient());

            m_server.Start(CEcbClient.DefaultPort);
            // The same client object reconnects once the server runs again, and it takes up the
            // server's folder as commServerPath.
            Assert.True(client.ConnectToCommServer());
            Assert.Equal(CommServer.Folder, client.commServerPath);
            Assert.True(client.IsInterfaceConnected());
        }
    }
}
