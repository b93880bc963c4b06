/*
 * Downloads a data logger's configuration and recorded data from an ECU on background workers,
 * erases the logger memory on request, and turns the workers' progress and results into status-bar
 * text and dialogs. ecuJobReadData_DoWork reads four configuration sections in chunks, builds
 * m_ecuconfigfile from them, then fills m_loggeddata forward or in reverse while writing a dump
 * file. It reports configuration progress as plain percentages and data progress offset by 100,
 * which ecuJobReadData_ProgressChanged uses to tell the two phases apart. The downloaded range is
 * kept in m_loggeddata_start and m_loggeddata_end. Its completion handler can start
 * ecuJobEraseMem_DoWork, and both completion handlers use that range to decide whether to offer an
 * export.
 */
using System;
using System.Linq;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Resources;
using System.IO;
using System.Text;
using System.Buffers.Binary;
using System.Security.Cryptography;
using System.Security;
using System.Xml.Schema;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;

namespace ECULogger
{
    public partial class CMainForm : Form
    {
        /// <summary>
        /// Runs on the read-data worker thread and returns null in e.Result on success or an error
        /// message on failure. Each config section and the logged data are read in chunks of at
        /// most blocksize bytes. Cancellation is checked after every chunk and surfaces as an
        /// ApplicationException. The communication server is unlocked at the end whether the read
        /// succeeded or ended in a caught error.
        /// </summary>
        private void ecuJobReadData_DoWork(object sender, DoWorkEventArgs e)
        {
            string errstr = string.Empty;
            int idx, readsize, i, pct_save, retriescount, acktries;
            argEcuJobReadData arg = (argEcuJobReadData)e.Argument;
            // The lap section sits right after the 38-byte header and the switchpoint section,
            // counted from addrHeader. With 16 channels this is addrHeader + 38 + 24 + 32 =
            // addrHeader + 94.
            uint addrLaps = arg.addrHeader + 38 + 24u + (uint)(arg.maxChannels * 2);
            // The section is 24 fixed bytes plus 2 bytes per channel, so 16 channels give 56
            // bytes.
            int sizeSwitchpointSection = 24 + arg.maxChannels * 2;

            // zero the logger areas in our datamodel
            m_loggeddata_start = 0;
            m_loggeddata_end = 0;

            // read the configuration from the ECU
            try
            {
                // Clamps the device's block size to the range 20 to 1024: 4096 becomes 1024, 8
                // becomes 20, and 512 is kept.
                int blocksize = m_devicedatabase.getDataloggerDownloadBlockSize() > 1024 ? 1024 : m_devicedatabase.getDataloggerDownloadBlockSize() < 0x14 ? 0x14 : m_devicedatabase.getDataloggerDownloadBlockSize();

                // new config data will be read into these arrays
                byte[] hdr = new byte[0x26];
                // Each buffer has exactly its section's length, so the chunk loops below end
                // exactly at the buffer end.
                byte[] sws = new byte[sizeSwitchpointSection];
                byte[] cnl = new byte[arg.sizeChannelInfo];
                byte[] lap = new byte[832];

                // temporary variable for calculation of progress
                int total_config_read = 0;
                // The sum of all four section sizes is the denominator for configuration progress.
                // For example, 38 + 56 + 512 + 832 = 1438 bytes with 16 channels and 512 bytes of
                // channel info.
                int total_config_bytes = 0x26 + sizeSwitchpointSection + arg.sizeChannelInfo + 832;

                // report progress of reading configuration
                pct_save = 0;
                logDebugMsg(string.Format("read all from ecu: config ({0} bytes) and data ({1} bytes) using a block size of {2} bytes", total_config_bytes, arg.sizeLoggedData, blocksize));

                // read and store configuration header
                // no need to check checksum, we read only 38 bytes
                idx = 0;
                // The first chunk is the smaller of blocksize and 38, so a block size of 20 reads
                // the header as 20 bytes and then 18.
                readsize = blocksize > 0x26 ? 0x26 : blocksize;
                while (idx < 0x26)
                {

                    // The returned retry count is only used in the progress log line.
                    retriescount = m_ecbclient.readECUMemory(m_devicedatabase.getCANIDPcToEcu(), ref hdr, idx, arg.addrHeader, readsize);
                    total_config_read += readsize;
                    idx += readsize;
                    // The next chunk is the remaining bytes capped at blocksize, so idx lands
                    // exactly on 0x26 and the loop ends without overrunning hdr.
                    readsize = ((0x26 - idx) > blocksize ? blocksize : 0x26 - idx);

                    // progress
                    i = total_config_read * 100 / total_config_bytes;
                    // Reporting only on a change of the percentage limits ReportProgress calls and
                    // log lines to one per percent step.
                    if (i != pct_save)
                    {
                        pct_save = i;
                        m_ecujob_readdata.ReportProgress(pct_save);
                        logDebugMsg(string.Format("read {0}/{1} bytes ({2}%) from ECU mem addr 0x{3:x8}", idx, 0x26, i, arg.addrHeader) + (retriescount > 0 ? string.Format(" ({0} retries)", retriescount) : ""));
                    }

                    // The exception is caught by the outer ApplicationException handler, which
                    // stores its message. e.Cancel makes the completion handler see Cancelled.
                    if (m_ecujob_readdata.CancellationPending)
                    {
                        logDebugMsg("user cancelled read logger data");
                        e.Cancel = true;
                        throw new ApplicationException("read logger data got cancelled!");
                    }
                }

                // read and store setup section
                // no need to check checksum, we read only multiples of 24
                idx = 0;
                // The switchpoint section uses the same chunking as the header, reading from
                // arg.addrSetup into sws.
                readsize = blocksize > sizeSwitchpointSection ? sizeSwitchpointSection : blocksize;
                while (idx < sizeSwitchpointSection)
                {
                    retriescount = m_ecbclient.readECUMemory(m_devicedatabase.getCANIDPcToEcu(), ref sws, idx, arg.addrSetup, readsize);
                    total_config_read += readsize;
                    idx += readsize;
                    readsize = (sizeSwitchpointSection - idx) > blocksize ? blocksize : sizeSwitchpointSection - idx;

                    // progress
                    i = total_config_read * 100 / total_config_bytes;
                    if (i != pct_save)
                    {
                        pct_save = i;
                        m_ecujob_readdata.ReportProgress(pct_save);
                        logDebugMsg(string.Format("read {0}/{1} bytes ({2}%) from ECU mem addr 0x{3:x8}", idx, sizeSwitchpointSection, i, arg.addrSetup) + (retriescount > 0 ? string.Format(" ({0} retries)", retriescount) : ""));
                    }

                    if (m_ecujob_readdata.CancellationPending)
                    {
                        logDebugMsg("user cancelled read logger data");
                        e.Cancel = true;
                        throw new ApplicationException("read logger data got cancelled!");
                    }
                }

                // read and store channelinfo section
                // no need to check checksum, we read only multiples of 32
                idx = 0;
                // The channel-info section is chunked the same way from arg.addrChannelInfo. Its
                // length comes from the job argument rather than a fixed size.
                readsize = blocksize > arg.sizeChannelInfo ? arg.sizeChannelInfo : blocksize;
                while (idx < arg.sizeChannelInfo)
                {
                    retriescount = m_ecbclient.readECUMemory(m_devicedatabase.getCANIDPcToEcu(), ref cnl, idx, arg.addrChannelInfo, readsize);
                    total_config_read += readsize;
                    idx += readsize;
                    readsize = (arg.sizeChannelInfo - idx) > blocksize ? blocksize : arg.sizeChannelInfo - idx;

                    // progress
                    i = total_config_read * 100 / total_config_bytes;
                    if (i != pct_save)
                    {
                        pct_save = i;
                        m_ecujob_readdata.ReportProgress(pct_save);
                        logDebugMsg(string.Format("read {0}/{1} bytes ({2}%) from ECU mem addr 0x{3:x8}", idx, arg.sizeChannelInfo, i, arg.addrChannelInfo) + (retriescount > 0 ? string.Format(" ({0} retries)", retriescount) : ""));
                    }

                    if (m_ecujob_readdata.CancellationPending)
                    {
                        logDebugMsg("user cancelled read logger data");
                        e.Cancel = true;
                        throw new ApplicationException("read logger data got cancelled!");
                    }
                }

                // read and store lap section
                // no need to check checksum, we read only 832 bytes
                idx = 0;
                // The 832-byte lap section is read from the derived addrLaps, not from an address
                // in the argument.
                readsize = blocksize > 832 ? 832 : blocksize;
                while (idx < 832)
                {

                    retriescount = m_ecbclient.readECUMemory(m_devicedatabase.getCANIDPcToEcu(), ref lap, idx, addrLaps, readsize);
                    total_config_read += readsize;
                    idx += readsize;
                    readsize = (832 - idx) > blocksize ? blocksize : 832 - idx;

                    // progress
                    i = total_config_read * 100 / total_config_bytes;
                    if (i != pct_save)
                    {
                        pct_save = i;
                        m_ecujob_readdata.ReportProgress(pct_save);
                        logDebugMsg(string.Format("read {0}/{1} bytes ({2}%) from ECU mem addr 0x{3:x8}", idx, 832, i, addrLaps) + (retriescount > 0 ? string.Format(" ({0} retries)", retriescount) : ""));
                    }

                    if (m_ecujob_readdata.CancellationPending)
                    {
                        logDebugMsg("user cancelled read logger data");
                        e.Cancel = true;
                        throw new ApplicationException("read logger data got cancelled!");
                    }
                }

                // report progress
                m_ecujob_readdata.ReportProgress(100);

                // create a new configuration
                m_ecuconfigfile = new CECUConfiguration(m_tempfile, encoding);

                // read header
                m_ecuconfigfile.LoadECUConfigHeader(hdr);

                // read switchpoints
                m_ecuconfigfile.LoadECUConfigSetup(sws, arg.maxChannels);

                // read channelinfo
                m_ecuconfigfile.LoadECUConfigChannelInfo(cnl, arg.maxChannels);

                // read laps
                m_ecuconfigfile.LoadECUConfigLaps(lap);

                // compute logger flash pages relevant for capture and report progress
                m_ecuconfigfile.LoadFlashPointers(arg.addrLoggedData, arg.addrLoggedData + (uint)arg.sizeLoggedData);

                // read stop logger state
                m_ecuconfigfile.LoadStopLoggerState(1);

                // process the config
                if (m_ecuconfigfile.GetConfigurationErrors().Count() == 0)
                {
                    // LoadECUConfigChannels runs only when the freshly built configuration
                    // reported no errors.
                    logDebugMsg("successfully loaded configuration from ECU: " + m_ecuconfigfile.GetFirmwareName());
                    LoadECUConfigChannels();
                }
                else
                {
                    logDebugMsg("ERROR loading configuration from ECU:");
                    foreach (string s in m_ecuconfigfile.GetConfigurationErrors())
                    {
                        logDebugMsg("    " + s);
                    }
                    // Only the first configuration error becomes the job's result. A non-empty
                    // errstr also skips the whole data download below.
                    errstr = m_ecuconfigfile.GetConfigurationErrors()[0];
                }

                // only attempt to download data if configuration has been read and is OK
                if (string.IsNullOrEmpty(errstr))
                {
                    // prepare for reading all data
                    int loggedbytescount = arg.sizeLoggedData;
                    // Bytes read are divided by pctscale to get a percentage. For 65536 bytes,
                    // pctscale is 655, giving 100 at the end. Sizes of 100 bytes or less use 1, so
                    // progress then counts bytes.
                    int pctscale = arg.sizeLoggedData > 100 ? arg.sizeLoggedData / 100 : 1;
                    uint loggeraddr = arg.addrLoggedData;
                    m_loggeddata = new byte[loggedbytescount];
                    // In reverse mode both ends start at the array length, so the range is empty
                    // until the first block is read at the top of the array.
                    m_loggeddata_start = arg.readreverse ? loggedbytescount : 0;
                    m_loggeddata_end = arg.readreverse ? loggedbytescount : 0;
                    // This timestamp names the dump file.
                    m_loggeddata_datetime = DateTime.Now;

                    // prepare to write the log data dump file
                    FileStream fs = null;
                    // A failure to create or write the dump header leaves fs null. The download
                    // still runs, just without a dump file.
                    try
                    {
                        // each header field is written as 4 big-endian bytes
                        byte[] header_buffer = new byte[4];

                        // create the dump file
                        string logdumpfname = string.Format("dump_{0:0000}{1:00}{2:00}_{3:00}{4:00}{5:00}.bin", m_loggeddata_datetime.Year, m_loggeddata_datetime.Month, m_loggeddata_datetime.Day, m_loggeddata_datetime.Hour, m_loggeddata_datetime.Minute, m_loggeddata_datetime.Second);
                        // The name is dump_YYYYMMDD_HHMMSS.bin, and FileMode.Create overwrites an
                        // existing dump made in the same second.
                        fs = new FileStream(Path.Combine(m_usersettings.getStoragePathDumpFile(), logdumpfname), FileMode.Create, FileAccess.Write);

                        // write the dump file header
                        byte[] dumptemplate = Encoding.UTF8.GetBytes("EFITLD");
                        // The dump layout is: the 6-byte tag, bytes 0 and 1, six big-endian 32-bit
                        // fields, then the configuration block. After the download come a 4-byte
                        // data length and the data bytes.
                        fs.Write(dumptemplate, 0, dumptemplate.Length);
                        fs.WriteByte(0);
                        fs.WriteByte(1);

                        // write the log data type (actually rpm)
                        BinaryPrimitives.WriteUInt32BigEndian(header_buffer, 0);
                        fs.Write(header_buffer, 0, 4);
                        // write the flags (0x10000 = reverse download)
                        BinaryPrimitives.WriteUInt32BigEndian(header_buffer, arg.readreverse ? (uint)0x10000 : (uint)0);
                        fs.Write(header_buffer, 0, 4);
                        // write the memory page size
                        BinaryPrimitives.WriteUInt32BigEndian(header_buffer, (uint)database_pagesize);
                        // database_pagesize is also assigned in ecuJobReadData_RunWorkerCompleted
                        // below, after a download finishes.
                        fs.Write(header_buffer, 0, 4);
                        // write the lenght of channels in frame
                        BinaryPrimitives.WriteInt32BigEndian(header_buffer, arg.maxChannels);
                        fs.Write(header_buffer, 0, 4);
                        // write the lenght of logged data
                        BinaryPrimitives.WriteInt32BigEndian(header_buffer, loggedbytescount);
                        fs.Write(header_buffer, 0, 4);
                        // write the lenght configuration
                        byte[] eculoggerconfig = m_ecuconfigfile.SaveECUConfigDump(arg.maxChannels);
                        // The length prefix lets a reader of the dump find where the configuration
                        // block ends and the data length begins.
                        BinaryPrimitives.WriteInt32BigEndian(header_buffer, eculoggerconfig.Length);
                        fs.Write(header_buffer, 0, 4);
                        // write the configuration block
                        fs.Write(eculoggerconfig, 0, eculoggerconfig.Length);
                    }
                    catch (IOException)
                    {
                        // a file that opened is closed first; its close may fail the same way
                        try { if (fs != null) fs.Close(); } catch (IOException) { }
                        // A null fs makes the later data-length and data writes skip silently.
                        fs = null;
                        logDebugMsg("ERROR writing configuration to log data dump file");
                    }
                    catch (UnauthorizedAccessException) { fs = null; logDebugMsg("Access Denied creating log data dump file"); }

                    // computer blocksize based on user settings
                    readsize = loggedbytescount > blocksize ? blocksize : loggedbytescount;

                    // starting address, depending on forward or reverse mode
                    idx = arg.readreverse ? loggedbytescount - readsize : 0;

                    // iteratively read entire contents of logger data page-by-page
                    pct_save = 0;
                    // Cancellation inside this try is caught by the inner handler, not the outer
                    // one, so the partial data already downloaded still goes into the dump file.
                    try
                    {
                        // A cancel requested during the config phase stops the job here, before
                        // any data block. The range then stays empty and the dump gets a length of
                        // 0.
                        if (m_ecujob_readdata.CancellationPending)
                        {
                            logDebugMsg("user cancelled read logger data");
                            e.Cancel = true;
                            throw new ApplicationException("read logger data got cancelled!");
                        }

                        // Forward example with 2500 bytes and a block size of 1024: it reads at 0,
                        // 1024 and 2048 (452 bytes), and end reaches 2500. Reverse example: it
                        // reads at 1476, then 452, then 0 (452 bytes), and the next readsize is 0.
                        for (; ; )
                        {
                            // read memory block and measure retries
                            retriescount = m_ecbclient.readECUMemory(m_devicedatabase.getCANIDPcToEcu(), ref m_loggeddata, idx, loggeraddr, readsize);
                            acktries = 0;

                            // reverse read mode - expands upward in the array
                            if (arg.readreverse)
                            {
                                // In reverse mode start moves down after each block while end
                                // stays at the array length. start..end is therefore always the
                                // contiguous downloaded tail.
                                m_loggeddata_start = idx;

                                // progress
                                i = (loggedbytescount - idx) / (pctscale);
                                if (i != pct_save)
                                {
                                    pct_save = i;
                                    // Adding 100 lets ecuJobReadData_ProgressChanged treat any
                                    // value above 100 as data progress.
                                    m_ecujob_readdata.ReportProgress(pct_save + 100);
                                    logDebugMsg(string.Format("validated reverse read {0}/{1} bytes ({2}%) from ECU mem addr 0x{3:x8}", loggedbytescount - idx, loggedbytescount, i, loggeraddr) + (retriescount > 0 ? string.Format(" ({0} read retries)", retriescount) : "") + (acktries > 0 ? string.Format(" ({0} ack retries)", acktries) : ""));
                                }

                                // bump index and download next block (transferring up to end of flash or start of log data)
                                readsize = idx > blocksize ? blocksize : idx;
                                // A readsize of 0 means idx already reached 0, the start of the
                                // logger memory, so the array is complete.
                                if (readsize > 0)
                                {
                                    idx = idx - readsize;
                                }
                                else
                                {
                                    // Progress 200 signals the completed download.
                                    m_ecujob_readdata.ReportProgress(200);
                                    break;
                                }
                            }
                            else
                            {
                                // forward read mode - expands downward in the array
                                m_loggeddata_end = idx + readsize;

                                // progress
                                i = m_loggeddata_end / (pctscale);
                                // Here the percentage is end / pctscale, which counts bytes from
                                // the array's start.
                                if (i != pct_save)
                                {
                                    pct_save = i;
                                    m_ecujob_readdata.ReportProgress(pct_save + 100);
                                    logDebugMsg(string.Format("validated read {0}/{1} bytes ({2}%) from ECU mem addr 0x{3:x8}", m_loggeddata_end, loggedbytescount, i, loggeraddr) + (retriescount > 0 ? string.Format(" ({0} read retries)", retriescount) : "") + (acktries > 0 ? string.Format(" ({0} ack retries)", acktries) : ""));
                                }

                                // bump index and download next block (transferring up to end of logger data)
                                if (m_loggeddata_end < loggedbytescount)
                                {
                                    // The next block is capped at the bytes left, so end lands
                                    // exactly on loggedbytescount and the loop exits on the
                                    // following pass.
                                    idx = idx + readsize;
                                    readsize = (loggedbytescount - idx) > blocksize ? blocksize : loggedbytescount - idx;
                                }
                                else
                                {
                                    m_ecujob_readdata.ReportProgress(200);
                                    break;
                                }
                            }

                            // check for abort request
                            if (m_ecujob_readdata.CancellationPending == true)
                            {
                                // This is the same cancellation path as in the config phase, but
                                // here it is caught by the catch just below.
                                logDebugMsg("user cancelled read logger data");
                                e.Cancel = true;
                                throw new ApplicationException("read logger data got cancelled!");
                            }
                        }
                    }
                    catch (ApplicationException ex)
                    {
                        // After a cancel or read error the message becomes errstr, but execution
                        // continues so the partial range is still written to the dump.
                        logDebugMsg(ex.Message);
                        errstr = ex.Message;
                    }

                    // data length
                    byte[] int_buffer = new byte[4];
                    // This counts bytes actually downloaded in either direction, and is 0 if no
                    // block was read.
                    int datasize = m_loggeddata_end - m_loggeddata_start;
                    BinaryPrimitives.WriteInt32BigEndian(int_buffer, datasize);

                    // write log data; the file is closed even when a write fails (disk full),
                    // and the failure ends the download with its error below
                    try
                    {
                        if (fs != null) fs.Write(int_buffer, 0, 4);
                        // Only the downloaded slice start..start+datasize is written. In reverse
                        // mode this is the tail of m_loggeddata.
                        if (fs != null) fs.Write(m_loggeddata.AsSpan(m_loggeddata_start, datasize).ToArray(), 0, datasize);
                    }
                    finally
                    {
                        // An IOException from the writes above propagates after this close to the
                        // outer IOException handler and becomes the job's error.
                        if (fs != null) fs.Close();
                    }
                }
            }
            catch (ApplicationException ex)
            {
                // This catches cancellation and communication errors from the config phase, which
                // skip the data download entirely.
                logDebugMsg(ex.Message);
                errstr = ex.Message;
            }
            catch (IOException ex)
            {
                logDebugMsg(ex.Message);
                errstr = ex.Message;
            }

            // release communications
            try
            {
                // The unlock runs after both success and caught failures, so the server is not
                // left locked by this job.
                m_ecbclient.unlockCommServer();
                logDebugMsg("released comm server successfully");
            }
            catch (ApplicationException ex)
            {
                logDebugMsg(ex.Message);
                // An unlock failure is reported only when nothing failed before, so the first
                // error is the one shown.
                if (string.IsNullOrEmpty(errstr))
                {
                    errstr = ex.Message;
                }
            }

            // return error string to UI thread
            if (string.IsNullOrEmpty(errstr))
            {
                // The completion handlers treat a null or empty result as success.
                e.Result = null;    // success
            }
            else
            {
                e.Result = errstr;  // failure
            }
        }

