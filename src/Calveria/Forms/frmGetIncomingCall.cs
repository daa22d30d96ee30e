namespace Calveria
{
	using System;
	using System.Windows.Forms;

	/// <summary>
	/// Takes a ringing call: the modem answers by itself when set to auto-answer, or on Answer (ATA).
	/// On CONNECT the modem connection stands (OK); Reject, NO CARRIER or a minute without CONNECT
	/// give Cancel with the port still open, for the caller to hang up.
	/// </summary>
	public class frmGetIncomingCall : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label labStatus;
		private System.Windows.Forms.TextBox txtReply;
		private System.Windows.Forms.Button btnAnswer;
		private System.Windows.Forms.Button btnCancel;
		private System.Windows.Forms.Timer timer1;
		private string answer = "";
		private int wait_count;

		public frmGetIncomingCall()
		{
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			this.labStatus = new System.Windows.Forms.Label();
			this.txtReply = new System.Windows.Forms.TextBox();
			this.btnAnswer = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.timer1 = new System.Windows.Forms.Timer();
			this.SuspendLayout();
			this.labStatus.Location = new System.Drawing.Point(16, 12);
			this.labStatus.Name = "labStatus";
			this.labStatus.Size = new System.Drawing.Size(320, 20);
			this.labStatus.Text = "Incoming call ...";
			this.txtReply.Location = new System.Drawing.Point(16, 36);
			this.txtReply.Multiline = true;
			this.txtReply.Name = "txtReply";
			this.txtReply.ReadOnly = true;
			this.txtReply.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.txtReply.Size = new System.Drawing.Size(320, 100);
			this.btnAnswer.Location = new System.Drawing.Point(160, 148);
			this.btnAnswer.Name = "btnAnswer";
			this.btnAnswer.Size = new System.Drawing.Size(80, 28);
			this.btnAnswer.Text = "&Answer";
			this.btnAnswer.Click += new System.EventHandler(this.btnAnswer_Click);
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(256, 148);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(80, 28);
			this.btnCancel.Text = "&Reject";
			this.timer1.Interval = 200;
			this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(352, 188);
			this.Controls.AddRange(new System.Windows.Forms.Control[] { this.labStatus, this.txtReply, this.btnAnswer, this.btnCancel });
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.Name = "frmGetIncomingCall";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Incoming Call";
			this.Load += new System.EventHandler(this.frmGetIncomingCall_Load);
			this.Closed += new System.EventHandler(this.frmGetIncomingCall_Closed);
			this.ResumeLayout(false);
		}

		private void frmGetIncomingCall_Load(object sender, System.EventArgs e)
		{
			timer1.Start();
		}

		private void btnAnswer_Click(object sender, System.EventArgs e)
		{
			frmModemconnecting.send(txtReply, "ATA");
		}

		private void timer1_Tick(object sender, System.EventArgs e)
		{
			if (clsGlobal._connect > 0 || frmModemconnecting.connected(answer += frmModemconnecting.read_reply(txtReply)))
			{
				timer1.Stop();
				this.DialogResult = DialogResult.OK;
				return;
			}
			if (answer.IndexOf("NO CARRIER") >= 0 || ++wait_count > 300)
			{
				timer1.Stop();
				this.DialogResult = DialogResult.Cancel;
			}
		}

		private void frmGetIncomingCall_Closed(object sender, System.EventArgs e)
		{
			timer1.Stop();
		}
	}
}
