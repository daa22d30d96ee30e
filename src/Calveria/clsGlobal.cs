/*
 * Holds the application-wide state that the forms share. This covers fixed protocol sizes, string
 * tables indexed by panel codes, the static channel and settings arrays filled from panel reads,
 * and queries on panel type and firmware release. vtag picks one of two VtagDictionary tables by
 * panelType, so panelType must be set before any size is read through it. init_vtag and
 * init_channel_number then size the channel, log and offline-config arrays from those values.
 * Feature checks parse the release text in DCPVersionInfo, which DCP_Release_String fetches
 * through frmVersion on first use while connected. The dongle level and the panel-compatibility
 * answer are cached in private statics after their first query.
 */
using System;
using System.Windows.Forms;

namespace Calveria
{
    /// <summary>
    /// Almost every member is static, but init_vtag, set_reg_open and set_reg_active are instance
    /// methods, so callers need an instance for those even though they only touch static state.
    /// </summary>
    internal class clsGlobal
    {
        /// <summary>
        /// Value 7 is Baudrate_set.Baudrate_57600, so it indexes "57600" in Baudrate_str.
        /// </summary>
        public const byte DEFAULT_MODEM_BAUDRATE = 7;
        public const byte FILE_READ_COMM_LEN = 7;
        public const byte FILE_READ_COMM_HEADER_LEN = 5;
        public const byte MAX_BYTE_READ_LEN = 64;    // must be divided by 8
        /// <summary>
        /// Upper bound for ext_selected and the value Get_real_max_SW_num returns on newer
        /// releases; Real_Max_SW_Num must never exceed it.
        /// </summary>
        public const int MAX_EXT_SWITCH_NUM = 8;

        public const UInt16 TREND_BUF_SIZ = 2000;
        public const byte TRENDLOG_MAX_CHANNELS = 6;
        /// <summary>
        /// 105 equals channel_t.DOUT_030; DON.Output05 subtracts START_OF_DO (75) from it to give
        /// the zero-based output index 30.
        /// </summary>
        public const UInt16 USER_OUTPUT_CHANNEL_ID = 105;

        public const byte READ = 0x01;
        public const byte WRITE = 0x02;

        public const byte DISPLAY_TEXT_LEN = 20;
        public const byte UNITS_TEXT_LEN = 6;
        public const byte MAX_NUM_MONITOR_WIN = 6;

        public const byte MAX_LOG_PARAMS = 6;
        public const int MAX_ALARMLOG_ENTRIES = 20;
        public const int MAX_EVENTLOG_ENTRIES = 20;
        public const byte MAINT_NUM_ITEMS = 18;
        public const byte PORT_CFG_LEN = 18;

        public const string DEFALT_FILE_NAME = "G_default.xml";
        public const string H_DEFALT_FILE_NAME = "H_default.xml";
        public const string DEFAULT_SET_STRING = "AT&FE0Q0V1B0S0=2";
        public const string NULL_CHANNEL_STR = "NULL CHANNEL";

        /// <summary>
        /// Threshold used by checkingline: the lost-communication message appears once err_count
        /// reaches 10.
        /// </summary>
        public const int MAX_ERR_COUNT = 10;
        public const string config_root_string = "Configurations";

        public const byte DI_DEFAULT_OPTIONMODES_BYTE = 0; //need to calveria's robustness

        public const byte max_trending_count = 8;
        public const byte MAX_LOCAL_TRENDING_NUM = 6;

        /// <summary>
        /// Also seeds remote_trend_inteval and TRENDLOG_MAX_ENTRIES, so both start at 1000.
        /// </summary>
        public const int REMOTE_TREND_MIN_INTERVAL = 1000; // ms

        /// <summary>
        /// Parsed from Application.ProductVersion when the type is first used; a string that is not
        /// in a.b[.c[.d]] form makes the type initializer throw.
        /// </summary>
        public static System.Version Version = new System.Version(Application.ProductVersion);
        public static string version_number = Version.Major.ToString() + "." + Version.Minor.ToString() + "." + Version.Build.ToString();
        // the max switch number depends on the specified DCP Release
        public static int Real_Max_SW_Num = 4;

        /// <summary>
        /// The numeric values of the trend mode enums are stored in the byte fields trend_buff_mode
        /// and trend_trig_mode.
        /// </summary>
        public enum trend_buff_mode_t : byte
        {
            BUFF_FULL_STOP = 0,
            BUFF_FULL_NOT_STOP = 1
        };

        public enum trend_trig_mode_t : byte
        {
            NO_TRIG = 0,
            PRE_TRIG = 1,
            POST_TRIG = 2,
            BOTH = 3
        };

        public enum trending_speed_t : byte
        {
            SLOW_SPEED_TRENDING = 0,
            MEDIUM_SPEED_TRENDING = 1,
            HIGH_SPEED_TRENDING = 2
        };


        /// <summary>
        /// Static initializers run in textual order, so this table must stay above Analog_data and
        /// dialout_number, whose sizes come from vtag; both are sized while panelType is still 0
        /// and therefore always use table 0.
        /// </summary>
        public static VtagDictionary[] VtagDic = new VtagDictionary[2] { new VtagDictionary(0), new VtagDictionary(1) };


        public static byte AI_CHANNEL_MAX ;
        public static byte DI_CHANNEL_MAX ;
        /// <summary>
        /// 120 matches the channel_t output span (DOUT_000 = 75 to END_OF_DO = 194), and it sizes
        /// DOCachedArray below, which is why it is declared first.
        /// </summary>
        public static byte DO_CHANNEL_MAX = 120 ;
        public static byte DO_CH_HUIO = 32;

        /// <summary>
        /// Starts at 1000 only because it copies REMOTE_TREND_MIN_INTERVAL; it is a mutable static,
        /// so other code may change it.
        /// </summary>
        public static UInt16 TRENDLOG_MAX_ENTRIES = REMOTE_TREND_MIN_INTERVAL;

        public static byte trend_buff_mode;
        public static byte trend_trig_mode;
        public static UInt16 trend_speed = 0;

        /// <summary>
        /// Starts as DEFAULT_SET_STRING and may be replaced at run time, leaving the constant as
        /// the reset value.
        /// </summary>
        public static string SET_STRING = DEFAULT_SET_STRING;

        #region ##### Static Lookup Tables #####

        /*
         *  Global look-up strings
        */

        // month abbreviations from Panel format
        public static String[] MonthAbbr = {  "Nil", "Jan", "Feb", "Mar", "Apr", "May",
                                                    "Jun", "Jul", "Aug", "Sep", "Oct",
                                                    "Nov", "Dec" };

        // panel types used in Panel firmware
        public static String[] PANELTYPE_str = {"PM-GC", "PM-GCF", "PM-PC", "PM-SC", "PM_IC_OTTS", "PM_IC_CTTS",
                                                "BIFUEL PM-GC", "BIFUEL PM-GCF", "BIFUEL PM-PC" , "H-100" ,"PM-SC-STS" , "PM-SC-HTS" };



        /// <summary>
        /// Parallel to PANELTYPE_str and to panelTypeEnum values 0 to 11, so panelType indexes all
        /// three; several panel types share one help page.
        /// </summary>
        public static String[] PANELHELP_str = {"PM_GC.html", "PM_GCF.html", "PM_PC.html", "PM_PC.html",
                                                   "PM_PC.html", "PM_PC.html", "PM_GC.html", "PM_GCF.html", "PM_PC.html" , "H-100.html" , "PM_PC.html" ,"PM_PC.html" };

        // analog sensor type from Panel
        public static String[] AI_function_str = {"THERMISTOR","CURRENT","LINEAR","PRESSURE","UNALTERED",
                                                   "POLY_3RD","POLY_2ND","POLY_1ST","POLY_1ST_N1","POLY_1ST_N2","CAL_SCALE","CFM_SENSOR","GEN_FP_POLY"};

        /// <summary>
        /// Nine entries: indexes 0 to 7 are the eight analog outputs and index 8 is the unassigned
        /// choice.
        /// </summary>
        public static String[] AI_AnalogAssign_str = {"ANALOG_OUT_00","ANALOG_OUT_01","ANALOG_OUT_02",
                                                      "ANALOG_OUT_03","ANALOG_OUT_04","ANALOG_OUT_05","ANALOG_OUT_06",
                                                      "ANALOG_OUT_07","NULL_ASSIGN"};

        // from Panel, option mode used by Discrete Input Channel
        public static String[] Enable_0_1_bit = { "", "ALWAYS ENABLED", "HOLD OFF", "IMMEDIATE" };

        /// <summary>
        /// Six comparison names, valid indexes 0 to 5.
        /// </summary>
        public static String[] Enable_2_3_4_bit = { "GT","GE","LT","LE","EQ","NE" };

