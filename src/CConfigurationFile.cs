using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;

namespace ECULogger
{
    /// <summary>
    /// Logger configuration edited in the main window and kept in .spt files.
    ///
    /// Channels are kept in two lists: the selected channels and the offset-correctable channels
    /// (zeroflag set, their zero value is read live from the ECU). GetChannel(i) and every index
    /// that spans both (UpdateChannelAddress, the trigger channel, cmbTriggerChannel) run over the
    /// selected channels first and then the offset-correctable ones, each in list order. The rate
    /// groups (Get200HzChannel ...) keep that order within a rate.
    ///
    /// A channel's rate follows from its logging interval in ms: below 10 is 200 Hz, below 20
    /// 100 Hz, below 40 50 Hz, below 80 25 Hz, below 160 12 Hz, below 320 6 Hz, below 640 3 Hz,
    /// else 1.5 Hz. One log frame is 640 ms, in which a rate has 128, 64, ... 1 samples.
    ///
    /// .spt file (UTF-8 XML, numbers in invariant culture, enums by name):
    /// <code>
    /// &lt;LoggerConfiguration version="1" device="statictable" elf="" firmware=""&gt;
    ///   &lt;Trigger mode="channel" channel="0" low="10" high="20" /&gt;   (channel: index among the Channel elements, -1 none)
    ///   &lt;StopLogger delay="2.5" /&gt;                                    (seconds)
    ///   &lt;Channel kind="selected|offsetcorrectable" name="" address="" size="" type="decimalunsigned"
    ///            interval="" typical="" index="" gain1="" offset1="" gain2="" offset2="" zeroconst=""
    ///            unit="" min="" max="" description="" notes="" /&gt;       (one per channel, GetChannel order)
    ///   &lt;Run&gt;12000 24500&lt;/Run&gt;                                       (one per run: lap end times in ms)
    /// &lt;/LoggerConfiguration&gt;
    /// </code>
    /// The addresses of a static-table configuration are resolved again after loading.
    /// </summary>
    class CConfigurationFile
    {
        public enum logger_type_t
        {
            BASIC_LOGGER,
            ELF_LOGGER
        }

        public struct channelinfo_t
        {
            public string channelName;
            public uint channelAddress;
            public byte channelSize;
            public channeltype_t channelType;
            public uint selectedSpeed;
            public uint typicalSpeed;
            public uint databaseIndex;
            public float gain1;
            public float offset1;
            public float gain2;
            public float offset2;
            public bool zeroflag;
            public float zeroconst;
            public string unit;
            public float min;
            public float max;
            public string channelDescription;
            public string channelNotes;
        }

        // interval in ms of each rate, fastest first: 200, 100, 50, 25, 12, 6, 3, 1.5 Hz
        private static readonly uint[] c_intervals = { 5, 10, 20, 40, 80, 160, 320, 640 };
        private const string c_kindSelected = "selected";
        private const string c_kindOffsetCorr = "offsetcorrectable";

        private StreamWriter m_tempfile;
        private List<channelinfo_t> m_selectedChannels = new List<channelinfo_t>();
        private List<channelinfo_t> m_offsetCorrChannels = new List<channelinfo_t>();
        private triggermode_t m_triggerMode = triggermode_t.disabled;
        private string m_triggerChannel;    // name of the trigger channel, null for none
        private float m_triggerThresholdLow;
        private float m_triggerThresholdHigh;
        private float m_stopLoggerDelay;
        private configfile_device_t m_deviceType = configfile_device_t.statictable;
        private string m_elfName = "";
        private string m_firmwareName = "";
        private uint[][] m_lapTable = new uint[0][];
        private bool m_modified;

        public CConfigurationFile(StreamWriter tempfile)
        {
            m_tempfile = tempfile;
        }

        #region channels

