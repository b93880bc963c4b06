using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace ECULogger
{
    /// <summary>
    /// Logger configuration blocks as the ECU keeps them in memory, and the dump files.
    /// </summary>
    class CECUConfiguration
    {
        // Logger configuration blocks. All multi-byte fields big-endian; text is Windows-1252,
        // NUL padded.
        // - Header, 38 bytes: 0..31 firmware name; 32..33 maxChannels (u16); 34..35 channel count
        //   (u16); 36..37 layout version (u16) = 1.
        // - Setup, 24 + 2*maxChannels bytes: 0 trigger mode (triggermode_t as byte); 1 trigger
        //   channel index into the ECU channel order (0xFF = none); 2..5 trigger threshold low
        //   (IEEE float32); 6..9 threshold high (float32); 10..13 stop-logger delay in s (float32);
        //   14..15 channel count (u16); 16..23 channel counts per rate 200,100,50,25,12,6,3,1.5 Hz
        //   (one byte each); 24.. one u16 per channel slot: the channel's logging interval in ms
        //   (5,10,20,40,80,160,320,640), unused slots 0.
        // - Channel order in every block (and in the logged data): grouped by rate, fastest first
        //   (200 Hz channels, then 100 Hz, ...), within a rate in configuration order.
        // - Channel info: maxChannels records of 55 bytes (sizeChannelInfo bytes in all; unused
        //   records all zero) followed by a 2-byte CRC word = CRC-16/CCITT-FALSE (poly 0x1021,
        //   init 0xFFFF) over the sizeChannelInfo record bytes. Record: 0..19 name; 20..23
        //   address, or static-table index when the database is static-table based (u32); 24 size
        //   in bytes; 25 channel type (channeltype_t as byte); 26..29 gain1; 30..33 offset1;
        //   34..37 gain2; 38..41 offset2 (float32 each); 42 flags (bit0 = offset-correctable /
        //   zero flag); 43..46 zero constant (float32); 47..54 unit.
        // - Laps, 832 bytes: 208 u32 entries; lap end times in ms since the log start, ascending;
        //   0xFFFFFFFF closes a run; an entry 0 (or the end of the block) ends the table. A
        //   configuration with no laps is all zero.
        // - Dump file (written by ecuJobReadData_DoWork; read by LoadECUConfigDump):
        //   see that code; the configuration block from SaveECUConfigDump(maxChannels) is header +
        //   setup + channel info (records + CRC) + laps + flash start pointer (u32) + flash end
        //   pointer (u32) + stop-logger state (1 byte).

        public struct datainfo_t
        {
            public string name;
            public uint addr;
            public byte size;
            public channeltype_t type;
            public float gain1;
            public float offset1;
            public float gain2;
            public float offset2;
            public bool zeroflag;
            public float zeroconst;
            public string unit;
            public uint interval;   // logging interval in ms
        }

        /// <summary>
        /// Trigger and stop settings of the setup block; triggerChannel is an index into the ECU
        /// channel order, -1 for none.
        /// </summary>
        public struct setup_t
        {
            public triggermode_t triggerMode;
            public int triggerChannel;
            public float thresholdLow;
            public float thresholdHigh;
            public float stopDelay;
        }

        // interval in ms of each rate, fastest first: 200, 100, 50, 25, 12, 6, 3, 1.5 Hz
        private static readonly uint[] c_intervals = { 5, 10, 20, 40, 80, 160, 320, 640 };
        private const int c_sizeHeader = 38;
        private const int c_sizeRecord = 55;
        private const int c_sizeLaps = 832;
        private const uint c_endOfRun = 0xFFFFFFFF;
        private const uint c_reverseFlag = 0x10000;

        private StreamWriter m_tempfile;
        private Encoding m_encoding;
        private List<string> m_errors = new List<string>();
        private string m_firmwareName = "";
        private setup_t m_setup = new setup_t { triggerChannel = -1 };
        private uint[] m_intervals = new uint[0];
        private List<datainfo_t> m_channels = new List<datainfo_t>();
        private uint[][] m_laps = new uint[0][];
        private uint m_flashStart;
        private uint m_flashEnd;
        private byte m_stopLoggerState;
        private byte[] m_rtFreqCounters;    // null while not loaded
        private byte[] m_rtChSizes;         // null while not loaded

        public CECUConfiguration(StreamWriter tempfile, Encoding encoding)
        {
            m_tempfile = tempfile;
            m_encoding = encoding;
        }

        #region configuration blocks

        public void LoadECUConfigHeader(byte[] data)
        {
            m_firmwareName = GetText(data, 0, 32);
        }

        /// <summary>
        /// Reads trigger, stop delay and the channel intervals. A channel count past maxChannels
        /// leaves the configuration without channels.
        /// </summary>
        public void LoadECUConfigSetup(byte[] data, int maxChannels)
        {
            m_setup.triggerMode = (triggermode_t)data[0];
            if (!Enum.IsDefined(typeof(triggermode_t), m_setup.triggerMode))
            {
                m_errors.Add(string.Format("unknown trigger mode {0}", data[0]));
            }
            m_setup.triggerChannel = data[1] == 0xFF ? -1 : data[1];
            m_setup.thresholdLow = GetFloat(data, 2);
            m_setup.thresholdHigh = GetFloat(data, 6);
            m_setup.stopDelay = GetFloat(data, 10);

            int count = BinaryPrimitives.ReadUInt16BigEndian(data.AsSpan(14));
            if (count > maxChannels)
            {
                m_errors.Add(string.Format("channel count {0} exceeds the maximum of {1} channels", count, maxChannels));
                count = 0;
            }
            m_intervals = new uint[count];
            for (int i = 0; i < count; i++)
            {
                m_intervals[i] = BinaryPrimitives.ReadUInt16BigEndian(data.AsSpan(24 + 2 * i));
                if (Array.IndexOf(c_intervals, m_intervals[i]) < 0)
                {
                    m_errors.Add(string.Format("channel {0}: unknown logging interval of {1} ms", i + 1, m_intervals[i]));
                }
            }
        }

        /// <summary>
        /// Checks the CRC after the maxChannels records and reads as many channels as the setup
        /// counts; nothing is read when the CRC is wrong.
        /// </summary>
        public void LoadECUConfigChannelInfo(byte[] data, int maxChannels)
        {
            int size = c_sizeRecord * maxChannels;
            m_channels.Clear();
            if (data.Length < size + 2)
            {
                m_errors.Add(string.Format("channel info of {0} bytes, {1} expected", data.Length, size + 2));
                return;
            }
            ushort crc = Crc16(data, size);
            ushort stored = BinaryPrimitives.ReadUInt16BigEndian(data.AsSpan(size));
            if (crc != stored)
            {
                m_errors.Add(string.Format("channel info CRC error: 0x{0:x4} stored, 0x{1:x4} computed", stored, crc));
                return;
            }
            for (int i = 0; i < m_intervals.Length; i++)
            {
                int r = c_sizeRecord * i;
                datainfo_t ch = new datainfo_t();
                ch.name = GetText(data, r, 20);
                ch.addr = BinaryPrimitives.ReadUInt32BigEndian(data.AsSpan(r + 20));
                ch.size = data[r + 24];
                ch.type = (channeltype_t)data[r + 25];
                ch.gain1 = GetFloat(data, r + 26);
                ch.offset1 = GetFloat(data, r + 30);
                ch.gain2 = GetFloat(data, r + 34);
                ch.offset2 = GetFloat(data, r + 38);
                ch.zeroflag = (data[r + 42] & 1) != 0;
                ch.zeroconst = GetFloat(data, r + 43);
                ch.unit = GetText(data, r + 47, 8);
                ch.interval = m_intervals[i];
                if (ch.size < 1 || ch.size > 4)
                {
                    m_errors.Add(string.Format("channel {0} ({1}): size of {2} bytes out of range", i + 1, ch.name, ch.size));
                }
                m_channels.Add(ch);
            }
        }

        public void LoadECUConfigLaps(byte[] data)
        {
            List<uint[]> runs = new List<uint[]>();
            List<uint> run = new List<uint>();
            for (int i = 0; i < c_sizeLaps / 4; i++)
            {
                uint entry = BinaryPrimitives.ReadUInt32BigEndian(data.AsSpan(4 * i));
                if (entry == 0)
                {
                    break;
                }
                if (entry == c_endOfRun)
                {
                    if (run.Count > 0) runs.Add(run.ToArray());
                    run.Clear();
                }
                else
                {
                    run.Add(entry);
                }
            }
            if (run.Count > 0) runs.Add(run.ToArray());
            m_laps = runs.ToArray();
        }

        public byte[] SaveECUConfigSetup(int maxChannels)
        {
            byte[] data = new byte[24 + 2 * maxChannels];
            int count = Math.Min(m_channels.Count, maxChannels);
            data[0] = (byte)m_setup.triggerMode;
            data[1] = m_setup.triggerChannel < 0 ? (byte)0xFF : (byte)m_setup.triggerChannel;
            PutFloat(data, 2, m_setup.thresholdLow);
            PutFloat(data, 6, m_setup.thresholdHigh);
            PutFloat(data, 10, m_setup.stopDelay);
            BinaryPrimitives.WriteUInt16BigEndian(data.AsSpan(14), (ushort)count);
            for (int i = 0; i < count; i++)
            {
                int rate = Array.IndexOf(c_intervals, m_channels[i].interval);
                if (rate >= 0) data[16 + rate]++;
                BinaryPrimitives.WriteUInt16BigEndian(data.AsSpan(24 + 2 * i), (ushort)m_channels[i].interval);
            }
            return data;
        }

        /// <summary>
        /// The sizeChannelInfo bytes of records (as many channels as fit) followed by their CRC.
        /// </summary>
        public byte[] SaveECUConfigChannelInfo(int sizeChannelInfo, int maxChannels)
        {
            byte[] data = new byte[sizeChannelInfo + 2];
            for (int i = 0; i < m_channels.Count && i < maxChannels && c_sizeRecord * (i + 1) <= sizeChannelInfo; i++)
            {
                int r = c_sizeRecord * i;
                datainfo_t ch = m_channels[i];
                PutText(data, r, 20, ch.name);
                BinaryPrimitives.WriteUInt32BigEndian(data.AsSpan(r + 20), ch.addr);
                data[r + 24] = ch.size;
                data[r + 25] = (byte)ch.type;
                PutFloat(data, r + 26, ch.gain1);
                PutFloat(data, r + 30, ch.offset1);
                PutFloat(data, r + 34, ch.gain2);
                PutFloat(data, r + 38, ch.offset2);
                data[r + 42] = ch.zeroflag ? (byte)1 : (byte)0;
                PutFloat(data, r + 43, ch.zeroconst);
                PutText(data, r + 47, 8, ch.unit);
            }
            BinaryPrimitives.WriteUInt16BigEndian(data.AsSpan(sizeChannelInfo), Crc16(data, sizeChannelInfo));
            return data;
        }

        public List<string> GetConfigurationErrors() { return m_errors; }
        public string GetFirmwareName() { return m_firmwareName; }

        public int GetChannelCount() { return m_channels.Count; }
        public datainfo_t GetChannelInfo(int i) { return m_channels[i]; }
        public uint GetChannelAddress(int i) { return m_channels[i].addr; }

        public void SetDataInfoTableChannel(int i, uint addr, byte size)
        {
            datainfo_t ch = m_channels[i];
            ch.addr = addr;
            ch.size = size;
            m_channels[i] = ch;
        }

        /// <summary>
        /// Replaces the channels; they must already be in the ECU channel order.
        /// </summary>
        public void SetChannels(IEnumerable<datainfo_t> channels)
        {
            m_channels = channels.ToList();
        }

        public setup_t GetSetup() { return m_setup; }
        public void SetSetup(setup_t setup) { m_setup = setup; }

        /// <summary>
        /// One array per run of lap end times in ms.
        /// </summary>
        public uint[][] GetLapTable() { return m_laps; }

        #endregion
        #region real-time frame data

        public void resetRealTimeData()
        {
            m_rtFreqCounters = null;
            m_rtChSizes = null;
        }

        public bool isInValidRealTimeFreqCounters() { return m_rtFreqCounters == null; }
        public bool isInValidRealTimeChSizes() { return m_rtChSizes == null; }

        /// <summary>
        /// The 8 channel counts per rate read from setup + 16.
        /// </summary>
        public void LoadRealTimeFreqCounters(byte[] counters) { m_rtFreqCounters = (byte[])counters.Clone(); }

        /// <summary>
        /// One size byte per channel in the ECU channel order.
        /// </summary>
        public void LoadRealTimeChSizes(byte[] sizes) { m_rtChSizes = (byte[])sizes.Clone(); }

        public int GetRealTimeChannelCount()
        {
            return m_rtFreqCounters == null ? 0 : m_rtFreqCounters.Sum(c => c);
        }

        /// <summary>
        /// Bytes and ms of one 640 ms log frame: each rate's bytes per sample times its samples per
        /// frame (128 at 200 Hz ... 1 at 1.5 Hz); (0, 0) while the frame holds no bytes.
        /// </summary>
        public (int, int) GetRealTimeLogFrameInfo()
        {
            int bytes = 0;
            int channel = 0;
            for (int rate = 0; rate < c_intervals.Length; rate++)
            {
                for (int k = 0; k < m_rtFreqCounters[rate] && channel < m_rtChSizes.Length; k++, channel++)
                {
                    bytes += m_rtChSizes[channel] * (128 >> rate);
                }
            }
            return bytes > 0 ? (bytes, 640) : (0, 0);
        }

        #endregion
        #region dump files

        public void LoadFlashPointers(uint start, uint end)
        {
            m_flashStart = start;
            m_flashEnd = end;
        }

        public void LoadStopLoggerState(byte state) { m_stopLoggerState = state; }

        /// <summary>
        /// The configuration block of a dump: header, setup, channel info with CRC, laps, flash
        /// start and end pointers and the stop-logger state.
        /// </summary>
        public byte[] SaveECUConfigDump(int maxChannels)
        {
            byte[] header = new byte[c_sizeHeader];
            PutText(header, 0, 32, m_firmwareName);
            BinaryPrimitives.WriteUInt16BigEndian(header.AsSpan(32), (ushort)maxChannels);
            BinaryPrimitives.WriteUInt16BigEndian(header.AsSpan(34), (ushort)Math.Min(m_channels.Count, maxChannels));
            BinaryPrimitives.WriteUInt16BigEndian(header.AsSpan(36), 1);

            byte[] laps = new byte[c_sizeLaps];
            int entry = 0;
            foreach (uint lap in m_laps.SelectMany(run => run.Concat(new[] { c_endOfRun })).Take(c_sizeLaps / 4))
            {
                BinaryPrimitives.WriteUInt32BigEndian(laps.AsSpan(4 * entry++), lap);
            }

            byte[] tail = new byte[9];
            BinaryPrimitives.WriteUInt32BigEndian(tail.AsSpan(0), m_flashStart);
            BinaryPrimitives.WriteUInt32BigEndian(tail.AsSpan(4), m_flashEnd);
            tail[8] = m_stopLoggerState;

            return header.Concat(SaveECUConfigSetup(maxChannels))
                .Concat(SaveECUConfigChannelInfo(c_sizeRecord * maxChannels, maxChannels))
                .Concat(laps).Concat(tail).ToArray();
        }

        private static int ConfigDumpSize(int maxChannels)
        {
            return c_sizeHeader + (24 + 2 * maxChannels) + (c_sizeRecord * maxChannels + 2) + c_sizeLaps + 9;
        }

        /// <summary>
        /// Reads a dump as ecuJobReadData_DoWork writes it: "EFITLD", version 0 1, data type,
        /// flags (0x10000 = reverse download), page size, maxChannels, logged bytes count and
        /// configuration length (u32/i32 each), the configuration block, the data length and the
        /// data. Returns the data placed in a buffer of the logged bytes count as the download
        /// held it (a reverse download at its top), its range, the reverse flag and the time of
        /// the download from the file name dump_YYYYMMDD_HHMMSS.bin (else the file's write time).
        /// Throws ApplicationException for a file that is not a dump, is cut short or holds a bad
        /// configuration (the errors stay in GetConfigurationErrors).
        /// </summary>
        public (byte[], int, int, bool, DateTime) LoadECUConfigDump(string path)
        {
            byte[] file;
            try
            {
                file = File.ReadAllBytes(path);
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
            {
                throw new ApplicationException(ex.Message, ex);
            }

            string name = Path.GetFileName(path);
            if (file.Length < 8 || Encoding.ASCII.GetString(file, 0, 6) != "EFITLD" || file[6] != 0 || file[7] != 1)
            {
                throw new ApplicationException(name + " is not a dump file");
            }
            if (file.Length < 32)
            {
                throw new ApplicationException(name + " is cut short");
            }
            bool reversed = (BinaryPrimitives.ReadUInt32BigEndian(file.AsSpan(12)) & c_reverseFlag) != 0;
            int maxChannels = BinaryPrimitives.ReadInt32BigEndian(file.AsSpan(20));
            int loggedbytescount = BinaryPrimitives.ReadInt32BigEndian(file.AsSpan(24));
            int configsize = BinaryPrimitives.ReadInt32BigEndian(file.AsSpan(28));
            if (maxChannels <= 0 || maxChannels > 0xFFFF || loggedbytescount < 0 || configsize != ConfigDumpSize(maxChannels))
            {
                throw new ApplicationException(name + " is not a dump file");
            }
            int pos = 32;
            if (file.Length < pos + configsize + 4)
            {
                throw new ApplicationException(name + " is cut short");
            }

            LoadECUConfigHeader(Block(file, ref pos, c_sizeHeader));
            LoadECUConfigSetup(Block(file, ref pos, 24 + 2 * maxChannels), maxChannels);
            LoadECUConfigChannelInfo(Block(file, ref pos, c_sizeRecord * maxChannels + 2), maxChannels);
            LoadECUConfigLaps(Block(file, ref pos, c_sizeLaps));
            byte[] tail = Block(file, ref pos, 9);
            LoadFlashPointers(BinaryPrimitives.ReadUInt32BigEndian(tail.AsSpan(0)), BinaryPrimitives.ReadUInt32BigEndian(tail.AsSpan(4)));
            LoadStopLoggerState(tail[8]);
            if (m_errors.Count > 0)
            {
                throw new ApplicationException(name + " holds a bad configuration: " + m_errors[0]);
            }

            int datasize = BinaryPrimitives.ReadInt32BigEndian(file.AsSpan(pos));
            pos += 4;
            if (datasize < 0 || datasize > loggedbytescount)
            {
                throw new ApplicationException(name + " is not a dump file");
            }
            if (file.Length - pos < datasize)
            {
                throw new ApplicationException(name + " is cut short");
            }
            byte[] data = new byte[loggedbytescount];
            int start = reversed ? loggedbytescount - datasize : 0;
            Array.Copy(file, pos, data, start, datasize);

            DateTime datetime;
            if (!DateTime.TryParseExact(Path.GetFileNameWithoutExtension(path), "'dump_'yyyyMMdd'_'HHmmss",
                    CultureInfo.InvariantCulture, DateTimeStyles.None, out datetime))
            {
                datetime = File.GetLastWriteTime(path);
            }
            return (data, start, start + datasize, reversed, datetime);
        }

        private static byte[] Block(byte[] file, ref int pos, int size)
        {
            byte[] block = new byte[size];
            Array.Copy(file, pos, block, 0, size);
            pos += size;
            return block;
        }

        #endregion
        #region byte helpers

        // CRC-16/CCITT-FALSE: poly 0x1021, init 0xFFFF
        private static ushort Crc16(byte[] data, int length)
        {
            ushort crc = 0xFFFF;
            for (int i = 0; i < length; i++)
            {
                crc ^= (ushort)(data[i] << 8);
                for (int bit = 0; bit < 8; bit++)
                {
                    crc = (crc & 0x8000) != 0 ? (ushort)((crc << 1) ^ 0x1021) : (ushort)(crc << 1);
                }
            }
            return crc;
        }

        private static float GetFloat(byte[] data, int offset)
        {
            return BitConverter.ToSingle(BitConverter.GetBytes(BinaryPrimitives.ReadInt32BigEndian(data.AsSpan(offset))), 0);
        }

        private static void PutFloat(byte[] data, int offset, float value)
        {
            BinaryPrimitives.WriteInt32BigEndian(data.AsSpan(offset), BitConverter.ToInt32(BitConverter.GetBytes(value), 0));
        }

        // text up to the first NUL of the field
        private string GetText(byte[] data, int offset, int length)
        {
            int end = Array.IndexOf(data, (byte)0, offset, length);
            return m_encoding.GetString(data, offset, (end < 0 ? offset + length : end) - offset);
        }

        // text cut to the field, NUL padded
        private void PutText(byte[] data, int offset, int length, string text)
        {
            byte[] bytes = m_encoding.GetBytes(text ?? "");
            Array.Copy(bytes, 0, data, offset, Math.Min(bytes.Length, length));
        }

        #endregion
    }
}
