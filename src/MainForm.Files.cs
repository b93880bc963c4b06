/*
 * Handles the form's file actions: it loads a logger configuration (.spt) or an ECU dump from a
 * dialog or from the recent-files combo box, saves a configuration, starts a new one and selects a
 * device database. Each load registers the file in m_usersettings' recent lists. It then rebuilds
 * the matching combo box while a guard flag (m_bUpdatingConfigFile or m_bUpdatingDeviceDatabase)
 * keeps that box's selection handler from acting, and refreshes the channel views and GUI.
 * m_bDataTransferECU is set true as a pause around these steps and later cleared, with m_ecustate
 * set to REFRESH_NEEDED. Dump loads fill the m_loggeddata fields, which PromptExportData uses to
 * name and start the asynchronous export job.
 */
namespace ECULogger
{
    public partial class CMainForm : System.Windows.Forms.Form
    {
        /// <summary>
        /// Loads a file chosen in an open dialog. A name ending in .spt, in any letter case, is
        /// loaded into m_configfile; any other name is read as an ECU dump by a new
        /// CECUConfiguration. Expected errors are caught, shown in the status field and a message
        /// box, and drop the file from the recent list. The combo box and channel views are
        /// refreshed whatever the outcome.
        /// </summary>
        private void ClickedBtnLoadConfigFile(object sender, System.EventArgs e)
        {
            System.Windows.Forms.OpenFileDialog openfiledialog = new System.Windows.Forms.OpenFileDialog();
            // ask for .spt config file or .bin dump file
            openfiledialog.Title = strings.txtDlgTitleLoadLoggerConfig;
            // The start folder comes from the configured storage path, not from the folder of the
            // most recent file.
            openfiledialog.InitialDirectory = m_usersettings.getStoragePathConfig();
            // The filter holds two "label|pattern" pairs; FilterIndex is 1-based, so 1 preselects
            // the .spt entry.
            openfiledialog.Filter = strings.txtDlgFilterSnapshotFiles + " (*.spt)|*.spt|" + strings.txtDlgFilterDumpfiles + " (*.bin)|*.bin";
            openfiledialog.FilterIndex = 1;
            openfiledialog.Multiselect = false;
            // only load if file selected
            if (openfiledialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                // register most recent file
                m_usersettings.addToMostRecentConfigs(openfiledialog.FileName, m_tempfile);
                // The .spt branch below loads the path returned by getMostRecentConfig after this
                // registration, not openfiledialog.FileName directly.
                logDebugMsg("selected config file: " + m_usersettings.getMostRecentConfig());
                // ask to save current file
                if (m_configfile.IsModified() && (m_configfile.GetNrOfChannels() > 0)) {
                    // This runs after the new file was registered, so PromptSaveConfig takes its
                    // default save name from the recent entry as it now stands. The prompt is
                    // skipped for an unmodified configuration and for one with no channels.
                    PromptSaveConfig();
                }
                // Stays empty on success; each catch below fills it, and the result branch later
                // only tests whether it is empty.
                string error = string.Empty;
                // Becomes the combo box selection. 0 selects the first rebuilt entry; -1, set in
                // every catch, leaves the box with nothing selected.
                int index = 0; // default
                // check config type
                if (openfiledialog.FileName.ToLower().EndsWith(".spt"))
                {
                    // read .spt configuration
                    try
                    {
                        // Only ApplicationException, FileNotFoundException and IOException are
                        // caught here; any other exception propagates out before the combo box and
                        // GUI are refreshed.
                        m_configfile.LoadConfigurationFile(m_usersettings.getMostRecentConfig());
                        logDebugMsg("successfully loaded config file: "
                                + System.IO.Path.GetFileNameWithoutExtension(m_usersettings.getMostRecentConfig()));
                    }
                    catch (System.ApplicationException ae)
                    {
                        // construct error message
                        error = strings.txtErrCfgFileLoad + " " + m_usersettings.getMostRecentConfig() + ":\n " + ae.Message;
                        // remove file from most recently used file list
                        // and select new item in combo box
                        m_usersettings.removeMostRecentConfig(m_tempfile);
                        // The removal happens before the rebuild below, so the rebuilt combo box
                        // reflects the trimmed recent list.
                        index = -1;
                    }
                    catch (System.IO.FileNotFoundException fe)
                    {
                        // construct error message
                        error = strings.txtErrCfgFileNotFound + ": " + m_usersettings.getMostRecentConfig();
                        // FileNotFoundException derives from IOException, so this clause must stay
                        // ahead of the IOException clause. If the order were reversed, the
                        // compiler would reject this clause as unreachable.
                        logDebugMsg(error + ", " + fe.Message);
                        // remove file from most recently used file list
                        // and select new item in combo box
                        m_usersettings.removeMostRecentConfig(m_tempfile);
                        index = -1;
                    }
                    catch (System.IO.IOException ie)
                    {
                        // construct error message
                        error = strings.txtErrCfgFileNoAccess + ": " + m_usersettings.getMostRecentConfig();
                        // Catches the remaining I/O failures that are not a missing file.
                        logDebugMsg(error + ", " + ie.Message);
                        // remove file from most recently used file list
                        // and select new item in combo box
                        m_usersettings.removeMostRecentConfig(m_tempfile);
                        index = -1;
                    }
                    // update combo box
                    m_bUpdatingConfigFile = true;
                    // m_bUpdatingConfigFile, set just above, makes OnSelectCmbConfigFile return at
                    // once, so any selection change raised while the items are cleared and
                    // refilled does not start another load.
                    cmbLoggerConfigFile.Items.Clear();
                    foreach (string s in m_usersettings.getMostRecentConfigsList())
                    {
                        // Entries whose name without extension is empty are skipped, so the box
                        // can hold fewer items than the recent list. OnSelectCmbConfigFile indexes
                        // that list with the box's index, which relies on the two staying in the
                        // same order.
                        if (System.IO.Path.GetFileNameWithoutExtension(s).Length > 0)
                        {
                            cmbLoggerConfigFile.Items.Add(System.IO.Path.GetFileNameWithoutExtension(s));
                        }
                    }
                    // Example: after a successful load, index is 0 and the top entry is shown;
                    // after a failure it is -1 and the box shows no selection.
                    cmbLoggerConfigFile.SelectedIndex = index;
                    m_bUpdatingConfigFile = false;
                    // populate screen
                    LoadConfigChannels();
                    // LoadConfigChannels, LoadDeviceChannels and UpdateGUIElements run whatever
                    // the outcome, so a failed load still redraws whatever m_configfile holds now.
                    LoadDeviceChannels();
                    UpdateGUIElements();

                    // force update configuration to Logger ECU
                    m_bDataTransferECU = true;

                    // Show result of load
                    if (string.IsNullOrEmpty(error))
                    {
                        // notify user
                        txtStatusMsg.Text = strings.txtStatusLoadingConfigFileOK;
                        txtStatusMsg.BackColor = System.Drawing.Color.LimeGreen;
                        // m_bDataTransferECU was set true just before this modal box and is
                        // cleared only after it closes, so the pause lasts until the user
                        // acknowledges the result.
                        System.Windows.Forms.MessageBox.Show(this, strings.txtWarningLoadedConfigFileOK + " "
                            + System.IO.Path.GetFileNameWithoutExtension(m_usersettings.getMostRecentConfig()),
                            strings.txtDone,
                            System.Windows.Forms.MessageBoxButtons.OK,
                            System.Windows.Forms.MessageBoxIcon.Asterisk);
                    }
                    else
                    {
                        // notify user
                        txtStatusMsg.Text = strings.txtStatusLoadingConfigFileErr;
                        txtStatusMsg.BackColor = System.Drawing.Color.IndianRed;
                        System.Windows.Forms.MessageBox.Show(this, error, strings.txtError,
                            System.Windows.Forms.MessageBoxButtons.OK,
                            System.Windows.Forms.MessageBoxIcon.Hand);
                    }
                    
                    // Force DataTransfer Resume if Paused
                    m_ecustate = ecustate_t.REFRESH_NEEDED;
                    // REFRESH_NEEDED is set before the pause flag is released, so the refresh
                    // request is already in place once transfer is no longer held.
                    m_bDataTransferECU = false;
                }
                // dump file
                else
                {
                    // Every extension other than .spt lands here, including names that match
                    // neither filter.
                    try
                    {
                        // A fresh CECUConfiguration is built for each dump. LoadECUConfigDump
                        // returns the logged bytes, their start and end positions, a reversed flag
                        // and a timestamp as one tuple.
                        m_ecuconfigfile = new CECUConfiguration(m_tempfile, encoding);
                        (byte[] loggeddata, int loggeddata_start, int loggeddata_end, bool loggeddata_reversed, System.DateTime loggeddata_datetime)
                            = m_ecuconfigfile.LoadECUConfigDump(openfiledialog.FileName);

                        // The five results are copied into the fields only after the call has
                        // returned, so a load that throws leaves the previous m_loggeddata values
                        // in place.
                        m_loggeddata = loggeddata;
                        m_loggeddata_start = loggeddata_start;
                        m_loggeddata_end = loggeddata_end;
                        m_loggeddata_reversed = loggeddata_reversed;
                        m_loggeddata_datetime = loggeddata_datetime;
                        logDebugMsg("successfully loaded dump file " + System.IO.Path.GetFileName(openfiledialog.FileName));
                    }
                    catch (System.ApplicationException ae)
                    {
                        // construct error message
                        error = ae.Message;
                        logDebugMsg("ERROR loading dump file " + System.IO.Path.GetFileName(openfiledialog.FileName) + ":");
                        // Each entry from GetConfigurationErrors is logged, indented, under the
                        // header line.
                        foreach (string s in m_ecuconfigfile.GetConfigurationErrors()) {
                            logDebugMsg("    " + s);
                        }

                        // remove file from most recently used file list
                        // and select new item in combo box
                        m_usersettings.removeMostRecentConfig(m_tempfile);
                        // Unlike the .spt branch, this branch handles only ApplicationException.
                        index = -1;
                    }
                    // update combo box
                    m_bUpdatingConfigFile = true;
                    // This is the same guarded rebuild as in the .spt branch; the flag keeps
                    // OnSelectCmbConfigFile from acting on it.
                    cmbLoggerConfigFile.Items.Clear();
                    foreach (string s in m_usersettings.getMostRecentConfigsList())
                    {
                        if (System.IO.Path.GetFileNameWithoutExtension(s).Length > 0)
                        {
                            cmbLoggerConfigFile.Items.Add(System.IO.Path.GetFileNameWithoutExtension(s));
                        }
                    }
                    cmbLoggerConfigFile.SelectedIndex = index;
                    m_bUpdatingConfigFile = false;
                    // SetAsUnmodified follows this call, so IsModified reports false afterwards
                    // and the next load or New skips PromptSaveConfig.
                    LoadECUConfigChannels();

                    // mark configuration as unmodified
                    m_configfile.SetAsUnmodified();

                    // populate screen
                    LoadConfigChannels();
                    LoadDeviceChannels();
                    UpdateGUIElements();

                    // force update configuration to Logger ECU
                    m_bDataTransferECU = true;

                    // Show Error for Failed Loads
                    if (string.IsNullOrEmpty(error))
                    {
                        // notify user
                        txtStatusMsg.Text = strings.txtStatusLoadingDumpFileOK;
                        txtStatusMsg.BackColor = System.Drawing.Color.LimeGreen;

                        // Prompt user to export data if channels are configured
                        if (m_configfile.GetNrOfChannels() > 0)
                        {
                            // With channels configured, PromptExportData takes over the pause
                            // flag. It clears m_bDataTransferECU itself when the user cancels, and
                            // it leaves the flag set after starting the export job.
                            PromptExportData();
                        }
                        else
                        {
                            // Without channels no export is offered; only a confirmation is shown,
                            // and the pause is released here.
                            System.Windows.Forms.MessageBox.Show(this, strings.txtWarningLoadedDumpFileOK + " "
                                + System.IO.Path.GetFileNameWithoutExtension(m_usersettings.getMostRecentConfig()),
                                strings.txtDone,
                                System.Windows.Forms.MessageBoxButtons.OK,
                                System.Windows.Forms.MessageBoxIcon.Asterisk);

                            // Force DataTransfer Resume if Paused
                            m_ecustate = ecustate_t.REFRESH_NEEDED;
                            m_bDataTransferECU = false;
                        }
                        
                    }
                    else
                    {
                        // notify user
                        txtStatusMsg.Text = strings.txtStatusLoadingDumpFileErr;
                        txtStatusMsg.BackColor = System.Drawing.Color.IndianRed;
                        System.Windows.Forms.MessageBox.Show(this, error, strings.txtError,
                            System.Windows.Forms.MessageBoxButtons.OK,
                            System.Windows.Forms.MessageBoxIcon.Hand);

                        // Force DataTransfer Resume if Paused
                        m_ecustate = ecustate_t.REFRESH_NEEDED;
                        // The failure branch and the no-channel branch release the pause
                        // themselves, because PromptExportData is not called on either of them.
                        m_bDataTransferECU = false;
                    }
                }
            }
        }

