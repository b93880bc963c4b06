/*
 * Reads one ECU firmware's device database from XML and keeps it as values that the rest of the
 * program reads. The constructor hands the root element to Load, which walks the file top to
 * bottom: first the header flags, then the Can block, then the Logger block, then each Channel.
 * Every entry goes through small helpers that trim text and turn a missing or malformed entry into
 * an ApplicationException naming it. The constructor rewraps that, and file or XML errors, with
 * the file path. After construction the getters just return the fields, and channels are offered
 * through three lists kept in file order.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Xml;
using System.Xml.Linq;

namespace ECULogger
{
    // Device database file, one per ECU firmware ([..] is optional, names are case sensitive):
    //
    // <DeviceDatabase>
    //   <EcuType>EURO8</EcuType>                   firmware-name token of the ECU type (see CheckEcutype)
    //   <StaticTableBased>true</StaticTableBased>  true: logger locations and channels are static-table indexes
    //   <LittleEndian>false</LittleEndian>         byte order of the ECU
    //   [<StaticTableAddrForcedBigEndian>false</StaticTableAddrForcedBigEndian>]
    //   [<ElfName>firmware.elf</ElfName>]          firmware image of a RAM-address based database
    //   <Can>
    //     <IdPcToEcu>0x7E0</IdPcToEcu> <IdEcuToPc>0x7E8</IdEcuToPc>
    //     <Extended>false</Extended> <BitRate>1000000</BitRate>
    //   </Can>
    //   <Logger>
    //     <MemorySize/> <PageSize/> <MaxChannels/> <DownloadBlockSize/> (bytes) <ClearTimeout/> (ms)
    //     <HeaderBegin/> <SetupBegin/> <ChannelInfoBegin/> [<ChannelInfoSize/>] <DataBegin/> <DataEnd/>
    //     <StopCmd/> <RunState/> <ClearCmd/> [<FirmwareName/>] [<EraseFeedback/>]
    //   </Logger>
    //   <Channels>
    //     <Channel nameEN="EngineSpeed" [nameIT=".."] tabAdr="20" (or address="0x..") type="decimalunsigned"
    //              size="2" interval="5" [unit=".."] [description=".."] [notes=".."] [min="0"] [max="0"]
    //              [gain1="1"] [offset1="0"] [gain2="0"] [offset2="1"] [logger="false"] [offsetCorrectable="false"] />
    //   </Channels>
    // </DeviceDatabase>
    //
    // Numbers are decimal or 0x hexadecimal, fractions take a dot, flags are true/false. The logger
    // locations are static-table indexes when StaticTableBased, else RAM addresses; a channel needs
    // tabAdr in a static-table based database, else address. type is a channeltype_t name, interval
    // the typical logging interval in ms (5 = 200 Hz ... 640 = 1.5 Hz), the value is
    // (gain1 * raw + offset1) / (gain2 * raw + offset2). nameIT defaults to nameEN.

    /// <summary>
    /// Device database of one ECU firmware, loaded from an XML file.
    /// </summary>
    class CDeviceXML
    {
        /// <summary>
        /// One database channel as read from its Channel element; it is a struct, so a channel
        /// returned by a getter is a copy and changing it leaves the lists untouched.
        /// </summary>
        public struct Channel_t
        {
            /// <summary>
            /// Required in every Channel element; it also labels that channel's parse errors.
            /// </summary>
            public string VarNameEN;
            /// <summary>
            /// Same as VarNameEN when nameIT is absent.
            /// </summary>
            public string VarNameIT;
            /// <summary>
            /// Set only in a static-table based database; otherwise it stays 0.
            /// </summary>
            public uint TabAdr;
            /// <summary>
            /// Set only when the database is not static-table based; otherwise it stays 0.
            /// </summary>
            public uint Address;
            public string Unit;
            public string Description;
            public string Notes;
            /// <summary>
            /// Always a named member of channeltype_t after loading.
            /// </summary>
            public channeltype_t Type;
            public byte Size;
            /// <summary>
            /// Min and Max default to 0 when their attribute is absent.
            /// </summary>
            public float Min;
            public float Max;
            /// <summary>
            /// With the defaults gain1 1, offset1 0, gain2 0, offset2 1 the value is (1 * raw + 0)
            /// / (0 * raw + 1), the raw reading itself.
            /// </summary>
            public float Gain1;
            public float Offset1;
            public float Gain2;
            public float Offset2;
            /// <summary>
            /// Typical logging interval in ms, kept as given without checking it against the rate
            /// bands.
            /// </summary>
            public uint TypicalInterval;
            /// <summary>
            /// When set, the channel is also placed in m_loggerchannels; defaults to false.
            /// </summary>
            public bool Logger;
            /// <summary>
            /// When set, the channel is also placed in m_offsetcorrchannels; defaults to false.
            /// </summary>
            public bool OffsetCorrectable;
        }

        // Firmware-name tokens. A token that holds another one comes first, so a name carrying
        // "EURO8PLUS" is not taken for "EURO8".
        private static readonly (string token, ecutype_t type)[] m_ecutypetokens =
        {
            ("EURO2PLUS", ecutype_t.euro2plus),
            ("EURO8PLUS", ecutype_t.euro8plus),
            ("EFR18", ecutype_t.efr18),
            ("EURO12", ecutype_t.euro6_12),
            ("EURO4", ecutype_t.euro4),
            ("EURO5", ecutype_t.euro5),
            ("EURO6", ecutype_t.euro6_12),
            ("EURO8", ecutype_t.euro8),
        };

        /// <summary>
        /// Derived from the EcuType text by CheckEcutype, so an unrecognised token loads as unknown
        /// rather than failing.
        /// </summary>
        private ecutype_t m_ecutype;
        private bool m_statictable;
        private bool m_littleendian;
        /// <summary>
        /// False when the optional StaticTableAddrForcedBigEndian element is absent.
        /// </summary>
        private bool m_tableaddrbigendian;
        /// <summary>
        /// Empty, never null, when ElfName is absent.
        /// </summary>
        private string m_elfname;

        /// <summary>
        /// The CAN ids and bit rate are parsed as unsigned numbers and kept as int.
        /// </summary>
        private int m_canid_pctoecu;
        private int m_canid_ecutopc;
        private bool m_canid_extended;
        private int m_bitrate;

        private int m_memorysize;
        private int m_pagesize;
        private int m_maxchannels;
        private int m_blocksize;
        private int m_cleartimeout;

        private uint m_addr_header;
        private uint m_addr_setup;
        private uint m_addr_channelinfo;
        /// <summary>
        /// The three nullable locations are null when their optional element is absent; the other
        /// locations are required.
        /// </summary>
        private uint? m_addr_channelinfosize;
        private uint m_addr_databegin;
        private uint m_addr_dataend;
        private uint m_addr_stopcmd;
        private uint m_addr_runstate;
        private uint m_addr_clearcmd;
        private uint? m_addr_firmwarename;
        private uint? m_addr_erasefeedback;

        /// <summary>
        /// Every channel in file order; the two lists below hold copies of the channels whose
        /// logger or offsetCorrectable flag is set, so one channel may appear in all three.
        /// </summary>
        private List<Channel_t> m_channels = new List<Channel_t>();
        private List<Channel_t> m_loggerchannels = new List<Channel_t>();
        private List<Channel_t> m_offsetcorrchannels = new List<Channel_t>();

        /// <summary>
        /// Loads the database. A file that is missing, not XML, or lacks or spoils a required
        /// entry raises ApplicationException with a readable message.
        /// </summary>
        public CDeviceXML(string path)
        {
            // Only these four exception kinds are rewrapped; FileNotFoundException and
            // DirectoryNotFoundException derive from IOException and so are included, while any
            // other exception passes through unchanged.
            try
            {
                Load(XDocument.Load(path).Root);
            }
            catch (Exception ex) when (ex is ApplicationException || ex is XmlException || ex is IOException || ex is UnauthorizedAccessException)
            {
                // The original exception stays as InnerException, and its message, which already
                // names the entry, follows the path.
                throw new ApplicationException(String.Format("Device database \"{0}\" cannot be loaded: {1}", path, ex.Message), ex);
            }
        }

        private void Load(XElement root)
        {
            // Element names compare exactly, so a root named deviceDatabase is refused.
            if (root.Name != "DeviceDatabase")
                throw new ApplicationException("the root element is not <DeviceDatabase>");

            m_ecutype = CheckEcutype(Text(root, "EcuType"));
            m_statictable = ParseBool(Text(root, "StaticTableBased"), "StaticTableBased");
            m_littleendian = ParseBool(Text(root, "LittleEndian"), "LittleEndian");
            // An absent element gives null and so false; a present one must still read true or
            // false.
            string text = OptionalText(root, "StaticTableAddrForcedBigEndian");
            m_tableaddrbigendian = (text != null) && ParseBool(text, "StaticTableAddrForcedBigEndian");
            m_elfname = OptionalText(root, "ElfName") ?? string.Empty;

            XElement can = Element(root, "Can");
            m_canid_pctoecu = (int)ParseUInt(Text(can, "IdPcToEcu"), "IdPcToEcu");
            m_canid_ecutopc = (int)ParseUInt(Text(can, "IdEcuToPc"), "IdEcuToPc");
            m_canid_extended = ParseBool(Text(can, "Extended"), "Extended");
            m_bitrate = (int)ParseUInt(Text(can, "BitRate"), "BitRate");

            XElement logger = Element(root, "Logger");
            m_memorysize = (int)ParseUInt(Text(logger, "MemorySize"), "MemorySize");
            m_pagesize = (int)ParseUInt(Text(logger, "PageSize"), "PageSize");
            m_maxchannels = (int)ParseUInt(Text(logger, "MaxChannels"), "MaxChannels");
            m_blocksize = (int)ParseUInt(Text(logger, "DownloadBlockSize"), "DownloadBlockSize");
            m_cleartimeout = (int)ParseUInt(Text(logger, "ClearTimeout"), "ClearTimeout");
            m_addr_header = ParseUInt(Text(logger, "HeaderBegin"), "HeaderBegin");
            m_addr_setup = ParseUInt(Text(logger, "SetupBegin"), "SetupBegin");
            m_addr_channelinfo = ParseUInt(Text(logger, "ChannelInfoBegin"), "ChannelInfoBegin");
            m_addr_channelinfosize = OptionalUInt(logger, "ChannelInfoSize");
            m_addr_databegin = ParseUInt(Text(logger, "DataBegin"), "DataBegin");
            m_addr_dataend = ParseUInt(Text(logger, "DataEnd"), "DataEnd");
            m_addr_stopcmd = ParseUInt(Text(logger, "StopCmd"), "StopCmd");
            m_addr_runstate = ParseUInt(Text(logger, "RunState"), "RunState");
            m_addr_clearcmd = ParseUInt(Text(logger, "ClearCmd"), "ClearCmd");
            m_addr_firmwarename = OptionalUInt(logger, "FirmwareName");
            m_addr_erasefeedback = OptionalUInt(logger, "EraseFeedback");

            // The Channels element itself is required, but with no Channel children the database
            // loads with no channels.
            foreach (XElement item in Element(root, "Channels").Elements("Channel"))
            {
                Channel_t channel = new Channel_t();
                // A null default makes nameEN required; it is read first so the nameIT fallback
                // has a value.
                channel.VarNameEN = Attribute(item, "nameEN", null);
                channel.VarNameIT = Attribute(item, "nameIT", channel.VarNameEN);
                // only the location the database uses is required
                string name = m_statictable ? "tabAdr" : "address";
                // The error label is the channel name plus the attribute name, for example
                // "EngineSpeed tabAdr".
                uint location = ParseUInt(Attribute(item, name, null), channel.VarNameEN + " " + name);
                if (m_statictable)
                    channel.TabAdr = location;
                else
                    channel.Address = location;
                channeltype_t type;
                // Enum.TryParse also accepts numeric text such as "99", so IsDefined rejects
                // values without a named member; a missing type attribute has already thrown
                // inside Attribute, so the message below can read it.
                if (!Enum.TryParse(Attribute(item, "type", null), out type) || !Enum.IsDefined(typeof(channeltype_t), type))
                    throw new ApplicationException(String.Format("channel {0}: unknown type \"{1}\"", channel.VarNameEN, item.Attribute("type").Value));
                channel.Type = type;
                channel.Size = (byte)ParseUInt(Attribute(item, "size", null), channel.VarNameEN + " size");
                channel.TypicalInterval = ParseUInt(Attribute(item, "interval", null), channel.VarNameEN + " interval");
                channel.Unit = Attribute(item, "unit", string.Empty);
                channel.Description = Attribute(item, "description", string.Empty);
                channel.Notes = Attribute(item, "notes", string.Empty);
                // An optional numeric attribute falls back to its default text, which is parsed
                // the same way as a given value.
                channel.Min = ParseFloat(Attribute(item, "min", "0"), channel.VarNameEN + " min");
                channel.Max = ParseFloat(Attribute(item, "max", "0"), channel.VarNameEN + " max");
                channel.Gain1 = ParseFloat(Attribute(item, "gain1", "1"), channel.VarNameEN + " gain1");
                channel.Offset1 = ParseFloat(Attribute(item, "offset1", "0"), channel.VarNameEN + " offset1");
                channel.Gain2 = ParseFloat(Attribute(item, "gain2", "0"), channel.VarNameEN + " gain2");
                channel.Offset2 = ParseFloat(Attribute(item, "offset2", "1"), channel.VarNameEN + " offset2");
                channel.Logger = ParseBool(Attribute(item, "logger", "false"), channel.VarNameEN + " logger");
                channel.OffsetCorrectable = ParseBool(Attribute(item, "offsetCorrectable", "false"), channel.VarNameEN + " offsetCorrectable");

                // Reached only after every attribute has parsed, so a bad channel throws before it
                // enters any list.
                m_channels.Add(channel);
                if (channel.Logger)
                    m_loggerchannels.Add(channel);
                if (channel.OffsetCorrectable)
                    m_offsetcorrchannels.Add(channel);
            }
        }

        #region XML helpers
        /// <summary>
        /// Takes the first child of that name; a missing child raises an ApplicationException
        /// naming both the child and the parent.
        /// </summary>
        private static XElement Element(XElement parent, string name)
        {
            XElement element = parent.Element(name);
            if (element == null)
                throw new ApplicationException(String.Format("missing element <{0}> in <{1}>", name, parent.Name));
            return element;
        }

        private static string Text(XElement parent, string name)
        {
            // Surrounding whitespace is dropped, so <EcuType> EURO8 </EcuType> reads as EURO8.
            return Element(parent, name).Value.Trim();
        }

        private static string OptionalText(XElement parent, string name)
        {
            XElement element = parent.Element(name);
            return (element == null) ? null : element.Value.Trim();
        }

        /// <summary>
        /// Null when the element is absent; present text must be a valid number, or it throws with
        /// the element name.
        /// </summary>
        private static uint? OptionalUInt(XElement parent, string name)
        {
            string text = OptionalText(parent, name);
            return (text == null) ? (uint?)null : ParseUInt(text, name);
        }

        // A null default makes the attribute required.
        private static string Attribute(XElement channel, string name, string defaultvalue)
        {
            // Given values are trimmed; defaults are returned exactly as passed.
            XAttribute attribute = channel.Attribute(name);
            if (attribute != null)
                return attribute.Value.Trim();
            // Without a default the attribute is required; the message names the channel by
            // nameEN, or says "without name" when that is missing too.
            if (defaultvalue == null)
                throw new ApplicationException(String.Format("channel {0}: missing attribute {1}", (string)channel.Attribute("nameEN") ?? "without name", name));
            return defaultvalue;
        }

        private static uint ParseUInt(string text, string name)
        {
            uint value;
            // A 0x or 0X prefix selects hexadecimal, so 0x7E0 gives 2016, and a bare 0x fails.
            // Decimal text may hold only digits, so a sign or a separator fails. Text above
            // uint.MaxValue fails too. Every failure raises the same "is not a number" message.
            bool ok = text.StartsWith("0x", StringComparison.OrdinalIgnoreCase)
                ? uint.TryParse(text.Substring(2), NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out value)
                : uint.TryParse(text, NumberStyles.None, CultureInfo.InvariantCulture, out value);
            if (!ok)
                throw new ApplicationException(String.Format("{0}: \"{1}\" is not a number", name, text));
            return value;
        }

        private static float ParseFloat(string text, string name)
        {
            float value;
            // NumberStyles.Float allows a sign, a dot and an exponent, such as 1.5e-3, but no
            // thousands separator; under the invariant culture "1,5" fails.
            if (!float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out value))
                throw new ApplicationException(String.Format("{0}: \"{1}\" is not a number", name, text));
            return value;
        }

        private static bool ParseBool(string text, string name)
        {
            bool value;
            // bool.TryParse takes true or false in any letter case, so True is accepted.
            if (!bool.TryParse(text, out value))
                throw new ApplicationException(String.Format("{0}: \"{1}\" is not true or false", name, text));
            return value;
        }
        #endregion

        /// <summary>
        /// Plain getters; nothing in this class changes these values after construction.
        /// </summary>
        public int getCANIDEcuToPc() { return m_canid_ecutopc; }
        public int getCANIDPcToEcu() { return m_canid_pctoecu; }
        public bool isCANIDExtended() { return m_canid_extended; }
        public int getDeviceBitRate() { return m_bitrate; }
        public bool isMicrochipLittleEndian() { return m_littleendian; }
        public bool isStaticTableBased() { return m_statictable; }
        public bool isStaticTableAddrForcedBigEndian() { return m_tableaddrbigendian; }
        public string getElfName() { return m_elfname; }

        public int getDataloggerMemorySize() { return m_memorysize; }
        public int getDataloggerPageSize() { return m_pagesize; }
        public int getDataloggerMaxChannels() { return m_maxchannels; }
        public int getDataloggerDownloadBlockSize() { return m_blocksize; }
        public int getDataloggerClearTimeout() { return m_cleartimeout; }

        // Each location is a static-table index when isStaticTableBased(), else a RAM address.
        public uint getDataloggerAddrHeaderBegin() { return m_addr_header; }
        public uint getDataloggerAddrSetupBegin() { return m_addr_setup; }
        public uint getDataloggerAddrChannelInfoBegin() { return m_addr_channelinfo; }
        public uint? getDataloggerAddrChannelInfoSize() { return m_addr_channelinfosize; }
        public uint getDataloggerAddrDataBegin() { return m_addr_databegin; }
        public uint getDataloggerAddrDataEnd() { return m_addr_dataend; }
        public uint getDataloggerAddrLoggerStopCmd() { return m_addr_stopcmd; }
        public uint getDataloggerAddrLoggerRunState() { return m_addr_runstate; }
        public uint getDataloggerAddrLoggerClearCmd() { return m_addr_clearcmd; }
        public uint? getAddrFirmwareName() { return m_addr_firmwarename; }
        public uint? getAddrEraseFeedback() { return m_addr_erasefeedback; }

        /// <summary>
        /// ECU type of the firmware this database describes.
        /// </summary>
        public ecutype_t GetDatabaseEcuType() { return m_ecutype; }

        /// <summary>
        /// ECU type whose token the firmware name carries (case insensitive), unknown when none.
        /// </summary>
        public ecutype_t CheckEcutype(string firmwareName)
        {
            // Null is treated as empty and so gives unknown.
            string name = (firmwareName ?? string.Empty).ToUpperInvariant();
            foreach (var entry in m_ecutypetokens)
            {
                // A substring match on the upper-cased name, where the first hit in token order
                // wins: euro5_a becomes EURO5_A and gives euro5.
                if (name.Contains(entry.token))
                    return entry.type;
            }
            return ecutype_t.unknown;
        }

        /// <summary>
        /// Each list has its own indexes: GetLoggerChannel(0) is the first logger channel, which is
        /// GetChannel(0) only when that channel has its logger flag set.
        /// </summary>
        public int GetNrOfChannels() { return m_channels.Count; }
        public int GetNrOfLoggerChannels() { return m_loggerchannels.Count; }
        public int GetNrOfOffsetCorrectableChannels() { return m_offsetcorrchannels.Count; }
        /// <summary>
        /// Returns a copy; an index outside the list throws ArgumentOutOfRangeException.
        /// </summary>
        public Channel_t GetChannel(int i) { return m_channels[i]; }
        public Channel_t GetLoggerChannel(int i) { return m_loggerchannels[i]; }
        public Channel_t GetOffsetCorrectableChannel(int i) { return m_offsetcorrchannels[i]; }
    }
}
