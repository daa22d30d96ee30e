using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace Calveria
{
	/// <summary>
	/// Transfer Status: the state of the selected external transfer switch (utility, generator and
	/// transfer state machines, switch positions), read from External_Switch_Access every second.
	/// </summary>
	public class frmTransferSwitch : System.Windows.Forms.Form
	{
		private const string FORM_TITLE = "Transfer Switch ";

		private const ushort BYTE_HI_SHIFT_NUM = 4;
		private const ushort EXT_SW_LOST_COMM = 0x08;
		private const ushort EXT_SW_XFER_ERR = 0x04;

		private const byte EXT_XFER_CLOSE = 0xC0;

		private enum SW_OPEN_CLOSE {GEN_O_UTIL_O = 0x00, GEN_O_UTIL_C = 0x40, GEN_C_UTIL_O = 0x80, GEN_C_UTIL_C = 0xc0};

		private byte sw_status = 0;
		private byte sw_util_state = 0;
		private byte sw_gen_state = 0;
		private byte sw_xfer_state = 0;
		private byte cur_mode = 0xff;
		private bool bLost_comm = false;
		private bool bTransfer_err = false;
		private bool bCommFail = false;
		private int res_count = 0;
		private int sel_sw_num = 0;
		private int connect_sw_num = 0;

		private string[] cur_mode_str = new string[]{
														"Normal Mode",
														"Test Mode",
														"Calveria Start Mode",
														"Exercise Mode"
													};

		// labels indexed by the panel's state values
		private Label[] util_lbl;	// utility good, loss delay, bad, return delay
		private Label[] gen_lbl;	// off, starting, warming, ready for load, min run, cooldown
		private Label[] xfer_lbl;	// utility connected, SB4/sync/TDN to gen, gen connected, SB4/sync/TDN to utility, load shed

		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Timer timer1;
		private System.Windows.Forms.Button btnClose;
		private System.Windows.Forms.ComboBox comb_number;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.Label label15;
		private System.Windows.Forms.Label lbl_transfer;
		private System.Windows.Forms.Label lbl_mode;
		private System.Windows.Forms.Label lbl_lost_communication;
		private System.Windows.Forms.Label lbl_xfer_err;
		private System.Windows.Forms.Label lbl_util;
		private System.Windows.Forms.Label lbl_load;
		private System.Windows.Forms.Label lbl_gen;
		private System.Windows.Forms.Label lblUtilOK;
		private System.Windows.Forms.Label lblUtilLoss;
		private System.Windows.Forms.Label lbl_util_bad;
		private System.Windows.Forms.Label lbl_util_return;
		private System.Windows.Forms.Label lbl_gen_off;
		private System.Windows.Forms.Label lbl_start_gen;
		private System.Windows.Forms.Label lbl_gen_warm;
		private System.Windows.Forms.Label lbl_wait_load;
		private System.Windows.Forms.Label lbl_min_run_time;
		private System.Windows.Forms.Label lbl_cooldown;
		private System.Windows.Forms.Label lbl_util_connect;
		private System.Windows.Forms.Label lbl_Sb4_delay;
		private System.Windows.Forms.Label lbl_sync_util;
		private System.Windows.Forms.Label lbl_t_delay;
		private System.Windows.Forms.Label lbl_gen_connect;
		private System.Windows.Forms.Label lbl_Sb4_t;
		private System.Windows.Forms.Label lbl_sync;
		private System.Windows.Forms.Label lbl_timedelay;
		private System.Windows.Forms.Label lbl_Loadshed;

		public frmTransferSwitch()
		{
			InitializeComponent();

			util_lbl = new Label[] { lblUtilOK, lblUtilLoss, lbl_util_bad, lbl_util_return };
			gen_lbl = new Label[] { lbl_gen_off, lbl_start_gen, lbl_gen_warm, lbl_wait_load, lbl_min_run_time, lbl_cooldown };
			xfer_lbl = new Label[] { lbl_util_connect, lbl_Sb4_delay, lbl_sync_util, lbl_t_delay, lbl_gen_connect,
									   lbl_Sb4_t, lbl_sync, lbl_timedelay, lbl_Loadshed };
		}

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

		private Label state_label(string name, string text, int x, int y, int w, int h)
		{
			Label l = new Label();
			l.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			l.Location = new System.Drawing.Point(x, y);
			l.Name = name;
			l.Size = new System.Drawing.Size(w, h);
			l.Text = text;
			l.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			this.Controls.Add(l);
			return l;
		}

		private Label title_label(string text, int x, int y, int w)
		{
			Label l = new Label();
			l.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			l.Location = new System.Drawing.Point(x, y);
			l.Size = new System.Drawing.Size(w, 31);
			l.Text = text;
			this.Controls.Add(l);
			return l;
		}

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.timer1 = new System.Windows.Forms.Timer(this.components);
			this.btnClose = new System.Windows.Forms.Button();
			this.comb_number = new System.Windows.Forms.ComboBox();
			this.label15 = new System.Windows.Forms.Label();
			this.SuspendLayout();

			this.lblUtilOK = state_label("lblUtilOK", "Utility OK", 37, 20, 100, 61);
			this.lblUtilLoss = state_label("lblUtilLoss", "In Utility loss delay", 219, 20, 101, 61);
			this.lbl_util_bad = state_label("lbl_util_bad", "Utility Lost", 219, 142, 101, 61);
			this.lbl_util_return = state_label("lbl_util_return", "In Utility return delay", 37, 142, 100, 61);
			this.lbl_gen_off = state_label("lbl_gen_off", "Generator Off", 494, 20, 100, 61);
			this.lbl_start_gen = state_label("lbl_start_gen", "Starting Generators", 622, 20, 100, 61);
			this.lbl_gen_warm = state_label("lbl_gen_warm", "Generator Warming Up", 750, 20, 100, 61);
			this.lbl_wait_load = state_label("lbl_wait_load", "Generator Is Ready For Load", 750, 142, 100, 61);
			this.lbl_min_run_time = state_label("lbl_min_run_time", "Waiting Minimum Run Time", 622, 142, 100, 61);
			this.lbl_cooldown = state_label("lbl_cooldown", "Generator in cooldown", 494, 142, 100, 61);
			this.lbl_util_connect = state_label("lbl_util_connect", "Utility Connected", 16, 408, 96, 88);
			this.lbl_Sb4_delay = state_label("lbl_Sb4_delay", "In Signal Before Transfer delay", 128, 408, 96, 88);
			this.lbl_sync_util = state_label("lbl_sync_util", "Synchronizing to Generator", 240, 368, 120, 71);
			this.lbl_t_delay = state_label("lbl_t_delay", "In Time-Delay Neutral", 240, 448, 120, 71);
			this.lbl_gen_connect = state_label("lbl_gen_connect", "Generator Connected", 504, 368, 96, 72);
			this.lbl_Sb4_t = state_label("lbl_Sb4_t", "In Signal Before Transfer delay", 616, 360, 88, 88);
			this.lbl_sync = state_label("lbl_sync", "Synchronizing to Utility", 728, 360, 120, 80);
			this.lbl_timedelay = state_label("lbl_timedelay", "In Time-Delay Neutral", 728, 448, 120, 71);
			this.lbl_Loadshed = state_label("lbl_Loadshed", "Load shed to Neutral/Utility", 492, 464, 120, 56);
			this.lbl_mode = state_label("lbl_mode", "Current Mode", 338, 71, 128, 61);
			this.lbl_mode.BackColor = System.Drawing.Color.FromArgb(192, 192, 255);
			this.lbl_lost_communication = state_label("lbl_lost_communication", "Lost Communication With Switch", 27, 223, 128, 81);
			this.lbl_lost_communication.BackColor = System.Drawing.Color.FromArgb(255, 128, 128);
			this.lbl_lost_communication.Visible = false;
			this.lbl_xfer_err = state_label("lbl_xfer_err", "Transfer Switch Error", 27, 324, 128, 61);
			this.lbl_xfer_err.BackColor = System.Drawing.Color.FromArgb(255, 128, 128);
			this.lbl_xfer_err.Visible = false;
			this.lbl_util = state_label("lbl_util", "Utility", 238, 243, 82, 31);
			this.lbl_load = state_label("lbl_load", "Load", 430, 312, 82, 31);
			this.lbl_gen = state_label("lbl_gen", "Generator", 603, 243, 92, 31);
			this.lbl_util.BackColor = this.lbl_load.BackColor = this.lbl_gen.BackColor = System.Drawing.Color.FromArgb(255, 192, 128);
			this.label4 = title_label("Utility", 137, 101, 82);
			this.label5 = title_label("Generator", 622, 101, 137);
			this.lbl_transfer = title_label("Transfer Switch", 352, 528, 160);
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
			// comb_number
			// 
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
			this.label15.Location = new System.Drawing.Point(16, 588);
			this.label15.Name = "label15";
			this.label15.Size = new System.Drawing.Size(152, 20);
			this.label15.TabIndex = 54;
			this.label15.Text = "Switch Number";
			// 
			// frmTransferSwitch
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(8, 19);
			this.ClientSize = new System.Drawing.Size(976, 624);
			this.Controls.Add(this.comb_number);
			this.Controls.Add(this.label15);
			this.Controls.Add(this.btnClose);
			this.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.Name = "frmTransferSwitch";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Transfer Switch";
			this.Closing += new System.ComponentModel.CancelEventHandler(this.frmTransferSwitch_Closing);
			this.Load += new System.EventHandler(this.frmTransferSwitch_Load);
			this.Paint += new System.Windows.Forms.PaintEventHandler(this.frmTransferSwitch_Paint);
			this.ResumeLayout(false);
		}
		#endregion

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

		private void init_form()
		{
			frmTransferSwitch_CFG frmCFG = new frmTransferSwitch_CFG();

			frmCFG.get_setting();
			frmCFG.Dispose();

			connect_sw_num = clsGlobal.get_ext_selected_array();
			sel_sw_num = min_num();

			for(int i = 0; i < clsGlobal.Real_Max_SW_Num; i++)
			{
				if(clsGlobal.ext_selected[i])
				{
					comb_number.Items.Add((i + 1).ToString());
				}
			}

			comb_number.Text = sel_sw_num.ToString();
		}

		private void frmTransferSwitch_Load(object sender, System.EventArgs e)
		{
			init_form();
		}

		private void set_remote_selector(int val)
		{
			byte[] DataArray = new byte[2];
			uint lAddr;

			DataArray[0] = 0;
			DataArray[1] = (byte)(val);

			lAddr = clsModbus.curraddr("External_Switch_Access");
			lAddr += 0x40;

			clsGlobal.Modbus_comm.verReadWrite(clsGlobal.curSID, lAddr, 2, 2, DataArray);

			System.Threading.Thread.Sleep(100);

			byte[] myarray = (byte[])clsGlobal.Modbus_comm.clsComm.Input;
		}

		private void get_transfer_status()
		{
			uint lAddr = clsModbus.curraddr("External_Switch_Access");

			clsGlobal.Modbus_comm.verReadWrite(clsGlobal.curSID, lAddr, 0x40, 1, new byte[0]);
			clsGlobal.Modbus_comm.clsComm.OnComm += new System.EventHandler(this.OnRead_status);
			res_count++;
		}

		private void OnRead_status(Object sender, System.EventArgs e)
		{
			short NBR_BYTE_INDEX = 3;	// register data start in the reply
			short OFFSET = 62;			// switch software version
			byte ext_sw_state, ext_sw_err;

			clsGlobal.Modbus_comm.clsComm.OnComm -= new System.EventHandler(this.OnRead_status);
			res_count--;

			if (clsGlobal.Modbus_comm.clsComm.InBufferCount > 0)
			{
				byte[] myarray = (byte[])clsGlobal.Modbus_comm.clsComm.Input;

				if (myarray.Length > NBR_BYTE_INDEX + OFFSET + 1)
				{
					sw_status = (byte)(myarray[NBR_BYTE_INDEX + 3] & EXT_XFER_CLOSE);
					ext_sw_state = myarray[NBR_BYTE_INDEX + 4];
					ext_sw_err = myarray[NBR_BYTE_INDEX + 5];

					sw_util_state = (byte)((ext_sw_state & 0x30) >> BYTE_HI_SHIFT_NUM);
					sw_gen_state = (byte)(ext_sw_state & 0x0F);
					sw_xfer_state = (byte)(ext_sw_err >> BYTE_HI_SHIFT_NUM);
					cur_mode = (byte)((ext_sw_state & 0xC0) >> 6);

					if (cur_mode < cur_mode_str.Length)
					{
						lbl_mode.Text = cur_mode_str[cur_mode];
					}

					this.Text = clsTools.get_soft_version(myarray[NBR_BYTE_INDEX + OFFSET], myarray[NBR_BYTE_INDEX + OFFSET + 1], FORM_TITLE + comb_number.Text);

					bLost_comm = (ext_sw_err & EXT_SW_LOST_COMM) != 0;
					bTransfer_err = (ext_sw_err & EXT_SW_XFER_ERR) != 0;
				}
			}

			highlight(util_lbl, sw_util_state);
			highlight(gen_lbl, sw_gen_state);
			highlight(xfer_lbl, sw_xfer_state);

			lbl_lost_communication.Visible = bLost_comm;
			lbl_xfer_err.Visible = bTransfer_err;

			Invalidate();
		}

		// the label of the current state yellow, the others plain
		private void highlight(Label[] state_lbl, byte state)
		{
			for (int i = 0; i < state_lbl.Length; i++)
			{
				state_lbl[i].BackColor = (i == state) ? System.Drawing.Color.Yellow : System.Drawing.SystemColors.Control;
			}
		}

		private void frmTransferSwitch_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
		{
			Graphics g = e.Graphics;

			draw_arrow(g);
			sw_draw(g, sw_status);
		}

		private void sw_draw(Graphics g, int open_status)
		{
			int cent_x = lbl_load.Location.X + lbl_load.Width / 2;
			int cent_y = lbl_util.Location.Y + lbl_util.Size.Height / 2;
			int sw_start_x = cent_x - 80;

			Point center = new Point(cent_x, cent_y);
			Point load = new Point(cent_x, lbl_load.Location.Y);
			Point line_1 = new Point(lbl_util.Location.X + lbl_util.Width, cent_y);
			Point line_2 = new Point(sw_start_x, cent_y);
			Point line_3 = new Point(sw_start_x + 30, cent_y);
			Point util_mid = new Point(sw_start_x, cent_y - 20);
			Point load_gen = new Point(sw_start_x - 3, cent_y - 5);
			Point gen_mid = new Point(cent_x + 80, cent_y);
			Point line_start = new Point(cent_x + 80 - 30, cent_y);
			Point gen_load = new Point(cent_x + 80, cent_y - 20);
			Point load_util = new Point(cent_x + 80 + 3, cent_y - 5);
			Point gen = new Point(lbl_gen.Location.X, cent_y);

			Pen sw_pen = new Pen(System.Drawing.Color.OrangeRed, 4);
			sw_pen.StartCap = LineCap.Round;
			sw_pen.EndCap = LineCap.Round;

			g.DrawEllipse(sw_pen, line_2.X, line_2.Y - 2, 5, 5);
			g.DrawEllipse(sw_pen, gen_mid.X, gen_mid.Y - 2, 5, 5);
			g.DrawEllipse(sw_pen, line_3.X, line_3.Y - 2, 5, 5);
			g.DrawEllipse(sw_pen, line_start.X, line_start.Y - 2, 5, 5);

			g.DrawLine(sw_pen, center, load);
			g.DrawLine(sw_pen, line_1, line_2);
			g.DrawLine(sw_pen, line_3, line_start);
			g.DrawLine(sw_pen, gen, gen_mid);

			// utility blade closed or open, generator blade closed or open
			bool util_closed = (open_status == (int)SW_OPEN_CLOSE.GEN_O_UTIL_C || open_status == (int)SW_OPEN_CLOSE.GEN_C_UTIL_C);
			bool gen_closed = (open_status == (int)SW_OPEN_CLOSE.GEN_C_UTIL_O || open_status == (int)SW_OPEN_CLOSE.GEN_C_UTIL_C);
			g.DrawLine(sw_pen, line_3, util_closed ? load_gen : util_mid);
			g.DrawLine(sw_pen, line_start, gen_closed ? load_util : gen_load);

			sw_pen.Dispose();
		}

		private void draw_arrow(Graphics g)
		{
			Point start_point, end_point;
			int bottom = lbl_transfer.Location.Y + 30;
			int join_x = lbl_gen_connect.Location.X - 15;

			Pen str_arrow = new Pen(System.Drawing.Color.Blue, 5);
			str_arrow.StartCap = LineCap.Triangle;
			str_arrow.EndCap = LineCap.ArrowAnchor;

			Pen ard_arrow = new Pen(System.Drawing.Color.Blue, 5);
			ard_arrow.StartCap = LineCap.ArrowAnchor;
			ard_arrow.EndCap = LineCap.ArrowAnchor;

			// utility and generator cycles, the transfer to the generator and back
			Label[,] arrows = new Label[,] {
				{ lblUtilOK, lblUtilLoss }, { lblUtilLoss, lbl_util_bad }, { lbl_util_bad, lbl_util_return }, { lbl_util_return, lblUtilOK },
				{ lbl_gen_connect, lbl_Loadshed },
				{ lbl_gen_off, lbl_start_gen }, { lbl_start_gen, lbl_gen_warm }, { lbl_gen_warm, lbl_wait_load },
				{ lbl_wait_load, lbl_min_run_time }, { lbl_min_run_time, lbl_cooldown }, { lbl_cooldown, lbl_gen_off },
				{ lbl_util_connect, lbl_Sb4_delay }, { lbl_Sb4_delay, lbl_t_delay }, { lbl_Sb4_delay, lbl_sync_util },
				{ lbl_sync_util, lbl_gen_connect }, { lbl_gen_connect, lbl_Sb4_t }, { lbl_Sb4_t, lbl_sync }, { lbl_Sb4_t, lbl_timedelay } };
			int[] dir = new int[] { 1, 2, 3, 4, 2, 1, 1, 2, 3, 3, 4, 1, 1, 1, 1, 1, 1, 1 };
			for (int i = 0; i < dir.Length; i++)
			{
				frmTransferSwitch_STS.line_pt(arrows[i, 0], arrows[i, 1], dir[i], out start_point, out end_point);
				g.DrawLine((i == 0 || i == 2 || i == 4) ? ard_arrow : str_arrow, start_point, end_point);
			}

			// time-delay neutral to the generator
			int t_mid = lbl_t_delay.Location.Y + lbl_t_delay.Height / 2;
			g.DrawLine(str_arrow, lbl_t_delay.Location.X + lbl_t_delay.Width, t_mid, join_x, t_mid);
			g.DrawLine(str_arrow, join_x, t_mid, join_x, lbl_gen_connect.Location.Y + lbl_gen_connect.Height / 2);

			// synchronizing to the generator failed: time-delay neutral
			frmTransferSwitch_STS.line_pt(lbl_sync_util, lbl_gen_connect, 0, out start_point, out end_point);
			g.DrawLine(str_arrow, start_point.X + 10, start_point.Y, start_point.X + 10, lbl_t_delay.Location.Y + 10);
			g.DrawLine(str_arrow, start_point.X + 10, lbl_t_delay.Location.Y + 10, join_x, lbl_t_delay.Location.Y + 10);

			// back to the utility
			frmTransferSwitch_STS.line_pt(lbl_sync, lbl_timedelay, 0, out start_point, out end_point);
			g.DrawLine(str_arrow, start_point.X + 10, start_point.Y, start_point.X + 10, bottom);
			g.DrawLine(str_arrow, lbl_timedelay.Location.X + lbl_timedelay.Width / 2, lbl_timedelay.Location.Y + lbl_timedelay.Height, lbl_timedelay.Location.X + lbl_timedelay.Width / 2, bottom);
			g.DrawLine(str_arrow, lbl_Loadshed.Location.X + lbl_Loadshed.Width / 2, lbl_Loadshed.Location.Y + lbl_Loadshed.Height, lbl_Loadshed.Location.X + lbl_Loadshed.Width / 2, bottom);
			g.DrawLine(str_arrow, start_point.X + 10, bottom, lbl_util_connect.Location.X + lbl_util_connect.Width / 2, bottom);
			g.DrawLine(str_arrow, lbl_util_connect.Location.X + lbl_util_connect.Width / 2, bottom, lbl_util_connect.Location.X + lbl_util_connect.Width / 2, lbl_util_connect.Location.Y + lbl_util_connect.Height);

			ard_arrow.Dispose();
			str_arrow.Dispose();
		}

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
			timer1.Stop();
			timer1.Dispose();
			release_res();
		}

		private void comb_number_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			sel_sw_num = int.Parse(comb_number.Text) - 1;

			if (clsGlobal._connect > 0)
			{
				timer1.Stop();
				set_remote_selector(sel_sw_num);
				timer1.Start();
			}
		}
	}
}
