namespace Calveria
{
	using System;
	using System.Windows.Forms;

	/// <summary>
	/// The panel's serial ports (Port_Cfg, through clsPort_cfg) and the CANbus protocol flags.
	/// </summary>
	public class frmPortCFG : System.Windows.Forms.Form
	{
		const int port_count = 4;

		private System.Windows.Forms.HelpProvider helpProvider1;
		private System.Windows.Forms.Button btnHelp;
		private System.Windows.Forms.Button btnClose;
		private System.Windows.Forms.Button btnApply;
		private System.Windows.Forms.Label[] lblPort;
		private System.Windows.Forms.TextBox[] txtType;
		private System.Windows.Forms.ComboBox[] combBaud;
		private System.Windows.Forms.ComboBox[] combParity;
		private System.Windows.Forms.TextBox[] txtID;
		private System.Windows.Forms.Label lblCAN;
		private System.Windows.Forms.TextBox txtCANFlags;

		public frmPortCFG()
		{
			InitializeComponent();
			this.Icon = clsGlobal.main_form.Icon;
			helpProvider1.HelpNamespace = clsGlobal.AppexePath + "help/Port_Settings.html";
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.helpProvider1 = new System.Windows.Forms.HelpProvider();
			this.btnHelp = new System.Windows.Forms.Button();
			this.btnClose = new System.Windows.Forms.Button();
			this.btnApply = new System.Windows.Forms.Button();
			this.lblPort = new System.Windows.Forms.Label[port_count];
			this.txtType = new System.Windows.Forms.TextBox[port_count];
			this.combBaud = new System.Windows.Forms.ComboBox[port_count];
			this.combParity = new System.Windows.Forms.ComboBox[port_count];
			this.txtID = new System.Windows.Forms.TextBox[port_count];
			this.lblCAN = new System.Windows.Forms.Label();
			this.txtCANFlags = new System.Windows.Forms.TextBox();
			this.SuspendLayout();
			// 
			// column headers
			// 
			string[] heads = { "Port", "Function", "Baud rate", "Parity", "Modbus ID" };
			int[] xs = { 16, 80, 160, 272, 512 };
			for(int k=0;k<heads.Length;k++)
			{
				System.Windows.Forms.Label head = new System.Windows.Forms.Label();
				head.Location = new System.Drawing.Point(xs[k], 12);
				head.Size = new System.Drawing.Size((k < heads.Length - 1) ? xs[k + 1] - xs[k] - 4 : 96, 20);
				head.Text = heads[k];
				this.Controls.Add(head);
			}
			// 
			// one row per panel port: function, baud rate, parity, Modbus ID
			// 
			for(int i=0;i<port_count;i++)
			{
				int y = 40 + i * 32;
				this.lblPort[i] = new System.Windows.Forms.Label();
				this.lblPort[i].Location = new System.Drawing.Point(16, y + 2);
				this.lblPort[i].Size = new System.Drawing.Size(60, 22);
				this.lblPort[i].Text = "Port " + i;
				this.txtType[i] = new System.Windows.Forms.TextBox();
				this.txtType[i].Location = new System.Drawing.Point(80, y);
				this.txtType[i].Name = "txtType" + i;
				this.txtType[i].Size = new System.Drawing.Size(72, 22);
				this.combBaud[i] = new System.Windows.Forms.ComboBox();
				this.combBaud[i].DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
				this.combBaud[i].Items.AddRange(clsGlobal.Baudrate_str);
				this.combBaud[i].Location = new System.Drawing.Point(160, y);
				this.combBaud[i].Name = "combBaud" + i;
				this.combBaud[i].Size = new System.Drawing.Size(104, 24);
				this.combParity[i] = new System.Windows.Forms.ComboBox();
				this.combParity[i].DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
				this.combParity[i].Items.AddRange(clsGlobal.parity_str);
				this.combParity[i].Location = new System.Drawing.Point(272, y);
				this.combParity[i].Name = "combParity" + i;
				this.combParity[i].Size = new System.Drawing.Size(232, 24);
				this.txtID[i] = new System.Windows.Forms.TextBox();
				this.txtID[i].Location = new System.Drawing.Point(512, y);
				this.txtID[i].Name = "txtID" + i;
				this.txtID[i].Size = new System.Drawing.Size(72, 22);
				this.Controls.AddRange(new System.Windows.Forms.Control[] { this.lblPort[i], this.txtType[i], this.combBaud[i], this.combParity[i], this.txtID[i] });
			}
			// 
			// lblCAN, txtCANFlags
			// 
			this.lblCAN.Location = new System.Drawing.Point(16, 178);
			this.lblCAN.Name = "lblCAN";
			this.lblCAN.Size = new System.Drawing.Size(248, 22);
			this.lblCAN.Text = "CANbus protocol flags (hex)";
			this.txtCANFlags.Location = new System.Drawing.Point(272, 176);
			this.txtCANFlags.MaxLength = 4;
			this.txtCANFlags.Name = "txtCANFlags";
			this.txtCANFlags.Size = new System.Drawing.Size(72, 22);
			// 
			// btnApply, btnClose, btnHelp
			// 
			this.btnApply.Location = new System.Drawing.Point(160, 216);
			this.btnApply.Size = new System.Drawing.Size(88, 32);
			this.btnApply.Name = "btnApply";
			this.btnApply.Text = "&Apply";
			this.btnApply.Click += new System.EventHandler(this.btnApply_Click);
			this.btnClose.Location = new System.Drawing.Point(256, 216);
			this.btnClose.Size = new System.Drawing.Size(88, 32);
			this.btnClose.Name = "btnClose";
			this.btnClose.Text = "&Close";
			this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
			this.btnHelp.Location = new System.Drawing.Point(352, 216);
			this.btnHelp.Size = new System.Drawing.Size(88, 32);
			this.btnHelp.Name = "btnHelp";
			this.btnHelp.Text = "&Help";
			this.btnHelp.Click += new System.EventHandler(this.btnHelp_Click);
			// 
			// frmPortCFG
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(608, 264);
			this.Controls.Add(this.lblCAN);
			this.Controls.Add(this.txtCANFlags);
			this.Controls.Add(this.btnApply);
			this.Controls.Add(this.btnClose);
			this.Controls.Add(this.btnHelp);
			this.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "frmPortCFG";
			this.helpProvider1.SetShowHelp(this, true);
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Communication Port Settings";
			this.Load += new System.EventHandler(this.frmPortCFG_Load);
			this.ResumeLayout(false);
		}
		#endregion