        /// <summary>
        /// Index 0 gives "Low" and 1 gives "High", so a stored bit value indexes it directly.
        /// </summary>
        public static String[] High_Low = { "Low", "High" };

        // from Panel, CallOut Relay option mode
        public static String[] True_False = { "TRUE", "FALSE" };
        /// <summary>
        /// 41 entries: indexes 0 to 23 are the 24 discrete outputs, 24 to 39 are four groups of
        /// four expansion outputs, and 40 is the unassigned choice.
        /// </summary>
        public static string[] output_Assign_str = {"DISCRETE_OUT_1", "DISCRETE_OUT_2", "DISCRETE_OUT_3", "DISCRETE_OUT_4", "DISCRETE_OUT_5",
                                                    "DISCRETE_OUT_6", "DISCRETE_OUT_7", "DISCRETE_OUT_8", "DISCRETE_OUT_9","DISCRETE_OUT_10",
                                                    "DISCRETE_OUT_11","DISCRETE_OUT_12","DISCRETE_OUT_13","DISCRETE_OUT_14","DISCRETE_OUT_15",
                                                    "DISCRETE_OUT_16","DISCRETE_OUT_17", "DISCRETE_OUT_18", "DISCRETE_OUT_19", "DISCRETE_OUT_20",
                                                    "DISCRETE_OUT_21","DISCRETE_OUT_22","DISCRETE_OUT_23","DISCRETE_OUT_24",
                                                    "HUIO_1_OUT_1", "HUIO_1_OUT_2", "HUIO_1_OUT_3", "HUIO_1_OUT_4",
                                                    "HUIO_2_OUT_1", "HUIO_2_OUT_2", "HUIO_2_OUT_3", "HUIO_2_OUT_4",
                                                    "HUIO_3_OUT_1", "HUIO_3_OUT_2", "HUIO_3_OUT_3", "HUIO_3_OUT_4",
                                                    "HUIO_4_OUT_1", "HUIO_4_OUT_2", "HUIO_4_OUT_3", "HUIO_4_OUT_4",
                                                    "NULL_OUTPUT_ASSIGN"};
        //H-100 with HUIO

         public static String[] output_Assign_str_H={"DISCRETE_OUT_1","DISCRETE_OUT_2","DISCRETE_OUT_3","DISCRETE_OUT_4","DISCRETE_OUT_5",
                                                    "DISCRETE_OUT_6","DISCRETE_OUT_7","DISCRETE_OUT_8","DISCRETE_OUT_9",
                                                    "HUIO_1_OUT_1", "HUIO_1_OUT_2", "HUIO_1_OUT_3", "HUIO_1_OUT_4",
                                                    "HUIO_2_OUT_1", "HUIO_2_OUT_2", "HUIO_2_OUT_3", "HUIO_2_OUT_4",
                                                    "HUIO_3_OUT_1", "HUIO_3_OUT_2", "HUIO_3_OUT_3", "HUIO_3_OUT_4",
                                                    "HUIO_4_OUT_1", "HUIO_4_OUT_2", "HUIO_4_OUT_3", "HUIO_4_OUT_4",
                                                    "NULL_OUTPUT_ASSIGN"};
        /// <summary>
        /// Three choices, with index 0 meaning none.
        /// </summary>
        public static String[] CkSync_SEL_str = { "NONE","CkSync","SEL" };

        // Baudrate supported by PC 
        public static int delay_test = 5; // delay 5 secs for modem update
        /// <summary>
        /// Parallel to Baudrate_set, so a stored rate code indexes its text, e.g. code 3 gives
        /// "9600".
        /// </summary>
        public static String[] Baudrate_str = { "1200","2400","4800","9600","14400",
                                                    "19200","38400","57600","115200"};

        // CallOut Relay option mode
        public static String[] parity_str = { "No Parity 1 Stop bit", 
                                               "No Parity 2 Stop bits", 
                                               "Even Parity 1 Stop bit",
                                               "Odd Parity 1 Stop bit" };

        /// <summary>
        /// Each value is the index of its text in Baudrate_str; adding a rate means adding to both
        /// in the same position.
        /// </summary>
        public enum Baudrate_set : byte
        {
            Baudrate_1200 = 0,
            Baudrate_2400 = 1,
            Baudrate_4800 = 2,
            Baudrate_9600 = 3,
            Baudrate_14400 = 4,
            Baudrate_19200 = 5,
            Baudrate_38400 = 6,
            Baudrate_57600 = 7,
            Baudrate_115200 = 8
        }

        /// <summary>
        /// Each value indexes parity_str in the same order.
        /// </summary>
        public enum parity_set : byte
        {
            NoParity_1_Stop = 0,
            NoParity_2_Stop = 1,
            EvenParity_1_Stop = 2,
            OddParity_1_Stop = 3
        }

        // Modem connection
        public static byte modem_baud_rate = DEFAULT_MODEM_BAUDRATE; //so that the responding speed to BUSY, ERROR... will be fast

        // Serial connection
        public static byte serial_baud_rate = (byte)Baudrate_set.Baudrate_9600;
        /// <summary>
        /// Code 0 shows as "No Parity 1 Stop bit" through parity_str.
        /// </summary>
        public static byte serial_parity = (byte)parity_set.NoParity_1_Stop;

        // local setting
        public static byte _connect = 0;//0: not connected; 1: serial port connection; 2: modem connection

        // modbus security level
        public static byte secu_level = 0;

         // DIGSI + HITACHI_PLC length is 1 + (16 + 256 + 96)*4 = 1549 BYTES
        // for H panel, it does not have HUIO, DIGSI + HITACHI_PLC length is 1 + (16 + 256)*4 = 1093 BYTES
        public static Int16 AnalogByteLen = 0;  // will be changed after config dcp history release

        /* AANALOG */
        public static byte AI_NCA_BYTES_LEN = 0;
        /* DIGITAL INPUT */
        public static byte DI_NCA_BYTES_LEN = 0;
        /* DIGITAL OUTPUT*/
        public static byte DO_NCA_BYTES_LEN = 0;

        /* can cache how many analogs in one block */
        public static byte AI_CA_CH_No_64 = 0;
        /// <summary>
        /// Set in init_vtag to the channel count divided by how many channel records fit in 64
        /// bytes.
        /// </summary>
        public static byte DI_CA_CH_No_64 = 0;
        public static byte DO_CA_CH_No_64 = 0;

        #endregion ##### Static Lookup Tables #####


        /// <summary>
        /// Assigned elsewhere; DongleLevel dereferences it, so it must be set before the first
        /// dongle query.
        /// </summary>
        public static MainForm main_form;
        /// <summary>
        /// Drives vtag and every isXxx/HasXxx check; a value of 0 selects the first VtagDictionary
        /// table.
        /// </summary>
        public static short panelType = 0;
        public static byte curSID = 0;

        #region ##### static class objects #####
        /// <summary>
        /// Backing field for AppexePath, which may rewrite the value on the way in.
        /// </summary>
        private static string myAppexePath;
        public static clsModbus Modbus_comm;
        public static clsTools  Tools = new clsTools();

        /*
         * Analog channels
        */
        public static int[] Analog_data = new int[(int)vtag("AI_Result_count")];
        /// <summary>
        /// The channel arrays stay null until init_channel_number allocates them with sizes that
        /// depend on the panel type.
        /// </summary>
        public static AnalogNonCached[] AnalogNonCachedArray;
        public static AnalogCached[] AnalogCachedArray;

        /*
         * Digital I/O channels
        */
        public static DINonCached[] DINonCachedArray;
        public static DICached[] DICachedArray;

        //DONonCached is the same structure as DIChannelStruct
        public static DONonCached[] DONonCachedArray;

        /// <summary>
        /// Sized by DO_CH_HUIO (32) in init_channel_number, separately from DONonCachedArray.
        /// </summary>
        public static DONonCached[] DO_CH_Array;

        /// <summary>
        /// Allocated once at type initialization and again, at the same 120 size, by
        /// init_channel_number.
        /// </summary>
        public static DOCached[] DOCachedArray = new DOCached[DO_CHANNEL_MAX];
        public static front_panel_t front_panel_leds_array;

        public static Thermal_Protection_struct I2T_prop;
        /// <summary>
        /// Six monitor windows; set_reg_open and set_reg_active index it by window id, so ids run 0
        /// to 5.
        /// </summary>
        public static user_win_reg[] w_reg = new user_win_reg[MAX_NUM_MONITOR_WIN];
        public static rtc rtc_display;

        /// <summary>
        /// An empty string means the version has not been fetched yet; DCP_Release_String fills it
        /// on demand when a connection is open.
        /// </summary>
        public static string DCPVersionInfo = "";

