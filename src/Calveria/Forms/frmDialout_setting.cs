namespace Calveria
{
	using System;
	using System.Windows.Forms;

	/// <summary>
	/// Tools > Dial out phone numbers: the ten numbers the panel's modem dials, read and written through clsDialoutRW.
	/// </summary>
	public class frmDialout_setting : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label[] lab_no;
		private System.Windows.Forms.TextBox[] txt_no;
		private System.Windows.Forms.Button btnApply;
		private System.Windows.Forms.Button btnPrint;
		private System.Windows.Forms.Button btnHelp;
		private System.Windows.Forms.Button btnClose;
		private System.Windows.Forms.ProgressBar progressBar1;
		private System.Windows.Forms.HelpProvider helpProvider1;
		private clsDialoutRW dialout_RW;

		public frmDialout_setting()
		{
			InitializeComponent();
			this.Icon = clsGlobal.main_form.Icon;
			helpProvider1.HelpNamespace = clsGlobal.AppexePath + "help/Dialout.html";
		}

		private void InitializeComponent()
		{
			int count = clsGlobal.dialout_number.Length;
			this.helpProvider1 = new System.Windows.Forms.HelpProvider();
			this.btnApply = new System.Windows.Forms.Button();
			this.btnPrint = new System.Windows.Forms.Button();
			this.btnHelp = new System.Windows.Forms.Button();
			this.btnClose = new System.Windows.Forms.Button();
			this.progressBar1 = new System.Windows.Forms.ProgressBar();
			this.lab_no = new System.Windows.Forms.Label[count];
			this.txt_no = new System.Windows.Forms.TextBox[count];
			this.SuspendLayout();
			for (int i = 0; i < count; i++)
			{
				this.lab_no[i] = new System.Windows.Forms.Label();
				this.lab_no[i].Location = new System.Drawing.Point(16, 20 + i * 28);
				this.lab_no[i].Size = new System.Drawing.Size(72, 20);
				this.lab_no[i].Text = "Number " + (i + 1).ToString();
				this.txt_no[i] = new System.Windows.Forms.TextBox();
				this.txt_no[i].Location = new System.Drawing.Point(96, 16 + i * 28);
				this.txt_no[i].MaxLength = (int)clsGlobal.vtag("Modem_Dial_Numbers_size");
				this.txt_no[i].Name = "txt_no" + (i + 1).ToString();
				this.txt_no[i].Size = new System.Drawing.Size(224, 20);
				this.Controls.Add(this.lab_no[i]);
				this.Controls.Add(this.txt_no[i]);
			}
			// 
			// progressBar1
			// 
			this.progressBar1.Location = new System.Drawing.Point(16, 20 + count * 28);
			this.progressBar1.Name = "progressBar1";
			this.progressBar1.Size = new System.Drawing.Size(304, 12);
			// 
			// btnApply
			// 
			this.btnApply.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold);
			this.btnApply.Location = new System.Drawing.Point(8, 40 + count * 28);
			this.btnApply.Name = "btnApply";
			this.btnApply.Size = new System.Drawing.Size(72, 32);
			this.btnApply.Text = "&Apply";
			this.btnApply.Click += new System.EventHandler(this.btnApply_Click);
			// 
			// btnPrint
			// 
			this.btnPrint.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold);
			this.btnPrint.Location = new System.Drawing.Point(88, 40 + count * 28);
			this.btnPrint.Name = "btnPrint";
			this.btnPrint.Size = new System.Drawing.Size(72, 32);
			this.btnPrint.Text = "&Print";
			this.btnPrint.Click += new System.EventHandler(this.btnPrint_Click);
			// 
			// btnHelp
			// 
			this.btnHelp.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold);
			this.btnHelp.Location = new System.Drawing.Point(168, 40 + count * 28);
			this.btnHelp.Name = "btnHelp";
			this.btnHelp.Size = new System.Drawing.Size(72, 32);
			this.btnHelp.Text = "&Help";
			this.btnHelp.Click += new System.EventHandler(this.btnHelp_Click);
			// 
			// btnClose
			// 
			this.btnClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnClose.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold);
			this.btnClose.Location = new System.Drawing.Point(248, 40 + count * 28);
			this.btnClose.Name = "btnClose";
			this.btnClose.Size = new System.Drawing.Size(72, 32);
			this.btnClose.Text = "&Close";
			// 
			// frmDialout_setting
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.btnClose;
			this.ClientSize = new System.Drawing.Size(336, 84 + count * 28);
			this.Controls.Add(this.progressBar1);
			this.Controls.Add(this.btnApply);
			this.Controls.Add(this.btnPrint);
			this.Controls.Add(this.btnHelp);
			this.Controls.Add(this.btnClose);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.Name = "frmDialout_setting";
			this.helpProvider1.SetShowHelp(this, true);
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Dial out phone numbers";
			this.Load += new System.EventHandler(this.frmDialout_setting_Load);
			this.ResumeLayout(false);
		}

		private void frmDialout_setting_Load(object sender, System.EventArgs e)
		{
			for (int i = 0; i < clsGlobal.dialout_number.Length; i++)
			{
				if (clsGlobal.dialout_number[i] == null)
					clsGlobal.dialout_number[i] = "";
			}
			if (clsGlobal._connect > 0)
			{
				btnApply.Enabled = false;
				dialout_RW = new clsDialoutRW(new clsDialoutRW.Read_one(on_one), new clsDialoutRW.Read_All(on_read_all),
					new clsDialoutRW.Write_one(on_one), new clsDialoutRW.Write_All(on_write_all));
				dialout_RW.Start_read();
			}
			else
			{
				btnApply.Enabled = (MainForm._set_offline > 0);
				update_display();
			}
		}

		private void update_display()
		{
			for (int i = 0; i < txt_no.Length; i++)
				txt_no[i].Text = clsGlobal.dialout_number[i];
			progressBar1.Value = 0;
		}

		private void update_ram()
		{
			for (int i = 0; i < txt_no.Length; i++)
				clsGlobal.dialout_number[i] = txt_no[i].Text.Trim();
		}

		private void on_one()
		{
			if (progressBar1.Value < 80)
				progressBar1.Value += 20;
		}

		private void on_read_all()
		{
			update_display();
			btnApply.Enabled = true;
			clsGlobal.setting_status = 3;
		}

		private void on_write_all()
		{
			update_ram();	// clsDialoutRW parses the write echo into the RAM copy; keep what was written
			progressBar1.Value = 0;
			clsGlobal.Tools.setting_timer(0);
			clsGlobal.setting_status = 3;
			btnApply.Enabled = true;
		}

		private void btnApply_Click(object sender, System.EventArgs e)
		{
			update_ram();
			if (clsGlobal._connect > 0)
			{
				btnApply.Enabled = false;
				clsGlobal.setting_status = 1;
				dialout_RW.Start_write();
			}
			else
			{
				frmFileTransfer fileTransfer_form = new frmFileTransfer();
				fileTransfer_form.save_part_file(clsGlobal.offline_file_serial_no, clsGlobal.offline_file_description, frmFileTransfer.save_part_file_id.dialout_number);
				fileTransfer_form.Dispose();
			}
		}

		private void btnPrint_Click(object sender, System.EventArgs e)
		{
			frmReports ReportForm = new frmReports();
			ReportForm.ReportSectionFlags.Dialout = true;
			ReportForm.generate_report();
			ReportForm.Print_Report();
			ReportForm.Dispose();
		}

		private void btnHelp_Click(object sender, System.EventArgs e)
		{
			Help.ShowHelp(this, helpProvider1.HelpNamespace);
		}
	}
}
