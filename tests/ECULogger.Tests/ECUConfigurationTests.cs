/*
 * Round-trips the ECU configuration blocks through CECUConfiguration's save and load methods and
 * checks what is reported when the input is damaged. Header and Laps give fixed header and lap
 * blocks. Load feeds them, with a setup block and a channel-info block, through the loaders in a
 * fixed order. Sample builds a three-channel configuration that has already passed through that
 * path. WriteDump and DumpConfig write dump files that LoadECUConfigDump must read back or reject
 * with ApplicationException. The first test also drives CMainForm's SaveECUConfigChannels and
 * LoadECUConfigChannels through FormAccess, and the last checks how rate counters and channel
 * sizes give the real-time frame size and period.
 */
using System;
using System.Buffers.Binary;
using System.IO;
using System.Linq;
using System.Text;
using Xunit;

namespace ECULogger.Tests
{
    public class ECUConfigurationTests
    {
        /// <summary>
        /// Code page 1252 is the encoding every CECUConfiguration here is built with, so firmware
        /// and channel names are written and read with the same byte mapping.
        /// </summary>
        static readonly Encoding Enc = Encoding.GetEncoding(1252);
        /// <summary>
        /// Slot count passed to every save and load call; it fixes the block sizes: setup 24 + 2 *
        /// 32 = 88 bytes, channel info 55 * 32 = 1760 record bytes plus 2 CRC bytes = 1762.
        /// </summary>
        const int MaxChannels = 32;

        /// <summary>
        /// Only the name, index, size, interval and zero flag vary. A zero-flagged channel gets the
        /// zero constant 12, any other gets 0, and the scaling fields are the same for all, so a
        /// round trip compares them alike.
        /// </summary>
        static CECUConfiguration.datainfo_t Ch(string name, uint index, byte size, uint interval, bool zero = false)
        {
            return new CECUConfiguration.datainfo_t
            {
                name = name, addr = index, size = size, interval = interval, zeroflag = zero, zeroconst = zero ? 12 : 0,
                type = channeltype_t.decimalsigned, gain1 = 0.5f, offset1 = -3, gain2 = 0, offset2 = 1, unit = "bar"
            };
        }

        // header as the ECU keeps it, and laps: one run of two laps, then a run of one
        static byte[] Header()
        {
            // The firmware text sits at the start of 38 bytes and the rest stays zero;
            // GetFirmwareName later returns that text.
            byte[] header = new byte[38];
            Enc.GetBytes("EFI EURO8 LOGGER 2.10").CopyTo(header, 0);
            return header;
        }

        static byte[] Laps()
        {
            byte[] laps = new byte[832];
            // Each entry becomes a big-endian 32-bit word from offset 0, and 0xFFFFFFFF closes a
            // run. The five words give the runs {60000, 121000} and {200000}, and the remaining
            // 203 zero words of the 832-byte block are expected to give no further run.
            uint[] entries = { 60000, 121000, 0xFFFFFFFF, 200000, 0xFFFFFFFF };
            for (int i = 0; i < entries.Length; i++) BinaryPrimitives.WriteUInt32BigEndian(laps.AsSpan(4 * i), entries[i]);
            return laps;
        }

        // loads the blocks in the order the download job does
        static CECUConfiguration Load(byte[] setup, byte[] channelinfo)
        {
            CECUConfiguration config = new CECUConfiguration(null, Enc);
            config.LoadECUConfigHeader(Header());
            config.LoadECUConfigSetup(setup, MaxChannels);
            config.LoadECUConfigChannelInfo(channelinfo, MaxChannels);
            config.LoadECUConfigLaps(Laps());
            return config;
        }