        /// <summary>
        /// A configuration channel copied from a database channel, at its typical rate. A static-table
        /// channel is known by its table index and its address stays unknown until the ECU gives it.
        /// </summary>
        public static channelinfo_t FromDatabaseChannel(CDeviceXML.Channel_t channel, bool staticTable)
        {
            channelinfo_t ch = new channelinfo_t();
            ch.channelName = channel.VarNameEN;
            ch.channelAddress = staticTable ? uint.MaxValue : channel.Address;
            ch.channelSize = channel.Size;
            ch.channelType = channel.Type;
            ch.selectedSpeed = c_intervals[RateIndex(channel.TypicalInterval)];
            ch.typicalSpeed = channel.TypicalInterval;
            ch.databaseIndex = channel.TabAdr;
            ch.gain1 = channel.Gain1;
            ch.offset1 = channel.Offset1;
            ch.gain2 = channel.Gain2;
            ch.offset2 = channel.Offset2;
            ch.unit = channel.Unit;
            ch.min = channel.Min;
            ch.max = channel.Max;
            ch.channelDescription = channel.Description;
            ch.channelNotes = channel.Notes;
            return ch;
        }

        /// <summary>
        /// Appends the channel to the offset-correctable list when its zeroflag is set, else to the
        /// selected list. Refused (false) when a channel of that name is already there, when the
        /// configuration is full or when its rate would pass maxBytesPerRate.
        /// </summary>
        public bool AddChannel(channelinfo_t channel, uint maxChannels, uint maxBytesPerRate)
        {
            if (FindChannel(channel.channelName) >= 0
                || GetNrOfChannels() >= maxChannels
                || RateSize(RateIndex(channel.selectedSpeed)) + channel.channelSize > maxBytesPerRate)
            {
                return false;
            }
            (channel.zeroflag ? m_offsetCorrChannels : m_selectedChannels).Add(channel);
            m_modified = true;
            return true;
        }

        public void RemoveChannel(int i)
        {
            if (IsTriggerChannel(i))
            {
                m_triggerChannel = null;
            }
            TakeChannel(i);
        }

        /// <summary>
        /// Moves channel i (GetChannel order) to the end of the offset-correctable list (true) or of
        /// the selected list (false).
        /// </summary>
        public void SetOffsetCorrectable(int i, bool offsetCorrectable)
        {
            channelinfo_t ch = GetChannel(i);
            if (ch.zeroflag != offsetCorrectable)
            {
                TakeChannel(i);
                ch.zeroflag = offsetCorrectable;
                (offsetCorrectable ? m_offsetCorrChannels : m_selectedChannels).Add(ch);
            }
        }

        // takes channel i (GetChannel order) out of its list
        private void TakeChannel(int i)
        {
            if (i < m_selectedChannels.Count)
            {
                m_selectedChannels.RemoveAt(i);
            }
            else
            {
                m_offsetCorrChannels.RemoveAt(i - m_selectedChannels.Count);
            }
            m_modified = true;
        }

        /// <summary>
        /// Reorders one list: position k gets the channel that was at order[k].
        /// </summary>
        public void ReorderChannels(bool offsetCorrectable, int[] order)
        {
            List<channelinfo_t> list = offsetCorrectable ? m_offsetCorrChannels : m_selectedChannels;
            List<channelinfo_t> sorted = order.Select(k => list[k]).ToList();
            list.Clear();
            list.AddRange(sorted);
            m_modified = true;
        }

        public int GetNrOfChannels()
        {
            return m_selectedChannels.Count + m_offsetCorrChannels.Count;
        }

        public channelinfo_t GetChannel(int i)
        {
            return i < m_selectedChannels.Count ? m_selectedChannels[i] : m_offsetCorrChannels[i - m_selectedChannels.Count];
        }

        public int GetNrOfSelectedChannels() { return m_selectedChannels.Count; }
        public channelinfo_t GetSelectedChannel(int i) { return m_selectedChannels[i]; }
        public int GetNrOfOffsetCorrChannels() { return m_offsetCorrChannels.Count; }
        public channelinfo_t GetOffsetCorrectableChannel(int i) { return m_offsetCorrChannels[i]; }

        /// <summary>
        /// Stores the zero value read live from the ECU; true when it changed. A live reading does
        /// not mark the configuration modified.
        /// </summary>
        public bool UpdateOffsetCorrChannelZeroConst(int i, float zeroconst)
        {
            channelinfo_t ch = m_offsetCorrChannels[i];
            if (ch.zeroconst == zeroconst)
            {
                return false;
            }
            ch.zeroconst = zeroconst;
            m_offsetCorrChannels[i] = ch;
            return true;
        }

