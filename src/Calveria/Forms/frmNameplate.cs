namespace Calveria
{
	using System;
	using System.ComponentModel;
	using System.Drawing;
	using System.Windows.Forms;

	public class frmNameplate : System.Windows.Forms.Form
	{
		private const int SERIAL_LEN = 64;
		private const int CUSTOMER_LEN = 192;	// 3 pages after the serial number
		private const int UUID_LEN = 64;
		private Label label1;
		private Label label2;
		private Label label3;
		private TextBox txtSerial;
		private TextBox txtCustomer;
		private TextBox txtUUID;
		private Button btnApply;
		private Button btnPrint;
		private Button btnHelp;
		private Button btnClose;
		private HelpProvider helpProvider1;
		private Container components = null;
		private static string serial_no = null;
		private static string customer = null;
		private static string uuid = null;

		public frmNameplate()
		{
			this.InitializeComponent();
			base.Icon = clsGlobal.main_form.Icon;
			this.helpProvider1.HelpNamespace = clsGlobal.AppexePath + "help/Nameplate_Data.html";
			if ((clsGlobal._connect == 0) || (clsGlobal.secu_level < 2))
			{
				this.txtSerial.ReadOnly = true;
				this.txtCustomer.ReadOnly = true;
			}
			this.btnApply.Enabled = clsGlobal._connect > 0;
		}

		// Read once from the connected panel, kept for the reports; offline, the file's data.
		public static string SerialNumber
		{
			get
			{
				read_cache();
				return ((clsGlobal._connect > 0) ? serial_no : clsGlobal.offline_file_serial_no) ?? "";
			}
		}

		public static string CustomerData
		{
			get
			{
				read_cache();
				return ((clsGlobal._connect > 0) ? customer : null) ?? "";
			}
		}

		public static string UuidInfo
		{
			get
			{
				read_cache();
				if (clsGlobal._connect > 0)
				{
					return uuid;
				}
				return ((clsGlobal.offline_Config != null) ? clsGlobal.offline_Config.DCP_UUID_Info : null) ?? "";
			}
		}

		private static void read_cache()
		{
			if ((clsGlobal._connect > 0) && (serial_no == null))
			{
				read_nameplate();
			}
		}

		private static void read_nameplate()
		{
			serial_no = read_text("Nameplate_Data", 0, SERIAL_LEN);
			customer = read_text("Nameplate_Data", SERIAL_LEN, CUSTOMER_LEN);
			uuid = read_text("_UUID_Info", 0, UUID_LEN);
		}

		private static string read_text(string tag, int offset, int len)
		{
			byte[] data = new byte[len];
			for (int i = 0; i < len; i += 64)
			{
				byte[] page = clsAll_config.read_panel(clsModbus.curraddr(tag) + (uint) (offset + i), 64);
				if (page == null)
				{
					return "";
				}
				Array.Copy(page, 0, data, i, 64);
			}
			return clsGlobal.Tools.GetString(data, (byte) len, 0);
		}

		private static void write_text(string tag, int offset, string text, int len)
		{
			byte[] data = new byte[len];
			clsTools.String_into_ByteArray(ref data, text, len, 0);
			for (int i = 0; i < len; i += 64)
			{
				byte[] page = new byte[64];
				Array.Copy(data, i, page, 0, 64);
				clsAll_config.write_panel(clsModbus.curraddr(tag) + (uint) (offset + i), page);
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
			this.label1 = new Label();
			this.label2 = new Label();
			this.label3 = new Label();
			this.txtSerial = new TextBox();
			this.txtCustomer = new TextBox();
			this.txtUUID = new TextBox();
			this.btnApply = new Button();
			this.btnPrint = new Button();
			this.btnHelp = new Button();
			this.btnClose = new Button();
			this.helpProvider1 = new HelpProvider();
			base.SuspendLayout();
			this.label1.Location = new Point(16, 16);
			this.label1.Text = "Serial No.";
			this.label2.Location = new Point(16, 56);
			this.label2.Text = "Customer Data";
			this.label3.Location = new Point(16, 216);
			this.label3.Text = "UUID Info";
			foreach (Label l in new Label[] { this.label1, this.label2, this.label3 })
			{
				l.Font = new Font("Microsoft Sans Serif", 9.75f, FontStyle.Bold, GraphicsUnit.Point, 0);
				l.Size = new Size(136, 26);
				l.TextAlign = ContentAlignment.MiddleLeft;
				base.Controls.Add(l);
			}
			this.txtSerial.Location = new Point(160, 16);
			this.txtSerial.MaxLength = SERIAL_LEN;
			this.txtSerial.Name = "txtSerial";
			this.txtSerial.Size = new Size(400, 26);
			this.txtCustomer.Location = new Point(160, 56);
			this.txtCustomer.MaxLength = CUSTOMER_LEN;
			this.txtCustomer.Multiline = true;
			this.txtCustomer.Name = "txtCustomer";
			this.txtCustomer.ScrollBars = ScrollBars.Vertical;
			this.txtCustomer.Size = new Size(400, 148);
			this.txtUUID.Location = new Point(160, 216);
			this.txtUUID.Multiline = true;
			this.txtUUID.Name = "txtUUID";
			this.txtUUID.ReadOnly = true;
			this.txtUUID.Size = new Size(400, 64);
			foreach (TextBox t in new TextBox[] { this.txtSerial, this.txtCustomer, this.txtUUID })
			{
				t.Font = new Font("Microsoft Sans Serif", 9.75f, FontStyle.Bold, GraphicsUnit.Point, 0);
				base.Controls.Add(t);
			}
			this.btnApply.Location = new Point(136, 296);
			this.btnApply.Name = "btnApply";
			this.btnApply.Text = "&Apply";
			this.btnApply.Click += new EventHandler(this.btnApply_Click);
			this.btnPrint.Location = new Point(240, 296);
			this.btnPrint.Name = "btnPrint";
			this.btnPrint.Text = "&Print";
			this.btnPrint.Click += new EventHandler(this.btnPrint_Click);
			this.btnHelp.Location = new Point(344, 296);
			this.btnHelp.Name = "btnHelp";
			this.btnHelp.Text = "&Help";
			this.btnHelp.Click += new EventHandler(this.btnHelp_Click);
			this.btnClose.Location = new Point(448, 296);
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
			base.ClientSize = new Size(576, 348);
			base.KeyPreview = true;
			base.MaximizeBox = false;
			base.MinimizeBox = false;
			base.Name = "frmNameplate";
			this.helpProvider1.SetShowHelp(this, true);
			base.StartPosition = FormStartPosition.CenterScreen;
			this.Text = "Nameplate Data";
			base.Load += new EventHandler(this.frmNameplate_Load);
			base.KeyUp += new KeyEventHandler(this.frmNameplate_KeyUp);
			base.ResumeLayout(false);
		}

		private void frmNameplate_Load(object sender, EventArgs e)
		{
			if (clsGlobal._connect > 0)
			{
				this.Cursor = Cursors.WaitCursor;
				read_nameplate();
				this.Cursor = Cursors.Default;
			}
			this.txtSerial.Text = SerialNumber;
			this.txtCustomer.Text = CustomerData;
			this.txtUUID.Text = UuidInfo;
		}

		private void btnApply_Click(object sender, EventArgs e)
		{
			if (!clsGlobal.Security_Warning(2))
			{
				clsGlobal.setting_status = 1;
				write_text("Nameplate_Data", 0, this.txtSerial.Text, SERIAL_LEN);
				write_text("Nameplate_Data", SERIAL_LEN, this.txtCustomer.Text, CUSTOMER_LEN);
				serial_no = this.txtSerial.Text;
				customer = this.txtCustomer.Text;
				clsGlobal.Tools.setting_timer(0);
				clsGlobal.setting_status = 3;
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

		private void frmNameplate_KeyUp(object sender, KeyEventArgs e)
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
			reports.ReportSectionFlags.Nameplate = true;
			reports.generate_report();
			reports.Print_Report();
			reports.Dispose();
		}
	}
}