        /// <summary>
        /// Loads the file picked in the recent-configs combo box. It follows the same steps as
        /// ClickedBtnLoadConfigFile but takes the path from the recent list at the selected index
        /// instead of from a dialog.
        /// </summary>
        private void OnSelectCmbConfigFile(object sender, System.EventArgs e)
        {
            // only handle user interactions, ignore auto updates
            if (!m_bUpdatingConfigFile)
            {
                // sanity check selection index
                if ((cmbLoggerConfigFile.SelectedIndex < 0) || (cmbLoggerConfigFile.SelectedIndex > 5))
                {
                    // Only indices 0 to 5 pass. -1, the empty selection left after a failed load,
                    // and any index above 5 return without loading.
                    return;
                }
                // register most recent file
                m_usersettings.addToMostRecentConfigs(m_usersettings.getMostRecentConfigsList()[cmbLoggerConfigFile.SelectedIndex], m_tempfile);
                logDebugMsg("selected config file: " + m_usersettings.getMostRecentConfig());
                // ask to save current file
                if (m_configfile.IsModified() && (m_configfile.GetNrOfChannels() > 0)) {
                    // This uses the same save-prompt rule as the dialog-based load: only a
                    // modified configuration with channels triggers it.
                    PromptSaveConfig();
                }
                string error = string.Empty;
                int index = 0; // default;
                // Here the extension test runs on the registered recent-list path itself, so that
                // entry decides which branch runs.
                if (m_usersettings.getMostRecentConfig().ToLower().EndsWith(".spt"))
                {
                    // read .spt configuration
                    try
                    {
                        m_configfile.LoadConfigurationFile(m_usersettings.getMostRecentConfig());
                        logDebugMsg("successfully loaded config file: "
                                + System.IO.Path.GetFileNameWithoutExtension(m_usersettings.getMostRecentConfig()));
                    }
                    catch (System.ApplicationException ae)
                    {
                        // construct error message
                        error = strings.txtErrCfgFileLoad + " " + m_usersettings.getMostRecentConfig() + ":\n " + ae.Message;
                        // remove file from most recently used file list
                        // and select new item in combo box
                        m_usersettings.removeMostRecentConfig(m_tempfile);
                        index = -1;

                    }
                    catch (System.IO.FileNotFoundException fe)
                    {
                        // construct error message
                        error = strings.txtErrCfgFileNotFound + ": " + m_usersettings.getMostRecentConfig();
                        // The clause order matches ClickedBtnLoadConfigFile; FileNotFoundException
                        // has to precede IOException.
                        logDebugMsg(error + ", " + fe.Message);
                        // remove file from most recently used file list
                        // and select new item in combo box
                        m_usersettings.removeMostRecentConfig(m_tempfile);
                        index = -1;
                    }
                    catch (System.IO.IOException ie)
                    {
                        // construct error message
                        error = strings.txtErrCfgFileNoAccess + ": " + m_usersettings.getMostRecentConfig();
                        logDebugMsg(error + ", " + ie.Message);
                        // remove file from most recently used file list
                        // and select new item in combo box
                        m_usersettings.removeMostRecentConfig(m_tempfile);
                        index = -1;
                    }
                    // update combo box
                    m_bUpdatingConfigFile = true;
                    // Without the flag, setting SelectedIndex below could re-enter this very
                    // handler and load the file a second time.
                    cmbLoggerConfigFile.Items.Clear();
                    foreach (string s in m_usersettings.getMostRecentConfigsList())
                    {
                        if (System.IO.Path.GetFileNameWithoutExtension(s).Length > 0)
                        {
                            cmbLoggerConfigFile.Items.Add(System.IO.Path.GetFileNameWithoutExtension(s));
                        }
                    }
                    cmbLoggerConfigFile.SelectedIndex = index;
                    m_bUpdatingConfigFile = false;
                    // populate screen
                    LoadConfigChannels();
                    LoadDeviceChannels();
                    UpdateGUIElements();

                    // force update configuration to Logger ECU
                    m_bDataTransferECU = true;
                    // Show Error for Failed Loads
                    if (string.IsNullOrEmpty(error))
                    { 
                        // notify user
                        txtStatusMsg.Text = strings.txtStatusLoadingConfigFileOK;
                        txtStatusMsg.BackColor = System.Drawing.Color.LimeGreen;
                        System.Windows.Forms.MessageBox.Show(this, strings.txtWarningLoadedConfigFileOK + " "
                            + System.IO.Path.GetFileNameWithoutExtension(m_usersettings.getMostRecentConfig()),
                            strings.txtDone,
                            System.Windows.Forms.MessageBoxButtons.OK,
                            System.Windows.Forms.MessageBoxIcon.Asterisk);
                    }
                    else
                    {
                        // notify user
                        txtStatusMsg.Text = strings.txtStatusLoadingConfigFileErr;
                        txtStatusMsg.BackColor = System.Drawing.Color.IndianRed;
                        System.Windows.Forms.MessageBox.Show(this, error, strings.txtError,
                            System.Windows.Forms.MessageBoxButtons.OK,
                            System.Windows.Forms.MessageBoxIcon.Hand);
                    }
                    
                    // Force DataTransfer Resume if Paused
                    m_ecustate = ecustate_t.REFRESH_NEEDED;
                    // As in the dialog-based load, the refresh state is set before the pause is
                    // released.
                    m_bDataTransferECU = false;
                }
                else
                {
                    // dump file
                    try
                    {
                        m_ecuconfigfile = new CECUConfiguration(m_tempfile, encoding);
                        (byte[] loggeddata, int loggeddata_start, int loggeddata_end, bool loggeddata_reversed, System.DateTime loggeddata_datetime)
                            = m_ecuconfigfile.LoadECUConfigDump(m_usersettings.getMostRecentConfig());

                        // As in ClickedBtnLoadConfigFile, the fields change only after the dump
                        // call returns successfully.
                        m_loggeddata = loggeddata;
                        m_loggeddata_start = loggeddata_start;
                        m_loggeddata_end = loggeddata_end;
                        m_loggeddata_reversed = loggeddata_reversed;
                        m_loggeddata_datetime = loggeddata_datetime;
                        logDebugMsg("successfully loaded dump file " + System.IO.Path.GetFileName(m_usersettings.getMostRecentConfig()));
                    }
                    catch (System.ApplicationException ae)
                    {
                        // construct error message
                        error = ae.Message;
                        logDebugMsg("ERROR loading dump file " + System.IO.Path.GetFileName(m_usersettings.getMostRecentConfig()) + ":");
                        foreach (string s in m_ecuconfigfile.GetConfigurationErrors())
                        {
                            logDebugMsg("    " + s);
                        }

                        // remove file from most recently used file list
                        // and select new item in combo box
                        m_usersettings.removeMostRecentConfig(m_tempfile);
                        index = -1;
                       
                    }
                    // update combo box
                    m_bUpdatingConfigFile = true;
                    cmbLoggerConfigFile.Items.Clear();
                    foreach (string s in m_usersettings.getMostRecentConfigsList())
                    {
                        if (System.IO.Path.GetFileNameWithoutExtension(s).Length > 0)
                        {
                            cmbLoggerConfigFile.Items.Add(System.IO.Path.GetFileNameWithoutExtension(s));
                        }
                    }
                    cmbLoggerConfigFile.SelectedIndex = index;
                    m_bUpdatingConfigFile = false;
                    // SetAsUnmodified comes right after, so a configuration produced from the dump
                    // does not count as unsaved edits.
                    LoadECUConfigChannels();

                    // mark configuration as unmodified
                    m_configfile.SetAsUnmodified();

                    // populate GUI
                    LoadConfigChannels();
                    LoadDeviceChannels();
                    UpdateGUIElements();

                    // force update configuration to Logger ECU
                    m_bDataTransferECU = true;

                    // Show Error for Failed Loads
                    if (string.IsNullOrEmpty(error))
                    {
                        // notify user
                        txtStatusMsg.Text = strings.txtStatusLoadingDumpFileOK;
                        txtStatusMsg.BackColor = System.Drawing.Color.LimeGreen;

                        // Prompt user to export data if channels are configured
                        if (m_configfile.GetNrOfChannels() > 0)
                        {
                            // PromptExportData clears the pause on its own cancel paths and leaves
                            // it set once the export job has started.
                            PromptExportData();
                        }
                        else
                        {
                            System.Windows.Forms.MessageBox.Show(this, strings.txtWarningLoadedDumpFileOK + " "
                                + System.IO.Path.GetFileNameWithoutExtension(m_usersettings.getMostRecentConfig()),
                                strings.txtDone,
                                System.Windows.Forms.MessageBoxButtons.OK,
                                System.Windows.Forms.MessageBoxIcon.Asterisk);

                            // Force DataTransfer Resume if Paused
                            m_ecustate = ecustate_t.REFRESH_NEEDED;
                            m_bDataTransferECU = false;
                        }

                    }
                    else
                    {
                        // notify user
                        txtStatusMsg.Text = strings.txtStatusLoadingDumpFileErr;
                        txtStatusMsg.BackColor = System.Drawing.Color.IndianRed;
                        System.Windows.Forms.MessageBox.Show(this, error, strings.txtError,
                            System.Windows.Forms.MessageBoxButtons.OK,
                            System.Windows.Forms.MessageBoxIcon.Hand);

                        // Force DataTransfer Resume if Paused
                        m_ecustate = ecustate_t.REFRESH_NEEDED;
                        // The failed-dump branch releases the pause here, because no export prompt
                        // is shown.
                        m_bDataTransferECU = false;
                    }
                }
            }
        }

