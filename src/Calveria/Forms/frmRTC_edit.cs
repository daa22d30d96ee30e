namespace Calveria
{
	using System;
	using System.Threading;
	using System.Windows.Forms;

	/// <summary>
	/// Shows the panel's real time clock and writes a new date and time to it.
	/// </summary>
	public class frmRTC_edit : System.Windows.Forms.Form
	{
		private const byte RTC_LEN = 8;
		private System.Windows.Forms.DateTimePicker dtpDate;
		private System.Windows.Forms.DateTimePicker dtpTime;
		private System.Windows.Forms.ComboBox cmbWeekday;
		private System.Windows.Forms.Button btnPCTime;
		private System.Windows.Forms.Button btnApply;
		private System.Windows.Forms.Button btnCancel;

		public frmRTC_edit()
		{
			InitializeComponent();
			this.Icon = clsGlobal.main_form.Icon;
			for (byte i = 1; i < 8; i++)
				cmbWeekday.Items.Add(clsGlobal.Tools.get_day_week(i));
			btnApply.Enabled = (clsGlobal._connect > 0);
			try
			{
				set_time(new DateTime(2000 + clsGlobal.rtc_display.year, clsGlobal.rtc_display.month, clsGlobal.rtc_display.date,
					clsGlobal.rtc_display.hours, clsGlobal.rtc_display.minutes, clsGlobal.rtc_display.seconds));
				cmbWeekday.SelectedIndex = clsGlobal.rtc_display.day - 1;
			}
			catch (Exception)
			{
				set_time(DateTime.Now);	//no valid clock read yet
			}
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.dtpDate = new System.Windows.Forms.DateTimePicker();
			this.dtpTime = new System.Windows.Forms.DateTimePicker();
			this.cmbWeekday = new System.Windows.Forms.ComboBox();
			this.btnPCTime = new System.Windows.Forms.Button();
			this.btnApply = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// dtpDate
			// 
			this.dtpDate.CustomFormat = "MM-dd-yyyy";
			this.dtpDate.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
			this.dtpDate.Location = new System.Drawing.Point(12, 16);
			this.dtpDate.MinDate = new System.DateTime(2000, 1, 1, 0, 0, 0, 0);
			this.dtpDate.MaxDate = new System.DateTime(2099, 12, 31, 0, 0, 0, 0);
			this.dtpDate.Name = "dtpDate";
			this.dtpDate.Size = new System.Drawing.Size(120, 20);
			this.dtpDate.ValueChanged += new System.EventHandler(this.dtpDate_ValueChanged);
			// 
			// dtpTime
			// 
			this.dtpTime.Format = System.Windows.Forms.DateTimePickerFormat.Time;
			this.dtpTime.Location = new System.Drawing.Point(144, 16);
			this.dtpTime.Name = "dtpTime";
			this.dtpTime.ShowUpDown = true;
			this.dtpTime.Size = new System.Drawing.Size(100, 20);
			// 
			// cmbWeekday
			// 
			this.cmbWeekday.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmbWeekday.Location = new System.Drawing.Point(256, 16);
			this.cmbWeekday.Name = "cmbWeekday";
			this.cmbWeekday.Size = new System.Drawing.Size(100, 21);
			// 
			// btnPCTime
			// 
			this.btnPCTime.Location = new System.Drawing.Point(12, 56);
			this.btnPCTime.Name = "btnPCTime";
			this.btnPCTime.Size = new System.Drawing.Size(100, 24);
			this.btnPCTime.Text = "Use &PC Time";
			this.btnPCTime.Click += new System.EventHandler(this.btnPCTime_Click);
			// 
			// btnApply
			// 
			this.btnApply.Location = new System.Drawing.Point(184, 56);
			this.btnApply.Name = "btnApply";
			this.btnApply.Size = new System.Drawing.Size(80, 24);
			this.btnApply.Text = "&Apply";
			this.btnApply.Click += new System.EventHandler(this.btnApply_Click);
			// 
			// btnCancel
			// 
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(276, 56);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(80, 24);
			this.btnCancel.Text = "&Cancel";
			// 
			// frmRTC_edit
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(368, 96);
			this.Controls.Add(this.dtpDate);
			this.Controls.Add(this.dtpTime);
			this.Controls.Add(this.cmbWeekday);
			this.Controls.Add(this.btnPCTime);
			this.Controls.Add(this.btnApply);
			this.Controls.Add(this.btnCancel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "frmRTC_edit";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Real Time Clock";
			this.ResumeLayout(false);
		}
		#endregion

		private void set_time(DateTime t)
		{
			dtpDate.Value = t.Date;
			dtpTime.Value = t;
		}

		private void dtpDate_ValueChanged(object sender, System.EventArgs e)
		{
			cmbWeekday.SelectedIndex = (int)dtpDate.Value.DayOfWeek;
		}

		private void btnPCTime_Click(object sender, System.EventArgs e)
		{
			set_time(DateTime.Now);
		}

		private void btnApply_Click(object sender, System.EventArgs e)
		{
			//hours, minutes, seconds, weekday (1 = Sunday), month, date, 2-digit year, pad
			DateTime d = dtpDate.Value;
			DateTime t = dtpTime.Value;
			byte[] data = {(byte)t.Hour, (byte)t.Minute, (byte)t.Second, clsGlobal.Tools.Get_weekday_byte(cmbWeekday.Text),
				(byte)d.Month, (byte)d.Day, (byte)(d.Year % 100), 0};
			clsGlobal.Modbus_comm.verReadWrite(clsGlobal.curSID, clsModbus.curraddr("RTC_Hours"), RTC_LEN, 2, data);
			Thread.Sleep(300);
			byte[] recv_mb = (byte[])clsGlobal.Modbus_comm.clsComm.Input;
			if (clsGlobal.Modbus_comm.IsValidResp(recv_mb, clsGlobal.curSID) != 0)
			{
				MessageBox.Show("No valid response from panel, clock not set", "ERROR", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return;
			}
			clsGlobal.rtc_display.hours = data[0];
			clsGlobal.rtc_display.minutes = data[1];
			clsGlobal.rtc_display.seconds = data[2];
			clsGlobal.rtc_display.day = data[3];
			clsGlobal.rtc_display.month = data[4];
			clsGlobal.rtc_display.date = data[5];
			clsGlobal.rtc_display.year = data[6];
			this.Close();
		}
	}
}
