using System;
using System.Globalization;
using System.IO;
using System.Text;

namespace ECULogger
{
    /// <summary>
    /// Writes logged data as an ASAM MDF version 3.30 file (all blocks little-endian, IDBLOCK
    /// byte order 0). Layout: IDBLOCK, HDBLOCK (+ TXBLOCK comment), then per rate group a DGBLOCK
    /// with one CGBLOCK, a master time channel and one CNBLOCK + CCBLOCK (+ TXBLOCK comment) per
    /// data channel, followed by the group's data block with room for its estimated records. A
    /// record is the time stamp in ms (UINT32, converted to s by its CCBLOCK) followed by the
    /// group's packet as logged. Lap markers go into a TRBLOCK hung on the first DGBLOCK.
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

            /// <summary>
            /// Size of the raw value in bytes.
            /// </summary>
            public int size()
            {
                return datasize == datasize_t.quad ? 4 : (datasize == datasize_t.word ? 2 : 1);
            }

            /// <summary>
            /// Raw value at offset in a packet, sign extended for deci channels.
            /// </summary>
            public long raw(byte[] packet, int offset, bool bigEndian)
            {
                int n = size();
                ulong value = 0;
                for (int i = 0; i < n; i++)
                {
                    value |= (ulong)packet[offset + (bigEndian ? i : n - 1 - i)] << (8 * (n - 1 - i));
                }
                if (datatype == datatype_t.deci)
                {
                    return (long)(value << (64 - 8 * n)) >> (64 - 8 * n);
                }
                return (long)value;
            }

