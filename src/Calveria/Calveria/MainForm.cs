/*
 * Runs the application's MDI main window: Main builds it, loads saved port settings, parses the
 * command line and starts the message loop. Load opens the site form, and when that form closes
 * with a live connection the panel configuration is loaded and one panel form is chosen by
 * clsGlobal.panelType. Connection state lives in shared statics, chiefly clsGlobal._connect and
 * _set_offline, which EnableMenuPerConnectionStatus turns into menu and toolbar states. Most menu
 * handlers pause the panel form with Release_res, show a modal dialog and resume it with back_res.
 * disConnect ends a session and closes the panel forms.
 */
namespace Calveria
{
	using System;
	using System.Drawing;
	using System.IO;
	using System.ComponentModel;
	using System.Windows.Forms;
	using System.Threading;
	using Microsoft.Win32;

	public class MainForm : System.Windows.Forms.Form
	{
		/// <summary>
		/// Nonzero while in demo (offline) mode. mnuOffline_Click sets it to 1, and disConnect
		/// clears it when no live connection exists. Many handlers treat demo mode like a
		/// connection.
		/// </summary>
		public static byte _set_offline=0;
		/// <summary>
		/// Loading_CFG sets main_read_done only when this is 0, and menuDialout_Click does nothing
		/// unless it is 0. Its value is passed to the event log form.
		/// </summary>
		public static byte _current_sub_slave=0;
		/// <summary>
		/// Checked after the transfer switch dialogs close. When it is 1, the session is
		/// disconnected, the flag is reset and the site form reopens.
		/// </summary>
		public static byte lost_comm=0;
		public static byte loss_comm_msg = 0;
		/// <summary>
		/// remote_trend_time_Elapsed does nothing unless this is exactly 1.
		/// </summary>
		public static byte remote_trending_on =0;
		/// <summary>
		/// Any nonzero value makes several configuration handlers return at once. disConnect clears
		/// it when ending a live session.
		/// </summary>
		public static byte _lock_menu=0;
		/// <summary>
		/// Shown in the status bar every 500 ms by timeout_count_Tick. Loading_CFG and disConnect
		/// reset it to 0.
		/// </summary>
		public static uint time_out_count=0;
		public static bool first_check = true;
		public const string lbTimeOUT = "Timeouts: ";
		private const short PM_CFG_LEN = 86;
		/// <summary>
		/// Each of these three flags becomes 1 once the matching config or diagnostics dialog has
		/// been shown, and the diagnostics forms receive it. disConnect resets all three to 0, so
		/// every new session starts from 0.
		/// </summary>
		public static byte DO_DisplayText_read=0;
		public static byte AI_DisplayText_read=0;
		public static byte DI_DisplayText_read=0;
		private System.Windows.Forms.MainMenu mainMenu1;
		private System.Windows.Forms.MenuItem menuItem1;
		private System.Windows.Forms.MenuItem menuItem3;
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.MenuItem menuItem6;
		private System.Windows.Forms.MenuItem menuChangeCommPortSettings;
		private System.Windows.Forms.MenuItem mAICFG;
		private System.Windows.Forms.MenuItem mDICFG;
		private System.Windows.Forms.MenuItem DOCFG;
		private System.Windows.Forms.MenuItem mPanelPortCFG;
		/// <summary>
		/// Holds one panel form per kind. DisplayPanelForm marks each in a clsGlobal.w_reg slot (fF
		/// in 1, fMPS in 2, fMPS_IC in 3, fBiFuel in 4), and Release_res, back_res and
		/// Close_active_form read those slots.
		/// </summary>
		private frmFPanelForm fF;	
		private frmMPS fMPS;
		private frmMPS_IC fMPS_IC;
		private frmBiFuel fBiFuel;
		private System.Windows.Forms.Timer updateTimer;
		public System.Windows.Forms.MenuItem menuEEPROM;
		public System.Windows.Forms.MenuItem menuFactoryProgramming;
		private System.Windows.Forms.MenuItem menu_Alarmlog;
		private System.Windows.Forms.MenuItem menuTroubleshooting;
		private System.Windows.Forms.MenuItem mnuOffline;
		private System.Windows.Forms.StatusBar statusBar1;
		private System.Windows.Forms.Label statusFormActive;
		private System.Windows.Forms.ImageList imageList1;
		private System.Windows.Forms.MenuItem menuItem4;
		private System.Windows.Forms.MenuItem menuItem19;
		private System.Windows.Forms.MenuItem menu_Eventlog;
		private System.Windows.Forms.MenuItem menuLogsetting;
		/// <summary>
		/// Per-slot byte flags, 10 entries. DisplayPanelForm sets slot 1 to 1 when fF opens,
		/// fE_Activated sets slot 0, and Back_All turns every 2 back into 1.
		/// </summary>
		byte[] RegForm = new byte[10];
		/// <summary>
		/// Set to 1 while the site form is open, so Show_site_form won't open a second one.
		/// frmSite_Closed resets it to 0.
		/// </summary>
		private byte _site_form_sel = 0;
		private System.Windows.Forms.MenuItem menuEventLogsetting;
		private System.Windows.Forms.MenuItem menuDialout;
		private System.Windows.Forms.MenuItem menuProbeForSlaveID;
		private System.Windows.Forms.MenuItem menuGenCFG;
		private System.Windows.Forms.MenuItem menuEngCFG;
		private System.Windows.Forms.MenuItem menuRegCFG;
		private System.Windows.Forms.MenuItem menuGovCFG;
		private System.Windows.Forms.MenuItem menuAIRes;
		private System.Windows.Forms.MenuItem menuDIRes;
		private System.Windows.Forms.MenuItem menuDORes;
		private System.Windows.Forms.MenuItem menuMaint;
		/// <summary>
		/// Created in the constructor with clsGlobal.remote_trend_inteval. It is a
		/// System.Timers.Timer and no SynchronizingObject is set here, so its Elapsed handler runs
		/// on a thread-pool thread rather than the UI thread.
		/// </summary>
		public static System.Timers.Timer remote_trend_time;
		private System.Windows.Forms.MenuItem menuTrendingCFG;
		private System.Windows.Forms.MenuItem menuRemoteTrending;
		private System.Windows.Forms.MenuItem menuConnect;
		private System.Windows.Forms.MenuItem menuDisConnect;
		private System.Windows.Forms.MenuItem menuExit;
		private System.Windows.Forms.ToolBar main_toolBar;
		private System.Windows.Forms.ToolBarButton toolBarConnect;
		private System.Windows.Forms.ToolBarButton toolBarExit;
		private System.Windows.Forms.ToolBarButton toolBarDisConnect;
		private System.Windows.Forms.ToolBarButton toolBarBack;
		private System.Windows.Forms.MenuItem menuDORaw;
		private System.Windows.Forms.MenuItem menuAbout;
		private System.Windows.Forms.HelpProvider helpProvider1; 
	    private System.Windows.Forms.MenuItem menuNameplate;
		private System.Windows.Forms.MenuItem menu_COM_Diag;
		private System.Windows.Forms.MenuItem menuReports;
		private System.Windows.Forms.MenuItem menuBifuel_cfg;
		private System.Windows.Forms.MenuItem menuVersionInfo;
		private System.Windows.Forms.MenuItem menuILC;

		private clsTools tools = new clsTools();
		private System.Windows.Forms.MenuItem menuAirFuel;
		private System.Windows.Forms.MenuItem menuI2T;
		private System.Windows.Forms.MenuItem menu_TSwitch;
		private System.Windows.Forms.MenuItem menuHelpIndex;
		private System.Windows.Forms.MenuItem menuFileTransfer;
		private System.Windows.Forms.MenuItem menu_config;
		private System.Windows.Forms.MenuItem menu_alarmevent;
		private System.Windows.Forms.MenuItem menu_trending;
		private System.Windows.Forms.MenuItem menuExercise;
		private System.Windows.Forms.MenuItem menuXfer;
		private System.Windows.Forms.StatusBarPanel stb_con_speed;
		private System.Windows.Forms.StatusBarPanel stb_count;
		private System.Windows.Forms.Timer timeout_count;
		private System.Windows.Forms.ToolBarButton toolBarSep02;
		private System.Windows.Forms.ToolBarButton toolBarSep03;
		private System.Windows.Forms.ToolBarButton toolBarSep01;
		private System.Windows.Forms.ToolBarButton toolBarAIConf;
		private System.Windows.Forms.ToolBarButton toolBarRegulator;
		private System.Windows.Forms.ToolBarButton toolBarGovernor;
		private System.Windows.Forms.ToolBarButton toolBarNameplate;
		private System.Windows.Forms.ToolBarButton toolBarSep04;
		private System.Windows.Forms.ToolBarButton toolBarComPort;
		private System.Windows.Forms.ToolBarButton toolBarSep05;
		private System.Windows.Forms.ToolBarButton toolBarAIDiag;
		private System.Windows.Forms.ToolBarButton toolBarDIDiag;
		private System.Windows.Forms.ToolBarButton toolBarSep06;
		private System.Windows.Forms.ToolBarButton toolBarFileXfer;
		private System.Windows.Forms.MenuItem menuLargeToolbar;
		private System.Windows.Forms.MenuItem menuHUIOSEtup;
		private System.Windows.Forms.MenuItem menuDO_CH;
		private System.Windows.Forms.MenuItem menuFactoryScreen;

		/// <summary>
		/// For modem connections (Connect_type 2), connection_type_display appends this to the
		/// status bar text.
		/// </summary>
		public static string modem_speed_str = "";
		public static byte first_append=1;

		/// <summary>
		/// Order matters here. InitializeComponent must create the controls before User_init sets
		/// the title and before helpProvider1 is used. The remote trend timer is only created here;
		/// DisplayPanelForm attaches its Elapsed handler later.
		/// </summary>
		public MainForm()
		{
			
			
				//init main form
				InitializeComponent();

				//init need parameter
				User_init();

				remote_trend_time = new System.Timers.Timer(clsGlobal.remote_trend_inteval);

				// menuHelpIndex_Click passes this path to Help.ShowHelp.
				this.helpProvider1.HelpNamespace = 
					clsGlobal.AppexePath + "help/index.html";
			
		}

		/// <summary>
		/// Creates the shared clsModbus and gives it a comm control. A new AxMSComm is assigned
		/// first and is then replaced by the axMSComm1 control of a frmEdit instance. init_vtag
		/// then runs, and it has to precede the clsGlobal.vtag lookups used later in this class.
		/// Any exception is shown in a warning box and startup continues, which can leave
		/// Modbus_comm partly set up.
		/// </summary>
		private void User_init()
		{
			this.Text = System.Windows.Forms.Application.ProductName;
			//init modbus port
			try
			{
				clsGlobal.Modbus_comm = new clsModbus();
				clsGlobal.Modbus_comm.clsComm = new AxMSCommLib.AxMSComm();
				frmEdit temp_form = new frmEdit();
				clsGlobal.Modbus_comm.clsComm = temp_form.axMSComm1;

				clsGlobal temp =new clsGlobal();
				temp.init_vtag();
			}
			catch(System.Exception e)
			{
				MessageBox.Show(e.ToString(),"ERROR",MessageBoxButtons.OK,MessageBoxIcon.Warning);
			}
			
		}

