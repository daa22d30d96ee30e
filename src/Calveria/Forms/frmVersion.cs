namespace Calveria
{
	using System;
	using System.Threading;
	using System.Windows.Forms;

	/// <summary>
	/// Tools > DCP Version: the connected panel's firmware identity text and its date.
	/// </summary>
	public class frmVersion : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.TextBox txtVersion;
		private System.Windows.Forms.TextBox txtDate;
		private System.Windows.Forms.Button btnClose;

		public frmVersion()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Reads the panel's version text synchronously; "" when the panel does not answer.
		/// </summary>
		public string GetVersionInfo()
		{
			return ReadText("Product_Version");
		}

		private string ReadText(string tag)
		{
			if (clsGlobal.Modbus_comm == null || !clsGlobal.Modbus_comm.clsComm.PortOpen)
				return "";
			uint addr = clsModbus.curraddr(tag);
			clsGlobal.Modbus_comm.verReadWrite(clsGlobal.curSID, addr, 64, clsGlobal.READ);
			int expected = clsGlobal.Modbus_comm.clsComm.RThreshold;
			for (int t = 0; t < 30 && clsGlobal.Modbus_comm.clsComm.InBufferCount < expected; t++)
				Thread.Sleep(10 * clsGlobal.delay_test);
			byte[] buff = clsGlobal.Modbus_comm.clsComm.Input;
			if (clsGlobal.Modbus_comm.IsValidResp(buff, clsGlobal.curSID) != 0)
				return "";
			return clsGlobal.Tools.GetString(buff, 64, (byte)(3 + clsGlobal.Modbus_comm.command.skip));
		}

		private void frmVersion_Load(object sender, System.EventArgs e)
		{
			if (clsGlobal._connect > 0)
			{
				string version = GetVersionInfo();
				if (version.Length == 0)
					version = GetVersionInfo();
				clsGlobal.DCPVersionInfo = version;
				txtVersion.Text = (version.Length > 0) ? version : "No response from panel";
				txtDate.Text = ReadText("Version_Date");
			}
			else
			{
				txtVersion.Text = (clsGlobal.DCPVersionInfo.Length > 0) ? clsGlobal.DCPVersionInfo : "Not connected";
			}
		}

		private void btnClose_Click(object sender, System.EventArgs e)
		{
			Close();
		}

		private void InitializeComponent()
		{
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.txtVersion = new System.Windows.Forms.TextBox();
			this.txtDate = new System.Windows.Forms.TextBox();
			this.btnClose = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(12, 16);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(60, 20);
			this.label1.Text = "Version:";
			// 
			// txtVersion
			// 
			this.txtVersion.Location = new System.Drawing.Point(76, 14);
			this.txtVersion.Name = "txtVersion";
			this.txtVersion.ReadOnly = true;
			this.txtVersion.Size = new System.Drawing.Size(340, 20);
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(12, 44);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(60, 20);
			this.label2.Text = "Date:";
			// 
			// txtDate
			// 
			this.txtDate.Location = new System.Drawing.Point(76, 42);
			this.txtDate.Name = "txtDate";
			this.txtDate.ReadOnly = true;
			this.txtDate.Size = new System.Drawing.Size(340, 20);
			// 
			// btnClose
			// 
			this.btnClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnClose.Location = new System.Drawing.Point(341, 76);
			this.btnClose.Name = "btnClose";
			this.btnClose.Size = new System.Drawing.Size(75, 23);
			this.btnClose.Text = "Close";
			this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
			// 
			// frmVersion
			// 
			this.CancelButton = this.btnClose;
			this.ClientSize = new System.Drawing.Size(432, 112);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.txtVersion);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.txtDate);
			this.Controls.Add(this.btnClose);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "frmVersion";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "DCP Version";
			this.Load += new System.EventHandler(this.frmVersion_Load);
			this.ResumeLayout(false);
		}
	}
}
