namespace Calveria
{
	using System;
	using System.IO;
	using System.Windows.Forms;

	/// <summary>
	/// Offline (Demo) work: the panel type and the configuration file that the settings forms edit.
	/// A file that does not exist yet starts as a copy of the default configuration.
	/// </summary>
	public class frmoffline_get_type : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.ComboBox combPanelType;
		private System.Windows.Forms.TextBox txtFile;
		private System.Windows.Forms.Button btnBrowse;
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.Button btnCancel;

		public frmoffline_get_type()
		{
			InitializeComponent();
			this.Icon = clsGlobal.main_form.Icon;
			combPanelType.Items.AddRange(clsGlobal.PANELTYPE_str);
			combPanelType.SelectedIndex = 0;
		}

		private string Default_file()
		{
			return clsGlobal.AppexePath + ((combPanelType.SelectedIndex == (int)clsGlobal.panelTypeEnum.H_100)
				? clsGlobal.H_DEFALT_FILE_NAME : clsGlobal.DEFALT_FILE_NAME);
		}

		private void btnBrowse_Click(object sender, System.EventArgs e)
		{
			OpenFileDialog dlg = new OpenFileDialog();
			dlg.Filter = "XML File(*.xml) | *.xml";
			dlg.CheckFileExists = false;
			if (dlg.ShowDialog(this) == DialogResult.OK)
				txtFile.Text = dlg.FileName;
		}

		private void btnOK_Click(object sender, System.EventArgs e)
		{
			string file = txtFile.Text.Trim();
			if (file.Length == 0)
			{
				MessageBox.Show("Please name the configuration file to work on.", "Offline", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return;
			}
			if (!File.Exists(file))
			{
				try
				{
					File.Copy(Default_file(), file);
				}
				catch (Exception ex)
				{
					MessageBox.Show("Cannot create the configuration file:\n" + ex.Message, "Offline", MessageBoxButtons.OK, MessageBoxIcon.Warning);
					return;
				}
			}
			clsGlobal.panelType = (short)combPanelType.SelectedIndex;
			clsGlobal.init_channel_number();
			frmFileTransfer transfer = new frmFileTransfer();
			transfer.get_file_cfg(file);
			transfer.Dispose();
			clsGlobal.offline_file_name = file;
			DialogResult = DialogResult.OK;
		}

		private void frmoffline_get_type_Closed(object sender, System.EventArgs e)
		{
			if (DialogResult != DialogResult.OK)
				MainForm._set_offline = 0;
		}

		private void InitializeComponent()
		{
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.combPanelType = new System.Windows.Forms.ComboBox();
			this.txtFile = new System.Windows.Forms.TextBox();
			this.btnBrowse = new System.Windows.Forms.Button();
			this.btnOK = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(12, 16);
			this.label1.Size = new System.Drawing.Size(110, 20);
			this.label1.Text = "Panel type:";
			// 
			// combPanelType
			// 
			this.combPanelType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.combPanelType.Location = new System.Drawing.Point(126, 14);
			this.combPanelType.Name = "combPanelType";
			this.combPanelType.Size = new System.Drawing.Size(180, 21);
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(12, 48);
			this.label2.Size = new System.Drawing.Size(110, 20);
			this.label2.Text = "Configuration file:";
			// 
			// txtFile
			// 
			this.txtFile.Location = new System.Drawing.Point(126, 46);
			this.txtFile.Name = "txtFile";
			this.txtFile.Size = new System.Drawing.Size(260, 20);
			// 
			// btnBrowse
			// 
			this.btnBrowse.Location = new System.Drawing.Point(392, 44);
			this.btnBrowse.Name = "btnBrowse";
			this.btnBrowse.Size = new System.Drawing.Size(75, 23);
			this.btnBrowse.Text = "Browse...";
			this.btnBrowse.Click += new System.EventHandler(this.btnBrowse_Click);
			// 
			// btnOK
			// 
			this.btnOK.Location = new System.Drawing.Point(311, 84);
			this.btnOK.Name = "btnOK";
			this.btnOK.Size = new System.Drawing.Size(75, 23);
			this.btnOK.Text = "OK";
			this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
			// 
			// btnCancel
			// 
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(392, 84);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(75, 23);
			this.btnCancel.Text = "Cancel";
			// 
			// frmoffline_get_type
			// 
			this.AcceptButton = this.btnOK;
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(480, 120);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.combPanelType);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.txtFile);
			this.Controls.Add(this.btnBrowse);
			this.Controls.Add(this.btnOK);
			this.Controls.Add(this.btnCancel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "frmoffline_get_type";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Work offline";
			this.Closed += new System.EventHandler(this.frmoffline_get_type_Closed);
			this.ResumeLayout(false);
		}
	}
}