		/// <summary>
		/// Maps a baud rate string to its index in clsGlobal.Baudrate_str by scanning the whole
		/// array. The last match wins, and a string that isn't found returns 0, the same as the
		/// first entry. For example, if the text equals the third entry, i is 2 at the match and 2
		/// is returned.
		/// </summary>
		public  byte get_baudrate(string baud_rate)
		{
			byte temp_byte=0;
			for(byte i=0;i<clsGlobal.Baudrate_str.Length;i++)
			{
				if(clsGlobal.Baudrate_str[i] == baud_rate)
				{
					temp_byte = i;
				}
			}
			return(temp_byte);
		}

		/// <summary>
		/// Copies saved settings from clsAppSettings into clsPort and clsGlobal: the port numbers,
		/// baud rate indexes via get_baudrate, the connection type and the modem set string. Main
		/// calls it after the form is built and before the command line is parsed.
		/// </summary>
		private void user_port_init()
		{
			//load settings from config
			byte strPropertySerialPort = clsAppSettings.Serial_Port;
			byte strPropertyModemPort = clsAppSettings.Modem_Port;
			string strPropertySerialBaudrate = clsAppSettings.Serial_Speed;
			string strPropertyModemBaudrate = clsAppSettings.Modem_Speed;
			byte byPropertyConnectionType = clsAppSettings.Connect_Type;
			string modem_set_string = clsAppSettings.Modem_SetString;
			
			//set setting
			clsPort.current_serial_port = strPropertySerialPort;
			clsPort.current_modem_port = strPropertyModemPort;
			clsGlobal.serial_baud_rate = get_baudrate(strPropertySerialBaudrate);
			clsGlobal.modem_baud_rate = get_baudrate(strPropertyModemBaudrate);
			clsGlobal.Connect_type=byPropertyConnectionType;
			clsGlobal.SET_STRING = modem_set_string;
			//5116685:Error occurs in a new install enviroment:  This seems to fix it.
			clsGlobal.CommandLine.old_info(clsAppSettings.Config_Name,clsAppSettings.Path,clsAppSettings.Serial_Number);


		}



		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(MainForm));
			this.mainMenu1 = new System.Windows.Forms.MainMenu();
			this.menuItem1 = new System.Windows.Forms.MenuItem();
			this.menuConnect = new System.Windows.Forms.MenuItem();
			this.menuDisConnect = new System.Windows.Forms.MenuItem();
			this.mnuOffline = new System.Windows.Forms.MenuItem();
			this.menuExit = new System.Windows.Forms.MenuItem();
			this.menu_config = new System.Windows.Forms.MenuItem();
			this.mAICFG = new System.Windows.Forms.MenuItem();
			this.mDICFG = new System.Windows.Forms.MenuItem();
			this.menuDO_CH = new System.Windows.Forms.MenuItem();
			this.DOCFG = new System.Windows.Forms.MenuItem();
			this.mPanelPortCFG = new System.Windows.Forms.MenuItem();
			this.menuEngCFG = new System.Windows.Forms.MenuItem();
			this.menuRegCFG = new System.Windows.Forms.MenuItem();
			this.menuGovCFG = new System.Windows.Forms.MenuItem();
			this.menuGenCFG = new System.Windows.Forms.MenuItem();
			this.menuNameplate = new System.Windows.Forms.MenuItem();
			this.menuBifuel_cfg = new System.Windows.Forms.MenuItem();
			this.menuAirFuel = new System.Windows.Forms.MenuItem();
			this.menuI2T = new System.Windows.Forms.MenuItem();
			this.menu_TSwitch = new System.Windows.Forms.MenuItem();
			this.menuExercise = new System.Windows.Forms.MenuItem();
			this.menuHUIOSEtup = new System.Windows.Forms.MenuItem();
			this.menuItem6 = new System.Windows.Forms.MenuItem();
			this.menuProbeForSlaveID = new System.Windows.Forms.MenuItem();
			this.menuChangeCommPortSettings = new System.Windows.Forms.MenuItem();
			this.menuDialout = new System.Windows.Forms.MenuItem();
			this.menuVersionInfo = new System.Windows.Forms.MenuItem();
			this.menuEEPROM = new System.Windows.Forms.MenuItem();
			this.menuFactoryProgramming = new System.Windows.Forms.MenuItem();
			this.menuLargeToolbar = new System.Windows.Forms.MenuItem();
			this.menuItem19 = new System.Windows.Forms.MenuItem();
			this.menuAIRes = new System.Windows.Forms.MenuItem();
			this.menuDIRes = new System.Windows.Forms.MenuItem();
			this.menuDORes = new System.Windows.Forms.MenuItem();
			this.menuDORaw = new System.Windows.Forms.MenuItem();
			this.menu_COM_Diag = new System.Windows.Forms.MenuItem();
			this.menu_alarmevent = new System.Windows.Forms.MenuItem();
			this.menu_Alarmlog = new System.Windows.Forms.MenuItem();
			this.menu_Eventlog = new System.Windows.Forms.MenuItem();
			this.menuLogsetting = new System.Windows.Forms.MenuItem();
			this.menuEventLogsetting = new System.Windows.Forms.MenuItem();
			this.menuItem3 = new System.Windows.Forms.MenuItem();
			this.menuFileTransfer = new System.Windows.Forms.MenuItem();
			this.menuXfer = new System.Windows.Forms.MenuItem();
			this.menuILC = new System.Windows.Forms.MenuItem();
			this.menu_trending = new System.Windows.Forms.MenuItem();
			this.menuTrendingCFG = new System.Windows.Forms.MenuItem();
			this.menuRemoteTrending = new System.Windows.Forms.MenuItem();
			this.menuMaint = new System.Windows.Forms.MenuItem();
			this.menuReports = new System.Windows.Forms.MenuItem();
			this.menuItem4 = new System.Windows.Forms.MenuItem();
			this.menuHelpIndex = new System.Windows.Forms.MenuItem();
			this.menuAbout = new System.Windows.Forms.MenuItem();
			this.menuTroubleshooting = new System.Windows.Forms.MenuItem();
			this.updateTimer = new System.Windows.Forms.Timer(this.components);
			this.statusBar1 = new System.Windows.Forms.StatusBar();
			this.stb_con_speed = new System.Windows.Forms.StatusBarPanel();
			this.stb_count = new System.Windows.Forms.StatusBarPanel();
			this.statusFormActive = new System.Windows.Forms.Label();
			this.imageList1 = new System.Windows.Forms.ImageList(this.components);
			this.main_toolBar = new System.Windows.Forms.ToolBar();
			this.toolBarConnect = new System.Windows.Forms.ToolBarButton();
			this.toolBarDisConnect = new System.Windows.Forms.ToolBarButton();
			this.toolBarSep01 = new System.Windows.Forms.ToolBarButton();
			this.toolBarAIConf = new System.Windows.Forms.ToolBarButton();
			this.toolBarRegulator = new System.Windows.Forms.ToolBarButton();
			this.toolBarGovernor = new System.Windows.Forms.ToolBarButton();
			this.toolBarNameplate = new System.Windows.Forms.ToolBarButton();
			this.toolBarSep02 = new System.Windows.Forms.ToolBarButton();
			this.toolBarComPort = new System.Windows.Forms.ToolBarButton();
			this.toolBarSep03 = new System.Windows.Forms.ToolBarButton();
			this.toolBarAIDiag = new System.Windows.Forms.ToolBarButton();
			this.toolBarDIDiag = new System.Windows.Forms.ToolBarButton();
			this.toolBarSep04 = new System.Windows.Forms.ToolBarButton();
			this.toolBarFileXfer = new System.Windows.Forms.ToolBarButton();
			this.toolBarSep05 = new System.Windows.Forms.ToolBarButton();
			this.toolBarExit = new System.Windows.Forms.ToolBarButton();
			this.toolBarSep06 = new System.Windows.Forms.ToolBarButton();
			this.toolBarBack = new System.Windows.Forms.ToolBarButton();
			this.helpProvider1 = new System.Windows.Forms.HelpProvider();
			this.timeout_count = new System.Windows.Forms.Timer(this.components);
			this.menuFactoryScreen = new System.Windows.Forms.MenuItem();
			((System.ComponentModel.ISupportInitialize)(this.stb_con_speed)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.stb_count)).BeginInit();
			this.SuspendLayout();
			// 
			// mainMenu1
			// 
			this.mainMenu1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuItem1,
            this.menu_config,
            this.menuItem6,
            this.menuItem19,
            this.menu_alarmevent,
            this.menuItem3,
            this.menuXfer,
            this.menuILC,
            this.menu_trending,
            this.menuMaint,
            this.menuReports,
            this.menuItem4});
			// 
			// menuItem1
			// 
			this.menuItem1.Index = 0;
			this.menuItem1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuConnect,
            this.menuDisConnect,
            this.mnuOffline,
            this.menuExit});
			this.menuItem1.Text = "&Connection";
			// 
			// menuConnect
			// 
			this.menuConnect.Index = 0;
			this.menuConnect.Text = "&Connect";
			this.menuConnect.Click += new System.EventHandler(this.menuConnect_Click);
			// 
			// menuDisConnect
			// 
			this.menuDisConnect.Enabled = false;
			this.menuDisConnect.Index = 1;
			this.menuDisConnect.Text = "&Disconnect";
			this.menuDisConnect.Click += new System.EventHandler(this.menuDisConnect_Click);
			// 
			// mnuOffline
			// 
			this.mnuOffline.Index = 2;
			this.mnuOffline.Text = "Demo";
			this.mnuOffline.Click += new System.EventHandler(this.mnuOffline_Click);
			// 
			// menuExit
			// 
			this.menuExit.Index = 3;
			this.menuExit.Text = "&Exit";
			this.menuExit.Click += new System.EventHandler(this.menuExit_Click);
			// 
			// menu_config
			// 
			this.menu_config.Enabled = false;
			this.menu_config.Index = 1;
			this.menu_config.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.mAICFG,
            this.mDICFG,
            this.menuDO_CH,
            this.DOCFG,
            this.mPanelPortCFG,
            this.menuEngCFG,
            this.menuRegCFG,
            this.menuGovCFG,
            this.menuGenCFG,
            this.menuNameplate,
            this.menuBifuel_cfg,
            this.menuAirFuel,
            this.menuI2T,
            this.menu_TSwitch,
            this.menuExercise,
            this.menuHUIOSEtup});
			this.menu_config.Text = "Con&figuration";
			// 
			// mAICFG
			// 
			this.mAICFG.Index = 0;
			this.mAICFG.Text = "Analog Input Channels";
			this.mAICFG.Click += new System.EventHandler(this.mAICFG_Click);
			// 
			// mDICFG
			// 
			this.mDICFG.Index = 1;
			this.mDICFG.Text = "Digital Input Channels";
			this.mDICFG.Click += new System.EventHandler(this.mDICFG_Click);
			// 
			// menuDO_CH
			// 
			this.menuDO_CH.Index = 2;
			this.menuDO_CH.Text = "Digital Output Channels";
			this.menuDO_CH.Click += new System.EventHandler(this.menuDO_CH_Click);
			// 
			// DOCFG
			// 
			this.DOCFG.Index = 3;
			this.DOCFG.Text = "Digital Output Functions";
			this.DOCFG.Click += new System.EventHandler(this.DOCFG_Click);
			// 
			// mPanelPortCFG
			// 
			this.mPanelPortCFG.Index = 4;
			this.mPanelPortCFG.Text = "Communication port settings";
			this.mPanelPortCFG.Click += new System.EventHandler(this.mPanelPortCFG_Click);
			// 
			// menuEngCFG
			// 
			this.menuEngCFG.Index = 5;
			this.menuEngCFG.Text = "Engine Settings";
			this.menuEngCFG.Click += new System.EventHandler(this.menuEngCFG_Click);
			// 
			// menuRegCFG
			// 
			this.menuRegCFG.Index = 6;
			this.menuRegCFG.Text = "Regulator  Settings";
			this.menuRegCFG.Click += new System.EventHandler(this.menuRegCFG_Click);
			// 
			// menuGovCFG
			// 
			this.menuGovCFG.Index = 7;
			this.menuGovCFG.Text = "Governor Settings";
			this.menuGovCFG.Click += new System.EventHandler(this.menuGovCFG_Click);
			// 
			// menuGenCFG
			// 
			this.menuGenCFG.Index = 8;
			this.menuGenCFG.Text = "Generator Settings";
			this.menuGenCFG.Click += new System.EventHandler(this.menuGenCFG_Click);
			// 
			// menuNameplate
			// 
			this.menuNameplate.Index = 9;
			this.menuNameplate.Text = "Nameplate Data";
			this.menuNameplate.Click += new System.EventHandler(this.menuNameplate_Click);
			// 
			// menuBifuel_cfg
			// 
			this.menuBifuel_cfg.Index = 10;
			this.menuBifuel_cfg.Text = "BiFuel Configuration";
			this.menuBifuel_cfg.Click += new System.EventHandler(this.menuBifuel_cfg_Click);
			// 
			// menuAirFuel
			// 
			this.menuAirFuel.Index = 11;
			this.menuAirFuel.Text = "Air/Fuel Settings";
			this.menuAirFuel.Click += new System.EventHandler(this.menuAirFuel_Click);
			// 
			// menuI2T
			// 
			this.menuI2T.Index = 12;
			this.menuI2T.Text = "Thermal Protection Settings";
			this.menuI2T.Click += new System.EventHandler(this.menuI2T_Click);
			// 
			// menu_TSwitch
			// 
			this.menu_TSwitch.Index = 13;
			this.menu_TSwitch.Text = "Transfer Switch Configuration";
			this.menu_TSwitch.Visible = false;
			this.menu_TSwitch.Click += new System.EventHandler(this.menu_TSwitch_Click);
			// 
			// menuExercise
			// 
			this.menuExercise.Index = 14;
			this.menuExercise.Text = "Exercise Configuration";
			this.menuExercise.Click += new System.EventHandler(this.menuExercise_Click);
			// 
			// menuHUIOSEtup
			// 
			this.menuHUIOSEtup.Index = 15;
			this.menuHUIOSEtup.Text = "HUIO Setup";
			this.menuHUIOSEtup.Click += new System.EventHandler(this.menuHUIOSEtup_Click);
			// 
			// menuItem6
			// 
			this.menuItem6.Index = 2;
			this.menuItem6.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuProbeForSlaveID,
            this.menuChangeCommPortSettings,
            this.menuDialout,
            this.menuVersionInfo,
            this.menuEEPROM,
            this.menuFactoryProgramming,
            this.menuLargeToolbar});
			this.menuItem6.Text = "&Tools";
			// 
			// menuProbeForSlaveID
			// 
			this.menuProbeForSlaveID.Index = 0;
			this.menuProbeForSlaveID.Text = "Get current panel\'s slave ID";
			this.menuProbeForSlaveID.Click += new System.EventHandler(this.menuProbeForSlaveID_Click);
			// 
			// menuChangeCommPortSettings
			// 
			this.menuChangeCommPortSettings.Index = 1;
			this.menuChangeCommPortSettings.Text = "Change comm port settings";
			this.menuChangeCommPortSettings.Click += new System.EventHandler(this.menuChangeCommPortSettings_Click);
			// 
			// menuDialout
			// 
			this.menuDialout.Index = 2;
			this.menuDialout.Text = "Dial out phone numbers";
			this.menuDialout.Click += new System.EventHandler(this.menuDialout_Click);
			// 
			// menuVersionInfo
			// 
			this.menuVersionInfo.Index = 3;
			this.menuVersionInfo.Text = "DCP Version";
			this.menuVersionInfo.Click += new System.EventHandler(this.menuVersionInfo_Click);
			// 
			// menuEEPROM
			// 
			this.menuEEPROM.Index = 4;
			this.menuEEPROM.Text = "EEPROM Dump";
			this.menuEEPROM.Visible = false;
			this.menuEEPROM.Click += new System.EventHandler(this.menuEEPROM_Click);
			// 
			// menuFactoryProgramming
			// 
			this.menuFactoryProgramming.Index = 5;
			this.menuFactoryProgramming.Text = "Factory Programming...";
			this.menuFactoryProgramming.Visible = false;
			this.menuFactoryProgramming.Click += new System.EventHandler(this.menuFactoryProgramming_Click);
			// 
			// menuLargeToolbar
			// 
			this.menuLargeToolbar.Index = 6;
			this.menuLargeToolbar.Text = "Large Toolbar";
			this.menuLargeToolbar.Click += new System.EventHandler(this.menuLargeToolbar_Click);
			// 
			// menuItem19
			// 
			this.menuItem19.Index = 3;
			this.menuItem19.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuAIRes,
            this.menuDIRes,
            this.menuDORes,
            this.menuDORaw,
            this.menu_COM_Diag});
			this.menuItem19.Text = "&Diagnostics";
			// 
			// menuAIRes
			// 
			this.menuAIRes.Enabled = false;
			this.menuAIRes.Index = 0;
			this.menuAIRes.Text = "&Analog Input Channels";
			this.menuAIRes.Click += new System.EventHandler(this.menuAIRes_Click);
			// 
			// menuDIRes
			// 
			this.menuDIRes.Enabled = false;
			this.menuDIRes.Index = 1;
			this.menuDIRes.Text = "Digtal &Input Channels";
			this.menuDIRes.Click += new System.EventHandler(this.menuDIRes_Click);
			// 
			// menuDORes
			// 
			this.menuDORes.Enabled = false;
			this.menuDORes.Index = 2;
			this.menuDORes.Text = "Digital Output &Functions";
			this.menuDORes.Click += new System.EventHandler(this.menuDORes_Click);
			// 
			// menuDORaw
			// 
			this.menuDORaw.Index = 3;
			this.menuDORaw.Text = "Digital &Output Channels";
			this.menuDORaw.Click += new System.EventHandler(this.menuDORaw_Click);
			// 
			// menu_COM_Diag
			// 
			this.menu_COM_Diag.Index = 4;
			this.menu_COM_Diag.Text = "COM Ports";
			this.menu_COM_Diag.Click += new System.EventHandler(this.menu_COM_Diag_Click);
			// 
			// menu_alarmevent
			// 
			this.menu_alarmevent.Index = 4;
			this.menu_alarmevent.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menu_Alarmlog,
            this.menu_Eventlog,
            this.menuLogsetting,
            this.menuEventLogsetting});
			this.menu_alarmevent.Text = "Alarm/Event &Log";
			// 
			// menu_Alarmlog
			// 
			this.menu_Alarmlog.Index = 0;
			this.menu_Alarmlog.Text = "&Alarm Log";
			this.menu_Alarmlog.Click += new System.EventHandler(this.menu_Alarmlog_Click);
			// 
			// menu_Eventlog
			// 
			this.menu_Eventlog.Index = 1;
			this.menu_Eventlog.Text = "&Event Log";
			this.menu_Eventlog.Click += new System.EventHandler(this.menu_Eventlog_Click);
			// 
			// menuLogsetting
			// 
			this.menuLogsetting.Index = 2;
			this.menuLogsetting.Text = "Alarm Log Parameters";
			this.menuLogsetting.Click += new System.EventHandler(this.menuLogsetting_Click);
			// 
			// menuEventLogsetting
			// 
			this.menuEventLogsetting.Index = 3;
			this.menuEventLogsetting.Text = "Event  log Parameters";
			this.menuEventLogsetting.Click += new System.EventHandler(this.menuEventLogsetting_Click);
			// 
			// menuItem3
			// 
			this.menuItem3.Index = 5;
			this.menuItem3.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuFileTransfer,
            this.menuFactoryScreen});
			this.menuItem3.Text = "Files";
			// 
			// menuFileTransfer
			// 
			this.menuFileTransfer.Index = 0;
			this.menuFileTransfer.Text = "File &Transfer";
			this.menuFileTransfer.Click += new System.EventHandler(this.menuFileTransfer_Click);
			// 
			// menuXfer
			// 
			this.menuXfer.Index = 6;
			this.menuXfer.Text = "Transfer Status";
			this.menuXfer.Click += new System.EventHandler(this.menuXfer_Click);
			// 
			// menuILC
			// 
			this.menuILC.Index = 7;
			this.menuILC.Text = "ILC";
			this.menuILC.Click += new System.EventHandler(this.menuILC_Click);
			// 
			// menu_trending
			// 
			this.menu_trending.Index = 8;
			this.menu_trending.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuTrendingCFG,
            this.menuRemoteTrending});
			this.menu_trending.Text = "Trending";
			// 
			// menuTrendingCFG
			// 
			this.menuTrendingCFG.Index = 0;
			this.menuTrendingCFG.Text = "Local Trending Settings";
			this.menuTrendingCFG.Click += new System.EventHandler(this.menuTrendingCFG_Click);
			// 
			// menuRemoteTrending
			// 
			this.menuRemoteTrending.Index = 1;
			this.menuRemoteTrending.Text = "Remote Trending View";
			this.menuRemoteTrending.Click += new System.EventHandler(this.menuRemoteTrending_Click);
			// 
			// menuMaint
			// 
			this.menuMaint.Index = 9;
			this.menuMaint.Text = "Maintenance";
			this.menuMaint.Click += new System.EventHandler(this.menuMaint_Click);
			// 
			// menuReports
			// 
			this.menuReports.Index = 10;
			this.menuReports.Text = "&Reports";
			this.menuReports.Click += new System.EventHandler(this.menuReports_Click);
			// 
			// menuItem4
			// 
			this.menuItem4.Index = 11;
			this.menuItem4.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuHelpIndex,
            this.menuAbout,
            this.menuTroubleshooting});
			this.menuItem4.Text = "&Help";
			// 
			// menuHelpIndex
			// 
			this.menuHelpIndex.Index = 0;
			this.menuHelpIndex.Text = "&Index";
			this.menuHelpIndex.Click += new System.EventHandler(this.menuHelpIndex_Click);
			// 
			// menuAbout
			// 
			this.menuAbout.Index = 1;
			this.menuAbout.Text = "&About Calveria-DCP";
			this.menuAbout.Click += new System.EventHandler(this.menuAbout_Click);
			// 
			// menuTroubleshooting
			// 
			this.menuTroubleshooting.Index = 2;
			this.menuTroubleshooting.Text = "Troubleshooting";
			this.menuTroubleshooting.Click += new System.EventHandler(this.menuTroubleshooting_Click);
			// 
			// updateTimer
			// 
			this.updateTimer.Enabled = true;
			this.updateTimer.Interval = 30000;
			this.updateTimer.Tick += new System.EventHandler(this.updateTimer_Tick);
			// 
			// statusBar1
			// 
			this.statusBar1.Location = new System.Drawing.Point(0, -52);
			this.statusBar1.Name = "statusBar1";
			this.statusBar1.Panels.AddRange(new System.Windows.Forms.StatusBarPanel[] {
            this.stb_con_speed,
            this.stb_count});
			this.statusBar1.ShowPanels = true;
			this.statusBar1.Size = new System.Drawing.Size(782, 33);
			this.statusBar1.TabIndex = 1;
			// 
			// stb_con_speed
			// 
			this.stb_con_speed.ToolTipText = "Connection type";
			this.stb_con_speed.Width = 500;
			// 
			// statusFormActive
			// 
			this.statusFormActive.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom 
            | System.Windows.Forms.AnchorStyles.Left)));
			this.statusFormActive.AutoSize = true;
			this.statusFormActive.Location = new System.Drawing.Point(8, -3);
			this.statusFormActive.Name = "statusFormActive";
			this.statusFormActive.Size = new System.Drawing.Size(0, 16);
			this.statusFormActive.TabIndex = 2;
			// 
			// imageList1
			// 
			this.imageList1.ImageSize = new System.Drawing.Size(20, 20);
			this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
			this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// main_toolBar
			// 
			this.main_toolBar.Buttons.AddRange(new System.Windows.Forms.ToolBarButton[] {
            this.toolBarConnect,
            this.toolBarDisConnect,
            this.toolBarSep01,
            this.toolBarAIConf,
            this.toolBarRegulator,
            this.toolBarGovernor,
            this.toolBarNameplate,
            this.toolBarSep02,
            this.toolBarComPort,
            this.toolBarSep03,
            this.toolBarAIDiag,
            this.toolBarDIDiag,
            this.toolBarSep04,
            this.toolBarFileXfer,
            this.toolBarSep05,
            this.toolBarExit,
            this.toolBarSep06,
            this.toolBarBack});
			this.main_toolBar.DropDownArrows = true;
			this.main_toolBar.ImageList = this.imageList1;
			this.main_toolBar.Location = new System.Drawing.Point(0, 0);
			this.main_toolBar.Name = "main_toolBar";
			this.main_toolBar.ShowToolTips = true;
			this.main_toolBar.Size = new System.Drawing.Size(782, 32);
			this.main_toolBar.TabIndex = 4;
			this.main_toolBar.ButtonClick += new System.Windows.Forms.ToolBarButtonClickEventHandler(this.main_toolBar_ButtonClick);
			// 
			// toolBarConnect
			// 
			this.toolBarConnect.ImageIndex = 8;
			this.toolBarConnect.ToolTipText = "Connect";
			// 
			// toolBarDisConnect
			// 
			this.toolBarDisConnect.Enabled = false;
			this.toolBarDisConnect.ImageIndex = 27;
			this.toolBarDisConnect.ToolTipText = "Disconnect";
			// 
			// toolBarSep01
			// 
			this.toolBarSep01.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
			// 
			// toolBarAIConf
			// 
			this.toolBarAIConf.ToolTipText = "AI Config";
			// 
			// toolBarRegulator
			// 
			this.toolBarRegulator.ToolTipText = "Regulator";
			// 
			// toolBarGovernor
			// 
			this.toolBarGovernor.ToolTipText = "Governor";
			// 
			// toolBarNameplate
			// 
			this.toolBarNameplate.ToolTipText = "Nameplate";
			// 
			// toolBarSep02
			// 
			this.toolBarSep02.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
			// 
			// toolBarComPort
			// 
			this.toolBarComPort.ToolTipText = "COM Port";
			// 
			// toolBarSep03
			// 
			this.toolBarSep03.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
			// 
			// toolBarAIDiag
			// 
			this.toolBarAIDiag.ToolTipText = "AI Diag";
			// 
			// toolBarDIDiag
			// 
			this.toolBarDIDiag.ToolTipText = "DI Diag";
			// 
			// toolBarSep04
			// 
			this.toolBarSep04.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
			// 
			// toolBarFileXfer
			// 
			this.toolBarFileXfer.ToolTipText = "File Xfer";
			// 
			// toolBarSep05
			// 
			this.toolBarSep05.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
			// 
			// toolBarExit
			// 
			this.toolBarExit.ImageIndex = 21;
			this.toolBarExit.ToolTipText = "Exit";
			// 
			// toolBarSep06
			// 
			this.toolBarSep06.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
			// 
			// toolBarBack
			// 
			this.toolBarBack.ImageIndex = 25;
			this.toolBarBack.ToolTipText = "Back";
			this.toolBarBack.Visible = false;
			// 
			// timeout_count
			// 
			this.timeout_count.Enabled = true;
			this.timeout_count.Interval = 500;
			this.timeout_count.Tick += new System.EventHandler(this.timeout_count_Tick);
			// 
			// menuFactoryScreen
			// 
			this.menuFactoryScreen.Index = 1;
			this.menuFactoryScreen.Text = "Factory Screen";
			this.menuFactoryScreen.Visible = false;
			this.menuFactoryScreen.Click += new System.EventHandler(this.menuFactoryProgramming_Click);
			// 
			// MainForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(782, -19);
			this.Controls.Add(this.main_toolBar);
			this.Controls.Add(this.statusFormActive);
			this.Controls.Add(this.statusBar1);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.IsMdiContainer = true;
			this.Menu = this.mainMenu1;
			this.Name = "MainForm";
			this.helpProvider1.SetShowHelp(this, true);
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Calveria-DCP";
			this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
			this.Load += new System.EventHandler(this.MainForm_Load);
			this.Closed += new System.EventHandler(this.MainForm_Closed);
			this.Paint += new System.Windows.Forms.PaintEventHandler(this.MainForm_Paint);
			((System.ComponentModel.ISupportInitialize)(this.stb_con_speed)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.stb_count)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Entry point. The form is built first so clsGlobal.main_form exists, then the settings
		/// are loaded and ParseArgs runs. ParseArgs has to come before Application.Run because
		/// MainForm_Load and frmSite_Closed read clsGlobal.CommandLine. Returns 0 when the message
		/// loop ends.
		/// </summary>
		[STAThread]
		static int Main(string[] args) 
		{

			clsGlobal.main_form = new MainForm();

			clsGlobal.main_form.user_port_init();

			clsGlobal.CommandLine.ParseArgs(args);

			Application.Run(clsGlobal.main_form);

			return 0;
		}

		/// <summary>
		/// Open the Site Select form
		/// </summary>
		private void menuConnect_Click(object sender, System.EventArgs e)
		{
			Show_site_form();

		}
		/// <summary>
		/// Enable & disable menu item which about with switch controller function.
		/// </summary>
		private void sw_menu_display()
		{
			// Refreshes ext_SW_comm_enable before it is tested. menuXfer is enabled for an
			// external switch link, for demo mode or for panel types 10 and 11. DisplayPanelForm
			// calls this last, so it overrides the Enabled value set there.
			clsGlobal.get_ext_SW_comm_flag();
			if(clsGlobal.ext_SW_comm_enable == true  || _set_offline == 1 || clsGlobal.panelType == 10  || clsGlobal.panelType == 11)
			{
				menuXfer.Enabled = true;
			}
			else
			{
				menuXfer.Enabled = false;
			}

		}

		/// <summary>
		/// Display state of the connection in the status bar
		/// </summary>
		private void connection_type_display(bool disconnect)
		{
			// With disconnect true, the status bar shows Disconnected and the method returns.
			// Otherwise Connect_type 1 shows a serial connection and 2 shows a modem connection
			// plus modem_speed_str. Any other value leaves the text unchanged.
			if(disconnect)
			{
				stb_con_speed.Text="Disconnected";
				return;
			}

			string strTemp;
			switch(clsGlobal.Connect_type)
			{
				case 1:
					stb_con_speed.Text = "Serial connection";
					break;
				case 2:
					strTemp ="Modem connection  ";
					strTemp = strTemp + modem_speed_str;
					stb_con_speed.Text = strTemp;
					break;
				default:
					break;
			}

		}

		/// <summary>
		/// When the site form is closed, see if it's connect state is set
		/// </summary>
		private void frmSite_Closed(object sender, System.EventArgs e)
		{
			// Clears the guard first so the site form can be reopened, then refreshes the menus.
			// With a live connection the configuration is loaded before the panel form is shown. A
			// command-line transfer request then opens the file transfer dialog while the panel
			// form is paused. In demo mode only the panel form is shown, and otherwise nothing
			// more happens.
			_site_form_sel =0;

			EnableMenuPerConnectionStatus();

			connection_type_display(false);
			if(clsGlobal._connect==1)//servicing site form
			{
				Loading_CFG();
				DisplayPanelForm(clsGlobal.panelType);

				//allow file transfer to be started from the command line
				if(clsGlobal.CommandLine.Transfer)
				{
					Release_res();
					frmFileTransfer trans_form = new frmFileTransfer();
					trans_form.ShowDialog();
					trans_form.Dispose();
					back_res();
					return;
				}
			}
			else if(_set_offline > 0)
			{
				DisplayPanelForm(clsGlobal.panelType);
			}
		}

		/// <summary>
		/// Load needed information to allow operator configuration of a panel
		/// configuration.
		/// </summary>
		private void Loading_CFG()
		{
			// Resets the timeout counter and runs the modal loading dialog. main_read_done is set
			// only for sub-slave 0, and only if log_text_done is 1 after the dialog. Handlers call
			// this on demand when log_text_done isn't yet 1.
			time_out_count=0;
			frmStartup_loading Loading_form = new frmStartup_loading();
			Loading_form.ShowDialog();
			Loading_form.Dispose();
			if(_current_sub_slave == 0 & clsGlobal.log_text_done == 1)
				clsGlobal.main_read_done = 1;
		}

		/// <summary>
		/// Set the Display Form according to the connected panel type
		/// </summary>
		public void DisplayPanelForm(short panelType)
		{
				// Starts the 30 s update timer and sets setting_status to 1, so updateTimer_Tick
				// queues settings. It then attaches the remote trend handler and refreshes
				// Real_Max_SW_Num before choosing a form.
				updateTimer.Enabled = true;
				clsGlobal.setting_status = 1;
				remote_trend_time.Elapsed+= new System.Timers.ElapsedEventHandler(this.remote_trend_time_Elapsed);
				clsGlobal.Real_Max_SW_Num = clsGlobal.Get_real_max_SW_num();
				byte num;
				// Types 0, 1, 2 and 9 use frmFPanelForm (slot 1), types 3, 10 and 11 use frmMPS
				// (slot 2), types 4 and 5 use frmMPS_IC (slot 3), and types 6 to 8 use frmBiFuel
				// (slot 4). Each slot is marked open before Show, so Release_res and
				// Close_active_form can find the form.
				switch(panelType)
				{
					case 0:
						fF = new frmFPanelForm();
						fF.MdiParent=this;
						clsGlobal.w_reg[1].open_statue = 1;
						RegForm[1] = 1;
						fF.Text = clsGlobal.PANELTYPE_str[panelType];
						try
						{
							fF.Closed += new System.EventHandler(this.fF_Closed);
							fF.Show();
						}
						catch(System.Exception error)
						{
							MessageBox.Show(error.ToString(),"ERROR",MessageBoxButtons.OK,MessageBoxIcon.Warning);
						}
						break;
					case 1:
						fF = new frmFPanelForm();
						fF.MdiParent=this;
						clsGlobal.w_reg[1].open_statue = 1;
						RegForm[1] = 1;
						fF.Text = clsGlobal.PANELTYPE_str[panelType];
						try
						{
							fF.Closed += new System.EventHandler(this.fF_Closed);
							fF.Show();
						}
						catch(System.Exception error)
						{
							MessageBox.Show(error.ToString(),"ERROR",MessageBoxButtons.OK,MessageBoxIcon.Warning);
						}
						break;
					case 2:
						fF = new frmFPanelForm();
						fF.MdiParent=this;
						clsGlobal.w_reg[1].open_statue = 1;
						RegForm[1] = 1;
						fF.Text = clsGlobal.PANELTYPE_str[panelType];
						try
						{
							fF.Closed += new System.EventHandler(this.fF_Closed);
							fF.Show();
						}
						catch(System.Exception error)
						{
							MessageBox.Show(error.ToString(),"ERROR",MessageBoxButtons.OK,MessageBoxIcon.Warning);
						}
						break;
					case 3:
					case 10:
					case 11:
						fMPS = new frmMPS();
						fMPS.MdiParent=this;
						clsGlobal.w_reg[2].open_statue = 1;
						// In demo mode the panel isn't queried. The generator count is fixed at 2
						// and no Closed handler is attached, so closing this form never calls
						// disConnect.
						if(_set_offline == 1)
						{
							clsPM_CFG_ALL.gen_sys_cfg.gen_number=2;
							fMPS.set_current_no(clsPM_CFG_ALL.gen_sys_cfg.gen_number);
							fMPS.Show();
						}
						else
						{
							// Get_numberof_Gen returns 255 when its reads fail. In that case only
							// an error box is shown and no form opens.
							num = Get_numberof_Gen();
							if(num == 255)//get num failed
							{
								MessageBox.Show("Can't get gen number","ERROR",MessageBoxButtons.OK,MessageBoxIcon.Warning);
							}
							else	
							{
								//5130140:  The code to get the number of generator sets (GenNum) is dependant on registry access
								//	time.  If more than 10 are allocated we should just use one.  So I inserted a temporary kluge.
								if(num>10)num =1;
								clsPM_CFG_ALL.gen_sys_cfg.gen_number=num;
								fMPS.set_current_no(num);
								try
								{
									fMPS.Closed += new System.EventHandler(this.fMPS_Closed);
									fMPS.Show();
								
								}
								catch(System.Exception error)
								{
									MessageBox.Show(error.Message);
								}

							}
						}
						break;
					case 4:
					case 5:
						fMPS_IC = new frmMPS_IC();
						fMPS_IC.MdiParent=this;
						clsGlobal.w_reg[3].open_statue = 1;
						if(_set_offline == 1)
						{
							clsPM_CFG_ALL.gen_sys_cfg.gen_number=2;
							fMPS_IC.set_current_no(clsPM_CFG_ALL.gen_sys_cfg.gen_number);
							fMPS_IC.Show();
						}
						else
						{
							// Unlike the frmMPS branch, no upper limit is applied to num here.
							num = Get_numberof_Gen();
							if(num == 255)//get num failed
							{
								MessageBox.Show("Can't get gen number","ERROR",MessageBoxButtons.OK,MessageBoxIcon.Warning);
							}
							else	
							{
								clsPM_CFG_ALL.gen_sys_cfg.gen_number=num;
								fMPS_IC.set_current_no(num);
								try
								{
									fMPS_IC.Closed += new System.EventHandler(this.fMPS_IC_Closed);
									fMPS_IC.Show();
								}
								catch(System.Exception error)
								{
									MessageBox.Show(error.ToString(),"ERROR",MessageBoxButtons.OK,MessageBoxIcon.Warning);
								}

							}
						}
						break;
					case 6:
					case 7:
					case 8:
						fBiFuel = new frmBiFuel();
						fBiFuel.MdiParent=this;
						clsGlobal.w_reg[4].open_statue = 1;
						fBiFuel.Text = clsGlobal.PANELTYPE_str[panelType];
						try
						{
							fBiFuel.Closed += new System.EventHandler(this.fBiFuel_Closed);
							fBiFuel.Show();
						}
						catch(System.Exception error)
						{
							MessageBox.Show(error.ToString(),"ERROR",MessageBoxButtons.OK,MessageBoxIcon.Warning);
						}
						break;
					case 9:
						fF = new frmFPanelForm();
						fF.MdiParent=this;
						clsGlobal.w_reg[1].open_statue = 1;
						RegForm[1] = 1;
						fF.Text = clsGlobal.PANELTYPE_str[panelType];
						// Hides the BiFuel menu for type 9, although the isBiFuel test after the
						// switch sets its visibility again.
						menuBifuel_cfg.Visible = false;
						try
						{
							fF.Closed += new System.EventHandler(this.fF_Closed);
							fF.Show();
						}
						catch(System.Exception error)
						{
							MessageBox.Show(error.ToString(),"ERROR",MessageBoxButtons.OK,MessageBoxIcon.Warning);
						}
						break;
					default:
						MessageBox.Show("Invalid Panel Type, Default to PM-GC Display Panel","INVALID PANEL TYPE",MessageBoxButtons.OK,MessageBoxIcon.Information);
						// panelType itself is rewritten to 0, so later checks on
						// clsGlobal.panelType, such as the one in fF_Closed, treat this panel as
						// type 0.
						clsGlobal.panelType = 0;
						fF = new frmFPanelForm();
						fF.MdiParent=this;
						clsGlobal.w_reg[1].open_statue = 1;
						RegForm[1] = 1;
						fF.Text = clsGlobal.PANELTYPE_str[0];
						try
						{
							fF.Closed += new System.EventHandler(this.fF_Closed);
							fF.Show();
						}
						catch(System.Exception error)
						{
							MessageBox.Show(error.ToString(),"ERROR",MessageBoxButtons.OK,MessageBoxIcon.Warning);
						}
						break;
				}//end of "switch"
				// Menu visibility after the switch depends on clsGlobal capability checks, not on
				// the case taken. Without a transfer switch, the transfer switch, exercise and
				// transfer status menus are hidden.
				if (clsGlobal.isBiFuel())
					menuBifuel_cfg.Visible = true;
				else
					menuBifuel_cfg.Visible = false;

				if(clsGlobal.HasTransferSwitch())
				{
					menu_TSwitch.Visible=true;
					menu_TSwitch.Enabled=true;
					menuExercise.Visible=true;
					menuXfer.Visible=true;
					menuXfer.Enabled=true;
				}
				else
				{
					menu_TSwitch.Visible=false;
					menuExercise.Visible=false;
					menuXfer.Visible=false;
				}

				sw_menu_display();
		}

		///<summary>
		///When the Regualator form is closed, if there is a connection active then disconnect
		///</summary>
		private void fF_Closed(object sender, System.EventArgs e)
		{
			// Only panel types below 3 disconnect on close, so closing a type 9 frmFPanelForm
			// keeps the session. In demo mode the connect controls are re-enabled so a new session
			// can start.
			if(clsGlobal.panelType <3 & clsGlobal._connect >0)
			{
				disConnect();
				MessageBox.Show("You Have Disconnected","Disconnected",MessageBoxButtons.OK,MessageBoxIcon.Information);
			}
			if(_set_offline==1)
				toolBarConnect.Enabled = menuConnect.Enabled = true;
		}

		private void fMPS_Closed(object sender, System.EventArgs e)
		{
			// Closing either multi-generator form ends a live session and tells the user; with no
			// connection, nothing happens.
			if(clsGlobal._connect >0)
			{
				disConnect();
				MessageBox.Show("You Have Disconnected","Disconnected",MessageBoxButtons.OK,MessageBoxIcon.Information);
			}
		}

		private void fMPS_IC_Closed(object sender, System.EventArgs e)
		{
			if(clsGlobal._connect >0)
			{
				disConnect();
				MessageBox.Show("You Have Disconnected","Disconnected",MessageBoxButtons.OK,MessageBoxIcon.Information);
			}
		}

		private void fBiFuel_Closed(object sender, System.EventArgs e)
		{
			// Limited to panel types 6 to 8, the types that open frmBiFuel.
			if(clsGlobal._connect >0 && (clsGlobal.panelType >5 & clsGlobal.panelType < 9))
			{
				disConnect();
				MessageBox.Show("You Have Disconnected","Disconnected",MessageBoxButtons.OK,MessageBoxIcon.Information);
			}
		}

		/// <summary>
		/// Used to get the multipe generator panel number of generator sets
		/// </summary>
		public byte Get_numberof_Gen()
		{
			// Waits delay_test, then sends reads of length 2 at offset 86 from the
			// _Power_Manager_Crit tag, 300 ms apart, until IsValidResp no longer returns a
			// positive value or 10 tries are used. The result depends on count: a reply accepted
			// on the third try leaves count at 3, and the byte four from the end of the buffer is
			// returned as the generator count. A count of 10 gives 0xff. The UI thread is blocked
			// for the whole loop.
			short count=0;
			byte temp_byte=0;

			System.Threading.Thread.Sleep(clsGlobal.delay_test);//wait a moment for modbus line

			byte[] retBuf;
			do
			{
				clsGlobal.Modbus_comm.verReadWrite(clsGlobal.curSID,clsGlobal.vtag("_Power_Manager_Crit")+86,2,1,new byte[0]);// length modify 16 to 2
				System.Threading.Thread.Sleep(300);
				retBuf = (byte[])clsGlobal.Modbus_comm.clsComm.Input;
				count++;
			}while((clsGlobal.Modbus_comm.IsValidResp(retBuf,clsGlobal.curSID)>0)&(count<10));
			if(count < 10)
				temp_byte = retBuf[retBuf.Length-4];//get # of gens
			else
				temp_byte = 0xff;

			return temp_byte;
						
		}


		/// <summary>
		/// When the active form (or any dialog buton?) is clicked, update the connection status and value registers
		/// </summary>
		private void fE_Activated(object sender, System.EventArgs e)
		{
			// Marks RegForm slot 0 and shows the sender's ToString text in the status label.
			RegForm[0] =1;
			statusFormActive.Text = sender.ToString();
		}

		private void menuProbeForSlaveID_Click(object sender, System.EventArgs e)
		{
			// Opens the port with the current Connect_type before the probe dialog. That dialog is
			// reachable only while not connected.
			clsGlobal.Modbus_comm.init_port(clsGlobal.Connect_type);
			frmTestSlaveAddr probeForm = new frmTestSlaveAddr();
			probeForm.ShowDialog();
			probeForm.Dispose();
		}

		/// <summary>
		/// Open the Com Port Select Dialog
		/// </summary>
		private void menuChangeCommPortSettings_Click(object sender, System.EventArgs e)
		{
			Show_ComPort();
		}
		private void Show_ComPort()
		{
			
			// Closes the comm port, if it is open, before the port list dialog is shown. A wait
			// cursor stays up for the whole dialog.
			this.Cursor = Cursors.WaitCursor;
			if(clsGlobal.Modbus_comm.clsComm.PortOpen==true)
				clsGlobal.Modbus_comm.clsComm.PortOpen=false;
			
			clsPortListCFG Selform = new clsPortListCFG();
			Selform.ShowDialog();
			Selform.Dispose();
			this.Cursor = Cursors.Default;
		}

		/// <summary>
		/// Open the Port Configuration Form
		/// </summary>
		private void mPanelPortCFG_Click(object sender, System.EventArgs e)
		{
			// The configuration handlers share one pattern: return if _lock_menu is set, pause the
			// panel form with Release_res, show a modal dialog, dispose it, then resume with
			// back_res.
			if(_lock_menu!=0)
				return;
			
			Release_res();
			frmPortCFG portCFG = new frmPortCFG();
			portCFG.ShowDialog();
			portCFG.Dispose();
			back_res();
		}

		/// <summary>
		/// Open the AI Conifg form
		/// </summary>
		private void mAICFG_Click(object sender, System.EventArgs e)
		{
			Show_AIConf();
		}
		
		private void Show_AIConf()
		{
			if(_lock_menu!=0)
				return;

			Release_res();


			// Loads the configuration on demand only when it isn't loaded yet and a live link
			// exists. In demo mode the dialog opens without loading.
			if(clsGlobal.log_text_done != 1 & clsGlobal._connect >0)
				Loading_CFG();

			frmAICFG frm = new frmAICFG();
			frm.ShowDialog();
			frm.Dispose();
			// Show_AI_Diag passes this flag to frmAIRes.
			AI_DisplayText_read=1;
			back_res();
		}

		private void mDICFG_Click(object sender, System.EventArgs e)
		{
			if(_lock_menu!=0)
				return;
			Release_res();
			if(clsGlobal.log_text_done != 1 & clsGlobal._connect >0)
				Loading_CFG();

			
			frmDICFGForm frm = new frmDICFGForm();
			frm.ShowDialog();
			frm.Dispose();
			DI_DisplayText_read=1;
			back_res();
		}

		private void Modem_timer_Tick(object sender, System.EventArgs e)
		{
		}

		private void menuFileTransfer_Click(object sender, System.EventArgs e)
		{
			Show_FileXfer();
		}
		private void Show_FileXfer()
		{
			Release_res();
			frmFileTransfer file_trans = new frmFileTransfer();
			file_trans.ShowDialog();
			file_trans.Dispose();
			back_res();
		}

		/// <summary>
		/// "Show DO function config form"
		/// </summary>
		private void DOCFG_Click(object sender, System.EventArgs e)
		{
			if(_lock_menu!=0)
				return;
			Release_res();

			if(clsGlobal.log_text_done != 1 & clsGlobal._connect >0)
				Loading_CFG();

			frmDOCFGForm temp = new frmDOCFGForm();
			temp.ShowDialog();
			temp.Dispose();
			DO_DisplayText_read=1;
			back_res();
		}
		/// <summary>
		/// every 30 secs update display value
		/// </summary>
		private void updateTimer_Tick(object sender, System.EventArgs e)
		{
			// Runs every 30 s. While connected, setting_status 1 or 2 is copied into
			// queue_on_setting and 3 calls setting_timer(1). Other values do nothing.
			if(clsGlobal._connect>0)
			{
				switch(clsGlobal.setting_status)
				{
					case 1://setting ok
						clsGlobal.queue_on_setting =1;
						break;
					case 2://setting ok
						clsGlobal.queue_on_setting =2;
						break;
					case 3:
						clsGlobal.Tools.setting_timer(1);
						break;
					default:
						break;
				}
			}
		}

		private void Set_Reg_Form(byte index, byte set_value)
		{
			// index must be below 10, the length of RegForm.
			RegForm[index] = set_value;
		}

		private byte Get_Reg_Form(byte index)
		{
			return(RegForm[index]);
		}

		private void Back_All()
		{
			// For each of the 10 slots in state 2, calls BackForm and resets the slot to 1. Slots
			// in any other state are left as they are.
			for(byte i =0; i <10;i++)
			{
				if(RegForm[i] == 2)
				{
					BackForm(i);
					RegForm[i]=1;
				}
			}
		}

		private void  BackForm(byte index)
		{
		}

		#region open site form & Loading Config


		frmSite f_site;

		private void Show_site_form()
		{
			// Opens the site form as an MDI child without blocking. The rest of the connect flow
			// runs in frmSite_Closed when it closes.
			if(_site_form_sel == 1)
				return;
			f_site = new frmSite();
			f_site.Closed +=new System.EventHandler(frmSite_Closed);
			f_site.MdiParent=this;
			_site_form_sel = 1;
			f_site.Show();
		}
		#endregion
		
		private void MainForm_Load(object sender, System.EventArgs e)
		{
			// The Factory Screen menu needs dongle level 2 or more. A transfer or serial/path
			// command line turns on the large toolbar, and serial/path parameters without a
			// transfer open factory programming first. The site form opens last.
			menuFactoryScreen.Visible = clsGlobal.DongleLevel() >= 2;
			
			menuLargeToolbar.Checked = (clsGlobal.CommandLine.Transfer || clsGlobal.CommandLine.HasSerialOrPathParams);
			Big_Toolbar(menuLargeToolbar.Checked);


			if(clsGlobal.CommandLine.Transfer==false && clsGlobal.CommandLine.HasSerialOrPathParams)
			{
				frmFactoryProgramming factoryForm = new frmFactoryProgramming();
				factoryForm.ShowDialog();
				factoryForm.Dispose();
			}
			
			EnableMenuPerConnectionStatus();

			Show_site_form();
		}
		/// <summary>
		/// Disable/Enable menu depending on the connection status
		/// </summary>
		public void EnableMenuPerConnectionStatus()
		{
			// Also called from MainForm_Paint, so menu state is rebuilt from _connect and
			// _set_offline on every repaint. Demo mode counts as connected for configuration,
			// diagnostics and log settings. The alarm and event log viewers and file transfer need
			// a live link, and slave probing and port settings are allowed only without one.
			bool b_connected = clsGlobal._connect>0;
			bool b_connectedOrOffline = b_connected||_set_offline > 0;
			menuConnect.Enabled = toolBarConnect.Enabled = !b_connectedOrOffline;
			menuDisConnect.Enabled = toolBarDisConnect.Enabled = b_connectedOrOffline;
			mnuOffline.Enabled = !b_connectedOrOffline;

			menuAIRes.Enabled = toolBarAIDiag.Enabled = 
				menuDIRes.Enabled = toolBarDIDiag.Enabled = 
				menuDORes.Enabled = menu_config.Enabled =toolBarAIConf.Enabled = toolBarRegulator.Enabled = toolBarGovernor.Enabled
				= toolBarNameplate.Enabled = menuILC.Enabled = menu_trending.Enabled = menuMaint.Enabled 
				= b_connectedOrOffline;
			menu_Alarmlog.Enabled = menu_Eventlog.Enabled  = b_connected;
			menuLogsetting.Enabled = menuEventLogsetting.Enabled = b_connectedOrOffline;
			menuProbeForSlaveID.Enabled=!b_connected;
			menuChangeCommPortSettings.Enabled = toolBarComPort.Enabled = !b_connected;
			menuFileTransfer.Enabled=toolBarFileXfer.Enabled = b_connected;
			
			menuILC.Enabled = b_connectedOrOffline;
			menuTrendingCFG.Enabled = b_connectedOrOffline;
			menu_trending.Enabled = b_connectedOrOffline;
			menuMaint.Enabled = b_connectedOrOffline;

			// With a live link, the trending settings and transfer switch items follow the panel's
			// capabilities and override the values set above.
			if(b_connected)
			{
				menuTrendingCFG.Enabled = clsGlobal.HasLocalTrending();
				menu_TSwitch.Enabled=clsGlobal.HasTransferSwitch();
			}
		}

		private void MainForm_Closed(object sender, System.EventArgs e)
		{
			// Ends any session when the window closes. menuExit_Click has already called
			// disConnect, so this second call finds _connect at 0 and takes the non-connected
			// branch.
			disConnect();
		}

		private void menuExit_Click(object sender, System.EventArgs e)
		{
			disConnect();
			Close();
		}

		private void main_toolBar_ButtonClick(object sender, System.Windows.Forms.ToolBarButtonClickEventArgs e)
		{
			// Each button is tested on its own. Exit both closes and disposes the form.
			if(e.Button.Equals(toolBarConnect))
			{
				Show_site_form();
			}
			if(e.Button.Equals(toolBarDisConnect))
			{
				disConnect();
			}

			if(e.Button.Equals(toolBarAIConf))
			{
				Show_AIConf();
			}
			if(e.Button.Equals(toolBarRegulator))
			{
				Show_Regulator();
			}
			if(e.Button.Equals(toolBarGovernor))
			{
				Show_Governor();
			}
			if(e.Button.Equals(toolBarNameplate))
			{
				Show_Nameplate();
			}
			if(e.Button.Equals(toolBarComPort))
			{
				Show_ComPort();
			}
			if(e.Button.Equals(toolBarAIDiag))
			{
				Show_AI_Diag();
			}
			if(e.Button.Equals(toolBarDIDiag))
			{
				Show_DI_Diag();
			}
			if(e.Button.Equals(toolBarFileXfer))
			{
				Show_FileXfer();
			}
			if(e.Button.Equals(toolBarExit))
			{
				Close();
				Dispose();
			}
		}

		private void MainForm_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
		{
			EnableMenuPerConnectionStatus();

		}
		/// <summary>
		/// close current connect
		/// </summary>
		private void mnuOffline_Click(object sender, System.EventArgs e)
		{
			// Closes a pending site form first; its Closed handler runs and resets _site_form_sel.
			// After the modal password dialog, _set_offline is set to 1 and the status bar shows
			// offline mode, then any open panel form is closed. The flag is a public static, so it
			// is tested again after the type dialog. Menus are enabled and the panel form for
			// clsGlobal.panelType is shown only if it is still 1.
			if(_site_form_sel == 1)
				f_site.Close();
			frmPassword password_form = new frmPassword();
			password_form.ShowDialog();
			password_form.Dispose();
			_set_offline=1;
			stb_con_speed.Text = "Offline mode";
			//close unuseful port
			
			Close_active_form();
			//open offline port, need select offline port type
			frmoffline_get_type offline_form = new frmoffline_get_type();
			offline_form.ShowDialog();
			offline_form.Dispose();
			if(_set_offline == 1)
			{
				EnableMenuPerConnectionStatus();
				DisplayPanelForm(clsGlobal.panelType);
			}
		}
		/// <summary>
		/// Method to clean up any timers used
		/// </summary>
		public void disConnect()
		{
			
			// The counters reset on every call. Without a live connection (demo mode included),
			// demo mode is cleared, the connect controls are re-enabled and the panel forms are
			// closed. With a live connection, the menu lock and status text are cleared. The rest
			// runs only if the port is open: it resets the per-session flags, writes 0 to the
			// modem inhibit register, hangs up a modem and closes the port.
			bool value =true;
			time_out_count=0;
			first_check = true;
			stb_count.Text = lbTimeOUT+time_out_count;
			if(clsGlobal._connect <=0)
			{
				_set_offline = 0;
				toolBarConnect.Enabled = menuConnect.Enabled = true;
				toolBarDisConnect.Enabled = menuDisConnect.Enabled = false;
				mnuOffline.Enabled =true;
				Close_active_form();
			}
			else
			{
				_lock_menu=0;
				connection_type_display(true);
				if(clsGlobal.Modbus_comm.clsComm.PortOpen==value & clsGlobal._connect >0)
				{
					clsGlobal.queue_on_setting =0;
				
					clsGlobal.log_text_done = 0;//a flag  from load cfg
					clsGlobal.log_text_only = 0;//a flag  from load cfg
					AI_DisplayText_read=0;
					DI_DisplayText_read=0;
					DO_DisplayText_read=0;
					System.Threading.Thread.Sleep(100);//wait for other queue to finish
					// Writes 0 at vtag("_Modem_Inhibit")/2 for the current slave. The 100 ms sleep
					// before it lets queued traffic finish.
					clsGlobal.Modbus_comm.S_Set(clsGlobal.curSID,0,(ushort)(clsGlobal.vtag("_Modem_Inhibit")/2));
					System.Threading.Thread.Sleep(200);
					byte[] retBuf = (byte[])clsGlobal.Modbus_comm.clsComm.Input;
					
					// Modem links use the Hayes escape: "+++" to reach command mode, then ATH0 to
					// hang up, 200 ms apart.
					if(clsGlobal.Connect_type == 2)
					{

						clsGlobal.Modbus_comm.clsComm.Output ="+++" + Convert.ToChar(13);
					
						System.Threading.Thread.Sleep(200);
						clsGlobal.Modbus_comm.clsComm.Output = "+++ATH0" + Convert.ToChar(13);
						System.Threading.Thread.Sleep(200);//wait for modem port finish
					}

					//close comm port
					clsGlobal.Modbus_comm.clsComm.PortOpen = false;
					// _connect is cleared before Close_active_form. The panel forms' Closed
					// handlers test _connect > 0, so they don't call disConnect again or show the
					// disconnected message.
					clsGlobal._connect = 0;

					Close_active_form();				
					EnableMenuPerConnectionStatus();
				}

			}
		}

		private void menuDisConnect_Click(object sender, System.EventArgs e)
		{
			disConnect();

		}

		private void Close_active_form()
		{
			// Visits slots 0 to 5 of clsGlobal.w_reg. For each slot marked open, it aborts and
			// closes the matching form and clears the mark. Slot 0 acts only for panel type 0 and
			// slot 1 for types 0, 1, 2 and 9; slot 5 is only cleared. A 100 ms sleep follows.
			for(int i=0;i <6;i++)
			{
				if(clsGlobal.w_reg[i].open_statue > 0)
				{
					switch(i)
					{
						case 0:
							if(clsGlobal.panelType == 0)
							{
								fF.set_abort(1);
								fF.Close();
							}
							break;
						case 1:
							if(	clsGlobal.panelType == 0 ||
								clsGlobal.panelType == 1 ||
								clsGlobal.panelType == 2 ||
								clsGlobal.panelType == 9 )
							{
								fF.set_abort(1);
								fF.Close();
							}
							break;
						case 2:
							fMPS.set_abort(1);
							fMPS.Close();
							break;
						case 3:
							fMPS_IC.set_abort(1);
							fMPS_IC.Close();
							break;
						case 4:
							fBiFuel.set_abort(1);
							fBiFuel.Close();
							break;
						default:
							break;
					}//end of "switch"
					clsGlobal.w_reg[i].open_statue = 0;
		
				}
			}
						System.Threading.Thread.Sleep(100);

		}

		private void menuGenCFG_Click(object sender, System.EventArgs e)
		{
			Release_res();
			frmGeneratorCFG gen_form = new frmGeneratorCFG();
			gen_form.ShowDialog();
			gen_form.Dispose();
			back_res();
		}

		private void menuEngCFG_Click(object sender, System.EventArgs e)
		{
			if(_lock_menu!=0)
				return;
			
			Release_res();
			frmEngine eng_form = new frmEngine();
			eng_form.ShowDialog();
			eng_form.Dispose();
			back_res();
		}
		private void Release_res()
		{
			// Sets the abort flag on each open panel form before a modal dialog takes over the
			// link, then sleeps 100 ms. The forms stay open until back_res clears the flag. Slots
			// 0 and 1 share the frmFPanelForm check, and slot 4 requires panel type 6 to 8.
			for(int i=0;i <6;i++)
			{
				if(clsGlobal.w_reg[i].open_statue > 0)
				{
					switch(i)
					{
						case 0:
						case 1:
							if(	clsGlobal.panelType == 0 ||
								clsGlobal.panelType == 1 ||
								clsGlobal.panelType == 2 ||
								clsGlobal.panelType == 9 )
							{
								fF.set_abort(1);
							}
							break;
						case 2:
							fMPS.set_abort(1);
							break;
						case 3:
							fMPS_IC.set_abort(1);
							break;
						case 4:
							if(clsGlobal.panelType == 6 ||
								clsGlobal.panelType == 7|
								clsGlobal.panelType == 8 )
							{
								fBiFuel.set_abort(1);
							}
							break;
						default:
							break;
					}//end of "switch"
				}
			}
			System.Threading.Thread.Sleep(100);
		}
		private void back_res()
		{
			// Clears the abort flags only while connected, so after a disconnect inside a dialog
			// the forms stay paused. Slot 0 is skipped.
			if(clsGlobal._connect >0)
			{
				for(int i=0;i <6;i++)
				{
					if(clsGlobal.w_reg[i].open_statue > 0)
					{
						switch(i)
						{
							case 0:
								break;
							case 1:
								if(	clsGlobal.panelType == 0 ||
									clsGlobal.panelType == 1 ||
									clsGlobal.panelType == 2 ||
									clsGlobal.panelType == 9 )
								{
									fF.set_abort(0);
								}
								break;
							case 2:
								fMPS.set_abort(0);
								break;
							case 3:
								fMPS_IC.set_abort(0);
								break;
							case 4:
								if(clsGlobal.panelType == 6 ||
									clsGlobal.panelType == 7|
									clsGlobal.panelType == 8 )
								{
									fBiFuel.set_abort(0);
								}
								break;
							default:
								break;
						}//end of "switch"
					}
				}
			}
		}

		private void menu_Alarmlog_Click(object sender, System.EventArgs e)
		{
			Release_res();
			// Waits delay_test before opening the log form. The log handlers load the
			// configuration only when neither log_text_done nor log_text_only is 1.
			Thread.Sleep(clsGlobal.delay_test);// wait a moment for modbus line
			if(clsGlobal._connect > 0 && clsGlobal.log_text_done != 1 & clsGlobal.log_text_only != 1)
			{
				Loading_CFG();
			}
			frmAlarmLog_Display log_form = new frmAlarmLog_Display();
			log_form.ShowDialog();
			log_form.Dispose();
			back_res();
		}
		private void menu_Eventlog_Click(object sender, System.EventArgs e)
		{
			Release_res();

			if(clsGlobal._connect > 0 && clsGlobal.log_text_done != 1 & clsGlobal.log_text_only != 1)
			{
				Loading_CFG();
			}
			frmEventLog_Display log_form = new frmEventLog_Display(_current_sub_slave);
			log_form.ShowDialog();
			log_form.Dispose();
			back_res();
		}
		private void menuRegCFG_Click(object sender, System.EventArgs e)
		{
			Show_Regulator();
		}
		private void Show_Regulator()
		{
			if(_lock_menu!=0)
				return;
			
			Release_res();
			frmRegulator temp = new frmRegulator();
			temp.ShowDialog();
			temp.Dispose();
			back_res();
		}
		private void menuGovCFG_Click(object sender, System.EventArgs e)
		{
			Show_Governor();
		}
		private void Show_Governor()
		{
			Release_res();
			frmGovernor temp = new frmGovernor();
			temp.ShowDialog();
			temp.Dispose();
			back_res();
		}
		private void menuLogsetting_Click(object sender, System.EventArgs e)
		{

			Release_res();
			if(clsGlobal._connect > 0 && clsGlobal.log_text_done != 1 & clsGlobal.log_text_only != 1)
			{
				Loading_CFG();
			}
			frmLogsetting log_set_form = new frmLogsetting(frmLogsetting.LogTypes.Alarm);
			log_set_form.Text ="Alarm log parameters";
			log_set_form.ShowDialog();
			log_set_form.Dispose();
			back_res();

		}

		private void menuEventLogsetting_Click(object sender, System.EventArgs e)
		{
			
			Release_res();
			if(clsGlobal._connect > 0 && clsGlobal.log_text_done != 1 & clsGlobal.log_text_only != 1)
			{
				Loading_CFG();
			}
			frmLogsetting log_set_form = new frmLogsetting(frmLogsetting.LogTypes.Event);
			log_set_form.Text ="Event log parameters";
			log_set_form.ShowDialog();
			log_set_form.Dispose();
			back_res();
		}

		private void menuHelpIndex_Click(object sender, System.EventArgs e)
		{
			//go to help form
			Help.ShowHelp(this,helpProvider1.HelpNamespace);
		}

		private void menuDialout_Click(object sender, System.EventArgs e)
		{
			// Dial-out settings apply only to sub-slave 0; for any other sub-slave the handler
			// does nothing.
			if(_current_sub_slave !=0)
				return;
			Release_res();
			frmDialout_setting dialout_form = new frmDialout_setting();
			dialout_form.ShowDialog();
			dialout_form.Dispose();
			back_res();
		}

		private void menuPMCFG_Click(object sender, System.EventArgs e)
		{
			
		}

		private void menuDIRes_Click(object sender, System.EventArgs e)
		{
			Show_DI_Diag();
		}
		private void Show_DI_Diag()
		{
			Release_res();

			
			if(clsGlobal._connect > 0 && clsGlobal.log_text_done !=1)
			{
				Loading_CFG();
			}
			// The current DI_DisplayText_read value is passed before it is set to 1, so the first
			// view after a connect receives 0.
			frmDIRes DIRes = new frmDIRes(DI_DisplayText_read);
			DIRes.ShowDialog();
			DIRes.Dispose();
			DI_DisplayText_read=1;
			back_res();
		}

		private void menuAIRes_Click(object sender, System.EventArgs e)
		{
			Show_AI_Diag();
		}
		private void Show_AI_Diag()
		{
			Release_res();

			
			if(clsGlobal._connect > 0 && clsGlobal.log_text_done !=1)
			{
				Loading_CFG();
			}
			frmAIRes AIRes = new frmAIRes(AI_DisplayText_read);
			AIRes.ShowDialog();
			AIRes.Dispose();
			AI_DisplayText_read=1;
			back_res();
		}

		private void menuItem14_Click(object sender, System.EventArgs e)
		{
			
		}

		private void menuTrendingCFG_Click(object sender, System.EventArgs e)
		{
			Release_res();
			if(clsGlobal.log_text_done !=1 & clsGlobal._connect > 0)
			{
				Loading_CFG();
			}
			frmTrending_CFG trend_cfg = new frmTrending_CFG();
			trend_cfg.ShowDialog();
			trend_cfg.Dispose();
			back_res();
		}

		private void menuDORes_Click(object sender, System.EventArgs e)
		{
			Release_res();

			if(clsGlobal._connect > 0 && clsGlobal.log_text_done !=1)
			{
				Loading_CFG();
			}

			// As with AI and DI, the form gets the flag value from before this view, and the flag
			// becomes 1 afterwards.
			frmDORes1 DORes = new frmDORes1(DO_DisplayText_read);
			DORes.ShowDialog();
			DORes.Dispose();
			DO_DisplayText_read = 1;
			back_res();
		}

		private void menuMaint_Click(object sender, System.EventArgs e)
		{
			// Runs only in a live or demo session.
			if(clsGlobal._connect > 0 | _set_offline > 0)
			{
				Release_res();
				frmMaint kill = new frmMaint();
				kill.ShowDialog();
				kill.Dispose();
				back_res();

			}
		}

		private void menuILC_Click(object sender, System.EventArgs e)
		{
			Release_res();
			frmILC ilc_form = new frmILC();
			ilc_form.ShowDialog();
			ilc_form.Dispose();
			back_res();
		}

		private void menuRemoteTrending_Click(object sender, System.EventArgs e)
		{
			Release_res();
			frmRemote_Trending_View trend_view_form = new frmRemote_Trending_View();
			trend_view_form.ShowDialog();
			trend_view_form.Dispose();
			back_res();
		}

		private void menuDORaw_Click(object sender, System.EventArgs e)
		{
			if(clsGlobal._connect > 0 | _set_offline>0){
				Release_res();
				frmDORaw eng = new frmDORaw();
				eng.ShowDialog();
				eng.Dispose();
				back_res();
			}
		}



		private void menuAbout_Click(object sender, System.EventArgs e)
		{
			frmAbout AboutForm = new frmAbout();
			AboutForm.ShowDialog();
			AboutForm.Dispose();
		}

		private void menuNameplate_Click(object sender, System.EventArgs e)
		{
			Show_Nameplate();
		}
		private void Show_Nameplate()
		{
			Release_res();
			frmNameplate temp = new frmNameplate();
			temp.ShowDialog();
			temp.Dispose();
			back_res();
		}

		private void menu_COM_Diag_Click(object sender, System.EventArgs e)
		{
			Release_res();
			frmPortTest porttest =new frmPortTest();
			porttest.ShowDialog();
			porttest.Dispose();
			back_res();
		}

		/// <summary>
		/// For getting reports.
		/// </summary>
		private void menuReports_Click(object sender, System.EventArgs e)
		{
			frmReports  remote_regs = new frmReports();
			remote_regs.ShowDialog();
			remote_regs.Dispose();
		}

		/// <summary>
		/// Bifuel settings
		/// </summary>
		private void menuBifuel_cfg_Click(object sender, System.EventArgs e)
		{
			Release_res();
			frmBifuelSetting temp = new frmBifuelSetting();
			temp.ShowDialog();
			temp.Dispose();
			back_res();
		}


		private void remote_trend_time_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
		{
			// Runs on the timer's thread, so it only sets shared flags or calls Tools. When
			// setting_status is 3, save_trend_data runs instead of queueing; otherwise
			// queue_remote_trend is set to 1.
			if(clsGlobal._connect<=0 || remote_trending_on !=1)
				return;
			
			if(clsGlobal.setting_status == 3)//panel is doing something
			{
				clsGlobal.Tools.save_trend_data();
				return;
			}
			clsGlobal.queue_remote_trend =1;
		}

		private void menuVersionInfo_Click(object sender, System.EventArgs e)
		{
			Release_res();
			frmVersion version_form = new frmVersion();
			version_form.ShowDialog();
			version_form.Dispose();
			back_res();
		}

		private void menuEEPROM_Click(object sender, System.EventArgs e)
		{
			Release_res();
			frmEEPromDump temp = new frmEEPromDump();
			temp.ShowDialog();
			temp.Dispose();
			back_res();
		}

		private void Download_finished()
		{
			MessageBox.Show("Auto Download Finished");
		}

		private void menuFactoryProgramming_Click(object sender, System.EventArgs e)
		{
			// InitializeComponent also wires this handler to the Factory Screen item. After the
			// dialog closes, the site form is shown.
			frmFactoryProgramming temp = new frmFactoryProgramming();
			temp.ShowDialog();
			temp.Dispose();

			Show_site_form();
		}

		/// <summary>
		/// Show the troubleshooting guide
		/// </summary>
		private void menuTroubleshooting_Click(object sender, System.EventArgs e)
		{
			//go to help form
			Help.ShowHelp(this,clsGlobal.AppexePath + "help/Troubleshooting.html");
		}

		private void menuAirFuel_Click(object sender, System.EventArgs e)
		{
			Release_res();
			frmAirFuel temp = new frmAirFuel();
			temp.ShowDialog();
			temp.Dispose();
			back_res();
		}

		private void menuI2T_Click(object sender, System.EventArgs e)
		{
			Release_res();
			frmI2T_CFG temp = new frmI2T_CFG();
			temp.ShowDialog();
			temp.Dispose();
			back_res();
		}

		private void menu_TSwitch_Click(object sender, System.EventArgs e)
		{
			Release_res();
			frmTransferSwitch_CFG temp = new frmTransferSwitch_CFG();
			temp.ShowDialog();
			temp.Dispose();
			// sw_menu_display runs first, after the dialog. If lost_comm is 1, the session is then
			// ended, the flag reset and the site form reopened with the connect controls enabled.
			sw_menu_display();

			//return to the start screen if the transfer cfg was closed by comm lost.
			if(lost_comm ==1)
			{
				disConnect();
				lost_comm=0;
				Show_site_form();
				toolBarConnect.Enabled = menuConnect.Enabled = true;
			}
			back_res();
		}

		private void menuExercise_Click(object sender, System.EventArgs e)
		{

			Release_res();
			frmExercise_CFG temp = new frmExercise_CFG();
			temp.ShowDialog();
			temp.Dispose();
			back_res();
		}

		private void menuXfer_Click(object sender, System.EventArgs e)
		{
			Release_res();
			// Panel type 10 gets frmTransferSwitch_STS and every other type gets
			// frmTransferSwitch. Afterwards, lost_comm at 1 disconnects, informs the user and
			// reopens the site form.
			if(clsGlobal.panelType == 10)
			{
				frmTransferSwitch_STS Xferform_STS = new frmTransferSwitch_STS();
				Xferform_STS.ShowDialog();
				Xferform_STS.Dispose();
			}
			else
			{
				frmTransferSwitch Xferform = new frmTransferSwitch();
				Xferform.ShowDialog();
				Xferform.Dispose();
			}

			if(lost_comm ==1)
			{
				disConnect();
				MessageBox.Show("You Have Disconnected","Disconnected",MessageBoxButtons.OK,MessageBoxIcon.Information);
				lost_comm=0;
				Show_site_form();
				toolBarConnect.Enabled = menuConnect.Enabled = true;
			}
			back_res();
		}

		private void timeout_count_Tick(object sender, System.EventArgs e)
		{
			// Refreshes the timeout counter text every 500 ms, whether or not a session is active.
			stb_count.Text = lbTimeOUT+time_out_count;
		}

		private void menuLargeToolbar_Click(object sender, System.EventArgs e)
		{
			// Toggles the check mark and resizes the toolbar to match.
			menuLargeToolbar.Checked =  !menuLargeToolbar.Checked;
			Big_Toolbar(menuLargeToolbar.Checked);
		}

		/// <summary>
		/// Utility to size the toolbar
		/// </summary>
		private void Big_Toolbar(bool isBig)
		{
			// Large mode (64x48) copies each tooltip into the button label and turns tooltips off.
			// Small mode (27x26) clears the labels, turns tooltips on and hides the eight function
			// buttons, leaving connect, disconnect, exit and back.
			Size bigSize = new Size(64,48);
			Size smallSize = new Size(27,26);
			main_toolBar.ButtonSize = isBig ? bigSize : smallSize;
			if(isBig)
			{
				this.toolBarConnect.Text=this.toolBarConnect.ToolTipText;
				this.toolBarDisConnect.Text=this.toolBarDisConnect.ToolTipText;
				this.toolBarAIConf.Text=this.toolBarAIConf.ToolTipText;
				this.toolBarRegulator.Text=this.toolBarRegulator.ToolTipText;
				this.toolBarGovernor.Text=this.toolBarGovernor.ToolTipText;
				this.toolBarNameplate.Text=this.toolBarNameplate.ToolTipText;
				this.toolBarComPort.Text=this.toolBarComPort.ToolTipText;
				this.toolBarAIDiag.Text=this.toolBarAIDiag.ToolTipText;
				this.toolBarDIDiag.Text=this.toolBarDIDiag.ToolTipText;
				this.toolBarFileXfer.Text=this.toolBarFileXfer.ToolTipText;
				this.toolBarExit.Text=this.toolBarExit.ToolTipText;
				this.toolBarBack.Text=this.toolBarBack.ToolTipText;
			}
			else
			{
				this.toolBarConnect.Text="";
				this.toolBarDisConnect.Text="";
				this.toolBarAIConf.Text="";
				this.toolBarRegulator.Text="";
				this.toolBarGovernor.Text="";
				this.toolBarNameplate.Text="";
				this.toolBarComPort.Text="";
				this.toolBarAIDiag.Text="";
				this.toolBarDIDiag.Text="";
				this.toolBarFileXfer.Text="";
				this.toolBarExit.Text="";
				this.toolBarBack.Text="";
			}
			this.toolBarAIConf.Visible=isBig;
			this.toolBarRegulator.Visible=isBig;
			this.toolBarGovernor.Visible=isBig;
			this.toolBarNameplate.Visible=isBig;
			this.toolBarComPort.Visible=isBig;
			this.toolBarAIDiag.Visible=isBig;
			this.toolBarDIDiag.Visible=isBig;
			this.toolBarFileXfer.Visible=isBig;
			main_toolBar.ShowToolTips=!isBig;
		}

		private void menuHUIOSEtup_Click(object sender, System.EventArgs e)
		{
			if(_lock_menu!=0)
				return;
			Release_res();
			
			frmHUIO_setup temp = new frmHUIO_setup();
			temp.ShowDialog();
			temp.Dispose();
			back_res();
		}

		private void menuDO_CH_Click(object sender, System.EventArgs e)
		{
			if(_lock_menu!=0)
				return;
			Release_res();
			frmDO_CH temp = new frmDO_CH();
			temp.ShowDialog();
			temp.Dispose();
			back_res();
		}
	}
}
