/*
 * Periodically works out the ECU connection and logger state and shows it in the form.
 * PeriodicTimer100Msec builds the state in a local copy on each call. It connects to the comm
 * server, checks the USB-CAN interface and loads CAN settings from the device database once per
 * connection. It starts the connection job until a static table address is known, then reads the
 * erase/run values and ECU types to pick a state and starts the periodic job. Only when the state
 * changes does it log, restyle the status text, call ResetConnection for the unconnected states
 * and call UpdateGUIElements. ResetConnection puts back the sentinel values the tick tests for,
 * and UpdateGUIElements enables controls from the state and transfer flags.
 */
using System;
using System.IO;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;


namespace ECULogger
{
	public partial class CMainForm : System.Windows.Forms.Form
	{
		private void PeriodicTimer100Msec(System.Object sender, EventArgs e)
		{
    		// Work on a local copy so the change block at the end can compare it with m_ecustate
    		// and act only once per transition.
    		ecustate_t ecustate = this.m_ecustate;
    		// Collected along the way but logged only if the state actually changes, so repeated
    		// ticks in one state do not flood the log.
    		string debugstring = string.Empty;
    		
    		// While a data transfer runs, nothing is checked; the local state equals m_ecustate,
    		// so the change block below is skipped too.
    		if (m_bDataTransferECU == false)
    		{
		        if (m_devicedatabase != null) //if we have a database, connect to ECU
		        {
		            if (m_ecbclient != null)
		            {
		                try
		                {
		                    // The whole ECU update is skipped on ticks where either background job
		                    // is still busy, so the state is only re-evaluated between job runs.
		                    if ((this.m_ecujob_connection.IsBusy == false) && (this.m_ecujob_periodic.IsBusy == false))
		                    {
		                        if (m_ecbclient.IsInterfaceConnected())
		                        {
		                            // Once the interface is present, leftover "no interface" or
		                            // "no database" states become DISCONNECTED so the code below
		                            // treats this as a fresh connection.
		                            if ((ecustate == ecustate_t.ECU_NOEFIINTERFACE) || (ecustate == ecustate_t.ECU_NODATABASE))
		                                ecustate = ecustate_t.ECU_DISCONNECTED;
		
		
		                            // ResetConnection sets these three to -1, so all database
		                            // parameters are reloaded and the CAN filter reconfigured once
		                            // after every reset rather than on every tick.
		                            if ((database_canaddr_reception == -1) || (database_canaddr_transmit == -1) || (database_canspeed == -1))
		                            {
		                                database_canaddr_reception = m_devicedatabase.getCANIDEcuToPc();
		                                database_canaddr_transmit = m_devicedatabase.getCANIDPcToEcu();
		                                database_canspeed = m_devicedatabase.getDeviceBitRate();
		                                database_isBigEndian = !m_devicedatabase.isMicrochipLittleEndian();
		                                database_memorysize = m_devicedatabase.getDataloggerMemorySize();
		                                database_pagesize = m_devicedatabase.getDataloggerPageSize();
		                                database_maxchannels = m_devicedatabase.getDataloggerMaxChannels();
		                                database_ecutype = m_devicedatabase.GetDatabaseEcuType();
		
		                                // The filter is set up for the ECU-to-PC identifier only;
		                                // the PC-to-ECU identifier is stored but not used here.
		                                if (m_devicedatabase.isCANIDExtended())
		                                {
		                                    // 0x1FFFFFFF covers all 29 bits of an extended CAN
		                                    // identifier.
		                                    m_ecbclient.SetExtCANSettings(database_canaddr_reception, 0x1FFFFFFF, database_canspeed);
		                                    logDebugMsg(String.Format("periodic set ext CAN settings: CANID<0x{0:x8}>, MASK<0x1FFFFFFF>, bitrate<{1}bit/sec>", database_canaddr_reception, database_canspeed));
		                                }
		                                else
		                                {
		                                    // 0x7FF covers all 11 bits of a standard CAN
		                                    // identifier.
		                                    m_ecbclient.SetStdCANSettings(database_canaddr_reception, 0x7FF, database_canspeed);
		                                    logDebugMsg(String.Format("periodic set std CAN settings: CANID<0x{0:x3}>, MASK<0x7FF>, bitrate<{1}bit/sec>", database_canaddr_reception, database_canspeed));
		                                }
		                            }
		
		                            // uint.MaxValue is the sentinel ResetConnection stores; while
		                            // it holds, the state stays DISCONNECTED, the connection job
		                            // is started and the periodic job is not.
		                            if (statictable_address == uint.MaxValue)
		                            {
		                                ecustate = ecustate_t.ECU_DISCONNECTED;
		                                if (this.m_ecujob_connection.IsBusy == false)
		                                    this.m_ecujob_connection.RunWorkerAsync();
		                            }
		                            else
		                            {
                                        // device_ecutype is nullable and null until read from the
                                        // ECU; in that case the state is left as it is and only
                                        // the periodic job runs.
                                        if (device_ecutype != null)
                                        {
                                        // A device type that is unknown or differs from the
                                        // database type skips the logger decoding and gives
                                        // ECU_UNKNOWNSTATE in the else below.
                                        if ((device_ecutype != ecutype_t.unknown) && (device_ecutype == database_ecutype))
                                        {
		                                    // The filtered clear value that means erasing is 1 for
		                                    // euro4 and 2 for every other type. Once ERASING, only
		                                    // a value of 0 leaves it (to UNKNOWNSTATE); e.g. a
		                                    // non-euro4 ECU reporting 1 matches neither branch and
		                                    // stays ERASING.
		                                    if (database_ecutype == ecutype_t.euro4 ? clearlogger_filtered == 1 : clearlogger_filtered == 2 )
		                                        ecustate = ecustate_t.ECU_ERASING;
		                                    else if (clearlogger_filtered == 0 && ecustate == ecustate_t.ECU_ERASING)
		                                        ecustate = ecustate_t.ECU_UNKNOWNSTATE;
		
		                                    // A run value of 0 gives STANDBY and 1 gives RUNNING;
		                                    // any other value, such as -1 after a reset, keeps the
		                                    // current state.
		                                    if (ecustate != ecustate_t.ECU_ERASING)
		                                    {
		                                        if (runlogger_filtered == 0)
		                                            ecustate = ecustate_t.ECU_STANDBY;
		                                        else if (runlogger_filtered == 1)
		                                            ecustate = ecustate_t.ECU_RUNNING;
		
		                                        // Resetting to -1 makes the first progress value of
		                                        // the next erase differ from it, so that value is
		                                        // always written.
		                                        prev_percentage_erased = -1; //force update of status msg the next time logger is erasing
		                                    }
		                                    else if (percentage_erased >= 0 && prev_percentage_erased != percentage_erased)
		                                    {
		                                        // Reached only while ERASING with a progress value
		                                        // that moved since the last write; negative values
		                                        // mean no progress feedback and leave the text
		                                        // alone.
		                                        txtStatusMsg.Text = string.Format("{0}... ({1}%)", strings.txtStatusErasingLogger, percentage_erased);
		                                        logDebugMsg(string.Format("ECU state updated: ECU Connected, Logger erasing data... ({0}%)", percentage_erased));
		                                        // Remembering the shown value keeps the text and log
		                                        // from being rewritten on ticks where the percentage
		                                        // did not change.
		                                        prev_percentage_erased = percentage_erased;
		                                    }
		
		                                    // A DISCONNECTED state that survived the steps above
		                                    // (not erasing, run value neither 0 nor 1) becomes
		                                    // UNKNOWNSTATE, because the ECU is connected but its
		                                    // logger state is not yet known.
		                                    if (ecustate == ecustate_t.ECU_DISCONNECTED)
		                                        ecustate = ecustate_t.ECU_UNKNOWNSTATE;
		                                    else if (ecustate == ecustate_t.ECU_RUNNING)
		                                    {
		                                        // The -1 sentinels from ResetConnection and a zero
		                                        // frame size fail this test, which also keeps the
		                                        // division below from dividing by zero.
		                                        if ((logger_framesize > 0) && (logger_frametime > 0) && (logger_usedmemory > -1))
		                                        {
		                                            // Free memory divided by the frame size gives whole
		                                            // frames. Times the frame time and divided by 1000
		                                            // this gives seconds.
		                                            // Example: 8,388,608 bytes of memory with 388,608
		                                            // used leaves 8,000,000. With 100-byte frames that
		                                            // is 80,000 frames. At a frame time of 100 this
		                                            // gives 8,000 s, shown as "02:13:20". The product is
		                                            // formed in long so the multiplication cannot
		                                            // overflow int.
		                                            uint remaining = (uint)(((long)((database_memorysize - logger_usedmemory) / logger_framesize) * logger_frametime) / 1000);
		
		                                            //Round all values
		                                            uint remainingsec = remaining % 60; remaining = remaining / 60;
		                                            // Example of the split: 90,061 s leaves 1 s and
		                                            // 1,501 min, then 1 min and 25 h, then 1 h and 1
		                                            // day, shown as "1d 01:01:01".
		                                            uint remainingmins = remaining % 60; remaining = remaining / 60;
		                                            // Hours wrap at 24, and whatever is left after that
		                                            // division is whole days.
		                                            uint remaininghours = remaining % 24; remaining = remaining / 24;
		                                            uint remainingdays = remaining;
		
		                                            // The day prefix appears only from one full day on;
		                                            // 8,000 s is shown without it as "02:13:20".
		                                            string timestring = (remainingdays > 0 ? string.Format("{0}d ", remainingdays) : "") +
		                                                                 string.Format("{0:00}:{1:00}:{2:00}", remaininghours, remainingmins, remainingsec);
		
		                                            // Written on every tick while running, unlike the
		                                            // one-off texts in the change block below, so the
		                                            // remaining time keeps counting down as memory
		                                            // fills.
		                                            txtStatusMsg.Text = strings.txtStatusRunningLogger + " (" + strings.txtStatusRemaingCaptureTime + ": " + timestring + ")";
		                                        }
		                                        else
		                                            txtStatusMsg.Text = strings.txtStatusRunningLogger;
		                                    }
		                                    else if (ecustate == ecustate_t.ECU_STANDBY)
		                                    {
		                                        // Same guard and remaining-time formula as the
		                                        // RUNNING branch, only the status text prefix
		                                        // differs.
		                                        if ((logger_framesize > 0) && (logger_frametime > 0) && (logger_usedmemory > -1))
		                                        {
		                                            uint remaining = (uint)(((long)((database_memorysize - logger_usedmemory) / logger_framesize) * logger_frametime) / 1000);
		
		                                            //Round all values
		                                            uint remainingsec = remaining % 60; remaining = remaining / 60;
		                                            uint remainingmins = remaining % 60; remaining = remaining / 60;
		                                            uint remaininghours = remaining % 24; remaining = remaining / 24;
		                                            uint remainingdays = remaining;
		
		                                            string timestring = (remainingdays > 0 ? string.Format("{0}d ", remainingdays) : "") +
		                                                                 string.Format("{0:00}:{1:00}:{2:00}", remaininghours, remainingmins, remainingsec);
		
		                                            // Written on every tick in standby, so the time
		                                            // follows changes in used memory.
		                                            txtStatusMsg.Text = strings.txtStatusStandbyLogger + " (" + strings.txtStatusRemaingCaptureTime + ": " + timestring + ")";
		                                        }
		                                        else
		                                            txtStatusMsg.Text = strings.txtStatusStandbyLogger;
		
		                                    }
		                                } else
		                                    ecustate = ecustate_t.ECU_UNKNOWNSTATE;
                                        }


		                                // The periodic job gets a flag saying whether the ECU
		                                // still counts as disconnected; it is started on every
		                                // tick with a known static table address, including ones
		                                // where device_ecutype is null.
		                                if (this.m_ecujob_periodic.IsBusy == false)
		                                    this.m_ecujob_periodic.RunWorkerAsync(ecustate == ecustate_t.ECU_DISCONNECTED);
		                            }
		
		
		                            //update database/device ecu information
		                            if (database_ecutype != ecutype_t.unknown)
		                            {
		                                // The database label is rewritten on every tick from
		                                // database_ecutype, which is refreshed whenever the CAN
		                                // settings are reloaded.
		                                switch(database_ecutype)
		                                {
                                            case ecutype_t.euro2plus: //EURO2 PLUS
		                                        txtDatabaseEcuType.Text = "Database: EURO2 PLUS";
                                                break;

		                                    case ecutype_t.euro4: //EURO4
		                                        txtDatabaseEcuType.Text = "Database: EURO4";
		                                        break;
		
		                                    case ecutype_t.euro5: //EURO5
		                                        txtDatabaseEcuType.Text = "Database: EURO5";
		                                        break;
		
		                                    case ecutype_t.euro6_12: //EURO6/EURO12
		                                        txtDatabaseEcuType.Text = "Database: EURO6/12";
		                                        break;

		                                    case ecutype_t.euro8: //EURO 8
		                                        txtDatabaseEcuType.Text = "Database: EURO8";
		                                        break;

		                                    case ecutype_t.euro8plus: //EURO 8 PLUS
		                                        txtDatabaseEcuType.Text = "Database: EURO8 PLUS";
		                                        break;

		                                    case ecutype_t.efr18:
		                                        txtDatabaseEcuType.Text = "Database: EURO12 (EFR18)";
		                                        break;

		                                    default:
		                                        txtDatabaseEcuType.Text = "Database: " + strings.txtUnknownType;
		                                        break;
		                                }
		
		                                // The device type comes from the ECU and stays null until
		                                // read, so the device label and the type check are only
		                                // filled in after that.
		                                if (device_ecutype != null)
		                                {
		                                    switch (device_ecutype)
		                                    {
		                                        // An ECU reporting an unknown type shows the ECU
		                                        // error in red and skips the database comparison
		                                        // below.
		                                        case ecutype_t.unknown:
		                                            txtDeviceEcuType.Text = "ECU: " + strings.txtUnknownType;
		                                            txtEcuTypeVerification.Text = strings.txtEcuTypeVerificationErrECU;
		                                            txtEcuTypeVerification.BackColor = Color.IndianRed;
		                                            break;

                                            case ecutype_t.euro2plus: //EURO2 PLUS
		                                                txtDeviceEcuType.Text = "ECU: EURO2 PLUS";
                                                    break;

		                                        case ecutype_t.euro4: //EURO4
		                                            txtDeviceEcuType.Text = "ECU: EURO4";
		                                            break;
		
		                                        case ecutype_t.euro5: //EURO5
		                                            txtDeviceEcuType.Text = "ECU: EURO5";
		                                            break;
		
		                                        case ecutype_t.euro6_12: //EURO6/EURO12
		                                            txtDeviceEcuType.Text = "ECU: EURO6/12";
		                                            break;

		                                        case ecutype_t.euro8: //EURO 8
		                                            txtDeviceEcuType.Text = "ECU: EURO8";
		                                            break;

		                                        case ecutype_t.euro8plus: //EURO 8 PLUS
		                                            txtDeviceEcuType.Text = "ECU: EURO8 PLUS";
		                                            break;

		                                        case ecutype_t.efr18:
		                                            txtDeviceEcuType.Text = "ECU: EURO12 (EFR18)";
		                                            break;

		                                        default:
		                                            txtDeviceEcuType.Text = "ECU: " + strings.txtUnknownType;
		                                            break;
		                                    }
		
		                                    // Only a known device type is compared with the
		                                    // database type; a match is green and a mismatch red.
		                                    if (device_ecutype != ecutype_t.unknown)
		                                    {
		                                    if (database_ecutype == device_ecutype)
		                                    {
		                                        txtEcuTypeVerification.Text = strings.txtEcuTypeVerificationOK;
		                                        txtEcuTypeVerification.BackColor = Color.LightGreen;
		                                    }
		                                    else
		                                    {
		                                        txtEcuTypeVerification.Text = strings.txtEcuTypeVerificationErrDb;
		                                        txtEcuTypeVerification.BackColor = Color.IndianRed;
		                                    }
		                                    }
		                                }
		                                else
		                                {
		                                    // Before the device type is read, the verification
		                                    // text depends on the state: "verifying" while
		                                    // UNKNOWNSTATE, "waiting" otherwise.
		                                    txtDeviceEcuType.Text = "ECU: ???";
		                                    if (ecustate == ecustate_t.ECU_UNKNOWNSTATE)
		                                        txtEcuTypeVerification.Text = strings.txtEcuTypeVerifying;
		                                    else
		                                        txtEcuTypeVerification.Text = strings.txtEcuTypeVerificationWait;
		                                }
		                            }
		                            else
		                            {
		                                // A database of unknown type cannot be verified against
		                                // the ECU, whatever the device reports.
		                                txtDatabaseEcuType.Text = "Database: " + strings.txtUnknownType;
		                                txtEcuTypeVerification.Text = strings.txtEcuTypeVerificationErrUnknown;
		                            }
		                        }
		                        else
		                        {
		                            // With the interface unplugged, the client is replaced, so the
		                            // next tick checks the interface through a newly constructed
		                            // client.
		                            ecustate = ecustate_t.ECU_NOEFIINTERFACE;
		                            m_ecbclient = new CEcbClient();
		                        }
		                    }
		                }
		                catch (ApplicationException ex)
		                {
		                    // Any ApplicationException in the connected path gives DISCONNECTED;
		                    // if the state was something else, the change block resets the
		                    // connection.
		                    ecustate = ecustate_t.ECU_DISCONNECTED;
		                    debugstring = ex.Message;
		                }
		            }
		            else
		            {
		                try
		                {
		                    // With no client yet, one is created here; if construction or the
		                    // interface check throws, the client is set back to null so the next
		                    // tick retries.
		                    m_ecbclient = new CEcbClient();
		                    if (m_ecbclient.IsInterfaceConnected())
		                    {
		                        ecustate = ecustate_t.ECU_DISCONNECTED;
		                        // Logged only if this outcome changes the state.
		                        debugstring = string.Format("succesfully connected to ELVENO comm server, installation path: {0}\n" +
		                                                    "ELVENO USB-CAN Interface connected", m_ecbclient.commServerPath);
		                    }
		                    else
		                    {
		                        ecustate = ecustate_t.ECU_NOEFIINTERFACE;
		                        debugstring = string.Format("succesfully connected to ELVENO comm server, installation path: {0}\n" +
		                                                    "No ELVENO USB-CAN Interface found", m_ecbclient.commServerPath);
		                    }
		                }
		                catch (ApplicationException ex)
		                {
		                    m_ecbclient = null;
		                    // No comm server: the client is dropped so the next tick tries to
		                    // create a new one.
		                    ecustate = ecustate_t.ECU_NOCOMMSERVER;
		                    debugstring = ex.Message;
		                }
		            }
		
		            //Check if device database has been updated
		            if (File.Exists(m_usersettings.getMostRecentDevice()))
		            {
		                DateTime dateModified = File.GetLastWriteTime(m_usersettings.getMostRecentDevice());
		                // A last-write time later than the stored time counts as an update; equal
		                // or older times are ignored.
		                if (dateModified > m_lastModifiedDatabase)
		                {
		                    logDebugMsg(String.Format("device database has been modified: {0} (new time stamp {1}, old timestamp: {2})", m_usersettings.getMostRecentDevice(), dateModified, m_lastModifiedDatabase));
		                    // The flag stays set only for the duration of LoadDeviceDatabase.
		                    m_bUpdatingDeviceDatabase = true;
		                    // The warning is shown only when LoadDeviceDatabase returns true.
		                    if (LoadDeviceDatabase(m_usersettings.getMostRecentDevice()))
		                        MessageBox.Show(this, strings.txtWarningDatabaseModified, strings.txtWarning, MessageBoxButtons.OK, MessageBoxIcon.Warning);
		                    m_bUpdatingDeviceDatabase = false;
		
		                    // Channels are reloaded and controls refreshed after every reload
		                    // attempt, whether or not the load succeeded.
		                    LoadConfigChannels();
		
		                    UpdateGUIElements();
		                }
		            }
		        }
		        else
		        {
		            // Without a database the ECU is never queried; only the comm server and
		            // interface are checked, giving NODATABASE or NOEFIINTERFACE.
		            if (m_ecbclient == null)
		            {
		                try
		                {
		                    m_ecbclient = new CEcbClient();
		                    if (m_ecbclient.IsInterfaceConnected())
		                    {
		                        // The interface is present but nothing can be done with the ECU
		                        // until a database is loaded.
		                        ecustate = ecustate_t.ECU_NODATABASE;
		                        debugstring = string.Format("succesfully connected to ELVENO comm server, installation path: {0}\n" +
		                                                    "ELVENO USB-CAN Interface connected", m_ecbclient.commServerPath);
		                    }
		                    else
		                    {
		                        ecustate = ecustate_t.ECU_NOEFIINTERFACE;
		                        debugstring = string.Format("succesfully connected to ELVENO comm server, installation path: {0}\n" +
		                                                    "No ELVENO USB-CAN Interface found", m_ecbclient.commServerPath);
		                    }
		                }
		                catch (ApplicationException ex)
		                {
		                    m_ecbclient = null;
		                    ecustate = ecustate_t.ECU_NOCOMMSERVER;
		                    debugstring = ex.Message;
		                }
		            }
		            else
		            {
		                // An existing client goes through the same interface check; a failure
		                // drops it so it is recreated on a later tick.
		                try
		                {
		                    if (m_ecbclient.IsInterfaceConnected())
		                    {
		                        ecustate = ecustate_t.ECU_NODATABASE;
		                        debugstring = string.Format("succesfully connected to ELVENO comm server, installation path: {0}\n" +
		                                                    "ELVENO USB-CAN Interface connected", m_ecbclient.commServerPath);
		                    }
		                    else
		                    {
		                        ecustate = ecustate_t.ECU_NOEFIINTERFACE;
		                        debugstring = string.Format("succesfully connected to ELVENO comm server, installation path: {0}\n" +
		                                                    "No ELVENO USB-CAN Interface found", m_ecbclient.commServerPath);
		                    }
		                }
		                catch (ApplicationException ex)
		                {
		                    m_ecbclient = null;
		                    ecustate = ecustate_t.ECU_NOCOMMSERVER;
		                    debugstring = ex.Message;
		                }
		            }
		        }
    		}
    		

    		// Everything from here runs once per state transition, not on every tick.
    		if (ecustate != this.m_ecustate) //print debug string each time ecustate has changed
    		{
    		    // An empty debug string, e.g. after a state change found in the connected path
    		    // without an exception, is not logged.
    		    if (!string.IsNullOrEmpty(debugstring))
    		        logDebugMsg(debugstring);


    			// Stored before the status texts are chosen, since ResetConnection and
    			// UpdateGUIElements below read m_ecustate.
    			this.m_ecustate = ecustate;

				if (this.m_ecustate == ecustate_t.ECU_NOCOMMSERVER)
				{
					txtStatusMsg.Text = strings.txtStatusCommServerOffline;
					txtStatusMsg.BackColor = Color.IndianRed;
					logDebugMsg("ECU state updated: No ELVENO Communication server found");
				}
    			else if (this.m_ecustate == ecustate_t.ECU_NOEFIINTERFACE)
				{
					txtStatusMsg.Text = strings.txtStatusInterfaceMissing;
					txtStatusMsg.BackColor = Color.IndianRed;
					logDebugMsg("ECU state updated: No ELVENO USB-CAN Interface found");
				}
    			else if (this.m_ecustate == ecustate_t.ECU_NODATABASE)
				{
					txtStatusMsg.Text = strings.txtStatusNoDatabase;
					txtStatusMsg.BackColor = SystemColors.Control;
					logDebugMsg("ECU state updated: No Database loaded");
				}
    			else if (this.m_ecustate == ecustate_t.ECU_UNKNOWNSTATE)
    			{
    			    // An ECU that has reported an unknown type shows "unknown state"; a device
    			    // type still null or of a known type shows "connecting".
    			    if ((device_ecutype != null) && (device_ecutype == ecutype_t.unknown))
    			    {
				        txtStatusMsg.Text = strings.txtStatusUnknownECUState;
				        txtStatusMsg.BackColor = Color.LightYellow;
				        logDebugMsg("ECU state updated: ECU Connected, unknown state");
    			    }
    			    else
				    {
				        txtStatusMsg.Text = strings.txtStatusConnectingECU;
				        txtStatusMsg.BackColor = Color.LightYellow;
				        logDebugMsg("ECU state updated: ECU Connecting");
				    }
    			}
    			else if (this.m_ecustate == ecustate_t.ECU_STANDBY)
				{
					// STANDBY and RUNNING only get a colour here; their status text is written on
					// each tick in the connected path above.
					txtStatusMsg.BackColor = SystemColors.Control;
					logDebugMsg("ECU state updated: ECU Connected, Logger in standby");
				}
    			else if (this.m_ecustate == ecustate_t.ECU_RUNNING)
				{
					txtStatusMsg.BackColor = Color.LightGreen;
					logDebugMsg("ECU state updated: ECU Connected, Logger running");
				}
    			else if (this.m_ecustate == ecustate_t.ECU_ERASING)
				{
				    // A negative percentage means the ECU gives no erase progress, so a fixed
				    // no-feedback text is shown instead.
				    if (percentage_erased < 0)
				    {
				        txtStatusMsg.Text = strings.txtStatusErasingLogger + "... (" + strings.txtStatusErasingNoFeedback + ")";
				        logDebugMsg("ECU state updated: ECU Connected, Logger erasing data... (could take a minute)");
				    }
				    else
				    {
				        txtStatusMsg.Text = string.Format("{0}... ({1}%)", strings.txtStatusErasingLogger, percentage_erased);
				        logDebugMsg(string.Format("ECU state updated: ECU Connected, Logger erasing data... ({0}%)", percentage_erased));
				        // Stores the shown value so the per-tick update above writes again only
				        // when the percentage moves.
				        prev_percentage_erased = percentage_erased;
				    }
					txtStatusMsg.BackColor = Color.LightBlue;
				}
				else if (this.m_bPitlaneModeActive)
				{
					// Reached for every state not handled above, such as DISCONNECTED; pitlane
					// mode only changes the text shown for it.
					txtStatusMsg.Text = strings.txtStatusPitlaneMode;
					txtStatusMsg.BackColor = SystemColors.Control;
					logDebugMsg("ECU state updated: pitlane mode, waiting for ecu...");
				}
				else
				{
					txtStatusMsg.Text = strings.txtStatusNoECU;
					txtStatusMsg.BackColor = SystemColors.Control;
					logDebugMsg("ECU state updated: No ECU connected");
				}

				// These states mean no usable ECU link, so the cached addresses and filter state
				// are cleared; because this is inside the change block, it happens once per entry.
				if ((this.m_ecustate == ecustate_t.ECU_NOCOMMSERVER) ||
				    (this.m_ecustate == ecustate_t.ECU_NOEFIINTERFACE) ||
				    (this.m_ecustate == ecustate_t.ECU_NODATABASE) ||
				    (this.m_ecustate == ecustate_t.ECU_DISCONNECTED))
				{
				    ResetConnection();
				}

				// Button states depend on m_ecustate, so they are recomputed after every
				// transition.
				UpdateGUIElements();
			}
		}

