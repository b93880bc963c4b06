using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace ECULogger
{
	/*******************************************************************************************************************************/ 
	// Custom Enumerators for defining custom data types
	/*******************************************************************************************************************************/ 
	public enum ecustate_t
	{
		/// <summary>
		/// Members take implicit values from 0 in declaration order. Inserting a member shifts the
		/// numeric value of every member after it.
		/// </summary>
		ECU_NOCOMMSERVER,
		ECU_NOEFIINTERFACE,
		ECU_NODATABASE,
		ECU_DISCONNECTED,
		ECU_UNKNOWNSTATE,
		ECU_STANDBY,
		ECU_RUNNING,
		ECU_ERASING,
		REFRESH_NEEDED
	};

	enum ecutype_t
	{
		/// <summary>
		/// Implicit values from 0. unknown must stay first so that it stays the default for a
		/// zero-initialized value.
		/// </summary>
		unknown,
		euro2plus,
		euro4,
		euro5,
		euro6_12,
		euro8,
		euro8plus,
		efr18
	};

	enum channeltype_t
	{
		/// <summary>
		/// Implicit values from 0 in declaration order. Add new members at the end so existing
		/// values do not change.
		/// </summary>
		decimalunsigned,
		decimalsigned,
		hexnoorder,
		binary,
		text,
		hexwithorder
	}

	public enum dataexport_t
	{
		EXPORT_MDF,
		EXPORT_2D,
		EXPORT_CSV
	}

	public enum language_t
	{
		italian,
		english
	}

	enum configfile_device_t
	{
		statictable,
		elf
	}

	enum triggermode_t
	{
		disabled,
		continous,
		external,
		channel
	}

	enum LoggerConfig_t
	{
		euro6euro12,
		legacyversion
	}

	/*******************************************************************************************************************************/
	// CLASS MAIN FORM
	/*******************************************************************************************************************************/
	public partial class CMainForm : Form
	{
		/*******************************************************************************************************************************/
		// SECTION DATABASE IMPORTANT VARIABLES
		// The variables starting with "database_" are extracted from the database where available. This acts as fallback option in case
		// of missing information elsewhere. Note that some variables starting with "device_" are also possibly extracted directly from
		// the ECU and thus have priority over the values extracted from the database.
		/*******************************************************************************************************************************/
		static int database_canaddr_reception = -1; // CAN address for data reception
		/// <summary>
		/// -1 marks a value not found in the database, so every database_ value should be checked
		/// for it before use.
		/// </summary>
		static int database_canaddr_transmit = -1; // CAN address for data transmit
		static int database_canspeed = -1; // CAN speed in bits per seconds
		static int database_memorysize = -1; // logger memory size in bytes
		static bool database_isBigEndian = true; // endianness. Big endian recommended for non developers
		static int database_pagesize = -1; // memory page size. Memory erasing will erase this amount of memory with a single flash
		static int database_maxchannels = -1; // logger maximum channels amount. Note that older beta exes had this value hard coded to 32
		static ecutype_t database_ecutype = ecutype_t.unknown; // ecutype extracted from the database. Might not be the currently loaded type

		/*******************************************************************************************************************************/
		// SECTION MEMORY ADDRESSES
		// The variables below refer to the current ECU loaded into the EMU Black. All values are set to 0xFFFFFFFF and updated automatically
		// to a new address when the ECU is loaded. The exception to this are the following:
		// - statictable_address : value is set by user or when CalDeveloper macro is launched on excel spreadsheet
		// - ecutype : value is set by user or by token search in firmware header
		// - clearlogger_states : this buffer can't be changed without modifying the EcuFlash source code.
		// - runlogger_states : must be changed only when using "trigger mode"
		// Remember to update the address values when changing the current rom.
		/*******************************************************************************************************************************/
		static uint statictable_address = 0xFFFFFFFF; // table for device configuration (firmware V1.63 or newer)
		/// <summary>
		/// 0xFFFFFFFF marks an address not yet resolved for the loaded firmware. Check for it
		/// before passing the value to any job struct.
		/// </summary>
		static uint clearlogger_address = 0xFFFFFFFF; // address of the function clearlogger()
		static uint stoplogger_address = 0xFFFFFFFF; // address of the function stoplogger()
		static uint runstate_address = 0xFFFFFFFF; // address of the logger run state
		static uint configsetup_address = 0xFFFFFFFF; // address of the device configuration structure in logger.ram (fw V1.36 or newer)
		static uint channelinfo_address = 0xFFFFFFFF; // address of the channels decription structure in logger.ram (fw V1.43 or newer)
		static uint datastart_address = 0xFFFFFFFF; // address of the logger data start in logger.ram  (fw V1.36 or newer)
		static uint dataend_address = 0xFFFFFFFF; // address of the logger data end in logger.ram  (fw V1.36 or newer)
		static uint firmwarename_address = 0xFFFFFFFF; // address of the firmware version string constant in FW 1.43+
		static uint erasefeedback_address = 0xFFFFFFFF; // address of the erase feedback variable. Used to read erase progress
		/// <summary>
		/// Null means the type has not been read from the ECU. In that case database_ecutype is the
		/// fallback.
		/// </summary>
		static ecutype_t? device_ecutype; // ecutype extracted directly from the ECU block 0 of the loaded firmware
		/// <summary>
		/// The last five clear-logger states polled from the ECU, a ring stepped through by
		/// clearlogger_states_index.
		/// </summary>
		static byte[] clearlogger_states = { 2, 2, 0, 0, 0 };
		static int clearlogger_states_index = 0; // initialize the clearlogger counter to first state. This changes progressively
		/// <summary>
		/// The state that all five polled clear-logger states agree on, or -1 while they differ.
		/// </summary>
		static int clearlogger_filtered = -1;
		/// <summary>
		/// Starts at -1 so the first real percentage always differs from prev_percentage_erased.
		/// </summary>
		static int percentage_erased = -1; // Used for calculating erase progress bar in percentage.
		static int prev_percentage_erased = -1; // Used for calculating erase progress bar in percentage.

		/// <summary>
		/// The last five run states polled from the ECU, a ring stepped through by
		/// runlogger_states_index, as clearlogger_states.
		/// </summary>
		static byte[] runlogger_states = { 0, 0, 0, 1, 1 };
		static int runlogger_states_index = 0; // initialize the runlogger counter to first state. This changes progressively
		/// <summary>
		/// The run state that all five polled run states agree on, or -1 while they differ.
		/// </summary>
		static int runlogger_filtered = -1;
		static int logger_framesize = -1; // used internally for calculating the logging frequency
		static int logger_frametime = -1; // used internally for calculating the logging frequency
		static int logger_usedmemory = -1; // used for knowing used memory and calculate approximated remaining logging time
		/*******************************************************************************************************************************/

		enum ChannelIcons_t
		{
			/// <summary>
			/// Each trigger variant follows the three plain icons in the same order. Keep the two
			/// groups aligned when adding an icon.
			/// </summary>
			checkmark,
			cross,
			questionmark,
			checkmarktrigger,
			crosstrigger,
			questionmarktrigger,
		}

		/*******************************************************************************************************************************/
		// Header Column HDITEM struct. Used to change single header cell
		/*******************************************************************************************************************************/
		public struct HDITEM // Helper for changing the list view column Header
		{
			/// <summary>
			/// Bit flags set here choose which of the following fields the receiver reads; the
			/// others are ignored.
			/// </summary>
			public int mask;
			public int cxy;
			/// <summary>
			/// This struct is passed to native code, so the field order and types must stay as they
			/// are. The text field is marshalled as a platform string pointer; reordering or
			/// retyping a field shifts every later offset.
			/// </summary>
			[MarshalAs(UnmanagedType.LPTStr)]
			public string pszText;
			public IntPtr hbm;
			public int cchTextMax;
			public int fmt;
			public int lParam;
			public int iImage;
			public int iOrder;
		};

		/*******************************************************************************************************************************/ 
		// Structs for the EFIConnectionLib function calls
		/*******************************************************************************************************************************/ 
		protected struct argEcuJobEraseMem
		{
			/// <summary>
			/// Both addresses default to 0xFFFFFFFF until the firmware is loaded, so check them
			/// before starting the job.
			/// </summary>
			public UInt32 addrClearLoggerCmd;
			public UInt32 addrStopLoggerCmd;
		}

		protected struct argEcuJobReadConfig
		{
			public UInt32 addrHeader;
			public UInt32 addrSetup;
			public int maxChannels;
			public UInt32 addrChannelInfo;
			public int sizeChannelInfo;
		}

		protected struct argEcuJobReadData
		{
			public UInt32 addrHeader;
			public UInt32 addrSetup;
			public int maxChannels;
			public UInt32 addrChannelInfo;
			public int sizeChannelInfo;
			public UInt32 addrLoggedData;
			public int sizeLoggedData;
			/// <summary>
			/// Unsigned, unlike sizeLoggedData, so mixing the two in arithmetic needs an explicit
			/// cast.
			/// </summary>
			public UInt32 sizeDataBuffer;
			public UInt32 addrStopLoggerCmd;
			/// <summary>
			/// When true, the data is read in the reverse direction.
			/// </summary>
			public bool readreverse;
		}

		protected struct argEcuJobWriteConfig
		{
			public UInt32 addrSetup;
			public int maxChannels;
			public UInt32 addrChannelInfo;
			public int sizeChannelInfo;
			public UInt32 addrClearLoggerCmd;
			public UInt32 addrStopLoggerCmd;
		}

		protected struct argExportJobCreate
		{
			public dataexport_t export;
			public string path;
			public string ecuinfo;
			/// <summary>
			/// A jagged array, so each row may have a different length.
			/// </summary>
			public UInt32[][] laptimetable;
			public int year;
			public int month;
			public int day;
			public int hour;
			public int minute;
			public int sec;
		}
	}
}
