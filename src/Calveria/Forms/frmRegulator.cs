namespace Calveria
{
	using System;
	using System.ComponentModel;
	using System.Drawing;
	using System.Windows.Forms;

	public class frmRegulator : System.Windows.Forms.Form
	{
		private Button btnApply;
		private Button btnPrint;
		private Button btnHelp;
		private Button btnClose;
		private HelpProvider helpProvider1;
		private TextBox txtRegKP;
		private TextBox txtRegKI;
		private TextBox txtRegKD;
		private TextBox txtTargetVolts;
		private ComboBox combPmg;
		private TextBox txtCorner1;
		private TextBox txtCorner2;
		private TextBox txtSlope;
		private ComboBox combDump;
		private TextBox txtRatedPower;
		private TextBox txtKW_Demand;
		private TextBox txtPF;
		private TextBox txtNegPower;
		private ComboBox combCkSync;
		private CheckBox chkMultiVoltage;
		private Label lblPanelType;
		private int row = 0;
		private Container components = null;

		public frmRegulator()
		{
			this.InitializeComponent();
			base.Icon = clsGlobal.main_form.Icon;
			this.helpProvider1.HelpNamespace = clsGlobal.AppexePath + "help/Regulator_Settings.html";
			this.add_row("Voltage KP", this.txtRegKP);
			this.add_row("Voltage KI", this.txtRegKI);
			this.add_row("Voltage KD", this.txtRegKD);
			this.add_row("Target Volts (Vrms)", this.txtTargetVolts);
			this.add_row("PMG", this.combPmg);
			this.add_row("VF Corner 1 (Hz)", this.txtCorner1);
			this.add_row("VF Corner 2 (Hz)", this.txtCorner2);
			this.add_row("Volts per Hertz (V/Hz)", this.txtSlope);
			this.add_row("AVR Dump Improve", this.combDump);
			this.add_row("Unit Rated Power (kW)", this.txtRatedPower);
			if (!clsGlobal.isHPanel())
			{
				this.add_row("kW Demand (kW)", this.txtKW_Demand);
				this.add_row("Power Factor", this.txtPF);
				this.add_row("Reverse Power Limit (kW)", this.txtNegPower);
				this.add_row("SEL / CkSync Board", this.combCkSync);
			}
			if (clsGlobal.HasMultiVoltageOption())
			{
				this.add_row("MultiVoltage Option", this.chkMultiVoltage);
			}
			this.add_row("Panel Type", this.lblPanelType);
			this.combPmg.Items.AddRange(new object[] { clsGlobal.YES_NO_str(0), clsGlobal.YES_NO_str(1) });
			this.combDump.Items.AddRange(new object[] { clsGlobal.YES_NO_str(0), clsGlobal.YES_NO_str(1) });
			this.combCkSync.Items.AddRange(clsGlobal.CkSync_SEL_str);
			foreach (Button b in new Button[] { this.btnApply, this.btnPrint, this.btnHelp, this.btnClose })
			{
				b.Top = 24 + (this.row * 30);
			}
			base.ClientSize = new Size(432, 72 + (this.row * 30));
			if (clsGlobal.secu_level < 1)
			{
				this.btnApply.Enabled = false;
				foreach (Control c in base.Controls)
				{
					if (c is TextBox)
					{
						((TextBox) c).ReadOnly = true;
					}
					else if ((c is ComboBox) || (c is CheckBox))
					{
						c.Enabled = false;
					}
				}
			}
		}

		/// <summary>
		/// Tells a multi-voltage H-100 (firmware 3.1 and up) the regulator's voltage setting
		/// after the regulator or target volts were written.
		/// </summary>
		public static void Sync_MultiVoltage_Parameters()
		{
			if ((clsGlobal._connect > 0) && clsGlobal.HasMultiVoltageOption())
			{
				byte[] data = new byte[4];
				clsTools.Word16_to_Bytes(clsGlobal.reg.MultiVoltage, ref data[0], ref data[1]);
				clsTools.Word16_to_Bytes(clsGlobal.reg.Target_Volts, ref data[2], ref data[3]);
				clsAll_config.write_panel(clsModbus.curraddr("_Reg_MultiVoltage_Params"), data);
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
			this.txtRegKP = new TextBox();
			this.txtRegKI = new TextBox();
			this.txtRegKD = new TextBox();
			this.txtTargetVolts = new TextBox();
			this.combPmg = new ComboBox();
			this.txtCorner1 = new TextBox();
			this.txtCorner2 = new TextBox();
			this.txtSlope = new TextBox();
			this.combDump = new ComboBox();
			this.txtRatedPower = new TextBox();
			this.txtKW_Demand = new TextBox();
			this.txtPF = new TextBox();
			this.txtNegPower = new TextBox();
			this.combCkSync = new ComboBox();
			this.chkMultiVoltage = new CheckBox();
			this.lblPanelType = new Label();
			base.SuspendLayout();
			this.combPmg.DropDownStyle = ComboBoxStyle.DropDownList;
			this.combDump.DropDownStyle = ComboBoxStyle.DropDownList;
			this.combCkSync.DropDownStyle = ComboBoxStyle.DropDownList;
			this.btnApply.Location = new Point(16, 0);
			this.btnApply.Name = "btnApply";
			this.btnApply.Text = "&Apply";
			this.btnApply.Click += new EventHandler(this.btnApply_Click);
			this.btnPrint.Location = new Point(120, 0);
			this.btnPrint.Name = "btnPrint";
			this.btnPrint.Text = "&Print";
			this.btnPrint.Click += new EventHandler(this.btnPrint_Click);
			this.btnHelp.Location = new Point(224, 0);
			this.btnHelp.Name = "btnHelp";
			this.btnHelp.Text = "&Help";
			this.btnHelp.Click += new EventHandler(this.btnHelp_Click);
			this.btnClose.Location = new Point(328, 0);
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
			base.Name = "frmRegulator";
			this.helpProvider1.SetShowHelp(this, true);
			base.StartPosition = FormStartPosition.CenterScreen;
			this.Text = "Regulator Settings";
			base.Load += new EventHandler(this.frmRegulator_Load);
			base.KeyUp += new KeyEventHandler(this.frmRegulator_KeyUp);
			base.ResumeLayout(false);
		}

		private void add_row(string text, Control c)
		{
			Label label = new Label();
			label.Font = new Font("Microsoft Sans Serif", 9.75f, FontStyle.Bold, GraphicsUnit.Point, 0);
			label.Location = new Point(16, 16 + (this.row * 30));
			label.Size = new Size(240, 26);
			label.Text = text;
			label.TextAlign = ContentAlignment.MiddleLeft;
			c.Font = label.Font;
			c.Location = new Point(264, label.Top);
			c.Size = new Size(152, 26);
			if (c is TextBox)
			{
				c.BackColor = Color.FromArgb(0xff, 0xc0, 0xc0);
			}
			base.Controls.Add(label);
			base.Controls.Add(c);
			this.row++;
		}

		private void frmRegulator_Load(object sender, EventArgs e)
		{
			if (clsGlobal._connect > 0)
			{
				this.Cursor = Cursors.WaitCursor;
				clsAll_config.Read_block(clsAll_config.block_id.reg);
				this.Cursor = Cursors.Default;
			}
			this.update_screen();
		}

		private void update_screen()
		{
			this.txtRegKP.Text = clsGlobal.reg.Voltage_KP.ToString();
			this.txtRegKI.Text = clsGlobal.reg.Voltage_KI.ToString();
			this.txtRegKD.Text = clsGlobal.reg.Voltage_KD.ToString();
			this.txtTargetVolts.Text = clsGlobal.reg.Target_Volts.ToString();
			this.combPmg.Text = clsGlobal.YES_NO_str(clsGlobal.reg.Pmg);
			this.txtCorner1.Text = clsGlobal.reg.VF_Corner1.ToString();
			this.txtCorner2.Text = clsGlobal.reg.VF_Corner2.ToString();
			this.txtSlope.Text = clsGlobal.reg.VF_Slope.ToString();
			this.combDump.Text = clsGlobal.YES_NO_str(clsGlobal.reg.AVR_Dump_Improve);
			this.txtRatedPower.Text = clsGlobal.reg.Unit_Rated_Power.ToString();
			this.txtKW_Demand.Text = clsGlobal.reg.KW_Demand.ToString();
			this.txtPF.Text = (clsGlobal.reg.Power_factor / 100.0).ToString("0.00");
			this.txtNegPower.Text = clsGlobal.reg.neg_power_limit.ToString();
			this.combCkSync.SelectedIndex = (clsGlobal.reg.Cksync_Board < clsGlobal.CkSync_SEL_str.Length) ? clsGlobal.reg.Cksync_Board : -1;
			this.chkMultiVoltage.Checked = clsGlobal.reg.MultiVoltage == 1;
			this.lblPanelType.Text = (clsGlobal.reg.Panel_Type < clsGlobal.PANELTYPE_str.Length)
				? clsGlobal.PANELTYPE_str[clsGlobal.reg.Panel_Type]
				: ("UNKNOWN (0x" + clsGlobal.reg.Panel_Type.ToString("X4") + ")");
		}

		// Returns 1 if there is a user error
		private byte check_limit()
		{
			if (!(this.in_range(this.txtRegKP, "Voltage KP", 0, 0x7fff) && this.in_range(this.txtRegKI, "Voltage KI", 0, 0x7fff)
				&& this.in_range(this.txtRegKD, "Voltage KD", 0, 0x7fff) && this.in_range(this.txtTargetVolts, "Target Volts", 100, 0x3e8)
				&& this.in_range(this.txtCorner1, "VF Corner 1", 0, 70)
				&& this.in_range(this.txtCorner2, "VF Corner 2", 0, 70) && this.in_range(this.txtSlope, "Volts per Hertz", 0, 100)
				&& this.in_range(this.txtRatedPower, "Unit Rated Power", 0, 10000) && this.in_range(this.txtKW_Demand, "kW Demand", 0, 10000)
				&& this.in_range(this.txtNegPower, "Reverse Power Limit", 0, 10000)))
			{
				return 1;
			}
			if ((this.txtPF.Parent != null) && !clsGlobal.Tools.Limit_check_double(this.txtPF.Text, 0.0, 1.0))
			{
				MessageBox.Show("The range of 'Power Factor' is 0.00 - 1.00", "Out of range", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
				return 1;
			}
			return 0;
		}

		private bool in_range(TextBox t, string name, ushort low, ushort high)
		{
			if ((t.Parent == null) || clsGlobal.Tools.Limit_check_ushort(t.Text, low, high))
			{
				return true;
			}
			MessageBox.Show("The range of '" + name + "' is " + low.ToString() + " - " + high.ToString(), "Out of range", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
			return false;
		}

		private void Update_ram()
		{
			clsGlobal.reg.Voltage_KP = ushort.Parse(this.txtRegKP.Text);
			clsGlobal.reg.Voltage_KI = ushort.Parse(this.txtRegKI.Text);
			clsGlobal.reg.Voltage_KD = ushort.Parse(this.txtRegKD.Text);
			clsGlobal.reg.Target_Volts = ushort.Parse(this.txtTargetVolts.Text);
			clsGlobal.reg.Pmg = clsGlobal.Tools.Get_yes_no(this.combPmg.Text);
			clsGlobal.reg.VF_Corner1 = ushort.Parse(this.txtCorner1.Text);
			clsGlobal.reg.VF_Corner2 = ushort.Parse(this.txtCorner2.Text);
			clsGlobal.reg.VF_Slope = ushort.Parse(this.txtSlope.Text);
			clsGlobal.reg.AVR_Dump_Improve = clsGlobal.Tools.Get_yes_no(this.combDump.Text);
			clsGlobal.reg.Unit_Rated_Power = ushort.Parse(this.txtRatedPower.Text);
			if (!clsGlobal.isHPanel())
			{
				clsGlobal.reg.KW_Demand = ushort.Parse(this.txtKW_Demand.Text);
				clsGlobal.reg.Power_factor = (ushort) Math.Round(double.Parse(this.txtPF.Text) * 100.0);
				clsGlobal.reg.neg_power_limit = ushort.Parse(this.txtNegPower.Text);
				if (this.combCkSync.SelectedIndex >= 0)
				{
					clsGlobal.reg.Cksync_Board = (ushort) this.combCkSync.SelectedIndex;
				}
			}
			if (clsGlobal.HasMultiVoltageOption())
			{
				clsGlobal.reg.MultiVoltage = (ushort) (this.chkMultiVoltage.Checked ? 1 : 0);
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
					clsAll_config.Write_block(clsAll_config.block_id.reg);
					Sync_MultiVoltage_Parameters();
					this.btnApply.Enabled = true;
					clsGlobal.Tools.setting_timer(0);
					clsGlobal.setting_status = 3;
				}
				else
				{
					frmFileTransfer transfer = new frmFileTransfer();
					transfer.save_part_file(clsGlobal.offline_file_serial_no, clsGlobal.offline_file_description, frmFileTransfer.save_part_file_id.avr);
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

		private void frmRegulator_KeyUp(object sender, KeyEventArgs e)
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
			reports.ReportSectionFlags.Regulator = true;
			reports.generate_report();
			reports.Print_Report();
			reports.Dispose();
		}
	}
}