		private void frmPortCFG_Load(object sender, System.EventArgs e)
		{
			lblCAN.Visible=clsGlobal.HasCANbus();
			txtCANFlags.Visible=lblCAN.Visible;
			if(clsGlobal._connect>0)
			{
				if(clsGlobal.secu_level<2)
				{
					btnApply.Enabled=false;
				}
				ReadGlobalCANbusConfigFromPanel();
				new clsPort_cfg(new clsPort_cfg.read_done(this.port_read_done)).Read_port_cfg();
			}
			update_display();
		}

		private void port_read_done()
		{
			update_display();
		}

		private void update_display()
		{
			for(int i=0;i<port_count;i++)
			{
				txtType[i].Text=clsGlobal.port_byte_arr[i*4].ToString();
				combBaud[i].SelectedIndex=(clsGlobal.port_byte_arr[i*4+1]<combBaud[i].Items.Count)?clsGlobal.port_byte_arr[i*4+1]:-1;
				combParity[i].SelectedIndex=(clsGlobal.port_byte_arr[i*4+2]<combParity[i].Items.Count)?clsGlobal.port_byte_arr[i*4+2]:-1;
				txtID[i].Text=clsGlobal.port_byte_arr[i*4+3].ToString();
			}
			txtCANFlags.Text=clsGlobal.CANbus.ProtocolBitFlags.ToString("X4");
		}

		// Returns 1 if there is a user error
		private byte check_limit()
		{
			for(int i=0;i<port_count;i++)
			{
				if(!clsGlobal.Tools.Limit_check_short(txtType[i].Text,0,255))
				{
					MessageBox.Show("The range of 'Function' of Port "+i+" is 0 - 255 ","Out of range",MessageBoxButtons.OK,MessageBoxIcon.Warning);
					return 1;
				}
				if(combBaud[i].SelectedIndex<0||combParity[i].SelectedIndex<0)
				{
					MessageBox.Show("'Baud rate' or 'Parity' of Port "+i+" is invalid","Out of range",MessageBoxButtons.OK,MessageBoxIcon.Warning);
					return 1;
				}
				if(!clsGlobal.Tools.Limit_check_short(txtID[i].Text,1,247))
				{
					MessageBox.Show("The range of 'Modbus ID' of Port "+i+" is 1 - 247 ","Out of range",MessageBoxButtons.OK,MessageBoxIcon.Warning);
					return 1;
				}
			}
			ushort flags;
			if(txtCANFlags.Visible&&!ushort.TryParse(txtCANFlags.Text,System.Globalization.NumberStyles.HexNumber,null,out flags))
			{
				MessageBox.Show("The range of 'CANbus protocol flags' is 0000 - FFFF (hex)","Out of range",MessageBoxButtons.OK,MessageBoxIcon.Warning);
				return 1;
			}
			return 0;
		}

