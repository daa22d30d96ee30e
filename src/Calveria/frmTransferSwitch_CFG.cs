/*
 * Shows and edits transfer switch settings for a panel reached over Modbus, or edits them in
 * memory and saves them to an offline file when no connection is open. At load the form reads the
 * switch block in 64-byte chunks, plus the regulator, engine and governor values, into the shared
 * clsGlobal objects. update_display then copies the selected switch's values into the controls. A
 * one-second timer polls live readings through an OnComm handler, and the handlers still waiting
 * are counted in res_count; the write paths in Apply, calibration and switch selection stop the
 * timer first and restart it afterwards. Apply checks the input with check_limit and chk_limit,
 * copies control values back with update_ram, and then writes the switch block, the regulator
 * block and the engine timers.
 */
#region

using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;

#endregion
namespace Calveria
{
    public partial class frmTransferSwitch_CFG : Form
    {
        /// <summary>
        /// Builds the controls, takes the main form's icon and help path, then runs init.
        /// InitializeComponent has to come first, because init sets properties on the controls it
        /// creates.
        /// </summary>
        public frmTransferSwitch_CFG()
        {
            InitializeComponent();

            // Reuses the icon of the application's main form, so clsGlobal.main_form must already
            // exist when this form is built.
            Icon = clsGlobal.main_form.Icon;

            // The Help button and the help provider both open this page under the application's
            // install path.
            helpProvider1.HelpNamespace = clsGlobal.AppexePath + "help/Transfer_Switch.html";
            // init runs before the Load event, so the panel-type settings and read-only flags are
            // in place before any data is shown.
            init();
        }

        #region public static variables

        /// <summary>
        /// Set to true once the form has finished loading. It is static, so it stays true for the
        /// process after the first load.
        /// </summary>
        public static bool b_SW_loaded = false;

        /// <summary>
        /// Bounds for the load-accept voltage slider, in percent of nominal volts. init applies
        /// them to the track bar, and update_display clamps values read from the panel to them.
        /// </summary>
        public const byte LOAD_V_MIN = 85;
        public const byte LOAD_V_MAX = 95;
        private const byte LOAD_V_DEF = 90;

        /// <summary>
        /// Bounds for the load-accept frequency slider, in percent of the governor target. init
        /// replaces the 80 to 90 range set in the designer with these.
        /// </summary>
        public const byte LOAD_F_MIN = 85;
        public const byte LOAD_F_MAX = 95;
        private const byte LOAD_F_DEF = 85;

        /// <summary>
        /// The *_DEF values are the defaults that load_default puts into the text boxes;
        /// RUN_TIMER_MIN and RUN_TIMER_MAX are also the range that check_limit applies.
        /// </summary>
        private const byte DELAY_TIMER_MIN = 0;
        private const byte DELAY_TIMER_MAX = 10;
        private const byte DELAY_TIMER_DEF = 2;

        private const byte RUN_TIMER_MIN = 5;
        private const byte RUN_TIMER_MAX = 30;
        private const byte RUN_TIMER_DEF = 5;

        private const byte RETURN_TIMER_MIN = 0;
        private const byte RETURN_TIMER_MAX = 30;
        private const byte RETURN_TIMER_DEF = 0;
        private const byte SBT_TIMER_MIN = 0;
        private const byte SBT_TIMER_MAX = 30;
        private const byte SBT_TIMER_DEF = 0;

        /// <summary>
        /// Calibration factors are kept as counts of 1/1024. The +/- buttons stop at 819 and 1228,
        /// so with one count per click the displayed factor stays within about 0.7998 to 1.1992.
        /// </summary>
        private const int CALI_MIN_COUNT = 819; // 0.8*1024
        private const int CALI_MAX_COUNT = 1228; //1.2*1024

        /// <summary>
        /// Also used as the prefix of the title that OnRead_volts builds from the panel's software
        /// version and the switch number.
        /// </summary>
        private const string FORM_TITLE = "Transfer Switch Configuration";
        private const byte MIN_SWITCH_NUM = 1;

        /// <summary>
        /// Appended to the track bar values and to their min and max labels, so 90 shows as "90%".
        /// </summary>
        public const string strUnit = "%";

        #endregion

        #region Member variables

        private HelpProvider helpProvider1;

        /// <summary>
        /// Polls the panel once a second while the form is open. It is started and stopped only
        /// through timer_on.
        /// </summary>
        private readonly Timer cal_v_timer = new Timer();

        /// <summary>
        /// Target state for timer_on: true starts polling and false stops it. cal_v_timer_Tick also
        /// checks it before starting a read.
        /// </summary>
        private bool v_timer_on = false;

        /// <summary>
        /// Total byte length of the transfer switch block, chosen at load. A value of 0 makes
        /// get_SW_len choose it.
        /// </summary>
        private int SW_byte_len = 0;

        /// <summary>
        /// Goes up by one for each OnRead_volts subscription made in start_read and down by one
        /// when the handler runs or release_res removes it.
        /// </summary>
        private int res_count = 0; // response counter

        /// <summary>
        /// Zero-based index of the switch being shown. The number typed in the box and shown to the
        /// user is one more than this.
        /// </summary>
        public int selected_switch_number = 0;

        /// <summary>
        /// True when clsGlobal.panelType is above 9. When true, the battery reading is neither
        /// shown nor decoded.
        /// </summary>
        private bool b_SC;

        #endregion

        #region Modbus comm variables

        /// <summary>
        /// Number of full 64-byte chunks (num_max) and leftover bytes (num_rest) in SW_byte_len, as
        /// computed by get_SW_len.
        /// </summary>
        private int num_max;
        private int num_rest;

        /// <summary>
        /// The skip length returned by v_modbus_addr for EN_Warm_Time, and the raw block read
        /// there. The array is kept so update_eng_W_C_timer_ram can patch it and
        /// update_eng_W_C_timer can write it back.
        /// </summary>
        private int eng_timer_skip_len;
        private byte[] eng_timer_res_arr;

        /// <summary>
        /// Bit 1 (value 0 or 2) of the switch type word from the last live poll. When connected,
        /// set_type_bit_struct uses it instead of the radio buttons.
        /// </summary>
        private ushort cur_sw_type;
        /// <summary>
        /// Bit 1 of the stored type word as last shown by get_type_display_bit_map.
        /// </summary>
        private ushort sw_type_save;

        /// <summary>
        /// Passed by reference to clsGlobal.checkingline on each timer tick.
        /// </summary>
        private bool bCommFail = false;

        /// <summary>
        /// When false, check_limit skips every check and returns 0.
        /// </summary>
        private bool bSecuCheck = true;

        /// <summary>
        /// The percentages shown on the sliders. They keep their last value when the matching
        /// target in clsGlobal is 0.
        /// </summary>
        private int cur_loadF;

        private int cur_loadV;


        /// <summary>
        /// Skip length and raw buffer for the engine load-accept read. GetEngData fills them and
        /// updateEng patches and writes them.
        /// </summary>
        private int ex_eng_skip;

        private byte[] res_arr_eng;

        /// <summary>
        /// Skip length and raw buffer for the governor target read done by Get_gov_targetHz.
        /// </summary>
        private int ex_gov_skip;

        private byte[] res_arr_gov;

        #endregion
        #region Windows Forms Designer preserved

        private IContainer components = null;
        private GroupBox groupBox4;
        private Label lbl_BV;
        private Label lblBat;
        private Label label8;
        private Label lblPF;
        private Label lblKW;
        private Label label19;
        private Label lblAmps;
        private Label label22;
        private CheckBox chk_attached;
        private TextBox txtCT;
        private TextBox txtSBT;
        private Label label10;
        private Button btnPrint;
        private Button btnHelp;
        private Button btnClose;
        private Button btnApply;
        private Label label6;
        private Label label15;
        private Button btnGoTo;
        private Button btnNext;
        private Button btnPrev;
        private TextBox txt_Ramptime;
        private TextBox txt_Load_perct;
        private Label label7;
        private Label label18;
        private GroupBox groupBox5;
        private TrackBar track_Load_F;
        private TrackBar track_Load_V;
        private Label lbl_LoadF_value;
        private Label lbl_LoadF_max;
        private Label lbl_LoadF_min;
        private Label label17;
        private Label lbl_LoadV_value;
        private Label lbl_LoadV_max;
        private Label lbl_loadV_min;
        private Label label13;
        private TextBox txtG_Cal;
        private TextBox txtU_Cal;
        private Button btnG_N;
        private Button btnG_P;
        private Label lblcal_Gen_Volts;
        private Label label16;
        private Button btnU_N;
        private Button btnU_P;
        private Label lblcal_Util_Volts;
        private Label label12;
        private TextBox txtSwitchlNo_Goto;
        private GroupBox group_softload;
        private GroupBox groupBox3;
        private RadioButton radOTTS;
        private RadioButton radCTTS;
        private GroupBox group_Type;
        private CheckBox chk_TDN_synch;
        private Label label11;
        private TextBox txtTDNTime;
        private RadioButton radTDN;
        private RadioButton radInphase;

        private TextBox txtEngCFG7;
        private TextBox txtRunTimer;
        private Label label21;
        private Label label3;
        private TextBox txtEngCFG8;
        private Label label14;
        private Label label9;
        private TextBox txtNeg_Deviation;
        private Label label24;
        private TextBox txtHysteresis;
        private Label label23;
        private Label label2;
        private Label label1;
        private TextBox txtDeviation;
        private TextBox txtNomVolts;
        private GroupBox group_indiv;
        private GroupBox group_common;
        private TextBox txtIntDelay;
        private Label label4;
        private TextBox txtReturn;
        private Label label5;
        #endregion

        #region Form functions

        #region Functions related to Windows Form Designer

