using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace ECULogger.Tests
{
    public class ConfigurationTests
    {
        // sample database channels (shared facts): name, table index, size, typical interval
        static CDeviceXML.Channel_t DbChannel(string name, uint tabadr, byte size, uint interval, channeltype_t type = channeltype_t.decimalunsigned)
        {
            return new CDeviceXML.Channel_t
            {
                VarNameEN = name, VarNameIT = name + "_it", TabAdr = tabadr, Address = 0x4000 + tabadr, Size = size,
                TypicalInterval = interval, Type = type, Unit = "u" + tabadr, Description = "d " + name, Notes = "n " + name,
                Gain1 = 1, Offset1 = 0, Gain2 = 0, Offset2 = 1, Min = -1, Max = 100
            };
        }

        static CConfigurationFile Add(CConfigurationFile config, params CDeviceXML.Channel_t[] channels)
        {
            foreach (CDeviceXML.Channel_t ch in channels)
            {
                Assert.True(config.AddChannel(CConfigurationFile.FromDatabaseChannel(ch, true), 32, 16));
            }
            return config;
        }

        static CConfigurationFile Sample()
        {
            return Add(new CConfigurationFile(null),
                DbChannel("EngineSpeed", 20, 2, 5), DbChannel("ThrottlePosition", 21, 1, 10),
                DbChannel("CoolantTemp", 22, 1, 160, channeltype_t.decimalsigned), DbChannel("OilPressure", 23, 2, 20),
                DbChannel("LambdaBank1", 24, 2, 10, channeltype_t.decimalsigned));
        }

        [Fact]
        public void AddDatabaseChannelsGivesRatesSizesAndLogFrame()
        {
            CConfigurationFile config = new CConfigurationFile(null);
            Assert.Equal((0u, 0u), config.GetLogFrameSize());
            config = Sample();

            Assert.True(config.IsModified());
            Assert.Equal(5, config.GetNrOfSelectedChannels());
            CConfigurationFile.channelinfo_t oil = config.GetChannel(3);
            Assert.Equal(("OilPressure", uint.MaxValue, 23u, (byte)2, 20u, "u23"), (oil.channelName, oil.channelAddress, oil.databaseIndex, oil.channelSize, oil.selectedSpeed, oil.unit));
            Assert.Equal(new uint[] { 1, 2, 1, 0, 0, 1, 0, 0 }, new[] { config.Get200HzCount(), config.Get100HzCount(), config.Get50HzCount(), config.Get25HzCount(), config.Get12HzCount(), config.Get6HzCount(), config.Get3HzCount(), config.Get1HzCount() });
            Assert.Equal(new uint[] { 2, 3, 2, 0, 0, 1, 0, 0 }, new[] { config.Get200HzSize(), config.Get100HzSize(), config.Get50HzSize(), config.Get25HzSize(), config.Get12HzSize(), config.Get6HzSize(), config.Get3HzSize(), config.Get1HzSize() });
            // 2*128 + 3*64 + 2*32 + 1*4 bytes in 640 ms
            Assert.Equal((516u, 640u), config.GetLogFrameSize());

            // the same channel again (by either name) is refused
            Assert.False(config.AddChannel(CConfigurationFile.FromDatabaseChannel(DbChannel("EngineSpeed", 20, 2, 5), true), 32, 16));

            // a non static-table channel keeps its RAM address
            Assert.Equal(0x4000u + 21, CConfigurationFile.FromDatabaseChannel(DbChannel("ThrottlePosition", 21, 1, 10), false).channelAddress);
        }

        [Fact]
        public void OffsetCorrectableChannelsFollowTheSelectedOnes()
        {
            CConfigurationFile config = Sample();
            config.UpdateTriggerChannel(1);
            config.SetOffsetCorrectable(1, true);   // ThrottlePosition, 100 Hz
            config.SetOffsetCorrectable(2, true);   // OilPressure (CoolantTemp moved up to 1)

            Assert.Equal(new[] { "EngineSpeed", "CoolantTemp", "LambdaBank1", "ThrottlePosition", "OilPressure" },
                Enumerable.Range(0, config.GetNrOfChannels()).Select(i => config.GetChannel(i).channelName));
            Assert.True(config.GetOffsetCorrectableChannel(0).zeroflag);
            Assert.True(config.IsTriggerChannel(3));
            // within a rate, GetChannel order
            Assert.Equal("LambdaBank1", config.Get100HzChannel(0).channelName);
            Assert.Equal("ThrottlePosition", config.Get100HzChannel(1).channelName);

            // addresses and zero values land on the right channel
            Assert.True(config.UpdateChannelAddress(4, 0x1234, 2, 16));
            Assert.False(config.UpdateChannelAddress(4, 0x1234, 2, 16));
            Assert.Equal(0x1234u, config.GetOffsetCorrectableChannel(1).channelAddress);
            config.SetAsUnmodified();
            Assert.True(config.UpdateOffsetCorrChannelZeroConst(1, 3.5f));
            Assert.False(config.UpdateOffsetCorrChannelZeroConst(1, 3.5f));
            Assert.False(config.IsModified());

            config.SetOffsetCorrectable(3, false);
            Assert.Equal("ThrottlePosition", config.GetSelectedChannel(3).channelName);
            Assert.False(config.GetSelectedChannel(3).zeroflag);
            config.RemoveChannel(3);
            Assert.DoesNotContain(Enumerable.Range(0, config.GetNrOfChannels()), config.IsTriggerChannel);
        }

        [Fact]
        public void RateChangeRefusedByFullGroup()
        {
            CConfigurationFile config = Add(new CConfigurationFile(null),
                DbChannel("A", 1, 1, 10), DbChannel("B", 2, 1, 10), DbChannel("C", 3, 1, 20));
            Assert.False(config.UpdateSelectedChannelLoggingSpeed(2, 10, 2));
            Assert.False(config.UpdateSelectedChannelLoggingSpeedUp(2, 2));
            Assert.Equal(20u, config.GetSelectedChannel(2).selectedSpeed);
            // a full group refuses a new channel too, and so does a full configuration
            Assert.False(config.AddChannel(CConfigurationFile.FromDatabaseChannel(DbChannel("D", 4, 1, 10), true), 32, 2));
            Assert.False(config.AddChannel(CConfigurationFile.FromDatabaseChannel(DbChannel("D", 4, 1, 640), true), 3, 16));
            // with room the change is made
            Assert.True(config.UpdateSelectedChannelLoggingSpeed(2, 10, 3));
            Assert.Equal(3u, config.Get100HzSize());
        }

        [Fact]
        public void SpeedUpDownCrossOneBandAndStopAtTheEnds()
        {
            CConfigurationFile config = Add(new CConfigurationFile(null), DbChannel("A", 1, 1, 15), DbChannel("B", 2, 1, 320));
            config.SetOffsetCorrectable(1, true);

            Assert.True(config.UpdateSelectedChannelLoggingSpeedDown(0, 16));     // 100 Hz -> 50 Hz
            Assert.Equal(20u, config.GetSelectedChannel(0).selectedSpeed);
            Assert.True(config.UpdateSelectedChannelLoggingSpeedUp(0, 16));
            Assert.True(config.UpdateSelectedChannelLoggingSpeedUp(0, 16));
            Assert.Equal(5u, config.GetSelectedChannel(0).selectedSpeed);
            Assert.False(config.UpdateSelectedChannelLoggingSpeedUp(0, 16));      // 200 Hz is the top

            Assert.True(config.UpdateOffsetCorrChannelLoggingSpeedDown(0, 16));   // 3 Hz -> 1.5 Hz
            Assert.Equal(640u, config.GetOffsetCorrectableChannel(0).selectedSpeed);
            Assert.False(config.UpdateOffsetCorrChannelLoggingSpeedDown(0, 16));
            Assert.Equal(1u, config.Get1HzCount());
        }

        [Fact]
        public void TriggerAndStopValuesAreKept()
        {
            CConfigurationFile config = new CConfigurationFile(null);
            Assert.False(config.SetTriggerThresholdLow(-12.25f));
            Assert.False(config.SetTriggerThresholdHigh(3000.5f));
            Assert.True(config.IsModified());
            Assert.Equal((-12.25f, 3000.5f), (config.GetTriggerThresholdLow(), config.GetTriggerThresholdHigh()));
            // a negative delay is stored as 0 and reported, so the box is rewritten
            Assert.True(config.SetStopLoggerDelay(-1f));
            Assert.Equal(0f, config.GetStopLoggerDelay());
            Assert.False(config.SetStopLoggerDelay(2.5f));
            Assert.Equal(2.5f, config.GetStopLoggerDelay());
        }

        [Fact]
        public void ValidityAtAndPastEachLimit()
        {
            Assert.False(new CConfigurationFile(null).IsConfigurationValid(32, 16));
            CConfigurationFile config = Add(new CConfigurationFile(null), DbChannel("A", 1, 2, 5), DbChannel("B", 2, 1, 5), DbChannel("C", 3, 1, 640));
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
            config.SetOffsetCorrectable(3, true);
            config.UpdateChannelAddress(4, 0x2000, 2, 16);
            config.UpdateOffsetCorrChannelZeroConst(0, 1.1f);
            config.UpdateSelectedChannelLoggingSpeedDown(0, 16);
            config.SetTriggerMode(triggermode_t.channel);
            config.UpdateTriggerChannel(4);
            config.SetTriggerThresholdLow(0.1f);
            config.SetTriggerThresholdHigh(7000f);
            config.SetStopLoggerDelay(1.5f);
            string path = Path.GetTempFileName();
            try
            {
                config.SaveConfigurationFile(path);
                Assert.False(config.IsModified());
                CConfigurationFile loaded = new CConfigurationFile(null);
                loaded.SetTriggerMode(triggermode_t.external);
                loaded.LoadConfigurationFile(path);

                Assert.False(loaded.IsModified());
                Assert.Equal((1, 4), (loaded.GetNrOfOffsetCorrChannels(), loaded.GetNrOfChannels() - 1));
                Assert.Equal(Enumerable.Range(0, 5).Select(config.GetChannel), Enumerable.Range(0, 5).Select(loaded.GetChannel));
                Assert.Equal((triggermode_t.channel, true, 0.1f, 7000f, 1.5f, configfile_device_t.elf),
                    (loaded.GetTriggerMode(), loaded.IsTriggerChannel(4), loaded.GetTriggerThresholdLow(), loaded.GetTriggerThresholdHigh(), loaded.GetStopLoggerDelay(), loaded.GetDeviceType()));
                Assert.Empty(loaded.GetLapTable());

                // a static-table configuration looks its addresses up again
                config.SetDeviceType(configfile_device_t.statictable, null);
                config.SaveConfigurationFile(path);
                loaded.LoadConfigurationFile(path);
                Assert.Equal(uint.MaxValue, loaded.GetChannel(4).channelAddress);
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Theory]
        [InlineData("not xml at all")]
        [InlineData("<Other version=\"1\"/>")]
        [InlineData("<LoggerConfiguration version=\"1\" device=\"statictable\" elf=\"\" firmware=\"\"><Trigger mode=\"channel\" channel=\"0\" low=\"1\" high=\"2\"/><StopLogger delay=\"0\"/></LoggerConfiguration>")]
        [InlineData("size=\"two\"")]
        [InlineData("type=\"float\"")]
        [InlineData("kind=\"other\"")]
        public void BadContentRaisesApplicationExceptionAndKeepsTheConfiguration(string content)
        {
            string path = Path.GetTempFileName();
            try
            {
                CConfigurationFile config = Sample();
                config.SaveConfigurationFile(path);
                // short contents replace the whole file, attributes replace one in the saved file
                string saved = File.ReadAllText(path);
                string attr = content.Split('=')[0] + "=\"";
                int at = saved.IndexOf(" " + attr);
                File.WriteAllText(path, content.Contains("=\"") && !content.StartsWith("<")
                    ? saved.Substring(0, at + 1) + content + saved.Substring(saved.IndexOf('"', at + attr.Length + 1) + 1)
                    : content);

                Assert.Throws<ApplicationException>(() => config.LoadConfigurationFile(path));
                Assert.Equal(5, config.GetNrOfChannels());
            }
            finally
            {
                File.Delete(path);
            }
            Assert.Throws<FileNotFoundException>(() => new CConfigurationFile(null).LoadConfigurationFile(path));
        }
    }
}