        static CECUConfiguration Sample()
        {
            CECUConfiguration config = new CECUConfiguration(null, Enc);
            // The channels are given already in rate order (5, 10, 20 ms), and only OilPressure
            // carries the zero flag. The setup selects channel 1 as the trigger, with thresholds
            // 10 and 20.5.
            config.SetChannels(new[] { Ch("EngineSpeed", 20, 2, 5), Ch("ThrottlePosition", 21, 1, 10), Ch("OilPressure", 23, 2, 20, true) });
            config.SetSetup(new CECUConfiguration.setup_t { triggerMode = triggermode_t.channel, triggerChannel = 1, thresholdLow = 10, thresholdHigh = 20.5f, stopDelay = 3 });
            // The result is not config itself but a fresh object filled from the saved blocks,
            // header and laps included, so tests that use Sample start from what the loaders
            // produce. SaveECUConfigChannelInfo gets the 1760-byte record area, and the CRC
            // follows it at offsets 1760 and 1761.
            return Load(config.SaveECUConfigSetup(MaxChannels), config.SaveECUConfigChannelInfo(55 * MaxChannels, MaxChannels));
        }

        /// <summary>
        /// The write job's path (SaveECUConfigChannels, then the blocks it sends) and the read
        /// job's path (the loaders, then LoadECUConfigChannels) give back the same configuration.
        /// </summary>
        [Fact]
        public void WrittenBlocksReadBackAsTheSameConfiguration()
        {
            // The form hosts the private members that SaveECUConfigChannels and
            // LoadECUConfigChannels work on; the using block disposes it at the end.
            using (CMainForm form = new CMainForm())
            {
                CConfigurationFile config = new CConfigurationFile(null);
                // Channels are added out of rate order (160, 5, 20, 10 ms) so that the assertions
                // below can see the write path sort them.
                foreach (var (name, index, size, interval) in new[] { ("CoolantTemp", 22u, (byte)1, 160u), ("EngineSpeed", 20u, (byte)2, 5u), ("OilPressure", 23u, (byte)2, 20u), ("LambdaBank1", 24u, (byte)2, 10u) })
                {
                    var ch = CConfigurationFile.FromDatabaseChannel(new CDeviceXML.Channel_t { VarNameEN = name, TabAdr = index, Size = size, TypicalInterval = interval, Type = channeltype_t.decimalsigned, Gain1 = 0.001f, Offset2 = 1, Unit = "x" }, true);
                    ch.zeroflag = name == "OilPressure";
                    ch.zeroconst = ch.zeroflag ? 7 : 0;
                    // Each call must succeed; a channel not taken here would throw off every count
                    // checked later.
                    Assert.True(config.AddChannel(ch, MaxChannels, 16));
                }
                config.SetTriggerMode(triggermode_t.channel);
                // After the round trip the trigger is expected on index 1, where LambdaBank1 lands
                // once the channels are sorted by rate, so the trigger index has to follow its
                // channel rather than keep its number.
                config.UpdateTriggerChannel(2);     // LambdaBank1
                config.SetTriggerThresholdLow(0.8f);
                config.SetTriggerThresholdHigh(1.2f);
                config.SetStopLoggerDelay(2.5f);
                FormAccess.Set(form, "m_configfile", config);

                // Fills m_ecuconfigfile from m_configfile; the blocks are then taken from that
                // object as the write job would send them.
                FormAccess.Call(form, "SaveECUConfigChannels");
                CECUConfiguration ecu = FormAccess.Get<CECUConfiguration>(form, "m_ecuconfigfile");
                byte[] setup = ecu.SaveECUConfigSetup(MaxChannels);
                byte[] channelinfo = ecu.SaveECUConfigChannelInfo(55 * MaxChannels, MaxChannels);

                // ECU order: by rate, fastest first; the size byte where the periodic job reads it
                Assert.Equal(new[] { "EngineSpeed", "LambdaBank1", "OilPressure", "CoolantTemp" }, Enumerable.Range(0, 4).Select(i => ecu.GetChannelInfo(i).name));
                // Setup bytes 16 to 23 hold one counter per rate slot. The 5, 10, 20 and 160 ms
                // channels put a 1 in slots 0, 1, 2 and 5, as in the counters of the last test.
                Assert.Equal(new byte[] { 1, 1, 1, 0, 0, 1, 0, 0 }, setup.Skip(16).Take(8));
                // Byte 24 of each 55-byte record is the channel size: 2, 2, 2 and 1 for the four
                // channels in sorted order.
                Assert.Equal(new byte[] { 2, 2, 2, 1 }, Enumerable.Range(0, 4).Select(i => channelinfo[24 + 55 * i]));
                Assert.Equal(new byte[] { 3, 1 }, setup.Take(2));

                // An empty error list shows that the loaders accepted the CRC and each interval.
                CECUConfiguration loaded = Load(setup, channelinfo);
                Assert.Empty(loaded.GetConfigurationErrors());
                FormAccess.Set(form, "m_ecuconfigfile", loaded);
                // Rebuilds m_configfile from the loaded blocks by replacing the object rather than
                // updating it, which the NotSame check relies on.
                FormAccess.Call(form, "LoadECUConfigChannels");

                CConfigurationFile back = FormAccess.Get<CConfigurationFile>(form, "m_configfile");
                Assert.NotSame(config, back);
                Assert.False(back.IsModified());
                // OilPressure is absent from this list because its zero flag puts it in the
                // offset-correctable list read just below.
                Assert.Equal(new[] { "EngineSpeed", "LambdaBank1", "CoolantTemp" }, Enumerable.Range(0, back.GetNrOfSelectedChannels()).Select(i => back.GetSelectedChannel(i).channelName));
                var oil = back.GetOffsetCorrectableChannel(0);
                // The zero constant 7 comes back as a float, and the database index 23 comes from
                // TabAdr; the channel address is expected as uint.MaxValue.
                Assert.Equal(("OilPressure", 23u, uint.MaxValue, (byte)2, 20u, 7f, channeltype_t.decimalsigned, 0.001f, "x"),
                    (oil.channelName, oil.databaseIndex, oil.channelAddress, oil.channelSize, oil.selectedSpeed, oil.zeroconst, oil.channelType, oil.gain1, oil.unit));
                // One channel per rate: EngineSpeed at 5 ms, LambdaBank1 at 10, OilPressure at 20
                // and CoolantTemp at 160 ms in the 6 Hz slot.
                Assert.Equal((1u, 1u, 1u, 1u), (back.Get200HzCount(), back.Get100HzCount(), back.Get50HzCount(), back.Get6HzCount()));
                Assert.True(back.IsTriggerChannel(1));
                Assert.Equal((triggermode_t.channel, 0.8f, 1.2f, 2.5f), (back.GetTriggerMode(), back.GetTriggerThresholdLow(), back.GetTriggerThresholdHigh(), back.GetStopLoggerDelay()));
                // The firmware name and lap table come from the fixed Header and Laps blocks, not
                // from the configuration written above.
                Assert.Equal("EFI EURO8 LOGGER 2.10", back.GetFirmwareName());
                Assert.Equal(new[] { new uint[] { 60000, 121000 }, new uint[] { 200000 } }, back.GetLapTable());
            }
        }