		/// <summary>
		/// Puts back the sentinel values PeriodicTimer100Msec tests: -1 CAN settings make the next
		/// connected tick reload the database parameters, and uint.MaxValue addresses make it start
		/// the connection job again.
		/// </summary>
		private void ResetConnection()
		{
			database_canaddr_reception = -1;
			database_canaddr_transmit = -1;
			database_canspeed = -1;
			database_isBigEndian = true; //Microchip is default endianness

			// Every ECU memory address gets uint.MaxValue as its "not yet known" marker.
			statictable_address = uint.MaxValue;
			clearlogger_address = uint.MaxValue;
			stoplogger_address = uint.MaxValue;
			runstate_address = uint.MaxValue;
			configsetup_address = uint.MaxValue;
			channelinfo_address = uint.MaxValue;
			datastart_address = uint.MaxValue;
			dataend_address = uint.MaxValue;
			firmwarename_address = uint.MaxValue;
			erasefeedback_address = uint.MaxValue;

			// The state histories return to their initial contents with the index at 0, and the
			// filtered values go to -1 so neither the erase nor the run branch fires until new
			// readings arrive.
			clearlogger_states = new byte[] {2, 2, 0, 0, 0};
			clearlogger_states_index = 0;
			clearlogger_filtered = -1;
			// -1 makes the ERASING status show the no-feedback text until progress is reported.
			percentage_erased = -1;
			prev_percentage_erased = -1;
			runlogger_states = new byte[] {0, 0, 0, 1, 1};
			runlogger_states_index = 0;
			runlogger_filtered = -1;
			// -1 for frame size, frame time and used memory makes the remaining-time guard fail,
			// so only the plain running or standby text is shown.
			logger_framesize = -1;
			logger_frametime = -1;
			logger_usedmemory = -1;

			// null makes the tick show "ECU: ???" and skip logger decoding until the type is read
			// again.
			device_ecutype = null;
			txtEcuTypeVerification.BackColor = SystemColors.Control;
			txtEcuTypeVerification.Text = "";
			txtDeviceEcuType.Text = "ECU: " + strings.txtUnknownType;

			m_ecuconfigfile.resetRealTimeData();
			CConfigurationFile.channelinfo_t ch;
			int nrchannels = m_configfile.GetNrOfChannels();
			// Each channel's address is cleared to uint.MaxValue while keeping its size, so
			// addresses must be looked up again after reconnecting.
			for (int chidx = 0; chidx < nrchannels; chidx++)
			{
				ch = m_configfile.GetChannel(chidx);
				m_configfile.UpdateChannelAddress(chidx, uint.MaxValue, ch.channelSize, uint.MaxValue);
			}

			nrchannels = m_configfile.GetNrOfOffsetCorrChannels();
			// The list view is indexed by offset-correction channel index, so its rows must line
			// up with the configuration's offset channels; column 2 is reset to "-".
			for (int chidx = 0; chidx < nrchannels; chidx++)
			{
				lstViewOffsetCorrChannels.Items[chidx].SubItems[2].Text = "-";
			}
		}