        /// <summary>
        /// Saves m_configfile as a .spt file under a name chosen in a dialog that is preset to the
        /// most recent config's base name. On confirmation it registers the file and rebuilds the
        /// combo box with the first entry selected; cancelling only logs.
        /// </summary>
        private void ClickedBtnSaveConfigFile(object sender, System.EventArgs e)
        {
            // ask for .spt config file
            var savefiledialog = new System.Windows.Forms.SaveFileDialog();
            savefiledialog.Title = strings.txtDlgTitleSaveLoggerConfig;
            savefiledialog.InitialDirectory = m_usersettings.getStoragePathConfig();
            savefiledialog.Filter = strings.txtDlgFilterSnapshotFiles + " (*.spt)|*.spt";
            // cleanup most recent file for export default
            if (m_usersettings.getMostRecentConfig().Length > 0)
            {
                // The default name carries no folder or extension; the dialog opens in the storage
                // path instead of the recent file's folder.
                savefiledialog.FileName = System.IO.Path.GetFileNameWithoutExtension(m_usersettings.getMostRecentConfig());
            }
            else
            {
                savefiledialog.FileName = "";
            }
            // only save if file selected
            if (savefiledialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                // save configuration to file
                m_configfile.SaveConfigurationFile(savefiledialog.FileName);
                // register most recent file
                m_usersettings.addToMostRecentConfigs(savefiledialog.FileName, m_tempfile);
                // The flag is set before Items.Clear, so OnSelectCmbConfigFile ignores the rebuild
                // and does not reload the file just saved.
                m_bUpdatingConfigFile = true;
                // update combo box
                cmbLoggerConfigFile.Items.Clear();
                foreach (string s in m_usersettings.getMostRecentConfigsList())
                {
                    if (System.IO.Path.GetFileNameWithoutExtension(s).Length > 0)
                    {
                        cmbLoggerConfigFile.Items.Add(System.IO.Path.GetFileNameWithoutExtension(s));
                    }
                }
                // Index 0 selects the first rebuilt entry; because this assignment sits inside the
                // guard, it loads nothing.
                cmbLoggerConfigFile.SelectedIndex = 0;
                logDebugMsg("successfully saved config file: " + m_usersettings.getMostRecentConfig());
                m_bUpdatingConfigFile = false;
            }
            else
            {
                // Cancelling leaves the configuration, the recent list and the combo box
                // unchanged.
                logDebugMsg("do not save config file: " + m_usersettings.getMostRecentConfig());
            }
        }

