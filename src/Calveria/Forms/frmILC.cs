namespace Calveria
{
	using System;
	using System.Drawing;
	using System.Text;
	using System.Windows.Forms;

	/// <summary>
	/// ILC: the panel's ILC data block (ILC_Data), read page by page and shown as bytes.
	/// </summary>
	public class frmILC : System.Windows.Forms.Form
	{
		private const int ILC_DATA_LEN = 0x340;	// up to HUIO_Config_Bits
		private const int PAGE_LEN = 64;
		private TextBox txtData;
		private Button btnClose;

		public frmILC()
		{
			this.InitializeComponent();
			base.Icon = clsGlobal.main_form.Icon;
		}

		private void InitializeComponent()
		{
			this.txtData = new TextBox();
			this.btnClose = new Button();
			base.SuspendLayout();
			this.txtData.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			this.txtData.Font = new Font("Courier New", 9f, FontStyle.Regular, GraphicsUnit.Point, 0);
			this.txtData.Location = new Point(8, 8);
			this.txtData.Multiline = true;
			this.txtData.Name = "txtData";
			this.txtData.ReadOnly = true;
			this.txtData.ScrollBars = ScrollBars.Vertical;
			this.txtData.Size = new Size(424, 400);
			this.txtData.TabIndex = 1;
			this.btnClose.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.btnClose.Font = new Font("Microsoft Sans Serif", 8.25f, FontStyle.Bold, GraphicsUnit.Point, 0);
			this.btnClose.Location = new Point(352, 416);
			this.btnClose.Name = "btnClose";
			this.btnClose.Size = new Size(80, 32);
			this.btnClose.TabIndex = 0;
			this.btnClose.Text = "&Close";
			this.btnClose.Click += new EventHandler(this.btnClose_Click);
			base.AutoScaleBaseSize = new Size(5, 13);
			base.ClientSize = new Size(440, 456);
			base.Controls.Add(this.txtData);
			base.Controls.Add(this.btnClose);
			base.MinimizeBox = false;
			base.Name = "frmILC";
			base.StartPosition = FormStartPosition.CenterScreen;
			this.Text = "ILC";
			base.Load += new EventHandler(this.frmILC_Load);
			base.ResumeLayout(false);
		}

		private void frmILC_Load(object sender, EventArgs e)
		{
			if (clsGlobal._connect <= 0)
			{
				this.txtData.Text = "A connection to a panel is needed to read the ILC data.";
				return;
			}
			Cursor.Current = Cursors.WaitCursor;
			uint addr = clsModbus.curraddr("ILC_Data");
			StringBuilder text = new StringBuilder();
			for (int page = 0; page < ILC_DATA_LEN / PAGE_LEN; page++)
			{
				byte[] data = clsAll_config.read_panel(addr + (uint)(page * PAGE_LEN), PAGE_LEN);
				if (data == null)
				{
					text.Append("No response from the panel.");
					break;
				}
				for (int i = 0; i < PAGE_LEN; i += 16)
				{
					text.Append((page * PAGE_LEN + i).ToString("X3") + "  " + BitConverter.ToString(data, i, 16).Replace('-', ' ') + "\r\n");
				}
			}
			this.txtData.Text = text.ToString();
			Cursor.Current = Cursors.Default;
		}

		private void btnClose_Click(object sender, EventArgs e)
		{
			base.Close();
		}
	}
}
