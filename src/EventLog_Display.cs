/*
 * Shows a device's event log in a list. On load it may first read channel display texts and the
 * log parameter names, then pulls a fixed block of log memory over Modbus in seven packets,
 * decodes it into twenty records and lists them. Requests and replies are linked through the
 * shared comm object's OnComm event; this form subscribes to it at each stage and removes itself
 * again. A timer re-sends the current packet when no reply arrives in time. Decoded records go
 * into clsGlobal.event_log_ram and column names into clsGlobal parameter arrays, so later opens
 * can skip the settings read.
 */
namespace Calveria
{
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

/// <summary>
/// Summary description for EventLog_Display.
/// </summary>
public class frmEventLog_Display : System.Windows.Forms.Form
{
	public enum log_cols { channel_txt = 0, time = 3, date, param1, param2, param3, param4, param5, param6 }
//	constant
	private const int AI_MAX = 43;
	/// <summary>
	/// With AI_MAX these split channel IDs in Get_Display_Text: IDs from 43 up to 74 index the
	/// digital-input array after subtracting 43.
	/// </summary>
	private const int DI_MAX = 32;
	/// <summary>
	/// Six parameter values per record, six names each for the alarm and event logs, and also the
	/// number of full 64-byte packets read before the 38-byte last one.
	/// </summary>
	private const int MAX_PARAM_COUNT = 6;
	/// <summary>
	/// Twelve bytes of alarm parameter channel words followed by twelve bytes of event parameter
	/// words.
	/// </summary>
	private const int PARAM_BYTES_LEN = 24;

	/// <summary>
	/// Placed in the top four bits of the string-index value written by Get_internal_str.
	/// </summary>
	private byte _sub_slave = 0;
	public static string ReportString = "";
	
	private System.Windows.Forms.Panel panel1;
	private System.Windows.Forms.ProgressBar progressBar1;
	private System.Windows.Forms.Button btnPrint;
	private System.Windows.Forms.Button btnClose;
	private System.Windows.Forms.Button btnClear;
	private System.Windows.Forms.Panel panel2;
	private System.Windows.Forms.ListView lstEventLog;
	private System.Windows.Forms.ColumnHeader columnHeader1;
	public static System.Windows.Forms.ListView Log;
	private System.Windows.Forms.ColumnHeader columnHeader4;
	private System.Windows.Forms.ColumnHeader columnHeader5;
	private System.Windows.Forms.ColumnHeader param1_name;
	private System.Windows.Forms.ColumnHeader param2_name;
	private System.Windows.Forms.ColumnHeader param3_name;
	private System.Windows.Forms.ColumnHeader param4_name;
	private System.Windows.Forms.ColumnHeader param5_name;
	private System.Windows.Forms.ColumnHeader param6_name;
	/// <summary>
	/// Re-send interval for a missed reply; the constructor swaps in a 2000 ms timer on dial-up.
	/// </summary>
	private System.Timers.Timer time_out = new System.Timers.Timer(1000);
	private System.Windows.Forms.HelpProvider helpProvider1;
	private System.Windows.Forms.Button btnHelp;

	/// <summary>
	/// Index of the packet being awaited, 0 to 6. It only moves forward on a valid reply, so a
	/// timeout or a bad reply re-requests the same packet.
	/// </summary>
	private byte _count = 0;
	/// <summary>
	/// Ring position read from byte 1 of the block; update_display walks backwards from it.
	/// </summary>
	private byte _start_index = 0;

	private int prog_step = 1;
	/// <summary>
	/// Set by initForm from the EventLog_Next address lookup. Each of the first six requests asks
	/// for 64 minus this many bytes, and the last request starts this many bytes earlier.
	/// </summary>
	private int skip_len;

	/// <summary>
	/// Whole log block: six 64-byte packets plus a 38-byte tail, 422 bytes. That is exactly 2
	/// header bytes plus 20 records of 21 bytes.
	/// </summary>
	private byte [] ram_buff = new byte[6*64+38];