        /// <summary>
        /// init_vtag replaces both objects, discarding anything configured before it runs.
        /// </summary>
        public static CANbusConfig CANbus = new CANbusConfig();
        public static clsHUIOConfig HUIO = new clsHUIOConfig();

        #endregion ##### static class objects #####

        #region ##### setting registers #####
        /// <summary>
        /// These settings objects are filled elsewhere; init_vtag allocates their word arrays and
        /// calls their initializers.
        /// </summary>
        public static Regulator reg;
        public static Generator gen;
        public static Engine eng;
        public static Governor gov;
        public static Bifuel Bi_fuel;
        public static AirFuel_struct AirFuel;
        public static Transfer_switch_struct Transfer_switch;
        public static CommandLine_struct CommandLine;
        #endregion

        #region ##### LogStruct #####
        /// <summary>
        /// One slot per log parameter, six in all, for the alarm and event logs alike.
        /// </summary>
        public static string[] curAlarmLog_par = new string[MAX_LOG_PARAMS];
        public static string[] curEventLog_par = new string[MAX_LOG_PARAMS];
        public static UInt16[] curAlarmLog_par_ChID = new UInt16[MAX_LOG_PARAMS];
        public static UInt16[] curEventLog_par_ChID = new UInt16[MAX_LOG_PARAMS];
        /// <summary>
        /// The param arrays inside each entry are allocated and prefilled with -1 in init_vtag;
        /// before that, each entry has no parameter array.
        /// </summary>
        public static alarm_log_binary_struct[] alarm_log_ram = new alarm_log_binary_struct[MAX_ALARMLOG_ENTRIES];
        public static alarm_log_binary_struct[] event_log_ram = new alarm_log_binary_struct[MAX_EVENTLOG_ENTRIES];

        #endregion

        #region ##### Dial out settings #####
        /// <summary>
        /// Sized through vtag during type initialization, when panelType is still 0, so the count
        /// always comes from table 0.
        /// </summary>
        public static String[] dialout_number = new String[(int)vtag("Modem_Dial_Numbers_count")];
        #endregion

        #region ##### Maintenance settings #####
        /// <summary>
        /// Holds nine names, while the per-item arrays below have MAINT_NUM_ITEMS (18) slots
        /// indexed 0 to 17.
        /// </summary>
        public static String[] maint_name = { "Oil Life",
                                               "Oil Filter Life",
                                               "Spark Plug Life",
                                               "Air Filter Life" ,
                                               "Battery Life" ,
                                               "General Service  Maintenance" ,
                                               "Utility Transfer Switch  Maintenance" ,
                                               "Generator Transfer Switch  Maintenance" ,
                                                "Bi_Fuel Maintenance"
                                            };
        public static byte[] m_type                 = new byte[MAINT_NUM_ITEMS];
        public static UInt32[] m_init               = new UInt32[MAINT_NUM_ITEMS];
        public static UInt32[] m_life               = new UInt32[MAINT_NUM_ITEMS];
        /// <summary>
        /// Four modem port entries.
        /// </summary>
        public static byte[] m_modem_port_list      = new byte[4];
        #endregion

        #region ##### trending file settings #####
        public static string cur_sel_date;
        public static string local_trend_file;
        public static string trending_file_name;

        /// <summary>
        /// One plotted trend series: res_v and the screen points drawn for it.
        /// </summary>
        public struct selected_item
        {
            public int res_v;
            public System.Drawing.Point[] pt;
        };

        /// <summary>
        /// Null until trending code allocates it.
        /// </summary>
        public static selected_item[] trending_item;

        /// <summary>
        /// One channel id per trend slot, max_trending_count (8) in all.
        /// </summary>
        public static byte[] selcted_CH_ID = new byte[max_trending_count];

        #endregion

        #region ##### Dial Port settings #####
        /// <summary>
        /// Port configuration block of PORT_CFG_LEN (18) bytes.
        /// </summary>
        public static byte[] port_byte_arr          = new byte[PORT_CFG_LEN];

        // Helper file
        public static string HelpFile;

        public static byte _port_number;    // temp storage for port# that connected to Calveria.
        public static string _dialout_save_filename;
        #endregion

        // generator name changed
        public static byte gen_name_change = 0;
        public static byte log_extra_str_len = 32;
        public static float engine_hours_run = 0;
        public static byte main_read_done = 0;
        public static byte Connect_type = 1; //0: offline; 1: direct; 2: modem
        public static byte log_text_done = 0;
        public static byte log_text_only = 0; // download one log text only realtime, used by cmdLogDownload
        public static byte log_param_done = 0;
        public static string offline_file_serial_no;
        public static string offline_file_description;
        public static string offline_file_name;
        public static clsConfig_file offline_Config;
        public static byte queue_on_setting = 0;
        public static byte setting_status = 1; //setting process status: 1 done; 0 not yet
        public static byte Modem_Inhibit_time = 60;
        public static bool INHIBIT_MODEM_THROUGH_SYSTEM_CONTROLLER = false;

        /// <summary>
        /// Interval in milliseconds; it starts at the 1000 ms minimum.
        /// </summary>
        public static int remote_trend_inteval = REMOTE_TREND_MIN_INTERVAL;
        public static byte queue_remote_trend = 0;

        public static bool alarm_reset_enable;

        /// <summary>
        /// Baseline percentages that Is_load_accept_V_change and Is_load_accept_F_change compare
        /// the panel's values against.
        /// </summary>
        public static short load_accept_v = 100;
        public static short load_accept_f = 100; // as per H-100, these are the 100% of new setting prior to reviewing.

        // for soft loading and hard switched external controller setting
        public static bool ext_SW_comm_enable = false;

        /// <summary>
        /// Filled by get_ext_selected_array; only the first Real_Max_SW_Num entries are rewritten
        /// on each call.
        /// </summary>
        public static bool[] ext_selected = new bool [MAX_EXT_SWITCH_NUM];  // only DCP_Release 2.3 and later have 8

        // A utility function to be used by all modules rather than a module-specific method
        public static uint vtag(string key)
        {
            // Table 1 serves the H_100 panel type and table 0 every other type, so the same key
            // can give different values before and after panelType is set.
            int index;
            switch (panelType)
            {
                case (short)clsGlobal.panelTypeEnum.H_100:
                    {
                        index = 1;
                    } break;
                default:
                    {
                        index = 0;
                    } break;
            }
            return VtagDic[index][key];
        }


#region ##### IsCompatiblePanelFirmware #####
        /// <summary>
        /// Once set, this cached answer is returned by every later call.
        /// </summary>
        private static bool IsCompatiblePanelFirmware_Answered = (false);
        private static bool IsCompatiblePanelFirmware_ReturnVal;
        /// <summary>
        /// Returns whether firmware for one panel type suits another by sorting both into families;
        /// only the unknown-type prompt caches its answer.
        /// </summary>
        public static bool IsCompatiblePanelFirmware(UInt16 _PanelType, UInt16 _CompareType)
        {
            if (IsCompatiblePanelFirmware_Answered)
                return IsCompatiblePanelFirmware_ReturnVal;

            IsCompatiblePanelFirmware_ReturnVal = false;

            // _max_panel_type equals PM_SC_HTS (11), so PDP_800 (12) or any higher code takes this
            // prompt, with No as the default button.
            if (_PanelType > (UInt16)panelTypeEnum._max_panel_type || _CompareType > (UInt16)panelTypeEnum._max_panel_type)
            {
                IsCompatiblePanelFirmware_ReturnVal = (MessageBox.Show("Panel type unknown!  Assume compatible?", "Panel Type Unkown", MessageBoxButtons.YesNo, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2) == DialogResult.Yes);
                // Only this branch marks the answer as given; from then on every call returns the
                // user's choice whatever arguments it gets.
                IsCompatiblePanelFirmware_Answered = true;
                return IsCompatiblePanelFirmware_ReturnVal;
            }

            // Three families are compatible within themselves: the GC/GCF/PC types with their
            // BIFUEL forms, the SC/IC types with STS/HTS, and H_100 alone. Any cross-family pair
            // gives false.
            switch ((panelTypeEnum)_PanelType)
            {
                case panelTypeEnum.PM_GC:
                case panelTypeEnum.PM_GCF:
                case panelTypeEnum.PM_PC:
                case panelTypeEnum.BIFUEL_PM_GC:
                case panelTypeEnum.BIFUEL_PM_GCF:
                case panelTypeEnum.BIFUEL_PM_PC:
                    switch ((panelTypeEnum)_CompareType)
                    {
                        case panelTypeEnum.PM_GC:
                        case panelTypeEnum.PM_GCF:
                        case panelTypeEnum.PM_PC:

                        case panelTypeEnum.BIFUEL_PM_GC:
                        case panelTypeEnum.BIFUEL_PM_GCF:
                        case panelTypeEnum.BIFUEL_PM_PC:
                            IsCompatiblePanelFirmware_ReturnVal = true;
                            break;
                        default:
                            IsCompatiblePanelFirmware_ReturnVal = false;
                            break;
                    }
                    break;
                case panelTypeEnum.PM_SC:
                case panelTypeEnum.PM_IC_OTTS:
                case panelTypeEnum.PM_IC_CTTS:
                case panelTypeEnum.PM_SC_STS:
                case panelTypeEnum.PM_SC_HTS:
                    switch ((panelTypeEnum)_CompareType)
                    {
                        case panelTypeEnum.PM_SC:
                        case panelTypeEnum.PM_IC_OTTS:
                        case panelTypeEnum.PM_IC_CTTS:
                        case panelTypeEnum.PM_SC_STS:
                        case panelTypeEnum.PM_SC_HTS:
                            IsCompatiblePanelFirmware_ReturnVal = true;
                            break;
                        default:
                            IsCompatiblePanelFirmware_ReturnVal = false;
                            break;
                    }
                    break;
                case panelTypeEnum.H_100:
                    switch ((panelTypeEnum)_CompareType)
                    {
                        case panelTypeEnum.H_100:
                            IsCompatiblePanelFirmware_ReturnVal = true;
                            break;
                        default:
                            IsCompatiblePanelFirmware_ReturnVal = false;
                            break;
                    }
                    break;
                default:
                    {
                        IsCompatiblePanelFirmware_ReturnVal = false;
                        break;
                    }
            }
            return IsCompatiblePanelFirmware_ReturnVal;
        }