        /// <summary>
        /// Stores the ECU address and size of channel i (GetChannel order); true when either
        /// changed. Rates are left as they are: a group pushed past maxBytesPerRate shows red and
        /// makes the configuration invalid until the user lowers a rate.
        /// </summary>
        public bool UpdateChannelAddress(int i, uint address, byte size, uint maxBytesPerRate)
        {
            channelinfo_t ch = GetChannel(i);
            if (ch.channelAddress == address && ch.channelSize == size)
            {
                return false;
            }
            ch.channelAddress = address;
            ch.channelSize = size;
            SetChannel(i, ch);
            return true;
        }

        private void SetChannel(int i, channelinfo_t ch)
        {
            if (i < m_selectedChannels.Count)
            {
                m_selectedChannels[i] = ch;
            }
            else
            {
                m_offsetCorrChannels[i - m_selectedChannels.Count] = ch;
            }
        }

        private int FindChannel(string name)
        {
            for (int i = 0; i < GetNrOfChannels(); i++)
            {
                if (GetChannel(i).channelName == name)
                {
                    return i;
                }
            }
            return -1;
        }

        #endregion
        #region rates

        // rate index of an interval: 0 = 200 Hz ... 7 = 1.5 Hz
        private static int RateIndex(uint interval)
        {
            int rate = 0;
            while (rate < c_intervals.Length - 1 && interval >= c_intervals[rate + 1])
            {
                rate++;
            }
            return rate;
        }

        private IEnumerable<channelinfo_t> RateChannels(int rate)
        {
            return Enumerable.Range(0, GetNrOfChannels()).Select(GetChannel).Where(ch => RateIndex(ch.selectedSpeed) == rate);
        }

        private uint RateCount(int rate) { return (uint)RateChannels(rate).Count(); }
        private uint RateSize(int rate) { return (uint)RateChannels(rate).Sum(ch => ch.channelSize); }
        private channelinfo_t RateChannel(int rate, int i) { return RateChannels(rate).ElementAt(i); }

        public uint Get200HzCount() { return RateCount(0); }
        public uint Get200HzSize() { return RateSize(0); }
        public channelinfo_t Get200HzChannel(int i) { return RateChannel(0, i); }
        public uint GetLogFrame200HzSamples() { return 128; }
        public uint Get100HzCount() { return RateCount(1); }
        public uint Get100HzSize() { return RateSize(1); }
        public channelinfo_t Get100HzChannel(int i) { return RateChannel(1, i); }
        public uint GetLogFrame100HzSamples() { return 64; }
        public uint Get50HzCount() { return RateCount(2); }
        public uint Get50HzSize() { return RateSize(2); }
        public channelinfo_t Get50HzChannel(int i) { return RateChannel(2, i); }
        public uint GetLogFrame50HzSamples() { return 32; }
        public uint Get25HzCount() { return RateCount(3); }
        public uint Get25HzSize() { return RateSize(3); }
        public channelinfo_t Get25HzChannel(int i) { return RateChannel(3, i); }
        public uint GetLogFrame25HzSamples() { return 16; }
        public uint Get12HzCount() { return RateCount(4); }
        public uint Get12HzSize() { return RateSize(4); }
        public channelinfo_t Get12HzChannel(int i) { return RateChannel(4, i); }
        public uint GetLogFrame12HzSamples() { return 8; }
        public uint Get6HzCount() { return RateCount(5); }
        public uint Get6HzSize() { return RateSize(5); }
        public channelinfo_t Get6HzChannel(int i) { return RateChannel(5, i); }
        public uint GetLogFrame6HzSamples() { return 4; }
        public uint Get3HzCount() { return RateCount(6); }
        public uint Get3HzSize() { return RateSize(6); }
        public channelinfo_t Get3HzChannel(int i) { return RateChannel(6, i); }
        public uint GetLogFrame3HzSamples() { return 2; }
        public uint Get1HzCount() { return RateCount(7); }
        public uint Get1HzSize() { return RateSize(7); }
        public channelinfo_t Get1HzChannel(int i) { return RateChannel(7, i); }
        public uint GetLogFrame1HzSamples() { return 1; }

        /// <summary>
        /// Bytes and ms of one 640 ms log frame: each rate's bytes per sample times its samples per
        /// frame (128 at 200 Hz ... 1 at 1.5 Hz). (0, 0) while the frame holds no bytes, so the
        /// callers never divide by it.
        /// </summary>
        public (uint, uint) GetLogFrameSize()
        {
            uint bytes = 0;
            for (int rate = 0; rate < c_intervals.Length; rate++)
            {
                bytes += RateSize(rate) * (128u >> rate);
            }
            return bytes > 0 ? (bytes, 640u) : (0u, 0u);
        }

