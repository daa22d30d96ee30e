namespace Calveria
{
	using System;
	using System.Windows.Forms;

	/// <summary>
	/// Set-up for waiting for a panel's call: the modem port, its speed and the init string, which
	/// must set auto-answer (S0=n). OK makes the next connection a modem connection.
	/// </summary>
	public class frmDialoutCFG : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.ComboBox cmbModemPort;
		private System.Windows.Forms.ComboBox cmbModemSpeed;
		private System.Windows.Forms.TextBox txtSetString;
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.Button btnCancel;

		public frmDialoutCFG()
		{
			InitializeComponent();
			for (int i = 1; i < 8; i++)
				cmbModemPort.Items.Add("COM" + i);
			cmbModemSpeed.Items.AddRange(clsGlobal.Baudrate_str);
			cmbModemPort.SelectedIndex = clsPort.current_modem_port - 1;
			cmbModemSpeed.SelectedIndex = clsGlobal.modem_baud_rate;
			txtSetString.Text = clsGlobal.SET_STRING;
		}

		private void InitializeComponent()
		{
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.cmbModemPort = new System.Windows.Forms.ComboBox();
			this.cmbModemSpeed = new System.Windows.Forms.ComboBox();
			this.txtSetString = new System.Windows.Forms.TextBox();
			this.btnOK = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			this.label1.Location = new System.Drawing.Point(16, 20);
			this.label1.Size = new System.Drawing.Size(110, 20);
			this.label1.Text = "Modem port, speed";
			this.cmbModemPort.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmbModemPort.Location = new System.Drawing.Point(136, 16);
			this.cmbModemPort.Name = "cmbModemPort";
			this.cmbModemPort.Size = new System.Drawing.Size(110, 21);
			this.cmbModemSpeed.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmbModemSpeed.Location = new System.Drawing.Point(256, 16);
			this.cmbModemSpeed.Name = "cmbModemSpeed";
			this.cmbModemSpeed.Size = new System.Drawing.Size(120, 21);
			this.label2.Location = new System.Drawing.Point(16, 52);
			this.label2.Size = new System.Drawing.Size(110, 20);
			this.label2.Text = "Modem init string";
			this.txtSetString.Location = new System.Drawing.Point(136, 48);
			this.txtSetString.Name = "txtSetString";
			this.txtSetString.Size = new System.Drawing.Size(240, 20);
			this.btnOK.Location = new System.Drawing.Point(200, 84);
			this.btnOK.Name = "btnOK";
			this.btnOK.Size = new System.Drawing.Size(80, 28);
			this.btnOK.Text = "&OK";
			this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(296, 84);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(80, 28);
			this.btnCancel.Text = "&Cancel";
			this.AcceptButton = this.btnOK;
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(392, 128);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
				this.label1, this.cmbModemPort, this.cmbModemSpeed, this.label2, this.txtSetString, this.btnOK, this.btnCancel});
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.Name = "frmDialoutCFG";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Waiting Call Settings";
			this.ResumeLayout(false);
		}

		private void btnOK_Click(object sender, System.EventArgs e)
		{
			clsPort.current_modem_port = (byte)(cmbModemPort.SelectedIndex + 1);
			clsGlobal.modem_baud_rate = (byte)cmbModemSpeed.SelectedIndex;
			clsGlobal.SET_STRING = txtSetString.Text.Trim();
			clsGlobal.Connect_type = 2;
			clsGlobal.delay_test = frmSite.MODEM_DELAY;
			this.DialogResult = DialogResult.OK;
		}
	}
}