	/// <summary>
	/// Required designer variable.
	/// </summary>
	private System.ComponentModel.Container components = null;

	/// <summary>
	/// Raw copy of the 24-byte log parameter block.
	/// </summary>
	private byte[] set_data = new byte[PARAM_BYTES_LEN];

	public frmEventLog_Display(byte sub_slave)
	{
		//
		// Required for Windows Form Designer support
		//
		InitializeComponent();

		this.Icon = clsGlobal.main_form.Icon;
		helpProvider1.HelpNamespace = clsGlobal.AppexePath + "help/Event_Log.html";
		
		_sub_slave = sub_slave;
		// The static Log refers to the list of the most recently built instance.
		Log = lstEventLog;

		// The dial-up timer must be created before SynchronizingObject is set, so that
		// time_out_Elapsed runs on the form's thread and may touch the progress bar.
		if (frmSite.bDialup) time_out = new System.Timers.Timer(2000);
		time_out.SynchronizingObject = this;
	}

	/// <summary>
	/// Clean up any resources being used.
	/// </summary>
	protected override void Dispose( bool disposing )
	{
		if( disposing )
		{
			if(components != null)
			{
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
		this.panel1 = new System.Windows.Forms.Panel();
		this.btnHelp = new System.Windows.Forms.Button();
		this.btnClear = new System.Windows.Forms.Button();
		this.btnPrint = new System.Windows.Forms.Button();
		this.btnClose = new System.Windows.Forms.Button();
		this.progressBar1 = new System.Windows.Forms.ProgressBar();
		this.panel2 = new System.Windows.Forms.Panel();
		this.lstEventLog = new System.Windows.Forms.ListView();
		this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
		this.columnHeader4 = new System.Windows.Forms.ColumnHeader();
		this.columnHeader5 = new System.Windows.Forms.ColumnHeader();
		this.param1_name = new System.Windows.Forms.ColumnHeader();
		this.param2_name = new System.Windows.Forms.ColumnHeader();
		this.param3_name = new System.Windows.Forms.ColumnHeader();
		this.param4_name = new System.Windows.Forms.ColumnHeader();
		this.param5_name = new System.Windows.Forms.ColumnHeader();
		this.param6_name = new System.Windows.Forms.ColumnHeader();
		this.helpProvider1 = new System.Windows.Forms.HelpProvider();
		this.panel1.SuspendLayout();
		this.panel2.SuspendLayout();
		this.SuspendLayout();
		// 
		// panel1
		// 
		this.panel1.Controls.Add(this.btnHelp);
		this.panel1.Controls.Add(this.btnClear);
		this.panel1.Controls.Add(this.btnPrint);
		this.panel1.Controls.Add(this.btnClose);
		this.panel1.Controls.Add(this.progressBar1);
		this.panel1.Dock = System.Windows.Forms.DockStyle.Bottom;
		this.panel1.Location = new System.Drawing.Point(0, 382);
		this.panel1.Name = "panel1";
		this.panel1.Size = new System.Drawing.Size(712, 56);
		this.panel1.TabIndex = 4;
		this.panel1.Paint += new System.Windows.Forms.PaintEventHandler(this.panel1_Paint);
		// 
		// btnHelp
		// 
		this.btnHelp.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
		this.btnHelp.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
		this.btnHelp.Location = new System.Drawing.Point(624, 8);
		this.btnHelp.Name = "btnHelp";
		this.btnHelp.Size = new System.Drawing.Size(80, 32);
		this.btnHelp.TabIndex = 13;
		this.btnHelp.Text = "&Help";
		this.btnHelp.Click += new System.EventHandler(this.btnHelp_Click);
		// 
		// btnClear
		// 
		this.btnClear.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
		this.btnClear.Enabled = false;
		this.btnClear.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
		this.btnClear.Location = new System.Drawing.Point(360, 8);
		this.btnClear.Name = "btnClear";
		this.btnClear.Size = new System.Drawing.Size(80, 32);
		this.btnClear.TabIndex = 12;
		this.btnClear.Text = "&Clear";
		this.btnClear.Click += new System.EventHandler(this.btnClear_Click);
		// 
		// btnPrint
		// 
		this.btnPrint.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
		this.btnPrint.Enabled = false;
		this.btnPrint.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
		this.btnPrint.Location = new System.Drawing.Point(448, 8);
		this.btnPrint.Name = "btnPrint";
		this.btnPrint.Size = new System.Drawing.Size(80, 32);
		this.btnPrint.TabIndex = 11;
		this.btnPrint.Text = "&Print";
		this.btnPrint.Click += new System.EventHandler(this.btnPrint_Click);
		// 
		// btnClose
		// 
		this.btnClose.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
		this.btnClose.Enabled = false;
		this.btnClose.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
		this.btnClose.Location = new System.Drawing.Point(536, 8);
		this.btnClose.Name = "btnClose";
		this.btnClose.Size = new System.Drawing.Size(80, 32);
		this.btnClose.TabIndex = 10;
		this.btnClose.Text = "&Close";
		this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
		// 
		// progressBar1
		// 
		this.progressBar1.Dock = System.Windows.Forms.DockStyle.Bottom;
		this.progressBar1.Location = new System.Drawing.Point(0, 40);
		this.progressBar1.Name = "progressBar1";
		this.progressBar1.Size = new System.Drawing.Size(712, 16);
		this.progressBar1.TabIndex = 4;
		// 
		// panel2
		// 
		this.panel2.AutoScroll = true;
		this.panel2.Controls.Add(this.lstEventLog);
		this.panel2.Dock = System.Windows.Forms.DockStyle.Fill;
		this.panel2.Location = new System.Drawing.Point(0, 0);
		this.panel2.Name = "panel2";
		this.panel2.Size = new System.Drawing.Size(712, 382);
		this.panel2.TabIndex = 5;
		// 
		// lstEventLog
		// 
		this.lstEventLog.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																					   this.columnHeader1,
																					   this.columnHeader4,
																					   this.columnHeader5,
																					   this.param1_name,
																					   this.param2_name,
																					   this.param3_name,
																					   this.param4_name,
																					   this.param5_name,
																					   this.param6_name});
		this.lstEventLog.Dock = System.Windows.Forms.DockStyle.Fill;
		this.lstEventLog.GridLines = true;
		this.lstEventLog.Location = new System.Drawing.Point(0, 0);
		this.lstEventLog.Name = "lstEventLog";
		this.lstEventLog.Size = new System.Drawing.Size(712, 382);
		this.lstEventLog.TabIndex = 3;
		this.lstEventLog.View = System.Windows.Forms.View.Details;
		// 
		// columnHeader1
		// 
		this.columnHeader1.Text = "Channel Text";
		this.columnHeader1.Width = 160;
		// 
		// columnHeader4
		// 
		this.columnHeader4.Text = "Time";
		// 
		// columnHeader5
		// 
		this.columnHeader5.Text = "Date";
		// 
		// param1_name
		// 
		this.param1_name.Text = "param1";
		this.param1_name.Width = 120;
		// 
		// param2_name
		// 
		this.param2_name.Text = "param2";
		this.param2_name.Width = 120;
		// 
		// param3_name
		// 
		this.param3_name.Text = "param3";
		this.param3_name.Width = 120;
		// 
		// param4_name
		// 
		this.param4_name.Text = "param4";
		this.param4_name.Width = 120;
		// 
		// param5_name
		// 
		this.param5_name.Text = "param5";
		this.param5_name.Width = 120;
		// 
		// param6_name
		// 
		this.param6_name.Text = "param6";
		this.param6_name.Width = 120;
		// 
		// frmEventLog_Display
		// 
		this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
		this.ClientSize = new System.Drawing.Size(712, 438);
		this.Controls.Add(this.panel2);
		this.Controls.Add(this.panel1);
		this.KeyPreview = true;
		this.Name = "frmEventLog_Display";
		this.helpProvider1.SetShowHelp(this, true);
		this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
		this.Text = "Event Log";
		this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
		this.Closing += new System.ComponentModel.CancelEventHandler(this.frmEventLog_Display_Closing);
		this.Load += new System.EventHandler(this.frmEventLog_Display_Load);
		this.KeyUp += new System.Windows.Forms.KeyEventHandler(this.frmEventLog_Display_KeyUp);
		this.panel1.ResumeLayout(false);
		this.panel2.ResumeLayout(false);
		this.ResumeLayout(false);

	}
	#endregion

