/*
 * Prepares and runs ECU logger transfers for the main form through the comm server client.
 * ReadLoggerData runs on the UI thread and works in order. It checks the connection and interface
 * permissions and sets the CAN filter. It then finds the logger addresses, either through a static
 * table on the ECU or straight from the device database. Finally it stops the logger, locks the
 * comm server and sizes the logged data, then starts the read-data worker, or on any error undoes
 * the stop request and shows the message. The two DoWork handlers run on background workers: one
 * reads the configuration header, setup and channel info blocks in chunks and parses them into
 * m_ecuconfigfile, the other writes setup and channel info in acknowledged chunks and then clears
 * the logged data. Both handlers try to unlock the comm server whatever happened, and put null in
 * e.Result on success or an error message otherwise.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

namespace ECULogger
{
    public partial class CMainForm : Form
    {
        /// <summary>
        /// Prepares a logger download on the UI thread: connects, resolves the logger addresses,
        /// stops the logger, locks the comm server and sizes the read, then hands everything to the
        /// read-data worker. Each step runs only while errstr is still empty, so the first
        /// error skips all later steps and ends in the abort branch.
        /// </summary>
        private void ReadLoggerData(bool reverse)
        {
            // Falls back to DefaultMaxChannels when the database gives no positive channel count; this
            // number also sizes the default channel info block below.
            int channelinfo_maxchannels = (database_maxchannels > 0) ? database_maxchannels : DefaultMaxChannels; // variable given to parser for output array size

            // Stays 0 unless one of the two address paths below fills it; it is handed to the
            // worker as addrHeader.
            uint addr_loggerconfigheader = 0; // ECU address of logger configuration header block
            // Default is 55 bytes per channel, for example 55 * 40 = 2200 bytes for 40 channels; a
            // size read from the ECU replaces it when the database names a size address.
            short size_channelinfo = (short)(55 * channelinfo_maxchannels); // default logger channel info block size
            // Starts at UInt32.MaxValue and is only overwritten by the pointer read further down;
            // the worker is started only when that read and the sizing step succeeded.
            uint addr_loggeddatastart = UInt32.MaxValue; // ECU address of logged data start pointer
            int sizereadbuffer = 0; // ECU byte size of logged data start-to-stop pointer difference
            // Comes from the database memory size, or 64 MiB without a database object, and serves
            // as the upper cap for sizereadbuffer.
            uint datamemorysize = 0; // total bytes of memory reserved on ECU for logged data buffer
            Stopwatch stoplogger_timeout;

            // Every step below tests this string first, so the first step that sets it makes all
            // later steps skip and leads to the abort branch at the end.
            string errstr = string.Empty;   // error string, can be used by methods and by method caller

            // A call while a download is already running acts as cancel: it asks the worker to
            // stop and greys out both read buttons, and nothing new is started.
            if (m_bReadingLoggerDataECU)
            {
                m_ecujob_readdata.CancelAsync(); // cancel requested (can be ignored)
                btnReadData.Enabled = false;
                btnReadDataReverse.Enabled = false;
                return;
            }

            // Unsaved changes to a configuration with at least one channel prompt a save first,
            // except in pitlane mode.
            if (m_configfile.IsModified() && m_configfile.GetNrOfChannels() > 0 && !m_bPitlaneModeActive)
                PromptSaveConfig();

            // add log entry and update interface elements to grey-out
            m_bDataTransferECU = true;
            logDebugMsg("Start Reading Logger Data from ECU");
            txtStatusMsg.Text = strings.txtStatusReadLoggerData;
            txtStatusMsg.BackColor = System.Drawing.Color.Orange;
            UpdateGUIElements();
            // Spins until both the connection and the periodic workers are idle; DoEvents keeps
            // the window processing messages during the wait, and nothing below runs before both
            // have finished.
            while (m_ecujob_connection.IsBusy || m_ecujob_periodic.IsBusy)    // wait on worker tread to finish
            {
                System.Windows.Forms.Application.DoEvents();    // make sure the form stays responsive while waiting and make sure we do not close while waiting
                System.Threading.Thread.Yield();
            }
            // Only ApplicationException is caught for this block; any failing client call that
            // throws it ends the preparation with its message in errstr.
            try
            {
                // check if comm server available
                if (m_ecbclient.ConnectToCommServer() == false)
                {
                    logDebugMsg("ERROR not able to connect to comm server");
                    errstr = strings.txtErrEFICommServer;
                }

                // check if comm server has EFI Interface
                if (System.String.IsNullOrEmpty(errstr) && m_ecbclient.IsInterfaceConnected() == false)
                {
                    logDebugMsg("no EFI interface found! Please connect an EFI interface.");
                    errstr = strings.txtErrEFIInterface;
                }

                // Only ALL_PERMISSIONS or DATADOWNLOAD_PERMISSION allow the download; any other
                // value reported by the interface ends in the permission error.
                if (System.String.IsNullOrEmpty(errstr))
                {
                    // check interface permissions
                    CEcbClient.LoggerAuthorisations_t server_permissions = m_ecbclient.getInterfaceLoggerPermissions();
                    if (server_permissions != CEcbClient.LoggerAuthorisations_t.ALL_PERMISSIONS
                            && server_permissions != CEcbClient.LoggerAuthorisations_t.DATADOWNLOAD_PERMISSION)
                    {
                        logDebugMsg(string.Format("EFI Interface does not have correct permissions to download data: {0}", server_permissions));
                        errstr = strings.txtErrEFIInterPermissDownload + "\n" + strings.txtErrContactSupplier;
                    }
                }
                if (System.String.IsNullOrEmpty(errstr))
                {
                    // Sets the receive filter for ECU-to-PC frames: extended IDs use the full
                    // 29-bit mask 0x1FFFFFFF, standard IDs the 11-bit mask 0x7FF, both at the
                    // device bit rate from the database.
                    if (m_devicedatabase.isCANIDExtended())
                    {
                        m_ecbclient.SetExtCANSettings(m_devicedatabase.getCANIDEcuToPc(), 0x1FFFFFFF, m_devicedatabase.getDeviceBitRate());
                        logDebugMsg(string.Format("succesfully set ext CAN settings: CANID<0x{0:x8}>, MASK<0x1FFFFFFF>, bitrate<{1}bit/sec>",
                            m_devicedatabase.getCANIDEcuToPc(), m_devicedatabase.getDeviceBitRate()));
                    }
                    else
                    {
                        m_ecbclient.SetStdCANSettings(m_devicedatabase.getCANIDEcuToPc(), 0x7FF, m_devicedatabase.getDeviceBitRate());
                        logDebugMsg(string.Format("succesfully set std CAN settings: CANID<0x{0:x3}>, MASK<0x7FF>, bitrate<{1}bit/sec>",
                            m_devicedatabase.getCANIDEcuToPc(), m_devicedatabase.getDeviceBitRate()));
                    }
                }

                if (System.String.IsNullOrEmpty(errstr))
                {
                    m_ecbclient.SetCANTransmissionInterval(0); // need immediate feedback
                    logDebugMsg("set CAN interval to 0 msec");
                }

                // Two ways to find logger addresses: static-table ECUs report each address through
                // a table on the ECU looked up by database index, while older firmware uses the
                // database values directly as addresses.
                if (System.String.IsNullOrEmpty(errstr))
                {
                    // read static table address if needed
                    if (m_devicedatabase.isStaticTableBased())
                    {
                        int readretries;
                        uint return_value;
                        int return_size;

                        (return_value, readretries) = m_ecbclient.GetStaticTableAddress(m_devicedatabase.getCANIDPcToEcu());
                        // The table base address is read once; every later lookup passes it
                        // together with a database index value.
                        uint addr_table = return_value;

                        // Retry counts are appended to the log line only when non-zero; the same
                        // pattern follows each ECU read in this method.
                        logDebugMsg(string.Format("ECU read static table start address: 0x{0:x8}", addr_table) + ((readretries > 0) ? string.Format(" ({0} read retries)", readretries) : ""));

                        uint index_pointer = m_devicedatabase.getDataloggerAddrHeaderBegin(); // index pointer for accessing the table from comm server

                        (return_value, return_size, readretries) = m_ecbclient.GetStaticTableChannelInfo(m_devicedatabase.getCANIDPcToEcu(), addr_table, index_pointer,
                            ((!m_devicedatabase.isMicrochipLittleEndian() || m_devicedatabase.isStaticTableAddrForcedBigEndian())));
                        // The last argument asks for big-endian decoding when the microcontroller
                        // is not little-endian or the database forces big-endian table addresses;
                        // every table lookup below passes this same flag.
                        addr_loggerconfigheader = return_value;
                        logDebugMsg(string.Format("ECU static table read - start logger config header: 0x{0:x8} (table index: {1}) {2} bytes", addr_loggerconfigheader, index_pointer, return_size) + ((readretries > 0) ? string.Format(" ({0} read retries)", readretries) : ""));

                        index_pointer = m_devicedatabase.getDataloggerAddrSetupBegin();

                        (return_value, return_size, readretries) = m_ecbclient.GetStaticTableChannelInfo(m_devicedatabase.getCANIDPcToEcu(), addr_table, index_pointer,
                            ((!m_devicedatabase.isMicrochipLittleEndian()) || m_devicedatabase.isStaticTableAddrForcedBigEndian()));
                        // configsetup_address, channelinfo_address, datastart_address and the
                        // other unprefixed addresses are not locals, so the values set here stay
                        // on the form after this method returns.
                        configsetup_address = return_value;
                        logDebugMsg(string.Format("ECU static table read - start logger config setup: 0x{0:x8} (table index: {1}) {2} bytes", configsetup_address, index_pointer, return_size) + ((readretries > 0) ? string.Format(" ({0} read retries)", readretries) : ""));

                        index_pointer = m_devicedatabase.getDataloggerAddrChannelInfoBegin();

                        (return_value, return_size, readretries) = m_ecbclient.GetStaticTableChannelInfo(m_devicedatabase.getCANIDPcToEcu(), addr_table, index_pointer,
                            (!m_devicedatabase.isMicrochipLittleEndian()) || m_devicedatabase.isStaticTableAddrForcedBigEndian());
                        channelinfo_address = return_value;
                        logDebugMsg(string.Format("ECU static table read - start logger config channel info: 0x{0:x8} (table index: {1}) {2} bytes", channelinfo_address, index_pointer, return_size) + ((readretries > 0) ? string.Format(" ({0} read retries)", readretries) : ""));

                        // With a size index in the database two reads follow: the table gives the
                        // address where the size is stored, and a short read at that address gives
                        // the channel info size itself; otherwise the 55-bytes-per-channel default
                        // stays.
                        uint? size_channel_info_address = m_devicedatabase.getDataloggerAddrChannelInfoSize();
                        if (size_channel_info_address != null)
                        {
                            index_pointer = (uint)size_channel_info_address;

                            (return_value, return_size, readretries) = m_ecbclient.GetStaticTableChannelInfo(m_devicedatabase.getCANIDPcToEcu(), addr_table, index_pointer,
                                ((!m_devicedatabase.isMicrochipLittleEndian() || m_devicedatabase.isStaticTableAddrForcedBigEndian())));
                            uint address_channel_info_size = return_value;
                            logDebugMsg(string.Format("ECU static table read - start logger config channel info size: 0x{0:x8} (table index: {1}) {2} bytes", address_channel_info_size, index_pointer, return_size) + ((readretries > 0) ? string.Format(" ({0} read retries)", readretries) : ""));

                            (size_channelinfo, readretries) = m_ecbclient.readSHORTFromECU(m_devicedatabase.getCANIDPcToEcu(), address_channel_info_size, !m_devicedatabase.isMicrochipLittleEndian());
                            logDebugMsg(string.Format("ECU read short - logger config channel info size: {0}", size_channelinfo) + ((readretries > 0) ? string.Format(" ({0} read retries)", readretries) : ""));
                            // A negative short value is clamped to 0 so the size handed on never
                            // goes below the 2 CRC bytes added later.
                            if (size_channelinfo < 0)
                                size_channelinfo = 0;
                        }
                        else
                        {
                            logDebugMsg(string.Format("no channel info size in database, taking default size: {0} bytes", size_channelinfo));
                        }

                        index_pointer = m_devicedatabase.getDataloggerAddrDataBegin();
                        (return_value, return_size, readretries) = m_ecbclient.GetStaticTableChannelInfo(m_devicedatabase.getCANIDPcToEcu(), addr_table, index_pointer,
                            !m_devicedatabase.isMicrochipLittleEndian() || m_devicedatabase.isStaticTableAddrForcedBigEndian());
                        // Data begin and end entries are the addresses of the start and end
                        // pointers, not the data itself; the pointers are read only after the
                        // logger has stopped.
                        datastart_address = return_value;
                        index_pointer = m_devicedatabase.getDataloggerAddrDataEnd();
                        (return_value, return_size, readretries) = m_ecbclient.GetStaticTableChannelInfo(m_devicedatabase.getCANIDPcToEcu(), addr_table, index_pointer,
                            ((!m_devicedatabase.isMicrochipLittleEndian() || m_devicedatabase.isStaticTableAddrForcedBigEndian())));
                        dataend_address = return_value;

                        index_pointer = m_devicedatabase.getDataloggerAddrLoggerStopCmd();
                        (return_value, return_size, readretries) = m_ecbclient.GetStaticTableChannelInfo(m_devicedatabase.getCANIDPcToEcu(), addr_table, index_pointer,
                            ((!m_devicedatabase.isMicrochipLittleEndian() || m_devicedatabase.isStaticTableAddrForcedBigEndian())));
                        // The stop command and run state addresses drive the stop handshake
                        // further down.
                        stoplogger_address = return_value;
                        logDebugMsg(string.Format("ECU static table read - stop logger cmd: 0x{0:x8} (table index: {1}) {2} bytes", stoplogger_address, index_pointer, return_size) + ((readretries > 0) ? string.Format(" ({0} read retries)", readretries) : ""));

                        index_pointer = m_devicedatabase.getDataloggerAddrLoggerRunState();
                        (return_value, return_size, readretries) = m_ecbclient.GetStaticTableChannelInfo(m_devicedatabase.getCANIDPcToEcu(), addr_table, index_pointer,
                            ((!m_devicedatabase.isMicrochipLittleEndian() || m_devicedatabase.isStaticTableAddrForcedBigEndian())));
                        runstate_address = return_value;
                        logDebugMsg(string.Format("ECU static table read - run logger state: 0x{0:x8} (table index: {1}) {2} bytes", runstate_address, index_pointer, return_size) + ((readretries > 0) ? string.Format(" ({0} read retries)", readretries) : ""));

                        // the erase offered after the download writes the clear command
                        index_pointer = m_devicedatabase.getDataloggerAddrLoggerClearCmd();
                        (clearlogger_address, return_size, readretries) = m_ecbclient.GetStaticTableChannelInfo(m_devicedatabase.getCANIDPcToEcu(), addr_table, index_pointer,
                            ((!m_devicedatabase.isMicrochipLittleEndian() || m_devicedatabase.isStaticTableAddrForcedBigEndian())));
                    }
                    else
                    {
                        // Older ECU firmware (static code)
                        addr_loggerconfigheader = m_devicedatabase.getDataloggerAddrHeaderBegin();
                        // In this branch no table is read; apart from the optional channel info
                        // size, every address comes straight from the database.
                        configsetup_address = m_devicedatabase.getDataloggerAddrSetupBegin();
                        channelinfo_address = m_devicedatabase.getDataloggerAddrChannelInfoBegin();

                        uint? size_channel_info_address = m_devicedatabase.getDataloggerAddrChannelInfoSize();
                        if (size_channel_info_address != null)
                        {
                            uint address_channel_info_size = (uint)size_channel_info_address; // address of size of channel info array
                            int readretries;

                            (size_channelinfo, readretries) = m_ecbclient.readSHORTFromECU(m_devicedatabase.getCANIDPcToEcu(), address_channel_info_size,
                                ((!m_devicedatabase.isMicrochipLittleEndian())));
                            logDebugMsg(string.Format("ECU read short - logger config channel info size: {0}", size_channelinfo) + ((readretries > 0) ? string.Format(" ({0} read retries)", readretries) : ""));
                        }
                        datastart_address = m_devicedatabase.getDataloggerAddrDataBegin();
                        dataend_address = m_devicedatabase.getDataloggerAddrDataEnd();
                        stoplogger_address = m_devicedatabase.getDataloggerAddrLoggerStopCmd();
                        runstate_address = m_devicedatabase.getDataloggerAddrLoggerRunState();
                        clearlogger_address = m_devicedatabase.getDataloggerAddrLoggerClearCmd();
                    }
                }

                if (System.String.IsNullOrEmpty(errstr))
                {
                    // Writing 1 to the stop address requests the stop; the loop below then polls
                    // the run-state byte until it reads 0.
                    int writeretries = m_ecbclient.writeBYTEToECU(m_devicedatabase.getCANIDPcToEcu(), stoplogger_address, 1);
                    logDebugMsg("request to stop Logger" + ((writeretries > 0) ? string.Format(" ({0} write retries)", writeretries) : ""));

                    stoplogger_timeout = new Stopwatch();
                    stoplogger_timeout.Start();
                    // Keeps the highest retry count seen in any single poll, logged once when the
                    // logger has stopped.
                    int maxreadretries = 0;
                    byte ecu_logger_state;
                    do
                    {
                        // The timeout is checked before each read, so at least one read always
                        // runs; past StopLoggerTimeOutMs the loop exits with errstr set and all
                        // later steps are skipped.
                        if (stoplogger_timeout.ElapsedMilliseconds > StopLoggerTimeOutMs)
                        {
                            logDebugMsg(string.Format("ERROR time out waiting on logger to stop: {0:0.00} sec", (stoplogger_timeout.ElapsedMilliseconds / 1000f)));
                            errstr = string.Format("{0}: {1:0.00} sec", strings.txtErrTimeOutLoggerStop, stoplogger_timeout.ElapsedMilliseconds / 1000f);
                            break; // jump out of while loop reading the address
                        }

                        int readretries;

                        (ecu_logger_state, readretries) = m_ecbclient.readBYTEFromECU(m_devicedatabase.getCANIDPcToEcu(), runstate_address);

                        // Only the maximum is kept, so a log line of 3 read retries means one poll
                        // needed 3, not 3 in total.
                        if (maxreadretries < readretries)
                            maxreadretries = readretries;
                    }
                    while (0 != ecu_logger_state);

                    if (System.String.IsNullOrEmpty(errstr))
                        logDebugMsg(string.Format("logger stopped after {0:0.00} sec", ((float)stoplogger_timeout.ElapsedMilliseconds / 1000.0)) + ((maxreadretries > 0) ? string.Format(" ({0} read retries)", maxreadretries) : ""));
                    stoplogger_timeout.Stop();
                }

                // The lock is taken only once the logger has stopped; on success it is still held
                // when the worker starts, and the abort branch releases it.
                if (System.String.IsNullOrEmpty(errstr))
                {
                    // lock comm server from sending secondary requests (which take up CAN bandwidth)
                    m_ecbclient.lockCommServer();
                    logDebugMsg("locked comm server successfully");
                }

                // Start and end pointers are read as 32-bit values with the same byte order as the
                // microcontroller.
                if (System.String.IsNullOrEmpty(errstr))
                {
                    int readretries_tmp;

                    // download data start address
                    (addr_loggeddatastart, readretries_tmp) = m_ecbclient.readUINTFromECU(m_devicedatabase.getCANIDPcToEcu(), datastart_address, (!m_devicedatabase.isMicrochipLittleEndian()));
                    logDebugMsg(string.Format("ECU read uint - logged data start address: 0x{0:x8}", addr_loggeddatastart) + ((readretries_tmp > 0) ? string.Format(" ({0} read retries)", readretries_tmp) : ""));

                    // download data end address
                    uint addr_loggeddataend;
                    (addr_loggeddataend, readretries_tmp) = m_ecbclient.readUINTFromECU(m_devicedatabase.getCANIDPcToEcu(), dataend_address, (!m_devicedatabase.isMicrochipLittleEndian()));
                    logDebugMsg(string.Format("ECU read uint - logged data stop address: 0x{0:x8}", addr_loggeddataend) + ((readretries_tmp > 0) ? string.Format(" ({0} read retries)", readretries_tmp) : ""));

                    // calculate buffer read size based on start and end pointers
                    if (addr_loggeddatastart == 0)
                    {
                        // ensure we never read from address 0x00000000 as 0x00000000 is the "unconfigured" address
                        addr_loggeddatastart = 0x00100000;
                        logDebugMsg(string.Format("WARNING - corrected start address (0x00000000 is unconfigured) to: 0x{0:x8}", addr_loggeddatastart));
                    }

                    // Example: start 0x00100000 and end 0x00100400 give 1024 bytes; an end at or
                    // below the start gives 0, which is reported as no stored data below.
                    if (addr_loggeddataend > addr_loggeddatastart)
                        sizereadbuffer = (int)(addr_loggeddataend - addr_loggeddatastart);
                    else
                        sizereadbuffer = 0;

                    // set memory size to logger memory size
                    if (m_devicedatabase != null)
                        datamemorysize = (uint)m_devicedatabase.getDataloggerMemorySize();
                    else
                        datamemorysize = 1024 * 1024 * 64;

                    // A size above the reserved memory is treated as corrupt pointers and capped
                    // at datamemorysize, and the download still goes ahead; only a zero size stops
                    // it.
                    if (sizereadbuffer > datamemorysize)
                    {
                        logDebugMsg(string.Format("WARNING - datalog pointers corrupt: start 0x{0:x8}, end 0x{1:x8}, size {2} bytes (corrected size to: {3} bytes)", addr_loggeddatastart, addr_loggeddataend, sizereadbuffer, datamemorysize));
                        sizereadbuffer = (int)datamemorysize;
                    }
                    else if (sizereadbuffer == 0)
                    {
                        logDebugMsg(string.Format("ERROR - no data: start 0x{0:x8}, end 0x{1:x8}, size {2} bytes", addr_loggeddatastart, addr_loggeddataend, sizereadbuffer));
                        errstr = strings.txtErrNoDataStored;
                    }
                    else
                    {
                        logDebugMsg(string.Format("successfully prepared data read for address 0x{0:x8} of {1} bytes", addr_loggeddatastart, sizereadbuffer));
                    }
                }
            }
            catch (ApplicationException ex)
            {
                // The message of the caught exception becomes the text shown in the error dialog
                // of the abort branch.
                logDebugMsg(ex.Message);
                errstr = ex.Message;
            }

            // Success path: the flags set here mark a download as running, so a later call of this
            // method takes the cancel branch at the top.
            if (System.String.IsNullOrEmpty(errstr))
            {
                // send all info to background worker
                m_bReadingLoggerDataECU = true;
                // The button that started the read turns into Cancel; a normal read in pitlane
                // mode keeps its label.
                m_loggeddata_reversed = reverse;
                if (m_loggeddata_reversed)
                    btnReadDataReverse.Text = "Cancel";
                else if (!m_bPitlaneModeActive)
                    btnReadData.Text = "Cancel";

                UpdateGUIElements();
                // All prepared addresses and sizes reach the worker only through this argument
                // object.
                argEcuJobReadData jobarguments = new argEcuJobReadData();
                jobarguments.addrHeader = addr_loggerconfigheader;
                jobarguments.addrSetup = configsetup_address;
                jobarguments.maxChannels = channelinfo_maxchannels;
                jobarguments.addrChannelInfo = channelinfo_address;
                jobarguments.sizeChannelInfo = size_channelinfo + 2; // add 2 bytes CRC
                jobarguments.addrLoggedData = addr_loggeddatastart;
                jobarguments.sizeLoggedData = sizereadbuffer;
                jobarguments.sizeDataBuffer = datamemorysize;
                jobarguments.addrStopLoggerCmd = stoplogger_address;   // call worker to reset stopcmd
                jobarguments.readreverse = reverse;

                m_ecujob_readdata.RunWorkerAsync(jobarguments);
            }
            else
            {
                // abort, no data available on logger or failed to prepare for read
                int writeretries = m_ecbclient.writeBYTEToECU(m_devicedatabase.getCANIDPcToEcu(), stoplogger_address, 0);
                logDebugMsg("request to reset logger stop status" + ((writeretries > 0) ? string.Format(" ({0} write retries)", writeretries) : ""));

                // allow comm server to send secondary requests again
                try
                {
                    // An unlock failure here is only logged, so the dialog below still shows the
                    // original error.
                    m_ecbclient.unlockCommServer();
                    logDebugMsg("released comm server successfully");
                }
                catch (ApplicationException ex)
                {
                    logDebugMsg(ex.Message);
                }

                // Any failed preparation leaves pitlane mode and clears the pitlane button text.
                btnReadDataPitlane.Text = "";
                m_bPitlaneModeActive = false;
                txtStatusMsg.Text = strings.txtStatusReadLoggerDataErr;
                txtStatusMsg.BackColor = Color.IndianRed;
                MessageBox.Show(this, errstr, strings.txtError, MessageBoxButtons.OK, MessageBoxIcon.Error);

                m_ecustate = ecustate_t.REFRESH_NEEDED; // settings need refresh - possibly stale data
                m_bDataTransferECU = false;
            }
        }

        private void ecuJobReadConfig_DoWork(object sender, DoWorkEventArgs e)
        {
            // The parser array size is taken from the database again, not from
            // jobarguments.maxChannels, which only sizes the setup block read.
            int channelinfo_maxchannels = (database_maxchannels > 0) ? database_maxchannels : DefaultMaxChannels; // variable given to parser for output array size

            string errstr = string.Empty;
            int blockoffset = 0;
            int chunksize = 0;
            int callretries;
            int progress = 0;
            argEcuJobReadConfig jobarguments = (argEcuJobReadConfig)e.Argument;
            // Setup block is 24 bytes plus 2 per channel; for example 32 channels give 24 + 64 =
            // 88 bytes.
            int size_datalogsetups = 24 + (jobarguments.maxChannels * 2);

            try
            {
                // The database block size is clamped to 20..1000 bytes: 5000 becomes 1000, 10
                // becomes 20, 200 stays 200.
                int blocksize = (m_devicedatabase.getDataloggerDownloadBlockSize() > 1000) ?
                                            (1000) : ((m_devicedatabase.getDataloggerDownloadBlockSize() < 20) ?
                                                (20) : (m_devicedatabase.getDataloggerDownloadBlockSize())); // safety margin: cap at 20 .. 1.000 bytes
                // The header block has a fixed size of 38 bytes.
                byte[] in_logger_config_header = new byte[38];
                byte[] in_logger_config_setup = new byte[size_datalogsetups];
                // This buffer holds sizeChannelInfo + 2 bytes.
                byte[] in_logger_config_channel_info = new byte[jobarguments.sizeChannelInfo + 2];  // CRC at end (word)
                int offset = 0;
                // One total spans all three blocks, so offset keeps growing across the loops while
                // blockoffset restarts at 0 for each block.
                int totalbytes = 38 + size_datalogsetups + jobarguments.sizeChannelInfo + 2;
                blockoffset = 0;
                // Each pass reads the smaller of blocksize and the bytes left; for example 88
                // setup bytes with blocksize 20 are read as 20, 20, 20, 20 and 8.
                chunksize = (38 > blocksize) ? (blocksize) : 38;

                // read logger config header
                while (blockoffset < 38)
                {
                    // Each call passes the same base address together with blockoffset, the buffer
                    // position the chunk is written to.
                    callretries = m_ecbclient.readECUMemory(m_devicedatabase.getCANIDPcToEcu(), ref in_logger_config_header, blockoffset, jobarguments.addrHeader, chunksize);
                    offset += chunksize;
                    blockoffset += chunksize;
                    chunksize = (38 - blockoffset > blocksize) ? (blocksize) : (38 - blockoffset);

                    // Progress is the integer percent of all bytes read so far and is reported
                    // only when it changes; for example 38 of 1000 total bytes gives 3.
                    int newprogress = (offset * 100) / totalbytes;
                    if (newprogress != progress)
                    {
                        progress = newprogress;
                        m_ecujob_readconfig.ReportProgress(progress);
                    }
                    logDebugMsg(string.Format("read {0}/{1} bytes ({2}%) from ECU mem addr 0x{3:x8}", blockoffset, 38, newprogress, jobarguments.addrHeader) + ((callretries > 0) ? string.Format(" ({0} retries)", callretries) : ""));

                }

                blockoffset = 0;
                chunksize = (size_datalogsetups > blocksize) ? (blocksize) : (size_datalogsetups);
                while (blockoffset < size_datalogsetups)
                {
                    callretries = m_ecbclient.readECUMemory(m_devicedatabase.getCANIDPcToEcu(), ref in_logger_config_setup, blockoffset, jobarguments.addrSetup, chunksize);
                    offset += chunksize;
                    blockoffset += chunksize;
                    chunksize = (size_datalogsetups - blockoffset > blocksize) ? (blocksize) : (size_datalogsetups - blockoffset);

                    int newprogress = (offset * 100) / totalbytes;
                    if (newprogress != progress)
                    {
                        progress = newprogress;
                        m_ecujob_readconfig.ReportProgress(progress);
                    }
                    logDebugMsg(string.Format("read {0}/{1} bytes ({2}%) from ECU mem addr 0x{3:x8}", blockoffset, size_datalogsetups, newprogress, jobarguments.addrSetup) + ((callretries > 0) ? string.Format(" ({0} retries)", callretries) : ""));

                }

                blockoffset = 0;
                // Channel info is read with 2 bytes more than sizeChannelInfo, filling the buffer
                // declared above.
                chunksize = (jobarguments.sizeChannelInfo + 2 > blocksize) ? (blocksize) : (jobarguments.sizeChannelInfo + 2);
                while (blockoffset < jobarguments.sizeChannelInfo + 2)
                {
                    callretries = m_ecbclient.readECUMemory(m_devicedatabase.getCANIDPcToEcu(), ref in_logger_config_channel_info, blockoffset, jobarguments.addrChannelInfo, chunksize);
                    offset += chunksize;
                    blockoffset += chunksize;
                    chunksize = (jobarguments.sizeChannelInfo + 2 - blockoffset > blocksize) ? (blocksize) : (jobarguments.sizeChannelInfo + 2 - blockoffset);

                    int newprogress = (offset * 100) / totalbytes;
                    if (newprogress != progress)
                    {
                        progress = newprogress;
                        m_ecujob_readconfig.ReportProgress(progress);
                    }
                    logDebugMsg(string.Format("read {0}/{1} bytes ({2}%) from ECU mem addr 0x{3:x8}", blockoffset, jobarguments.sizeChannelInfo + 2, newprogress, jobarguments.addrChannelInfo) + ((callretries > 0) ? string.Format(" ({0} retries)", callretries) : ""));
                }

                // succesfully downloaded all config and update info header, fill in the m_ecuconfigfile structure
                m_ecujob_readconfig.ReportProgress(100);
                // A new configuration object replaces m_ecuconfigfile before parsing, so the
                // previous contents are gone even when the parse then reports errors.
                m_ecuconfigfile = new CECUConfiguration(m_tempfile, encoding);
                m_ecuconfigfile.LoadECUConfigHeader(in_logger_config_header);
                // Header, setup and channel info are parsed in this order into the same object.
                m_ecuconfigfile.LoadECUConfigSetup(in_logger_config_setup, channelinfo_maxchannels);
                m_ecuconfigfile.LoadECUConfigChannelInfo(in_logger_config_channel_info, channelinfo_maxchannels);

                // with all info downloaded check the parsing of the data to catch errors in the date or database
                if (m_ecuconfigfile.GetConfigurationErrors().Count() == 0)
                {
                    logDebugMsg("successfully loaded configuration from ECU: " + m_ecuconfigfile.GetFirmwareName());
                }
                else
                {
                    // parsing the received data returned errors
                    logDebugMsg("ERROR loading configuration from ECU:");
                    foreach (string error in m_ecuconfigfile.GetConfigurationErrors())
                    {
                        logDebugMsg("    " + error);
                    }

                    // notify a single error for dialog prompt
                    errstr = m_ecuconfigfile.GetConfigurationErrors()[0];
                }
            }
            catch (ApplicationException ex)
            {
                // Reading stops at the first failing chunk; the partly filled buffers are then
                // never parsed.
                logDebugMsg(ex.Message);

                errstr = ex.Message;
            }

            // Unlock is attempted after success and failure alike; its own error is kept only when
            // nothing failed before.
            try
            {
                // allow comm server to send secondary requests again
                m_ecbclient.unlockCommServer();
                logDebugMsg("released comm server successfully");
            }
            catch (ApplicationException ex)
            {
                logDebugMsg(ex.Message);

                if (string.IsNullOrEmpty(errstr))
                    errstr = ex.Message;
            }

            // A null Result means success; otherwise it holds the error message string.
            if (string.IsNullOrEmpty(errstr))
            {
                e.Result = null;
            }
            else
            {
                // error!
                e.Result = errstr;
            }
        }

        private void ecuJobWriteConfig_DoWork(object sender, DoWorkEventArgs e)
        {
            string errstr = string.Empty;
            int readretries;
            int blockoffset;
            int chunksize;
            int writeretries;
            int ackretries;
            int readbackretries;
            int progress = 0;
            bool configwrote = false;           // set when the logger configuration was written successfully
            argEcuJobWriteConfig jobarguments = (argEcuJobWriteConfig)e.Argument;

            // remove previously logged stored data
            m_ecuconfigfile.resetRealTimeData();
            // fetch header from FW -> should receive fresh data -> may not contain realtime data: reinit these variables
            logger_framesize = -1;
            // Frame size and frame time go back to -1 together with the cleared real-time data
            // before anything is written.
            logger_frametime = -1;

            try
            {
                // Writes go in acknowledged 4-byte chunks; for example a 10-byte setup array is
                // written as 4, 4 and 2 bytes.
                int writeblocksize = 4;

                // build data arrays
                byte[] out_setup = m_ecuconfigfile.SaveECUConfigSetup(jobarguments.maxChannels);
                // Both arrays are built before the first write, so a failure while building them
                // writes nothing.
                byte[] out_cinfo = m_ecuconfigfile.SaveECUConfigChannelInfo(jobarguments.sizeChannelInfo, jobarguments.maxChannels);
                int offset = 0;
                int totalbytes = out_setup.Length + out_cinfo.Length;

                blockoffset = 0;
                chunksize = (out_setup.Length > writeblocksize) ? (writeblocksize) : (out_setup.Length);
                // The setup array goes to addrSetup first, then channel info to addrChannelInfo;
                // offset counts across both so one progress value covers the whole write.
                while (blockoffset < out_setup.Length)
                {
                    (writeretries, readbackretries, ackretries) = m_ecbclient.writeECUMemoryAck(m_devicedatabase.getCANIDPcToEcu(), ref out_setup, blockoffset, jobarguments.addrSetup, chunksize);
                    offset += chunksize;
                    blockoffset += chunksize;
                    chunksize = (out_setup.Length - blockoffset > writeblocksize) ? (writeblocksize) : (out_setup.Length - blockoffset);

                    int newprogress = (offset * 100) / totalbytes;
                    if (newprogress != progress)
                    {
                        progress = newprogress;
                        m_ecujob_writeconfig.ReportProgress(progress);
                    }
                    // Each retry kind is appended to the log only when it occurred for this chunk.
                    logDebugMsg(string.Format("written {0}/{1} bytes ({2}%) to ECU mem addr 0x{3:x8}", blockoffset, out_setup.Length, newprogress, jobarguments.addrSetup) + ((writeretries > 0) ? string.Format(" ({0} write retries)", writeretries) : "") + ((readbackretries > 0) ? string.Format(" ({0} readback retries)", readbackretries) : "") + ((ackretries > 0) ? string.Format(" ({0} ack retries)", ackretries) : ""));
                }

                blockoffset = 0;
                chunksize = (out_cinfo.Length > writeblocksize) ? (writeblocksize) : (out_cinfo.Length);
                while (blockoffset < out_cinfo.Length)
                {
                    (writeretries, readbackretries, ackretries) = m_ecbclient.writeECUMemoryAck(m_devicedatabase.getCANIDPcToEcu(), ref out_cinfo, blockoffset, jobarguments.addrChannelInfo, chunksize);
                    offset += chunksize;
                    blockoffset += chunksize;
                    chunksize = (out_cinfo.Length - blockoffset > writeblocksize) ? (writeblocksize) : (out_cinfo.Length - blockoffset);

                    int newprogress = (offset * 100) / totalbytes;
                    if (newprogress != progress)
                    {
                        progress = newprogress;
                        m_ecujob_writeconfig.ReportProgress(progress);
                    }
                    logDebugMsg(string.Format("written {0}/{1} bytes ({2}%) to ECU mem addr 0x{3:x8}", blockoffset, out_cinfo.Length, newprogress, jobarguments.addrChannelInfo) + ((writeretries > 0) ? string.Format(" ({0} write retries)", writeretries) : "") + ((readbackretries > 0) ? string.Format(" ({0} readback retries)", readbackretries) : "") + ((ackretries > 0) ? string.Format(" ({0} ack retries)", ackretries) : ""));
                }
                m_ecujob_writeconfig.ReportProgress(100);
                // Set only when both writes complete; a throwing write leaves it false, which
                // skips the clear step below.
                configwrote = true;
            }
            catch (ApplicationException ex)
            {
                logDebugMsg(ex.Message);
                errstr = ex.Message;
            }

            // Unlock runs whether or not the write succeeded; its error is kept only when no
            // earlier one was recorded.
            try
            {
                // allow comm server to send secondary requests again
                m_ecbclient.unlockCommServer();
                logDebugMsg("released comm server successfully");
            }
            catch (ApplicationException ex)
            {
                logDebugMsg(ex.Message);
                if (string.IsNullOrEmpty(errstr))
                    errstr = ex.Message;
            }

            try
            {
                // As with the unlock above, an error here is kept only when no earlier error was
                // recorded.
                m_ecbclient.SetCANTransmissionInterval(0);
                logDebugMsg("set CAN interval to 0 msec");
            }
            catch (ApplicationException ex)
            {
                logDebugMsg(ex.Message);
                if (string.IsNullOrEmpty(errstr))
                    errstr = ex.Message;
            }

            try
            {
                // clear EFI Logger data before starting the logger
                if (configwrote == true)
                {
                    // Writing 1 to the clear command address starts the clear; the same address is
                    // then polled until the ECU reports 2.
                    writeretries = m_ecbclient.writeBYTEToECU(m_devicedatabase.getCANIDPcToEcu(), jobarguments.addrClearLoggerCmd, 1);
                    logDebugMsg("request to clear Logger data" + ((writeretries > 0) ? string.Format(" ({0} write retries)", writeretries) : ""));

                    // For euro4 and unknown ECU types the method finishes right after the clear
                    // request, without waiting.
                    if (device_ecutype != ecutype_t.euro4 && device_ecutype != ecutype_t.unknown) // not necessary on euro4 & unknown ecu
                    {
                        // Reports 200, outside the 0..100 range used for the write progress, just
                        // before the clear wait starts.
                        m_ecujob_writeconfig.ReportProgress(200);
                        Stopwatch logdata_reset_timeout = new Stopwatch();
                        logdata_reset_timeout.Start();
                        int maxreadretries = 0;

                        logdata_reset_timeout.Start();
                        byte logger_reset_state = 0;

                        do
                        {
                            // The database timeout is compared with elapsed milliseconds; a
                            // timeout or a cancel request ends the loop with errstr set, and a
                            // cancel also sets e.Cancel.
                            if (logdata_reset_timeout.ElapsedMilliseconds > m_devicedatabase.getDataloggerClearTimeout())
                            {
                                logDebugMsg(string.Format("ERROR time out waiting on logger to prepare clearing data: {0:0.00} sec", logdata_reset_timeout.ElapsedMilliseconds / 1000f));
                                errstr = string.Format("{0}: {1:0.00} sec", strings.txtErrTimeOutLoggerClear, logdata_reset_timeout.ElapsedMilliseconds / 1000f);
                                break;
                            }
                            if (m_ecujob_writeconfig.CancellationPending)
                            {
                                errstr = strings.txtErrAbortLoggerClear;
                                e.Cancel = true;
                                break;
                            }

                            (logger_reset_state, readretries) = m_ecbclient.readBYTEFromECU(m_devicedatabase.getCANIDPcToEcu(), jobarguments.addrClearLoggerCmd);

                            if (maxreadretries < readretries)
                                maxreadretries = readretries;
                        }
                        while (logger_reset_state != 2);

                        // The state is 2 only when the loop ended normally, so this log line is
                        // skipped after a timeout or a cancel.
                        if (logger_reset_state == 2)
                            logDebugMsg(string.Format("logger prepared clearing logger data after {0:0.00} sec", ((float)logdata_reset_timeout.ElapsedMilliseconds / 1000.0)) + ((maxreadretries > 0) ? string.Format(" ({0} read retries)", maxreadretries) : ""));

                        logdata_reset_timeout.Stop();
                    }
                }
            }
            catch (ApplicationException ex)
            {
                logDebugMsg(ex.Message);

                // An exception here overwrites errstr outright, unlike the unlock and interval
                // blocks above.
                errstr = ex.Message;
            }

            // A null Result means success; otherwise it carries the error message, also after a
            // cancel.
            if (string.IsNullOrEmpty(errstr))
            {
                e.Result = null;
            }
            else
            {
                // error!
                e.Result = errstr;
            }
        }
    }
}
