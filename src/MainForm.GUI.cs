/*
 * Keeps the main window in step with the logger configuration and runs the first half of reading
 * that configuration from the ECU. UpdateGUIloggingSpeed checks the byte budget of each rate
 * against half the database channel maximum, estimates capture time and can refresh the speed
 * columns. UpdateGUIDatabaseChannels checks and greys every database row already in the
 * configuration. The read-configuration handler and the close handler both set m_bDataTransferECU
 * and wait for the connection and periodic workers before they go on. The read handler then
 * connects, sets the CAN filter, finds the config addresses, locks and flushes the interface, and
 * passes the addresses to the read-config worker.
 */
using System;
using System.Drawing;
using System.Runtime.Remoting.Channels;
using System.Threading;
using System.Windows.Forms;

using System.Resources;

namespace ECULogger
{
    public partial class CMainForm : Form
    {
        #region construction

        /// <summary>
        /// With disposing true it frees the designer components and m_tempfile, which must be
        /// non-null here; CMainForm_FormClosed closes the same temp file earlier.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                debugMsg("Disposing Main Form");
                if (components != null)
                {
                    components.Dispose();
                }
                
                m_tempfile.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion
        #region helper functions

        /// <summary>
        /// Can be called with no database maximum: database_maxchannels of 0 or less shows "-" as
        /// every limit and resets all colours. With a maximum of 64 the total label reads "n/64"
        /// and each rate label "bytes/32 B". Pass updateTables true only when the selected and
        /// offset-correctable list views hold one row per configuration channel, in the same order.
        /// </summary>
        private void UpdateGUIloggingSpeed(bool updateTables = false)
        {
            // maximum bytes per logging speed
            string maxbytes = database_maxchannels > 0 ? string.Format("{0}", database_maxchannels / 2) : "-";

            // Shows configured count over database maximum plus the channel suffix, e.g. 10
            // channels of 64 gives "10/64" followed by strings.txtCh.
            txtTotalChannelCnt.Text = string.Format("{0}/{1} {2}",
                m_configfile.GetNrOfChannels(),
                database_maxchannels > 0 ? string.Format("{0}", database_maxchannels) : "-",
                strings.txtCh);
            // Each rate label shows the bytes the configuration uses at that rate over the
            // per-rate limit, e.g. "200Hz\n12/32 B".
            txt200HzChCnt.Text = "200Hz\n" + string.Format("{0}/{1} B", m_configfile.Get200HzSize(), maxbytes);
            txt100HzChCnt.Text = "100Hz\n" + string.Format("{0}/{1} B", m_configfile.Get100HzSize(), maxbytes);
            txt50HzChCnt.Text = "50Hz\n" + string.Format("{0}/{1} B", m_configfile.Get50HzSize(), maxbytes);
            txt25HzChCnt.Text = "25Hz\n" + string.Format("{0}/{1} B", m_configfile.Get25HzSize(), maxbytes);
            txt12HzChCnt.Text = "12Hz\n" + string.Format("{0}/{1} B", m_configfile.Get12HzSize(), maxbytes);
            txt6HzChCnt.Text = "6Hz\n" + string.Format("{0}/{1} B", m_configfile.Get6HzSize(), maxbytes);
            txt3HzChCnt.Text = "3Hz\n" + string.Format("{0}/{1} B", m_configfile.Get3HzSize(), maxbytes);
            // The slowest rate is read with Get1HzSize but labelled 1.5 Hz, the same value the
            // speed columns below show for intervals from 640 up.
            txt1HzChCnt.Text = "1.5Hz\n" + string.Format("{0}/{1} B", m_configfile.Get1HzSize(), maxbytes);
            
            // Colours are only judged against a known maximum; the total turns orange-red when
            // channels exceed it.
            if (database_maxchannels > 0)
            {
                if (m_configfile.GetNrOfChannels() > database_maxchannels)
                {
                    txtTotalChannelCnt.ForeColor = Color.OrangeRed;
                }
                else
                {
                    txtTotalChannelCnt.ForeColor = Control.DefaultForeColor;
                }

                // Each rate has its own limit of half the channel maximum in bytes; with a maximum
                // of 64, 32 bytes stays normal and 33 turns orange-red.
                if (m_configfile.Get200HzSize() > (database_maxchannels / 2))
                {
                    txt200HzChCnt.ForeColor = Color.OrangeRed;
                }
                else
                {
                    txt200HzChCnt.ForeColor = Control.DefaultForeColor;
                }
                if (m_configfile.Get100HzSize() > (database_maxchannels / 2))
                {
                    txt100HzChCnt.ForeColor = Color.OrangeRed;
                }
                else
                {
                    txt100HzChCnt.ForeColor = Control.DefaultForeColor;
                }
                if (m_configfile.Get50HzSize() > (database_maxchannels / 2))
                {
                    txt50HzChCnt.ForeColor = Color.OrangeRed;
                }
                else
                {
                    txt50HzChCnt.ForeColor = Control.DefaultForeColor;
                }
                if (m_configfile.Get25HzSize() > (database_maxchannels / 2))
                {
                    txt25HzChCnt.ForeColor = Color.OrangeRed;
                }
                else
                {
                    txt25HzChCnt.ForeColor = Control.DefaultForeColor;
                }
                if (m_configfile.Get12HzSize() > (database_maxchannels / 2))
                {
                    txt12HzChCnt.ForeColor = Color.OrangeRed;
                }
                else
                {
                    txt12HzChCnt.ForeColor = Control.DefaultForeColor;
                }
                if (m_configfile.Get6HzSize() > (database_maxchannels / 2))
                {
                    txt6HzChCnt.ForeColor = Color.OrangeRed;
                }
                else
                {
                    txt6HzChCnt.ForeColor = Control.DefaultForeColor;
                }
                if (m_configfile.Get3HzSize() > (database_maxchannels / 2))
                {
                    txt3HzChCnt.ForeColor = Color.OrangeRed;
                }
                else
                {
                    txt3HzChCnt.ForeColor = Control.DefaultForeColor;
                }
                if (m_configfile.Get1HzSize() > (database_maxchannels / 2))
                {
                    txt1HzChCnt.ForeColor = Color.OrangeRed;
                }
                else
                {
                    txt1HzChCnt.ForeColor = Control.DefaultForeColor;
                }
            }
            else
            {
                // Resetting every label here clears warning colours left from an earlier database
                // that had a maximum.
                txtTotalChannelCnt.ForeColor = Control.DefaultForeColor;
                txt200HzChCnt.ForeColor = Control.DefaultForeColor;
                txt100HzChCnt.ForeColor = Control.DefaultForeColor;
                txt50HzChCnt.ForeColor = Control.DefaultForeColor;
                txt25HzChCnt.ForeColor = Control.DefaultForeColor;
                txt12HzChCnt.ForeColor = Control.DefaultForeColor;
                txt6HzChCnt.ForeColor = Control.DefaultForeColor;
                txt3HzChCnt.ForeColor = Control.DefaultForeColor;
                txt1HzChCnt.ForeColor = Control.DefaultForeColor;
            }

            // update estimated time capture
            if (m_devicedatabase != null)
            {
                // Memory size is cast to uint, so the estimate below works in 32-bit whole bytes.
                uint maxloggersize = (uint)m_devicedatabase.getDataloggerMemorySize();

                (uint maxframesize, uint maxframetime) = m_configfile.GetLogFrameSize();
                // A frame time of 0 gives no estimate and shows the placeholder instead.
                if (maxframetime > 0)
                {
                    // Whole frames that fit in memory, times maxframetime, divided by 1000. The
                    // first division is in uint and truncates, and the product is taken in ulong
                    // so it cannot wrap at 32 bits. Example: 1,000,000 B / 100 B = 10,000 frames,
                    // times 5 = 50,000, / 1000 = 50 s.
                    uint seconds = (uint)((ulong)(maxloggersize / maxframesize) * maxframetime / 1000);

                    // Splits the total into days, hours, minutes and seconds by subtraction.
                    // Example: 90061 s gives 1 day, 3661 s left, 1 hour, 61 s left, 1 minute and 1
                    // second.
                    uint days = seconds / 86400;
                    uint hours = (seconds - (days * 60 * 60 * 24)) / 3600;
                    uint min = (seconds - (days * 60 * 60 * 24) - hours * 60 * 60) / 60;
                    uint sec = seconds - (days * 60 * 60 * 24) - hours * 60 * 60 - min * 60;

                    // The day part appears only when non-zero, so 90061 s shows "1d 01:01:01" and
                    // 50 s shows "00:00:50".
                    txtMaxTimeCapture.Text = (days > 0 ? string.Format("{0}d ", days) : "") + string.Format("{0:00}:{1:00}:{2:00}", hours, min, sec);
                }
                else
                {
                    // Same placeholder as when no device database is loaded.
                    txtMaxTimeCapture.Text = "--:--:--";
                }
            }
            else
            {
                txtMaxTimeCapture.Text = "--:--:--";
            }

            // if true then the entire table below gets updated. This is required after configuration
            // read from ECU or reading a configuration file from disk. 
            if (updateTables) 
            {

                #region Update Speed column for selected channels tables
                // Row i of lstViewSelectedChannels is written from selected channel i, so the view
                // must hold at least as many rows, in configuration order; sub-item 3 is the speed
                // column.
                for (int i = 0; i < m_configfile.GetNrOfSelectedChannels(); i++)
                {
					CConfigurationFile.channelinfo_t channel = m_configfile.GetSelectedChannel(i);
					UInt32 interval = channel.selectedSpeed;
					float speed;

					// Each band is twice as wide as the one before (10, 20, 40 … 640) and halves
					// the rate. Example: interval 25 falls in 20..39 and gives 50 Hz. Every interval
					// from 640 up gives 1.5 Hz.
					if (interval < 10)
                    {
                        speed = 200;
                    }
                    else if (interval < 20)
                    {
                        speed = 100;
                    }
                    else if (interval < 40)
                    {
                        speed = 50;
                    }
                    else if (interval < 80)
                    {
                        speed = 25;
                    }
					else if (interval < 160)
					{
						speed = 12;
					}
					else if (interval < 320)
					{
						speed = 6;
					}
					else if (interval < 640)
                    {
                        speed = 3;
                    }
                    else
                    {
                        speed = 1.5f;
                    }
                    // The float is formatted with the current culture, so 1.5 may show with a
                    // comma as decimal separator.
                    lstViewSelectedChannels.Items[i].SubItems[3].Text = string.Format("{0} Hz", speed);
                }

                // Same interval-to-rate bands as the loop above, written to sub-item 4 of the
                // offset-correction list, whose rows must also match GetOffsetCorrectableChannel
                // order.
                for (int i = 0; i < m_configfile.GetNrOfOffsetCorrChannels(); i++)
                {
					CConfigurationFile.channelinfo_t channel = m_configfile.GetOffsetCorrectableChannel(i);
					UInt32 interval = channel.selectedSpeed;
					float speed;

					if (interval < 10)
                    {
                        speed = 200;
                    }
                    else if (interval < 20)
                    {
                        speed = 100;
                    }
                    else if (interval < 40)
                    {
                        speed = 50;
                    }
                    else if (interval < 80)
                    {
                        speed = 25;
                    }
					else if (interval < 160)
					{
						speed = 12;
					}
					else  if (interval < 320)
					{
						speed = 6;
					}
					else  if (interval < 640)
                    {
                        speed = 3;
                    }
                    else
                    {
                        speed = 1.5f;
                    }
                    lstViewOffsetCorrChannels.Items[i].SubItems[4].Text = string.Format("{0} Hz", speed);
                }
                #endregion

            }
        }