        /// <summary>
        /// True with at least one and at most maxChannels channels and no rate above maxBytesPerRate.
        /// </summary>
        public bool IsConfigurationValid(uint maxChannels, uint maxBytesPerRate)
        {
            return GetNrOfChannels() > 0 && GetNrOfChannels() <= maxChannels
                && Enumerable.Range(0, c_intervals.Length).All(rate => RateSize(rate) <= maxBytesPerRate);
        }

        // moves channel i (GetChannel order) to a rate, refused when outside the bands or when the
        // channel does not fit in that rate's group
        private bool UpdateLoggingSpeed(int i, int rate, uint maxBytesPerRate)
        {
            channelinfo_t ch = GetChannel(i);
            if (rate < 0 || rate >= c_intervals.Length || c_intervals[rate] == ch.selectedSpeed
                || (rate != RateIndex(ch.selectedSpeed) && RateSize(rate) + ch.channelSize > maxBytesPerRate))
            {
                return false;
            }
            ch.selectedSpeed = c_intervals[rate];
            SetChannel(i, ch);
            m_modified = true;
            return true;
        }

        public bool UpdateSelectedChannelLoggingSpeed(int i, uint interval, uint maxBytesPerRate)
        {
            return UpdateLoggingSpeed(i, RateIndex(interval), maxBytesPerRate);
        }
        public bool UpdateSelectedChannelLoggingSpeedUp(int i, uint maxBytesPerRate)
        {
            return UpdateLoggingSpeed(i, RateIndex(m_selectedChannels[i].selectedSpeed) - 1, maxBytesPerRate);
        }
        public bool UpdateSelectedChannelLoggingSpeedDown(int i, uint maxBytesPerRate)
        {
            return UpdateLoggingSpeed(i, RateIndex(m_selectedChannels[i].selectedSpeed) + 1, maxBytesPerRate);
        }
        public bool UpdateOffsetCorrChannelLoggingSpeed(int i, uint interval, uint maxBytesPerRate)
        {
            return UpdateLoggingSpeed(m_selectedChannels.Count + i, RateIndex(interval), maxBytesPerRate);
        }
        public bool UpdateOffsetCorrChannelLoggingSpeedUp(int i, uint maxBytesPerRate)
        {
            return UpdateLoggingSpeed(m_selectedChannels.Count + i, RateIndex(m_offsetCorrChannels[i].selectedSpeed) - 1, maxBytesPerRate);
        }
        public bool UpdateOffsetCorrChannelLoggingSpeedDown(int i, uint maxBytesPerRate)
        {
            return UpdateLoggingSpeed(m_selectedChannels.Count + i, RateIndex(m_offsetCorrChannels[i].selectedSpeed) + 1, maxBytesPerRate);
        }

        #endregion
        #region trigger and stop

        public triggermode_t GetTriggerMode() { return m_triggerMode; }

        public void SetTriggerMode(triggermode_t mode)
        {
            if (m_triggerMode != mode)
            {
                m_triggerMode = mode;
                m_modified = true;
            }
        }

        public bool IsTriggerChannel(int i)
        {
            return m_triggerChannel != null && GetChannel(i).channelName == m_triggerChannel;
        }

        public void UpdateTriggerChannel(int i)
        {
            if (!IsTriggerChannel(i))
            {
                m_triggerChannel = GetChannel(i).channelName;
                m_modified = true;
            }
        }

        public float GetTriggerThresholdLow() { return m_triggerThresholdLow; }

        /// <summary>
        /// Thresholds are stored as given, so this is always false.
        /// </summary>
        public bool SetTriggerThresholdLow(float value)
        {
            SetValue(ref m_triggerThresholdLow, value);
            return false;
        }

        public float GetTriggerThresholdHigh() { return m_triggerThresholdHigh; }

        public bool SetTriggerThresholdHigh(float value)
        {
            SetValue(ref m_triggerThresholdHigh, value);
            return false;
        }

        public float GetStopLoggerDelay() { return m_stopLoggerDelay; }

        /// <summary>
        /// The delay in s is never negative; true when the stored delay differs from the input.
        /// </summary>
        public bool SetStopLoggerDelay(float value)
        {
            SetValue(ref m_stopLoggerDelay, Math.Max(0f, value));
            return m_stopLoggerDelay != value;
        }

