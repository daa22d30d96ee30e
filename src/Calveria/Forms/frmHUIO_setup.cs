namespace Calveria
{
	using System;
	using System.Windows.Forms;

	/// <summary>
	/// HUIO module enable bits (HUIO_Config_Bits), H-100 panels from firmware 3.3A.
	/// </summary>
	public class frmHUIO_setup : System.Windows.Forms.Form
	{
		const int huio_byte_len = 2;

		private System.Windows.Forms.HelpProvider helpProvider1;
		private System.Windows.Forms.Button btnHelp;
		private System.Windows.Forms.Button btnClose;
		private System.Windows.Forms.Button btnApply;
		private System.Windows.Forms.Label lblStatus;
		private System.Windows.Forms.CheckBox[] chkHUIO;

		public frmHUIO_setup()
		{
			InitializeComponent();
			this.Icon = clsGlobal.main_form.Icon;
			helpProvider1.HelpNamespace = clsGlobal.AppexePath + "help/HUIO_Setup.html";
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.helpProvider1 = new System.Windows.Forms.HelpProvider();
			this.btnHelp = new System.Windows.Forms.Button();
			this.btnClose = new System.Windows.Forms.Button();
			this.btnApply = new System.Windows.Forms.Button();
			this.lblStatus = new System.Windows.Forms.Label();
			this.chkHUIO = new System.Windows.Forms.CheckBox[4];
			this.SuspendLayout();
			// 
			// chkHUIO: one enable bit per HUIO module (bit 0 = HUIO_1)
			// 
			for(int i=0;i<chkHUIO.Length;i++)
			{
				this.chkHUIO[i] = new System.Windows.Forms.CheckBox();
				this.chkHUIO[i].Location = new System.Drawing.Point(24, 44 + i * 28);
				this.chkHUIO[i].Name = "chkHUIO" + (i + 1);
				this.chkHUIO[i].Size = new System.Drawing.Size(256, 24);
				this.chkHUIO[i].Text = "HUIO " + (i + 1) + " enabled";
				this.Controls.Add(this.chkHUIO[i]);
			}
			// 
			// lblStatus
			// 
			this.lblStatus.Location = new System.Drawing.Point(24, 12);
			this.lblStatus.Name = "lblStatus";
			this.lblStatus.Size = new System.Drawing.Size(280, 24);
			this.lblStatus.Text = "HUIO modules";
			// 
			// btnApply, btnClose, btnHelp
			// 
			this.btnApply.Location = new System.Drawing.Point(24, 168);
			this.btnApply.Size = new System.Drawing.Size(80, 32);
			this.btnApply.Name = "btnApply";
			this.btnApply.Text = "&Apply";
			this.btnApply.Click += new System.EventHandler(this.btnApply_Click);
			this.btnClose.Location = new System.Drawing.Point(112, 168);
			this.btnClose.Size = new System.Drawing.Size(80, 32);
			this.btnClose.Name = "btnClose";
			this.btnClose.Text = "&Close";
			this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
			this.btnHelp.Location = new System.Drawing.Point(200, 168);
			this.btnHelp.Size = new System.Drawing.Size(80, 32);
			this.btnHelp.Name = "btnHelp";
			this.btnHelp.Text = "&Help";
			this.btnHelp.Click += new System.EventHandler(this.btnHelp_Click);
			// 
			// frmHUIO_setup
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(312, 216);
			this.Controls.Add(this.lblStatus);
			this.Controls.Add(this.btnApply);
			this.Controls.Add(this.btnClose);
			this.Controls.Add(this.btnHelp);
			this.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "frmHUIO_setup";
			this.helpProvider1.SetShowHelp(this, true);
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "HUIO Setup";
			this.Load += new System.EventHandler(this.frmHUIO_setup_Load);
			this.ResumeLayout(false);
		}
		#endregion

		private void frmHUIO_setup_Load(object sender, System.EventArgs e)
		{
			if(!clsGlobal.HasHUIO())
			{
				lblStatus.Text="HUIO is not supported by this panel";
				foreach(CheckBox chk in chkHUIO)
				{
					chk.Enabled=false;
				}
				btnApply.Enabled=false;
				return;
			}
			if(clsGlobal._connect>0)
			{
				ReadHUIOConfig();
				if(clsGlobal.secu_level<2)
				{
					btnApply.Enabled=false;
				}
			}
			for(int i=0;i<chkHUIO.Length;i++)
			{
				chkHUIO[i].Checked=(clsGlobal.HUIO.Enable&(1<<i))!=0;
			}
		}

		public static void ReadHUIOConfig()
		{
			byte[] buff;
			bool ok;
			short num=0;
			do
			{
				clsGlobal.Modbus_comm.verReadWrite(clsGlobal.curSID,clsModbus.curraddr("HUIO_Config_Bits"),huio_byte_len,1,new byte[0]);
				System.Threading.Thread.Sleep(300);
				buff=(byte[])clsGlobal.Modbus_comm.clsComm.Input;
				ok=clsGlobal.Modbus_comm.IsValidResp(buff,clsGlobal.curSID)==0&&buff.Length>=huio_byte_len+7;
			}
			while(!ok&&++num<10);
			if(ok)
			{
				clsGlobal.HUIO.Enable=clsTools.Bytes_to_Word16(buff[5],buff[6]);
			}
		}

		public static void WriteHUIOConfig()
		{
			if(clsGlobal._connect==0||!clsGlobal.HasHUIO())
			{
				return;
			}
			byte[] data=new byte[huio_byte_len];
			clsTools.Word16_to_Bytes(clsGlobal.HUIO.Enable,ref data[0],ref data[1]);
			byte[] buff;
			short num=0;
			do
			{
				clsGlobal.Modbus_comm.verReadWrite(clsGlobal.curSID,clsModbus.curraddr("HUIO_Config_Bits"),huio_byte_len,2,data);
				System.Threading.Thread.Sleep(400);
				buff=(byte[])clsGlobal.Modbus_comm.clsComm.Input;
				num++;
			}
			while(clsGlobal.Modbus_comm.IsValidResp(buff,clsGlobal.curSID)>0&&num<10);
		}

		private void btnApply_Click(object sender, System.EventArgs e)
		{
			if(clsGlobal._connect>0&&clsGlobal.Security_Warning(2))
			{
				return;
			}
			ushort enable=(ushort)(clsGlobal.HUIO.Enable&~0x0F);
			for(int i=0;i<chkHUIO.Length;i++)
			{
				if(chkHUIO[i].Checked)
				{
					enable|=(ushort)(1<<i);
				}
			}
			clsGlobal.HUIO.Enable=enable;
			if(clsGlobal._connect>0)
			{
				clsGlobal.setting_status=1;
				WriteHUIOConfig();
				clsGlobal.Tools.setting_timer(0);
				clsGlobal.setting_status=3;
			}
			else
			{
				// there is no part id for HUIO: save_part_file writes all of offline_Config
				clsGlobal.offline_Config.HUIO=clsGlobal.HUIO;
				frmFileTransfer fileTransfer_form=new frmFileTransfer();
				fileTransfer_form.save_part_file(clsGlobal.offline_file_serial_no,clsGlobal.offline_file_description,frmFileTransfer.save_part_file_id.port_cfg);
				fileTransfer_form.Dispose();
			}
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