        /// <summary>
        /// Disposes the designer components container when disposing is true, then defers to the
        /// base Form.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Lays out the COMMON SETTINGS group (sliders, engine timers, voltage limits, softloading)
        /// above the INDIVIDUAL DATA group (per-switch timers, type, calibration, live readings,
        /// navigation) and wires the control events. init later overrides the slider ranges and
        /// min/max labels set here.
        /// </summary>
        private void InitializeComponent()
        {
            helpProvider1 = new HelpProvider();
            group_indiv = new GroupBox();
            txtReturn = new TextBox();
            label5 = new Label();
            txtIntDelay = new TextBox();
            label4 = new Label();
            groupBox3 = new GroupBox();
            radOTTS = new RadioButton();
            radCTTS = new RadioButton();
            group_Type = new GroupBox();
            chk_TDN_synch = new CheckBox();
            label11 = new Label();
            txtTDNTime = new TextBox();
            radTDN = new RadioButton();
            radInphase = new RadioButton();
            txtG_Cal = new TextBox();
            txtU_Cal = new TextBox();
            btnG_N = new Button();
            btnG_P = new Button();
            lblcal_Gen_Volts = new Label();
            label16 = new Label();
            btnU_N = new Button();
            btnU_P = new Button();
            lblcal_Util_Volts = new Label();
            label12 = new Label();
            btnGoTo = new Button();
            txtSwitchlNo_Goto = new TextBox();
            btnNext = new Button();
            btnPrev = new Button();
            label15 = new Label();
            groupBox4 = new GroupBox();
            lbl_BV = new Label();
            lblBat = new Label();
            label8 = new Label();
            lblPF = new Label();
            lblKW = new Label();
            label19 = new Label();
            lblAmps = new Label();
            label22 = new Label();
            txtCT = new TextBox();
            txtSBT = new TextBox();
            label10 = new Label();
            btnPrint = new Button();
            btnHelp = new Button();
            btnClose = new Button();
            btnApply = new Button();
            label6 = new Label();
            chk_attached = new CheckBox();
            group_common = new GroupBox();
            label9 = new Label();
            txtNeg_Deviation = new TextBox();
            label24 = new Label();
            txtHysteresis = new TextBox();
            label23 = new Label();
            label2 = new Label();
            label1 = new Label();
            txtDeviation = new TextBox();
            txtNomVolts = new TextBox();
            txtEngCFG8 = new TextBox();
            label14 = new Label();
            txtEngCFG7 = new TextBox();
            txtRunTimer = new TextBox();
            label21 = new Label();
            label3 = new Label();
            group_softload = new GroupBox();
            txt_Ramptime = new TextBox();
            txt_Load_perct = new TextBox();
            label7 = new Label();
            label18 = new Label();
            groupBox5 = new GroupBox();
            track_Load_F = new TrackBar();
            track_Load_V = new TrackBar();
            lbl_LoadF_value = new Label();
            lbl_LoadF_max = new Label();
            lbl_LoadF_min = new Label();
            label17 = new Label();
            lbl_LoadV_value = new Label();
            lbl_LoadV_max = new Label();
            lbl_loadV_min = new Label();
            label13 = new Label();
            group_indiv.SuspendLayout();
            groupBox3.SuspendLayout();
            group_Type.SuspendLayout();
            groupBox4.SuspendLayout();
            group_common.SuspendLayout();
            group_softload.SuspendLayout();
            groupBox5.SuspendLayout();
            ((ISupportInitialize)(track_Load_F)).BeginInit();
            ((ISupportInitialize)(track_Load_V)).BeginInit();
            SuspendLayout();
            // 
            // group_indiv
            // 
            group_indiv.Controls.Add(txtReturn);
            group_indiv.Controls.Add(label5);
            group_indiv.Controls.Add(txtIntDelay);
            group_indiv.Controls.Add(label4);
            group_indiv.Controls.Add(groupBox3);
            group_indiv.Controls.Add(group_Type);
            group_indiv.Controls.Add(txtG_Cal);
            group_indiv.Controls.Add(txtU_Cal);
            group_indiv.Controls.Add(btnG_N);
            group_indiv.Controls.Add(btnG_P);
            group_indiv.Controls.Add(lblcal_Gen_Volts);
            group_indiv.Controls.Add(label16);
            group_indiv.Controls.Add(btnU_N);
            group_indiv.Controls.Add(btnU_P);
            group_indiv.Controls.Add(lblcal_Util_Volts);
            group_indiv.Controls.Add(label12);
            group_indiv.Controls.Add(btnGoTo);
            group_indiv.Controls.Add(txtSwitchlNo_Goto);
            group_indiv.Controls.Add(btnNext);
            group_indiv.Controls.Add(btnPrev);
            group_indiv.Controls.Add(label15);
            group_indiv.Controls.Add(groupBox4);
            group_indiv.Controls.Add(txtCT);
            group_indiv.Controls.Add(txtSBT);
            group_indiv.Controls.Add(label10);
            group_indiv.Controls.Add(btnPrint);
            group_indiv.Controls.Add(btnHelp);
            group_indiv.Controls.Add(btnClose);
            group_indiv.Controls.Add(btnApply);
            group_indiv.Controls.Add(label6);
            group_indiv.Controls.Add(chk_attached);
            group_indiv.Font = new Font("Microsoft Sans Serif", 10.2F, FontStyle.Bold, GraphicsUnit.Point, ((0)));
            group_indiv.Location = new Point(13, 250);
            group_indiv.Name = "group_indiv";
            group_indiv.Size = new Size(754, 305);
            group_indiv.TabIndex = 1;
            group_indiv.TabStop = false;
            group_indiv.Text = "INDIVIDUAL DATA";
            // 
            // txtReturn
            // 
            txtReturn.BackColor = Color.FromArgb(255, 192, 192);
            txtReturn.Font = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Bold, GraphicsUnit.Point, ((0)));
            txtReturn.Location = new Point(267, 111);
            txtReturn.Name = "txtReturn";
            txtReturn.Size = new Size(80, 22);
            txtReturn.TabIndex = 3;
            txtReturn.Text = "";
            // 
            // label5
            // 
            label5.Font = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Bold, GraphicsUnit.Point, ((0)));
            label5.Location = new Point(13, 111);
            label5.Name = "label5";
            label5.Size = new Size(247, 24);
            label5.TabIndex = 96;
            label5.Text = "Return to Utility Delay (mins)";
            // 
            // txtIntDelay
            // 
            txtIntDelay.BackColor = Color.FromArgb(255, 192, 192);
            txtIntDelay.Font = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Bold, GraphicsUnit.Point, ((0)));
            txtIntDelay.Location = new Point(267, 83);
            txtIntDelay.Name = "txtIntDelay";
            txtIntDelay.Size = new Size(80, 22);
            txtIntDelay.TabIndex = 2;
            txtIntDelay.Text = "";
            // 
            // label4
            // 
            label4.Font = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Bold, GraphicsUnit.Point, ((0)));
            label4.Location = new Point(13, 83);
            label4.Name = "label4";
            label4.Size = new Size(247, 24);
            label4.TabIndex = 91;
            label4.Text = "Line Interruption Delay (s)";
            // 
            // groupBox3
            // 
            groupBox3.Controls.Add(radOTTS);
            groupBox3.Controls.Add(radCTTS);
            groupBox3.Font = new Font("Microsoft Sans Serif", 7.8F, FontStyle.Bold, GraphicsUnit.Point, ((0)));
            groupBox3.Location = new Point(373, 55);
            groupBox3.Name = "groupBox3";
            groupBox3.Size = new Size(96, 91);
            groupBox3.TabIndex = 11;
            groupBox3.TabStop = false;
            groupBox3.Text = "Switch Type";
            // 
            // radOTTS
            // 
            radOTTS.BackColor = Color.FromArgb(255, 192, 192);
            radOTTS.Location = new Point(8, 56);
            radOTTS.Name = "radOTTS";
            radOTTS.Size = new Size(72, 24);
            radOTTS.TabIndex = 1;
            radOTTS.Text = "OTTS";
            // 
            // radCTTS
            // 
            radCTTS.BackColor = Color.FromArgb(255, 192, 192);
            radCTTS.Location = new Point(8, 24);
            radCTTS.Name = "radCTTS";
            radCTTS.Size = new Size(72, 24);
            radCTTS.TabIndex = 0;
            radCTTS.Text = "CTTS";
            // 
            // group_Type
            // 
            group_Type.Controls.Add(chk_TDN_synch);
            group_Type.Controls.Add(label11);
            group_Type.Controls.Add(txtTDNTime);
            group_Type.Controls.Add(radTDN);
            group_Type.Controls.Add(radInphase);
            group_Type.Font = new Font("Microsoft Sans Serif", 7.8F, FontStyle.Bold, GraphicsUnit.Point, ((0)));
            group_Type.Location = new Point(480, 55);
            group_Type.Name = "group_Type";
            group_Type.Size = new Size(260, 91);
            group_Type.TabIndex = 12;
            group_Type.TabStop = false;
            group_Type.Text = "Transfer Type";
            // 
            // chk_TDN_synch
            // 
            chk_TDN_synch.BackColor = Color.FromArgb(255, 192, 192);
            chk_TDN_synch.Font = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Bold, GraphicsUnit.Point, ((0)));
            chk_TDN_synch.Location = new Point(96, 24);
            chk_TDN_synch.Name = "chk_TDN_synch";
            chk_TDN_synch.Size = new Size(152, 24);
            chk_TDN_synch.TabIndex = 1;
            chk_TDN_synch.Text = "TDN if fail to synch";
            chk_TDN_synch.CheckedChanged += chk_TDN_synch_CheckedChanged;
            // 
            // label11
            // 
            label11.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((0)));
            label11.Location = new Point(160, 56);
            label11.Name = "label11";
            label11.Size = new Size(80, 16);
            label11.TabIndex = 5;
            label11.Text = "TDN Delay (s)";
            // 
            // txtTDNTime
            // 
            txtTDNTime.BackColor = Color.FromArgb(255, 192, 192);
            txtTDNTime.Location = new Point(96, 56);
            txtTDNTime.Name = "txtTDNTime";
            txtTDNTime.Size = new Size(56, 19);
            txtTDNTime.TabIndex = 3;
            txtTDNTime.Text = "";
            // 
            // radTDN
            // 
            radTDN.BackColor = Color.FromArgb(255, 192, 192);
            radTDN.Font = new Font("Microsoft Sans Serif", 10.2F, FontStyle.Regular, GraphicsUnit.Point, ((0)));
            radTDN.Location = new Point(8, 56);
            radTDN.Name = "radTDN";
            radTDN.Size = new Size(80, 24);
            radTDN.TabIndex = 2;
            radTDN.Text = "TDN";
            radTDN.CheckedChanged += radTDN_CheckedChanged;
            // 
            // radInphase
            // 
            radInphase.BackColor = Color.FromArgb(255, 192, 192);
            radInphase.Font = new Font("Microsoft Sans Serif", 10.2F, FontStyle.Regular, GraphicsUnit.Point, ((0)));
            radInphase.Location = new Point(8, 24);
            radInphase.Name = "radInphase";
            radInphase.Size = new Size(80, 24);
            radInphase.TabIndex = 0;
            radInphase.Text = "Inphase";
            radInphase.CheckedChanged += radInphase_CheckedChanged;
            // 
            // txtG_Cal
            // 
            txtG_Cal.BackColor = Color.FromArgb(255, 192, 192);
            txtG_Cal.Font = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Bold, GraphicsUnit.Point, ((0)));
            txtG_Cal.Location = new Point(207, 222);
            txtG_Cal.Name = "txtG_Cal";
            txtG_Cal.Size = new Size(88, 22);
            txtG_Cal.TabIndex = 7;
            txtG_Cal.Text = "";
            // 
            // txtU_Cal
            // 
            txtU_Cal.BackColor = Color.FromArgb(255, 192, 192);
            txtU_Cal.Font = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Bold, GraphicsUnit.Point, ((0)));
            txtU_Cal.Location = new Point(27, 222);
            txtU_Cal.Name = "txtU_Cal";
            txtU_Cal.Size = new Size(87, 22);
            txtU_Cal.TabIndex = 4;
            txtU_Cal.Text = "";
            // 
            // btnG_N
            // 
            btnG_N.Font = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Bold, GraphicsUnit.Point, ((0)));
            btnG_N.Location = new Point(300, 215);
            btnG_N.Name = "btnG_N";
            btnG_N.Size = new Size(24, 23);
            btnG_N.TabIndex = 9;
            btnG_N.Text = "-";
            btnG_N.Click += btnG_N_Click;
            // 
            // btnG_P
            // 
            btnG_P.Font = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Bold, GraphicsUnit.Point, ((0)));
            btnG_P.Location = new Point(300, 187);
            btnG_P.Name = "btnG_P";
            btnG_P.Size = new Size(24, 24);
            btnG_P.TabIndex = 8;
            btnG_P.Text = "+";
            btnG_P.Click += btnG_P_Click;
            // 
            // lblcal_Gen_Volts
            // 
            lblcal_Gen_Volts.BackColor = Color.Black;
            lblcal_Gen_Volts.Font = new Font("Microsoft Sans Serif", 14.25F, FontStyle.Bold, GraphicsUnit.Point, ((0)));
            lblcal_Gen_Volts.ForeColor = Color.Lime;
            lblcal_Gen_Volts.Location = new Point(207, 187);
            lblcal_Gen_Volts.Name = "lblcal_Gen_Volts";
            lblcal_Gen_Volts.Size = new Size(88, 32);
            lblcal_Gen_Volts.TabIndex = 80;
            lblcal_Gen_Volts.Text = "000";
            lblcal_Gen_Volts.TextAlign = ContentAlignment.MiddleCenter;
            // 
            // label16
            // 
            label16.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold, GraphicsUnit.Point, ((0)));
            label16.Location = new Point(187, 146);
            label16.Name = "label16";
            label16.Size = new Size(144, 32);
            label16.TabIndex = 79;
            label16.Text = "CALIBRATE GENERATOR VOLTAGE";
            label16.TextAlign = ContentAlignment.MiddleCenter;
            // 
            // btnU_N
            // 
            btnU_N.Font = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Bold, GraphicsUnit.Point, ((0)));
            btnU_N.Location = new Point(127, 215);
            btnU_N.Name = "btnU_N";
            btnU_N.Size = new Size(24, 23);
            btnU_N.TabIndex = 6;
            btnU_N.Text = "-";
            btnU_N.Click += btnU_N_Click;
            // 
            // btnU_P
            // 
            btnU_P.Font = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Bold, GraphicsUnit.Point, ((0)));
            btnU_P.Location = new Point(127, 187);
            btnU_P.Name = "btnU_P";
            btnU_P.Size = new Size(24, 24);
            btnU_P.TabIndex = 5;
            btnU_P.Text = "+";
            btnU_P.Click += btnU_P_Click;
            // 
            // lblcal_Util_Volts
            // 
            lblcal_Util_Volts.BackColor = Color.Black;
            lblcal_Util_Volts.Font = new Font("Microsoft Sans Serif", 14.25F, FontStyle.Bold, GraphicsUnit.Point, ((0)));
            lblcal_Util_Volts.ForeColor = Color.Lime;
            lblcal_Util_Volts.Location = new Point(27, 187);
            lblcal_Util_Volts.Name = "lblcal_Util_Volts";
            lblcal_Util_Volts.Size = new Size(87, 32);
            lblcal_Util_Volts.TabIndex = 76;
            lblcal_Util_Volts.Text = "000";
            lblcal_Util_Volts.TextAlign = ContentAlignment.MiddleCenter;
            // 
            // label12
            // 
            label12.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold, GraphicsUnit.Point, ((0)));
            label12.Location = new Point(13, 146);
            label12.Name = "label12";
            label12.Size = new Size(136, 32);
            label12.TabIndex = 75;
            label12.Text = "CALIBRATE UTILITY VOLTAGE";
            label12.TextAlign = ContentAlignment.MiddleCenter;
            // 
            // btnGoTo
            // 
            btnGoTo.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold, GraphicsUnit.Point, ((0)));
            btnGoTo.Location = new Point(167, 263);
            btnGoTo.Name = "btnGoTo";
            btnGoTo.Size = new Size(73, 33);
            btnGoTo.TabIndex = 16;
            btnGoTo.Text = "&Go to ...";
            btnGoTo.Click += btnGoTo_Click;
            // 
            // txtSwitchlNo_Goto
            // 
            txtSwitchlNo_Goto.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold, GraphicsUnit.Point, ((0)));
            txtSwitchlNo_Goto.Location = new Point(247, 277);
            txtSwitchlNo_Goto.Name = "txtSwitchlNo_Goto";
            txtSwitchlNo_Goto.Size = new Size(64, 20);
            txtSwitchlNo_Goto.TabIndex = 17;
            txtSwitchlNo_Goto.Text = "1";
            txtSwitchlNo_Goto.Leave += txtSwitchlNo_Goto_Leave;
            // 
            // btnNext
            // 
            btnNext.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold, GraphicsUnit.Point, ((0)));
            btnNext.Location = new Point(87, 263);
            btnNext.Name = "btnNext";
            btnNext.Size = new Size(73, 33);
            btnNext.TabIndex = 15;
            btnNext.Text = "&Next";
            btnNext.Click += btnNext_Click;
            // 
            // btnPrev
            // 
            btnPrev.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold, GraphicsUnit.Point, ((0)));
            btnPrev.Location = new Point(7, 263);
            btnPrev.Name = "btnPrev";
            btnPrev.Size = new Size(73, 33);
            btnPrev.TabIndex = 14;
            btnPrev.Text = "&Prev";
            btnPrev.Click += btnPrev_Click;
            // 
            // label15
            // 
            label15.Font = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Bold, GraphicsUnit.Point, ((0)));
            label15.Location = new Point(247, 257);
            label15.Name = "label15";
            label15.Size = new Size(104, 16);
            label15.TabIndex = 70;
            label15.Text = "Switch Number";
            // 
            // groupBox4
            // 
            groupBox4.Controls.Add(lbl_BV);
            groupBox4.Controls.Add(lblBat);
            groupBox4.Controls.Add(label8);
            groupBox4.Controls.Add(lblPF);
            groupBox4.Controls.Add(lblKW);
            groupBox4.Controls.Add(label19);
            groupBox4.Controls.Add(lblAmps);
            groupBox4.Controls.Add(label22);
            groupBox4.Location = new Point(373, 153);
            groupBox4.Name = "groupBox4";
            groupBox4.Size = new Size(367, 90);
            groupBox4.TabIndex = 13;
            groupBox4.TabStop = false;
            // 
            // lbl_BV
            // 
            lbl_BV.Font = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Bold, GraphicsUnit.Point, ((0)));
            lbl_BV.Location = new Point(280, 14);
            lbl_BV.Name = "lbl_BV";
            lbl_BV.Size = new Size(80, 32);
            lbl_BV.TabIndex = 56;
            lbl_BV.Text = "Battery Volts";
            lbl_BV.TextAlign = ContentAlignment.MiddleCenter;
            // 
            // lblBat
            // 
            lblBat.BackColor = Color.Black;
            lblBat.Font = new Font("Microsoft Sans Serif", 14.25F, FontStyle.Bold, GraphicsUnit.Point, ((0)));
            lblBat.ForeColor = Color.Lime;
            lblBat.Location = new Point(280, 49);
            lblBat.Name = "lblBat";
            lblBat.Size = new Size(80, 32);
            lblBat.TabIndex = 55;
            lblBat.Text = "000";
            lblBat.TextAlign = ContentAlignment.MiddleCenter;
            // 
            // label8
            // 
            label8.Font = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Bold, GraphicsUnit.Point, ((0)));
            label8.Location = new Point(187, 16);
            label8.Name = "label8";
            label8.Size = new Size(93, 32);
            label8.TabIndex = 53;
            label8.Text = "Power Factor";
            label8.TextAlign = ContentAlignment.MiddleCenter;
            // 
            // lblPF
            // 
            lblPF.BackColor = Color.Black;
            lblPF.Font = new Font("Microsoft Sans Serif", 14.25F, FontStyle.Bold, GraphicsUnit.Point, ((0)));
            lblPF.ForeColor = Color.Lime;
            lblPF.Location = new Point(200, 49);
            lblPF.Name = "lblPF";
            lblPF.Size = new Size(72, 32);
            lblPF.TabIndex = 52;
            lblPF.Text = "000";
            lblPF.TextAlign = ContentAlignment.MiddleCenter;
            // 
            // lblKW
            // 
            lblKW.BackColor = Color.Black;
            lblKW.Font = new Font("Microsoft Sans Serif", 14.25F, FontStyle.Bold, GraphicsUnit.Point, ((0)));
            lblKW.ForeColor = Color.Lime;
            lblKW.Location = new Point(107, 49);
            lblKW.Name = "lblKW";
            lblKW.Size = new Size(80, 32);
            lblKW.TabIndex = 5;
            lblKW.Text = "000";
            lblKW.TextAlign = ContentAlignment.MiddleCenter;
            // 
            // label19
            // 
            label19.Font = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Bold, GraphicsUnit.Point, ((0)));
            label19.Location = new Point(93, 16);
            label19.Name = "label19";
            label19.Size = new Size(87, 32);
            label19.TabIndex = 4;
            label19.Text = "Utility KW";
            label19.TextAlign = ContentAlignment.MiddleCenter;
            // 
            // lblAmps
            // 
            lblAmps.BackColor = Color.Black;
            lblAmps.Font = new Font("Microsoft Sans Serif", 14.25F, FontStyle.Bold, GraphicsUnit.Point, ((0)));
            lblAmps.ForeColor = Color.Lime;
            lblAmps.Location = new Point(13, 49);
            lblAmps.Name = "lblAmps";
            lblAmps.Size = new Size(80, 32);
            lblAmps.TabIndex = 1;
            lblAmps.Text = "000";
            lblAmps.TextAlign = ContentAlignment.MiddleCenter;
            // 
            // label22
            // 
            label22.Font = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Bold, GraphicsUnit.Point, ((0)));
            label22.Location = new Point(7, 16);
            label22.Name = "label22";
            label22.Size = new Size(80, 32);
            label22.TabIndex = 0;
            label22.Text = "Utlity Amps";
            label22.TextAlign = ContentAlignment.MiddleCenter;
            // 
            // txtCT
            // 
            txtCT.BackColor = Color.FromArgb(255, 192, 192);
            txtCT.Font = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Bold, GraphicsUnit.Point, ((0)));
            txtCT.Location = new Point(267, 55);
            txtCT.Name = "txtCT";
            txtCT.Size = new Size(80, 22);
            txtCT.TabIndex = 1;
            txtCT.Text = "";
            // 
            // txtSBT
            // 
            txtSBT.BackColor = Color.FromArgb(255, 192, 192);
            txtSBT.Font = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Bold, GraphicsUnit.Point, ((0)));
            txtSBT.Location = new Point(267, 28);
            txtSBT.Name = "txtSBT";
            txtSBT.Size = new Size(80, 22);
            txtSBT.TabIndex = 0;
            txtSBT.Text = "";
            // 
            // label10
            // 
            label10.Font = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Bold, GraphicsUnit.Point, ((0)));
            label10.Location = new Point(13, 55);
            label10.Name = "label10";
            label10.Size = new Size(247, 25);
            label10.TabIndex = 63;
            label10.Text = "Transfer Switch CT Ratio";
            // 
            // btnPrint
            // 
            btnPrint.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold, GraphicsUnit.Point, ((0)));
            btnPrint.Location = new Point(467, 263);
            btnPrint.Name = "btnPrint";
            btnPrint.Size = new Size(80, 33);
            btnPrint.TabIndex = 19;
            btnPrint.Text = "&Print";
            btnPrint.Click += btnPrint_Click;
            // 
            // btnHelp
            // 
            btnHelp.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold, GraphicsUnit.Point, ((0)));
            btnHelp.Location = new Point(640, 263);
            btnHelp.Name = "btnHelp";
            btnHelp.Size = new Size(80, 33);
            btnHelp.TabIndex = 21;
            btnHelp.Text = "&Help";
            btnHelp.Click += btnHelp_Click;
            // 
            // btnClose
            // 
            btnClose.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold, GraphicsUnit.Point, ((0)));
            btnClose.Location = new Point(553, 263);
            btnClose.Name = "btnClose";
            btnClose.Size = new Size(80, 33);
            btnClose.TabIndex = 20;
            btnClose.Text = "&Close";
            btnClose.Click += btnClose_Click;
            // 
            // btnApply
            // 
            btnApply.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold, GraphicsUnit.Point, ((0)));
            btnApply.Location = new Point(373, 263);
            btnApply.Name = "btnApply";
            btnApply.Size = new Size(80, 33);
            btnApply.TabIndex = 18;
            btnApply.Text = "&Apply";
            btnApply.Click += btnApply_Click;
            // 
            // label6
            // 
            label6.Font = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Bold, GraphicsUnit.Point, ((0)));
            label6.Location = new Point(13, 28);
            label6.Name = "label6";
            label6.Size = new Size(247, 24);
            label6.TabIndex = 56;
            label6.Text = "Signal Before Transfer Time (s)";
            // 
            // chk_attached
            // 
            chk_attached.BackColor = Color.FromArgb(255, 192, 192);
            chk_attached.Font = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Bold, GraphicsUnit.Point, ((0)));
            chk_attached.Location = new Point(376, 21);
            chk_attached.Name = "chk_attached";
            chk_attached.Size = new Size(144, 24);
            chk_attached.TabIndex = 10;
            chk_attached.Text = "Switch Connected";
            // 
            // group_common
            // 
            group_common.Controls.Add(label9);
            group_common.Controls.Add(txtNeg_Deviation);
            group_common.Controls.Add(label24);
            group_common.Controls.Add(txtHysteresis);
            group_common.Controls.Add(label23);
            group_common.Controls.Add(label2);
            group_common.Controls.Add(label1);
            group_common.Controls.Add(txtDeviation);
            group_common.Controls.Add(txtNomVolts);
            group_common.Controls.Add(txtEngCFG8);
            group_common.Controls.Add(label14);
            group_common.Controls.Add(txtEngCFG7);
            group_common.Controls.Add(txtRunTimer);
            group_common.Controls.Add(label21);
            group_common.Controls.Add(label3);
            group_common.Controls.Add(group_softload);
            group_common.Controls.Add(groupBox5);
            group_common.Font = new Font("Microsoft Sans Serif", 10.2F, FontStyle.Bold, GraphicsUnit.Point, ((0)));
            group_common.Location = new Point(13, 7);
            group_common.Name = "group_common";
            group_common.Size = new Size(754, 236);
            group_common.TabIndex = 0;
            group_common.TabStop = false;
            group_common.Text = "COMMON SETTINGS";
            // 
            // label9
            // 
            label9.Font = new Font("Microsoft Sans Serif", 12F, FontStyle.Bold, GraphicsUnit.Point, ((0)));
            label9.Location = new Point(533, 83);
            label9.Name = "label9";
            label9.Size = new Size(17, 24);
            label9.TabIndex = 106;
            label9.Text = "-";
            // 
            // txtNeg_Deviation
            // 
            txtNeg_Deviation.BackColor = Color.FromArgb(255, 192, 192);
            txtNeg_Deviation.Font = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Bold, GraphicsUnit.Point, ((0)));
            txtNeg_Deviation.Location = new Point(580, 83);
            txtNeg_Deviation.Name = "txtNeg_Deviation";
            txtNeg_Deviation.Size = new Size(120, 22);
            txtNeg_Deviation.TabIndex = 6;
            txtNeg_Deviation.Text = "";
            // 
            // label24
            // 
            label24.Font = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Bold, GraphicsUnit.Point, ((0)));
            label24.Location = new Point(407, 111);
            label24.Name = "label24";
            label24.Size = new Size(140, 24);
            label24.TabIndex = 104;
            label24.Text = "Hysteresis (Vrms)";
            // 
            // txtHysteresis
            // 
            txtHysteresis.BackColor = Color.FromArgb(255, 192, 192);
            txtHysteresis.Font = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Bold, GraphicsUnit.Point, ((0)));
            txtHysteresis.Location = new Point(580, 111);
            txtHysteresis.Name = "txtHysteresis";
            txtHysteresis.Size = new Size(120, 22);
            txtHysteresis.TabIndex = 7;
            txtHysteresis.Text = "";
            // 
            // label23
            // 
            label23.Font = new Font("Microsoft Sans Serif", 12F, FontStyle.Bold, GraphicsUnit.Point, ((0)));
            label23.Location = new Point(533, 55);
            label23.Name = "label23";
            label23.Size = new Size(17, 25);
            label23.TabIndex = 102;
            label23.Text = "+";
            // 
            // label2
            // 
            label2.Font = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Bold, GraphicsUnit.Point, ((0)));
            label2.Location = new Point(553, 28);
            label2.Name = "label2";
            label2.Size = new Size(184, 24);
            label2.TabIndex = 101;
            label2.Text = "Allowable Deviation (Vrms)";
            // 
            // label1
            // 
            label1.Font = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Bold, GraphicsUnit.Point, ((0)));
            label1.Location = new Point(387, 28);
            label1.Name = "label1";
            label1.Size = new Size(162, 27);
            label1.TabIndex = 100;
            label1.Text = "Nominal Voltage (Vrms)";
            // 
            // txtDeviation
            // 
            txtDeviation.BackColor = Color.FromArgb(255, 192, 192);
            txtDeviation.Font = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Bold, GraphicsUnit.Point, ((0)));
            txtDeviation.Location = new Point(580, 62);
            txtDeviation.Name = "txtDeviation";
            txtDeviation.Size = new Size(120, 22);
            txtDeviation.TabIndex = 5;
            txtDeviation.Text = "";
            // 
            // txtNomVolts
            // 
            txtNomVolts.BackColor = Color.FromArgb(255, 192, 192);
            txtNomVolts.Font = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Bold, GraphicsUnit.Point, ((0)));
            txtNomVolts.Location = new Point(400, 62);
            txtNomVolts.Name = "txtNomVolts";
            txtNomVolts.Size = new Size(112, 22);
            txtNomVolts.TabIndex = 4;
            txtNomVolts.Text = "";
            // 
            // txtEngCFG8
            // 
            txtEngCFG8.BackColor = Color.FromArgb(255, 192, 192);
            txtEngCFG8.Font = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Bold, GraphicsUnit.Point, ((0)));
            txtEngCFG8.Location = new Point(267, 180);
            txtEngCFG8.Name = "txtEngCFG8";
            txtEngCFG8.Size = new Size(80, 22);
            txtEngCFG8.TabIndex = 2;
            txtEngCFG8.Text = "";
            // 
            // label14
            // 
            label14.Font = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Bold, GraphicsUnit.Point, ((0)));
            label14.Location = new Point(13, 180);
            label14.Name = "label14";
            label14.Size = new Size(251, 21);
            label14.TabIndex = 96;
            label14.Text = "Engine Cooldown Time (s)";
            // 
            // txtEngCFG7
            // 
            txtEngCFG7.BackColor = Color.FromArgb(255, 192, 192);
            txtEngCFG7.Font = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Bold, GraphicsUnit.Point, ((0)));
            txtEngCFG7.Location = new Point(267, 153);
            txtEngCFG7.Name = "txtEngCFG7";
            txtEngCFG7.Size = new Size(80, 22);
            txtEngCFG7.TabIndex = 1;
            txtEngCFG7.Text = "";
            // 
            // txtRunTimer
            // 
            txtRunTimer.BackColor = Color.FromArgb(255, 192, 192);
            txtRunTimer.Font = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Bold, GraphicsUnit.Point, ((0)));
            txtRunTimer.Location = new Point(267, 208);
            txtRunTimer.Name = "txtRunTimer";
            txtRunTimer.Size = new Size(80, 22);
            txtRunTimer.TabIndex = 3;
            txtRunTimer.Text = "";
            // 
            // label21
            // 
            label21.Font = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Bold, GraphicsUnit.Point, ((0)));
            label21.Location = new Point(13, 153);
            label21.Name = "label21";
            label21.Size = new Size(251, 20);
            label21.TabIndex = 93;
            label21.Text = "Engine Warmup time (s)";
            label21.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // label3
            // 
            label3.Font = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Bold, GraphicsUnit.Point, ((0)));
            label3.Location = new Point(13, 208);
            label3.Name = "label3";
            label3.Size = new Size(251, 21);
            label3.TabIndex = 89;
            label3.Text = "Minimum Run Time (mins)";
            // 
            // group_softload
            // 
            group_softload.Controls.Add(txt_Ramptime);
            group_softload.Controls.Add(txt_Load_perct);
            group_softload.Controls.Add(label7);
            group_softload.Controls.Add(label18);
            group_softload.Font = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Bold, GraphicsUnit.Point, ((0)));
            group_softload.Location = new Point(373, 146);
            group_softload.Name = "group_softload";
            group_softload.Size = new Size(374, 83);
            group_softload.TabIndex = 8;
            group_softload.TabStop = false;
            group_softload.Text = "Softloading";
            // 
            // txt_Ramptime
            // 
            txt_Ramptime.BackColor = Color.FromArgb(255, 192, 192);
            txt_Ramptime.Font = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Bold, GraphicsUnit.Point, ((0)));
            txt_Ramptime.Location = new Point(287, 49);
            txt_Ramptime.Name = "txt_Ramptime";
            txt_Ramptime.Size = new Size(73, 22);
            txt_Ramptime.TabIndex = 1;
            txt_Ramptime.Text = "";
            // 
            // txt_Load_perct
            // 
            txt_Load_perct.BackColor = Color.FromArgb(255, 192, 192);
            txt_Load_perct.Font = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Bold, GraphicsUnit.Point, ((0)));
            txt_Load_perct.Location = new Point(287, 21);
            txt_Load_perct.Name = "txt_Load_perct";
            txt_Load_perct.Size = new Size(73, 22);
            txt_Load_perct.TabIndex = 0;
            txt_Load_perct.Text = "";
            // 
            // label7
            // 
            label7.Font = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Bold, GraphicsUnit.Point, ((0)));
            label7.Location = new Point(13, 49);
            label7.Name = "label7";
            label7.Size = new Size(200, 15);
            label7.TabIndex = 83;
            label7.Text = "Ramp time for transfer (s)";
            // 
            // label18
            // 
            label18.Font = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Bold);
            label18.Location = new Point(13, 21);
            label18.Name = "label18";
            label18.Size = new Size(267, 24);
            label18.TabIndex = 80;
            label18.Text = "Transfer at this percentage of load (%)";
            // 
            // groupBox5
            // 
            groupBox5.Controls.Add(track_Load_F);
            groupBox5.Controls.Add(track_Load_V);
            groupBox5.Controls.Add(lbl_LoadF_value);
            groupBox5.Controls.Add(lbl_LoadF_max);
            groupBox5.Controls.Add(lbl_LoadF_min);
            groupBox5.Controls.Add(label17);
            groupBox5.Controls.Add(lbl_LoadV_value);
            groupBox5.Controls.Add(lbl_LoadV_max);
            groupBox5.Controls.Add(lbl_loadV_min);
            groupBox5.Controls.Add(label13);
            groupBox5.Font = new Font("Microsoft Sans Serif", 10.2F, FontStyle.Bold, GraphicsUnit.Point, ((0)));
            groupBox5.Location = new Point(7, 14);
            groupBox5.Name = "groupBox5";
            groupBox5.Size = new Size(373, 118);
            groupBox5.TabIndex = 0;
            groupBox5.TabStop = false;
            // 
            // track_Load_F
            // 
            track_Load_F.BackColor = Color.FromArgb(255, 192, 192);
            track_Load_F.Location = new Point(220, 35);
            track_Load_F.Maximum = 90;
            track_Load_F.Minimum = 80;
            track_Load_F.Name = "track_Load_F";
            track_Load_F.Size = new Size(112, 42);
            track_Load_F.TabIndex = 2;
            track_Load_F.TickStyle = TickStyle.Both;
            track_Load_F.Value = 80;
            track_Load_F.ValueChanged += track_Load_F_ValueChanged;
            // 
            // track_Load_V
            // 
            track_Load_V.BackColor = Color.FromArgb(255, 192, 192);
            track_Load_V.Location = new Point(40, 38);
            track_Load_V.Maximum = 95;
            track_Load_V.Minimum = 85;
            track_Load_V.Name = "track_Load_V";
            track_Load_V.Size = new Size(112, 42);
            track_Load_V.TabIndex = 1;
            track_Load_V.TickStyle = TickStyle.Both;
            track_Load_V.Value = 85;
            track_Load_V.ValueChanged += track_Load_V_ValueChanged;
            // 
            // lbl_LoadF_value
            // 
            lbl_LoadF_value.Font = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Bold);
            lbl_LoadF_value.Location = new Point(247, 87);
            lbl_LoadF_value.Name = "lbl_LoadF_value";
            lbl_LoadF_value.Size = new Size(66, 23);
            lbl_LoadF_value.TabIndex = 73;
            // 
            // lbl_LoadF_max
            // 
            lbl_LoadF_max.Font = new Font("Microsoft Sans Serif", 7.8F, FontStyle.Regular, GraphicsUnit.Point, ((0)));
            lbl_LoadF_max.Location = new Point(340, 46);
            lbl_LoadF_max.Name = "lbl_LoadF_max";
            lbl_LoadF_max.Size = new Size(27, 24);
            lbl_LoadF_max.TabIndex = 72;
            lbl_LoadF_max.Text = "95%";
            // 
            // lbl_LoadF_min
            // 
            lbl_LoadF_min.Font = new Font("Microsoft Sans Serif", 7.8F, FontStyle.Regular, GraphicsUnit.Point, ((0)));
            lbl_LoadF_min.Location = new Point(193, 46);
            lbl_LoadF_min.Name = "lbl_LoadF_min";
            lbl_LoadF_min.Size = new Size(32, 24);
            lbl_LoadF_min.TabIndex = 71;
            lbl_LoadF_min.Text = "75%";
            // 
            // label17
            // 
            label17.Font = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Bold, GraphicsUnit.Point, ((0)));
            label17.Location = new Point(200, 14);
            label17.Name = "label17";
            label17.Size = new Size(160, 24);
            label17.TabIndex = 70;
            label17.Text = "Load Accept Frequency";
            // 
            // lbl_LoadV_value
            // 
            lbl_LoadV_value.Font = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Bold);
            lbl_LoadV_value.Location = new Point(60, 87);
            lbl_LoadV_value.Name = "lbl_LoadV_value";
            lbl_LoadV_value.Size = new Size(73, 23);
            lbl_LoadV_value.TabIndex = 69;
            // 
            // lbl_LoadV_max
            // 
            lbl_LoadV_max.Font = new Font("Microsoft Sans Serif", 7.8F, FontStyle.Regular, GraphicsUnit.Point, ((0)));
            lbl_LoadV_max.Location = new Point(153, 46);
            lbl_LoadV_max.Name = "lbl_LoadV_max";
            lbl_LoadV_max.Size = new Size(32, 24);
            lbl_LoadV_max.TabIndex = 68;
            // 
            // lbl_loadV_min
            // 
            lbl_loadV_min.Font = new Font("Microsoft Sans Serif", 7.8F, FontStyle.Regular, GraphicsUnit.Point, ((0)));
            lbl_loadV_min.Location = new Point(7, 46);
            lbl_loadV_min.Name = "lbl_loadV_min";
            lbl_loadV_min.Size = new Size(32, 24);
            lbl_loadV_min.TabIndex = 67;
            // 
            // label13
            // 
            label13.Font = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Bold, GraphicsUnit.Point, ((0)));
            label13.Location = new Point(40, 14);
            label13.Name = "label13";
            label13.Size = new Size(143, 24);
            label13.TabIndex = 66;
            label13.Text = "Load Accept Voltage";
            // 
            // frmTransferSwitch_CFG
            // 
            AutoScaleBaseSize = new Size(5, 13);
            ClientSize = new Size(773, 568);
            Controls.Add(group_common);
            Controls.Add(group_indiv);
            KeyPreview = true;
            Name = "frmTransferSwitch_CFG";
            helpProvider1.SetShowHelp(this, true);
            Text = FORM_TITLE;
            Closing += frmTransferSwitch_CFG_Closing;
            Load += frmTransferSwitch_CFG_Load;
            KeyUp += frmTransferSwitch_CFG_KeyUp;
            group_indiv.ResumeLayout(false);
            groupBox3.ResumeLayout(false);
            group_Type.ResumeLayout(false);
            groupBox4.ResumeLayout(false);
            group_common.ResumeLayout(false);
            group_softload.ResumeLayout(false);
            groupBox5.ResumeLayout(false);
            ((ISupportInitialize)(track_Load_F)).EndInit();
            ((ISupportInitialize)(track_Load_V)).EndInit();
            ResumeLayout(false);
        }

        #endregion

        /// <summary>
        /// Sets the slider ranges and labels, makes the text boxes read-only at low security level,
        /// and adjusts softloading, battery display and title to clsGlobal.panelType.
        /// </summary>
        private void init()
        {
            // The range must be set before any Value is assigned, because a TrackBar throws on a
            // Value outside Minimum..Maximum.
            track_Load_V.Minimum = LOAD_V_MIN;
            track_Load_V.Maximum = LOAD_V_MAX;

            track_Load_F.Minimum = LOAD_F_MIN;
            track_Load_F.Maximum = LOAD_F_MAX;
            lbl_loadV_min.Text = track_Load_V.Minimum + strUnit;
            lbl_LoadV_max.Text = track_Load_V.Maximum + strUnit;

            lbl_LoadF_min.Text = track_Load_F.Minimum + strUnit;
            lbl_LoadF_max.Text = track_Load_F.Maximum + strUnit;

            // Shows the one-based switch number, so index 0 appears as "1".
            txtSwitchlNo_Goto.Text = (selected_switch_number + 1).ToString();
            // This value, and the one set for panelType above 9, are overwritten by the panelType
            // 10/11/other branch below, so only panel type 10 ends with the softloading group
            // enabled.
            group_softload.Enabled = clsGlobal.hasSoftloading();

            //security
            if (clsGlobal.secu_level < 1)
            {
                // With secu_level below 1, only these text boxes become read-only; the sliders,
                // radio buttons and check boxes stay editable.
                txtIntDelay.ReadOnly = true;
                txtRunTimer.ReadOnly = true;
                txtReturn.ReadOnly = true;
                txtSBT.ReadOnly = true;
                txtTDNTime.ReadOnly = true;
                txtU_Cal.ReadOnly = true;
                txtG_Cal.ReadOnly = true;
                txtCT.ReadOnly = true;
                txtEngCFG7.ReadOnly = true;
                txtEngCFG8.ReadOnly = true;
                txtSBT.ReadOnly = true;
                txtNomVolts.ReadOnly = true;
                txtDeviation.ReadOnly = true;
                txtNeg_Deviation.ReadOnly = true;
                txtHysteresis.ReadOnly = true;
            }

            // b_SC decides whether OnRead_volts decodes the battery voltage, and the battery
            // labels are greyed to match.
            if (clsGlobal.panelType > 9) //25p7
            {
                b_SC = true;
                group_softload.Enabled = true;
                lbl_BV.Enabled = lblBat.Enabled = false;
            }

            else
            {
                b_SC = false;
                group_softload.Enabled = false;
                lbl_BV.Enabled = lblBat.Enabled = true;
            }
            // Type 11 and type 10 get their own titles, and type 10 also disables the TDN transfer
            // choice. The title set here is later replaced by the one OnRead_volts builds from the
            // polled data.
            if (clsGlobal.panelType == 11)
            {
                group_softload.Enabled = false;
                Text = " Transfer Switch (HTS) Configuration";
            }
            else if (clsGlobal.panelType == 10)
            {
                group_softload.Enabled = true;
                radTDN.Enabled = false;
                Text = " Transfer Switch (STS) Configuration";
            }
            else
            {
                group_softload.Enabled = false;
                Text = " Transfer Switch Configuration";
            }
        }

        /// <summary>
        /// Sets a one-second interval and attaches the tick handler. It is called once from Load;
        /// calling it again would attach the handler a second time.
        /// </summary>
        private void timer_init()
        {
            cal_v_timer.Interval = 1000;
            cal_v_timer.Tick += cal_v_timer_Tick;
        }

        /// <summary>
        /// Starts or stops polling to match v_timer_on. Stopping also detaches any OnRead_volts
        /// handlers still waiting, so a late reply does not update the form.
        /// </summary>
        private void timer_on()
        {
            if (v_timer_on)
            {
                cal_v_timer.Start();
            }
            else
            {
                cal_v_timer.Stop();
                release_res();
            }
        }

        /// <summary>
        /// Puts the built-in default percentages and timer values into the controls, then calls
        /// update_display.
        /// </summary>
        private void load_default()
        {
            track_Load_V.Value = LOAD_V_DEF;
            track_Load_F.Value = LOAD_F_DEF;

            txtIntDelay.Text = DELAY_TIMER_DEF.ToString();

            txtRunTimer.Text = RUN_TIMER_DEF.ToString();

            txtReturn.Text = RETURN_TIMER_DEF.ToString();

            txtSBT.Text = SBT_TIMER_DEF.ToString();

            update_display();
        }

        /// <summary>
        /// Sets the switch block length, reads all panel data when connected, fills the controls
        /// and starts polling. The reads must come before update_display, which computes the slider
        /// percentages from the regulator and governor targets.
        /// </summary>
        private void frmTransferSwitch_CFG_Load(object sender, EventArgs e)
        {
            // With 8 switches the whole transfer_switch_array is transferred; otherwise the
            // shorter total_byte_4SW length is used.
            if (clsGlobal.Real_Max_SW_Num == 8)
            {
                SW_byte_len = clsGlobal.Transfer_switch.transfer_switch_array.Length;
            }
            else
            {
                SW_byte_len = clsGlobal.Transfer_switch.total_byte_4SW;
            }

            // Offline, the controls show whatever is already in the clsGlobal objects, for example
            // values loaded from a file.
            if (clsGlobal._connect > 0)
            {
                get_setting();

                Get_Regulator_Config();

                GetEngData();
                Get_gov_targetHz();
                Get_eng_W_C_timer();
            }
            update_display();

            // Marks the form as loaded before polling starts.
            b_SW_loaded = true;

            // The timer is started only after the controls are filled, so the first poll updates a
            // form that already shows data.
            timer_init();
            v_timer_on = true;
            timer_on();
        }

        /// <summary>
        /// Reads the switch block from _Exercise_Control_Struct into transfer_switch_array: num_max
        /// chunks of 64 bytes, then num_rest bytes. Each read blocks the calling thread for about
        /// 400 ms.
        /// </summary>
        public void get_setting()
        {
            const int res_len = 64;
            byte[] Tx_Buffer;
            // Computes num_max and num_rest from SW_byte_len; for example 150 bytes gives two
            // 64-byte chunks and 22 bytes left over.
            get_SW_len();

            // Chunk i is read from address temp_addr + i*64 and copied to array offset i*64, so
            // the panel block and the local array keep the same layout.
            var temp_addr = clsModbus.curraddr("_Exercise_Control_Struct");

            for (int i = 0; i < num_max; i++)
            {
                // The last argument 1 makes this call a read; the writes in this form pass 2
                // together with a data buffer.
                clsGlobal.Modbus_comm.verReadWrite(clsGlobal.curSID, (uint)(temp_addr + i*64), res_len, 1);
                System.Threading.Thread.Sleep(400);

                // A chunk is used only when more than 64 bytes have arrived; the payload is copied
                // from byte 5 of the response.
                if (clsGlobal.Modbus_comm.clsComm.InBufferCount > res_len)
                {
                    Tx_Buffer = (byte[]) clsGlobal.Modbus_comm.clsComm.Input;
                    if (clsGlobal.Modbus_comm.IsValidResp(Tx_Buffer, clsGlobal.curSID) == 0)
                        Array.Copy(Tx_Buffer, 5, clsGlobal.Transfer_switch.transfer_switch_array, i*res_len, res_len);
                    else
                    {
                        // An invalid reply gets one more read of the same chunk. If that also
                        // fails, the chunk's bytes in the array stay as they were.
                        clsGlobal.Modbus_comm.verReadWrite(clsGlobal.curSID, (uint)(temp_addr + i*64), res_len, 1);
                        System.Threading.Thread.Sleep(400);
                        if (clsGlobal.Modbus_comm.clsComm.InBufferCount > res_len)
                        {
                            Tx_Buffer = (byte[]) clsGlobal.Modbus_comm.clsComm.Input;
                            if (clsGlobal.Modbus_comm.IsValidResp(Tx_Buffer, clsGlobal.curSID) == 0)
                                Array.Copy(Tx_Buffer, 5, clsGlobal.Transfer_switch.transfer_switch_array, i*res_len,
                                           res_len);
                        }
                    }
                }
            }
            System.Threading.Thread.Sleep(100);
            // Reads the leftover bytes after the full chunks, at address temp_addr + num_max*64.
            clsGlobal.Modbus_comm.verReadWrite(clsGlobal.curSID, (uint)(temp_addr + num_max * 64), (byte)num_rest, 1);
            System.Threading.Thread.Sleep(400);
            if (clsGlobal.Modbus_comm.clsComm.InBufferCount > num_rest)
            {
                Tx_Buffer = (byte[]) clsGlobal.Modbus_comm.clsComm.Input;
                if (clsGlobal.Modbus_comm.IsValidResp(Tx_Buffer, clsGlobal.curSID) == 0)
                    Array.Copy(Tx_Buffer, 5, clsGlobal.Transfer_switch.transfer_switch_array, num_max*res_len, num_rest);
            }
        }

        /// <summary>
        /// Fills the controls from the shared data for the selected switch, plus the common engine,
        /// regulator and governor values.
        /// </summary>
        private void update_display()
        {
            // Turns absolute load-accept values into percentages; for example 432 V on a 480 V
            // target gives 100*432/480 = 90. A zero target leaves the previous percentage in
            // place.
            if (clsGlobal.reg.Target_Volts != 0)
            {
                cur_loadV = (ushort) ((100*clsGlobal.eng.Load_Accept_Voltage/clsGlobal.reg.Target_Volts));
            }
            if (clsGlobal.gov.Target_Hz != 0)
            {
                cur_loadF = (ushort) ((100*clsGlobal.eng.Load_Accept_Frequency/clsGlobal.gov.Target_Hz));
            }

            // Clamps the percentages to the slider ranges, because a TrackBar Value outside its
            // Minimum..Maximum throws.
            if (cur_loadV < LOAD_V_MIN)
                cur_loadV = LOAD_V_MIN;
            if (cur_loadV > LOAD_V_MAX)
                cur_loadV = LOAD_V_MAX;
            if (cur_loadF < LOAD_F_MIN)
                cur_loadF = LOAD_F_MIN;
            if (cur_loadF > LOAD_F_MAX)
                cur_loadF = LOAD_F_MAX;

            // Assigning Value raises ValueChanged, which also updates the percentage labels.
            track_Load_V.Value = cur_loadV;
            track_Load_F.Value = cur_loadF;

            // Every per-switch array is indexed with selected_switch_number, so it must be lower
            // than the array lengths.
            txtRunTimer.Text = clsGlobal.Transfer_switch.min_run_time[selected_switch_number].ToString();

            txtDeviation.Text = clsGlobal.Transfer_switch.deviation[selected_switch_number].ToString();
            txtNeg_Deviation.Text = clsGlobal.Transfer_switch.neg_deviation[selected_switch_number].ToString();
            txtHysteresis.Text = clsGlobal.Transfer_switch.hysteresis[selected_switch_number].ToString();
            txtReturn.Text = clsGlobal.Transfer_switch.return_to_util_time[selected_switch_number].ToString();
            txtIntDelay.Text = clsGlobal.Transfer_switch.line_interrupt_delay[selected_switch_number].ToString();

            txtSBT.Text = clsGlobal.Transfer_switch.signal_b4_xfer_delay[selected_switch_number].ToString();
            // The TDN delay is stored in tenths of a second, so 15 is shown as "1.5".
            txtTDNTime.Text =
                (Math.Round(clsGlobal.Transfer_switch.tdn_timer[selected_switch_number]/10.0, 1))
                    .ToString("#####0.0");
            // Calibration counts are divided by 1024 and shown to four places; for example 922
            // shows as 0.9004.
            txtU_Cal.Text =
                (Math.Round((clsGlobal.Transfer_switch.util_calibration[selected_switch_number]/1024.0), 4))
                    .ToString("#####0.0000");
            txtG_Cal.Text =
                (Math.Round((clsGlobal.Transfer_switch.gen_calibration[selected_switch_number]/1024.0), 4))
                    .ToString("#####0.0000");
            txtCT.Text = clsGlobal.Transfer_switch.CT_Ratio[selected_switch_number].ToString();
            // Sets the transfer type radios, the TDN-on-sync-failure box, the connected box and,
            // when offline, the switch type radios from the type word's bits.
            get_type_display_bit_map(clsGlobal.Transfer_switch.ext_xfer_type[selected_switch_number]);

            lbl_LoadV_value.Text = track_Load_V.Value + strUnit;
            lbl_LoadF_value.Text = track_Load_F.Value + strUnit;

            // Shows the common values, which are the same whichever switch is selected.
            update_extra_display();

            // enable STS, SC
            if (group_softload.Enabled)
                STS_set_inphase();
        }

        /// <summary>
        /// Copies the nominal volts, engine warmup and cooldown times, and softloading percent and
        /// ramp time from clsGlobal into their boxes.
        /// </summary>
        private void update_extra_display()
        {
            txtNomVolts.Text = clsGlobal.reg.Target_Volts.ToString();

            txtEngCFG7.Text = clsGlobal.eng.Warm_Time.ToString();

            txtEngCFG8.Text = clsGlobal.eng.Cool_Time.ToString();

            txt_Load_perct.Text = clsGlobal.reg.STS_Xfer_Percent.ToString();
            txt_Ramptime.Text = clsGlobal.reg.STS_Xfer_Ramp_Time.ToString();
        }

        #endregion

        #region Private function and procedure

        private void btnClose_Click(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Keeps the value label under the slider in step while the user drags it.
        /// </summary>
        private void track_Load_V_ValueChanged(object sender, EventArgs e)
        {
            lbl_LoadV_value.Text = track_Load_V.Value + strUnit;
        }

        private void track_Load_F_ValueChanged(object sender, EventArgs e)
        {
            lbl_LoadF_value.Text = track_Load_F.Value + strUnit;
        }

        /// <summary>
        /// Stops polling and disables Apply and Close, checks the inputs, then either writes to the
        /// connected panel or saves offline part files. The buttons and polling are restored in
        /// both cases.
        /// </summary>
        private void btnApply_Click(object sender, EventArgs e)
        {
            // Stopping the timer here also removes any OnRead_volts handler still waiting, so a
            // poll reply is not mixed into the write replies.
            v_timer_on = false;
            timer_on();
            btnApply.Enabled = false;
            btnClose.Enabled = false;

            // check_limit returns 0 when all checks pass. Any other result skips both the write
            // and the save, but still runs the re-enable steps below.
            if (check_limit() == 0)
            {
                if (clsGlobal._connect > 0)
                {
                    // Nothing is sent to the panel unless update_ram parsed every box without an
                    // exception.
                    if (update_ram())
                    {
                        // The order is: switch block, then regulator block, then engine timer
                        // block. Each of these writes data that update_ram just refreshed.
                        write_panel();
                        update_Target_Volts();
                        update_eng_W_C_timer();

                        // Refreshes clsGlobal.ext_SW_comm_enable. When it is false afterwards,
                        // clsGlobal.Tools.set_start is called with three zeros.
                        clsGlobal.get_ext_SW_comm_flag();
                        if (!(clsGlobal.ext_SW_comm_enable))
                            clsGlobal.Tools.set_start(0, 0, 0);
                    }
                }
                else
                {
                    // Offline, the edits are kept in memory and both the transfer switch part and
                    // the engine/governor/AVR part are saved under the offline file's serial
                    // number and description.
                    update_ram();
                    //offline Add file
                    frmFileTransfer offlineFile = new frmFileTransfer();
                    offlineFile.save_part_file(clsGlobal.offline_file_serial_no,
                                               clsGlobal.offline_file_description,
                                               frmFileTransfer.save_part_file_id.Transfer_switch);

                    offlineFile.save_part_file(clsGlobal.offline_file_serial_no,
                                               clsGlobal.offline_file_description,
                                               frmFileTransfer.save_part_file_id.eng_gov_avr);

                    offlineFile.Dispose();
                }
            }
            // Runs on every path, including a failed check, so the form never stays locked.
            btnApply.Enabled = true;
            btnClose.Enabled = true;

            v_timer_on = true;
            timer_on();
        }

        /// <summary>
        /// Sets one element of arr in place and returns the same array reference. The caller's
        /// assignment of the result back to the same field leaves that field pointing at the same
        /// array.
        /// </summary>
        private ushort[] update_ushort_arr(ushort data, ushort[] arr, int num_selcted)
        {
            ushort[] temp;
            temp = arr;
            temp[num_selcted] = data;

            return temp;
        }

        private byte[] update_byte_arr(byte data, byte[] arr, int num_selcted)
        {
            byte[] temp;
            temp = arr;
            temp[num_selcted] = data;

            return temp;
        }

        /// <summary>
        /// Parses the controls into the clsGlobal objects and returns true. Any parse or conversion
        /// exception shows its message and stack trace and returns false; values already assigned
        /// before the failing step keep their new values.
        /// </summary>
        private bool update_ram()
        {
            try
            {
                double temp;
                // Deviation, negative deviation, hysteresis and minimum run time are common
                // settings, so the same values go to every switch index. The fields below the loop
                // go only to the selected switch.
                for (int i = 0; i < clsGlobal.Real_Max_SW_Num; i++)
                {
                    clsGlobal.Transfer_switch.deviation = update_ushort_arr(Convert.ToUInt16(txtDeviation.Text),
                                                                            clsGlobal.Transfer_switch.deviation, i);
                    clsGlobal.Transfer_switch.neg_deviation = update_ushort_arr(Convert.ToUInt16(txtNeg_Deviation.Text),
                                                                                clsGlobal.Transfer_switch.neg_deviation,
                                                                                i);
                    clsGlobal.Transfer_switch.hysteresis = update_ushort_arr(Convert.ToUInt16(txtHysteresis.Text),
                                                                             clsGlobal.Transfer_switch.hysteresis, i);
                    clsGlobal.Transfer_switch.min_run_time = update_byte_arr(byte.Parse(txtRunTimer.Text),
                                                                             clsGlobal.Transfer_switch.min_run_time, i);
                }
                // Turns the slider percentage back into an absolute value; for example a target of
                // 60 and a slider at 90 gives 60*90/100 = 54.
                clsGlobal.eng.Load_Accept_Frequency = (ushort) ((clsGlobal.gov.Target_Hz*track_Load_F.Value/100));
                // Uses the nominal volts from the text box rather than the stored target, so a new
                // nominal voltage and the slider are applied together; for example 480*90/100 =
                // 432.
                clsGlobal.eng.Load_Accept_Voltage =
                    (ushort) ((Convert.ToUInt16(txtNomVolts.Text)*track_Load_V.Value/100));

                // byte.Parse throws for text above 255 or below 0, which lands in the catch below.
                clsGlobal.Transfer_switch.line_interrupt_delay = update_byte_arr(byte.Parse(txtIntDelay.Text),
                                                                                 clsGlobal.Transfer_switch.
                                                                                     line_interrupt_delay,
                                                                                 selected_switch_number);
                clsGlobal.Transfer_switch.return_to_util_time = update_byte_arr(byte.Parse(txtReturn.Text),
                                                                                clsGlobal.Transfer_switch.
                                                                                    return_to_util_time,
                                                                                selected_switch_number);
                clsGlobal.Transfer_switch.signal_b4_xfer_delay = update_byte_arr(
                    byte.Parse(txtSBT.Text),
                    clsGlobal.Transfer_switch.
                        signal_b4_xfer_delay,
                    selected_switch_number);
                // Rebuilds the type word from the radios and check boxes while keeping its other
                // bits.
                clsGlobal.Transfer_switch.ext_xfer_type = update_ushort_arr(set_type_bit_struct(),
                                                                            clsGlobal.Transfer_switch.ext_xfer_type,
                                                                            selected_switch_number);
                clsGlobal.Transfer_switch.CT_Ratio = update_ushort_arr(ushort.Parse(txtCT.Text),
                                                                       clsGlobal.Transfer_switch.CT_Ratio,
                                                                       selected_switch_number);
                // Stores the TDN delay in tenths of a second. The cast truncates, so "1.55" gives
                // 15.5, stored as 15.
                temp = (double.Parse(txtTDNTime.Text)*10.0);
                clsGlobal.Transfer_switch.tdn_timer = update_ushort_arr((ushort) (temp),
                                                                        clsGlobal.Transfer_switch.tdn_timer,
                                                                        selected_switch_number);
                // Rounds the calibration factor to 1/1024 counts; for example 0.9 gives 921.6,
                // rounded to 922.
                temp = (Math.Round(double.Parse(txtU_Cal.Text)*1024.0));
                clsGlobal.Transfer_switch.util_calibration = update_ushort_arr((ushort) (temp),
                                                                               clsGlobal.Transfer_switch.
                                                                                   util_calibration,
                                                                               selected_switch_number);
                temp = (Math.Round(double.Parse(txtG_Cal.Text)*1024.0));
                clsGlobal.Transfer_switch.gen_calibration = update_ushort_arr((ushort) (temp),
                                                                              clsGlobal.Transfer_switch.
                                                                                  gen_calibration,
                                                                              selected_switch_number);
                // Stores the nominal volts and softloading values, then patches the raw engine
                // timer buffer. Both steps run after the load-accept values above, so the buffer
                // holds the new values.
                update_Target_Volts_ram();
                update_eng_W_C_timer_ram();
            }
            catch (Exception e)
            {
                // The exception is shown with its stack trace. Returning false keeps Apply from
                // writing to the panel.
                MessageBox.Show(e.Message + "\r\n" + e.StackTrace, "Error!", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Reads the type word's bits into the controls. Bit 0 set means TDN and clear means
        /// Inphase; bit 3 is TDN on sync failure; bit 1 set means CTTS; bit 4 means connected.
        /// </summary>
        private void get_type_display_bit_map(ushort type_val)
        {
            // Checking a radio raises the CheckedChanged handlers, which also set whether the
            // TDN-on-sync-failure box is enabled.
            if ((type_val & 1) == 0)
            {
                radInphase.Checked = true;

                // Bit 3 is shown only for Inphase transfers; under TDN the box is forced off.
                if ((type_val & (1 << 3)) == 0)
                {
                    chk_TDN_synch.Checked = false;
                }

                else
                {
                    chk_TDN_synch.Checked = true;
                }
            }
            else
            {
                // Under TDN the sync-failure option is cleared and greyed, as
                // radTDN_CheckedChanged also does.
                radTDN.Checked = true;


                chk_TDN_synch.Checked = false;
                chk_TDN_synch.Enabled = false;
            }

            // Keeps only bit 1, so the value is either 0 or 2.
            sw_type_save = (ushort) (type_val & (1 << 1));

            // When connected, the switch type radios are driven by the live poll in
            // display_sw_type, not by the stored word.
            if (clsGlobal._connect == 0)
            {
                if ((type_val & (1 << 1)) == 0)

                    radOTTS.Checked = true;

                else
                    radCTTS.Checked = true;
            }

            // The TDN delay box is editable when TDN is chosen or TDN on sync failure is ticked;
            // check_limit checks it only while it is enabled.
            txtTDNTime.Enabled = radTDN.Checked | chk_TDN_synch.Checked;

            // Bit 4 drives the Switch Connected box; for example a word of 0x0012 ticks it and
            // selects CTTS and Inphase.
            if ((type_val & (1 << 4)) == 0)
                chk_attached.Checked = false;
            else
                chk_attached.Checked = true;
        }

        /// <summary>
        /// Builds the selected switch's type word from the controls. It starts from the stored word
        /// so that bits this form does not use are kept.
        /// </summary>
        private ushort set_type_bit_struct()
        {
            // Example: a stored 0x0012 with TDN chosen, CTTS picked offline and Connected unticked
            // becomes 0x0013 after bits 0 and 1, then 0x0003 once bit 4 is cleared.
            ushort type = clsGlobal.Transfer_switch.ext_xfer_type[selected_switch_number];

            // TDN sets bit 0 and always clears bit 3, since the sync-failure option applies only
            // to Inphase.
            if (radTDN.Checked)
            {
                type |= 0x01;
                type &= unchecked ((ushort) (~(1 << 3)));
            }
            else
            {
                type &= unchecked ((ushort) (~0x01));
                // Also re-enables the sync-failure box as a side effect of building the word.
                chk_TDN_synch.Enabled = true;
                if (chk_TDN_synch.Checked == true)
                    type |= (ushort) (1 << 3);
                else
                    type &= unchecked ((ushort) (~(1 << 3)));
            }

            // Offline, the user's CTTS/OTTS choice sets bit 1.
            if (clsGlobal._connect == 0)
            {
                if (radCTTS.Checked)
                {
                    type |= 0x02;
                }
                else
                {
                    type &= unchecked ((ushort) (~(1 << 1)));
                }
            }
            else //remote
            {
                // When connected, bit 1 follows the switch type from the last live poll, not the
                // radio buttons.
                if (cur_sw_type != 0)
                    type |= 0x02;
                else
                    type &= unchecked ((ushort) (~(1 << 1)));
            }

            // Bit 4 follows the Switch Connected box.
            if (chk_attached.Checked)
                type |= (1 << 4);
            else
                type &= unchecked ((ushort) (~(1 << 4)));

            // update_ram stores this word only at selected_switch_number.
            return type;
        }

        /// <summary>
        /// Fills SW_byte_len if it is still 0, then splits it into full 64-byte chunks and a
        /// remainder. For example 290 bytes gives num_max 4 and num_rest 34.
        /// </summary>
        public void get_SW_len()
        {
            // The same rule as in the Load handler, so get_setting and write_panel also work if
            // they are called before Load has set the length.
            if (SW_byte_len == 0)
            {
                if (clsGlobal.Real_Max_SW_Num == 8)
                {
                    SW_byte_len = clsGlobal.Transfer_switch.transfer_switch_array.Length;
                }
                else
                {
                    SW_byte_len = clsGlobal.Transfer_switch.total_byte_4SW;
                }
            }

            // (1*64) equals 64, the chunk size used by get_setting and write_panel.
            num_max = SW_byte_len/(1*64);
            num_rest = SW_byte_len%(1*64);
        }

        /// <summary>
        /// Writes transfer_switch_array back to _Exercise_Control_Struct with the same chunking as
        /// get_setting. It does nothing when clsGlobal.HasTransferSwitch() is false.
        /// </summary>
        public void write_panel()
        {
            const int res_len = 64;
            int ret_cnt = 0;

            byte[] Tx_Buffer;

            // Calibration clicks also reach the panel through this method, by way of write_cal, so
            // each click sends the whole switch block.
            if (clsGlobal.HasTransferSwitch())
            {
                get_SW_len();

                var temp_addr = clsModbus.curraddr("_Exercise_Control_Struct");

                // temp is reused for every chunk; Array.Copy refills all 64 bytes before each
                // send.
                byte[] temp = new byte[res_len];
                for (int i = 0; i < num_max; i++)
                {
                    Array.Copy(clsGlobal.Transfer_switch.transfer_switch_array, i*res_len, temp, 0, res_len);
                    // Resends while IsValidResp reports an invalid reply and ret_cnt is below 10.
                    // Each try waits 200 ms.
                    do
                    {
                        clsGlobal.Modbus_comm.verReadWrite(clsGlobal.curSID, (uint)(temp_addr + i * 64), res_len, 2, temp);
                        System.Threading.Thread.Sleep(200);
                        Tx_Buffer = (byte[]) clsGlobal.Modbus_comm.clsComm.Input;
                        ret_cnt++;
                    } while ((clsGlobal.Modbus_comm.IsValidResp(Tx_Buffer, clsGlobal.curSID) != 0) && (ret_cnt < 10));

                }

                System.Threading.Thread.Sleep(100);

                // The remainder is sent once, at address temp_addr + num_max*64.
                var temp2 = new byte[num_rest];
                Array.Copy(clsGlobal.Transfer_switch.transfer_switch_array, num_max*res_len, temp2, 0, num_rest);
                
                clsGlobal.Modbus_comm.verReadWrite(clsGlobal.curSID, (uint)(temp_addr + num_max * 64), num_rest, 2, temp2);
                System.Threading.Thread.Sleep(200);

                Tx_Buffer = (byte[]) clsGlobal.Modbus_comm.clsComm.Input;
            }
        }

        /// <summary>
        /// Runs the single-field range checks in order and stops at the first failure with a
        /// message, returning 1. If all pass, the cross-field checks in chk_limit decide between 0
        /// and 1.
        /// </summary>
        private byte check_limit()
        {
            // When bSecuCheck is false, even chk_limit is skipped.
            if (!bSecuCheck)
                return 0;

            try
            {
                // The clsGlobal.Tools Limit_check_* calls take the text and an inclusive range. An
                // exception thrown inside them is caught below and also returns 1.
                if (!(clsGlobal.Tools.Limit_check_ushort(txtEngCFG7.Text, 0, 1200)))
                {
                    MessageBox.Show("The range of 'Engine Warmup time' is 0 - 1200 (s)", "Out of range",
                                    MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return (1);
                }

                if (!(clsGlobal.Tools.Limit_check_ushort(txtNomVolts.Text, 100, 1000)))
                {
                    MessageBox.Show("The range of 'Nominal Voltage' is 100 - 1000(Vrms)", "Out of range",
                                    MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return (1);
                }

                if (!(clsGlobal.Tools.Limit_check_short(txtIntDelay.Text, 0, 60)))
                {
                    MessageBox.Show("'Line interruption delay 0 -- 60' Out of range", "Out of range",
                                    MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return (1);
                }

                if (!(clsGlobal.Tools.Limit_check_short(txtRunTimer.Text, RUN_TIMER_MIN, RUN_TIMER_MAX)))
                {
                    MessageBox.Show("'Minimum Run Time 5 -- 30' Out of range", "Out of range", MessageBoxButtons.OK,
                                    MessageBoxIcon.Warning);
                    return (1);
                }

                if (!(clsGlobal.Tools.Limit_check_short(txtReturn.Text, 1, 30)))
                {
                    MessageBox.Show("'Return to Utility Delay 1 -- 30' Out of range", "Out of range",
                                    MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return (1);
                }
                if (!(clsGlobal.Tools.Limit_check_short(txtSBT.Text, 0, 30)))
                {
                    MessageBox.Show("'Signal before transfer Time 0 -- 30' Out of range", "Out of range",
                                    MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return (1);
                }

                if (!(clsGlobal.Tools.Limit_check_double(txtU_Cal.Text, 0.8, 1.2)))
                {
                    MessageBox.Show("'Utility Calibrate 0.8 -- 1.2' Out of range", "Out of range", MessageBoxButtons.OK,
                                    MessageBoxIcon.Warning);
                    return (1);
                }
                if (!(clsGlobal.Tools.Limit_check_double(txtG_Cal.Text, 0.8, 1.2)))
                {
                    MessageBox.Show("'Generator Calibrate 0.8 -- 1.2' Out of range", "Out of range", MessageBoxButtons.OK,
                                    MessageBoxIcon.Warning);
                    return (1);
                }

                // The TDN delay is checked only while its box is enabled, that is under TDN or
                // with TDN on sync failure ticked.
                if (txtTDNTime.Enabled == true)
                {
                    if (!(clsGlobal.Tools.Limit_check_float(txtTDNTime.Text, 0, 10)))
                    {
                        MessageBox.Show("'TDN Delay 0 -- 10' Out of range", "Out of range", MessageBoxButtons.OK,
                                        MessageBoxIcon.Warning);
                        return (1);
                    }
                }

                // Out-of-range softloading values block Apply only when the group is enabled.
                // Otherwise they are replaced with 70 and 0, so Convert.ToByte in
                // update_Target_Volts_ram will not throw.
                if (!(clsGlobal.Tools.Limit_check_ushort(txt_Load_perct.Text, 0, 95)))
                {
                    if (group_softload.Enabled)
                    {
                        MessageBox.Show("'Transfer at this percentage of load 0 -- 95%' Out of range", "Out of range",
                                        MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        return (1);
                    }
                    // An out-of-range percent also resets the ramp time, even if the ramp time was
                    // within range.
                    txt_Load_perct.Text = "70";
                    txt_Ramptime.Text = "0";
                }

                // When the group is disabled, an out-of-range ramp time is replaced with 0.
                if (!(clsGlobal.Tools.Limit_check_ushort(txt_Ramptime.Text, 0, 100)))
                {
                    if (group_softload.Enabled)
                    {
                        MessageBox.Show("'Ramp time for transfer 0 -- 240' Out of range", "Out of range",
                                        MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        return (1);
                    }
                    txt_Ramptime.Text = "0";
                }
            }
            catch (Exception e)
            {
                MessageBox.Show(e.ToString(), "ERROR", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return (1);
            }

            // chk_limit runs outside the try. It can parse the nominal volts safely because the
            // range check above has already accepted them.
            if (chk_limit())
                return 0;
            else
                return 1;
        }

        /// <summary>
        /// For an unmodified key, shows the security warning. When secu_level is below 1 it also
        /// marks the key handled, so the control does not act on it.
        /// </summary>
        private void Security_warning(object sender, KeyEventArgs e)
        {
            if (!(e.Alt | e.Control | e.Shift))
            {
                warning_msg();
                if (clsGlobal.secu_level < 1)
                    e.Handled = true;
            }
        }

        /// <summary>
        /// The mouse version only shows the warning and does not block the click.
        /// </summary>
        private void Security_warning(object sender, MouseEventArgs e)
        {
            warning_msg();
        }

        /// <summary>
        /// Shows clsGlobal.Security_warning only when secu_level is below 1.
        /// </summary>
        private void warning_msg()
        {
            if (clsGlobal.secu_level < 1)
                MessageBox.Show(clsGlobal.Security_warning, "Security warning", MessageBoxButtons.OK,
                                MessageBoxIcon.Warning);
        }

        /// <summary>
        /// TDN makes the delay box editable and clears and greys the sync-failure option. Leaving
        /// TDN enables that option again.
        /// </summary>
        private void radTDN_CheckedChanged(object sender, EventArgs e)
        {
            txtTDNTime.Enabled = radTDN.Checked | chk_TDN_synch.Checked;
            if (radTDN.Checked)
            {
                chk_TDN_synch.Checked = false;
                chk_TDN_synch.Enabled = false;
            }
            else
                chk_TDN_synch.Enabled = true;
        }

        /// <summary>
        /// Opens the help page whose path the constructor set on the help provider.
        /// </summary>
        private void btnHelp_Click(object sender, EventArgs e)
        {
            Help.ShowHelp(this, helpProvider1.HelpNamespace);
        }
        
        /// <summary>
        /// Prints the report section for one switch through a temporary frmReports and disposes it
        /// afterwards.
        /// </summary>
        private void print_this_form()
        {
            var of = new frmReports();
            int sn;
            // Uses the number in the box when it parses; otherwise the shown switch's one-based
            // number. A typed number is used even if it was never applied.
            of.ReportSectionFlags.TransferSwitch = int.TryParse(txtSwitchlNo_Goto.Text, out sn) ? sn : selected_switch_number + 1;
            of.generate_report();
            of.Print_Report();

            of.Dispose();
        }
        
        private void btnPrint_Click(object sender, EventArgs e)
        {
            print_this_form();
        }

        /// <summary>
        /// The designer sets KeyPreview, so the form sees Print Screen even when a child control
        /// has focus.
        /// </summary>
        private void frmTransferSwitch_CFG_KeyUp(object sender, KeyEventArgs e)
        {
            // Print Screen key prints
            if ((e.KeyCode == Keys.PrintScreen) && !(e.Alt | e.Control | e.Shift))
            {
                print_this_form();
                e.Handled = true;
            }
        }

        #region Report
        /// <summary>
        /// Builds plain-text report lines for one switch or for all of them, from the shared data
        /// rather than the controls, so edits not yet applied are not included.
        /// </summary>
        public static string ReportString(int selector)
        {
            int i;
            int start_index;
            int end_index;
            string output_str = "";

            // A selector of 0 or less reports switches 1 to Real_Max_SW_Num; a selector n reports
            // only index n-1. For example 3 reports only "Switch #3".
            if (selector <= 0)
            {
                start_index = 0;
                end_index = (clsGlobal.Real_Max_SW_Num - 1);
            }
            else
            {
                start_index = (selector - 1);
                end_index = start_index;
            }

            // The same percentage formula as update_display, but without clamping to the slider
            // range. The line is left out when the target is 0.
            if (clsGlobal.reg.Target_Volts != 0)
                output_str += "Load Accept Voltage:  " +
                              (100*clsGlobal.eng.Load_Accept_Voltage/clsGlobal.reg.Target_Volts) + "%\r\n";

            if (clsGlobal.gov.Target_Hz != 0)
                output_str += "Load Accept Frequency:  " +
                              (100*clsGlobal.eng.Load_Accept_Frequency/clsGlobal.gov.Target_Hz) + "%\r\n";

            output_str += "Engine Warmup Time:  " + clsGlobal.eng.Warm_Time + " s\r\n";
            output_str += "Engine Cooldown Time:  " + clsGlobal.eng.Cool_Time + " s\r\n";

            // Softloading lines are added only when clsGlobal.hasSoftloading() is true, whatever
            // the panel type.
            if (clsGlobal.hasSoftloading())
            {
                output_str += "Softloading Transfer Percent:  " + clsGlobal.reg.STS_Xfer_Percent + "%\r\n";
                output_str += "Softloading Ramp Time:  " + clsGlobal.reg.STS_Xfer_Ramp_Time + "s\r\n";
            }


            output_str += "-\r\n";

            // per switch
            for (i = start_index; i <= end_index; i++)
            {
                // Bit 4 of the type word decides between "Connected" and "Not connected", as the
                // Switch Connected box does.
                output_str += "Switch #" + (i + 1) + ", (" +
                              (((clsGlobal.Transfer_switch.ext_xfer_type[i] & (1 << 4)) != 0) ? "Connected" : "Not connected")
                              + ")\r\n";

                output_str += "  Deviation:  " + clsGlobal.Transfer_switch.deviation[i] + "%\r\n";
                output_str += "  Hysteresis:  " + clsGlobal.Transfer_switch.hysteresis[i] + "%\r\n";
                output_str += "  Line Interruption Delay:  " + clsGlobal.Transfer_switch.line_interrupt_delay[i] +
                              " s\r\n";

                output_str += "  Minimum Run Time:  " + clsGlobal.Transfer_switch.min_run_time[i] + " mins\r\n";
                output_str += "  Return to Utility Delay:  " + clsGlobal.Transfer_switch.return_to_util_time[i] +
                              " mins\r\n";
                output_str += "  Signal Before Transfer Timer:  " + clsGlobal.Transfer_switch.signal_b4_xfer_delay[i] +
                              " s\r\n";

                // The masks 2, 1 and 8 are bits 1, 0 and 3, decoded as in
                // get_type_display_bit_map.
                output_str += "  Switch Type:  " +
                              (((clsGlobal.Transfer_switch.ext_xfer_type[i] & 2) != 0) ? "CTTS" : "OTTS") + "\r\n";
                output_str += "  Transfer Type:  " +
                              (((clsGlobal.Transfer_switch.ext_xfer_type[i] & 1) != 0) ? "TDN" : "Inphase") + "\r\n";
                output_str += "  TDN if fail to synch:  " +
                              (((clsGlobal.Transfer_switch.ext_xfer_type[i] & 8) != 0) ? "YES" : "NO") + "\r\n";
                output_str += "    TDN Delay:  " +
                              (Math.Round(clsGlobal.Transfer_switch.tdn_timer[i]/10.0, 1)).ToString("#####0.0") +
                              " s\r\n";
                output_str += "  Utility Calibration Factor:  " +
                              (Math.Round(clsGlobal.Transfer_switch.util_calibration[i]/1024.0, 4)).ToString("#####0.0000")
                              + "\r\n";
                output_str += "  Generator Calibration Factor:  " +
                              (Math.Round(clsGlobal.Transfer_switch.gen_calibration[i]/1024.0, 4)).ToString("#####0.0000")
                              + "\r\n";
                output_str += "  Transfer Switch CT Ratio:  " + clsGlobal.Transfer_switch.CT_Ratio[i] + "\r\n";
            }

            output_str += "\r\n";

            return output_str;
        }
        #endregion
        
        #region Softcheck
        /// <summary>
        /// Deviation may range from 5% to 25% of nominal volts, using integer division; for example
        /// 480 V gives a minimum of 24 and a maximum of 120.
        /// </summary>
        private void Deviation_range(ushort nominal_volts, ref ushort max, ref ushort min)
        {
            max = (ushort) (nominal_volts/4);
            min = (ushort) (5*nominal_volts/100);
        }

        /// <summary>
        /// Hysteresis may range from a tenth of the deviation up to the deviation itself; for
        /// example a deviation of 50 allows 5 to 50.
        /// </summary>
        private void hysteresis_range(ushort deviation, ref ushort max, ref ushort min)
        {
            max = deviation;
            min = (ushort) (deviation/10);
        }

        /// <summary>
        /// Checks deviation against nominal volts, then hysteresis against deviation. It returns
        /// false after the first message.
        /// </summary>
        private bool chk_limit()
        {
            //Deviation range: max nominal/4, min nominal/20 (5%)
            ushort max = 0, min = 0;
            // This conversion is unguarded; it relies on check_limit having already accepted the
            // nominal volts.
            Deviation_range(Convert.ToUInt16(txtNomVolts.Text), ref max, ref min);


            if (!(clsGlobal.Tools.Limit_check_ushort(txtDeviation.Text, min, max)))
            {
                MessageBox.Show("'Deviation' Out of range" + min + " -- " + max, "Out of range",
                                MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }
            //Hysteresis min deviation/10  max deviation
            max = 0;
            min = 0;
            // The deviation text is converted only after it has passed its own range check just
            // above.
            hysteresis_range(Convert.ToUInt16(txtDeviation.Text), ref max, ref min);

            if (!(clsGlobal.Tools.Limit_check_ushort(txtHysteresis.Text, min, max)))
            {
                MessageBox.Show("'hysteresis' Out of range " + min + " -- " + max, "Out of range",
                                MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }
            return true;
        }
        #endregion

        #region SecurityValidate
        /// <summary>
        /// Rejects a nominal voltage outside 100 to 1000 with a message and sets Cancel, so focus
        /// stays in the box.
        /// </summary>
        private void txtNomVolts_Validating(object sender, CancelEventArgs e)
        {
            if (!(clsGlobal.Tools.Limit_check_ushort(txtNomVolts.Text, 100, 1000)))
            {
                MessageBox.Show("The range of 'Nominal Voltage' is 100 - 1000(Vrms)", "Out of range",
                                MessageBoxButtons.OK, MessageBoxIcon.Warning);

                e.Cancel = true;
            }
        }

        /// <summary>
        /// Sets Cancel and shows the message unless the range check passes and bSecuCheck is also
        /// true. The &amp; evaluates both sides.
        /// </summary>
        private void txtEngCFG7_Validating(object sender, CancelEventArgs e)
        {
            if (!(clsGlobal.Tools.Limit_check_ushort(txtEngCFG7.Text, 0, 1200) & bSecuCheck))
            {
                MessageBox.Show("The range of 'Engine Warmup time' is 0 - 1200 (s)", "Out of range",
                                MessageBoxButtons.OK, MessageBoxIcon.Warning);

                e.Cancel = true;
            }
        }

        #endregion

        /// <summary>
        /// Reads the regulator block from Reg_Voltage_KP, decodes it into RegArray, and shows the
        /// nominal voltage in its box.
        /// </summary>
        private void Get_Regulator_Config()
        {
            var t_res_arr = new byte[clsGlobal.reg.RWsize];
            byte[] Tx_Buffer;

            bool b_res = false;

            var skip = clsModbus.curraddr("Reg_Voltage_KP");
            // After the first 400 ms wait, the input buffer is checked up to twice, 200 ms apart;
            // the first non-empty buffer is used.
            clsGlobal.Modbus_comm.verReadWrite(clsGlobal.curSID, skip, (byte)clsGlobal.reg.RWsize, 1);
            System.Threading.Thread.Sleep(400);

            for (int i = 0; i < 2; i++)
            {
                if (clsGlobal.Modbus_comm.clsComm.InBufferCount > 0)
                {
                    Tx_Buffer = (byte[]) clsGlobal.Modbus_comm.clsComm.Input;
                    Array.Copy(Tx_Buffer, 5, t_res_arr, 0, (int) clsGlobal.reg.RWsize);
                    b_res = true;
                    break;
                }
                System.Threading.Thread.Sleep(200);
            }

            if (b_res)
            {
                // Each pair of bytes (i, i+1) becomes word i/2 of RegArray, so RWsize bytes fill
                // RWsize/2 words.
                for (int i = 0; i < clsGlobal.reg.RWsize; i += 2)
                {
                    clsGlobal.reg.RegArray[i/2] = clsTools.Bytes_to_Word16(t_res_arr[i], t_res_arr[i + 1]);
                }

                // Refresh repaints at once, since the following reads in Load block the message
                // loop.
                txtNomVolts.Text = clsGlobal.reg.Target_Volts.ToString();
                this.Refresh();
            }
        }

        /// <summary>
        /// Encodes RegArray back into bytes and writes the whole regulator block to Reg_Voltage_KP.
        /// btnApply calls it after update_ram, which has stored the nominal volts and softloading
        /// values in clsGlobal.reg.
        /// </summary>
        private void update_Target_Volts()
        {
            var t_res_arr = new byte[clsGlobal.reg.RWsize];

            int ret_cnt = 0;
            byte[] rxBuffer;

            var skip = clsModbus.curraddr("Reg_Voltage_KP");

            // The reverse of the decoding in Get_Regulator_Config: word i/2 is split into bytes i
            // and i+1.
            for (int i = 0; i < clsGlobal.reg.RWsize; i += 2)
            {
                clsTools.Word16_to_Bytes(clsGlobal.reg.RegArray[i/2], ref t_res_arr[i], ref t_res_arr[i + 1]);
            }
            // The loop continues while IsValidResp returns 0 and fewer than 10 tries have been
            // made, waiting 400 ms per try.
            do
            {
                clsGlobal.Modbus_comm.verReadWrite(clsGlobal.curSID, skip, (byte)t_res_arr.Length, 2, t_res_arr);
                System.Threading.Thread.Sleep(400);
                rxBuffer = (byte[]) clsGlobal.Modbus_comm.clsComm.Input;
                ret_cnt++;
            } while ((clsGlobal.Modbus_comm.IsValidResp(rxBuffer, clsGlobal.curSID) == 0) && (ret_cnt < 10));
        }

        /// <summary>
        /// Stores the nominal volts and the softloading percent and ramp time. Convert.ToByte
        /// accepts only 0 to 255, which check_limit's replacement values keep to.
        /// </summary>
        private void update_Target_Volts_ram()
        {
            clsGlobal.reg.Target_Volts = Convert.ToUInt16(txtNomVolts.Text);
            clsGlobal.reg.STS_Xfer_Percent = Convert.ToByte(txt_Load_perct.Text);
            clsGlobal.reg.STS_Xfer_Ramp_Time = Convert.ToByte(txt_Ramptime.Text);
        }

        /// <summary>
        /// Reads 12 bytes at EN_Warm_Time and decodes four words from the buffer. The raw buffer is
        /// kept so Apply can patch it and write it back.
        /// </summary>
        private void Get_eng_W_C_timer()
        {
            int temp;
            int r_skip;
            int temp_skip;
            byte[] t_res_arr;

            uint skip;

            skip = clsModbus.curraddr("EN_Warm_Time");
            // The fourth output, eng_timer_skip_len, is the offset where the data words begin
            // inside the copied buffer.
            clsGlobal.Modbus_comm.v_modbus_addr(skip, out temp, out r_skip, out eng_timer_skip_len);

            int read_len = 12;
            bool b_res = false;
            // The buffer holds the skip bytes followed by the 12 data bytes.
            eng_timer_res_arr = new byte[read_len + eng_timer_skip_len];
            clsGlobal.Modbus_comm.verReadWrite(clsGlobal.curSID, skip, (byte)read_len, 1);
            System.Threading.Thread.Sleep(400);
            // The buffer is checked once after 400 ms and again after a further 200 ms; with
            // nothing received, the clsGlobal.eng values are left as they were.
            if (clsGlobal.Modbus_comm.clsComm.InBufferCount > 0)
            {
                t_res_arr = ((byte[]) clsGlobal.Modbus_comm.clsComm.Input);
                Array.Copy(t_res_arr, 5, eng_timer_res_arr, 0, read_len + eng_timer_skip_len);
                b_res = true;
            }
            else
            {
                System.Threading.Thread.Sleep(200);
                if (clsGlobal.Modbus_comm.clsComm.InBufferCount > 0)
                {
                    t_res_arr = ((byte[]) clsGlobal.Modbus_comm.clsComm.Input);
                    Array.Copy(t_res_arr, 5, eng_timer_res_arr, 0, read_len + eng_timer_skip_len);
                    b_res = true;
                }
            }
            if (b_res)
            {
                // Decoded layout from the skip offset: warmup at +0, cooldown at +2, load-accept
                // frequency at +8 and load-accept voltage at +10.
                temp_skip = eng_timer_skip_len;

                clsGlobal.eng.Warm_Time = clsTools.Bytes_to_Word16(eng_timer_res_arr[temp_skip],
                                                                     eng_timer_res_arr[temp_skip + 1]);

                temp_skip += 2;

                clsGlobal.eng.Cool_Time = clsTools.Bytes_to_Word16(eng_timer_res_arr[temp_skip],
                                                                     eng_timer_res_arr[temp_skip + 1]);

                // The 4 bytes at +4 to +7 are not decoded here, and update_eng_W_C_timer_ram
                // leaves them untouched.
                temp_skip += 6;

                clsGlobal.eng.Load_Accept_Frequency = clsTools.Bytes_to_Word16(eng_timer_res_arr[temp_skip],
                                                                                 eng_timer_res_arr[temp_skip + 1]);

                temp_skip += 2;

                clsGlobal.eng.Load_Accept_Voltage = clsTools.Bytes_to_Word16(eng_timer_res_arr[temp_skip],
                                                                               eng_timer_res_arr[temp_skip + 1]);
            }
        }

        /// <summary>
        /// Sends eng_timer_res_arr back to EN_Warm_Time with a single write and a 500 ms wait.
        /// </summary>
        private void update_eng_W_C_timer()
        {
            byte[] Tx_Buffer;

            uint skip;
            int write_len;

            // The write length counts the skip bytes and the 12 data bytes, matching the size of
            // the buffer.
            write_len = eng_timer_skip_len + 12;

            skip = clsModbus.curraddr("EN_Warm_Time");
            clsGlobal.Modbus_comm.verReadWrite(clsGlobal.curSID, skip, (byte)write_len, 2, eng_timer_res_arr);
            System.Threading.Thread.Sleep(500);

            Tx_Buffer = (byte[]) clsGlobal.Modbus_comm.clsComm.Input;
        }

        /// <summary>
        /// Stores the warmup and cooldown times and, when connected, writes them and the
        /// load-accept values into the raw buffer at the same offsets Get_eng_W_C_timer decoded.
        /// </summary>
        private void  update_eng_W_C_timer_ram()
        {
            int temp_skip;

            temp_skip = eng_timer_skip_len;

            clsGlobal.eng.Warm_Time = ushort.Parse(txtEngCFG7.Text);

            clsGlobal.eng.Cool_Time = ushort.Parse(txtEngCFG8.Text);

            // The buffer exists only after Get_eng_W_C_timer, which Load runs only when connected,
            // so offline only the clsGlobal.eng fields are set.
            if (clsGlobal._connect > 0)
            {
                clsTools.Word16_to_Bytes(clsGlobal.eng.Warm_Time, ref eng_timer_res_arr[temp_skip],
                                                          ref eng_timer_res_arr[temp_skip + 1]);
                temp_skip += 2;

                clsTools.Word16_to_Bytes(clsGlobal.eng.Cool_Time, ref eng_timer_res_arr[temp_skip],
                                                          ref eng_timer_res_arr[temp_skip + 1]);
                temp_skip += 6;

                clsTools.Word16_to_Bytes(clsGlobal.eng.Load_Accept_Frequency, ref eng_timer_res_arr[temp_skip],
                                                          ref eng_timer_res_arr[temp_skip + 1]);
                temp_skip += 2;

                clsTools.Word16_to_Bytes(clsGlobal.eng.Load_Accept_Voltage, ref eng_timer_res_arr[temp_skip],
                                                          ref eng_timer_res_arr[temp_skip + 1]);
            }
        }

        /// <summary>
        /// Stops polling, writes the whole switch block when connected, then restarts polling.
        /// Offline, the change stays in memory only.
        /// </summary>
        private void write_cal()
        {
            v_timer_on = false;
            timer_on();

            if (clsGlobal._connect > 0)
            {
                write_panel();
            }

            v_timer_on = true;
            timer_on();
        }

        /// <summary>
        /// Raises the selected switch's utility calibration by one count (1/1024) and sends it to
        /// the panel at once. For example 1024 becomes 1025, shown as 1.0010.
        /// </summary>
        private void btnU_P_Click(object sender, EventArgs e)
        {
            // At 1228 counts the increment is refused with the out-of-range message, so the stored
            // value never goes past that count.
            if (clsGlobal.Transfer_switch.util_calibration[selected_switch_number] < CALI_MAX_COUNT)
            {
                ushort temp = clsGlobal.Transfer_switch.util_calibration[selected_switch_number];
                temp++;
                clsGlobal.Transfer_switch.util_calibration = update_ushort_arr(temp, clsGlobal.Transfer_switch.util_calibration,
                                                                       selected_switch_number);

                // The write happens before the box is updated, so the box shows the value just
                // sent.
                write_cal();

                // Shown with the same four-place format as update_display.
                txtU_Cal.Text =
                    (Math.Round(
                        (clsGlobal.Transfer_switch.util_calibration[selected_switch_number]/1024.0),
                        4)).ToString("#####0.0000");
            }
            else
                MessageBox.Show("'Utility Calibrate 0.8 -- 1.2' Out of range", "Out of range", MessageBoxButtons.OK,
                                MessageBoxIcon.Warning);
        }

        /// <summary>
        /// Lowers the utility calibration by one count, down to 819 at the lowest, and writes it as
        /// btnU_P_Click does.
        /// </summary>
        private void btnU_N_Click(object sender, EventArgs e)
        {
            if (clsGlobal.Transfer_switch.util_calibration[selected_switch_number] > CALI_MIN_COUNT)
            {
                ushort temp = clsGlobal.Transfer_switch.util_calibration[selected_switch_number];
                temp--;
                clsGlobal.Transfer_switch.util_calibration = update_ushort_arr((ushort) (temp),
                                                                               clsGlobal.Transfer_switch.
                                                                                   util_calibration,
                                                                               selected_switch_number);
                write_cal();
                txtU_Cal.Text =
                    (Math.Round(
                        (clsGlobal.Transfer_switch.util_calibration[selected_switch_number]/1024.0),
                        4)).ToString("#####0.0000");
            }
            else
                MessageBox.Show("'Utility Calibrate 0.8 -- 1.2' Out of range", "Out of range", MessageBoxButtons.OK,
                                MessageBoxIcon.Warning);
        }

        /// <summary>
        /// Generator-side counterpart of btnU_P_Click, using gen_calibration and the same 1228
        /// ceiling.
        /// </summary>
        private void btnG_P_Click(object sender, EventArgs e)
        {
            if (clsGlobal.Transfer_switch.gen_calibration[selected_switch_number] < CALI_MAX_COUNT)
            {
                ushort temp = clsGlobal.Transfer_switch.gen_calibration[selected_switch_number];
                temp++;
                clsGlobal.Transfer_switch.gen_calibration = update_ushort_arr((ushort) (temp),
                                                                              clsGlobal.Transfer_switch.
                                                                                  gen_calibration,
                                                                              selected_switch_number);
                write_cal();
                txtG_Cal.Text =
                    (Math.Round(
                        (clsGlobal.Transfer_switch.gen_calibration[selected_switch_number]/1024.0),
                        4)).ToString("#####0.0000");
            }
            else
                MessageBox.Show("'Generator Calibrate 0.8 -- 1.2' Out of range", "Out of range", MessageBoxButtons.OK,
                                MessageBoxIcon.Warning);
        }

        /// <summary>
        /// Generator-side counterpart of btnU_N_Click, with the same 819 floor.
        /// </summary>
        private void btnG_N_Click(object sender, EventArgs e)
        {
            if (clsGlobal.Transfer_switch.gen_calibration[selected_switch_number] > CALI_MIN_COUNT)
            {
                ushort temp = clsGlobal.Transfer_switch.gen_calibration[selected_switch_number];
                temp--;
                clsGlobal.Transfer_switch.gen_calibration = update_ushort_arr((ushort) (temp),
                                                                              clsGlobal.Transfer_switch.
                                                                                  gen_calibration,
                                                                              selected_switch_number);
                write_cal();
                txtG_Cal.Text =
                    (Math.Round(
                        (clsGlobal.Transfer_switch.gen_calibration[selected_switch_number]/1024.0),
                        4)).ToString("#####0.0000");
            }
            else
                MessageBox.Show("'Generator Calibrate 0.8 -- 1.2' Out of range", "Out of range", MessageBoxButtons.OK,
                                MessageBoxIcon.Warning);
        }

        /// <summary>
        /// Each tick checks the line with clsGlobal.checkingline, then starts a poll if polling is
        /// on. Offline, the tick does nothing.
        /// </summary>
        private void cal_v_timer_Tick(object o, EventArgs e)
        {
            if (clsGlobal._connect > 0)
            {
                // res_count is the number of polls still waiting for a reply, and bCommFail is
                // passed by reference.
                if (clsGlobal.checkingline(res_count, ref bCommFail))
                {
                    if (v_timer_on)
                        start_read();

                }
                else
                {
                    // When the line check fails, the form flags lost communication to the main
                    // form and closes itself; closing stops the timer.
                    MainForm.lost_comm = 1;
                    Close();
                }
            }
        }

        /// <summary>
        /// Requests 64 bytes from External_Switch_Access and attaches OnRead_volts to receive the
        /// reply. The handler detaches itself when it runs.
        /// </summary>
        private void start_read()
        {
            uint addr = clsModbus.curraddr("External_Switch_Access");
            clsGlobal.Modbus_comm.verReadWrite(clsGlobal.curSID, addr, 64, 1);
            // Counted in res_count so release_res can detach handlers whose reply never came.
            clsGlobal.Modbus_comm.clsComm.OnComm += OnRead_volts;
            res_count++;
        }

        /// <summary>
        /// Decodes one poll reply into the live reading labels, the switch type and the window
        /// title.
        /// </summary>
        private void OnRead_volts(object sender, EventArgs e)
        {
            byte[] Tx_Buffer;
            short skip = 3;
            short r_cur_sw_type = 6;

            short bat_skip = 40;
            short r_skip_1 = 56;
            short r_soft_skip = 62;


            // Detaches first, so each reply is handled by exactly one subscription, and keeps
            // res_count in step.
            clsGlobal.Modbus_comm.clsComm.OnComm -= OnRead_volts;
            res_count--;

            if (clsGlobal.Modbus_comm.clsComm.InBufferCount > 0)
            {

                int temp;
                int temp_skip;
                int num;
                Tx_Buffer = (byte[]) clsGlobal.Modbus_comm.clsComm.Input;
                // The reply must be longer than 3 + 62 bytes, so the two version bytes at offsets
                // 65 and 66 can be read.
                if (Tx_Buffer.Length > (skip + r_soft_skip))
                {
                    // Reads the word at offset 9 and keeps only bit 1 (0 or 2); display_sw_type
                    // and set_type_bit_struct use it.
                    cur_sw_type = (ushort) (clsTools.Bytes_to_Word16(Tx_Buffer[skip + r_cur_sw_type],
                                                                       Tx_Buffer[skip + r_cur_sw_type + 1]) & 2);

                    // Fields start at offset 43: utility volts, amps at 45, power factor at 49, kW
                    // at 51 and generator volts at 53.
                    temp_skip = skip + bat_skip;

                    lblcal_Util_Volts.Text = (clsTools.Bytes_to_Word16(Tx_Buffer[temp_skip],
                                                                         Tx_Buffer[temp_skip + 1])).ToString();

                    temp_skip += 2;

                    lblAmps.Text = (clsTools.Bytes_to_Word16(Tx_Buffer[temp_skip],
                                                               Tx_Buffer[temp_skip + 1])).ToString();

                    temp_skip += 4;

                    temp = (clsTools.Bytes_to_Word16(Tx_Buffer[temp_skip],
                                                       Tx_Buffer[temp_skip + 1]));
                    // The power factor arrives in hundredths; for example 85 is shown as "0.85".
                    lblPF.Text = (Math.Round((temp/100.0), 2)).ToString("####0.00");

                    temp_skip += 2;

                    // kW is decoded as signed 16-bit, unlike the other readings.
                    lblKW.Text = clsTools.Bytes_to_SignedWord16(Tx_Buffer[temp_skip],
                                                                  Tx_Buffer[temp_skip + 1]).ToString();

                    temp_skip += 2;
                    lblcal_Gen_Volts.Text = (clsTools.Bytes_to_Word16(Tx_Buffer[temp_skip],
                                                                        Tx_Buffer[temp_skip + 1])).ToString();

                    // Battery voltage, at offset 59 in hundredths, is shown only when b_SC is
                    // false; for example 1345 shows as "13.45".
                    if (!b_SC)
                    {
                        num = clsTools.Bytes_to_Word16(Tx_Buffer[skip + r_skip_1],
                                                         Tx_Buffer[skip + r_skip_1 + 1]);
                        lblBat.Text = (Math.Round(num/100.0, 2)).ToString("####0.00");
                    }

                    // The title combines the version bytes with FORM_TITLE and the switch number
                    // from the box, which replaces the title that init set.
                    Text = clsTools.get_soft_version(Tx_Buffer[skip + r_soft_skip], Tx_Buffer[skip + r_soft_skip + 1],
                                                     FORM_TITLE + txtSwitchlNo_Goto.Text);
                    // When connected, the switch type radios track the live reading on every poll.
                    display_sw_type();
                }
            }
        }

        /// <summary>
        /// Detaches OnRead_volts once for each poll still waiting and brings res_count back to 0.
        /// </summary>
        private void release_res()
        {
            if (res_count > 0)
            {
                while (res_count > 0)
                {
                    clsGlobal.Modbus_comm.clsComm.OnComm -= OnRead_volts;
                    res_count--;
                }
            }
        }

        /// <summary>
        /// Stops polling when the form closes, so no OnRead_volts subscription outlives the form.
        /// </summary>
        private void frmTransferSwitch_CFG_Closing(object sender, CancelEventArgs e)
        {
            v_timer_on = false;
            timer_on();
        }

        #region eng

        /// <summary>
        /// Reads 4 bytes at EN_Load_Accept_Frequency and, if the reply is valid, copies them with
        /// their skip prefix into res_arr_eng and decodes words into clsGlobal.eng.EngArray.
        /// </summary>
        private void GetEngData()
        {
            int temp;
            int temp_skip;

            byte[] Tx_Buffer;

            uint skip;

            skip = clsModbus.curraddr("EN_Load_Accept_Frequency");
            clsGlobal.Modbus_comm.v_modbus_addr(skip, out temp, out temp_skip, out ex_eng_skip);
            int read_len = 4;

            res_arr_eng = new byte[read_len + ex_eng_skip];
            clsGlobal.Modbus_comm.verReadWrite(clsGlobal.curSID, skip, (byte)read_len, 1);
            System.Threading.Thread.Sleep(200);

            if (clsGlobal.Modbus_comm.clsComm.InBufferCount > 0)
            {
                Tx_Buffer = ((byte[]) clsGlobal.Modbus_comm.clsComm.Input);

                // Only a reply that IsValidResp accepts is decoded; otherwise EngArray keeps its
                // earlier contents.
                if (clsGlobal.Modbus_comm.IsValidResp(Tx_Buffer, clsGlobal.curSID) == 0)
                {
                    Array.Copy(Tx_Buffer, 5, res_arr_eng, 0, read_len + ex_eng_skip);

                    temp = 0;

                    // Decodes words from the start of res_arr_eng, two bytes per word, into
                    // EngArray from index 0 upward.
                    for (int i = 0; i < (clsGlobal.eng.RWsize/2); i++)
                    {
                        if (res_arr_eng.Length == 0)
                            break;

                        clsGlobal.eng.EngArray[i] = clsTools.Bytes_to_Word16(res_arr_eng[temp],
                                                                                 res_arr_eng[temp + 1]);

                        temp += 2;
                    }
                }
            }
        }

        /// <summary>
        /// Writes the load-accept frequency and voltage into res_arr_eng after its skip bytes and
        /// sends the buffer to EN_Load_Accept_Frequency with up to 10 tries, 300 ms apart.
        /// </summary>
        private void updateEng()
        {
            int temp;
            int ret_cnt = 0;

            byte[] Tx_Buffer;

            temp = ex_eng_skip;
            if (clsGlobal._connect > 0)
            {
                clsTools.Word16_to_Bytes(clsGlobal.eng.Load_Accept_Frequency, ref res_arr_eng[temp],
                                           ref res_arr_eng[temp + 1]);

                clsTools.Word16_to_Bytes(clsGlobal.eng.Load_Accept_Voltage, ref res_arr_eng[temp + 2],
                                           ref res_arr_eng[temp + 3]);
            }

            int write_len = ex_eng_skip+4;

            uint skip;

            skip = clsModbus.curraddr("EN_Load_Accept_Frequency");
            do
            {
                clsGlobal.Modbus_comm.verReadWrite(clsGlobal.curSID, skip, (byte)write_len, 2, res_arr_eng);
                System.Threading.Thread.Sleep(300);
                Tx_Buffer = (byte[]) clsGlobal.Modbus_comm.clsComm.Input;
                ret_cnt++;
            } while ((clsGlobal.Modbus_comm.IsValidResp(Tx_Buffer, clsGlobal.curSID) > 0) && (ret_cnt < 10));
        }

        /// <summary>
        /// Reads 2 bytes at Gov_Target_Hz and stores the word found after the skip bytes in
        /// GovArray slot 7.
        /// </summary>
        private void Get_gov_targetHz()
        {
            int temp;
            int temp_skip;
            byte[] Tx_Buffer;

            uint skip;


            skip = clsModbus.curraddr("Gov_Target_Hz");
            clsGlobal.Modbus_comm.v_modbus_addr(skip, out temp, out temp_skip, out ex_gov_skip);
            int read_len = 2;
            bool b_res = false;

            res_arr_gov = new byte[read_len + ex_gov_skip];
            clsGlobal.Modbus_comm.verReadWrite(clsGlobal.curSID, skip, (byte)read_len, 1);
            // The buffer is checked once right after the request and again after 400 ms; it must
            // hold more bytes than the local buffer's length.
            if (clsGlobal.Modbus_comm.clsComm.InBufferCount > res_arr_gov.Length)
            {
                Tx_Buffer = ((byte[]) clsGlobal.Modbus_comm.clsComm.Input);
                Array.Copy(Tx_Buffer, 5, res_arr_gov, 0, read_len + ex_gov_skip);
                b_res = true;
            }
            else
            {
                System.Threading.Thread.Sleep(400);
                if (clsGlobal.Modbus_comm.clsComm.InBufferCount > res_arr_gov.Length)
                {
                    Tx_Buffer = ((byte[]) clsGlobal.Modbus_comm.clsComm.Input);
                    Array.Copy(Tx_Buffer, 5, res_arr_gov, 0, read_len + ex_gov_skip);
                    b_res = true;
                }
            }

            if (b_res)
            {
                temp = ex_gov_skip;
                // If neither check succeeds, GovArray keeps its previous value.
                clsGlobal.gov.GovArray[7] = clsTools.Bytes_to_Word16(res_arr_gov[temp], res_arr_gov[temp + 1]);
            }
        }
        #endregion

        /// <summary>
        /// Enables or greys the sync-failure option to match the transfer type; it is cleared when
        /// TDN is chosen.
        /// </summary>
        private void radInphase_CheckedChanged(object sender, EventArgs e)
        {
            if (radTDN.Checked)
            {
                chk_TDN_synch.Checked = false;
                chk_TDN_synch.Enabled = false;
            }
            else
                chk_TDN_synch.Enabled = true;
        }

        /// <summary>
        /// Makes the TDN delay box editable whenever TDN or TDN on sync failure applies.
        /// </summary>
        private void chk_TDN_synch_CheckedChanged(object sender, EventArgs e)
        {
            txtTDNTime.Enabled = radTDN.Checked | chk_TDN_synch.Checked;
        }

        /// <summary>
        /// Tells the panel which switch is selected, by writing the two bytes 0 and val to
        /// External_Switch_Access + 64. Polling is stopped around the write.
        /// </summary>
        private void set_remote_selector(int val)
        {
            int retry_cnt = 0;

            v_timer_on = false;
            timer_on();

            byte[] rxBuffer;

            // val is the zero-based switch index and is cast to byte, so the second byte carries
            // it directly; for example switch 3 sends 0, 2.
            var txBuf = new byte[2];
            txBuf[0] = 0;
            txBuf[1] = (byte) val;

            // This is the address just past the 64-byte block that start_read polls.
            uint addr = clsModbus.curraddr("External_Switch_Access") + 64;

            do
            {
                clsGlobal.Modbus_comm.verReadWrite(clsGlobal.curSID, addr, 2, 2, txBuf);
                System.Threading.Thread.Sleep(100);

                rxBuffer = (byte[]) clsGlobal.Modbus_comm.clsComm.Input;
                retry_cnt++;
            } while ((clsGlobal.Modbus_comm.IsValidResp(rxBuffer, clsGlobal.curSID) == 0) && (retry_cnt < 10));

            v_timer_on = true;
            timer_on();
        }

        /// <summary>
        /// Selects OTTS when the polled type bit is clear and CTTS when it is set.
        /// </summary>
        private void display_sw_type()
        {
            if (cur_sw_type == 0)
                radOTTS.Checked = true;
            else
                radCTTS.Checked = true;
        }

        /// <summary>
        /// Applies the number in the box: parses it, falls back to 1 if it is invalid, then
        /// redisplays that switch and, when connected, selects it on the panel.
        /// </summary>
        private void Apply_Goto_Switch_Number()
        {
            // double check
            int goto_sn = 1;
            try
            {
                goto_sn = int.Parse(txtSwitchlNo_Goto.Text);
                // Valid numbers are 1 to Real_Max_SW_Num; for example with 4 switches, "7" or
                // "abc" both lead to switch 1.
                if ((goto_sn < 1) || (goto_sn > clsGlobal.Real_Max_SW_Num))
                {
                    throw (new Exception());
                }
            }
            catch
            {
                // The reset value is also written into the box, so the box matches the switch
                // shown.
                goto_sn = 1;
                txtSwitchlNo_Goto.Text = goto_sn.ToString();
            }

            selected_switch_number = (goto_sn - 1);
            update_display();

            // Offline, only the display changes.
            if (clsGlobal._connect > 0)
                set_remote_selector(selected_switch_number);
        }

        /// <summary>
        /// Same action as leaving the box; clicking the button also triggers the box's Leave event
        /// first.
        /// </summary>
        private void btnGoTo_Click(object sender, EventArgs e)
        {
            Apply_Goto_Switch_Number();
        }

        /// <summary>
        /// Moves to the switch after the number in the box, or after the shown switch if the box
        /// does not parse. It stops at Real_Max_SW_Num.
        /// </summary>
        private void btnNext_Click(object sender, EventArgs e)
        {
            int goto_sn;
            // If the box holds "2", goto_sn is 2, which is also the zero-based index of switch 3.
            if (!int.TryParse(txtSwitchlNo_Goto.Text, out goto_sn)) goto_sn = selected_switch_number + 1;
            // With 4 switches and "4" in the box, 5 exceeds 4 and nothing changes.
            if ((goto_sn + 1) <= clsGlobal.Real_Max_SW_Num)
            {
                selected_switch_number = goto_sn;
                txtSwitchlNo_Goto.Text = (selected_switch_number + 1).ToString();
                update_display();

                if (clsGlobal._connect > 0)
                    set_remote_selector(selected_switch_number);
            }
        }

        /// <summary>
        /// Moves to the switch before the number in the box. For example "3" selects index 1 and
        /// the box shows "2"; "1" leaves everything unchanged.
        /// </summary>
        private void btnPrev_Click(object sender, EventArgs e)
        {
            int goto_sn;
            if (!int.TryParse(txtSwitchlNo_Goto.Text, out goto_sn)) goto_sn = selected_switch_number + 1;
            // goto_sn - 2 turns the one-based current number into the zero-based index of the
            // previous switch.
            if ((goto_sn - 1) >= 1)
            {
                selected_switch_number = goto_sn - 2;
                txtSwitchlNo_Goto.Text = (selected_switch_number + 1).ToString();


                update_display();

                if (clsGlobal._connect > 0)
                    set_remote_selector(selected_switch_number);
            }
        }

        /// <summary>
        /// Sets Cancel and shows the message unless the cooldown time is within 0 to 1200 and
        /// bSecuCheck is true.
        /// </summary>
        private void txtEngCFG8_Validating(object sender, CancelEventArgs e)
        {
            if (!(clsGlobal.Tools.Limit_check_ushort(txtEngCFG8.Text, 0, 1200) & bSecuCheck))
            {
                MessageBox.Show("The range of 'Engine Cooldown Time' is 0 - 1200 (s)", "Out of range",
                                MessageBoxButtons.OK, MessageBoxIcon.Warning);

                e.Cancel = true;
            }
        }

        /// <summary>
        /// Leaving the box applies the typed number, so moving focus to Next or Prev first jumps to
        /// the typed switch and then steps from it.
        /// </summary>
        private void txtSwitchlNo_Goto_Leave(object sender, EventArgs e)
        {
            Apply_Goto_Switch_Number();
        }
        #endregion
    }
}