	private void frmEventLog_Display_Load(object sender, System.EventArgs e)
	{
		// With no connection the list stays empty and every button but Help stays disabled.
		if(clsGlobal._connect >0)
		{
			clsGlobal.Tools.setting_timer(1);
			// Channel display texts must be loaded before records can be labelled; if they are
			// not, they are read first and On_read_all continues the chain.
			if((clsGlobal.log_text_done !=0)||(clsGlobal.log_text_only !=0))
			{
				// Parameter names are read once; Read_log_setting goes on to initForm and the log
				// read itself.
				if(clsGlobal.log_param_done == 0)
					Read_log_setting();
				else
				{
					initForm();
					getFirstEventLog();
					clsGlobal.Modbus_comm.clsComm.OnComm+=new EventHandler(this.clsComm_OnComm_eventLog);
				}
			}
			else
			{
				Read_AI_DI_DispalyText();
			}
		}
	}

	/// <summary>
	/// Must run before the first packet request because it sets skip_len. Columns 3 to 8 are the
	/// parameter columns, and an empty name keeps the designer's paramN text.
	/// </summary>
	private void initForm()
	{
		for(int i=0;i<MAX_PARAM_COUNT;i++)
		{
			if(clsGlobal.curEventLog_par[i]!="")
				this.lstEventLog.Columns[i+3].Text = clsGlobal.curEventLog_par[i];
		}
		
		int page, offset;
		clsGlobal.Modbus_comm.v_modbus_addr(clsGlobal.vtag("EventLog_Next"), out page, out offset, out skip_len);

		lstEventLog.Refresh();
	}
	private void Read_AI_DI_DispalyText()
	{
		
		clsReadAllDisplayText.NotifyOne noty_one = new clsReadAllDisplayText.NotifyOne(On_read_one);
		clsReadAllDisplayText.Read_All read_all = new clsReadAllDisplayText.Read_All(On_read_all);
		clsReadAllDisplayText my_read_all = new clsReadAllDisplayText(read_all,noty_one);
		my_read_all.Start_Read_DI();
	}