        private void SetValue(ref float field, float value)
        {
            if (field != value)
            {
                field = value;
                m_modified = true;
            }
        }

        #endregion
        #region device and file

        public void SetDeviceType(configfile_device_t device, string elfName)
        {
            m_deviceType = device;
            m_elfName = elfName ?? "";
        }

        public configfile_device_t GetDeviceType() { return m_deviceType; }
        public string GetFirmwareName() { return m_firmwareName; }
        public uint[][] GetLapTable() { return m_lapTable; }
        public bool IsModified() { return m_modified; }
        public void SetAsUnmodified() { m_modified = false; }

        // for a configuration rebuilt from the ECU's logger configuration
        public void SetFirmwareName(string firmwareName) { m_firmwareName = firmwareName ?? ""; }
        public void SetLapTable(uint[][] lapTable) { m_lapTable = lapTable; }

        /// <summary>
        /// Writes the configuration as an .spt file (format at the top of the class) and marks it
        /// unmodified.
        /// </summary>
        public void SaveConfigurationFile(string path)
        {
            int trigger = Enumerable.Range(0, GetNrOfChannels()).Where(IsTriggerChannel).DefaultIfEmpty(-1).First();
            XElement root = new XElement("LoggerConfiguration",
                new XAttribute("version", 1),
                new XAttribute("device", m_deviceType),
                new XAttribute("elf", m_elfName),
                new XAttribute("firmware", m_firmwareName),
                new XElement("Trigger",
                    new XAttribute("mode", m_triggerMode),
                    new XAttribute("channel", trigger),
                    new XAttribute("low", Text(m_triggerThresholdLow)),
                    new XAttribute("high", Text(m_triggerThresholdHigh))),
                new XElement("StopLogger", new XAttribute("delay", Text(m_stopLoggerDelay))));
            for (int i = 0; i < GetNrOfChannels(); i++)
            {
                channelinfo_t ch = GetChannel(i);
                root.Add(new XElement("Channel",
                    new XAttribute("kind", ch.zeroflag ? c_kindOffsetCorr : c_kindSelected),
                    new XAttribute("name", ch.channelName ?? ""),
                    new XAttribute("address", ch.channelAddress),
                    new XAttribute("size", ch.channelSize),
                    new XAttribute("type", ch.channelType),
                    new XAttribute("interval", ch.selectedSpeed),
                    new XAttribute("typical", ch.typicalSpeed),
                    new XAttribute("index", ch.databaseIndex),
                    new XAttribute("gain1", Text(ch.gain1)),
                    new XAttribute("offset1", Text(ch.offset1)),
                    new XAttribute("gain2", Text(ch.gain2)),
                    new XAttribute("offset2", Text(ch.offset2)),
                    new XAttribute("zeroconst", Text(ch.zeroconst)),
                    new XAttribute("unit", ch.unit ?? ""),
                    new XAttribute("min", Text(ch.min)),
                    new XAttribute("max", Text(ch.max)),
                    new XAttribute("description", ch.channelDescription ?? ""),
                    new XAttribute("notes", ch.channelNotes ?? "")));
            }
            foreach (uint[] run in m_lapTable)
            {
                root.Add(new XElement("Run", string.Join(" ", run)));
            }
            root.Save(path);
            m_modified = false;
        }

