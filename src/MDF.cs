using System;
using System.Text;

namespace ECULogger
{
    /// <summary>
    /// Writes logged data as an ASAM MDF version 3 file.
    /// </summary>
    class MDF
    {
        public enum datatype_t { deci, value }
        public enum datasize_t { @byte, word, quad }
        public enum endianess_t { big, little }
        public enum conversiontype_t { onetoone, linear, rational }

        public struct datachannelconfig_t
        {
            public string name;
            public string shortName;
            public string unit;
            public datatype_t datatype;
            public datasize_t datasize;
            public endianess_t endianess;
            public float min;
            public float max;
            public conversiontype_t conversiontype;
            public string description;
            public string notes;
            public float gain1;
            public float offset1;
            public float gain2;
            public float offset2;

            public datachannelconfig_t(string name, string shortName, string unit, datatype_t datatype, datasize_t datasize, endianess_t endianess, float min, float max, conversiontype_t conversiontype, string description, string notes, float gain1, float offset1, float gain2, float offset2)
            {
                this.name = name;
                this.shortName = shortName;
                this.unit = unit;
                this.datatype = datatype;
                this.datasize = datasize;
                this.endianess = endianess;
                this.min = min;
                this.max = max;
                this.conversiontype = conversiontype;
                this.description = description;
                this.notes = notes;
                this.gain1 = gain1;
                this.offset1 = offset1;
                this.gain2 = gain2;
                this.offset2 = offset2;
            }
        }

        public struct freqgroupconfig_t
        {
            public int estimatedRecords;
            public double intervalSeconds;
            public datachannelconfig_t[] channels;

            public freqgroupconfig_t(int estimatedRecords, double intervalSeconds, datachannelconfig_t[] channels)
            {
                this.estimatedRecords = estimatedRecords;
                this.intervalSeconds = intervalSeconds;
                this.channels = channels;
            }
        }

        public struct markerconfig_t
        {
            public string name;
            public double timeSeconds;

            public markerconfig_t(string name, double timeSeconds)
            {
                this.name = name;
                this.timeSeconds = timeSeconds;
            }
        }

        public MDF(Encoding encoding, string path, string tool, string organisation, string project, string subject, string date, string time, string timezone, string comment, freqgroupconfig_t[] groups) { throw new NotImplementedException("issue 7"); }

        public void writeRecord(int group, int recordIndex, uint timeMs, byte[] packet) { throw new NotImplementedException("issue 7"); }
        public void writeRecordCount(int group, int count) { throw new NotImplementedException("issue 7"); }
        public void writeTriggers(markerconfig_t[] markers) { throw new NotImplementedException("issue 7"); }
        public void close() { throw new NotImplementedException("issue 7"); }
    }
}