	private void On_read_one()
	{
		// Called once per display text read, to advance the progress bar.
		update_prog((byte)prog_step);
	}

	private void On_read_all()
	{
		// The texts can finish after the form has closed; in that case nothing further is started.
		if(IsDisposed) return;
		clsGlobal.log_text_only = 1;
		if(clsGlobal.log_param_done == 0)
			Read_log_setting();
		else
			Read_event_log();
		this.Refresh();
	}
	private void Read_event_log()
	{
		getFirstEventLog();
		clsGlobal.Modbus_comm.clsComm.OnComm+=new EventHandler(this.clsComm_OnComm_eventLog);
	}

	private void getFirstEventLog()
	{
		update_prog(5);
		// The timer handler is attached here and only removed on Closing.
		time_out.Elapsed +=new System.Timers.ElapsedEventHandler(time_out_Elapsed);
		uint address = clsModbus.curraddr("EventLog_Next");
		clsGlobal.Modbus_comm.verReadWrite(clsGlobal.curSID, address, (byte)(64-skip_len), 1, new byte[0]);
		time_out.Start();
	}
	private void getNextEventLog()
	{
		update_prog(5);
		// Packet n starts n*64 bytes past EventLog_Next, e.g. packet 2 at +128.
		uint address = (uint)(clsModbus.curraddr("EventLog_Next")+_count*64);
		clsGlobal.Modbus_comm.verReadWrite(clsGlobal.curSID, address, (byte)(64-skip_len), 1, new byte[0]);
		time_out.Start();
	}