		private void update_ram()
		{
			for(int i=0;i<port_count;i++)
			{
				clsGlobal.port_byte_arr[i*4]=byte.Parse(txtType[i].Text);
				clsGlobal.port_byte_arr[i*4+1]=(byte)combBaud[i].SelectedIndex;
				clsGlobal.port_byte_arr[i*4+2]=(byte)combParity[i].SelectedIndex;
				clsGlobal.port_byte_arr[i*4+3]=byte.Parse(txtID[i].Text);
			}
			if(txtCANFlags.Visible)
			{
				clsGlobal.CANbus.ProtocolBitFlags=ushort.Parse(txtCANFlags.Text,System.Globalization.NumberStyles.HexNumber);
			}
		}

		private void btnApply_Click(object sender, System.EventArgs e)
		{
			if(check_limit()!=0)
			{
				return;
			}
			if(clsGlobal._connect>0)
			{
				if(clsGlobal.Security_Warning(2))
				{
					return;
				}
				clsGlobal.setting_status=1;
				btnApply.Enabled=false;
				update_ram();
				WriteGlobalCANbusConfigToPanel();
				new clsPort_cfg(new clsPort_cfg.write_done(this.port_write_done)).Write_port_cfg();
			}
			else
			{
				update_ram();
				frmFileTransfer fileTransfer_form=new frmFileTransfer();
				fileTransfer_form.save_part_file(clsGlobal.offline_file_serial_no,clsGlobal.offline_file_description,frmFileTransfer.save_part_file_id.port_cfg);
				fileTransfer_form.Dispose();
			}
		}

		private void port_write_done()
		{
			clsGlobal.Tools.setting_timer(0);
			clsGlobal.setting_status=3;
			btnApply.Enabled=true;
			this.Text="Communication Port Settings OK";
		}

		// (S) reads of the CANbus block; nothing when the panel has no CANbus
		public static void ReadGlobalCANbusConfigFromPanel()
		{
			if(clsGlobal._connect==0||!clsGlobal.HasCANbus())
			{
				return;
			}
			int len=2+(int)clsGlobal.vtag("_CAN_Param_For_AI_count");
			byte[] buff;
			bool ok;
			short num=0;
			do
			{
				clsGlobal.Modbus_comm.verReadWrite(clsGlobal.curSID,clsModbus.curraddr("_CAN_Bus_Config_Struct"),len,1,new byte[0]);
				System.Threading.Thread.Sleep(300);
				buff=(byte[])clsGlobal.Modbus_comm.clsComm.Input;
				ok=clsGlobal.Modbus_comm.IsValidResp(buff,clsGlobal.curSID)==0&&buff.Length>=len+7;
			}
			while(!ok&&++num<10);
			if(ok)
			{
				byte[] data=new byte[len];
				Array.Copy(buff,5,data,0,len);
				clsGlobal.CANbus=new CANbusConfig(data);
			}
		}

		public static void WriteGlobalCANbusConfigToPanel()
		{
			if(clsGlobal._connect==0||!clsGlobal.HasCANbus())
			{
				return;
			}
			int len=2+(int)clsGlobal.vtag("_CAN_Param_For_AI_count");
			byte[] buff;
			short num=0;
			do
			{
				clsGlobal.Modbus_comm.verReadWrite(clsGlobal.curSID,clsModbus.curraddr("_CAN_Bus_Config_Struct"),len,2,clsGlobal.CANbus.ToByteArray());
				System.Threading.Thread.Sleep(400);
				buff=(byte[])clsGlobal.Modbus_comm.clsComm.Input;
				num++;
			}
			while(clsGlobal.Modbus_comm.IsValidResp(buff,clsGlobal.curSID)>0&&num<10);
		}

		private void btnClose_Click(object sender, System.EventArgs e)
		{
			this.Close();
		}

		private void btnHelp_Click(object sender, System.EventArgs e)
		{
			Help.ShowHelp(this,helpProvider1.HelpNamespace);
		}
	}
}
