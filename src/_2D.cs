using System;
using System.Text;

namespace ECULogger
{
    /// <summary>
    /// Writes logged data as a 2D (.mes) file.
    /// </summary>
    class _2D
    {
        public _2D(Encoding encoding, string path, int baseRate, string date, string time, string ecuinfo, string comment, uint[][] laptable, MDF.freqgroupconfig_t[] groups) { throw new NotImplementedException("issue 7"); }

        public void writeRecord(int group, byte[] packet, bool bigEndian) { throw new NotImplementedException("issue 7"); }
        public void writeTriggers(uint[] markersMs, uint endTimeMs) { throw new NotImplementedException("issue 7"); }
        public void close() { throw new NotImplementedException("issue 7"); }
    }
}