        /// <summary>
        /// Starts an empty configuration. It first offers to save a modified one with channels,
        /// then replaces m_configfile, clears the combo selection and refreshes the views. Finally
        /// it copies the device type from the loaded database into the new configuration.
        /// </summary>
        private void ClickedBtnNewConfigFile(object sender, System.EventArgs e)
        {
            // ask to save current file
            if (m_configfile.IsModified() && (m_configfile.GetNrOfChannels() > 0)) {
                PromptSaveConfig();
            }
            // The old instance is dropped; it survives on disk only if PromptSaveConfig stored it.
            m_configfile = new CConfigurationFile(m_tempfile);
            m_bUpdatingConfigFile = true;
            // -1 clears the shown selection while the guard is set, so no recent file is loaded;
            // LoadConfigChannels also runs inside the guard.
            cmbLoggerConfigFile.SelectedIndex = -1;
            LoadConfigChannels();
            m_bUpdatingConfigFile = false;
            LoadDeviceChannels();
            UpdateGUIElements();
            // update configuration deviceheader
            if (m_devicedatabase != null)
            {
                // With no database loaded, the new configuration's device type stays unset.
                // Otherwise a static-table database records statictable with no name, and any
                // other database records elf with the database's ELF name.
                if (m_devicedatabase.isStaticTableBased())
                {
                    m_configfile.SetDeviceType(configfile_device_t.statictable, null);
                }
                else
                {
                    m_configfile.SetDeviceType(configfile_device_t.elf, m_devicedatabase.getElfName());
                }
            }
        }

