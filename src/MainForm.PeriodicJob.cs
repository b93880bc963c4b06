/*
 * Polls the ECU in the background through m_ecbclient and keeps the form's cached addresses and
 * logger state up to date. Each run of the DoWork handler advances one stage. It reads the
 * firmware name address and then the name itself to set the ECU type. Once that type matches the
 * database, it resolves channel and logger addresses through the static table and polls the
 * logger, where each address field holds UInt32.MaxValue until it is resolved, and a later run
 * reads from it. The run packs its flags into an int result, which the completion handler decodes
 * to refresh the logging speed display and the offset-correction list.
 */
using System;
using System.ComponentModel;
using System.IO.Ports;
using System.Text;
using System.Windows.Forms;

namespace ECULogger
{
    public partial class CMainForm : Form
    {
        /// <summary>
        /// Runs once per BackgroundWorker start and does only the work that the current cached
        /// state allows, so a full setup needs several runs. e.Argument must be a boxed bool. Any
        /// ApplicationException inside the try is caught, flagged as a communication problem, and
        /// clears statictable_address.
        /// </summary>
        private void ecuJobPeriodic_DoWork(object sender, DoWorkEventArgs e)
        {
            // Reused by every ECU call for its retry count, and only used in log text.
            int retries;
            bool communicationProblem = false;
            bool genericRetrievedData = false;
            // The caller's redraw request passes through unchanged unless a zero constant update
            // sets it to true below.
            bool redrawOffsetCorrChannels = (bool)e.Argument;
            // datastart and dataend stay 0 when their addresses are not resolved yet, which makes
            // the used memory figure -1 for that run.
            uint datastart = 0;
            uint dataend = 0;
            // Half the database channel count when there is one, for example 10 channels gives 5.
            // Otherwise DefaultMaxChannels / 2.
            uint maxbytes = (database_maxchannels > 0 ? ((uint)database_maxchannels / 2) : DefaultMaxChannels / 2);

            try
            {
                // Every ECU access below depends on the static table, so an unresolved table ends
                // the run as a communication problem.
                if (statictable_address == UInt32.MaxValue)
                {
                    throw new ApplicationException("no active connection with ECU");
                }

                // Type detection spans two runs: the first resolves the firmware name address, the
                // next reads and matches the name.
                if (device_ecutype == null)
                {
                    if (firmwarename_address == UInt32.MaxValue)
                    {
                        byte len;

                        //find the memory address of the firmware name via the static runtime table
                        UInt32? device_firmwarename_table_index = m_devicedatabase.getAddrFirmwareName();
                        // A null index means the database has no firmware name entry, and the type
                        // becomes unknown. Later runs then take the final else branch, which
                        // re-reads the static table address.
                        if (device_firmwarename_table_index == null)
                        {
                            device_ecutype = ecutype_t.unknown;
                        }
                        else
                        {
                            (firmwarename_address, len, retries) = m_ecbclient.GetStaticTableChannelInfo(database_canaddr_transmit, statictable_address, (uint)device_firmwarename_table_index, !m_devicedatabase.isMicrochipLittleEndian() || m_devicedatabase.isStaticTableAddrForcedBigEndian());
                            // The static table entry is read big-endian unless the device is
                            // Microchip little-endian and the table address is not forced
                            // big-endian; the same rule is used for every static table lookup in
                            // this method.
                            logDebugMsg(String.Format("ECU periodic static table read - firmware name: 0x{0:x8} (table index: {1}) {2} bytes", firmwarename_address, device_firmwarename_table_index, len) + (retries > 0 ? String.Format(" ({0} retries)", retries) : ""));
                        }
                    }
                    else
                    {
                        //detect ECU type from the firmware name in the ECU memory
                        String deviceName = "";
                        // A fixed 32-byte read. Trailing NUL padding is trimmed, so a shorter name
                        // stored with zero fill matches cleanly.
                        byte[] data = new byte[32];
                        retries = m_ecbclient.readECUMemory(database_canaddr_transmit, ref data, 0, firmwarename_address, data.Length);

                        try
                        {
                            // The exception is only raised if the encoding's decoder fallback is
                            // set to throw; otherwise invalid bytes decode to replacement
                            // characters and go to CheckEcutype.
                            deviceName = encoding.GetString(data).Trim('\0');
                            device_ecutype = m_devicedatabase.CheckEcutype(deviceName);
                        }
                        catch (DecoderFallbackException)
                        {
                            device_ecutype = ecutype_t.unknown;
                        }

                        logDebugMsg(String.Format("ECU type: {0} (using firmware name: \"{1}\")", device_ecutype, deviceName));
                    }
                }
                else if (device_ecutype != ecutype_t.unknown && device_ecutype == database_ecutype)
                {
                    //get all periodic information from the ECU

                    //GET CHANNEL VALUES FROM ECU
                    int nrChannels = m_configfile.GetNrOfChannels();
                    // Only channels whose address is still UInt32.MaxValue are looked up, by their
                    // databaseIndex, so each channel costs one static table read until
                    // UpdateChannelAddress stores an address.
                    for (int i = 0; i < nrChannels; i++)
                    {
                        CConfigurationFile.channelinfo_t channel = m_configfile.GetChannel(i);
                        if (channel.channelAddress == UInt32.MaxValue)
                        {
                            UInt32 channelAddress;
                            byte len;
                            (channelAddress, len, retries) = m_ecbclient.GetStaticTableChannelInfo(database_canaddr_transmit, statictable_address, channel.databaseIndex, !m_devicedatabase.isMicrochipLittleEndian() || m_devicedatabase.isStaticTableAddrForcedBigEndian());
                            logDebugMsg(String.Format("ECU periodic static table read - channel {0}, addr: 0x{1:x8} {2} bytes", channel.channelName, channelAddress, len) + (retries > 0 ? String.Format(" ({0} retries)", retries) : ""));
                            // Reported lengths of 2 or more are passed as 2, so a 4-byte entry is
                            // stored as a 2-byte channel. Lengths 0 and 1 pass unchanged, and
                            // maxbytes is passed as the limit.
                            if (len >= 2)
                            {
                                // A true return sets bit 16 of the result, which makes the
                                // completion handler call UpdateGUIloggingSpeed.
                                if (m_configfile.UpdateChannelAddress(i, channelAddress, 2, maxbytes))
                                {
                                    //notify main form that the configuration file (containing sizes etc.) has been updated
                                    genericRetrievedData = true;
                                }
                            }
                            else
                            {
                                if (m_configfile.UpdateChannelAddress(i, channelAddress, len, maxbytes))
                                {
                                    //notify main form that the configuration file (containing sizes etc.) has been updated
                                    genericRetrievedData = true;
                                }
                            }
                        }
                    }

                    //BASELINE AQUISITION
                    nrChannels = m_configfile.GetNrOfOffsetCorrChannels();
                    // Reads the current raw value of each offset-correctable channel that already
                    // has an address, as its zero constant.
                    for (int i = 0; i < nrChannels; i++)
                    {
                        CConfigurationFile.channelinfo_t channel = m_configfile.GetOffsetCorrectableChannel(i);
                        if (channel.channelAddress != UInt32.MaxValue)
                        {
                            float zeroconst;
                            // Size picks the read width and channelType picks the sign. A raw
                            // 0xFFFF from a signed 2-byte channel becomes -1, not 65535.
                            if (channel.channelSize >= 2)
                            {
                                if (channel.channelType == channeltype_t.decimalsigned)
                                {
                                    short signedValue;
                                    (signedValue, retries) = m_ecbclient.readSHORTFromECU(database_canaddr_transmit, channel.channelAddress, !m_devicedatabase.isMicrochipLittleEndian());
                                    // The zero constant is kept raw: the list and the export
                                    // apply the channel scaling to it.
                                    zeroconst = signedValue;
                                }
                                else
                                {
                                    UInt16 unsignedValue;
                                    (unsignedValue, retries) = m_ecbclient.readUSHORTFromECU(database_canaddr_transmit, channel.channelAddress, !m_devicedatabase.isMicrochipLittleEndian());
                                    zeroconst = unsignedValue;
                                }
                            }
                            else
                            {
                                if (channel.channelType == channeltype_t.decimalsigned)
                                {
                                    sbyte signedValue8;
                                    (signedValue8, retries) = m_ecbclient.readSBYTEFromECU(database_canaddr_transmit, channel.channelAddress);
                                    zeroconst = signedValue8;
                                }
                                else
                                {
                                    byte unsignedValue8;
                                    (unsignedValue8, retries) = m_ecbclient.readBYTEFromECU(database_canaddr_transmit, channel.channelAddress);
                                    zeroconst = unsignedValue8;
                                }
                            }
                            // A changed constant sets bit 8 of the result, so the completion
                            // handler recomputes the displayed zero references.
                            if (m_configfile.UpdateOffsetCorrChannelZeroConst(i, zeroconst))
                            {
                                //notify main form that the configuration file (containing sizes etc.) has been updated
                                redrawOffsetCorrChannels = true;
                            }
                        }
                    }

                    //CLEAR LOGGER BUFFER continuous feedback
                    const int iir_cnst = 4;
                    // Shared sample holder for the clear and run state polls below.
                    byte nextvalue;
                    byte nextpercentage;
                    // The clear command address is resolved on one run and polled on the later
                    // runs.
                    if (clearlogger_address == UInt32.MaxValue)
                    {
                        UInt32 table_index = m_devicedatabase.getDataloggerAddrLoggerClearCmd();
                        byte len;

                        (clearlogger_address, len, retries) = m_ecbclient.GetStaticTableChannelInfo(database_canaddr_transmit, statictable_address, table_index, !m_devicedatabase.isMicrochipLittleEndian() || m_devicedatabase.isStaticTableAddrForcedBigEndian());
                        logDebugMsg(String.Format("ECU periodic static table read - clear logger data cmd: 0x{0:x8} (table index: {1}) {2} bytes", clearlogger_address, table_index, len) + (retries > 0 ? String.Format(" ({0} retries)", retries) : ""));
                    }
                    else
                    {
                        (nextvalue, retries) = m_ecbclient.readBYTEFromECU(database_canaddr_transmit, clearlogger_address);
                        // clearlogger_states acts as a ring of five samples, with indexes 0 to 4,
                        // so the array needs at least five entries.
                        clearlogger_states[clearlogger_states_index] = nextvalue;

                        if (erasefeedback_address != UInt32.MaxValue)
                        {
                            (nextpercentage, retries) = m_ecbclient.readBYTEFromECU(database_canaddr_transmit, erasefeedback_address);
                            // Scales the raw byte to 0..100 with integer division: 255 gives 100,
                            // and 128 gives 12800 / 255 = 50.
                            percentage_erased = nextpercentage * 100 / 255;
                        }
                        else
                        {
                            // -1 marks that no erase progress is available. That includes the runs
                            // before the erase feedback address is resolved further down.
                            percentage_erased = -1;
                            prev_percentage_erased = -1;
                        }

                        // The index climbs to iir_cnst (4) and then wraps to 0, giving the cycle
                        // 0,1,2,3,4,0.
                        if (clearlogger_states_index < iir_cnst)
                        {
                            clearlogger_states_index++;
                        }
                        else
                        {
                            clearlogger_states_index = 0;
                        }

                        // A state is accepted only when all five stored samples agree, so a change
                        // shows up after five consecutive equal reads. Until then the filtered
                        // value is -1.
                        if (clearlogger_states[0] == clearlogger_states[1] &&
                            clearlogger_states[1] == clearlogger_states[2] &&
                            clearlogger_states[2] == clearlogger_states[3] &&
                            clearlogger_states[3] == clearlogger_states[4])
                        {
                            clearlogger_filtered = clearlogger_states[0];

                            // Writing 0 back to the clear command byte acknowledges the finished
                            // erase, so the next stable reading is 0.
                            if (clearlogger_filtered == 2) //erasing done
                            {
                                m_ecbclient.writeBYTEToECU(database_canaddr_transmit, clearlogger_address, 0);
                            }
                            else if (clearlogger_filtered == 0 && m_ecustate == ecustate_t.ECU_ERASING)
                            {
                                // This write is addressed with getCANIDPcToEcu rather than
                                // database_canaddr_transmit, and its return value is the write
                                // retry count.
                                int num_wr_retries = m_ecbclient.writeBYTEToECU(m_devicedatabase.getCANIDPcToEcu(), stoplogger_address, 0);
                                logDebugMsg("request to reset logger stop status after erase" + (num_wr_retries > 0 ? String.Format(" ({0} write retries)", num_wr_retries) : ""));
                            }
                        }
                        else
                        {
                            // -1 means the state is not yet stable, and neither write above is
                            // issued on such runs.
                            clearlogger_filtered = -1;
                        }
                    }

                    //RUN LOGGER BUFFER feedback
                    if (runstate_address == UInt32.MaxValue)
                    {
                        // Same resolve-then-poll pattern as the clear command. The run state gets
                        // the same five-sample agreement filter.
                        UInt32 table_index = m_devicedatabase.getDataloggerAddrLoggerRunState();
                        byte len;

                        (runstate_address, len, retries) = m_ecbclient.GetStaticTableChannelInfo(database_canaddr_transmit, statictable_address, table_index, !m_devicedatabase.isMicrochipLittleEndian() || m_devicedatabase.isStaticTableAddrForcedBigEndian());
                        logDebugMsg(String.Format("ECU periodic static table read - run logger state: 0x{0:x8} (table index: {1}) {2} bytes", runstate_address, table_index, len) + (retries > 0 ? String.Format(" ({0} retries)", retries) : ""));
                    }
                    else
                    {
                        (nextvalue, retries) = m_ecbclient.readBYTEFromECU(database_canaddr_transmit, runstate_address);
                        runlogger_states[runlogger_states_index] = nextvalue;
                        if (runlogger_states_index < iir_cnst)
                        {
                            runlogger_states_index++;
                        }
                        else
                        {
                            runlogger_states_index = 0;
                        }
                        if (runlogger_states[0] == runlogger_states[1] &&
                            runlogger_states[1] == runlogger_states[2] &&
                            runlogger_states[2] == runlogger_states[3] &&
                            runlogger_states[3] == runlogger_states[4])
                        {
                            // A stable run state is published. Any disagreement among the five
                            // samples publishes -1 instead.
                            runlogger_filtered = runlogger_states[0];
                        }
                        else
                        {
                            runlogger_filtered = -1;
                        }
                    }

                    //LOGGER CONFIGURATION
                    if (configsetup_address == UInt32.MaxValue)
                    {
                        // The setup address has no read branch here. It serves as the base for the
                        // frequency counter read at offset 16.
                        UInt32 table_index = m_devicedatabase.getDataloggerAddrSetupBegin();
                        byte len;

                        (configsetup_address, len, retries) = m_ecbclient.GetStaticTableChannelInfo(database_canaddr_transmit, statictable_address, table_index, !m_devicedatabase.isMicrochipLittleEndian() || m_devicedatabase.isStaticTableAddrForcedBigEndian());
                        logDebugMsg(String.Format("ECU periodic static table read - start logger config setup: 0x{0:x8} (table index: {1}) {2} bytes", configsetup_address, table_index, len) + (retries > 0 ? String.Format(" ({0} retries)", retries) : ""));
                    }

                    if (channelinfo_address == UInt32.MaxValue)
                    {
                        // Base of the channel info records that the per-channel size read walks
                        // through.
                        UInt32 table_index = m_devicedatabase.getDataloggerAddrChannelInfoBegin();
                        byte len;

                        (channelinfo_address, len, retries) = m_ecbclient.GetStaticTableChannelInfo(database_canaddr_transmit, statictable_address, table_index, !m_devicedatabase.isMicrochipLittleEndian() || m_devicedatabase.isStaticTableAddrForcedBigEndian());
                        logDebugMsg(String.Format("ECU periodic static table read - start logger config channel info: 0x{0:x8} (table index: {1}) {2} bytes", channelinfo_address, table_index, len) + (retries > 0 ? String.Format(" ({0} retries)", retries) : ""));
                    }

                    //GET DATALOGGER TIMING INFO
                    if (datastart_address == UInt32.MaxValue)
                    {
                        // Once resolved, the data start pointer is read as a 32-bit value with the
                        // device byte order. The data end pointer below works the same way.
                        UInt32 table_index = m_devicedatabase.getDataloggerAddrDataBegin();
                        byte len;

                        (datastart_address, len, retries) = m_ecbclient.GetStaticTableChannelInfo(database_canaddr_transmit, statictable_address, table_index, !m_devicedatabase.isMicrochipLittleEndian() || m_devicedatabase.isStaticTableAddrForcedBigEndian());
                        logDebugMsg(String.Format("ECU periodic static table read - start logger data: 0x{0:x8} (table index: {1}) {2} bytes", datastart_address, table_index, len) + (retries > 0 ? String.Format(" ({0} retries)", retries) : ""));
                    }
                    else
                    {
                        //Datalogging memory in use
                        (datastart, retries) = m_ecbclient.readUINTFromECU(m_devicedatabase.getCANIDPcToEcu(), datastart_address, !m_devicedatabase.isMicrochipLittleEndian());
                    }

                    if (dataend_address == UInt32.MaxValue)
                    {
                        UInt32 table_index = m_devicedatabase.getDataloggerAddrDataEnd();
                        byte len;

                        (dataend_address, len, retries) = m_ecbclient.GetStaticTableChannelInfo(database_canaddr_transmit, statictable_address, table_index, !m_devicedatabase.isMicrochipLittleEndian() || m_devicedatabase.isStaticTableAddrForcedBigEndian());
                        logDebugMsg(String.Format("ECU periodic static table read - end logger data: 0x{0:x8} (table index: {1}) {2} bytes", dataend_address, table_index, len) + (retries > 0 ? String.Format(" ({0} retries)", retries) : ""));
                    }
                    else
                    {
                        (dataend, retries) = m_ecbclient.readUINTFromECU(m_devicedatabase.getCANIDPcToEcu(), dataend_address, !m_devicedatabase.isMicrochipLittleEndian());
                    }

                    //erase feedback byte
                    if (erasefeedback_address == UInt32.MaxValue)
                    {
                        byte len;

                        // Erase feedback is optional. When the database has no index, the address
                        // stays UInt32.MaxValue, the lookup repeats every run, and
                        // percentage_erased stays -1.
                        UInt32? table_index = m_devicedatabase.getAddrEraseFeedback();
                        if (table_index != null)
                        {
                            (erasefeedback_address, len, retries) = m_ecbclient.GetStaticTableChannelInfo(database_canaddr_transmit, statictable_address, (UInt32)table_index, !m_devicedatabase.isMicrochipLittleEndian() || m_devicedatabase.isStaticTableAddrForcedBigEndian());
                            logDebugMsg(String.Format("ECU periodic static table read - erase feedback: 0x{0:x8} (table index: {1}) {2} bytes", erasefeedback_address, table_index, len) + (retries > 0 ? String.Format(" ({0} retries)", retries) : ""));
                        }
                    }

                    // Retried on every run while either value is -1. Only the last branch assigns
                    // them here; the first two load data into m_ecuconfigfile instead.
                    if (logger_framesize == -1 || logger_frametime == -1)
                    {
                        // support for both old and new way of logging frame size
                        if (m_ecuconfigfile.isInValidRealTimeFreqCounters())
                        {
                            // new way reads the frequency counters from the ECU configuration
                            byte[] freqcounters = new byte[8];
                            // Reads 8 bytes starting 16 bytes past the setup address, so a setup
                            // address of 0x1000 reads 0x1010 through 0x1017.
                            retries = m_ecbclient.readECUMemory(m_devicedatabase.getCANIDPcToEcu(), ref freqcounters, 0, configsetup_address + 16, 8);
                            logDebugMsg(String.Format("read frequency counters ({0} bytes) from ECU mem addr 0x{1:x8}", 8, configsetup_address + 16) + (retries > 0 ? String.Format(" ({0} retries)", retries) : ""));
                            m_ecuconfigfile.LoadRealTimeFreqCounters(freqcounters);
                        }
                        else if (m_ecuconfigfile.isInValidRealTimeChSizes())
                        {
                            // read each channel size from memory per channel size of 1 byte
                            byte[] ch_sizes = new byte[DefaultMaxChannels];
                            // The channel count comes from the ECU configuration, not from
                            // m_configfile.
                            nrChannels = m_ecuconfigfile.GetRealTimeChannelCount();
                            for (int i = 0; i < nrChannels; ++i)
                            {
                                byte[] tmpdata = new byte[1];

                                // Channel records are 55 bytes apart with the size byte at offset
                                // 24. Channel 0 reads at +24 and channel 2 at +134. The channel
                                // count must not exceed DefaultMaxChannels or ch_sizes overflows.
                                retries = m_ecbclient.readECUMemory(m_devicedatabase.getCANIDPcToEcu(), ref tmpdata, 0, channelinfo_address + 24u + (uint)(i * 55), 1);
                                // Each size is read one byte at a time, so a channel count of n
                                // costs n ECU reads per run while the sizes stay invalid.
                                ch_sizes[i] = tmpdata[0];

                                logDebugMsg(String.Format("read channel {0} size of {1} bytes (1 byte data) from ECU mem addr 0x{2:x8}", i + 1, ch_sizes[i], channelinfo_address + 24u + (uint)(i * 55)) + (retries > 0 ? String.Format(" ({0} retries)", retries) : ""));
                            }
                            // Entries past the channel count are passed as 0 to
                            // LoadRealTimeChSizes.
                            for (int i = nrChannels; i < DefaultMaxChannels; ++i)
                            {
                                ch_sizes[i] = 0;
                            }
                            m_ecuconfigfile.LoadRealTimeChSizes(ch_sizes);
                        }
                        else
                        {
                            // old way, configures separate sets of channels per situation
                            if (m_ecuconfigfile.GetRealTimeChannelCount() > 0)
                            {
                                (logger_framesize, logger_frametime) = m_ecuconfigfile.GetRealTimeLogFrameInfo();
                            }
                        }
                    }

                    //calculate the Memory usage of logger buffer
                    if (datastart <= dataend && datastart > 0)
                    {
                        // For example, a start of 0x2000 and an end of 0x2800 give 2048 bytes in
                        // use.
                        logger_usedmemory = (int)(dataend - datastart);
                    }
                    else
                    {
                        // -1 covers a start of 0, meaning the pointers are unread or unresolved,
                        // and an end below the start.
                        logger_usedmemory = -1;
                    }
                }
                else
                {
                    (statictable_address, retries) = m_ecbclient.GetStaticTableAddress(database_canaddr_transmit);
                    // A zero address is treated as unresolved. The next run then stops at the
                    // precondition check and reports a communication problem.
                    if (statictable_address == 0) statictable_address = UInt32.MaxValue;
                }
            }
            catch (ApplicationException)
            {
                // Flags bit 0 of the result for this run. Cached addresses other than the static
                // table are kept.
                communicationProblem = true;
                statictable_address = UInt32.MaxValue; //re-read address again
            }

            // Bit 16 is the configuration update, bit 8 the redraw, and bit 0 the communication
            // problem. A configuration update together with a communication problem gives 0x10001.
            int result = (genericRetrievedData ? (1 << 16) : 0) | (redrawOffsetCorrChannels ? (1 << 8) : 0) | (communicationProblem ? (1 << 0) : 0);

            e.Result = result;
        }
        /// <summary>
        /// Handles BackgroundWorker completion by decoding the flags from DoWork. Bit 0, the
        /// communication problem, is not read here.
        /// </summary>
        private void ecuJobPeriodic_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            int input = (int)e.Result;
            bool redrawOffsetCorrChannels = ((input & (1 << 8)) != 0);
            // The argument false is passed unchanged to UpdateGUIloggingSpeed whenever a channel
            // address update changed the configuration.
            if ((input & (1 << 16)) != 0) UpdateGUIloggingSpeed(false);