        #endregion ##### IsCompatiblePanelFirmware #####

        #region ##### SafeString #####

        /// <summary>
        /// Turns null into an empty string so callers can chain string calls without a null check.
        /// </summary>
        public static string SafeString(string str)
        {
            return (str == null) ? ("") : (str);
        }

        #endregion ##### SafeString #####

        #region ##### SafeStringLookup #####

        /// <summary>
        /// Tries strTable[index], then strTable[dflt], then "". An out-of-range index or a null
        /// table is caught rather than thrown, e.g. index 20 in a 13-entry table with dflt 0
        /// returns the first entry.
        /// </summary>
        public static string SafeStringLookup(int index, string[] strTable, int dflt)
        {
            try
            {
                return strTable[index];
            }
            catch
            {
                try
                {
                    return strTable[dflt];
                }
                catch
                {
                    return "";
                }
            }
        }

        /// <summary>
        /// Returns strTable[index], or dflt when the lookup throws, with a null dflt turned into
        /// "".
        /// </summary>
        public static string SafeStringLookup(int index, string[] strTable, string dflt)
        {
            try
            {
                return strTable[index];
            }
            catch
            {
                return (dflt == null) ? (""):(dflt);
            }
        }

        #endregion ##### SafeStringLookup #####

        #region ##### YES_NO_str #####

        /// <summary>
        /// Any nonzero value, negative ones included, reads as "YES".
        /// </summary>
        public static string YES_NO_str(int value)
        {
            if (value == 0)
                return "NO";
            else
                return "YES";
        }

        #endregion ##### YES_NO_str #####

        #region ##### AppExePath #####
        /// <summary>
        /// When set, a path ending in a Release folder is rewritten to the matching Debug folder;
        /// any other path is stored as given.
        /// </summary>
        public static string AppexePath
        {
            get
            {
                return myAppexePath;
            }
            set
            {
                int nLastFolderNameIndex;
                try
                {
                    // The search starts one character before the last seven, so it only finds
                    // "Release" as the last folder name with or without a trailing backslash. A
                    // value shorter than eight characters gives a negative start index, and that
                    // exception lands in the catch as -1.
                    nLastFolderNameIndex = value.IndexOf("Release", value.Length - "Release".Length - 1);
                }
                catch
                {
                    nLastFolderNameIndex = -1;
                }

                // E.g. "C:\app\bin\Release\" becomes "C:\app\bin\Debug\"; only the text from the
                // match onward is rewritten.
                if (nLastFolderNameIndex >= 0)
                    myAppexePath = value.Substring(0, nLastFolderNameIndex) + value.Substring(nLastFolderNameIndex).Replace("Release", "Debug");
                else
                    myAppexePath = value;
            }
        }

        #endregion ##### AppExePath #####

        #region ##### checkingline #####

