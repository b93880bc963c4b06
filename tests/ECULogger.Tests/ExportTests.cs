/*
 * Exercises CMainForm's export job on one fixed recording built in the constructor: three channels
 * at two rates, frames laid out as the logger writes them, and a final filler page that must not
 * appear in any output. Export fills the private argument type of exportJobCreate_DoWork by
 * reflection, calls the handler on the test thread and returns its Result, which is null on
 * success and an error text otherwise. The tests parse the CSV, 2D and MDF files back and compare
 * each value with the generators Speed, Coolant and Oil. An unwritable path must give an error for
 * every format.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using Xunit;

namespace ECULogger.Tests
{
    /// <summary>
    /// The export job as the form runs it, on a configuration with EngineSpeed (u16, gain 1) and
    /// Coolant (s8, gain 0.5) at 200 Hz and OilPressure (u16, raw / 100) at 100 Hz. The logged
    /// data is one run of two laps (320 and 640 ms = one 128-frame cycle of 512 bytes), a tail of
    /// 64 frames (256 bytes) and the final page the export leaves out: 192 frames in all.
    /// </summary>
    public class ExportTests : IDisposable
    {
        /// <summary>
        /// 192 frames at 5 ms give the 960 ms that the 2D file reports as its end.
        /// </summary>
        const int Frames = 192;
        readonly string m_dir = Path.Combine(Path.GetTempPath(), "ECULoggerExportTests" + Guid.NewGuid().ToString("N"));
        readonly CMainForm m_form = new CMainForm();

        /// <summary>
        /// Speed and Coolant take the frame number and Oil the number of the 100 Hz sample. Coolant
        /// runs from 20 down to -43 and repeats every 64 frames, inside the signed byte range.
        /// </summary>
        static int Speed(int n) { return 1000 + 3 * n; }
        static int Coolant(int n) { return 20 - n % 64; }
        static int Oil(int m) { return 3000 + 7 * m; }

        public ExportTests()
        {
            Directory.CreateDirectory(m_dir);
            // The configuration writes through the form's m_tempfile writer.
            var config = new CConfigurationFile(FormAccess.Get<StreamWriter>(m_form, "m_tempfile"));
            config.AddChannel(Channel("EngineSpeed", 2, channeltype_t.decimalunsigned, 5, "rpm", 1, 1), 32, 100);
            config.AddChannel(Channel("OilPressure", 2, channeltype_t.decimalunsigned, 10, "bar", 1, 100), 32, 100);
            // Coolant is added last but shares EngineSpeed's 5 ms rate, so every export places it
            // right after EngineSpeed in the first group.
            config.AddChannel(Channel("Coolant", 1, channeltype_t.decimalsigned, 5, "degC", 0.5f, 1), 32, 100);

            // frames as the logger writes them: 200 Hz packet every frame, 100 Hz on odd frames
            var data = new List<byte>();
            for (int f = 0; f < Frames; f++)
            {
                // The speed goes in as two big-endian bytes, then the coolant as one
                // two's-complement byte.
                data.AddRange(new[] { (byte)(Speed(f) >> 8), (byte)Speed(f), (byte)(sbyte)Coolant(f) });
                if (f % 2 == 1)
                {
                    // Each odd frame f carries oil sample f / 2, so frames 1, 3 and 5 give samples
                    // 0, 1 and 2. 96 frames of 3 bytes and 96 of 5 give 768 bytes before the
                    // filler page.
                    data.AddRange(new[] { (byte)(Oil(f / 2) >> 8), (byte)Oil(f / 2) });
                }
            }
            // The 256 bytes of 0xEE fill exactly one page of database_pagesize 256, making 1024
            // bytes in all.
            data.AddRange(Enumerable.Repeat((byte)0xEE, 256));
            FormAccess.Set(m_form, "m_configfile", config);
            FormAccess.Set(m_form, "m_loggeddata", data.ToArray());
            FormAccess.Set(m_form, "m_loggeddata_start", 0);
            FormAccess.Set(m_form, "m_loggeddata_end", data.Count);
            FormAccess.Set(m_form, "database_pagesize", 256);
            // Page size and big-endian order match the data built above.
            FormAccess.Set(m_form, "database_isBigEndian", true);
        }

        public void Dispose()
        {
            m_form.Dispose();
            Directory.Delete(m_dir, true);
        }

        static CConfigurationFile.channelinfo_t Channel(string name, byte size, channeltype_t type, uint interval, string unit, float gain1, float offset2)
        {
            var ch = new CConfigurationFile.channelinfo_t();
            ch.channelName = name;
            ch.channelSize = size;
            ch.channelType = type;
            ch.selectedSpeed = interval;
            ch.typicalSpeed = interval;
            ch.unit = unit;
            ch.gain1 = gain1;
            ch.offset2 = offset2;
            ch.channelDescription = name + " description";
            ch.channelNotes = "";
            return ch;
        }

        // runs exportJobCreate_DoWork as the worker does and returns its Result
        string Export(dataexport_t export, string path)
        {
            FormAccess.Set(m_form, "m_loggeddata_export", export);
            // argExportJobCreate is a non-public nested type, so it is created with Activator and
            // its fields are set through reflection.
            Type argtype = typeof(CMainForm).GetNestedType("argExportJobCreate", BindingFlags.NonPublic);
            object arg = Activator.CreateInstance(argtype);
            argtype.GetField("export").SetValue(arg, export);
            argtype.GetField("path").SetValue(arg, path);
            argtype.GetField("ecuinfo").SetValue(arg, "EFI EURO8 LOGGER 2.10");
            // One run of two laps ending at 320 and 640 ms, which the 2D and MDF files must show
            // as markers.
            argtype.GetField("laptimetable").SetValue(arg, new uint[][] { new uint[] { 320, 640 } });
            argtype.GetField("year").SetValue(arg, 2026);
            argtype.GetField("month").SetValue(arg, 3);
            argtype.GetField("day").SetValue(arg, 7);
            var e = new DoWorkEventArgs(arg);
            // Called synchronously with a null sender; the result is read from the event args, as
            // a worker completion would read it.
            FormAccess.Call(m_form, "exportJobCreate_DoWork", null, e);
            return (string)e.Result;
        }

        [Fact]
        public void CsvRowsHoldTheLatestPhysicalValues()
        {
            string path = Path.Combine(m_dir, "log.csv");
            Assert.Null(Export(dataexport_t.EXPORT_CSV, path));
            // The status line holds the final progress text once the synchronous run returns.
            Assert.Equal("Creating CSV file... 100%", FormAccess.Get<System.Windows.Forms.Label>(m_form, "txtStatusMsg").Text);

            string[] lines = File.ReadAllLines(path);
            Assert.Equal("time [s],EngineSpeed [rpm],Coolant [degC],OilPressure [bar]", lines[0]);
            // A header line and one row per frame; the filler page gives no rows.
            Assert.Equal(Frames + 1, lines.Length);
            // Frame 0 ends at 5 ms and its coolant is 20 * 0.5 = 10. The oil column is empty
            // because no 100 Hz sample exists yet.
            Assert.Equal("0.005,1000,10,", lines[1]);
            for (int f = 1; f < Frames; f++)
            {
                double[] row = lines[f + 1].Split(',').Select(v => double.Parse(v, CultureInfo.InvariantCulture)).ToArray();
                // Each row repeats the latest oil sample: for f = 3 the row is 0.020, 1009, 8.5
                // and Oil(1) / 100 = 30.07.
                Assert.Equal(new double[] { (f + 1) * 5 / 1000.0, Speed(f), Coolant(f) * 0.5, Oil((f - 1) / 2) / 100.0 }, row);
            }
        }

        [Fact]
        public void TwoDFileCarriesTheSamplesLapsAndMarkers()
        {
            string path = Path.Combine(m_dir, "log.mes");
            Assert.Null(Export(dataexport_t.EXPORT_2D, path));

            string[][] lines = File.ReadAllLines(path).Select(l => l.Split('\t')).ToArray();
            // Joins the fields that follow the key on the single line carrying that key.
            Func<string, string> value = key => string.Join(" ", lines.Single(l => l[0] == key).Skip(1));
            Assert.Equal("200", value("RATE"));
            // The date is written day.month.year with two-digit day and month.
            Assert.Equal("07.03.2026", value("DATE"));
            Assert.Equal("EFI EURO8 LOGGER 2.10", value("ECU"));
            Assert.Equal("320 640", value("LAPS"));
            // Each group line gives the index, the interval in ms and the channel count.
            Assert.Equal(new[] { "0 5 2", "1 10 1" }, lines.Where(l => l[0] == "GROUP").Select(l => string.Join(" ", l.Skip(1))));
            // After the name and unit come the size and a signed flag (0 unsigned, 1 signed), then
            // gain1, two zero terms and offset2, which is the divisor 100 for OilPressure.
            Assert.Equal(new[] { "0 EngineSpeed rpm 2 0 1 0 0 1", "0 Coolant degC 1 1 0.5 0 0 1", "1 OilPressure bar 2 0 1 0 0 100" },
                lines.Where(l => l[0] == "CHANNEL").Select(l => string.Join(" ", l.Skip(1))));
            // each group's first packet comes twice
            var speed = new[] { 0 }.Concat(Enumerable.Range(0, Frames)).Select(f => "0 " + Speed(f) + " " + Coolant(f));
            var oil = new[] { 0 }.Concat(Enumerable.Range(0, Frames / 2)).Select(m => "1 " + Oil(m));
            var samples = lines.Where(l => l[0] == "SAMPLE").Select(l => string.Join(" ", l.Skip(1))).ToArray();
            Assert.Equal(speed, samples.Where(s => s[0] == '0'));
            Assert.Equal(oil, samples.Where(s => s[0] == '1'));
            Assert.Equal("320 640", value("MARKERS"));
            // 192 frames * 5 ms = 960 ms.
            Assert.Equal("960", value("END"));
        }

        [Fact]
        public void MdfFileParsesBack()
        {
            string path = Path.Combine(m_dir, "log.mdf");
            Assert.Null(Export(dataexport_t.EXPORT_MDF, path));

            using (var r = new BinaryReader(File.OpenRead(path)))
            {
                // Each helper seeks to an absolute file position before reading; BinaryReader
                // reads little-endian, matching the byte-order field checked below.
                Func<long, int, string> text = (at, n) => { r.BaseStream.Position = at; return Encoding.ASCII.GetString(r.ReadBytes(n)).TrimEnd('\0'); };
                Func<long, uint> link = at => { r.BaseStream.Position = at; return r.ReadUInt32(); };
                Func<long, ushort> u16 = at => { r.BaseStream.Position = at; return r.ReadUInt16(); };
                Func<long, double> real = at => { r.BaseStream.Position = at; return r.ReadDouble(); };

                Assert.Equal("MDF     3.30", text(0, 12));
                Assert.Equal(0, u16(24));               // little-endian
                Assert.Equal(330, u16(28));
                Assert.Equal("HD", text(64, 2));
                // The header's data-group count, one group per rate.
                Assert.Equal(2, u16(64 + 16));
                Assert.Equal("07:03:2026", text(64 + 18, 10));

                var groups = new List<(uint dg, uint records, ushort size, string[] channels)>();
                // Data groups chain through the link at +4, starting from the header's link at 64
                // + 4. A zero link ends the chain, and the channel chain at cn + 4 ends the same
                // way.
                for (uint dg = link(64 + 4); dg != 0; dg = link(dg + 4))
                {
                    Assert.Equal("DG", text(dg, 2));
                    uint cg = link(dg + 8);
                    Assert.Equal("CG", text(cg, 2));
                    var names = new List<string>();
                    for (uint cn = link(cg + 8); cn != 0; cn = link(cn + 4))
                    {
                        // Channel fields used: type at +24, name at +26 (32 bytes), then bit
                        // offset, bit count and data type at +186, +188 and +190.
                        names.Add(text(cn + 26, 32) + ":" + u16(cn + 24) + ":" + u16(cn + 186) + ":" + u16(cn + 188) + ":" + u16(cn + 190));
                    }
                    // The record size is at cg + 20 and the record count at cg + 22.
                    groups.Add((dg, link(cg + 22), u16(cg + 20), names.ToArray()));
                }
                // name:channel type:bit offset:bits:data type (9/10 = big-endian unsigned/signed)
                Assert.Equal(new[] { "time:1:0:32:0", "EngineSpeed:0:32:16:9", "Coolant:0:48:8:10" }, groups[0].channels);
                Assert.Equal(new[] { "time:1:0:32:0", "OilPressure:0:32:16:9" }, groups[1].channels);
                Assert.Equal((uint)Frames, groups[0].records);
                Assert.Equal((uint)Frames / 2, groups[1].records);
                // 4 time bytes + 2 + 1 = 7 for the 200 Hz group, and 4 + 2 = 6 for the 100 Hz
                // group.
                Assert.Equal(7, groups[0].size);
                Assert.Equal(6, groups[1].size);

                // conversions: Coolant linear (offset, gain), OilPressure rational, units
                uint coolantcc = link(link(link(link(link(groups[0].dg + 8) + 8) + 4) + 4) + 8);
                Assert.Equal("degC", text(coolantcc + 22, 20));
                Assert.Equal(0, u16(coolantcc + 42));
                // The linear conversion stores the offset and then the factor: 0 and 0.5.
                Assert.Equal(new[] { 0, 0.5 }, new[] { real(coolantcc + 46), real(coolantcc + 54) });
                uint oilcc = link(link(link(link(groups[1].dg + 8) + 8) + 4) + 8);
                Assert.Equal("bar", text(oilcc + 22, 20));
                // Type 9 takes six parameters as (p1 x² + p2 x + p3) / (p4 x² + p5 x + p6); the
                // values here give x / 100.
                Assert.Equal(9, u16(oilcc + 42));
                Assert.Equal(new double[] { 0, 1, 0, 0, 0, 100 }, Enumerable.Range(0, 6).Select(i => real(oilcc + 46 + 8 * i)));

                // record 5 of the 100 Hz group: frame 11, stamped at the end of frame 11
                r.BaseStream.Position = link(groups[1].dg + 16) + 5 * 6;
                // Record 5 starts 5 * 6 = 30 bytes after the data link at dg + 16. Its time is 60
                // = (11 + 1) * 5, the end of frame 11.
                Assert.Equal(60u, r.ReadUInt32());
                // The value bytes keep the logger's big-endian order, which data type 9 declares.
                Assert.Equal(new[] { (byte)(Oil(5) >> 8), (byte)Oil(5) }, r.ReadBytes(2));

                // lap markers as trigger events on the first data group
                uint tr = link(groups[0].dg + 12);
                // The trigger block hangs off the first data group's link at +12.
                Assert.Equal("TR", text(tr, 2));
                Assert.Equal(2, u16(tr + 8));
                // Event times are doubles 24 bytes apart, in seconds, so 320 and 640 ms become
                // 0.32 and 0.64.
                Assert.Equal(new[] { 0.32, 0.64 }, new[] { real(tr + 10), real(tr + 34) });
                uint tx = link(tr + 4);
                // The text block's size at tx + 2 includes its 4-byte header, and one more byte
                // past the text is left off.
                Assert.Equal("run 1 lap 1\r\nrun 1 lap 2", text(tx + 4, u16(tx + 2) - 5));
            }
        }

        [Theory]
        [InlineData(dataexport_t.EXPORT_MDF)]
        [InlineData(dataexport_t.EXPORT_2D)]
        [InlineData(dataexport_t.EXPORT_CSV)]
        public void UnwritablePathGivesTheErrorResult(dataexport_t export)
        {
            // The subdirectory "missing" is never created, so the file cannot be opened; every
            // format must report this as a non-empty Result instead of throwing.
            Assert.False(string.IsNullOrEmpty(Export(export, Path.Combine(m_dir, "missing", "log"))));
        }
    }
}