        /// <summary>
        /// Selects a device database. OK takes the device chosen in the selection form, Retry opens
        /// a file browser for an XML database, and any other result cancels. A non-empty path then
        /// starts the reload sequence below.
        /// </summary>
        private void ClickedBtnDeviceDatabase(object sender, System.EventArgs e)
        {

            // The form receives the database storage folder and the most recent device path.
            DatabaseSelectionForm databaseform = new DatabaseSelectionForm(m_usersettings.getStoragePathDatabase(), m_usersettings.getMostRecentDevice());
            System.Windows.Forms.DialogResult dialogresult = databaseform.ShowDialog(this);
            string path;
            if (dialogresult == System.Windows.Forms.DialogResult.OK)
            {
                
                path = databaseform.selecteddevice;

            }
            else if (dialogresult == System.Windows.Forms.DialogResult.Retry)
            {
                // path is first set to the most recent device only to choose the browser's start
                // folder; both outcomes of the browser overwrite it.
                path = m_usersettings.getMostRecentDevice();

                // ask for DB.XML file
                System.Windows.Forms.OpenFileDialog openfiledialog = new System.Windows.Forms.OpenFileDialog();
                openfiledialog.Title = strings.txtDlgTitleLoadDatabase;
                // Example: a recent device path such as a file inside some folder opens the
                // browser in that folder; an empty path falls back to the database storage path.
                openfiledialog.InitialDirectory = (string.IsNullOrEmpty(path)) ? m_usersettings.getStoragePathDatabase() : System.IO.Path.GetDirectoryName(path);
                openfiledialog.Filter = strings.txtDlgFilterDatabaseFiles + " (*.xml)|*.xml";
                openfiledialog.FilterIndex = 1;
                openfiledialog.Multiselect = false;
                // only load if file selected
                if (openfiledialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    path = openfiledialog.FileName;
                }
                else
                {
                    // An empty path makes the whole load block below skip.
                    path = string.Empty;
                    logDebugMsg("Database file Dialog Cancelled");
                }
            }
            else
            {
                path = string.Empty;
                logDebugMsg("Database selection Dialog Cancelled");
            }

            // only load if file selected/acknowledged
            if (!string.IsNullOrEmpty(path))
            {
                // LOCK EcuTransfer
                m_bDataTransferECU = true;
                // The pause flag is set first, then the UI thread waits for both background
                // workers. DoEvents is needed because a BackgroundWorker posts its completion to
                // the UI thread, and IsBusy only turns false when that posted completion is
                // processed; without DoEvents this loop would never end.
                while (m_ecujob_connection.IsBusy || m_ecujob_periodic.IsBusy)
                {
                    System.Windows.Forms.Application.DoEvents();
                    // Thread.Yield lets another ready thread run between polls instead of spinning
                    // through the whole time slice.
                    System.Threading.Thread.Yield();
                }

                // reset connection
                ResetConnection();
                // The reset of the connection and of the ECU type happens after the wait, while
                // neither worker is running.
                database_ecutype = ecutype_t.unknown;

                // remove previous configuration first
                m_bUpdatingDeviceDatabase = true;
                logDebugMsg("selected database: " + path);
                // LoadDeviceChannels runs with no database set, before the new database is loaded.
                m_devicedatabase = null;
                LoadDeviceChannels();

                // attempt to load database
                if (LoadDeviceDatabase(path) && (m_devicedatabase != null))
                {
                    // A path counts as loaded only if LoadDeviceDatabase returns true and
                    // m_devicedatabase is also set; otherwise the path is dropped from the recent
                    // devices.
                    m_usersettings.addToMostRecentDevices(path, m_tempfile);
                }
                else
                {
                    m_usersettings.removeMostRecentDevice(path, m_tempfile);
                }

                // update combo box
                cmbDeviceDatabase.Items.Clear();
                // Entries with an empty name are skipped, as in the config box;
                // m_bUpdatingDeviceDatabase keeps OnSelectCmbDeviceDatabase from acting on the
                // rebuild.
                foreach (string s in m_usersettings.getMostRecentDevicesList())
                {
                    if (System.IO.Path.GetFileNameWithoutExtension(s).Length > 0)
                    {
                        cmbDeviceDatabase.Items.Add(System.IO.Path.GetFileNameWithoutExtension(s));
                    }
                }
                // Example: after a successful load the first entry is shown; after a failure the
                // box shows nothing.
                cmbDeviceDatabase.SelectedIndex = (m_devicedatabase != null) ? 0 : -1;
                m_bUpdatingDeviceDatabase = false;

                // force update configuration to Logger ECU
                m_ecustate = ecustate_t.REFRESH_NEEDED;
                // Transfer is released with REFRESH_NEEDED before the configuration channels and
                // the logging speed are refreshed for the new database.
                m_bDataTransferECU = false;
                LoadConfigChannels();
                UpdateGUIloggingSpeed(false);
                UpdateGUIElements();

            }
        }