		/// <summary>
		/// Enables and disables controls from m_ecustate, the transfer flags and the loaded
		/// database and configuration; called after each state change, database reload and
		/// connection reset.
		/// </summary>
		private void UpdateGUIElements()
		{
			// A positive database limit is used, otherwise DefaultMaxChannels; the byte limit is
			// half of it, e.g. 32 channels allow 16 bytes and 31 allow 15 by integer division.
			uint maxchannels = (uint)(database_maxchannels > 0 ? database_maxchannels : DefaultMaxChannels);
			uint maxbytes = (uint)(database_maxchannels > 0 ? database_maxchannels/2 : DefaultMaxChannels / 2);

			// ECU buttons need both a client and a database; otherwise all five are disabled
			// below.
			if ((m_ecbclient != null) && (m_devicedatabase != null))
			{
				// Reading the configuration is also allowed while ERASING, which the data-read and
				// write buttons do not allow.
				if ((m_bDataTransferECU == false) && ((m_ecustate == ecustate_t.ECU_RUNNING) || (m_ecustate == ecustate_t.ECU_STANDBY) || (m_ecustate == ecustate_t.ECU_UNKNOWNSTATE) || (m_ecustate == ecustate_t.ECU_ERASING)))
					btnReadECUConfig.Enabled = true;
				else
					btnReadECUConfig.Enabled = false;

				// During a transfer this button stays enabled only if that transfer is a forward
				// logger read.
				if ((m_bDataTransferECU == false || (m_bReadingLoggerDataECU && !m_loggeddata_reversed)) && ((m_ecustate == ecustate_t.ECU_RUNNING) || (m_ecustate == ecustate_t.ECU_STANDBY) || (m_ecustate == ecustate_t.ECU_UNKNOWNSTATE)))
					btnReadData.Enabled = true;
				else
					btnReadData.Enabled = false;
				
				// The reverse button mirrors the forward one: during a transfer it stays enabled
				// only for a reversed logger read.
				if ((m_bDataTransferECU == false || (m_bReadingLoggerDataECU && m_loggeddata_reversed)) && ((m_ecustate == ecustate_t.ECU_RUNNING) || (m_ecustate == ecustate_t.ECU_STANDBY) || (m_ecustate == ecustate_t.ECU_UNKNOWNSTATE)))
					btnReadDataReverse.Enabled = true;
				else
					btnReadDataReverse.Enabled = false;

				// The pitlane read needs only an interface and a database, so it is also enabled
				// when DISCONNECTED; during a transfer it stays enabled only for a pitlane logger
				// read.
				if ((m_bDataTransferECU == false || (m_bReadingLoggerDataECU && m_bPitlaneModeActive)) && (m_ecustate != ecustate_t.ECU_NOEFIINTERFACE) && (m_ecustate != ecustate_t.ECU_NODATABASE))
					btnReadDataPitlane.Enabled = true;
				else
					btnReadDataPitlane.Enabled = false;
				// Writing needs a configuration that fits the channel limit and the per-rate byte limit, no running transfer
				// and an ECU that is not erasing.
				if ((m_configfile.IsConfigurationValid(maxchannels, maxbytes)) && (m_bDataTransferECU == false) && ((m_ecustate == ecustate_t.ECU_RUNNING) || (m_ecustate == ecustate_t.ECU_STANDBY) || (m_ecustate == ecustate_t.ECU_UNKNOWNSTATE)))
				    btnWriteECUConfig.Enabled = true;
				else
				    btnWriteECUConfig.Enabled = false;

			}
			else
			{
				btnReadECUConfig.Enabled = false;
				btnReadData.Enabled = false;
				btnReadDataReverse.Enabled = false;
				btnReadDataPitlane.Enabled = false;
				btnWriteECUConfig.Enabled = false;
			}

			if (m_devicedatabase != null)
			{
				btnRadioAll.Enabled = true;
				btnRadioFiltered.Enabled = true;
				btnRadioOffsetCorrectable.Enabled = true;
				// Adding a channel needs an enabled list, a selection and room below the channel
				// limit; e.g. with a limit of 32, the 33rd channel cannot be added.
				if ((lstViewChannels.Enabled == true) && (lstViewChannels.SelectedIndices.Count > 0) && (m_configfile.GetNrOfChannels() < maxchannels))
				    btnAddChannel.Enabled = true;
				else
				    btnAddChannel.Enabled = false;
			}
			else
			{
				btnRadioAll.Enabled = false;
				btnRadioFiltered.Enabled = false;
				btnRadioOffsetCorrectable.Enabled = false;
				btnAddChannel.Enabled = false;
			}

			// These database and file controls are locked only while a data transfer runs.
			btnDeviceDatabase.Enabled = !m_bDataTransferECU;
			cmbDeviceDatabase.Enabled = !m_bDataTransferECU;
			btnNewConfigFile.Enabled = !m_bDataTransferECU;
			btnLoadConfigFile.Enabled = !m_bDataTransferECU;
			cmbLoggerConfigFile.Enabled = !m_bDataTransferECU;
			// Saving uses the same validity check as writing to the ECU but needs no connection.
			if (m_configfile.IsConfigurationValid(maxchannels, maxbytes))
				btnSaveConfigFile.Enabled = true;
			else
				btnSaveConfigFile.Enabled = false;
			
			// These buttons follow the enabled state of their list views.
			btnSelectOffsetCorrectable.Enabled = lstViewSelectedChannels.Enabled;
			btnRemoveChannel.Enabled = lstViewSelectedChannels.Enabled;
			btnRemoveOffsetCorrectable.Enabled = lstViewOffsetCorrChannels.Enabled;
			btnDeselectOffsetCorrectable.Enabled = lstViewOffsetCorrChannels.Enabled;
		}
	}
}