        /// <summary>
        /// Returns false only once: on the first call where err_count reaches 10 while bFailed is
        /// still false. That call sets bFailed and shows the message, and later calls see bFailed
        /// true and return true silently until the caller clears the flag.
        /// </summary>
        public static bool checkingline(int err_count, ref bool bFailed)
        {
            bool bRet = true;

            if (err_count >= clsGlobal.MAX_ERR_COUNT && !bFailed)
            {
                bFailed = true;
                System.Windows.Forms.MessageBox.Show("Lost Communication", "ERROR",
                    System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
                bRet = false;
            }
            return bRet;
        }

        #endregion ##### checkingline #####

        #region ##### engine_type_str #####
        /// <summary>
        /// Looks the code up in frmBifuelSetting.engine_type; an out-of-range code gives hex text,
        /// e.g. 26 gives "UNKNOWN (0x001A)".
        /// </summary>
        public static string engine_type_str(ushort eng_type)
        {
            if (eng_type < frmBifuelSetting.engine_type.Length)
                return frmBifuelSetting.engine_type[eng_type];

            return "UNKNOWN (0x" + eng_type.ToString("X4") + ")";
        }

        #endregion ##### engine_type_str #####

        #region ##### FirmwareReleaseFromVersionInfo #####
        /// <summary>
        /// Returns up to five characters after the first "Release ", e.g. "DCP Release 3.3B build"
        /// gives "3.3B ". It returns null when the marker is missing, and a null argument throws.
        /// </summary>
        public static string FirmwareReleaseFromVersionInfo(string versionInfo)
        {
            string release = null;
            int index = versionInfo.IndexOf("Release ");
            if (index > -1)
            {
                release = versionInfo.Substring(index + "Release ".Length);
                release = release.Substring(0, Math.Min(release.Length, 5));
            }

            return release;
        }
        #endregion ##### FirmwareReleaseFromVersionInfo #####

        #region ##### ChStr_to_ChID #####
        /// <summary>
        /// Finds a channel by its display text in a combined list of analog, then discrete input,
        /// then discrete output channels and returns its position. The result is 0xffff, the same
        /// as channel_t.NULL_CHANNEL, when nothing matches.
        /// </summary>
        public static UInt16 ChStr_to_ChID(string ChStr)
        {
            /* match the string */
            int AI_count = (int)vtag("AI_Chan_Prom_count");
            // With 23 analog and 32 input channels, the first input matches at position 23 and the
            // first output at 55. The arrays must already hold at least these counts.
            int DI_count = (int)vtag("DI_Chan_Prom_count");
            int DO_count = (int)vtag("DO_Chan_Prom_count");

            string[] listitemstr = new string[AI_count + DI_count + DO_count];
            int i_str = 0; UInt16 retCh = 0xffff;

            for (int i = 0; i < AI_count; i++)
            {
                listitemstr[i_str] = AnalogNonCachedArray[i].DisplayText;
                i_str++;
            }
            for (int i = 0; i < DI_count; i++)
            {
                listitemstr[i_str] = DINonCachedArray[i].DisplayText;
                i_str++;
            }
            for (int i = 0; i < DO_count; i++)
            {
                listitemstr[i_str] = DONonCachedArray[i].DisplayText;
                i_str++;
            }

            // The first exact match wins, so duplicate display texts always resolve to the earlier
            // channel.
            for (int i = 0; i < listitemstr.Length; i++)
            {
                if (ChStr.CompareTo(listitemstr[i]) == 0)
                {
                    retCh = (UInt16)i; break;
                }
            }

            return retCh;
        }
        #endregion ##### ChStr_to_ChID #####

        /// <summary>
        /// Returns the text after "Release " in DCPVersionInfo, or "" when it is unknown. Unlike
        /// FirmwareReleaseFromVersionInfo, it keeps the whole remainder instead of five characters.
        /// </summary>
        public static string DCP_Release_String()
        {
            string dcpRelease = "";
            // Version text is fetched only while connected, and a failed first read is retried
            // once; offline it stays empty and the result is "".
            if (DCPVersionInfo.Length == 0 && _connect > 0)
            {
                frmVersion f = new frmVersion();
                DCPVersionInfo = f.GetVersionInfo();
                if (DCPVersionInfo.Length == 0)
                    DCPVersionInfo = f.GetVersionInfo();
            }
            if (DCPVersionInfo.Length > 0)
            {
                int index = DCPVersionInfo.IndexOf("Release ");
                if (index > -1)
                    dcpRelease = DCPVersionInfo.Substring(index + "Release ".Length);
            }
            return dcpRelease;
        }

        /// <summary>
        /// STS and HTS system controllers allow MAX_EXT_SWITCH_NUM switches from release "2.3" on,
        /// or always when offline; every other case gives 4.
        /// </summary>
        public static int Get_real_max_SW_num()
        {
            String s = DCP_Release_String();
            if (panelType == (int)clsGlobal.panelTypeEnum.PM_SC_STS || panelType == (int)clsGlobal.panelTypeEnum.PM_SC_HTS)
            {
                // && binds tighter than ||, so offline mode (_set_offline == 1) returns 8 even
                // with no release text. Releases compare as strings, character by character, not
                // as numbers.
                if (s.Length != 0 && s.CompareTo("2.3") >= 0 || MainForm._set_offline==1)
                    return MAX_EXT_SWITCH_NUM;
                else
                    return 4;
            }
            return 4;
        }

        /// <summary>
        /// True only when the release text is known and sorts at or after "2.1"; with no connection
        /// it is false.
        /// </summary>
        public static bool HasLocalTrending()
        {
            String s = DCP_Release_String();
            if (s.Length > 0 && s.CompareTo("2.1") >= 0)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Limited to the GC, BIFUEL_GC, H_100 and SC_STS/HTS panel types; offline they always
        /// report a transfer switch.
        /// </summary>
        public static bool HasTransferSwitch()
        {
            bool bRet = false;
            if (panelType == (int)clsGlobal.panelTypeEnum.PM_GC | panelType == (int)clsGlobal.panelTypeEnum.BIFUEL_PM_GC |
                panelType == (int)clsGlobal.panelTypeEnum.H_100 | panelType == (int)clsGlobal.panelTypeEnum.PM_SC_HTS | panelType == (int)clsGlobal.panelTypeEnum.PM_SC_STS)
            {
                if (MainForm._set_offline > 0)
                    bRet = true;
                else
                {
                    string s = DCP_Release_String();
                    // Unknown release text counts as having one; otherwise the release must sort
                    // strictly after "2.1", so exactly "2.1" gives false while "2.1A" gives true.
                    if (s.Length == 0 || s.CompareTo("2.1") > 0)
                        bRet = true;
                }
            }
            return bRet;
        }

        /// <summary>
        /// Only H_100 panels qualify: always when not connected, otherwise from release "3.1" on.
        /// </summary>
        public static bool HasMultiVoltageOption()
        {
            bool ret = false;
            if (panelType == (int)clsGlobal.panelTypeEnum.H_100)
            {
                String s = DCP_Release_String();
                if (_connect == 0)
                    ret = true; // extended for offline
                else
                    ret = (s.Length > 0 && s.CompareTo("3.1") >= 0);
            }
            return ret;
        }

        /// <summary>
        /// Compares the five-character release with "3.2A " as strings. When the version text has
        /// no release marker, the null result throws and the catch returns true, so unknown
        /// firmware is treated as having the bus.
        /// </summary>
        public static bool HasCANbus()
        {
            try
            {
                string release = FirmwareReleaseFromVersionInfo(DCPVersionInfo);
                return release.CompareTo("3.2A ") >= 0;
            }
            catch
            {
                return true;
            }
        }

        /// <summary>
        /// False for every non-H_100 panel; for H_100 the release must sort at or after "3.3A ",
        /// and missing version text falls into the catch and gives true.
        /// </summary>
        public static bool HasHUIO()
        {
            if (!(isHPanel()))
                return false;

            try
            {
                string release = FirmwareReleaseFromVersionInfo(DCPVersionInfo);
                return release.CompareTo("3.3A ") >= 0;
            }
            catch
            {
                return true;
            }
        }

        /// <summary>
        /// Formats a reading as value plus trimmed units, e.g. 240 with units " V " gives "240
        /// [V]". Only Analog_data's length is checked, so AnalogNonCachedArray must be at least as
        /// long for valid indexes.
        /// </summary>
        public static string AnalogValueWithUnits(clsGlobal.channel_t channel_ID)
        {
            int index = (int)channel_ID;

            string rv = "(bad analog channel index, " + index.ToString() + ")";

            if (index < Analog_data.Length)
            {
                string unit = (AnalogNonCachedArray[index]).Units.TrimStart((char[])null).TrimEnd((char[])null);
                rv = Analog_data[index].ToString() + " [" + unit + "]";
            }
            return rv;
        }

        /// <summary>
        /// Same formatting for the H_100 channel numbering; both overloads index the same arrays.
        /// </summary>
        public static string AnalogValueWithUnits(clsGlobal.H_100_ANALOG_CH channel_ID)
        {
            int index = (int)channel_ID;

            string rv = "(bad analog channel index, " + index.ToString() + ")";

            if (index < Analog_data.Length)
            {
                string unit = (AnalogNonCachedArray[index]).Units.TrimStart((char[])null).TrimEnd((char[])null);
                rv = Analog_data[index].ToString() + " [" + unit + "]";
            }

            return rv;
        }

        /// <summary>
        /// Works out the panel's load-accept voltage as a percentage of target volts and reports a
        /// change only when it exceeds load_accept_v by more than 1. E.g. 108 of 100 volts gives 8
        /// above a 100 baseline and returns true, while a drop below the baseline returns false.
        /// </summary>
        public static bool Is_load_accept_V_change()
        {
            // check if load_accept setting change when getting a response from XDCR
            if (clsGlobal.HasTransferSwitch())
            {
                if ((clsGlobal.eng.Load_Accept_Voltage * 100 / clsGlobal.reg.Target_Volts - load_accept_v) > 1)
                    return true;
                else
                    return false;
            }
            else return false;
        }

        /// <summary>
        /// Same test for frequency against gov.Target_Hz and load_accept_f; panels without a
        /// transfer switch always return false.
        /// </summary>
        public static bool Is_load_accept_F_change()
        {
            if (clsGlobal.HasTransferSwitch())
            {
                if ((clsGlobal.eng.Load_Accept_Frequency * 100 / clsGlobal.gov.Target_Hz - load_accept_f) > 1)
                    return true;
                else
                    return false;
            }
            else return false;
        }

        /// <summary>
        /// A selected sub-slave (_current_sub_slave &gt; 0) overrides the panel type and makes this
        /// false.
        /// </summary>
        public static bool isSystemController()
        {
            if (MainForm._current_sub_slave > 0) return false;
            return (panelType == (int)panelTypeEnum.PM_SC);
        }

        public static bool isIntegratedController()
        {
            if (MainForm._current_sub_slave > 0) return false;
            return (panelType == (int)panelTypeEnum.PM_IC_OTTS || panelType == (int)panelTypeEnum.PM_IC_CTTS);
        }

        /// <summary>
        /// True for the three BIFUEL panel types (6 to 8).
        /// </summary>
        public static bool isBiFuel()
        {
            return (panelType == (int)panelTypeEnum.BIFUEL_PM_GC || panelType == (int)panelTypeEnum.BIFUEL_PM_GCF || panelType == (int)panelTypeEnum.BIFUEL_PM_PC);
        }

        public static bool isHPanel()
        {
            return (panelType == (int)panelTypeEnum.H_100);        
        }

        /// <summary>
        /// Reads gen.Phase, so gen must already hold panel data.
        /// </summary>
        public static bool isSinglePhase()
        {
            return (gen.Phase == 0x01);
        }

        /// <summary>
        /// Only the PM_SC_STS panel type reports soft loading.
        /// </summary>
        public static bool hasSoftloading()
        {
            return (panelType == (int)panelTypeEnum.PM_SC_STS);
        }

        /// <summary>
        /// Values 0 to 11 index PANELTYPE_str and PANELHELP_str. _max_panel_type is an alias for
        /// 11, so PDP_800 lies outside the tables and counts as unknown in
        /// IsCompatiblePanelFirmware.
        /// </summary>
        public enum panelTypeEnum : short
        {
            PM_GC = 0,
            PM_GCF = 1,
            PM_PC = 2,
            PM_SC = 3,
            PM_IC_OTTS = 4,
            PM_IC_CTTS = 5,

            BIFUEL_PM_GC = 6,
            BIFUEL_PM_GCF = 7,
            BIFUEL_PM_PC = 8,

            H_100 = 9,
            PM_SC_STS = 10,
            PM_SC_HTS = 11,
            _max_panel_type = 11,
            PDP_800 = 12
        };

        /// <summary>
        /// Analog channel numbers for H_100 panels, 0 to 22 (23 channels). START_/END_ names and
        /// channel_n names are aliases sharing values, so switch statements can use only one name
        /// per value.
        /// </summary>
        public enum H_100_ANALOG_CH : ushort
        {
            START_OF_AI = 0,
            USER_CONF_01 = 0,
            START_OF_USER_CONF_AI_SENSOR_CHECK = 0,
            START_OF_USER_AI_CONF = 0,
            USER_CONF_02 = 1,
            USER_CONF_03 = 2,
            USER_CONF_04 = 3,
            USER_CONF_05 = 4,
            USER_CONF_06 = 5,
            USER_CONF_07 = 6,
            USER_CONF_08 = 7,
            USER_CONF_09 = 8,
            END_OF_USER_CONF_AI_SENSOR_CHECK = 8,
            END_OF_USER_AI_CONF = 8,
            BATTERY_VOLTAGE = 9,
            START_OF_DERIVED = 10,
            START_OF_AC_VOLTS = 10,
            GEN_A_CURR_RMS = 10,
            GEN_B_CURR_RMS = 11,
            GEN_C_CURR_RMS = 12,
            GEN_AVG_CURR_RMS = 13,
            GEN_A_VOLT_RMS = 14,
            GEN_B_VOLT_RMS = 15,
            GEN_C_VOLT_RMS = 16,
            /// <summary>
            /// The line-to-line names reuse the per-phase slots 14 to 16, so each slot holds
            /// whichever reading the panel reports for its wiring.
            /// </summary>
            GEN_AB_VOLT_RMS = 14,
            GEN_CB_VOLT_RMS = 15,
            GEN_CA_VOLT_RMS = 16,
            GEN_AVG_VOLT_RMS = 17,
            END_OF_AC_VOLTS = 17,
            GEN_TOTAL_KW = 18,
            GEN_TOTAL_PF = 19,
            GEN_FREQ = 20,
            START_OF_FREQ_AI_SENSOR_CHECK = 20,
            END_OF_FREQ_AI_SENSOR_CHECK = 20,
            RPM_1 = 21,
            START_OF_RPM_AI_SENSOR_CHECK = 21,
            END_OF_RPM_AI_SENSOR_CHECK = 21,
            O2_ZC = 22,
            START_OF_O2_ZC_AI_SENSOR_CHECK = 22,
            END_OF_O2_ZC_AI_SENSOR_CHECK = 22,
            END_OF_DERIVED = 22,
            END_OF_AI = 22,
            channel_0 = 0, channel_1 = 1, channel_2 = 2, channel_9 = 9, channel_10 = 10, channel_11 = 11, channel_12 = 12, channel_14 = 14, channel_15 = 15, channel_16 = 16, channel_18 = 18, channel_19 = 19, channel_20 = 20, channel_21 = 21
        };

        /// <summary>
        /// Discrete outputs take 0 to 23 and analog outputs 24 to 31; 255 marks an unassigned
        /// output.
        /// </summary>
        public enum Output_Assign_t : byte
        {
            START_OF_DISCRETE_OUT = 0,
            DISCRETE_OUT_00 = 0,
            DISCRETE_OUT_01 = 1,
            DISCRETE_OUT_02 = 2,
            DISCRETE_OUT_03 = 3,
            DISCRETE_OUT_04 = 4,
            DISCRETE_OUT_05 = 5,
            DISCRETE_OUT_06 = 6,
            DISCRETE_OUT_07 = 7,
            DISCRETE_OUT_08 = 8,
            DISCRETE_OUT_09 = 9,
            DISCRETE_OUT_10 = 10,
            DISCRETE_OUT_11 = 11,
            DISCRETE_OUT_12 = 12,
            DISCRETE_OUT_13 = 13,
            DISCRETE_OUT_14 = 14,
            DISCRETE_OUT_15 = 15,
            DISCRETE_OUT_16 = 16,
            DISCRETE_OUT_17 = 17,
            DISCRETE_OUT_18 = 18,
            DISCRETE_OUT_19 = 19,
            DISCRETE_OUT_20 = 20,
            DISCRETE_OUT_21 = 21,
            DISCRETE_OUT_22 = 22,
            DISCRETE_OUT_23 = 23,
            END_OF_DISCRETE_OUT = 23,
            START_OF_ANALOG_OUT = 24,
            ANALOG_OUT_00 = 24,
            ANALOG_OUT_01 = 25,
            ANALOG_OUT_02 = 26,
            ANALOG_OUT_03 = 27,
            ANALOG_OUT_04 = 28,
            ANALOG_OUT_05 = 29,
            ANALOG_OUT_06 = 30,
            ANALOG_OUT_07 = 31,
            END_OF_ANALOG_OUT = 31,
            NULL_ASSIGN = 255
        };

        /// <summary>
        /// Channel numbers for the other panel types: analog 0 to 42, discrete inputs 43 to 74 and
        /// discrete outputs 75 to 194. init_channel_number derives the array sizes from these
        /// bounds.
        /// </summary>
        public enum channel_t : ushort
        {
            START_OF_AI = 0,
            USER_CONF_01 = 0,
            START_OF_USER_CONF_AI_SENSOR_CHECK = 0,
            USER_CONF_02 = 1,
            USER_CONF_03 = 2,
            USER_CONF_04 = 3,
            USER_CONF_05 = 4,
            USER_CONF_06 = 5,
            USER_CONF_07 = 6,
            USER_CONF_08 = 7,
            USER_CONF_09 = 8,
            USER_CONF_10 = 9,
            USER_CONF_11 = 10,
            USER_CONF_12 = 11,
            USER_CONF_13 = 12,
            USER_CONF_14 = 13,
            USER_CONF_15 = 14,
            USER_CONF_16 = 15,
            USER_CONF_17 = 16,
            END_OF_USER_CONF_AI_SENSOR_CHECK = 16,
            BATTERY_VOLTAGE = 17,
            START_OF_DERIVED = 18,
            UTIL_A_CURR_RMS = 18,
            UTIL_B_CURR_RMS = 19,
            UTIL_C_CURR_RMS = 20,
            UTIL_AVG_CURR_RMS = 21,
            GEN_A_CURR_RMS = 22,
            GEN_B_CURR_RMS = 23,
            GEN_C_CURR_RMS = 24,
            GEN_AVG_CURR_RMS = 25,
            UTIL_A_VOLT_RMS = 26,
            UTIL_B_VOLT_RMS = 27,
            UTIL_C_VOLT_RMS = 28,
            /// <summary>
            /// As with the H_100 enum, line-to-line names share the per-phase values 26 to 28 and
            /// 30 to 32.
            /// </summary>
            UTIL_AB_VOLT_RMS = 26,
            UTIL_CB_VOLT_RMS = 27,
            UTIL_CA_VOLT_RMS = 28,
            UTIL_AVG_VOLT_RMS = 29,
            GEN_A_VOLT_RMS = 30,
            GEN_B_VOLT_RMS = 31,
            GEN_C_VOLT_RMS = 32,
            GEN_AB_VOLT_RMS = 30,
            GEN_CB_VOLT_RMS = 31,
            GEN_CA_VOLT_RMS = 32,
            GEN_AVG_VOLT_RMS = 33,
            GEN_TOTAL_KW = 34,
            UTIL_TOTAL_KW = 35,
            GEN_TOTAL_PF = 36,
            UTIL_TOTAL_PF = 37,
            GEN_FREQ = 38,
            UTIL_FREQ = 39,
            START_OF_FREQ_AI_SENSOR_CHECK = 38,
            END_OF_FREQ_AI_SENSOR_CHECK = 39,
            RPM_1 = 40,
            RPM_2 = 41,
            RPM_3 = 42,
            START_OF_RPM_AI_SENSOR_CHECK = 40,
            END_OF_RPM_AI_SENSOR_CHECK = 42,
            END_OF_DERIVED = 42,
            END_OF_AI = 42,
            START_OF_DI = 43,
            DIN_00 = 43,
            DIN_01 = 44,
            DIN_02 = 45,
            DIN_03 = 46,
            DIN_04 = 47,
            DIN_05 = 48,
            DIN_06 = 49,
            DIN_07 = 50,
            DIN_08 = 51,
            DIN_09 = 52,
            DIN_10 = 53,
            DIN_11 = 54,
            DIN_12 = 55,
            DIN_13 = 56,
            DIN_14 = 57,
            DIN_15 = 58,
            DIN_16 = 59,
            DIN_17 = 60,
            DIN_18 = 61,
            DIN_19 = 62,
            DIN_20 = 63,
            DIN_21 = 64,
            DIN_22 = 65,
            DIN_23 = 66,
            DIN_24 = 67,
            DIN_25 = 68,
            DIN_ISO_26 = 69,
            DIN_ISO_27 = 70,
            DIN_ISO_28 = 71,
            DIN_ISO_29 = 72,
            DIN_ISO_30 = 73,
            DIN_ISO_31 = 74,
            END_OF_DI = 74,
            START_OF_DO = 75,
            DOUT_000 = 75,
            DOUT_001 = 76,
            DOUT_002 = 77,
            DOUT_003 = 78,
            DOUT_004 = 79,
            DOUT_005 = 80,
            DOUT_006 = 81,
            DOUT_007 = 82,
            DOUT_008 = 83,
            DOUT_009 = 84,
            DOUT_010 = 85,
            DOUT_011 = 86,
            DOUT_012 = 87,
            DOUT_013 = 88,
            DOUT_014 = 89,
            DOUT_015 = 90,
            DOUT_016 = 91,
            DOUT_017 = 92,
            DOUT_018 = 93,
            DOUT_019 = 94,
            DOUT_020 = 95,
            DOUT_021 = 96,
            DOUT_022 = 97,
            DOUT_023 = 98,
            DOUT_024 = 99,
            DOUT_025 = 100,
            DOUT_026 = 101,
            DOUT_027 = 102,
            DOUT_028 = 103,
            DOUT_029 = 104,
            DOUT_030 = 105,
            DOUT_031 = 106,
            DOUT_032 = 107,
            DOUT_033 = 108,
            DOUT_034 = 109,
            DOUT_035 = 110,
            DOUT_036 = 111,
            DOUT_037 = 112,
            DOUT_038 = 113,
            DOUT_039 = 114,
            DOUT_040 = 115,
            DOUT_041 = 116,
            DOUT_042 = 117,
            DOUT_043 = 118,
            DOUT_044 = 119,
            DOUT_045 = 120,
            DOUT_046 = 121,
            DOUT_047 = 122,
            DOUT_048 = 123,
            DOUT_049 = 124,
            DOUT_050 = 125,
            DOUT_051 = 126,
            DOUT_052 = 127,
            DOUT_053 = 128,
            DOUT_054 = 129,
            DOUT_055 = 130,
            DOUT_056 = 131,
            DOUT_057 = 132,
            DOUT_058 = 133,
            DOUT_059 = 134,
            DOUT_060 = 135,
            DOUT_061 = 136,
            DOUT_062 = 137,
            DOUT_063 = 138,
            DOUT_064 = 139,
            DOUT_065 = 140,
            DOUT_066 = 141,
            DOUT_067 = 142,
            DOUT_068 = 143,
            DOUT_069 = 144,
            DOUT_070 = 145,
            DOUT_071 = 146,
            DOUT_072 = 147,
            DOUT_073 = 148,
            DOUT_074 = 149,
            DOUT_075 = 150,
            DOUT_076 = 151,
            DOUT_077 = 152,
            DOUT_078 = 153,
            DOUT_079 = 154,
            DOUT_080 = 155,
            DOUT_081 = 156,
            DOUT_082 = 157,
            DOUT_083 = 158,
            DOUT_084 = 159,
            DOUT_085 = 160,
            DOUT_086 = 161,
            DOUT_087 = 162,
            DOUT_088 = 163,
            DOUT_089 = 164,
            DOUT_090 = 165,
            DOUT_091 = 166,
            DOUT_092 = 167,
            DOUT_093 = 168,
            DOUT_094 = 169,
            DOUT_095 = 170,
            DOUT_096 = 171,
            DOUT_097 = 172,
            DOUT_098 = 173,
            DOUT_099 = 174,
            DOUT_100 = 175,
            DOUT_101 = 176,
            DOUT_102 = 177,
            DOUT_103 = 178,
            DOUT_104 = 179,
            DOUT_105 = 180,
            DOUT_106 = 181,
            DOUT_107 = 182,
            DOUT_108 = 183,
            DOUT_109 = 184,
            DOUT_110 = 185,
            DOUT_111 = 186,
            DOUT_112 = 187,
            DOUT_113 = 188,
            DOUT_114 = 189,
            DOUT_115 = 190,
            DOUT_116 = 191,
            DOUT_117 = 192,
            DOUT_118 = 193,
            DOUT_119 = 194,
            END_OF_DO = 194,
            INTE_00 = 195,
            /// <summary>
            /// 65535 is also the no-match result of ChStr_to_ChID.
            /// </summary>
            NULL_CHANNEL = 65535,
            channel_0 = 0, channel_1 = 1, channel_2 = 2, channel_17 = 17, channel_22 = 22, channel_23 = 23, channel_24 = 24, channel_30 = 30, channel_31 = 31, channel_32 = 32, channel_34 = 34, channel_36 = 36, channel_38 = 38, channel_40 = 40
        };

        public enum DON : ushort
        {
            /// <summary>
            /// 105 minus 75 gives 30, the output's offset from the start of the discrete outputs.
            /// </summary>
            Output05 = USER_OUTPUT_CHANNEL_ID - (ushort)channel_t.START_OF_DO
        };

        /// <summary>
        /// Sizes the channel arrays for the current panel type and must run after panelType and
        /// DCPVersionInfo are known. Every call allocates new arrays, dropping whatever the old
        /// ones held.
        /// </summary>
        public static void init_channel_number()
        {
            if (isHPanel())
            {
                // H_100 panels get 23 analog channels, and 27 or 11 inputs depending on HasHUIO.
                // With no version text HasHUIO returns true, so the count is 27.
                clsGlobal.AI_CHANNEL_MAX = (byte)H_100_ANALOG_CH.END_OF_AI + 1;
                if (clsGlobal.HasHUIO())
                    clsGlobal.DI_CHANNEL_MAX = 27;
                else
                    clsGlobal.DI_CHANNEL_MAX = 11;
            }
            else
            {
                clsGlobal.AI_CHANNEL_MAX = (byte)channel_t.END_OF_AI + 1;
                // Other panels get 43 analog channels and 74 - 43 + 1 = 32 discrete inputs.
                clsGlobal.DI_CHANNEL_MAX = (byte)(channel_t.END_OF_DI - channel_t.START_OF_DI + 1);
            }
            AnalogNonCachedArray = new AnalogNonCached[clsGlobal.AI_CHANNEL_MAX];
            AnalogCachedArray = new AnalogCached[clsGlobal.AI_CHANNEL_MAX];
            DINonCachedArray = new DINonCached[clsGlobal.DI_CHANNEL_MAX];
            DICachedArray = new DICached[clsGlobal.DI_CHANNEL_MAX];

            DONonCachedArray = new DONonCached[clsGlobal.DO_CHANNEL_MAX];

            DOCachedArray = new DOCached[clsGlobal.DO_CHANNEL_MAX];
            DO_CH_Array = new DONonCached[clsGlobal.DO_CH_HUIO];

            // E.g. 23 channels with an 8-byte result size gives 184 bytes.
            clsGlobal.AnalogByteLen = (short)(clsGlobal.AI_CHANNEL_MAX * vtag("AI_Result_size"));
        }

        #region ##### Security_level warning #####

        /// <summary>
        /// Message text built from the current secu_level each time it is read.
        /// </summary>
        public static string Security_warning
        {
            get { return "Your security access level (" + secu_level.ToString() + ") is not sufficient to change this!"; }
        }

        public static void Security_Warning()
        {
            MessageBox.Show(Security_warning, "Security Warning", MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }

        /// <summary>
        /// Returns true, after warning the user, when secu_level is below Minimum_Level, so callers
        /// go ahead only on false; e.g. level 1 against a minimum of 2 gives true.
        /// </summary>
        public static bool Security_Warning(int Minimum_Level)
        {
            bool ret_val = (secu_level < Minimum_Level);
            if (ret_val)
                Security_Warning();
            return ret_val;
        }
        #endregion ##### Security_level warning #####

        /// <summary>
        /// Sets block sizes from vtag, the help file path, settings word arrays, empty log
        /// parameters, offline-config arrays and fresh CANbus/HUIO objects. It reads the current
        /// channel maxima, so DI_CHANNEL_MAX is still 0 here unless init_channel_number has already
        /// run.
        /// </summary>
        public void init_vtag()
        {
            #region vtag
            // init_channel_number also writes AI_CHANNEL_MAX, so whichever of the two runs last
            // decides the value.
            AI_CHANNEL_MAX = (byte)vtag("AI_Chan_Crit_count");
            AI_NCA_BYTES_LEN = (byte)vtag("AI_Chan_Prom_size");
            DI_NCA_BYTES_LEN = (byte)vtag("DI_Chan_Prom_size");
            DO_NCA_BYTES_LEN = (byte)vtag("DO_Chan_Prom_size");

            AppexePath = AppDomain.CurrentDomain.BaseDirectory;
            HelpFile = AppexePath + "Calveria_Help.chm";

            // First the number of records that fit in 64 bytes, then the count divided by that;
            // e.g. size 8 and count 32 give 8, then 4. A size above 64 makes the first quotient 0
            // and the second division throw.
            DI_CA_CH_No_64 = (byte)(64 / (byte)vtag("DI_Chan_Crit_size"));
            DI_CA_CH_No_64 = (byte)((byte)vtag("DI_Chan_Crit_count") / DI_CA_CH_No_64);

            DO_CA_CH_No_64 = (byte)(64 / (byte)vtag("DO_Chan_Crit_size"));
            DO_CA_CH_No_64 = (byte)((byte)vtag("DO_Chan_Crit_count") / DO_CA_CH_No_64);

            AI_CA_CH_No_64 = (byte)(64 / (byte)vtag("AI_Chan_Crit_size"));
            AI_CA_CH_No_64 = (byte)((byte)vtag("AI_Chan_Crit_count") / AI_CA_CH_No_64);
            #endregion

            eng.EngArray = new UInt16[18];
            // One 16-bit word per two bytes of RWsize, e.g. an RWsize of 40 gives 20 entries.
            gov.GovArray = new UInt16[gov.RWsize / 2];
            gen.initialize();
            reg.RegArray = new UInt16[reg.RWsize / 2];
            Bi_fuel.BifuelArray = new UInt16[6];

            for (int i = 0; i < MAX_ALARMLOG_ENTRIES; i++)
            {
                // Every parameter slot starts at -1 rather than 0, in both logs.
                alarm_log_ram[i].param = new Int16[MAX_LOG_PARAMS];
                for (int j = 0; j < MAX_LOG_PARAMS; j++)
                    alarm_log_ram[i].param[j] = -1;
            }
            for (int i = 0; i < MAX_EVENTLOG_ENTRIES; i++)
            {
                event_log_ram[i].param = new Int16[MAX_LOG_PARAMS];
                for (int j = 0; j < MAX_LOG_PARAMS; j++)
                    event_log_ram[i].param[j] = -1;
            }
            I2T_prop.initialize();
            AirFuel.initialize();
            Transfer_switch.initialize();

            // for information retrieved from offline file
            offline_Config = new clsConfig_file();
            // Offline arrays take the channel maxima as they stand at this point.
            offline_Config.AI_config_array = new AI_config[clsGlobal.AI_CHANNEL_MAX];
            offline_Config.DI_config_array = new DI_config[clsGlobal.DI_CHANNEL_MAX];
            offline_Config.DO_config_array = new DO_config[clsGlobal.DO_CHANNEL_MAX];

            // New objects replace the ones created at type initialization.
            CANbus = new CANbusConfig();
            HUIO = new clsHUIOConfig();

        }
        
        /// <summary>
        /// ORs the types of the first four switches and tests bit 0x10, so any one of them having
        /// it turns the flag on, e.g. {0x00, 0x12, 0, 0} gives true. Switches 5 to 8 are not
        /// examined.
        /// </summary>
        public static void get_ext_SW_comm_flag()
        {
            // for soft loading and hard switched external controller setting
            if ((((Transfer_switch.ext_xfer_type[0] |
                    Transfer_switch.ext_xfer_type[1] |
                    Transfer_switch.ext_xfer_type[2] |
                    Transfer_switch.ext_xfer_type[3]) & 0x10) != 0)) ext_SW_comm_enable = true;
            else ext_SW_comm_enable = false;
        }

        /// <summary>
        /// Rewrites ext_selected for the first Real_Max_SW_Num switches from bit 0x10 and returns
        /// how many are set; entries beyond that keep their old values.
        /// </summary>
        public static int get_ext_selected_array()
        {
            int enabled_cnt = 0;
            for (int i = 0; i < Real_Max_SW_Num; i++)
            {
                if ((Transfer_switch.ext_xfer_type[i] & 0x10) != 0)
                {
                    ext_selected[i] = true;
                    enabled_cnt++;
                }
                else ext_selected[i] = false;
            }
            return enabled_cnt;
        }

        /// <summary>
        /// f_id must be a window index from 0 to 5.
        /// </summary>
        public void set_reg_open(byte f_id, byte s_open)
        {
            w_reg[f_id].open_statue = s_open;
        }

        public void set_reg_active(byte f_id, byte s_active)
        {
            w_reg[f_id].active_statue = s_active;
        }

        /// <summary>
        /// Returns the dongle's serial number, or 0 when no dongle is present or any call to the
        /// dongle library throws.
        /// </summary>
        public static UInt16 DongleSerial()
        {
            UInt16 rv = 0;

            try
            {
                if (KeyLokDongle.clsKeyLok.IsPresent())
                {
                    KeyLokDongle.clsKeyLok.AuthorizeRead();
                    rv = KeyLokDongle.clsKeyLok.ReadSerialNo();
                }
            }
            catch { }

            return rv;
        }

        /// <summary>
        /// The values are the levels that DongleLevel stores and DongleLevelToStr names.
        /// </summary>
        public enum DongleLevelEnum : int
        {
            Connected = 0,  // no dongle
            Configure = 1,  // Dongle, but access only for configuration setting
            Factory = 2,    // Dongle, with maximum privileges
            Service = 3,    // Service Dongle
            Restricted = 4,  // Dongle, limited by administrator to configuration settings
            Development = 5   // Special unlimited access
        };

        /// <summary>
        /// Only levels 1 to 5 index the name table; 0 or below gives "(UNINITIALIZED)" and 6 or
        /// above gives "UNKNOWN".
        /// </summary>
        public static string DongleLevelToStr(int level)
        {
            string[] MyDongleLevels = new string[] { "Connected", "Configure", "Factory", "Service", "Restricted", "Development" };
            string rv = "(UNINITIALIZED)";
            if (level > 0)
            {
                if (level >= MyDongleLevels.Length)
                    rv = "UNKNOWN";
                else
                    rv = MyDongleLevels[level];
            }
            return rv;
        }

        public static string DongleLevelToStr()
        {
            return DongleLevelToStr(DongleLevel());
        }

        /// <summary>
        /// Reads the level once and caches it in iDongleLevel. With no dongle or on failure it
        /// settles on 0, and later calls return the cached value without touching the dongle.
        /// </summary>
        public static int DongleLevel()
        {
            if (iDongleLevel < 0)
            {
                try
                {
                    if (KeyLokDongle.clsKeyLok.IsPresent())
                    {
                        const int firstDongleLevel = (int)DongleLevelEnum.Factory;
                        // The default level and the visible menus are set before any register
                        // read, so a later exception leaves the level at Factory (2). If main_form
                        // is null, the catch keeps level 2 without showing the menus.
                        clsGlobal.iDongleLevel = firstDongleLevel;
                        clsGlobal.main_form.menuEEPROM.Visible = true;
                        clsGlobal.main_form.menuFactoryProgramming.Visible = true;
                        KeyLokDongle.clsKeyLok.AuthorizeRead();
                        UInt16 chainCount = KeyLokDongle.clsKeyLok.ReadRegister(0);
                        // Register 0 counts only when it lies strictly between 256 and 512; its
                        // low byte is the number of entries, e.g. 259 gives 3.
                        if (chainCount > 256 && chainCount < 512)
                        {
                            chainCount = (UInt16)(chainCount & 255);
                            for (int d = 1; d <= chainCount; d++)
                            {
                                // Entries are read from registers 4, 8, 12 and so on. The first
                                // one strictly between 256 and 512 supplies the level from its low
                                // byte, e.g. 261 gives 5.
                                UInt16 reg = KeyLokDongle.clsKeyLok.ReadRegister(d << 2);
                                if (reg > 256 && reg < 512)
                                {
                                    clsGlobal.iDongleLevel = reg & 255;
                                    break;
                                }
                            }
                        }
                    }
                }
                catch
                {
                }
            }
            // Absence or an exception before any assignment leaves -1; turning it into 0 stops the
            // next call from querying again.
            if (iDongleLevel < 0)
                iDongleLevel = 0;
            return iDongleLevel;
        }
        
        /// <summary>
        /// -1 means not yet queried.
        /// </summary>
        static int iDongleLevel = -1;

        #region BaseName
        /// <summary>
        /// Returns the text after the last backslash, e.g. "C:\cfg\G_default.xml" gives
        /// "G_default.xml". Input without a backslash comes back trimmed, null gives "", and
        /// forward slashes are not treated as separators.
        /// </summary>
        public static string BaseName(string path)
        {
            string s = SafeString(path).Trim();
            int i = s.LastIndexOf("\\");
            if (i < 0)
                return s;

            // A path ending in a backslash names a folder, so there is no file name and the result
            // is empty.
            if (i == (s.Length - 1))
                return "";

            return s.Substring(i + 1);
        }
        #endregion BaseName
    }
}
