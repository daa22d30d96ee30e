namespace Calveria
{
	using System;
	using System.Windows.Forms;

	/// <summary>
	/// Asks before a configuration file made for another panel type is downloaded into the panel.
	/// </summary>
	public class frmDownloadConfirm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label lblWarning;
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.Button btnCancel;

		public frmDownloadConfirm(ushort filePanelType)
		{
			InitializeComponent();
			this.Icon = clsGlobal.main_form.Icon;
			lblWarning.Text = "The configuration file is for a "
				+ clsGlobal.SafeStringLookup(filePanelType, clsGlobal.PANELTYPE_str, "type " + filePanelType.ToString())
				+ " panel, but the connected panel is a "
				+ clsGlobal.SafeStringLookup(clsGlobal.panelType, clsGlobal.PANELTYPE_str, "type " + clsGlobal.panelType.ToString())
				+ ".\r\n\r\nDownloading writes the file's panel type into the controller and so changes its type.";
		}

		private void InitializeComponent()
		{
			this.lblWarning = new System.Windows.Forms.Label();
			this.btnOK = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// lblWarning
			// 
			this.lblWarning.Location = new System.Drawing.Point(12, 12);
			this.lblWarning.Name = "lblWarning";
			this.lblWarning.Size = new System.Drawing.Size(336, 80);
			// 
			// btnOK
			// 
			this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnOK.Location = new System.Drawing.Point(132, 100);
			this.btnOK.Name = "btnOK";
			this.btnOK.Size = new System.Drawing.Size(130, 23);
			this.btnOK.Text = "Download anyway";
			// 
			// btnCancel
			// 
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(273, 100);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(75, 23);
			this.btnCancel.Text = "Cancel";
			// 
			// frmDownloadConfirm
			// 
			this.AcceptButton = this.btnCancel;
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(360, 136);
			this.Controls.Add(this.lblWarning);
			this.Controls.Add(this.btnOK);
			this.Controls.Add(this.btnCancel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "frmDownloadConfirm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Panel type differs";
			this.ResumeLayout(false);
		}
	}
}