        /// <summary>
        /// Runs the same reload sequence as ClickedBtnDeviceDatabase for the path at the selected
        /// recent-devices index. Indices outside 0 to 5 and programmatic changes made under the
        /// guard are ignored.
        /// </summary>
        private void OnSelectCmbDeviceDatabase(object sender, System.EventArgs e)
        {
            // only handle user interactions, ignore auto updates
            if (!m_bUpdatingDeviceDatabase)
            {
                // sanity check selection index
                if ((cmbDeviceDatabase.SelectedIndex < 0) || (cmbDeviceDatabase.SelectedIndex > 5))
                {
                    return;
                }

                // select path
                string path = m_usersettings.getMostRecentDevicesList()[cmbDeviceDatabase.SelectedIndex];

                // LOCK EcuTransfer
                m_bDataTransferECU = true;
                // The same wait as in ClickedBtnDeviceDatabase: DoEvents lets the workers' posted
                // completions run so that IsBusy can turn false.
                while (m_ecujob_connection.IsBusy || m_ecujob_periodic.IsBusy)
                {
                    System.Windows.Forms.Application.DoEvents();
                    System.Threading.Thread.Yield();
                }

                // reset connection
                ResetConnection();
                database_ecutype = ecutype_t.unknown;

                // remove previous configuration first
                m_bUpdatingDeviceDatabase = true;
                logDebugMsg("selected database: " + path);
                // The old database is cleared before loading, so a failed load leaves no database
                // set.
                m_devicedatabase = null;
                LoadDeviceChannels();

                // attempt to load database
                if (LoadDeviceDatabase(path) && (m_devicedatabase != null))
                {
                    m_usersettings.addToMostRecentDevices(path, m_tempfile);
                }
                else
                {
                    // A database that failed to load is removed, so the rebuilt box no longer
                    // offers it.
                    m_usersettings.removeMostRecentDevice(path, m_tempfile);
                }

                // update combo box
                cmbDeviceDatabase.Items.Clear();
                foreach (string s in m_usersettings.getMostRecentDevicesList())
                {
                    if (System.IO.Path.GetFileNameWithoutExtension(s).Length > 0)
                    {
                        cmbDeviceDatabase.Items.Add(System.IO.Path.GetFileNameWithoutExtension(s));
                    }
                }
                cmbDeviceDatabase.SelectedIndex = (m_devicedatabase != null) ? 0 : -1;
                m_bUpdatingDeviceDatabase = false;

                // force update configuration to Logger ECU
                m_ecustate = ecustate_t.REFRESH_NEEDED;
                m_bDataTransferECU = false;
                LoadConfigChannels();
                UpdateGUIloggingSpeed(false);
                UpdateGUIElements();
            }
        }

