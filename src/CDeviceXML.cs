using System;

namespace ECULogger
{
    /// <summary>
    /// Device database of one ECU firmware, loaded from an XML file.
    /// </summary>
    class CDeviceXML
    {
        public struct Channel_t
        {
            public string VarNameEN;
            public string VarNameIT;
            public uint TabAdr;
            public uint Address;
            public string Unit;
            public string Description;
            public string Notes;
            public channeltype_t Type;
            public byte Size;
            public float Min;
            public float Max;
            public float Gain1;
            public float Offset1;
            public float Gain2;
            public float Offset2;
            public uint TypicalInterval;
            public bool Logger;
            public bool OffsetCorrectable;
        }

        public CDeviceXML(string path) { throw new NotImplementedException("issue 3"); }

        public int getCANIDEcuToPc() { throw new NotImplementedException("issue 3"); }
        public int getCANIDPcToEcu() { throw new NotImplementedException("issue 3"); }
        public bool isCANIDExtended() { throw new NotImplementedException("issue 3"); }
        public int getDeviceBitRate() { throw new NotImplementedException("issue 3"); }
        public bool isMicrochipLittleEndian() { throw new NotImplementedException("issue 3"); }
        public bool isStaticTableBased() { throw new NotImplementedException("issue 3"); }
        public bool isStaticTableAddrForcedBigEndian() { throw new NotImplementedException("issue 3"); }
        public string getElfName() { throw new NotImplementedException("issue 3"); }

        public int getDataloggerMemorySize() { throw new NotImplementedException("issue 3"); }
        public int getDataloggerPageSize() { throw new NotImplementedException("issue 3"); }
        public int getDataloggerMaxChannels() { throw new NotImplementedException("issue 3"); }
        public int getDataloggerDownloadBlockSize() { throw new NotImplementedException("issue 3"); }
        public int getDataloggerClearTimeout() { throw new NotImplementedException("issue 3"); }

        public uint getDataloggerAddrHeaderBegin() { throw new NotImplementedException("issue 3"); }
        public uint getDataloggerAddrSetupBegin() { throw new NotImplementedException("issue 3"); }
        public uint getDataloggerAddrChannelInfoBegin() { throw new NotImplementedException("issue 3"); }
        public uint? getDataloggerAddrChannelInfoSize() { throw new NotImplementedException("issue 3"); }
        public uint getDataloggerAddrDataBegin() { throw new NotImplementedException("issue 3"); }
        public uint getDataloggerAddrDataEnd() { throw new NotImplementedException("issue 3"); }
        public uint getDataloggerAddrLoggerStopCmd() { throw new NotImplementedException("issue 3"); }
        public uint getDataloggerAddrLoggerRunState() { throw new NotImplementedException("issue 3"); }
        public uint getDataloggerAddrLoggerClearCmd() { throw new NotImplementedException("issue 3"); }
        public uint? getAddrFirmwareName() { throw new NotImplementedException("issue 3"); }
        public uint? getAddrEraseFeedback() { throw new NotImplementedException("issue 3"); }

        public ecutype_t GetDatabaseEcuType() { throw new NotImplementedException("issue 3"); }
        public ecutype_t CheckEcutype(string firmwareName) { throw new NotImplementedException("issue 3"); }

        public int GetNrOfChannels() { throw new NotImplementedException("issue 3"); }
        public int GetNrOfLoggerChannels() { throw new NotImplementedException("issue 3"); }
        public int GetNrOfOffsetCorrectableChannels() { throw new NotImplementedException("issue 3"); }
        public Channel_t GetChannel(int i) { throw new NotImplementedException("issue 3"); }
        public Channel_t GetLoggerChannel(int i) { throw new NotImplementedException("issue 3"); }
        public Channel_t GetOffsetCorrectableChannel(int i) { throw new NotImplementedException("issue 3"); }
    }
}