        /// <summary>
        /// Replaces the configuration with an .spt file; on any error it stays as it was. A missing
        /// file raises FileNotFoundException, an unreadable one IOException, bad content
        /// ApplicationException.
        /// </summary>
        public void LoadConfigurationFile(string path)
        {
            try
            {
                XElement root;
                using (FileStream stream = File.OpenRead(path))
                {
                    root = XElement.Load(stream);
                }
                if (root.Name != "LoggerConfiguration" || Attr(root, "version") != "1")
                {
                    throw new ApplicationException("not a logger configuration file");
                }
                configfile_device_t device = ParseEnum<configfile_device_t>(Attr(root, "device"));
                XElement trigger = Element(root, "Trigger");
                int triggerIndex = int.Parse(Attr(trigger, "channel"), CultureInfo.InvariantCulture);

                List<channelinfo_t> all = new List<channelinfo_t>();
                foreach (XElement e in root.Elements("Channel"))
                {
                    channelinfo_t ch = new channelinfo_t();
                    string kind = Attr(e, "kind");
                    if (kind != c_kindSelected && kind != c_kindOffsetCorr)
                    {
                        throw new ApplicationException("unknown channel kind: " + kind);
                    }
                    ch.zeroflag = kind == c_kindOffsetCorr;
                    ch.channelName = Attr(e, "name");
                    // a static-table address belongs to the firmware it was read from
                    ch.channelAddress = device == configfile_device_t.statictable ? uint.MaxValue : UInt(Attr(e, "address"));
                    ch.channelSize = byte.Parse(Attr(e, "size"), CultureInfo.InvariantCulture);
                    ch.channelType = ParseEnum<channeltype_t>(Attr(e, "type"));
                    ch.selectedSpeed = UInt(Attr(e, "interval"));
                    ch.typicalSpeed = UInt(Attr(e, "typical"));
                    ch.databaseIndex = UInt(Attr(e, "index"));
                    ch.gain1 = Float(Attr(e, "gain1"));
                    ch.offset1 = Float(Attr(e, "offset1"));
                    ch.gain2 = Float(Attr(e, "gain2"));
                    ch.offset2 = Float(Attr(e, "offset2"));
                    ch.zeroconst = Float(Attr(e, "zeroconst"));
                    ch.unit = Attr(e, "unit");
                    ch.min = Float(Attr(e, "min"));
                    ch.max = Float(Attr(e, "max"));
                    ch.channelDescription = Attr(e, "description");
                    ch.channelNotes = Attr(e, "notes");
                    all.Add(ch);
                }
                if (all.Select(ch => ch.channelName).Distinct().Count() != all.Count || triggerIndex < -1 || triggerIndex >= all.Count)
                {
                    throw new ApplicationException("repeated channel name or bad trigger channel");
                }

                triggermode_t triggerMode = ParseEnum<triggermode_t>(Attr(trigger, "mode"));
                float low = Float(Attr(trigger, "low"));
                float high = Float(Attr(trigger, "high"));
                float delay = Float(Attr(Element(root, "StopLogger"), "delay"));
                uint[][] laps = root.Elements("Run")
                    .Select(e => e.Value.Split((char[])null, StringSplitOptions.RemoveEmptyEntries).Select(UInt).ToArray())
                    .ToArray();

                m_deviceType = device;
                m_elfName = Attr(root, "elf");
                m_firmwareName = Attr(root, "firmware");
                m_selectedChannels = all.Where(ch => !ch.zeroflag).ToList();
                m_offsetCorrChannels = all.Where(ch => ch.zeroflag).ToList();
                m_triggerMode = triggerMode;
                m_triggerChannel = triggerIndex >= 0 ? all[triggerIndex].channelName : null;
                m_triggerThresholdLow = low;
                m_triggerThresholdHigh = high;
                m_stopLoggerDelay = delay;
                m_lapTable = laps;
                m_modified = false;
            }
            catch (UnauthorizedAccessException ex)
            {
                throw new IOException(ex.Message, ex);
            }
            catch (Exception ex) when (ex is XmlException || ex is FormatException || ex is OverflowException || ex is ApplicationException)
            {
                m_tempfile?.WriteLine("bad config file " + path + ": " + ex.Message);
                throw ex as ApplicationException ?? new ApplicationException(ex.Message, ex);
            }
        }

        private static string Attr(XElement e, string name)
        {
            XAttribute a = e.Attribute(name);
            if (a == null)
            {
                throw new ApplicationException(string.Format("{0}: missing {1}", e.Name, name));
            }
            return a.Value;
        }

        private static XElement Element(XElement e, string name)
        {
            XElement child = e.Element(name);
            if (child == null)
            {
                throw new ApplicationException("missing " + name);
            }
            return child;
        }

        private static T ParseEnum<T>(string text)
        {
            if (!Enum.IsDefined(typeof(T), text))
            {
                throw new ApplicationException(string.Format("unknown {0}: {1}", typeof(T).Name, text));
            }
            return (T)Enum.Parse(typeof(T), text);
        }

        private static uint UInt(string text) { return uint.Parse(text, CultureInfo.InvariantCulture); }
        private static float Float(string text) { return float.Parse(text, NumberStyles.Float, CultureInfo.InvariantCulture); }
        private static string Text(float value) { return value.ToString("R", CultureInfo.InvariantCulture); }

        #endregion
    }
}
