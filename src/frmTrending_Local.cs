/*
 * Shows a device's trend log as one coloured curve per channel on a 20 by 20 grid, with
 * per-channel scale limits, a CSV export and printing. On load it reads a binary header over
 * Modbus into the static log_header, builds the per-channel controls from it and requests the log
 * samples through clsReadTrending. When the samples arrive, get_all turns the shared data_log
 * array into screen points, either in stored order or in ring order counting back from next_index.
 * In slow-speed mode a 9.9 s timer keeps re-reading the header and samples while capture runs.
 * Scale limits and the data-point toggle are saved to an XML file when the form closes and
 * restored on the next load.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace Calveria
{
	/// <summary>
	/// Windows form for the local trend log; the two constructor flags pick slow-speed polling and
	/// stop-at-end handling.
	/// </summary>
	public class frmTrending_local : System.Windows.Forms.Form
	{
		private System.Windows.Forms.HelpProvider helpProvider1;
		/// <summary>
		/// Vertical offset for the first row of per-channel controls in pal_comm.
		/// </summary>
		private const int BASE_LOC =0;
		private const byte ON = 1;
		private const byte OFF = 0;
		/// <summary>
		/// Offset in pixels added to every x and y when drawing to a printed page.
		/// </summary>
		private const int print_adj = 50;
		private const float fontSize = 8;
		/// <summary>
		/// Pixels of pal_data kept free around the grid for axis labels; set_grid subtracts it
		/// before dividing into GRID_NUM cells.
		/// </summary>
		private const int EDGE_LEN = 100;
		private const int GRID_NUM = 20;
		private const float str_fontSize = 12;

		/// <summary>
		/// Trace colours by channel index; color_string holds the matching names for the printed
		/// legend, so both arrays must stay in the same order.
		/// </summary>
		private Color[] Color_Array = new Color[9]{Color.Red,Color.Blue,Color.Green,Color.Purple,Color.MediumOrchid,
													  Color.Brown,Color.Black,Color.Plum,Color.Tomato};
		private string[] color_string = new string[9] {"RED","BLUE","GREEN","PURPLE","ORCHID",
														  "BROWN","BLACK","PLUM","TOMATO"};
		/// <summary>
		/// Per-channel controls created in init_form, one per logged channel.
		/// </summary>
		public Label[] lab_color;
		public Label[] trend_CH;
		public TextBox[] txt_read;
		public NumericUpDown[] txt_color_max;
		public NumericUpDown[] txt_color_min;

        /// <summary>
        /// Header shared by every instance; init must allocate log_CHs before Get_init_info writes
        /// its six entries.
        /// </summary>
        public static trending_log_struct log_header;

        /// <summary>
        /// One-shot 5 s timer used while the device waits for a trigger; its tick unhooks itself
        /// and get_status re-arms it if the trigger is still pending.
        /// </summary>
        Timer update_timer = new Timer();
        /// <summary>
        /// Slow-speed polling timer that re-reads the header and the whole log while capture is
        /// running.
        /// </summary>
        Timer SP_timer = new Timer();
		/// <summary>
		/// Pop-up text box that lists one channel's raw values after a right-click on its label.
		/// </summary>
		TextBox v_display = new TextBox();
        /// <summary>
        /// Stays true until the first full log read finishes; until then value changes and SP ticks
        /// do not recompute points.
        /// </summary>
        private bool _first_load = true;
        /// <summary>
        /// True while a print preview is open; read_all then shifts new points by print_adj.
        /// </summary>
        private bool IsPrint = false;
        /// <summary>
        /// Fast-mode timer that polls once a second until the device reports a full buffer.
        /// </summary>
        Timer check_buff = new Timer();
        private byte data_pt_view = 0;
		/// <summary>
		/// Settings XML under the user's local application data folder, written by save_setting and
		/// read by DeserializeSetting.
		/// </summary>
		public static string local_SET_FILE = System.Environment.GetFolderPath(
			System.Environment.SpecialFolder.LocalApplicationData) + "\\CalveRia-DCP_l_setting.xml";

		private System.Windows.Forms.ProgressBar progressBar1;
		public static ushort data_pac;
		/// <summary>
		/// Horizontal pixels per frame, pal_graph width divided by frame_num and never below 1.
		/// </summary>
		private float V_X_step;
		private System.Windows.Forms.Panel pal_data;
		private System.Windows.Forms.Splitter splitter1;
		private System.Windows.Forms.Button btnStart;

		/// <summary>
		/// Current scale limits per channel, sized for at most six channels; set_scale maps values
		/// between them onto the graph height.
		/// </summary>
		int [] max_array = new int[6];
		int [] min_array = new int[6];

		/// <summary>
		/// One point array per channel, frame_num long, handed straight to DrawCurve.
		/// </summary>
		dw_point [] dw_point_arr = new dw_point[6];
		struct dw_point
		{
			public PointF[] PA;
		}
		private Font printFont;
		private Font note_printFont;
		System.Windows.Forms.Panel pal_comm;
		private System.Windows.Forms.TextBox textBox2;
		private System.Windows.Forms.TextBox textBox1;
		private System.Windows.Forms.TextBox txt_Trend_S;
		private System.Windows.Forms.Label lblCapture;
		private System.Windows.Forms.Label lblWaiting;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Panel pal_graph;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label3;
		/// <summary>
		/// Set from the constructor; with slow speed, false selects ring-order (index) drawing once
		/// the buffer is full.
		/// </summary>
		private bool _stop_end;
		private bool _slow_speed;
		private System.Windows.Forms.Button btnDatapt;
		private System.Windows.Forms.Button btnSave;
		private System.Windows.Forms.TextBox textBox3;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Label lbl_valid;
		/// <summary>
		/// Frames that fit in the log: TRENDLOG_MAX_ENTRIES divided by the channel count.
		/// </summary>
		private uint frame_num;
		private System.Windows.Forms.MainMenu mainMenu1;
		private System.Windows.Forms.MenuItem menuItem1;
		private System.Windows.Forms.MenuItem menu_view;
		private System.Windows.Forms.MenuItem menu_print;
		private System.Windows.Forms.MenuItem menu_page;
        private bool _pre_setting;
		private System.ComponentModel.IContainer components = null;

		clsReadTrending Read_log_data;

		byte [] buff;

		public enum trend_read_type : byte
		{
			BEGNNING_ALL = 0,
			BEGNNING_VALID_FRAMES,
			INDEX_ALL,
			INDEX_VALID_FRAMES
		};

		/// <summary>
		/// Grid cell size in pixels and total grid size, X_END = X_step * GRID_NUM; computed by
		/// set_grid.
		/// </summary>
		int X_step;
		int Y_step;
		int X_END;
		int Y_END;
		/// <summary>
		/// read_len is the number of frames to draw; old_read_len keeps the previous value so
		/// slow-speed updates only compute newly arrived frames.
		/// </summary>
		uint old_read_len;
		uint read_len;
		/// <summary>
		/// True while the slow-speed timer is running; log_dot uses it to keep stored-order drawing
		/// during capture.
		/// </summary>
		private bool SP_update_on = false;

        /// <summary>
        /// Fields in the same order Get_init_info reads them from the reply bytes.
        /// </summary>
        public struct trending_log_struct
        {
            public UInt16 trend_control;
            public byte trend_status;
            public UInt32 start_time;
            public UInt32 trig_time;
            public UInt32 end_time;
            public UInt16 log_size;
            public byte channels_per_frame;
            public UInt32 valid_frames;
            public UInt16 next_index;
            public short[] log_CHs;
            public UInt16 HM_interval;
        }
		/// <summary>
		/// Raw samples shared across instances, stored frame by frame: value of channel c in frame
		/// f is at f * channels_per_frame + c.
		/// </summary>
		public static short[] data_log = new short[clsGlobal.TRENDLOG_MAX_ENTRIES];
		string file_name;
		private System.Drawing.Printing.PageSettings storedPageSettings;
		/// <summary>
		/// Both flags are stored for the load, timer and drawing code, which branch on them.
		/// </summary>
		public frmTrending_local(bool stop_end, bool slow_speed)
		{
			InitializeComponent();

			this.Icon = clsGlobal.main_form.Icon;

			//set help 
			helpProvider1.HelpNamespace = clsGlobal.AppexePath + "help/Local_Trending.html";

			this._stop_end = stop_end;
			this._slow_speed = slow_speed;

		}
		/// <summary>
		/// Must run before Get_init_info, which writes log_CHs[0..5] without allocating it.
		/// </summary>
		public static void init()
		{
			log_header.log_CHs = new short[6];
		}
		/// <summary>
		/// Needs log_header.channels_per_frame already read, and at most six, since every control
		/// array and the limit arrays hold six entries.
		/// </summary>
		private void init_form()
		{
			// Sizes pal_graph from pal_data before any point is placed, because set_scale uses
			// Y_END.
			set_grid();

			printFont = new Font("Courier New", fontSize, FontStyle.Bold);
			note_printFont = new Font("Courier New", str_fontSize, FontStyle.Bold);

			lab_color = new Label[6];
			txt_color_max= new NumericUpDown[6];
			txt_color_min= new NumericUpDown[6];
			trend_CH = new Label[6];
			int a;
			// Max boxes sit 40 px apart per channel with the min box 20 px below; the label
			// created in the next loop fills the space to their left.
			for(a=0;a<log_header.channels_per_frame;a++)
			{
				txt_color_max[a] = new NumericUpDown();
				txt_color_max[a].Maximum = 9999;
				txt_color_max[a].Minimum = 0;
				txt_color_max[a].Increment = 1;
				txt_color_max[a].Location = new Point(120,40*a+BASE_LOC+40);
				txt_color_max[a].Size = new Size(48,16);
				txt_color_max[a].BackColor = Color_Array[a];
				// max_array and min_array are still zero here; the real defaults are applied in
				// the last loop of this method.
				txt_color_max[a].Text = max_array[a].ToString();
                txt_color_max[a].TextAlign = HorizontalAlignment.Center;
				txt_color_max[a].ForeColor = Color.White;
				txt_color_max[a].ValueChanged += new System.EventHandler(local_max_ValueChanged);
				pal_comm.Controls.Add(txt_color_max[a]);
				txt_color_min[a] = new NumericUpDown();
				txt_color_min[a].Maximum = 1000;
				txt_color_min[a].Minimum = -9999;
				txt_color_min[a].Increment = 1;
				txt_color_min[a].Location = new Point(120,40*a+BASE_LOC+60);
				txt_color_min[a].Size = new Size(48,16);
				txt_color_min[a].BackColor = Color_Array[a];
				txt_color_min[a].Text = min_array[a].ToString();
                txt_color_min[a].TextAlign = HorizontalAlignment.Center;
				txt_color_min[a].ForeColor = Color.White;
				txt_color_min[a].ValueChanged += new System.EventHandler(local_min_ValueChanged);
				pal_comm.Controls.Add(txt_color_min[a]);
			}
			// Channel labels take right-click and mouse-leave to show and hide the values pop-up.
			for(a=0;a<log_header.channels_per_frame;a++)
			{
				trend_CH[a]= new Label();				
				trend_CH[a].Location = new Point(5,40*a+BASE_LOC+48);
				trend_CH[a].Size = new Size(110,36);
				trend_CH[a].Font = printFont;
				pal_comm.Controls.Add(trend_CH[a]);
				trend_CH[a].MouseUp +=  new System.Windows.Forms.MouseEventHandler(trend_CH_MouseUp);
				trend_CH[a].MouseLeave += new System.EventHandler(trend_CH_MouseLeave);
			}
			v_display.AutoSize = true;
			v_display.Size = new Size(700,100);
			v_display.Multiline = true;
			this.Controls.Add(v_display);
			// Setting Value raises ValueChanged, which runs screen_update; log_dot is skipped
			// there because _first_load is still true.
			for(a=0;a<log_header.channels_per_frame;a++)
			{
				max_array[a] = 1500;
				txt_color_max[a].Value = max_array[a];
                // High-speed values are centred on zero (for example -1500..1500), which puts zero
                // on the dashed middle line; otherwise the range starts at 0.
                if (clsGlobal.trend_speed == (int)clsTools.TREND_MODE.HI_SPEED)
                {
                    min_array[a] = -1500;
                }
                else
                {
                    min_array[a] = 0;
                }
                txt_color_min[a].Value =  min_array[a];
			}
		}

        /// <summary>
        /// Reads the trend-log header from the current device into log_header; the reply is parsed
        /// only if more than 64 bytes arrived within the 200 ms wait, otherwise log_header keeps
        /// its old values.
        /// </summary>
        public static void Get_init_info()
        {
            byte[] buff;
            // Header fields start at byte 5 of the reply and are packed back to back:
            // 2+1+4+4+4+2+1+4+2 bytes, then six 2-byte channel ids and a 2-byte interval, ending
            // at byte 42.
            int st_index = 5;


            clsGlobal.Modbus_comm.verReadWrite(clsGlobal.curSID,
                clsGlobal.vtag("_TrendLog_Binary"),
                64,
                1,
                new byte[0]);

            // Gives the device time to answer before the input buffer is checked.
            System.Threading.Thread.Sleep(200);
            if (clsGlobal.Modbus_comm.clsComm.InBufferCount > 64)
            {
                buff = (byte[])clsGlobal.Modbus_comm.clsComm.Input;

                // Only checks that byte 5 exists; the reads up to byte 42 rely on the earlier
                // count test of more than 64 bytes.
                if (buff.Length > st_index)
                {
                    log_header.trend_control = clsTools.Bytes_to_Word16(buff[st_index], buff[st_index + 1]);
                    st_index += 2;
                    log_header.trend_status = buff[st_index];
                    st_index++;
                    log_header.start_time = clsTools.Bytes_to_Word32(buff[st_index], buff[st_index + 1], buff[st_index + 2], buff[st_index + 3]);
                    st_index += 4;
                    log_header.trig_time = clsTools.Bytes_to_Word32(buff[st_index], buff[st_index + 1], buff[st_index + 2], buff[st_index + 3]);
                    st_index += 4;
                    log_header.end_time = clsTools.Bytes_to_Word32(buff[st_index], buff[st_index + 1], buff[st_index + 2], buff[st_index + 3]);
                    st_index += 4;
                    log_header.log_size = clsTools.Bytes_to_Word16(buff[st_index], buff[st_index + 1]);
                    st_index += 2;
                    log_header.channels_per_frame = (byte)buff[st_index];
                    st_index++;
                    log_header.valid_frames = clsTools.Bytes_to_Word32(buff[st_index], buff[st_index + 1], buff[st_index + 2], buff[st_index + 3]);
                    st_index += 4;
                    log_header.next_index = clsTools.Bytes_to_Word16(buff[st_index], buff[st_index + 1]);
                    st_index += 2;
                    for (int a = 0; a < 6; a++)
                    {
                        // Each 16-bit word is cast to short so channel ids index
                        // AnalogNonCachedArray and 255 marks an unused slot.
                        log_header.log_CHs[a] = (short)clsTools.Bytes_to_Word16(buff[st_index], buff[st_index + 1]);
                        st_index += 2;
                    }
                    log_header.HM_interval = clsTools.Bytes_to_Word16(buff[st_index], buff[st_index + 1]);
                }
            }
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
            this.helpProvider1 = new System.Windows.Forms.HelpProvider();
            this.progressBar1 = new System.Windows.Forms.ProgressBar();
            this.pal_data = new System.Windows.Forms.Panel();
            this.lbl_valid = new System.Windows.Forms.Label();
            this.btnSave = new System.Windows.Forms.Button();
            this.pal_graph = new System.Windows.Forms.Panel();
            this.lblWaiting = new System.Windows.Forms.Label();
            this.lblCapture = new System.Windows.Forms.Label();
            this.pal_comm = new System.Windows.Forms.Panel();
            this.label4 = new System.Windows.Forms.Label();
            this.textBox3 = new System.Windows.Forms.TextBox();
            this.btnDatapt = new System.Windows.Forms.Button();
            this.label3 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.txt_Trend_S = new System.Windows.Forms.TextBox();
            this.textBox2 = new System.Windows.Forms.TextBox();
            this.textBox1 = new System.Windows.Forms.TextBox();
            this.btnStart = new System.Windows.Forms.Button();
            this.splitter1 = new System.Windows.Forms.Splitter();
            this.mainMenu1 = new System.Windows.Forms.MainMenu();
            this.menuItem1 = new System.Windows.Forms.MenuItem();
            this.menu_page = new System.Windows.Forms.MenuItem();
            this.menu_view = new System.Windows.Forms.MenuItem();
            this.menu_print = new System.Windows.Forms.MenuItem();
            this.pal_data.SuspendLayout();
            this.pal_comm.SuspendLayout();
            this.SuspendLayout();
            // 
            // progressBar1
            // 
            this.progressBar1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.progressBar1.Location = new System.Drawing.Point(0, 510);
            this.progressBar1.Name = "progressBar1";
            this.progressBar1.Size = new System.Drawing.Size(768, 16);
            this.progressBar1.TabIndex = 0;
            // 
            // pal_data
            // 
            this.pal_data.AutoScroll = true;
            this.pal_data.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(224)), ((System.Byte)(224)), ((System.Byte)(224)));
            this.pal_data.Controls.Add(this.lbl_valid);
            this.pal_data.Controls.Add(this.btnSave);
            this.pal_data.Controls.Add(this.pal_graph);
            this.pal_data.Controls.Add(this.lblWaiting);
            this.pal_data.Controls.Add(this.lblCapture);
            this.pal_data.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pal_data.Location = new System.Drawing.Point(172, 0);
            this.pal_data.Name = "pal_data";
            this.pal_data.Size = new System.Drawing.Size(596, 510);
            this.pal_data.TabIndex = 4;
            this.pal_data.SizeChanged += new System.EventHandler(this.pal_data_SizeChanged);
            this.pal_data.Paint += new System.Windows.Forms.PaintEventHandler(this.pal_data_Paint);
            // 
            // lbl_valid
            // 
            this.lbl_valid.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.lbl_valid.Location = new System.Drawing.Point(536, 96);
            this.lbl_valid.Name = "lbl_valid";
            this.lbl_valid.Size = new System.Drawing.Size(56, 24);
            this.lbl_valid.TabIndex = 4;
            this.lbl_valid.Text = "No Data";
            this.lbl_valid.Visible = false;
            // 
            // btnSave
            // 
            this.btnSave.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnSave.Location = new System.Drawing.Point(520, 472);
            this.btnSave.Name = "btnSave";
            this.btnSave.Size = new System.Drawing.Size(64, 24);
            this.btnSave.TabIndex = 3;
            this.btnSave.Text = "&Save";
            this.btnSave.Click += new System.EventHandler(this.btnSave_Click);
            // 
            // pal_graph
            // 
            this.pal_graph.BackColor = System.Drawing.Color.White;
            this.pal_graph.Location = new System.Drawing.Point(48, 40);
            this.pal_graph.Name = "pal_graph";
            this.pal_graph.Size = new System.Drawing.Size(456, 432);
            this.pal_graph.TabIndex = 2;
            this.pal_graph.Paint += new System.Windows.Forms.PaintEventHandler(this.pal_graph_Paint);
            // 
            // lblWaiting
            // 
            this.lblWaiting.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.lblWaiting.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(255)), ((System.Byte)(192)), ((System.Byte)(128)));
            this.lblWaiting.Location = new System.Drawing.Point(536, 48);
            this.lblWaiting.Name = "lblWaiting";
            this.lblWaiting.Size = new System.Drawing.Size(56, 32);
            this.lblWaiting.TabIndex = 1;
            this.lblWaiting.Text = "Waiting Trigger";
            this.lblWaiting.Visible = false;
            // 
            // lblCapture
            // 
            this.lblCapture.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.lblCapture.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(255)), ((System.Byte)(192)), ((System.Byte)(128)));
            this.lblCapture.Location = new System.Drawing.Point(536, 16);
            this.lblCapture.Name = "lblCapture";
            this.lblCapture.Size = new System.Drawing.Size(56, 24);
            this.lblCapture.TabIndex = 0;
            this.lblCapture.Text = "Capturing";
            this.lblCapture.Visible = false;
            // 
            // pal_comm
            // 
            this.pal_comm.BackColor = System.Drawing.SystemColors.Control;
            this.pal_comm.Controls.Add(this.label4);
            this.pal_comm.Controls.Add(this.textBox3);
            this.pal_comm.Controls.Add(this.btnDatapt);
            this.pal_comm.Controls.Add(this.label3);
            this.pal_comm.Controls.Add(this.label2);
            this.pal_comm.Controls.Add(this.label1);
            this.pal_comm.Controls.Add(this.txt_Trend_S);
            this.pal_comm.Controls.Add(this.textBox2);
            this.pal_comm.Controls.Add(this.textBox1);
            this.pal_comm.Controls.Add(this.btnStart);
            this.pal_comm.Dock = System.Windows.Forms.DockStyle.Left;
            this.pal_comm.Location = new System.Drawing.Point(0, 0);
            this.pal_comm.Name = "pal_comm";
            this.pal_comm.Size = new System.Drawing.Size(168, 510);
            this.pal_comm.TabIndex = 5;
            // 
            // label4
            // 
            this.label4.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.label4.Location = new System.Drawing.Point(8, 472);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(120, 16);
            this.label4.TabIndex = 17;
            this.label4.Text = "Trigger Date/Time";
            // 
            // textBox3
            // 
            this.textBox3.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.textBox3.Location = new System.Drawing.Point(8, 488);
            this.textBox3.Name = "textBox3";
            this.textBox3.Size = new System.Drawing.Size(152, 20);
            this.textBox3.TabIndex = 16;
            this.textBox3.Text = "";
            // 
            // btnDatapt
            // 
            this.btnDatapt.Location = new System.Drawing.Point(8, 448);
            this.btnDatapt.Name = "btnDatapt";
            this.btnDatapt.Size = new System.Drawing.Size(104, 24);
            this.btnDatapt.TabIndex = 15;
            this.btnDatapt.Text = "Data Point On/Off";
            this.btnDatapt.Click += new System.EventHandler(this.btnDatapt_Click);
            // 
            // label3
            // 
            this.label3.Location = new System.Drawing.Point(8, 384);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(120, 16);
            this.label3.TabIndex = 14;
            this.label3.Text = "End Date/Time";
            // 
            // label2
            // 
            this.label2.Location = new System.Drawing.Point(8, 344);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(120, 16);
            this.label2.TabIndex = 13;
            this.label2.Text = "Start Date/Time";
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(8, 424);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(48, 16);
            this.label1.TabIndex = 12;
            this.label1.Text = "Status";
            // 
            // txt_Trend_S
            // 
            this.txt_Trend_S.Location = new System.Drawing.Point(80, 424);
            this.txt_Trend_S.Name = "txt_Trend_S";
            this.txt_Trend_S.Size = new System.Drawing.Size(64, 20);
            this.txt_Trend_S.TabIndex = 11;
            this.txt_Trend_S.Text = "";
            // 
            // textBox2
            // 
            this.textBox2.Location = new System.Drawing.Point(8, 400);
            this.textBox2.Name = "textBox2";
            this.textBox2.Size = new System.Drawing.Size(152, 20);
            this.textBox2.TabIndex = 9;
            this.textBox2.Text = "";
            // 
            // textBox1
            // 
            this.textBox1.Location = new System.Drawing.Point(8, 360);
            this.textBox1.Name = "textBox1";
            this.textBox1.Size = new System.Drawing.Size(152, 20);
            this.textBox1.TabIndex = 8;
            this.textBox1.Text = "";
            // 
            // btnStart
            // 
            this.btnStart.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.btnStart.Location = new System.Drawing.Point(32, 480);
            this.btnStart.Name = "btnStart";
            this.btnStart.Size = new System.Drawing.Size(80, 24);
            this.btnStart.TabIndex = 7;
            this.btnStart.Text = "Start";
            this.btnStart.Click += new System.EventHandler(this.btnStart_Click);
            // 
            // splitter1
            // 
            this.splitter1.Location = new System.Drawing.Point(168, 0);
            this.splitter1.Name = "splitter1";
            this.splitter1.Size = new System.Drawing.Size(4, 510);
            this.splitter1.TabIndex = 6;
            this.splitter1.TabStop = false;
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
                                                                                      this.menu_view,
                                                                                      this.menu_print});
            this.menuItem1.Text = "Print";
            // 
            // menu_page
            // 
            this.menu_page.Index = 0;
            this.menu_page.Text = "Page Setup";
            this.menu_page.Click += new System.EventHandler(this.menu_page_Click);
            // 
            // menu_view
            // 
            this.menu_view.Index = 1;
            this.menu_view.Text = "Print preview";
            this.menu_view.Click += new System.EventHandler(this.menu_view_Click);
            // 
            // menu_print
            // 
            this.menu_print.Index = 2;
            this.menu_print.Text = "Print";
            this.menu_print.Click += new System.EventHandler(this.menu_print_Click);
            // 
            // frmTrending_local
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(768, 526);
            this.Controls.Add(this.pal_data);
            this.Controls.Add(this.splitter1);
            this.Controls.Add(this.pal_comm);
            this.Controls.Add(this.progressBar1);
            this.Menu = this.mainMenu1;
            this.Name = "frmTrending_local";
            this.helpProvider1.SetShowHelp(this, true);
            this.Text = "Local Trending";
            this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
            this.Load += new System.EventHandler(this.frmTrending_local_Load);
            this.Closed += new System.EventHandler(this.frmTrending_local_Closed);
            this.pal_data.ResumeLayout(false);
            this.pal_comm.ResumeLayout(false);
            this.ResumeLayout(false);

        }
		#endregion

		/// <summary>
		/// Derives frame_num and V_X_step from the header and allocates one point array per
		/// channel; must run after init_form and set_grid because it uses trend_CH and pal_graph.
		/// </summary>
		private void set_init_data()
		{
			update_timer.Interval = 5000 ;
			// For example a limit of 1200 entries with 3 channels gives 400 frames; with no
			// channels frame_num stays 0.
			if (log_header.channels_per_frame > 0) frame_num = (UInt32)(clsGlobal.TRENDLOG_MAX_ENTRIES/log_header.channels_per_frame);
			else frame_num = 0; 
			for(int a=0;a<log_header.channels_per_frame;a++) 
			{
                trend_CH[a].Text = clsGlobal.AnalogNonCachedArray[log_header.log_CHs[a]].DisplayText;
			}

			// With a 456 px graph and 400 frames each frame is 1.14 px wide; more frames than
			// pixels are clamped to 1 px, which lets the curve run past the right edge.
			V_X_step = (float)pal_graph.Size.Width/frame_num;
			if (V_X_step < 1) V_X_step = 1;
			for(int i=0;i<log_header.channels_per_frame;i++)
			{
                dw_point_arr[i].PA = new PointF[frame_num];
                dw_point_arr[i].PA.Initialize();
			}
		}

		/// <summary>
		/// Nothing is read or built when no connection is open; otherwise the order below matters
		/// because each step uses state the previous one set.
		/// </summary>
		private void frmTrending_local_Load(object sender, System.EventArgs e)
		{

            if (clsGlobal._connect > 0)
            {
                Get_init_info();

                get_status();
                init_form();
                this._pre_setting = init_pre_setting();
                set_init_data();

                update_time_display();
                // Slow speed starts polling on its own only when the log is not yet full; the
                // button then offers Abort.
                if (_slow_speed == true)
                {
                    SP_timer.Interval = 9900;
                    if (log_header.valid_frames < frame_num)
                    {
                        btnStart.Text = "Abort";
                        SP_timer.Tick += new System.EventHandler(this.SP_timer_Tick);
                        SP_timer.Start();
                        SP_update_on = true;
                    }
                }
            }
		}

        /// <summary>
        /// Shows the header times and stops slow polling once valid_frames reaches frame_num.
        /// </summary>
        private void update_time_display()
        {
            textBox1.Text = frmMaint.Time_T2DateTime(log_header.start_time).ToString();
            textBox2.Text = frmMaint.Time_T2DateTime (log_header.end_time).ToString();
            textBox3.Text = frmMaint.Time_T2DateTime(log_header.trig_time).ToString();
            if (log_header.valid_frames >= frame_num && SP_update_on)
            {
                SP_timer.Stop();
                SP_update_on = false;
            }
            // The "No Data" label shows exactly when the header reports no valid frames.
            if (log_header.valid_frames == 0)
            {
                lbl_valid.Visible = true;
            }
            else
            {
                lbl_valid.Visible = false;
            }
        }

        /// <summary>
        /// Slow-speed poll: refreshes header and status, then reads the whole log again; ignored
        /// until the first read has completed, and any exception is dropped so the timer keeps
        /// ticking.
        /// </summary>
        private void SP_timer_Tick(object sender, EventArgs e)
        {

            if (_first_load == false)
            {
                try
                {
                    Get_init_info();
                    update_time_display();

                    txt_Trend_S.Text = log_header.trend_status.ToString(); ;
                    /* Trend status changed */
                    if ((log_header.trend_status & 0x01) != 0)
                    {
                        lblCapture.Visible = true;
                    }
                    else
                    {
                        lblCapture.Visible = false;
                        SP_timer.Stop();
                        SP_update_on = false;
                        btnStart.Text = "Start";
                    }
                    /* Trigger changed */
                    if ((log_header.trend_status & 0x02) != 0)
                    {
                        lblWaiting.Visible = true;
                    }
                    else
                    {
                        lblWaiting.Visible = false;
                    }
                    read_all_log();

                }
                catch
                {

                }
            }
        }
        /// <summary>
        /// Reflects trend_status in the UI; while bit 1 (waiting for trigger) is set it arms the 5
        /// s timer instead of reading, otherwise it starts a full log read.
        /// </summary>
        private void get_status()
        {

            txt_Trend_S.Text = log_header.trend_status.ToString(); ;
            /* Trend status changed */
            if ((log_header.trend_status & 0x01) != 0)
            {
                lblCapture.Visible = true;
            }
            else
            {
                lblCapture.Visible = false;
            }
            /* Trigger changed */
            if ((log_header.trend_status & 0x02) != 0)
            {
                lblWaiting.Visible = true;
                set_update(true);
            }
            else
            {
                lblWaiting.Visible = false;
                read_all_log();
            }
        }
		
        /// <summary>
        /// Hooks the tick on start and unhooks it on stop, so each start must be paired with a stop
        /// or the handler would run once per extra hook.
        /// </summary>
        public void set_update(bool update_start) 
        {
            if (update_start == true)
            {
                update_timer.Tick += new System.EventHandler(this.update_timer_Tick);
                update_timer.Start();
            }
            else
            {
                update_timer.Stop();
                update_timer.Tick -= new System.EventHandler(this.update_timer_Tick);
            }
        }

        /// <summary>
        /// Stops and unhooks itself first, so get_status can arm it again without doubling the
        /// handler.
        /// </summary>
        private void update_timer_Tick(object sender, EventArgs e)
		{
            this.set_update(false);
            if (clsGlobal._connect > 0)
            {
                Get_init_info();
                update_time_display();
                get_status();
            }
		}
		/// <summary>
		/// Each read builds a new reader wired to get_one for progress and get_all for completion;
		/// the last one is kept so closing the form can release it.
		/// </summary>
		private void read_all_log()
		{
            clsReadTrending.Notify_read_one read_one = new clsReadTrending.Notify_read_one(get_one);
            clsReadTrending.Notify_read_all read_all = new clsReadTrending.Notify_read_all(get_all);

            Read_log_data = new clsReadTrending(read_one, read_all);
            Read_log_data.Request_log_data();
		}

		/// <summary>
		/// Adds 5% per notification and wraps back to 0 once past 95, since the total count is not
		/// known here.
		/// </summary>
		private void get_one()
		{
			if (progressBar1.Value > 95) progressBar1.Value = 0;
			else progressBar1.Value += 5;
		}
		/// <summary>
		/// Completion path: copies the scale boxes into the limit arrays, rebuilds the points and
		/// clears _first_load, which enables SP ticks and value-change redraws.
		/// </summary>
		private void get_all()
		{
            if (_slow_speed == false) btnStart.Text = "Start";
			progressBar1.Value = 0;
			get_maxmin();
			log_dot();
            _first_load = false;
			this.Refresh();
		}

		/// <summary>
		/// Takes the NumericUpDown values as the limits, so any text that screen_update reverted is
		/// not used.
		/// </summary>
		private void get_maxmin()
		{
			for(int a=0;a<log_header.channels_per_frame;a++)
			{
				max_array[a] = (int)txt_color_max[a].Value;
				min_array[a] = (int)txt_color_min[a].Value;
			}
		}

		/// <summary>
		/// The button text is the state: Start begins a capture and Abort cancels it; data_log is
		/// cleared in both cases.
		/// </summary>
		private void btnStart_Click(object sender, System.EventArgs e)
		{
            Array.Clear(data_log, 0, data_log.Length);
			if(_slow_speed)
			{
				if(this.btnStart.Text=="Start")
				{
					btnStart.Text = "Abort";
                    if (_stop_end == true)
                    {
                        // With stop-at-end the device buffer is cleared before polling starts
                        // again.
                        clear_buff();
                    }
					// Removing first keeps exactly one handler attached however many times Start
					// is pressed.
					SP_timer.Tick -=new System.EventHandler(this.SP_timer_Tick);
					SP_timer.Tick +=new System.EventHandler(this.SP_timer_Tick);
					SP_timer.Start();
                    SP_update_on = true;
				}
				else
				{
					btnStart.Text = "Start";
					SP_timer.Stop();
					SP_timer.Tick -=new System.EventHandler(this.SP_timer_Tick);
                    SP_update_on = false;
				}
			}
			else
			{
				if (this.btnStart.Text=="Start")
				{
					btnStart.Text = "Abort";
					// Fast mode always clears the device buffer and zeroes the points, so an empty
					// grid is shown until new data arrives.
					clear_buff();
					for(int a=0;a<log_header.channels_per_frame;a++)
					{
                        Array.Clear(dw_point_arr[a].PA, 0, dw_point_arr[a].PA.Length);
					}
					this.Refresh();
                }
                else
                {
                    btnStart.Text = "Start";
                    check_buff.Stop();
                    check_buff.Tick -= new System.EventHandler(this.check_buff_Tick);
                    return;
                }

                // Reads at once if the buffer is already full, otherwise check_buff_Tick polls
                // every second and reads once it fills.
                if (frmTrending_CFG.IsBuffFull () == true)
				{
                    read_all_log();
                }
                else
                {
                    check_buff.Interval = 1000;
                    check_buff.Tick += new System.EventHandler(this.check_buff_Tick);
                    check_buff.Start();
                }
			}
		}
        private void check_buff_Tick(object sender, EventArgs e)
        { 
            if (frmTrending_CFG.IsBuffFull())
            {
                check_buff.Stop();
                check_buff.Tick -= new System.EventHandler(this.check_buff_Tick);
                read_all_log();
            }
        }
        /// <summary>
        /// Writes two zero bytes to the TrendLog_Channels_Per_Frame tag, waits 200 ms and keeps the
        /// reply in buff, then waits 100 ms more before the next request.
        /// </summary>
        public void clear_buff()
        {
            byte[] array = new byte[2];
            array[0] = 0;
            array[1] = 0;
            clsGlobal.Modbus_comm.verReadWrite(clsGlobal.curSID, clsGlobal.vtag("TrendLog_Channels_Per_Frame"), 2, 2, array);
            System.Threading.Thread.Sleep(200);
            buff = (byte[])clsGlobal.Modbus_comm.clsComm.Input;
            System.Threading.Thread.Sleep(100);

        }
		/// <summary>
		/// Example: pal_data 596 x 510 gives (596-100)/20 = 24 and (510-100)/20 = 20, so the graph
		/// becomes 480 x 400; integer division drops the remainder so cells stay whole pixels.
		/// </summary>
		private void set_grid()
		{
			X_step = (pal_data.Size.Width - EDGE_LEN)/GRID_NUM;
            Y_step = (pal_data.Size.Height - EDGE_LEN) / GRID_NUM;
            X_END = X_step * GRID_NUM;
            Y_END = Y_step * GRID_NUM;
			pal_graph.Width = X_END;
			pal_graph.Height = Y_END;
		}
		/// <summary>
		/// Draws 19 inner lines each way plus a thick dashed line at half height; onPrint 1 shifts
		/// everything by print_adj for the page.
		/// </summary>
		private void draw_X_Y(Graphics g,byte onPrint)
		{
			int tmp;
			tmp = (onPrint == 1)?print_adj:0;
			// vertical line
			Pen loc_pen = new Pen( Color.LightGreen, 1 );
            loc_pen.DashStyle = System.Drawing.Drawing2D.DashStyle.DashDot;

            for (int i = 1; i < GRID_NUM; i++)
            {
                g.DrawLine(loc_pen, tmp + X_step * i, tmp, X_step * i + tmp, Y_END + tmp);
            }
            for (int i = 1; i < GRID_NUM; i++)
            {
                g.DrawLine(loc_pen, tmp, Y_step * i + tmp, X_END + tmp, Y_step * i + tmp);
            }
            loc_pen.Dispose();

            Pen loc_pen1 = new Pen(Color.Black, 2);
            loc_pen1.DashStyle = System.Drawing.Drawing2D.DashStyle.Dash;
            g.DrawLine(loc_pen1, tmp, Y_step * GRID_NUM / 2 + tmp, X_END + tmp, Y_step * GRID_NUM / 2 + tmp);
            loc_pen1.Dispose();
		}

		/// <summary>
		/// Writes 0 at the bottom-left and 1..20 up the left side and along the bottom, in pal_data
		/// coordinates taken from pal_graph's location.
		/// </summary>
		private void draw_lbl(Graphics g)
		{

			int y_loc = Y_END + pal_graph.Location.Y;
			int x_loc = pal_graph.Location.X/2 + 5;
            g.DrawString("0", printFont, Brushes.Black, pal_graph.Location.X/2, Y_END + pal_graph.Location.Y, new StringFormat());
            for (int i = 1; i <= GRID_NUM; i++)
            {
                g.DrawString(i.ToString(), printFont, Brushes.Black, x_loc, y_loc - Y_step * i - 5, new StringFormat());
            }
            for (int i = 1; i <= GRID_NUM; i++)
            {
                g.DrawString(i.ToString(), printFont, Brushes.Black, x_loc + X_step * i + 5, y_loc, new StringFormat());
            }
		}
		
		/// <summary>
		/// Only the axis numbers are drawn on pal_data; the grid and curves are painted by
		/// pal_graph_Paint.
		/// </summary>
		private void pal_data_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
		{

			try
			{
				System.Drawing.Graphics g = e.Graphics;

				draw_lbl(g);
			}
			catch
			{
			}

		}
		/// <summary>
		/// Draws each channel's full point array; the circles mark every second point up to
		/// read_len when the data-point view is on.
		/// </summary>
		private void draw_cur(Graphics g)
		{
			if(clsGlobal._connect==0) return;
            if (log_header.valid_frames == 0) return;

			Pen [] loc_pen=new Pen[log_header.channels_per_frame];
             
            for (int a = 0; a < log_header.channels_per_frame; a++)
            {
                loc_pen[a] = new Pen(Color_Array[a], 2);
                g.DrawCurve(loc_pen[a], dw_point_arr[a].PA);
                if (data_pt_view == ON)
                {
                    for (int ia = 0; ia < read_len; ia += 2)
                    {
                        g.DrawEllipse(loc_pen[a], dw_point_arr[a].PA[ia].X,
                                      dw_point_arr[a].PA[ia].Y, 3, 3);
                    }
                }
                loc_pen[a].Dispose();
            }
		}

		/// <summary>
		/// Copies the first read_len points into a temporary array shifted by print_adj, so padded
		/// points past read_len are not printed.
		/// </summary>
		private void draw_cur_print(Graphics g)
		{
			if(clsGlobal._connect==0) return;
            if (log_header.valid_frames == 0) return;

			Pen [] loc_pen=new Pen[log_header.channels_per_frame];
			PointF [] dw_point=new PointF[read_len];
            for (int a = 0; a < log_header.channels_per_frame; a++)
            {
                loc_pen[a] = new Pen(Color_Array[a], 2);
                for (int ia = 0; ia < read_len; ia++)
                {
                    dw_point[ia].X = dw_point_arr[a].PA[ia].X + print_adj;
                    dw_point[ia].Y = dw_point_arr[a].PA[ia].Y + print_adj;
                }
                g.DrawCurve(loc_pen[a], dw_point);
                loc_pen[a].Dispose();
            }
		}

        /// <summary>
        /// Returns true exactly for slow speed without stop-at-end; the trigger-mode test returns
        /// the same false as the fall-through.
        /// </summary>
        public bool IsIndexMode()
        {
            bool bIndex = false;

            if (_slow_speed == true && _stop_end == false)
            {
                bIndex = true;
                return bIndex;
            }
            if (clsGlobal.trend_trig_mode == (int)clsTools.TRIGG_TYPE.STOP_END ||
                clsGlobal.trend_trig_mode == (int)clsTools.TRIGG_TYPE.STARTUP)
            {
                bIndex = false;
                return bIndex;
            }
            return bIndex;
        }

        private void stop_update()
        {
            try
            {
                this.SP_timer.Stop();
                this.SP_update_on = false;
                this.btnStart.Text = "Start";
            }
            catch
            {
            }
        }

        /// <summary>
        /// Lays out frames in stored order, frame x at x * V_X_step. In slow mode only frames at or
        /// beyond old_read_len are recomputed, except on a first load without stop-at-end; frames
        /// from read_len to frame_num copy the last real point so the curve ends flat.
        /// </summary>
        private void read_all(bool bChange)
        {
            int st_index = 0;
            int tmp = (IsPrint == true) ? print_adj : 0;

            for (uint x = 0; x < read_len; x++)
            {
                if (_slow_speed == false || (bChange == true && x >= old_read_len) || (_first_load == true && _stop_end == false))
                {
                    for (int count = 0; count < log_header.channels_per_frame; count++)
                    {
                        dw_point_arr[count].PA[x].X = tmp + (V_X_step * x);
                        if (clsGlobal.trend_speed == (int)clsTools.TREND_MODE.HI_SPEED)
                        {
                            // set_scale gives y = Y_END * (max - v) / (max - min); with Y_END 400
                            // and limits 0..1500, a value of 750 lands at y 200.
                            dw_point_arr[count].PA[x].Y = tmp + set_scale(clsTools.HS_V_A_Convert(data_log[st_index + count], count), min_array[count], max_array[count]);
                        }
                        else
                        {
                            dw_point_arr[count].PA[x].Y = tmp + set_scale(data_log[st_index + count], min_array[count], max_array[count]);
                        }
                    }
                }
                // Advances one frame even when the frame was skipped, so the index stays aligned
                // with x.
                st_index += log_header.channels_per_frame;
            }
            if (read_len < frame_num)
            {
                for (uint a = read_len; a < frame_num; a++)
                {
                    for (int index = 0; index < log_header.channels_per_frame; index++)
                    {
                        // Relies on read_len being at least 1; log_dot returns early when
                        // valid_frames is 0.
                        dw_point_arr[index].PA[a].X = dw_point_arr[index].PA[read_len - 1].X;
                        dw_point_arr[index].PA[a].Y = dw_point_arr[index].PA[read_len - 1].Y;
                    }
                }
            }
        }

        /// <summary>
        /// Reads the ring buffer newest first: next_index is one frame past the newest, so it
        /// starts a frame back and fills x from right to left. Example with 3 channels and
        /// next_index 6: frames at 3, then 0, then it wraps to frame_num * 3 - 3.
        /// </summary>
        private void read_all_index()
        {
            int st_index = log_header.next_index - log_header.channels_per_frame;

            for (int x = (int)read_len - 1; x >= 0; x--)
            {
                if (st_index < 0)
                {
                    st_index = (int)(frame_num * log_header.channels_per_frame) - log_header.channels_per_frame;
                }
                for (int count = 0; count < log_header.channels_per_frame; count++)
                {
                    dw_point_arr[count].PA[x].X = V_X_step * x;
                    if (clsGlobal.trend_speed == (int)clsTools.TREND_MODE.HI_SPEED)
                    {
                        dw_point_arr[count].PA[x].Y = set_scale(clsTools.HS_V_A_Convert(data_log[st_index + count], count), min_array[count], max_array[count]);
                    }
                    else
                    {
                        dw_point_arr[count].PA[x].Y = set_scale(data_log[st_index + count], min_array[count], max_array[count]);
                    }
                }
                st_index -= log_header.channels_per_frame;
            }
            if (read_len < frame_num)
            {
                for (uint a = read_len; a < frame_num; a++)
                {
                    for (int index = 0; index < log_header.channels_per_frame; index++)
                    {
                        dw_point_arr[index].PA[a].X = dw_point_arr[index].PA[read_len - 1].X;
                        dw_point_arr[index].PA[a].Y = dw_point_arr[index].PA[read_len - 1].Y;
                    }
                }
            }
        }

        /// <summary>
        /// Moves existing points one place left for lower x and fills the top positions from the
        /// ring, newest at the right; positions are compared against read_len minus the channel
        /// count.
        /// </summary>
        private void append_last_index()
        {
            int st_index = log_header.next_index - log_header.channels_per_frame;

            for (int x = (int)read_len - 1; x >= 0; x--)
            {
                if (st_index < 0)
                {
                    st_index = (int)(frame_num * log_header.channels_per_frame) - log_header.channels_per_frame;
                }
                for (int count = 0; count < log_header.channels_per_frame; count++)
                {
                    if (x < (read_len - log_header.channels_per_frame))
                    {
                        dw_point_arr[count].PA[x].X = dw_point_arr[count].PA[x + 1].X;
                        dw_point_arr[count].PA[x].Y = dw_point_arr[count].PA[x + 1].Y;
                    }
                    else
                    {
                        dw_point_arr[count].PA[x].X = V_X_step * x;
                        if (clsGlobal.trend_speed == (int)clsTools.TREND_MODE.HI_SPEED)
                        {
                            dw_point_arr[count].PA[x].Y = set_scale(clsTools.HS_V_A_Convert(data_log[st_index + count], count), min_array[count], max_array[count]);
                        }
                        else
                        {
                            dw_point_arr[count].PA[x].Y = set_scale(data_log[st_index + count], min_array[count], max_array[count]);
                        }
                    }
                }
                st_index -= log_header.channels_per_frame;
            }
        }

        /// <summary>
        /// Chooses the frame count and layout: slow mode draws min(valid_frames, frame_num) frames
        /// and flags a change when that count moved; stored order is used unless index mode finds a
        /// full buffer with polling stopped, in which case polling is stopped and the ring is read
        /// newest first.
        /// </summary>
        private void log_dot()
        {
            if (log_header.valid_frames == 0) return;
            bool bChange = false;
            read_len = frame_num;
            if (_slow_speed == true)
            {
                read_len = (log_header.valid_frames > 0) ? log_header.valid_frames : 0;
                read_len = (read_len > frame_num) ? frame_num : read_len;
                if (old_read_len != read_len) bChange = true;
            }

            if (IsIndexMode() == false || log_header.valid_frames < frame_num ||
                SP_update_on == true)
            {
                read_all(bChange);
                if (bChange == true)
                    old_read_len = read_len;
            }

            else if (_slow_speed == true && _stop_end == false &&
                log_header.valid_frames >= frame_num && SP_update_on == false)
            {
                stop_update();
                read_len = frame_num;
                read_all_index();
            }
            if (bChange == true)
            {
                old_read_len = read_len;
            }
        }

		/// <summary>
		/// Raises the channel's maximum to the value when it is larger and never lowers it.
		/// </summary>
		private void set_max_min(int index,int data_value)
		{
			if(data_value>max_array[index])
				max_array[index] = data_value;
			
		}

		/// <summary>
		/// Maps a value between min_v and max_v to a y from Y_END (at min) down to 0 (at max); max
		/// must differ from min, as the second term divides ints and equal limits throw.
		/// </summary>
		private float	set_scale(float orig_v, int min_v,int	max_v)
		{
			float	y;

			y=Y_END - (Y_END*orig_v)/(max_v - min_v) + (Y_END*min_v)/(max_v - min_v);
			return	y;
		}

		/// <summary>
		/// All-integer form: each division truncates before the float result, so 400 * 100 / 1500
		/// gives 26 rather than 26.67.
		/// </summary>
		private float set_scale(int orig_v, int min_v,int max_v)
		{
			float	y;

			y=Y_END - (Y_END*orig_v)/(max_v - min_v) + (Y_END*min_v)/(max_v - min_v);
			return	y;
		}

		/// <summary>
		/// Resizing recomputes the grid, but points are only placed again on the next log_dot.
		/// </summary>
		private void pal_data_SizeChanged(object sender, System.EventArgs e)
		{
			set_grid();
			this.Refresh();
		}

		/// <summary>
		/// After the first read a limit change rescales all points right away; before it only the
		/// limit arrays change.
		/// </summary>
		private void local_max_ValueChanged(object sender, System.EventArgs e)
		{
			screen_update();
            if (_first_load == false)
            {
                log_dot();
            }
			this.Refresh();
		}

		private void local_min_ValueChanged(object sender, System.EventArgs e)
		{
			screen_update();
            if (_first_load == false)
            {
                log_dot();
            }
			this.Refresh();
		}

		/// <summary>
		/// Keeps max above min per channel: a new max is accepted only if above the current min and
		/// a new min only if below the current max, otherwise the text returns to the stored value.
		/// Example: min 0, typing max -5 restores the old max.
		/// </summary>
		private void screen_update()
		{
			int temp;
			for(int a=0;a<log_header.channels_per_frame;a++)
			{
				if(txt_color_max[a].Text!="")
				{
					try
					{
						temp = int.Parse(txt_color_max[a].Text);
						if(temp > min_array[a]) 
						{
							max_array[a] = temp;
						}
						else
						{
							txt_color_max[a].Text = max_array[a].ToString();
						}
					}
					catch
					{
						txt_color_max[a].Text = max_array[a].ToString();
					}
				}
				if(txt_color_min[a].Text!="")
				{
					try
					{
						temp = int.Parse(txt_color_min[a].Text);
						if(temp < max_array[a]) 
						{
							min_array[a] = temp;
						}
						else
						{
							txt_color_min[a].Text = min_array[a].ToString();
						}
					}
					catch
					{
						txt_color_min[a].Text = min_array[a].ToString();
					}
				}
			}
		}
        /// <summary>
        /// Stops every timer and unhooks its handler so no tick runs on the closed form, then saves
        /// the scale settings.
        /// </summary>
        private void frmTrending_local_Closed(object sender, System.EventArgs e)
        {
            this.set_update(false);
            check_buff.Stop();
            check_buff.Tick -= new System.EventHandler(this.check_buff_Tick);
            check_buff.Dispose();
            if (_slow_speed == true)
            {
                SP_timer.Stop();
                SP_timer.Tick -= new System.EventHandler(this.SP_timer_Tick);
                SP_timer.Dispose();
                SP_update_on = false;
            }
            try
            {
                // Read_log_data is null if no read was ever started; the catch covers that case.
                Read_log_data.release_res();
            }
            catch
            {
            }
            save_setting();
        }

        private void pal_graph_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
        {
            try
            {
                System.Drawing.Graphics g = e.Graphics;
                draw_X_Y(g,0);
                draw_cur(g);
            }
            catch
            {
            }
		}

		/// <summary>
		/// Returns the channel whose label is under the cursor, or -1; pal_comm sits at the client
		/// origin, so label bounds line up with form client coordinates.
		/// </summary>
		private int get_location()
		{
			Point loc_point = System.Windows.Forms.Cursor.Position;
			loc_point = this.PointToClient(loc_point);
			for(int i=0;i<log_header.channels_per_frame;i++)
			{
				if(trend_CH[i].Bounds.Contains(loc_point))
				{
					v_display.Location = txt_color_max[i].Location;
					return i;
				}
			}
			return -1;
		}

		/// <summary>
		/// Builds a comma-separated list of one channel's raw values: stored order for a partly
		/// filled log outside index mode, else newest first around the ring for frame_num frames.
		/// Reads outside data_log are skipped silently.
		/// </summary>
		private string get_text_display(int lbl_no)
		{
			int			st_index;
			string 		str_out="";

            if(log_header.valid_frames == 0) return str_out;
            if(IsIndexMode()==false && log_header.valid_frames < frame_num)
            {
                st_index = 0;
                /* Startup mode or slow speed and stop-at-end */
                for (int count = 0; count < log_header.valid_frames; count++)
                {
                    try
                    {
                        str_out += data_log[st_index + lbl_no].ToString() + ",";
                        st_index += log_header.channels_per_frame;
                    }
                    catch
                    {
                    }
                }
            }
            else
            {
                st_index = log_header.next_index - log_header.channels_per_frame;
                if (st_index < 0)
                {
                    st_index = (int)(frame_num * log_header.channels_per_frame) - log_header.channels_per_frame;
                }
                for (int x = 0; x < frame_num; x++)
                {
                    try
                    {
                        str_out += data_log[st_index + lbl_no].ToString() + ",";
                        st_index -= log_header.channels_per_frame;
                        if (st_index < 0)
                        {
                            st_index = (int)(frame_num * log_header.channels_per_frame) - log_header.channels_per_frame;
                        }
                    }
                    catch
                    {
                    }
                }
            }
            return str_out;
			
		}

		/// <summary>
		/// Only a right-click shows the pop-up; it is placed at the channel's max box.
		/// </summary>
		private void trend_CH_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			if(e.Button == MouseButtons.Right)
			{
				int i = get_location();
				if(i!=-1)
				{
					v_display.Text = get_text_display(i);
					v_display.BringToFront();
					v_display.Visible = true;
				
					this.Refresh();
				}
			}
		}

		private void trend_CH_MouseLeave(object sender, System.EventArgs e)
		{
			v_display.Visible = false;
		}


		/// <summary>
		/// Toggles the point circles; the state is saved with the settings on close.
		/// </summary>
		private void btnDatapt_Click(object sender, System.EventArgs e)
		{
			if(this.data_pt_view == ON)
			{
				this.data_pt_view = OFF;
			}
			else
			{
				this.data_pt_view = ON;
			}
			this.Refresh();
		}

		// Refresh reaches the form's own controls only (Mono): the graph sits in pal_data
		public override void Refresh()
		{
			base.Refresh();
			pal_graph.Refresh();
		}

		/// <summary>
		/// clsReadTrending.save_file writes the file first; the rows from this form are appended
		/// only when it reports success.
		/// </summary>
		private void btnSave_Click(object sender, System.EventArgs e)
		{

			if (clsGlobal._connect > 0)
			{
				SaveFileDialog save_f_dialog = new SaveFileDialog();
				save_f_dialog.Filter = "CSV File(*.csv) | *.csv";

				if ( save_f_dialog.ShowDialog(this) == System.Windows.Forms.DialogResult.OK )
				{
					file_name = save_f_dialog.FileName;
                    if (clsReadTrending.save_file(file_name) == true)
                    {
                        append_file(file_name);
                    }
				}
			}
		}
		/// <summary>
		/// Writes read_len rows in stored order, one column per channel with a trailing comma,
		/// converting high-speed samples with HS_V_A_Convert.
		/// </summary>
		private void append_file(string append_file)
		{
			System.IO.StreamWriter sw = new System.IO.StreamWriter(append_file,true);
			for(int k=0;k<read_len;k++)
			{
				for(int a=0;a<log_header.channels_per_frame;a++)
				{

					if (clsGlobal.trend_speed == (int)clsTools.TREND_MODE.HI_SPEED)
						sw.Write(clsTools.HS_V_A_Convert (data_log[a+k*log_header.channels_per_frame],a).ToString());
					else
						sw.Write(data_log[a+k*log_header.channels_per_frame].ToString());
					sw.Write(",");
                }
				sw.Write(sw.NewLine);
			}
			sw.Close();
		}

		/// <summary>
		/// Overwrites the settings file with the serialized settings.
		/// </summary>
		private void SerializeSetting(clsLocalTrendingSetting trending_set)
		{

			System.IO.StreamWriter f;

			f = new System.IO.StreamWriter(local_SET_FILE);
			System.Xml.Serialization.XmlSerializer s = new System.Xml.Serialization.XmlSerializer(typeof(clsLocalTrendingSetting));
			//set data to xml file
			s.Serialize(f, trending_set);
			f.Close();
		}

		/// <summary>
		/// Expects the root element Local_Trending_Setting; a missing or unreadable file gives a
		/// default-constructed settings object instead of an error.
		/// </summary>
		public clsLocalTrendingSetting DeserializeSetting()
		{

			string fileName = local_SET_FILE;
			clsLocalTrendingSetting rtnVal = new clsLocalTrendingSetting();

			//open xml file
			try
			{
				System.IO.FileStream f = new System.IO.FileStream(fileName, System.IO.FileMode.Open);
				System.Xml.Serialization.XmlSerializer s = new System.Xml.Serialization.XmlSerializer(typeof(clsLocalTrendingSetting),new System.Xml.Serialization.XmlRootAttribute("Local_Trending_Setting"));
				rtnVal = (clsLocalTrendingSetting)s.Deserialize(f);
				//close xml file
				f.Close();
			}
			catch
			{

			}
			return rtnVal;

		}
		/// <summary>
		/// Restores the data-point toggle and, per channel, the saved limits only when the stored
		/// channel id matches the one now logged; any exception makes it return false.
		/// </summary>
		private bool init_pre_setting()
		{
			try
			{
                clsLocalTrendingSetting set = DeserializeSetting();
				data_pt_view = set.Data_Point;				
				for(int i =0;i<log_header.channels_per_frame;i++)
				{
					if(set.set_array[i].ChannelID == log_header.log_CHs[i])
					{
						txt_color_max[i].Value = set.set_array[i].max;
						txt_color_min[i].Value = set.set_array[i].min;
					}
				}
				return true;
			}
			catch
			{
				return false;
			}
		}

		private void save_setting()
		{
			clsLocalTrendingSetting set_param = new clsLocalTrendingSetting();
			set_param.Data_Point = data_pt_view;

			// Always stores six entries; slots beyond the active channels get id 255 with limits
			// 1500 and 0, which will not match a real channel on reload.
			set_param.set_array = new local_trending_setting[6];
			for(int i=0;i<log_header.channels_per_frame;i++)
			{			
				set_param.set_array[i] = new local_trending_setting();
				set_param.set_array[i].ChannelID = (byte)log_header.log_CHs[i];
				set_param.set_array[i].max = (int)txt_color_max[i].Value;		
				set_param.set_array[i].min = (int)txt_color_min[i].Value;			
			}
			for(int i=log_header.channels_per_frame;i<6;i++)
			{
				set_param.set_array[i] = new local_trending_setting();
				set_param.set_array[i].ChannelID = 255;
				set_param.set_array[i].max = 1500;		
				set_param.set_array[i].min = 0;
			}
			SerializeSetting(set_param);
		}
		/// <summary>
		/// The whole graph fits one page, so no further pages are requested.
		/// </summary>
		protected void PrintPageEventHandler(object sender, System.Drawing.Printing.PrintPageEventArgs ev)
		{
			Graphics g=ev.Graphics;
			PaintDocument(g);
			ev.HasMorePages=false;
		}
		/// <summary>
		/// Page layout: grid, axis numbers, curves and trace numbers are all shifted by print_adj,
		/// followed by the legend below the grid.
		/// </summary>
		private void PaintDocument(Graphics g)
		{
			draw_X_Y(g,1);
			draw_lbl(g);
			draw_cur_print(g);
			trace_no(g);
			print_note(g,print_adj);
		}

		/// <summary>
		/// IsPrint stays true until the preview closes; portrait is the default unless page setup
		/// settings were stored.
		/// </summary>
		private void menu_view_Click(object sender, System.EventArgs e)
		{
            this.IsPrint = true;
            System.Drawing.Printing.PrintDocument pd = new System.Drawing.Printing.PrintDocument();
            pd.PrintPage += new System.Drawing.Printing.PrintPageEventHandler(this.PrintPageEventHandler);
            pd.DefaultPageSettings.Landscape = false;
            if (storedPageSettings != null) pd.DefaultPageSettings = storedPageSettings;

			PrintPreviewDialog pdlg = new PrintPreviewDialog();
			pdlg.Document = pd;
            pdlg.Closed += new System.EventHandler(this.pdlg_Closed);
            pdlg.ShowDialog();
		}

        private void pdlg_Closed(object sender, System.EventArgs e)
        {
            this.IsPrint = false;
        }

		/// <summary>
		/// Keeps one PageSettings object for the form's lifetime, reused by both preview and print.
		/// </summary>
		private void menu_page_Click(object sender, System.EventArgs e)
		{
			try
			{
				PageSetupDialog pageDialog = new PageSetupDialog();
				if(storedPageSettings == null)
					storedPageSettings = new System.Drawing.Printing.PageSettings();
				pageDialog.PageSettings = storedPageSettings;
				pageDialog.ShowDialog();
			}
			catch(Exception ex)
			{
				MessageBox.Show(ex.Message);
			}
		}

		/// <summary>
		/// Landscape by default, replaced by any stored page settings.
		/// </summary>
		private void menu_print_Click(object sender, System.EventArgs e)
		{
			try
			{
				System.Drawing.Printing.PrintDocument pd = new System.Drawing.Printing.PrintDocument();
				pd.PrintPage += new System.Drawing.Printing.PrintPageEventHandler(this.PrintPageEventHandler);
				pd.DefaultPageSettings.Landscape = true;
				if (storedPageSettings != null)
					pd.DefaultPageSettings = storedPageSettings;
				PrintDialog printDialog = new PrintDialog();
				printDialog.Document = pd;
				System.Windows.Forms.DialogResult result = printDialog.ShowDialog();
				if (result == DialogResult.OK)
				{
					pd.Print();
				}
			}
			catch(Exception ex)
			{
				MessageBox.Show(ex.Message,"ERROR",MessageBoxButtons.OK,MessageBoxIcon.Warning);
			}
		}

		/// <summary>
		/// Puts a circled trace number at the middle point of each active channel's curve on the
		/// printed page; id 255 marks an empty slot.
		/// </summary>
		private void trace_no(Graphics g)
		{
			int index;
			float pos_x;
			float pos_y;
			Pen loc_pen;

			loc_pen = new Pen(Color.Black,1);

			for(int i=0;i<log_header.channels_per_frame;i++)
			{
                if (log_header.log_CHs[i] != 255)
                {
                    try
                    {
                        index = dw_point_arr[i].PA.Length / 2;
                        pos_x = dw_point_arr[i].PA[index].X + print_adj;
                        pos_y = dw_point_arr[i].PA[index].Y + print_adj;
                        g.DrawEllipse(loc_pen, pos_x - str_fontSize, pos_y - 20, 20, 20);
                        g.DrawString((i + 1).ToString(), new Font("Courier New", str_fontSize, FontStyle.Bold), Brushes.Black, pos_x - 10, pos_y - 20, new StringFormat());
                    }
                    catch
                    {
                    }
                }
			}
		}

		/// <summary>
		/// Prints the plot time and a legend row per active channel with its colour name, channel
		/// text, max, min and units per division. Example: limits 1500 and 0 give 75.0 per division
		/// over 20 divisions.
		/// </summary>
		private void print_note(Graphics g,int start_pos)
		{
			int channel_id;
			int y_pos = Y_END + 120;
			string disp_text = "";
			g.DrawString("Plotted on: "+ DateTime.Now,new Font("Courier New", str_fontSize, FontStyle.Bold),Brushes.Black,start_pos + print_adj,Y_END + 80,new StringFormat());
			g.DrawString("Scale: Maximum  Minimum".PadLeft(43),note_printFont,Brushes.Black,start_pos + EDGE_LEN,y_pos,new StringFormat());
			y_pos += 30;
			string temp;
			// Colour names start one 20 px step above the text block and move down one step per
			// active channel.
			int color_pos = y_pos - GRID_NUM;

			for(int i=0;i<log_header.channels_per_frame;i++)
			{
				channel_id = log_header.log_CHs[i];
				if(channel_id!=255)
				{
					color_pos += GRID_NUM;
					g.DrawString(color_string[i],note_printFont,new SolidBrush(Color_Array[i]),start_pos +10,color_pos,new StringFormat());
					temp = ("Trace" + Convert.ToString(i+1)).PadRight(8) + clsGlobal.AnalogNonCachedArray [channel_id].DisplayText.PadRight(22) 
						+ txt_color_max[i].Value.ToString().PadRight(8) + txt_color_min[i].Value.ToString().PadRight(6)
						+ ((txt_color_max[i].Value - txt_color_min[i].Value)/GRID_NUM).ToString("###0.0").PadRight(8)
						+ "per/div.\r\n";
					disp_text +=temp;
				}
			}
			g.DrawString(disp_text,note_printFont,Brushes.Black,start_pos + EDGE_LEN,y_pos,new StringFormat());
		}
	}
}
