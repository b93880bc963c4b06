using System;
using System.Globalization;
using System.IO;
using System.Text;

namespace ECULogger
{
    /// <summary>
    /// Writes logged data as a CSV file: a header row with "time [s]" and "name [unit]" for every
    /// channel, then one row per time stamp with each channel's latest physical value (empty until
    /// the channel's first sample). Numbers and the field separator follow the given culture.
    /// </summary>
    class CSV
    {
        private StreamWriter m_writer;
        private CultureInfo m_culture;
        private MDF.freqgroupconfig_t[] m_groups;
        private int[] m_firstcolumn;    // index of each group's first channel in m_values
        private string[] m_values;      // latest formatted value of every channel
        private uint m_rowtime;         // time stamp of the row being gathered
        private bool m_rowpending;      // a row is being gathered

        public CSV(Encoding encoding, CultureInfo culture, string path, MDF.freqgroupconfig_t[] groups)
        {
            m_culture = culture;
            m_groups = groups;
            m_firstcolumn = new int[groups.Length];
            string header = "time [s]";
            int columns = 0;
            for (int g = 0; g < groups.Length; g++)
            {
                m_firstcolumn[g] = columns;
                foreach (MDF.datachannelconfig_t channel in groups[g].channels)
                {
                    header += culture.TextInfo.ListSeparator + channel.name + " [" + channel.unit + "]";
                    columns++;
                }
            }
            m_values = new string[columns];
            for (int i = 0; i < columns; i++)
            {
                m_values[i] = "";
            }
            try
            {
                m_writer = new StreamWriter(path, false, encoding);
                m_writer.WriteLine(header);
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
            {
                throw MDF.fail(m_writer, ex);
            }
        }

        /// <summary>
        /// Takes a group's packet. The packets of one time stamp come one after another, so the
        /// gathered row is written once a packet with another time stamp arrives.
        /// </summary>
        public void writeRecord(int group, uint timeMs, byte[] packet, bool bigEndian)
        {
            if (m_rowpending && timeMs != m_rowtime)
            {
                writeRow();
            }
            m_rowtime = timeMs;
            m_rowpending = true;
            int offset = 0;
            for (int i = 0; i < m_groups[group].channels.Length; i++)
            {
                MDF.datachannelconfig_t channel = m_groups[group].channels[i];
                double value = channel.physical(channel.raw(packet, offset, bigEndian));
                // 7 significant digits, the precision of the float scaling; large values whole
                m_values[m_firstcolumn[group] + i] = Math.Abs(value) < 1e7 ? value.ToString("G7", m_culture) : value.ToString("0", m_culture);
                offset += channel.size();
            }
        }

        public void close()
        {
            if (m_rowpending)
            {
                writeRow();
            }
            try
            {
                m_writer.Close();
            }
            catch (IOException ex)
            {
                throw MDF.fail(m_writer, ex);
            }
        }

        private void writeRow()
        {
            try
            {
                m_writer.WriteLine((m_rowtime / 1000.0).ToString("0.000", m_culture) + m_culture.TextInfo.ListSeparator + string.Join(m_culture.TextInfo.ListSeparator, m_values));
            }
            catch (IOException ex)
            {
                throw MDF.fail(m_writer, ex);
            }
        }
    }
}
