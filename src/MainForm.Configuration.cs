using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace ECULogger
{
    public partial class CMainForm : Form
    {
        /// <summary>
        /// Fills both configuration lists (row i is channel i of its list), the trigger and stop
        /// controls and the counters from m_configfile. Works with no database loaded.
        /// </summary>
        private void LoadConfigChannels()
        {
            // the controls written here must not feed back into the configuration
            bool updating = m_bUpdatingConfigFile;
            m_bUpdatingConfigFile = true;
            bool channelTrigger = m_configfile.GetTriggerMode() == triggermode_t.channel;

            // columns: icon, name, unit, speed (filled by UpdateGUIloggingSpeed), description
            lstViewSelectedChannels.BeginUpdate();
            lstViewSelectedChannels.Items.Clear();
            for (int i = 0; i < m_configfile.GetNrOfSelectedChannels(); i++)
            {
                CConfigurationFile.channelinfo_t ch = m_configfile.GetSelectedChannel(i);
                ListViewItem item = new ListViewItem("", (int)ChannelIcon(ch, channelTrigger && m_configfile.IsTriggerChannel(i)));
                item.SubItems.AddRange(new string[] { ch.channelName, ch.unit, "", ch.channelDescription });
                lstViewSelectedChannels.Items.Add(item);
            }
            lstViewSelectedChannels.EndUpdate();

            // columns: icon, name, zero value, unit, speed, description
            lstViewOffsetCorrChannels.BeginUpdate();
            lstViewOffsetCorrChannels.Items.Clear();
            for (int i = 0; i < m_configfile.GetNrOfOffsetCorrChannels(); i++)
            {
                CConfigurationFile.channelinfo_t ch = m_configfile.GetOffsetCorrectableChannel(i);
                bool trigger = channelTrigger && m_configfile.IsTriggerChannel(m_configfile.GetNrOfSelectedChannels() + i);
                // the zero value as the periodic job shows it, once the ECU address is known
                string zero = "-";
                if (ch.channelAddress != uint.MaxValue)
                {
                    float zeroconst = ch.channelType == channeltype_t.decimalsigned ? (int)ch.zeroconst : ch.zeroconst;
                    zero = String.Format("{0}", (ch.gain1 * zeroconst + ch.offset1) / (ch.gain2 * zeroconst + ch.offset2));
                }
                ListViewItem item = new ListViewItem("", (int)ChannelIcon(ch, trigger));
                item.SubItems.AddRange(new string[] { ch.channelName, zero, ch.unit, "", ch.channelDescription });
                lstViewOffsetCorrChannels.Items.Add(item);
            }
            lstViewOffsetCorrChannels.EndUpdate();
            // while the list is collapsed, its title carries the count
            if (mCollapsedOffsetCorrChannels)
                txtTitleOffsetCorrChannels.Text = String.Format("{0}: {1}", ECULogger.strings.txtOffsetCorrChannels, m_configfile.GetNrOfOffsetCorrChannels().ToString());

            // trigger channel items follow GetChannel order
            cmbTriggerMode.SelectedIndex = (int)m_configfile.GetTriggerMode();
            // (cleared before the items go, or Mono keeps the old text)
            cmbTriggerChannel.SelectedIndex = -1;
            cmbTriggerChannel.Items.Clear();
            int triggerChannel = -1;
            for (int i = 0; i < m_configfile.GetNrOfChannels(); i++)
            {
                cmbTriggerChannel.Items.Add(m_configfile.GetChannel(i).channelName);
                if (m_configfile.IsTriggerChannel(i))
                {
                    triggerChannel = i;
                }
            }
            cmbTriggerChannel.SelectedIndex = channelTrigger ? triggerChannel : -1;
            cmbTriggerChannel.Enabled = channelTrigger;
            edtTriggerThresLow.Enabled = channelTrigger;
            edtTriggerThresHigh.Enabled = channelTrigger;
            if (channelTrigger)
            {
                edtTriggerThresLow.Text = String.Format("{0:0.00}", m_configfile.GetTriggerThresholdLow());
                edtTriggerThresHigh.Text = String.Format("{0:0.00}", m_configfile.GetTriggerThresholdHigh());
            }
            else
            {
                edtTriggerThresLow.Clear();
                edtTriggerThresHigh.Clear();
            }
            txtUnitThresholdLow.Text = (channelTrigger && triggerChannel >= 0) ? m_configfile.GetChannel(triggerChannel).unit : "";
            txtUnitThresholdHigh.Text = txtUnitThresholdLow.Text;
            edtStopLoggerDelay.Text = String.Format("{0}", m_configfile.GetStopLoggerDelay());

            UpdateGUIloggingSpeed(true);
            m_bUpdatingConfigFile = updating;
        }

        // question mark while the ECU address is unknown, cross when the ECU does not have the
        // channel, else checkmark; the trigger variants for the trigger channel
        private ChannelIcons_t ChannelIcon(CConfigurationFile.channelinfo_t ch, bool trigger)
        {
            ChannelIcons_t icon;
            if (ch.channelAddress == uint.MaxValue)
                icon = ChannelIcons_t.questionmark;
            else if (ch.channelAddress == 0 || ch.channelSize == 0)
                icon = ChannelIcons_t.cross;
            else
                icon = ChannelIcons_t.checkmark;
            return trigger ? icon + 3 : icon;
        }

        // after an edit: lists, database highlights, counters and buttons
        private void RefreshConfigChannels()
        {
            LoadConfigChannels();
            UpdateGUIDatabaseChannels();
            UpdateGUIElements();
        }

        private void ClickedBtnAddChannel(object sender, EventArgs e)
        {
            uint maxchannels = (uint)(database_maxchannels > 0 ? database_maxchannels : DefaultMaxChannels);
            uint maxbytes = (uint)(database_maxchannels > 0 ? database_maxchannels / 2 : DefaultMaxChannels / 2);
            foreach (int idx in lstViewChannels.SelectedIndices)
            {
                // the database list keeps the channel of each row in its Tag
                CDeviceXML.Channel_t channel = (CDeviceXML.Channel_t)lstViewChannels.Items[idx].Tag;
                CConfigurationFile.channelinfo_t ch = CConfigurationFile.FromDatabaseChannel(channel, m_devicedatabase.isStaticTableBased());
                if (m_configfile.AddChannel(ch, maxchannels, maxbytes))
                    logDebugMsg(String.Format("channel {0} added at {1} msec", ch.channelName, ch.selectedSpeed));
                else
                    logDebugMsg(String.Format("channel {0} not added: already configured or no room", ch.channelName));
            }
            RefreshConfigChannels();
        }

        private void ClickedBtnRemoveChannel(object sender, EventArgs e)
        {
            // from the last row up, so the rows still to remove keep their index
            foreach (int idx in lstViewSelectedChannels.SelectedIndices.Cast<int>().OrderByDescending(i => i))
            {
                m_configfile.RemoveChannel(idx);
            }
            RefreshConfigChannels();
        }

        private void ClickedBtnSelectOffsetCorrectable(object sender, EventArgs e)
        {
            // each moved row shifts the later rows up by one
            int moved = 0;
            foreach (int idx in lstViewSelectedChannels.SelectedIndices.Cast<int>().OrderBy(i => i))
            {
                m_configfile.SetOffsetCorrectable(idx - moved, true);
                moved++;
            }
            RefreshConfigChannels();
        }

        private void ClickedBtnDeselectOffsetCorrectable(object sender, EventArgs e)
        {
            // offset row j is channel (selected count + j); each move adds one selected channel
            // and takes one offset row away before j
            int moved = 0;
            foreach (int idx in lstViewOffsetCorrChannels.SelectedIndices.Cast<int>().OrderBy(i => i))
            {
                m_configfile.SetOffsetCorrectable(m_configfile.GetNrOfSelectedChannels() + idx - moved, false);
                moved++;
            }
            RefreshConfigChannels();
        }

        private void ClickedBtnRemoveOffsetCorrectable(object sender, EventArgs e)
        {
            foreach (int idx in lstViewOffsetCorrChannels.SelectedIndices.Cast<int>().OrderByDescending(i => i))
            {
                m_configfile.RemoveChannel(m_configfile.GetNrOfSelectedChannels() + idx);
            }
            RefreshConfigChannels();
        }

        private void OnClickColumnLstSelectedChannels(object sender, ColumnClickEventArgs e)
        {
            SortConfigChannels(lstViewSelectedChannels, sorterListSelChannels, false, e.Column);
        }

        private void OnClickColumnLstOffsetCorrChannels(object sender, ColumnClickEventArgs e)
        {
            SortConfigChannels(lstViewOffsetCorrChannels, sorterListCorrChannels, true, e.Column);
        }

        /// <summary>
        /// Sorts a configuration list by the clicked column through its sorter (a second click
        /// reverses). The configuration itself is reordered, so row i stays channel i.
        /// </summary>
        private void SortConfigChannels(ListView list, ListViewColumnSorter sorter, bool offsetCorrectable, int column)
        {
            sorter.ClickColumn(column);
            int[] order = Enumerable.Range(0, list.Items.Count)
                .OrderBy(k => list.Items[k], Comparer<ListViewItem>.Create((x, y) => sorter.Compare(x, y))).ToArray();
            m_configfile.ReorderChannels(offsetCorrectable, order);
            RefreshConfigChannels();
        }
    }
}
