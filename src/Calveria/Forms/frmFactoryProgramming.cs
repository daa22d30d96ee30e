namespace Calveria
{
	using System;
	using System.Windows.Forms;

	/// <summary>
	/// Factory set-up of the next unit: network path, serial number, configuration template and
	/// firmware. Look Up finds the serial's newest order and its template; OK keeps the choice for
	/// File Transfer and saves it in the application settings.
	/// </summary>
	public class frmFactoryProgramming : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.TextBox txtPath;
		private System.Windows.Forms.TextBox txtSerial;
		private System.Windows.Forms.TextBox txtConfig;
		private System.Windows.Forms.TextBox txtFirmware;
		private System.Windows.Forms.Button btnBrowsePath;
		private System.Windows.Forms.Button btnBrowseConfig;
		private System.Windows.Forms.Button btnLookUp;
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.Button btnCancel;

		public frmFactoryProgramming()
		{
			InitializeComponent();
			this.Icon = clsGlobal.main_form.Icon;
			txtPath.Text = clsGlobal.CommandLine.Path;
			txtSerial.Text = clsGlobal.CommandLine.SerialNumber;
			txtConfig.Text = clsGlobal.CommandLine.ConfigName;
			txtFirmware.Text = clsGlobal.CommandLine.FirmwareName;
		}

		private void btnLookUp_Click(object sender, System.EventArgs e)
		{
			clsGlobal.CommandLine.Path = txtPath.Text.Trim();
			clsGlobal.CommandLine.SerialNumber = txtSerial.Text.Trim();
			clsGlobal.CommandLine.SearchSerial();
			txtPath.Text = clsGlobal.CommandLine.Path;
			txtConfig.Text = clsGlobal.CommandLine.ConfigName;
			txtFirmware.Text = clsGlobal.CommandLine.FirmwareName;
			if (txtConfig.Text.Length == 0)
				MessageBox.Show("No order or template found for serial number " + txtSerial.Text + ".", "Look Up", MessageBoxButtons.OK, MessageBoxIcon.Warning);
		}

		private void btnBrowsePath_Click(object sender, System.EventArgs e)
		{
			FolderBrowserDialog dlg = new FolderBrowserDialog();
			dlg.SelectedPath = txtPath.Text;
			if (dlg.ShowDialog(this) == DialogResult.OK)
				txtPath.Text = dlg.SelectedPath;
		}

		private void btnBrowseConfig_Click(object sender, System.EventArgs e)
		{
			OpenFileDialog dlg = new OpenFileDialog();
			dlg.Filter = "XML File(*.xml) | *.xml";
			dlg.InitialDirectory = System.IO.Path.Combine(txtPath.Text, "template");
			if (dlg.ShowDialog(this) == DialogResult.OK)
				txtConfig.Text = System.IO.Path.GetFileName(dlg.FileName);
		}

		private void btnOK_Click(object sender, System.EventArgs e)
		{
			clsGlobal.CommandLine.Path = txtPath.Text.Trim();
			clsGlobal.CommandLine.SerialNumber = txtSerial.Text.Trim();
			clsGlobal.CommandLine.ConfigName = txtConfig.Text.Trim();
			clsGlobal.CommandLine.FirmwareName = txtFirmware.Text.Trim();
			clsAppSettings.Path = clsGlobal.CommandLine.Path;
			clsAppSettings.Serial_Number = clsGlobal.CommandLine.SerialNumber;
			clsAppSettings.Config_Name = clsGlobal.CommandLine.ConfigName;
			DialogResult = DialogResult.OK;
		}

		private void InitializeComponent()
		{
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.label4 = new System.Windows.Forms.Label();
			this.txtPath = new System.Windows.Forms.TextBox();
			this.txtSerial = new System.Windows.Forms.TextBox();
			this.txtConfig = new System.Windows.Forms.TextBox();
			this.txtFirmware = new System.Windows.Forms.TextBox();
			this.btnBrowsePath = new System.Windows.Forms.Button();
			this.btnBrowseConfig = new System.Windows.Forms.Button();
			this.btnLookUp = new System.Windows.Forms.Button();
			this.btnOK = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(12, 16);
			this.label1.Size = new System.Drawing.Size(100, 20);
			this.label1.Text = "Path:";
			// 
			// txtPath
			// 
			this.txtPath.Location = new System.Drawing.Point(116, 14);
			this.txtPath.Name = "txtPath";
			this.txtPath.Size = new System.Drawing.Size(280, 20);
			// 
			// btnBrowsePath
			// 
			this.btnBrowsePath.Location = new System.Drawing.Point(404, 12);
			this.btnBrowsePath.Name = "btnBrowsePath";
			this.btnBrowsePath.Size = new System.Drawing.Size(75, 23);
			this.btnBrowsePath.Text = "Browse...";
			this.btnBrowsePath.Click += new System.EventHandler(this.btnBrowsePath_Click);
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(12, 46);
			this.label2.Size = new System.Drawing.Size(100, 20);
			this.label2.Text = "Serial Number:";
			// 
			// txtSerial
			// 
			this.txtSerial.Location = new System.Drawing.Point(116, 44);
			this.txtSerial.Name = "txtSerial";
			this.txtSerial.Size = new System.Drawing.Size(280, 20);
			// 
			// btnLookUp
			// 
			this.btnLookUp.Location = new System.Drawing.Point(404, 42);
			this.btnLookUp.Name = "btnLookUp";
			this.btnLookUp.Size = new System.Drawing.Size(75, 23);
			this.btnLookUp.Text = "Look Up";
			this.btnLookUp.Click += new System.EventHandler(this.btnLookUp_Click);
			// 
			// label3
			// 
			this.label3.Location = new System.Drawing.Point(12, 76);
			this.label3.Size = new System.Drawing.Size(100, 20);
			this.label3.Text = "Configuration:";
			// 
			// txtConfig
			// 
			this.txtConfig.Location = new System.Drawing.Point(116, 74);
			this.txtConfig.Name = "txtConfig";
			this.txtConfig.Size = new System.Drawing.Size(280, 20);
			// 
			// btnBrowseConfig
			// 
			this.btnBrowseConfig.Location = new System.Drawing.Point(404, 72);
			this.btnBrowseConfig.Name = "btnBrowseConfig";
			this.btnBrowseConfig.Size = new System.Drawing.Size(75, 23);
			this.btnBrowseConfig.Text = "Browse...";
			this.btnBrowseConfig.Click += new System.EventHandler(this.btnBrowseConfig_Click);
			// 
			// label4
			// 
			this.label4.Location = new System.Drawing.Point(12, 106);
			this.label4.Size = new System.Drawing.Size(100, 20);
			this.label4.Text = "Firmware:";
			// 
			// txtFirmware
			// 
			this.txtFirmware.Location = new System.Drawing.Point(116, 104);
			this.txtFirmware.Name = "txtFirmware";
			this.txtFirmware.Size = new System.Drawing.Size(280, 20);
			// 
			// btnOK
			// 
			this.btnOK.Location = new System.Drawing.Point(323, 140);
			this.btnOK.Name = "btnOK";
			this.btnOK.Size = new System.Drawing.Size(75, 23);
			this.btnOK.Text = "OK";
			this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
			// 
			// btnCancel
			// 
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(404, 140);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(75, 23);
			this.btnCancel.Text = "Cancel";
			// 
			// frmFactoryProgramming
			// 
			this.AcceptButton = this.btnOK;
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(492, 176);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.txtPath);
			this.Controls.Add(this.btnBrowsePath);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.txtSerial);
			this.Controls.Add(this.btnLookUp);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.txtConfig);
			this.Controls.Add(this.btnBrowseConfig);
			this.Controls.Add(this.label4);
			this.Controls.Add(this.txtFirmware);
			this.Controls.Add(this.btnOK);
			this.Controls.Add(this.btnCancel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "frmFactoryProgramming";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Factory Programming";
			this.ResumeLayout(false);
		}
	}
}
