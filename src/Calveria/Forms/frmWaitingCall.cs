namespace Calveria
{
	using System;
	using System.Windows.Forms;

	/// <summary>
	/// Waits for a panel's call: opens the modem port, sends the init string (auto-answer) and
	/// shows the modem's replies until it rings (OK, port left open) or the user cancels (hang-up).
	/// </summary>
	public class frmWaitingCall : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label labStatus;
		private System.Windows.Forms.TextBox txtReply;
		private System.Windows.Forms.Button btnCancel;
		private System.Windows.Forms.Timer timer1;
		private string answer = "";
		private bool port_ready;

		public frmWaitingCall()
		{
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			this.labStatus = new System.Windows.Forms.Label();
			this.txtReply = new System.Windows.Forms.TextBox();
			this.btnCancel = new System.Windows.Forms.Button();
			this.timer1 = new System.Windows.Forms.Timer();
			this.SuspendLayout();
			this.labStatus.Location = new System.Drawing.Point(16, 12);
			this.labStatus.Name = "labStatus";
			this.labStatus.Size = new System.Drawing.Size(320, 20);
			this.labStatus.Text = "Waiting for call ...";
			this.txtReply.Location = new System.Drawing.Point(16, 36);
			this.txtReply.Multiline = true;
			this.txtReply.Name = "txtReply";
			this.txtReply.ReadOnly = true;
			this.txtReply.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.txtReply.Size = new System.Drawing.Size(320, 100);
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(256, 148);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(80, 28);
			this.btnCancel.Text = "&Cancel";
			this.timer1.Interval = 200;
			this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(352, 188);
			this.Controls.AddRange(new System.Windows.Forms.Control[] { this.labStatus, this.txtReply, this.btnCancel });
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.Name = "frmWaitingCall";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Waiting Call";
			this.Load += new System.EventHandler(this.frmWaitingCall_Load);
			this.Closed += new System.EventHandler(this.frmWaitingCall_Closed);
			this.ResumeLayout(false);
		}

		private void frmWaitingCall_Load(object sender, System.EventArgs e)
		{
			timer1.Start();
		}

		private void timer1_Tick(object sender, System.EventArgs e)
		{
			if (!port_ready)
			{
				if (clsGlobal.Modbus_comm.init_port(2) != 1)
				{
					timer1.Stop();
					MessageBox.Show("Open port error, check the port setting.\r\nCurrent selected modem port is: COM" + clsPort.current_modem_port, "ERROR", MessageBoxButtons.OK, MessageBoxIcon.Warning);
					this.DialogResult = DialogResult.Cancel;
					return;
				}
				frmModemconnecting.send(txtReply, clsGlobal.SET_STRING);
				port_ready = true;
				return;
			}
			answer += frmModemconnecting.read_reply(txtReply);
			frmModemconnecting.connected(answer);
			if (answer.IndexOf("RING") >= 0 || clsGlobal._connect > 0)
			{
				timer1.Stop();
				this.DialogResult = DialogResult.OK;
			}
		}

		private void frmWaitingCall_Closed(object sender, System.EventArgs e)
		{
			timer1.Stop();
			if (this.DialogResult != DialogResult.OK)
				frmModemconnecting.hang_up();
		}
	}
}
