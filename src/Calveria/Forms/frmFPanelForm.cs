namespace Calveria
{
	using System;
	using System.Drawing;
	using System.Threading;
	using System.Windows.Forms;

	/// <summary>
	/// Display panel of one genset (PM-GC, PM-GCF, PM-PC, H-100), direct or as a sub-panel of an SC/IC.
	/// </summary>
	public class frmFPanelForm : System.Windows.Forms.Form
	{
		public byte FORMID = 1;
		public byte _abort = 0;
		private byte _master_slave;
		private short _sub_slave;
		private int res_count = 0;	//polls sent since the last analog reply
		private clsResUpdate res_update;

		//rows as frmReports.DisplayPanelReportString: PM channel_t and H-100 H_100_ANALOG_CH numbers, divisor
		private static readonly string[] value_name = {"Volts A", "Volts B", "Volts C", "Amps A", "Amps B", "Amps C",
			"Oil Temperature", "Coolant Temperature", "Oil Pressure", "Battery Voltage", "Power", "Power Factor", "Frequency", "RPM"};
		private static readonly int[] PM_ch = {30, 31, 32, 22, 23, 24, 0, 1, 2, 17, 34, 36, 38, 40};
		private static readonly int[] H_100_ch = {14, 15, 16, 10, 11, 12, 0, 1, 2, 9, 18, 19, 20, 21};
		private static readonly int[] value_div = {1, 1, 1, 1, 1, 1, 1, 1, 1, 100, 1, 100, 1, 1};

		private System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.Label[] lab_name;
		private System.Windows.Forms.Label[] lab_value;
		private System.Windows.Forms.Label lab_Type;
		private System.Windows.Forms.Label lab_clock;
		private System.Windows.Forms.GroupBox groupBox1;
		protected System.Windows.Forms.GroupBox groupBox2;
		private System.Windows.Forms.Label led_not_auto;
		private System.Windows.Forms.Label led_run;
		private System.Windows.Forms.Label lab_key;
		private System.Windows.Forms.Label lab_hours;
		private System.Windows.Forms.Label PM_alarm;
		private System.Windows.Forms.Button btnAlarm_ACK;
		private System.Windows.Forms.Button btnAlarm_reset;
		private System.Windows.Forms.Button btnHelp;
		private System.Windows.Forms.HelpProvider helpProvider1;
		private System.Windows.Forms.Timer PM_time;

		public frmFPanelForm() : this((byte)0, (short)0)
		{
		}

		public frmFPanelForm(byte master_slave, short sub_slave)
		{
			InitializeComponent();
			init_form();
			_master_slave = master_slave;
			_sub_slave = sub_slave;
			res_update = new clsResUpdate(new clsResUpdate.NotifyDelegate(this.Display_update), master_slave, sub_slave);

			this.Icon = clsGlobal.main_form.Icon;
			helpProvider1.HelpNamespace = clsGlobal.AppexePath + "help/" + clsGlobal.PANELHELP_str[clsGlobal.panelType];
			System.Windows.Forms.ToolTip myToolTip = new System.Windows.Forms.ToolTip();
			myToolTip.SetToolTip(PM_alarm, "Click to Display Active Alarm");
			myToolTip.SetToolTip(lab_clock, "Real Time Clock, Click to Edit");
			if (frmSite.bDialup)
				PM_time.Interval = 2000;
			this.lab_Type.Text = clsGlobal.PANELTYPE_str[clsGlobal.panelType];
		}

		private void init_form()
		{
			lab_name = new Label[value_name.Length];
			lab_value = new Label[value_name.Length];
			for (int i = 0; i < value_name.Length; i++)
			{
				lab_name[i] = new Label();
				lab_name[i].Location = new System.Drawing.Point(12, 22 * i + 20);
				lab_name[i].Size = new System.Drawing.Size(150, 20);
				lab_name[i].Text = value_name[i];
				lab_value[i] = new Label();
				lab_value[i].Location = new System.Drawing.Point(170, 22 * i + 20);
				lab_value[i].Size = new System.Drawing.Size(150, 20);
				lab_value[i].Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold);
				this.groupBox1.Controls.Add(lab_name[i]);
				this.groupBox1.Controls.Add(lab_value[i]);
			}
		}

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

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.lab_Type = new System.Windows.Forms.Label();
			this.lab_clock = new System.Windows.Forms.Label();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			this.led_not_auto = new System.Windows.Forms.Label();
			this.led_run = new System.Windows.Forms.Label();
			this.lab_key = new System.Windows.Forms.Label();
			this.lab_hours = new System.Windows.Forms.Label();
			this.PM_alarm = new System.Windows.Forms.Label();
			this.btnAlarm_ACK = new System.Windows.Forms.Button();
			this.btnAlarm_reset = new System.Windows.Forms.Button();
			this.btnHelp = new System.Windows.Forms.Button();
			this.helpProvider1 = new System.Windows.Forms.HelpProvider();
			this.PM_time = new System.Windows.Forms.Timer(this.components);
			this.groupBox2.SuspendLayout();
			this.SuspendLayout();
			// 
			// lab_Type
			// 
			this.lab_Type.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold);
			this.lab_Type.Location = new System.Drawing.Point(16, 8);
			this.lab_Type.Name = "lab_Type";
			this.lab_Type.Size = new System.Drawing.Size(300, 24);
			// 
			// lab_clock
			// 
			this.lab_clock.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.lab_clock.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(224)), ((System.Byte)(224)), ((System.Byte)(224)));
			this.lab_clock.Cursor = System.Windows.Forms.Cursors.Hand;
			this.lab_clock.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Bold);
			this.lab_clock.Location = new System.Drawing.Point(340, 8);
			this.lab_clock.Name = "lab_clock";
			this.lab_clock.Size = new System.Drawing.Size(284, 24);
			this.lab_clock.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			this.lab_clock.Click += new System.EventHandler(this.lab_clock_Click);
			// 
			// groupBox1
			// 
			this.groupBox1.Location = new System.Drawing.Point(16, 40);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(330, 332);
			this.groupBox1.Text = "Generator and Engine";
			// 
			// groupBox2
			// 
			this.groupBox2.Controls.Add(this.led_not_auto);
			this.groupBox2.Controls.Add(this.led_run);
			this.groupBox2.Controls.Add(this.lab_key);
			this.groupBox2.Controls.Add(this.lab_hours);
			this.groupBox2.Location = new System.Drawing.Point(360, 40);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.Size = new System.Drawing.Size(264, 150);
			this.groupBox2.Text = "Front Panel";
			// 
			// led_not_auto
			// 
			this.led_not_auto.BackColor = System.Drawing.Color.Silver;
			this.led_not_auto.Location = new System.Drawing.Point(12, 22);
			this.led_not_auto.Name = "led_not_auto";
			this.led_not_auto.Size = new System.Drawing.Size(110, 20);
			this.led_not_auto.Text = "Not In Auto";
			this.led_not_auto.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// led_run
			// 
			this.led_run.BackColor = System.Drawing.Color.Silver;
			this.led_run.Location = new System.Drawing.Point(136, 22);
			this.led_run.Name = "led_run";
			this.led_run.Size = new System.Drawing.Size(110, 20);
			this.led_run.Text = "Gen Run";
			this.led_run.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// lab_key
			// 
			this.lab_key.Location = new System.Drawing.Point(12, 56);
			this.lab_key.Name = "lab_key";
			this.lab_key.Size = new System.Drawing.Size(240, 20);
			this.lab_key.Text = "Key Switch:";
			// 
			// lab_hours
			// 
			this.lab_hours.Location = new System.Drawing.Point(12, 84);
			this.lab_hours.Name = "lab_hours";
			this.lab_hours.Size = new System.Drawing.Size(240, 20);
			this.lab_hours.Text = "Engine Hours:";
			// 
			// PM_alarm
			// 
			this.PM_alarm.BackColor = System.Drawing.Color.Lime;
			this.PM_alarm.Cursor = System.Windows.Forms.Cursors.Hand;
			this.PM_alarm.Location = new System.Drawing.Point(360, 204);
			this.PM_alarm.Name = "PM_alarm";
			this.PM_alarm.Size = new System.Drawing.Size(80, 32);
			this.PM_alarm.Text = "Alarms";
			this.PM_alarm.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			this.PM_alarm.Click += new System.EventHandler(this.PM_alarm_Click);
			// 
			// btnAlarm_ACK
			// 
			this.btnAlarm_ACK.Location = new System.Drawing.Point(452, 204);
			this.btnAlarm_ACK.Name = "btnAlarm_ACK";
			this.btnAlarm_ACK.Size = new System.Drawing.Size(80, 32);
			this.btnAlarm_ACK.Text = "Acknowledge Alarm";
			this.btnAlarm_ACK.Click += new System.EventHandler(this.btnAlarm_ACK_Click);
			// 
			// btnAlarm_reset
			// 
			this.btnAlarm_reset.Location = new System.Drawing.Point(544, 204);
			this.btnAlarm_reset.Name = "btnAlarm_reset";
			this.btnAlarm_reset.Size = new System.Drawing.Size(80, 32);
			this.btnAlarm_reset.Text = "Reset Alarm";
			this.btnAlarm_reset.Click += new System.EventHandler(this.btnAlarm_reset_Click);
			// 
			// btnHelp
			// 
			this.btnHelp.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.btnHelp.Location = new System.Drawing.Point(16, 384);
			this.btnHelp.Name = "btnHelp";
			this.btnHelp.Size = new System.Drawing.Size(80, 24);
			this.btnHelp.Text = "&Help";
			this.btnHelp.Click += new System.EventHandler(this.btnHelp_Click);
			// 
			// PM_time
			// 
			this.PM_time.Interval = 1200;
			this.PM_time.Tick += new System.EventHandler(this.PM_time_Tick);
			// 
			// frmFPanelForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(640, 420);
			this.Controls.Add(this.lab_Type);
			this.Controls.Add(this.lab_clock);
			this.Controls.Add(this.groupBox1);
			this.Controls.Add(this.groupBox2);
			this.Controls.Add(this.PM_alarm);
			this.Controls.Add(this.btnAlarm_ACK);
			this.Controls.Add(this.btnAlarm_reset);
			this.Controls.Add(this.btnHelp);
			this.Name = "frmFPanelForm";
			this.helpProvider1.SetShowHelp(this, true);
			this.Text = "Display Panel";
			this.Load += new System.EventHandler(this.frmFPanelForm_Load);
			this.Closed += new System.EventHandler(this.frmFPanelForm_Closed);
			this.groupBox2.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		#endregion

		private void btnHelp_Click(object sender, System.EventArgs e)
		{
			Help.ShowHelp(this, helpProvider1.HelpNamespace);
		}

		private void frmFPanelForm_Load(object sender, System.EventArgs e)
		{
			if (!((MainForm._set_offline == 1) & (clsGlobal._connect <= 0)))
			{
				if (clsGlobal._connect > 0 && clsGlobal.log_text_done != 1)
				{
					frmStartup_loading Loading_form = new frmStartup_loading();
					Loading_form.ShowDialog();
					Loading_form.Dispose();
				}
				set_abort(0);
			}
			this.WindowState = FormWindowState.Maximized;
		}

		private void frmFPanelForm_Closed(object sender, System.EventArgs e)
		{
			PM_time.Enabled = false;
			release_res();
			clsGlobal.w_reg[FORMID].open_statue = 0;
			clsGlobal.w_reg[FORMID].active_statue = 0;
		}

		public void set_abort(byte abort)
		{
			switch (abort)
			{
				case 0:
					_abort = 0;
					PM_time.Enabled = true;
					clsGlobal.setting_status = 1;
					clsGlobal.w_reg[FORMID].open_statue = 1;
					clsGlobal.w_reg[FORMID].active_statue = 1;
					break;
				case 1:
					_abort = 1;
					PM_time.Enabled = false;
					release_res();
					clsGlobal.w_reg[FORMID].active_statue = 0;
					break;
				default:
					break;
			}
		}

		public void release_res()
		{
			clsGlobal.Modbus_comm.clsComm.InBufferCount = 0;
			res_update.release_res();
			res_count = 0;
		}

		private void PM_time_Tick(object sender, System.EventArgs e)
		{
			if (clsGlobal._connect > 0)
			{
				clsGlobal.Tools.setting_timer(0);
				if (res_count > 10)
				{
					MainForm.lost_comm = 1;
					if (MainForm.loss_comm_msg != 1)
					{
						PM_time.Enabled = false;
						_abort = 1;
						MainForm.loss_comm_msg = 1;
						MessageBox.Show("Lost Communication", "ERROR", MessageBoxButtons.OK, MessageBoxIcon.Warning);
						if (_master_slave == 0)
							MainForm.lost_comm = 0;	//a sub-panel leaves it set: its SC/IC view closes too
						MainForm.loss_comm_msg = 0;
						this.Close();
					}
				}
				if (_abort != 1)
				{
					res_count++;
					res_update.AI_RES_READ();
				}
			}
		}

		private void Display_update()
		{
			res_count = 0;
			int[] ch = clsGlobal.isHPanel() ? H_100_ch : PM_ch;
			for (int i = 0; i < ch.Length; i++)
			{
				lab_value[i].Text = (((float)clsGlobal.Analog_data[ch[i]] / value_div[i]).ToString((value_div[i] == 1) ? "0" : "0.00")
					+ " " + clsGlobal.AnalogNonCachedArray[ch[i]].Units).Trim();
			}
			lab_clock.Text = clsGlobal.Tools.GetRTC();
			lab_hours.Text = "Engine Hours: " + clsGlobal.engine_hours_run.ToString("0.0");
			led_not_auto.BackColor = (clsGlobal.front_panel_leds_array.not_auto_led != 0) ? Color.Yellow : Color.Silver;
			led_run.BackColor = (clsGlobal.front_panel_leds_array.running_led != 0) ? Color.Lime : Color.Silver;
			PM_alarm.BackColor = (clsGlobal.front_panel_leds_array.fault_led != 0) ? Color.Red : Color.Lime;
			lab_key.Text = "Key Switch: " + ((clsGlobal.front_panel_leds_array.auto_sw != 0) ? "Auto"
				: (clsGlobal.front_panel_leds_array.manual_sw != 0) ? "Man" : "Off");
		}

		private void lab_clock_Click(object sender, System.EventArgs e)
		{
			set_abort(1);
			frmRTC_edit rtc = new frmRTC_edit();
			rtc.ShowDialog();
			Thread.Sleep(100);
			set_abort(0);
		}

		private void PM_alarm_Click(object sender, System.EventArgs e)
		{
			if (clsGlobal._connect > 0)
			{
				set_abort(1);
				Thread.Sleep(200);
				clsGlobal.Modbus_comm.S_Set(clsGlobal.curSID,
					-1, clsGlobal.Tools.get_reg_addr(clsGlobal.vtag("_Page_Alarm_Paging") / 2)); //for paging
				Thread.Sleep(400);
				byte[] recv_mb = (byte[])clsGlobal.Modbus_comm.clsComm.Input;
				frmActiveAlarm actlarm = new frmActiveAlarm(_master_slave, _sub_slave, clsGlobal.Modbus_comm);
				actlarm.ShowDialog();
				set_abort(0);
			}
		}

		private void send_alarm_ack(short ack)
		{
			set_abort(1);
			Thread.Sleep(100);
			clsGlobal.Modbus_comm.S_Set(clsGlobal.curSID, ack, clsGlobal.Tools.get_reg_addr(clsGlobal.vtag("Alarm_ACK") / 2));
			Thread.Sleep(400);
			byte[] recv_mb = (byte[])clsGlobal.Modbus_comm.clsComm.Input;
			set_abort(0);
		}

		private void btnAlarm_ACK_Click(object sender, System.EventArgs e)
		{
			if (clsGlobal._connect > 0)
			{
				btnAlarm_ACK.Enabled = false;
				send_alarm_ack(1);
				btnAlarm_ACK.Enabled = true;
			}
		}

		private void btnAlarm_reset_Click(object sender, System.EventArgs e)
		{
			if (clsGlobal._connect > 0)
			{
				if (clsGlobal.secu_level < 2)
				{
					MessageBox.Show("You need a different security password to reset alarm!", "Security warning",
						MessageBoxButtons.OK, MessageBoxIcon.Warning);
					return;
				}
				if (!clsGlobal.alarm_reset_enable)
				{
					MessageBox.Show("Your PM-DCP does not have this feature", "Alarm Reset Feature",
						MessageBoxButtons.OK, MessageBoxIcon.Warning);
					return;
				}
				short alarmReset = 2;
				if (clsGlobal.DongleLevel() >= 4)
				{
					if (DialogResult.Yes == MessageBox.Show("Wipe the Alarm Log clean?", "Alarm Log",
						MessageBoxButtons.YesNo, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2))
					{
						alarmReset = 3840;
					}
				}
				btnAlarm_reset.Enabled = false;
				send_alarm_ack(alarmReset);
				btnAlarm_reset.Enabled = true;
			}
		}
	}
}