        [Fact]
        public void DamagedBlocksGiveConfigurationErrors()
        {
            // no channels: zero records, CRC-16/CCITT-FALSE of 1760 zero bytes
            byte[] empty = new byte[55 * MaxChannels + 2];
            empty[55 * MaxChannels] = 0x37;
            empty[55 * MaxChannels + 1] = 0x4A;
            // An all-zero setup has a channel count of 0 in byte 15; with the matching CRC in
            // place, no error is reported.
            Assert.Empty(Load(new byte[24 + 2 * MaxChannels], empty).GetConfigurationErrors());

            CECUConfiguration good = Sample();
            // Sample's blocks must load cleanly first, so that each damaged copy below differs
            // from a good block in one place only.
            Assert.Empty(good.GetConfigurationErrors());
            byte[] setup = good.SaveECUConfigSetup(MaxChannels);
            byte[] channelinfo = good.SaveECUConfigChannelInfo(55 * MaxChannels, MaxChannels);

            // flipped CRC byte: the records are not taken
            byte[] crc = (byte[])channelinfo.Clone();
            // Flips the low bit of the second CRC byte, which sits right after the 1760 record
            // bytes.
            crc[55 * MaxChannels + 1] ^= 0x01;
            CECUConfiguration bad = Load(setup, crc);
            Assert.Contains("CRC", Assert.Single(bad.GetConfigurationErrors()));
            // A CRC mismatch drops all records, including those that look intact.
            Assert.Equal(0, bad.GetChannelCount());

            // an interval of no rate
            byte[] interval = (byte[])setup.Clone();
            // Channel 1's two-byte setup entry starts at 24 + 2 * 1 = 26. Its second byte, the
            // interval in milliseconds, becomes 7, which matches no rate, and the error names it.
            interval[24 + 2 * 1 + 1] = 7;
            Assert.Contains("7 ms", Assert.Single(Load(interval, channelinfo).GetConfigurationErrors()));

            // more channels than slots
            byte[] count = (byte[])setup.Clone();
            // Byte 15 holds the channel count; 33 exceeds the 32 slots, so the error names that
            // number and no channel is loaded.
            count[15] = MaxChannels + 1;
            bad = Load(count, channelinfo);
            Assert.Contains("33", Assert.Single(bad.GetConfigurationErrors()));
            Assert.Equal(0, bad.GetChannelCount());

            // a channel size of 0 bytes (CRC made right again)
            CECUConfiguration zero = new CECUConfiguration(null, Enc);
            zero.SetChannels(new[] { Ch("EngineSpeed", 20, 0, 5) });
            // The save methods compute the CRC over the records as they stand, so the zero size is
            // the only error left.
            Assert.Contains("size", Assert.Single(Load(zero.SaveECUConfigSetup(MaxChannels), zero.SaveECUConfigChannelInfo(55 * MaxChannels, MaxChannels)).GetConfigurationErrors()));
        }

