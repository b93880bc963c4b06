using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;

namespace ECULogger
{
    public partial class CMainForm : Form
    {
        /// <summary>
        /// Loads the device database and refreshes the channel list. A file that cannot be loaded
        /// leaves no database, is logged and shown, and gives false so the caller drops it from
        /// the recent list.
        /// </summary>
        private bool LoadDeviceDatabase(string path)
        {
            try
            {
                m_devicedatabase = new CDeviceXML(path);
            }
            catch (ApplicationException ex)
            {
                m_devicedatabase = null;
                LoadDeviceChannels();
                txtDatabaseEcuType.Text = "Database:";
                logDebugMsg("loading device database failed: " + ex.Message);
                MessageBox.Show(this, ex.Message, strings.txtError, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
            // the periodic timer reloads the database when the file gets newer than this
            m_lastModifiedDatabase = File.GetLastWriteTime(path);
            logDebugMsg(String.Format("device database loaded: {0} ({1} channels, ECU type {2})", path, m_devicedatabase.GetNrOfChannels(), m_devicedatabase.GetDatabaseEcuType()));

            LoadDeviceChannels();
            return true;
        }

        /// <summary>
        /// Fills databaseCache with the channels the radio buttons pick whose name matches the
        /// search pattern, sorted as sorterListChannels says. Each item keeps its Channel_t in
        /// Tag, so row i of lstViewChannels is ((CDeviceXML.Channel_t)databaseCache[i].Tag).
        /// </summary>
        private void LoadDeviceChannels()
        {
            List<ListViewItem> items = new List<ListViewItem>();
            if (m_devicedatabase != null)
            {
                bool italian = (m_usersettings.getLanguage() == UserSettings.lang_t.ITALIAN);
                int count;
                Func<int, CDeviceXML.Channel_t> getchannel;
                if (btnRadioFiltered.Checked)
                {
                    count = m_devicedatabase.GetNrOfLoggerChannels();
                    getchannel = m_devicedatabase.GetLoggerChannel;
                }
                else if (btnRadioOffsetCorrectable.Checked)
                {
                    count = m_devicedatabase.GetNrOfOffsetCorrectableChannels();
                    getchannel = m_devicedatabase.GetOffsetCorrectableChannel;
                }
                else
                {
                    count = m_devicedatabase.GetNrOfChannels();
                    getchannel = m_devicedatabase.GetChannel;
                }

                for (int i = 0; i < count; i++)
                {
                    CDeviceXML.Channel_t channel = getchannel(i);
                    string name = italian ? channel.VarNameIT : channel.VarNameEN;
                    if (!MatchesSearchPattern(name))
                        continue;

                    ListViewItem item = new ListViewItem(new string[] { name, channel.Unit, TypicalSpeedText(channel.TypicalInterval), channel.Description });
                    item.Tag = channel;
                    item.ToolTipText = channel.Description;
                    items.Add(item);
                }
                if (sorterListChannels.Order != SortOrder.None)
                    items.Sort(sorterListChannels.Compare);
            }

            databaseCache = items.ToArray();
            lstViewChannels.SelectedIndices.Clear();
            lstViewChannels.VirtualListSize = databaseCache.Length;
            txtChannelNotes.Text = string.Empty;
            UpdateGUIDatabaseChannels();
            lstViewChannels.Invalidate();
        }

        // the typical logging rate in the bands the configuration lists use
        private static string TypicalSpeedText(uint interval)
        {
            float speed;
            if (interval < 10)
                speed = 200;
            else if (interval < 20)
                speed = 100;
            else if (interval < 40)
                speed = 50;
            else if (interval < 80)
                speed = 25;
            else if (interval < 160)
                speed = 12;
            else if (interval < 320)
                speed = 6;
            else if (interval < 640)
                speed = 3;
            else
                speed = 1.5f;
            return string.Format("{0} Hz", speed);
        }

        // name starts with wildcard_startstr, then holds wildcard_middlestr, then ends with
        // wildcard_endstr (null parts match anything), ignoring case
        private bool MatchesSearchPattern(string name)
        {
            int pos = 0;
            int end = name.Length;
            if (wildcard_startstr != null)
            {
                if (!name.StartsWith(wildcard_startstr, StringComparison.OrdinalIgnoreCase))
                    return false;
                pos = wildcard_startstr.Length;
            }
            if (wildcard_endstr != null)
            {
                if (!name.EndsWith(wildcard_endstr, StringComparison.OrdinalIgnoreCase) || name.Length - wildcard_endstr.Length < pos)
                    return false;
                end = name.Length - wildcard_endstr.Length;
            }
            if (wildcard_middlestr != null)
            {
                int found = name.IndexOf(wildcard_middlestr, pos, StringComparison.OrdinalIgnoreCase);
                if (found < 0 || found + wildcard_middlestr.Length > end)
                    return false;
            }
            return true;
        }

        private void lstViewChannels_RetrieveVirtualItem(object sender, RetrieveVirtualItemEventArgs e)
        {
            e.Item = databaseCache[e.ItemIndex];
        }

        private void lstViewChannels_CacheVirtualItems(object sender, CacheVirtualItemsEventArgs e)
        {
            // databaseCache already holds every listed item
        }

        private void ChangedBtnRadioChannels(object sender, EventArgs e)
        {
            // the button being unchecked raises this too: reload once, for the checked one
            if (((RadioButton)sender).Checked)
            {
                LoadDeviceChannels();
                UpdateGUIElements();
            }
        }

        /// <summary>
        /// Search text: without '*' a part of the name; "abc*" starts, "*abc" ends, "*abc*"
        /// contains, "ab*cd" starts and ends, "ab*cd*ef" also holds cd in between. Text between
        /// further '*' is not used.
        /// </summary>
        private void OnTextChangedSearchBar(object sender, EventArgs e)
        {
            string[] parts = edtSearchChannel.Text.Trim().Split('*');
            if (parts.Length == 1)
            {
                wildcard_startstr = null;
                wildcard_middlestr = (parts[0].Length > 0) ? parts[0] : null;
                wildcard_endstr = null;
            }
            else
            {
                wildcard_startstr = (parts[0].Length > 0) ? parts[0] : null;
                wildcard_middlestr = (parts.Length > 2 && parts[1].Length > 0) ? parts[1] : null;
                wildcard_endstr = (parts[parts.Length - 1].Length > 0) ? parts[parts.Length - 1] : null;
            }
            LoadDeviceChannels();
            UpdateGUIElements();
        }

        private void OnClickColumnLstChannels(object sender, ColumnClickEventArgs e)
        {
            sorterListChannels.ClickColumn(e.Column);
            LoadDeviceChannels();
            UpdateGUIElements();
        }

        private void OnSelectionChangedLstChannels(object sender, EventArgs e)
        {
            ShowSelectedChannelNotes();
        }

        private void OnMultiSelectionChangedLstChannels(object sender, ListViewVirtualItemsSelectionRangeChangedEventArgs e)
        {
            ShowSelectedChannelNotes();
        }

        private void OnClickLstChannels(object sender, MouseEventArgs e)
        {
            ShowSelectedChannelNotes();
        }

        // notes of the focused channel when it is selected, else of the first selected one
        private void ShowSelectedChannelNotes()
        {
            int index = -1;
            if (lstViewChannels.FocusedItem != null && lstViewChannels.SelectedIndices.Contains(lstViewChannels.FocusedItem.Index))
                index = lstViewChannels.FocusedItem.Index;
            else if (lstViewChannels.SelectedIndices.Count > 0)
                index = lstViewChannels.SelectedIndices[0];

            txtChannelNotes.Text = (index >= 0) ? ((CDeviceXML.Channel_t)databaseCache[index].Tag).Notes : string.Empty;
            UpdateGUIElements();
        }

        private void OnDoubleClickLstChannels(object sender, MouseEventArgs e)
        {
            ClickedBtnAddChannel(sender, EventArgs.Empty);
        }

        private void OnKeyDownDatabaseChannels(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Enter)
            {
                ClickedBtnAddChannel(sender, EventArgs.Empty);
                e.Handled = true;
                e.SuppressKeyPress = true;
            }
            else if (e.Control && e.KeyCode == Keys.A)
            {
                lstViewChannels.BeginUpdate();
                for (int i = 0; i < lstViewChannels.VirtualListSize; i++)
                    lstViewChannels.Items[i].Selected = true;
                lstViewChannels.EndUpdate();
                // unselects the channels already in the configuration
                UpdateGUIDatabaseChannels();
                ShowSelectedChannelNotes();
                e.Handled = true;
                e.SuppressKeyPress = true;
            }
        }
    }
}
