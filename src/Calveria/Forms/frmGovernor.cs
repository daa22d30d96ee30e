namespace Calveria
{
	using System;
	using System.ComponentModel;
	using System.Drawing;
	using System.Windows.Forms;

	public class frmGovernor : System.Windows.Forms.Form
	{
		private const int ROWS = 13;
		private Button btnApply;
		private Button btnPrint;
		private Button btnHelp;
		private Button btnClose;
		private HelpProvider helpProvider1;
		private TextBox txtStandbyKP;
		private TextBox txtStandbyKI;
		private TextBox txtStandbyKD;
		private TextBox txtSyncKP;
		private TextBox txtSyncKI;
		private TextBox txtSyncKD;
		private TextBox txtSyncGain;
		private TextBox txtQuietKP;
		private TextBox txtQuietKI;
		private TextBox txtQuietKD;
		private TextBox txtQuietStart;
		private ComboBox combDiesel;
		private ComboBox combDump;
		private ComboBox combActuator;
		private TextBox txtStartPosition;
		private TextBox txtOffset;
		private TextBox txtFullscale;
		private TextBox txtSoftStart;
		private TextBox txtLinearization;
		private ComboBox combAntiwindup;
		private TextBox txtWindup;
		private TextBox txtPwmCounts;
		private TextBox txtSoftStartTimer;
		private TextBox txtSensorSource;
		private TextBox txtPowerKP;
		private TextBox txtDesync;
		private int row = 0;
		private Container components = null;
		public static string[] dump_inte = { "NO", "YES" };
		public static string[] actuator = { "TYPE 0", "TYPE 1", "TYPE 2", "TYPE 3" };

		public frmGovernor()
		{
			this.InitializeComponent();
			base.Icon = clsGlobal.main_form.Icon;
			this.helpProvider1.HelpNamespace = clsGlobal.AppexePath + "help/Governor_Settings.html";
			this.add_row("Standby KP", this.txtStandbyKP);
			this.add_row("Standby KI", this.txtStandbyKI);
			this.add_row("Standby KD", this.txtStandbyKD);
			if (clsGlobal.gov.HasSynchronizing())
			{
				this.add_row("Synchronizing KP", this.txtSyncKP);
				this.add_row("Synchronizing KI", this.txtSyncKI);
				this.add_row("Synchronizing KD", this.txtSyncKD);
				this.add_row("Synchronizing Gain", this.txtSyncGain);
			}
			if (clsGlobal.gov.HasLowSpeedExercise())
			{
				this.add_row("Quiet-Test KP", this.txtQuietKP);
				this.add_row("Quiet-Test KI", this.txtQuietKI);
				this.add_row("Quiet-Test KD", this.txtQuietKD);
				this.add_row("Quiet-Test Start Position", this.txtQuietStart);
			}
			this.add_row("Diesel", this.combDiesel);
			this.add_row("Dump Enable", this.combDump);
			this.add_row("Actuator Type", this.combActuator);
			this.add_row("Actuator Start Position", this.txtStartPosition);
			this.add_row("Offset", this.txtOffset);
			this.add_row("Full scale", this.txtFullscale);
			this.add_row("Soft Start (Hz)", this.txtSoftStart);
			this.add_row("Engine Linearization", this.txtLinearization);
			this.add_row("Integral limit OR Antiwindup", this.combAntiwindup);
			this.add_row("Limit / windup param", this.txtWindup);
			this.add_row("PWM Counts per ampx10", this.txtPwmCounts);
			this.add_row("Soft Start Timer", this.txtSoftStartTimer);
			this.add_row("Sensor Source", this.txtSensorSource);
			if (clsGlobal.gov.HasPowerKP())
			{
				this.add_row("Power KP", this.txtPowerKP);
			}
			if (clsGlobal.gov.HasDesyncParameter())
			{
				this.add_row("Desynchronizing Offset (Hz)", this.txtDesync);
			}
			this.combDiesel.Items.AddRange(new object[] { clsGlobal.YES_NO_str(0), clsGlobal.YES_NO_str(1) });
			this.combAntiwindup.Items.AddRange(new object[] { clsGlobal.YES_NO_str(0), clsGlobal.YES_NO_str(1) });
			this.combDump.Items.AddRange(dump_inte);
			this.combActuator.Items.AddRange(actuator);
			foreach (Button b in new Button[] { this.btnApply, this.btnPrint, this.btnHelp, this.btnClose })
			{
				b.Top = 24 + (ROWS * 30);
			}
			base.ClientSize = new Size(848, 72 + (ROWS * 30));
			if (clsGlobal.secu_level < 1)
			{
				this.btnApply.Enabled = false;
				foreach (Control c in base.Controls)
				{
					if (c is TextBox)
					{
						((TextBox) c).ReadOnly = true;
					}
					else if (c is ComboBox)
					{
						c.Enabled = false;
					}
				}
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && (this.components != null))
			{
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.btnApply = new Button();
			this.btnPrint = new Button();
			this.btnHelp = new Button();
			this.btnClose = new Button();
			this.helpProvider1 = new HelpProvider();
			this.txtStandbyKP = new TextBox();
			this.txtStandbyKI = new TextBox();
			this.txtStandbyKD = new TextBox();
			this.txtSyncKP = new TextBox();
			this.txtSyncKI = new TextBox();
			this.txtSyncKD = new TextBox();
			this.txtSyncGain = new TextBox();
			this.txtQuietKP = new TextBox();
			this.txtQuietKI = new TextBox();
			this.txtQuietKD = new TextBox();
			this.txtQuietStart = new TextBox();
			this.combDiesel = new ComboBox();
			this.combDump = new ComboBox();
			this.combActuator = new ComboBox();
			this.txtStartPosition = new TextBox();
			this.txtOffset = new TextBox();
			this.txtFullscale = new TextBox();
			this.txtSoftStart = new TextBox();
			this.txtLinearization = new TextBox();
			this.combAntiwindup = new ComboBox();
			this.txtWindup = new TextBox();
			this.txtPwmCounts = new TextBox();
			this.txtSoftStartTimer = new TextBox();
			this.txtSensorSource = new TextBox();
			this.txtPowerKP = new TextBox();
			this.txtDesync = new TextBox();
			base.SuspendLayout();
			this.combDiesel.DropDownStyle = ComboBoxStyle.DropDownList;
			this.combDump.DropDownStyle = ComboBoxStyle.DropDownList;
			this.combActuator.DropDownStyle = ComboBoxStyle.DropDownList;
			this.combAntiwindup.DropDownStyle = ComboBoxStyle.DropDownList;
			this.btnApply.Location = new Point(224, 0);
			this.btnApply.Name = "btnApply";
			this.btnApply.Text = "&Apply";
			this.btnApply.Click += new EventHandler(this.btnApply_Click);
			this.btnPrint.Location = new Point(328, 0);
			this.btnPrint.Name = "btnPrint";
			this.btnPrint.Text = "&Print";
			this.btnPrint.Click += new EventHandler(this.btnPrint_Click);
			this.btnHelp.Location = new Point(432, 0);
			this.btnHelp.Name = "btnHelp";
			this.btnHelp.Text = "&Help";
			this.btnHelp.Click += new EventHandler(this.btnHelp_Click);
			this.btnClose.Location = new Point(536, 0);
			this.btnClose.Name = "btnClose";
			this.btnClose.Text = "&Close";
			this.btnClose.Click += new EventHandler(this.btnClose_Click);
			foreach (Button b in new Button[] { this.btnApply, this.btnPrint, this.btnHelp, this.btnClose })
			{
				b.Font = new Font("Microsoft Sans Serif", 8.25f, FontStyle.Bold, GraphicsUnit.Point, 0);
				b.Size = new Size(0x60, 0x25);
				base.Controls.Add(b);
			}
			base.AutoScaleBaseSize = new Size(6, 15);
			base.KeyPreview = true;
			base.MaximizeBox = false;
			base.MinimizeBox = false;
			base.Name = "frmGovernor";
			this.helpProvider1.SetShowHelp(this, true);
			base.StartPosition = FormStartPosition.CenterScreen;
			this.Text = "Governor Settings";
			base.Load += new EventHandler(this.frmGovernor_Load);
			base.KeyUp += new KeyEventHandler(this.frmGovernor_KeyUp);
			base.ResumeLayout(false);
		}

		private void add_row(string text, Control c)
		{
			Label label = new Label();
			label.Font = new Font("Microsoft Sans Serif", 9.75f, FontStyle.Bold, GraphicsUnit.Point, 0);
			label.Location = new Point(16 + ((this.row / ROWS) * 416), 16 + ((this.row % ROWS) * 30));
			label.Size = new Size(240, 26);
			label.Text = text;
			label.TextAlign = ContentAlignment.MiddleLeft;
			c.Font = label.Font;
			c.Location = new Point(label.Left + 248, label.Top);
			c.Size = new Size(152, 26);
			if (c is TextBox)
			{
				c.BackColor = Color.FromArgb(0xff, 0xc0, 0xc0);
			}
			base.Controls.Add(label);
			base.Controls.Add(c);
			this.row++;
		}

		private void frmGovernor_Load(object sender, EventArgs e)
		{
			if (clsGlobal._connect > 0)
			{
				this.Cursor = Cursors.WaitCursor;
				clsAll_config.Read_block(clsAll_config.block_id.gov);
				this.Cursor = Cursors.Default;
			}
			this.update_screen();
		}

		private void update_screen()
		{
			this.txtStandbyKP.Text = clsGlobal.gov.Standby_KP.ToString();
			this.txtStandbyKI.Text = clsGlobal.gov.Standby_KI.ToString();
			this.txtStandbyKD.Text = clsGlobal.gov.Standby_KD.ToString();
			if (clsGlobal.gov.HasSynchronizing())
			{
				this.txtSyncKP.Text = clsGlobal.gov.Synchronizing_KP.ToString();
				this.txtSyncKI.Text = clsGlobal.gov.Synchronizing_KI.ToString();
				this.txtSyncKD.Text = clsGlobal.gov.Synchronizing_KD.ToString();
				this.txtSyncGain.Text = clsGlobal.gov.Synchronizing_gain.ToString();
			}
			this.txtQuietKP.Text = clsGlobal.gov.LowSpeedExercise_KP.ToString();
			this.txtQuietKI.Text = clsGlobal.gov.LowSpeedExercise_KI.ToString();
			this.txtQuietKD.Text = clsGlobal.gov.LowSpeedExercise_KD.ToString();
			this.txtQuietStart.Text = clsGlobal.gov.LowSpeedExercise_StartPosition.ToString();
			this.combDiesel.Text = clsGlobal.YES_NO_str(clsGlobal.gov.Diesel);
			this.combDump.SelectedIndex = (clsGlobal.gov.Dump_Enable < dump_inte.Length) ? clsGlobal.gov.Dump_Enable : -1;
			this.combActuator.SelectedIndex = (clsGlobal.gov.Actuator_Type < actuator.Length) ? clsGlobal.gov.Actuator_Type : -1;
			this.txtStartPosition.Text = clsGlobal.gov.Actuator_start_Position.ToString();
			this.txtOffset.Text = clsGlobal.gov.Offset.ToString();
			this.txtFullscale.Text = clsGlobal.gov.Fullscale.ToString();
			this.txtSoftStart.Text = clsGlobal.gov.Soft_Start.ToString();
			this.txtLinearization.Text = clsGlobal.gov.Engine_Linearization.ToString();
			this.combAntiwindup.Text = clsGlobal.YES_NO_str(clsGlobal.gov.Internal_Limit_or_Antiwindup);
			this.txtWindup.Text = clsGlobal.gov.Windup_Parameter.ToString();
			this.txtPwmCounts.Text = clsGlobal.gov.Pwm_Counts_per_ampx10.ToString();
			this.txtSoftStartTimer.Text = clsGlobal.gov.Soft_start_timer.ToString();
			this.txtSensorSource.Text = clsGlobal.gov.SensorSource.ToString();
			this.txtPowerKP.Text = clsGlobal.gov.Power_KP.ToString();
			if (clsGlobal.gov.HasDesyncParameter())
			{
				this.txtDesync.Text = clsGlobal.gov.Desync_Hz.ToString("0.00");
			}
		}

		// Returns 1 if there is a user error
		private byte check_limit()
		{
			if (!(this.in_range(this.txtStandbyKP, "Standby KP", 0, 0x7fff) && this.in_range(this.txtStandbyKI, "Standby KI", 0, 0x7fff)
				&& this.in_range(this.txtStandbyKD, "Standby KD", 0, 0x7fff) && this.in_range(this.txtSyncKP, "Synchronizing KP", 0, 0x7fff)
				&& this.in_range(this.txtSyncKI, "Synchronizing KI", 0, 0x7fff) && this.in_range(this.txtSyncKD, "Synchronizing KD", 0, 0x7fff)
				&& this.in_range(this.txtSyncGain, "Synchronizing Gain", 1, 0x7fff) && this.in_range(this.txtQuietKP, "Quiet-Test KP", 0, 0x7fff)
				&& this.in_range(this.txtQuietKI, "Quiet-Test KI", 0, 0x7fff) && this.in_range(this.txtQuietKD, "Quiet-Test KD", 0, 0x7fff)
				&& this.in_range(this.txtQuietStart, "Quiet-Test Start Position", 0, 0x7fff)
				&& this.in_range(this.txtStartPosition, "Actuator Start Position", -32768, 0x7fff)
				&& this.in_range(this.txtOffset, "Offset", -32768, 0x7fff) && this.in_range(this.txtFullscale, "Full scale", 0, 0xffff)
				&& this.in_range(this.txtSoftStart, "Soft Start", 0, 0xffff) && this.in_range(this.txtLinearization, "Engine Linearization", 0, 0xffff)
				&& this.in_range(this.txtWindup, "Limit / windup param", 0, 0x7fff) && this.in_range(this.txtPwmCounts, "PWM Counts per ampx10", 0, 0xffff)
				&& this.in_range(this.txtSoftStartTimer, "Soft Start Timer", 0, 0xffff) && this.in_range(this.txtSensorSource, "Sensor Source", 0, 0x7fff)
				&& this.in_range(this.txtPowerKP, "Power KP", 0, 0x7fff)))
			{
				return 1;
			}
			if ((this.txtDesync.Parent != null) && !clsGlobal.Tools.Limit_check_double(this.txtDesync.Text, -0.9, 0.9))
			{
				MessageBox.Show("The range of 'Desynchronizing Offset' is -0.90 - 0.90 (Hz)", "Out of range", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
				return 1;
			}
			return 0;
		}

		private bool in_range(TextBox t, string name, int low, int high)
		{
			if ((t.Parent == null) || ((low < 0)
				? clsGlobal.Tools.Limit_check_short(t.Text, (short) low, (short) high)
				: clsGlobal.Tools.Limit_check_ushort(t.Text, (ushort) low, (ushort) high)))
			{
				return true;
			}
			MessageBox.Show("The range of '" + name + "' is " + low.ToString() + " - " + high.ToString(), "Out of range", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
			return false;
		}

		private void Update_ram()
		{
			clsGlobal.gov.Standby_KP = ushort.Parse(this.txtStandbyKP.Text);
			clsGlobal.gov.Standby_KI = ushort.Parse(this.txtStandbyKI.Text);
			clsGlobal.gov.Standby_KD = ushort.Parse(this.txtStandbyKD.Text);
			if (clsGlobal.gov.HasLowSpeedExercise())
			{
				clsGlobal.gov.LowSpeedExercise_KP = ushort.Parse(this.txtQuietKP.Text);
				clsGlobal.gov.LowSpeedExercise_KI = ushort.Parse(this.txtQuietKI.Text);
				clsGlobal.gov.LowSpeedExercise_KD = ushort.Parse(this.txtQuietKD.Text);
				clsGlobal.gov.LowSpeedExercise_StartPosition = ushort.Parse(this.txtQuietStart.Text);
			}
			if (clsGlobal.gov.HasSynchronizing())
			{
				clsGlobal.gov.Synchronizing_KP = ushort.Parse(this.txtSyncKP.Text);
				clsGlobal.gov.Synchronizing_KI = ushort.Parse(this.txtSyncKI.Text);
				clsGlobal.gov.Synchronizing_KD = ushort.Parse(this.txtSyncKD.Text);
				clsGlobal.gov.Synchronizing_gain = short.Parse(this.txtSyncGain.Text);
			}
			clsGlobal.gov.Diesel = clsGlobal.Tools.Get_yes_no(this.combDiesel.Text);
			if (this.combDump.SelectedIndex >= 0)
			{
				clsGlobal.gov.Dump_Enable = (ushort) this.combDump.SelectedIndex;
			}
			if (this.combActuator.SelectedIndex >= 0)
			{
				clsGlobal.gov.Actuator_Type = (ushort) this.combActuator.SelectedIndex;
			}
			clsGlobal.gov.Actuator_start_Position = short.Parse(this.txtStartPosition.Text);
			clsGlobal.gov.Offset = short.Parse(this.txtOffset.Text);
			clsGlobal.gov.Fullscale = ushort.Parse(this.txtFullscale.Text);
			clsGlobal.gov.Soft_Start = ushort.Parse(this.txtSoftStart.Text);
			clsGlobal.gov.Engine_Linearization = ushort.Parse(this.txtLinearization.Text);
			clsGlobal.gov.Internal_Limit_or_Antiwindup = clsGlobal.Tools.Get_yes_no(this.combAntiwindup.Text);
			clsGlobal.gov.Windup_Parameter = uint.Parse(this.txtWindup.Text);
			clsGlobal.gov.Pwm_Counts_per_ampx10 = ushort.Parse(this.txtPwmCounts.Text);
			clsGlobal.gov.Soft_start_timer = ushort.Parse(this.txtSoftStartTimer.Text);
			clsGlobal.gov.SensorSource = ushort.Parse(this.txtSensorSource.Text);
			if (clsGlobal.gov.HasPowerKP())
			{
				clsGlobal.gov.Power_KP = ushort.Parse(this.txtPowerKP.Text);
			}
			if (clsGlobal.gov.HasDesyncParameter())
			{
				clsGlobal.gov.Desync_Hz = double.Parse(this.txtDesync.Text);
			}
		}

		private void btnApply_Click(object sender, EventArgs e)
		{
			if (this.check_limit() == 0)
			{
				this.Update_ram();
				if (clsGlobal._connect > 0)
				{
					clsGlobal.setting_status = 1;
					this.btnApply.Enabled = false;
					clsAll_config.Write_block(clsAll_config.block_id.gov);
					this.btnApply.Enabled = true;
					clsGlobal.Tools.setting_timer(0);
					clsGlobal.setting_status = 3;
				}
				else
				{
					frmFileTransfer transfer = new frmFileTransfer();
					transfer.save_part_file(clsGlobal.offline_file_serial_no, clsGlobal.offline_file_description, frmFileTransfer.save_part_file_id.gov);
					transfer.Dispose();
				}
			}
		}

		private void btnClose_Click(object sender, EventArgs e)
		{
			base.Close();
		}

		private void btnHelp_Click(object sender, EventArgs e)
		{
			Help.ShowHelp(this, this.helpProvider1.HelpNamespace);
		}

		private void btnPrint_Click(object sender, EventArgs e)
		{
			this.print_this_form();
		}

		private void frmGovernor_KeyUp(object sender, KeyEventArgs e)
		{
			if (((e.KeyCode == Keys.PrintScreen) && !e.Alt) && (!e.Control && !e.Shift))
			{
				this.print_this_form();
				e.Handled = true;
			}
		}

		private void print_this_form()
		{
			frmReports reports = new frmReports();
			reports.ReportSectionFlags.Governor = true;
			reports.generate_report();
			reports.Print_Report();
			reports.Dispose();
		}
	}
}
