namespace Calveria
{
	using System;
	using System.Windows.Forms;

	/// <summary>
	/// Probes slave IDs 1-247 on the open port by reading Reg_Panel_Type from each, and shows the
	/// slave ID on which the panel answers.
	/// </summary>
	public class frmTestSlaveAddr : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label labStatus;
		private System.Windows.Forms.Label labResult;
		private System.Windows.Forms.Button btnStart;
		private System.Windows.Forms.Button btnClose;
		private System.Windows.Forms.Timer timer1;
		private byte probe_sid;

		public frmTestSlaveAddr()
		{
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			this.labStatus = new System.Windows.Forms.Label();
			this.labResult = new System.Windows.Forms.Label();
			this.btnStart = new System.Windows.Forms.Button();
			this.btnClose = new System.Windows.Forms.Button();
			this.timer1 = new System.Windows.Forms.Timer();
			this.SuspendLayout();
			this.labStatus.Location = new System.Drawing.Point(16, 16);
			this.labStatus.Name = "labStatus";
			this.labStatus.Size = new System.Drawing.Size(320, 20);
			this.labStatus.Text = "Press Start to probe slave IDs 1-247.";
			this.labResult.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold);
			this.labResult.Location = new System.Drawing.Point(16, 44);
			this.labResult.Name = "labResult";
			this.labResult.Size = new System.Drawing.Size(320, 40);
			this.btnStart.Location = new System.Drawing.Point(160, 96);
			this.btnStart.Name = "btnStart";
			this.btnStart.Size = new System.Drawing.Size(80, 28);
			this.btnStart.Text = "&Start";
			this.btnStart.Click += new System.EventHandler(this.btnStart_Click);
			this.btnClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnClose.Location = new System.Drawing.Point(256, 96);
			this.btnClose.Name = "btnClose";
			this.btnClose.Size = new System.Drawing.Size(80, 28);
			this.btnClose.Text = "&Close";
			this.timer1.Interval = 300;
			this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
			this.CancelButton = this.btnClose;
			this.ClientSize = new System.Drawing.Size(352, 140);
			this.Controls.AddRange(new System.Windows.Forms.Control[] { this.labStatus, this.labResult, this.btnStart, this.btnClose });
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.Name = "frmTestSlaveAddr";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Get Current Panel's Slave ID";
			this.Closed += new System.EventHandler(this.frmTestSlaveAddr_Closed);
			this.ResumeLayout(false);
		}

		private void btnStart_Click(object sender, System.EventArgs e)
		{
			if (timer1.Enabled)
			{
				stop_probe("Stopped at slave ID " + probe_sid + ".");
				return;
			}
			probe_sid = 0;
			labResult.Text = "";
			btnStart.Text = "&Stop";
			timer1.Start();
		}

		private void timer1_Tick(object sender, System.EventArgs e)
		{
			if (probe_sid > 0 && clsGlobal.Modbus_comm.IsValidResp((byte[])clsGlobal.Modbus_comm.clsComm.Input, probe_sid) == 0)
			{
				stop_probe("The panel answers on slave ID " + probe_sid + ".\r\nComm setting: " + clsGlobal.Modbus_comm.clsComm.Settings);
				return;
			}
			if (probe_sid == 247)
			{
				stop_probe("No panel answered on slave IDs 1-247.");
				return;
			}
			probe_sid++;
			labStatus.Text = "Probing slave ID " + probe_sid + " ...";
			clsGlobal.Modbus_comm.verReadWrite(probe_sid, clsGlobal.vtag("Reg_Panel_Type"), 2, 1, new byte[0]);
		}

		private void stop_probe(string result)
		{
			timer1.Stop();
			btnStart.Text = "&Start";
			labResult.Text = result;
		}

		private void frmTestSlaveAddr_Closed(object sender, System.EventArgs e)
		{
			timer1.Stop();
		}
	}
}