        /// <summary>
        /// The read-config worker reports a plain percentage, shown after the status prefix.
        /// </summary>
        protected void ecuJobReadConfig_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            txtStatusMsg.Text = string.Format("{0}{1}%", strings.txtStatusReadingConfig, e.ProgressPercentage);
        }

        /// <summary>
        /// Values above 100 mean the job has moved on to preparing the clear, so the status shows
        /// that text instead of a percentage.
        /// </summary>
        protected void ecuJobWriteConfig_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            if (e.ProgressPercentage > 100)
            {
                txtStatusMsg.Text = strings.txtStatusPrepClearECU;
            }
            else
            {
                txtStatusMsg.Text = string.Format("{0}{1}%", strings.txtStatusWritingConfig, e.ProgressPercentage);
            }
        }

        /// <summary>
        /// Values up to 100 come from the config phase of ecuJobReadData_DoWork, and values above
        /// 100 from its data phase, shown minus 100.
        /// </summary>
        protected void ecuJobReadData_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            if (e.ProgressPercentage > 100)
            {
                string capturedTime;
                (uint logframesize, uint logframetime) = m_configfile.GetLogFrameSize();
                if (logframetime > 0)
                {
                    // The capture time is whole frames read multiplied by logframetime, then
                    // divided by 1000, giving seconds. The days, hours, minutes and seconds are
                    // split from that total. Integer division drops any partial frame.
                    uint log_captured_time = (uint)(((m_loggeddata_end - m_loggeddata_start) / logframesize * logframetime) / 1000);
                    // The split peels off days, then hours, minutes and seconds. For example,
                    // 90061 s gives 1 day, 1 h, 1 min and 1 s, shown as "1d 01:01:01".
                    uint log_captured_time_days = log_captured_time / (60 * 60 * 24);
                    uint log_captured_time_hours = (log_captured_time - (log_captured_time_days * 60 * 60 * 24)) / (60 * 60);
                    uint log_captured_time_mins = (log_captured_time - (log_captured_time_days * 60 * 60 * 24) - (log_captured_time_hours * 60 * 60)) / 60;
                    uint log_captured_time_secs = log_captured_time - (log_captured_time_days * 60 * 60 * 24) - (log_captured_time_hours * 60 * 60) - (log_captured_time_mins * 60);
                    capturedTime = (log_captured_time_days > 0 ? string.Format("{0}d ", log_captured_time_days) : "") + string.Format("{0:00}:{1:00}:{2:00}", log_captured_time_hours, log_captured_time_mins, log_captured_time_secs);
                    this.txtStatusMsg.Text = string.Format("{0}{1}% ({2}: {3})", strings.txtStatusReadLoggerData, e.ProgressPercentage - 100, strings.txtStatusCapturedTime, capturedTime);
                }
                else
                {
                    this.txtStatusMsg.Text = string.Format("{0}{1}%", strings.txtStatusReadLoggerData, e.ProgressPercentage - 100);
                }
            }
            else
            {
                // Config-phase progress keeps its own status prefix.
                this.txtStatusMsg.Text = string.Format("{0}{1}%", strings.txtStatusReadLoggerDataConfig, e.ProgressPercentage);
            }
        }

        /// <summary>
        /// Runs on the UI thread after the read-config worker finishes. On success it reloads all
        /// three channel views before showing the message.
        /// </summary>
        private void ecuJobReadConfig_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // process operation result
            string errstr = (string)e.Result;
            if (string.IsNullOrEmpty(errstr))
            {
                LoadECUConfigChannels();
                LoadConfigChannels();
                LoadDeviceChannels();
                txtStatusMsg.Text = strings.txtStatusReadConfigOK;
                txtStatusMsg.BackColor = Color.LimeGreen;
                MessageBox.Show(this, strings.txtWarningLoadedConfigOK, strings.txtDone, MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            else
            {
                txtStatusMsg.Text = strings.txtStatusReadConfigErr;
                txtStatusMsg.BackColor = Color.IndianRed;
                MessageBox.Show(this, errstr, strings.txtError, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

            // update UI
            m_ecustate = ecustate_t.REFRESH_NEEDED;
            // Clearing the transfer flag with REFRESH_NEEDED lets UpdateGUIElements re-enable the
            // controls tied to an active transfer.
            m_bDataTransferECU = false;

            // update user interface controls
            UpdateGUIElements();
        }

        /// <summary>
        /// The write-config worker's result is handled the same way as a read, but only failures
        /// show a dialog.
        /// </summary>
        private void ecuJobWriteConfig_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // process operation result
            string errstr = (string)e.Result;
            if (string.IsNullOrEmpty(errstr))
            {
                txtStatusMsg.Text = strings.txtStatusWriteConfigOK;
                txtStatusMsg.BackColor = Color.LimeGreen;
            }
            else
            {
                txtStatusMsg.Text = strings.txtStatusWriteConfigErr;
                txtStatusMsg.BackColor = Color.IndianRed;
                MessageBox.Show(this, errstr, strings.txtError, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

            // update UI
            m_ecustate = ecustate_t.REFRESH_NEEDED;
            m_bDataTransferECU = false;

            // update user interface controls
            UpdateGUIElements();
        }

        /// <summary>
        /// Runs on the UI thread after the data download. It offers to erase the logger memory and
        /// then to export, or resets the logger's stop state instead.
        /// </summary>
        private void ecuJobReadData_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            string errstr;

            // process operation result
            if (e.Cancelled)
            {
                // RunWorkerCompletedEventArgs.Result throws when the job was cancelled, so a fixed
                // abort message replaces it.
                errstr = strings.txtErrAbortLoggerRead;
            }
            else
            {
                errstr = (string)e.Result;
            }

            // update database constants needed for counting loggererased pages
            database_memorysize = m_devicedatabase.getDataloggerMemorySize();
            // database_memorysize is used right below for the remaining-time estimate.
            database_pagesize = m_devicedatabase.getDataloggerPageSize();
            database_maxchannels = m_devicedatabase.getDataloggerMaxChannels();

            // calculate the remaining logging time before overwriting logger data
            (uint logframesize, uint logframetime) = m_configfile.GetLogFrameSize();
            string capturedTime;
            if (logframetime > 0)
            {
                // The remaining capture time uses the memory not covered by the downloaded buffer.
                // For example, with a 1 MiB memory, a 64 KiB buffer, a logframesize of 256 and
                // logframetime of 10, this gives (983040/256*10)/1000 = 38 s.
                uint log_remaining_time = (uint)((((database_memorysize - m_loggeddata.Length) / logframesize) * logframetime) / 1000);
                // The days, hours, minutes and seconds are split the same way as the captured time
                // in ecuJobReadData_ProgressChanged.
                uint log_remaining_time_days = log_remaining_time / (60 * 60 * 24);
                uint log_remaining_time_hours = (log_remaining_time - (log_remaining_time_days * 60 * 60 * 24)) / (60 * 60);
                uint log_remaining_time_mins = (log_remaining_time - (log_remaining_time_days * 60 * 60 * 24) - (log_remaining_time_hours * 60 * 60)) / 60;
                uint log_remaining_time_secs = log_remaining_time - (log_remaining_time_days * 60 * 60 * 24) - (log_remaining_time_hours * 60 * 60) - (log_remaining_time_mins * 60);
                // The text starts with a space and a bracket because it is appended directly to
                // the erase question.
                capturedTime = " (" + strings.txtStatusRemaingCaptureTime + ": " + (log_remaining_time_days > 0 ? string.Format("{0}d ", log_remaining_time_days) : "") + string.Format("{0:00}:{1:00}:{2:00})", log_remaining_time_hours, log_remaining_time_mins, log_remaining_time_secs);
            }
            else
            {
                capturedTime = "";
            }

            // process operation result
            if (string.IsNullOrEmpty(errstr))
            {
                LoadConfigChannels();
                LoadDeviceChannels();
                txtStatusMsg.Text = strings.txtStatusReadLoggerDataOK;
                txtStatusMsg.BackColor = Color.LimeGreen;

                // Clearing the reading flags and button captions resets the three read buttons
                // before the dialog appears.
                m_bReadingLoggerDataECU = false;
                m_bPitlaneModeActive = false;
                btnReadData.Text = "";
                btnReadDataReverse.Text = "R";
                btnReadDataPitlane.Text = "";
                // Yes starts the erase worker, whose completion handler continues to export. No
                // resets the logger's stop state and goes to export directly.
                if (MessageBox.Show(this, strings.txtWarningDownloadedDataOK + "\n" + strings.txtWarningEraseMemoryQuestion + capturedTime, strings.txtDone, MessageBoxButtons.YesNo, MessageBoxIcon.Information) == DialogResult.Yes)
                {
                    // update UI
                    UpdateGUIElements();
                    txtStatusMsg.Text = strings.txtStatusPrepClearECU;
                    txtStatusMsg.BackColor = Color.Orange;

                    // clear datalog rams on ECU
                    argEcuJobEraseMem arg = new argEcuJobEraseMem();
                    arg.addrClearLoggerCmd = clearlogger_address;
                    arg.addrStopLoggerCmd = stoplogger_address;
                    // m_bDataTransferECU stays set while erasing, and
                    // ecuJobEraseMem_RunWorkerCompleted clears it or prompts for export.
                    m_ecujob_erasemem.RunWorkerAsync(arg);
                }
                else
                {
                    // Writes 0 to the stop-logger address, the same reset ecuJobEraseMem_DoWork
                    // makes after clearing.
                    int retriescount = m_ecbclient.writeBYTEToECU(m_devicedatabase.getCANIDPcToEcu(), stoplogger_address, 0);
                    logDebugMsg("request to reset logger stop status" + (retriescount > 0 ? string.Format(" ({0} write retries)", retriescount) : ""));

                    // update UI
                    m_ecustate = ecustate_t.REFRESH_NEEDED;
                    UpdateGUIElements();
                    PromptExportData();
                }
            }
            else
            {
                LoadConfigChannels();
                LoadDeviceChannels();
                txtStatusMsg.Text = strings.txtStatusReadLoggerDataErr;
                txtStatusMsg.BackColor = Color.IndianRed;

                m_bReadingLoggerDataECU = false;
                m_bPitlaneModeActive = false;
                btnReadData.Text = "";
                btnReadDataReverse.Text = "R";
                btnReadDataPitlane.Text = "";
                DialogResult result;
                // Only a cancelled download offers to erase. Any other error gets an OK-only box,
                // so result is never Yes and the else branch runs.
                if (e.Cancelled)
                {
                    result = MessageBox.Show(this, errstr + "\n" + strings.txtWarningEraseMemoryQuestion + capturedTime, strings.txtError, MessageBoxButtons.YesNo, MessageBoxIcon.Error);
                }
                else
                {
                    result = MessageBox.Show(this, errstr, strings.txtError, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                if (result == DialogResult.Yes)
                {
                    // update UI
                    UpdateGUIElements();
                    txtStatusMsg.Text = strings.txtStatusPrepClearECU;
                    txtStatusMsg.BackColor = Color.Orange;

                    // clear datalog rams on ECU
                    argEcuJobEraseMem arg = new argEcuJobEraseMem();
                    arg.addrClearLoggerCmd = clearlogger_address;
                    arg.addrStopLoggerCmd = stoplogger_address;
                    m_ecujob_erasemem.RunWorkerAsync(arg);
                }
                else
                {
                    int retriescount = m_ecbclient.writeBYTEToECU(m_devicedatabase.getCANIDPcToEcu(), stoplogger_address, 0);
                    logDebugMsg("request to reset logger stop status" + (retriescount > 0 ? string.Format(" ({0} write retries)", retriescount) : ""));

                    // update UI
                    m_ecustate = ecustate_t.REFRESH_NEEDED;
                    UpdateGUIElements();
                    // Export is offered only for partial data left by a cancel. After other errors
                    // the transfer flag is cleared instead.
                    if (e.Cancelled && (m_loggeddata_end - m_loggeddata_start) > 0)
                    {
                        PromptExportData();
                    }
                    else
                    {
                        m_bDataTransferECU = false;
                    }
                }
            }
        }

        /// <summary>
        /// Runs on the erase worker: writes 1 to the clear-command address and polls that byte
        /// until it reads 2, times out or is cancelled. It then writes 0 to the stop-logger
        /// address, even after a timeout or cancel.
        /// </summary>
        private void ecuJobEraseMem_DoWork(object sender, DoWorkEventArgs e)
        {
            string errstr = string.Empty;

            argEcuJobEraseMem arg = (argEcuJobEraseMem)e.Argument;
            try
            {
                // request logger flash erase update
                int retriescount = m_ecbclient.writeBYTEToECU(m_devicedatabase.getCANIDPcToEcu(), arg.addrClearLoggerCmd, 1);
                logDebugMsg("request to clear Logger data" + (retriescount > 0 ? string.Format(" ({0} write retries)", retriescount) : ""));

                // wait for success response
                Stopwatch sw = new Stopwatch();
                sw.Start();
                // This keeps the largest retry count seen in any single poll, for the final log
                // line.
                int retries = 0;
                sw.Start();
                byte ecuResult = 0;
                do
                {
                    // The timeout is compared with ElapsedMilliseconds, so the device value is in
                    // milliseconds.
                    if (sw.ElapsedMilliseconds > m_devicedatabase.getDataloggerClearTimeout())
                    {
                        logDebugMsg(string.Format("ERROR time out waiting on logger to prepare clearing data: {0:0.00} sec", sw.ElapsedMilliseconds / 1000f));
                        errstr = string.Format("{0}: {1:0.00} sec", strings.txtErrTimeOutLoggerClear, sw.ElapsedMilliseconds / 1000f);
                        break;
                    }

                    // Cancellation breaks out of the loop rather than throwing, so the stop-state
                    // reset below still runs.
                    if (m_ecujob_erasemem.CancellationPending == true)
                    {
                        errstr = strings.txtErrAbortLoggerClear;
                        e.Cancel = true;
                        break;
                    }

                    (ecuResult, retriescount) = m_ecbclient.readBYTEFromECU(m_devicedatabase.getCANIDPcToEcu(), arg.addrClearLoggerCmd);
                    // Each pass reads the byte again without delay until the loop's exit condition
                    // of 2 is met.
                    if (retries < retriescount) retries = retriescount;
                }
                while (ecuResult != 2);
                if (string.IsNullOrEmpty(errstr))
                {
                    logDebugMsg(string.Format("logger prepared clearing logger data after {0:0.00} sec", (sw.ElapsedMilliseconds / 1000f)) + (retries > 0 ? string.Format(" ({0} read retries)", retries) : ""));
                }
                sw.Stop();
                // ensure logger stop status is reset
                retriescount = m_ecbclient.writeBYTEToECU(m_devicedatabase.getCANIDPcToEcu(), arg.addrStopLoggerCmd, 0);
                // This reset runs after success, timeout and cancel alike, because all three leave
                // the loop by falling through.
                logDebugMsg("request to reset logger stop status" + (retriescount > 0 ? string.Format(" ({0} write retries)", retriescount) : ""));
            }
            catch (ApplicationException ex)
            {
                logDebugMsg(ex.Message);
                errstr = ex.Message;
            }

            if (string.IsNullOrEmpty(errstr))
            {
                e.Result = null;    // success
            }
            else
            {
                e.Result = errstr;  // failure
            }
        }

        /// <summary>
        /// Runs after the erase worker. Result is read only when not cancelled, because reading it
        /// after a cancel throws. Export is offered whenever a non-empty range was downloaded, even
        /// if the erase failed.
        /// </summary>
        private void ecuJobEraseMem_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // process operation result
            string errstr = e.Cancelled ? strings.txtErrAbortLoggerClear : (string)e.Result;
            if (!string.IsNullOrEmpty(errstr))
            {
                txtStatusMsg.Text = strings.txtStatusPrepClearECUErr;
                txtStatusMsg.BackColor = Color.IndianRed;
                MessageBox.Show(this, errstr, strings.txtError, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

            // prompt to export data
            if ((m_loggeddata_end - m_loggeddata_start) > 0)
            {
                PromptExportData();
            }
            else
            {
                // update UI
                m_ecustate = ecustate_t.REFRESH_NEEDED;
                // With nothing to export, the transfer ends here and the form is refreshed.
                m_bDataTransferECU = false;

                // update interface
                UpdateGUIElements();
            }
        }

        /// <summary>
        /// Ctrl+W, Ctrl+R, Ctrl+D and Ctrl+P call the matching button handler only while that
        /// button is enabled. The key counts as handled only when a handler ran.
        /// </summary>
        private void OnKeyDownMainForm(object sender, KeyEventArgs e)
        {
            if (e.Control == true)
            {
                if (e.KeyCode == Keys.W)
                {
                    if (this.btnWriteECUConfig.Enabled == true)
                    {
                        ClickedBtnWriteECUConfig(this, EventArgs.Empty);
                        e.Handled = true;
                    }
                }
                else if (e.KeyCode == Keys.R)
                {
                    if (this.btnReadECUConfig.Enabled == true)
                    {
                        ClickedBtnReadECUConfig(this, EventArgs.Empty);
                        e.Handled = true;
                    }
                }
                else if (e.KeyCode == Keys.D)
                {
                    if (this.btnReadData.Enabled == true)
                    {
                        ClickedBtnReadData(this, EventArgs.Empty);
                        e.Handled = true;
                    }
                }
                else if (e.KeyCode == Keys.P)
                {
                    if (this.btnReadDataPitlane.Enabled == true)
                    {
                        ClickedBtnReadDataPitlane(this, EventArgs.Empty);
                        e.Handled = true;
                    }
                }
            }
        }
    }
}