        /// <summary>
        /// Runs only when databaseCache is set, and also needs m_devicedatabase. For each row of
        /// lstViewChannels it scans every configured channel; a row counts as present only if the
        /// name matches VarNameEN or VarNameIT and the addresses match too. Found rows are checked
        /// and greyed, others are unchecked and restored, so the list follows channels both added
        /// and removed.
        /// </summary>
        private void UpdateGUIDatabaseChannels()
        {
            // update the selected database channel list
            if (databaseCache != null)
            {
                // BeginUpdate and EndUpdate keep the list from repainting once per changed row
                // during the loop.
                lstViewChannels.BeginUpdate();
                for (int i = 0; i < lstViewChannels.Items.Count; i++)
                {
                    CDeviceXML.Channel_t channel;

					ListViewItem item = lstViewChannels.Items[i];

                    // The row keeps its channel in Tag, so search and sorting keep rows and
                    // channels paired.
                    channel = (CDeviceXML.Channel_t)item.Tag;

					bool bFoundChannel = false;
                    // Stops at the first channel that matches on both name and address; a name
                    // match with another address keeps searching.
                    for (int j = 0; j < m_configfile.GetNrOfChannels(); j++)
                    {
						uint addr;
						CConfigurationFile.channelinfo_t channel_logger = m_configfile.GetChannel(j);
                        if (channel.VarNameEN.Equals(channel_logger.channelName) || channel.VarNameIT.Equals(channel_logger.channelName))
                        {
                            // Static-table databases are matched by the row's TabAdr, others by
                            // its Address.
                            if (m_devicedatabase.isStaticTableBased())
	                        {
								addr = channel.TabAdr;
							}
							else
							{
								addr = channel.Address;
							}
                            // find the datalogger intex
                            uint config_address;
                            if ((CConfigurationFile.logger_type_t)m_configfile.GetDeviceType() == CConfigurationFile.logger_type_t.BASIC_LOGGER)
                            {
								// the TabHeader is in fact the database index ...
								config_address = channel_logger.databaseIndex;
							}
                            else
                            {
                                config_address = channel_logger.channelAddress;
                            }

                            // The database-side address and the configuration-side value must be
                            // equal, e.g. TabAdr 12 against a basic-logger databaseIndex of 12.
                            if (addr == config_address)
                            {
								bFoundChannel = true;
                                break;
                            }
                        }
                    }
                    
                    if (bFoundChannel)
                    {
                        // highlight and grey out this item
                        item.BackColor = SystemColors.InactiveBorder;
                        item.ForeColor = SystemColors.GrayText;

                        // Setting Checked here can raise the list's check events, just as a click
                        // does.
                        item.Checked = true;

                        // make sure, that the item is not selected, because selecting this item would cause
                        // the selected item to update the checkbox of the selected item in the selected items list 
                        item.Selected = false;
                    }
                    else
                    {
                        // restore item to to allow selection
                        item.BackColor = SystemColors.Window;
                        item.ForeColor = SystemColors.WindowText;
                        // Unmatched rows also lose their check mark, so a channel removed from the
                        // configuration becomes selectable again.
                        item.Checked = false;
                    }
                }
				lstViewChannels.EndUpdate();
            }
        }
        #endregion
        #region EventHandlersForm