            if (redrawOffsetCorrChannels)
            {
                int nrChannels = m_configfile.GetNrOfOffsetCorrChannels();
                // List view row i is assumed to show offset-correctable channel i, so the list
                // must have at least as many items as there are channels.
                for (int i = 0; i < nrChannels; i++)
                {
                    CConfigurationFile.channelinfo_t channel = m_configfile.GetOffsetCorrectableChannel(i);

                    float zeroref;
                    if (channel.channelType == channeltype_t.decimalsigned)
                    {
                        // Computes (gain1·z + offset1) / (gain2·z + offset2). With gain1 = 2,
                        // offset1 = 1, gain2 = 0, offset2 = 1 and z = 10, the result is 21. For
                        // signed channels, z is first truncated to an int. Float division means a
                        // zero denominator shows Infinity or NaN instead of throwing.
                        zeroref = (channel.gain1 * (int)channel.zeroconst + channel.offset1) / (channel.gain2 * (int)channel.zeroconst + channel.offset2);
                    }
                    else
                    {
                        zeroref = (channel.gain1 * channel.zeroconst + channel.offset1) / (channel.gain2 * channel.zeroconst + channel.offset2);
                    }
                    // The computed value is written to the third column of the row.
                    lstViewOffsetCorrChannels.Items[i].SubItems[2].Text = String.Format("{0}", zeroref);
                }
            }
        }
    }
}
