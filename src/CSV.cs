using System;
using System.Globalization;
using System.Text;

namespace ECULogger
{
    /// <summary>
    /// Writes logged data as a CSV file.
    /// </summary>
    class CSV
    {
        public CSV(Encoding encoding, CultureInfo culture, string path, MDF.freqgroupconfig_t[] groups) { throw new NotImplementedException("issue 7"); }

        public void writeRecord(int group, uint timeMs, byte[] packet, bool bigEndian) { throw new NotImplementedException("issue 7"); }
        public void close() { throw new NotImplementedException("issue 7"); }
    }
}
