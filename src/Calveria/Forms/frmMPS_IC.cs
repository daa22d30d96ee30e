/*
 * Shows a live status screen for a controller and up to ten generator positions: it polls the
 * device through the shared comm object, decodes each reply into fields, and redraws dials, LEDs,
 * generator controls and a switch diagram from them. A timer tick calls GetPM_status, which reads
 * the front-panel LEDs, sends the main status request and subscribes clsComm_OnComm_rwfn; that
 * handler decodes the reply through update_ram, refreshes the labels through Display_update, then
 * reads the clock and the utility values. Every dialog and generator sub form is opened between
 * set_abort(1) and set_abort(0), which stop and restart the timer and pass the same state on to
 * open sub forms. Layout fields set by Set_Gen_Size, Get_size_data and set_switch_position are
 * shared by the size handlers and all paint methods, and the switch positions can only be computed
 * once the generator controls exist.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace Calveria
{
	/// <summary>
	/// Summary description for frmMPS_IC.
	/// </summary>
	public class frmMPS_IC : System.Windows.Forms.Form
	{
		/// <summary>
		/// Index of this form's slot in clsGlobal.w_reg; set_abort marks that slot open and active
		/// when polling resumes and clears its active flag when polling stops.
		/// </summary>
		public byte FORMID = 3;

		/// <summary>
		/// Length passed with the main status read; update_ram consumes exactly 76 bytes from index
		/// 3: four two-byte totals (8), the leading and relay bytes (2), ten kW and ten PF words
		/// (40), ten system and ten run status bytes (20), the switch and shutdown words (4) and
		/// the two transfer switch bytes (2).
		/// </summary>
		public const byte PM_RES_LEN = 76;
		
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Timer PM_time;
		private System.Windows.Forms.Label lab_clock;
		private System.Windows.Forms.ProgressBar progressBar1;
		private System.ComponentModel.IContainer components;

		/// <summary>
		/// Start tag of the utility block that Receive_Util_data reads.
		/// </summary>
		private uint PM_util_data_addr = clsGlobal.vtag("AI_Bus_AVG_Curr_RMS");
		/// <summary>
		/// Reply length for the utility read: the distance from the current tag to the frequency
		/// tag plus four more bytes; the byte cast keeps only the low 8 bits, so the span has to
		/// stay under 256.
		/// </summary>
		private byte PM_util_data_len = (byte)(clsGlobal.vtag("AI_Bus_Freq") - clsGlobal.vtag("AI_Bus_AVG_Curr_RMS") + 2 + 2);
		/// <summary>
		/// A_V_step, V_KW_step and KW_PF_step are tag address differences used directly as byte
		/// offsets into the utility reply, so the reply has to hold the values at the same relative
		/// positions as their tags; amps sits at index 3 and each step moves to the next 32-bit
		/// value.
		/// </summary>
		private int A_V_step = (int)(clsGlobal.vtag("AI_Bus_AVG_Volt_RMS") - clsGlobal.vtag("AI_Bus_AVG_Curr_RMS"));
		private int V_KW_step = (int)(clsGlobal.vtag("AI_Bus_Total_KW") - clsGlobal.vtag("AI_Bus_AVG_Volt_RMS"));
		private int KW_PF_step = (int)(clsGlobal.vtag("AI_Bus_Total_PF") - clsGlobal.vtag("AI_Bus_Total_KW"));
		
		private System.Windows.Forms.HelpProvider helpProvider1;
		/// <summary>
		/// Count of clsComm_OnComm_rwfn subscriptions still waiting for a reply: GetPM_status adds
		/// one, the handler removes one, release_res clears them all, and PM_time_Tick treats a
		/// count above 10 as lost communication.
		/// </summary>
		private int res_count = 0;
		
		/// <summary>
		/// Left x of the first generator control and of the load bus; set_base_loc picks it from
		/// the generator count.
		/// </summary>
		private int BASE_LOC = 20;
		/// <summary>
		/// Set to 1 once the first set of generator controls has been added, so Load and
		/// SizeChanged create them only once between them.
		/// </summary>
		public byte _bload = 0;
		/// <summary>
		/// 1 while polling is paused; PM_time_Tick skips the status request while it is 1.
		/// </summary>
		public byte _abort = 0;
		/// <summary>
		/// Generator control size limits applied by Set_Gen_Size: width is held within 110 to 120
		/// and height within 120 to 130 pixels; Gen_Base_H also sets the gap above the switch row
		/// in Get_size_data.
		/// </summary>
		private const int Gen_Base_W = 110;
		private const int Gen_Base_H = 120;
		private const int Gen_MAX_H = 130;
		private const int Gen_MAX_W = 120;
		
		/// <summary>
		/// Extra pixels added to the lower end of the generator-side blade in
		/// draw_util_gen_s_open_close.
		/// </summary>
		private const byte CONTACT_AJUST = 5;
		/// <summary>
		/// Scale settings for the voltage, amps and kW dials; init_m_pro fills max_v, which the
		/// needle code uses as full scale.
		/// </summary>
		public  frmMPS_IC.m_struct	m_voltage;
		public  frmMPS_IC.m_struct	m_amps;
		private System.Windows.Forms.GroupBox groupBox2;
		private System.Windows.Forms.Label led_SC8;
		private System.Windows.Forms.Label led_SC7;
		private System.Windows.Forms.Label led_SC6;
		private System.Windows.Forms.Label led_SC5;
		private System.Windows.Forms.Label led_SC4;
		private System.Windows.Forms.Label led_SC1;
		private System.Windows.Forms.Label label14;
		private System.Windows.Forms.Label label13;
		private System.Windows.Forms.Label label10;
		private System.Windows.Forms.Label label11;
		private System.Windows.Forms.Label label12;
		private System.Windows.Forms.Label label15;
		
		/// <summary>
		/// Per-generator values decoded by update_ram and set_gen_status, indexed 0 to 9 by
		/// generator position; the status arrays keep their last value wherever set_gen_status
		/// assigns nothing new.
		/// </summary>
		private short[] g_kw = new short[10];
		private short[] g_pf = new short[10];
		private byte[] g_sys_status = new byte[10];
		private byte[] g_run_status = new byte[10];
		private byte[] g_running = new byte[10];
		private byte[] g_avarib = new byte[10];
		private byte[] g_alarm = new byte[10];
		private byte[] g_comm_fault = new byte[10];
		/// <summary>
		/// Relay byte split into 0/1 flags by set_relay_states_array, bit 0 at index 0.
		/// </summary>
		private byte[] relay_states_array = new byte[8];
		private System.Windows.Forms.Panel panel6;
		private System.Windows.Forms.Panel panel2;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.Panel pal_v;
		private System.Windows.Forms.PictureBox pictureBox1;
		private System.Windows.Forms.Label labV1;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Label lab_t_gen_kw;
		private System.Windows.Forms.Label lab_t_gen_pf;
		private System.Windows.Forms.Label label17;
		private System.Windows.Forms.Label label8;
		private System.Windows.Forms.Label label18;
		private System.Windows.Forms.Label lab_t_gen_v;
		private System.Windows.Forms.Label lab_t_gen_a;
		private System.Windows.Forms.GroupBox groupBox3;
		private System.Windows.Forms.Panel panel7;
		private System.Windows.Forms.Label label19;
		private System.Windows.Forms.Label labP2;
		private System.Windows.Forms.Panel pal_pf;
		private System.Windows.Forms.Panel panel4;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label label6;
		private System.Windows.Forms.Label labP1;
		private System.Windows.Forms.Panel pal_kw;
		private System.Windows.Forms.Panel panel3;
		private System.Windows.Forms.Label label7;
		private System.Windows.Forms.Label label16;
		private System.Windows.Forms.Label labA1;
		private System.Windows.Forms.Panel pal_a;

		/// <summary>
		/// Totals for all generators, decoded from the start of the main status reply and shown in
		/// the Total Gen Power box.
		/// </summary>
		private short gen_kw;
		private short gen_pf;
		private short gen_volts;
		private short gen_amps;
        private byte gen_leading;
		/// <summary>
		/// Utility readings from Receive_Util_data; util_pf is in hundredths, so 85 shows as 0.85.
		/// </summary>
		private int util_kw;
		private int util_pf;
		private int util_volts;
		private int util_amps;
        /// <summary>
        /// Utility and generator transfer switch states from the last two bytes of the status
        /// reply; nonzero draws that contact closed in red.
        /// </summary>
        private byte util_sw_IC;
        private byte gen_sw_IC;
        /// <summary>
        /// Raw relay byte from the status reply, expanded by set_relay_states_array.
        /// </summary>
        private byte relay_states;
		/// <summary>
		/// Bit mask of generator switches, bit 0 for the first generator, expanded into
		/// g_sw_bitmap_array.
		/// </summary>
		private short g_sw;
        private short g_shutdown;
		private System.Windows.Forms.Label label9;
		public frmMPS_IC.m_struct	m_kw;
		
		//define userControl
		private userGen[] g1;
		/// <summary>
		/// X centre of each generator's vertical switch line, filled by set_switch_position.
		/// </summary>
		private int[] switch_pos;
		/// <summary>
		/// Row y positions for the generators, switch contacts and load bus, computed by
		/// Get_size_data.
		/// </summary>
		private int switch_y_pos;
		private int gen_y_pos;
		private int load_y_pos;
		/// <summary>
		/// Transfer switch box geometry: set_switch_position places the box at the right edge above
		/// the load bus and derives the contact x and the utility and generator contact y values
		/// from it.
		/// </summary>
		private int switch_box_X;
		private int switch_box_Y;
		private int switch_box_W = 80;
		private int switch_box_H = 160;

		private int switch_box_Util_s_X;
		private int switch_box_Util_s_Y;
		private int switch_box_Gen_s_Y;

		/// <summary>
		/// Static and backed by frmMPS._numberof_gen, so every instance and that form share one
		/// count; updateScreen compares it with old_gen_no to add or remove controls.
		/// </summary>
		public static byte _numberof_gen { get { return frmMPS._numberof_gen; } set { frmMPS._numberof_gen = value; } }	// the count the configuration dialog keeps
		/// <summary>
		/// Generator count the screen was last laid out for; updateScreen adds or removes controls
		/// for the difference and then catches it up.
		/// </summary>
		private byte old_gen_no;
		/// <summary>
		/// Upper bound btnConfig_Click accepts for a count read from the device; the per-generator
		/// arrays are sized 10 to match.
		/// </summary>
		public const byte MAX_NUM_GENS = 10;
		private const byte switch_R = 10;
		/// <summary>
		/// Vertical gap in pixels between the upper and lower contact dots of a switch.
		/// </summary>
		private const byte switch_H = 35;

		/// <summary>
		/// Current generator control size, computed by Set_Gen_Size.
		/// </summary>
		private int Gen_W;
		private int Gen_H;

		/// <summary>
		/// One 0/1 flag per generator switch, set from g_sw; draw_switch draws a flagged switch
		/// closed.
		/// </summary>
		private byte[] g_sw_bitmap_array = new byte[10];
		/// <summary>
		/// Panel type read per generator when its form is opened; 255 means the read failed.
		/// </summary>
		private byte[] g_panelType = new byte[10];
		private System.Windows.Forms.Button btnConfig;
		private System.Windows.Forms.Button btnHelp;

		/// <summary>
		/// Last main status reply; update_ram reads it from index 3.
		/// </summary>
		private byte[] buff_recv = new byte[90];
		/// <summary>
		/// Replaced in the constructor by clsGlobal.Modbus_comm, so comm1 and clsGlobal.Modbus_comm
		/// name one object and share one input buffer, which is why the read methods can mix both
		/// names.
		/// </summary>
		private clsModbus comm1 = new clsModbus();
		/// <summary>
		/// Wait in milliseconds between sending the clock request and reading its reply: 500 for
		/// connection type 2, 400 otherwise.
		/// </summary>
		private int m_delay;
        private System.Windows.Forms.Button btnAlarm_reset;
        private System.Windows.Forms.Button btnAlarm_ACK;
        private System.Windows.Forms.PictureBox pic_sw;
        private System.Windows.Forms.PictureBox picOff;
        private System.Windows.Forms.PictureBox picMan;
        private System.Windows.Forms.PictureBox picAuto;
        private System.Windows.Forms.Label label25;
        private System.Windows.Forms.Label label24;
        private System.Windows.Forms.Label label23;
        private System.Windows.Forms.Label PM_alarm;
        private System.Windows.Forms.Button btnPrint;

        public clsBackup cfg_backup;
        /// <summary>
        /// Backup flags, index 0 for the main configuration and 1 to 10 for generator numbers;
        /// nonzero tells DisplayGenForm and the Closed handlers to use cfg_backup for that entry.
        /// </summary>
        private byte[] back_mem;
        private System.Windows.Forms.Label label2;
        public frmFPanelForm f1;
        /// <summary>
        /// 1 while the frmFPanelForm window is open; Gen_selected and frmMPS_IC_Closed close it
        /// when set.
        /// </summary>
        private byte sub_open_F = 0;
        public frmBiFuel f2;
        /// <summary>
        /// Same flag for the frmBiFuel window.
        /// </summary>
        private byte sub_open_Bifuel = 0;
        /// <summary>
        /// Number of closed generator switches counted by draw_switch on each paint; draw_Load_Line
        /// colours the load bus red when it is nonzero, so draw_switch has to run first.
        /// </summary>
        private byte running_ren_num;


        /// <summary>
        /// Attempt counter for the panel type read in DisplayGenForm, reset after each loop.
        /// </summary>
        private short retry_count = 0;
        /// <summary>
        /// 1-based number of the generator whose sub form is open, 0 when none; static, so shared
        /// by all instances.
        /// </summary>
        private static byte selected_gen = 0;

		/// <summary>
		/// Builds the controls, then sets the help path, array sizes, the shared comm object and
		/// timing; when frmSite.bDialup is set the poll interval goes from the designer's 1300 ms
		/// to 2000 ms.
		/// </summary>
		public frmMPS_IC()
		{
			InitializeComponent();
			this.Icon = clsGlobal.main_form.Icon;
			this.helpProvider1.HelpNamespace = clsGlobal.AppexePath +"help/Power_Manager_IC.html";

			switch_box_W = 80;
			switch_box_H = 160;

			g1 = new userGen[10];
			switch_pos = new int[10];
		
			comm1 = clsGlobal.Modbus_comm;

			if (clsGlobal.Connect_type == 2) //Direct
				m_delay = 500;
			else m_delay = 400;

            ToolTip tips = new ToolTip();
            tips.SetToolTip(this.PM_alarm, "Click to Display Active Alarm");
            tips.SetToolTip(this.lab_clock, "Real Time Clock, Click to Edit");

            if (frmSite.bDialup)
            {
                PM_time.Interval = 2000;
            }
		}
		
		/// <summary>
		/// Sets each dial's full scale. Voltage is the system voltage times 12/100, truncated,
		/// times 10: 480 gives 5760 / 100 = 57, so 570. Amps is the utility CT ratio times 5,
		/// truncated to tens: 200 gives 1000. kW is volts times amps times 1.732 over 100000,
		/// truncated, times 100 plus 100: 570 and 1000 give 9.87, so 900 + 100 = 1000. Offline uses
		/// 500 V and 1000 A, giving 900.
		/// </summary>
		private void init_m_pro()
		{	
			//Voltage 
			m_voltage.center_x = pal_v.Height/2;
			m_voltage.center_y = pal_v.Height/2;

			if (clsGlobal._connect > 0)
				m_voltage.max_v = (int)((clsPM_CFG_ALL.system_voltage * 12) / 100) *10; //Vc
			else
				m_voltage.max_v = 500;
			
			// Voltage falls back to 480 when the system voltage is small enough for the product to
			// round down to 0.
			if (m_voltage.max_v == 0) m_voltage.max_v = 480;
			
			//Amps
			m_amps.center_x = pal_v.Height/2;
			m_amps.center_y = pal_v.Height/2;
			if (clsGlobal._connect > 0)
				m_amps.max_v = clsGlobal.gen.UTIL_CT_Ratio * 5 / 10 * 10; // 5 is 5 A - meter, each IC has one meter.
			else
				m_amps.max_v = 1000;


			//KW
			m_kw.center_x = pal_v.Height/2;
			m_kw.center_y = pal_v.Height/2;
			m_kw.max_v = (int)((float)m_voltage.max_v * (float)m_amps.max_v* 1.732 / 100000);
			m_kw.max_v*= (100);
			m_kw.max_v+= 100;
		}

        /// <summary>
        /// Expands relay_states into relay_states_array, one 0/1 entry per bit, bit 0 (0x01) to
        /// index 0 through bit 7 (0x80) to index 7; 0xA1 gives 1,0,0,0,0,1,0,1.
        /// </summary>
        private void set_relay_states_array()
        {
            if ((relay_states & 0x01) != 0)
                relay_states_array[0] = 1;
            else
                relay_states_array[0] = 0;

            if ((relay_states & 0x02) != 0)
                relay_states_array[1] = 1;
            else
                relay_states_array[1] = 0;

            if ((relay_states & 0x04) != 0)
                relay_states_array[2] = 1;
            else
                relay_states_array[2] = 0;

            if ((relay_states & 0x08) != 0)
                relay_states_array[3] = 1;
            else
                relay_states_array[3] = 0;

            if ((relay_states & 0x10) != 0)
                relay_states_array[4] = 1;
            else
                relay_states_array[4] = 0;

            if ((relay_states & 0x20) != 0)
                relay_states_array[5] = 1;
            else
                relay_states_array[5] = 0;

            if ((relay_states & 0x40) != 0)
                relay_states_array[6] = 1;
            else
                relay_states_array[6] = 0;

            if ((relay_states & 0x80) != 0)
                relay_states_array[7] = 1;
            else
                relay_states_array[7] = 0;
        }

        /// <summary>
        /// Colours six relay LEDs orange for set flags and silver for clear ones; by their
        /// positions beside the labels, index 0 lights Signal before transfer, 6 All generators
        /// running, 7 Exercise with transfer, and 3, 4 and 5 Load shed 1, 2 and 3. Indexes 1 and 2
        /// have no LED.
        /// </summary>
        private void SC_led_display()
        {
            if (relay_states_array[0] == 0)
                led_SC1.BackColor = Color.Silver;
            else
                led_SC1.BackColor = Color.Orange;

          if (relay_states_array[3] == 0)
                led_SC4.BackColor = Color.Silver;
            else
                led_SC4.BackColor = Color.Orange;

            if (relay_states_array[4] == 0)
                led_SC5.BackColor = Color.Silver;
            else
                led_SC5.BackColor = Color.Orange;

            if (relay_states_array[5] == 0)
                led_SC6.BackColor = Color.Silver;
            else
                led_SC6.BackColor = Color.Orange;

            if (relay_states_array[6] == 0)
                led_SC7.BackColor = Color.Silver;
            else
                led_SC7.BackColor = Color.Orange;

            if (relay_states_array[7] == 0)
                led_SC8.BackColor = Color.Silver;
            else
                led_SC8.BackColor = Color.Orange;
        }

        /// <summary>
        /// Expands the low 10 bits of g_sw into g_sw_bitmap_array, ignoring bits 10 to 15; get_g_sw
        /// rebuilds the mask from the array, so 0x0205 sets indexes 0, 2 and 9 and rebuilds to
        /// 0x0205.
        /// </summary>
        public void set_switch_array()
        {
            if ((g_sw & 0x0001) != 0)
                g_sw_bitmap_array[0] = 1;
            else
                g_sw_bitmap_array[0] = 0;

            if ((g_sw & 0x0002) != 0)
                g_sw_bitmap_array[1] = 1;
            else
                g_sw_bitmap_array[1] = 0;

            if ((g_sw & 0x0004) != 0)
                g_sw_bitmap_array[2] = 1;
            else
                g_sw_bitmap_array[2] = 0;

            if ((g_sw & 0x0008) != 0)
                g_sw_bitmap_array[3] = 1;
            else
                g_sw_bitmap_array[3] = 0;

            if ((g_sw & 0x0010) != 0)
                g_sw_bitmap_array[4] = 1;
            else
                g_sw_bitmap_array[4] = 0;

            if ((g_sw & 0x0020) != 0)
                g_sw_bitmap_array[5] = 1;
            else
                g_sw_bitmap_array[5] = 0;

            if ((g_sw & 0x0040) != 0)
                g_sw_bitmap_array[6] = 1;
            else
                g_sw_bitmap_array[6] = 0;

            if ((g_sw & 0x0080) != 0)
                g_sw_bitmap_array[7] = 1;
            else
                g_sw_bitmap_array[7] = 0;

            if ((g_sw & 0x0100) != 0)
                g_sw_bitmap_array[8] = 1;
            else
                g_sw_bitmap_array[8] = 0;

            if ((g_sw & 0x0200) != 0)
                g_sw_bitmap_array[9] = 1;
            else
                g_sw_bitmap_array[9] = 0;

        }

        /// <summary>
        /// Sums 2 to the power i for each nonzero flag; the local g_sw hides the field, so the
        /// field is left unchanged. Flags at 0 and 2 give 1 + 4 = 5.
        /// </summary>
        public short get_g_sw()
        {
            short g_sw = 0;
            if (g_sw_bitmap_array[0] != 0)
                g_sw++;

            if (g_sw_bitmap_array[1] != 0)
                g_sw += 2;

            if (g_sw_bitmap_array[2] != 0)
                g_sw += 4;

            if (g_sw_bitmap_array[3] != 0)
                g_sw += 8;

            if (g_sw_bitmap_array[4] != 0)
                g_sw += 16;

            if (g_sw_bitmap_array[5] != 0)
                g_sw += 32;

            if (g_sw_bitmap_array[6] != 0)
                g_sw += 64;

            if (g_sw_bitmap_array[7] != 0)
                g_sw += 128;

            if (g_sw_bitmap_array[8] != 0)
                g_sw += 256;

            if (g_sw_bitmap_array[9] != 0)
                g_sw += 512;

            return g_sw;
        }

        /// <summary>
        /// Stores the count both as the shared count and as old_gen_no, so the next updateScreen
        /// sees no change and adds or removes nothing.
        /// </summary>
        public  void set_current_no(byte numberof_gen)
		{
			_numberof_gen = numberof_gen;
			old_gen_no = numberof_gen;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing )
		{
			if (disposing)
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
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(frmMPS_IC));
            this.panel1 = new System.Windows.Forms.Panel();
            this.pic_sw = new System.Windows.Forms.PictureBox();
            this.btnAlarm_reset = new System.Windows.Forms.Button();
            this.btnAlarm_ACK = new System.Windows.Forms.Button();
            this.picOff = new System.Windows.Forms.PictureBox();
            this.picMan = new System.Windows.Forms.PictureBox();
            this.picAuto = new System.Windows.Forms.PictureBox();
            this.label25 = new System.Windows.Forms.Label();
            this.label24 = new System.Windows.Forms.Label();
            this.label23 = new System.Windows.Forms.Label();
            this.PM_alarm = new System.Windows.Forms.Label();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.label18 = new System.Windows.Forms.Label();
            this.lab_t_gen_a = new System.Windows.Forms.Label();
            this.label8 = new System.Windows.Forms.Label();
            this.lab_t_gen_v = new System.Windows.Forms.Label();
            this.label17 = new System.Windows.Forms.Label();
            this.lab_t_gen_pf = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.lab_t_gen_kw = new System.Windows.Forms.Label();
            this.panel6 = new System.Windows.Forms.Panel();
            this.panel2 = new System.Windows.Forms.Panel();
            this.label2 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.labV1 = new System.Windows.Forms.Label();
            this.pal_v = new System.Windows.Forms.Panel();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.panel7 = new System.Windows.Forms.Panel();
            this.label19 = new System.Windows.Forms.Label();
            this.labP2 = new System.Windows.Forms.Label();
            this.pal_pf = new System.Windows.Forms.Panel();
            this.panel4 = new System.Windows.Forms.Panel();
            this.label3 = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.labP1 = new System.Windows.Forms.Label();
            this.pal_kw = new System.Windows.Forms.Panel();
            this.panel3 = new System.Windows.Forms.Panel();
            this.label7 = new System.Windows.Forms.Label();
            this.label16 = new System.Windows.Forms.Label();
            this.labA1 = new System.Windows.Forms.Label();
            this.pal_a = new System.Windows.Forms.Panel();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.led_SC8 = new System.Windows.Forms.Label();
            this.led_SC7 = new System.Windows.Forms.Label();
            this.led_SC6 = new System.Windows.Forms.Label();
            this.led_SC5 = new System.Windows.Forms.Label();
            this.led_SC4 = new System.Windows.Forms.Label();
            this.led_SC1 = new System.Windows.Forms.Label();
            this.label14 = new System.Windows.Forms.Label();
            this.label13 = new System.Windows.Forms.Label();
            this.label10 = new System.Windows.Forms.Label();
            this.label11 = new System.Windows.Forms.Label();
            this.label12 = new System.Windows.Forms.Label();
            this.label15 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.PM_time = new System.Windows.Forms.Timer(this.components);
            this.lab_clock = new System.Windows.Forms.Label();
            this.progressBar1 = new System.Windows.Forms.ProgressBar();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.label9 = new System.Windows.Forms.Label();
            this.btnConfig = new System.Windows.Forms.Button();
            this.btnHelp = new System.Windows.Forms.Button();
            this.helpProvider1 = new System.Windows.Forms.HelpProvider();
            this.btnPrint = new System.Windows.Forms.Button();
            this.panel1.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.panel6.SuspendLayout();
            this.panel2.SuspendLayout();
            this.groupBox3.SuspendLayout();
            this.panel7.SuspendLayout();
            this.panel4.SuspendLayout();
            this.panel3.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
                | System.Windows.Forms.AnchorStyles.Right);
            this.panel1.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(255)), ((System.Byte)(192)), ((System.Byte)(128)));
            this.panel1.Controls.Add(this.pic_sw);
            this.panel1.Controls.Add(this.btnAlarm_reset);
            this.panel1.Controls.Add(this.btnAlarm_ACK);
            this.panel1.Controls.Add(this.picOff);
            this.panel1.Controls.Add(this.picMan);
            this.panel1.Controls.Add(this.picAuto);
            this.panel1.Controls.Add(this.label25);
            this.panel1.Controls.Add(this.label24);
            this.panel1.Controls.Add(this.label23);
            this.panel1.Controls.Add(this.PM_alarm);
            this.panel1.Controls.Add(this.groupBox1);
            this.panel1.Controls.Add(this.panel6);
            this.panel1.Controls.Add(this.groupBox2);
            this.panel1.Controls.Add(this.label1);
            this.panel1.Location = new System.Drawing.Point(13, 42);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(827, 152);
            this.panel1.TabIndex = 1;
            this.panel1.Click += new System.EventHandler(this.panel1_Click);
            // 
            // pic_sw
            // 
            this.pic_sw.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left);
            this.pic_sw.Image = ((System.Drawing.Image)(resources.GetObject("pic_sw.Image")));
            this.pic_sw.Location = new System.Drawing.Point(307, 49);
            this.pic_sw.Name = "pic_sw";
            this.pic_sw.Size = new System.Drawing.Size(40, 40);
            this.pic_sw.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.pic_sw.TabIndex = 107;
            this.pic_sw.TabStop = false;
            // 
            // btnAlarm_reset
            // 
            this.btnAlarm_reset.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(255)), ((System.Byte)(128)), ((System.Byte)(128)));
            this.btnAlarm_reset.Location = new System.Drawing.Point(287, 128);
            this.btnAlarm_reset.Name = "btnAlarm_reset";
            this.btnAlarm_reset.Size = new System.Drawing.Size(80, 20);
            this.btnAlarm_reset.TabIndex = 32;
            this.btnAlarm_reset.Text = "Reset Alarm";
            this.btnAlarm_reset.Click += new System.EventHandler(this.btnAlarm_reset_Click);
            // 
            // btnAlarm_ACK
            // 
            this.btnAlarm_ACK.Location = new System.Drawing.Point(287, 96);
            this.btnAlarm_ACK.Name = "btnAlarm_ACK";
            this.btnAlarm_ACK.Size = new System.Drawing.Size(80, 32);
            this.btnAlarm_ACK.TabIndex = 31;
            this.btnAlarm_ACK.Text = "Acknowledge Alarm";
            this.btnAlarm_ACK.Click += new System.EventHandler(this.btnAlarm_ACK_Click);
            // 
            // picOff
            // 
            this.picOff.Image = ((System.Drawing.Image)(resources.GetObject("picOff.Image")));
            this.picOff.Location = new System.Drawing.Point(320, 55);
            this.picOff.Name = "picOff";
            this.picOff.Size = new System.Drawing.Size(16, 17);
            this.picOff.TabIndex = 113;
            this.picOff.TabStop = false;
            this.picOff.Visible = false;
            // 
            // picMan
            // 
            this.picMan.Image = ((System.Drawing.Image)(resources.GetObject("picMan.Image")));
            this.picMan.Location = new System.Drawing.Point(320, 55);
            this.picMan.Name = "picMan";
            this.picMan.Size = new System.Drawing.Size(16, 14);
            this.picMan.TabIndex = 112;
            this.picMan.TabStop = false;
            this.picMan.Visible = false;
            // 
            // picAuto
            // 
            this.picAuto.Image = ((System.Drawing.Image)(resources.GetObject("picAuto.Image")));
            this.picAuto.Location = new System.Drawing.Point(320, 62);
            this.picAuto.Name = "picAuto";
            this.picAuto.Size = new System.Drawing.Size(16, 17);
            this.picAuto.TabIndex = 111;
            this.picAuto.TabStop = false;
            this.picAuto.Visible = false;
            // 
            // label25
            // 
            this.label25.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left);
            this.label25.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.label25.Location = new System.Drawing.Point(347, 55);
            this.label25.Name = "label25";
            this.label25.Size = new System.Drawing.Size(32, 16);
            this.label25.TabIndex = 110;
            this.label25.Text = "Man";
            // 
            // label24
            // 
            this.label24.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left);
            this.label24.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.label24.Location = new System.Drawing.Point(313, 35);
            this.label24.Name = "label24";
            this.label24.Size = new System.Drawing.Size(32, 15);
            this.label24.TabIndex = 109;
            this.label24.Text = "Off";
            // 
            // label23
            // 
            this.label23.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left);
            this.label23.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.label23.Location = new System.Drawing.Point(280, 56);
            this.label23.Name = "label23";
            this.label23.Size = new System.Drawing.Size(32, 16);
            this.label23.TabIndex = 108;
            this.label23.Text = "Auto";
            // 
            // PM_alarm
            // 
            this.PM_alarm.BackColor = System.Drawing.Color.Lime;
            this.PM_alarm.Cursor = System.Windows.Forms.Cursors.Hand;
            this.PM_alarm.Location = new System.Drawing.Point(8, 8);
            this.PM_alarm.Name = "PM_alarm";
            this.PM_alarm.Size = new System.Drawing.Size(40, 16);
            this.PM_alarm.TabIndex = 30;
            this.PM_alarm.Text = "Alarms";
            this.PM_alarm.Click += new System.EventHandler(this.PM_alarm_Click);
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.label18);
            this.groupBox1.Controls.Add(this.lab_t_gen_a);
            this.groupBox1.Controls.Add(this.label8);
            this.groupBox1.Controls.Add(this.lab_t_gen_v);
            this.groupBox1.Controls.Add(this.label17);
            this.groupBox1.Controls.Add(this.lab_t_gen_pf);
            this.groupBox1.Controls.Add(this.label4);
            this.groupBox1.Controls.Add(this.lab_t_gen_kw);
            this.groupBox1.Location = new System.Drawing.Point(167, 25);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(106, 120);
            this.groupBox1.TabIndex = 29;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Total Gen Power ";
            // 
            // label18
            // 
            this.label18.BackColor = System.Drawing.Color.Black;
            this.label18.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.label18.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.label18.ForeColor = System.Drawing.Color.White;
            this.label18.Location = new System.Drawing.Point(64, 88);
            this.label18.Name = "label18";
            this.label18.Size = new System.Drawing.Size(40, 24);
            this.label18.TabIndex = 35;
            this.label18.Text = "A";
            this.label18.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // lab_t_gen_a
            // 
            this.lab_t_gen_a.Anchor = (System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
            this.lab_t_gen_a.BackColor = System.Drawing.Color.Black;
            this.lab_t_gen_a.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.lab_t_gen_a.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.lab_t_gen_a.ForeColor = System.Drawing.Color.White;
            this.lab_t_gen_a.Location = new System.Drawing.Point(8, 88);
            this.lab_t_gen_a.Name = "lab_t_gen_a";
            this.lab_t_gen_a.Size = new System.Drawing.Size(50, 24);
            this.lab_t_gen_a.TabIndex = 34;
            this.lab_t_gen_a.Text = "0000";
            this.lab_t_gen_a.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // label8
            // 
            this.label8.BackColor = System.Drawing.Color.Black;
            this.label8.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.label8.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.label8.ForeColor = System.Drawing.Color.White;
            this.label8.Location = new System.Drawing.Point(64, 64);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(40, 24);
            this.label8.TabIndex = 33;
            this.label8.Text = "V";
            this.label8.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // lab_t_gen_v
            // 
            this.lab_t_gen_v.Anchor = (System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
            this.lab_t_gen_v.BackColor = System.Drawing.Color.Black;
            this.lab_t_gen_v.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.lab_t_gen_v.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.lab_t_gen_v.ForeColor = System.Drawing.Color.White;
            this.lab_t_gen_v.Location = new System.Drawing.Point(8, 64);
            this.lab_t_gen_v.Name = "lab_t_gen_v";
            this.lab_t_gen_v.Size = new System.Drawing.Size(50, 24);
            this.lab_t_gen_v.TabIndex = 32;
            this.lab_t_gen_v.Text = "0000";
            this.lab_t_gen_v.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // label17
            // 
            this.label17.BackColor = System.Drawing.Color.Black;
            this.label17.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.label17.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.label17.ForeColor = System.Drawing.Color.White;
            this.label17.Location = new System.Drawing.Point(64, 40);
            this.label17.Name = "label17";
            this.label17.Size = new System.Drawing.Size(40, 24);
            this.label17.TabIndex = 31;
            this.label17.Text = "PF";
            this.label17.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // lab_t_gen_pf
            // 
            this.lab_t_gen_pf.Anchor = (System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
            this.lab_t_gen_pf.BackColor = System.Drawing.Color.Black;
            this.lab_t_gen_pf.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.lab_t_gen_pf.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.lab_t_gen_pf.ForeColor = System.Drawing.Color.White;
            this.lab_t_gen_pf.Location = new System.Drawing.Point(8, 40);
            this.lab_t_gen_pf.Name = "lab_t_gen_pf";
            this.lab_t_gen_pf.Size = new System.Drawing.Size(50, 24);
            this.lab_t_gen_pf.TabIndex = 30;
            this.lab_t_gen_pf.Text = "0000";
            this.lab_t_gen_pf.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // label4
            // 
            this.label4.BackColor = System.Drawing.Color.Black;
            this.label4.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.label4.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.label4.ForeColor = System.Drawing.Color.White;
            this.label4.Location = new System.Drawing.Point(64, 16);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(40, 24);
            this.label4.TabIndex = 29;
            this.label4.Text = "KW";
            this.label4.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // lab_t_gen_kw
            // 
            this.lab_t_gen_kw.Anchor = (System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
            this.lab_t_gen_kw.BackColor = System.Drawing.Color.Black;
            this.lab_t_gen_kw.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.lab_t_gen_kw.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.lab_t_gen_kw.ForeColor = System.Drawing.Color.White;
            this.lab_t_gen_kw.Location = new System.Drawing.Point(8, 16);
            this.lab_t_gen_kw.Name = "lab_t_gen_kw";
            this.lab_t_gen_kw.Size = new System.Drawing.Size(50, 24);
            this.lab_t_gen_kw.TabIndex = 28;
            this.lab_t_gen_kw.Text = "0000";
            this.lab_t_gen_kw.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // panel6
            // 
            this.panel6.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
            this.panel6.Controls.Add(this.panel2);
            this.panel6.Controls.Add(this.groupBox3);
            this.panel6.Location = new System.Drawing.Point(420, 7);
            this.panel6.Name = "panel6";
            this.panel6.Size = new System.Drawing.Size(400, 139);
            this.panel6.TabIndex = 28;
            // 
            // panel2
            // 
            this.panel2.Controls.Add(this.label2);
            this.panel2.Controls.Add(this.label5);
            this.panel2.Controls.Add(this.labV1);
            this.panel2.Controls.Add(this.pal_v);
            this.panel2.Location = new System.Drawing.Point(7, 21);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(93, 111);
            this.panel2.TabIndex = 29;
            // 
            // label2
            // 
            this.label2.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(255)), ((System.Byte)(192)), ((System.Byte)(128)));
            this.label2.Dock = System.Windows.Forms.DockStyle.Top;
            this.label2.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.label2.Location = new System.Drawing.Point(0, 0);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(93, 21);
            this.label2.TabIndex = 29;
            this.label2.Text = "     Voltage";
            // 
            // label5
            // 
            this.label5.BackColor = System.Drawing.Color.Black;
            this.label5.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.label5.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.label5.ForeColor = System.Drawing.Color.White;
            this.label5.Location = new System.Drawing.Point(67, 85);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(23, 24);
            this.label5.TabIndex = 27;
            this.label5.Text = "V";
            this.label5.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // labV1
            // 
            this.labV1.Anchor = (System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
            this.labV1.BackColor = System.Drawing.Color.Black;
            this.labV1.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.labV1.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.labV1.ForeColor = System.Drawing.Color.White;
            this.labV1.Location = new System.Drawing.Point(7, 87);
            this.labV1.Name = "labV1";
            this.labV1.Size = new System.Drawing.Size(53, 23);
            this.labV1.TabIndex = 26;
            this.labV1.Text = "0000";
            this.labV1.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // pal_v
            // 
            this.pal_v.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(255)), ((System.Byte)(192)), ((System.Byte)(128)));
            this.pal_v.Location = new System.Drawing.Point(7, 21);
            this.pal_v.Name = "pal_v";
            this.pal_v.Size = new System.Drawing.Size(81, 62);
            this.pal_v.TabIndex = 24;
            this.pal_v.Paint += new System.Windows.Forms.PaintEventHandler(this.pal_v_Paint);
            // 
            // groupBox3
            // 
            this.groupBox3.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
            this.groupBox3.Controls.Add(this.panel7);
            this.groupBox3.Controls.Add(this.panel4);
            this.groupBox3.Controls.Add(this.panel3);
            this.groupBox3.Location = new System.Drawing.Point(100, 0);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.Size = new System.Drawing.Size(300, 146);
            this.groupBox3.TabIndex = 30;
            this.groupBox3.TabStop = false;
            this.groupBox3.Text = "Option";
            // 
            // panel7
            // 
            this.panel7.Controls.Add(this.label19);
            this.panel7.Controls.Add(this.labP2);
            this.panel7.Controls.Add(this.pal_pf);
            this.panel7.Location = new System.Drawing.Point(202, 21);
            this.panel7.Name = "panel7";
            this.panel7.Size = new System.Drawing.Size(91, 111);
            this.panel7.TabIndex = 33;
            this.panel7.Paint += new System.Windows.Forms.PaintEventHandler(this.panel7_Paint);
            // 
            // label19
            // 
            this.label19.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(255)), ((System.Byte)(192)), ((System.Byte)(128)));
            this.label19.Dock = System.Windows.Forms.DockStyle.Top;
            this.label19.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.label19.Location = new System.Drawing.Point(0, 0);
            this.label19.Name = "label19";
            this.label19.Size = new System.Drawing.Size(91, 16);
            this.label19.TabIndex = 28;
            this.label19.Text = "Power Factor";
            this.label19.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // labP2
            // 
            this.labP2.Anchor = (System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
            this.labP2.BackColor = System.Drawing.Color.Black;
            this.labP2.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.labP2.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.labP2.ForeColor = System.Drawing.Color.White;
            this.labP2.Location = new System.Drawing.Point(13, 88);
            this.labP2.Name = "labP2";
            this.labP2.Size = new System.Drawing.Size(59, 24);
            this.labP2.TabIndex = 26;
            this.labP2.Text = "0000";
            this.labP2.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // pal_pf
            // 
            this.pal_pf.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(255)), ((System.Byte)(192)), ((System.Byte)(128)));
            this.pal_pf.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.pal_pf.Location = new System.Drawing.Point(7, 21);
            this.pal_pf.Name = "pal_pf";
            this.pal_pf.Size = new System.Drawing.Size(81, 62);
            this.pal_pf.TabIndex = 24;
            this.pal_pf.Paint += new System.Windows.Forms.PaintEventHandler(this.pal_pf_Paint);
            // 
            // panel4
            // 
            this.panel4.Controls.Add(this.label3);
            this.panel4.Controls.Add(this.label6);
            this.panel4.Controls.Add(this.labP1);
            this.panel4.Controls.Add(this.pal_kw);
            this.panel4.Location = new System.Drawing.Point(102, 21);
            this.panel4.Name = "panel4";
            this.panel4.Size = new System.Drawing.Size(93, 111);
            this.panel4.TabIndex = 32;
            // 
            // label3
            // 
            this.label3.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(255)), ((System.Byte)(192)), ((System.Byte)(128)));
            this.label3.Dock = System.Windows.Forms.DockStyle.Top;
            this.label3.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.label3.Location = new System.Drawing.Point(0, 0);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(93, 16);
            this.label3.TabIndex = 28;
            this.label3.Text = "      KW";
            // 
            // label6
            // 
            this.label6.BackColor = System.Drawing.Color.Black;
            this.label6.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.label6.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.label6.ForeColor = System.Drawing.Color.White;
            this.label6.Location = new System.Drawing.Point(53, 88);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(40, 24);
            this.label6.TabIndex = 27;
            this.label6.Text = "KW";
            this.label6.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // labP1
            // 
            this.labP1.Anchor = (System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
            this.labP1.BackColor = System.Drawing.Color.Black;
            this.labP1.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.labP1.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.labP1.ForeColor = System.Drawing.Color.White;
            this.labP1.Location = new System.Drawing.Point(7, 88);
            this.labP1.Name = "labP1";
            this.labP1.Size = new System.Drawing.Size(46, 24);
            this.labP1.TabIndex = 26;
            this.labP1.Text = "0000";
            this.labP1.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // pal_kw
            // 
            this.pal_kw.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(255)), ((System.Byte)(192)), ((System.Byte)(128)));
            this.pal_kw.Location = new System.Drawing.Point(7, 21);
            this.pal_kw.Name = "pal_kw";
            this.pal_kw.Size = new System.Drawing.Size(81, 62);
            this.pal_kw.TabIndex = 24;
            this.pal_kw.Paint += new System.Windows.Forms.PaintEventHandler(this.pal_kw_Paint);
            // 
            // panel3
            // 
            this.panel3.Controls.Add(this.label7);
            this.panel3.Controls.Add(this.label16);
            this.panel3.Controls.Add(this.labA1);
            this.panel3.Controls.Add(this.pal_a);
            this.panel3.Location = new System.Drawing.Point(2, 21);
            this.panel3.Name = "panel3";
            this.panel3.Size = new System.Drawing.Size(93, 111);
            this.panel3.TabIndex = 31;
            // 
            // label7
            // 
            this.label7.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(255)), ((System.Byte)(192)), ((System.Byte)(128)));
            this.label7.Dock = System.Windows.Forms.DockStyle.Top;
            this.label7.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.label7.Location = new System.Drawing.Point(0, 0);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(93, 16);
            this.label7.TabIndex = 28;
            this.label7.Text = "      Amps";
            // 
            // label16
            // 
            this.label16.BackColor = System.Drawing.Color.Black;
            this.label16.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.label16.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.label16.ForeColor = System.Drawing.Color.White;
            this.label16.Location = new System.Drawing.Point(67, 88);
            this.label16.Name = "label16";
            this.label16.Size = new System.Drawing.Size(20, 23);
            this.label16.TabIndex = 27;
            this.label16.Text = "A";
            this.label16.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // labA1
            // 
            this.labA1.Anchor = (System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
            this.labA1.BackColor = System.Drawing.Color.Black;
            this.labA1.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.labA1.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.labA1.ForeColor = System.Drawing.Color.White;
            this.labA1.Location = new System.Drawing.Point(7, 87);
            this.labA1.Name = "labA1";
            this.labA1.Size = new System.Drawing.Size(53, 23);
            this.labA1.TabIndex = 26;
            this.labA1.Text = "0000";
            this.labA1.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // pal_a
            // 
            this.pal_a.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(255)), ((System.Byte)(192)), ((System.Byte)(128)));
            this.pal_a.Location = new System.Drawing.Point(7, 21);
            this.pal_a.Name = "pal_a";
            this.pal_a.Size = new System.Drawing.Size(81, 62);
            this.pal_a.TabIndex = 24;
            this.pal_a.Paint += new System.Windows.Forms.PaintEventHandler(this.pal_a_Paint);
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.led_SC8);
            this.groupBox2.Controls.Add(this.led_SC7);
            this.groupBox2.Controls.Add(this.led_SC6);
            this.groupBox2.Controls.Add(this.led_SC5);
            this.groupBox2.Controls.Add(this.led_SC4);
            this.groupBox2.Controls.Add(this.led_SC1);
            this.groupBox2.Controls.Add(this.label14);
            this.groupBox2.Controls.Add(this.label13);
            this.groupBox2.Controls.Add(this.label10);
            this.groupBox2.Controls.Add(this.label11);
            this.groupBox2.Controls.Add(this.label12);
            this.groupBox2.Controls.Add(this.label15);
            this.groupBox2.Location = new System.Drawing.Point(8, 24);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(159, 120);
            this.groupBox2.TabIndex = 25;
            this.groupBox2.TabStop = false;
            // 
            // led_SC8
            // 
            this.led_SC8.BackColor = System.Drawing.Color.Silver;
            this.led_SC8.Location = new System.Drawing.Point(140, 48);
            this.led_SC8.Name = "led_SC8";
            this.led_SC8.Size = new System.Drawing.Size(12, 12);
            this.led_SC8.TabIndex = 22;
            // 
            // led_SC7
            // 
            this.led_SC7.BackColor = System.Drawing.Color.Silver;
            this.led_SC7.Location = new System.Drawing.Point(140, 32);
            this.led_SC7.Name = "led_SC7";
            this.led_SC7.Size = new System.Drawing.Size(12, 12);
            this.led_SC7.TabIndex = 21;
            // 
            // led_SC6
            // 
            this.led_SC6.BackColor = System.Drawing.Color.Silver;
            this.led_SC6.Location = new System.Drawing.Point(140, 96);
            this.led_SC6.Name = "led_SC6";
            this.led_SC6.Size = new System.Drawing.Size(12, 12);
            this.led_SC6.TabIndex = 20;
            // 
            // led_SC5
            // 
            this.led_SC5.BackColor = System.Drawing.Color.Silver;
            this.led_SC5.Location = new System.Drawing.Point(140, 80);
            this.led_SC5.Name = "led_SC5";
            this.led_SC5.Size = new System.Drawing.Size(12, 12);
            this.led_SC5.TabIndex = 19;
            // 
            // led_SC4
            // 
            this.led_SC4.BackColor = System.Drawing.Color.Silver;
            this.led_SC4.Location = new System.Drawing.Point(140, 64);
            this.led_SC4.Name = "led_SC4";
            this.led_SC4.Size = new System.Drawing.Size(12, 12);
            this.led_SC4.TabIndex = 18;
            // 
            // led_SC1
            // 
            this.led_SC1.BackColor = System.Drawing.Color.Silver;
            this.led_SC1.Location = new System.Drawing.Point(140, 16);
            this.led_SC1.Name = "led_SC1";
            this.led_SC1.Size = new System.Drawing.Size(12, 12);
            this.led_SC1.TabIndex = 15;
            // 
            // label14
            // 
            this.label14.AutoSize = true;
            this.label14.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.label14.Location = new System.Drawing.Point(8, 48);
            this.label14.Name = "label14";
            this.label14.Size = new System.Drawing.Size(117, 16);
            this.label14.TabIndex = 14;
            this.label14.Text = "Exercise with transfer";
            // 
            // label13
            // 
            this.label13.AutoSize = true;
            this.label13.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.label13.Location = new System.Drawing.Point(8, 32);
            this.label13.Name = "label13";
            this.label13.Size = new System.Drawing.Size(120, 16);
            this.label13.TabIndex = 12;
            this.label13.Text = "All generators running";
            // 
            // label10
            // 
            this.label10.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.label10.Location = new System.Drawing.Point(8, 96);
            this.label10.Name = "label10";
            this.label10.Size = new System.Drawing.Size(80, 16);
            this.label10.TabIndex = 8;
            this.label10.Text = "Load shed 3";
            // 
            // label11
            // 
            this.label11.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.label11.Location = new System.Drawing.Point(8, 80);
            this.label11.Name = "label11";
            this.label11.Size = new System.Drawing.Size(80, 16);
            this.label11.TabIndex = 7;
            this.label11.Text = "Load shed 2";
            // 
            // label12
            // 
            this.label12.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.label12.Location = new System.Drawing.Point(8, 64);
            this.label12.Name = "label12";
            this.label12.Size = new System.Drawing.Size(80, 16);
            this.label12.TabIndex = 6;
            this.label12.Text = "Load shed 1";
            // 
            // label15
            // 
            this.label15.AutoSize = true;
            this.label15.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.label15.Location = new System.Drawing.Point(8, 16);
            this.label15.Name = "label15";
            this.label15.Size = new System.Drawing.Size(117, 16);
            this.label15.TabIndex = 0;
            this.label15.Text = "Signal before transfer";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.label1.Location = new System.Drawing.Point(8, 0);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(386, 25);
            this.label1.TabIndex = 0;
            this.label1.Text = "        Power Manager Integrated Controller";
            this.label1.Click += new System.EventHandler(this.label1_Click);
            // 
            // PM_time
            // 
            this.PM_time.Interval = 1300;
            this.PM_time.Tick += new System.EventHandler(this.PM_time_Tick);
            // 
            // lab_clock
            // 
            this.lab_clock.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
            this.lab_clock.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(224)), ((System.Byte)(224)), ((System.Byte)(224)));
            this.lab_clock.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.lab_clock.Location = new System.Drawing.Point(535, 0);
            this.lab_clock.Name = "lab_clock";
            this.lab_clock.Size = new System.Drawing.Size(312, 24);
            this.lab_clock.TabIndex = 3;
            this.lab_clock.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.lab_clock.Click += new System.EventHandler(this.lab_clock_Click);
            // 
            // progressBar1
            // 
            this.progressBar1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.progressBar1.Location = new System.Drawing.Point(0, 525);
            this.progressBar1.Name = "progressBar1";
            this.progressBar1.Size = new System.Drawing.Size(846, 16);
            this.progressBar1.TabIndex = 4;
            // 
            // pictureBox1
            // 
            this.pictureBox1.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox1.Image")));
            this.pictureBox1.Location = new System.Drawing.Point(16, 8);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(240, 32);
            this.pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.pictureBox1.TabIndex = 8;
            this.pictureBox1.TabStop = false;
            // 
            // label9
            // 
            this.label9.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
            this.label9.BackColor = System.Drawing.Color.Silver;
            this.label9.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.label9.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.label9.ForeColor = System.Drawing.Color.FromArgb(((System.Byte)(255)), ((System.Byte)(128)), ((System.Byte)(0)));
            this.label9.Location = new System.Drawing.Point(727, 201);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(73, 32);
            this.label9.TabIndex = 9;
            this.label9.Text = "Utility";
            this.label9.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // btnConfig
            // 
            this.btnConfig.Enabled = false;
            this.btnConfig.Location = new System.Drawing.Point(16, 200);
            this.btnConfig.Name = "btnConfig";
            this.btnConfig.Size = new System.Drawing.Size(80, 24);
            this.btnConfig.TabIndex = 10;
            this.btnConfig.Text = "Configuration";
            this.btnConfig.Click += new System.EventHandler(this.btnConfig_Click);
            // 
            // btnHelp
            // 
            this.btnHelp.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left);
            this.btnHelp.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.btnHelp.Location = new System.Drawing.Point(8, 480);
            this.btnHelp.Name = "btnHelp";
            this.btnHelp.Size = new System.Drawing.Size(80, 32);
            this.btnHelp.TabIndex = 25;
            this.btnHelp.Text = "&Help";
            this.btnHelp.Click += new System.EventHandler(this.btnHelp_Click);
            // 
            // btnPrint
            // 
            this.btnPrint.Location = new System.Drawing.Point(16, 232);
            this.btnPrint.Name = "btnPrint";
            this.btnPrint.Size = new System.Drawing.Size(80, 24);
            this.btnPrint.TabIndex = 177;
            this.btnPrint.Text = "&Print";
            this.btnPrint.Visible = false;
            this.btnPrint.Click += new System.EventHandler(this.btnPrint_Click);
            // 
            // frmMPS_IC
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(846, 541);
            this.ControlBox = false;
            this.Controls.Add(this.btnPrint);
            this.Controls.Add(this.btnHelp);
            this.Controls.Add(this.btnConfig);
            this.Controls.Add(this.label9);
            this.Controls.Add(this.pictureBox1);
            this.Controls.Add(this.progressBar1);
            this.Controls.Add(this.lab_clock);
            this.Controls.Add(this.panel1);
            this.Name = "frmMPS_IC";
            this.helpProvider1.SetShowHelp(this, true);
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "PowerManager IC";
            this.SizeChanged += new System.EventHandler(this.frmMPS_IC_SizeChanged);
            this.Load += new System.EventHandler(this.frmMPS_IC_Load);
            this.Closed += new System.EventHandler(this.frmMPS_IC_Closed);
            this.Paint += new System.Windows.Forms.PaintEventHandler(this.frmMPS_IC_Paint);
            this.panel1.ResumeLayout(false);
            this.groupBox1.ResumeLayout(false);
            this.panel6.ResumeLayout(false);
            this.panel2.ResumeLayout(false);
            this.groupBox3.ResumeLayout(false);
            this.panel7.ResumeLayout(false);
            this.panel4.ResumeLayout(false);
            this.panel3.ResumeLayout(false);
            this.groupBox2.ResumeLayout(false);
            this.ResumeLayout(false);

        }
		#endregion
	
		private void btnHelp_Click(object sender, System.EventArgs e)
		{
			Help.ShowHelp(this, helpProvider1.HelpNamespace); 
		}

		/// <summary>
		/// Leaves BASE_LOC at 20 pixels for more than five generators and at 80 otherwise;
		/// AddUserControl, the resize handler and set_switch_position all start from it.
		/// </summary>
		private void set_base_loc()
		{
			if (_numberof_gen == 1)
				BASE_LOC = 200;

			if (_numberof_gen > 5)
                BASE_LOC = 20;
            else
                BASE_LOC = 80;
        }

		/// <summary>
		/// Online, reads system data and the configuration, and with a nonzero count sizes and lays
		/// out the generator controls once; offline, only sets the dial scales and enables
		/// Configuration. GetSys_plus_Data runs before init_m_pro because the amps scale uses the
		/// CT ratio it stores. Maximizing at the end changes the size and so runs SizeChanged,
		/// which lays the controls out again.
		/// </summary>
		private void frmMPS_IC_Load(object sender, System.EventArgs e)
		{
			if (MainForm._set_offline != 1 || clsGlobal._connect > 0)
			{
				GetSys_plus_Data();
				Get_init_data();
			
					if (_numberof_gen != 0)
					{
						Set_Gen_Size();
						Get_size_data();
						set_base_loc();

                        if (_bload != 1)
                        {
                            _bload = 1;
                            // AddAll uses BASE_LOC, Gen_W and gen_y_pos from the three calls
                            // above, and set_switch_position reads the controls AddAll adds.
                            AddAll(_numberof_gen);
                            set_switch_position();
                        }
				    }
                    init_m_pro();
                    init_back_cfg();

                    // Sets the main entry of back_mem when clsGlobal.log_text_done is 1; this has
                    // to follow init_back_cfg, which creates the array.
                    if (clsGlobal.log_text_done == 1)
                        back_mem[0] = 1;
            }

			else
			{
				init_m_pro();
				btnConfig.Enabled = true;
			}
			this.WindowState = FormWindowState.Maximized;
        }

        /// <summary>
        /// Creates the backup helper and back_mem with 11 entries: index 0 and one per generator
        /// number 1 to 10.
        /// </summary>
        private void init_back_cfg()
        {
            cfg_backup = new clsBackup(10);
            back_mem = new byte[11];
        }

        private void reg_back_mem(byte index, byte mem_val)
        {
            back_mem[index] = mem_val;
        }


		/// <summary>
		/// Read-complete callback given to clsPM_CFG_ALL: fills the bar, recomputes dial scales
		/// from the configuration just read, reads the clock, sends the first status request and
		/// resumes polling with set_abort(0), then hides the bar and enables Configuration.
		/// </summary>
		private void prom_all()
		{
			progressBar1.Value =100;
			init_m_pro();
			ReceiveRTC();
			GetPM_status();
			set_abort(0);
			progressBar1.Visible = false;
			btnConfig.Enabled = true;
		}
		
		private void prom_all_write()
		{
			//do nothing
		}
		
		/// <summary>
		/// Starts the configuration read with three callbacks: prom_1 for each progress step,
		/// prom_all when reading completes and prom_all_write for the write side, which does
		/// nothing here.
		/// </summary>
		private void Get_init_data()
		{
			clsPM_CFG_ALL.Write_prom _ICwrite_prom = new clsPM_CFG_ALL.Write_prom(prom_all_write);
			clsPM_CFG_ALL.Read_prom _ICread_prom = new clsPM_CFG_ALL.Read_prom(prom_all);
			clsPM_CFG_ALL.process_status _ICprocess_status = new clsPM_CFG_ALL.process_status(prom_1);
			clsPM_CFG_ALL _ICcrit_all = new clsPM_CFG_ALL(_ICwrite_prom, _ICread_prom, _ICprocess_status);
			_ICcrit_all.start_crit_req();
		}

		
		/// <summary>
		/// Advances the bar by 10 while it is under 90, so from 0 it stops at 90 until prom_all
		/// sets 100.
		/// </summary>
		private void prom_1()
		{
			if (progressBar1.Value < 90)
				progressBar1.Value += 10;
		}



		/// <summary>
		/// Adds one control per generator, titled GEN plus the configured name, or GEN plus its
		/// 1-based number when the name is empty, so generator index 2 with no name becomes GEN 3.
		/// Both callers pass _numberof_gen, so both branches divide the width by the same count.
		/// </summary>
		public void AddAll(byte number)
		{
            for (byte i = 0; i < number; i++)
            {
                if (clsPM_CFG_ALL.gen_cfg[i].gen_name != "")
                    AddUserControl(_numberof_gen, i, "GEN " + clsPM_CFG_ALL.gen_cfg[i].gen_name);
                else
                    AddUserControl(number, i, "GEN " + (i + 1).ToString());
            }
 
 		}
		
		/// <summary>
		/// Spreads controls across the width less the switch box and a 40 pixel margin: at 846
		/// pixels with four generators each slot is (846 - 80 - 40) / 4 = 181, so controls start at
		/// x = 80, 261, 442 and 623. Each control gets Gen_selected as its click callback; all has
		/// to be nonzero.
		/// </summary>
		public void AddUserControl(byte all, byte index, string name)
		{
			int space_width = (this.ClientSize.Width-switch_box_W-40)/all;
			int temp_x = BASE_LOC + (int)index*space_width;
			int temp_y = gen_y_pos;
			userGen.Notify_Click tempdel = new userGen.Notify_Click(Gen_selected);
			
			g1[index] = new userGen(index, name, tempdel);
			g1[index].Width = Gen_W;
			g1[index].Height = Gen_H;

			g1[index].SuspendLayout();
			g1[index].Location = new System.Drawing.Point(temp_x,temp_y);
			g1[index].Name = "g1"+index;
			g1[index].Text = name;
			this.Controls.Add(g1[index]);
		}

		/// <summary>
		/// Click callback from a generator control: closes any open sub form, stops polling, clears
		/// config memory, then opens the form for the first control whose curSelect is set and
		/// clears it so the next click is seen anew. set_abort(1) follows the closes because their
		/// Closed handlers call set_abort(0).
		/// </summary>
		private void Gen_selected()
		{
            if (sub_open_F == 1)
                f1.Close();

            if (sub_open_Bifuel == 1)
                f2.Close();

            set_abort(1);
            clsGlobal.Tools.config_mem_clear();
			for (byte i = 0; i < _numberof_gen; i++)
			{
                if (g1[i].curSelect != 0)
                {
                   	DisplayGenForm(g1[i].curSelect);
                    g1[i].curSelect = 0;
                    break;
                }
            }
		}

		/// <summary>
		/// index is 1-based: gen_cfg, g_panelType and the slave ID use index - 1 while back_mem and
		/// the window titles use index. Nothing happens when index is 0 or clsGlobal._connect is
		/// not positive.
		/// </summary>
		private void DisplayGenForm(byte index)
		{
			if (index > 0)
			{
             if (clsGlobal._connect > 0)
             {
                    MainForm._current_sub_slave = (byte)clsPM_CFG_ALL.gen_cfg[index-1].gen_slaveID;
                    // Reads the panel type up to three times, stopping at the first value other
                    // than 255.
                    do
                    {
                        g_panelType[index-1] = clsGlobal.Modbus_comm.recv_sub_panelType(index);
                        retry_count++;
                    } while ((g_panelType[index - 1] == 255) && (retry_count < 3));

                    retry_count = 0;

                    if (g_panelType[index-1] != 255)
                    {
                        clsGlobal.log_text_done = 0;
                        clsGlobal.log_text_only = 0;
                        // With the main backup flag set, saves the main configuration and keeps
                        // the flag only if the copy returns 0.
                        if (back_mem[0] != 0)
                        {
                            if (cfg_backup.copy_main() == 0)
                                reg_back_mem(0, 1);
                            else
                                reg_back_mem(0, 0);
                        }

                        // A saved copy for this generator is restored, and log_text_done is set to
                        // 1 when that succeeds; without one, the log text flags and the three
                        // display text flags are cleared to 0.
                        if (back_mem[index] != 0)
                        {
                            if (cfg_backup.copy_sub_back(index) == 0)
                                clsGlobal.log_text_done = 1;
                        }

                        else
                        {
                            clsGlobal.log_text_done = 0;
                            clsGlobal.log_text_only = 0;
                            MainForm.AI_DisplayText_read = 0;
                            MainForm.DI_DisplayText_read = 0;
                            MainForm.DO_DisplayText_read = 0;
                        }

                        // Types 0 to 2 open frmFPanelForm and 6 to 8 open frmBiFuel; each sets
                        // selected_gen, hooks its Closed handler, attaches to the parent form and
                        // starts the sub timer. Any other type shows an error and resumes polling
                        // here, since no Closed handler will run to do it.
                        switch(g_panelType[index-1])
                        {
                            case 0:
                            case 1:
                            case 2:
                                f1 = new frmFPanelForm(1, (short)clsPM_CFG_ALL.gen_cfg[index - 1].gen_slaveID);

                                if (clsPM_CFG_ALL.gen_cfg[index - 1].gen_name != "")
                                    f1.Text = clsPM_CFG_ALL.gen_cfg[index - 1].gen_name;
                                else
                                    f1.Text = "Gen " + index.ToString();
           
                                selected_gen = index;
                                clsGlobal.log_param_done = 0;
                                f1.MdiParent = this.ParentForm;
                                f1.Closed += new EventHandler(FPanel_Closed);
			                    sub_open_F = 1;
                                clsGlobal.Tools.set_sub_timer();
                                f1.Show();
                                break;

                            case 6:
                            case 7:
                            case 8:
                                f2 = new frmBiFuel(1, (short)clsPM_CFG_ALL.gen_cfg[index - 1].gen_slaveID);

                                if (clsPM_CFG_ALL.gen_cfg[index - 1].gen_name != "")
                                    f2.Text = clsPM_CFG_ALL.gen_cfg[index - 1].gen_name;
                                else
                                    f2.Text = "Gen " + index.ToString();

                                selected_gen = index;
                                clsGlobal.log_param_done = 0;
                                f2.MdiParent = this.ParentForm;
                                f2.Closed += new EventHandler(BiFuel_Closed);
                                sub_open_Bifuel = 1;
                                clsGlobal.Tools.set_sub_timer();
                                f2.Show();
                                break;

                            case 3:
                            case 4:
                            case 5:
                            default:
                                MessageBox.Show("Panel type error", "ERROR", MessageBoxButtons.OK , MessageBoxIcon.Warning);
                                MainForm._current_sub_slave = 0;
                                selected_gen = 0;
                                set_abort(0);
                                break;
                        }
                        
                       
                    }

                    else
                    {
                        // A failed panel type read clears the slave and resumes polling in the
                        // same way as the error branch above.
                        MessageBox.Show("Can't get panel type.", "ERROR", MessageBoxButtons.OK , MessageBoxIcon.Warning);
                        MainForm._current_sub_slave = 0;
                        selected_gen = 0;
                        set_abort(0);
                    }

                }
			}
		}

        /// <summary>
        /// Saves this generator's configuration through copy_sub and records the result in
        /// back_mem, restores the main configuration if it was backed up, clears selected_gen and
        /// resumes polling. _current_sub_slave is cleared before set_abort(0) because set_abort
        /// restarts the timer only when it is 0.
        /// </summary>
        private void BiFuel_Closed(Object sender, EventArgs e)
        {
            f2.Closed -= new EventHandler(BiFuel_Closed);
            sub_open_Bifuel = 0;
            clsGlobal.w_reg[4].open_statue = 0;
            MainForm._current_sub_slave = 0;
            clsGlobal.log_param_done = 0;
            if (cfg_backup.copy_sub(selected_gen) == 0)
                reg_back_mem(selected_gen, 1);
            else
                reg_back_mem(selected_gen, 0);

            if (back_mem[0] != 0)
            {
                if (cfg_backup.main_cfg_back() == 0)
                    clsGlobal.log_text_done = 1;
            }

            else
            {
                clsGlobal.log_text_done = 0;
                clsGlobal.log_text_only = 0;
                MainForm.AI_DisplayText_read = 0;
                MainForm.DI_DisplayText_read = 0;
                MainForm.DO_DisplayText_read = 0;
            }
            selected_gen = 0;

            set_abort(0);
        }

        /// <summary>
        /// Same steps as BiFuel_Closed for the frmFPanelForm window and its w_reg[1] slot.
        /// </summary>
        private void FPanel_Closed(Object sender, EventArgs e)
        {
            f1.Closed -= new EventHandler(FPanel_Closed);
            sub_open_F = 0;

            clsGlobal.w_reg[1].open_statue = 0;
            MainForm._current_sub_slave = 0;
            clsGlobal.log_param_done = 0;
            if (cfg_backup.copy_sub(selected_gen) == 0)
                reg_back_mem(selected_gen, 1);
            else
                reg_back_mem(selected_gen, 0);

            if (back_mem[0] != 0)
            {
                if (cfg_backup.main_cfg_back() == 0)
                    clsGlobal.log_text_done = 1;
            }

            else
            {
                clsGlobal.log_text_done = 0;
                clsGlobal.log_text_only = 0;
                MainForm.AI_DisplayText_read = 0;
                MainForm.DI_DisplayText_read = 0;
                MainForm.DO_DisplayText_read = 0;
            }
            selected_gen = 0;
            set_abort(0);
        }

		/// <summary>
		/// Once controls exist, resizes them, places each at BASE_LOC plus index times the slot
		/// width and recomputes the switch layout; if they were not added yet, adds them here
		/// instead. Get_size_data can run before Set_Gen_Size because it uses the fixed Gen_Base_H
		/// rather than Gen_H.
		/// </summary>
		private void frmMPS_IC_SizeChanged(object sender, System.EventArgs e)
		{
			if (_numberof_gen != 0)
			{
				int space_width = (this.ClientSize.Width-switch_box_W-40)/_numberof_gen;
				
				Get_size_data();
				Set_Gen_Size();

				if (_bload == 1)
				{
				for (byte i =0; i <_numberof_gen; i ++)
				{
					g1[i].Width = Gen_W;
					g1[i].Height = Gen_H;
					g1[i].Location = new System.Drawing.Point(BASE_LOC + (int)i*space_width, gen_y_pos);
				}
				set_switch_position();
				this.Refresh();
				}

				else 
				{
					_bload = 1;
					set_base_loc();
					AddAll(_numberof_gen);
					set_switch_position();
				}
			}
		}

		private void set_switch_position()
		{
			// Centres the first switch under the first control: its x equals BASE_LOC, so
			// (BASE_LOC + x + width) / 2 is x + width / 2, and 80 with width 120 gives 140. Later
			// switches follow at the spacing between the first two controls, so g1[0], and g1[1]
			// for more than one generator, must already exist.
			switch_pos[0] = (BASE_LOC + g1[0].Location.X + g1[0].Width)/2;
			if (_numberof_gen > 1)
			{
				int space_width = g1[1].Location.X - g1[0].Location.X;
				
				for (byte i =1; i <_numberof_gen; i ++)
				{
					switch_pos[i] = switch_pos[0] + space_width*i;
				}
			}

			// The box sits 45 pixels from the right edge and 20 above the load bus: with width 846
			// and the bus at 516 it spans x 721 to 801 and y 336 to 496, with contacts at x 761
			// and y 371 and 441.
			switch_box_X = this.ClientSize.Width - switch_box_W - 45;
			switch_box_Y = load_y_pos - switch_box_H - 20;
			switch_box_Util_s_X = switch_box_X + switch_box_W/2;
			switch_box_Util_s_Y = switch_box_Y + 35;
			switch_box_Gen_s_Y = switch_box_Y + 105;
		}

		/// <summary>
		/// Draws the load bus from BASE_LOC to the box's contact x, a riser from the bus to the
		/// lower generator contact, and the utility feed from the upper contact to the Utility
		/// label. The bus is blue with no generator switch closed and red otherwise, using the
		/// count draw_switch has just set; the feed is red while the utility switch is closed.
		/// </summary>
		private void draw_Load_Line(PaintEventArgs e)
		{
            System.Drawing.Color LoadLineColor;
			System.Drawing.Color Util_sColor;

            if (running_ren_num == 0)
				LoadLineColor =System.Drawing.Color.Blue;
			else LoadLineColor =System.Drawing.Color.Red;

			if(util_sw_IC == 0)
				Util_sColor = System.Drawing.Color.Black;
			else Util_sColor = System.Drawing.Color.Red;

            System.Drawing.Pen myPen = new System.Drawing.Pen(LoadLineColor, 4);
			System.Drawing.Pen myPen1 = new System.Drawing.Pen(Util_sColor, 4);

            e.Graphics.DrawLine(myPen, BASE_LOC , load_y_pos, switch_box_Util_s_X, load_y_pos);
			e.Graphics.DrawLine(myPen, switch_box_Util_s_X, load_y_pos, switch_box_Util_s_X, switch_box_Gen_s_Y+35);
			e.Graphics.DrawLine(myPen1, switch_box_Util_s_X, switch_box_Util_s_Y+3, switch_box_Util_s_X, label9.Location.Y);
			myPen.Dispose();
            myPen1.Dispose();
		}

		/// <summary>
		/// Gold outline of the transfer switch box at the geometry from set_switch_position.
		/// </summary>
		private void draw_switchBox(PaintEventArgs e)
		{
			System.Drawing.Pen myPen2 = new System.Drawing.Pen(System.Drawing.Color.Gold,3);
			e.Graphics.DrawRectangle(myPen2, switch_box_X, switch_box_Y, switch_box_W, switch_box_H);
			myPen2.Dispose();
		}


		/// <summary>
		/// Draws the four contact dots, the link between the two middle dots and the To Load branch
		/// 17 pixels above the generator contact; link and branch turn red when either transfer
		/// switch is closed. The blades come last, from draw_util_gen_s_open_close, so they sit on
		/// top.
		/// </summary>
		private void draw_switch_box_util_gen_s(PaintEventArgs e)
		{
			int gen_load_y = switch_box_Gen_s_Y-17;
            
			System.Drawing.Font drawFont = new System.Drawing.Font("Arial", 10);
			System.Drawing.SolidBrush drawBrush = new System.Drawing.SolidBrush(System.Drawing.Color.Black);

			System.Drawing.Pen myPen3 = new System.Drawing.Pen(System.Drawing.Color.Black,4);
			System.Drawing.Pen myPen4 = new System.Drawing.Pen(System.Drawing.Color.Red,4);
			
			e.Graphics.FillEllipse(drawBrush, switch_box_Util_s_X-5, switch_box_Util_s_Y, 10, 10);
			e.Graphics.FillEllipse(drawBrush, switch_box_Util_s_X-5, switch_box_Util_s_Y+1*switch_H, 10, 10);
			
			if (util_sw_IC != 0 || gen_sw_IC != 0)
			{
				e.Graphics.DrawLine(myPen4, switch_box_Util_s_X, gen_load_y, switch_box_Util_s_X+100, gen_load_y);
				e.Graphics.DrawLine(myPen4, switch_box_Util_s_X, switch_box_Util_s_Y+1*switch_H, switch_box_Util_s_X, switch_box_Gen_s_Y+5);
			}
			else
			{
				e.Graphics.DrawLine(myPen3, switch_box_Util_s_X, gen_load_y, switch_box_Util_s_X+100, gen_load_y);
				e.Graphics.DrawLine(myPen3, switch_box_Util_s_X, switch_box_Util_s_Y+1*switch_H, switch_box_Util_s_X, switch_box_Gen_s_Y+5);
			}

			e.Graphics.DrawString("To Load",drawFont,drawBrush, switch_box_Util_s_X+20, gen_load_y-20);
			e.Graphics.FillEllipse(drawBrush, switch_box_Util_s_X-5, switch_box_Gen_s_Y, 10, 10);
			e.Graphics.FillEllipse(drawBrush, switch_box_Util_s_X-5, switch_box_Gen_s_Y+1*switch_H, 10, 10);
			
			drawBrush.Dispose();
			myPen3.Dispose();
			myPen4.Dispose();

			draw_util_gen_s_open_close(e);
		}

		/// <summary>
		/// A closed contact is a red vertical blade and an open one a black blade tilted 12 pixels
		/// to the side; the utility blade closes down to the generator contact y, and the generator
		/// blade spans switch_H plus CONTACT_AJUST.
		/// </summary>
		private void draw_util_gen_s_open_close(PaintEventArgs e)
		{
			System.Drawing.Pen myPen3 = new System.Drawing.Pen(System.Drawing.Color.Black,2);
			System.Drawing.Pen myPen4 = new System.Drawing.Pen(System.Drawing.Color.Red,2);

			if (util_sw_IC != 0)
				e.Graphics.DrawLine(myPen4, switch_box_Util_s_X, switch_box_Util_s_Y, switch_box_Util_s_X, switch_box_Gen_s_Y);
			else
				e.Graphics.DrawLine(myPen3, switch_box_Util_s_X, switch_box_Util_s_Y, switch_box_Util_s_X+12, switch_box_Util_s_Y+1*switch_H+3);

			if (gen_sw_IC != 0)
				e.Graphics.DrawLine(myPen4, switch_box_Util_s_X, switch_box_Gen_s_Y, switch_box_Util_s_X, switch_box_Gen_s_Y+1*switch_H+CONTACT_AJUST);
			else
				e.Graphics.DrawLine(myPen3, switch_box_Util_s_X+12, switch_box_Gen_s_Y, switch_box_Util_s_X, switch_box_Gen_s_Y+1*switch_H+CONTACT_AJUST);
			
			myPen3.Dispose();
		}

		/// <summary>
		/// Draws each generator's vertical line from its control down to the load bus through its
		/// switch: a clear flag gives a black blade tilted from x + 12 with black dots, a set flag
		/// a straight red line with red dots. running_ren_num is reset and recounted on every
		/// paint.
		/// </summary>
		private void draw_switch(System.Drawing.Pen myPen_black, PaintEventArgs e)
		{
			running_ren_num = 0;
			System.Drawing.SolidBrush drawBrush = new System.Drawing.SolidBrush(System.Drawing.Color.Black);
			System.Drawing.SolidBrush drawBrushr = new System.Drawing.SolidBrush(System.Drawing.Color.Red);

			System.Drawing.Pen myPen_red = new System.Drawing.Pen(System.Drawing.Color.Red,2);

			//switch
			for (byte i=0; i < _numberof_gen; i++)
			{
				if (g_sw_bitmap_array[i] == 0)
				{
					e.Graphics.DrawLine(myPen_black, switch_pos[i]+12, switch_y_pos+3, switch_pos[i], switch_y_pos+switch_H);
					e.Graphics.DrawLine(myPen_black, switch_pos[i], gen_y_pos, switch_pos[i], switch_y_pos+2);
					e.Graphics.DrawLine(myPen_black, switch_pos[i], load_y_pos, switch_pos[i], switch_y_pos+switch_H);
					e.Graphics.FillEllipse(drawBrush, switch_pos[i]-5, switch_y_pos, 10, 10);
					e.Graphics.FillEllipse(drawBrush, switch_pos[i]-5, switch_y_pos+switch_H-5, 10, 10);
				}
				else
				{
					running_ren_num++;
					e.Graphics.DrawLine(myPen_red, switch_pos[i], switch_y_pos, switch_pos[i], switch_y_pos+switch_H);
					e.Graphics.DrawLine(myPen_red, switch_pos[i], gen_y_pos, switch_pos[i], switch_y_pos+2);
					e.Graphics.DrawLine(myPen_red, switch_pos[i], load_y_pos, switch_pos[i], switch_y_pos+switch_H);
					e.Graphics.FillEllipse(drawBrushr, switch_pos[i]-5, switch_y_pos, 10, 10);
					e.Graphics.FillEllipse(drawBrushr, switch_pos[i]-5, switch_y_pos+switch_H-5, 10, 10);
				}
			}

			drawBrush.Dispose();
			drawBrushr.Dispose();
			myPen_red.Dispose();
		}

		/// <summary>
		/// Divides the free width and the full height by the count plus two, then clamps: at 846 by
		/// 541 with four generators, 726 / 6 = 121 becomes 120 wide and 541 / 6 = 90 becomes 120
		/// high.
		/// </summary>
		private void Set_Gen_Size()
		{
			Gen_W = (this.ClientSize.Width-switch_box_W-40)/(_numberof_gen+2);
			Gen_H = this.ClientSize.Height/(_numberof_gen+2);
			if (Gen_W < Gen_Base_W)
				Gen_W = Gen_Base_W;

			if (Gen_H < Gen_Base_H)
				Gen_H = Gen_Base_H;

			if (Gen_H > Gen_MAX_H)
				Gen_H = Gen_MAX_H;

			if (Gen_W > Gen_MAX_W)
				Gen_W = Gen_MAX_W;
			
		}

		/// <summary>
		/// Stacks the rows below panel1 in proportion to the client height: at height 541,
		/// generators start at 42 + 54 + 152 = 248, switches at 248 + 120 + 45 = 413 and the load
		/// bus at 413 + 103 = 516.
		/// </summary>
		private void Get_size_data()
		{
			gen_y_pos = panel1.Location.Y + this.ClientSize.Height/10 + panel1.Height;
			switch_y_pos = gen_y_pos + Gen_Base_H + this.ClientSize.Height/12;
			load_y_pos = switch_y_pos + switch_y_pos/4;
		}


		/// <summary>
		/// 1 stops the timer, drops pending reply handlers and marks the form inactive; 0 restarts
		/// the timer and marks the form open and active only when no sub form slave is selected.
		/// When not offline, the same value goes on to each sub form whose w_reg slot, 1 or 4,
		/// shows it open.
		/// </summary>
		public void set_abort(byte abort)
		{
            switch (abort)
            {
                case 0:
                    _abort = 0;
                    if (MainForm._current_sub_slave == 0)
                    {
                        PM_time.Enabled = true;
                        clsGlobal.setting_status = 1;
                        clsGlobal.w_reg[FORMID].open_statue = 1;
                        clsGlobal.w_reg[FORMID].active_statue = 1;
                    } 
                    if (MainForm._set_offline != 1)
                    {
                        if (clsGlobal.w_reg[1].open_statue == 1)
                            f1.set_abort(0);

                        if (clsGlobal.w_reg[4].open_statue == 1)
                            f2.set_abort(0);
                    }
                    break;

                case 1:
                    _abort = 1;
                    PM_time.Enabled = false;
                    release_res();
                    clsGlobal.w_reg[FORMID].active_statue = 0;
                    if (MainForm._set_offline != 1)
                    {
                        if (clsGlobal.w_reg[1].open_statue == 1)
                            f1.set_abort(1);

                        if (clsGlobal.w_reg[4].open_statue == 1)
                            f2.set_abort(1);
                    }
                    break;
            }
        }

		/// <summary>
		/// Pauses polling, waits 200 ms, runs the configuration dialog, then lays out again for any
		/// change in count, redraws from stored values and resumes polling.
		/// </summary>
		private void label1_Click(object sender, System.EventArgs e)
		{
			set_abort(1);
			System.Threading.Thread.Sleep(200);
			
			frmMPS_CFG form = new frmMPS_CFG();
			form.ShowDialog();
			updateScreen();
			Display_update();
			set_abort(0);
		}

		/// <summary>
		/// Brings the controls in line with a changed count: a larger count adds controls for the
		/// new indexes and lays them all out again, a smaller one removes the extra ones from the
		/// form, and old_gen_no then catches up. Going from 3 to 5 adds indexes 3 and 4. A removed
		/// control stays in g1 until AddUserControl fills that slot again.
		/// </summary>
		private void updateScreen()
		{
			if (_numberof_gen == old_gen_no)
				return;

            if (_numberof_gen > old_gen_no)
            {
                if (_numberof_gen != 0)	//exist gens
                {
                    for (byte i = old_gen_no; i < _numberof_gen; i++)
                    {
                        if (clsPM_CFG_ALL.gen_cfg[i].gen_name != "")
                            AddUserControl(_numberof_gen, i, "GEN " + clsPM_CFG_ALL.gen_cfg[i].gen_name);
                        else
                            AddUserControl(_numberof_gen, i, "GEN " + (i + 1).ToString());
                    }
                    int space_width = (this.ClientSize.Width - switch_box_W - 40) / (_numberof_gen + 1);

                    Get_size_data();
                    Set_Gen_Size();

                    for (byte i = 0; i < _numberof_gen; i++)
                    {
                        g1[i].Width = Gen_W;
                        g1[i].Height = Gen_H;
                        g1[i].Location = new System.Drawing.Point(BASE_LOC + (int)i * space_width, gen_y_pos);
                    }
                    set_switch_position();
                }
                old_gen_no = _numberof_gen;
            }

			if (_numberof_gen < old_gen_no)
			{
                for (byte i = _numberof_gen; i < old_gen_no; i++)
					this.Controls.Remove(g1[i]);
				
				old_gen_no = _numberof_gen;
				
				if (_numberof_gen != 0)
				{
					int space_width = (this.ClientSize.Width-switch_box_W-40)/_numberof_gen;
					Get_size_data();
					Set_Gen_Size();

                    for (byte i = 0; i < _numberof_gen; i++)
					{
						g1[i].Width = Gen_W;
						g1[i].Height = Gen_H;
						g1[i].Location = new System.Drawing.Point(BASE_LOC + (int)i*space_width, gen_y_pos);
					}
					
					set_switch_position();
				}
			}

			this.Refresh();
		}

		/// <summary>
		/// Reads the front-panel LEDs first and waits for them, then sends the main status request
		/// and subscribes clsComm_OnComm_rwfn; the reply is handled by that event, and res_count
		/// counts each subscription not yet answered.
		/// </summary>
		private void GetPM_status()
		{
            Get_Front_Panel_leds();
			comm1.verReadWrite(clsGlobal.curSID, clsGlobal.vtag("_Power_Manager_rwfn"),
				PM_RES_LEN, 1, new byte[0]);
			comm1.clsComm.OnComm += new System.EventHandler(clsComm_OnComm_rwfn);
			res_count++;
		}

		private void recv_rwfn()
		{
			
			buff_recv = (byte[])clsGlobal.Modbus_comm.clsComm.Input;
			if (clsGlobal.Modbus_comm.IsValidResp(buff_recv, clsGlobal.curSID) == 0)
			{
				update_ram();
				Display_update();
			}            
		}
		
		/// <summary>
		/// Unsubscribes first so one reply is handled once, waits 100 ms before reading the input,
		/// and decodes and shows it only if IsValidResp returns 0. The clock and utility reads
		/// follow each reply, valid or not, so they run once per poll cycle.
		/// </summary>
		private void clsComm_OnComm_rwfn(object sender, EventArgs e)
		{
			comm1.clsComm.OnComm -= new EventHandler(clsComm_OnComm_rwfn);
			res_count--;
			System.Threading.Thread.Sleep(100);
			buff_recv = (byte[])clsGlobal.Modbus_comm.clsComm.Input;
			if (clsGlobal.Modbus_comm.IsValidResp(buff_recv, clsGlobal.curSID) == 0)
			{
				update_ram();
				Display_update();
			}
			ReceiveRTC();
            Receive_Util_data();
        }

		/// <summary>
		/// Reads the clock and, when a valid reply has arrived after m_delay, copies seven bytes
		/// from index 3 in the order hours, minutes, seconds, day, month, date, year, then shows
		/// the text from GetRTC. No reply leaves the clock text as it was.
		/// </summary>
		private void ReceiveRTC()
		{
            comm1.verReadWrite(clsGlobal.curSID, clsGlobal.vtag("RTC_Hours"),
                8, 1, new byte[0]);
			System.Threading.Thread.Sleep(m_delay);
			if (comm1.clsComm.InBufferCount > 0) 
			{
				int i = 3 ;
				byte[] buff = (byte[])comm1.clsComm.Input;
                if (clsGlobal.Modbus_comm.IsValidResp(buff, clsGlobal.curSID) == 0)
				{
					clsGlobal.rtc_display.hours = buff[i++];
					clsGlobal.rtc_display.minutes = buff[i++];
                    clsGlobal.rtc_display.seconds = buff[i++];
                    clsGlobal.rtc_display.day = buff[i++];
                    clsGlobal.rtc_display.month = buff[i++];
                    clsGlobal.rtc_display.date = buff[i++];
                    clsGlobal.rtc_display.year = buff[i++];
					System.Threading.Thread.Sleep(100);
					lab_clock.Text = clsGlobal.Tools.GetRTC();
				}
			}
		}


        /// <summary>
        /// Reads the utility block and decodes four 32-bit values at index 3 and at each step after
        /// it; tag gaps of 8, 16 and 4 would put them at 3, 11, 27 and 31. A missing or invalid
        /// reply keeps the previous values.
        /// </summary>
        private void Receive_Util_data()
        {
            comm1.verReadWrite(clsGlobal.curSID, PM_util_data_addr,
                (byte)(PM_util_data_len), 1, new byte[0]);
            System.Threading.Thread.Sleep(300);

            if (comm1.clsComm.InBufferCount > 0)
            {
                int i = 3;

                byte[] buff = (byte[])comm1.clsComm.Input;
                if (clsGlobal.Modbus_comm.IsValidResp(buff, clsGlobal.curSID) == 0)
                {
                    util_amps = (int)clsTools.Bytes_to_Word32(buff[i], buff[i + 1], buff[i + 2], buff[i + 3]);

                    i = i + A_V_step;
                    util_volts = (int)clsTools.Bytes_to_Word32(buff[i], buff[i + 1], buff[i + 2], buff[i + 3]);
                    i = i + V_KW_step;
                    util_kw = (int)clsTools.Bytes_to_Word32(buff[i], buff[i + 1], buff[i + 2], buff[i + 3]);
                    i = i + KW_PF_step;
                    util_pf = (int)clsTools.Bytes_to_Word32(buff[i], buff[i + 1], buff[i + 2], buff[i + 3]);
                }
            }
        }

        /// <summary>
        /// Writes stored values to the labels, power factors as hundredths to two decimals (-92
        /// shows -0.92), passes each generator's kW, PF and status flags to its control, updates
        /// the relay LEDs and repaints, which redraws the dials and the diagram too. It reads no
        /// device data, so it can follow a dialog directly.
        /// </summary>
        private void Display_update()
		{
			labP1.Text = util_kw.ToString();
			labP2.Text = ((float)util_pf / 100).ToString("###0.00");
			
			labV1.Text = util_volts.ToString();

			labA1.Text = util_amps.ToString();
			lab_t_gen_kw.Text = gen_kw.ToString();
			lab_t_gen_pf.Text = ((float)gen_pf/100).ToString("###0.00");
			lab_t_gen_v.Text = gen_volts.ToString();
			lab_t_gen_a.Text = gen_amps.ToString();
			
			if (_numberof_gen > 0)	//exist gens
			{
				//user Control display
				for (int i=0; i < _numberof_gen; i++)
				{
					g1[i].set_update(g_kw[i], g_pf[i], g_running[i],g_avarib[i],g_alarm[i],g_comm_fault[i]);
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

		/// <summary>
		/// Decodes buff_recv from index 3 in a fixed order, 76 bytes in all, then expands the
		/// switch mask, derives generator status and splits the relay byte; those three calls must
		/// follow the decode because they read the fields it fills.
		/// </summary>
		private void update_ram()
		{
			int i = 3;
			gen_kw = (short)clsTools.Bytes_to_Word16(buff_recv[i], buff_recv[i + 1]);
			i = i + 2;
			gen_pf = (short)clsTools.Bytes_to_Word16(buff_recv[i], buff_recv[i + 1]);
			i = i + 2;
			gen_volts = (short)clsTools.Bytes_to_Word16(buff_recv[i], buff_recv[i + 1]);
			i = i + 2;
			gen_amps = (short)clsTools.Bytes_to_Word16(buff_recv[i], buff_recv[i + 1]);
			i = i + 2;
			gen_leading = buff_recv[i++];
			relay_states = buff_recv[i++];

			for (int j =0; j <10; j++)
			{
				// Ten kW words start at index 13 and ten PF words at index 33, one per generator
				// position whatever the configured count.
				g_kw[j] = (short)clsTools.Bytes_to_Word16(buff_recv[i], buff_recv[i + 1]);
				i = i + 2;
			}
			for (int j=0; j<10; j++)
			{
				g_pf[j] = (short)clsTools.Bytes_to_Word16(buff_recv[i], buff_recv[i + 1]);
				i = i + 2;
			}
			for (int j = 0; j < 10; j++)
			{
				// System status bytes sit at indexes 53 to 62 and run status bytes at 63 to 72.
				g_sys_status[j] =  buff_recv[i+j];
			}
			
			i = i + 10;	//move next set
			
			for (int j =0; j <10; j++)
			{
				g_run_status[j] = buff_recv[i+j];
			}
			i = i + 10;	//move next set

			// The switch mask, shutdown word and the two transfer switch bytes close the reply at
			// indexes 73 to 78.
			g_sw = (short)clsTools.Bytes_to_Word16((byte)buff_recv[i], (byte)buff_recv[i+1]);
			i = i + 2; //move next

            g_shutdown = (short)clsTools.Bytes_to_Word16((byte)buff_recv[i], (byte)buff_recv[i + 1]);
            i = i + 2; //move next

            gen_sw_IC = (byte)buff_recv[i];
            util_sw_IC = (byte)buff_recv[i+1];
			
			set_switch_array(); 
			set_gen_status();
            set_relay_states_array();
        }

		/// <summary>
		/// Runs three switches per generator, later ones overriding earlier ones: run status 0 or 8
		/// clears g_running and 1 to 7 sets it; g_avarib ends as 0 for run status 0 or 1 and as 1
		/// otherwise; then the engine state overrides g_running and sets g_alarm and g_comm_fault
		/// for the listed states, leaving them as they were for any other state.
		/// </summary>
		private void set_gen_status()
		{
            byte i;
			for (i = 0; i < 10; i++)
			{
				switch (g_run_status[i])
				{
					case 0:
					case 8:
						g_running[i] = 0;
						switch(g_sys_status[i])
						{
							case (byte)FpCalveRia.EngineState.Fault_Override_Reset:
                            case (byte)FpCalveRia.EngineState.Fault_ECU_Reset:
                            case (byte)FpCalveRia.EngineState.Fault_Comm_Link:
								g_avarib[i] = 0;
								break;

							default:
								g_avarib[i] = 1;
								break;
						}
						break;

					case 1:
					case 2:
					case 3:
					case 4:
					case 5:
					case 6:
					case 7:
						g_running[i] = 1;
						break;
				}

				switch (g_run_status[i])
				{
					case 0:
					case 1:
						g_avarib[i] = 0;
						break;

					default:
						g_avarib[i] = 1;
						break;
				}

				// Run status 3 with Fault_Comm_Link ends with running 0, avarib 1, comm fault 1
				// and alarm 0; with Running it ends with running 1 and both faults cleared.
				switch(g_sys_status[i])	
				{
					case (byte)FpCalveRia.EngineState.Not_In_Comm:      
                    case (byte)FpCalveRia.EngineState.Stopped:         
					case (byte)FpCalveRia.EngineState.ECU_Control_Active:    
					case (byte)FpCalveRia.EngineState.Fault_Override_Reset: 
					case (byte)FpCalveRia.EngineState.Fault_ECU_Reset:    
					case (byte)FpCalveRia.EngineState.Fault_Comm_Link:

						g_running[i] = 0;
						
						if (g_sys_status[i] == (byte)FpCalveRia.EngineState.Fault_Comm_Link)
							g_comm_fault[i] = 1;
						else g_comm_fault[i] = 0;

						if (g_sys_status[i] == (byte)FpCalveRia.EngineState.Fault_Override_Reset || 
							g_sys_status[i] == (byte)FpCalveRia.EngineState.Fault_ECU_Reset)
							g_alarm[i] = 1;
						else
							g_alarm[i] = 0;

						break;
                    case (byte)FpCalveRia.EngineState.Cranking:    
					case (byte)FpCalveRia.EngineState.Starting:     
                    case (byte)FpCalveRia.EngineState.Warming:        
					case (byte)FpCalveRia.EngineState.Running:      
					case (byte)FpCalveRia.EngineState.Idling:      
					case (byte)FpCalveRia.EngineState.Cooling:       

						g_running[i] = 1;
						g_alarm[i] = 0;
						g_comm_fault[i] = 0;
						break;

					default:
						break;
				}
			}
		}


		/// <summary>
		/// Removes one clsComm_OnComm_rwfn subscription per pending request; removing an equal
		/// EventHandler drops one matching entry, so res_count removals undo res_count additions.
		/// </summary>
		public void release_res()
		{
			if (res_count > 0)
			{
				for (int i = 0; i < res_count; i++)
				{
					comm1.clsComm.OnComm -= new EventHandler(clsComm_OnComm_rwfn);
				}
				res_count = 0;
			}
		}
		
		/// <summary>
		/// Each tick first calls setting_timer(0), then checks for more than 10 unanswered
		/// requests, which reports lost communication once, guarded by MainForm.loss_comm_msg,
		/// stops polling and closes the form. At 1300 ms this fires on the twelfth tick without a
		/// reply, about 15.6 seconds. Otherwise the next status request goes out unless polling is
		/// paused.
		/// </summary>
		private void PM_time_Tick(object sender, System.EventArgs e)
		{
			clsGlobal.Tools.setting_timer(0);		
			if (res_count > 10)
			{
				MainForm.lost_comm = 1;
				if(MainForm.loss_comm_msg != 1)
				{
					PM_time.Enabled = false;
					_abort = 1;
					MainForm.loss_comm_msg = 1;
					MessageBox.Show("Lost Communication", "ERROR", MessageBoxButtons.OK , MessageBoxIcon.Warning);
					MainForm.loss_comm_msg = 0;
					MainForm.lost_comm = 0;
					this.Close();
				}				
			}
			if (_abort != 1)
			{
				GetPM_status();
			}	
		}

		/// <summary>
		/// Draws the diagram only when generators exist; draw_switch runs before draw_Load_Line
		/// because it sets the count that colours the load bus.
		/// </summary>
		private void frmMPS_IC_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
		{
			if (_numberof_gen !=0)
			{
				System.Drawing.Pen myPen_black = new System.Drawing.Pen(System.Drawing.Color.Black,2);
				
				draw_switch(myPen_black, e);
				draw_Load_Line(e);
				draw_switchBox(e);
				draw_switch_box_util_gen_s(e);
                myPen_black.Dispose();
			}
		}

		private void linkLabel1_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
		
		}

		/// <summary>
		/// Draws the dial face: a blue disc of the panel's height, white ticks from the centre to
		/// the lower right, labelled with the full scale, and to the lower left, labelled 0, and a
		/// red hub, then the needle. With height 62 the tick end is 31 + 3 + (int)(26 x 0.707) = 52
		/// on both axes.
		/// </summary>
		private void pal_v_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
		{
			System.Drawing.Font drawFont = new System.Drawing.Font("Arial", 10);
			System.Drawing.SolidBrush drawBrush = new System.Drawing.SolidBrush(System.Drawing.Color.Blue);
            e.Graphics.FillEllipse(drawBrush, 0, 0, pal_v.Height, pal_v.Height);
			System.Drawing.Pen Pen = new System.Drawing.Pen(System.Drawing.Color.White,2);
			int endx = pal_v.Height/2 + 3 + (int)((pal_v.Height/2-5)*Math.Sin(45*Math.PI/180));
			int endy = pal_v.Height/2 + 3 + (int)((pal_v.Height/2-5)*Math.Sin(45*Math.PI/180));
            e.Graphics.DrawLine(Pen, pal_v.Height / 2, pal_v.Height / 2, endx, endy);
			//set font
			drawBrush = new System.Drawing.SolidBrush(System.Drawing.Color.Black);
			e.Graphics.DrawString(m_voltage.max_v.ToString(), drawFont, drawBrush, endx,endy-3);
			e.Graphics.DrawString("0", drawFont, drawBrush, 0,endy-3);
			e.Graphics.DrawLine(Pen, pal_v.Height / 2, pal_v.Height / 2, 12, endy);
			drawBrush = new System.Drawing.SolidBrush(System.Drawing.Color.Red);
			e.Graphics.FillEllipse(drawBrush, pal_v.Height / 2 - 5, pal_v.Height / 2 - 5, 10, 10);
			Set_V_meter_display(e);
			drawBrush.Dispose();
			Pen.Dispose();

		}

		/// <summary>
		/// Same face as pal_v_Paint with the amps scale.
		/// </summary>
		private void pal_a_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
		{
			System.Drawing.Font drawFont = new System.Drawing.Font("Arial", 10);
			System.Drawing.SolidBrush drawBrush = new System.Drawing.SolidBrush(System.Drawing.Color.Blue);
			e.Graphics.FillEllipse(drawBrush, 0, 0, pal_a.Height, pal_a.Height);
			System.Drawing.Pen Pen = new System.Drawing.Pen(System.Drawing.Color.White,2);
			int endx = pal_a.Height/2 + 3 + (int)((pal_a.Height/2-5)*Math.Sin(45*Math.PI/180));
			int endy = pal_a.Height/2 + 3 + (int)((pal_a.Height/2-5)*Math.Sin(45*Math.PI/180));
			e.Graphics.DrawLine(Pen, pal_a.Height/2, pal_a.Height/2, endx, endy);
			//set font
			drawBrush = new System.Drawing.SolidBrush(System.Drawing.Color.Black);
			e.Graphics.DrawString(m_amps.max_v.ToString(), drawFont, drawBrush, endx,endy-3);
			e.Graphics.DrawString("0", drawFont, drawBrush, 0,endy-3);
			e.Graphics.DrawLine(Pen, pal_a.Height/2, pal_a.Height/2, 12, endy);
			drawBrush = new System.Drawing.SolidBrush(System.Drawing.Color.Red);
			e.Graphics.FillEllipse(drawBrush, pal_a.Height/2-5, pal_a.Height/2-5, 10, 10);
			Set_A_meter_display(e);
			drawBrush.Dispose();
			Pen.Dispose();
		}

		/// <summary>
		/// Same face with the kW scale; the tick end uses pal_v's height, which equals pal_kw's in
		/// the designer.
		/// </summary>
		private void pal_kw_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
		{

			System.Drawing.Font drawFont = new System.Drawing.Font("Arial", 10);
			System.Drawing.SolidBrush drawBrush = new System.Drawing.SolidBrush(System.Drawing.Color.Blue);
			e.Graphics.FillEllipse(drawBrush, 0, 0, pal_kw.Height, pal_kw.Height);
			System.Drawing.Pen Pen = new System.Drawing.Pen(System.Drawing.Color.White,2);
			int endx = pal_v.Height/2 + 3 + (int)((pal_kw.Height/2-5)*Math.Sin(45*Math.PI/180));
			int endy = pal_v.Height/2 + 3 + (int)((pal_kw.Height/2-5)*Math.Sin(45*Math.PI/180));
			e.Graphics.DrawLine(Pen, pal_kw.Height/2, pal_kw.Height/2, endx, endy);
			//set font
			drawBrush = new System.Drawing.SolidBrush(System.Drawing.Color.Black);
			e.Graphics.DrawString(m_kw.max_v.ToString(), drawFont, drawBrush, endx,endy-3);
			e.Graphics.DrawString("0", drawFont, drawBrush, 0,endy-3);
			e.Graphics.DrawLine(Pen, pal_kw.Height/2, pal_kw.Height/2, 12, endy);
			drawBrush = new System.Drawing.SolidBrush(System.Drawing.Color.Red);
			e.Graphics.FillEllipse(drawBrush, pal_kw.Height/2-5, pal_kw.Height/2-5, 10, 10 );

			Set_KW_meter_display(e);
			drawBrush.Dispose();
			Pen.Dispose();

		}

		/// <summary>
		/// Power factor face: the white line runs left from the hub, 1 is labelled at the top and
		/// -1 at the bottom, matching Set_PF_meter_display, where 100 points up and -100 down.
		/// </summary>
		private void pal_pf_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
		{
			System.Drawing.Font drawFont = new System.Drawing.Font("Arial", 10);
			System.Drawing.SolidBrush drawBrush = new System.Drawing.SolidBrush(System.Drawing.Color.Blue);
			e.Graphics.FillEllipse(drawBrush, 0, 0, pal_pf.Height, pal_pf.Height);
			System.Drawing.Pen Pen = new System.Drawing.Pen(System.Drawing.Color.White,2);
			e.Graphics.DrawLine(Pen, 0, pal_pf.Height/2, pal_pf.Height/2, pal_pf.Height/2);

			//set font
			drawBrush = new System.Drawing.SolidBrush(System.Drawing.Color.Black);
			e.Graphics.DrawString("0", drawFont, drawBrush, pal_pf.Height,pal_pf.Height/2-10);		
			e.Graphics.DrawString("-1", drawFont, drawBrush, 
				pal_pf.Height/2 -3,pal_pf.Height-15);
			e.Graphics.DrawString("1", drawFont, drawBrush, pal_pf.Height/2 -3, 0);

			drawBrush = new System.Drawing.SolidBrush(System.Drawing.Color.Red);
			e.Graphics.FillEllipse(drawBrush, pal_pf.Height/2-5, pal_pf.Height/2-5, 10, 10 );

			Set_PF_meter_display(e);
			drawBrush.Dispose();
			Pen.Dispose();
		}

		/// <summary>
		/// Pauses polling around the clock edit dialog; the next poll shows the new time through
		/// ReceiveRTC.
		/// </summary>
		private void lab_clock_Click(object sender, System.EventArgs e)
		{
			set_abort(1);
			frmRTC_edit form = new frmRTC_edit();
			form.ShowDialog();
			System.Threading.Thread.Sleep(100);
			set_abort(0);
		}


		
		/// <summary>
		/// Turns the reading into a needle angle over a 270 degree sweep: angle = (reading - max/6)
		/// x 3pi/2 / max, and the tip is (r - (r-5)cos, r - (r-5)sin) with r half the height. max/6
		/// points left, max/2 up, max lower right and 0 lower left; with max 570 and 285 volts the
		/// angle is 190 x 4.712 / 570 = pi/2, so the tip is at (31, 5).
		/// </summary>
		private void Set_V_meter_display(PaintEventArgs e)
		{
			frmMPS_IC.m_display display_v = new frmMPS_IC.m_display();

			int meter_length;
			double angle;

			display_v.v_max = (int)m_voltage.max_v;
			display_v.v_mid = display_v.v_max/2;
            display_v.read_v = util_volts;
			int meter_start = display_v.v_max/6;

			meter_length = pal_v.Height/2;

			angle = ((display_v.read_v-meter_start)*3*Math.PI/2)/display_v.v_max;
			display_v.m_X = meter_length - (int)((meter_length - 5)*Math.Cos(angle) );
			display_v.m_Y = meter_length - (int)((meter_length - 5)*Math.Sin(angle) );

			//draw needle
			System.Drawing.Pen Pen1 = new System.Drawing.Pen(System.Drawing.Color.Red,3);
			e.Graphics.DrawLine(Pen1, pal_v.Height / 2, pal_v.Height / 2, 
                display_v.m_X,display_v.m_Y);
			Pen1.Dispose();

		}
				
		/// <summary>
		/// Same needle formula with the amps scale and the utility amps; centre and radius come
		/// from pal_v, the same size as pal_a.
		/// </summary>
		private void Set_A_meter_display(PaintEventArgs e)
		{
			frmMPS_IC.m_display display_a = new frmMPS_IC.m_display();

			int meter_length;
			double angle;

			display_a.v_max = m_amps.max_v  ;
			display_a.v_mid = display_a.v_max/2;
            display_a.read_v = util_amps;
			int meter_start = display_a.v_max/6;

			meter_length = pal_v.Height/2;

			
			angle =  ((display_a.read_v-meter_start)*3*Math.PI/2)/display_a.v_max;
			display_a.m_X = meter_length - (int)((meter_length - 5)*Math.Cos(angle) );
			display_a.m_Y = meter_length - (int)((meter_length - 5)*Math.Sin(angle) );

			//draw needle
			System.Drawing.Pen Pen1 = new System.Drawing.Pen(System.Drawing.Color.Red,3);
			e.Graphics.DrawLine(Pen1, pal_v.Height / 2, pal_v.Height / 2, 
                display_a.m_X,display_a.m_Y);
			Pen1.Dispose();
		}

		/// <summary>
		/// Same needle formula with the kW scale and the utility kW.
		/// </summary>
		private void Set_KW_meter_display(PaintEventArgs e)
		{
			frmMPS_IC.m_display display_kw = new frmMPS_IC.m_display();

			int meter_length;
			double angle;

			display_kw.v_max = (int)m_kw.max_v;
			display_kw.v_mid = display_kw.v_max/2;
            display_kw.read_v = util_kw;
			int meter_start = display_kw.v_max/6;

			meter_length = pal_v.Height/2;

			angle = ((display_kw.read_v-meter_start)*3*Math.PI/2)/display_kw.v_max;
			display_kw.m_X = meter_length - (int)((meter_length - 5)*Math.Cos(angle) );
			display_kw.m_Y = meter_length - (int)((meter_length - 5)*Math.Sin(angle) );

			//draw needle
			System.Drawing.Pen Pen1 = new System.Drawing.Pen(System.Drawing.Color.Red,3);
			e.Graphics.DrawLine(Pen1, pal_v.Height / 2, pal_v.Height / 2,
				display_kw.m_X,display_kw.m_Y);
			Pen1.Dispose();
		}


		/// <summary>
		/// Pauses polling, writes -1 to half the alarm paging tag address, waits, and opens the
		/// active alarm list as a modal dialog whether or not a reply arrived, then resumes
		/// polling. Does nothing while not connected.
		/// </summary>
		private void PM_alarm_Click(object sender, System.EventArgs e)
		{
            if (clsGlobal._connect > 0)
            {
                set_abort(1);
                System.Threading.Thread.Sleep(100);

                clsGlobal.Modbus_comm.S_Set(clsGlobal.curSID, -1, (ushort)(clsGlobal.vtag("_Page_Alarm_Paging") / 2));

                System.Threading.Thread.Sleep(400);

                if (clsGlobal.Modbus_comm.clsComm.InBufferCount > 0)
                {
                    byte[] buff_recv1 = (byte[])clsGlobal.Modbus_comm.clsComm.Input;

                    frmActiveAlarm form = new frmActiveAlarm(0, 0, clsGlobal.Modbus_comm);
                    form.ShowDialog();
                }

                else
                {
                    System.Threading.Thread.Sleep(100);
                    byte[] buff_recv1 = (byte[])clsGlobal.Modbus_comm.clsComm.Input;
                    frmActiveAlarm form = new frmActiveAlarm(0, 0, clsGlobal.Modbus_comm);
                    form.ShowDialog();
                }
                set_abort(0);
            }
		}

		/// <summary>
		/// Same sequence as label1_Click for clicks on the panel background.
		/// </summary>
		private void panel1_Click(object sender, System.EventArgs e)
		{
			set_abort(1);
			System.Threading.Thread.Sleep(200);
			
			frmMPS_CFG form = new frmMPS_CFG();
			form.ShowDialog();
			updateScreen();
			Display_update();
			set_abort(0);
		}

		/// <summary>
		/// Online, runs the dialog with polling paused, then rereads the count from the device and
		/// keeps it only if it is 10 or less, so the 255 that Get_numberof_Gen returns for a bad
		/// reply leaves the count unchanged; scales and layout are refreshed after. Offline, only
		/// the dialog runs.
		/// </summary>
		private void btnConfig_Click(object sender, System.EventArgs e)
		{
			if (clsGlobal._connect > 0)
			{
				set_abort(1);
				System.Threading.Thread.Sleep(200);

				frmMPS_CFG form = new frmMPS_CFG();
				form.ShowDialog();

                if (clsGlobal._connect > 0)
                {
                    byte temp_gen_num = Get_numberof_Gen();

                    if (temp_gen_num >=0 && temp_gen_num <= MAX_NUM_GENS)
                        _numberof_gen = temp_gen_num;
                } 
				
				init_m_pro();
				updateScreen();
				Display_update();
				set_abort(0);
			}
			else
			{
				frmMPS_CFG form = new frmMPS_CFG();
				form.ShowDialog();
			}
		}

        /// <summary>
        /// Clears entries 0 to 9 of back_mem.
        /// </summary>
        private void clear_back_mem()
        {
            for (int i = 0; i < 10; i++)
                back_mem[i] = 0;
        }


		/// <summary>
		/// Clears the main menu lock and read flags, drops pending reply handlers, closes any open
		/// sub form and, when connected, clears the backup flags.
		/// </summary>
		private void frmMPS_IC_Closed(object sender, System.EventArgs e)
		{
			MainForm._lock_menu = 0;
			clsGlobal.main_read_done = 0;
			release_res();
            if (sub_open_F == 1)
                f1.Close();

            if (sub_open_Bifuel == 1)
                f2.Close();

			if (clsGlobal._connect > 0)
                clear_back_mem();
		}

		/// <summary>
		/// Reads two units at offset 86 from the _Power_Manager_Crit tag and returns the byte four
		/// from the end of the reply, or 255 for an invalid reply. If nothing arrived after 300 ms
		/// it waits another 300 ms and validates whatever input there is.
		/// </summary>
		public byte Get_numberof_Gen()
		{
			byte temp_gen = 0;
			byte[] buff_recv;
			clsGlobal.Modbus_comm.verReadWrite(clsGlobal.curSID, clsGlobal.vtag("_Power_Manager_Crit") + 86, 
				2, 1, new byte[0]);
			System.Threading.Thread.Sleep(300);

			if (clsGlobal.Modbus_comm.clsComm.InBufferCount > 0) 
			{
				buff_recv = (byte[])clsGlobal.Modbus_comm.clsComm.Input;
				if (clsGlobal.Modbus_comm.IsValidResp(buff_recv, clsGlobal.curSID) == 0)
					temp_gen = buff_recv[buff_recv.Length -4];
				else
					temp_gen = 255;
			}

			else 
			{
				System.Threading.Thread.Sleep(300);
				buff_recv = (byte[])clsGlobal.Modbus_comm.clsComm.Input;
				if (clsGlobal.Modbus_comm.IsValidResp(buff_recv, clsGlobal.curSID) == 0)
					temp_gen = buff_recv[buff_recv.Length -4];
				else
                    //fault 
					temp_gen = 255;
			}
			return temp_gen;
		}

        /// <summary>
        /// Disables the button, pauses polling, writes 1 to half the Alarm_ACK tag address, waits
        /// 400 ms and reads any reply, then resumes polling and enables the button again.
        /// </summary>
        private void btnAlarm_ACK_Click(object sender, System.EventArgs e)
        {
            if (clsGlobal._connect > 0)
            {
                btnAlarm_ACK.Enabled = false;
                set_abort(1);

                System.Threading.Thread.Sleep(100);

                clsGlobal.Modbus_comm.S_Set(clsGlobal.curSID, 1, (ushort)(clsGlobal.vtag("Alarm_ACK") / 2));
                System.Threading.Thread.Sleep(400);

                if (clsGlobal.Modbus_comm.clsComm.InBufferCount > 0)
                {
                    byte[] buff_recv1 = (byte[])clsGlobal.Modbus_comm.clsComm.Input;
                }

                set_abort(0);
                btnAlarm_ACK.Enabled = true;
            }
		}

        /// <summary>
        /// Resets only at security level 2 or higher on a controller with alarm_reset_enable set;
        /// otherwise a message names the condition that failed.
        /// </summary>
        private void btnAlarm_reset_Click(object sender, EventArgs e)
        {
            if (clsGlobal._connect > 0)
            {
                if (clsGlobal.secu_level >= 2)
                {
                    if (clsGlobal.alarm_reset_enable)
                        reset_alarm();
                    else
                       MessageBox.Show("Your PM-DCP does not have this feature", "Alarm Reset Feature", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
                else
                   MessageBox.Show("You need a different security password to reset alarm!", "Security warning", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        /// <summary>
        /// Writes 2 to half the Alarm_ACK tag address, or 3840 when the dongle level is at least 4
        /// and the user agrees to wipe the log; No is the default button, so pressing Enter keeps
        /// 2.
        /// </summary>
        private void reset_alarm()
        {
            short wStore_Type = 2;

            if ((clsGlobal.DongleLevel() >= 4) && (MessageBox.Show("Wipe the Alarm Log clean?", "Alarm Log",
                  MessageBoxButtons.YesNo, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2) == DialogResult.Yes))
                wStore_Type = 3840;

            btnAlarm_reset.Enabled = false;
			set_abort(1);

			System.Threading.Thread.Sleep(100);

			clsGlobal.Modbus_comm.S_Set(clsGlobal.curSID, wStore_Type, (ushort)(clsGlobal.vtag("Alarm_ACK")/2));
			System.Threading.Thread.Sleep(400);

			if (clsGlobal.Modbus_comm.clsComm.InBufferCount > 0) 
			{
				byte[] buff_recv1 = (byte[])clsGlobal.Modbus_comm.clsComm.Input;
			}

			set_abort(0);
            btnAlarm_reset.Enabled = true;
        }

        /// <summary>
        /// Keeps the masked bits, so the stored flags are 8, 4 or 2 rather than 1; the alarm label
        /// turns red on bit 0x08, and the switch picture shows Off with neither 0x04 nor 0x02 set,
        /// Auto whenever 0x04 is set, else Man. 0x0C gives a red label and the Auto picture.
        /// </summary>
        private void set_front_panel_leds(byte panel_leds)
        {
            clsGlobal.front_panel_leds_array.fault_led = (byte)(panel_leds & 0x08);
            clsGlobal.front_panel_leds_array.auto_sw = (byte)(panel_leds & 0x04);
            clsGlobal.front_panel_leds_array.manual_sw = (byte)(panel_leds & 0x02);
           
            if (clsGlobal.front_panel_leds_array.fault_led == 0)
                PM_alarm.BackColor = Color.Lime;
            else
                PM_alarm.BackColor = Color.Red;

            if (clsGlobal.front_panel_leds_array.auto_sw == 0 && clsGlobal.front_panel_leds_array.manual_sw == 0)
                pic_sw.Image = picOff.Image;

            else if (clsGlobal.front_panel_leds_array.auto_sw != 0)
                pic_sw.Image = picAuto.Image;
            else if (clsGlobal.front_panel_leds_array.manual_sw != 0)
                pic_sw.Image = picMan.Image;
        }

        /// <summary>
        /// Reads the LED tag and, after a valid CRC, passes byte 4 of the reply on; with no input
        /// after 300 ms it waits 200 ms more and checks once again. Each poll waits at least 300 ms
        /// here.
        /// </summary>
        private void Get_Front_Panel_leds()
        {
            byte[] buff_recv = new byte[7];

            comm1.verReadWrite(clsGlobal.curSID, clsGlobal.vtag("_Engine_Front_Panel_LEDs"),
                2, 1, new byte[0]);
            System.Threading.Thread.Sleep(300);
            if (clsGlobal.Modbus_comm.clsComm.InBufferCount > 0)
            {
                buff_recv = (byte[])clsGlobal.Modbus_comm.clsComm.Input;
                if (clsGlobal.Modbus_comm.crc_validate(buff_recv) == 0)
                    set_front_panel_leds(buff_recv[4]);
            }
            else
            {
                System.Threading.Thread.Sleep(200);
                if (comm1.clsComm.InBufferCount > 0)
                {
                    buff_recv = (byte[])comm1.clsComm.Input;
                    if (clsGlobal.Modbus_comm.crc_validate(buff_recv) == 0)
                        set_front_panel_leds(buff_recv[4]);
                }
            }
        }

        /// <summary>
        /// Reads RWsize units starting at the flywheel teeth tag and, from index 5, stores three
        /// teeth counts, the utility and generator CT ratios and the two phase-to-neutral bytes in
        /// clsGlobal.gen; init_m_pro later takes the amps scale from UTIL_CT_Ratio.
        /// </summary>
        private void GetSys_plus_Data()
        {
            clsGlobal.Modbus_comm.verReadWrite(clsGlobal.curSID, clsGlobal.vtag("RPM_Num_Flywheel_Teeth_start"),
                (byte)clsGlobal.gen.RWsize, 1, new byte[0]);
            System.Threading.Thread.Sleep(300);
            if (clsGlobal.Modbus_comm.clsComm.InBufferCount == 0)
                System.Threading.Thread.Sleep(100);

            if (clsGlobal.Modbus_comm.clsComm.InBufferCount > 0)
            {
                byte[] massage = (byte[])clsGlobal.Modbus_comm.clsComm.Input;
                int i = 5;

                if (massage.Length != 0) 
                {
                    clsGlobal.gen.RPM1_Num_Flywheel_Teeth = clsTools.Bytes_to_Word16(massage[i], massage[i + 1]);
                    i += 2;
                    clsGlobal.gen.RPM2_Num_Flywheel_Teeth = clsTools.Bytes_to_Word16(massage[i], massage[i + 1]);
                    i += 2;
                    clsGlobal.gen.RPM3_Num_Flywheel_Teeth = clsTools.Bytes_to_Word16(massage[i], massage[i + 1]);
                    i += 2;
                    clsGlobal.gen.UTIL_CT_Ratio = clsTools.Bytes_to_Word16(massage[i], massage[i + 1]);
                    i += 2;
                    clsGlobal.gen.GEN_CT_Ratio = clsTools.Bytes_to_Word16(massage[i], massage[i + 1]);
                    i += 2;
                    clsGlobal.gen.UTIL_Phase_to_Neutral = massage[i];
                    i++;
                    clsGlobal.gen.GEN_Phase_to_Neutral = massage[i];
                    i++;
                }
            }
        }
      

		/// <summary>
		/// Maps hundredths to a quarter turn per 100: angle = reading x pi/2 / 100, so 100 puts the
		/// tip at (31, 5) at the top, 0 points left along the white line and -100 points straight
		/// down.
		/// </summary>
		private void Set_PF_meter_display(PaintEventArgs e)
		{
			frmMPS_IC.m_display display_kw = new frmMPS_IC.m_display();

			int meter_length;
			double angle;

			display_kw.v_max = (int)m_kw.max_v;
			display_kw.v_mid = display_kw.v_max/2;
            display_kw.read_v = util_pf;

			meter_length = pal_v.Height/2;

			angle = (display_kw.read_v*Math.PI/2)/100;
			display_kw.m_X = meter_length - (int)((meter_length - 5)*Math.Cos(angle) );
			display_kw.m_Y = meter_length - (int)((meter_length - 5)*Math.Sin(angle) );

			//draw needle
			System.Drawing.Pen Pen1 = new System.Drawing.Pen(System.Drawing.Color.Red,3);
			e.Graphics.DrawLine(Pen1, pal_v.Height / 2, pal_v.Height / 2,
				display_kw.m_X,display_kw.m_Y);
			Pen1.Dispose();
		}

		private void btnPrint_Click(object sender, System.EventArgs e)
		{
		}

		/// <summary>
		/// Draws a 0 just left of the power factor dial, 10 pixels below its centre, in panel7's
		/// coordinates.
		/// </summary>
		private void panel7_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
		{
			System.Drawing.Font drawFont = new System.Drawing.Font("Arial", 10);
			System.Drawing.SolidBrush drawBrush = new System.Drawing.SolidBrush(System.Drawing.Color.Blue);

			drawBrush = new System.Drawing.SolidBrush(System.Drawing.Color.Black);
			e.Graphics.DrawString("0", drawFont, drawBrush, -3,pal_pf.Height/2+10);	
			drawBrush.Dispose();
		}		

		#region struct

		/// <summary>
		/// Dial scale record; this form sets center_x, center_y and max_v, and the needle code
		/// reads max_v.
		/// </summary>
		public struct m_struct 
		{
			public float center_x;
			public float center_y;
			public float min_x;
			public float min_y;
			public float max_x;
			public float max_y;
			public int max_v;
			public int mid_v;
			public float v_X;
			public float v_Y;
		};

		/// <summary>
		/// Working values for one needle: scale, reading and the computed tip.
		/// </summary>
		private struct m_display
		{
			public int read_v;
			public int m_X;
			public int m_Y;
			public int v_max;
			public int v_mid;
		}
		
		#endregion
	}
}