	private void time_out_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
	{
		time_out.Stop();
		// Timeout: request the same packet again, since _count was not advanced.
		if(_count == MAX_PARAM_COUNT)
			getLast_pac();
		else
			getNextEventLog();
	
	}
	private void getLast_pac()
	{
		update_prog(5);
		uint address = (uint)(clsModbus.curraddr("EventLog_Next")+_count*64);
		// Tail packet: 38 bytes starting 6*64 bytes past EventLog_Next, shifted back by skip_len.
		clsGlobal.Modbus_comm.verReadWrite(clsGlobal.curSID, (uint)(address-skip_len), 38, 1, new byte[0]);
		time_out.Start();

	}

	/// <summary>
	/// Stops the timer and stores the reply. It then requests the next packet, or, once the
	/// packet-6 reply is stored, unhooks itself and decodes and shows the block.
	/// </summary>
	public void clsComm_OnComm_eventLog(Object sender, EventArgs e)
	{
		time_out.Stop();

		if(save_to_ram())//is valid
		{
			if(_count <MAX_PARAM_COUNT)
			{
				_count++;
				if(_count== MAX_PARAM_COUNT)
					getLast_pac();
				else
					getNextEventLog();
				clsGlobal.Tools.setting_timer(0);
			}
			else
			{
				clsGlobal.Modbus_comm.clsComm.OnComm-= new EventHandler(this.clsComm_OnComm_eventLog);
			
				save_struct();
				this.progressBar1.Visible = false;
				this.update_display();
																
				btnPrint.Enabled = true;
				btnClose.Enabled = true;
				btnClear.Enabled = true;
				this.progressBar1.Visible = false;
				this.Cursor = Cursors.Default;

				clsGlobal.setting_status= 3;

			}
		}
		else
		{
			// Invalid reply: re-request the same packet.
			if(_count == MAX_PARAM_COUNT)
				getLast_pac();
			else
				getNextEventLog();
		}
	}

	/// <summary>
	/// Lists records starting just before _start_index and going backwards with wrap-around; e.g.
	/// _start_index 3 gives 2, 1, 0, 19, 18 and so on. Items[i] assumes the list was empty at the
	/// start, and any exception ends the listing silently.
	/// </summary>
	private void update_display()
	{
		try
		{
			string text;
			int index;

			for(int i=0;i<20;i++)
			{
				index = _start_index-i-1;
				if(index<0)
					index+=20;
				text = Get_Display_Text((byte)index);
				// The sentinel marks an unused slot: an "Empty" row is added and listing stops.
				if(text == "0xFFFF")
				{
					lstEventLog.Items.Add("Empty");
					return;
				}

				string myTime = clsGlobal.event_log_ram[index].Time.ToString();
				lstEventLog.Items.Add(text);
				lstEventLog.Items[i].SubItems.Add(clsGlobal.event_log_ram[index].Time.ToString());
				lstEventLog.Items[i].SubItems.Add(clsGlobal.event_log_ram[index].Date.ToString());
				for(int j=0;j<MAX_PARAM_COUNT;j++)
				{
					lstEventLog.Items[i].SubItems.Add(clsGlobal.event_log_ram[index].param[j].ToString());
				}
			}
		}
		catch
		{
		}		
	}

