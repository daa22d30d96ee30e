/*
 * Dumps a serial-port EEPROM to a binary file by requesting 64-byte pages over Modbus one at a
 * time and appending each reply's payload to the chosen file. btnStart_Click resets the page
 * counter, sends the first request and attaches clsComm_OnComm to OnComm. Each valid reply is
 * written, the counter advances, and the next page is requested until MAX_EEPROM_PAC_COUNT pages
 * are stored; then the handler detaches itself. comm_res records whether the handler is attached,
 * so closing can detach it. Two static helpers read or write a single page synchronously after a
 * fixed 400 ms wait.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;

namespace Calveria {
	public class frmEEPromDump : System.Windows.Forms.Form {
		/// <summary>
		/// Pages read per dump; 512 pages of 64 bytes give a 32768-byte file.
		/// </summary>
		const int MAX_EEPROM_PAC_COUNT = 512;		//1048576/8/256

		private System.Windows.Forms.ProgressBar progressBar1;
		private System.Windows.Forms.Button btnClose;
		private System.Windows.Forms.TextBox txtFileName;
		private System.Windows.Forms.Button btnSaveto;
		private System.Windows.Forms.Button btnStart;
		/// <summary>
		/// Last raw reply taken from the port; the page payload starts at index 5.
		/// </summary>
		private byte[] buff;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		/// <summary>
		/// Pages stored so far; zero makes the next write create the file anew.
		/// </summary>
		private int cur_pac_count = 0;
		private uint curAddress = 0;
		private uint StartAddress = 0;
		/// <summary>
		/// Set to 1 while clsComm_OnComm is attached, so close handlers know to detach it.
		/// </summary>
		private byte comm_res = 0;
		/// <summary>
		/// Counts replies between progress bar steps.
		/// </summary>
		private byte res_count = 0;

		public frmEEPromDump() {
			InitializeComponent();
			this.Icon = clsGlobal.main_form.Icon;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing ) {
			if( disposing ) {
				if (components != null) {
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.progressBar1 = new System.Windows.Forms.ProgressBar();
			this.btnClose = new System.Windows.Forms.Button();
			this.txtFileName = new System.Windows.Forms.TextBox();
			this.btnSaveto = new System.Windows.Forms.Button();
			this.btnStart = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// progressBar1
			// 
			this.progressBar1.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.progressBar1.Location = new System.Drawing.Point(0, 126);
			this.progressBar1.Name = "progressBar1";
			this.progressBar1.Size = new System.Drawing.Size(451, 18);
			this.progressBar1.TabIndex = 0;
			// 
			// btnClose
			// 
			this.btnClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnClose.Location = new System.Drawing.Point(355, 83);
			this.btnClose.Name = "btnClose";
			this.btnClose.Size = new System.Drawing.Size(90, 27);
			this.btnClose.TabIndex = 4;
			this.btnClose.Text = "&Close";
			this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
			// 
			// txtFileName
			// 
			this.txtFileName.Location = new System.Drawing.Point(134, 37);
			this.txtFileName.Name = "txtFileName";
			this.txtFileName.Size = new System.Drawing.Size(308, 22);
			this.txtFileName.TabIndex = 6;
			this.txtFileName.Text = "";
			// 
			// btnSaveto
			// 
			this.btnSaveto.Location = new System.Drawing.Point(19, 37);
			this.btnSaveto.Name = "btnSaveto";
			this.btnSaveto.Size = new System.Drawing.Size(87, 28);
			this.btnSaveto.TabIndex = 7;
			this.btnSaveto.Text = "Save To ...";
			this.btnSaveto.Click += new System.EventHandler(this.btnSaveto_Click);
			// 
			// btnStart
			// 
			this.btnStart.Location = new System.Drawing.Point(259, 83);
			this.btnStart.Name = "btnStart";
			this.btnStart.Size = new System.Drawing.Size(87, 28);
			this.btnStart.TabIndex = 8;
			this.btnStart.Text = "Start";
			this.btnStart.Click += new System.EventHandler(this.btnStart_Click);
			// 
			// frmEEPromDump
			// 
			this.AcceptButton = this.btnStart;
			this.AutoScaleBaseSize = new System.Drawing.Size(6, 15);
			this.CancelButton = this.btnClose;
			this.ClientSize = new System.Drawing.Size(451, 144);
			this.Controls.Add(this.btnStart);
			this.Controls.Add(this.btnSaveto);
			this.Controls.Add(this.txtFileName);
			this.Controls.Add(this.btnClose);
			this.Controls.Add(this.progressBar1);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "frmEEPromDump";
			this.Text = "EEProm Dump";
			this.ResumeLayout(false);
		}
		#endregion

		private void btnSaveto_Click(object sender, System.EventArgs e) {
			SaveFileDialog saveFileDialog1 = new SaveFileDialog();
			saveFileDialog1.FileName="eeprom.bin";
			saveFileDialog1.Title="Save EEProm as Binary File";
			saveFileDialog1.Filter="Binary Files|*.bin";
			saveFileDialog1.FilterIndex=1;
			saveFileDialog1.DefaultExt="bin";
			saveFileDialog1.InitialDirectory=System.Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
			saveFileDialog1.RestoreDirectory=true;
			if (saveFileDialog1.ShowDialog()== DialogResult.OK)
				this.txtFileName.Text=saveFileDialog1.FileName;
		}

		private void write_to_bin_file(string fileName) {
			try {
				FileStream fs;
				// The first page truncates any existing file, so restarting a dump overwrites the
				// previous one; later pages append in order.
				if (cur_pac_count == 0)
					fs = new FileStream(this.txtFileName.Text,System.IO.FileMode.Create,System.IO.FileAccess.Write);
				else
					fs = new FileStream(this.txtFileName.Text,System.IO.FileMode.Append,System.IO.FileAccess.Write);
				// Stores the 64 payload bytes, indexes 5 through 68, and skips the reply header.
				fs.Write(this.buff,5,64);
				fs.Close();
			}
			catch(Exception ex) {
				MessageBox.Show(ex.ToString(),"ERROR",MessageBoxButtons.OK,MessageBoxIcon.Exclamation);
			}
		}

		private void Reading_EEPROM() {
			// Page address is the start plus 64 per stored page; for example, start 0x1000 and
			// page 3 give 0x10C0.
			this.curAddress = (uint)(this.StartAddress + this.cur_pac_count * 64);
			// has to be an even multiple of 64 since its a page
			clsGlobal.Modbus_comm.verReadWrite(clsGlobal.curSID,this.curAddress,64,1,new byte[] {});	//0x11: Read Serial Port EEPROM
		}

		private void btnStart_Click(object sender, System.EventArgs e) {
			if (this.txtFileName.Text == "") {
				MessageBox.Show("Please Enter a Saving File Name ","Enter a Saving File Name",MessageBoxButtons.OK,MessageBoxIcon.Exclamation);
				return;
			}
			if (clsGlobal._connect > 0){
				this.cur_pac_count = 0;
				this.btnStart.Enabled = false;
				this.progressBar1.Visible = true;
				// The EEPROM start address is looked up by the name "_SEEPROM".
				this.StartAddress = clsModbus.curraddr("_SEEPROM");
				this.Reading_EEPROM();
				clsGlobal.Modbus_comm.clsComm.OnComm += new EventHandler(clsComm_OnComm);
				comm_res = 1;
			}
		}

		private void clsComm_OnComm(object sender, System.EventArgs e) {
			if (clsGlobal.Modbus_comm.clsComm.InBufferCount > 0) {
				System.Threading.Thread.Sleep(100);
				this.buff = (byte[])clsGlobal.Modbus_comm.clsComm.Input;
				// An invalid reply leaves cur_pac_count unchanged, so the same page is requested
				// again.
				if (clsGlobal.Modbus_comm.IsValidResp(this.buff,clsGlobal.curSID) == 0) {
					this.write_to_bin_file(txtFileName.Text);
					this.cur_pac_count++;
					if (this.cur_pac_count < MAX_EEPROM_PAC_COUNT) {
						// The bar steps on every fifth reply; 511 replies reach this branch,
						// giving 102 steps, so the cap holds the bar at 100.
						if ((this.res_count == 4) & (progressBar1.Value < 100)) {
							this.res_count = 0;
							progressBar1.Value += 1;
						}
						else
							this.res_count++;
						Reading_EEPROM();
					}
					else {
						// After the last page the handler detaches and the form is reset for
						// another dump.
						clsGlobal.Modbus_comm.clsComm.OnComm -= new EventHandler(clsComm_OnComm);
						comm_res = 0;
						this.progressBar1.Visible = false;
						this.btnStart.Enabled = true;
						this.cur_pac_count = 0;
					}
				}
				else
					Reading_EEPROM();
			}
		}

		private void btnClose_Click(object sender, System.EventArgs e) {
			// Close is the Cancel button, so the form closes afterwards and OnClosed clears
			// comm_res.
			if (comm_res != 0)
				clsGlobal.Modbus_comm.clsComm.OnComm -= new EventHandler(clsComm_OnComm);
		}

		protected override void OnClosed(EventArgs e) {
			if (comm_res != 0) {
				clsGlobal.Modbus_comm.clsComm.OnComm -= new EventHandler(clsComm_OnComm);
				comm_res = 0;
			}
			base.OnClosed(e);
		}

		/// <summary>
		/// Reads one page synchronously; odd counts are rounded up for the request (5 becomes 6),
		/// but only byteCount bytes from offset 5 are returned; without a connection a zero-filled
		/// array is returned.
		/// </summary>
		public static byte[] ReadBytesFromEEPROMPage(uint vAddr, int byteCount) {
			byte[] res = new byte[byteCount];
			if (vAddr % 64 != 0)
				throw new Exception("vAddr should be an even multiple of 64 but was off by " + (vAddr % 64));
			if (byteCount < 1 || byteCount > 64)
				throw new Exception("byteCount should be 1 to 64 but was " + byteCount);
			if (clsGlobal._connect > 0) { 
				clsGlobal.Modbus_comm.verReadWrite(clsGlobal.curSID, vAddr, (byte)(byteCount + byteCount % 2), 1, new byte[] {});//0x11: Read Serial Port EEPROM

				System.Threading.Thread.Sleep(400);//crucial wait, 'cuz eeproms are slow
				byte[] fulldata = (byte[])clsGlobal.Modbus_comm.clsComm.Input;
				if (clsGlobal.Modbus_comm.IsValidResp(fulldata, clsGlobal.curSID) != 0)
					throw new Exception("Invalid response while reading EEPROM page at " + vAddr);
				Array.Copy(fulldata, 5, res, 0, res.Length);
			} else { res[0] = 0; }
			return res;
		}

		/// <summary>
		/// Writes one page, padding to an even length, and resends up to 10 times while IsValidResp
		/// returns a positive value; no exception reports a final failure, and nothing is sent
		/// without a connection or DongleLevel of at least 2.
		/// </summary>
		public static void WriteBytesToEEPROMPage(uint vAddr, byte[] data) {
			if (vAddr % 64 != 0)
				throw new Exception("vAddr should be an even multiple of 64 but was off by " + (vAddr % 64));
			if (data == null || data.Length < 1 || data.Length > 64)
				throw new Exception("data length should be 1 to 64 bytes but was " + (data == null ? 0 : data.Length));
			if ((clsGlobal._connect > 0) && (clsGlobal.DongleLevel() >= 2)) { 
				short tries = 0;
				// Odd lengths gain one trailing zero byte; 5 bytes become 6.
				byte[] fixed_data = new byte[data.Length + data.Length % 2];	//pad to an even length
				Array.Copy(data, 0, fixed_data, 0, data.Length);
				byte[] fulldata;
				do {
					clsGlobal.Modbus_comm.verReadWrite(clsGlobal.curSID, vAddr, (byte)fixed_data.Length, 2, fixed_data);//0x12: Write Serial Port EEPROM

					System.Threading.Thread.Sleep(400); //crucial wait, 'cuz eeproms are slow
					fulldata = (byte[])clsGlobal.Modbus_comm.clsComm.Input;

					tries++;
				} while ((clsGlobal.Modbus_comm.IsValidResp(fulldata, clsGlobal.curSID) > 0) && tries < 10);
			}
		}
	}
}
