/*
 * Event handlers for the logger configuration panel keep the configuration object and the form's
 * controls in step. The trigger and stop-delay handlers do nothing while m_bUpdatingConfigFile is
 * set, and they set it themselves while writing values back into controls, so those writes do not
 * re-enter the handlers and overwrite the configuration. After a change they reload the channel
 * view through LoadConfigChannels, UpdateGUIloggingSpeed and UpdateGUIElements. Logging-rate edits
 * are bounded by a per-rate channel cap derived from database_maxchannels. Other handlers collapse
 * or expand layout rows and columns, and open folders in Explorer.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Resources;
using System.Diagnostics;
using System.IO;
using System.Globalization;

namespace ECULogger
{
    public partial class CMainForm : Form
    {
        #region GUI methods
        
        /// <summary>
        /// Stores the chosen trigger mode, then fills or disables the trigger channel combo and the
        /// threshold boxes to match it.
        /// </summary>
        private void OnSelectCmbTriggerMode(object sender, EventArgs e)
        {
            if (!m_bUpdatingConfigFile)
            {
                // The combo index is cast straight to triggermode_t, so the combo's item order
                // must match the enum's order.
                m_configfile.SetTriggerMode((triggermode_t)cmbTriggerMode.SelectedIndex);
                // The flag is set only after the mode is stored, so the combo and text changes
                // below are ignored by OnSelectCmbTriggerChannel and the threshold handlers.
                m_bUpdatingConfigFile = true;

                if (m_configfile.GetTriggerMode() == triggermode_t.channel)
                {
                    if (m_configfile.GetNrOfChannels() > 0)
                    {
                        // find current trigger channel ....
                        int ch;
                        Boolean triggerChannelFound = false;
                        // Combo index and channel index are used interchangeably, so the combo
                        // must list channels in configuration order; the first channel flagged as
                        // trigger wins.
                        for ( ch = 0; ch < m_configfile.GetNrOfChannels(); ch++)
                        {
                            if (m_configfile.IsTriggerChannel(ch))
                            {
                                cmbTriggerChannel.SelectedIndex = ch;
                                triggerChannelFound = true;
                                break;
                            }
                        }
                        // .. if none found: set default channel ...
                        if (!triggerChannelFound)
                        {
                            // No channel is flagged, so channel 0 becomes the trigger and is
                            // written to the configuration, keeping combo and config in agreement.
                            cmbTriggerChannel.SelectedIndex = 0;
                            m_configfile.UpdateTriggerChannel(0);
                        }
                    }
                    else
                    {
                        // With no channels there is nothing to select, but the combo is still
                        // enabled.
                        cmbTriggerChannel.SelectedIndex = -1;
                    }
                    cmbTriggerChannel.Enabled = true;

                    // Thresholds are shown with two decimals in the current culture, e.g. 1.5
                    // becomes "1.50" or "1,50".
                    edtTriggerThresLow.Text = String.Format("{0:0.00}", m_configfile.GetTriggerThresholdLow());
                    edtTriggerThresLow.Enabled = true;
                    edtTriggerThresHigh.Text = String.Format("{0:0.00}", m_configfile.GetTriggerThresholdHigh());
                    edtTriggerThresHigh.Enabled = true;
                }
                else
                {
                    // Any mode other than channel disables these controls; only the boxes are
                    // cleared, and the stored thresholds are not changed here.
                    cmbTriggerChannel.SelectedIndex = -1;
                    cmbTriggerChannel.Enabled = false;

                    edtTriggerThresLow.Clear();
                    edtTriggerThresLow.Enabled = false;
                    edtTriggerThresHigh.Clear();
                    edtTriggerThresHigh.Enabled = false;
                }
                // LoadConfigChannels refills controls, so it runs while the flag is still set.
                LoadConfigChannels();

                m_bUpdatingConfigFile = false;
                // The flag is cleared first so UpdateGUIElements runs in the normal state.
                UpdateGUIElements();
            }
        }

        /// <summary>
        /// Marks the combo's selected channel as trigger. The loop only acts when SelectedIndex is
        /// a valid channel index; -1 or an index past the channel count updates nothing.
        /// </summary>
        private void OnSelectCmbTriggerChannel(object sender, EventArgs e)
        {
            if (!m_bUpdatingConfigFile)
            {
                // mark selected channel as trigger channel ...
                for (int i = 0; i < m_configfile.GetNrOfChannels(); i++)
                {
                    if (i == cmbTriggerChannel.SelectedIndex)
                    {
                        m_configfile.UpdateTriggerChannel(i);
                    }
                }
                // The list reload runs under the flag so its control changes do not come back into
                // the trigger handlers.
                m_bUpdatingConfigFile = true;
                LoadConfigChannels();
                m_bUpdatingConfigFile = false;
                UpdateGUIElements();
            }
        }

        /// <summary>
        /// Parses the low threshold as the user types and stores it.
        /// </summary>
        private void OnChangeEdtTriggerThresLow(object sender, EventArgs e)
        {
            if (!m_bUpdatingConfigFile)
            {
                try
                {
                    float newthres;
                    // The text is normalised to the current decimal separator before parsing: with
                    // "." as separator "2,5" becomes "2.5" and parses as 2.5. Group separators are
                    // lost this way: "1,000.5" becomes "1.000.5" and throws FormatException.
                    if (NumberFormatInfo.CurrentInfo.NumberDecimalSeparator.Equals(".")) newthres = Convert.ToSingle(edtTriggerThresLow.Text.Replace(",", "."));
                    else newthres = Convert.ToSingle(edtTriggerThresLow.Text.Replace(".", ","));

                    // When the setter returns true the box is rewritten with the stored value,
                    // using default float formatting rather than the two-decimal form used in
                    // OnSelectCmbTriggerMode.
                    if (m_configfile.SetTriggerThresholdLow(newthres))
                    {
                        m_bUpdatingConfigFile = true;
                        edtTriggerThresLow.Text = String.Format("{0}", m_configfile.GetTriggerThresholdLow());
                        m_bUpdatingConfigFile = false;
                    }
                }

                catch (FormatException)
                {
                    // Unparsable text, such as an empty box or letters, is immediately replaced by
                    // the stored value, so clearing the box puts the old value back. Only
                    // FormatException is caught here.
                    m_bUpdatingConfigFile = true;
                    edtTriggerThresLow.Text = String.Format("{0}", m_configfile.GetTriggerThresholdLow());
                    m_bUpdatingConfigFile = false;
                }
            }
        }

        /// <summary>
        /// Same parse, store and write-back pattern as OnChangeEdtTriggerThresLow, applied to the
        /// high threshold.
        /// </summary>
        private void OnChangeEdtTriggerThresHigh(object sender, EventArgs e)
        {
            if (!m_bUpdatingConfigFile)
            {
                try
                {
                    float newthres;
                    if (NumberFormatInfo.CurrentInfo.NumberDecimalSeparator.Equals(".")) newthres = Convert.ToSingle(edtTriggerThresHigh.Text.Replace(",", "."));
                    else newthres = Convert.ToSingle(edtTriggerThresHigh.Text.Replace(".", ","));
                    if (m_configfile.SetTriggerThresholdHigh(newthres))
                    {
                        m_bUpdatingConfigFile = true;
                        edtTriggerThresHigh.Text = String.Format("{0}", m_configfile.GetTriggerThresholdHigh());
                        m_bUpdatingConfigFile = false;
                    }
                }
                catch (FormatException)
                {
                    m_bUpdatingConfigFile = true;
                    edtTriggerThresHigh.Text = String.Format("{0}", m_configfile.GetTriggerThresholdHigh());
                    m_bUpdatingConfigFile = false;
                }
            }
        }

        /// <summary>
        /// Same pattern again for the delay before the logger stops, including the separator
        /// normalisation and the restore on unparsable text.
        /// </summary>
        private void OnChangeEdtStopLoggerDelay(object sender, EventArgs e)
        {
            if (!m_bUpdatingConfigFile)
            {
                try
                {
                    float newdelay;
                    if (NumberFormatInfo.CurrentInfo.NumberDecimalSeparator.Equals(".")) newdelay = Convert.ToSingle(edtStopLoggerDelay.Text.Replace(",", "."));
                    else newdelay = Convert.ToSingle(edtStopLoggerDelay.Text.Replace(".", ","));

                    if (m_configfile.SetStopLoggerDelay(newdelay))
                    {
                        m_bUpdatingConfigFile = true;
                        edtStopLoggerDelay.Text = String.Format("{0}", m_configfile.GetStopLoggerDelay());
                        m_bUpdatingConfigFile = false;
                    }
                }
                catch (FormatException)
                {
                    m_bUpdatingConfigFile = true;
                    edtStopLoggerDelay.Text = String.Format("{0}", m_configfile.GetStopLoggerDelay());
                    m_bUpdatingConfigFile = false;
                }
            }
        }

        /// <summary>
        /// Opens the rate dialog for the double-clicked channel; a click on empty space makes
        /// GetItemAt return null and nothing happens.
        /// </summary>
        private void OnDoubleClickLstSelectedChannels(object sender, MouseEventArgs e)
        {
            ListViewItem listItem = lstViewSelectedChannels.GetItemAt(e.X, e.Y);
            if (listItem != null)
            {
                CConfigurationFile.channelinfo_t ch = m_configfile.GetSelectedChannel(listItem.Index);
                uint maxperrate;
                // Channels already at a rate count against this cap, and the dialog gets a flag
                // per rate saying it is full. Example: database_maxchannels = 40 gives a cap of 20
                // channels per rate; 0 or less falls back to DefaultMaxChannels / 2.
                maxperrate = (uint)((database_maxchannels > 0) ? database_maxchannels / 2 : DefaultMaxChannels / 2);
                // Each flag tells the dialog a rate is full when its count has reached the cap,
                // e.g. cap 20 with 20 channels at 100 Hz marks 100 Hz as full. The counts include
                // the edited channel itself.
                ChannelFreqForm dlgFreqForm = new ChannelFreqForm(ch.selectedSpeed, ch.typicalSpeed, m_configfile.Get200HzCount() >= maxperrate, m_configfile.Get100HzCount() >= maxperrate, m_configfile.Get50HzCount() >= maxperrate, m_configfile.Get25HzCount() >= maxperrate, m_configfile.Get12HzCount() >= maxperrate, m_configfile.Get6HzCount() >= maxperrate, m_configfile.Get3HzCount() >= maxperrate, m_configfile.Get1HzCount() >= maxperrate);
                dlgFreqForm.StartPosition = FormStartPosition.CenterParent;
                if (dlgFreqForm.ShowDialog(this) == DialogResult.OK)
                {
                    // maxperrate is passed along so the config can enforce the per-rate cap
                    // that the dialog shows as flags.
                    m_configfile.UpdateSelectedChannelLoggingSpeed(listItem.Index, dlgFreqForm.GetSelectedInterval(), maxperrate);
                    logDebugMsg(String.Format("channel {0} changed interval to: {1} msec", ch.channelName, dlgFreqForm.GetSelectedInterval()));
                }
                // The dialog is disposed and the view refreshed whether it was confirmed or
                // cancelled.
                dlgFreqForm.Dispose();
                UpdateGUIloggingSpeed(true);
                UpdateGUIElements();
            }
        }

        /// <summary>
        /// Same dialog flow as OnDoubleClickLstSelectedChannels for the offset-correctable list,
        /// using the same rate counts and cap.
        /// </summary>
        private void OnDoubleClickLstOffsetCorrChannels(object sender, MouseEventArgs e)
        {
            ListViewItem listItem = lstViewOffsetCorrChannels.GetItemAt(e.X, e.Y);
            if (listItem != null)
            {
                CConfigurationFile.channelinfo_t ch = m_configfile.GetOffsetCorrectableChannel(listItem.Index);
                uint maxperrate;
                maxperrate = (uint)((database_maxchannels > 0) ? database_maxchannels / 2 : DefaultMaxChannels / 2);
                ChannelFreqForm dlgFreqForm = new ChannelFreqForm(ch.selectedSpeed, ch.typicalSpeed, m_configfile.Get200HzCount() >= maxperrate, m_configfile.Get100HzCount() >= maxperrate, m_configfile.Get50HzCount() >= maxperrate, m_configfile.Get25HzCount() >= maxperrate, m_configfile.Get12HzCount() >= maxperrate, m_configfile.Get6HzCount() >= maxperrate, m_configfile.Get3HzCount() >= maxperrate, m_configfile.Get1HzCount() >= maxperrate);
                dlgFreqForm.StartPosition = FormStartPosition.CenterParent;
                if (dlgFreqForm.ShowDialog(this) == DialogResult.OK)
                {
                    m_configfile.UpdateOffsetCorrChannelLoggingSpeed(listItem.Index, dlgFreqForm.GetSelectedInterval(), maxperrate);
                    logDebugMsg(String.Format("channel {0} changed interval to: {1} msec", ch.channelName, dlgFreqForm.GetSelectedInterval()));
                }
                dlgFreqForm.Dispose();
                UpdateGUIloggingSpeed(true);
                UpdateGUIElements();
            }
        }

        /// <summary>
        /// Keyboard edits on the selected-channel list: Left raises and Right lowers the rate of
        /// each selected channel, Delete removes the selection, and Ctrl+A selects every item.
        /// </summary>
        private void OnKeyDownSelectedChannels(object sender, KeyEventArgs e)
        {
            uint maxperrate;
            // Same cap as the double-click handlers; 0 or less in database_maxchannels falls back
            // to DefaultMaxChannels / 2.
            maxperrate = (uint)((database_maxchannels > 0) ? database_maxchannels / 2 : DefaultMaxChannels / 2);
            if (e.KeyCode == Keys.Left)
            {
                // increase logging speed of selected channels ...
                foreach (int idx in lstViewSelectedChannels.SelectedIndices)
                {
                    // Each channel is stepped separately against the cap, and the view is
                    // refreshed after every channel rather than once for the whole selection.
                    m_configfile.UpdateSelectedChannelLoggingSpeedUp(idx, maxperrate);
                    CConfigurationFile.channelinfo_t ch = m_configfile.GetSelectedChannel(idx);
                    logDebugMsg(String.Format("channel {0} increase speed to {1} msec", ch.channelName, ch.selectedSpeed));
                    UpdateGUIloggingSpeed(true);
                    UpdateGUIElements();
                }
                // Handled is set even when no item is selected, so the key is consumed either way.
                e.Handled = true;
            }
            else if (e.KeyCode == Keys.Right)
            {
                // decrease logging speed of selected channels ...
                foreach (int idx in lstViewSelectedChannels.SelectedIndices)
                {
                    m_configfile.UpdateSelectedChannelLoggingSpeedDown(idx, maxperrate);
                    CConfigurationFile.channelinfo_t ch = m_configfile.GetSelectedChannel(idx);
                    logDebugMsg(String.Format("channel {0} decrease speed to {1} msec", ch.channelName, ch.selectedSpeed));
                    UpdateGUIloggingSpeed(true);
                    UpdateGUIElements();
                }
                e.Handled = true;
            }
            else if (e.KeyCode == Keys.Delete)
            {
                if (lstViewSelectedChannels.SelectedIndices.Count > 0)
                {
                    // Deletion goes through the remove button's handler so keyboard and button
                    // share one removal path; an empty selection leaves nothing to remove.
                    ClickedBtnRemoveChannel(this, EventArgs.Empty);
                }
                e.Handled = true;
            }
            // CTRL+A
            else if (e.Control && e.KeyCode == Keys.A)
            {
                // Selection is set item by item; Ctrl+A is tested after Delete and the arrows, so
                // those keys take precedence.
                foreach (ListViewItem lvi in lstViewSelectedChannels.Items)
                {
                    lvi.Selected = true;
                }
                e.Handled = true;
            }
        }

        /// <summary>
        /// Same key handling as OnKeyDownSelectedChannels for the offset-correctable list.
        /// </summary>
        private void OnKeyDownOffsetCorrectableChannels(object sender, KeyEventArgs e)
        {
            uint maxperrate;
            maxperrate = (uint)((database_maxchannels > 0) ? database_maxchannels / 2 : DefaultMaxChannels / 2);
            if (e.KeyCode == Keys.Left)
            {
                // increase logging speed of selected channels ...
                foreach (int idx in lstViewOffsetCorrChannels.SelectedIndices)
                {
                    m_configfile.UpdateOffsetCorrChannelLoggingSpeedUp(idx, maxperrate);
                    CConfigurationFile.channelinfo_t ch = m_configfile.GetOffsetCorrectableChannel(idx);
                    logDebugMsg(String.Format("channel {0} increase speed to {1} msec", ch.channelName, ch.selectedSpeed));
                    // Unlike the selected-channel list, only UpdateGUIloggingSpeed runs per
                    // channel here; UpdateGUIElements is not called.
                    UpdateGUIloggingSpeed(true);
                }
                e.Handled = true;
            }
            else if (e.KeyCode == Keys.Right)
            {
                // decrease logging speed of selected channels ...
                foreach (int idx in lstViewOffsetCorrChannels.SelectedIndices)
                {
                    m_configfile.UpdateOffsetCorrChannelLoggingSpeedDown(idx, maxperrate);
                    CConfigurationFile.channelinfo_t ch = m_configfile.GetOffsetCorrectableChannel(idx);
                    logDebugMsg(String.Format("channel {0} decrease speed to {1} msec", ch.channelName, ch.selectedSpeed));
                    UpdateGUIloggingSpeed(true);
                }
                e.Handled = true;
            }
            else if (e.KeyCode == Keys.Delete)
            {
                if (lstViewOffsetCorrChannels.SelectedIndices.Count > 0)
                {
                    // Removal is routed through the offset-correctable remove button's handler.
                    ClickedBtnRemoveOffsetCorrectable(this, EventArgs.Empty);
                }
                e.Handled = true;
            }
            // CTRL+A
            else if (e.Control && e.KeyCode == Keys.A)
            {
                foreach (ListViewItem lvi in lstViewOffsetCorrChannels.Items)
                {
                    lvi.Selected = true;
                }
                e.Handled = true;
            }
        }

        /// <summary>
        /// Toggles the offset-correctable panel by sizing row 6 of layoutLoggerConfig between zero
        /// absolute height and 30 percent.
        /// </summary>
        private void btnOnClickCollapseOffsetChannels(object sender, EventArgs e)
        {
            mCollapsedOffsetCorrChannels = !mCollapsedOffsetCorrChannels;
            if (mCollapsedOffsetCorrChannels)
            {
                layoutLoggerConfig.RowStyles[6].SizeType = SizeType.Absolute;
                layoutLoggerConfig.RowStyles[6].Height = 0;
                btnSelectOffsetCorrectable.Visible = false;
                btnDeselectOffsetCorrectable.Visible = false;
                btnRemoveOffsetCorrectable.Visible = false;

                MainFormToolTip.SetToolTip(this.btnCollapseOffsetCorrChannels, ECULogger.strings.btnCollapseOffsetCorrChannels_TooltipEx);
                btnCollapseOffsetCorrChannels.Image = ECULogger.Properties.Resources.expand_up_icon;
                // While collapsed, the title carries the channel count, e.g. "<title>: 4", since
                // the list itself is hidden.
                txtTitleOffsetCorrChannels.Text = String.Format("{0}: {1}", ECULogger.strings.txtOffsetCorrChannels, m_configfile.GetNrOfOffsetCorrChannels().ToString());
            }
            else
            {
                layoutLoggerConfig.RowStyles[6].SizeType = SizeType.Percent;
                layoutLoggerConfig.RowStyles[6].Height = 30;
                btnSelectOffsetCorrectable.Visible = true;
                btnDeselectOffsetCorrectable.Visible = true;
                // The remove button also depends on the database panel, because it only makes
                // sense when the database column is visible. The two collapse handlers check each
                // other's flag, so it shows only when both panels are expanded.
                btnRemoveOffsetCorrectable.Visible = !mCollapsedDatabase;

                MainFormToolTip.SetToolTip(this.btnCollapseOffsetCorrChannels, ECULogger.strings.btnCollapseOffsetCorrChannels_TooltipIn);
                btnCollapseOffsetCorrChannels.Image = ECULogger.Properties.Resources.collapse_down_icon;
                txtTitleOffsetCorrChannels.Text = ECULogger.strings.txtOffsetCorrChannels;
            }
        }
        /// <summary>
        /// Toggles the database column, column 0 of layoutMainScreen, between zero absolute width
        /// and 50 percent, hiding the add and remove buttons with it.
        /// </summary>
        private void btnOnClickCollapseDatabase(object sender, EventArgs e)
        {
            mCollapsedDatabase = !mCollapsedDatabase;
            if (mCollapsedDatabase)
            {
                layoutMainScreen.ColumnStyles[0].SizeType = SizeType.Absolute;
                layoutMainScreen.ColumnStyles[0].Width = 0;
                
                MainFormToolTip.SetToolTip(this.btnCollapseDatabase, ECULogger.strings.btnCollapseDatabase_TooltipEx);
                btnCollapseDatabase.Image = ECULogger.Properties.Resources.expand_icon;
                
                btnAddChannel.Visible = false;
                btnRemoveChannel.Visible = false;
                btnRemoveOffsetCorrectable.Visible = false;
            }
            else
            {
                layoutMainScreen.ColumnStyles[0].SizeType = SizeType.Percent;
                layoutMainScreen.ColumnStyles[0].Width = 50;

                MainFormToolTip.SetToolTip(this.btnCollapseDatabase, ECULogger.strings.btnCollapseDatabase_TooltipIn);
                btnCollapseDatabase.Image = ECULogger.Properties.Resources.collapse_icon;

                btnAddChannel.Visible = true;
                btnRemoveChannel.Visible = true;
                // Mirrors the check in btnOnClickCollapseOffsetChannels: the offset remove button
                // comes back only if that panel is also expanded.
                btnRemoveOffsetCorrectable.Visible = !mCollapsedOffsetCorrChannels;
            }
        }
        /// <summary>
        /// Opens the configured dump storage folder in Explorer; if the folder does not exist,
        /// nothing happens and no message is shown.
        /// </summary>
        private void ClickedBtnGoToDumpFolder(object sender, EventArgs e)
        {
            string dumpPath = m_usersettings.getStoragePathDumpFile();
            if (Directory.Exists(dumpPath))
            {
                var psi = new ProcessStartInfo()
                {
                    Arguments = dumpPath,
                    FileName = "explorer.exe"
                };
                Process.Start(psi);
            }
        }
        /// <summary>
        /// Opens the temp folder returned by Path.GetTempPath in Explorer, again only when it
        /// exists.
        /// </summary>
        private void ClickedBtnGoToLogFolder(object sender, EventArgs e)
        {
            string tempPath = Path.GetTempPath();
            if (Directory.Exists(tempPath))
            {
                var psi = new ProcessStartInfo()
                {
                    Arguments = tempPath,
                    FileName = "explorer.exe"
                };
                Process.Start(psi);
            }
        }

        #endregion
    }
}