	/// <summary>
	/// Maps a channel ID to a text by range: IDs below AI_CHANNEL_MAX are analog inputs, 43 to 74
	/// digital inputs (minus 43), then digital outputs (minus 75). Higher IDs below 65535 get a
	/// text fetched from the device. A negative ID or any other value yields the "0xFFFF" sentinel.
	/// </summary>
	private string Get_Display_Text(byte index)
	{
		int channel_ID = clsGlobal.event_log_ram[index].channelID;

		// 43 analog in channels
		// 32 digital in channels
		if(channel_ID < 0)
			return "0xFFFF";

		if(channel_ID < clsGlobal.AI_CHANNEL_MAX)
			return clsGlobal.AnalogNonCachedArray[channel_ID].DisplayText;

		if(channel_ID >= AI_MAX && channel_ID < AI_MAX+DI_MAX)
		{
			channel_ID-=AI_MAX;
			return clsGlobal.DINonCachedArray[channel_ID].DisplayText;
		}

		if(channel_ID >=clsGlobal.AI_CHANNEL_MAX+DI_MAX && channel_ID < AI_MAX+DI_MAX+clsGlobal.DO_CHANNEL_MAX)			
		{
			channel_ID = channel_ID-AI_MAX-DI_MAX;			
			return clsGlobal.DONonCachedArray[channel_ID].DisplayText;
		}
		if(channel_ID > (43+32+clsGlobal.DO_CHANNEL_MAX) && channel_ID < 65535)
		{
			// Blocking device round trip per record; falls back to the numeric ID when no text
			// comes back.
			string disptextstr = Get_internal_str(channel_ID); 
			if (disptextstr == "") {
				disptextstr = channel_ID.ToString();
			}
			return disptextstr;
		}
		return "0xFFFF";
	}

	/// <summary>
	/// Copies a valid reply, minus its first five bytes, into ram_buff at _count*64. Packets 0 to 5
	/// copy 64 bytes and packet 6 copies 38, ending exactly at byte 422.
	/// </summary>
	private bool save_to_ram()
	{
		System.Threading.Thread.Sleep(clsGlobal.delay_test);

		byte [] input = (byte[])clsGlobal.Modbus_comm.clsComm.Input;
		if(clsGlobal.Modbus_comm.IsValidResp(input, clsGlobal.curSID) == 0)
		{
			int address = _count*64;			
			if(_count == 6)	//last packet
				Array.Copy(input, 5, ram_buff, address, 38);
			else
				Array.Copy(input, 5, ram_buff, address, 64);
			return true;
		}
		else
			return false;
	}

	/// <summary>
	/// Decodes ram_buff into 20 records of 21 bytes starting at offset 2: a channel word, one
	/// skipped byte, six time bytes (hour, minute, second, month, day, year from 2000) and six
	/// parameter words. For record 1 that is the channel at 23–24, time at 26–31 and parameters at
	/// 32–43.
	/// </summary>
	private void save_struct()
	{
		int index=0;
		_start_index = ram_buff[1];
		// A byte cannot be negative, so only values above 20 are reset to 0.
		if(_start_index >20 || _start_index<0)
			_start_index =0;
		for(int i=0;i<20;i++)
		{
			index=i*21+2;
			clsGlobal.event_log_ram[i].channelID = (short)clsTools.Bytes_to_Word16(ram_buff[index], ram_buff[index+1]);
			// A negative channel ID ends decoding; later records keep whatever they held.
			if(clsGlobal.event_log_ram[i].channelID < 0)
				return;
			index+=3;
			try
			{
				// An impossible date or time throws, and the record then keeps its previous Time
				// and Date.
				DateTime myTime  = new DateTime(2000 + ram_buff[index+5], ram_buff[index+3], ram_buff[index+4], ram_buff[index], ram_buff[index+1], ram_buff[index+2]) ;

				clsGlobal.event_log_ram[i].Time = myTime.ToShortTimeString();
				clsGlobal.event_log_ram[i].Date = myTime.ToShortDateString();
			}
			catch
			{
			}
			index+=6;
			for(int j=0;j<MAX_PARAM_COUNT;j++)
			{
				clsGlobal.event_log_ram[i].param[j] = (short)clsTools.Bytes_to_Word16(ram_buff[index], ram_buff[index+1]);
				index+= 2;
			}
		}
	}

	private void btnClose_Click(object sender, System.EventArgs e)
	{
		this.Close();
	}

