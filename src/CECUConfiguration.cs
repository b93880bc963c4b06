using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace ECULogger
{
    /// <summary>
    /// Logger configuration blocks as the ECU keeps them in memory, and the dump files.
    /// </summary>
    class CECUConfiguration
    {
        public struct datainfo_t
        {
            public string name;
            public uint addr;
            public byte size;
        }

        public CECUConfiguration(StreamWriter tempfile, Encoding encoding) { }

        public void LoadECUConfigHeader(byte[] data) { throw new NotImplementedException("issue 5"); }
        public void LoadECUConfigSetup(byte[] data, int maxChannels) { throw new NotImplementedException("issue 5"); }
        public void LoadECUConfigChannelInfo(byte[] data, int maxChannels) { throw new NotImplementedException("issue 5"); }
        public void LoadECUConfigLaps(byte[] data) { throw new NotImplementedException("issue 5"); }
        public byte[] SaveECUConfigSetup(int maxChannels) { throw new NotImplementedException("issue 5"); }
        public byte[] SaveECUConfigChannelInfo(int sizeChannelInfo, int maxChannels) { throw new NotImplementedException("issue 5"); }
        public List<string> GetConfigurationErrors() { throw new NotImplementedException("issue 5"); }
        public string GetFirmwareName() { throw new NotImplementedException("issue 5"); }

        public int GetChannelCount() { throw new NotImplementedException("issue 5"); }
        public datainfo_t GetChannelInfo(int i) { throw new NotImplementedException("issue 5"); }
        public uint GetChannelAddress(int i) { throw new NotImplementedException("issue 5"); }
        public void SetDataInfoTableChannel(int i, uint addr, byte size) { throw new NotImplementedException("issue 5"); }

        public void resetRealTimeData() { }
        public bool isInValidRealTimeFreqCounters() { throw new NotImplementedException("issue 5"); }
        public bool isInValidRealTimeChSizes() { throw new NotImplementedException("issue 5"); }
        public void LoadRealTimeFreqCounters(byte[] counters) { throw new NotImplementedException("issue 5"); }
        public void LoadRealTimeChSizes(byte[] sizes) { throw new NotImplementedException("issue 5"); }
        public int GetRealTimeChannelCount() { throw new NotImplementedException("issue 5"); }
        public (int, int) GetRealTimeLogFrameInfo() { throw new NotImplementedException("issue 5"); }

        public void LoadFlashPointers(uint start, uint end) { throw new NotImplementedException("issue 5"); }
        public void LoadStopLoggerState(byte state) { throw new NotImplementedException("issue 5"); }
        public byte[] SaveECUConfigDump(int maxChannels) { throw new NotImplementedException("issue 5"); }
        public (byte[], int, int, bool, DateTime) LoadECUConfigDump(string path) { throw new NotImplementedException("issue 5"); }
    }
}
