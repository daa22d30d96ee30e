/*
 * Polls a Modbus slave on a timer and draws the plant as a row of generator controls, each joined
 * by a drawn switch to a common load line, beside relay LEDs, total generator readings, utility
 * gauges and a clock. Load reads system data and starts the clsPM_CFG_ALL request, whose callbacks
 * prom_1 and prom_all advance the progress bar and start polling. Each PM_time tick calls
 * GetPM_status, whose OnComm handler parses the reply, refreshes the display, then chains the
 * utility and clock reads. set_abort(1) stops the timer and detaches pending reply handlers, and
 * set_abort(0) resumes them. Every click that opens a dialog or writes to the device is wrapped in
 * that pair. Clicking a generator opens a front panel or BiFuel child form, and their close
 * handlers save and restore configuration through cfg_backup and back_mem.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Threading;
using clsMPS_Config;

namespace Calveria
{
	public class frmMPS : System.Windows.Forms.Form
	{
		/// <summary>
		/// Index of this form's slot in clsGlobal.w_reg; set_abort sets its open and active flags
		/// there, while slots 1 and 4 are read to tell whether the front panel or BiFuel child form
		/// is open.
		/// </summary>
		public byte FORMID = 2;
		/// <summary>
		/// Minimum generator control size for Set_Gen_Size; Gen_Base_H is also the fixed vertical
		/// gap Get_size_data leaves below the controls.
		/// </summary>
		private const int Gen_Base_W = 110;
		private const int Gen_Base_H = 120;
		/// <summary>
		/// Status requests sent by GetPM_status whose OnComm handler has not yet run; release_res
		/// detaches that many handlers, and PM_time_Tick treats a value above 10 as lost
		/// communication.
		/// </summary>
		private int res_count = 0;

		/// <summary>
		/// With minimum and maximum both 120, generator height always ends at 120, while width is
		/// clamped to 110..120.
		/// </summary>
		private const int Gen_MAX_H = 120;
		private const int Gen_MAX_W = 120;
		/// <summary>
		/// X offset of the first generator control, chosen by set_base_loc from the generator
		/// count.
		/// </summary>
		private int BASE_LOC = 30;

		private const byte CONTACT_AJUST = 5;
		/// <summary>
		/// Diameter of the contact dots in draw_switch; switch_H is the vertical distance from the
		/// top dot to the bottom dot.
		/// </summary>
		private const byte switch_R = 10;
		private const byte switch_H = 35;
		/// <summary>
		/// Register bytes requested for the clock; the RTC handler accepts only a reply of RTC_LEN
		/// + MB_H_CRC_LEN = 13 bytes.
		/// </summary>
		private const byte RTC_LEN = 8;    
		/// <summary>
		/// Non-data bytes in a reply, used in length checks; status, utility and clock replies are
		/// parsed from MB_H_CRC_LEN - 2 = 3.
		/// </summary>
		private const byte MB_H_CRC_LEN = 5;
		/// <summary>
		/// Sizes each per-generator array, fixes how many entries update_ram reads per block, and
		/// caps the count btnConfig_Click accepts.
		/// </summary>
		public const byte MAX_NUM_GENS = 10;
		
		#region MPS_Config
		//MPS variables
		public byte _bload = 0;
		/// <summary>
		/// Static, so every instance shares it; the configured generator count that drives layout,
		/// drawing and the display loops.
		/// </summary>
		public static byte _numberof_gen = 0;
		/// <summary>
		/// While 1, PM_time_Tick sends no new status request.
		/// </summary>
		public byte _abort = 0;
		#endregion

		/// <summary>
		/// How many generator controls are currently on the form; updateScreen compares it to
		/// _numberof_gen to add or remove controls.
		/// </summary>
		private byte old_gen_no;
		/// <summary>
		/// One control per generator slot, indexed from 0; only the first _numberof_gen entries are
		/// created.
		/// </summary>
		private userGen[] g1;
		/// <summary>
		/// Center x of each generator's switch, set by set_switch_position from the controls'
		/// locations.
		/// </summary>
		private int[] switch_pos;
		private int switch_y_pos;
		private int gen_y_pos;
		private int load_y_pos;
		private int Gen_W;
		private int Gen_H;
		/// <summary>
		/// Totals for all generators, taken from the start of the status reply by update_ram; power
		/// factor is held times 100.
		/// </summary>
		private short gen_kw;
		private short gen_pf;
		private short gen_volts;
		private short gen_amps;
		private byte gen_leading;
		/// <summary>
		/// Eight relay flags in one byte, read from the status reply; the properties below each
		/// test one bit.
		/// </summary>
		private byte relay_states;
		/// <summary>
		/// Bit i set means generator i's switch is drawn closed in red and counted in
		/// running_gen_count.
		/// </summary>
		private short g_sw;
		private short g_shutdown;
		/// <summary>
		/// Last status reply, kept so update_ram can parse it after the handler validates it.
		/// </summary>
		private byte[] buff_recv;
		/// <summary>
		/// Utility readings from Receive_Util_data; util_pf is held times 100, so 85 displays as
		/// 0.85.
		/// </summary>
		private int util_kw;
		private int util_pf;
		private int util_volts;
		private int util_amps;
		private byte[] buff;
		/// <summary>
		/// Shared by the front panel LED read and GetSys_plus_Data, which both parse it right after
		/// receiving.
		/// </summary>
		private byte[] recv_buff;

		/// <summary>
		/// Bits 0x01 through 0x80 map in order to the eight properties, and SC_led_display paints
		/// them onto led_SC1 through led_SC8.
		/// </summary>
		private bool relay_Permissive1
		{
			get { return (relay_states & 0x01) != 0; }
		}
		private bool relay_Permissive2
		{
			get { return (relay_states & 0x02) != 0; }
		}
		private bool relay_Permissive3
		{
			get { return (relay_states & 0x04) != 0; }
		}
		private bool relay_LoadShed1
		{
			get { return (relay_states & 0x08) != 0; }
		}
		private bool relay_LoadShed2
		{
			get { return (relay_states & 0x10) != 0; }
		}
		private bool relay_LoadShed3
		{
			get { return (relay_states & 0x20) != 0; }
		}
		private bool relay_AllGeneratorsRunning
		{
			get { return (relay_states & 0x40) != 0; }
		}
		private bool relay_ExerciseWithTransfer
		{
			get { return (relay_states & 0x80) != 0; }
		}

		//Meter variables
		public struct m_struct
		{
			public float center_x;
			public float center_y;
			public float min_x;
			public float min_y;
			public float max_x;
			public float max_y;
			/// <summary>
			/// Full-scale value printed at the gauge's lower right mark; the needle code scales
			/// readings against it.
			/// </summary>
			public int max_v;
			public int mid_v;
			public float v_X;
			public float v_Y;
		}
		/// <summary>
		/// Gauge settings recomputed by init_m_pro whenever the voltage or CT data may have
		/// changed.
		/// </summary>
		public m_struct m_voltage;
		public m_struct m_amps;
		public m_struct m_kw;
		/// <summary>
		/// Scratch values for one needle, rebuilt on every paint.
		/// </summary>
		private struct m_display
		{
			public int read_v;
			public int m_X;
			public int m_Y;
			public int v_max;
			public int v_mid;
			
		}
		
		//SC variables
		private byte[] back_mem;
		/// <summary>
		/// Per-generator values from the status reply; index i is generator i + 1.
		/// </summary>
		private short[] g_kw = new short[MAX_NUM_GENS];
		private short[] g_pf = new short[MAX_NUM_GENS];
		/// <summary>
		/// Raw status codes from the reply; set_gen_status derives g_running, g_auto_led, g_alarm
		/// and g_comm_fault from them.
		/// </summary>
		private byte[] g_sys_status = new byte[MAX_NUM_GENS];
		private byte[] g_run_status = new byte[MAX_NUM_GENS];
		private byte[] g_running = new byte[MAX_NUM_GENS]; 
		private byte[] g_auto_led = new byte[MAX_NUM_GENS]; 
		private byte[] g_alarm = new byte[MAX_NUM_GENS]; 
		private byte[] g_comm_fault = new byte[MAX_NUM_GENS];
		/// <summary>
		/// Panel type read from a generator when its detail form is opened; 255 means no usable
		/// answer.
		/// </summary>
		private byte[] g_panelType = new byte[MAX_NUM_GENS];
		/// <summary>
		/// 1-based number of the generator whose child form is open, 0 when none; the close
		/// handlers use it as the back_mem slot.
		/// </summary>
		private static byte selected_gen = 0;
		/// <summary>
		/// 1 while the front panel child form is open; sub_open_Bifuel does the same for the BiFuel
		/// form.
		/// </summary>
		private byte sub_open_F = 0;
		private byte sub_open_Bifuel = 0;
		/// <summary>
		/// Counts panel type attempts in DisplayGenForm and is reset to 0 after the loop.
		/// </summary>
		private short retry_count = 0;
		private int res_count_RTC;
		/// <summary>
		/// The utility read starts at the average current tag and spans up to the frequency tag
		/// plus 4 bytes, so the last 32-bit value is included.
		/// </summary>
		private uint PM_util_data_addr = (uint)clsGlobal.vtag("AI_Bus_AVG_Curr_RMS");
		private byte PM_util_data_len = (byte)(clsGlobal.vtag("AI_Bus_Freq") - clsGlobal.vtag("AI_Bus_AVG_Curr_RMS") + 4);
		/// <summary>
		/// Byte distances between consecutive utility tags, so Receive_Util_data can step through
		/// the reply in the device's register order.
		/// </summary>
		private int A_V_step = (int)(clsGlobal.vtag("AI_Bus_AVG_Volt_RMS") - clsGlobal.vtag("AI_Bus_AVG_Curr_RMS"));
		private int V_KW_step = (int)(clsGlobal.vtag("AI_Bus_Total_KW") - clsGlobal.vtag("AI_Bus_AVG_Volt_RMS"));
		private int KW_PF_step = (int)(clsGlobal.vtag("AI_Bus_Total_PF") - clsGlobal.vtag("AI_Bus_Total_KW"));

		#region Design variables
		private System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.Label lab_Load;
		private System.Windows.Forms.Timer PM_time;
		private System.Windows.Forms.Label lab_clock;
		private System.Windows.Forms.ProgressBar progressBar1;
		private System.Windows.Forms.Label PM_alarm;
		private System.Windows.Forms.PictureBox pictureBox1;
        private System.Windows.Forms.Button btnConfig;
		private System.Windows.Forms.Button btnHelp;
		private System.Windows.Forms.HelpProvider helpProvider1;
		private System.Windows.Forms.PictureBox pic_sw;
		private System.Windows.Forms.GroupBox groupBox2;
		private System.Windows.Forms.Label led_SC8;
		private System.Windows.Forms.Label led_SC7;
		private System.Windows.Forms.Label led_SC6;
		private System.Windows.Forms.Label led_SC5;
		private System.Windows.Forms.Label led_SC4;
		private System.Windows.Forms.Label led_SC3;
		private System.Windows.Forms.Label led_SC2;
		private System.Windows.Forms.Label led_SC1;
		private System.Windows.Forms.Label label14;
		private System.Windows.Forms.Label label13;
		private System.Windows.Forms.Label label10;
		private System.Windows.Forms.Label label11;
		private System.Windows.Forms.Label label12;
		private System.Windows.Forms.Label label9;
		private System.Windows.Forms.Label label8;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label6;
		private System.Windows.Forms.Label label7;
		private System.Windows.Forms.Label label15;
		private System.Windows.Forms.Label labA1;
		private System.Windows.Forms.Label labV1;
		private System.Windows.Forms.Label labP2;
		private System.Windows.Forms.Label labP1;
		private System.Windows.Forms.GroupBox groupBox3;
		private System.Windows.Forms.Panel panel2;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Panel pal_pf;
		private System.Windows.Forms.Label labP2_util;
		private System.Windows.Forms.Panel panel5;
		private System.Windows.Forms.Label label18;
		private System.Windows.Forms.Label label20;
		private System.Windows.Forms.Panel pal_kw;
		private System.Windows.Forms.Label labP1_util;
		private System.Windows.Forms.Panel panel3;
		private System.Windows.Forms.Panel pal_v;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Label label16;
		private System.Windows.Forms.Label labV1_util;
		private System.Windows.Forms.Panel panel4;
		private System.Windows.Forms.Label label17;
		private System.Windows.Forms.Label Amps;
		private System.Windows.Forms.Panel pal_a;
		private System.Windows.Forms.Label labA1_util;
		private System.Windows.Forms.PictureBox picOff;
		private System.Windows.Forms.PictureBox picMan;
		private System.Windows.Forms.PictureBox picAuto;
		private System.Windows.Forms.Label label25;
		private System.Windows.Forms.Label label24;
		private System.Windows.Forms.Label label23;
		private System.Windows.Forms.Button btnAlarm_reset;
        private System.Windows.Forms.Button btnAlarm_ACK;
        private System.Windows.Forms.Button btnPrint;
		private System.Windows.Forms.Timer run_timer;
		/// <summary>
		/// Created in init_back_cfg; holds the main and per-generator configuration copies restored
		/// when child forms open and close.
		/// </summary>
		public clsBackup cfg_backup;

		/// <summary>
		/// The most recently created front panel child form; f2 holds the BiFuel one. Both are
		/// created in DisplayGenForm.
		/// </summary>
		public frmFPanelForm f1;
		public frmBiFuel	 f2;

		/// <summary>
		/// Counted in draw_switch on each paint; it colours the load line and enables the Transfer
		/// and Stop button.
		/// </summary>
		private int running_gen_count;
        private Button btnStartAndTransfer;
        private Button btnTransferAndStop;
        private Label lab_Type;
		#endregion Design
        private Label lab_no_gen;

		/// <summary>
		/// Arrays are sized for MAX_NUM_GENS up front; controls are created later once the count is
		/// known.
		/// </summary>
		public frmMPS()
		{
			InitializeComponent();

			this.Icon =  clsGlobal.main_form.Icon;
			helpProvider1.HelpNamespace = clsGlobal.AppexePath + "help/" + "MPS_SC.html";
			g1 = new userGen[MAX_NUM_GENS];
			switch_pos = new int[MAX_NUM_GENS];
			System.Windows.Forms.ToolTip myToolTip = new System.Windows.Forms.ToolTip();
			myToolTip.SetToolTip(PM_alarm,"Click to Display Active Alarm");
			myToolTip.SetToolTip(lab_clock,"Real Time Clock, Click to Edit");
			// Dial-up links poll every 2000 ms instead of the designer's 1200 ms.
			if (frmSite.bDialup)
				PM_time.Interval = 2000;			
			// Shows the panel type name, indexed by clsGlobal.panelType.
			this.lab_Type.Text = clsGlobal.PANELTYPE_str[clsGlobal.panelType];
			
		}

		/// <summary>
		/// Sets the baseline as well as the count, so a later updateScreen sees no change until the
		/// count moves.
		/// </summary>
		public void set_current_no(byte numberof_gen)
		{
			frmMPS._numberof_gen = numberof_gen;
			old_gen_no = numberof_gen;
		}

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

		#region Designer generated code
        /// <summary>
        /// Designer layout: panel1 holds the alarm buttons, switch pictures, relay LEDs, generator
        /// totals and utility gauges; PM_time starts disabled until set_abort(0) enables it.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(frmMPS));
            this.panel1 = new System.Windows.Forms.Panel();
            this.btnTransferAndStop = new System.Windows.Forms.Button();
            this.lab_Type = new System.Windows.Forms.Label();
            this.btnStartAndTransfer = new System.Windows.Forms.Button();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.label2 = new System.Windows.Forms.Label();
            this.labA1 = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.labV1 = new System.Windows.Forms.Label();
            this.label7 = new System.Windows.Forms.Label();
            this.labP2 = new System.Windows.Forms.Label();
            this.label15 = new System.Windows.Forms.Label();
            this.labP1 = new System.Windows.Forms.Label();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.panel2 = new System.Windows.Forms.Panel();
            this.label3 = new System.Windows.Forms.Label();
            this.pal_pf = new System.Windows.Forms.Panel();
            this.labP2_util = new System.Windows.Forms.Label();
            this.panel5 = new System.Windows.Forms.Panel();
            this.label18 = new System.Windows.Forms.Label();
            this.label20 = new System.Windows.Forms.Label();
            this.pal_kw = new System.Windows.Forms.Panel();
            this.labP1_util = new System.Windows.Forms.Label();
            this.panel3 = new System.Windows.Forms.Panel();
            this.pal_v = new System.Windows.Forms.Panel();
            this.label4 = new System.Windows.Forms.Label();
            this.label16 = new System.Windows.Forms.Label();
            this.labV1_util = new System.Windows.Forms.Label();
            this.panel4 = new System.Windows.Forms.Panel();
            this.label17 = new System.Windows.Forms.Label();
            this.Amps = new System.Windows.Forms.Label();
            this.pal_a = new System.Windows.Forms.Panel();
            this.labA1_util = new System.Windows.Forms.Label();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.led_SC8 = new System.Windows.Forms.Label();
            this.led_SC7 = new System.Windows.Forms.Label();
            this.led_SC6 = new System.Windows.Forms.Label();
            this.led_SC5 = new System.Windows.Forms.Label();
            this.led_SC4 = new System.Windows.Forms.Label();
            this.led_SC3 = new System.Windows.Forms.Label();
            this.led_SC2 = new System.Windows.Forms.Label();
            this.led_SC1 = new System.Windows.Forms.Label();
            this.label14 = new System.Windows.Forms.Label();
            this.label13 = new System.Windows.Forms.Label();
            this.label10 = new System.Windows.Forms.Label();
            this.label11 = new System.Windows.Forms.Label();
            this.label12 = new System.Windows.Forms.Label();
            this.label9 = new System.Windows.Forms.Label();
            this.label8 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.pic_sw = new System.Windows.Forms.PictureBox();
            this.picOff = new System.Windows.Forms.PictureBox();
            this.picMan = new System.Windows.Forms.PictureBox();
            this.picAuto = new System.Windows.Forms.PictureBox();
            this.label25 = new System.Windows.Forms.Label();
            this.label24 = new System.Windows.Forms.Label();
            this.label23 = new System.Windows.Forms.Label();
            this.btnAlarm_reset = new System.Windows.Forms.Button();
            this.btnAlarm_ACK = new System.Windows.Forms.Button();
            this.PM_alarm = new System.Windows.Forms.Label();
            this.lab_Load = new System.Windows.Forms.Label();
            this.PM_time = new System.Windows.Forms.Timer(this.components);
            this.lab_clock = new System.Windows.Forms.Label();
            this.progressBar1 = new System.Windows.Forms.ProgressBar();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.btnConfig = new System.Windows.Forms.Button();
            this.btnHelp = new System.Windows.Forms.Button();
            this.helpProvider1 = new System.Windows.Forms.HelpProvider();
            this.btnPrint = new System.Windows.Forms.Button();
            this.run_timer = new System.Windows.Forms.Timer(this.components);
            this.lab_no_gen = new System.Windows.Forms.Label();
            this.panel1.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.groupBox3.SuspendLayout();
            this.panel2.SuspendLayout();
            this.panel5.SuspendLayout();
            this.panel3.SuspendLayout();
            this.panel4.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.panel1.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(255)), ((System.Byte)(192)), ((System.Byte)(128)));
            this.panel1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panel1.Controls.Add(this.btnTransferAndStop);
            this.panel1.Controls.Add(this.lab_Type);
            this.panel1.Controls.Add(this.btnStartAndTransfer);
            this.panel1.Controls.Add(this.groupBox1);
            this.panel1.Controls.Add(this.groupBox3);
            this.panel1.Controls.Add(this.groupBox2);
            this.panel1.Controls.Add(this.pic_sw);
            this.panel1.Controls.Add(this.picOff);
            this.panel1.Controls.Add(this.picMan);
            this.panel1.Controls.Add(this.picAuto);
            this.panel1.Controls.Add(this.label25);
            this.panel1.Controls.Add(this.label24);
            this.panel1.Controls.Add(this.label23);
            this.panel1.Controls.Add(this.btnAlarm_reset);
            this.panel1.Controls.Add(this.btnAlarm_ACK);
            this.panel1.Controls.Add(this.PM_alarm);
            this.panel1.Location = new System.Drawing.Point(7, 40);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(834, 144);
            this.panel1.TabIndex = 0;
            // 
            // btnTransferAndStop
            // 
            this.btnTransferAndStop.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(255)), ((System.Byte)(128)), ((System.Byte)(128)));
            this.btnTransferAndStop.Location = new System.Drawing.Point(360, 0);
            this.btnTransferAndStop.Name = "btnTransferAndStop";
            this.btnTransferAndStop.Size = new System.Drawing.Size(67, 32);
            this.btnTransferAndStop.TabIndex = 115;
            this.btnTransferAndStop.TabStop = false;
            this.btnTransferAndStop.Text = "Transfer and Stop";
            this.btnTransferAndStop.Visible = false;
            this.btnTransferAndStop.Click += new System.EventHandler(this.btnTransferAndStop_Click);
            // 
            // lab_Type
            // 
            this.lab_Type.Font = new System.Drawing.Font("Microsoft Sans Serif", 13.8F, System.Drawing.FontStyle.Bold | System.Drawing.FontStyle.Underline, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.lab_Type.Location = new System.Drawing.Point(100, 7);
            this.lab_Type.Name = "lab_Type";
            this.lab_Type.Size = new System.Drawing.Size(153, 28);
            this.lab_Type.TabIndex = 114;
            this.lab_Type.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // btnStartAndTransfer
            // 
            this.btnStartAndTransfer.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(255)), ((System.Byte)(128)), ((System.Byte)(128)));
            this.btnStartAndTransfer.Location = new System.Drawing.Point(280, 0);
            this.btnStartAndTransfer.Name = "btnStartAndTransfer";
            this.btnStartAndTransfer.Size = new System.Drawing.Size(67, 32);
            this.btnStartAndTransfer.TabIndex = 113;
            this.btnStartAndTransfer.TabStop = false;
            this.btnStartAndTransfer.Text = "Start and Transfer";
            this.btnStartAndTransfer.Visible = false;
            this.btnStartAndTransfer.Click += new System.EventHandler(this.btnStartAndTransfer_Click);
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.label2);
            this.groupBox1.Controls.Add(this.labA1);
            this.groupBox1.Controls.Add(this.label6);
            this.groupBox1.Controls.Add(this.labV1);
            this.groupBox1.Controls.Add(this.label7);
            this.groupBox1.Controls.Add(this.labP2);
            this.groupBox1.Controls.Add(this.label15);
            this.groupBox1.Controls.Add(this.labP1);
            this.groupBox1.Location = new System.Drawing.Point(338, 40);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(104, 97);
            this.groupBox1.TabIndex = 111;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Total Gen Power ";
            // 
            // label2
            // 
            this.label2.BackColor = System.Drawing.Color.Black;
            this.label2.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.label2.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.label2.ForeColor = System.Drawing.Color.White;
            this.label2.Location = new System.Drawing.Point(62, 74);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(35, 22);
            this.label2.TabIndex = 35;
            this.label2.Text = "A";
            this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // labA1
            // 
            this.labA1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.labA1.BackColor = System.Drawing.Color.Black;
            this.labA1.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.labA1.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.labA1.ForeColor = System.Drawing.Color.White;
            this.labA1.Location = new System.Drawing.Point(5, 74);
            this.labA1.Name = "labA1";
            this.labA1.Size = new System.Drawing.Size(55, 22);
            this.labA1.TabIndex = 34;
            this.labA1.Text = "0000";
            this.labA1.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // label6
            // 
            this.label6.BackColor = System.Drawing.Color.Black;
            this.label6.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.label6.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.label6.ForeColor = System.Drawing.Color.White;
            this.label6.Location = new System.Drawing.Point(62, 54);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(35, 22);
            this.label6.TabIndex = 33;
            this.label6.Text = "V";
            this.label6.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // labV1
            // 
            this.labV1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.labV1.BackColor = System.Drawing.Color.Black;
            this.labV1.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.labV1.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.labV1.ForeColor = System.Drawing.Color.White;
            this.labV1.Location = new System.Drawing.Point(5, 54);
            this.labV1.Name = "labV1";
            this.labV1.Size = new System.Drawing.Size(55, 22);
            this.labV1.TabIndex = 32;
            this.labV1.Text = "0000";
            this.labV1.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // label7
            // 
            this.label7.BackColor = System.Drawing.Color.Black;
            this.label7.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.label7.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.label7.ForeColor = System.Drawing.Color.White;
            this.label7.Location = new System.Drawing.Point(62, 34);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(35, 22);
            this.label7.TabIndex = 31;
            this.label7.Text = "PF";
            this.label7.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // labP2
            // 
            this.labP2.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.labP2.BackColor = System.Drawing.Color.Black;
            this.labP2.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.labP2.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.labP2.ForeColor = System.Drawing.Color.White;
            this.labP2.Location = new System.Drawing.Point(5, 34);
            this.labP2.Name = "labP2";
            this.labP2.Size = new System.Drawing.Size(55, 22);
            this.labP2.TabIndex = 30;
            this.labP2.Text = "0000";
            this.labP2.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // label15
            // 
            this.label15.BackColor = System.Drawing.Color.Black;
            this.label15.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.label15.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.label15.ForeColor = System.Drawing.Color.White;
            this.label15.Location = new System.Drawing.Point(62, 14);
            this.label15.Name = "label15";
            this.label15.Size = new System.Drawing.Size(35, 22);
            this.label15.TabIndex = 29;
            this.label15.Text = "KW";
            this.label15.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // labP1
            // 
            this.labP1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.labP1.BackColor = System.Drawing.Color.Black;
            this.labP1.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.labP1.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.labP1.ForeColor = System.Drawing.Color.White;
            this.labP1.Location = new System.Drawing.Point(5, 14);
            this.labP1.Name = "labP1";
            this.labP1.Size = new System.Drawing.Size(55, 22);
            this.labP1.TabIndex = 28;
            this.labP1.Text = "0000";
            this.labP1.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // groupBox3
            // 
            this.groupBox3.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox3.Controls.Add(this.panel2);
            this.groupBox3.Controls.Add(this.panel5);
            this.groupBox3.Controls.Add(this.panel3);
            this.groupBox3.Controls.Add(this.panel4);
            this.groupBox3.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.groupBox3.Location = new System.Drawing.Point(447, 0);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.Size = new System.Drawing.Size(380, 128);
            this.groupBox3.TabIndex = 112;
            this.groupBox3.TabStop = false;
            this.groupBox3.Text = "Utility Option";
            // 
            // panel2
            // 
            this.panel2.Controls.Add(this.label3);
            this.panel2.Controls.Add(this.pal_pf);
            this.panel2.Controls.Add(this.labP2_util);
            this.panel2.Location = new System.Drawing.Point(287, 14);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(90, 104);
            this.panel2.TabIndex = 117;
            this.panel2.Paint += new System.Windows.Forms.PaintEventHandler(this.panel2_Paint);
            // 
            // label3
            // 
            this.label3.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(255)), ((System.Byte)(192)), ((System.Byte)(128)));
            this.label3.Dock = System.Windows.Forms.DockStyle.Top;
            this.label3.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.label3.Location = new System.Drawing.Point(0, 0);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(90, 16);
            this.label3.TabIndex = 25;
            this.label3.Text = "      PF";
            // 
            // pal_pf
            // 
            this.pal_pf.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(255)), ((System.Byte)(192)), ((System.Byte)(128)));
            this.pal_pf.Location = new System.Drawing.Point(8, 16);
            this.pal_pf.Name = "pal_pf";
            this.pal_pf.Size = new System.Drawing.Size(79, 64);
            this.pal_pf.TabIndex = 24;
            this.pal_pf.Paint += new System.Windows.Forms.PaintEventHandler(this.pal_pf_Paint);
            // 
            // labP2_util
            // 
            this.labP2_util.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.labP2_util.BackColor = System.Drawing.Color.Black;
            this.labP2_util.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.labP2_util.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.labP2_util.ForeColor = System.Drawing.Color.White;
            this.labP2_util.Location = new System.Drawing.Point(13, 80);
            this.labP2_util.Name = "labP2_util";
            this.labP2_util.Size = new System.Drawing.Size(61, 24);
            this.labP2_util.TabIndex = 26;
            this.labP2_util.Text = "0000";
            this.labP2_util.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // panel5
            // 
            this.panel5.Controls.Add(this.label18);
            this.panel5.Controls.Add(this.label20);
            this.panel5.Controls.Add(this.pal_kw);
            this.panel5.Controls.Add(this.labP1_util);
            this.panel5.Location = new System.Drawing.Point(195, 16);
            this.panel5.Name = "panel5";
            this.panel5.Size = new System.Drawing.Size(93, 104);
            this.panel5.TabIndex = 116;
            // 
            // label18
            // 
            this.label18.BackColor = System.Drawing.Color.Black;
            this.label18.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.label18.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.label18.ForeColor = System.Drawing.Color.White;
            this.label18.Location = new System.Drawing.Point(60, 80);
            this.label18.Name = "label18";
            this.label18.Size = new System.Drawing.Size(36, 24);
            this.label18.TabIndex = 27;
            this.label18.Text = "KW";
            this.label18.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // label20
            // 
            this.label20.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(255)), ((System.Byte)(192)), ((System.Byte)(128)));
            this.label20.Dock = System.Windows.Forms.DockStyle.Top;
            this.label20.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.label20.Location = new System.Drawing.Point(0, 0);
            this.label20.Name = "label20";
            this.label20.Size = new System.Drawing.Size(93, 16);
            this.label20.TabIndex = 25;
            this.label20.Text = "      KW";
            // 
            // pal_kw
            // 
            this.pal_kw.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(255)), ((System.Byte)(192)), ((System.Byte)(128)));
            this.pal_kw.Location = new System.Drawing.Point(8, 16);
            this.pal_kw.Name = "pal_kw";
            this.pal_kw.Size = new System.Drawing.Size(82, 64);
            this.pal_kw.TabIndex = 24;
            this.pal_kw.Paint += new System.Windows.Forms.PaintEventHandler(this.pal_kw_Paint);
            // 
            // labP1_util
            // 
            this.labP1_util.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.labP1_util.BackColor = System.Drawing.Color.Black;
            this.labP1_util.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.labP1_util.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.labP1_util.ForeColor = System.Drawing.Color.White;
            this.labP1_util.Location = new System.Drawing.Point(7, 80);
            this.labP1_util.Name = "labP1_util";
            this.labP1_util.Size = new System.Drawing.Size(53, 24);
            this.labP1_util.TabIndex = 26;
            this.labP1_util.Text = "0000";
            this.labP1_util.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // panel3
            // 
            this.panel3.Controls.Add(this.pal_v);
            this.panel3.Controls.Add(this.label4);
            this.panel3.Controls.Add(this.label16);
            this.panel3.Controls.Add(this.labV1_util);
            this.panel3.Location = new System.Drawing.Point(7, 16);
            this.panel3.Name = "panel3";
            this.panel3.Size = new System.Drawing.Size(93, 104);
            this.panel3.TabIndex = 114;
            // 
            // pal_v
            // 
            this.pal_v.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(255)), ((System.Byte)(192)), ((System.Byte)(128)));
            this.pal_v.Location = new System.Drawing.Point(7, 16);
            this.pal_v.Name = "pal_v";
            this.pal_v.Size = new System.Drawing.Size(81, 64);
            this.pal_v.TabIndex = 24;
            this.pal_v.Paint += new System.Windows.Forms.PaintEventHandler(this.pal_v_Paint);
            // 
            // label4
            // 
            this.label4.BackColor = System.Drawing.Color.Black;
            this.label4.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.label4.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.label4.ForeColor = System.Drawing.Color.White;
            this.label4.Location = new System.Drawing.Point(64, 80);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(24, 24);
            this.label4.TabIndex = 27;
            this.label4.Text = "V";
            this.label4.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // label16
            // 
            this.label16.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(255)), ((System.Byte)(192)), ((System.Byte)(128)));
            this.label16.Dock = System.Windows.Forms.DockStyle.Top;
            this.label16.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.label16.Location = new System.Drawing.Point(0, 0);
            this.label16.Name = "label16";
            this.label16.Size = new System.Drawing.Size(93, 16);
            this.label16.TabIndex = 25;
            this.label16.Text = "    Voltage";
            // 
            // labV1_util
            // 
            this.labV1_util.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.labV1_util.BackColor = System.Drawing.Color.Black;
            this.labV1_util.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.labV1_util.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.labV1_util.ForeColor = System.Drawing.Color.White;
            this.labV1_util.Location = new System.Drawing.Point(8, 80);
            this.labV1_util.Name = "labV1_util";
            this.labV1_util.Size = new System.Drawing.Size(54, 24);
            this.labV1_util.TabIndex = 26;
            this.labV1_util.Text = "0000";
            this.labV1_util.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // panel4
            // 
            this.panel4.Controls.Add(this.label17);
            this.panel4.Controls.Add(this.Amps);
            this.panel4.Controls.Add(this.pal_a);
            this.panel4.Controls.Add(this.labA1_util);
            this.panel4.Location = new System.Drawing.Point(100, 14);
            this.panel4.Name = "panel4";
            this.panel4.Size = new System.Drawing.Size(93, 104);
            this.panel4.TabIndex = 115;
            // 
            // label17
            // 
            this.label17.BackColor = System.Drawing.Color.Black;
            this.label17.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.label17.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.label17.ForeColor = System.Drawing.Color.White;
            this.label17.Location = new System.Drawing.Point(60, 80);
            this.label17.Name = "label17";
            this.label17.Size = new System.Drawing.Size(24, 24);
            this.label17.TabIndex = 27;
            this.label17.Text = "A";
            this.label17.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // Amps
            // 
            this.Amps.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(255)), ((System.Byte)(192)), ((System.Byte)(128)));
            this.Amps.Dock = System.Windows.Forms.DockStyle.Top;
            this.Amps.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.Amps.Location = new System.Drawing.Point(0, 0);
            this.Amps.Name = "Amps";
            this.Amps.Size = new System.Drawing.Size(93, 16);
            this.Amps.TabIndex = 25;
            this.Amps.Text = "     Amps";
            // 
            // pal_a
            // 
            this.pal_a.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(255)), ((System.Byte)(192)), ((System.Byte)(128)));
            this.pal_a.Location = new System.Drawing.Point(7, 16);
            this.pal_a.Name = "pal_a";
            this.pal_a.Size = new System.Drawing.Size(83, 64);
            this.pal_a.TabIndex = 24;
            this.pal_a.Paint += new System.Windows.Forms.PaintEventHandler(this.pal_a_Paint);
            // 
            // labA1_util
            // 
            this.labA1_util.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.labA1_util.BackColor = System.Drawing.Color.Black;
            this.labA1_util.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.labA1_util.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.labA1_util.ForeColor = System.Drawing.Color.White;
            this.labA1_util.Location = new System.Drawing.Point(7, 80);
            this.labA1_util.Name = "labA1_util";
            this.labA1_util.Size = new System.Drawing.Size(52, 24);
            this.labA1_util.TabIndex = 26;
            this.labA1_util.Text = "0000";
            this.labA1_util.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.led_SC8);
            this.groupBox2.Controls.Add(this.led_SC7);
            this.groupBox2.Controls.Add(this.led_SC6);
            this.groupBox2.Controls.Add(this.led_SC5);
            this.groupBox2.Controls.Add(this.led_SC4);
            this.groupBox2.Controls.Add(this.led_SC3);
            this.groupBox2.Controls.Add(this.led_SC2);
            this.groupBox2.Controls.Add(this.led_SC1);
            this.groupBox2.Controls.Add(this.label14);
            this.groupBox2.Controls.Add(this.label13);
            this.groupBox2.Controls.Add(this.label10);
            this.groupBox2.Controls.Add(this.label11);
            this.groupBox2.Controls.Add(this.label12);
            this.groupBox2.Controls.Add(this.label9);
            this.groupBox2.Controls.Add(this.label8);
            this.groupBox2.Controls.Add(this.label5);
            this.groupBox2.Location = new System.Drawing.Point(135, 40);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(200, 97);
            this.groupBox2.TabIndex = 107;
            this.groupBox2.TabStop = false;
            // 
            // led_SC8
            // 
            this.led_SC8.BackColor = System.Drawing.Color.Silver;
            this.led_SC8.Location = new System.Drawing.Point(184, 72);
            this.led_SC8.Name = "led_SC8";
            this.led_SC8.Size = new System.Drawing.Size(12, 12);
            this.led_SC8.TabIndex = 22;
            // 
            // led_SC7
            // 
            this.led_SC7.BackColor = System.Drawing.Color.Silver;
            this.led_SC7.Location = new System.Drawing.Point(88, 72);
            this.led_SC7.Name = "led_SC7";
            this.led_SC7.Size = new System.Drawing.Size(12, 12);
            this.led_SC7.TabIndex = 21;
            // 
            // led_SC6
            // 
            this.led_SC6.BackColor = System.Drawing.Color.Silver;
            this.led_SC6.Location = new System.Drawing.Point(184, 48);
            this.led_SC6.Name = "led_SC6";
            this.led_SC6.Size = new System.Drawing.Size(12, 12);
            this.led_SC6.TabIndex = 20;
            // 
            // led_SC5
            // 
            this.led_SC5.BackColor = System.Drawing.Color.Silver;
            this.led_SC5.Location = new System.Drawing.Point(184, 32);
            this.led_SC5.Name = "led_SC5";
            this.led_SC5.Size = new System.Drawing.Size(12, 12);
            this.led_SC5.TabIndex = 19;
            // 
            // led_SC4
            // 
            this.led_SC4.BackColor = System.Drawing.Color.Silver;
            this.led_SC4.Location = new System.Drawing.Point(184, 16);
            this.led_SC4.Name = "led_SC4";
            this.led_SC4.Size = new System.Drawing.Size(12, 12);
            this.led_SC4.TabIndex = 18;
            // 
            // led_SC3
            // 
            this.led_SC3.BackColor = System.Drawing.Color.Silver;
            this.led_SC3.Location = new System.Drawing.Point(88, 48);
            this.led_SC3.Name = "led_SC3";
            this.led_SC3.Size = new System.Drawing.Size(12, 12);
            this.led_SC3.TabIndex = 17;
            // 
            // led_SC2
            // 
            this.led_SC2.BackColor = System.Drawing.Color.Silver;
            this.led_SC2.Location = new System.Drawing.Point(88, 32);
            this.led_SC2.Name = "led_SC2";
            this.led_SC2.Size = new System.Drawing.Size(12, 12);
            this.led_SC2.TabIndex = 16;
            // 
            // led_SC1
            // 
            this.led_SC1.BackColor = System.Drawing.Color.Silver;
            this.led_SC1.Location = new System.Drawing.Point(88, 16);
            this.led_SC1.Name = "led_SC1";
            this.led_SC1.Size = new System.Drawing.Size(12, 12);
            this.led_SC1.TabIndex = 15;
            // 
            // label14
            // 
            this.label14.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.label14.Location = new System.Drawing.Point(104, 64);
            this.label14.Name = "label14";
            this.label14.Size = new System.Drawing.Size(80, 26);
            this.label14.TabIndex = 14;
            this.label14.Text = "Exercise with transfer";
            // 
            // label13
            // 
            this.label13.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.label13.Location = new System.Drawing.Point(8, 62);
            this.label13.Name = "label13";
            this.label13.Size = new System.Drawing.Size(80, 28);
            this.label13.TabIndex = 12;
            this.label13.Text = "All generators running";
            // 
            // label10
            // 
            this.label10.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.label10.Location = new System.Drawing.Point(104, 48);
            this.label10.Name = "label10";
            this.label10.Size = new System.Drawing.Size(80, 16);
            this.label10.TabIndex = 8;
            this.label10.Text = "Load shed 3";
            // 
            // label11
            // 
            this.label11.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.label11.Location = new System.Drawing.Point(104, 32);
            this.label11.Name = "label11";
            this.label11.Size = new System.Drawing.Size(80, 16);
            this.label11.TabIndex = 7;
            this.label11.Text = "Load shed 2";
            // 
            // label12
            // 
            this.label12.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.label12.Location = new System.Drawing.Point(104, 16);
            this.label12.Name = "label12";
            this.label12.Size = new System.Drawing.Size(80, 16);
            this.label12.TabIndex = 6;
            this.label12.Text = "Load shed 1";
            // 
            // label9
            // 
            this.label9.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.label9.Location = new System.Drawing.Point(8, 48);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(80, 16);
            this.label9.TabIndex = 2;
            this.label9.Text = "Permissive 3";
            // 
            // label8
            // 
            this.label8.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.label8.Location = new System.Drawing.Point(8, 32);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(80, 16);
            this.label8.TabIndex = 1;
            this.label8.Text = "Permissive 2";
            // 
            // label5
            // 
            this.label5.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.label5.Location = new System.Drawing.Point(8, 16);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(80, 16);
            this.label5.TabIndex = 0;
            this.label5.Text = "Permissive 1";
            // 
            // pic_sw
            // 
            this.pic_sw.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.pic_sw.Image = ((System.Drawing.Image)(resources.GetObject("pic_sw.Image")));
            this.pic_sw.Location = new System.Drawing.Point(27, 104);
            this.pic_sw.Name = "pic_sw";
            this.pic_sw.Size = new System.Drawing.Size(40, 39);
            this.pic_sw.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.pic_sw.TabIndex = 100;
            this.pic_sw.TabStop = false;
            // 
            // picOff
            // 
            this.picOff.Image = ((System.Drawing.Image)(resources.GetObject("picOff.Image")));
            this.picOff.Location = new System.Drawing.Point(33, 104);
            this.picOff.Name = "picOff";
            this.picOff.Size = new System.Drawing.Size(17, 16);
            this.picOff.TabIndex = 106;
            this.picOff.TabStop = false;
            this.picOff.Visible = false;
            // 
            // picMan
            // 
            this.picMan.Image = ((System.Drawing.Image)(resources.GetObject("picMan.Image")));
            this.picMan.Location = new System.Drawing.Point(33, 112);
            this.picMan.Name = "picMan";
            this.picMan.Size = new System.Drawing.Size(17, 16);
            this.picMan.TabIndex = 105;
            this.picMan.TabStop = false;
            this.picMan.Visible = false;
            // 
            // picAuto
            // 
            this.picAuto.Image = ((System.Drawing.Image)(resources.GetObject("picAuto.Image")));
            this.picAuto.Location = new System.Drawing.Point(40, 112);
            this.picAuto.Name = "picAuto";
            this.picAuto.Size = new System.Drawing.Size(16, 16);
            this.picAuto.TabIndex = 104;
            this.picAuto.TabStop = false;
            this.picAuto.Visible = false;
            // 
            // label25
            // 
            this.label25.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.label25.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.label25.Location = new System.Drawing.Point(67, 112);
            this.label25.Name = "label25";
            this.label25.Size = new System.Drawing.Size(31, 16);
            this.label25.TabIndex = 103;
            this.label25.Text = "Man";
            // 
            // label24
            // 
            this.label24.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.label24.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.label24.Location = new System.Drawing.Point(33, 88);
            this.label24.Name = "label24";
            this.label24.Size = new System.Drawing.Size(33, 16);
            this.label24.TabIndex = 102;
            this.label24.Text = "Off";
            // 
            // label23
            // 
            this.label23.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.label23.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.label23.Location = new System.Drawing.Point(0, 112);
            this.label23.Name = "label23";
            this.label23.Size = new System.Drawing.Size(32, 16);
            this.label23.TabIndex = 101;
            this.label23.Text = "Auto";
            // 
            // btnAlarm_reset
            // 
            this.btnAlarm_reset.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(255)), ((System.Byte)(128)), ((System.Byte)(128)));
            this.btnAlarm_reset.Location = new System.Drawing.Point(88, 48);
            this.btnAlarm_reset.Name = "btnAlarm_reset";
            this.btnAlarm_reset.Size = new System.Drawing.Size(42, 32);
            this.btnAlarm_reset.TabIndex = 8;
            this.btnAlarm_reset.Text = "Reset Alarm";
            this.btnAlarm_reset.Click += new System.EventHandler(this.btnAlarm_reset_Click);
            // 
            // btnAlarm_ACK
            // 
            this.btnAlarm_ACK.Location = new System.Drawing.Point(3, 48);
            this.btnAlarm_ACK.Name = "btnAlarm_ACK";
            this.btnAlarm_ACK.Size = new System.Drawing.Size(80, 32);
            this.btnAlarm_ACK.TabIndex = 7;
            this.btnAlarm_ACK.Text = "Acknowledge Alarm";
            this.btnAlarm_ACK.Click += new System.EventHandler(this.btnAlarm_ACK_Click);
            // 
            // PM_alarm
            // 
            this.PM_alarm.BackColor = System.Drawing.Color.Lime;
            this.PM_alarm.Cursor = System.Windows.Forms.Cursors.Hand;
            this.PM_alarm.Location = new System.Drawing.Point(7, 7);
            this.PM_alarm.Name = "PM_alarm";
            this.PM_alarm.Size = new System.Drawing.Size(40, 16);
            this.PM_alarm.TabIndex = 6;
            this.PM_alarm.Text = "Alarms";
            this.PM_alarm.Click += new System.EventHandler(this.PM_alarm_Click);
            // 
            // lab_Load
            // 
            this.lab_Load.Location = new System.Drawing.Point(544, 360);
            this.lab_Load.Name = "lab_Load";
            this.lab_Load.Size = new System.Drawing.Size(80, 24);
            this.lab_Load.TabIndex = 1;
            this.lab_Load.Text = "To Load";
            this.lab_Load.Visible = false;
            // 
            // PM_time
            // 
            this.PM_time.Interval = 1200;
            this.PM_time.Tick += new System.EventHandler(this.PM_time_Tick);
            // 
            // lab_clock
            // 
            this.lab_clock.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.lab_clock.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(224)), ((System.Byte)(224)), ((System.Byte)(224)));
            this.lab_clock.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.lab_clock.Location = new System.Drawing.Point(546, 8);
            this.lab_clock.Name = "lab_clock";
            this.lab_clock.Size = new System.Drawing.Size(286, 24);
            this.lab_clock.TabIndex = 2;
            this.lab_clock.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.lab_clock.Click += new System.EventHandler(this.lab_clock_Click);
            // 
            // progressBar1
            // 
            this.progressBar1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.progressBar1.Location = new System.Drawing.Point(0, 387);
            this.progressBar1.Name = "progressBar1";
            this.progressBar1.Size = new System.Drawing.Size(846, 14);
            this.progressBar1.TabIndex = 3;
            // 
            // pictureBox1
            // 
            this.pictureBox1.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox1.Image")));
            this.pictureBox1.Location = new System.Drawing.Point(16, 8);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(240, 32);
            this.pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.pictureBox1.TabIndex = 7;
            this.pictureBox1.TabStop = false;
            // 
            // btnConfig
            // 
            this.btnConfig.Enabled = false;
            this.btnConfig.Location = new System.Drawing.Point(13, 194);
            this.btnConfig.Name = "btnConfig";
            this.btnConfig.Size = new System.Drawing.Size(80, 24);
            this.btnConfig.TabIndex = 11;
            this.btnConfig.Text = "Configuration";
            this.btnConfig.Click += new System.EventHandler(this.btnConfig_Click);
            // 
            // btnHelp
            // 
            this.btnHelp.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btnHelp.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.btnHelp.Location = new System.Drawing.Point(16, 350);
            this.btnHelp.Name = "btnHelp";
            this.btnHelp.Size = new System.Drawing.Size(80, 24);
            this.btnHelp.TabIndex = 12;
            this.btnHelp.Text = "&Help";
            this.btnHelp.Click += new System.EventHandler(this.btnHelp_Click);
            // 
            // btnPrint
            // 
            this.btnPrint.Location = new System.Drawing.Point(13, 222);
            this.btnPrint.Name = "btnPrint";
            this.btnPrint.Size = new System.Drawing.Size(80, 24);
            this.btnPrint.TabIndex = 176;
            this.btnPrint.Text = "&Print";
            this.btnPrint.Visible = false;
            this.btnPrint.Click += new System.EventHandler(this.btnPrint_Click);
            // 
            // run_timer
            // 
            this.run_timer.Tick += new System.EventHandler(this.run_timer_Tick);
            // 
            // lab_no_gen
            // 
            this.lab_no_gen.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.lab_no_gen.Location = new System.Drawing.Point(267, 291);
            this.lab_no_gen.Name = "lab_no_gen";
            this.lab_no_gen.Size = new System.Drawing.Size(352, 40);
            this.lab_no_gen.TabIndex = 177;
            this.lab_no_gen.Text = "No Generators Configured";
            this.lab_no_gen.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.lab_no_gen.Visible = false;
            // 
            // frmMPS
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(846, 401);
            this.Controls.Add(this.btnPrint);
            this.Controls.Add(this.btnHelp);
            this.Controls.Add(this.btnConfig);
            this.Controls.Add(this.pictureBox1);
            this.Controls.Add(this.progressBar1);
            this.Controls.Add(this.lab_clock);
            this.Controls.Add(this.lab_Load);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.lab_no_gen);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "frmMPS";
            this.helpProvider1.SetShowHelp(this, true);
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "MPS SC";
            this.TopMost = true;
            this.SizeChanged += new System.EventHandler(this.frmMPS_SizeChanged);
            this.Load += new System.EventHandler(this.frmMPS_Load);
            this.Closed += new System.EventHandler(this.frmMPS_Closed);
            this.Paint += new System.Windows.Forms.PaintEventHandler(this.frmMPS_Paint);
            this.panel1.ResumeLayout(false);
            this.groupBox1.ResumeLayout(false);
            this.groupBox3.ResumeLayout(false);
            this.panel2.ResumeLayout(false);
            this.panel5.ResumeLayout(false);
            this.panel3.ResumeLayout(false);
            this.panel4.ResumeLayout(false);
            this.groupBox2.ResumeLayout(false);
            this.ResumeLayout(false);

        }

		private void btnHelp_Click(object sender, System.EventArgs e)
		{
			// Opens the MPS_SC.html path the constructor put in HelpNamespace.
			Help.ShowHelp(this, helpProvider1.HelpNamespace);
		}

		#endregion Windows Form Designer generated code


		/////////////////////////////////              Common code     //////////////////////////////////////////////////
		private void set_base_loc()
		{
			// One generator is placed well in from the left (250), more than six start at 20, and
			// all other counts, 0 included, use 100.
			if (_numberof_gen == 1)
			{
				BASE_LOC = 250;
				return;
			}
			if (_numberof_gen >6)
			{
				BASE_LOC = 20;
				return;
			}
			BASE_LOC = 100;
			return;
		}

		

		private void frmMPS_Load(object sender, System.EventArgs e)
		{
			// Offline and not connected: no device reads, only the default gauge ranges, and
			// configuration is enabled at once.
			if ((MainForm._set_offline == 1)&(clsGlobal._connect <= 0))
			{
				init_m_pro();
				btnConfig.Enabled =true;
			}
			else
			{
				this.Cursor = Cursors.WaitCursor;       // Turns the cursor to an hour-glass
				// The menu stays locked until prom_all runs.
				MainForm._lock_menu = 1;
			
				// Must run before init_m_pro, which reads the UTIL_CT_Ratio this call stores.
				GetSys_plus_Data();
				Get_init_data();

				// Sizes must be computed before AddAll, which uses Gen_W, Gen_H, gen_y_pos and
				// BASE_LOC.
				if (_numberof_gen !=0)
				{
					Set_Gen_Size();
					Get_size_data();
					set_base_loc();
					if (_bload !=1)
					{
						_bload = 1;
						AddAll(_numberof_gen);
						set_switch_position();
					}
				}
				init_m_pro();
				// Allocates back_mem, so the flag set below needs this call first.
				init_back_cfg();

				if (clsGlobal.log_text_done ==1)
				{
					// Slot 0 of back_mem marks a saved main configuration; the child close
					// handlers check it before calling main_cfg_back.
					back_mem[0] = 1;
				}

			}
			// Maximizing changes the size and so triggers frmMPS_SizeChanged, which respaces the
			// controls across the new width.
			this.WindowState = FormWindowState.Maximized;
		}

		/// <summary>
		/// Sums two reads and returns the total truncated to 16 bits; PM_time_Tick treats 0 as
		/// nothing configured. Each read waits a fixed 400 ms on the calling thread.
		/// </summary>
		private ushort loadshed_check()
		{
				int add;
				byte[] recv_mb;
				byte recv_len = 0x08;
				ushort pm_sum = 0;
				ushort gen_sum = 0;
				// recv_len 8 gives crc_len 16, so the second request asks for 14 bytes and the
				// loop reads 7 words.
				ushort crc_len = (ushort) (recv_len *2);

				uint addr = clsGlobal.vtag("_Power_Manager_Crit");
				clsGlobal.Modbus_comm.verReadWrite(clsGlobal.curSID, addr,64,1);
				Thread.Sleep(400);	
				if(clsGlobal.Modbus_comm.clsComm.InBufferCount >0)
				{
					recv_mb = (byte[]) clsGlobal.Modbus_comm.clsComm.Input;
					if ((recv_mb != null) && (recv_mb.Length >= 4) && (clsGlobal.Modbus_comm.IsValidResp(recv_mb, clsGlobal.curSID) == 0))
					{
						// Takes the word just before the two CRC bytes of the first reply.
						pm_sum = clsTools.Bytes_to_Word16((byte) recv_mb[recv_mb.Length -4],(byte) recv_mb[recv_mb.Length -3]);
					}
				}

				clsGlobal.Modbus_comm.verReadWrite(clsGlobal.curSID, addr + 64,(byte) (crc_len -2),1);
				Thread.Sleep(400);	
				if(clsGlobal.Modbus_comm.clsComm.InBufferCount >0)
				{
					recv_mb = (byte[]) clsGlobal.Modbus_comm.clsComm.Input;
					add = MB_H_CRC_LEN;
					// Needs at least 5 + 14 = 19 bytes; the loop then reads words at offsets 5, 7
					// through 17. If this guard fails, the loop is skipped and gen_sum stays 0.
					if ((recv_mb != null) && (recv_mb.Length >= add + (recv_len -1)*2) && (clsGlobal.Modbus_comm.IsValidResp(recv_mb, clsGlobal.curSID) == 0))
					for (int i=0;i <(recv_len -1);i++)
					{
						// ushort addition wraps at 65536.
						gen_sum += clsTools.Bytes_to_Word16((byte) recv_mb[add],recv_mb[add +1]);
						add+=2;
					}
				}
				return (ushort)(pm_sum + gen_sum);
		}

		private void init_back_cfg()
		{
			cfg_backup = new clsBackup(MAX_NUM_GENS);
			// Slot 0 is the main configuration and slots 1..MAX_NUM_GENS are generators by 1-based
			// number, matching selected_gen.
			back_mem = new byte[MAX_NUM_GENS+1];
		}

		private void clear_back_mem()
		{
			// Allocates if needed, so closing before init_back_cfg ran still works.
			if (back_mem == null)
			{
				back_mem = new byte[MAX_NUM_GENS+1];
			}
			for (int i=back_mem.GetLowerBound(0);i<=back_mem.GetUpperBound(0);i++)
			{
				back_mem[i] = 0;
			}
		}

		////////////////////////// Common code          End     /////////////////////////////////////////

		private void prom_all()
		{
			// Completion callback from clsPM_CFG_ALL. It recomputes the gauges with the newly read
			// configuration, polls once, then set_abort(0) enables PM_time and releases the menu.
			progressBar1.Value = 100;
			init_m_pro();
			GetPM_status();
			set_abort(0);
			progressBar1.Visible = false;
			this.Cursor = Cursors.Default;      // Returns the cursor

			MainForm._lock_menu = 0;
			btnConfig.Enabled = true;
		}

		private void Get_init_data()
		{
			// One handler serves both read and write completion; prom_1 receives progress steps.
			clsPM_CFG_ALL.Write_prom write_prom = new clsPM_CFG_ALL.Write_prom(this.prom_all);
			clsPM_CFG_ALL.Read_prom read_prom = new clsPM_CFG_ALL.Read_prom(this.prom_all);
			clsPM_CFG_ALL.process_status status = new clsPM_CFG_ALL.process_status(this.prom_1);
			clsPM_CFG_ALL clscfg = new clsPM_CFG_ALL(write_prom, read_prom, status);
			clscfg.start_crit_req();
			
		}

		private void prom_1()
		{
			// Steps by 10 but stops at 90, so only prom_all shows 100; for example 80 becomes 90,
			// then stays at 90.
			if (progressBar1.Value < 90)
			{	
				progressBar1.Value += 10;
			}
			// Forces a repaint while the caller is still busy.
			Refresh();
		}

		public void AddAll(byte number)
		{
			for (byte i=0;i<number;i++)
			{
				// A configured name becomes "GEN name"; otherwise the caption is "GEN n", with n
				// counted from 1.
				if (clsPM_CFG_ALL.gen_cfg[i].gen_name !="") 
				{
					AddUserControl(_numberof_gen,i ,"GEN " + clsPM_CFG_ALL.gen_cfg[i].gen_name);
				}
				else
				{
					AddUserControl(number,i ,"GEN " + ((byte) (i+1)).ToString());
				}
			}
					
		}
		
		public void AddUserControl(byte all, byte index,string name) 
		{
			// Spreads the controls across the width after BASE_LOC; width 846, BASE_LOC 100 and 3
			// generators give space 248 and x = 100, 348, 596. Callers pass a nonzero count.
			int space = (ClientSize.Width - BASE_LOC)/all;
		
			int tabx = BASE_LOC +  index *space;
			int taby = gen_y_pos;
			// Clicking the control calls Gen_selected, which finds the clicked control through its
			// curSelect.
			userGen.Notify_Click nc=new userGen.Notify_Click(Gen_selected);
			g1[index] = new userGen(index,name,nc);
			g1[index].Width = Gen_W;
			g1[index].Height= Gen_H;
			g1[index].SuspendLayout();
			g1[index].Location = new System.Drawing.Point(tabx, taby);
			g1[index].Name = "g1" + index.ToString();
			g1[index].Text = name;

			this.Controls.Add(g1[index]);
			
		}

		private void Gen_selected()
		{
			// Closing a child form runs its Closed handler, which clears its open flag and
			// selected_gen before a new form is opened.
			if (sub_open_F == 1)
			{
				f1.Close();
			}
			if (sub_open_Bifuel == 1)
			{
				f2.Close();
			}
			// Polling stays paused while a child form is open; its close handler or an error path
			// in DisplayGenForm calls set_abort(0).
			set_abort(1);
			///release resource first
			clsGlobal.Tools.config_mem_clear();

			for (byte i = 0; i<_numberof_gen;i++)
			{
				// curSelect holds the control's 1-based number when clicked; it is reset to 0 so
				// the next click is seen.
				if (g1[i].curSelect !=0)
				{
					DisplayGenForm(g1[i].curSelect);
					g1[i].curSelect = 0;
					break;
				}
			}
		}

		/// <summary>
		/// index is 1-based; gen_cfg and g_panelType are read at index - 1.
		/// </summary>
		private void DisplayGenForm(byte index)
		{
			if (index >0)
			{				
				if (clsGlobal._connect >0)
				{
					MainForm._current_sub_slave = clsPM_CFG_ALL.gen_cfg[index -1].gen_slaveID;
					// Tries up to 10 times while the answer is 255.
					do{
						g_panelType[index-1] = clsGlobal.Modbus_comm.recv_sub_panelType(index);
						retry_count++;
					}while((g_panelType[index-1] == 255) & (retry_count <10));
					
					retry_count = 0;
					if (g_panelType[index-1] !=255)
					{
						// Clears the read-done flags so the child form reads its texts again
						// unless a backup is restored below.
						clsGlobal.log_text_done = 0;	//for entering read func
						clsGlobal.log_text_only = 0;	//for the Get_Goverer_Read command at ctl_level command
						MainForm.AI_DisplayText_read = 0;
						MainForm.DI_DisplayText_read = 0;
						MainForm.DO_DisplayText_read = 0;

						if (clsGlobal.main_read_done !=0)
						{
							// back_mem[0] becomes 1 only if copy_main returns 0.
							back_mem[0] = (byte) ((cfg_backup.copy_main() == 0)?1:0);
						}
						
						// This generator was backed up before: restoring it (returning 0) marks
						// the texts as read, so the child skips reading them.
						if (back_mem[index] !=0)
						{
							if (cfg_backup.copy_sub_back(index) == 0)
							{
								clsGlobal.log_text_done = 1;	//skip reading
							}
						}
						else
						{
							clsGlobal.log_text_done = 0;
							clsGlobal.log_text_only = 0;
						}
					

						// Types 0-2 open the front panel form and 6-8 the BiFuel form; anything
						// else is refused and polling resumes.
						switch (g_panelType[index -1])
						{
							case 0:
							case 1:
							case 2:
								f1 = new frmFPanelForm((byte)1,clsPM_CFG_ALL.gen_cfg[index-1].gen_slaveID);
								if (clsPM_CFG_ALL.gen_cfg[index-1].gen_name != "")
								{
									f1.Text = clsPM_CFG_ALL.gen_cfg[index-1].gen_name;
								}
								else
								{
									f1.Text = "Gen " + index.ToString();
								}
								// Tells the close handler which back_mem slot to update.
								frmMPS.selected_gen = index;
								clsGlobal.log_param_done = 0;
								f1.MdiParent = this.ParentForm;
								// Detached again in FPanel_Closed so repeated openings do not
								// stack handlers.
								f1.Closed += new System.EventHandler(this.FPanel_Closed);
								sub_open_F = 1;
								clsGlobal.Tools.set_sub_timer();
								f1.Show();
								break;
							case 6:
							case 7:
							case 8:
								f2 = new frmBiFuel((byte)1, clsPM_CFG_ALL.gen_cfg[index-1].gen_slaveID);
								if (clsPM_CFG_ALL.gen_cfg[index-1].gen_name != "")
								{
									f2.Text = clsPM_CFG_ALL.gen_cfg[index-1].gen_name;
								}
								else
								{
									f2.Text = "Gen " + index.ToString();
								}
								frmMPS.selected_gen = index;
								clsGlobal.log_param_done = 0;
								f2.MdiParent = this.ParentForm;
								f2.Closed += new System.EventHandler(this.BiFuel_Closed);
								sub_open_Bifuel = 1;
								clsGlobal.Tools.set_sub_timer();
								f2.Show();
								break;
							case 3:
							case 4:
							case 5:
							default :
								// No child form opens on this path, so the selected slave and
								// generator are cleared and polling resumes here.
								MessageBox.Show("Panel type error", "ERROR",MessageBoxButtons.OK,MessageBoxIcon.Warning);
								MainForm._current_sub_slave =0;
								selected_gen =0;
								set_abort(0);
								break;
						}



					}
					else
					{
						MessageBox.Show("Can't get panel type.", "ERROR",MessageBoxButtons.OK,MessageBoxIcon.Warning);
						MainForm._current_sub_slave =0;
						selected_gen =0;
						set_abort(0);
					}
				}
			}
		}

		private void BiFuel_Closed(object sender, System.EventArgs e)
		{
			// Clears the BiFuel open flags, so set_abort stops forwarding to f2.
			f2.Closed-=new System.EventHandler(this.BiFuel_Closed);
			sub_open_Bifuel = 0;
			clsGlobal.w_reg[4].open_statue = 0;
			MainForm._current_sub_slave =0;
			clsGlobal.log_param_done = 0;

			// Communication was lost while the child was open: this form closes too and nothing is
			// backed up.
			if (MainForm.lost_comm != 0)
			{
				MainForm.lost_comm = 0;
				this.Close();
				return;
			}

			// Saves this generator's configuration whether or not its texts were read; back_mem is
			// 1 when copy_sub returns 0.
			back_mem[selected_gen] = (byte)((cfg_backup.copy_sub(selected_gen) == 0)?1:0);
			// If the main configuration was saved, restoring it lets this form skip reading;
			// otherwise every read flag is cleared.
			if (back_mem[0] !=0)
			{
				if (cfg_backup.main_cfg_back() == 0)
				{
					clsGlobal.log_text_done = 1;	//skip reading
				}
			}
			else
			{
				clsGlobal.log_text_done = 0;
				clsGlobal.log_text_only = 0;
				MainForm.AI_DisplayText_read = 0;
				MainForm.DI_DisplayText_read = 0;
				MainForm.DO_DisplayText_read = 0;
			}

			selected_gen =0;
			// The child is gone, so set_abort(0) can re-enable PM_time.
			set_abort(0);					
		}

		private void FPanel_Closed(object sender, System.EventArgs e)
		{
			// Same steps as BiFuel_Closed, for the front panel form's w_reg slot 1.
			f1.Closed-=new System.EventHandler(this.FPanel_Closed);
			sub_open_F = 0;
			clsGlobal.w_reg[1].open_statue = 0;
			MainForm._current_sub_slave =0;
			clsGlobal.log_param_done = 0;

			if (MainForm.lost_comm != 0)
			{
				MainForm.lost_comm = 0;
				this.Close();
				return;
			}

			// Unlike the BiFuel path, saves the generator's configuration only if the texts were
			// read.
			if (clsGlobal.log_text_done == 1)
			{	
				back_mem[selected_gen] = (byte)((cfg_backup.copy_sub(selected_gen) == 0)?1:0);
			}
			if (back_mem[0] !=0)
			{
				if (cfg_backup.main_cfg_back() == 0)
				{
					clsGlobal.log_text_done = 1;	//skip reading
				}
			}
			else
			{
				clsGlobal.log_text_done = 0;
				clsGlobal.log_text_only = 0;
				MainForm.AI_DisplayText_read = 0;
				MainForm.DI_DisplayText_read = 0;
				MainForm.DO_DisplayText_read = 0;
			}

			selected_gen =0;
			set_abort(0);					
		}

		private void frmMPS_SizeChanged(object sender, System.EventArgs e)
		{
			if (_numberof_gen !=0)
			{
				// Here the spacing is the full width over the count: width 846 and 3 generators
				// give 282, so x = BASE_LOC + 0, 282, 564.
				int space = ClientSize.Width/_numberof_gen;
				Get_size_data();
				Set_Gen_Size();
				if (_bload != 1) {
					_bload =1;
					set_base_loc();
					AddAll(_numberof_gen);
					set_switch_position();
				} else {
					for (byte i =0 ;i<_numberof_gen; i++) {
						g1[i].Width = Gen_W;
						g1[i].Height= Gen_H;
						g1[i].Location = new System.Drawing.Point(BASE_LOC +  i *space, gen_y_pos);
					}
					// Switch positions come from the control locations, so they are recomputed
					// after the controls move.
					set_switch_position();
					this.Refresh();
				}
			}
		}

		private void set_switch_position()
		{
			int space;
			// Midpoint between BASE_LOC and the first control's right edge: BASE_LOC 100, x 100
			// and width 110 give (100 + 100 + 110) / 2 = 155.
			switch_pos[0] = (BASE_LOC + g1[0].Location.X + g1[0].Width)/2;

			if (_numberof_gen > 1)
			{
				// The rest repeat at the distance between the first two controls, which needs at
				// least two controls to exist.
				space = g1[1].Location.X - g1[0].Location.X;
				for (byte i=1;i<_numberof_gen;i++)
				{
					switch_pos[i] = switch_pos[0] + space * i;
				}
			}
		}

		private void frmMPS_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
		{
			// The load line is drawn even with no generators; switches need switch_pos, which
			// exists only once controls do.
			draw_Load_Line(e);
			if (_numberof_gen !=0)
			{
				this.lab_no_gen.Visible = false;
				Pen myPen_black = new Pen(Color.Black, 2);
				SolidBrush myBrush_black = new SolidBrush(Color.Black);
				draw_switch(myPen_black, e);
				myPen_black.Dispose();
				myBrush_black.Dispose();
			}
			else
			{
				this.lab_no_gen.Visible = true;
			}
		}

		
		private void draw_Load_Line(System.Windows.Forms.PaintEventArgs e) {
            // draw_switch runs later in the same paint, so the colour follows the count from the
            // previous paint: red when any switch was closed.
            Color lineColor = running_gen_count > 0 ? Color.Red : Color.Blue;
			Pen myPen_line = new Pen(lineColor, 4);
			e.Graphics.DrawLine(myPen_line,5, load_y_pos,ClientSize.Width, load_y_pos);
            // Keeps the label under the right end of the line after resizes.
            lab_Load.Location = new Point(ClientSize.Width - 2 * BASE_LOC, load_y_pos + 10);
			lab_Load.Visible = true;
			myPen_line.Dispose();
		}

		private void draw_switch(Pen myPen_black, System.Windows.Forms.PaintEventArgs e)
		{
			// Recounted from g_sw on every paint.
			running_gen_count = 0;
			SolidBrush myBrush_black = new SolidBrush(Color.Black);
			SolidBrush myBrush_red = new SolidBrush(Color.Red);
			Pen myPen_red = new Pen(Color.Red, 2);

			for (byte i=0;i<_numberof_gen;i++)
			{
				// Generator 2 (i = 2) tests mask 0x0004.
				if ((g_sw &((short) (0x0001 << i ))) ==0)
				{
					// An open switch: the blade runs from 12 px right of the top dot down to the
					// bottom contact, and both feeder lines stop at the contacts.
					e.Graphics.DrawLine(myPen_black, switch_pos[i] + 12,switch_y_pos + 3,switch_pos[i], switch_y_pos + switch_H);
					e.Graphics.DrawLine(myPen_black, switch_pos[i] ,gen_y_pos ,switch_pos[i], switch_y_pos +2);
					e.Graphics.DrawLine(myPen_black, switch_pos[i] , load_y_pos,switch_pos[i], switch_y_pos + switch_H);

					e.Graphics.FillEllipse(myBrush_black, switch_pos[i] -switch_R/2, switch_y_pos, switch_R, switch_R);
					e.Graphics.FillEllipse(myBrush_black, switch_pos[i] -switch_R/2, switch_y_pos + switch_H - switch_R/2, switch_R, switch_R);
				}
				else
				{
					running_gen_count ++;
					// A closed switch is one straight red line from the generator down to the load
					// line.
					e.Graphics.DrawLine(myPen_red, switch_pos[i] , switch_y_pos,switch_pos[i], switch_y_pos + switch_H);
					e.Graphics.DrawLine(myPen_red, switch_pos[i] ,gen_y_pos ,switch_pos[i], switch_y_pos +2);
					e.Graphics.DrawLine(myPen_red, switch_pos[i] ,load_y_pos ,switch_pos[i], switch_y_pos + switch_H);
					
					e.Graphics.FillEllipse(myBrush_red, switch_pos[i] -switch_R/2, switch_y_pos, switch_R, switch_R);
					e.Graphics.FillEllipse(myBrush_red, switch_pos[i] -switch_R/2, switch_y_pos + switch_H - switch_R/2, switch_R, switch_R);	
				}
			}
			myBrush_black.Dispose();
			myBrush_red.Dispose();
			myPen_red.Dispose();

		}

		private void Set_Gen_Size()
		{
			// Width and height are shared among n + 2 slots, which also avoids division by zero
			// when n is 0. Width 846 with 3 generators gives 169, clamped to 120.
			Gen_W = ClientSize.Width/ (_numberof_gen + 2);
			Gen_H = ClientSize.Height/(_numberof_gen + 2);
			if (Gen_W <Gen_Base_W) 
			{
				Gen_W =  Gen_Base_W;
			}
			if (Gen_H <Gen_Base_H)
			{
				Gen_H = Gen_Base_H;
			}
			if (Gen_H > Gen_MAX_H)
			{
				Gen_H = Gen_MAX_H;
			}
			if (Gen_W > Gen_MAX_W)
			{
				Gen_W = Gen_MAX_W;
			}
		}

		private void Get_size_data()
		{
			// At the designer size (height 401, panel1 at y 40, height 144): gen_y_pos = 40 + 40 +
			// 144 = 224, switch_y_pos = 224 + 120 + 33 = 377, load_y_pos = 377 + 94 = 471.
			gen_y_pos = panel1.Location.Y + ClientSize.Height/10    // panel
				           +panel1.Height;
			switch_y_pos = gen_y_pos + Gen_Base_H + ClientSize.Height/12; 
			load_y_pos = switch_y_pos + switch_y_pos/4;
		}

		////////////////////////////       Common          /////////////////////////////////
		public void set_abort(byte abort)
		{
			// 0 resumes polling and 1 pauses it; both are passed on to an open child form unless
			// offline. Other values do nothing.
			switch (abort)
			{
				case 0:
				{
					//renew
					_abort = 0;
					// While a child's slave is selected, only the child resumes; this form's timer
					// stays off.
					if (MainForm._current_sub_slave == 0) //no sub form running
					{
						PM_time.Enabled = true;
						clsGlobal.setting_status = 1;
						clsGlobal.w_reg[FORMID].open_statue = 1;
						clsGlobal.w_reg[FORMID].active_statue = 1;
					}
					if (MainForm._set_offline != 1)
					{
						// f1 and f2 are used only while their w_reg slot says open.
						if (clsGlobal.w_reg[1].open_statue == 1)
						{
							f1.set_abort(0);
						}
						if (clsGlobal.w_reg[4].open_statue == 1)
						{
							f2.set_abort(0);
						}
					}
					break;
				}
				case 1:
				{
					_abort = 1;
					PM_time.Enabled = false;
					// Detaches reply handlers still waiting, so a late reply cannot run after the
					// pause.
					release_res();
					clsGlobal.w_reg[FORMID].active_statue = 0;
					if (MainForm._set_offline != 1)
					{
						if (clsGlobal.w_reg[1].open_statue == 1)
						{
							f1.set_abort(1);
						}
						if (clsGlobal.w_reg[4].open_statue == 1)
						{
							f2.set_abort(1);
						}
					}
					break;
				}
				default:
					break;
			}
		}


		private void label1_Click(object sender, System.EventArgs e)
		{
			// Same sequence as btnConfig_Click when connected, without re-reading the count from
			// the device.
			set_abort(1);
			Thread.Sleep(200);
			frmMPS_CFG sub_display = new frmMPS_CFG();
			sub_display.ShowDialog();
			init_m_pro();
			updateScreen();
			Display_update();
			set_abort(0);
		}

		private void updateScreen() {
			// old_gen_no is the number of controls on screen; with no change nothing is rebuilt or
			// refreshed.
			if (_numberof_gen == old_gen_no) {
				return;
			}
			if (_numberof_gen > old_gen_no)	//add generators
			{
				if (_numberof_gen !=0)
				{
					for (byte i=old_gen_no ;i<_numberof_gen; i++)
					{
						// New controls get the default "GEN n" caption; Display_update later sets
						// Text from gen_cfg.
						AddUserControl(_numberof_gen,i ,"GEN " + ((byte) (i+1)).ToString());
					}

					int space;
			
					// Spacing divides by n + 1 on this path: width 846, BASE_LOC 100 and 4
					// generators give 746 / 5 = 149.
					space = (ClientSize.Width - BASE_LOC)/(_numberof_gen + 1);
					Get_size_data();
					Set_Gen_Size();

					for (byte i =0 ;i<_numberof_gen; i++)
					{
						g1[i].Width = Gen_W;
						g1[i].Height= Gen_H;
						g1[i].Location = new System.Drawing.Point(BASE_LOC +  i *space, gen_y_pos);
					}
					set_switch_position();
				}
				old_gen_no = _numberof_gen;
				
			}
			if (_numberof_gen < old_gen_no)
			{
				for (byte i=_numberof_gen;i<old_gen_no;i++)
				{
					// Only removed from Controls; the g1 entries remain and are replaced if the
					// count rises again.
					this.Controls.Remove(g1[i]);
				}
				old_gen_no = _numberof_gen;

				if (_numberof_gen !=0)
				{
					int space;
			
					space = (ClientSize.Width - BASE_LOC)/_numberof_gen;
					Get_size_data();
					Set_Gen_Size();

					for (byte i =0 ;i<_numberof_gen; i++)
					{
						g1[i].Width = Gen_W;
						g1[i].Height= Gen_H;
						g1[i].Location = new System.Drawing.Point( BASE_LOC +  i *space, gen_y_pos);
					}
					set_switch_position();
				}
			}

            Refresh();
		}

		private void GetPM_status()
		{
			// Reads the LEDs synchronously first, taking up to two 400 ms waits.
			Get_Front_Panel_leds();
			// Asks for 74 bytes; update_ram parses exactly 74 data bytes.
			clsGlobal.Modbus_comm.verReadWrite(clsGlobal.curSID, clsGlobal.vtag("_Power_Manager_rwfn"),
												74,1);
			clsGlobal.Modbus_comm.clsComm.OnComm += new System.EventHandler(this.clsComm_OnComm_rwfn);
			// Incremented per request and decremented when the handler runs, so it counts
			// unanswered requests.
			res_count++;
		}

		private void clsComm_OnComm_rwfn(object sender, System.EventArgs e)
		{
			// Detaches itself, so each request's handler runs at most once.
			clsGlobal.Modbus_comm.clsComm.OnComm  -= new System.EventHandler(this.clsComm_OnComm_rwfn);
			res_count--;
			
			Thread.Sleep(clsGlobal.delay_test);	

				buff_recv = (byte[]) clsGlobal.Modbus_comm.clsComm.Input;
				// Parses only a valid reply; the utility and clock reads below run either way.
				if (clsGlobal.Modbus_comm.IsValidResp(buff_recv, clsGlobal.curSID) == 0)
				{
					update_ram();
					this.Display_update();
				}
			// Chains the utility read (synchronous) and the clock read (handler based), so one
			// tick refreshes status, utility and clock in turn.
			Receive_Util_data();
			ReceivingRTC();

		
		}

		private void Receive_Util_data()
		{
			// The reply must be exactly PM_util_data_len + 5 bytes before any value is read.
			clsGlobal.Modbus_comm.verReadWrite(clsGlobal.curSID, PM_util_data_addr, PM_util_data_len, 1);
			Thread.Sleep(400);	
			if(clsGlobal.Modbus_comm.clsComm.InBufferCount >0)
			{
				int add = MB_H_CRC_LEN -2;
				byte[] recv_mb = (byte[]) clsGlobal.Modbus_comm.clsComm.Input;
				if((recv_mb.Length == (PM_util_data_len +MB_H_CRC_LEN))
						&& (clsGlobal.Modbus_comm.IsValidResp(recv_mb, clsGlobal.curSID) == 0))
				{
					// Each value is 32 bits: amps at offset 3, volts A_V_step later, kW V_KW_step
					// after that, PF KW_PF_step after that.
					util_amps = (int)clsTools.Bytes_to_Word32(recv_mb[add],recv_mb[add+1],recv_mb[add+2],recv_mb[add+3]);
					add += A_V_step;
					util_volts = (int)clsTools.Bytes_to_Word32(recv_mb[add],recv_mb[add+1],recv_mb[add+2],recv_mb[add+3]);
					add += V_KW_step;
					util_kw = (int)clsTools.Bytes_to_Word32(recv_mb[add],recv_mb[add+1],recv_mb[add+2],recv_mb[add+3]);
					add += KW_PF_step;
					util_pf = (int)clsTools.Bytes_to_Word32(recv_mb[add],recv_mb[add+1],recv_mb[add+2],recv_mb[add+3]);
				}
			}

		}


		private void ReceivingRTC() {
			// The handler is attached before the request is sent.
			clsGlobal.Modbus_comm.clsComm.OnComm  += new System.EventHandler(this.clsComm_OnComm_RTC);
			clsGlobal.Modbus_comm.verReadWrite(clsGlobal.curSID, clsGlobal.vtag("RTC_Hours"),RTC_LEN,1);
			res_count_RTC++;
		}


		private void clsComm_OnComm_RTC(object sender, System.EventArgs e)
		{
			clsGlobal.Modbus_comm.clsComm.OnComm -= new System.EventHandler(this.clsComm_OnComm_RTC);
			res_count_RTC--;
			if (clsGlobal.Modbus_comm.clsComm.InBufferCount >0)
			{
				buff = (byte[]) clsGlobal.Modbus_comm.clsComm.Input;
				int add = MB_H_CRC_LEN -2;
				// Exactly 13 bytes are needed; the seven fields are read from offset 3 in the
				// order hours, minutes, seconds, day, month, date, year.
				if(buff.Length == (RTC_LEN + MB_H_CRC_LEN))
				{
					clsGlobal.rtc_display.hours = buff[add];
					clsGlobal.rtc_display.minutes = buff[++add];
					clsGlobal.rtc_display.seconds = buff[++add];
					clsGlobal.rtc_display.day = buff[++add];
					clsGlobal.rtc_display.month = buff[++add];
					clsGlobal.rtc_display.date = buff[++add];
					clsGlobal.rtc_display.year = buff[++add];
					Thread.Sleep(100);
					// GetRTC formats the clsGlobal.rtc_display fields just stored.
					this.lab_clock.Text = clsGlobal.Tools.GetRTC();
					this.Refresh();
				}
			}
		}
		//////////////////////// local function ///////////////////////////

		private void Display_update()
		{
			this.labP1_util.Text = util_kw.ToString();
			// PF is scaled by 100: 85 shows "0.85" and -92 shows "-0.92".
			this.labP2_util.Text = ((float)util_pf/100).ToString("###0.00");
			this.labV1_util.Text = util_volts.ToString();
			this.labA1_util.Text = util_amps.ToString();

			this.labP1.Text = gen_kw.ToString();
			this.labP2.Text = ((float)gen_pf/100).ToString("###0.00");
			this.labV1.Text = gen_volts.ToString();
			this.labA1.Text = gen_amps.ToString();


			if (_numberof_gen > 0)
			{
				for (int i=0;i<_numberof_gen;i++)
				{
					// Pushes each generator's values and derived flags into its control, and
					// renames it from gen_cfg.
					g1[i].set_update(g_kw[i],g_pf[i],g_running[i],g_auto_led[i],g_alarm[i],g_comm_fault[i]);
					g1[i].Text = clsPM_CFG_ALL.gen_cfg[i].gen_name;
				}
			}
			SC_led_display();
            this.Refresh();

		}

		// Refresh reaches the form's own controls only (Mono): the meters sit deeper
		public override void Refresh()
		{
			base.Refresh();
			pal_v.Refresh();
			pal_a.Refresh();
			pal_kw.Refresh();
			pal_pf.Refresh();
		}

		private void SC_led_display()
		{

			// Orange marks a set relay bit and silver a clear one.
			this.led_SC1.BackColor = (relay_Permissive1)?	(Color.Orange):(Color.Silver);
			this.led_SC2.BackColor = (relay_Permissive2)?	(Color.Orange):(Color.Silver);
			this.led_SC3.BackColor = (relay_Permissive3)?	(Color.Orange):(Color.Silver);
			this.led_SC4.BackColor = (relay_LoadShed1)?		(Color.Orange):(Color.Silver);
			this.led_SC5.BackColor = (relay_LoadShed2)?		(Color.Orange):(Color.Silver);
			this.led_SC6.BackColor = (relay_LoadShed3)?		(Color.Orange):(Color.Silver);
			this.led_SC7.BackColor = (relay_AllGeneratorsRunning)?(Color.Orange):(Color.Silver);
			this.led_SC8.BackColor = (relay_ExerciseWithTransfer)?(Color.Orange):(Color.Silver);

		}

		private void update_ram()
		{
			// Layout from offset 3: four total words, leading and relay bytes, 10 kW words, 10 PF
			// words, 10 system status bytes, 10 run status bytes, then the switch and shutdown
			// words. That is 74 bytes, offsets 3 to 76.
			int add = MB_H_CRC_LEN - 2;
			this.gen_kw = (short) clsTools.Bytes_to_Word16(buff_recv[add],buff_recv[add+1]);
			add+=2;
			this.gen_pf = (short) clsTools.Bytes_to_Word16(buff_recv[add],buff_recv[add+1]);
			add+=2;
			this.gen_volts = (short) clsTools.Bytes_to_Word16(buff_recv[add],buff_recv[add+1]);
			add+=2;
			this.gen_amps = (short) clsTools.Bytes_to_Word16(buff_recv[add],buff_recv[add+1]);
			add+=2;
			this.gen_leading = (byte) buff_recv[add];
			add+=1;
			this.relay_states = (byte) buff_recv [add];
			add+=1;

				for (int i=0;i < MAX_NUM_GENS;i++)
				{
					this.g_kw[i]= (short)clsTools.Bytes_to_Word16(buff_recv[add],buff_recv[add+1]);
					add+=2;
				}

				for (int i=0;i < MAX_NUM_GENS;i++)
				{
					this.g_pf[i]= (short) (clsTools.Bytes_to_Word16(buff_recv[add],buff_recv[add+1]));
					add+=2;
				}

				for (int i=0;i < MAX_NUM_GENS;i++)
				{
					this.g_sys_status[i]= (byte) (buff_recv[add+i]);
				}
				add+=MAX_NUM_GENS;

				for (int i=0;i < MAX_NUM_GENS;i++)
				{
					this.g_run_status[i]= (byte) (buff_recv[add+i]);
				}
				add+=MAX_NUM_GENS;

				// Bit i selects generator i's switch in draw_switch.
				this.g_sw = (short) (clsTools.Bytes_to_Word16(buff_recv[add],buff_recv[add+1]));
				add+=2;

				this.g_shutdown = (short) (clsTools.Bytes_to_Word16(buff_recv[add],buff_recv[add+1]));

				// Derived flags are rebuilt after every parse.
				set_gen_status();
		}

		/// <summary>
		/// Two passes combine into each generator's flags: run status sets running and the auto
		/// LED, then system status can override running and sets alarm and comm fault.
		/// </summary>
		private void set_gen_status()
		{
			for (int i=0;i < MAX_NUM_GENS; i++)
			{
				//generator

				switch ((byte) g_run_status[i])
				{
					// Run status 0 or 8 means stopped, and 1-7 means running; other values leave
					// g_running as it was.
					case 0:
					case 8:
					{
						g_running[i] = 0;
						switch ((byte) g_sys_status[i])
						{
							case 13:
							case 14:
							case 15:
							{
								g_auto_led[i] =0;
								break;
							}
							default:
							{
								g_auto_led[i] =1;
								break;
							}
						}
						break;
					}
					case 1:
					case 2:
					case 3:
					case 4:
					case 5:
					case 6:
					case 7:
					{
						g_running[i] = 1;
						break;
					}
				}
				//auto
				switch ((byte) g_run_status[i])
				{
					// The auto LED ends as 0 for run status 0 or 1 and as 1 for any other value.
					case 0:
					case 1:
						g_auto_led[i] = 0;
						break;
					default:
						g_auto_led[i] =1;
						break;
				}

				switch ((byte) g_sys_status[i])
				{
					// System status 0, 1 and 12-15 force stopped; 15 is a comm fault and 13 or 14
					// an alarm. For example run 3 with system 14 ends stopped with the alarm set.
					case 0:
					case 1:
					case 12:
					case 13:
					case 14:
					case 15:
						g_running[i] =0;
						g_comm_fault[i] = (byte)((g_sys_status[i] == 15)?1:0);
						g_alarm[i] = (byte)(((g_sys_status[i] == 13) | (g_sys_status[i] == 14))?1:0);
						break;
					// Codes 6-11 force running and clear both faults; other codes leave alarm and
					// comm fault from the previous poll.
					case 6:
					case 7:
					case 8:
					case 9:
					case 10:
					case 11:
						g_running[i] =1;
						g_alarm[i] =0;
						g_comm_fault[i] =0;
						break;
					default:
						break;
				}
			}
		
		}

		public void release_res()
		{
			// Handlers are detached one per call, as many times as they were attached, so the
			// counts balance.
			clsGlobal.Modbus_comm.clsComm.InBufferCount =0;
			if (res_count >0)
			{
				for (int i=0;i<res_count;i++)
				{
					clsGlobal.Modbus_comm.clsComm.OnComm -= new System.EventHandler(this.clsComm_OnComm_rwfn);
				}
				res_count = 0;
			}
			if (res_count_RTC >0)
			{
				for (int i=0;i<res_count_RTC;i++)
				{
					clsGlobal.Modbus_comm.clsComm.OnComm -= new System.EventHandler(this.clsComm_OnComm_RTC);
				}
				res_count_RTC = 0;
			}

		}


		private void PM_time_Tick(object sender, System.EventArgs e)
		{
			if (clsGlobal._connect > 0)
			{
				// Polling runs only while connected.
				clsGlobal.Tools.setting_timer(0);
				// More than 10 unanswered status requests are treated as lost communication.
				if (res_count > 10)
				{
					MainForm.lost_comm = 1;
					// loss_comm_msg keeps a single message box even if ticks keep arriving.
					if (MainForm.loss_comm_msg !=1)
					{
						PM_time.Enabled = false;
						_abort =1;
						MainForm.loss_comm_msg = 1;
						MessageBox.Show("Lost Communication", "ERROR",MessageBoxButtons.OK,MessageBoxIcon.Warning);
						MainForm.lost_comm = 0;
						MainForm.loss_comm_msg = 0;
						this.Close();
					}
				}
				// The load-shed check runs once per MainForm.first_check and warns when the sum is
				// 0.
				if (MainForm.first_check == true)
				{
					MainForm.first_check = false;
					if (loadshed_check() == 0)
					{
						MessageBox.Show("Please set Permissive or Load Shed", "Information",MessageBoxButtons.OK,MessageBoxIcon.Information);
					}
				}
				if (_abort != 1)
				{
					GetPM_status();
				}
                // Runs after polling so the button state follows the latest relay bits and paint
                // count.
                Set_StartAndTransfer_Button_State();
			}
        }

        private void Set_StartAndTransfer_Button_State() {
            // Skipped while paused or after lost communication, leaving the buttons as they were.
            if (!PM_time.Enabled) {
                return;
            }
            // Both buttons show only for panel type 10, while connected and with generators
            // configured.
            this.btnStartAndTransfer.Visible =
                        btnTransferAndStop.Visible =
                            clsGlobal.panelType == 10 &&
                            clsGlobal._connect > 0 && _numberof_gen > 0;
            if (btnStartAndTransfer.Visible) {
                // Start is blocked while the all-generators-running relay is set; Stop needs a
                // closed switch at the last paint.
                btnStartAndTransfer.Enabled = !relay_AllGeneratorsRunning;
                btnTransferAndStop.Enabled = running_gen_count > 0;
            }
        }

		private void lab_clock_Click(object sender, System.EventArgs e)
		{
			// Polling is paused while the clock editor is open.
			set_abort(1);
			frmRTC_edit rtc=new frmRTC_edit();
			rtc.ShowDialog();
			Thread.Sleep(100);
			set_abort(0);
		}

		private void PM_alarm_Click(object sender, System.EventArgs e)
		{
			read_active_alarm();
		}

		private void read_active_alarm()
		{
			if (clsGlobal._connect >0)
			{
				set_abort(1);
				Thread.Sleep(200);
				// Sends -1 through S_Set to half the _Page_Alarm_Paging tag value; the alarm form
				// opens whether or not a reply has arrived.
				clsGlobal.Modbus_comm.S_Set(clsGlobal.curSID,
					-1,(ushort)(clsGlobal.vtag("_Page_Alarm_Paging") /2)); //for paging
				Thread.Sleep(400);
				if (clsGlobal.Modbus_comm.clsComm.InBufferCount >0)
				{
					byte[] recv_mb =  (byte[]) clsGlobal.Modbus_comm.clsComm.Input;
					frmActiveAlarm actlarm=new frmActiveAlarm((byte)0,(short)0, clsGlobal.Modbus_comm);
					actlarm.ShowDialog();
				}
				else
				{
					Thread.Sleep(100);
					byte[] recv_mb =  (byte[]) clsGlobal.Modbus_comm.clsComm.Input;
					frmActiveAlarm actlarm=new frmActiveAlarm((byte)0,(short)0, clsGlobal.Modbus_comm);
					actlarm.ShowDialog();
				}
				set_abort(0);
			}
		}

		private void panel2_Click(object sender, System.EventArgs e)
		{
			// Same as label1_Click except the gauges are not recomputed.
			set_abort(1);
			Thread.Sleep(200);
			frmMPS_CFG sub_display = new frmMPS_CFG();
			sub_display.ShowDialog();
			updateScreen();
			Display_update();
			set_abort(0);		
		}

		private void frmMPS_Closed(object sender, System.EventArgs e)
		{
			// Unlocks the menu and clears main_read_done so the next open starts fresh.
			MainForm._lock_menu =0;
			clsGlobal.main_read_done =0;
			release_res();
			if (sub_open_F == 1)
			{
				// Closing a child runs its Closed handler, which resets the shared flags.
				f1.Close();
			}
			if (sub_open_Bifuel == 1)
			{
				f2.Close();
			}
			if (clsGlobal._connect >0)
			{
				// Backup flags are cleared only when connected.
				clear_back_mem();
			}
		}

		public byte Get_numberof_Gen()
		{
			byte numberof_gen= 0;
			// Requests 2 bytes at _Power_Manager_Crit + 86; the count is the byte four from the
			// end of the reply.
			clsGlobal.Modbus_comm.verReadWrite(clsGlobal.curSID, 
				(uint)(clsGlobal.vtag("_Power_Manager_Crit") + 86),2,1);
			Thread.Sleep(400);	
			if(clsGlobal.Modbus_comm.clsComm.InBufferCount >0)
			{
				byte[] recv_mb = (byte[]) clsGlobal.Modbus_comm.clsComm.Input;
				if(clsGlobal.Modbus_comm.IsValidResp(recv_mb, clsGlobal.curSID) == 0)
				{
					numberof_gen = (byte) recv_mb[recv_mb.Length -4];
				}
				else
				{
					// 255 marks an invalid reply; btnConfig_Click keeps the old count because 255
					// exceeds MAX_NUM_GENS.
					numberof_gen = 255; // no response 
				}
			}
			else
			{
				// Nothing after 400 ms: waits 300 ms more and tries to parse whatever is there.
				Thread.Sleep(300);	
				byte[] recv_mb = (byte[]) clsGlobal.Modbus_comm.clsComm.Input;
				if(clsGlobal.Modbus_comm.IsValidResp(recv_mb, clsGlobal.curSID) == 0)
				{
					numberof_gen = (byte) recv_mb[recv_mb.Length -4];
				}
				else
				{
					numberof_gen = 255; // no response 
				}
			}
			return numberof_gen;
		}
		
		
		private void btnConfig_Click(object sender, System.EventArgs e)
		{
			if (clsGlobal._connect > 0)
			{
				set_abort(1);
				Thread.Sleep(200);
				frmMPS_CFG sub_display = new frmMPS_CFG();
				sub_display.ShowDialog();
				// The dialog may change voltage or CT settings, so the gauge ranges are
				// recomputed.
				init_m_pro();
				byte new_gen = Get_numberof_Gen();
				// Only 0..MAX_NUM_GENS is accepted, so 255 or any larger value keeps the current
				// count.
				if ((new_gen >= 0) && (new_gen <= MAX_NUM_GENS))
				{
					_numberof_gen = new_gen;
				}
				// BASE_LOC must match the new count before updateScreen respaces the controls.
				set_base_loc();
				updateScreen();
				Display_update();
				set_abort(0);				
			}
			else
			{
				// Offline, the dialog is shown with no pause and no relayout.
				frmMPS_CFG MPSconfig = new frmMPS_CFG();
				MPSconfig.ShowDialog();
			}
		}

		private void btnAlarm_Click(object sender, System.EventArgs e)
		{
			read_active_alarm();
		}

		private void reset_alarm() {
            // 2 is the normal reset value; at dongle level 4 or above, a confirmed prompt sends
            // 3840 instead.
            short alarmReset = 2;
            if (clsGlobal.DongleLevel() >= 4) {
                if (DialogResult.Yes == MessageBox.Show("Wipe the Alarm Log clean?",
                        "Alarm Log",
                        MessageBoxButtons.YesNo,
                        MessageBoxIcon.Warning,
                        MessageBoxDefaultButton.Button2)) {
                    alarmReset = 3840;
                }
            }
			// The button stays disabled during the exchange so it cannot be pressed twice.
			btnAlarm_reset.Enabled = false;
			set_abort(1);
			Thread.Sleep(100);
			clsGlobal.Modbus_comm.S_Set(clsGlobal.curSID,
							alarmReset,
							(ushort)(clsGlobal.vtag("Alarm_ACK")/2));
			Thread.Sleep(400);	
			if(clsGlobal.Modbus_comm.clsComm.InBufferCount >0)
			{
				byte[] recv_mb = (byte[]) clsGlobal.Modbus_comm.clsComm.Input;
			}
			set_abort(0);
			btnAlarm_reset.Enabled = true;
		}

		/// <summary>
		/// Sends dataword through S_Set to half the _HID_Button tag value, between a pause and a
		/// resume.
		/// </summary>
		private void SendButtonValue(short dataword) {
			set_abort(1);
			Thread.Sleep(100);
			clsGlobal.Modbus_comm.S_Set(clsGlobal.curSID, dataword,(ushort) (clsGlobal.vtag("_HID_Button")/2));
			Thread.Sleep(400);	
			if(clsGlobal.Modbus_comm.clsComm.InBufferCount >0)
			{
				byte[] recv_mb = (byte[]) clsGlobal.Modbus_comm.clsComm.Input;
			}
			set_abort(0);
		}

        private void StartAndTransfer() {
            // 14 is the value sent for Start and Transfer.
            const short startAndTransfer = 14;
            SendButtonValue(startAndTransfer);
        }

        private void TransferAndStop() {
			// 15 is the value sent for Transfer and Stop.
			const short transferAndStop = 15;
			SendButtonValue(transferAndStop);
		}

		private void btnAlarm_reset_Click(object sender, System.EventArgs e)
		{
			if (clsGlobal._connect >0)
			{
                // Needs security level 2 or above and the alarm_reset_enable flag.
                if (clsGlobal.secu_level < 2) {
                    MessageBox.Show("You need a different security password to reset alarm!", "Security warning",
                        MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }
                
				if (clsGlobal.alarm_reset_enable)
				{
					reset_alarm();
				}
                else {
                    MessageBox.Show("Your PM-DCP does not have this feature", "Alarm Reset Feature",
                        MessageBoxButtons.OK, MessageBoxIcon.Warning);
				}
			}
		}

		private void btnAlarm_ACK_Click(object sender, System.EventArgs e)
		{
			if (clsGlobal._connect >0)
			{
				btnAlarm_ACK.Enabled = false;
				set_abort(1);
				Thread.Sleep(100);
				// Acknowledge sends 1 to the same Alarm_ACK register reset_alarm uses.
				clsGlobal.Modbus_comm.S_Set(clsGlobal.curSID, 
					1,(ushort)(clsGlobal.vtag("Alarm_ACK")/2));
				Thread.Sleep(400);	
				if(clsGlobal.Modbus_comm.clsComm.InBufferCount >0)
				{
					byte[] recv_mb = (byte[]) clsGlobal.Modbus_comm.clsComm.Input;
				}
				set_abort(0);
				btnAlarm_ACK.Enabled = true;
			}

		}

		private void set_front_panel_leds(byte panel_leds)
		{
			// Stores the masked bits, not 0 or 1: auto_sw is 4 when set, so later checks compare
			// with 0.
			clsGlobal.front_panel_leds_array.fault_led = (byte) (panel_leds & 0x08);
			clsGlobal.front_panel_leds_array.auto_sw = (byte) (panel_leds & 0x04);
			clsGlobal.front_panel_leds_array.manual_sw = (byte) (panel_leds & 0x02);
			if (clsGlobal.front_panel_leds_array.fault_led == 0)
			{
				PM_alarm.BackColor = Color.Lime;

			}
			else
			{
				PM_alarm.BackColor = Color.Red;
			}

			//set switch
			if ((clsGlobal.front_panel_leds_array.auto_sw == 0) & (clsGlobal.front_panel_leds_array.manual_sw == 0))
			{
				this.pic_sw.Image = this.picOff.Image;
			}
			else
			{
				// If both auto and manual bits are set, auto wins.
				if  (clsGlobal.front_panel_leds_array.auto_sw !=0)
				{
					this.pic_sw.Image = this.picAuto.Image;
				}
				else
				{
					if (clsGlobal.front_panel_leds_array.manual_sw !=0)
					{
						this.pic_sw.Image = this.picMan.Image;
					}
				}
			}
		}

		private void Get_Front_Panel_leds()
		{
			// At most two attempts of 400 ms each; the first valid reply ends the loop.
			for (int i=0;i<2;i++)
			{
				clsGlobal.Modbus_comm.verReadWrite(clsGlobal.curSID, 
					clsGlobal.vtag("_Engine_Front_Panel_LEDs"),2,1);
				Thread.Sleep(400);	
				if(clsGlobal.Modbus_comm.clsComm.InBufferCount >0)
				{
					recv_buff = (byte[]) clsGlobal.Modbus_comm.clsComm.Input;
					if (clsGlobal.Modbus_comm.IsValidResp(recv_buff, clsGlobal.curSID)==0)
					{
						// Reads the byte at offset 4, the second data byte of the 2-byte reply.
						set_front_panel_leds(recv_buff[MB_H_CRC_LEN -1]);	
						break;
					}
				}
			}
		}

		/////////////// meter ///////////////// 
		private void init_m_pro()
		{
			// Any exception leaves the gauge fields at what was set before it.
			try
			{
				// All three gauges use pal_v's height, 64 at design size, so the center is 32.
				this.m_voltage.center_x = this.pal_v.Height/2;
				this.m_voltage.center_y = this.pal_v.Height/2;
				if (clsGlobal._connect > 0)
				{
					// 120% of system voltage rounded down to tens: 480 gives 5760 / 100 = 57, then
					// 570.
					this.m_voltage.max_v = (((int) clsPM_CFG_ALL.system_voltage)*12/100)*10;
				}
				else
				{
					this.m_voltage.max_v = 500;
				}
				// A zero result, such as a system voltage of 0, falls back to 480.
				if (this.m_voltage.max_v == 0)
				{
					this.m_voltage.max_v = 480;
				}


				this.m_amps.center_x = this.pal_v.Height/2;
				this.m_amps.center_y = this.pal_v.Height/2;
				if (clsGlobal._connect > 0)
				{
					// CT ratio times 5, rounded down to tens: 400 gives 2000 and 333 gives 1660.
					this.m_amps.max_v = ((int)clsGlobal.gen.UTIL_CT_Ratio)*5/10 * 10;
				}
				else
				{
					this.m_amps.max_v = 1000;
				}


				this.m_kw.center_x = this.pal_v.Height/2;
				this.m_kw.center_y = this.pal_v.Height/2;
				// Three-phase power in hundreds of kW, then one hundred added: 570 V and 2000 A
				// give 1974480 / 100000 = 19, then 2000.
				this.m_kw.max_v = (int)(((float)this.m_voltage.max_v * (float)this.m_amps.max_v * 1.732)/100000);
				this.m_kw.max_v = this.m_kw.max_v * 100 + 100;
			}
			catch
			{

			}
		}

		private void pal_v_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
		{
			Font fnt = new Font("Arial", 10);
			SolidBrush brush = new SolidBrush(Color.Blue);
			e.Graphics.FillEllipse(brush, 0, 0, this.pal_v.Height, this.pal_v.Height);
			Pen myPen = new Pen(Color.White, 2);
			// For height 64: 3 + 32 + (int)(27 × 0.7071) = 54, the lower-right end of the scale
			// where the maximum is printed.
			int end_point = 3+ this.pal_v.Height/2 + (int)((this.pal_v.Height/2 - 5)*Math.Sin(Math.PI /4));
			e.Graphics.DrawLine(myPen, this.pal_v.Height/2, this.pal_v.Height/2, end_point, end_point);
			brush = new SolidBrush(Color.Black);
			e.Graphics.DrawString(this.m_voltage.max_v.ToString(), fnt, brush, end_point, end_point -3);
			e.Graphics.DrawString("0", fnt, brush, 0, end_point -3);

			// The second white line ends at x 12 on the same row, the zero end of the scale.
			e.Graphics.DrawLine(myPen, this.pal_v.Height/2, this.pal_v.Height/2,12,end_point);
			brush = new SolidBrush(Color.Red);
			e.Graphics.FillEllipse(brush, this.pal_v.Height/2 - 5, this.pal_v.Height/2-5, 10, 10);

			////// voltage   display
			Set_V_meter_display(e);
			brush.Dispose();
			myPen.Dispose();
		}

		private void Set_V_meter_display(System.Windows.Forms.PaintEventArgs e)
		{
			try
			{
				m_display pmeter = new m_display();
				if (clsPM_CFG_ALL.system_voltage !=0)
				{
					// Uses 120% of system voltage without the rounding in init_m_pro, so the
					// needle scale can differ slightly from the printed maximum.
					pmeter.v_max = ((int)clsPM_CFG_ALL.system_voltage)*12/10;
				}
				else
				{
					pmeter.v_max = this.m_voltage.max_v; 
				}
				pmeter.v_mid = pmeter.v_max/2;
				pmeter.read_v = util_volts;

				int minor = pmeter.v_max/6;
				int center = this.pal_v.Height/2;
				// The needle angle is 0 (pointing left) at v_max / 6 and rises 3π/2 across v_max.
				// A reading of 0 gives -π/4, the lower-left zero mark; v_max gives 5π/4, lower
				// right.
				double test = ( (pmeter.read_v - minor) * 3) *(Math.PI/2)/(pmeter.v_max);
				// With v_max 576 (480 V system) and center 32, a 480 V reading gives angle π, so
				// the needle ends at (59, 32), pointing right.
				pmeter.m_X = center - (int) ((center-5)*Math.Cos(test));
				pmeter.m_Y = center - (int) ((center-5)*Math.Sin(test));
						
				Pen myPen = new Pen(Color.Red, 3);
				e.Graphics.DrawLine(myPen, this.pal_v.Height/2, this.pal_v.Height/2, pmeter.m_X, pmeter.m_Y);
				myPen.Dispose();
			}
			catch
			{
			}
		}

		private void Set_A_meter_display(System.Windows.Forms.PaintEventArgs e)
		{
			try
			{
				m_display pmeter = new m_display();
				pmeter.v_max = this.m_amps.max_v; 
				pmeter.v_mid = pmeter.v_max/2;
				pmeter.read_v = util_amps;

				int minor = pmeter.v_max/6;
				int center = this.pal_v.Height/2;
				// Same mapping as the voltage needle, scaled to m_amps.max_v.
				double test = ( (pmeter.read_v - minor) * 3) *(Math.PI/2)/(pmeter.v_max);
				pmeter.m_X = center - (int) ((center-5)*Math.Cos(test));
				pmeter.m_Y = center - (int) ((center-5)*Math.Sin(test));
						
				Pen myPen = new Pen(Color.Red, 3);
				e.Graphics.DrawLine(myPen, this.pal_v.Height/2, this.pal_v.Height/2, pmeter.m_X, pmeter.m_Y);
				myPen.Dispose();
			}
			catch
			{
			}
		}

		private void Set_KW_meter_display(System.Windows.Forms.PaintEventArgs e)
		{
			try
			{
				m_display pmeter = new m_display();
				pmeter.v_max = this.m_kw.max_v; 
				pmeter.v_mid = pmeter.v_max/2;
				pmeter.read_v = util_kw;

				int minor = pmeter.v_max/6;
				int center = this.pal_v.Height/2;
				// Same mapping as the voltage needle, scaled to m_kw.max_v.
				double test = ( (pmeter.read_v - minor) * 3) *(Math.PI/2)/(pmeter.v_max);
				pmeter.m_X = center - (int) ((center-5)*Math.Cos(test));
				pmeter.m_Y = center - (int) ((center-5)*Math.Sin(test));
						
				Pen myPen = new Pen(Color.Red, 3);
				e.Graphics.DrawLine(myPen, this.pal_v.Height/2, this.pal_v.Height/2, pmeter.m_X, pmeter.m_Y);
				myPen.Dispose();
			}
			catch
			{
			}
		}

		private void Set_PF_meter_display(System.Windows.Forms.PaintEventArgs e)
		{
			try
			{
				m_display pmeter = new m_display();
				pmeter.v_max = this.m_kw.max_v; 
				pmeter.v_mid = pmeter.v_max/2;
				pmeter.read_v = util_pf;

				int center = this.pal_v.Height/2;
				// PF × 100 maps linearly: 0 points left, 100 straight up, -100 straight down. A PF
				// of 85 gives about 1.335 rad and ends near (26, 6).
				double test = ( pmeter.read_v ) * (Math.PI/2)/100;
				pmeter.m_X = center - (int) ((center-5)*Math.Cos(test));
				pmeter.m_Y = center - (int) ((center-5)*Math.Sin(test));
						
				Pen myPen = new Pen(Color.Red, 3);
				e.Graphics.DrawLine(myPen, this.pal_v.Height/2, this.pal_v.Height/2, pmeter.m_X, pmeter.m_Y);
				myPen.Dispose();
			}
			catch
			{
			}
		}

		private void pal_a_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
		{
			Font fnt = new Font("Arial", 10);
			SolidBrush brush = new SolidBrush(Color.Blue);
			// Same dial as the voltage gauge, labelled with m_amps.max_v.
			e.Graphics.FillEllipse(brush, 0, 0, this.pal_a.Height, this.pal_a.Height);
			Pen myPen = new Pen(Color.White, 2);
			int end_point = 3+ this.pal_a.Height/2 + (int)((this.pal_a.Height/2 - 5)*Math.Sin(Math.PI /4));
			e.Graphics.DrawLine(myPen, this.pal_a.Height/2, this.pal_a.Height/2, end_point, end_point);
			brush = new SolidBrush(Color.Black);
			e.Graphics.DrawString(this.m_amps.max_v.ToString(), fnt, brush, end_point, end_point -3);
			e.Graphics.DrawString("0", fnt, brush, 0, end_point -3);

			e.Graphics.DrawLine(myPen, this.pal_a.Height/2, this.pal_a.Height/2,12,end_point);
			brush = new SolidBrush(Color.Red);
			e.Graphics.FillEllipse(brush, this.pal_a.Height/2 - 5, this.pal_a.Height/2-5, 10, 10);

			Set_A_meter_display(e);
			brush.Dispose();
			myPen.Dispose();
		}

		private void pal_kw_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
		{
			Font fnt = new Font("Arial", 10);
			SolidBrush brush = new SolidBrush(Color.Blue);
			// Same dial as the voltage gauge, labelled with m_kw.max_v.
			e.Graphics.FillEllipse(brush, 0, 0, this.pal_kw.Height, this.pal_kw.Height);
			Pen myPen = new Pen(Color.White, 2);
			int end_point = 3+ this.pal_kw.Height/2 + (int)((this.pal_kw.Height/2 - 5)*Math.Sin(Math.PI /4));
			e.Graphics.DrawLine(myPen, this.pal_kw.Height/2, this.pal_kw.Height/2, end_point, end_point);
			brush = new SolidBrush(Color.Black);
			e.Graphics.DrawString(this.m_kw.max_v.ToString(), fnt, brush, end_point, end_point -3);
			e.Graphics.DrawString("0", fnt, brush, 0, end_point -3);

			e.Graphics.DrawLine(myPen, this.pal_kw.Height/2, this.pal_kw.Height/2,12,end_point);
			brush = new SolidBrush(Color.Red);
			e.Graphics.FillEllipse(brush, this.pal_kw.Height/2 - 5, this.pal_kw.Height/2-5, 10, 10);

			Set_KW_meter_display(e);
			brush.Dispose();
			myPen.Dispose();
		}

		private void pal_pf_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
		{
			Font fnt = new Font("Arial", 10);
			SolidBrush brush = new SolidBrush(Color.Blue);
			e.Graphics.FillEllipse(brush, 0, 0, this.pal_pf.Height, this.pal_pf.Height);
			Pen myPen = new Pen(Color.White, 2);

            // The PF dial has a single horizontal reference line from the left edge to the hub.
            e.Graphics.DrawLine(myPen, 0, this.pal_pf.Height / 2, this.pal_pf.Height / 2, this.pal_pf.Height / 2);
			brush = new SolidBrush(Color.Black);
			e.Graphics.DrawString("0", fnt, brush, this.pal_pf.Height, this.pal_pf.Height/2 -10);
			e.Graphics.DrawString("-1", fnt, brush, this.pal_pf.Height/2-3, this.pal_pf.Height - 15);
			e.Graphics.DrawString("1", fnt, brush, this.pal_pf.Height/2-3, 0);

			brush = new SolidBrush(Color.Red);
			e.Graphics.FillEllipse(brush, this.pal_pf.Height/2 - 5, this.pal_pf.Height/2-5, 10, 10);

			Set_PF_meter_display(e);
			brush.Dispose();
			myPen.Dispose();
		}

		private void GetSys_plus_Data()
		{
			// Clears stale input before asking, so the check below sees only this reply.
			clsGlobal.Modbus_comm.clsComm.InBufferCount =0;
			Thread.Sleep(50);
			clsGlobal.Modbus_comm.verReadWrite(clsGlobal.curSID, clsGlobal.vtag("RPM_Num_Flywheel_Teeth_start"),(byte)clsGlobal.gen.RWsize,1);
			// Waits 400 ms on dial-up and 200 ms otherwise, then 200 ms more if nothing has
			// arrived.
			if(frmSite.bDialup)
			{
				Thread.Sleep(400);	
			}
			else
			{
				Thread.Sleep(200);	
			}
			if (clsGlobal.Modbus_comm.clsComm.InBufferCount ==0)
			{
				Thread.Sleep(200);	
			}
			if (clsGlobal.Modbus_comm.clsComm.InBufferCount >0)
			{
				recv_buff = (byte[]) clsGlobal.Modbus_comm.clsComm.Input;
				if (clsGlobal.Modbus_comm.IsValidResp(recv_buff, clsGlobal.curSID) == 0)
				{
					// Parsed from offset 5: three flywheel tooth words, the utility and generator
					// CT ratios, then the two phase-to-neutral bytes.
					int scan_add = MB_H_CRC_LEN;
					clsGlobal.gen.RPM1_Num_Flywheel_Teeth = clsTools.Bytes_to_Word16(recv_buff[scan_add],recv_buff[scan_add+1]);
					scan_add+=2;
					clsGlobal.gen.RPM2_Num_Flywheel_Teeth = clsTools.Bytes_to_Word16(recv_buff[scan_add],recv_buff[scan_add+1]);
					scan_add+=2;
					clsGlobal.gen.RPM3_Num_Flywheel_Teeth = clsTools.Bytes_to_Word16(recv_buff[scan_add],recv_buff[scan_add+1]);
					scan_add+=2;
					clsGlobal.gen.UTIL_CT_Ratio =(ushort) clsTools.Bytes_to_Word16(recv_buff[scan_add],recv_buff[scan_add+1]);
					scan_add+=2;
					clsGlobal.gen.GEN_CT_Ratio =(ushort) clsTools.Bytes_to_Word16(recv_buff[scan_add],recv_buff[scan_add+1]);
					scan_add+=2;
					clsGlobal.gen.UTIL_Phase_to_Neutral =(byte)recv_buff[scan_add++];
					clsGlobal.gen.GEN_Phase_to_Neutral =(byte)recv_buff[scan_add++];

				}
			}
		}

		private void btnPrint_Click(object sender, System.EventArgs e)
		{

			
			
		}

		private void panel2_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
		{
			Font fnt = new Font("Arial", 10);
			SolidBrush brush = new SolidBrush(Color.Blue);
			brush = new SolidBrush(Color.Black);
            // Draws a "0" at panel2's left edge, 10 px below the center of the PF dial.
            e.Graphics.DrawString("0", fnt, brush, -2, this.pal_pf.Height / 2 + 10);

			brush.Dispose();
		}

		private void run_timer_Tick(object sender, System.EventArgs e)
		{
			for (int i=0;i<_numberof_gen;i++)
			{
				// Calls set_run on each control whose generator set_gen_status marked running.
				if (g_running[i] == 1)
				{
					g1[i].set_run();
				}
			}
		}


        private void btnStartAndTransfer_Click(object sender, EventArgs e) {
            // Sends the Start and Transfer value through SendButtonValue, which pauses polling
            // around the write.
            StartAndTransfer();
        }

        private void btnTransferAndStop_Click(object sender, EventArgs e) {
            TransferAndStop();
        }
	}
}