	/// <summary>
	/// Writes two zero bytes at EventLog_Next and waits 500 ms on the form's thread, then empties
	/// only the list; event_log_ram is left as it was.
	/// </summary>
	private void btnClear_Click(object sender, System.EventArgs e)
	{
		clsGlobal.setting_status = 1; //Long operation
		this.btnClear.Enabled = false;
		clsGlobal.Modbus_comm.verReadWrite(clsGlobal.curSID, clsModbus.curraddr("EventLog_Next"), 2, 2, new byte[2]);
		System.Threading.Thread.Sleep(500);
		byte [] i_buf = (byte[])clsGlobal.Modbus_comm.clsComm.Input;
		this.btnClear.Enabled = true;
		lstEventLog.Items.Clear();
		clsGlobal.Tools.setting_timer(0);
		clsGlobal.setting_status= 3;
	}

	private void Read_log_setting()
	{
		// Requests the 24-byte parameter block; the handler hooked next finishes this read and
		// starts the log read.
		clsGlobal.Modbus_comm.verReadWrite(clsGlobal.curSID, clsGlobal.vtag("AlarmLog_Parameters_start"), (byte)PARAM_BYTES_LEN, 1, new byte[0]);
		clsGlobal.Modbus_comm.clsComm.OnComm+=new EventHandler(this.clsComm_OnComm_read_logsetting);
	}


	public void clsComm_OnComm_read_logsetting(Object sender, EventArgs e)
	{
		System.Threading.Thread.Sleep(100);
		byte [] i_buf = (byte[])clsGlobal.Modbus_comm.clsComm.Input;

		clsGlobal.Modbus_comm.clsComm.OnComm-= new EventHandler(this.clsComm_OnComm_read_logsetting);

		// On a missing, invalid or short reply the log is still read, using the existing column
		// names.
		if(i_buf == null || clsGlobal.Modbus_comm.IsValidResp(i_buf, clsGlobal.curSID) != 0 || i_buf.Length < 5+PARAM_BYTES_LEN)
		{
			initForm();
			Read_event_log();
			return;
		}

		Array.Copy(i_buf, 5, set_data, 0, PARAM_BYTES_LEN);
			
		for(int i=0;i<MAX_PARAM_COUNT; i++)
		{
			// Bytes 0–11 hold six alarm parameter channel words and bytes 12–23 six event ones;
			// frmLogsetting.Get_Ch_Text turns each into a name.
			clsGlobal.curAlarmLog_par[i] = frmLogsetting.Get_Ch_Text((short)clsTools.Bytes_to_Word16(set_data[i*2], set_data[i*2+1]));

		}
		for(int i=0;i<MAX_PARAM_COUNT; i++)
		{
			clsGlobal.curEventLog_par[i] = frmLogsetting.Get_Ch_Text((short)clsTools.Bytes_to_Word16(set_data[12+i*2], set_data[12+i*2+1]));
		}

		// Marks the names as loaded so later opens skip this read.
		clsGlobal.log_param_done = 1;
		System.Threading.Thread.Sleep(200);
		initForm();
		Read_event_log();
	}

	private string Get_internal_str(int ch_no)
	{
		update_prog(5);

		string str = "";
		byte [] recv_byte;

		// Combines _sub_slave in the top four bits with the word address of Alarm_String_Index;
		// e.g. sub-slave 2 and byte address 0x100 give 0x2080.
		UInt16 index = (UInt16)(((_sub_slave<<12) | (int)(clsGlobal.vtag("Alarm_String_Index")/2))&0xFFFF);
		
		// Selects ch_no's text on the device, then reads log_extra_str_len bytes of it back. Each
		// wait is a blocking Sleep, 400 to 500 ms in all.
		clsGlobal.Modbus_comm.S_Set(clsGlobal.curSID, (short)ch_no,index);//SID, Parameter_enum, value
		System.Threading.Thread.Sleep(200);

		recv_byte = (byte[])clsGlobal.Modbus_comm.clsComm.Input;

		clsGlobal.Modbus_comm.verReadWrite(clsGlobal.curSID, clsGlobal.vtag("Alarm_String_of_Index"), clsGlobal.log_extra_str_len, 1, new byte[0]); //SID_address
		System.Threading.Thread.Sleep(200);

		if(clsGlobal.Modbus_comm.clsComm.InBufferCount>0)
		{
			recv_byte = (byte[])clsGlobal.Modbus_comm.clsComm.Input;
			if(clsGlobal.Modbus_comm.IsValidResp(recv_byte, clsGlobal.curSID) == 0)
			{
				str = Get_str(recv_byte);
			}
		}
		else
		{
			// One extra 100 ms wait if nothing has arrived yet; if still nothing, the result is an
			// empty string.
			System.Threading.Thread.Sleep(100);
			if(clsGlobal.Modbus_comm.clsComm.InBufferCount>0)
			{
				recv_byte = (byte[])clsGlobal.Modbus_comm.clsComm.Input;
				if(clsGlobal.Modbus_comm.IsValidResp(recv_byte, clsGlobal.curSID) == 0)
				{
					str = Get_str(recv_byte);
				}
			}
		}

		return str;

	}

