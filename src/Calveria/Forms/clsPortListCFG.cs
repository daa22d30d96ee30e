namespace Calveria
{
	using System;
	using System.Windows.Forms;

	/// <summary>
	/// Comm port settings: lists COM1-COM7 as detected (modem or direct connect port) and sets the
	/// serial port and the modem port, their speeds and the modem init string, now and for the next start.
	/// </summary>
	public class clsPortListCFG : System.Windows.Forms.Form
	{
		private System.Windows.Forms.ListBox lstPorts;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.ComboBox cmbSerialPort;
		private System.Windows.Forms.ComboBox cmbSerialSpeed;
		private System.Windows.Forms.ComboBox cmbModemPort;
		private System.Windows.Forms.ComboBox cmbModemSpeed;
		private System.Windows.Forms.TextBox txtSetString;
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.Button btnCancel;

		public clsPortListCFG()
		{
			InitializeComponent();
			for (int i = 1; i < 8; i++)
			{
				cmbSerialPort.Items.Add("COM" + i);
				cmbModemPort.Items.Add("COM" + i);
			}
			cmbSerialSpeed.Items.AddRange(clsGlobal.Baudrate_str);
			cmbModemSpeed.Items.AddRange(clsGlobal.Baudrate_str);
			cmbSerialPort.SelectedIndex = clsPort.current_serial_port - 1;
			cmbModemPort.SelectedIndex = clsPort.current_modem_port - 1;
			cmbSerialSpeed.SelectedIndex = clsGlobal.serial_baud_rate;
			cmbModemSpeed.SelectedIndex = clsGlobal.modem_baud_rate;
			txtSetString.Text = clsGlobal.SET_STRING;
		}

		private void InitializeComponent()
		{
			this.lstPorts = new System.Windows.Forms.ListBox();
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.label4 = new System.Windows.Forms.Label();
			this.cmbSerialPort = new System.Windows.Forms.ComboBox();
			this.cmbSerialSpeed = new System.Windows.Forms.ComboBox();
			this.cmbModemPort = new System.Windows.Forms.ComboBox();
			this.cmbModemSpeed = new System.Windows.Forms.ComboBox();
			this.txtSetString = new System.Windows.Forms.TextBox();
			this.btnOK = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			this.label4.Location = new System.Drawing.Point(16, 8);
			this.label4.Size = new System.Drawing.Size(160, 16);
			this.label4.Text = "Detected ports";
			this.lstPorts.Location = new System.Drawing.Point(16, 26);
			this.lstPorts.Name = "lstPorts";
			this.lstPorts.Size = new System.Drawing.Size(360, 82);
			this.label1.Location = new System.Drawing.Point(16, 128);
			this.label1.Size = new System.Drawing.Size(110, 20);
			this.label1.Text = "Serial port, speed";
			this.cmbSerialPort.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmbSerialPort.Location = new System.Drawing.Point(136, 124);
			this.cmbSerialPort.Name = "cmbSerialPort";
			this.cmbSerialPort.Size = new System.Drawing.Size(110, 21);
			this.cmbSerialSpeed.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmbSerialSpeed.Location = new System.Drawing.Point(256, 124);
			this.cmbSerialSpeed.Name = "cmbSerialSpeed";
			this.cmbSerialSpeed.Size = new System.Drawing.Size(120, 21);
			this.label2.Location = new System.Drawing.Point(16, 160);
			this.label2.Size = new System.Drawing.Size(110, 20);
			this.label2.Text = "Modem port, speed";
			this.cmbModemPort.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmbModemPort.Location = new System.Drawing.Point(136, 156);
			this.cmbModemPort.Name = "cmbModemPort";
			this.cmbModemPort.Size = new System.Drawing.Size(110, 21);
			this.cmbModemSpeed.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmbModemSpeed.Location = new System.Drawing.Point(256, 156);
			this.cmbModemSpeed.Name = "cmbModemSpeed";
			this.cmbModemSpeed.Size = new System.Drawing.Size(120, 21);
			this.label3.Location = new System.Drawing.Point(16, 192);
			this.label3.Size = new System.Drawing.Size(110, 20);
			this.label3.Text = "Modem init string";
			this.txtSetString.Location = new System.Drawing.Point(136, 188);
			this.txtSetString.Name = "txtSetString";
			this.txtSetString.Size = new System.Drawing.Size(240, 20);
			this.btnOK.Location = new System.Drawing.Point(200, 224);
			this.btnOK.Name = "btnOK";
			this.btnOK.Size = new System.Drawing.Size(80, 28);
			this.btnOK.Text = "&OK";
			this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(296, 224);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(80, 28);
			this.btnCancel.Text = "&Cancel";
			this.AcceptButton = this.btnOK;
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(392, 268);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
				this.lstPorts, this.label1, this.cmbSerialPort, this.cmbSerialSpeed, this.label2, this.cmbModemPort,
				this.cmbModemSpeed, this.label3, this.txtSetString, this.label4, this.btnOK, this.btnCancel});
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.Name = "clsPortListCFG";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Comm Port Settings";
			this.Load += new System.EventHandler(this.clsPortListCFG_Load);
			this.ResumeLayout(false);
		}

		private void clsPortListCFG_Load(object sender, System.EventArgs e)
		{
			clsPort port = new clsPort();
			port.Detect_modem_port();
			lstPorts.Items.AddRange(port.port_list.ToArray());
		}

		private void btnOK_Click(object sender, System.EventArgs e)
		{
			clsPort.current_serial_port = (byte)(cmbSerialPort.SelectedIndex + 1);
			clsPort.current_modem_port = (byte)(cmbModemPort.SelectedIndex + 1);
			clsGlobal.serial_baud_rate = (byte)cmbSerialSpeed.SelectedIndex;
			clsGlobal.modem_baud_rate = (byte)cmbModemSpeed.SelectedIndex;
			clsGlobal.SET_STRING = txtSetString.Text.Trim();
			clsAppSettings.Serial_Port = clsPort.current_serial_port;
			clsAppSettings.Modem_Port = clsPort.current_modem_port;
			clsAppSettings.Serial_Speed = clsGlobal.Baudrate_str[clsGlobal.serial_baud_rate];
			clsAppSettings.Modem_Speed = clsGlobal.Baudrate_str[clsGlobal.modem_baud_rate];
			clsAppSettings.Modem_SetString = clsGlobal.SET_STRING;
			this.DialogResult = DialogResult.OK;
		}
	}
}
