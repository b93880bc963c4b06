using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace ECULogger
{
    public partial class CMainForm : Form
    {
        /// <summary>
        /// Replaces m_configfile with the configuration held in m_ecuconfigfile: its channels
        /// (offset-correctable ones by their zero flag), rates, trigger, stop delay, firmware name
        /// and lap table. A channel the loaded database knows by name takes its unit, description,
        /// notes, range and typical interval from there. With a static-table database (or none)
        /// the stored address is the table index and the memory address is looked up again. The
        /// result is unmodified. It touches no control, as the download job calls it.
        /// </summary>
        private void LoadECUConfigChannels()
        {
            // A running periodic job writes addresses and live zero values into m_configfile, so
            // it finishes before m_configfile is replaced. The download job has waited already,
            // so there the loop ends at once.
            while (m_ecujob_connection.IsBusy || m_ecujob_periodic.IsBusy)
            {
                Application.DoEvents();
                System.Threading.Thread.Yield();
            }
            bool statictable = m_devicedatabase == null || m_devicedatabase.isStaticTableBased();
            CConfigurationFile configfile = new CConfigurationFile(m_tempfile);
            if (m_devicedatabase != null)
            {
                configfile.SetDeviceType(statictable ? configfile_device_t.statictable : configfile_device_t.elf,
                    statictable ? null : m_devicedatabase.getElfName());
            }

            CECUConfiguration.setup_t setup = m_ecuconfigfile.GetSetup();
            string triggername = null;
            for (int i = 0; i < m_ecuconfigfile.GetChannelCount(); i++)
            {
                CECUConfiguration.datainfo_t info = m_ecuconfigfile.GetChannelInfo(i);
                CConfigurationFile.channelinfo_t channel = new CConfigurationFile.channelinfo_t();
                channel.channelName = info.name;
                channel.channelAddress = statictable ? UInt32.MaxValue : info.addr;
                channel.databaseIndex = statictable ? info.addr : 0;
                channel.channelSize = info.size;
                channel.channelType = info.type;
                channel.selectedSpeed = info.interval;
                channel.typicalSpeed = info.interval;
                channel.gain1 = info.gain1;
                channel.offset1 = info.offset1;
                channel.gain2 = info.gain2;
                channel.offset2 = info.offset2;
                channel.zeroflag = info.zeroflag;
                channel.zeroconst = info.zeroconst;
                channel.unit = info.unit;
                channel.channelDescription = "";
                channel.channelNotes = "";

                for (int k = 0; m_devicedatabase != null && k < m_devicedatabase.GetNrOfChannels(); k++)
                {
                    CDeviceXML.Channel_t dbchannel = m_devicedatabase.GetChannel(k);
                    if (dbchannel.VarNameEN == info.name || dbchannel.VarNameIT == info.name)
                    {
                        channel.unit = dbchannel.Unit;
                        channel.channelDescription = dbchannel.Description;
                        channel.channelNotes = dbchannel.Notes;
                        channel.min = dbchannel.Min;
                        channel.max = dbchannel.Max;
                        channel.typicalSpeed = dbchannel.TypicalInterval;
                        if (!statictable) channel.databaseIndex = dbchannel.TabAdr;
                        break;
                    }
                }

                // the ECU configuration is taken as it is, whatever the limits
                configfile.AddChannel(channel, UInt32.MaxValue, UInt32.MaxValue);
                if (i == setup.triggerChannel) triggername = info.name;
            }

            configfile.SetTriggerMode(setup.triggerMode);
            for (int i = 0; i < configfile.GetNrOfChannels(); i++)
            {
                if (configfile.GetChannel(i).channelName == triggername) configfile.UpdateTriggerChannel(i);
            }
            configfile.SetTriggerThresholdLow(setup.thresholdLow);
            configfile.SetTriggerThresholdHigh(setup.thresholdHigh);
            configfile.SetStopLoggerDelay(setup.stopDelay);
            configfile.SetFirmwareName(m_ecuconfigfile.GetFirmwareName());
            configfile.SetLapTable(m_ecuconfigfile.GetLapTable());
            configfile.SetAsUnmodified();
            m_configfile = configfile;
        }

        /// <summary>
        /// Puts the channels, trigger and stop delay of m_configfile into m_ecuconfigfile before a
        /// write, in the ECU channel order: grouped by rate, fastest first. The firmware name and
        /// laps read from the ECU stay.
        /// </summary>
        private void SaveECUConfigChannels()
        {
            bool statictable = m_devicedatabase == null || m_devicedatabase.isStaticTableBased();
            uint[] intervals = { 5, 10, 20, 40, 80, 160, 320, 640 };
            Func<uint>[] counts = { m_configfile.Get200HzCount, m_configfile.Get100HzCount, m_configfile.Get50HzCount, m_configfile.Get25HzCount,
                m_configfile.Get12HzCount, m_configfile.Get6HzCount, m_configfile.Get3HzCount, m_configfile.Get1HzCount };
            Func<int, CConfigurationFile.channelinfo_t>[] channels = { m_configfile.Get200HzChannel, m_configfile.Get100HzChannel,
                m_configfile.Get50HzChannel, m_configfile.Get25HzChannel, m_configfile.Get12HzChannel, m_configfile.Get6HzChannel,
                m_configfile.Get3HzChannel, m_configfile.Get1HzChannel };

            string triggername = null;
            for (int i = 0; i < m_configfile.GetNrOfChannels(); i++)
            {
                if (m_configfile.IsTriggerChannel(i)) triggername = m_configfile.GetChannel(i).channelName;
            }

            CECUConfiguration.setup_t setup = new CECUConfiguration.setup_t();
            setup.triggerMode = m_configfile.GetTriggerMode();
            setup.triggerChannel = -1;
            setup.thresholdLow = m_configfile.GetTriggerThresholdLow();
            setup.thresholdHigh = m_configfile.GetTriggerThresholdHigh();
            setup.stopDelay = m_configfile.GetStopLoggerDelay();

            List<CECUConfiguration.datainfo_t> ecuchannels = new List<CECUConfiguration.datainfo_t>();
            for (int rate = 0; rate < intervals.Length; rate++)
            {
                for (int i = 0; i < counts[rate](); i++)
                {
                    CConfigurationFile.channelinfo_t channel = channels[rate](i);
                    if (channel.channelName == triggername) setup.triggerChannel = ecuchannels.Count;

                    CECUConfiguration.datainfo_t info = new CECUConfiguration.datainfo_t();
                    info.name = channel.channelName;
                    info.addr = statictable ? channel.databaseIndex : channel.channelAddress;
                    info.size = channel.channelSize;
                    info.type = channel.channelType;
                    info.gain1 = channel.gain1;
                    info.offset1 = channel.offset1;
                    info.gain2 = channel.gain2;
                    info.offset2 = channel.offset2;
                    info.zeroflag = channel.zeroflag;
                    info.zeroconst = channel.zeroconst;
                    info.unit = channel.unit;
                    info.interval = intervals[rate];
                    ecuchannels.Add(info);
                }
            }
            m_ecuconfigfile.SetChannels(ecuchannels);
            m_ecuconfigfile.SetSetup(setup);
        }
    }
}