	/// <summary>
	/// Builds the text from log_extra_str_len bytes after a 3-byte prefix. Only bytes 45 to 122 and
	/// spaces are kept; everything else, including byte 44, is dropped.
	/// </summary>
	private string Get_str(byte[] recv_byte)
	{
		string str ="";
		int base_index = 3;
		for(int i=0;i<clsGlobal.log_extra_str_len;i++)
		{
			byte b = recv_byte[base_index+i];
			if((b > 44) && (b<123)) //44~123
				str += Convert.ToChar(recv_byte[base_index+i]);
			else
				if(b == 32)
				str += Convert.ToChar(recv_byte[base_index+i]);
		}
		return str;
	}

	/// <summary>
	/// Advances the bar by step and wraps to 0 instead of reaching 100-step. With step 5, 94
	/// becomes 99 and 95 becomes 0, so the bar cycles during long reads.
	/// </summary>
	private void update_prog(int step)
	{
		if(progressBar1.Value<(100-step))		
			progressBar1.Value += step;
		else
			progressBar1.Value = 0;
	}

	private void btnHelp_Click(object sender, System.EventArgs e)
	{
		Help.ShowHelp(this, helpProvider1.HelpNamespace);
	}

	private void panel1_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
	{
	
	}

	/// <summary>
	/// Builds and prints a report with only the event log section selected.
	/// </summary>
	private void print_this_form()
	{
		StoreReportString();
		frmReports allEventLogReport = new frmReports();
		allEventLogReport.ReportSectionFlags.EventLog = true;
		allEventLogReport.generate_report();
		allEventLogReport.Print_Report();
		allEventLogReport.Dispose();
	}

	private void btnPrint_Click(object sender, System.EventArgs e)
	{
		print_this_form();
	}

	private void frmEventLog_Display_KeyUp(object sender, System.Windows.Forms.KeyEventArgs e)
	{
		// Plain PrintScreen prints the report; with any modifier held, the key is left alone.
		if( e.KeyCode == Keys.PrintScreen && !e.Alt && !e.Control && !e.Shift){
			print_this_form();
			e.Handled=true;
		}
	}

	private void StoreReportString()
	{
		ReportString = frmReports.AlarmEventLogReportString(frmReports.AlarmEventSelector.Event);
	}


	/// <summary>
	/// Removes both OnComm handlers and the timer handler so the shared comm object and timer no
	/// longer call into the closed form; removing a handler that was never attached has no effect.
	/// </summary>
	private void frmEventLog_Display_Closing(object sender, System.ComponentModel.CancelEventArgs e)
	{
		time_out.Stop();
		time_out.Elapsed -= new System.Timers.ElapsedEventHandler(time_out_Elapsed);
		clsGlobal.Modbus_comm.clsComm.OnComm-= new EventHandler(this.clsComm_OnComm_eventLog);
		clsGlobal.Modbus_comm.clsComm.OnComm-= new EventHandler(this.clsComm_OnComm_read_logsetting);
		StoreReportString();
	}

}
}