        // ##########
        // Helpers
        // ##########

        private void PromptSaveConfig()
        {
            // Launch File Dialogue for Saving Configuration
            System.Windows.Forms.DialogResult result = System.Windows.Forms.MessageBox.Show(this,
                strings.txtDlgTitleSaveLoggerConfig + " ?",
                strings.txtDlgUnsaved,
                System.Windows.Forms.MessageBoxButtons.YesNo,
                System.Windows.Forms.MessageBoxIcon.Exclamation);

            // ask to save current file
            if (result == System.Windows.Forms.DialogResult.Yes)
            {
                // the most recent config path supplies the default file name
                string recentconfig = m_usersettings.getMostRecentConfig();

                // ask for .spt config file
                var savefiledialog = new System.Windows.Forms.SaveFileDialog();
                // Yes opens a save dialog preset from the most recent config's base name.
                // Cancelling that dialog saves and logs nothing, and the caller continues as
                // before.
                savefiledialog.Title = strings.txtDlgTitleSaveLoggerConfig;
                savefiledialog.InitialDirectory = m_usersettings.getStoragePathConfig();
                savefiledialog.Filter = strings.txtDlgFilterSnapshotFiles + " (*.spt)|*.spt";
                // cleanup most recent file for export default
                if (recentconfig.Length > 0)
                {
                    savefiledialog.FileName = System.IO.Path.GetFileNameWithoutExtension(recentconfig);
                }
                else
                {
                    savefiledialog.FileName = "";
                }
                // only save if file selected
                if (savefiledialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    // The file is written straight from m_configfile, and the recent list is not
                    // updated here.
                    m_configfile.SaveConfigurationFile(savefiledialog.FileName);
                    logDebugMsg("Saved Configuration to: " + savefiledialog.FileName);
                }
            }
            else if (result == System.Windows.Forms.DialogResult.No)
            {
                // YesNo offers no Cancel button, so the caller's load or reset always goes on
                // after this prompt.
                logDebugMsg("Do Not Save Configuration");
            }
        }