        /// <summary>
        /// Order matters: the flag is set first, both workers must finish, then any unsaved
        /// configuration with at least one channel is offered for saving, then the comm server link
        /// and the temp file are closed.
        /// </summary>
        private void CMainForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            debugMsg("Closed Main Form, clean up resources");

            // called when the form has been closed by the user. This is the second chance to safe the form at this point
            m_bDataTransferECU = true;

            // BackgroundWorker clears IsBusy in the completion callback it posts to this UI
            // thread, so without DoEvents this loop would never end; it has no time limit.
            while (m_ecujob_connection.IsBusy || m_ecujob_periodic.IsBusy)
            {
                Application.DoEvents();
                Thread.Yield();
            }

            if (m_configfile.IsModified() && m_configfile.GetNrOfChannels() > 0)
            {
                // Prompts only when the configuration is modified and holds at least one channel;
                // an empty modified configuration is dropped silently.
                PromptSaveConfig();
            }
            
            // finally disconnect from the ecb telnet server
            if (m_ecbclient != null)
            {
                // m_ecbclient may be null here, so disconnecting is skipped then.
                m_ecbclient.DisconnectFromCommServer();
            }
            
            m_tempfile.Close();
        }
        #endregion
        #region EventHandlersButtons

        /// <summary>
        /// Each step runs only while errorMsg is empty, so the first failure skips the rest and
        /// leads to the error branch at the end. Only ApplicationException is caught and turned
        /// into the error message; other exceptions leave the handler. On success the addresses go
        /// to m_ecujob_readconfig, and m_bDataTransferECU stays true; on failure the flag is
        /// cleared and m_ecustate becomes REFRESH_NEEDED.
        /// </summary>
        private void ClickedBtnReadECUConfig(object sender, EventArgs e)
        {
            // Without a maximum from the database, DefaultMaxChannels is used as the channel count.
            int maxchannel = database_maxchannels > 0 ? database_maxchannels : DefaultMaxChannels;
            uint addr_header = 0;
            uint addr_ch_info_size = 0;
            // Default channel info size is 55 bytes per channel, e.g. 64 channels gives 3520. It
            // is kept when the database has no size entry; the short cast wraps once the product
            // passes 32767, from 596 channels up.
            short sizeof_ch_info = (short)(55 * maxchannel);
            string errorMsg = string.Empty;

            // The save prompt comes before any ECU traffic, so the configuration about to be
            // replaced can still be kept.
            if (m_configfile.IsModified() && m_configfile.GetNrOfChannels() > 0)
            {
                PromptSaveConfig();
            }

            // Set before the wait below, the same order as in CMainForm_FormClosed.
            m_bDataTransferECU = true;
            logDebugMsg("Start Read Logger configuration from ECU");
            txtStatusMsg.Text = strings.txtStatusReadingConfig;
            txtStatusMsg.BackColor = Color.Orange;
            UpdateGUIElements();

            // with a new connection attempt we now cancel all pending queries
            while (m_ecujob_connection.IsBusy || m_ecujob_periodic.IsBusy)
            {
                Application.DoEvents();
                Thread.Yield();
            }

            //  lets start reading the required addresses via CAN
            //  lets start with request for A2L table
            try
            {
                // ... and try to re-establish the communication server!
                if (!m_ecbclient.ConnectToCommServer())
                {
                    logDebugMsg("ERROR not able to connect to comm server");
                    errorMsg = strings.txtErrEFICommServer;
                }

                // The interface check only runs once the comm server connected, so the first of
                // the two errors wins.
                if (string.IsNullOrEmpty(errorMsg) && !m_ecbclient.IsInterfaceConnected())
                {
                    logDebugMsg("no EFI interface found! Please connect an EFI interface.");
                    errorMsg = strings.txtErrEFIInterface;
                }

                // set Extended CAN bit if required in xml
                if (string.IsNullOrEmpty(errorMsg))
                {
                    if (m_devicedatabase.isCANIDExtended())
                    {
                        // The full 29-bit mask 0x1FFFFFFF for extended IDs, or 11-bit 0x7FF for
                        // standard ones, filters on exactly the ECU-to-PC ID.
                        m_ecbclient.SetExtCANSettings(m_devicedatabase.getCANIDEcuToPc(),
                            0x1FFFFFFF, m_devicedatabase.getDeviceBitRate());
                        logDebugMsg(string.Format("succesfully set ext CAN settings: CANID<0x{0:x8}>, MASK<0x1FFFFFFF>, bitrate<{1}bit/sec>",
                            m_devicedatabase.getCANIDEcuToPc(),
                            m_devicedatabase.getDeviceBitRate()));
                    }
                    else
                    {
                        m_ecbclient.SetStdCANSettings(m_devicedatabase.getCANIDEcuToPc(),
                            0x7FF, m_devicedatabase.getDeviceBitRate());
                        logDebugMsg(string.Format("succesfully set std CAN settings: CANID<0x{0:x3}>, MASK<0x7FF>, bitrate<{1}bit/sec>",
                            m_devicedatabase.getCANIDEcuToPc(),
                            m_devicedatabase.getDeviceBitRate()));
                    }
                }

                // disable CAN broadcast setting, as we explicitly want to ask for the addresses
                if (string.IsNullOrEmpty(errorMsg))
                {
                    m_ecbclient.SetCANTransmissionInterval(0);
                    logDebugMsg("set CAN interval to 0 msec");
                }

                // get setup table address if necessary and read the logger config setup
                // the new logger (ECU_2003, IAW_2004) will be fetched via autogenlist address tables
                if (string.IsNullOrEmpty(errorMsg))
                {
                    // Static-table devices first return a table start address, then the header,
                    // setup, channel-info and optional size entries are each looked up by table
                    // index. The last argument is true when the device is not little-endian or its
                    // table addresses are forced big-endian.
                    if (m_devicedatabase.isStaticTableBased())
                    {
                        // get table address
                        (uint tableaddress, int retries) = m_ecbclient.GetStaticTableAddress(m_devicedatabase.getCANIDPcToEcu());
                        addr_header = tableaddress;
                        logDebugMsg(string.Format("ECU read static table start address: 0x{0:x8}", addr_header) +
                            (retries > 0 ? string.Format(" ({0} read retries)", retries) : ""));

                        // get table entry for the header, determining the header address in the ram
                        uint tableindex = m_devicedatabase.getDataloggerAddrHeaderBegin();
                        uint address;
                        byte len;
                        (address, len, retries) = m_ecbclient.GetStaticTableChannelInfo(
    m_devicedatabase.getCANIDPcToEcu(),
                            tableaddress,
                            tableindex,
                            (!m_devicedatabase.isMicrochipLittleEndian())
                            || (m_devicedatabase.isStaticTableAddrForcedBigEndian()));
                        addr_header = address;
                        logDebugMsg(string.Format("ECU static table read - start logger config header: 0x{0:x8} (table index: {1}) {2} bytes",
                            addr_header, tableindex, len) +
                            (retries > 0 ? string.Format(" ({0} read retries)", retries) : ""));

                        // get table entry for the setup, determining the setup address in the ram
                        tableindex = m_devicedatabase.getDataloggerAddrSetupBegin();
                        (address, len, retries) = m_ecbclient.GetStaticTableChannelInfo(
                            m_devicedatabase.getCANIDPcToEcu(),
                            tableaddress,
                            tableindex,
	    					(!m_devicedatabase.isMicrochipLittleEndian())
		    				|| (m_devicedatabase.isStaticTableAddrForcedBigEndian()));
                        // configsetup_address and channelinfo_address are fields, so they hold the
                        // last resolved addresses after this handler returns.
                        configsetup_address = address;
                        logDebugMsg(string.Format("ECU static table read - start logger config setup: 0x{0:x8} (table index: {1}) {2} bytes",
                            configsetup_address, tableindex, len) +
                            (retries > 0 ? string.Format(" ({0} read retries)", retries) : ""));

                        // get table entry for the channel info, determining the channel info in the ram
                        tableindex = m_devicedatabase.getDataloggerAddrChannelInfoBegin();
                        (address, len, retries) = m_ecbclient.GetStaticTableChannelInfo(
                            m_devicedatabase.getCANIDPcToEcu(),
                            tableaddress,
                            tableindex,
                            (!m_devicedatabase.isMicrochipLittleEndian())
	    					|| (m_devicedatabase.isStaticTableAddrForcedBigEndian()));
                        channelinfo_address = address;
                        logDebugMsg(string.Format("ECU static table read - start logger config channel info: 0x{0:x8} (table index: {1}) {2} bytes",
                            channelinfo_address, tableindex, len) +
                            (retries > 0 ? string.Format(" ({0} read retries)", retries) : ""));

                        // A null size index keeps the 55-per-channel default computed at the top.
                        uint? sizetableindex = m_devicedatabase.getDataloggerAddrChannelInfoSize();

                        if (sizetableindex != null)
                        {
                            tableindex = (uint)sizetableindex;
                            // get table entry for the channel info, determining the channel info size
                            (address, len, retries) = m_ecbclient.GetStaticTableChannelInfo(
                                m_devicedatabase.getCANIDPcToEcu(),
                                tableaddress,
                                tableindex,
                                (!m_devicedatabase.isMicrochipLittleEndian())
			    				|| (m_devicedatabase.isStaticTableAddrForcedBigEndian()));
                            addr_ch_info_size = address;

                            logDebugMsg(string.Format("ECU static table read - start logger config channel info size: 0x{0:x8} (table index: {1}) {2} bytes",
                                addr_ch_info_size, tableindex, len) +
                                (retries > 0 ? string.Format(" ({0} read retries)", retries) : ""));

                            // read address pointed to by the above
                            (sizeof_ch_info, retries) = m_ecbclient.readSHORTFromECU(
                                m_devicedatabase.getCANIDPcToEcu(),
                                addr_ch_info_size,
                                (!m_devicedatabase.isMicrochipLittleEndian()));
                            logDebugMsg(string.Format("ECU read short - logger config channel info size: {0}", sizeof_ch_info) +
                                (retries > 0 ? string.Format(" ({0} read retries)", retries) : ""));

                            // A negative size, e.g. -1 read as 0xFFFF, is clamped to 0.
                            if (sizeof_ch_info < 0)
                            {
                                sizeof_ch_info = 0;
                            }
                        }
                        else
                        {
                            logDebugMsg(string.Format("no channel info size in database, taking default size: {0} bytes", sizeof_ch_info));
                        }

                    }
                    else
                    {
                        // Non-table devices give the header, setup and channel-info RAM addresses
                        // directly in the database.
                        addr_header = m_devicedatabase.getDataloggerAddrHeaderBegin();
                        configsetup_address = m_devicedatabase.getDataloggerAddrSetupBegin();
                        channelinfo_address = m_devicedatabase.getDataloggerAddrChannelInfoBegin();

                        // in the link only a maxchannle is given, read this directly from ram
                        uint? sizeaddr = m_devicedatabase.getDataloggerAddrChannelInfoSize();
                        // Without a size address the default 55 bytes per channel stays in
                        // sizeof_ch_info.
                        if (sizeaddr != null)
                        {
                            addr_ch_info_size = (uint)sizeaddr;
                            int retry;
                            (sizeof_ch_info, retry) = m_ecbclient.readSHORTFromECU(
                                m_devicedatabase.getCANIDPcToEcu(),
                                addr_ch_info_size,
                                (!m_devicedatabase.isMicrochipLittleEndian()));

                            logDebugMsg(string.Format("ECU read short - logger config channel info size: {0}", sizeof_ch_info) +
                                (retry > 0 ? string.Format(" ({0} read retries)", retry) : ""));
                        }
                    }
                }

                // lock the communication buffers
                if (string.IsNullOrEmpty(errorMsg))
                {
                    // The lock is taken after all address reads and before the buffers are
                    // flushed, so the read-config worker starts on a locked link with empty
                    // buffers.
                    m_ecbclient.lockCommServer();
                    logDebugMsg("locked comm server successfully");
                }

                // flush the communication buffers
                if (string.IsNullOrEmpty(errorMsg))
                {
                    m_ecbclient.ClearInterfaceBuffers();
                    logDebugMsg("flush EFI Interface communication buffers");
                }
            }
            catch (ApplicationException ex)
            {
                logDebugMsg(ex.Message);
                errorMsg = ex.Message;
            }

            if (string.IsNullOrEmpty(errorMsg))
            {
                // The worker gets the addresses and sizes in one argument object; sizeChannelInfo
                // is either the read value or the 55-per-channel default.
                CMainForm.argEcuJobReadConfig arg = new argEcuJobReadConfig();
                arg.addrHeader = addr_header;
                arg.addrSetup = configsetup_address;
                arg.maxChannels = maxchannel;
                arg.addrChannelInfo = channelinfo_address;
                arg.sizeChannelInfo = sizeof_ch_info;
                m_ecujob_readconfig.RunWorkerAsync(arg);
            }
            else
            {
                // Error path: red status, modal box with the first error, state marked for refresh
                // and the transfer flag cleared.
                txtStatusMsg.Text = strings.txtStatusReadConfigErr;
                txtStatusMsg.BackColor = Color.IndianRed;
                MessageBox.Show(this, errorMsg, strings.txtError, MessageBoxButtons.OK, MessageBoxIcon.Stop);
                m_ecustate = ecustate_t.REFRESH_NEEDED;
                m_bDataTransferECU = false;
            }
        }
        #endregion
    }
}
