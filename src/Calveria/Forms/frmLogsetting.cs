namespace Calveria
{
	using System;
	using System.Windows.Forms;

	/// <summary>
	/// Alarm/Event Log > Alarm Log Parameters and Event log Parameters: the six channels whose values the
	/// panel logs with each alarm or event entry (6 alarm IDs, then 6 event IDs at AlarmLog_Parameters_start).
	/// </summary>
	public class frmLogsetting : System.Windows.Forms.Form
	{
		private const byte PARAM_BYTES_LEN = 24;
		private LogTypes _type;
		private System.Windows.Forms.Label[] lab_par;
		private System.Windows.Forms.ComboBox[] comb_par;
		private System.Windows.Forms.Button btnApply;
		private System.Windows.Forms.Button btnPrint;
		private System.Windows.Forms.Button btnHelp;
		private System.Windows.Forms.Button btnClose;
		private System.Windows.Forms.HelpProvider helpProvider1;

		public enum LogTypes { Alarm, Event, _neither }

		public frmLogsetting(LogTypes type)
		{
			InitializeComponent();
			this.Icon = clsGlobal.main_form.Icon;
			helpProvider1.HelpNamespace = clsGlobal.AppexePath + "help/Log_Setting.html";
			_type = type;
		}

		private void InitializeComponent()
		{
			this.helpProvider1 = new System.Windows.Forms.HelpProvider();
			this.btnApply = new System.Windows.Forms.Button();
			this.btnPrint = new System.Windows.Forms.Button();
			this.btnHelp = new System.Windows.Forms.Button();
			this.btnClose = new System.Windows.Forms.Button();
			this.lab_par = new System.Windows.Forms.Label[clsGlobal.MAX_LOG_PARAMS];
			this.comb_par = new System.Windows.Forms.ComboBox[clsGlobal.MAX_LOG_PARAMS];
			this.SuspendLayout();
			for (int i = 0; i < clsGlobal.MAX_LOG_PARAMS; i++)
			{
				this.lab_par[i] = new System.Windows.Forms.Label();
				this.lab_par[i].Location = new System.Drawing.Point(16, 20 + i * 32);
				this.lab_par[i].Size = new System.Drawing.Size(88, 20);
				this.lab_par[i].Text = "Parameter " + (i + 1).ToString();
				this.comb_par[i] = new System.Windows.Forms.ComboBox();
				this.comb_par[i].DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
				this.comb_par[i].Location = new System.Drawing.Point(112, 16 + i * 32);
				this.comb_par[i].Name = "comb_par" + (i + 1).ToString();
				this.comb_par[i].Size = new System.Drawing.Size(200, 21);
				this.Controls.Add(this.lab_par[i]);
				this.Controls.Add(this.comb_par[i]);
			}
			// 
			// btnApply
			// 
			this.btnApply.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold);
			this.btnApply.Location = new System.Drawing.Point(8, 216);
			this.btnApply.Name = "btnApply";
			this.btnApply.Size = new System.Drawing.Size(72, 32);
			this.btnApply.Text = "&Apply";
			this.btnApply.Click += new System.EventHandler(this.btnApply_Click);
			// 
			// btnPrint
			// 
			this.btnPrint.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold);
			this.btnPrint.Location = new System.Drawing.Point(88, 216);
			this.btnPrint.Name = "btnPrint";
			this.btnPrint.Size = new System.Drawing.Size(72, 32);
			this.btnPrint.Text = "&Print";
			this.btnPrint.Click += new System.EventHandler(this.btnPrint_Click);
			// 
			// btnHelp
			// 
			this.btnHelp.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold);
			this.btnHelp.Location = new System.Drawing.Point(168, 216);
			this.btnHelp.Name = "btnHelp";
			this.btnHelp.Size = new System.Drawing.Size(72, 32);
			this.btnHelp.Text = "&Help";
			this.btnHelp.Click += new System.EventHandler(this.btnHelp_Click);
			// 
			// btnClose
			// 
			this.btnClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnClose.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold);
			this.btnClose.Location = new System.Drawing.Point(248, 216);
			this.btnClose.Name = "btnClose";
			this.btnClose.Size = new System.Drawing.Size(72, 32);
			this.btnClose.Text = "&Close";
			// 
			// frmLogsetting
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.btnClose;
			this.ClientSize = new System.Drawing.Size(328, 258);
			this.Controls.Add(this.btnApply);
			this.Controls.Add(this.btnPrint);
			this.Controls.Add(this.btnHelp);
			this.Controls.Add(this.btnClose);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.Name = "frmLogsetting";
			this.helpProvider1.SetShowHelp(this, true);
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Log parameters";
			this.Load += new System.EventHandler(this.frmLogsetting_Load);
			this.ResumeLayout(false);
		}

		private void frmLogsetting_Load(object sender, System.EventArgs e)
		{
			if (clsGlobal._connect > 0)
				ReadLogParams();

			ushort[] ids = (_type == LogTypes.Event) ? clsGlobal.curEventLog_par_ChID : clsGlobal.curAlarmLog_par_ChID;
			for (int i = 0; i < clsGlobal.MAX_LOG_PARAMS; i++)
			{
				comb_par[i].Items.Add(clsGlobal.NULL_CHANNEL_STR);
				for (short ch = 0; ch < channel_count(); ch++)
				{
					string text = Get_Ch_Text(ch);
					if (text.Trim('\0', ' ').Length > 0 && !comb_par[i].Items.Contains(text))
						comb_par[i].Items.Add(text);
				}
				int sel = comb_par[i].Items.IndexOf(Get_Ch_Text((short)ids[i]));
				comb_par[i].SelectedIndex = (sel < 0) ? 0 : sel;
			}
			btnApply.Enabled = (clsGlobal._connect > 0 || MainForm._set_offline > 0);
		}

		private static int channel_count()
		{
			return (int)(clsGlobal.vtag("AI_Chan_Prom_count") + clsGlobal.vtag("DI_Chan_Prom_count") + clsGlobal.vtag("DO_Chan_Prom_count"));
		}

		/// <summary>
		/// Reads both parameter lists from the panel (synchronously, no dialog needed).
		/// </summary>
		public void ReadLogParams()
		{
			for (int retry = 0; retry < 3; retry++)
			{
				clsGlobal.Modbus_comm.verReadWrite(clsGlobal.curSID, clsModbus.curraddr("AlarmLog_Parameters_start"), PARAM_BYTES_LEN, 1, new byte[0]);
				System.Threading.Thread.Sleep(300);
				byte[] buff = (byte[])clsGlobal.Modbus_comm.clsComm.Input;
				if (clsGlobal.Modbus_comm.IsValidResp(buff, clsGlobal.curSID) == 0 && buff.Length >= PARAM_BYTES_LEN + 7)
				{
					for (int i = 0; i < clsGlobal.MAX_LOG_PARAMS; i++)
					{
						clsGlobal.curAlarmLog_par_ChID[i] = clsTools.Bytes_to_Word16(buff[5 + i * 2], buff[6 + i * 2]);
						clsGlobal.curEventLog_par_ChID[i] = clsTools.Bytes_to_Word16(buff[17 + i * 2], buff[18 + i * 2]);
					}
					update_par_str();
					clsGlobal.log_param_done = 1;
					return;
				}
			}
		}

		/// <summary>
		/// Writes both parameter lists to the panel, after taking the on-screen choices of the given log type
		/// (_neither: write the RAM copy as it is).
		/// </summary>
		public void send_to_panel(LogTypes from)
		{
			if (from != LogTypes._neither)
				update_ram(from);
			byte[] data = new byte[PARAM_BYTES_LEN];
			for (int i = 0; i < clsGlobal.MAX_LOG_PARAMS; i++)
			{
				clsTools.Word16_to_Bytes(clsGlobal.curAlarmLog_par_ChID[i], ref data[i * 2], ref data[i * 2 + 1]);
				clsTools.Word16_to_Bytes(clsGlobal.curEventLog_par_ChID[i], ref data[12 + i * 2], ref data[13 + i * 2]);
			}
			clsGlobal.Modbus_comm.verReadWrite(clsGlobal.curSID, clsModbus.curraddr("AlarmLog_Parameters_start"), PARAM_BYTES_LEN, 2, data);
			System.Threading.Thread.Sleep(300);
			byte[] resp = (byte[])clsGlobal.Modbus_comm.clsComm.Input;
			if (clsGlobal.Modbus_comm.IsValidResp(resp, clsGlobal.curSID) != 0)
			{
				MessageBox.Show("The panel did not store the log parameters.");
				ReadLogParams();
				return;
			}
			update_par_str();
		}

		private void update_ram(LogTypes from)
		{
			ushort[] ids = (from == LogTypes.Event) ? clsGlobal.curEventLog_par_ChID : clsGlobal.curAlarmLog_par_ChID;
			for (int i = 0; i < clsGlobal.MAX_LOG_PARAMS; i++)
			{
				string text = comb_par[i].Text;
				ids[i] = (text == clsGlobal.NULL_CHANNEL_STR || text == "") ? (ushort)0xFFFF : clsGlobal.ChStr_to_ChID(text);
			}
			update_par_str();
		}

		private static void update_par_str()
		{
			for (int i = 0; i < clsGlobal.MAX_LOG_PARAMS; i++)
			{
				clsGlobal.curAlarmLog_par[i] = Get_Ch_Text((short)clsGlobal.curAlarmLog_par_ChID[i]);
				clsGlobal.curEventLog_par[i] = Get_Ch_Text((short)clsGlobal.curEventLog_par_ChID[i]);
			}
		}

		/// <summary>
		/// The display text of a channel ID: AI, then DI, then DO, as clsGlobal.ChStr_to_ChID counts them.
		/// No panel I/O: it is called from OnComm handlers.
		/// </summary>
		public static string Get_Ch_Text(short chID)
		{
			if (clsGlobal.AnalogNonCachedArray == null || clsGlobal.DINonCachedArray == null || clsGlobal.DONonCachedArray == null)
				return "";
			int AI_count = (int)clsGlobal.vtag("AI_Chan_Prom_count");
			int DI_count = (int)clsGlobal.vtag("DI_Chan_Prom_count");
			string text = clsGlobal.NULL_CHANNEL_STR;
			if (chID < 0 || chID >= channel_count())
				return text;
			if (chID < AI_count)
				text = clsGlobal.AnalogNonCachedArray[chID].DisplayText;
			else if (chID < AI_count + DI_count)
				text = clsGlobal.DINonCachedArray[chID - AI_count].DisplayText;
			else
				text = clsGlobal.DONonCachedArray[chID - AI_count - DI_count].DisplayText;
			return (text == null) ? "" : text;
		}

		public static string ReportString()
		{
			string rpt = "Alarm Log Parameters:\r\n";
			for (int i = 0; i < clsGlobal.MAX_LOG_PARAMS; i++)
				rpt += "  " + (i + 1).ToString() + ": " + Get_Ch_Text((short)clsGlobal.curAlarmLog_par_ChID[i]).Trim('\0', ' ') + "\r\n";
			rpt += "Event Log Parameters:\r\n";
			for (int i = 0; i < clsGlobal.MAX_LOG_PARAMS; i++)
				rpt += "  " + (i + 1).ToString() + ": " + Get_Ch_Text((short)clsGlobal.curEventLog_par_ChID[i]).Trim('\0', ' ') + "\r\n";
			return rpt;
		}

		private void btnApply_Click(object sender, System.EventArgs e)
		{
			if (clsGlobal._connect > 0)
			{
				clsGlobal.setting_status = 1;
				send_to_panel(_type);
				clsGlobal.Tools.setting_timer(0);
				clsGlobal.setting_status = 3;
			}
			else
			{
				update_ram(_type);
				frmFileTransfer fileTransfer_form = new frmFileTransfer();
				fileTransfer_form.save_part_file(clsGlobal.offline_file_serial_no, clsGlobal.offline_file_description, frmFileTransfer.save_part_file_id.AlarmEvent_LogParams);
				fileTransfer_form.Dispose();
			}
		}

		private void btnPrint_Click(object sender, System.EventArgs e)
		{
			frmReports ReportForm = new frmReports();
			ReportForm.ReportSectionFlags.LogSettings = true;
			ReportForm.generate_report();
			ReportForm.Print_Report();
			ReportForm.Dispose();
		}

		private void btnHelp_Click(object sender, System.EventArgs e)
		{
			Help.ShowHelp(this, helpProvider1.HelpNamespace);
		}
	}
}
