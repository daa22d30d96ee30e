namespace Calveria
{
	using System;
	using System.ComponentModel;
	using System.Drawing;
	using System.Windows.Forms;

	public class frmBifuelSetting : System.Windows.Forms.Form
	{
		private Button btnApply;
		private Button btnPrint;
		private Button btnHelp;
		private Button btnClose;
		private HelpProvider helpProvider1;
		private TextBox txtGasKP;
		private TextBox txtGasKI;
		private TextBox txtGasKD;
		private TextBox txtGasSetPoint;
		private ComboBox combEngineType;
		private CheckBox chkAutoGas;
		private int row = 0;
		private Container components = null;
		public static string[] engine_type = { "TYPE 0", "TYPE 1", "TYPE 2", "TYPE 3" };

		public frmBifuelSetting()
		{
			this.InitializeComponent();
			base.Icon = clsGlobal.main_form.Icon;
			this.helpProvider1.HelpNamespace = clsGlobal.AppexePath + "help/BiFuel_Settings.html";
			this.add_row("Gas Controller \"P\" Gain", this.txtGasKP);
			this.add_row("Gas Controller \"I\" Gain", this.txtGasKI);
			this.add_row("Gas Controller \"D\" Gain", this.txtGasKD);
			this.add_row("Gas Set Point (Test)", this.txtGasSetPoint);
			this.add_row("Engine Type", this.combEngineType);
			this.add_row("Auto Gas Control", this.chkAutoGas);
			this.combEngineType.Items.AddRange(engine_type);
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
			this.txtGasKP = new TextBox();
			this.txtGasKI = new TextBox();
			this.txtGasKD = new TextBox();
			this.txtGasSetPoint = new TextBox();
			this.combEngineType = new ComboBox();
			this.chkAutoGas = new CheckBox();
			base.SuspendLayout();
			this.combEngineType.DropDownStyle = ComboBoxStyle.DropDownList;
			this.btnApply.Location = new Point(16, 204);
			this.btnApply.Name = "btnApply";
			this.btnApply.Text = "&Apply";
			this.btnApply.Click += new EventHandler(this.btnApply_Click);
			this.btnPrint.Location = new Point(120, 204);
			this.btnPrint.Name = "btnPrint";
			this.btnPrint.Text = "&Print";
			this.btnPrint.Click += new EventHandler(this.btnPrint_Click);
			this.btnHelp.Location = new Point(224, 204);
			this.btnHelp.Name = "btnHelp";
			this.btnHelp.Text = "&Help";
			this.btnHelp.Click += new EventHandler(this.btnHelp_Click);
			this.btnClose.Location = new Point(328, 204);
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
			base.ClientSize = new Size(432, 256);
			base.KeyPreview = true;
			base.MaximizeBox = false;
			base.MinimizeBox = false;
			base.Name = "frmBifuelSetting";
			this.helpProvider1.SetShowHelp(this, true);
			base.StartPosition = FormStartPosition.CenterScreen;
			this.Text = "BiFuel Configuration";
			base.Load += new EventHandler(this.frmBifuelSetting_Load);
			base.KeyUp += new KeyEventHandler(this.frmBifuelSetting_KeyUp);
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

		private void frmBifuelSetting_Load(object sender, EventArgs e)
		{
			if (clsGlobal._connect > 0)
			{
				this.Cursor = Cursors.WaitCursor;
				clsAll_config.Read_block(clsAll_config.block_id.bifuel);
				this.Cursor = Cursors.Default;
			}
			this.txtGasKP.Text = clsGlobal.Bi_fuel.GasKP.ToString();
			this.txtGasKI.Text = clsGlobal.Bi_fuel.GasKI.ToString();
			this.txtGasKD.Text = clsGlobal.Bi_fuel.GasKD.ToString();
			this.txtGasSetPoint.Text = clsGlobal.Bi_fuel.GasSetPoint.ToString();
			this.combEngineType.SelectedIndex = (clsGlobal.Bi_fuel.EngineType < engine_type.Length) ? clsGlobal.Bi_fuel.EngineType : -1;
			this.chkAutoGas.Checked = clsGlobal.Bi_fuel.AutoGasControl != 0;
		}

		// Returns 1 if there is a user error
		private byte check_limit()
		{
			TextBox[] boxes = { this.txtGasKP, this.txtGasKI, this.txtGasKD, this.txtGasSetPoint };
			string[] names = { "Gas Controller \"P\" Gain", "Gas Controller \"I\" Gain", "Gas Controller \"D\" Gain", "Gas Set Point (Test)" };
			for (int i = 0; i < boxes.Length; i++)
			{
				if (!clsGlobal.Tools.Limit_check_ushort(boxes[i].Text, 0, 0x7fff))
				{
					MessageBox.Show("The range of '" + names[i] + "' is 0 - 32767", "Out of range", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
					return 1;
				}
			}
			return 0;
		}

		private void Update_ram()
		{
			clsGlobal.Bi_fuel.GasKP = ushort.Parse(this.txtGasKP.Text);
			clsGlobal.Bi_fuel.GasKI = ushort.Parse(this.txtGasKI.Text);
			clsGlobal.Bi_fuel.GasKD = ushort.Parse(this.txtGasKD.Text);
			clsGlobal.Bi_fuel.GasSetPoint = ushort.Parse(this.txtGasSetPoint.Text);
			if (this.combEngineType.SelectedIndex >= 0)
			{
				clsGlobal.Bi_fuel.EngineType = (ushort) this.combEngineType.SelectedIndex;
			}
			clsGlobal.Bi_fuel.AutoGasControl = (ushort) (this.chkAutoGas.Checked ? 1 : 0);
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
					clsAll_config.Write_block(clsAll_config.block_id.bifuel);
					this.btnApply.Enabled = true;
					clsGlobal.Tools.setting_timer(0);
					clsGlobal.setting_status = 3;
				}
				else
				{
					frmFileTransfer transfer = new frmFileTransfer();
					transfer.save_part_file(clsGlobal.offline_file_serial_no, clsGlobal.offline_file_description, frmFileTransfer.save_part_file_id.bifuel);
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

		private void frmBifuelSetting_KeyUp(object sender, KeyEventArgs e)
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
			reports.ReportSectionFlags.BiFuel = true;
			reports.generate_report();
			reports.Print_Report();
			reports.Dispose();
		}
	}
}
