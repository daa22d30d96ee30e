namespace Calveria
{
	using System;
	using System.Windows.Forms;

	/// <summary>
	/// Trending > Local Trending Settings: the panel's local trend log set-up, and the way to the trend log view.
	/// Block at Trending_Interval: [0-1] interval (s), [2] active when (clsTools.TRIGG_TYPE, 0 = continuous),
	/// [3] bits 0-1 speed (clsTools.TREND_MODE), bit 2 keep logging when the buffer is full,
	/// [4-5] trigger channel ID, [6-17] the channel IDs (0xFFFF = none).
	/// </summary>
	public class frmTrending_CFG : System.Windows.Forms.Form
	{
		private const int CFG_LEN = 6 + clsGlobal.TRENDLOG_MAX_CHANNELS * 2;
		private static string[] speed_str = { "Slow", "Medium", "High" };
		private static string[] trig_str = { "Continuous", "Engine startup", "Engine stop" };
		private byte[] cfg = new byte[CFG_LEN];
		private System.Windows.Forms.Label[] lab_ch;
		private System.Windows.Forms.ComboBox[] comb_ch;
		private System.Windows.Forms.Label lab_speed;
		private System.Windows.Forms.ComboBox comb_speed;
		private System.Windows.Forms.Label lab_trig;
		private System.Windows.Forms.ComboBox comb_trig;
		private System.Windows.Forms.Label lab_trig_ch;
		private System.Windows.Forms.ComboBox comb_trig_ch;
		private System.Windows.Forms.Label lab_interval;
		private System.Windows.Forms.TextBox txtInterval;
		private System.Windows.Forms.CheckBox chkStop;
		private System.Windows.Forms.Button btnApply;
		private System.Windows.Forms.Button btnView;
		private System.Windows.Forms.Button btnHelp;
		private System.Windows.Forms.Button btnClose;
		private System.Windows.Forms.HelpProvider helpProvider1;

		public class Trending_cfg_t
		{
			public ushort[] Trending_CH = new ushort[clsGlobal.TRENDLOG_MAX_CHANNELS];
		}

		public static Trending_cfg_t trending_cfg = new Trending_cfg_t();

		public frmTrending_CFG()
		{
			InitializeComponent();
			this.Icon = clsGlobal.main_form.Icon;
			helpProvider1.HelpNamespace = clsGlobal.AppexePath + "help/Local_Trending_Setting.html";
		}

		private System.Windows.Forms.ComboBox New_combo(System.Windows.Forms.Label lab, string text, int y)
		{
			System.Windows.Forms.ComboBox comb = new System.Windows.Forms.ComboBox();
			lab.Location = new System.Drawing.Point(16, y + 4);
			lab.Size = new System.Drawing.Size(96, 20);
			lab.Text = text;
			comb.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			comb.Location = new System.Drawing.Point(120, y);
			comb.Size = new System.Drawing.Size(200, 21);
			this.Controls.Add(lab);
			this.Controls.Add(comb);
			return comb;
		}

		private void InitializeComponent()
		{
			this.helpProvider1 = new System.Windows.Forms.HelpProvider();
			this.lab_ch = new System.Windows.Forms.Label[clsGlobal.TRENDLOG_MAX_CHANNELS];
			this.comb_ch = new System.Windows.Forms.ComboBox[clsGlobal.TRENDLOG_MAX_CHANNELS];
			this.lab_speed = new System.Windows.Forms.Label();
			this.lab_trig = new System.Windows.Forms.Label();
			this.lab_trig_ch = new System.Windows.Forms.Label();
			this.lab_interval = new System.Windows.Forms.Label();
			this.txtInterval = new System.Windows.Forms.TextBox();
			this.chkStop = new System.Windows.Forms.CheckBox();
			this.btnApply = new System.Windows.Forms.Button();
			this.btnView = new System.Windows.Forms.Button();
			this.btnHelp = new System.Windows.Forms.Button();
			this.btnClose = new System.Windows.Forms.Button();
			this.SuspendLayout();
			for (int i = 0; i < clsGlobal.TRENDLOG_MAX_CHANNELS; i++)
			{
				this.lab_ch[i] = new System.Windows.Forms.Label();
				this.comb_ch[i] = New_combo(this.lab_ch[i], "Channel " + (i + 1).ToString(), 16 + i * 28);
			}
			this.comb_speed = New_combo(this.lab_speed, "Speed", 192);
			this.comb_speed.Items.AddRange(speed_str);
			this.comb_trig = New_combo(this.lab_trig, "Trigger mode", 220);
			this.comb_trig.Items.AddRange(trig_str);
			this.comb_trig_ch = New_combo(this.lab_trig_ch, "Trigger channel", 248);
			// 
			// lab_interval, txtInterval
			// 
			this.lab_interval.Location = new System.Drawing.Point(16, 280);
			this.lab_interval.Size = new System.Drawing.Size(96, 20);
			this.lab_interval.Text = "Interval [s]";
			this.txtInterval.Location = new System.Drawing.Point(120, 276);
			this.txtInterval.Name = "txtInterval";
			this.txtInterval.Size = new System.Drawing.Size(64, 20);
			// 
			// chkStop
			// 
			this.chkStop.Location = new System.Drawing.Point(120, 302);
			this.chkStop.Name = "chkStop";
			this.chkStop.Size = new System.Drawing.Size(200, 20);
			this.chkStop.Text = "Stop when the buffer is full";
			// 
			// btnApply
			// 
			this.btnApply.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold);
			this.btnApply.Location = new System.Drawing.Point(8, 336);
			this.btnApply.Name = "btnApply";
			this.btnApply.Size = new System.Drawing.Size(72, 32);
			this.btnApply.Text = "&Apply";
			this.btnApply.Click += new System.EventHandler(this.btnApply_Click);
			// 
			// btnView
			// 
			this.btnView.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold);
			this.btnView.Location = new System.Drawing.Point(88, 336);
			this.btnView.Name = "btnView";
			this.btnView.Size = new System.Drawing.Size(72, 32);
			this.btnView.Text = "&View";
			this.btnView.Click += new System.EventHandler(this.btnView_Click);
			// 
			// btnHelp
			// 
			this.btnHelp.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold);
			this.btnHelp.Location = new System.Drawing.Point(168, 336);
			this.btnHelp.Name = "btnHelp";
			this.btnHelp.Size = new System.Drawing.Size(72, 32);
			this.btnHelp.Text = "&Help";
			this.btnHelp.Click += new System.EventHandler(this.btnHelp_Click);
			// 
			// btnClose
			// 
			this.btnClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnClose.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold);
			this.btnClose.Location = new System.Drawing.Point(248, 336);
			this.btnClose.Name = "btnClose";
			this.btnClose.Size = new System.Drawing.Size(72, 32);
			this.btnClose.Text = "&Close";
			// 
			// frmTrending_CFG
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.btnClose;
			this.ClientSize = new System.Drawing.Size(336, 378);
			this.Controls.Add(this.lab_interval);
			this.Controls.Add(this.txtInterval);
			this.Controls.Add(this.chkStop);
			this.Controls.Add(this.btnApply);
			this.Controls.Add(this.btnView);
			this.Controls.Add(this.btnHelp);
			this.Controls.Add(this.btnClose);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.Name = "frmTrending_CFG";
			this.helpProvider1.SetShowHelp(this, true);
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Local Trending Settings";
			this.Load += new System.EventHandler(this.frmTrending_CFG_Load);
			this.ResumeLayout(false);
		}

		private void frmTrending_CFG_Load(object sender, System.EventArgs e)
		{
			foreach (ComboBox comb in comb_ch)
				add_channels(comb);
			add_channels(comb_trig_ch);
			btnApply.Enabled = btnView.Enabled = (clsGlobal._connect > 0 && read_panel());
			update_display();
		}

		private void add_channels(ComboBox comb)
		{
			comb.Items.Add(clsGlobal.NULL_CHANNEL_STR);
			for (int k = 0; k < clsGlobal.AI_CHANNEL_MAX; k++)
				comb.Items.Add(clsGlobal.AnalogNonCachedArray[k].DisplayText);
		}

		private static void select_channel(ComboBox comb, ushort chID)
		{
			comb.SelectedIndex = (chID < clsGlobal.AI_CHANNEL_MAX) ? chID + 1 : 0;
		}

		private static ushort selected_channel(ComboBox comb)
		{
			return (comb.SelectedIndex > 0) ? (ushort)(comb.SelectedIndex - 1) : (ushort)0xFFFF;
		}

		private bool read_panel()
		{
			for (int retry = 0; retry < 3; retry++)
			{
				clsGlobal.Modbus_comm.verReadWrite(clsGlobal.curSID, clsModbus.curraddr("Trending_Interval"), CFG_LEN, 1, new byte[0]);
				System.Threading.Thread.Sleep(300);
				byte[] buff = (byte[])clsGlobal.Modbus_comm.clsComm.Input;
				if (clsGlobal.Modbus_comm.IsValidResp(buff, clsGlobal.curSID) == 0 && buff.Length >= CFG_LEN + 7)
				{
					Array.Copy(buff, 5, cfg, 0, CFG_LEN);
					for (int i = 0; i < clsGlobal.TRENDLOG_MAX_CHANNELS; i++)
						trending_cfg.Trending_CH[i] = clsTools.Bytes_to_Word16(cfg[6 + i * 2], cfg[7 + i * 2]);
					clsGlobal.trend_trig_mode = (byte)(cfg[2] < trig_str.Length ? cfg[2] : 0);
					clsGlobal.trend_speed = (ushort)((cfg[3] & 0x03) < speed_str.Length ? cfg[3] & 0x03 : 0);
					clsGlobal.trend_buff_mode = (byte)((cfg[3] >> 2) & 0x01);
					return true;
				}
			}
			return false;
		}

		private void update_display()
		{
			for (int i = 0; i < clsGlobal.TRENDLOG_MAX_CHANNELS; i++)
				select_channel(comb_ch[i], trending_cfg.Trending_CH[i]);
			select_channel(comb_trig_ch, clsTools.Bytes_to_Word16(cfg[4], cfg[5]));
			comb_speed.SelectedIndex = clsGlobal.trend_speed;
			comb_trig.SelectedIndex = clsGlobal.trend_trig_mode;
			chkStop.Checked = (clsGlobal.trend_buff_mode == (byte)clsGlobal.trend_buff_mode_t.BUFF_FULL_STOP);
			txtInterval.Text = clsTools.Bytes_to_Word16(cfg[0], cfg[1]).ToString();
		}

		private void update_ram()
		{
			clsGlobal.trend_speed = (ushort)comb_speed.SelectedIndex;
			clsGlobal.trend_trig_mode = (byte)comb_trig.SelectedIndex;
			clsGlobal.trend_buff_mode = (byte)(chkStop.Checked ? clsGlobal.trend_buff_mode_t.BUFF_FULL_STOP : clsGlobal.trend_buff_mode_t.BUFF_FULL_NOT_STOP);
			clsTools.Word16_to_Bytes(ushort.Parse(txtInterval.Text), ref cfg[0], ref cfg[1]);
			cfg[2] = clsGlobal.trend_trig_mode;
			cfg[3] = (byte)(clsGlobal.trend_speed | (clsGlobal.trend_buff_mode << 2));
			clsTools.Word16_to_Bytes(selected_channel(comb_trig_ch), ref cfg[4], ref cfg[5]);
			for (int i = 0; i < clsGlobal.TRENDLOG_MAX_CHANNELS; i++)
			{
				trending_cfg.Trending_CH[i] = selected_channel(comb_ch[i]);
				clsTools.Word16_to_Bytes(trending_cfg.Trending_CH[i], ref cfg[6 + i * 2], ref cfg[7 + i * 2]);
			}
		}

		/// <summary>
		/// 0 frequency, 1 generator voltage, 2 generator current, 3 utility voltage, 4 utility current, -1 other:
		/// how clsTools.HS_V_A_Convert scales a high-speed trend value of the channel.
		/// </summary>
		public static int Get_CH_Type(ushort chID)
		{
			if (clsGlobal.isHPanel())
			{
				if (chID == (ushort)clsGlobal.H_100_ANALOG_CH.GEN_FREQ)
					return 0;
				if (chID >= (ushort)clsGlobal.H_100_ANALOG_CH.GEN_A_VOLT_RMS && chID <= (ushort)clsGlobal.H_100_ANALOG_CH.GEN_AVG_VOLT_RMS)
					return 1;
				if (chID >= (ushort)clsGlobal.H_100_ANALOG_CH.GEN_A_CURR_RMS && chID <= (ushort)clsGlobal.H_100_ANALOG_CH.GEN_AVG_CURR_RMS)
					return 2;
				return -1;
			}
			if (chID == (ushort)clsGlobal.channel_t.GEN_FREQ || chID == (ushort)clsGlobal.channel_t.UTIL_FREQ)
				return 0;
			if (chID >= (ushort)clsGlobal.channel_t.GEN_A_VOLT_RMS && chID <= (ushort)clsGlobal.channel_t.GEN_AVG_VOLT_RMS)
				return 1;
			if (chID >= (ushort)clsGlobal.channel_t.GEN_A_CURR_RMS && chID <= (ushort)clsGlobal.channel_t.GEN_AVG_CURR_RMS)
				return 2;
			if (chID >= (ushort)clsGlobal.channel_t.UTIL_A_VOLT_RMS && chID <= (ushort)clsGlobal.channel_t.UTIL_AVG_VOLT_RMS)
				return 3;
			if (chID >= (ushort)clsGlobal.channel_t.UTIL_A_CURR_RMS && chID <= (ushort)clsGlobal.channel_t.UTIL_AVG_CURR_RMS)
				return 4;
			return -1;
		}

		/// <summary>
		/// Reads the trend log header; true when the panel's log buffer holds log_size values.
		/// </summary>
		public static bool IsBuffFull()
		{
			frmTrending_local.Get_init_info();
			return frmTrending_local.log_header.valid_frames * frmTrending_local.log_header.channels_per_frame
				>= frmTrending_local.log_header.log_size;
		}

		private void btnApply_Click(object sender, System.EventArgs e)
		{
			if (clsGlobal.Tools.Limit_check_ushort(txtInterval.Text, 1, 65535) == false)
			{
				MessageBox.Show("'Interval' Out of range", "Out of range", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return;
			}
			var old_status = clsGlobal.setting_status;
			var old_speed = clsGlobal.trend_speed;
			var old_trig_mode = clsGlobal.trend_trig_mode;
			var old_buff_mode = clsGlobal.trend_buff_mode;
			byte[] old_cfg = (byte[])cfg.Clone();
			ushort[] old_ch = (ushort[])trending_cfg.Trending_CH.Clone();
			clsGlobal.setting_status = 1;
			update_ram();
			clsGlobal.Modbus_comm.verReadWrite(clsGlobal.curSID, clsModbus.curraddr("Trending_Interval"), CFG_LEN, 2, cfg);
			System.Threading.Thread.Sleep(300);
			byte[] resp = (byte[])clsGlobal.Modbus_comm.clsComm.Input;
			if (resp == null || clsGlobal.Modbus_comm.IsValidResp(resp, clsGlobal.curSID) != 0)
			{
				cfg = old_cfg;
				Array.Copy(old_ch, trending_cfg.Trending_CH, old_ch.Length);
				clsGlobal.trend_speed = old_speed;
				clsGlobal.trend_trig_mode = old_trig_mode;
				clsGlobal.trend_buff_mode = old_buff_mode;
				clsGlobal.setting_status = old_status;
				MessageBox.Show("The settings could not be written to the panel.", "Apply", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return;
			}
			clsGlobal.Tools.setting_timer(0);
			clsGlobal.setting_status = 3;
		}

		private void btnView_Click(object sender, System.EventArgs e)
		{
			frmTrending_local.init();
			frmTrending_local view = new frmTrending_local(
				clsGlobal.trend_buff_mode == (byte)clsGlobal.trend_buff_mode_t.BUFF_FULL_STOP,
				clsGlobal.trend_speed == (ushort)clsTools.TREND_MODE.SLOW_SPEED);
			view.ShowDialog();
			view.Dispose();
		}

		private void btnHelp_Click(object sender, System.EventArgs e)
		{
			Help.ShowHelp(this, helpProvider1.HelpNamespace);
		}
	}
}