        /// <summary>
        /// Offers export of the dump data held in the m_loggeddata fields. The user picks a format,
        /// and a file name built from the dump's timestamp is proposed. On confirmation,
        /// m_exportjob_create is started with the settings; each cancel path instead releases the
        /// ECU transfer pause.
        /// </summary>
        private void PromptExportData()
        {
            // Launch Dialog for Export Type/Options
            DataExportForm dataform;
            string defaultextension = m_usersettings.getStorageExtensionDatalog();
            // The preselected format follows the datalog extension setting, compared upper-cased
            // by prefix. ".mdf" gives MDF, ".mes" gives 2D, and anything else, including an empty
            // setting, gives CSV.
            dataform = new DataExportForm(defaultextension.ToUpper().StartsWith(".MDF") ? dataexport_t.EXPORT_MDF : (defaultextension.ToUpper().StartsWith(".MES") ? dataexport_t.EXPORT_2D : dataexport_t.EXPORT_CSV));
            var result = dataform.ShowDialog(this);
            if (result == System.Windows.Forms.DialogResult.OK)
            {
                // set defaults for export style 
                string path = m_usersettings.getStoragePathDatalog();
                System.DateTime loggeddata_datetime = m_loggeddata_datetime;
                string filename;
                if (dataform.export == dataexport_t.EXPORT_MDF)
                {
                    // The name uses the dump's own timestamp, not the current time. The year is
                    // zero-padded to four digits and the other parts to two, giving the pattern
                    // MDFLog_YYYYMMDD_hhmmss.mdf; 2D and CSV use the same layout.
                    filename = string.Format("MDFLog_{0:0000}{1:00}{2:00}_{3:00}{4:00}{5:00}.mdf",
                        loggeddata_datetime.Year, loggeddata_datetime.Month, loggeddata_datetime.Day, loggeddata_datetime.Hour, loggeddata_datetime.Minute, loggeddata_datetime.Second);
                }
                else if (dataform.export == dataexport_t.EXPORT_2D)
                {
                    filename = string.Format("2DLog_{0:0000}{1:00}{2:00}_{3:00}{4:00}{5:00}.mes",
                        loggeddata_datetime.Year, loggeddata_datetime.Month, loggeddata_datetime.Day, loggeddata_datetime.Hour, loggeddata_datetime.Minute, loggeddata_datetime.Second);
                }
                else
                {
                    filename = string.Format("CSVLog_{0:0000}{1:00}{2:00}_{3:00}{4:00}{5:00}.csv",
                        loggeddata_datetime.Year, loggeddata_datetime.Month, loggeddata_datetime.Day, loggeddata_datetime.Hour, loggeddata_datetime.Minute, loggeddata_datetime.Second);
                }
                // The job argument below reads this field rather than dataform.export.
                m_loggeddata_export = dataform.export;

                // ask for file name/location for export
                var savefiledialog = new System.Windows.Forms.SaveFileDialog();
                savefiledialog.Title = strings.txtDlgTitleSaveLoggerData;
                savefiledialog.InitialDirectory = path;
                // The filter offers only the extension of the chosen format.
                savefiledialog.Filter = (dataform.export == dataexport_t.EXPORT_MDF) ? (strings.txtDlgFilterMDFFiles + " (*.mdf)|*.mdf")
                    : ((dataform.export == dataexport_t.EXPORT_2D) ? (strings.txtDlgFilter2DFiles + " (*.mes)|*.mes") : (strings.txtDlgFilterCSVFiles + " (*.csv)|*.csv"));
                savefiledialog.FileName = filename;
                if (savefiledialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {

                    // register most recent file
                    m_usersettings.setMostRecentDatalog(savefiledialog.FileName, m_tempfile);

                    // create the selected data format
                    var arg = new argExportJobCreate();
                    // The export job receives the firmware name, the lap table and the dump
                    // timestamp split into separate fields, in addition to the target path and
                    // format.
                    arg.export = m_loggeddata_export;
                    arg.path = savefiledialog.FileName;
                    arg.ecuinfo = m_configfile.GetFirmwareName();
                    arg.laptimetable = m_configfile.GetLapTable();
                    arg.year = loggeddata_datetime.Year;
                    arg.month = loggeddata_datetime.Month;
                    arg.day = loggeddata_datetime.Day;
                    arg.hour = loggeddata_datetime.Hour;
                    arg.minute = loggeddata_datetime.Minute;
                    arg.sec = loggeddata_datetime.Second;

                    //lock EcuTransfer
                    m_bDataTransferECU = true;

                    // The status turns orange while the export runs; the pause flag set just above
                    // stays set when this method returns.
                    logDebugMsg((dataform.export == dataexport_t.EXPORT_MDF) ? "Start Creating MDF" : ( (dataform.export == dataexport_t.EXPORT_2D) ? "Start Creating 2D Files" : "Start Creating CSV"));
                    txtStatusMsg.Text = (dataform.export == dataexport_t.EXPORT_MDF) ? strings.txtStatusCreatingMDF : ((dataform.export == dataexport_t.EXPORT_2D) ? strings.txtStatusCreating2D : strings.txtStatusCreatingCSV);
                    txtStatusMsg.BackColor = System.Drawing.Color.Orange;
                    // RunWorkerAsync throws InvalidOperationException if m_exportjob_create is
                    // still busy; otherwise the work runs on a pool thread with arg as its
                    // argument.
                    m_exportjob_create.RunWorkerAsync(arg);
                }
                else
                {
                    // Force DataTransfer Resume if Paused
                    m_ecustate = ecustate_t.REFRESH_NEEDED;
                    // Cancelling the file dialog releases the pause here, because no job was
                    // started.
                    m_bDataTransferECU = false;
                }
            }
            else
            {
                logDebugMsg("Data Export Dialog Cancelled");
                // Force DataTransfer Resume if Paused
                m_ecustate = ecustate_t.REFRESH_NEEDED;
                // Cancelling the format dialog also releases the pause, together with the refresh
                // request.
                m_bDataTransferECU = false;
            }
            // Runs on every path, including right after the export job has only been started.
            UpdateGUIElements();
        }
    }
}
