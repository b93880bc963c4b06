using System;
using System.Globalization;
using System.IO;
using System.Text;

namespace ECULogger
{
    /// <summary>
    /// Writes logged data as a 2D (.mes) file. The file is plain text in the given encoding, one
    /// item per line, fields separated by tabs, numbers culture invariant:
    /// <code>
    /// 2D       1                                         layout version
    /// RATE     baserate                                  base rate in Hz
    /// DATE     dd.mm.yyyy
    /// TIME     hh:mm
    /// ECU      ecuinfo
    /// COMMENT  comment
    /// LAPS     t1  t2 ...                                one line per run: lap end times in ms
    /// GROUP    g  interval  channels                     per group: index, sample interval in ms
    /// CHANNEL  g  name  unit  bytes  signed  gain1  offset1  gain2  offset2
    /// SAMPLE   g  raw1  raw2 ...                         one per packet, raw values in channel order
    /// MARKERS  m1  m2 ...                                lap markers in ms from the first sample
    /// END      endtime                                   time reached at the end in ms
    /// </code>
    /// The physical value is (gain1 raw + offset1) / (gain2 raw + offset2). A group's SAMPLE lines
    /// are its samples in order, sample n at n times its interval; the export writes each group's
    /// first packet twice, so the first SAMPLE line of a group is repeated.
    /// </summary>
    class _2D
    {
        private StreamWriter m_writer;
        private MDF.freqgroupconfig_t[] m_groups;

        public _2D(Encoding encoding, string path, int baseRate, string date, string time, string ecuinfo, string comment, uint[][] laptable, MDF.freqgroupconfig_t[] groups)
        {
            m_groups = groups;
            try
            {
                m_writer = new StreamWriter(path, false, encoding);
                writeLine("2D", 1);
                writeLine("RATE", baseRate);
                writeLine("DATE", date);
                writeLine("TIME", time);
                writeLine("ECU", ecuinfo);
                writeLine("COMMENT", comment);
                foreach (uint[] run in laptable)
                {
                    writeLine("LAPS", Array.ConvertAll(run, t => (object)t));
                }
                for (int g = 0; g < groups.Length; g++)
                {
                    writeLine("GROUP", g, Math.Round(groups[g].intervalSeconds * 1000), groups[g].channels.Length);
                    foreach (MDF.datachannelconfig_t channel in groups[g].channels)
                    {
                        writeLine("CHANNEL", g, channel.name, channel.unit, channel.size(), channel.datatype == MDF.datatype_t.deci ? 1 : 0,
                            channel.gain1, channel.offset1, channel.gain2, channel.offset2);
                    }
                }
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
            {
                throw MDF.fail(m_writer, ex);
            }
        }

        /// <summary>
        /// Writes a group's packet as its next sample.
        /// </summary>
        public void writeRecord(int group, byte[] packet, bool bigEndian)
        {
            object[] fields = new object[m_groups[group].channels.Length + 1];
            fields[0] = group;
            int offset = 0;
            for (int i = 0; i < m_groups[group].channels.Length; i++)
            {
                fields[i + 1] = m_groups[group].channels[i].raw(packet, offset, bigEndian);
                offset += m_groups[group].channels[i].size();
            }
            writeLine("SAMPLE", fields);
        }

        /// <summary>
        /// Writes the lap markers and the end time.
        /// </summary>
        public void writeTriggers(uint[] markersMs, uint endTimeMs)
        {
            writeLine("MARKERS", Array.ConvertAll(markersMs, t => (object)t));
            writeLine("END", endTimeMs);
        }

        public void close()
        {
            try
            {
                m_writer.Close();
            }
            catch (IOException ex)
            {
                throw MDF.fail(m_writer, ex);
            }
        }

        // keyword and fields, tab separated; floats in round-trip form
        private void writeLine(string keyword, params object[] fields)
        {
            string line = keyword;
            foreach (object field in fields)
            {
                line += "\t" + (field is float ? ((float)field).ToString("R", CultureInfo.InvariantCulture) : Convert.ToString(field, CultureInfo.InvariantCulture));
            }
            try
            {
                m_writer.WriteLine(line);
            }
            catch (IOException ex)
            {
                throw MDF.fail(m_writer, ex);
            }
        }
    }
}