        // the dump as ecuJobReadData_DoWork writes it
        static void WriteDump(string path, bool reverse, int loggedbytescount, byte[] config, byte[] data)
        {
            using (FileStream fs = new FileStream(path, FileMode.Create, FileAccess.Write))
            {
                // Layout: 6 text bytes, the bytes 0 and 1, and six big-endian words (the second is
                // 0x10000 for a reverse download, the fifth the logged byte count, the sixth the
                // configuration length). Then come the configuration block, the data length and
                // the data, so the configuration starts at byte 6 + 2 + 24 = 32.
                byte[] template = Encoding.UTF8.GetBytes("EFITLD");
                fs.Write(template, 0, template.Length);
                fs.WriteByte(0);
                fs.WriteByte(1);
                byte[] buffer = new byte[4];
                foreach (int value in new[] { 0, reverse ? 0x10000 : 0, 256, MaxChannels, loggedbytescount, config.Length })
                {
                    BinaryPrimitives.WriteInt32BigEndian(buffer, value);
                    fs.Write(buffer, 0, 4);
                }
                fs.Write(config, 0, config.Length);
                BinaryPrimitives.WriteInt32BigEndian(buffer, data.Length);
                fs.Write(buffer, 0, 4);
                fs.Write(data, 0, data.Length);
            }
        }

        static byte[] DumpConfig()
        {
            CECUConfiguration config = Sample();
            // Flash pointers 600 bytes apart and a stop-logger state of 1 give SaveECUConfigDump
            // non-default values to carry; the dump test's last check compares the whole block
            // byte for byte.
            config.LoadFlashPointers(0x100000, 0x100000 + 600);
            config.LoadStopLoggerState(1);
            return config.SaveECUConfigDump(MaxChannels);
        }

