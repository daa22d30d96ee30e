namespace Calveria
{
	using System;
	using System.Threading;
	using System.Windows.Forms;

	/// <summary>
	/// Lists the active alarm texts of the panel's alarm page (the caller has asked the panel to page them).
	/// </summary>
	public class frmActiveAlarm : System.Windows.Forms.Form
	{
		private clsModbus comm;
		private short _sub_slave;
		private System.Windows.Forms.ListBox lstAlarm;
		private System.Windows.Forms.Button btnClose;

		public frmActiveAlarm(byte master_slave, short sub_slave, clsModbus comm)
		{
			InitializeComponent();
			this.Icon = clsGlobal.main_form.Icon;
			this.comm = comm;
			_sub_slave = sub_slave;
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.lstAlarm = new System.Windows.Forms.ListBox();
			this.btnClose = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// lstAlarm
			// 
			this.lstAlarm.Location = new System.Drawing.Point(12, 12);
			this.lstAlarm.Name = "lstAlarm";
			this.lstAlarm.Size = new System.Drawing.Size(456, 160);
			// 
			// btnClose
			// 
			this.btnClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnClose.Location = new System.Drawing.Point(388, 184);
			this.btnClose.Name = "btnClose";
			this.btnClose.Size = new System.Drawing.Size(80, 24);
			this.btnClose.Text = "&Close";
			// 
			// frmActiveAlarm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.btnClose;
			this.ClientSize = new System.Drawing.Size(480, 220);
			this.Controls.Add(this.lstAlarm);
			this.Controls.Add(this.btnClose);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "frmActiveAlarm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Active Alarms";
			this.Load += new System.EventHandler(this.frmActiveAlarm_Load);
			this.ResumeLayout(false);
		}
		#endregion

		private void frmActiveAlarm_Load(object sender, System.EventArgs e)
		{
			//one 64-byte text line per alarm at _Page_Alarms_start, _Page_Alarms_skip apart
			for (uint i = 0; i < clsGlobal.vtag("_Page_Alarms_count"); i++)
			{
				uint addr = (uint)(_sub_slave << 28 & 0xF0000000) | (clsGlobal.vtag("_Page_Alarms_start") + i * clsGlobal.vtag("_Page_Alarms_skip"));
				comm.verReadWrite(clsGlobal.curSID, addr, (int)clsGlobal.vtag("_Page_Alarms_size"), 1);
				Thread.Sleep(300);
				byte[] recv_mb = (byte[])comm.clsComm.Input;
				if (comm.IsValidResp(recv_mb, clsGlobal.curSID) == 0)
				{
					string text = clsGlobal.Tools.GetString(recv_mb, (byte)clsGlobal.vtag("_Page_Alarms_size"), 3).Trim();
					if (text != "")
						lstAlarm.Items.Add(text);
				}
			}
			if (lstAlarm.Items.Count == 0)
				lstAlarm.Items.Add("No active alarms");
		}
	}
}
