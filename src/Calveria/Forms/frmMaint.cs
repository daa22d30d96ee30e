namespace Calveria
{
	using System;
	using System.Windows.Forms;

	/// <summary>
	/// Maintenance: for each item two criteria (type, installed at, end of life), read and written through clsMaintRW.
	/// Criterion j = item * 2 and j + 1, as frmFileTransfer stores them. Date criteria hold panel time_t values.
	/// </summary>
	public class frmMaint : System.Windows.Forms.Form
	{
		private static string[] maint_type_str = { "Not used", "Run hours", "Date", "Starts" };
		private const byte DATE_TYPE = 2;
		private System.Windows.Forms.Label[] lab_item;
		private System.Windows.Forms.ComboBox[] comb_type;
		private System.Windows.Forms.TextBox[] txt_init;
		private System.Windows.Forms.TextBox[] txt_life;
		private System.Windows.Forms.Label[] lab_head;
		private System.Windows.Forms.Button btnApply;
		private System.Windows.Forms.Button btnRefresh;
		private System.Windows.Forms.Button btnHelp;
		private System.Windows.Forms.Button btnClose;
		private System.Windows.Forms.HelpProvider helpProvider1;

		public frmMaint()
		{
			InitializeComponent();
			this.Icon = clsGlobal.main_form.Icon;
			helpProvider1.HelpNamespace = clsGlobal.AppexePath + "help/Maintenance.html";
		}

		private void InitializeComponent()
		{
			int items = clsGlobal.maint_name.Length;
			this.helpProvider1 = new System.Windows.Forms.HelpProvider();
			this.lab_head = new System.Windows.Forms.Label[3];
			this.btnApply = new System.Windows.Forms.Button();
			this.btnRefresh = new System.Windows.Forms.Button();
			this.btnHelp = new System.Windows.Forms.Button();
			this.btnClose = new System.Windows.Forms.Button();
			this.lab_item = new System.Windows.Forms.Label[items];
			this.comb_type = new System.Windows.Forms.ComboBox[items * 2];
			this.txt_init = new System.Windows.Forms.TextBox[items * 2];
			this.txt_life = new System.Windows.Forms.TextBox[items * 2];
			this.SuspendLayout();
			for (int i = 0; i < items; i++)
			{
				this.lab_item[i] = new System.Windows.Forms.Label();
				this.lab_item[i].Location = new System.Drawing.Point(8, 36 + i * 52);
				this.lab_item[i].Size = new System.Drawing.Size(160, 40);
				this.lab_item[i].Text = clsGlobal.maint_name[i];
				this.Controls.Add(this.lab_item[i]);
			}
			for (int j = 0; j < items * 2; j++)
			{
				int y = 32 + (j / 2) * 52 + (j % 2) * 24;
				this.comb_type[j] = new System.Windows.Forms.ComboBox();
				this.comb_type[j].DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
				this.comb_type[j].Items.AddRange(maint_type_str);
				this.comb_type[j].Location = new System.Drawing.Point(176, y);
				this.comb_type[j].Size = new System.Drawing.Size(96, 21);
				this.txt_init[j] = new System.Windows.Forms.TextBox();
				this.txt_init[j].Location = new System.Drawing.Point(280, y);
				this.txt_init[j].Size = new System.Drawing.Size(96, 20);
				this.txt_life[j] = new System.Windows.Forms.TextBox();
				this.txt_life[j].Location = new System.Drawing.Point(384, y);
				this.txt_life[j].Size = new System.Drawing.Size(96, 20);
				this.Controls.Add(this.comb_type[j]);
				this.Controls.Add(this.txt_init[j]);
				this.Controls.Add(this.txt_life[j]);
			}
			string[] head = { "Type", "Install at", "End of life" };
			for (int k = 0; k < head.Length; k++)
			{
				this.lab_head[k] = new System.Windows.Forms.Label();
				this.lab_head[k].Location = new System.Drawing.Point(176 + k * 104, 8);
				this.lab_head[k].Size = new System.Drawing.Size(96, 16);
				this.lab_head[k].Text = head[k];
				this.Controls.Add(this.lab_head[k]);
			}
			// 
			// btnApply
			// 
			this.btnApply.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold);
			this.btnApply.Location = new System.Drawing.Point(152, 40 + items * 52);
			this.btnApply.Name = "btnApply";
			this.btnApply.Size = new System.Drawing.Size(72, 32);
			this.btnApply.Text = "&Apply";
			this.btnApply.Click += new System.EventHandler(this.btnApply_Click);
			// 
			// btnRefresh
			// 
			this.btnRefresh.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold);
			this.btnRefresh.Location = new System.Drawing.Point(232, 40 + items * 52);
			this.btnRefresh.Name = "btnRefresh";
			this.btnRefresh.Size = new System.Drawing.Size(72, 32);
			this.btnRefresh.Text = "&Refresh";
			this.btnRefresh.Click += new System.EventHandler(this.btnRefresh_Click);
			// 
			// btnHelp
			// 
			this.btnHelp.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold);
			this.btnHelp.Location = new System.Drawing.Point(312, 40 + items * 52);
			this.btnHelp.Name = "btnHelp";
			this.btnHelp.Size = new System.Drawing.Size(72, 32);
			this.btnHelp.Text = "&Help";
			this.btnHelp.Click += new System.EventHandler(this.btnHelp_Click);
			// 
			// btnClose
			// 
			this.btnClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnClose.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold);
			this.btnClose.Location = new System.Drawing.Point(392, 40 + items * 52);
			this.btnClose.Name = "btnClose";
			this.btnClose.Size = new System.Drawing.Size(72, 32);
			this.btnClose.Text = "&Close";
			// 
			// frmMaint
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.btnClose;
			this.ClientSize = new System.Drawing.Size(488, 84 + items * 52);
			this.Controls.Add(this.btnApply);
			this.Controls.Add(this.btnRefresh);
			this.Controls.Add(this.btnHelp);
			this.Controls.Add(this.btnClose);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.Name = "frmMaint";
			this.helpProvider1.SetShowHelp(this, true);
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Maintenance";
			this.Load += new System.EventHandler(this.frmMaint_Load);
			this.ResumeLayout(false);
		}

		private void frmMaint_Load(object sender, System.EventArgs e)
		{
			if (clsGlobal._connect > 0)
				read_panel();
			else
				update_display();
		}

		private void read_panel()
		{
			btnApply.Enabled = btnRefresh.Enabled = false;
			clsMaintRW maint = new clsMaintRW(new clsMaintRW.read_one(on_one), new clsMaintRW.read_all(on_read_all));
			maint.read_MaintType();
		}

		private void on_one()
		{
		}

		private void on_read_all()
		{
			update_display();
			btnApply.Enabled = btnRefresh.Enabled = true;
			clsGlobal.setting_status = 3;
		}

		private void on_write_all()
		{
			clsGlobal.Tools.setting_timer(0);
			clsGlobal.setting_status = 3;
			btnApply.Enabled = btnRefresh.Enabled = true;
		}

		/// <summary>
		/// Panel time_t (seconds since 1970-01-01) to DateTime.
		/// </summary>
		public static DateTime Time_T2DateTime(uint t)
		{
			return new DateTime(1970, 1, 1).AddSeconds(t);
		}

		private static string value_text(byte type, uint v)
		{
			return (type == DATE_TYPE) ? Time_T2DateTime(v).ToShortDateString() : v.ToString();
		}

		private static uint text_value(byte type, string s)
		{
			return (type == DATE_TYPE) ? (uint)(DateTime.Parse(s) - new DateTime(1970, 1, 1)).TotalSeconds : uint.Parse(s);
		}

		private void update_display()
		{
			for (int j = 0; j < comb_type.Length; j++)
			{
				comb_type[j].SelectedIndex = (clsGlobal.m_type[j] < maint_type_str.Length) ? clsGlobal.m_type[j] : 0;
				txt_init[j].Text = value_text(clsGlobal.m_type[j], clsGlobal.m_init[j]);
				txt_life[j].Text = value_text(clsGlobal.m_type[j], clsGlobal.m_life[j]);
			}
		}

		private bool update_ram()
		{
			byte[] type = new byte[comb_type.Length];
			uint[] init = new uint[comb_type.Length];
			uint[] life = new uint[comb_type.Length];
			for (int j = 0; j < comb_type.Length; j++)
			{
				type[j] = (byte)comb_type[j].SelectedIndex;
				try
				{
					init[j] = text_value(type[j], txt_init[j].Text);
					life[j] = text_value(type[j], txt_life[j].Text);
				}
				catch (Exception)
				{
					MessageBox.Show("'" + clsGlobal.maint_name[j / 2] + "' Out of range", "Out of range", MessageBoxButtons.OK, MessageBoxIcon.Warning);
					return false;
				}
			}
			type.CopyTo(clsGlobal.m_type, 0);
			init.CopyTo(clsGlobal.m_init, 0);
			life.CopyTo(clsGlobal.m_life, 0);
			return true;
		}

		private void btnApply_Click(object sender, System.EventArgs e)
		{
			if (!update_ram())
				return;
			if (clsGlobal._connect > 0)
			{
				btnApply.Enabled = btnRefresh.Enabled = false;
				clsGlobal.setting_status = 1;
				clsMaintRW maint = new clsMaintRW(new clsMaintRW.write_one(on_one), new clsMaintRW.write_all(on_write_all));
				maint.write_Maint_Type();
			}
			else
			{
				frmFileTransfer fileTransfer_form = new frmFileTransfer();
				fileTransfer_form.save_part_file(clsGlobal.offline_file_serial_no, clsGlobal.offline_file_description, frmFileTransfer.save_part_file_id.Maintenance);
				fileTransfer_form.Dispose();
			}
		}

		private void btnRefresh_Click(object sender, System.EventArgs e)
		{
			if (clsGlobal._connect > 0)
				read_panel();
		}

		private void btnHelp_Click(object sender, System.EventArgs e)
		{
			Help.ShowHelp(this, helpProvider1.HelpNamespace);
		}
	}
}
