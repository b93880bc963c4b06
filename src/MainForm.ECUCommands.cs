/*
 * Event handlers on the main form drive the ECU data logger through m_ecbclient, the comm server
 * client. Writing the configuration first saves the channels to the config file and waits for the
 * connection and periodic jobs to finish. It then runs a chain of checks and setup steps, each
 * skipped once `error` is set, that resolve the logger addresses, stop the logger and prepare the
 * link before handing the addresses to the m_ecujob_writeconfig worker. The read buttons call
 * ReadLoggerData with a reverse flag, and the pitlane button arms or cancels a mode in which the
 * connection job starts a download once statictable_address is known, with UInt32.MaxValue meaning
 * not yet found.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Services;
using System.Threading;
using System.Windows.Forms;

namespace ECULogger
{
    public partial class CMainForm : System.Windows.Forms.Form
    {
		#region eventhandlers
		/// <summary>
		/// Resolves every address the write job needs, stops the logger and starts
		/// m_ecujob_writeconfig with them; on any failure it shows the message box and requests a
		/// refresh instead of starting the job.
		/// </summary>
		private void ClickedBtnWriteECUConfig(System.Object sender, System.EventArgs e)
		{
            // The slot count comes from the database when it is positive; zero or a negative value
            // falls back to DefaultMaxChannels. This count also becomes maxChannels for the write
            // job.
            int maxchannels = database_maxchannels > 0 ? database_maxchannels : DefaultMaxChannels;
			// Created and started only in the stop-logger step below, so it is unset when an
			// earlier step fails.
			System.Diagnostics.Stopwatch time_out;

			//save the logger configuration in the ECU
			uint addr_static_table = 0;
			uint addr_config_header = 0;
            uint addr_channel_info_size = 0;
            // Default channel info size of 55 bytes per slot, for example 10 slots give 550; it is
            // replaced when the database names a place to read the real size from the ECU.
            short sizeof_channel_info = (short)(55 * maxchannels);
			String error = String.Empty;

            // Set before any ECU traffic; on the error path at the end it is cleared again, while
            // on success it stays set when the write job starts.
            m_bDataTransferECU = true;

            logDebugMsg("Start Write Logger configuration from ECU");
			txtStatusMsg.Text = ECULogger.strings.txtStatusWritingConfig;
			txtStatusMsg.BackColor = Color.Orange;
			UpdateGUIElements();

			//safe the current logging configuration into the ECULogger config file to prevent
			//inconsistency between file and ECU config (this is relevant if inconsistency occurs
			//between length of the tables)
			SaveECUConfigChannels();

			//wait until all backgroundtasks problems are completed
			while ((m_ecujob_connection.IsBusy) || (m_ecujob_periodic.IsBusy))
			{
				// BackgroundWorker completion is marshalled to the UI thread, so pumping messages
				// here is what lets the busy jobs finish; without it this loop could wait forever,
				// and other UI events may run meanwhile.
				Application.DoEvents();
				Thread.Yield();
			}
					
			// From here each step runs only while `error` is still empty; an ApplicationException
			// from any step ends the chain and is reported through the same error path, other
			// exception types are not caught here.
			try {
				//connect to commserver
				if (m_ecbclient.ConnectToCommServer() == false)
				{
                    logDebugMsg("ERROR not able to connect to comm server");
					// Setting `error` here makes every later step skip, so the interface check
					// below never runs without a comm server.
					error = ECULogger.strings.txtErrEFICommServer;

				}

				//check if comm interface is connected to vehicle
				if (String.IsNullOrEmpty(error) && (m_ecbclient.IsInterfaceConnected() == false))
				{
                    logDebugMsg("no EFI interface found! Please connect an EFI interface.");
                    error = ECULogger.strings.txtErrEFIInterface;
                }

                //check if communication partner has permissions to write config (necessary for security access)
                if (String.IsNullOrEmpty(error))
                {
                    // The permission value is compared by equality, so only these two exact values
                    // allow the write; any other value, including a combination of flags, is
                    // refused.
                    CEcbClient.LoggerAuthorisations_t permissions = m_ecbclient.getInterfaceLoggerPermissions();

                    if (permissions != CEcbClient.LoggerAuthorisations_t.ALL_PERMISSIONS &&
                        permissions != CEcbClient.LoggerAuthorisations_t.CHANGECONFIG_PERMISSION)
                    {
                        logDebugMsg(String.Format("EFI Interface does not have correct permissions to change the config: {0}", permissions));
                        error = ECULogger.strings.txtErrEFIInterPermissMod + "\n" + ECULogger.strings.txtErrContactSupplier;
                    }
                }

				//configure comm layer
                if (String.IsNullOrEmpty(error))
                {
                    // The receive filter is set on the ECU-to-PC ID with a full mask, so only that
                    // exact ID is accepted: 29 bits for extended IDs, 11 bits for standard IDs.
                    if (m_devicedatabase.isCANIDExtended())
                    {
                        m_ecbclient.SetExtCANSettings(m_devicedatabase.getCANIDEcuToPc(), 0x1FFFFFFF, m_devicedatabase.getDeviceBitRate());
                        logDebugMsg(string.Format("succesfully set ext CAN settings: CANID<0x{0:x8}>, MASK<0x1FFFFFFF>, bitrate<{1}bit/sec>",
                            m_devicedatabase.getCANIDEcuToPc(),
                            m_devicedatabase.getDeviceBitRate()));
                    }
                    else
                    {
                        m_ecbclient.SetStdCANSettings(m_devicedatabase.getCANIDEcuToPc(), 0x7FF, m_devicedatabase.getDeviceBitRate());
                        logDebugMsg(string.Format("succesfully set std CAN settings: CANID<0x{0:x3}>, MASK<0x7FF>, bitrate<{1}bit/sec>",
                            m_devicedatabase.getCANIDEcuToPc(),
                            m_devicedatabase.getDeviceBitRate()));
                    }
                }

                //read addresses from ECU if static table is used
                if (String.IsNullOrEmpty(error))
                {
                    // In static table mode the database getters return table indices rather than
                    // addresses; each index is resolved through the table whose base address is
                    // read from the ECU first.
                    if (m_devicedatabase.isStaticTableBased())
                    {
                        // Every lookup below passes the same byte-order flag: big-endian when the
                        // controller is not little-endian or when the database forces big-endian
                        // table addresses.
                        uint table_index;
                        byte entry_size;
                        int num_rd_retries;

                        (addr_static_table, num_rd_retries) = m_ecbclient.GetStaticTableAddress(m_devicedatabase.getCANIDPcToEcu());

                        logDebugMsg(string.Format("ECU read static table start address: 0x{0:x8}", addr_static_table) + (num_rd_retries > 0 ? string.Format(" ({0} read retries)", num_rd_retries) : ""));

                        //get start address for logger header table
                        table_index = m_devicedatabase.getDataloggerAddrHeaderBegin();
                        (addr_config_header, entry_size, num_rd_retries) = m_ecbclient.GetStaticTableChannelInfo(m_devicedatabase.getCANIDPcToEcu(), addr_static_table, table_index, (m_devicedatabase.isMicrochipLittleEndian() == false || m_devicedatabase.isStaticTableAddrForcedBigEndian() == true));
                        logDebugMsg(string.Format("ECU static table read - start logger config header: 0x{0:x8} (table index: {1}) {2} bytes", addr_config_header, table_index, entry_size) + (num_rd_retries > 0 ? string.Format(" ({0} read retries)", num_rd_retries) : ""));

                        //get address for logger config setup table
						table_index = m_devicedatabase.getDataloggerAddrSetupBegin();
						(configsetup_address, entry_size, num_rd_retries) = m_ecbclient.GetStaticTableChannelInfo(m_devicedatabase.getCANIDPcToEcu(), addr_static_table, table_index, (m_devicedatabase.isMicrochipLittleEndian() == false || m_devicedatabase.isStaticTableAddrForcedBigEndian() == true));
						logDebugMsg(string.Format("ECU static table read - start logger config setup: 0x{0:x8} (table index: {1}) {2} bytes", configsetup_address, table_index, entry_size) + (num_rd_retries > 0 ? string.Format(" ({0} read retries)", num_rd_retries) : ""));

                        //get address for logger config channel info table
                        table_index = m_devicedatabase.getDataloggerAddrChannelInfoBegin();
                        (channelinfo_address, entry_size, num_rd_retries) = m_ecbclient.GetStaticTableChannelInfo(m_devicedatabase.getCANIDPcToEcu(), addr_static_table, table_index, (m_devicedatabase.isMicrochipLittleEndian() == false || m_devicedatabase.isStaticTableAddrForcedBigEndian() == true));
                        logDebugMsg(string.Format("ECU static table read - start logger config channel info: 0x{0:x8} (table index: {1}) {2} bytes", channelinfo_address, table_index, entry_size) + (num_rd_retries > 0 ? string.Format(" ({0} read retries)", num_rd_retries) : ""));

                        //check for specific sizeof_channel_info, if not in database take default size assuming copy of ms2_datalog_header with added indexed adress per entry and 3Hz frequency
                        uint? table_index_infotablesize = m_devicedatabase.getDataloggerAddrChannelInfoSize();

                        // Only when the database names an entry for the channel info size is the
                        // real size read from the ECU: first the address of that value is
                        // resolved, then a short is read from it.
                        if (table_index_infotablesize.HasValue)
                        {
                            table_index = table_index_infotablesize.Value;
                            (addr_channel_info_size, entry_size, num_rd_retries) = m_ecbclient.GetStaticTableChannelInfo(m_devicedatabase.getCANIDPcToEcu(), addr_static_table, table_index, (m_devicedatabase.isMicrochipLittleEndian() == false || m_devicedatabase.isStaticTableAddrForcedBigEndian() == true));
                            logDebugMsg(string.Format("ECU static table read - start logger config channel info size: 0x{0:x8} (table index: {1}) {2} bytes", addr_channel_info_size, table_index, entry_size) + (num_rd_retries > 0 ? string.Format(" ({0} read retries)", num_rd_retries) : ""));

                            //get actual sizeof_channel_info
                            (sizeof_channel_info, num_rd_retries) = m_ecbclient.readSHORTFromECU(m_devicedatabase.getCANIDPcToEcu(), addr_channel_info_size, (m_devicedatabase.isMicrochipLittleEndian() == false));
                            logDebugMsg(string.Format("ECU read short - logger config channel info size: {0}", sizeof_channel_info) + (num_rd_retries > 0 ? string.Format(" ({0} read retries)", num_rd_retries) : ""));

                            // The value is read as a signed short, so for example a raw 0xFFFF
                            // comes back as -1 and is clamped to 0 here.
                            if (sizeof_channel_info < 0)
                                sizeof_channel_info = 0;
                        }
                        else
                        {
                            // In this case the size stays at the 55-bytes-per-slot default
                            // computed at the top.
                            logDebugMsg(string.Format("no channel info size in database, taking default size: {0} bytes", sizeof_channel_info));
                        }

                        //get address for logger stop command
                        table_index = m_devicedatabase.getDataloggerAddrLoggerStopCmd();
						(stoplogger_address, entry_size, num_rd_retries) = m_ecbclient.GetStaticTableChannelInfo(m_devicedatabase.getCANIDPcToEcu(), addr_static_table, table_index, (m_devicedatabase.isMicrochipLittleEndian() == false || m_devicedatabase.isStaticTableAddrForcedBigEndian() == true));
						logDebugMsg(string.Format("ECU static table read - stop logger cmd: 0x{0:x8} (table index: {1}) {2} bytes", stoplogger_address, table_index, entry_size) + (num_rd_retries > 0 ? string.Format(" ({0} read retries)", num_rd_retries) : ""));

                        //get address for logger runstate command
                        table_index = m_devicedatabase.getDataloggerAddrLoggerRunState();
                        (runstate_address, entry_size, num_rd_retries) = m_ecbclient.GetStaticTableChannelInfo(m_devicedatabase.getCANIDPcToEcu(), addr_static_table, table_index, (m_devicedatabase.isMicrochipLittleEndian() == false || m_devicedatabase.isStaticTableAddrForcedBigEndian() == true));
						logDebugMsg(string.Format("ECU static table read - run logger state: 0x{0:x8} (table index: {1}) {2} bytes", runstate_address, table_index, entry_size) + (num_rd_retries > 0 ? string.Format(" ({0} read retries)", num_rd_retries) : ""));

						//get address for logger clear data command
						table_index = m_devicedatabase.getDataloggerAddrLoggerClearCmd();
						(clearlogger_address, entry_size, num_rd_retries) = m_ecbclient.GetStaticTableChannelInfo(m_devicedatabase.getCANIDPcToEcu(), addr_static_table, table_index, (m_devicedatabase.isMicrochipLittleEndian() == false || m_devicedatabase.isStaticTableAddrForcedBigEndian() == true));
						logDebugMsg(string.Format("ECU static table read - clear logger data cmd: 0x{0:x8} (table index: {1}) {2} bytes", clearlogger_address, table_index, entry_size) + (num_rd_retries > 0 ? string.Format(" ({0} read retries)", num_rd_retries) : ""));
					}
                    else
                    {
                        // Without a static table the database values are used directly as ECU
                        // addresses, so no table reads are needed except the optional size read
                        // below.
                        addr_config_header = m_devicedatabase.getDataloggerAddrHeaderBegin();
						configsetup_address = m_devicedatabase.getDataloggerAddrSetupBegin();
                        channelinfo_address = m_devicedatabase.getDataloggerAddrChannelInfoBegin();

                        uint? sizeAddr = m_devicedatabase.getDataloggerAddrChannelInfoSize();
                        if (sizeAddr.HasValue)
                        {
                            // This read uses the controller byte order only, without the forced
                            // big-endian option used for table lookups.
                            int num_rd_retries;
                            (sizeof_channel_info, num_rd_retries) = m_ecbclient.readSHORTFromECU(m_devicedatabase.getCANIDPcToEcu(), sizeAddr.Value, (m_devicedatabase.isMicrochipLittleEndian() == false));
                            logDebugMsg(string.Format("ECU read short - logger config channel info size: {0}", sizeof_channel_info) + (num_rd_retries > 0 ? string.Format(" ({0} read retries)", num_rd_retries) : ""));
                        }

                        stoplogger_address = m_devicedatabase.getDataloggerAddrLoggerStopCmd();
                        runstate_address = m_devicedatabase.getDataloggerAddrLoggerRunState();
                        clearlogger_address = m_devicedatabase.getDataloggerAddrLoggerClearCmd();
                    }

                    // Per channel, the config file's `addr` is a table index; looking it up yields
                    // the real address and the data size stored in the ECU table.
                    if (String.IsNullOrEmpty(error) && m_devicedatabase.isStaticTableBased() == true)
                    {
                        uint channel_address;
                        byte data_size;
                        uint addr;
                        int num_rd_retries;
                        // Channels are walked in config file order, with one table read per
                        // channel, so the time taken grows with the channel count.
                        int numChannels = m_ecuconfigfile.GetChannelCount();
                        for (int ixchannel = 0; ixchannel < numChannels; ixchannel++)
                        {
                            CECUConfiguration.datainfo_t info_channel = m_ecuconfigfile.GetChannelInfo(ixchannel);
                            addr = info_channel.addr;
                            (channel_address, data_size, num_rd_retries) = m_ecbclient.GetStaticTableChannelInfo(m_devicedatabase.getCANIDPcToEcu(), addr_static_table, addr, (m_devicedatabase.isMicrochipLittleEndian() == false || m_devicedatabase.isStaticTableAddrForcedBigEndian() == true));

                            // Entries wider than 2 bytes are stored as 2 bytes, for example a
                            // 4-byte entry is logged as truncated and saved with size 2; smaller
                            // mismatches take the table's size.
                            if (data_size > 2)
                            {
                                logDebugMsg(string.Format("ECU static table read - channel {0} truncated, addr: 0x{1:x8} (table index: {2}) {3} bytes (truncated to 2 bytes)",
                                    info_channel.name, channel_address, addr, data_size) + (num_rd_retries > 0 ? string.Format(" ({0} read retries)", num_rd_retries) : ""));
                            }
                            else if (data_size != info_channel.size)
                            {
                                logDebugMsg(string.Format("ECU static table read - channel {0} corrected, addr: 0x{1:x8} (table index: {2}) {3} bytes (was {4} bytes)",
                                    info_channel.name, channel_address, addr, data_size, info_channel.size) + (num_rd_retries > 0 ? string.Format(" ({0} read retries)", num_rd_retries) : ""));
                            }
                            else
                            {
                                logDebugMsg(string.Format("ECU static table read - channel {0} ok, addr: 0x{1:x8} (table index: {2}) {3} bytes",
                                    info_channel.name, channel_address, addr, data_size) + (num_rd_retries > 0 ? string.Format(" ({0} read retries)", num_rd_retries) : ""));
                            }
                            // Only the size is changed; the address written back is the one
                            // already in the config file, and the resolved channel_address is only
                            // logged.
                            m_ecuconfigfile.SetDataInfoTableChannel(ixchannel, m_ecuconfigfile.GetChannelAddress(ixchannel), (data_size > 2) ? (byte)2 : data_size);
                        }
                    }
                }
				//stop the logger
				if (String.IsNullOrEmpty(error))
				{
					// Writing 1 to the stop command address requests the stop; the run state byte
					// is then polled until it reads 0.
					int num_wr_retries = m_ecbclient.writeBYTEToECU(m_devicedatabase.getCANIDPcToEcu(), stoplogger_address, 1);
                    logDebugMsg("request to stop Logger" + (num_wr_retries > 0 ? string.Format(" ({0} write retries)", num_wr_retries) : ""));

					//Wait until logger stopped
					time_out = new Stopwatch();
					// The timeout is checked before each read, so the first read always happens;
					// the loop ends on a zero run state or on timeout, whichever comes first.
					time_out.Start();
                    // Keeps the highest retry count seen on any single poll, not the sum, for the
                    // final log line.
                    int max_num_rd_retries = 0;
                    byte runstate;
                    do
					{
						// On timeout `error` is set and the loop is left, so the interval, lock
						// and buffer steps below are skipped.
						if (time_out.ElapsedMilliseconds > StopLoggerTimeOutMs)
						{
                            logDebugMsg(String.Format("ERROR time out waiting on logger to stop: {0:0.00} sec", (float)time_out.ElapsedMilliseconds / 1000));
							// Elapsed time is shown in seconds with two decimals, for example 2500
							// ms becomes "2.50 sec".
							error = String.Format("{0}: {1:0.00} sec", ECULogger.strings.txtErrTimeOutLoggerStop, (float)time_out.ElapsedMilliseconds / 1000);
							break;
						}

                        int num_rd_retries;
                        (runstate, num_rd_retries) = m_ecbclient.readBYTEFromECU(m_devicedatabase.getCANIDPcToEcu(), runstate_address);
                        if (max_num_rd_retries < num_rd_retries)
                            max_num_rd_retries = num_rd_retries;
                    } while (runstate != 0);

                    if (String.IsNullOrEmpty(error))
                        logDebugMsg(string.Format("logger stopped after {0:0.00} sec", (float)time_out.ElapsedMilliseconds / 1000) + (max_num_rd_retries > 0 ? string.Format(" ({0} read retries)", max_num_rd_retries) : ""));

                    time_out.Stop();
				}

				//configure firmware transmission interval
				if (String.IsNullOrEmpty(error)) 
				{
					// The interval is set only after the logger has stopped.
					m_ecbclient.SetCANTransmissionInterval(1);
					logDebugMsg("set CAN interval to 1 msec");
				}

				//Lock comm server to prevent retrieval of additional device definitions, which would result in overwritting the static table address with its own standard address
				if (String.IsNullOrEmpty(error)) 
				{
					m_ecbclient.lockCommServer();
					logDebugMsg("locked comm server successfully");
				}
                // clear buffer
                if (String.IsNullOrEmpty(error)) 
				{
					// Buffers are flushed as the last step, after the stop polling and settings
					// changes, just before the write job starts.
					m_ecbclient.ClearInterfaceBuffers();
					logDebugMsg("flush EFI Interface communication buffers");
				}
			} catch (ApplicationException eh) {
				//write error message
                logDebugMsg(eh.Message);
				// The exception message becomes the text shown in the message box below.
				error = eh.Message;
			}

			// The write job receives only the values packed into `arg`; the setup, channel info
			// and command addresses are also kept in form fields set above.
			if (String.IsNullOrEmpty(error)) {
				//start worker thread, which will update user interface
				//during the job, configuration written to ECU currently without option to verify it back, 
				//since data sizes are bigger than 7 bytes (are some zipping algorithm required)

				argEcuJobWriteConfig arg;
				arg.addrSetup = configsetup_address;
				arg.maxChannels = maxchannels;
				arg.addrChannelInfo = channelinfo_address;
                arg.sizeChannelInfo = sizeof_channel_info;
				arg.addrClearLoggerCmd = clearlogger_address;
				arg.addrStopLoggerCmd = stoplogger_address;
				// The worker runs asynchronously, so this handler returns at once while
				// m_bDataTransferECU is still set.
				m_ecujob_writeconfig.RunWorkerAsync(arg);

			} else {
				//show the error message
				txtStatusMsg.Text = ECULogger.strings.txtStatusWriteConfigErr;
				txtStatusMsg.BackColor = Color.IndianRed;
				MessageBox.Show(this, error, ECULogger.strings.txtError, MessageBoxButtons.OK, MessageBoxIcon.Error);
				// Marks the displayed ECU state as stale so it is refreshed after the failed
				// attempt.
				m_ecustate = ecustate_t.REFRESH_NEEDED;
				m_bDataTransferECU = false;
			}
		}

		private void ClickedBtnReadData(System.Object sender, System.EventArgs e)
		{
			// false selects the normal read direction; the reverse button passes true.
			ReadLoggerData(false);
		}

		private void ClickedBtnReadDataReverse(System.Object sender, System.EventArgs e)
		{
			ReadLoggerData(true);
		}

		private void ClickedBtnReadDataPitlane(System.Object sender, System.EventArgs e)
		{
			// The button has three behaviours: while pitlane mode is on it either handles an
			// active transfer or turns the mode off, and while it is off it either reads at once
			// or arms the mode.
			if (m_bPitlaneModeActive == true)
			{
				if (m_bDataTransferECU == true)
				{
					// While a transfer is active in pitlane mode, a click is logged as a cancel
					// and makes the same ReadLoggerData(false) call as a normal read.
					logDebugMsg("cancel data download in pitlane mode");					
					ReadLoggerData(false);
				}
				else
				{
					logDebugMsg("cancel pitlane mode");
					btnReadDataPitlane.Text = "";
					// Clearing the flag stops the connection job's completion handler from
					// starting a download.
					m_bPitlaneModeActive = false;
					// refresh display update
					m_ecustate = ecustate_t.REFRESH_NEEDED;
				}
			}
			else
			{
				// A known static table address means the connection job has already reached the
				// ECU, so the download starts at once; otherwise the mode is only armed and
				// ecuJobConnection_RunWorkerCompleted starts it later.
				if (statictable_address != UInt32.MaxValue)
				{
					logDebugMsg("start data download in pitlane mode");
					btnReadDataPitlane.Text = "Cancel";
					m_bPitlaneModeActive = true;
                    ReadLoggerData(false);

                }
				else
				{
					logDebugMsg("activate pitlane mode");
					btnReadDataPitlane.Text = "Cancel";
					m_bPitlaneModeActive = true;
					// refresh display update
					m_ecustate = ecustate_t.REFRESH_NEEDED;
				}
			}
		}

		/// <summary>
		/// Runs on the worker thread and only looks up the static table while the address is still
		/// unknown; if it is already known the result stays false, so the completion handler does
		/// not start a second download.
		/// </summary>
		private void ecuJobConnection_DoWork(System.Object sender, DoWorkEventArgs e) {
            e.Result = false;
            try
            {
                // get the address of the static table according to the database all knows where the static table is located in memory
                if (statictable_address == UInt32.MaxValue)
                {
                    int num_rd_retries;
                    (statictable_address, num_rd_retries) = m_ecbclient.GetStaticTableAddress(database_canaddr_transmit);
					// Three outcomes: a nonzero address other than MaxValue is kept and reported
					// as success; MaxValue means the ECU did not answer; zero is logged and reset
					// to MaxValue so the next run tries again.
					if ((statictable_address != UInt32.MaxValue) && (statictable_address != 0))
					{
						logDebugMsg(string.Format("ECU periodic read static table start address: 0x{0:x8}", statictable_address) + (num_rd_retries > 0 ? string.Format(" ({0} retries)", num_rd_retries) : ""));
						e.Result = true;
					}
					else if (statictable_address == UInt32.MaxValue)
					{
						logDebugMsg("no connection with ECU" + (num_rd_retries > 0 ? string.Format(" ({0} retries)", num_rd_retries) : ""));
						e.Result = false;
					}
					else
					{
						logDebugMsg(string.Format("ECU periodic read static table start address: 0x{0:x8}", statictable_address) + (num_rd_retries > 0 ? string.Format(" ({0} retries)", num_rd_retries) : ""));
						statictable_address = UInt32.MaxValue;
						e.Result = false;
					}

				}
			}
			catch (ApplicationException) {
				// A failed lookup counts as no connection; statictable_address keeps whatever
				// value it had before the call.
				e.Result = false;
			}
		}

		/// <summary>
		/// Runs on the UI thread after the connection job and starts a pitlane download only when
		/// pitlane mode is armed and this run found the address.
		/// </summary>
		private void ecuJobConnection_RunWorkerCompleted(System.Object sender, RunWorkerCompletedEventArgs e) {

			// DoWork sets a result on every path: true only when this run found the static table
			// address.
			if ((m_bPitlaneModeActive == true) && (bool)e.Result)
			{
				//start data download only after connection is established with ECU
				ReadLoggerData(false);
			}
		}
		#endregion

	}
}
