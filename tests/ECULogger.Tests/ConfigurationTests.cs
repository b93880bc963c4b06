/*
 * Exercises CConfigurationFile, the logger channel configuration, and the CMainForm lists built
 * from it, with xUnit. DbChannel makes database entries, and Add turns each into a configuration
 * channel and asserts the addition succeeds. Sample builds a five-channel configuration that most
 * cases start from. The configuration cases check counts and byte sizes per rate, the log frame,
 * rate changes against limits, moves to the offset-correctable list, trigger tracking and a
 * save/load round trip. The form cases place a configuration in the form's private field through
 * FormAccess, call private handlers by name, and read back list views and labels.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace ECULogger.Tests
{
    public class ConfigurationTests
    {
        // sample database channels (Databases/SampleLogger.xml): name, table index, size, typical interval
        static CDeviceXML.Channel_t DbChannel(string name, uint tabadr, byte size, uint interval, channeltype_t type = channeltype_t.decimalunsigned)
        {
            // The rate tests read the interval this way: 5 gives 200 Hz, 10 gives 100 Hz, 20 gives
            // 50 Hz, 160 gives 6 Hz, 320 gives 3 Hz and 640 gives 1.5 Hz. Address is 0x4000 plus
            // the table index, and Unit and Description carry the index and name, so form columns
            // can be matched to a channel.
            return new CDeviceXML.Channel_t
            {
                VarNameEN = name, TabAdr = tabadr, Address = 0x4000 + tabadr, Size = size, TypicalInterval = interval,
                Type = type, Unit = "u" + tabadr, Description = "d " + name, Notes = "n", Gain1 = 1, Offset2 = 1, Max = 100
            };
        }

        static CConfigurationFile Add(CConfigurationFile config, params CDeviceXML.Channel_t[] channels)
        {
            foreach (CDeviceXML.Channel_t ch in channels)
            {
                // 32 and 16 are the channel limit and the per-rate-group byte limit, as the
                // full-group cases show. They are wide enough here that a refusal fails the
                // calling test. The true argument gives the static-table form of the channel,
                // whose address is not taken from the entry.
                Assert.True(config.AddChannel(CConfigurationFile.FromDatabaseChannel(ch, true), 32, 16));
            }
            return config;
        }

        static CConfigurationFile Sample()
        {
            // Position matters, since later cases use indexes: EngineSpeed 0, ThrottlePosition 1,
            // CoolantTemp 2, OilPressure 3, LambdaBank1 4. By interval: EngineSpeed 200 Hz,
            // ThrottlePosition and LambdaBank1 100 Hz, OilPressure 50 Hz, CoolantTemp 6 Hz.
            return Add(new CConfigurationFile(null),
                DbChannel("EngineSpeed", 20, 2, 5), DbChannel("ThrottlePosition", 21, 1, 10),
                DbChannel("CoolantTemp", 22, 1, 160, channeltype_t.decimalsigned), DbChannel("OilPressure", 23, 2, 20),
                DbChannel("LambdaBank1", 24, 2, 10, channeltype_t.decimalsigned));
        }

        [Fact]
        public void AddDatabaseChannelsGivesRatesSizesAndLogFrame()
        {
            CConfigurationFile config = new CConfigurationFile(null);
            // An empty configuration has a zero frame, with no bytes and no period.
            Assert.Equal((0u, 0u), config.GetLogFrameSize());
            config = Sample();

            Assert.True(config.IsModified());
            Assert.Equal(5, config.GetNrOfSelectedChannels());
            // Counts per band from the intervals: EngineSpeed at 200 Hz, ThrottlePosition and
            // LambdaBank1 at 100 Hz, OilPressure at 50 Hz, none at 25 Hz and CoolantTemp at 6 Hz.
            Assert.Equal(new uint[] { 1, 2, 1, 0, 1 }, new[] { config.Get200HzCount(), config.Get100HzCount(), config.Get50HzCount(), config.Get25HzCount(), config.Get6HzCount() });
            // Sizes add byte widths per band: 2 at 200 Hz, 1 + 2 = 3 at 100 Hz, 2 at 50 Hz,
            // nothing at 12 Hz and 1 at 6 Hz.
            Assert.Equal(new uint[] { 2, 3, 2, 0, 1 }, new[] { config.Get200HzSize(), config.Get100HzSize(), config.Get50HzSize(), config.Get12HzSize(), config.Get6HzSize() });
            // 2*128 + 3*64 + 2*32 + 1*4 bytes in 640 ms
            Assert.Equal((516u, 640u), config.GetLogFrameSize());

            // the same channel again is refused; a non static-table channel keeps its RAM address
            Assert.False(config.AddChannel(CConfigurationFile.FromDatabaseChannel(DbChannel("EngineSpeed", 20, 2, 5), true), 32, 16));
            // 0x4000 plus table index 21 gives 0x4015.
            Assert.Equal(0x4015u, CConfigurationFile.FromDatabaseChannel(DbChannel("X", 21, 1, 10), false).channelAddress);
        }

        [Fact]
        public void OffsetCorrectableChannelsFollowTheSelectedOnes()
        {
            CConfigurationFile config = Sample();
            // The trigger goes on ThrottlePosition while it is still selected channel 1, so later
            // asserts show the trigger following it when it moves.
            config.UpdateTriggerChannel(1);
            config.SetOffsetCorrectable(1, true);   // ThrottlePosition, 100 Hz
            config.SetOffsetCorrectable(2, true);   // OilPressure (CoolantTemp moved up to 1)

            // GetChannel numbers the selected channels first, in their order, then the
            // offset-correctable ones, so ThrottlePosition lands at 3 and OilPressure at 4.
            Assert.Equal(new[] { "EngineSpeed", "CoolantTemp", "LambdaBank1", "ThrottlePosition", "OilPressure" },
                Enumerable.Range(0, config.GetNrOfChannels()).Select(i => config.GetChannel(i).channelName));
            // The trigger moved with ThrottlePosition to its new index 3.
            Assert.True(config.IsTriggerChannel(3));
            // within a rate, GetChannel order
            Assert.Equal(("LambdaBank1", "ThrottlePosition"), (config.Get100HzChannel(0).channelName, config.Get100HzChannel(1).channelName));

            // addresses and zero values land on the right channel
            Assert.True(config.UpdateChannelAddress(4, 0x1234, 2, 16));
            // The same update a second time returns false, so the result reports a change, not
            // success.
            Assert.False(config.UpdateChannelAddress(4, 0x1234, 2, 16));
            // GetChannel index 4 and offset-correctable index 1 both name OilPressure, so the
            // address landed there.
            Assert.Equal(0x1234u, config.GetOffsetCorrectableChannel(1).channelAddress);
            config.SetAsUnmodified();
            // After SetAsUnmodified, the zero constant update returns true yet IsModified stays
            // false: a zero constant change alone does not set the modified flag.
            Assert.True(config.UpdateOffsetCorrChannelZeroConst(1, 3.5f));
            Assert.False(config.UpdateOffsetCorrChannelZeroConst(1, 3.5f));
            Assert.False(config.IsModified());

            // removing the trigger channel leaves none, also when it comes back
            config.RemoveChannel(3);
            Add(config, DbChannel("ThrottlePosition", 21, 1, 10));
            // IsTriggerChannel serves as the predicate, so every index from 0 to the count is
            // checked.
            Assert.DoesNotContain(Enumerable.Range(0, config.GetNrOfChannels()), config.IsTriggerChannel);
        }

        [Fact]
        public void RateChangeRefusedByFullGroup()
        {
            // A and B fill the 100 Hz group with 2 bytes, and C is alone at 50 Hz.
            CConfigurationFile config = Add(new CConfigurationFile(null),
                DbChannel("A", 1, 1, 10), DbChannel("B", 2, 1, 10), DbChannel("C", 3, 1, 20));
            // Moving C to 100 Hz would make that group 3 bytes against a limit of 2. Both the
            // direct change and a step up are refused, and the unchanged selectedSpeed of 20 shows
            // nothing was applied.
            Assert.False(config.UpdateSelectedChannelLoggingSpeed(2, 10, 2));
            Assert.False(config.UpdateSelectedChannelLoggingSpeedUp(2, 2));
            Assert.Equal(20u, config.GetSelectedChannel(2).selectedSpeed);
            // a full group refuses a new channel too, and so does a full configuration
            Assert.False(config.AddChannel(CConfigurationFile.FromDatabaseChannel(DbChannel("D", 4, 1, 10), true), 32, 2));
            // A 1.5 Hz D has room in its group, but three channels already meet the channel limit
            // of 3.
            Assert.False(config.AddChannel(CConfigurationFile.FromDatabaseChannel(DbChannel("D", 4, 1, 640), true), 3, 16));
            // with room the change is made
            Assert.True(config.UpdateSelectedChannelLoggingSpeed(2, 10, 3));
            // 3 bytes: A, B and C at one byte each.
            Assert.Equal(3u, config.Get100HzSize());
        }

        [Fact]
        public void SpeedUpDownCrossOneBandAndStopAtTheEnds()
        {
            // A's interval of 15 lies between the 100 Hz and 50 Hz intervals and counts as 100 Hz,
            // as the step down to 20 shows. B at 320 is 3 Hz, and SetOffsetCorrectable(1) makes it
            // offset-correctable index 0.
            CConfigurationFile config = Add(new CConfigurationFile(null), DbChannel("A", 1, 1, 15), DbChannel("B", 2, 1, 320));
            config.SetOffsetCorrectable(1, true);

            Assert.True(config.UpdateSelectedChannelLoggingSpeedDown(0, 16));     // 100 Hz -> 50 Hz
            Assert.Equal(20u, config.GetSelectedChannel(0).selectedSpeed);
            // Each step up crosses one band: 20 to 10, then 10 to 5.
            Assert.True(config.UpdateSelectedChannelLoggingSpeedUp(0, 16) && config.UpdateSelectedChannelLoggingSpeedUp(0, 16));
            Assert.Equal(5u, config.GetSelectedChannel(0).selectedSpeed);
            Assert.False(config.UpdateSelectedChannelLoggingSpeedUp(0, 16));      // 200 Hz is the top

            Assert.True(config.UpdateOffsetCorrChannelLoggingSpeedDown(0, 16));   // 3 Hz -> 1.5 Hz
            Assert.Equal(640u, config.GetOffsetCorrectableChannel(0).selectedSpeed);
            // 640 is the slowest band, so a further step down is refused.
            Assert.False(config.UpdateOffsetCorrChannelLoggingSpeedDown(0, 16));
        }

        [Fact]
        public void NegativeStopDelayIsStoredAsZero()
        {
            CConfigurationFile config = new CConfigurationFile(null);
            // a negative delay is stored as 0 and reported, so the box is rewritten
            Assert.True(config.SetStopLoggerDelay(-1f));
            Assert.Equal(0f, config.GetStopLoggerDelay());
            // A delay that needs no correction returns false; the result reports only that the
            // stored value differs from the one given.
            Assert.False(config.SetStopLoggerDelay(2.5f));
            Assert.Equal(2.5f, config.GetStopLoggerDelay());
        }

        [Fact]
        public void ValidityAtAndPastEachLimit()
        {
            // An empty configuration is invalid even with wide limits.
            Assert.False(new CConfigurationFile(null).IsConfigurationValid(32, 16));
            CConfigurationFile config = Add(new CConfigurationFile(null), DbChannel("A", 1, 2, 5), DbChannel("B", 2, 1, 5), DbChannel("C", 3, 1, 640));
            // Limits equal to the totals pass: three channels and 2 + 1 = 3 bytes at 200 Hz, so
            // each limit is inclusive.
            Assert.True(config.IsConfigurationValid(3, 3));
            Assert.False(config.IsConfigurationValid(2, 3));   // channels
            Assert.False(config.IsConfigurationValid(3, 2));   // 200 Hz bytes
            // the ECU reports a bigger size: the group passes its limit
            Assert.True(config.UpdateChannelAddress(2, 0x100, 4, 3));
            Assert.False(config.IsConfigurationValid(3, 3));
        }

        [Fact]
        public void SaveThenLoadGivesTheSameConfiguration()
        {
            CConfigurationFile config = Sample();
            config.SetDeviceType(configfile_device_t.elf, "fw.elf");
            // OilPressure becomes offset-correctable, so GetChannel index 4 and offset-correctable
            // index 0 both name it for the address, zero constant and trigger below.
            config.SetOffsetCorrectable(3, true);
            config.UpdateChannelAddress(4, 0x2000, 2, 16);
            config.UpdateOffsetCorrChannelZeroConst(0, 1.1f);
            // EngineSpeed slows from 5 to 10, which the round trip must keep.
            config.UpdateSelectedChannelLoggingSpeedDown(0, 16);
            config.SetTriggerMode(triggermode_t.channel);
            config.UpdateTriggerChannel(4);
            config.SetTriggerThresholdLow(0.1f);
            config.SetTriggerThresholdHigh(7000f);
            config.SetStopLoggerDelay(1.5f);
            string path = Path.GetTempFileName();
            config.SaveConfigurationFile(path);
            // Saving clears the modified flag.
            Assert.False(config.IsModified());
            CConfigurationFile loaded = new CConfigurationFile(null);
            // A different trigger mode set beforehand shows that loading replaces it.
            loaded.SetTriggerMode(triggermode_t.external);
            loaded.LoadConfigurationFile(path);

            Assert.False(loaded.IsModified());
            // One offset-correctable and four selected channels come back.
            Assert.Equal((1, 4), (loaded.GetNrOfOffsetCorrChannels(), loaded.GetNrOfChannels() - 1));
            Assert.Equal(Enumerable.Range(0, 5).Select(config.GetChannel), Enumerable.Range(0, 5).Select(loaded.GetChannel));
            Assert.Equal((triggermode_t.channel, true, 0.1f, 7000f, 1.5f, configfile_device_t.elf),
                (loaded.GetTriggerMode(), loaded.IsTriggerChannel(4), loaded.GetTriggerThresholdLow(), loaded.GetTriggerThresholdHigh(), loaded.GetStopLoggerDelay(), loaded.GetDeviceType()));

            // a static-table configuration looks its addresses up again
            config.SetDeviceType(configfile_device_t.statictable, null);
            config.SaveConfigurationFile(path);
            loaded.LoadConfigurationFile(path);
            // The saved address 0x2000 is not kept; uint.MaxValue comes back in its place.
            Assert.Equal(uint.MaxValue, loaded.GetChannel(4).channelAddress);
            File.Delete(path);
        }

        /// <summary>
        /// Each row edits the saved XML, replacing one string or, when from is null, the whole
        /// text. The edits are an unknown version text, a non-numeric size, a type the loader
        /// refuses, and a channel index of 5 where five channels run from 0 to 4.
        /// </summary>
        [Theory]
        [InlineData(null, "not xml at all")]
        [InlineData("LoggerConfiguration version", "Other version")]
        [InlineData("size=\"2\"", "size=\"two\"")]
        [InlineData("decimalsigned", "float")]
        [InlineData("channel=\"-1\"", "channel=\"5\"")]
        public void BadContentRaisesApplicationExceptionAndKeepsTheConfiguration(string from, string to)
        {
            string path = Path.GetTempFileName();
            CConfigurationFile config = Sample();
            config.SaveConfigurationFile(path);
            // Replace leaves the text unchanged if from is absent, so each row depends on its from
            // string appearing in the saved file.
            File.WriteAllText(path, from == null ? to : File.ReadAllText(path).Replace(from, to));

            Assert.Throws<ApplicationException>(() => config.LoadConfigurationFile(path));
            // The failed load keeps all five channels in place.
            Assert.Equal(5, config.GetNrOfChannels());
            File.Delete(path);
            // A missing file surfaces as FileNotFoundException, not ApplicationException, unlike
            // the CDeviceXML constructor.
            Assert.Throws<FileNotFoundException>(() => config.LoadConfigurationFile(path));
        }

        // one timer tick while the form lives, as at the start: the form's 100 ms timer outlives the
        // test, and a first tick (a state change, logged) after disposal would hit the closed log
        static CMainForm NewForm()
        {
            CMainForm form = new CMainForm();
            FormAccess.Call(form, "PeriodicTimer100Msec", form, EventArgs.Empty);
            return form;
        }

        static ListView List(CMainForm form, string name) { return FormAccess.Get<ListView>(form, name); }
        static void Select(ListView list, params int[] rows) { foreach (int row in rows) list.Items[row].Selected = true; }

        /// <summary>
        /// Column 0 carries only the icon, so the name is read from column 1.
        /// </summary>
        static string[] Names(ListView list) { return list.Items.Cast<ListViewItem>().Select(item => item.SubItems[1].Text).ToArray(); }

        [Fact]
        public void FormListsShowChannelsRatesIconsAndTrigger()
        {
            using (CMainForm form = NewForm())
            {
                CConfigurationFile config = Sample();
                config.SetOffsetCorrectable(3, true);
                config.SetTriggerMode(triggermode_t.channel);
                config.UpdateTriggerChannel(4);
                // OilPressure, GetChannel index 4, gets an address and size, so its icon is the
                // trigger checkmark.
                config.UpdateChannelAddress(4, 0x2000, 2, 16);
                // EngineSpeed gets address 0 and size 0, shown as the cross. ThrottlePosition is
                // not updated and shows the question mark.
                config.UpdateChannelAddress(0, 0, 0, 16);
                config.SetTriggerThresholdLow(1.5f);
                // Clearing the flag here lets the later IsModified check show that filling the
                // controls changed nothing.
                config.SetAsUnmodified();
                FormAccess.Set(form, "m_configfile", config);
                FormAccess.Call(form, "LoadConfigChannels");

                ListView selected = List(form, "lstViewSelectedChannels");
                ListView offset = List(form, "lstViewOffsetCorrChannels");
                Assert.Equal(new[] { "EngineSpeed", "ThrottlePosition", "CoolantTemp", "LambdaBank1" }, Names(selected));
                Func<ListViewItem, string> texts = item => string.Join("|", item.SubItems.Cast<ListViewItem.ListViewSubItem>().Select(sub => sub.Text));
                // Selected rows: icon, name, unit, rate, description. Offset-correctable rows add
                // the zero constant, 0 here, after the name.
                Assert.Equal("|EngineSpeed|u20|200 Hz|d EngineSpeed", texts(selected.Items[0]));
                Assert.Equal("|OilPressure|0|u23|50 Hz|d OilPressure", texts(offset.Items[0]));
                // cross (no such channel in the ECU), question mark (not yet known), checkmark trigger
                Assert.Equal((1, 2, 3), (selected.Items[0].ImageIndex, selected.Items[1].ImageIndex, offset.Items[0].ImageIndex));

                // Channel trigger mode shows as index 3 of the mode box.
                Assert.Equal(3, FormAccess.Get<ComboBox>(form, "cmbTriggerMode").SelectedIndex);
                ComboBox channel = FormAccess.Get<ComboBox>(form, "cmbTriggerChannel");
                // The trigger channel box lists all five channels in GetChannel order, selects
                // index 4 and is enabled in channel mode.
                Assert.Equal((5, 4, true), (channel.Items.Count, channel.SelectedIndex, channel.Enabled));
                // The threshold unit is the trigger channel's unit: u23 for OilPressure.
                Assert.Equal("u23", FormAccess.Get<Label>(form, "txtUnitThresholdHigh").Text);
                // filling the controls wrote nothing back
                Assert.False(config.IsModified());
                // m_bUpdatingConfigFile is false once LoadConfigChannels returns.
                Assert.False(FormAccess.Get<bool>(form, "m_bUpdatingConfigFile"));
            }
        }

        [Fact]
        public void FormButtonsMoveAndRemoveChannels()
        {
            using (CMainForm form = NewForm())
            {
                CConfigurationFile config = Sample();
                FormAccess.Set(form, "m_configfile", config);
                FormAccess.Call(form, "LoadConfigChannels");
                ListView selected = List(form, "lstViewSelectedChannels");
                ListView offset = List(form, "lstViewOffsetCorrChannels");

                // Rows 1 and 3 are ThrottlePosition and OilPressure, and both move in one click.
                Select(selected, 1, 3);
                FormAccess.Call(form, "ClickedBtnSelectOffsetCorrectable", form, EventArgs.Empty);
                Assert.Equal(new[] { "ThrottlePosition", "OilPressure" }, Names(offset));
                Assert.Equal(new[] { "EngineSpeed", "CoolantTemp", "LambdaBank1" }, Names(selected));

                Select(offset, 1);
                // OilPressure returns at the end of the selected list, not at its old place.
                FormAccess.Call(form, "ClickedBtnDeselectOffsetCorrectable", form, EventArgs.Empty);
                Assert.Equal(new[] { "EngineSpeed", "CoolantTemp", "LambdaBank1", "OilPressure" }, Names(selected));

                // Rows 0 and 2 are now EngineSpeed and LambdaBank1.
                Select(selected, 0, 2);
                FormAccess.Call(form, "ClickedBtnRemoveChannel", form, EventArgs.Empty);
                Select(offset, 0);
                FormAccess.Call(form, "ClickedBtnRemoveOffsetCorrectable", form, EventArgs.Empty);
                Assert.Equal(new[] { "CoolantTemp", "OilPressure" }, Names(selected));
                Assert.Equal((2, 0), (config.GetNrOfSelectedChannels(), config.GetNrOfOffsetCorrChannels()));
                // The total label begins with the channel count, 2.
                Assert.StartsWith("2/", FormAccess.Get<Label>(form, "txtTotalChannelCnt").Text);
            }
        }

        [Fact]
        public void FormSortReordersTheConfigurationBothWays()
        {
            using (CMainForm form = NewForm())
            {
                CConfigurationFile config = Sample();
                // CoolantTemp moves to 640, 1.5 Hz, so four bands appear.
                config.UpdateSelectedChannelLoggingSpeed(2, 640, 16);
                FormAccess.Set(form, "m_configfile", config);
                FormAccess.Call(form, "LoadConfigChannels");
                ListView selected = List(form, "lstViewSelectedChannels");

                // speeds as numbers: 1.5, 50, 100, 100, 200 Hz
                FormAccess.Call(form, "OnClickColumnLstSelectedChannels", selected, new ColumnClickEventArgs(3));
                // The two 100 Hz channels keep their configuration order, ThrottlePosition before
                // LambdaBank1.
                string[] ascending = { "CoolantTemp", "OilPressure", "ThrottlePosition", "LambdaBank1", "EngineSpeed" };
                Assert.Equal(ascending, Names(selected));
                // Sorting rewrites the configuration's own order, not only the list view.
                Assert.Equal(ascending, Enumerable.Range(0, 5).Select(i => config.GetSelectedChannel(i).channelName));

                // The first click on the name column sorts A to Z; the second reverses it.
                FormAccess.Call(form, "OnClickColumnLstSelectedChannels", selected, new ColumnClickEventArgs(1));
                FormAccess.Call(form, "OnClickColumnLstSelectedChannels", selected, new ColumnClickEventArgs(1));
                string[] descending = { "ThrottlePosition", "OilPressure", "LambdaBank1", "EngineSpeed", "CoolantTemp" };
                Assert.Equal(descending, Names(selected));
                Assert.Equal(descending, Enumerable.Range(0, 5).Select(i => config.GetSelectedChannel(i).channelName));
            }
        }
    
        [Fact]
        public void FormAddButtonAddsTheSelectedDatabaseChannels()
        {
            using (CMainForm form = NewForm())
            {
                // The logger-channel filter is on after loading, so rows 0 and 1 are EngineSpeed
                // and ThrottlePosition.
                FormAccess.Call(form, "LoadDeviceDatabase", Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Databases", "SampleLogger.xml"));
                ListView list = List(form, "lstViewChannels");
                IntPtr handle = list.Handle;   // a virtual list keeps its selection in its window
                Select(list, 0, 1);
                FormAccess.Call(form, "ClickedBtnAddChannel", form, EventArgs.Empty);
                // The second click adds nothing, since both channels are already in.
                FormAccess.Call(form, "ClickedBtnAddChannel", form, EventArgs.Empty);   // already there

                Assert.Equal(new[] { "EngineSpeed", "ThrottlePosition" }, Names(List(form, "lstViewSelectedChannels")));
                CConfigurationFile config = FormAccess.Get<CConfigurationFile>(form, "m_configfile");
                // Table index 20 is kept as databaseIndex, and the address stays uint.MaxValue.
                // The frame is 2*128 + 1*64 = 320 bytes.
                Assert.Equal((20u, uint.MaxValue, 320u), (config.GetChannel(0).databaseIndex, config.GetChannel(0).channelAddress, config.GetLogFrameSize().Item1));
                // 1048576 / 320 bytes = 3276 frames of 640 ms; the database rows show as added
                Assert.Equal("00:34:56", FormAccess.Get<Label>(form, "txtMaxTimeCapture").Text);
                // Row 1 is ThrottlePosition.
                Assert.True(FormAccess.Get<ListViewItem[]>(form, "databaseCache")[1].Checked);
            }
        }
    }
}