            /// <summary>
            /// Physical value of a raw value: (gain1 raw + offset1) / (gain2 raw + offset2).
            /// </summary>
            public double physical(long raw)
            {
                return ((double)gain1 * raw + offset1) / ((double)gain2 * raw + offset2);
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

        private FileStream m_file;
        private BinaryWriter m_writer;
        private Encoding m_encoding;
        private long[] m_datastart;         // file offset of each group's data block
        private int[] m_recordsize;         // bytes per record: time stamp + packet
        private int[] m_maxrecords;         // records each data block has room for
        private long[] m_recordcountpos;    // file offset of each CGBLOCK's record count
        private long m_triggerlinkpos;      // file offset of the first DGBLOCK's TRBLOCK link, 0 without groups

        public MDF(Encoding encoding, string path, string tool, string organisation, string project, string subject, string date, string time, string timezone, string comment, freqgroupconfig_t[] groups)
        {
            m_encoding = encoding;
            m_datastart = new long[groups.Length];
            m_recordsize = new int[groups.Length];
            m_maxrecords = new int[groups.Length];
            m_recordcountpos = new long[groups.Length];
            try
            {
                m_file = new FileStream(path, FileMode.Create, FileAccess.ReadWrite);
                m_writer = new BinaryWriter(m_file);

                // IDBLOCK
                writeChars("MDF     ", 8);
                writeChars("3.30    ", 8);
                writeChars(tool, 8);
                m_writer.Write((ushort)0);      // little-endian
                m_writer.Write((ushort)0);      // IEEE 754 floats
                m_writer.Write((ushort)330);
                m_writer.Write((ushort)encoding.CodePage);
                m_writer.Write(new byte[32]);   // reserved, standard and custom flags

                // HDBLOCK; the time stamp is local time since 1970 in ns, as date and time say
                DateTime start;
                ulong timestamp = 0;
                short utcoffset = 0;
                if (DateTime.TryParseExact(date + " " + time, "dd:MM:yyyy HH:mm:ss", CultureInfo.InvariantCulture, DateTimeStyles.None, out start))
                {
                    timestamp = (ulong)(start - new DateTime(1970, 1, 1)).Ticks * 100;
                    utcoffset = (short)TimeZoneInfo.Local.GetUtcOffset(start).Hours;
                }
                long hd = blockHeader("HD", 208);
                m_writer.Write(0u);             // first DGBLOCK
                m_writer.Write(0u);             // comment
                m_writer.Write(0u);             // program block
                m_writer.Write((ushort)groups.Length);
                writeChars(date, 10);
                writeChars(time, 8);
                writeChars(tool, 32);
                writeChars(organisation, 32);
                writeChars(project, 32);
                writeChars(subject, 32);
                m_writer.Write(timestamp);
                m_writer.Write(utcoffset);
                m_writer.Write((ushort)0);      // time quality: local PC reference time
                writeChars(timezone, 32);
                patchLink(hd + 8, writeText(comment));

                long nextdglink = hd + 4;
                for (int g = 0; g < groups.Length; g++)
                {
                    int packetsize = 0;
                    foreach (datachannelconfig_t channel in groups[g].channels)
                    {
                        packetsize += channel.size();
                    }
                    m_recordsize[g] = 4 + packetsize;
                    m_maxrecords[g] = groups[g].estimatedRecords;

                    // DGBLOCK
                    long dg = blockHeader("DG", 28);
                    patchLink(nextdglink, dg);
                    nextdglink = dg + 4;
                    if (g == 0)
                    {
                        m_triggerlinkpos = dg + 12;
                    }
                    m_writer.Write(new byte[16]);   // next DG, first CG, TRBLOCK, data block
                    m_writer.Write((ushort)1);      // channel groups
                    m_writer.Write((ushort)0);      // record ids
                    m_writer.Write(0u);

                    // CGBLOCK
                    long cg = blockHeader("CG", 30);
                    patchLink(dg + 8, cg);
                    m_writer.Write(new byte[12]);   // next CG, first CN, comment
                    m_writer.Write((ushort)0);
                    m_writer.Write((ushort)(groups[g].channels.Length + 1));
                    m_writer.Write((ushort)m_recordsize[g]);
                    m_recordcountpos[g] = m_file.Position;
                    m_writer.Write(0u);             // records, set by writeRecordCount
                    m_writer.Write(0u);             // sample reduction

                    // master time channel: UINT32 ms, shown in s
                    long nextcnlink = cg + 8;
                    long cn = writeChannel(1, "time", "", 0, 32, 0, groups[g].intervalSeconds);
                    patchLink(nextcnlink, cn);
                    nextcnlink = cn + 4;
                    patchLink(cn + 8, writeConversion(false, 0, 0, "s", 0, new double[] { 0, 0.001 }));

                    int bitoffset = 32;
                    foreach (datachannelconfig_t channel in groups[g].channels)
                    {
                        // default byte order (little) or big-endian (Motorola) integer types
                        ushort datatype = (ushort)((channel.endianess == endianess_t.big ? 9 : 0) + (channel.datatype == datatype_t.deci ? 1 : 0));
                        cn = writeChannel(0, channel.name, channel.description, bitoffset, channel.size() * 8, datatype, groups[g].intervalSeconds);
                        patchLink(nextcnlink, cn);
                        nextcnlink = cn + 4;
                        bitoffset += channel.size() * 8;

                        long cc;
                        if (channel.conversiontype == conversiontype_t.onetoone)
                        {
                            cc = writeConversion(channel.min < channel.max, channel.min, channel.max, channel.unit, 65535, new double[0]);
                        }
                        else if (channel.conversiontype == conversiontype_t.linear)
                        {
                            cc = writeConversion(channel.min < channel.max, channel.min, channel.max, channel.unit, 0, new double[] { channel.offset1, channel.gain1 });
                        }
                        else
                        {
                            cc = writeConversion(channel.min < channel.max, channel.min, channel.max, channel.unit, 9, new double[] { 0, channel.gain1, channel.offset1, 0, channel.gain2, channel.offset2 });
                        }
                        patchLink(cn + 8, cc);

                        string notes = string.IsNullOrEmpty(channel.description) ? channel.notes : (string.IsNullOrEmpty(channel.notes) ? channel.description : channel.description + "\r\n" + channel.notes);
                        patchLink(cn + 20, writeText(notes));
                        if (channel.name.Length > 31)
                        {
                            patchLink(cn + 218, writeText(channel.name));
                        }
                    }

                    // data block, zero filled up to the estimated records
                    m_datastart[g] = m_file.Position;
                    patchLink(dg + 16, m_datastart[g]);
                    m_file.SetLength(m_datastart[g] + (long)m_maxrecords[g] * m_recordsize[g]);
                    m_file.Seek(0, SeekOrigin.End);
                }
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
            {
                throw fail(m_file, ex);
            }
        }

        /// <summary>
        /// Writes the record with the given index of a group: time stamp and packet.
        /// </summary>
        public void writeRecord(int group, int recordIndex, uint timeMs, byte[] packet)
        {
            if (recordIndex >= m_maxrecords[group])
            {
                throw fail(m_file, new IOException(string.Format("MDF data block of group {0} is full ({1} records)", group, m_maxrecords[group])));
            }
            try
            {
                m_file.Seek(m_datastart[group] + (long)recordIndex * m_recordsize[group], SeekOrigin.Begin);
                m_writer.Write(timeMs);
                m_writer.Write(packet);
            }
            catch (IOException ex)
            {
                throw fail(m_file, ex);
            }
        }

        /// <summary>
        /// Sets the number of records the group really holds.
        /// </summary>
        public void writeRecordCount(int group, int count)
        {
            try
            {
                m_file.Seek(m_recordcountpos[group], SeekOrigin.Begin);
                m_writer.Write((uint)count);
            }
            catch (IOException ex)
            {
                throw fail(m_file, ex);
            }
        }

        /// <summary>
        /// Adds the markers as trigger events of a TRBLOCK on the first data group; the names
        /// go one per line into its comment.
        /// </summary>
        public void writeTriggers(markerconfig_t[] markers)
        {
            if (markers.Length == 0 || m_triggerlinkpos == 0)
            {
                return;
            }
            try
            {
                m_file.Seek(0, SeekOrigin.End);
                string names = "";
                foreach (markerconfig_t marker in markers)
                {
                    names += (names.Length > 0 ? "\r\n" : "") + marker.name;
                }
                long tx = writeText(names);
                long tr = blockHeader("TR", 10 + 24 * markers.Length);
                m_writer.Write((uint)tx);
                m_writer.Write((ushort)markers.Length);
                foreach (markerconfig_t marker in markers)
                {
                    m_writer.Write(marker.timeSeconds);
                    m_writer.Write(0.0);        // pre trigger time
                    m_writer.Write(0.0);        // post trigger time
                }
                patchLink(m_triggerlinkpos, tr);
            }
            catch (IOException ex)
            {
                throw fail(m_file, ex);
            }
        }

        public void close()
        {
            try
            {
                m_writer.Close();
            }
            catch (IOException ex)
            {
                throw fail(m_file, ex);
            }
        }

        // closes the file and turns an I/O failure into the exception the export catches; the
        // 2D and CSV writers use it too
        internal static ApplicationException fail(IDisposable file, Exception ex)
        {
            try
            {
                file?.Dispose();
            }
            catch (IOException)
            {
            }
            return new ApplicationException(ex.Message, ex);
        }

        // text in a fixed CHAR field, cut or NUL padded
        private void writeChars(string text, int length)
        {
            byte[] field = new byte[length];
            byte[] bytes = m_encoding.GetBytes(text ?? "");
            Array.Copy(bytes, field, Math.Min(bytes.Length, length));
            m_writer.Write(field);
        }

        // block identifier and size at the end of the file; returns the block's offset
        private long blockHeader(string id, int size)
        {
            long position = m_file.Seek(0, SeekOrigin.End);
            writeChars(id, 2);
            m_writer.Write((ushort)size);
            return position;
        }

        // sets the link at offset 'at' and returns to the end of the file
        private void patchLink(long at, long target)
        {
            m_file.Seek(at, SeekOrigin.Begin);
            m_writer.Write((uint)target);
            m_file.Seek(0, SeekOrigin.End);
        }

        // TXBLOCK with NUL terminated text; returns its offset, 0 (no link) for empty text
        private long writeText(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return 0;
            }
            byte[] bytes = m_encoding.GetBytes(text);
            long tx = blockHeader("TX", 4 + bytes.Length + 1);
            m_writer.Write(bytes);
            m_writer.Write((byte)0);
            return tx;
        }

        // CNBLOCK without links; returns its offset
        private long writeChannel(ushort type, string name, string description, int bitoffset, int bits, ushort datatype, double samplingrate)
        {
            long cn = blockHeader("CN", 228);
            m_writer.Write(new byte[20]);       // next CN, CCBLOCK, CEBLOCK, CDBLOCK, comment
            m_writer.Write(type);
            writeChars(name, 32);
            writeChars(description, 128);
            m_writer.Write((ushort)bitoffset);
            m_writer.Write((ushort)bits);
            m_writer.Write(datatype);
            m_writer.Write((ushort)0);          // value range not valid
            m_writer.Write(0.0);
            m_writer.Write(0.0);
            m_writer.Write(samplingrate);
            m_writer.Write(0u);                 // long name
            m_writer.Write(0u);                 // display name
            m_writer.Write((ushort)0);          // additional byte offset
            return cn;
        }

        // CCBLOCK with the physical range, unit and parameters; returns its offset
        private long writeConversion(bool rangevalid, double min, double max, string unit, ushort type, double[] parameters)
        {
            long cc = blockHeader("CC", 46 + 8 * parameters.Length);
            m_writer.Write((ushort)(rangevalid ? 1 : 0));
            m_writer.Write(min);
            m_writer.Write(max);
            writeChars(unit, 20);
            m_writer.Write(type);
            m_writer.Write((ushort)parameters.Length);
            foreach (double parameter in parameters)
            {
                m_writer.Write(parameter);
            }
            return cc;
        }
    }
}
