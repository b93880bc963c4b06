/*
 * Sets up the main ECULogger window: its state fields, the Win32 calls for list-view headers and
 * the constructor that brings the form up. The constructor first opens a time-stamped log file in
 * the temp folder and passes it to the settings, configuration and ECU configuration objects, so
 * they all log to one writer. It then picks the UI language from the user settings, builds the
 * controls, and wires seven background workers and a 100 ms UI timer to their handlers. It then
 * fills the recent database and config combo boxes, reloads the most recent device database, and
 * loads the channel lists before refreshing the GUI. The DPI helpers and the logging methods at
 * the end are used by the rest of the class.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Threading;
using System.IO;
using System.Drawing;
using System.Runtime.InteropServices;
using System.ComponentModel;
using System.Diagnostics.Eventing.Reader;
using System.Security.Principal;

namespace ECULogger
{
    /// <summary>
    /// This class contains the code for the GUI window of ECULogger
    /// </summary>
    public partial class CMainForm : Form
    {
        
        /// <summary>
        /// Set to null by the constructor, so the form starts with no ECU client.
        /// </summary>
        private CEcbClient m_ecbclient;
        /// <summary>
        /// Stays null until LoadDeviceDatabase succeeds; the constructor checks it for null after
        /// loading to decide whether the recent entry is kept.
        /// </summary>
        private CDeviceXML m_devicedatabase;
        private CConfigurationFile m_configfile;
        private CECUConfiguration m_ecuconfigfile;
        private UserSettings m_usersettings;


        /// <summary>
        /// Each worker is created and wired in the constructor. Only readconfig, writeconfig,
        /// readdata and the export job enable progress reports and cancellation; connection,
        /// periodic and erasemem enable neither.
        /// </summary>
        private BackgroundWorker m_ecujob_connection;
        private BackgroundWorker m_ecujob_periodic;
        private BackgroundWorker m_ecujob_readdata;
        private BackgroundWorker m_ecujob_writeconfig;
        private BackgroundWorker m_ecujob_readconfig;
        private BackgroundWorker m_ecujob_erasemem;
        private BackgroundWorker m_exportjob_create;
        
        /// <summary>
        /// Starts as REFRESH_NEEDED in the constructor.
        /// </summary>
        private ecustate_t m_ecustate;
        private Boolean m_bUpdatingConfigFile;   // Config file is being updated by the application
        private Boolean m_bUpdatingDeviceDatabase;   // Device database is being updated by the application
        private Boolean m_bDataTransferECU;  // data transfer with ECU is ongoing
        private Boolean m_bReadingLoggerDataECU;     // Logger data are being read from the ECU
        private bool m_bPitlaneModeActive;   //pitlane mode is active
        /// <summary>
        /// Starts as an empty array rather than null.
        /// </summary>
        private byte[] m_loggeddata = new byte[0];   // logged data stored here
        /// <summary>
        /// Worked example of the range below: start 100 and end 105 read addresses 101 to 105, five
        /// in all, because the start address itself is skipped.
        /// </summary>
        private int m_loggeddata_start;   // start address of logged data, inclusive, this address is excluded from reading (reading starts from m_loggeddata_start+1 until m_loggeddata_end)
        private int m_loggeddata_end;    // end address of logged data, inclusive, this address is included in reading (reading starts from m_loggeddata_start+1 until m_loggeddata_end)
        private bool m_loggeddata_reversed; // reverse addressing when running DataPitLane (reading starts from m_loggeddata_start-1 until m_logggeddata_end)
        private DateTime m_loggeddata_datetime;  // date/time of logged data
        private dataexport_t m_loggeddata_export;   // logged data that will be exported, to be copied to class m_export
        /// <summary>
        /// Stays 1.0 on both axes until ScaleControl stores the factor the form was scaled by; the
        /// scaleToCurrentDPI helpers multiply by it.
        /// </summary>
        private SizeF mCurrentScaling = new SizeF(1.0f, 1.0f);

        // Colors will not scale out of the box.  They need to be remapped.
        private UInt32 chErrorColor = 0xFFFFDCDC;
        private UInt32 chWarningColor = 0xFFFFF5DC;

        private ImageList lstChannelIcons = new ImageList();

        /// <summary>
        /// The one writer for the debug log; UserSettings, CConfigurationFile and CECUConfiguration
        /// get the same instance in the constructor.
        /// </summary>
        private StreamWriter m_tempfile;
        protected bool mCollapsedOffsetCorrChannels;
        protected bool mCollapsedDatabase;

        /// <summary>
        /// Goes into the temp log file name; the window title set in the constructor repeats the
        /// same number as a literal, so a version change touches both.
        /// </summary>
        protected const string TOOLVERSION = "5.4";

        /// <summary>
        /// 2000 ms, that is two seconds.
        /// </summary>
        private const long StopLoggerTimeOutMs = 2000;
        

        /// <summary>
        /// Successive powers of two, one bit each; the value doubles as the named rate roughly
        /// halves, from 1 for 200 Hz to 128 for 1 Hz.
        /// </summary>
        private const int DataFreq200Hz = 1;
        private const int DataFreq100Hz = 2;
        private const int DataFreq50Hz = 4;
        private const int DataFreq25Hz = 8;
        private const int DataFreq12Hz = 16;
        private const int DataFreq6Hz = 32;
        private const int DataFreq3Hz = 64;
        private const int DataFreq1Hz = 128;

        // channel count of a logger configuration when the database gives none; each rate may
        // hold half of it
        private const int DefaultMaxChannels = 64;

        /// <summary>
        /// These match the Win32 header and list-view message constants: LVM_GETHEADER gets a list
        /// view's header control, HDM_GETITEM and HDM_SETITEM read and write an HDITEM, and the
        /// HDF_ flags are its format bits, such as the up and down sort arrows.
        /// </summary>
        public const int HDI_FORMAT = 4;
        public const int HDF_LEFT = 0;
        public const int HDF_STRING = 16384;
        public const int HDF_SORTUP = 1024;
        public const int HDF_SORTDOWN = 512;
        public const int LVM_GETHEADER = 4127;
        public const int HDM_GETITEM = 4619;
        public const int HDM_SETITEM = 4620;

        /// <summary>
        /// One sorter for each list view: available, selected and offset-correctable channels.
        /// </summary>
        private ListViewColumnSorter sorterListChannels = new ListViewColumnSorter();
        private ListViewColumnSorter sorterListSelChannels = new ListViewColumnSorter();
        private ListViewColumnSorter sorterListCorrChannels = new ListViewColumnSorter();

        /// <summary>
        /// Set to code page 1252 in the constructor and passed to CECUConfiguration.
        /// </summary>
        System.Text.Encoding encoding;

        private ListViewItem[] databaseCache;
        private int databaseFirstItem;
        private DateTime m_lastModifiedDatabase;

        private string wildcard_startstr;
        private string wildcard_middlestr;
        private string wildcard_endstr;

        private IContainer components;
        private Button btnDeviceDatabase;
        private Button btnReadECUConfig;
        private ListView lstViewChannels;
        private RadioButton btnRadioFiltered;
        private RadioButton btnRadioAll;
        private ColumnHeader ColName;
        private ColumnHeader ColName2;
        private ColumnHeader ColName3;
        private ColumnHeader ColUnit;
        private ColumnHeader ColUnit2;
        private ColumnHeader ColUnit3;
        private ColumnHeader ColMaxSpeed;
        private ColumnHeader ColSelSpeed1;
        private ColumnHeader ColSelSpeed2;
        private ColumnHeader ColDescription;
        private ColumnHeader ColDescription2;
        private ColumnHeader ColDescription3;
        private ColumnHeader ColLink1;
        private ColumnHeader ColLink2;
        private RadioButton btnRadioOffsetCorrectable;
        private ListView lstViewSelectedChannels;
        private ListView lstViewOffsetCorrChannels;
        private Button btnAddChannel;
        private Button btnRemoveChannel;
        private Button btnRemoveOffsetCorrectable;
        private Button btnSelectOffsetCorrectable;
        private Button btnDeselectOffsetCorrectable;
        private Button btnWriteECUConfig;
        private Button btnLoadConfigFile;
        private ComboBox cmbLoggerConfigFile;
        private ComboBox cmbTriggerMode;
        private ComboBox cmbTriggerChannel;
        private TextBox edtTriggerThresLow;
        private TextBox edtTriggerThresHigh;
        private Button btnSaveConfigFile;
        private Label labelTriggerChannel;
        private Label labelTriggerMode;
        private ComboBox cmbDeviceDatabase;
        private TextBox edtSearchChannel;
        private TextBox edtStopLoggerDelay;
        private Label labelLoggerDelay;
        private Label labelSearchChannel;
        private Label txtTitleOffsetCorrChannels;
        private Button btnNewConfigFile;
        private Button btnReadData;
        private ColumnHeader ColValue3;
        private Label txtStatusMsg;
        private Button btnCollapseOffsetCorrChannels;
        private Label labelLoggerActivation;
        private Label label6;
        private Label labelChannelNotes;
        private Label labelMaxTimeCapture;
        private Label txt1HzChCnt;
        private Label txt3HzChCnt;
        private Label txt6HzChCnt;
        private Label txt12HzChCnt;
        private Label txt25HzChCnt;
        private Label txt50HzChCnt;
        private Label txt100HzChCnt;
        private Label txt200HzChCnt;
        private Label txtMaxTimeCapture;
        private Label txtTotalChannelCnt;
        private Label labelTotalChannelCnt;
        private Label txtChannelNotes;
        private Label txtUnitThresholdLow;
        private Label txtUnitThresholdHigh;
        private Label labelTriggerLevelLow;
        private Label labelTriggerLevelHigh;
        private Button btnGoToLogFolder;
        private Button btnGoToDumpFolder;
        private Button btnReadDataReverse;
        private Label labelDownloadDataRev;
        private Label labelDownloadData;
        private Label labelReadConfig;
        private Label labelWriteConfig;
        private TableLayoutPanel layoutMainScreen;
        private TableLayoutPanel tableLayoutPanel2;
        private Button btnCollapseDatabase;
        private GroupBox groupDeviceDatabase;
        private TableLayoutPanel tableLayoutPanel1;
        private TableLayoutPanel tableLayoutPanel3;
        private TableLayoutPanel tableLayoutPanel4;
        private TableLayoutPanel tableLayoutPanel6;
        private TableLayoutPanel tableLayoutPanel7;
        private TableLayoutPanel layoutDatabaseFiltering;
        private GroupBox groupLoggerConfig;
        private TableLayoutPanel layoutLoggerConfig;
        private TableLayoutPanel tableLayoutPanel9;
        private TableLayoutPanel tableLayoutPanel10;
        private TableLayoutPanel tableLayoutPanel11;
        private TableLayoutPanel tableLayoutPanel12;
        private TableLayoutPanel tableLayoutPanel13;
        private TableLayoutPanel tableLayoutPanel14;
        private TableLayoutPanel tableLayoutPanel15;
        private TableLayoutPanel tableLayoutPanel16;
        private TableLayoutPanel tableLayoutPanel17;
        private TableLayoutPanel tableLayoutPanel18;
        private TableLayoutPanel tableLayoutPanel19;
        private TableLayoutPanel tableLayoutPanel20;
        private TableLayoutPanel tableLayoutPanel21;
        private TableLayoutPanel tableLayoutPanel22;
        private TableLayoutPanel tableLayoutPanel23;
        private TableLayoutPanel tableLayoutPanel5;
        private Label txtEcuTypeVerification;
        private Label txtDatabaseEcuType;
        private Label txtDeviceEcuType;
        private ToolTip MainFormToolTip;
        private Button btnReadDataPitlane;
        private Label labelDownloadDataPitlane;

        /// <summary>
        /// Two imports of the same user32 export: the first passes plain handles, the second passes
        /// an HDITEM by reference so HDM_GETITEM can fill it in and HDM_SETITEM can read it.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "SendMessage")]
        private static extern IntPtr SendMessage(IntPtr hWnd, uint Msg, IntPtr wParam, IntPtr lParam);

        [DllImport("user32.dll", EntryPoint = "SendMessage")]
        private static extern IntPtr SendMessageITEM(IntPtr Handle, int msg, IntPtr wParam, ref HDITEM lParam);
       


        /// <summary>
        /// Constructor of the main form
        /// </summary>
        public CMainForm()
        {
            // Encoding for windows-1252 is Latin-1, Western European (Windows)
            encoding = System.Text.Encoding.GetEncoding(1252);
         
            //Log File
            string tempdir = Path.GetTempPath();
            // DateTime.Now gives local time, so the name has the form
            // ECULogger_v5.4_YYYYMMDD_HHMMSS.txt with zero-padded fields.
            DateTime today = DateTime.Now;
            string tempfilePath = Path.Combine(tempdir, String.Format("ECULogger_v{0}_{1:0000}{2:00}{3:00}_{4:00}{5:00}{6:00}.txt", TOOLVERSION, today.Year, today.Month, today.Day, today.Hour, today.Minute, today.Second));
            // Opened before anything else because logDebugMsg and the settings object right below
            // write to it. Passing false overwrites a file of the same name.
            m_tempfile = new StreamWriter(tempfilePath, false);
            logDebugMsg("\n    ECULogger Started    \n");
            
            //User Settings
            m_usersettings = new UserSettings(m_tempfile);

            //Set Language
            if (m_usersettings.getLanguage() == UserSettings.lang_t.ITALIAN)
            {
                // The culture is set before InitializeComponent because the form's localized
                // resources are read there using CurrentUICulture; setting it afterwards would
                // leave the controls in the default language.
                System.Threading.Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo("it-IT");
            }
            else
            {
                System.Threading.Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo("en-US");
            }

            //Initialize Form Components
            InitializeComponent();

            //Mainform title
            this.Text = "ECU Logger v5.4";

            //Class variables
            m_ecbclient = null;
            m_bUpdatingConfigFile = false;
            m_bUpdatingDeviceDatabase = false;
            m_bDataTransferECU = false;
            m_bReadingLoggerDataECU = false;
            m_bPitlaneModeActive = false;
            m_devicedatabase = null;
            m_configfile = new CConfigurationFile(m_tempfile);
            m_ecuconfigfile = new CECUConfiguration(m_tempfile, encoding);
            // The state starts as REFRESH_NEEDED, with every transfer and update flag above
            // cleared.
            m_ecustate = ecustate_t.REFRESH_NEEDED;
            
            mCollapsedOffsetCorrChannels = false;
            // The collapse handler is called directly with the flag cleared first, so it runs from
            // the expanded state as if clicked once.
            btnOnClickCollapseOffsetChannels(this, EventArgs.Empty);
            
            mCollapsedDatabase = false;
            // The database panel starts expanded, so its button gets the tooltip that goes with
            // that state.
            MainFormToolTip.SetToolTip(btnCollapseDatabase, strings.btnCollapseDatabase_TooltipIn);


            //Search Filters
            this.wildcard_startstr = null;
            this.wildcard_middlestr = null;
            this.wildcard_endstr = null;


            //Create Background Workers
            m_ecujob_connection = new BackgroundWorker();
            m_ecujob_connection.DoWork += new DoWorkEventHandler(ecuJobConnection_DoWork);
            m_ecujob_connection.RunWorkerCompleted += new RunWorkerCompletedEventHandler(ecuJobConnection_RunWorkerCompleted);

            m_ecujob_periodic = new BackgroundWorker();
            m_ecujob_periodic.DoWork += new DoWorkEventHandler(ecuJobPeriodic_DoWork);
            m_ecujob_periodic.RunWorkerCompleted += new RunWorkerCompletedEventHandler(ecuJobPeriodic_RunWorkerCompleted);

            m_ecujob_readconfig = new BackgroundWorker();
            m_ecujob_readconfig.DoWork += new DoWorkEventHandler(ecuJobReadConfig_DoWork);
            m_ecujob_readconfig.ProgressChanged += new ProgressChangedEventHandler(ecuJobReadConfig_ProgressChanged);
            m_ecujob_readconfig.RunWorkerCompleted += new RunWorkerCompletedEventHandler(ecuJobReadConfig_RunWorkerCompleted);
            m_ecujob_readconfig.WorkerReportsProgress = true;
            m_ecujob_readconfig.WorkerSupportsCancellation = true;

            m_ecujob_writeconfig = new BackgroundWorker();
            m_ecujob_writeconfig.DoWork += new DoWorkEventHandler(ecuJobWriteConfig_DoWork);
            m_ecujob_writeconfig.ProgressChanged += new ProgressChangedEventHandler(ecuJobWriteConfig_ProgressChanged);
            m_ecujob_writeconfig.RunWorkerCompleted += new RunWorkerCompletedEventHandler(ecuJobWriteConfig_RunWorkerCompleted);
            m_ecujob_writeconfig.WorkerReportsProgress = true;
            m_ecujob_writeconfig.WorkerSupportsCancellation = true;
            

            m_ecujob_readdata = new BackgroundWorker();
            m_ecujob_readdata.DoWork += new DoWorkEventHandler(ecuJobReadData_DoWork);
            m_ecujob_readdata.ProgressChanged += new ProgressChangedEventHandler(ecuJobReadData_ProgressChanged);
            m_ecujob_readdata.RunWorkerCompleted += new RunWorkerCompletedEventHandler(ecuJobReadData_RunWorkerCompleted);
            m_ecujob_readdata.WorkerReportsProgress = true;
            m_ecujob_readdata.WorkerSupportsCancellation = true;

            m_ecujob_erasemem = new BackgroundWorker();
            m_ecujob_erasemem.DoWork += new DoWorkEventHandler(ecuJobEraseMem_DoWork);
            m_ecujob_erasemem.RunWorkerCompleted += new RunWorkerCompletedEventHandler(ecuJobEraseMem_RunWorkerCompleted);

            m_exportjob_create = new BackgroundWorker();
            m_exportjob_create.DoWork += new DoWorkEventHandler(exportJobCreate_DoWork);
            m_exportjob_create.ProgressChanged += new ProgressChangedEventHandler(exportJobCreate_ProgressChanged);
            m_exportjob_create.RunWorkerCompleted += new RunWorkerCompletedEventHandler(exportJobCreate_RunWorkerCompleted);
            m_exportjob_create.WorkerReportsProgress = true;
            m_exportjob_create.WorkerSupportsCancellation = true;


            //Create Periodic Timer
            System.Windows.Forms.Timer timer100 = new System.Windows.Forms.Timer(components);
            timer100.Interval = 100;    //100 msec timer
            timer100.Tick += new EventHandler(PeriodicTimer100Msec);
            timer100.Start();


            //Database combobox
            this.cmbDeviceDatabase.Items.Clear();
            foreach (var item in m_usersettings.getMostRecentDevicesList())
            {
                if (Path.GetFileNameWithoutExtension(item).Length > 0)
                {
                    this.cmbDeviceDatabase.Items.Add(Path.GetFileNameWithoutExtension(item));
                }
            }

            //Config cmb
            cmbLoggerConfigFile.Items.Clear();
            foreach (var item in m_usersettings.getMostRecentConfigsList())
            {
                if (Path.GetFileNameWithoutExtension(item).Length > 0)
                {
                    cmbLoggerConfigFile.Items.Add(Path.GetFileNameWithoutExtension(item));
                }
            }

            //LoadDevice
            this.m_bUpdatingDeviceDatabase = true;
            if (!string.IsNullOrEmpty(m_usersettings.getMostRecentDevice()))
            {
                logDebugMsg("selected database: " + m_usersettings.getMostRecentDevice());
                // If loading returns false or leaves the database null, the entry is dropped from
                // the recent list. The combo is then rebuilt from the list, so the dropped name no
                // longer shows.
                if (this.LoadDeviceDatabase(m_usersettings.getMostRecentDevice()) == false || this.m_devicedatabase == null)
                {
                    m_usersettings.removeMostRecentDevice(m_usersettings.getMostRecentDevice(), m_tempfile);
                }

                this.cmbDeviceDatabase.Items.Clear();
                foreach (var item in m_usersettings.getMostRecentDevicesList())
                {
                    if (Path.GetFileNameWithoutExtension(item).Length > 0)
                    {
                        this.cmbDeviceDatabase.Items.Add(Path.GetFileNameWithoutExtension(item));
                    }
                }
                // Index 0 picks the first listed entry after a successful load; -1 clears the
                // selection when no database is loaded.
                this.cmbDeviceDatabase.SelectedIndex = (m_devicedatabase != null) ? 0 : -1;
            }
            else { logDebugMsg("no database found to select"); }
            m_bUpdatingDeviceDatabase = false;


            //Channel Icons
            lstChannelIcons.Images.Add(Properties.Resources.checkmark);
            lstChannelIcons.Images.Add(Properties.Resources.cross);
            lstChannelIcons.Images.Add(Properties.Resources.questionmark);
            lstChannelIcons.Images.Add(Properties.Resources.checkmark_trigger);
            lstChannelIcons.Images.Add(Properties.Resources.cross_trigger);
            lstChannelIcons.Images.Add(Properties.Resources.questionmark_trigger);
            // Both channel list views share one image list, so the indexes above mean the same
            // thing in each.
            lstViewSelectedChannels.SmallImageList = lstChannelIcons;
            lstViewOffsetCorrChannels.SmallImageList = lstChannelIcons;

            //Channel Lists
            LoadDeviceChannels();
            m_bUpdatingConfigFile = true;   // do not try to update current configfile selections due to initial loading
            LoadConfigChannels();
            m_bUpdatingConfigFile = false;  // enable updating current configfile selections
            // Runs after both channel lists are loaded and the config flag is cleared again.
            UpdateGUIElements();
        }

        /// <summary>
        /// Windows Forms calls this while autoscaling; the stored value is only the factor of the
        /// latest call, not a product of earlier ones.
        /// </summary>
        protected override void ScaleControl(SizeF factor, BoundsSpecified specified)
        {
            base.ScaleControl(factor, specified);
            // track scaling factor - use to remap colors
            mCurrentScaling = factor;
        }

        // remap a Point from design factors to current system factors
        // this works on compile-time constants
        protected Point scaleToCurrentDPI(Point pt)
        {
            // Each axis is multiplied and truncated: at factor 1.5, Point(10, 7) becomes (15, 10),
            // since 10.5 truncates to 10.
            return new Point((int)(pt.X * mCurrentScaling.Width), (int)(pt.Y * mCurrentScaling.Height));
        }

        protected Size scaleToCurrentDPI(Size sz)
        {
            // Same as the Point version: at factor 1.25, Size(100, 30) becomes (125, 37), since
            // 37.5 truncates.
            return new Size((int)(sz.Width * mCurrentScaling.Width), (int)(sz.Height * mCurrentScaling.Height));
        }




        /// <summary>
        /// Write message to temp logging file
        /// </summary>
        /// <param name="msg"></param>
        private void logMsg(String msg)
        {
            // StreamWriter buffers its output, so lines reach the file when the writer flushes or
            // is closed.
            m_tempfile.WriteLine(msg);
        }
        
        //For testing only
        private void debugMsg(String msg)
        {
        }
        /// <summary>
        /// Writes the same way as logMsg; debugMsg above discards its message instead.
        /// </summary>
        private void logDebugMsg(String msg)
        {
             m_tempfile.WriteLine(msg);
        }

    }
}
