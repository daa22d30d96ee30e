/*
 * A Windows Forms window that samples analog-input channels from a remote device over Modbus and
 * plots them as trend curves, writes them to a CSV file, or does both. Start reads the radio
 * buttons into file_realtime. In realtime or both mode a timer issues a read request, a one-shot
 * OnComm handler decodes each selected channel's value, and a row of values is pushed into a
 * 100-sample rolling buffer that the paint handler scales onto the axes. File-only mode hands
 * sampling to MainForm.remote_trend_time. Fast mode reads one or two channels with chained
 * register reads. Channel choices travel through clsGlobal.selcted_CH_ID, where 255 marks an empty
 * slot, and settings go to an XML file on close.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Timers;
using System.Xml.Serialization;
using System.IO;

namespace Calveria
{
	/// <summary>
	/// Summary description for frmRemote_Trending_View.
	/// </summary>
	public partial class frmRemote_Trending_View : System.Windows.Forms.Form
	{
		/// <summary>
		/// Path of the XML settings file: SerializeSetting overwrites it when the window closes,
		/// and DeserializeSetting reads it during construction.
		/// </summary>
		public static string R_SET_FILE  = System.Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\GenLink-DCP_tSetting.xml";
		/// <summary>
		/// Number of trace slots; it sizes the per-trace control arrays, max_array/min_array,
		/// dw_point_arr and trending_item, and bounds the selected-channel loops.
		/// </summary>
		private const byte MAX_TREND_ITEMS = 8;
		/// <summary>
		/// Samples kept per trace and points passed to each DrawCurve call; it is also the upper
		/// limit of the X-scale box and, in init_data and print_note, a plain pixel distance.
		/// </summary>
		private const int MAX_DOT_COUNT = 100;

		private System.Windows.Forms.Splitter splitter1;
		private System.Drawing.Font printFont; 				// printing font
	    private System.Windows.Forms.Panel pal_item_select;
		/// <summary>
		/// Byte flags shared by scal_full, data_pt_view, the onPrint argument of the drawing
		/// methods and MainForm.remote_trending_on.
		/// </summary>
		private const byte ON = 1;
		private const byte OFF = 0;
		/// <summary>
		/// Margin in pixels left of the Y axis and above the plot; when printing, it is also added
		/// to every coordinate so the plot clears the page edge.
		/// </summary>
		private const int BASE_LOC = 50;
		private const float fontSize = 12;

		/// <summary>
		/// Per-trace controls indexed by slot 0..7; slot i takes its color from Color_Array[i] and
		/// its channel from clsGlobal.selcted_CH_ID[i].
		/// </summary>
		public System.Windows.Forms.Label[] lab_color;	
		public System.Windows.Forms.ComboBox[] comb_ID	;		
		public System.Windows.Forms.TextBox[] txt_read;

		/// <summary>
		/// Per-trace full-scale and offset boxes; screen_update and Get_selected_CH_ID copy their
		/// values into max_array and min_array, which set_scale uses.
		/// </summary>
		public System.Windows.Forms.NumericUpDown[] txt_color_max;
		public System.Windows.Forms.NumericUpDown[] txt_color_min;

		/// <summary>
		/// Values stored in trending_type and saved as start_type; they are separate from the 1..4
		/// codes held in file_realtime.
		/// </summary>
		enum r_type : byte
		{
			FILE = 0, 
			REAL_TIME = 1, 
			BOTH = 2			
		}

		/// <summary>
		/// Axis geometry in pal_data pixels, recomputed by init_data whenever the panel size or the
		/// X range changes.
		/// </summary>
		private int X_X_Start;		//left coordinate of X-axis
		private int X_X_End;		//right coordinate of X-axis
		private int X_Y;			//Y coordinate of X-axis
		private int Y_Y_Start;		//upper coordinate os Y-axis
		private int Y_Y_End;		//lower coordinate of Y-axis
		/// <summary>
		/// Y pixel of the zero line, three quarters of the way down pal_data; set_scale maps the
		/// offset value to this line.
		/// </summary>
		private int O_Y;			//(0,0) Y-axis
		/// <summary>
		/// Horizontal pixels between successive samples on the curve.
		/// </summary>
		private int V_X_step;
		private System.Windows.Forms.Panel pal_data;
		private System.Windows.Forms.Button btnStart;
		/// <summary>
		/// Byte count of one realtime read request, taken as the product of the AI_Result_count and
		/// AI_Result_size tags.
		/// </summary>
		private byte AIResBytes;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.RadioButton rd_file;
		private System.Windows.Forms.RadioButton rd_Realtime;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.ComboBox comb_time_unit;
		private System.Windows.Forms.ProgressBar progressBar1;
		private System.Windows.Forms.SaveFileDialog saveFileDialog1;
		private System.Windows.Forms.HelpProvider helpProvider1;
		/// <summary>
		/// Point array for the single-channel fast curve, written and drawn by draw_cur_fast.
		/// </summary>
		public System.Drawing.Point[] PA_fast;
		private System.Windows.Forms.Panel pal_file;
		private System.Windows.Forms.Button btnSaveAs;
		private System.Windows.Forms.TextBox txtFileName;
		private System.Windows.Forms.Button btnRefresh;
		/// <summary>
		/// Legend names printed by print_note; index i names the color at Color_Array[i].
		/// </summary>
		private string[] color_string = {"RED", "BLUE", "GREEN","YELLOW","PURPLE", "ORCHID","BROWN","BLACK","PLUM","TOMATO"};
		private System.Windows.Forms.RadioButton rd_Both;

		private System.Windows.Forms.TextBox txtFileName_both;
		private System.Windows.Forms.Button btnSave_both;
        private System.Drawing.Color[] Color_Array = { System.Drawing.Color.Red, System.Drawing.Color.Blue, System.Drawing.Color.Green, System.Drawing.Color.Yellow, System.Drawing.Color.Purple, System.Drawing.Color.MediumOrchid, System.Drawing.Color.Brown, System.Drawing.Color.Black, System.Drawing.Color.Plum, System.Drawing.Color.Tomato };
	
		/// <summary>
		/// One 100-point array per trace; init_realtime_data allocates it, and draw_cur fills it
		/// again on every paint.
		/// </summary>
		dw_point[] dw_point_arr = new dw_point[MAX_TREND_ITEMS];
		struct dw_point
		{
			public System.Drawing.Point[] PA;	
		}

		/// <summary>
		/// time_res drives realtime and both modes; fast_timer drives fast mode.
		/// </summary>
		private System.Timers.Timer time_res = new System.Timers.Timer();
		private System.Timers.Timer fast_timer = new System.Timers.Timer();
		private int[] AI_res = new int[clsGlobal.AI_CHANNEL_MAX];
	
		/// <summary>
		/// Count of OnComm subscriptions still waiting for a response; res_release removes that
		/// many handlers when the window closes. res_count_fast does the same for fast reads.
		/// </summary>
		private byte res_count = 0;
		private byte res_count_fast = 0;
		private System.Windows.Forms.Button btnClose;
		private System.Windows.Forms.Button btnHelp;
		private System.Windows.Forms.Button btnScalType;
		private System.Windows.Forms.Button btnDatapt;

		private System.Windows.Forms.TextBox txt_inteval;
		private System.Windows.Forms.Label lab_offset;
		private System.Windows.Forms.Label lab_X_uint;
		private System.Windows.Forms.NumericUpDown Nu_X_max;
		private System.Windows.Forms.NumericUpDown Nu_X_min;
		/// <summary>
		/// r_type value of the checked radio button, set by the CheckedChanged handlers and saved
		/// as start_type.
		/// </summary>
		private byte trending_type;
		/// <summary>
		/// CSV writer for fast mode, opened on the first appended sample and closed on Stop or when
		/// the window closes.
		/// </summary>
		private System.IO.StreamWriter sw_fast;
	
		//timer 
	 
		private string[] timer_type_str = {"sec", "min", "hour"};
		//trending range
		private byte step_count = MAX_DOT_COUNT;
		/// <summary>
		/// Run mode: 0 not started, 1 realtime plot, 2 file only, 3 both before the first sample, 4
		/// both once update_res has appended a sample. Curves are painted only in modes 1, 3 and 4.
		/// </summary>
		private byte file_realtime = 0;

		/// <summary>
		/// Rolling history for plotting: each entry of trend_dot_array is an int[] row with one
		/// value per active slot, while trend_fast_array holds plain ints for a single fast
		/// channel. new_dot_to_array and update_graph_data_fast cap both at 100 entries.
		/// </summary>
		ArrayList trend_dot_array = new ArrayList(MAX_DOT_COUNT);
		ArrayList trend_fast_array = new ArrayList(MAX_DOT_COUNT);

		private System.Windows.Forms.MainMenu mainMenu1;
		private System.Windows.Forms.MenuItem menuItem1;
		private System.Windows.Forms.MenuItem menu_page;
		private System.Windows.Forms.MenuItem menu_preview;
		private System.Windows.Forms.MenuItem menu_print;		
		/// <summary>
		/// Created by Page Setup on first use and then applied by both preview and print.
		/// </summary>
		private System.Drawing.Printing.PageSettings storedPageSettings = null;
	

		/// <summary>
		/// scal_full turns the on-screen grid on (print always draws the grid); data_pt_view adds a
		/// small circle at each sample.
		/// </summary>
		private byte scal_full = ON;
		private byte data_pt_view = ON;
	
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// True when init_pre_setting applied the saved settings without an exception; display_text
		/// then restores saved channel names into the combos.
		/// </summary>
		bool _pre_setting = false;
		/// <summary>
		/// Saved index into timer_type_str (0 sec, 1 min, 2 hour).
		/// </summary>
		private byte interval_t = 0;

		/// <summary>
		/// Per-trace scaling range used by set_scale; init_form defaults each slot to 1500
		/// full-scale and 0 offset.
		/// </summary>
		private int[] max_array = new int[MAX_TREND_ITEMS];
		private int[] min_array = new int[MAX_TREND_ITEMS];

		private System.Windows.Forms.CheckBox chkFast;
		/// <summary>
		/// Saved fast_mode value, applied to chkFast by display_text.
		/// </summary>
		private int pre_fast = 0;
		/// <summary>
		/// 1 while the Fast box is checked; switches the painting, sampling and file paths to their
		/// fast variants.
		/// </summary>
		private byte fastTrending = 0;
		/// <summary>
		/// Tells update_res_fast which fast slot the current response belongs to: 0 for the first
		/// channel, 1 for the second.
		/// </summary>
		private byte fast_start = 0;
		/// <summary>
		/// Byte addresses of the result slots for trace slots 0 and 1; fast_timer_Elapsed halves
		/// them into register addresses.
		/// </summary>
		private uint fast_addr;
		private uint fast_addr_1;
		/// <summary>
		/// Count of matched channels found in slots 0 and 1 by Get_selected_CH_ID; 1 selects the
		/// single-channel fast path and 2 the chained two-read path.
		/// </summary>
		private short fast_trend_num = 0;
		byte[] buff;

		public frmRemote_Trending_View()
		{
			// Order matters: init_data computes O_Y from the designer's pal_data size before
			// init_form positions controls against it, and init_form creates the NumericUpDown
			// arrays and X-range boxes that init_pre_setting then writes saved values into.
			InitializeComponent();
			this.Icon = clsGlobal.main_form.Icon;
			//help setting
			helpProvider1.HelpNamespace = clsGlobal.AppexePath + "help/Remote_Trending.html";

		
			init_data();
			init_form();
			//pre_setting
			_pre_setting = init_pre_setting();

			// Byte count for each realtime read request, computed once per window from the device
			// tag table.
			AIResBytes = (byte)(clsGlobal.vtag("AI_Result_count")*clsGlobal.vtag("AI_Result_size")); 

			// Per-slot sample holders filled by update_res and update_res_fast and read by
			// new_dot_to_array and the file writers.
			clsGlobal.trending_item = new clsGlobal.selected_item[MAX_TREND_ITEMS];
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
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
			this.pal_item_select = new System.Windows.Forms.Panel();
			this.chkFast = new System.Windows.Forms.CheckBox();
			this.btnDatapt = new System.Windows.Forms.Button();
			this.btnScalType = new System.Windows.Forms.Button();
			this.btnHelp = new System.Windows.Forms.Button();
			this.btnClose = new System.Windows.Forms.Button();
			this.btnSave_both = new System.Windows.Forms.Button();
			this.txtFileName_both = new System.Windows.Forms.TextBox();
			this.btnRefresh = new System.Windows.Forms.Button();
			this.progressBar1 = new System.Windows.Forms.ProgressBar();
			this.comb_time_unit = new System.Windows.Forms.ComboBox();
			this.txt_inteval = new System.Windows.Forms.TextBox();
			this.label1 = new System.Windows.Forms.Label();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.rd_Both = new System.Windows.Forms.RadioButton();
			this.rd_Realtime = new System.Windows.Forms.RadioButton();
			this.rd_file = new System.Windows.Forms.RadioButton();
			this.btnStart = new System.Windows.Forms.Button();
			this.splitter1 = new System.Windows.Forms.Splitter();
			this.pal_data = new System.Windows.Forms.Panel();
			this.pal_file = new System.Windows.Forms.Panel();
			this.btnSaveAs = new System.Windows.Forms.Button();
			this.txtFileName = new System.Windows.Forms.TextBox();
			this.saveFileDialog1 = new System.Windows.Forms.SaveFileDialog();
			this.helpProvider1 = new System.Windows.Forms.HelpProvider();
			this.mainMenu1 = new System.Windows.Forms.MainMenu();
			this.menuItem1 = new System.Windows.Forms.MenuItem();
			this.menu_page = new System.Windows.Forms.MenuItem();
			this.menu_preview = new System.Windows.Forms.MenuItem();
			this.menu_print = new System.Windows.Forms.MenuItem();
			this.pal_item_select.SuspendLayout();
			this.groupBox1.SuspendLayout();
			this.pal_data.SuspendLayout();
			this.pal_file.SuspendLayout();
			this.SuspendLayout();
			// 
			// pal_item_select
			// 
			this.pal_item_select.BackColor = System.Drawing.Color.Silver;
			this.pal_item_select.Controls.Add(this.chkFast);
			this.pal_item_select.Controls.Add(this.btnDatapt);
			this.pal_item_select.Controls.Add(this.btnScalType);
			this.pal_item_select.Controls.Add(this.btnHelp);
			this.pal_item_select.Controls.Add(this.btnClose);
			this.pal_item_select.Controls.Add(this.btnSave_both);
			this.pal_item_select.Controls.Add(this.txtFileName_both);
			this.pal_item_select.Controls.Add(this.btnRefresh);
			this.pal_item_select.Controls.Add(this.progressBar1);
			this.pal_item_select.Controls.Add(this.comb_time_unit);
			this.pal_item_select.Controls.Add(this.txt_inteval);
			this.pal_item_select.Controls.Add(this.label1);
			this.pal_item_select.Controls.Add(this.groupBox1);
			this.pal_item_select.Controls.Add(this.btnStart);
			this.pal_item_select.Dock = System.Windows.Forms.DockStyle.Left;
			this.pal_item_select.Location = new System.Drawing.Point(0, 0);
			this.pal_item_select.Name = "pal_item_select";
			this.pal_item_select.Size = new System.Drawing.Size(278, 662);
			this.pal_item_select.TabIndex = 0;
			// 
			// chkFast
			// 
			this.chkFast.Location = new System.Drawing.Point(144, 397);
			this.chkFast.Name = "chkFast";
			this.chkFast.Size = new System.Drawing.Size(115, 28);
			this.chkFast.TabIndex = 14;
			this.chkFast.Text = "Fast";
			this.chkFast.CheckedChanged += new System.EventHandler(this.chkFast_CheckedChanged);
			// 
			// btnDatapt
			// 
			this.btnDatapt.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.btnDatapt.Location = new System.Drawing.Point(144, 572);
			this.btnDatapt.Name = "btnDatapt";
			this.btnDatapt.Size = new System.Drawing.Size(125, 28);
			this.btnDatapt.TabIndex = 13;
			this.btnDatapt.Text = "Data Point On/Off";
			this.btnDatapt.Visible = false;
			this.btnDatapt.Click += new System.EventHandler(this.btnDatapt_Click);
			// 
			// btnScalType
			// 
			this.btnScalType.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.btnScalType.Location = new System.Drawing.Point(10, 572);
			this.btnScalType.Name = "btnScalType";
			this.btnScalType.Size = new System.Drawing.Size(124, 28);
			this.btnScalType.TabIndex = 12;
			this.btnScalType.Text = "Scale Illumination";
			this.btnScalType.Visible = false;
			this.btnScalType.Click += new System.EventHandler(this.btnScalType_Click);
			// 
			// btnHelp
			// 
			this.btnHelp.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.btnHelp.Location = new System.Drawing.Point(190, 609);
			this.btnHelp.Name = "btnHelp";
			this.btnHelp.Size = new System.Drawing.Size(84, 27);
			this.btnHelp.TabIndex = 11;
			this.btnHelp.Text = "&Help";
			this.btnHelp.Click += new System.EventHandler(this.btnHelp_Click);
			// 
			// btnClose
			// 
			this.btnClose.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.btnClose.Location = new System.Drawing.Point(98, 609);
			this.btnClose.Name = "btnClose";
			this.btnClose.Size = new System.Drawing.Size(84, 27);
			this.btnClose.TabIndex = 10;
			this.btnClose.Text = "&Close";
			this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
			// 
			// btnSave_both
			// 
			this.btnSave_both.Location = new System.Drawing.Point(10, 535);
			this.btnSave_both.Name = "btnSave_both";
			this.btnSave_both.Size = new System.Drawing.Size(76, 28);
			this.btnSave_both.TabIndex = 9;
			this.btnSave_both.Text = "Save to";
			this.btnSave_both.Visible = false;
			this.btnSave_both.Click += new System.EventHandler(this.btnSave_both_Click);
			// 
			// txtFileName_both
			// 
			this.txtFileName_both.Location = new System.Drawing.Point(96, 535);
			this.txtFileName_both.Name = "txtFileName_both";
			this.txtFileName_both.Size = new System.Drawing.Size(173, 22);
			this.txtFileName_both.TabIndex = 8;
			this.txtFileName_both.Text = "";
			this.txtFileName_both.Visible = false;
			// 
			// btnRefresh
			// 
			this.btnRefresh.Location = new System.Drawing.Point(163, 498);
			this.btnRefresh.Name = "btnRefresh";
			this.btnRefresh.Size = new System.Drawing.Size(96, 28);
			this.btnRefresh.TabIndex = 7;
			this.btnRefresh.Text = "Refresh";
			this.btnRefresh.Click += new System.EventHandler(this.btnRefresh_Click);
			// 
			// progressBar1
			// 
			this.progressBar1.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.progressBar1.Location = new System.Drawing.Point(0, 644);
			this.progressBar1.Name = "progressBar1";
			this.progressBar1.Size = new System.Drawing.Size(278, 18);
			this.progressBar1.TabIndex = 6;
			// 
			// comb_time_unit
			// 
			this.comb_time_unit.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comb_time_unit.Location = new System.Drawing.Point(202, 462);
			this.comb_time_unit.Name = "comb_time_unit";
			this.comb_time_unit.Size = new System.Drawing.Size(67, 24);
			this.comb_time_unit.TabIndex = 5;
			// 
			// txt_inteval
			// 
			this.txt_inteval.Location = new System.Drawing.Point(154, 462);
			this.txt_inteval.Name = "txt_inteval";
			this.txt_inteval.Size = new System.Drawing.Size(48, 22);
			this.txt_inteval.TabIndex = 4;
			this.txt_inteval.Text = "2";
			this.txt_inteval.TextChanged += new System.EventHandler(this.txt_inteval_TextChanged);
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(154, 434);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(96, 18);
			this.label1.TabIndex = 3;
			this.label1.Text = "Interval";
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.rd_Both);
			this.groupBox1.Controls.Add(this.rd_Realtime);
			this.groupBox1.Controls.Add(this.rd_file);
			this.groupBox1.Location = new System.Drawing.Point(10, 415);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(124, 102);
			this.groupBox1.TabIndex = 1;
			this.groupBox1.TabStop = false;
			// 
			// rd_Both
			// 
			this.rd_Both.Location = new System.Drawing.Point(10, 74);
			this.rd_Both.Name = "rd_Both";
			this.rd_Both.Size = new System.Drawing.Size(96, 18);
			this.rd_Both.TabIndex = 2;
			this.rd_Both.Text = "Both";
			this.rd_Both.CheckedChanged += new System.EventHandler(this.rd_Both_CheckedChanged);
			// 
			// rd_Realtime
			// 
			this.rd_Realtime.Location = new System.Drawing.Point(10, 46);
			this.rd_Realtime.Name = "rd_Realtime";
			this.rd_Realtime.Size = new System.Drawing.Size(96, 19);
			this.rd_Realtime.TabIndex = 1;
			this.rd_Realtime.Text = "Real Time";
			this.rd_Realtime.CheckedChanged += new System.EventHandler(this.rd_Realtime_CheckedChanged);
			// 
			// rd_file
			// 
			this.rd_file.Checked = true;
			this.rd_file.Location = new System.Drawing.Point(10, 18);
			this.rd_file.Name = "rd_file";
			this.rd_file.Size = new System.Drawing.Size(96, 19);
			this.rd_file.TabIndex = 0;
			this.rd_file.TabStop = true;
			this.rd_file.Text = "File";
			this.rd_file.CheckedChanged += new System.EventHandler(this.rd_file_CheckedChanged);
			// 
			// btnStart
			// 
			this.btnStart.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.btnStart.Location = new System.Drawing.Point(10, 609);
			this.btnStart.Name = "btnStart";
			this.btnStart.Size = new System.Drawing.Size(84, 27);
			this.btnStart.TabIndex = 0;
			this.btnStart.Text = "Start";
			this.btnStart.Click += new System.EventHandler(this.btnStart_Click);
			// 
			// splitter1
			// 
			this.splitter1.Location = new System.Drawing.Point(278, 0);
			this.splitter1.Name = "splitter1";
			this.splitter1.Size = new System.Drawing.Size(8, 662);
			this.splitter1.TabIndex = 1;
			this.splitter1.TabStop = false;
			// 
			// pal_data
			// 
			this.pal_data.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(192)), ((System.Byte)(255)), ((System.Byte)(255)));
			this.pal_data.Controls.Add(this.pal_file);
			this.pal_data.Dock = System.Windows.Forms.DockStyle.Fill;
			this.pal_data.Location = new System.Drawing.Point(286, 0);
			this.pal_data.Name = "pal_data";
			this.pal_data.Size = new System.Drawing.Size(568, 662);
			this.pal_data.TabIndex = 2;
			this.pal_data.Paint += new System.Windows.Forms.PaintEventHandler(this.pal_data_Paint);
			// 
			// pal_file
			// 
			this.pal_file.BackColor = System.Drawing.SystemColors.Control;
			this.pal_file.Controls.Add(this.btnSaveAs);
			this.pal_file.Controls.Add(this.txtFileName);
			this.pal_file.Dock = System.Windows.Forms.DockStyle.Fill;
			this.pal_file.Location = new System.Drawing.Point(0, 0);
			this.pal_file.Name = "pal_file";
			this.pal_file.Size = new System.Drawing.Size(568, 662);
			this.pal_file.TabIndex = 2;
			// 
			// btnSaveAs
			// 
			this.btnSaveAs.Location = new System.Drawing.Point(86, 74);
			this.btnSaveAs.Name = "btnSaveAs";
			this.btnSaveAs.Size = new System.Drawing.Size(144, 28);
			this.btnSaveAs.TabIndex = 1;
			this.btnSaveAs.Text = "Save to";
			this.btnSaveAs.Click += new System.EventHandler(this.btnSaveAs_Click);
			// 
			// txtFileName
			// 
			this.txtFileName.Location = new System.Drawing.Point(86, 120);
			this.txtFileName.Name = "txtFileName";
			this.txtFileName.Size = new System.Drawing.Size(250, 22);
			this.txtFileName.TabIndex = 0;
			this.txtFileName.Text = "";
			// 
			// mainMenu1
			// 
			this.mainMenu1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					   this.menuItem1});
			// 
			// menuItem1
			// 
			this.menuItem1.Index = 0;
			this.menuItem1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					   this.menu_page,
																					   this.menu_preview,
																					   this.menu_print});
			this.menuItem1.Text = "Print";
			// 
			// menu_page
			// 
			this.menu_page.Index = 0;
			this.menu_page.Text = "Page Setup";
			this.menu_page.Click += new System.EventHandler(this.menu_page_Click);
			// 
			// menu_preview
			// 
			this.menu_preview.Index = 1;
			this.menu_preview.Text = "Print Preview";
			this.menu_preview.Click += new System.EventHandler(this.menu_preview_Click);
			// 
			// menu_print
			// 
			this.menu_print.Index = 2;
			this.menu_print.Text = "Print";
			this.menu_print.Click += new System.EventHandler(this.menu_print_Click);
			// 
			// frmRemote_Trending_View
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(6, 15);
			this.ClientSize = new System.Drawing.Size(854, 662);
			this.Controls.Add(this.pal_data);
			this.Controls.Add(this.splitter1);
			this.Controls.Add(this.pal_item_select);
			this.Menu = this.mainMenu1;
			this.Name = "frmRemote_Trending_View";
			this.helpProvider1.SetShowHelp(this, true);
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Remote Trending";
			this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
			this.Resize += new System.EventHandler(this.frmRemote_Trending_View_Resize);
			this.Closing += new System.ComponentModel.CancelEventHandler(this.frmRemote_Trending_View_Closing);
			this.Load += new System.EventHandler(this.frmRemote_Trending_View_Load);
			this.Closed += new System.EventHandler(this.frmRemote_Trending_View_Closed);
			this.Paint += new System.Windows.Forms.PaintEventHandler(this.frmRemote_Trending_View_Paint);
			this.pal_item_select.ResumeLayout(false);
			this.groupBox1.ResumeLayout(false);
			this.pal_data.ResumeLayout(false);
			this.pal_file.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		private void init_form()
		{
			// On a sub-slave the Fast box is cleared and disabled, so only the timer-based modes
			// are available there.
			if (MainForm._current_sub_slave > 0)
			{
				chkFast.Checked = false;
				chkFast.Enabled = false;
			}
			else
			{
				chkFast.Enabled = true;
			}
			// Y pixel of the first offset box, 160 px above the zero line; the Resize handler
			// repositions these boxes with the same formula.
			int base_split= O_Y-160;
			for (int j=0; j<MAX_TREND_ITEMS; j++)
			{
				max_array[j] = 1500;
				min_array[j] =0;
			}


			lab_color = new Label[MAX_TREND_ITEMS];
			txt_color_max = new NumericUpDown[MAX_TREND_ITEMS];
			txt_color_min = new NumericUpDown[MAX_TREND_ITEMS];
			comb_ID = new ComboBox[MAX_TREND_ITEMS];
			txt_read = new TextBox[MAX_TREND_ITEMS];

			
			for (int i=0; i<MAX_TREND_ITEMS; i++)
			{
				lab_color[i]   = new Label();
				// Left-panel rows sit 40 px apart starting at y 40: the combo at x 16, the color
				// swatch at x 176 and the read-back box at x 196.
				lab_color[i].Location = new System.Drawing.Point(176 ,40*i+40); 
				lab_color[i].Size = new System.Drawing.Size(16,16);                                                    
				lab_color[i].BackColor = Color_Array[i];
				this.pal_item_select.Controls.Add(lab_color[i]);
			}

			for (int i=0; i<MAX_TREND_ITEMS; i++)
			{
				txt_color_max[i] = new NumericUpDown();
				txt_color_max[i].Maximum = 5000;
				txt_color_max[i].Minimum = 5;
				txt_color_max[i].Increment = 1;

				// Full-scale boxes stack 20 px apart from the top of the plot, while offset boxes
				// stack from base_split just above the zero line.
				txt_color_max[i].Location = new System.Drawing.Point(0 ,20*i+20); 
				txt_color_max[i].Size = new System.Drawing.Size(48,16);                                                    
				txt_color_max[i].BackColor = Color_Array[i];
				txt_color_max[i].Text = max_array[i].ToString(); 
				txt_color_max[i].TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
				// Slot 3 is yellow in Color_Array, so it keeps the default text color instead of
				// white.
				if (i!=3)
					txt_color_max[i].ForeColor = System.Drawing.Color.White; 
				// Any edit of a scale box runs screen_update, which accepts or rejects the new
				// range for every slot.
				txt_color_max[i].ValueChanged += new EventHandler(frmRemote_Trending_View_ValueChanged);
				this.pal_data.Controls.Add(txt_color_max[i]);
				
				txt_color_min[i] = new NumericUpDown();
				txt_color_min[i].Maximum = 1000;
				txt_color_min[i].Minimum = 0;
				txt_color_min[i].Increment = 1;

				txt_color_min[i].Location = new System.Drawing.Point(0 ,20*i+base_split); 
				txt_color_min[i].Size = new System.Drawing.Size(48,16);                                                    
				txt_color_min[i].BackColor = Color_Array[i];
				txt_color_min[i].Text = min_array[i].ToString(); 
				txt_color_min[i].TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
				if (i!=3)
					txt_color_min[i].ForeColor = System.Drawing.Color.White; 
				this.pal_data.Controls.Add(txt_color_min[i]);
				txt_color_min[i].ValueChanged += new EventHandler(frmRemote_Trending_View_ValueChanged);
			}

			Label lab_scale = new Label();
			lab_scale.Size = new System.Drawing.Size(45,16);
			lab_scale.Location = new System.Drawing.Point(0 , 0);
			lab_scale.Text = "Scaling"; 
			this.pal_data.Controls.Add(lab_scale);

			lab_offset = new Label();
			lab_offset.Size = new System.Drawing.Size(38,16);
			lab_offset.Text = "Offset"; 
			this.pal_data.Controls.Add(lab_offset);

			//읽은 자료를 text 바꾸어줌.
			for (int i=0; i<MAX_TREND_ITEMS; i++)
			{
				txt_read[i] = new TextBox();
				txt_read[i].Location = new System.Drawing.Point(196 ,40*i+40); 
				txt_read[i].Size = new System.Drawing.Size(30,12);
				this.pal_item_select.Controls.Add(txt_read[i]);
			}

			for (int i=0; i<MAX_TREND_ITEMS; i++)
			{
				comb_ID[i]    = new ComboBox();
				comb_ID[i].Location = new System.Drawing.Point(16,40*i+40); 
				comb_ID[i].Size = new System.Drawing.Size(152,21);
				this.pal_item_select.Controls.Add(comb_ID[i]);
			}

			// When MainForm is already logging to file, the button starts out as Stop and the
			// combos show the channels being logged.
			if (MainForm.remote_trending_on == ON)
			{
				btnStart.Text = "Stop";
				// new code 20080111
				display_trend_items();
			}
			else
				btnStart.Text = "Start";

			for(int i=0; i<timer_type_str.Length;i++)
				comb_time_unit.Items.Add(timer_type_str[i]);
			
			//trending range 
			Nu_X_max = new NumericUpDown();
			// The X range allows 10..100 samples at the top end and 0..90 at the bottom; the
			// ValueChanged handlers keep at least 10 samples between the two.
			Nu_X_max.Maximum = MAX_DOT_COUNT;
			Nu_X_max.Minimum = 10;
			Nu_X_max.Increment = 1;
			Nu_X_max.Size = new System.Drawing.Size(38, 16);
			Nu_X_max.BackColor = System.Drawing.Color.White;
			Nu_X_max.Value = MAX_DOT_COUNT;
			this.pal_data.Controls.Add(Nu_X_max);
			Nu_X_max.ValueChanged += new EventHandler(Nu_X_max_ValueChanged);

			Nu_X_min = new NumericUpDown();
			Nu_X_min.Maximum = 90;
			Nu_X_min.Minimum = 0;
			Nu_X_min.Increment = 1;

			Nu_X_min.Size = new System.Drawing.Size(38, 16);
			Nu_X_min.BackColor = System.Drawing.Color.White;
			Nu_X_min.Value = 0;
			this.pal_data.Controls.Add(Nu_X_min);
			Nu_X_min.ValueChanged += new EventHandler(Nu_X_min_ValueChanged);

			lab_X_uint = new Label();
			lab_X_uint.Text = "* Interval";
			this.pal_data.Controls.Add(lab_X_uint);
		} 
 
		private void init_data()
		{
			// Worked example with the designer size 568 x 662: X_X_End = 518, V_X_step = 518/100 =
			// 5, X_X_End becomes 100*5 = 500, X_Y = 562, Y_Y_Start = 50, Y_Y_End = 662 and O_Y =
			// 662*3/4 = 496.
			X_X_Start = BASE_LOC;
			X_X_End = this.pal_data.Width-BASE_LOC;
			V_X_step = X_X_End/step_count;
			// The axis length is rounded to a whole number of sample steps, so the last of the 100
			// points lands exactly on the axis end.
			X_X_End = MAX_DOT_COUNT*V_X_step;

			X_Y = this.pal_data.Height - MAX_DOT_COUNT;
			
			Y_Y_Start = this.pal_data.Location.Y+BASE_LOC;
			Y_Y_End = this.pal_data.Height;

			O_Y = Y_Y_End*3/4;
		}

		private bool init_pre_setting()
		{
			// Any exception, such as a saved scale that NumericUpDown.Value rejects as outside
			// Minimum..Maximum, stops the copying partway and returns false, leaving later fields
			// at their defaults.
			try
			{
				clsTrendingSetting trending_set = DeserializeSetting();

				scal_full = trending_set.Scale_Illumination;
				data_pt_view = trending_set.Data_Point;
				trending_type = trending_set.start_type;
				clsGlobal.trending_file_name = trending_set.fileName;
				CH_select_read(trending_set);

				txt_inteval.Text = trending_set.interval;
				interval_t = trending_set.interval_t;

				Nu_X_max.Value = trending_set.X_scale;
				Nu_X_min.Value = trending_set.X_offset;

				// Puts the X-scale box 10 px left of the pixel where the visible span ends; with
				// value 100, offset 0, X_X_End 500 and Maximum 100 it sits at x 490.
				Nu_X_max.Location = new System.Drawing.Point((int)(((Nu_X_max.Value-Nu_X_min.Value)*X_X_End/Nu_X_max.Maximum)-10), O_Y+2);

				pre_fast = trending_set.fast_mode;

				return true;
			}
			catch
			{
				return false;
			}
		}

		private void save_setting()
		{
			// Builds a fresh settings object from the current controls; in real-time mode fileName
			// is left unset because neither switch case matches.
			clsTrendingSetting trending_set = new clsTrendingSetting();
			trending_set.Scale_Illumination = scal_full;
			trending_set.Data_Point = data_pt_view;
			trending_set.start_type = trending_type;
			trending_set.interval = txt_inteval.Text;
			// The unit is stored as an index derived from the combo text, so an empty combo saves
			// 0 (seconds).
			trending_set.interval_t = get_timer_type(comb_time_unit.Text);
			trending_set.X_scale = (int)Nu_X_max.Value;
			trending_set.X_offset = (int)Nu_X_min.Value;
			switch (trending_set.start_type)
			{
				case (byte)r_type.FILE :
					trending_set.fileName =  txtFileName.Text;
					break;
				case (byte)r_type.BOTH:
					trending_set.fileName =  txtFileName_both.Text;
					break;
			}
			// set_array has to be allocated before update_CH_select fills its eight entries.
			trending_set.set_array = new remote_trending_setting[MAX_TREND_ITEMS];
			update_CH_select(trending_set);
			trending_set.fast_mode = (fastTrending == 1) ? 1 : 0;
			SerializeSetting(trending_set);
		}

		private void update_CH_select(clsTrendingSetting trending_set)
		{
			for (int i=0; i<MAX_TREND_ITEMS; i++)
			{
				trending_set.set_array[i] = new remote_trending_setting();
				// 255 in a slot is saved as-is and restored by CH_select_read as "no channel".
				trending_set.set_array[i].ChannelID = clsGlobal.selcted_CH_ID[i];
				trending_set.set_array[i].scale = (int)txt_color_max[i].Value;
				trending_set.set_array[i].offset = (int)txt_color_min[i].Value;
			}
		}

		private void CH_select_read(clsTrendingSetting trending_set)
		{
			for (int i=0; i<MAX_TREND_ITEMS; i++)
			{
				clsGlobal.selcted_CH_ID[i] = trending_set.set_array[i].ChannelID;
				// Assigning Value outside the box's range throws; init_pre_setting catches this
				// and reports that the settings were not applied.
				txt_color_max[i].Value = trending_set.set_array[i].scale;
				txt_color_min[i].Value = trending_set.set_array[i].offset;
			}
		}

		private void SerializeSetting(clsTrendingSetting trending_set)
		{
			//new code 20070828
			string _filename = R_SET_FILE;

			//file stream
			TextWriter w = new StreamWriter(_filename);
			// Replaces the whole file each time the window closes.
			XmlSerializer s = new XmlSerializer(typeof(clsTrendingSetting));
			s.Serialize(w, trending_set);
			w.Close();
		}

		public clsTrendingSetting DeserializeSetting()
		{
			string _filename = R_SET_FILE;
		
			// When the file is missing or cannot be parsed, the exception is swallowed and a newly
			// constructed default object is returned instead.
			clsTrendingSetting trending_set = new clsTrendingSetting();
			try
			{
				FileStream fs = new FileStream(_filename, FileMode.Open);
				XmlSerializer serializer = new XmlSerializer(typeof(clsTrendingSetting), new XmlRootAttribute("Trending_Setting"));
				trending_set = (clsTrendingSetting)serializer.Deserialize(fs);
				fs.Close();
			}
			catch 
			{
			}
			return trending_set;
		}
		
		private byte get_timer_type(string timer_type_string)
		{
			// Returns the index of the matching unit name, for example "min" gives 1; any text
			// that matches none gives 0, so the caller treats it as seconds.
			byte timer_type = 0;
			for (byte i=0; i<timer_type_str.Length; i++)
			{
				if (timer_type_string == this.timer_type_str[i])
					timer_type = i;
			}
			return timer_type;
		}

		private void pal_data_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
		{
			try
			{
				Graphics g = e.Graphics; 
				// Axes are always drawn; in fast mode one matched channel uses the fast buffer and
				// two use the row buffer. File-only mode (2) shows axes without curves. Exceptions
				// are swallowed, so a failed paint can leave a partial picture.
				draw_XY(g, 0);
				if (fastTrending == 1)
				{
					if (fast_trend_num == 1)
						draw_cur_fast(g, 0);
					else
						draw_cur(g, 0);
				}
				else
				{
					if(file_realtime == 1 | file_realtime == 4 | file_realtime == 3)
					{
						draw_cur(g, 0);
					}
				}
			}
			catch
			{
			}
		}
   
		private void draw_XY(Graphics g, byte onPrint)
		{
			// Offset is 0 on screen and BASE_LOC on paper.
			int offset = onPrint == OFF ? 0 : BASE_LOC;

			Pen myPen = new Pen(Color.Black, 3);

			// Y axis runs from the bottom of the panel to the top, with two short strokes forming
			// the arrowhead.
			g.DrawLine(myPen, offset+X_X_Start, Y_Y_End+offset, X_X_Start+offset, offset); 
			g.DrawLine(myPen, offset+X_X_Start, offset, X_X_Start-5+offset, 10+offset); 
			g.DrawLine(myPen, offset+X_X_Start, offset, X_X_Start+5+offset, 10+offset); 

			// Grid spacing is one twentieth of height and axis length; with Y_Y_End 662 and
			// X_X_End 500 the steps are 33 and 25 px, giving 14 lines above the zero line, 4 below
			// and 20 verticals.
			int Y_step = Y_Y_End/20;
			int X_step = X_X_End/20;
			g.DrawLine(myPen, offset+X_X_Start+20*X_step, O_Y+5+offset, X_X_Start+20*X_step+offset, O_Y-5+offset); 

			// X axis along the zero line, extended 20 px past the last sample and capped with an
			// arrowhead.
			g.DrawLine(myPen, offset, O_Y+offset, X_X_End+X_X_Start+20+offset, O_Y+offset); 
			g.DrawLine(myPen, offset+X_X_End+X_X_Start+20, O_Y+offset, X_X_End+X_X_Start+10+offset, O_Y+5+offset); 
			g.DrawLine(myPen, offset+X_X_End+X_X_Start+20, O_Y+offset, X_X_End+X_X_Start+10+offset, O_Y-5+offset); 

			// printFont is created here and also used by print_note, so print_note relies on this
			// method having run first.
			printFont = new Font("Courier New", fontSize, ((System.Drawing.FontStyle)(System.Drawing.FontStyle.Bold)));
			myPen.Dispose();

			g.DrawString("(0,0)" , printFont, Brushes.Black, offset, O_Y+offset, new StringFormat()); 
			
			// Variable pen 
			if(scal_full == ON | onPrint == ON)
			{
				Pen cell_pen = new Pen(Color.LightGreen, 1);
				cell_pen.DashStyle = System.Drawing.Drawing2D.DashStyle.DashDot; 
				for (int i=1; i<15; i++)
				{
					g.DrawLine(cell_pen, offset+X_X_Start, O_Y-Y_step*i+offset, X_X_End+X_X_Start+offset, O_Y-Y_step*i+offset); 
				}

				for (int i=1; i<5; i++)
				{
					g.DrawLine(cell_pen, offset+X_X_Start, O_Y+Y_step*i+offset, X_X_End+X_X_Start+offset, O_Y+Y_step*i+offset); 
				}
			
				for (int i=1; i<21; i++)
				{
					g.DrawLine(cell_pen, offset+X_X_Start+X_step*i, offset, X_X_Start+X_step*i+offset, Y_Y_End+offset); 
				}
				cell_pen.Dispose();
			}
			if (onPrint != OFF)
			{
				print_note(g, offset);
			}
		}

		private void print_note(Graphics g, int start_pos)
		{
			// Notes begin 80 px below the plot area: the timestamp first, then each scale heading
			// at 30 px steps.
			int item_loc = Y_Y_End+120;
			g.DrawString("Plotted on: " + System.DateTime.Now, new Font("Courier New", fontSize, ((System.Drawing.FontStyle)(System.Drawing.FontStyle.Bold))), Brushes.Black, start_pos+BASE_LOC, Y_Y_End+80, new StringFormat()); 
			g.DrawString("Horizontal scale:    " , new Font("Courier New", fontSize, ((System.Drawing.FontStyle)(System.Drawing.FontStyle.Underline))), Brushes.Black, start_pos+BASE_LOC, item_loc, new StringFormat()); 
			// Horizontal scale in seconds per division from get_X_div, using the interval text and
			// unit currently shown.
			g.DrawString(get_X_div(get_timer_type(comb_time_unit.Text), float.Parse(txt_inteval.Text)).ToString() + " sec. per division", printFont, Brushes.Black, start_pos+250, item_loc, new StringFormat()); 

			item_loc += 30;

			g.DrawString("Vertical scale:" , new Font("Courier New", fontSize, ((System.Drawing.FontStyle)(System.Drawing.FontStyle.Underline))), Brushes.Black, start_pos+BASE_LOC, item_loc, new StringFormat()); 
			g.DrawString("Full-scale  Offset".PadLeft(43), printFont, Brushes.Black, start_pos+MAX_DOT_COUNT, item_loc, new StringFormat()); 
			item_loc += 30;

			string res = "";
			string res_temp;
			int color_loc = item_loc - 20;
			int sl;
			// In fast mode only the first fast_trend_num slots are listed, which matches what the
			// fast paths sample.
			int show_count =(fastTrending == 0)? MAX_TREND_ITEMS : fast_trend_num ;

			for (int i=0; i< show_count; i++)
			{
				sl = clsGlobal.selcted_CH_ID[i]; 
				if (sl != 255)
				{
					color_loc += 20;

					g.DrawString(color_string[i] , printFont, new SolidBrush(Color_Array[i]), start_pos+10, color_loc, new StringFormat()); 
					// Each row gives the trace number, channel name, full-scale, offset and units
					// per division; for example full-scale 1500 and offset 0 give (1500-0)/15 =
					// 100.0.
					res_temp = ("Trace"+(i+1)).PadRight(8) 
						+ clsGlobal.AnalogNonCachedArray[sl].DisplayText.PadRight(22)
						+ txt_color_max[i].Value.ToString().PadRight(8) 
						+ txt_color_min[i].Value.ToString().PadRight(6)
						+ ((txt_color_max[i].Value - txt_color_min[i].Value)/15).ToString("###0.0").PadRight(8)
						+ "per/div.\r\n";

					res += res_temp;
				}
			}
			g.DrawString(res , printFont, Brushes.Black, start_pos+MAX_DOT_COUNT, item_loc, new StringFormat()); 
		}

		private void Get_Display_text()
		{
			clsReadAICFG.NotifyDelegate read_one_notify;
			clsReadAICFG.NotifyDelegate1 read_all_notify;

			read_one_notify = new clsReadAICFG.NotifyDelegate(read_one);
			read_all_notify = new clsReadAICFG.NotifyDelegate1(read_all);
			// read_one runs after each channel's configuration arrives and read_all runs once the
			// whole set is in.
			clsReadAICFG AI_cfg_reader = new clsReadAICFG(read_one_notify, read_all_notify, 1);

			// Starts the configuration read; the combos are filled later by read_all rather than
			// when this call returns.
			AI_cfg_reader.Request_AI_CFG_NCA();
		}

		private void read_one()
		{
			// Adds 10 per channel up to 100: at 90 it becomes 100, and above 90 it is left
			// unchanged.
			if (progressBar1.Value <= 90)
			{
				progressBar1.Value += 10;
			}
		}

		private void read_all()
		{
			progressBar1.Value = 100;
			display_text(); 
			progressBar1.Visible = false; 
			// Marks the display texts as loaded, so reopening the window fills the combos from the
			// cached texts without another device read.
			MainForm.AI_DisplayText_read = 1;
		}
		
		private void display_text()
		{  
			clsGlobal.Tools.setting_timer((byte)tasks.TASK_DELAY);
			clsGlobal.setting_status = SETTING_STATUS.NONE;
			// In fast mode only the first combo is filled, because fast reads use at most slots 0
			// and 1.
			int show_count =(fastTrending == 0)? MAX_TREND_ITEMS : 1;
			for (int j= 0 ; j<show_count; j++)
			{
				// The first entry always stands for an empty slot; Get_selected_CH_ID maps this
				// text to 255.
				comb_ID[j].Items.Add("NULL CHANNEL");
				for(int k=0;k<clsGlobal.AI_CHANNEL_MAX;k++)
				{
					comb_ID[j].Items.Add(clsGlobal.AnalogNonCachedArray[k].DisplayText);
				}

				// The saved channel is restored only when the settings loaded and the slot is not
				// the empty marker 255.
				if ( _pre_setting == true  & (clsGlobal.selcted_CH_ID[j] !=255))
				{
						comb_ID[j].Text = clsGlobal.AnalogNonCachedArray[clsGlobal.selcted_CH_ID[j]].DisplayText;
				}
				else
				{
					comb_ID[j].Text =  "NULL CHANNEL";
				}
			}

			// Checking a radio button raises its CheckedChanged handler, which swaps the visible
			// panel and sets trending_type.
			switch (trending_type)
			{
				case (byte)r_type.FILE:
					rd_file.Checked = true;
					break;

				case (byte)r_type.REAL_TIME:
					rd_Realtime.Checked = true;
					break;

				case (byte)r_type.BOTH:
					rd_Both.Checked = true;
					break;
			}

			// Guards against a saved index beyond the three unit names.
			if (interval_t < timer_type_str.Length)
				comb_time_unit.Text = timer_type_str[interval_t];

			//new code fast 20080111
			if (pre_fast == 0)
			{
				chkFast.Checked = false;
				set_display(true);
			}
			else
			{	chkFast.Checked = true;
				set_display(false);
			}
			
		}

		private void frmRemote_Trending_View_Load(object sender, System.EventArgs e)
		{
			// When not connected only the combos are filled, from whatever display texts clsGlobal
			// already holds.
			if (clsGlobal._connect > 0)
			{
				if (clsGlobal.trending_file_name != "")
				{
					txtFileName.Text =  clsGlobal.trending_file_name;
					txtFileName_both.Text =  clsGlobal.trending_file_name;
				}
				if (MainForm.remote_trending_on == ON) 
				{
					btnStart.Text = "Stop";	
					// Marks the run as file mode, so a Stop click reaches the branch that stops
					// MainForm's timer.
					file_realtime = 2;
				}
				else
					btnStart.Text = "Start";


				// Channel names are read from the device only when neither the display texts nor
				// the log texts have been loaded yet; otherwise the cached ones are shown.
				if(MainForm.AI_DisplayText_read == 0 & clsGlobal.log_text_done == 0)
				{
					Get_Display_text();
				}
				else 
				{	
					display_text();
				}
			}
			else
			{	display_text();
				return;
			}
		}
		
		private void Get_selected_CH_ID()
		{  
			int j, k;
			int show_count = MAX_TREND_ITEMS;
			for (j= 0; j<show_count; j++ )
			{
				// An unparsable scale box is reset to the last accepted value rather than changing
				// the range.
				if (txt_color_max[j].Text != "")
				{
					try
					{
						max_array[j] = int.Parse(txt_color_max[j].Text);
					}
					catch
					{	txt_color_max[j].Text = max_array[j].ToString();	}
				}
				if (txt_color_min[j].Text != "")
				{
					try
					{
						min_array[j] = int.Parse(txt_color_min[j].Text);
					}
					catch
					{	txt_color_min[j].Text = min_array[j].ToString();	}
				}

				// Maps the combo text to a channel index by comparing it with each display text;
				// if several channels share the text, the last match wins. Text that matches
				// nothing and is not the empty marker leaves the slot's previous index unchanged.
				for (k=0 ;k<clsGlobal.AI_CHANNEL_MAX; k++)
				{
					if (comb_ID[j].Text == clsGlobal.AnalogNonCachedArray[k].DisplayText)
					{
						clsGlobal.selcted_CH_ID[j] = (byte)k;

						// Only slots 0 and 1 count toward fast_trend_num, since fast mode reads at
						// most two channels.
						if (j < 2) fast_trend_num ++;
					}
					else if (comb_ID[j].Text == "NULL CHANNEL" | comb_ID[j].Text == "")
						clsGlobal.selcted_CH_ID[j] = 255;
				}
			}
		}

		private void frmRemote_Trending_View_Resize(object sender, System.EventArgs e)
		{
			// Recomputes the axes for the new panel size, then moves the controls that sit
			// relative to the zero line or the axis end.
			init_data();
			
			lab_offset.Location = new System.Drawing.Point(0 , O_Y-180);
			// Places the unit label just past the scaled end of the axis; with value 100, Maximum
			// 100 and X_X_End 500 it sits at x 530.
			lab_X_uint.Location = new System.Drawing.Point((int)(Nu_X_max.Value*X_X_End/Nu_X_max.Maximum+30), O_Y+6);
			Nu_X_max.Location = new System.Drawing.Point((int)(((Nu_X_max.Value-Nu_X_min.Value)*X_X_End/Nu_X_max.Maximum)-10), O_Y+2);
			Nu_X_min.Location = new System.Drawing.Point(X_X_Start, O_Y+2);

			for (int i=0; i<MAX_TREND_ITEMS; i++)
			{
				txt_color_min[i].Location = new System.Drawing.Point(0 ,20*i+O_Y-160); 
			}
		}

		private void init_realtime_data()
		{
			// Fresh arrays and an empty history make a new run start at the left edge of the plot.
			int show_count =(fastTrending == 0)? MAX_TREND_ITEMS : fast_trend_num ; 
			for (int i=0; i<show_count; i++)
			{
				dw_point_arr[i].PA = new System.Drawing.Point[MAX_DOT_COUNT] ;
				dw_point_arr[i].PA.Initialize();	
			}	
			trend_dot_array.Clear();	// new code ArrayList for save data ; 20070912
		}

		private void set_multi_fast_ch()
		{
			fast_addr = get_fast_addr(clsGlobal.selcted_CH_ID[0]);
			fast_addr_1 = get_fast_addr(clsGlobal.selcted_CH_ID[1]);
		}

		private uint get_fast_addr(int channel_no)
		{
			// Result address of a channel: block start plus slot size times channel number; for
			// example, a slot size of 4 and channel 3 give start + 12.
			return (uint)(clsModbus.curraddr("AI_Result_start") + clsGlobal.vtag("AI_Result_size") * channel_no); 
		}

		private void start_fast()
		{
			switch(btnStart.Text)
			{
				case "Start":
					// Fast mode needs slot 0 to hold a channel because the first read always
					// targets it.
					if (comb_ID[0].Text == "NULL CHANNEL" | comb_ID[0].Text == "" )
					{
						System.Windows.Forms.MessageBox.Show("Please select first channel in fast trending mode", "Fast trending mode", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Asterisk);
						return;
					}
					else
					{
						if (init_fast_trend())
						{
							// File and both modes write the CSV header before sampling starts, so
							// that append_file_fast can add rows after it.
							switch(file_realtime)
							{
								case 2:		//file
									if (txtFileName.Text != "")
									{
										clsGlobal.trending_file_name = txtFileName.Text;
										save_to_file();
									}
									break;
								case 3:		//both
									if (txtFileName_both.Text != "")
									{
										clsGlobal.trending_file_name = txtFileName_both.Text;
										save_to_file();
									}
									break;
							}
						
							// The Fast box is locked while a fast run is active, so the mode
							// cannot switch under a running timer.
							this.chkFast.Enabled = false;
							fast_timer.Start();
							fast_timer.Elapsed += new System.Timers.ElapsedEventHandler(this.fast_timer_Elapsed);
							btnStart.Text = "Stop";
						}
					}
					break;
			
				case "Stop":
					fast_timer.Stop();
					// The CSV writer is closed unless the run was plot-only, and the handler is
					// detached so the next Start does not add a second subscription.
					if (file_realtime != 1 && sw_fast != null)
						sw_fast.Close();
					fast_timer.Elapsed -=new System.Timers.ElapsedEventHandler(this.fast_timer_Elapsed);
					btnStart.Text = "Start";
					this.chkFast.Enabled = true;
					break;
		
			}
		}

		private bool check_filename()
		{
			// Only a Start needs a file name: modes 2 and 3 require one, while realtime and every
			// Stop pass.
			if (btnStart.Text == "Start")
			{
				switch(file_realtime)
				{
					case 2:		//file
						if (txtFileName.Text == "")
						{
							System.Windows.Forms.MessageBox.Show("Please enter the file name.", "Enter the file name", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Exclamation);
							return false;
						}
						else
							return true;
		
					case 3:		//both
						if (txtFileName_both.Text == "")
						{
							System.Windows.Forms.MessageBox.Show("Please enter the file name.", "Enter the file name", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Exclamation);
							return false;
						}
						else
							return true;
					
					default:
						return true;
				}
			}
			else
				return true;
		}

		private void btnStart_Click(object sender, System.EventArgs e)
		{			
			//new code 20070828
			if (clsGlobal._connect > 0)		
			{
				// The mode is re-read from the radio buttons only when starting or when none is
				// set yet, so Stop acts on the mode that was actually started.
				if (btnStart.Text == "Start" | file_realtime == 0)
				{
					if (rd_Realtime.Checked == true)
						file_realtime = 1;						//realtime
					else if (rd_file.Checked == true)
					{  
						// first_append = 1 marks the next appended row as the first of the run,
						// which append_file_fast uses to add the interval and start time.
						MainForm.first_append = 1;
						file_realtime = 2;							//file
					}
					else if (rd_Both.Checked == true)
					{  
						MainForm.first_append = 1;
						file_realtime = 3;							//Both
					}
				}
				// Fast runs leave here through start_fast, so the interval check below applies
				// only to the timer-based modes.
				if (fastTrending == 1)
				{
					if (check_filename())
						start_fast();
					return;
				}
				float interval_set;
				// && binds tighter than ||: text that does not parse is rejected, and so is a
				// value of 0 or less with minutes or hours. A 0 in seconds passes here and
				// get_Interval then raises it to the minimum, for example 300 ms.
				if (btnStart.Text == "Start" && (!float.TryParse(txt_inteval.Text, out interval_set) || interval_set <= 0 && get_timer_type(comb_time_unit.Text) > 0))
				{
					System.Windows.Forms.MessageBox.Show("Please enter the interval time.", "Interval Time", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Exclamation);
					return;
				}
	
				switch (file_realtime)
				{  
					case 1:		//realtime
						switch(btnStart.Text)
						{
							case "Start":
								init_realtime_data();
								// get_Interval also copies the value into
								// MainForm.remote_trend_time.Interval as a side effect.
								time_res.Interval = get_Interval(get_timer_type(comb_time_unit.Text), float.Parse(txt_inteval.Text));
								Get_selected_CH_ID();								
								time_res.Start();
								// Elapsed is attached on each Start and detached on each Stop, so
								// one run has exactly one handler.
								time_res.Elapsed +=new System.Timers.ElapsedEventHandler(this.time_res_Elapsed);
								btnStart.Text = "Stop";
								break;
						
							case "Stop":
								time_res.Stop();
								time_res.Elapsed -=new System.Timers.ElapsedEventHandler(this.time_res_Elapsed);
								btnStart.Text = "Start";
								break;
					
						}
						break;
					case 2:		//file
						switch(btnStart.Text)
						{
							case "Start":
								if (txtFileName.Text != "")
								{
									clsGlobal.trending_file_name = txtFileName.Text;
									// After the header is written, MainForm's timer takes over the
									// sampling; this form draws no curve in file-only mode.
									save_to_file();
									Get_selected_CH_ID();
									MainForm.remote_trend_time.Interval = get_Interval(get_timer_type(comb_time_unit.Text), float.Parse(txt_inteval.Text));
									MainForm.remote_trend_time.Start();
									// remote_trending_on lets a reopened window show Stop and the
									// channels being logged.
									MainForm.remote_trending_on = ON;
									btnStart.Text = "Stop";
								}
								else
								{
									System.Windows.Forms.MessageBox.Show("Please enter the file name.", "enter the file name", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Exclamation);
								}
								break;
						
							case "Stop":
								MainForm.remote_trend_time.Stop();
								btnStart.Text = "Start";
								MainForm.remote_trending_on = OFF;
								break;
					
						}
						break; 

					// Modes 3 and 4 share this path. Here time_res drives the reads and update_res
					// appends each sample to the file as well as plotting it.
					case 3:		//Both realtime, file
					case 4:
						switch(btnStart.Text)
						{
							case "Start":
								if (txtFileName_both.Text != "")
								{
									clsGlobal.trending_file_name = txtFileName_both.Text;
									save_to_file();
									init_realtime_data();
									time_res.Interval = get_Interval(get_timer_type(comb_time_unit.Text), float.Parse(txt_inteval.Text));
									MainForm.remote_trend_time.Interval = time_res.Interval;
									Get_selected_CH_ID();
									time_res.Start();
									time_res.Elapsed +=new System.Timers.ElapsedEventHandler(this.time_res_Elapsed);
									btnStart.Text = "Stop";
								}
								else
								{
									System.Windows.Forms.MessageBox.Show("Please enter the file name.", "enter the file name", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Exclamation);
								}
								break;
						
							case "Stop":
								time_res.Stop();
								time_res.Elapsed -=new System.Timers.ElapsedEventHandler(this.time_res_Elapsed);
								btnStart.Text = "Start";
								break;
						}
						break; 
				} 
			} //new code 20070828
		}

		private void time_res_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
		{
			GetAIRes();
		}

		private void GetAIRes()
		{
			// One read of AIResBytes from the start of the result block; the reply is handled by
			// clsComm_AI_res through OnComm.
			clsGlobal.Modbus_comm.verReadWrite(clsGlobal.curSID, clsModbus.curraddr("AI_Result_start"), AIResBytes, (byte)cmdDir.READ, new byte[0]);
			// Each request adds one subscription, and res_count tracks how many are still waiting
			// for a reply.
			clsGlobal.Modbus_comm.clsComm.OnComm +=new System.EventHandler(this.clsComm_AI_res);
			res_count ++;
		}

		private void clsComm_AI_res(object sender, System.EventArgs e)
		{
			// Unsubscribes first, so each request's handler runs once.
			clsGlobal.Modbus_comm.clsComm.OnComm -=new System.EventHandler(this.clsComm_AI_res);
			res_count--;	
			update_res();
		}

		private void update_res()
		{
			int i, t_v;
			int j =0;
			// Waits delay_test ms before reading the port input buffer.
			System.Threading.Thread.Sleep(clsGlobal.delay_test);

			if (clsGlobal.Modbus_comm.clsComm.InBufferCount > 0)
			{
				buff = (byte[])clsGlobal.Modbus_comm.clsComm.Input;		// response : SID func addr data1 data2... , start addr bytes+3
				if (clsGlobal.Modbus_comm.IsValidResp(buff, clsGlobal.curSID) == 0)
				{
					for (i=0; i<MAX_TREND_ITEMS; i++)
					{
						if (clsGlobal.selcted_CH_ID[i] !=255)
						{
							// Each channel occupies 4 bytes after a 3-byte response header;
							// channel 5, for example, is read from bytes 23 to 26.
							j = (byte)(clsGlobal.selcted_CH_ID[i]*4)+3;
							t_v = (int)clsTools.Bytes_to_Word32(buff[j],buff[j+1],buff[j+2],buff[j+3]);
							clsGlobal.Analog_data[clsGlobal.selcted_CH_ID[i]] = t_v;
							// The decoded value is stored both in the global analog table and in
							// the slot's trending item, which new_dot_to_array reads.
							clsGlobal.trending_item[i].res_v = clsGlobal.Analog_data[clsGlobal.selcted_CH_ID[i]];
						}
					}
	
					// Mode 1 only plots; modes 3 and 4 also append to the file, and mode 3 becomes
					// 4 after its first sample.
					switch (file_realtime)
					{
						case 1:		//realtime
							update_graph_data();
							this.Refresh(); 
							break;
						
						case 3:		//both
						case 4:
							clsGlobal.Tools.append_data_file();
							update_graph_data();
							this.Refresh();
							file_realtime = 4;
							break;
						}			
				}
			}
		}
		
		private void save_to_file()
		{
			try
			{
				int show_count =(fastTrending == 0)? MAX_TREND_ITEMS : fast_trend_num ;
				// Opens without append, so any earlier contents of the file are replaced by the
				// header line.
				StreamWriter sw  = new StreamWriter(clsGlobal.trending_file_name);
				for (int i=0; i < show_count; i++)
				{
					// Header columns are the chosen combo texts for the active slots, followed by
					// "Interval Timer" and "Start Time".
					sw.Write(comb_ID[i].Text);
					sw.Write(",");
				}
				sw.Write("Interval Timer");
				sw.Write(",");
				sw.Write("Start Time");
				sw.Write(sw.NewLine);
				sw.Close();
			}
			catch
			{
			}
		}

		private void rd_file_CheckedChanged(object sender, System.EventArgs e)
		{
			// This handler runs both when File becomes checked and when it is unchecked; the else
			// branch puts the graph panel back.
			if (rd_file.Checked)
			{
				this.pal_file.BringToFront();
				this.pal_file.Visible = true;
				trending_type = (byte)r_type.FILE;

				btnScalType.Visible = false;
				btnDatapt.Visible = false;
				txtFileName_both.Visible = false;
				btnSave_both.Visible = false;
			}
			else
			{
				pal_data.BringToFront();
				pal_data.Visible = true;
				btnScalType.Visible = true;
				btnDatapt.Visible = true;
				pal_file.Visible = false;
			}
		}

		private void rd_Realtime_CheckedChanged(object sender, System.EventArgs e)
		{
			// Also tests rd_Both, so the graph panel stays visible when Real Time is unchecked
			// because Both was chosen.
			if (rd_Realtime.Checked == true | rd_Both.Checked == true)
			{
				this.pal_data.BringToFront();
				this.pal_data.Visible = true;
				trending_type = (byte)r_type.REAL_TIME;

				btnScalType.Visible = true;
				btnDatapt.Visible = true;
				pal_file.Visible = false;
			}
			else
			{
				pal_file.BringToFront();
				pal_file.Visible = true;
				btnScalType.Visible = false;
				btnDatapt.Visible = false;
			}
		}

		private void frmRemote_Trending_View_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{}

		private void btnSaveAs_Click(object sender, System.EventArgs e)
		{
			saveFileDialog1.Filter = "CSV File(*.csv) | *.csv";
			// The chosen path is stored globally as well, so it becomes the default name for the
			// next run.
			if (saveFileDialog1.ShowDialog(this) == DialogResult.OK) 
			{
				txtFileName.Text = saveFileDialog1.FileName;
				clsGlobal.trending_file_name = txtFileName.Text;
			}
		}

		private void res_release()
		{
            // Stops sampling and removes any OnComm handlers still waiting, so replies that arrive
            // after the window closes are not delivered to it.
            if (fastTrending == 1)
            {
                fast_timer.Stop();
                time_res.Elapsed -= new System.Timers.ElapsedEventHandler(this.fast_timer_Elapsed);
                if (res_count_fast > 0)
                {
                    for (int i = 0; i < res_count_fast; i++)
                    {
                        clsGlobal.Modbus_comm.clsComm.OnComm -= new System.EventHandler(this.clsComm_AI_fast);
                    }
                }
                if (sw_fast != null)
                    sw_fast.Close();
            }
            else if (btnStart.Text == "Stop" & file_realtime != 2)
            {
                time_res.Stop();
                time_res.Elapsed -= new System.Timers.ElapsedEventHandler(this.time_res_Elapsed);
                if (res_count > 0)
                {
                    for (int i = 0; i < res_count; i++)
                    {
                        clsGlobal.Modbus_comm.clsComm.OnComm -= new System.EventHandler(this.clsComm_AI_res);
                    }
                }
            }
		}

		private void frmRemote_Trending_View_Closed(object sender, System.EventArgs e)
		{
			//new code 20070828
			if (clsGlobal._connect > 0)
			{
				res_release();
			}
			// Reads the final channel and scale choices even when not connected, so save_setting
			// stores what is on screen.
			Get_selected_CH_ID();

			save_setting();
		}

		private void update_graph_data()
		{
			new_dot_to_array();
		}
        
		private void draw_cur(System.Drawing.Graphics g, byte onPrint)
		{
			if (clsGlobal._connect == 0) return;
			// Every stored sample of slot i becomes point j at x = X_X_Start + V_X_step*j; with
			// X_X_Start 50 and step 5, sample 10 lands at x 100.
			int offset = onPrint==OFF ? 0 : BASE_LOC;

			int cur_v, file_v;
			int draw_count = trend_dot_array.Count;
		
			int show_count =(fastTrending == 0)? MAX_TREND_ITEMS : fast_trend_num ;

			// Pens are created only for slots that hold a channel; empty slots are skipped.
			Pen[] myPen = new Pen[show_count]; 
			for (int i=0; i< show_count; i++)
			{
				if (clsGlobal.selcted_CH_ID[i] != 255)
				{
					myPen[i] = new Pen(Color_Array[i], 2); 
  
					for (int j=0; j<draw_count; j++)
					{
						try
						{
							// Row j, column i of the history; the read-back box ends up showing
							// the newest value.
							file_v = ((int[])trend_dot_array[j])[i];		//저장된 자료를 꺼냄.
							txt_read[i].Text = file_v.ToString();

							cur_v = set_scale(file_v, min_array[i], max_array[i]);					// 읽은 자료값을 좌표로 바꿈.

							dw_point_arr[i].PA[j].X = X_X_Start + V_X_step*j + offset;	//dw.PA에 새 좌표 만큼 하나씩 밀어냄.
							dw_point_arr[i].PA[j].Y = cur_v + offset;
							if (data_pt_view == ON)
							{
								g.DrawEllipse(myPen[i], dw_point_arr[i].PA[j].X, dw_point_arr[i].PA[j].Y, 4, 4); 
							}
						}
						catch
						{
						}
					}

					// Points after the last sample are set to repeat it, so DrawCurve always
					// receives 100 points and the unused tail collapses onto the latest value.
					// With no samples the index is -1, that access throws and is caught, and the
					// points keep their earlier values.
					for (int j=draw_count; j<MAX_DOT_COUNT; j++)
					{
						try
						{
							dw_point_arr[i].PA[j].X = dw_point_arr[i].PA[draw_count-1].X;	
							dw_point_arr[i].PA[j].Y = dw_point_arr[i].PA[draw_count-1].Y; 
						}
						catch
						{
						}
					}
					g.DrawCurve(myPen[i], dw_point_arr[i].PA);
					myPen[i].Dispose();
				}
			}
		}
		
		private void draw_cur_fast(System.Drawing.Graphics g, byte onPrint)
		{
			if (clsGlobal._connect == 0) return;
			int offset = onPrint==OFF ? 0 : BASE_LOC;

			int j, cur_v, file_v;
			// Same drawing steps as draw_cur, but for slot 0 only, using the plain ints in
			// trend_fast_array.
			int draw_count = trend_fast_array.Count;

			Pen myPen = new Pen(Color_Array[0], 2); 
			if (clsGlobal.selcted_CH_ID[0] != 255)
			{
				for (j=0; j<draw_count; j++)
				{
					try
					{
						file_v = (int)trend_fast_array[j];		//저장된 자료를 꺼냄.
						txt_read[0].Text = file_v.ToString();

						cur_v = set_scale(file_v, min_array[0], max_array[0]);					// 읽은 자료값을 좌표로 바꿈.

						PA_fast[j].X = X_X_Start + V_X_step*j + offset;	//dw.PA에 새 좌표 만큼 하나씩 밀어냄.
						PA_fast[j].Y = cur_v + offset;
						if (data_pt_view == ON)
						{
							g.DrawEllipse(myPen, PA_fast[j].X, PA_fast[j].Y, 4, 4); 
						}
					}
					catch
					{
					}
				}
				// Repeats the last sample to fill the remaining points, as draw_cur does.
				for (j=draw_count; j<MAX_DOT_COUNT; j++)
				{
					try
					{
						PA_fast[j].X = PA_fast[draw_count-1].X;	
						PA_fast[j].Y = PA_fast[draw_count-1].Y; 
					}
					catch
					{
					}
				}
				g.DrawCurve(myPen, PA_fast);
			}
			myPen.Dispose();
		}

		private void trace_no(Graphics g)
		{
			// Used only when printing: each drawn trace gets a circle with its slot number at its
			// middle point (index 50).
			int cenPos, cen_X, cen_Y;

			Pen x_pen = new Pen(Color.Black, 1); 

			for (int i=0; i< MAX_TREND_ITEMS; i++)
			{
				if (clsGlobal.selcted_CH_ID[i] != 255)
				{
					try
					{
						cenPos = dw_point_arr[i].PA.Length/2;					//가장 중앙 지점 
						cen_X = dw_point_arr[i].PA[cenPos].X;
						cen_Y = dw_point_arr[i].PA[cenPos].Y;

						g.DrawEllipse(x_pen, cen_X-12, cen_Y-20, 20, 20); 
						g.DrawString((i+1).ToString(), new Font("Courier New", fontSize, ((System.Drawing.FontStyle)(System.Drawing.FontStyle.Regular))), Brushes.Black, cen_X-10, cen_Y-20, new StringFormat()); 
					}
					catch
					{
					}
				}
			}
		}

		private void pal_file_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
		{}

		private void display_trend_items()
		{
			// Shows the channels of the file-trend run already in progress; empty slots keep
			// whatever the combo holds.
			for (int i=0; i<MAX_TREND_ITEMS; i++)
			{
				if (clsGlobal.selcted_CH_ID[i] != 255)
				{
					comb_ID[i].Text = clsGlobal.AnalogNonCachedArray[clsGlobal.selcted_CH_ID[i]].DisplayText;
				}
			}
	   
		}

		private void new_dot_to_array()
		{
			// Takes one row holding the latest value of each active slot.
			int show_count =(fastTrending == 0)? MAX_TREND_ITEMS : fast_trend_num ; 

			int[] draw_array = new int[show_count];
			for (int i=0; i<show_count; i++)
			{
				draw_array[i] = clsGlobal.trending_item[i].res_v;		
			}

			// Keeps at most 100 rows: once full, the oldest row is removed before the new one is
			// added, so the curve scrolls left.
			if (trend_dot_array.Count < MAX_DOT_COUNT)
			{
				trend_dot_array.Add(draw_array);
			}
			else
			{
				trend_dot_array.RemoveAt(0);
				trend_dot_array.Add(draw_array);
			}
		}

		private int set_scale(int orig_v, int min_v, int max_v)
		{
			int res = 0;
			// Linear map that puts min_v on the zero line and max_v at the top of the panel, in
			// integer arithmetic; with O_Y 496, range 0..1500 and value 750, the result is 496 -
			// 248 + 0 = 248. screen_update keeps max above min.
			res = O_Y - (O_Y*orig_v/(max_v-min_v))+(O_Y*min_v/(max_v-min_v));
			return res;
		}

		private float get_X_div(int timer_type, float interval_set)
		{
			float iv_d = 0;

			switch (timer_type)
			{
				case 0: //sec
					// Seconds per division: samples shown times the interval, spread over 20
					// divisions; for example, 100 samples at 2 sec give 10, and at 2 min give 600.
					iv_d = (float)(Nu_X_max.Value - Nu_X_min.Value)*interval_set/20;
					break;
				case 1: //min
					iv_d = (float)(Nu_X_max.Value - Nu_X_min.Value)*interval_set*60/20;
					break;
				case 2: //hour
					iv_d = (float)(Nu_X_max.Value - Nu_X_min.Value)*interval_set*3600/20;
					break;
				default:
					break;
			}
			return iv_d;
		}
		//interval time (ms)
		private long get_Interval(int timer_type, float interval_set)
		{
			// Converts the interval to milliseconds; for example, 2 min gives 120000. The result
			// is also written to MainForm.remote_trend_time.Interval, and an unit index other than
			// 0..2 gives 0.
			long iv_d= 0;
			// Minimum seconds: 0.3 normally and 0.1 in fast mode on the main device, but 1.0 for
			// both on a sub-slave.
			double limit1 = (MainForm._current_sub_slave > 0) ? 1.0 : 0.3;
            double limit2 = (MainForm._current_sub_slave > 0) ? 1.0 : 0.1;

			switch (timer_type)
			{
				case 0: //sec
					// & binds tighter than |, so this reads (below limit1 and normal mode) or
					// (below limit2 and fast mode).
					if (interval_set < limit1 & fastTrending == 0 |  interval_set < limit2 & fastTrending == 1)
					{
						switch (fastTrending)
						{
							case 0 :
								System.Windows.Forms.MessageBox.Show("Minimun Interval Time is " + limit1.ToString() + " sec.", "Interval Time", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Exclamation);
								// The text box is rewritten with the minimum, so the value the
								// user sees matches the one in use; 0.05 sec in fast mode on the
								// main device becomes 100 ms.
								txt_inteval.Text = limit1.ToString();
								iv_d = (long)(limit1*1000);
								break;
							case 1:
								System.Windows.Forms.MessageBox.Show("Minimun Interval Time is" + limit2.ToString()+ " sec.", "Interval Time", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Exclamation);
								txt_inteval.Text = limit2.ToString();
								iv_d = (long)(limit2*1000);
								break;
						}
					}
					else
						iv_d = (long)(interval_set*1000);
					break;
				case 1: //min
					iv_d = (long)(interval_set*60*1000);
					break;
				case 2: //hour
					iv_d = (long)(interval_set*3600*1000);
					break;
				default:
					break;
			}
			MainForm.remote_trend_time.Interval = iv_d;
			return iv_d;
		}

		private void PaintDocument( System.Drawing.Graphics g )
		{ 
			// Prints with the same layout as the screen, shifted by BASE_LOC, and adds trace
			// numbers whenever more than one trace can be drawn.
			g.PageUnit = GraphicsUnit.Display;
			draw_XY(g, ON);
			if (fastTrending == 1)
			{
				if (fast_trend_num == 1)
					draw_cur_fast(g, ON);
				else
				{
					draw_cur(g, ON);
					trace_no(g);
				}
			}
			else
			{
				if(file_realtime == 1 | file_realtime == 4 | file_realtime == 3)
				{
					draw_cur(g, ON);
					trace_no(g);
				}
			}
		}

		private void frmRemote_Trending_View_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
		{
		}
		private void screen_update()
		{
			// Accepts a new full-scale only when it is above the current offset, and a new offset
			// only when it is below the accepted full-scale; otherwise the box is reset. With
			// 1500/0, an offset of 1600 is rejected and the box returns to 0.
			int max_screen =0, min_screen = 0;
			for (int i=0; i<MAX_TREND_ITEMS; i++)
			{
				if (txt_color_max[i].Text != "")
				{
					try
					{
						max_screen = int.Parse(txt_color_max[i].Text);
						if (max_screen > min_array[i])
							max_array[i] = max_screen;
						else
							txt_color_max[i].Text = max_array[i].ToString();
					}
					catch
					{	txt_color_max[i].Text = max_array[i].ToString();	}
				}
				if (txt_color_min[i].Text != "")
				{
					try
					{
						min_screen = int.Parse(txt_color_min[i].Text);
						if (min_screen < max_array[i])
							min_array[i] = min_screen;
						else
							txt_color_min[i].Text = min_array[i].ToString();
					}
					catch
					{	txt_color_min[i].Text = min_array[i].ToString();	}
				}
			}
		}

		private void btnRefresh_Click(object sender, System.EventArgs e)
		{
			screen_update();
		}

        private void rd_Both_CheckedChanged(object sender, System.EventArgs e)
        {
            if (rd_Both.Checked == true)
            {
                this.pal_data.BringToFront();
                this.pal_data.Visible = true;
                this.pal_file.Visible = false;
                this.trending_type = (byte)r_type.BOTH;
                this.txtFileName_both.Visible = true;
                this.btnScalType.Visible = true;
                this.btnDatapt.Visible = true;
                this.btnSave_both.Visible = true;
            }
            else
            {
                this.pal_file.BringToFront();
                this.pal_file.Visible = true;
                this.btnScalType.Visible = false;
                this.btnDatapt.Visible = false;
            }
        }

		private void btnSave_both_Click(object sender, System.EventArgs e)
		{
			txtFileName_both.Visible = true;
			saveFileDialog1.Filter = "CSV File(*.csv) | *.csv";
			if (saveFileDialog1.ShowDialog(this) == DialogResult.OK) 
			{
				txtFileName_both.Text = saveFileDialog1.FileName;
				clsGlobal.trending_file_name = txtFileName_both.Text;
			}
		}

		private void btnClose_Click(object sender, System.EventArgs e)
		{
			this.Close();
		}

		private void btnScalType_Click(object sender, System.EventArgs e)
		{
			if (scal_full == ON)
				scal_full = OFF;
			else
				scal_full = ON;
		}

		private void btnDatapt_Click(object sender, System.EventArgs e)
		{
			if (data_pt_view == ON)
				data_pt_view = OFF;
			else
				data_pt_view = ON;
			Refresh();
		}

		private void btnHelp_Click(object sender, System.EventArgs e)
		{
			Help.ShowHelp(this, helpProvider1.HelpNamespace);
		}

		private void Nu_X_max_ValueChanged(object sender, System.EventArgs e)
		{
			// Clamps to 10..100, recomputes the geometry, then derives the span. init_data uses
			// the old step_count, so V_X_step is recomputed below from the new span.
			if (Nu_X_max.Value > MAX_DOT_COUNT)
			{
				Nu_X_max.Validate();
				Nu_X_max.Value = MAX_DOT_COUNT;
			}
			if (Nu_X_max.Value < 10)
			{
				Nu_X_max.Validate();
				Nu_X_max.Value = 10;
			}

			init_data();
			step_count = (byte)(Nu_X_max.Value - Nu_X_min.Value);

			// A span under 10 raises Nu_X_max.Minimum to offset + 10, which pulls the value up and
			// raises this event again; otherwise the offset box's maximum follows, and with width
			// 568 a span of 40 gives a step of 518/40 = 12.
			if (step_count < 10)
			{
				Nu_X_max.Validate();
				Nu_X_max.Minimum = Nu_X_min.Value + 10;
			}
			else
			{
				Nu_X_min.Maximum = Nu_X_max.Value - 10;
				V_X_step = X_X_End/step_count;  
				screen_update();
			}
			Refresh();
		}

		private void Nu_X_min_ValueChanged(object sender, System.EventArgs e)
		{
			// Clamps the offset to 0..90, then keeps the span at 10 or more by adjusting the other
			// box's limit, in the same way as the full-scale handler.
			if (Nu_X_min.Value < 0)
			{
				Nu_X_min.Validate();
				Nu_X_min.Value = 0;
			}
			if (Nu_X_min.Value > 90)
			{
				Nu_X_min.Validate();
				Nu_X_min.Value = 90;
			}
			step_count = (byte)(Nu_X_max.Value - Nu_X_min.Value);

			if (step_count < 10)
			{
				Nu_X_min.Validate();
				Nu_X_min.Maximum = Nu_X_max.Value - 10;
			}
			else
			{
				Nu_X_max.Minimum= Nu_X_min.Value+10;
				V_X_step = X_X_End/step_count;  
				screen_update();
			}
			Refresh();
		}

		private void frmRemote_Trending_View_ValueChanged(object sender, System.EventArgs e)
		{
			screen_update();
		}

		private void txt_inteval_TextChanged(object sender, System.EventArgs e)
		{		}

		protected void PrintPageEventHandler(object sender, System.Drawing.Printing.PrintPageEventArgs ev) 
		{
			// The whole plot is drawn on one page.
			Graphics graphicsObj = ev.Graphics;      
			PaintDocument(graphicsObj);      
			ev.HasMorePages = false;
		}


		private void menu_preview_Click(object sender, System.EventArgs e)
		{
			// Print preview 
			System.Drawing.Printing.PrintDocument doc = new System.Drawing.Printing.PrintDocument(); 
			doc.PrintPage += new System.Drawing.Printing.PrintPageEventHandler(this.PrintPageEventHandler);
			// Preview defaults to portrait and print to landscape, but stored Page Setup settings
			// replace either default.
			doc.DefaultPageSettings.Landscape = false;
			if (storedPageSettings != null) 
			{
				doc.DefaultPageSettings = storedPageSettings;
			}
			System.Windows.Forms.PrintPreviewDialog preview = new System.Windows.Forms.PrintPreviewDialog(); 
			preview.Document = doc;
			preview.ShowDialog();
		}

		private void menu_page_Click(object sender, System.EventArgs e)
		{
			try 
			{
				System.Windows.Forms.PageSetupDialog psd = new System.Windows.Forms.PageSetupDialog();
				// The settings object is created on first use and edited in place by the dialog,
				// so later previews and prints pick up the changes.
				if (storedPageSettings == null) 
				{
					storedPageSettings = new System.Drawing.Printing.PageSettings();
				}
				psd.PageSettings = storedPageSettings;
				psd.ShowDialog();
			}
			catch (System.Exception excptn) 
			{ System.Windows.Forms.MessageBox.Show(excptn.Message);
			} 
		}

		private void menu_print_Click(object sender, System.EventArgs e)
		{
			try 
			{
				System.Drawing.Printing.PrintDocument doc = new System.Drawing.Printing.PrintDocument();     
				doc.PrintPage += new System.Drawing.Printing.PrintPageEventHandler(this.PrintPageEventHandler);
				doc.DefaultPageSettings.Landscape = true;
                if (storedPageSettings != null)
                {
                    doc.DefaultPageSettings = storedPageSettings;
                }
                System.Windows.Forms.PrintDialog pd = new System.Windows.Forms.PrintDialog();
				pd.Document = doc;
				System.Windows.Forms.DialogResult result = pd.ShowDialog();    
				if (result == System.Windows.Forms.DialogResult.OK) 
				{
					doc.Print();
				}
			}
			catch (System.Exception excptn) 
			{  System.Windows.Forms.MessageBox.Show(excptn.Message,"ERROR", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Exclamation);
			} 
		}

		private void chkFast_CheckedChanged(object sender, System.EventArgs e)
		{
			// Fast mode reads at most slots 0 and 1, so slots 2..7 are disabled while it is on.
			if (chkFast.Checked)
			{
				fastTrending = 1;
				set_display(false);
			}
			else
			{
				fastTrending = 0;
				set_display(true);
			}
		}

		private void set_display(bool bEnable)
		{
			// Covers slots 2 to 7, the ones fast mode does not read.
			for (int i = 2; i < 8 ; i ++)
			{
				lab_color[i].Enabled = bEnable;
				txt_color_max[i].Enabled = bEnable;
				txt_color_min[i].Enabled = bEnable;
				txt_read[i].Enabled = bEnable;
				comb_ID[i].Enabled = bEnable;
			}
		}

		private void fast_timer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
		{
			// Each tick begins with the first fast channel: 4 registers at fast_addr/2, so byte
			// address 200 becomes register 100.
			fast_start = 0; 
			clsGlobal.Modbus_comm.RegRead((short)(fast_addr/2), 4);
			// One subscription per tick; it stays attached across both reads of a two-channel
			// tick.
			clsGlobal.Modbus_comm.clsComm.OnComm +=new System.EventHandler(this.clsComm_AI_fast);
			res_count_fast ++;
		}

		private void clsComm_AI_fast(object sender, System.EventArgs e)
		{
			// Two-channel chain: the first reply is stored for slot 0, then fast_start becomes 1
			// and the second channel is read. That reply, or the only reply for a single channel,
			// reaches the else branch, which detaches the handler.
			if (fast_trend_num > 1 & fast_start == 0)
			{ 
				update_res_fast();
				fast_start ++;
				clsGlobal.Modbus_comm.RegRead((short)(fast_addr_1/2), 4);
			}
			else
			{
				clsGlobal.Modbus_comm.clsComm.OnComm -=new System.EventHandler(this.clsComm_AI_fast);
				res_count_fast --; 
				update_res_fast();
			}		
		}

		private void update_res_fast()
		{
			int  t_v;
			int j =3;
			// Requires more than 7 bytes in the buffer; the value is taken from the 4 bytes after
			// the 3-byte header.
			if (clsGlobal.Modbus_comm.clsComm.InBufferCount > j + 4)
			{
				buff = (byte[])clsGlobal.Modbus_comm.clsComm.Input;		// response : SID func addr data1 data2... , start addr bytes+3
				t_v = (int)clsTools.Bytes_to_Word32(buff[j],buff[j+1],buff[j+2],buff[j+3]);

				clsGlobal.Analog_data[clsGlobal.selcted_CH_ID[fast_start]] = t_v;
				if (clsGlobal.selcted_CH_ID[fast_start] !=255)
				{
					clsGlobal.trending_item[fast_start].res_v = clsGlobal.Analog_data[clsGlobal.selcted_CH_ID[fast_start]];
				}
				// One channel feeds trend_fast_array on every reply; two channels add a row to
				// trend_dot_array only after the second reply, so both slots are current. Either
				// way the row is appended to the file unless the run is plot-only.
				if (fast_trend_num == 1)
				{
					update_graph_data_fast();
					if (file_realtime != 1)
						append_file_fast();
					this.Refresh(); 
				}
				else
				{
					if (fast_start > 0 | fast_trend_num < 2)
					{
						update_graph_data();
						if (file_realtime != 1)
							append_file_fast();
						this.Refresh();
					}
				}
			}
		}

		private void update_graph_data_fast()
		{
			int draw_array = clsGlobal.trending_item[0].res_v;
	
			// Capped at 100 values, with the oldest dropped first, just like the row buffer.
			if (trend_fast_array.Count < MAX_DOT_COUNT)
			{
				trend_fast_array.Add(draw_array);
			}
			else
			{
				trend_fast_array.RemoveAt(0);
				trend_fast_array.Add(draw_array);
			}
		}

		
		public void append_file_fast()
		{
			int i;
			// On the first row of a run the file is opened in append mode after the header from
			// save_to_file, and the row also records the interval in ms and the start date and
			// time; later rows hold only the values.
			if (MainForm.first_append == 1)			
			{    
				
				sw_fast  = new StreamWriter(clsGlobal.trending_file_name, true);	//Create a file.
				for (i=0; i < fast_trend_num; i++)
				{   
					try
					{	sw_fast.Write(clsGlobal.trending_item[i].res_v.ToString());		}
					catch
					{}
					sw_fast.Write(",");
				}
				sw_fast.Write(MainForm.remote_trend_time.Interval.ToString()+"ms");
				sw_fast.Write(",");
				sw_fast.Write(System.DateTime.Now.ToShortDateString() + "; " + System.DateTime.Now.ToShortTimeString());
				MainForm.first_append = 0;
			}
			else
			{
				for (int j=0; j < fast_trend_num; j ++)
				{
					try
					{	sw_fast.Write(clsGlobal.trending_item[j].res_v.ToString());	}
					catch
					{	}
					sw_fast.Write(",");
				}
			}
			// Each call ends its row with a newline; the writer stays open until Stop or close.
			sw_fast.Write(sw_fast.NewLine); 
		}
	}


}
