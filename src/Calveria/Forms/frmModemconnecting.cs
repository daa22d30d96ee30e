namespace Calveria
{
	using System;
	using System.Threading;
	using System.Windows.Forms;

	/// <summary>
	/// Dials a site through the modem port: sends the modem init string, then ATDT and the phone
	/// number, and shows the modem's replies. On CONNECT the modem connection stands (port left open);
	/// on BUSY, NO CARRIER, an error, a timeout or Cancel the modem is hung up and the port closed.
	/// </summary>
	public class frmModemconnecting : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label labStatus;
		private System.Windows.Forms.TextBox txtReply;
		private System.Windows.Forms.Button btnCancel;
		private System.Windows.Forms.Timer timer1;
		private string tel_no;
		private string answer = "";
		private int step;
		private int wait_count;
		private static readonly string[] failures = { "BUSY", "NO CARRIER", "NO DIALTONE", "NO ANSWER", "ERROR" };

		public frmModemconnecting(string telNo)
		{
			InitializeComponent();
			tel_no = telNo;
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
			this.labStatus.Text = "Opening the modem port ...";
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
			this.Name = "frmModemconnecting";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Modem Connecting";
			this.Load += new System.EventHandler(this.frmModemconnecting_Load);
			this.Closed += new System.EventHandler(this.frmModemconnecting_Closed);
			this.ResumeLayout(false);
		}

		private void frmModemconnecting_Load(object sender, System.EventArgs e)
		{
			timer1.Start();
		}

		private void timer1_Tick(object sender, System.EventArgs e)
		{
			if (step == 0)
			{
				if (clsGlobal.Modbus_comm.init_port(2) != 1)
				{
					fail("Open port error, check the port setting.\r\nCurrent selected modem port is: COM" + clsPort.current_modem_port);
					return;
				}
				labStatus.Text = "Initializing the modem ...";
				send(txtReply, clsGlobal.SET_STRING);
				step = 1;
				answer = "";
				return;
			}
			answer += read_reply(txtReply);
			wait_count++;
			if (step == 1 && answer.IndexOf("OK") >= 0)
			{
				labStatus.Text = "Dialing " + tel_no + " ...";
				send(txtReply, "ATDT" + tel_no);
				step = 2;
				answer = "";
				wait_count = 0;
				return;
			}
			if (step == 2 && connected(answer))
			{
				timer1.Stop();
				this.DialogResult = DialogResult.OK;
				return;
			}
			foreach (string failure in failures)
			{
				if (answer.IndexOf(failure) >= 0)
				{
					fail(failure);
					return;
				}
			}
			if (wait_count > (step == 1 ? 25 : 300))
				fail("No answer from the modem.");
		}

		private void fail(string reason)
		{
			timer1.Stop();
			hang_up();
			MessageBox.Show(reason, "Modem connection", MessageBoxButtons.OK, MessageBoxIcon.Warning);
			this.DialogResult = DialogResult.Cancel;
		}

		private void frmModemconnecting_Closed(object sender, System.EventArgs e)
		{
			timer1.Stop();
			if (clsGlobal._connect == 0)
				hang_up();
		}

		/// <summary>Sends an AT command line to the modem and shows it.</summary>
		internal static void send(TextBox box, string command)
		{
			box.AppendText(command + "\r\n");
			clsGlobal.Modbus_comm.clsComm.Output = command + Convert.ToChar(13);
		}

		/// <summary>Takes and shows what the modem has sent (text mode; Input is a byte array).</summary>
		internal static string read_reply(TextBox box)
		{
			string text = System.Text.Encoding.ASCII.GetString((byte[])clsGlobal.Modbus_comm.clsComm.Input);
			box.AppendText(text);
			return text;
		}

		/// <summary>On "CONNECT speed" the modem connection stands: sets _connect and the speed shown.</summary>
		internal static bool connected(string reply)
		{
			int at = reply.IndexOf("CONNECT");
			int end = reply.IndexOf('\r', at + 1);
			if (at < 0 || end < 0)
				return false;
			MainForm.modem_speed_str = reply.Substring(at + 7, end - at - 7).Trim();
			clsGlobal._connect = 2;
			return true;
		}

		/// <summary>Hangs the modem up (+++, ATH0) and closes the port.</summary>
		internal static void hang_up()
		{
			if (clsGlobal.Modbus_comm.clsComm.PortOpen)
			{
				clsGlobal.Modbus_comm.clsComm.Output = "+++" + Convert.ToChar(13);
				Thread.Sleep(200);
				clsGlobal.Modbus_comm.clsComm.Output = "+++ATH0" + Convert.ToChar(13);
				Thread.Sleep(200);
				clsGlobal.Modbus_comm.clsComm.PortOpen = false;
			}
			clsGlobal._connect = 0;
		}
	}
}
