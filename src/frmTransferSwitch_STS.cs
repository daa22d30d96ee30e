/*
 * Shows a live diagram of one transfer switch. Once a second the timer asks the device for a
 * status block, and the reply handler decodes the utility, generator, transfer and mode fields
 * from fixed byte positions into the form's fields. The three *_update methods turn those numbers
 * into one yellow highlight per state group, comm_lost_update shows or hides the two red warnings,
 * and Invalidate makes the Paint handler redraw the arrows and the switch blades from sw_status.
 * Each read subscribes OnRead_status to the shared OnComm event and raises res_count; the handler
 * unsubscribes and lowers it, and closing the form removes any subscriptions left. Choosing a
 * switch number in the combo writes that selector to the device while polling is paused.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing.Drawing2D;


namespace Calveria
{
	public partial class frmTransferSwitch_STS : System.Windows.Forms.Form
	{
        /// <summary>
        /// OnRead_status appends the combo text to this prefix and passes the result to
        /// get_soft_version to build the window title.
        /// </summary>
        private const string FORM_TITLE = "Transfer Switch ";

        /// <summary>
        /// Used as a 4-bit right shift that moves a byte's high nibble into the low nibble, e.g.
        /// 0x4C &gt;&gt; 4 = 4.
        /// </summary>
        private const ushort BYTE_HI_SHIFT_NUM = 4; //4-digit data contain 2 bytes. HI_NIBBLE = high byte. LO_NIBBLE = low byte 
		/// <summary>
		/// Bit in the error byte that sets bLost_comm; for example 0x4C &amp; 0x08 = 0x08, so 0x4C
		/// has it set.
		/// </summary>
		private const ushort EXT_SW_LOST_COMM = 0x08;
		/// <summary>
		/// Bit in the error byte that sets bTransfer_err; it is tested independently of the
		/// lost-communication bit, so both warnings can show at once.
		/// </summary>
		private const ushort EXT_SW_XFER_ERR = 0x04;

        /// <summary>
        /// Mask that keeps the top two bits of the status byte, which sw_draw reads as one of the
        /// open/closed patterns in SW_OPEN_CLOSE.
        /// </summary>
        private const byte EXT_XFER_CLOSE = 0xC0;

		/// <summary>
		/// Masked open/closed pattern, one of 0x00, 0x40, 0x80 or 0xC0; it starts at 0, so both
		/// blades are drawn open until a valid reply arrives.
		/// </summary>
		private byte sw_status = 0;

		/// <summary>
		/// Decoded state numbers; they start at 0, so a refresh before any valid reply highlights
		/// the first label of each group.
		/// </summary>
		private byte sw_util_state = 0;
		private byte sw_gen_state = 0;
		private byte sw_xfer_state = 0;

		/// <summary>
		/// Warning flags refreshed from the error byte on every valid reply and applied to the
		/// labels by comm_lost_update.
		/// </summary>
		private bool bLost_comm = false; 
		private bool bTransfer_err = false;

		/// <summary>
		/// Count of OnRead_status subscriptions still waiting for a reply; get_transfer_status
		/// raises it, OnRead_status and release_res lower it, and every tick passes it to
		/// checkingline.
		/// </summary>
		private int res_count = 0;

		/// <summary>
		/// Bit 6 set means the utility side is closed and bit 7 set means the generator side is
		/// closed, which matches the EXT_XFER_CLOSE mask.
		/// </summary>
		private enum SW_OPEN_CLOSE {GEN_O_UTIL_O = 0x00, GEN_O_UTIL_C = 0x40, GEN_C_UTIL_O = 0x80, GEN_C_UTIL_C = 0xc0};

		/// <summary>
		/// Two-bit field taken from bits 4-5 of the state byte, so every value it can take has a
		/// case in util_update.
		/// </summary>
		private enum SW_Util_State_t : byte{
			SW_UTIL_GOOD = 0,
			SW_UTIL_LOSS_DELAY, //1
			SW_UTIL_BAD, //2
			SW_UTIL_RETURN_DELAY, //3
		};

		/// <summary>
		/// Low nibble of the state byte; values 6 to 15 fall to the default case of gen_update and
		/// leave no generator label highlighted.
		/// </summary>
		private enum SW_Gen_State_t : byte{
			SW_GEN_OFF = 0,
			SW_GEN_STARTING, //1
			SW_GEN_WARMING, //2
			SW_GEN_LOAD_READY, //3
			SW_GEN_MIN_RUN, //4
			SW_GEN_COOLDOWN, //5
		};

		/// <summary>
		/// High nibble of the error byte; values 11 to 15 fall to the default case of xfer_update,
		/// which clears every transfer label.
		/// </summary>
		private enum SW_Xfer_State_t : byte{
			SW_XFER_UTILE_CONNECT = 0, //Utility Connected
			SW_XFER_SB4_TO_GEN, //Signal Before Transfer time delay
			SW_XFER_SYNCH_TO_GEN, //Synchronize to Generator
			SW_XFER_TDN_TO_GEN, //Time-Delay Neutral
			SW_XFER_GEN_CONNECT, //Generator Connected
			SW_XFER_SB4_TO_UTIL, //Signal Before Transfer time delay
			SW_XFER_SYNCH_TO_UTIL, //Synchronize to Utility
			SW_XFER_TDN_TO_UTIL, //Time-Delay Neutral
			SW_XFER_LOAD_SHED_TO_N, //Load shedding before utility transition
			SW_XFER_PARAL_1,  //Synchronize to Utility
			SW_XFER_PARAL_2,  //Time-Delay Neutral
		};

		/// <summary>
		/// Bits 6-7 of the state byte; the order here is the index order of cur_mode_str.
		/// </summary>
		private enum SW_Mode_t : byte{
			EXT_SW_MIMIC_TEST_NORMAL = 0,
			EXT_SW_MIMIC_TEST_FAST_OR_SLOW,
			EXT_SW_MIMIC_TEST_CALVERIA_START,
			EXT_SW_MIMIC_TEST_EXERCISE,
		};

		/// <summary>
		/// 0xff fails the range check in mode_text_update, so lbl_mode keeps its designer text
		/// until the first valid reply.
		/// </summary>
		private byte cur_mode = 0xff;
		/// <summary>
		/// Indexed by cur_mode, so entry n must describe SW_Mode_t value n; a 2-bit mode can reach
		/// all four indices.
		/// </summary>
		private string[] cur_mode_str = new string[]{
														 "Normal Mode",
                                                         "Test Mode",
                                                         "Calveria Start Mode",
                                                         "Exercise Mode"
													 }; //trying to keep up to the end of that enum


		/// <summary>
		/// Holds the 1-based number from min_num after init_form, and the combo number minus one
		/// after a selection change; the second form is the one set_remote_selector sends.
		/// </summary>
		private int sel_sw_num = 0;
		/// <summary>
		/// Receives the result of clsGlobal.get_ext_selected_array in init_form.
		/// </summary>
		private int connect_sw_num = 0;

        /// <summary>
        /// Passed by reference to clsGlobal.checkingline on each tick, so its value carries over
        /// from one tick to the next.
        /// </summary>
        private bool bCommFail = false;

        private System.Windows.Forms.Label lblUtilOK;
        private System.Windows.Forms.Button btnClose;
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Timer timer1;
        private System.Windows.Forms.Label lblUtilLoss;
        private System.Windows.Forms.Label lbl_start_gen;
        private System.Windows.Forms.Label lbl_min_run_time;
        private System.Windows.Forms.Label lbl_cooldown;
        private System.Windows.Forms.Label lbl_wait_load;
        private System.Windows.Forms.Label lbl_Sb4_t;
        private System.Windows.Forms.Label lbl_sync;
        private System.Windows.Forms.Label lbl_timedelay;
        private System.Windows.Forms.Label lbl_util_bad;
        private System.Windows.Forms.Label lbl_util_return;
        private System.Windows.Forms.Label lbl_Sb4_delay;
        private System.Windows.Forms.Label lbl_t_delay;
        private System.Windows.Forms.Label lbl_sync_util;
        private System.Windows.Forms.Label lbl_util;
        private System.Windows.Forms.Label lbl_load;
        private System.Windows.Forms.Label lbl_gen;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Label lbl_gen_warm;
        private System.Windows.Forms.Label lbl_gen_off;
        private System.Windows.Forms.Label lbl_util_connect;
        private System.Windows.Forms.Label lbl_gen_connect;
        private System.Windows.Forms.Label lbl_lost_communication;
        private System.Windows.Forms.Label lbl_transfer;
        private System.Windows.Forms.Label lbl_xfer_err;
        private System.Windows.Forms.ComboBox comb_number;
        private System.Windows.Forms.Label label15;
        private System.Windows.Forms.Label lbl_mode;
        private System.Windows.Forms.Label lbl_pal_util;
        private System.Windows.Forms.Label lbl_pal_2;
        private System.Windows.Forms.Label lbl_Loadshed;

        /// <summary>
        /// InitializeComponent also enables timer1 with a 1000 ms interval, and that timer drives
        /// all polling.
        /// </summary>
        public frmTransferSwitch_STS()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();	
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Only an explicit Dispose releases the component container, which owns timer1; the
			// finalizer path skips it.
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
            this.lblUtilOK = new System.Windows.Forms.Label();
            this.lbl_wait_load = new System.Windows.Forms.Label();
            this.lblUtilLoss = new System.Windows.Forms.Label();
            this.lbl_start_gen = new System.Windows.Forms.Label();
            this.lbl_timedelay = new System.Windows.Forms.Label();
            this.lbl_util_bad = new System.Windows.Forms.Label();
            this.lbl_util_return = new System.Windows.Forms.Label();
            this.lbl_Sb4_t = new System.Windows.Forms.Label();
            this.lbl_sync = new System.Windows.Forms.Label();
            this.lbl_min_run_time = new System.Windows.Forms.Label();
            this.lbl_cooldown = new System.Windows.Forms.Label();
            this.btnClose = new System.Windows.Forms.Button();
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            this.lbl_Sb4_delay = new System.Windows.Forms.Label();
            this.lbl_t_delay = new System.Windows.Forms.Label();
            this.lbl_sync_util = new System.Windows.Forms.Label();
            this.lbl_lost_communication = new System.Windows.Forms.Label();
            this.lbl_util = new System.Windows.Forms.Label();
            this.lbl_load = new System.Windows.Forms.Label();
            this.lbl_gen = new System.Windows.Forms.Label();
            this.lbl_gen_warm = new System.Windows.Forms.Label();
            this.lbl_gen_off = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.lbl_util_connect = new System.Windows.Forms.Label();
            this.lbl_gen_connect = new System.Windows.Forms.Label();
            this.lbl_transfer = new System.Windows.Forms.Label();
            this.lbl_xfer_err = new System.Windows.Forms.Label();
            this.comb_number = new System.Windows.Forms.ComboBox();
            this.label15 = new System.Windows.Forms.Label();
            this.lbl_mode = new System.Windows.Forms.Label();
            this.lbl_pal_util = new System.Windows.Forms.Label();
            this.lbl_pal_2 = new System.Windows.Forms.Label();
            this.lbl_Loadshed = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // lblUtilOK
            // 
            this.lblUtilOK.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.lblUtilOK.Location = new System.Drawing.Point(37, 20);
            this.lblUtilOK.Name = "lblUtilOK";
            this.lblUtilOK.Size = new System.Drawing.Size(100, 61);
            this.lblUtilOK.TabIndex = 0;
            this.lblUtilOK.Text = "Utility OK";
            this.lblUtilOK.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // lbl_wait_load
            // 
            this.lbl_wait_load.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.lbl_wait_load.Location = new System.Drawing.Point(750, 142);
            this.lbl_wait_load.Name = "lbl_wait_load";
            this.lbl_wait_load.Size = new System.Drawing.Size(100, 61);
            this.lbl_wait_load.TabIndex = 1;
            this.lbl_wait_load.Text = "Generator Is Ready For Load";
            this.lbl_wait_load.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // lblUtilLoss
            // 
            this.lblUtilLoss.BackColor = System.Drawing.SystemColors.Control;
            this.lblUtilLoss.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.lblUtilLoss.Location = new System.Drawing.Point(219, 20);
            this.lblUtilLoss.Name = "lblUtilLoss";
            this.lblUtilLoss.Size = new System.Drawing.Size(101, 61);
            this.lblUtilLoss.TabIndex = 2;
            this.lblUtilLoss.Text = "In Utility loss delay";
            this.lblUtilLoss.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // lbl_start_gen
            // 
            this.lbl_start_gen.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.lbl_start_gen.Location = new System.Drawing.Point(622, 20);
            this.lbl_start_gen.Name = "lbl_start_gen";
            this.lbl_start_gen.Size = new System.Drawing.Size(100, 61);
            this.lbl_start_gen.TabIndex = 3;
            this.lbl_start_gen.Text = "Starting Generators";
            this.lbl_start_gen.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // lbl_timedelay
            // 
            this.lbl_timedelay.BackColor = System.Drawing.SystemColors.Control;
            this.lbl_timedelay.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.lbl_timedelay.Location = new System.Drawing.Point(728, 448);
            this.lbl_timedelay.Name = "lbl_timedelay";
            this.lbl_timedelay.Size = new System.Drawing.Size(120, 71);
            this.lbl_timedelay.TabIndex = 4;
            this.lbl_timedelay.Text = "In Time-Delay Neutral";
            this.lbl_timedelay.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // lbl_util_bad
            // 
            this.lbl_util_bad.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.lbl_util_bad.Location = new System.Drawing.Point(219, 142);
            this.lbl_util_bad.Name = "lbl_util_bad";
            this.lbl_util_bad.Size = new System.Drawing.Size(101, 61);
            this.lbl_util_bad.TabIndex = 5;
            this.lbl_util_bad.Text = "Utility Lost";
            this.lbl_util_bad.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // lbl_util_return
            // 
            this.lbl_util_return.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.lbl_util_return.Location = new System.Drawing.Point(37, 142);
            this.lbl_util_return.Name = "lbl_util_return";
            this.lbl_util_return.Size = new System.Drawing.Size(100, 61);
            this.lbl_util_return.TabIndex = 6;
            this.lbl_util_return.Text = "In Utility return delay";
            this.lbl_util_return.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // lbl_Sb4_t
            // 
            this.lbl_Sb4_t.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.lbl_Sb4_t.Location = new System.Drawing.Point(616, 360);
            this.lbl_Sb4_t.Name = "lbl_Sb4_t";
            this.lbl_Sb4_t.Size = new System.Drawing.Size(88, 88);
            this.lbl_Sb4_t.TabIndex = 7;
            this.lbl_Sb4_t.Text = "In Signal Before Transfer delay";
            this.lbl_Sb4_t.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // lbl_sync
            // 
            this.lbl_sync.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.lbl_sync.Location = new System.Drawing.Point(728, 360);
            this.lbl_sync.Name = "lbl_sync";
            this.lbl_sync.Size = new System.Drawing.Size(120, 80);
            this.lbl_sync.TabIndex = 8;
            this.lbl_sync.Text = "Synchronizing to Utility";
            this.lbl_sync.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // lbl_min_run_time
            // 
            this.lbl_min_run_time.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.lbl_min_run_time.Location = new System.Drawing.Point(622, 142);
            this.lbl_min_run_time.Name = "lbl_min_run_time";
            this.lbl_min_run_time.Size = new System.Drawing.Size(100, 61);
            this.lbl_min_run_time.TabIndex = 9;
            this.lbl_min_run_time.Text = "Waiting Minimum Run Time";
            this.lbl_min_run_time.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // lbl_cooldown
            // 
            this.lbl_cooldown.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.lbl_cooldown.Location = new System.Drawing.Point(494, 142);
            this.lbl_cooldown.Name = "lbl_cooldown";
            this.lbl_cooldown.Size = new System.Drawing.Size(100, 61);
            this.lbl_cooldown.TabIndex = 10;
            this.lbl_cooldown.Text = "Generator in cooldown";
            this.lbl_cooldown.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // btnClose
            // 
            this.btnClose.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnClose.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnClose.Location = new System.Drawing.Point(856, 567);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new System.Drawing.Size(91, 40);
            this.btnClose.TabIndex = 14;
            this.btnClose.Text = "&Close";
            this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
            // 
            // timer1
            // 
            this.timer1.Enabled = true;
            this.timer1.Interval = 1000;
            this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
            // 
            // lbl_Sb4_delay
            // 
            this.lbl_Sb4_delay.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.lbl_Sb4_delay.Location = new System.Drawing.Point(128, 408);
            this.lbl_Sb4_delay.Name = "lbl_Sb4_delay";
            this.lbl_Sb4_delay.Size = new System.Drawing.Size(96, 88);
            this.lbl_Sb4_delay.TabIndex = 16;
            this.lbl_Sb4_delay.Text = "In Signal Before Transfer delay";
            this.lbl_Sb4_delay.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // lbl_t_delay
            // 
            this.lbl_t_delay.BackColor = System.Drawing.SystemColors.Control;
            this.lbl_t_delay.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.lbl_t_delay.Location = new System.Drawing.Point(240, 448);
            this.lbl_t_delay.Name = "lbl_t_delay";
            this.lbl_t_delay.Size = new System.Drawing.Size(120, 71);
            this.lbl_t_delay.TabIndex = 17;
            this.lbl_t_delay.Text = "In Time-Delay Neutral";
            this.lbl_t_delay.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // lbl_sync_util
            // 
            this.lbl_sync_util.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.lbl_sync_util.Location = new System.Drawing.Point(240, 368);
            this.lbl_sync_util.Name = "lbl_sync_util";
            this.lbl_sync_util.Size = new System.Drawing.Size(120, 71);
            this.lbl_sync_util.TabIndex = 18;
            this.lbl_sync_util.Text = "Synchronizing to Utility";
            this.lbl_sync_util.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // lbl_lost_communication
            // 
            this.lbl_lost_communication.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(128)))), ((int)(((byte)(128)))));
            this.lbl_lost_communication.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.lbl_lost_communication.Location = new System.Drawing.Point(27, 223);
            this.lbl_lost_communication.Name = "lbl_lost_communication";
            this.lbl_lost_communication.Size = new System.Drawing.Size(128, 81);
            this.lbl_lost_communication.TabIndex = 19;
            this.lbl_lost_communication.Text = "Lost Communication With Switch";
            this.lbl_lost_communication.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.lbl_lost_communication.Visible = false;
            // 
            // lbl_util
            // 
            this.lbl_util.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(192)))), ((int)(((byte)(128)))));
            this.lbl_util.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.lbl_util.Location = new System.Drawing.Point(238, 243);
            this.lbl_util.Name = "lbl_util";
            this.lbl_util.Size = new System.Drawing.Size(82, 31);
            this.lbl_util.TabIndex = 20;
            this.lbl_util.Text = "Utility";
            this.lbl_util.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // lbl_load
            // 
            this.lbl_load.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(192)))), ((int)(((byte)(128)))));
            this.lbl_load.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.lbl_load.Location = new System.Drawing.Point(430, 312);
            this.lbl_load.Name = "lbl_load";
            this.lbl_load.Size = new System.Drawing.Size(82, 31);
            this.lbl_load.TabIndex = 21;
            this.lbl_load.Text = "Load";
            this.lbl_load.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // lbl_gen
            // 
            this.lbl_gen.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(192)))), ((int)(((byte)(128)))));
            this.lbl_gen.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.lbl_gen.Location = new System.Drawing.Point(603, 243);
            this.lbl_gen.Name = "lbl_gen";
            this.lbl_gen.Size = new System.Drawing.Size(92, 31);
            this.lbl_gen.TabIndex = 22;
            this.lbl_gen.Text = "Generator";
            this.lbl_gen.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // lbl_gen_warm
            // 
            this.lbl_gen_warm.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.lbl_gen_warm.Location = new System.Drawing.Point(750, 20);
            this.lbl_gen_warm.Name = "lbl_gen_warm";
            this.lbl_gen_warm.Size = new System.Drawing.Size(100, 61);
            this.lbl_gen_warm.TabIndex = 23;
            this.lbl_gen_warm.Text = "Generator Warming Up";
            this.lbl_gen_warm.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // lbl_gen_off
            // 
            this.lbl_gen_off.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.lbl_gen_off.Location = new System.Drawing.Point(494, 20);
            this.lbl_gen_off.Name = "lbl_gen_off";
            this.lbl_gen_off.Size = new System.Drawing.Size(100, 61);
            this.lbl_gen_off.TabIndex = 24;
            this.lbl_gen_off.Text = "Generator Off";
            this.lbl_gen_off.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // label4
            // 
            this.label4.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label4.Location = new System.Drawing.Point(137, 101);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(82, 31);
            this.label4.TabIndex = 25;
            this.label4.Text = "Utility";
            // 
            // label5
            // 
            this.label5.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label5.Location = new System.Drawing.Point(622, 101);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(137, 31);
            this.label5.TabIndex = 26;
            this.label5.Text = "Generator";
            // 
            // lbl_util_connect
            // 
            this.lbl_util_connect.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.lbl_util_connect.Location = new System.Drawing.Point(16, 408);
            this.lbl_util_connect.Name = "lbl_util_connect";
            this.lbl_util_connect.Size = new System.Drawing.Size(96, 88);
            this.lbl_util_connect.TabIndex = 27;
            this.lbl_util_connect.Text = "Utility Connected";
            this.lbl_util_connect.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // lbl_gen_connect
            // 
            this.lbl_gen_connect.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.lbl_gen_connect.Location = new System.Drawing.Point(504, 368);
            this.lbl_gen_connect.Name = "lbl_gen_connect";
            this.lbl_gen_connect.Size = new System.Drawing.Size(96, 72);
            this.lbl_gen_connect.TabIndex = 28;
            this.lbl_gen_connect.Text = "Generator Connected";
            this.lbl_gen_connect.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // lbl_transfer
            // 
            this.lbl_transfer.AutoSize = true;
            this.lbl_transfer.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lbl_transfer.Location = new System.Drawing.Point(352, 528);
            this.lbl_transfer.Name = "lbl_transfer";
            this.lbl_transfer.Size = new System.Drawing.Size(156, 26);
            this.lbl_transfer.TabIndex = 29;
            this.lbl_transfer.Text = "Transfer Switch";
            // 
            // lbl_xfer_err
            // 
            this.lbl_xfer_err.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(128)))), ((int)(((byte)(128)))));
            this.lbl_xfer_err.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.lbl_xfer_err.Location = new System.Drawing.Point(27, 324);
            this.lbl_xfer_err.Name = "lbl_xfer_err";
            this.lbl_xfer_err.Size = new System.Drawing.Size(128, 61);
            this.lbl_xfer_err.TabIndex = 30;
            this.lbl_xfer_err.Text = "Transfer Switch Error";
            this.lbl_xfer_err.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.lbl_xfer_err.Visible = false;
            // 
            // comb_number
            // 
            this.comb_number.BackColor = System.Drawing.SystemColors.Control;
            this.comb_number.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comb_number.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.comb_number.Location = new System.Drawing.Point(174, 588);
            this.comb_number.Name = "comb_number";
            this.comb_number.Size = new System.Drawing.Size(82, 25);
            this.comb_number.TabIndex = 55;
            this.comb_number.SelectedIndexChanged += new System.EventHandler(this.comb_number_SelectedIndexChanged);
            // 
            // label15
            // 
            this.label15.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label15.Location = new System.Drawing.Point(16, 588);
            this.label15.Name = "label15";
            this.label15.Size = new System.Drawing.Size(152, 20);
            this.label15.TabIndex = 54;
            this.label15.Text = "Switch Number";
            // 
            // lbl_mode
            // 
            this.lbl_mode.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(192)))), ((int)(((byte)(192)))), ((int)(((byte)(255)))));
            this.lbl_mode.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.lbl_mode.Location = new System.Drawing.Point(338, 71);
            this.lbl_mode.Name = "lbl_mode";
            this.lbl_mode.Size = new System.Drawing.Size(128, 61);
            this.lbl_mode.TabIndex = 56;
            this.lbl_mode.Text = "Current Mode";
            this.lbl_mode.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // lbl_pal_util
            // 
            this.lbl_pal_util.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.lbl_pal_util.Location = new System.Drawing.Point(384, 368);
            this.lbl_pal_util.Name = "lbl_pal_util";
            this.lbl_pal_util.Size = new System.Drawing.Size(91, 72);
            this.lbl_pal_util.TabIndex = 57;
            this.lbl_pal_util.Text = "Generator in parallel with utility";
            this.lbl_pal_util.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // lbl_pal_2
            // 
            this.lbl_pal_2.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.lbl_pal_2.Location = new System.Drawing.Point(872, 360);
            this.lbl_pal_2.Name = "lbl_pal_2";
            this.lbl_pal_2.Size = new System.Drawing.Size(91, 80);
            this.lbl_pal_2.TabIndex = 58;
            this.lbl_pal_2.Text = "Generator in parallel with utility";
            this.lbl_pal_2.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // lbl_Loadshed
            // 
            this.lbl_Loadshed.BackColor = System.Drawing.SystemColors.Control;
            this.lbl_Loadshed.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.lbl_Loadshed.Location = new System.Drawing.Point(492, 464);
            this.lbl_Loadshed.Name = "lbl_Loadshed";
            this.lbl_Loadshed.Size = new System.Drawing.Size(120, 56);
            this.lbl_Loadshed.TabIndex = 59;
            this.lbl_Loadshed.Text = "Load shed to Neutral/Utility";
            this.lbl_Loadshed.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // frmTransferSwitch_STS
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(8, 19);
            this.BackColor = System.Drawing.SystemColors.Control;
            this.ClientSize = new System.Drawing.Size(976, 624);
            this.Controls.Add(this.lbl_Loadshed);
            this.Controls.Add(this.lbl_pal_2);
            this.Controls.Add(this.lbl_pal_util);
            this.Controls.Add(this.lbl_mode);
            this.Controls.Add(this.comb_number);
            this.Controls.Add(this.label15);
            this.Controls.Add(this.lbl_xfer_err);
            this.Controls.Add(this.lbl_transfer);
            this.Controls.Add(this.lbl_gen_connect);
            this.Controls.Add(this.lbl_util_connect);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.lbl_gen_off);
            this.Controls.Add(this.lbl_gen_warm);
            this.Controls.Add(this.lbl_gen);
            this.Controls.Add(this.lbl_load);
            this.Controls.Add(this.lbl_util);
            this.Controls.Add(this.lbl_lost_communication);
            this.Controls.Add(this.lbl_sync_util);
            this.Controls.Add(this.lbl_t_delay);
            this.Controls.Add(this.lbl_Sb4_delay);
            this.Controls.Add(this.btnClose);
            this.Controls.Add(this.lbl_cooldown);
            this.Controls.Add(this.lbl_min_run_time);
            this.Controls.Add(this.lbl_sync);
            this.Controls.Add(this.lbl_Sb4_t);
            this.Controls.Add(this.lbl_util_return);
            this.Controls.Add(this.lbl_util_bad);
            this.Controls.Add(this.lbl_timedelay);
            this.Controls.Add(this.lbl_start_gen);
            this.Controls.Add(this.lblUtilLoss);
            this.Controls.Add(this.lbl_wait_load);
            this.Controls.Add(this.lblUtilOK);
            this.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Name = "frmTransferSwitch_STS";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Transfer Switch";
            this.Closing += new System.ComponentModel.CancelEventHandler(this.frmTransferSwitch_Closing);
            this.Load += new System.EventHandler(this.frmTransferSwitch_Load);
            this.Paint += new System.Windows.Forms.PaintEventHandler(this.frmTransferSwitch_Paint);
            this.ResumeLayout(false);
        }
        #endregion

		/// <summary>
		/// Returns the lowest 1-based switch number whose ext_selected flag is set. The loop runs
		/// downward and each hit overwrites val, so the last hit is the smallest. With flags
		/// {false, true, true} it sets 3, then 2, and returns 2; with no flag set it returns 1.
		/// </summary>
		private int min_num()
		{
			int val = 1;

			for(int i = clsGlobal.Real_Max_SW_Num; i > 0; i--)
			{
				if(clsGlobal.ext_selected[i-1])
				{
					val = i;
				}
			}

			return val;
		}

		/// <summary>
		/// Builds the switch list from the Load handler, so the combo has its text before polling
		/// uses it in the window title.
		/// </summary>
		private void init_form()
		{
			// A configuration form is created only to call get_setting and is disposed at once;
			// nothing from it is kept here.
			frmTransferSwitch_CFG frmCFG = new frmTransferSwitch_CFG();

			frmCFG.get_setting();
			frmCFG.Dispose();


			connect_sw_num = clsGlobal.get_ext_selected_array();
			sel_sw_num = min_num();

			// Lists only the selected switches, shown 1-based, so index 0 of ext_selected appears
			// as "1".
			for(int i = 0; i < clsGlobal.Real_Max_SW_Num; i++)
			{
				if(clsGlobal.ext_selected[i])
				{
					comb_number.Items.Add((i + 1).ToString());
				}
			}

			// In a DropDownList combo, setting Text to a listed entry selects it, which raises
			// SelectedIndexChanged and sends the selector to the device.
			comb_number.Text = sel_sw_num.ToString();
		}

		private void frmTransferSwitch_Load(object sender, System.EventArgs e)
		{
			init_form();
		}

		/// <summary>
		/// Writes the selector as one 16-bit register at 0x40 past the External_Switch_Access
		/// address, then blocks the calling thread for 100 ms before reading the comm input.
		/// </summary>
		private void set_remote_selector(int val)
		{
			byte[] DataArray = new byte[2];
			uint lAddr;

			// DataArray[0] is the high byte and DataArray[1] the low byte, so the cast keeps only
			// the low byte of any val above 255.
			DataArray[0] = 0;
			DataArray[1] = (byte)(val);

			lAddr = clsModbus.curraddr("External_Switch_Access");
			lAddr += 0x40;

			clsGlobal.Modbus_comm.verReadWrite(clsGlobal.curSID, lAddr, 2, 2, DataArray);

			System.Threading.Thread.Sleep(100);

			byte[] myarray = (byte[])clsGlobal.Modbus_comm.clsComm.Input;
		}

		/// <summary>
		/// Starts one status read and attaches OnRead_status to the shared OnComm event. Each call
		/// must be matched by one run of OnRead_status or by release_res, and res_count keeps track
		/// of this.
		/// </summary>
		private void get_transfer_status()
		{
			uint lAddr = clsModbus.curraddr("External_Switch_Access");

			// Reads from the External_Switch_Access base address; OnRead_status decodes the reply
			// at fixed byte positions.
			clsGlobal.Modbus_comm.verReadWrite(clsGlobal.curSID, lAddr, 0x40, 1, new byte[0]);
			clsGlobal.Modbus_comm.clsComm.OnComm += new System.EventHandler(this.OnRead_status);
			res_count++;
		}

		/// <summary>
		/// Reply handler. It detaches itself first so each request is handled once, decodes the
		/// frame only when it is long enough, and then refreshes every display even when no data
		/// arrived, using the last decoded values.
		/// </summary>
		private void OnRead_status(Object sender, System.EventArgs e)
		{
			// Fixed positions in the reply: status byte at index 6 (3+2+1), state byte at 7
			// (3+4+0), error byte at 8 (3+4+1), and the two bytes passed to get_soft_version at 65
			// (3+62+0) and 66 (3+62+1).
			short NBR_BYTE_INDEX = 3;
			short NBR_SLAVE_ID = 2;
			short NBR_REGISTERS = 4;
			byte ext_sw_state, ext_sw_err;
			
			//Frame startup: 
			//byte[0] = 0: Plant Setting Access
			//byte[2] = 0x41: Slave ID
			//byte[3] = number of bytes received
			short OFFSET = 62;

			// Removing a new delegate for the same method and target detaches one earlier
			// subscription, which keeps the number of attached handlers equal to res_count.
			clsGlobal.Modbus_comm.clsComm.OnComm -= new System.EventHandler(this.OnRead_status);
			res_count--;

			if (clsGlobal.Modbus_comm.clsComm.InBufferCount>0)
			{
				byte[] myarray = (byte[])clsGlobal.Modbus_comm.clsComm.Input;

				// The reply needs at least 67 bytes so that index 66, the highest one read,
				// exists; a shorter reply leaves every field unchanged.
				if (myarray.Length > NBR_BYTE_INDEX + OFFSET + 1)
				{
					sw_status = (byte)(myarray[NBR_BYTE_INDEX + NBR_SLAVE_ID + 1] & EXT_XFER_CLOSE);
					ext_sw_state = myarray[NBR_BYTE_INDEX + NBR_REGISTERS + 0];
					ext_sw_err = myarray[NBR_BYTE_INDEX + NBR_REGISTERS + 1];

					// Example: state byte 0x93 gives utility (0x93 & 0x30) >> 4 = 1 (loss delay),
					// generator 0x93 & 0x0F = 3 (load ready), and further down mode (0x93 & 0xC0)
					// >> 6 = 2 (Calveria Start Mode).
					sw_util_state = (byte) ((ext_sw_state & 0x30) >> BYTE_HI_SHIFT_NUM);
					sw_gen_state = (byte) (ext_sw_state & 0x0F);
					// Transfer state is the high nibble of the error byte, and its low nibble
					// carries the two warning bits tested below. Error byte 0x4C gives state 4
					// (generator connected) with both warnings set.
					sw_xfer_state = (byte) (ext_sw_err >> BYTE_HI_SHIFT_NUM);

					cur_mode = (byte)((ext_sw_state & 0xC0) >> 6);
					mode_text_update();						

					// The window title is rebuilt on every valid reply from the prefix, the combo
					// text and the two bytes at 65 and 66.
					this.Text = clsTools.get_soft_version(myarray[NBR_BYTE_INDEX + OFFSET + 0], myarray[NBR_BYTE_INDEX + OFFSET + 1], FORM_TITLE + comb_number.Text);

					if((ext_sw_err & EXT_SW_LOST_COMM) != 0)
					{
						bLost_comm = true;
					}
					else
					{
						bLost_comm = false;
					}

					if((ext_sw_err & EXT_SW_XFER_ERR) != 0)
					{
						bTransfer_err = true;
					}
					else
					{
						bTransfer_err = false;
					}
				}
			}

			// Runs on every reply, valid or not, so the labels always show the latest stored
			// state.
			util_update();
			xfer_update();
			gen_update();

			comm_lost_update();

			// Schedules a repaint, so Paint redraws the switch blades from the new sw_status.
			Invalidate();
		}

		private void mode_text_update()
		{
			// Reads cur_mode_str only for values 0-3; the initial 0xff is skipped.
			if((cur_mode >= 0) && (cur_mode < cur_mode_str.Length))
			{
				lbl_mode.Text = cur_mode_str[cur_mode];
			}
		}

		/// <summary>
		/// Shows each red warning label exactly while its flag is set.
		/// </summary>
		private void comm_lost_update()
		{
			if(bLost_comm)
			{
				lbl_lost_communication.Visible = true;
			}
			else
			{
				lbl_lost_communication.Visible = false;
			}

			if(bTransfer_err)
			{
				lbl_xfer_err.Visible = true;
			}
			else
			{
				lbl_xfer_err.Visible = false;
			}
		}
		

		/// <summary>
		/// Paints the label for the current transfer state yellow and sets every other transfer
		/// label back to the system colour; an unknown state clears them all.
		/// </summary>
		private void xfer_update()
		{
			// Reset here first because most cases below never touch lbl_Loadshed, which would
			// otherwise stay yellow after the load-shed state ends.
			lbl_Loadshed.BackColor = System.Drawing.SystemColors.Control;

			switch(sw_xfer_state)
			{
				case (byte) SW_Xfer_State_t.SW_XFER_UTILE_CONNECT:
				{
					lbl_util_connect.BackColor = System.Drawing.Color.Yellow;

					lbl_Sb4_delay.BackColor = System.Drawing.SystemColors.Control;
					lbl_t_delay.BackColor = System.Drawing.SystemColors.Control;
					lbl_sync_util.BackColor = System.Drawing.SystemColors.Control;

					lbl_gen_connect.BackColor = System.Drawing.SystemColors.Control;
					lbl_Sb4_t.BackColor = System.Drawing.SystemColors.Control;
					lbl_sync.BackColor = System.Drawing.SystemColors.Control;
					lbl_timedelay.BackColor = System.Drawing.SystemColors.Control;
					lbl_pal_2.BackColor = System.Drawing.SystemColors.Control;
					lbl_pal_util.BackColor = System.Drawing.SystemColors.Control;
					break;
				}

				case (byte) SW_Xfer_State_t.SW_XFER_SB4_TO_GEN:
				{
					lbl_Sb4_delay.BackColor = System.Drawing.Color.Yellow;

					lbl_util_connect.BackColor = System.Drawing.SystemColors.Control;
					lbl_t_delay.BackColor = System.Drawing.SystemColors.Control;
					lbl_sync_util.BackColor = System.Drawing.SystemColors.Control;

					lbl_gen_connect.BackColor = System.Drawing.SystemColors.Control;
					lbl_Sb4_t.BackColor = System.Drawing.SystemColors.Control;
					lbl_sync.BackColor = System.Drawing.SystemColors.Control;
					lbl_timedelay.BackColor = System.Drawing.SystemColors.Control;
					lbl_pal_2.BackColor = System.Drawing.SystemColors.Control;
					lbl_pal_util.BackColor = System.Drawing.SystemColors.Control;
					break;
				}

				// State 2 lights lbl_sync_util, the synchronizing box on the left-hand row.
				case (byte) SW_Xfer_State_t.SW_XFER_SYNCH_TO_GEN:
				{
					lbl_sync_util.BackColor = System.Drawing.Color.Yellow;

					lbl_util_connect.BackColor = System.Drawing.SystemColors.Control;
					lbl_Sb4_delay.BackColor = System.Drawing.SystemColors.Control;
					lbl_t_delay.BackColor = System.Drawing.SystemColors.Control;

					lbl_gen_connect.BackColor = System.Drawing.SystemColors.Control;
					lbl_Sb4_t.BackColor = System.Drawing.SystemColors.Control;
					lbl_sync.BackColor = System.Drawing.SystemColors.Control;
					lbl_timedelay.BackColor = System.Drawing.SystemColors.Control;
					lbl_pal_2.BackColor = System.Drawing.SystemColors.Control;
					lbl_pal_util.BackColor = System.Drawing.SystemColors.Control;
					break;
				}

				case (byte) SW_Xfer_State_t.SW_XFER_TDN_TO_GEN:
				{
					lbl_t_delay.BackColor = System.Drawing.Color.Yellow;

					lbl_util_connect.BackColor = System.Drawing.SystemColors.Control;
					lbl_Sb4_delay.BackColor = System.Drawing.SystemColors.Control;
					lbl_sync_util.BackColor = System.Drawing.SystemColors.Control;

					lbl_gen_connect.BackColor = System.Drawing.SystemColors.Control;
					lbl_Sb4_t.BackColor = System.Drawing.SystemColors.Control;
					lbl_sync.BackColor = System.Drawing.SystemColors.Control;
					lbl_timedelay.BackColor = System.Drawing.SystemColors.Control;
					lbl_pal_2.BackColor = System.Drawing.SystemColors.Control;
					lbl_pal_util.BackColor = System.Drawing.SystemColors.Control;
					break;
				}

				case (byte) SW_Xfer_State_t.SW_XFER_GEN_CONNECT:
				{
					lbl_gen_connect.BackColor = System.Drawing.Color.Yellow;

					lbl_util_connect.BackColor = System.Drawing.SystemColors.Control;
					lbl_Sb4_delay.BackColor = System.Drawing.SystemColors.Control;
					lbl_t_delay.BackColor = System.Drawing.SystemColors.Control;
					lbl_sync_util.BackColor = System.Drawing.SystemColors.Control;

					lbl_Sb4_t.BackColor = System.Drawing.SystemColors.Control;
					lbl_sync.BackColor = System.Drawing.SystemColors.Control;
					lbl_timedelay.BackColor = System.Drawing.SystemColors.Control;
					lbl_pal_2.BackColor = System.Drawing.SystemColors.Control;
					lbl_pal_util.BackColor = System.Drawing.SystemColors.Control;
					break;
				}

				// States 5 to 7 light the boxes on the right-hand row, in order lbl_Sb4_t,
				// lbl_sync and lbl_timedelay.
				case (byte) SW_Xfer_State_t.SW_XFER_SB4_TO_UTIL:
				{
					lbl_Sb4_t.BackColor = System.Drawing.Color.Yellow;

					lbl_util_connect.BackColor = System.Drawing.SystemColors.Control;
					lbl_Sb4_delay.BackColor = System.Drawing.SystemColors.Control;
					lbl_t_delay.BackColor = System.Drawing.SystemColors.Control;
					lbl_sync_util.BackColor = System.Drawing.SystemColors.Control;

					lbl_gen_connect.BackColor = System.Drawing.SystemColors.Control;
					lbl_sync.BackColor = System.Drawing.SystemColors.Control;
					lbl_timedelay.BackColor = System.Drawing.SystemColors.Control;
					lbl_pal_2.BackColor = System.Drawing.SystemColors.Control;
					lbl_pal_util.BackColor = System.Drawing.SystemColors.Control;
					break;
				}

				case (byte) SW_Xfer_State_t.SW_XFER_SYNCH_TO_UTIL:
				{
					lbl_sync.BackColor = System.Drawing.Color.Yellow;

					lbl_util_connect.BackColor = System.Drawing.SystemColors.Control;
					lbl_Sb4_delay.BackColor = System.Drawing.SystemColors.Control;
					lbl_t_delay.BackColor = System.Drawing.SystemColors.Control;
					lbl_sync_util.BackColor = System.Drawing.SystemColors.Control;

					lbl_gen_connect.BackColor = System.Drawing.SystemColors.Control;
					lbl_Sb4_t.BackColor = System.Drawing.SystemColors.Control;
					lbl_timedelay.BackColor = System.Drawing.SystemColors.Control;
					lbl_pal_2.BackColor = System.Drawing.SystemColors.Control;
					lbl_pal_util.BackColor = System.Drawing.SystemColors.Control;
					break;
				}

				case (byte) SW_Xfer_State_t.SW_XFER_TDN_TO_UTIL:
				{
					lbl_timedelay.BackColor = System.Drawing.Color.Yellow;

					lbl_util_connect.BackColor = System.Drawing.SystemColors.Control;
					lbl_Sb4_delay.BackColor = System.Drawing.SystemColors.Control;
					lbl_t_delay.BackColor = System.Drawing.SystemColors.Control;
					lbl_sync_util.BackColor = System.Drawing.SystemColors.Control;

					lbl_gen_connect.BackColor = System.Drawing.SystemColors.Control;
					lbl_Sb4_t.BackColor = System.Drawing.SystemColors.Control;
					lbl_sync.BackColor = System.Drawing.SystemColors.Control;
					lbl_pal_2.BackColor = System.Drawing.SystemColors.Control;
					lbl_pal_util.BackColor = System.Drawing.SystemColors.Control;
					break;
				}

				// State 8 is the only case that turns lbl_Loadshed yellow.
				case (byte) SW_Xfer_State_t.SW_XFER_LOAD_SHED_TO_N:
				{
					//load shed
					lbl_Loadshed.BackColor = Color.Yellow;

					lbl_util_connect.BackColor = System.Drawing.SystemColors.Control;
					lbl_Sb4_delay.BackColor = System.Drawing.SystemColors.Control;
					lbl_t_delay.BackColor = System.Drawing.SystemColors.Control;
					lbl_sync_util.BackColor = System.Drawing.SystemColors.Control;
					
					lbl_gen_connect.BackColor = System.Drawing.SystemColors.Control;
					lbl_Sb4_t.BackColor = System.Drawing.SystemColors.Control;
					lbl_sync.BackColor = System.Drawing.SystemColors.Control;
					lbl_timedelay.BackColor = System.Drawing.SystemColors.Control;
					lbl_pal_2.BackColor = System.Drawing.SystemColors.Control;
					lbl_pal_util.BackColor = System.Drawing.SystemColors.Control;

					break;
				}

				// States 9 and 10 light the two parallel boxes, lbl_pal_util and lbl_pal_2 in that
				// order.
				case (byte) SW_Xfer_State_t.SW_XFER_PARAL_1:
				{
					lbl_pal_util.BackColor = Color.Yellow;

					lbl_util_connect.BackColor = System.Drawing.SystemColors.Control;
					lbl_Sb4_delay.BackColor = System.Drawing.SystemColors.Control;
					lbl_t_delay.BackColor = System.Drawing.SystemColors.Control;
					lbl_sync_util.BackColor = System.Drawing.SystemColors.Control;
					
					lbl_gen_connect.BackColor = System.Drawing.SystemColors.Control;
					lbl_Sb4_t.BackColor = System.Drawing.SystemColors.Control;
					lbl_sync.BackColor = System.Drawing.SystemColors.Control;
					lbl_timedelay.BackColor = System.Drawing.SystemColors.Control;
					lbl_Loadshed.BackColor = System.Drawing.SystemColors.Control;
					lbl_pal_2.BackColor = System.Drawing.SystemColors.Control;

					break;
				}

				case (byte) SW_Xfer_State_t.SW_XFER_PARAL_2:
				{
					lbl_pal_2.BackColor = Color.Yellow;

					lbl_util_connect.BackColor = System.Drawing.SystemColors.Control;
					lbl_Sb4_delay.BackColor = System.Drawing.SystemColors.Control;
					lbl_t_delay.BackColor = System.Drawing.SystemColors.Control;
					lbl_sync_util.BackColor = System.Drawing.SystemColors.Control;
					
					lbl_gen_connect.BackColor = System.Drawing.SystemColors.Control;
					lbl_Sb4_t.BackColor = System.Drawing.SystemColors.Control;
					lbl_sync.BackColor = System.Drawing.SystemColors.Control;
					lbl_timedelay.BackColor = System.Drawing.SystemColors.Control;
					lbl_Loadshed.BackColor = System.Drawing.SystemColors.Control;
					lbl_pal_util.BackColor = System.Drawing.SystemColors.Control;

					break;
				}
				
				default:
				{
					lbl_util_connect.BackColor = System.Drawing.SystemColors.Control;

					lbl_Sb4_delay.BackColor = System.Drawing.SystemColors.Control;
					lbl_t_delay.BackColor = System.Drawing.SystemColors.Control;
					lbl_sync_util.BackColor = System.Drawing.SystemColors.Control;

					lbl_gen_connect.BackColor = System.Drawing.SystemColors.Control;
					lbl_Sb4_t.BackColor = System.Drawing.SystemColors.Control;
					lbl_sync.BackColor = System.Drawing.SystemColors.Control;
					lbl_timedelay.BackColor = System.Drawing.SystemColors.Control;
					lbl_Loadshed.BackColor = System.Drawing.SystemColors.Control;
					lbl_pal_2.BackColor = System.Drawing.SystemColors.Control;
					lbl_pal_util.BackColor = System.Drawing.SystemColors.Control;
					break;
				}
			}
		}

		/// <summary>
		/// Uses the same one-yellow-label scheme for the six generator states; any other value
		/// clears all six labels.
		/// </summary>
		private void gen_update()
		{
			switch(sw_gen_state)
			{
				case (byte) SW_Gen_State_t.SW_GEN_OFF:
				{
					lbl_gen_off.BackColor = System.Drawing.Color.Yellow;
					lbl_start_gen.BackColor = System.Drawing.SystemColors.Control;
					lbl_gen_warm.BackColor = System.Drawing.SystemColors.Control;
					lbl_wait_load.BackColor = System.Drawing.SystemColors.Control;
					lbl_min_run_time.BackColor = System.Drawing.SystemColors.Control;
					lbl_cooldown.BackColor = System.Drawing.SystemColors.Control;
					break;
				}

				case (byte) SW_Gen_State_t.SW_GEN_STARTING:
				{
					lbl_start_gen.BackColor = System.Drawing.Color.Yellow;
					lbl_gen_off.BackColor = System.Drawing.SystemColors.Control;
					lbl_gen_warm.BackColor = System.Drawing.SystemColors.Control;
					lbl_wait_load.BackColor = System.Drawing.SystemColors.Control;
					lbl_min_run_time.BackColor = System.Drawing.SystemColors.Control;
					lbl_cooldown.BackColor = System.Drawing.SystemColors.Control;
					break;
				}

				case (byte) SW_Gen_State_t.SW_GEN_WARMING:
				{
					lbl_gen_warm.BackColor = System.Drawing.Color.Yellow;
					lbl_gen_off.BackColor = System.Drawing.SystemColors.Control;
					lbl_start_gen.BackColor = System.Drawing.SystemColors.Control;
					lbl_wait_load.BackColor = System.Drawing.SystemColors.Control;
					lbl_min_run_time.BackColor = System.Drawing.SystemColors.Control;
					lbl_cooldown.BackColor = System.Drawing.SystemColors.Control;
					break;
				}

				case (byte) SW_Gen_State_t.SW_GEN_LOAD_READY:
				{
					lbl_wait_load.BackColor = System.Drawing.Color.Yellow;
					lbl_gen_off.BackColor = System.Drawing.SystemColors.Control;
					lbl_start_gen.BackColor = System.Drawing.SystemColors.Control;
					lbl_gen_warm.BackColor = System.Drawing.SystemColors.Control;
					lbl_min_run_time.BackColor = System.Drawing.SystemColors.Control;
					lbl_cooldown.BackColor = System.Drawing.SystemColors.Control;
					break;
				}

				case (byte) SW_Gen_State_t.SW_GEN_MIN_RUN:
				{
					lbl_min_run_time.BackColor = System.Drawing.Color.Yellow;
					lbl_gen_off.BackColor = System.Drawing.SystemColors.Control;
					lbl_start_gen.BackColor = System.Drawing.SystemColors.Control;
					lbl_gen_warm.BackColor = System.Drawing.SystemColors.Control;
					lbl_wait_load.BackColor = System.Drawing.SystemColors.Control;
					lbl_cooldown.BackColor = System.Drawing.SystemColors.Control;
					break;
				}

				case (byte) SW_Gen_State_t.SW_GEN_COOLDOWN:
				{
					lbl_cooldown.BackColor = System.Drawing.Color.Yellow;
					lbl_gen_off.BackColor = System.Drawing.SystemColors.Control;
					lbl_start_gen.BackColor = System.Drawing.SystemColors.Control;
					lbl_gen_warm.BackColor = System.Drawing.SystemColors.Control;
					lbl_wait_load.BackColor = System.Drawing.SystemColors.Control;
					lbl_min_run_time.BackColor = System.Drawing.SystemColors.Control;
					break;
				}

				default:
				{
					lbl_gen_off.BackColor = System.Drawing.SystemColors.Control;
					lbl_start_gen.BackColor = System.Drawing.SystemColors.Control;
					lbl_gen_warm.BackColor = System.Drawing.SystemColors.Control;
					lbl_wait_load.BackColor = System.Drawing.SystemColors.Control;
					lbl_min_run_time.BackColor = System.Drawing.SystemColors.Control;
					lbl_cooldown.BackColor = System.Drawing.SystemColors.Control;
					break;
				}
			}
		}

		/// <summary>
		/// Uses the same scheme for the four utility states; OnRead_status stores a two-bit value
		/// here, so it never leads to the default case.
		/// </summary>
		private void util_update()
		{
			switch(sw_util_state)
			{
				case (byte) SW_Util_State_t.SW_UTIL_GOOD:
				{
					lblUtilOK.BackColor = System.Drawing.Color.Yellow;
					lblUtilLoss.BackColor = System.Drawing.SystemColors.Control;
					lbl_util_bad.BackColor = System.Drawing.SystemColors.Control;
					lbl_util_return.BackColor = System.Drawing.SystemColors.Control;
					break;
				}

				case (byte) SW_Util_State_t.SW_UTIL_LOSS_DELAY:
				{
					lblUtilLoss.BackColor = System.Drawing.Color.Yellow;
					lblUtilOK.BackColor = System.Drawing.SystemColors.Control;
					lbl_util_bad.BackColor = System.Drawing.SystemColors.Control;
					lbl_util_return.BackColor = System.Drawing.SystemColors.Control;
					break;
				}

				case (byte) SW_Util_State_t.SW_UTIL_BAD:
				{
					lbl_util_bad.BackColor = System.Drawing.Color.Yellow;
					lblUtilOK.BackColor = System.Drawing.SystemColors.Control;
					lblUtilLoss.BackColor = System.Drawing.SystemColors.Control;
					lbl_util_return.BackColor = System.Drawing.SystemColors.Control;
					break;
				}

				case (byte) SW_Util_State_t.SW_UTIL_RETURN_DELAY:
				{
					lbl_util_return.BackColor = System.Drawing.Color.Yellow;
					lblUtilOK.BackColor = System.Drawing.SystemColors.Control;
					lblUtilLoss.BackColor = System.Drawing.SystemColors.Control;
					lbl_util_bad.BackColor = System.Drawing.SystemColors.Control;
					break;
				}

				default:
				{
					lblUtilOK.BackColor = System.Drawing.SystemColors.Control;
					lblUtilLoss.BackColor = System.Drawing.SystemColors.Control;
					lbl_util_bad.BackColor = System.Drawing.SystemColors.Control;
					lbl_util_return.BackColor = System.Drawing.SystemColors.Control;
					break;
				}
			}
		}

		/// <summary>
		/// Draws the fixed arrows first, then the switch in the open/closed state last decoded.
		/// </summary>
		private void frmTransferSwitch_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
		{
			Graphics g = e.Graphics;

			draw_arrow(g);
			sw_draw(g, sw_status);
		}

		/// <summary>
		/// Draws a one-line switch between the Utility and Generator labels, with the Load label
		/// hanging from its middle. With the designer layout, cent_x = 430 + 82/2 = 471 and cent_y
		/// = 243 + 31/2 = 258, which puts the contacts at x 391 and 551 and the blade pivots at x
		/// 421 and 521.
		/// </summary>
		private void sw_draw(Graphics g, int open_status)
		{
			int cent_x, cent_y, sw_start_x;
			Point center, load, line_1, line_2, line_3, line_start, util_mid, gen, gen_mid, load_util, gen_load, load_gen;
			Pen sw_pen;
			
			cent_x = lbl_load.Location.X + lbl_load.Width / 2;
			cent_y = lbl_util.Location.Y + lbl_util.Size.Height / 2;
			
			center = new Point(cent_x, cent_y);
			
			load = new Point(cent_x, lbl_load.Location.Y);

			// The utility contact sits 80 px left of centre and the generator contact 80 px right.
			// Each pivot is 30 px further in, and the bus between the pivots crosses cent_x, where
			// the Load line drops.
			sw_start_x = cent_x - 80;

			line_1 = new Point(lbl_util.Location.X + lbl_util.Width, cent_y);
			line_2 = new Point(sw_start_x, cent_y);
			line_3 = new Point(sw_start_x + 30, cent_y);

			// An open blade ends 20 px above the bus at the contact's x. A closed blade (load_gen,
			// load_util) ends 5 px above the bus and 3 px past the contact, so it appears to touch
			// it.
			util_mid = new Point(sw_start_x, cent_y - 20);
			load_gen = new Point(sw_start_x - 3, cent_y - 5);

			gen_mid = new Point(cent_x + 80, cent_y);
			line_start = new Point(cent_x + 80 - 30, cent_y);
			gen_load = new Point(cent_x + 80, cent_y - 20);
			load_util = new Point(cent_x + 80 + 3, cent_y - 5);


			gen = new Point(lbl_gen.Location.X, cent_y);

			sw_pen = new Pen(System.Drawing.Color.OrangeRed, 4);

			sw_pen.StartCap = System.Drawing.Drawing2D.LineCap.Round;
			sw_pen.EndCap = System.Drawing.Drawing2D.LineCap.Round;

			// Small 5x5 circles mark the two contacts and the two pivots; the -2 centres them
			// roughly on the bus line.
			g.DrawEllipse(sw_pen, line_2.X, line_2.Y-2, 5, 5);
			g.DrawEllipse(sw_pen, gen_mid.X, gen_mid.Y-2, 5, 5);

			g.DrawEllipse(sw_pen, line_3.X, line_3.Y-2, 5, 5);
			g.DrawEllipse(sw_pen, line_start.X, line_start.Y - 2, 5, 5);

			// The load drop, utility feed, bus and generator feed are drawn in every case, and
			// only the two blade ends change. Any value outside the four patterns draws both
			// blades open.
			switch(open_status)
			{
				case (int)SW_OPEN_CLOSE.GEN_O_UTIL_O:
				default:
				{
					g.DrawLine(sw_pen, center, load);
					g.DrawLine(sw_pen, line_1, line_2);
					g.DrawLine(sw_pen, line_3, util_mid);

					g.DrawLine(sw_pen, line_3, line_start);
					g.DrawLine(sw_pen, gen, gen_mid);
					g.DrawLine(sw_pen, line_start, gen_load);

					break;
				}

				case (int)SW_OPEN_CLOSE.GEN_O_UTIL_C:
				{
					g.DrawLine(sw_pen, center, load);
					g.DrawLine(sw_pen, line_1, line_2);
					g.DrawLine(sw_pen, line_3, load_gen);

					g.DrawLine(sw_pen, line_3, line_start);
					g.DrawLine(sw_pen, gen, gen_mid);
					g.DrawLine(sw_pen, line_start, gen_load);

					break;
				}

				case (int)SW_OPEN_CLOSE.GEN_C_UTIL_O:
				{
					g.DrawLine(sw_pen, center, load);
					g.DrawLine(sw_pen, line_1, line_2);
					g.DrawLine(sw_pen, line_3, util_mid);

					g.DrawLine(sw_pen, line_3, line_start);
					g.DrawLine(sw_pen, gen, gen_mid);
					g.DrawLine(sw_pen, line_start, load_util);

					break;
				}

				case (int)SW_OPEN_CLOSE.GEN_C_UTIL_C:
				{
					g.DrawLine(sw_pen, center, load);
					g.DrawLine(sw_pen, line_1, line_2);
					g.DrawLine(sw_pen, line_3, load_gen);

					g.DrawLine(sw_pen, line_3, line_start);
					g.DrawLine(sw_pen, gen, gen_mid);
					g.DrawLine(sw_pen, line_start, load_util);

					break;
				}
			}
		}


		/// <summary>
		/// Draws the fixed state-diagram arrows. The pen with arrowheads at both ends marks two-way
		/// links and the single-headed pen marks one-way steps; line_pt gives each pair of end
		/// points from two labels and a number.
		/// </summary>
		private void draw_arrow(Graphics g)
		{
			Point start_point, end_point;
			Pen str_arrow = new Pen(System.Drawing.Color.Blue, 5);

			str_arrow.StartCap = System.Drawing.Drawing2D.LineCap.Triangle;
			str_arrow.EndCap = System.Drawing.Drawing2D.LineCap.ArrowAnchor;

			Pen ard_arrow = new Pen(System.Drawing.Color.Blue, 5);

			ard_arrow.StartCap = System.Drawing.Drawing2D.LineCap.ArrowAnchor;
			ard_arrow.EndCap = System.Drawing.Drawing2D.LineCap.ArrowAnchor;


			line_pt(lblUtilOK, lblUtilLoss, 1, out start_point, out end_point);
			
			g.DrawLine(ard_arrow, start_point, end_point);

			line_pt(lblUtilLoss, lbl_util_bad, 2, out start_point, out end_point);

			g.DrawLine(str_arrow, start_point, end_point);


			line_pt(lbl_util_bad, lbl_util_return, 3, out start_point, out end_point);

			g.DrawLine(ard_arrow, start_point, end_point);

			line_pt(lbl_util_return, lblUtilOK, 4, out start_point, out end_point);

			g.DrawLine(str_arrow, start_point, end_point);

			line_pt(lbl_gen_connect, lbl_Loadshed, 2, out start_point, out end_point);
			
			g.DrawLine(ard_arrow, start_point, end_point);

			// The double-headed pen is disposed after its last use, the link between generator
			// connected and load shed.
			ard_arrow.Dispose();

			line_pt(lbl_gen_off, lbl_start_gen, 1, out start_point, out end_point);

			g.DrawLine(str_arrow, start_point, end_point);

			line_pt(lbl_start_gen, lbl_gen_warm, 1, out start_point, out end_point);

			g.DrawLine(str_arrow, start_point, end_point);


			line_pt(lbl_gen_warm, lbl_wait_load, 2, out start_point, out end_point);

			g.DrawLine(str_arrow, start_point, end_point);

			line_pt(lbl_wait_load, lbl_min_run_time, 3, out start_point, out end_point);

			g.DrawLine(str_arrow, start_point, end_point);

			line_pt(lbl_min_run_time, lbl_cooldown, 3, out start_point, out end_point);

			g.DrawLine(str_arrow, start_point, end_point);

			line_pt(lbl_cooldown, lbl_gen_off, 4, out start_point, out end_point);

			g.DrawLine(str_arrow, start_point, end_point);

			line_pt(lbl_util_connect, lbl_Sb4_delay, 1, out start_point, out end_point);

			g.DrawLine(str_arrow, start_point, end_point);

			line_pt(lbl_Sb4_delay, lbl_t_delay, 1, out start_point, out end_point);

			g.DrawLine(str_arrow, start_point, end_point);

			line_pt(lbl_Sb4_delay, lbl_sync_util, 1, out start_point, out end_point);

			g.DrawLine(str_arrow, start_point, end_point);

			line_pt(lbl_sync_util, lbl_pal_util, 1, out start_point, out end_point);

			g.DrawLine(str_arrow, start_point, end_point);

			line_pt(lbl_pal_util, lbl_gen_connect, 1, out start_point, out end_point);

			g.DrawLine(str_arrow, start_point, end_point);

			// Hand-routed line from the right edge of lbl_t_delay (x 360, y 483) to a riser 15 px
			// left of lbl_gen_connect (x 489), then up that riser to the middle height of
			// lbl_pal_util (y 404).
			g.DrawLine(str_arrow, lbl_t_delay.Location.X + lbl_t_delay.Width, lbl_t_delay.Location.Y + lbl_t_delay.Height / 2, lbl_gen_connect.Location.X-15 ,lbl_t_delay.Location.Y + lbl_t_delay.Height / 2);
			
			g.DrawLine(str_arrow, lbl_gen_connect.Location.X - 15 ,lbl_t_delay.Location.Y + lbl_t_delay.Height / 2, lbl_gen_connect.Location.X - 15 ,lbl_pal_util.Location.Y + lbl_pal_util.Size.Height / 2);
			
			line_pt(lbl_gen_connect, lbl_Sb4_t, 1, out start_point, out end_point);

			g.DrawLine(str_arrow, start_point, end_point);

			line_pt(lbl_Sb4_t, lbl_sync, 1, out start_point, out end_point);

			g.DrawLine(str_arrow, start_point, end_point);

			line_pt(lbl_Sb4_t, lbl_timedelay, 1, out start_point, out end_point);

			g.DrawLine(str_arrow, start_point, end_point);

			line_pt(lbl_sync, lbl_pal_2, 1, out start_point, out end_point);

			g.DrawLine(str_arrow, start_point, end_point);

			line_pt(lbl_sync, lbl_timedelay, 0, out start_point, out end_point);

			// Return lines drop to a shared bus 30 px below the top of lbl_transfer (y 558).
			g.DrawLine(str_arrow, start_point.X + 10, start_point.Y, start_point.X + 10, lbl_transfer.Location.Y + 30);
			
			line_pt(lbl_sync_util, lbl_pal_util, 0, out start_point, out end_point);

			// From the sync/parallel pair a line drops to 10 px below the top of lbl_t_delay (y
			// 458) and then runs right to the same riser at x 489.
			g.DrawLine(str_arrow, start_point.X + 10, start_point.Y, start_point.X + 10, lbl_t_delay.Location.Y + 10);
			
			g.DrawLine(str_arrow, start_point.X + 10, lbl_t_delay.Location.Y + 10 ,lbl_gen_connect.Location.X - 15 ,lbl_t_delay.Location.Y +  10);
			
			g.DrawLine(str_arrow, lbl_timedelay.Location.X + lbl_timedelay.Width / 2, lbl_timedelay.Location.Y + lbl_timedelay.Height, lbl_timedelay.Location.X + lbl_timedelay.Width / 2, lbl_transfer.Location.Y + 30);

			g.DrawLine(str_arrow, lbl_pal_2.Location.X + lbl_pal_2.Width / 2, lbl_pal_2.Location.Y + lbl_pal_2.Height, lbl_pal_2.Location.X + lbl_pal_2.Width / 2, lbl_transfer.Location.Y + 30);

			// The bus at y 558 runs left from below lbl_pal_2 (x 917) to below lbl_util_connect (x
			// 64), then rises to that label's bottom edge (y 496), which closes the cycle back to
			// utility connected.
			g.DrawLine(str_arrow, lbl_pal_2.Location.X + lbl_pal_2.Width / 2 , lbl_transfer.Location.Y + 30 ,lbl_util_connect.Location.X + lbl_util_connect.Width/2 ,lbl_transfer.Location.Y + 30);

			g.DrawLine(str_arrow, lbl_util_connect.Location.X + lbl_util_connect.Width/2 , lbl_transfer.Location.Y + 30 ,lbl_util_connect.Location.X + lbl_util_connect.Width/2 ,lbl_util_connect.Location.Y + lbl_util_connect.Height);

			g.DrawLine(str_arrow, lbl_Loadshed.Location.X + lbl_Loadshed.Width/2 , lbl_Loadshed.Location.Y + lbl_Loadshed.Height ,lbl_Loadshed.Location.X + lbl_Loadshed.Width/2 , lbl_transfer.Location.Y + 30);

			str_arrow.Dispose();
		}

		

		

		/// <summary>
		/// Polls once a second, but only while clsGlobal._connect is positive. When checkingline,
		/// given the count of unanswered reads, returns false, the form sets MainForm.lost_comm and
		/// closes instead of sending another read.
		/// </summary>
		private void timer1_Tick(object sender, System.EventArgs e)
		{
			if(clsGlobal._connect > 0)
			{
				if(clsGlobal.checkingline(res_count, ref bCommFail))
				{
					get_transfer_status();
				}
				else
				{
					MainForm.lost_comm = 1;
					Close();
				}
			}
		}
		
		private void btnClose_Click(object sender, System.EventArgs e)
		{
			Close();
		}

		/// <summary>
		/// Detaches one OnRead_status subscription for each unanswered read, so none of this form's
		/// handlers stays attached to the shared comm object after it closes.
		/// </summary>
		private void release_res()
		{
			while(res_count > 0)
			{
				clsGlobal.Modbus_comm.clsComm.OnComm -= new System.EventHandler(this.OnRead_status);
				res_count--;
			}
		}

		private void frmTransferSwitch_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// The timer stops before release_res runs, so no tick can add a new subscription while
			// the leftover ones are removed.
			timer1.Stop();
			timer1.Dispose();
			release_res();
			
		}

		private void comb_number_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// The combo shows 1-based numbers, and the device gets the 0-based value; for example
			// "3" is sent as 2.
			sel_sw_num = int.Parse(comb_number.Text) - 1;

			if (clsGlobal._connect > 0)
			{
				// Polling is paused across the write and its 100 ms wait, then restarted; with no
				// connection nothing is sent.
				timer1.Stop();
				set_remote_selector(sel_sw_num);
				timer1.Start();
			}
		}
	}
}