        [Theory]
        [InlineData(false, 0, 600)]
        [InlineData(true, 400, 1000)]
        public void DumpLoadsBackWithDataRangeFlagAndTime(bool reverse, int start, int end)
        {
            // Each run gets its own directory under the temp path, removed in finally whatever the
            // outcome.
            string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "ecudump" + Guid.NewGuid().ToString("N"))).FullName;
            try
            {
                // LoadECUConfigDump takes the time stamp from the digits of this file name, which
                // the expected DateTime repeats.
                string path = Path.Combine(dir, "dump_20260314_150926.bin");
                // a download cut after 600 of 1000 bytes
                byte[] data = Enumerable.Range(0, 600).Select(i => (byte)(i * 7)).ToArray();
                WriteDump(path, reverse, 1000, DumpConfig(), data);

                CECUConfiguration config = new CECUConfiguration(null, Enc);
                // Only 600 of the announced 1000 bytes are present. The loader returns a buffer of
                // the announced length and the range the data occupies: 0 to 600 forward, and 1000
                // - 600 = 400 to 1000 for a reverse dump.
                var (loaded, s, e, reversed, time) = config.LoadECUConfigDump(path);

                Assert.Equal((1000, start, end, reverse, new DateTime(2026, 3, 14, 15, 9, 26)), (loaded.Length, s, e, reversed, time));
                Assert.Equal(data, loaded.Skip(start).Take(600));
                Assert.Equal(new[] { "EngineSpeed", "ThrottlePosition", "OilPressure" }, Enumerable.Range(0, config.GetChannelCount()).Select(i => config.GetChannelInfo(i).name));
                // The two runs come from the Laps block that Sample loaded.
                Assert.Equal(2, config.GetLapTable().Length);
                // the configuration block goes out again as it came in
                Assert.Equal(DumpConfig(), config.SaveECUConfigDump(MaxChannels));
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }

        [Fact]
        public void DamagedDumpsRaiseApplicationException()
        {
            string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "ecudump" + Guid.NewGuid().ToString("N"))).FullName;
            try
            {
                string path = Path.Combine(dir, "dump_20260314_150926.bin");
                // A complete dump with 100 data bytes; each damaged file below is cut from these
                // bytes.
                WriteDump(path, false, 100, DumpConfig(), new byte[100]);
                byte[] whole = File.ReadAllBytes(path);

                // cut in the data, cut in the configuration, not a dump, no file
                foreach (int length in new[] { whole.Length - 1, 500, 0 })
                {
                    File.WriteAllBytes(path, whole.Take(length).ToArray());
                    Assert.Throws<ApplicationException>(() => new CECUConfiguration(null, Enc).LoadECUConfigDump(path));
                }
                Assert.Throws<ApplicationException>(() => new CECUConfiguration(null, Enc).LoadECUConfigDump(Path.Combine(dir, "none.bin")));

                // a flipped CRC byte: the error stays in the configuration errors
                byte[] crc = (byte[])whole.Clone();
                // 32 + 38 + 88 + 1760 = 1918, the first CRC byte of the channel-info block inside
                // the dump.
                crc[32 + 38 + 24 + 2 * MaxChannels + 55 * MaxChannels] ^= 0x80;
                File.WriteAllBytes(path, crc);
                CECUConfiguration config = new CECUConfiguration(null, Enc);
                ApplicationException ex = Assert.Throws<ApplicationException>(() => config.LoadECUConfigDump(path));
                // The exception message carries the text of the single configuration error, which
                // stays readable on the object after the throw.
                Assert.Contains(Assert.Single(config.GetConfigurationErrors()), ex.Message);
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }

        /// <summary>
        /// The periodic job's sequence: counters first, then the sizes, then the frame.
        /// </summary>
        [Fact]
        public void RealTimeLogFrameFromCountersAndSizes()
        {
            CECUConfiguration config = new CECUConfiguration(null, Enc);
            // One counter per rate slot: one channel at 5 ms, two at 10 ms and one at 160 ms, four
            // in all.
            config.LoadRealTimeFreqCounters(new byte[] { 1, 2, 0, 0, 0, 1, 0, 0 });
            Assert.Equal(4, config.GetRealTimeChannelCount());
            byte[] sizes = new byte[64];
            new byte[] { 2, 1, 2, 1 }.CopyTo(sizes, 0);
            // Only the first four of the 64 size bytes count, taken in slot order: 2 for the 5 ms
            // channel, 1 and 2 for the 10 ms pair, and 1 for the 160 ms channel. The 640 is the
            // frame period in ms, since 128 samples at 5 ms, 64 at 10 ms and 4 at 160 ms each fill
            // 640 ms.
            config.LoadRealTimeChSizes(sizes);
            // 2*128 at 200 Hz, (1+2)*64 at 100 Hz, 1*4 at 6 Hz
            Assert.Equal((452, 640), config.GetRealTimeLogFrameInfo());
        }
    }
}
