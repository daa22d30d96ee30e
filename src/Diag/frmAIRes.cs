/*
 * Shows live analog-input readings for a device in a diagnostics window and refreshes them from
 * Modbus every 1.2 s. A constructor builds one label and one text box per channel, plus a second
 * raw-value text box per channel on an H panel, and places them in one or two columns. On load,
 * channel names come either from the cached configuration or from a `clsReadAICFG` read that
 * reports progress back to this form. Each refresh sends a read and then subscribes a handler to
 * the shared `OnComm` event; the handler parses the response, fills the text boxes and
 * unsubscribes itself. Counters record subscriptions that are still waiting so that a mode change
 * or closing the form can remove them.
 */
namespace Calveria
{
	using System;
	using System.ComponentModel;
	using System.Drawing;
	using System.Threading;
	using System.Timers;
	using System.Windows.Forms;
	
	public class frmAIRes : Form
	{
		/// <summary>
		/// Number of channels shown. Every per-channel array is sized from it.
		/// </summary>
		private int AI_max_count;
		private int[] AI_res;
		private Panel panel1;
		public Label[] text_name;
		public TextBox[] txtAIRes;
		public TextBox[] txtRaw;
		private IContainer components;
		private System.Timers.Timer timer1;
        private Button btnClose;
		private GroupBox groupBox1;
		private RadioButton radProcessed;
		private RadioButton radRaw;
		/// <summary>
		/// Raw readings stored as signed 16-bit values. Each raw display routine maps these slots
		/// onto channel rows.
		/// </summary>
		private short[] AI_res_raw;
		/// <summary>
		/// Which page of the two-page raw read the next response belongs to: 0 for the first page,
		/// 1 for the second.
		/// </summary>
		private int ai_count_raw;
		/// <summary>
		/// Counts `clsComm_AI_res` subscriptions still waiting for a response. The two fields after
		/// it do the same for the raw handlers. `release_res` detaches one handler per count.
		/// </summary>
		private byte res_count;
		private byte res_count_raw;
		private byte res_count_raw_H;
        private Button btnHelp;
		/// <summary>
		/// Layout values in pixels: `lbl_base` is the first row's y in the two-column layout,
		/// `lbl_base_H` is the first row's y on an H panel, and `lbl_W` is the row pitch.
		/// </summary>
		private short lbl_base;
		private short lbl_base_H;
		private short lbl_W;
		private short txtbox_w;
		private short txtbox_h;
		private HelpProvider helpProvider1;
		private ProgressBar progressBar1;
		/// <summary>
		/// When nonzero, channel names are already available, so labels get their text while they
		/// are built.
		/// </summary>
		private byte AI_DisplayText_read;
		/// <summary>
		/// Display mode: 1 for raw, 0 for processed. On an H panel it instead toggles on every
		/// timer tick.
		/// </summary>
		private byte bRaw;
		private Label lbl_raw_value;
		private Label lbl_pro_value;

		public frmAIRes()
		{
			this.AI_max_count = clsGlobal.AI_CHANNEL_MAX;
			this.AI_res = new int[clsGlobal.AI_CHANNEL_MAX];
			this.AI_res_raw = new short[clsGlobal.AI_CHANNEL_MAX];
			ai_count_raw = 0;
			res_count = 0;
			res_count_raw = 0;
			res_count_raw_H = 0;
			lbl_base = 16;
			lbl_base_H = 26;
			lbl_W = 24;
			txtbox_w = 64;
			txtbox_h = 22;
			AI_DisplayText_read = 0;
			bRaw = 0;
			this.InitializeComponent();
			init_form();
		}
		
		public frmAIRes(byte init_text)
		{
			this.AI_max_count = clsGlobal.AI_CHANNEL_MAX;
			this.AI_res = new int[clsGlobal.AI_CHANNEL_MAX];
			this.AI_res_raw = new short[clsGlobal.AI_CHANNEL_MAX];
			ai_count_raw = 0;
			res_count = 0;
			res_count_raw = 0;
			res_count_raw_H = 0;
			lbl_base = 16;
			lbl_base_H = 26;
			lbl_W = 24;
			txtbox_w = 64;
			txtbox_h = 22;
			AI_DisplayText_read = 0;
			bRaw = 0;
			this.InitializeComponent();
			// Set after `InitializeComponent` but before `init_form`, so the labels built there
			// get their names at once.
			AI_DisplayText_read = init_text;
			init_form();
		}

		private void init_form()
		{
			this.Icon = clsGlobal.main_form.Icon;
			this.helpProvider1.HelpNamespace = clsGlobal.AppexePath + "help/Diagnostics___Analog_Inputs.html";
			this.SuspendLayout();
			if (clsGlobal.isHPanel())
			{
				init_H();
				this.ResumeLayout();
				return;
			}
			this.lbl_pro_value.Visible = false;
			this.lbl_raw_value.Visible = false;
			this.text_name = new Label[this.AI_max_count];
			this.txtAIRes = new TextBox[this.AI_max_count];
			// Channels in the first half go in the left column and the rest in the right column,
			// each starting at row 0. For example, with `lbl_base` 16 and `lbl_W` 24, row 3 sits
			// at y 16 + 24*3 = 88.
			for (int i = 0; i < this.AI_max_count; i++)
			{
				this.text_name[i] = new Label();
				this.txtAIRes[i] = new TextBox();
				if (i < this.AI_max_count / 2)
				{
					this.text_name[i].Location = new Point((int)this.lbl_base, (int)(this.lbl_W * (short)i + this.lbl_base));
					this.txtAIRes[i].Location = new Point(240, (int)(this.lbl_W * (short)i + this.lbl_base));
				}
				else
				{
					this.text_name[i].Location = new Point(316, (int)(this.lbl_base + this.lbl_W * ((short)i - (short)(this.AI_max_count / 2))));
					this.txtAIRes[i].Location = new Point(540, (int)(this.lbl_W * ((short)i - (short)(this.AI_max_count / 2)) + this.lbl_base));
				}
				this.text_name[i].Size = new Size(112, (int)this.lbl_W);
				this.text_name[i].AutoSize = true;
				if (AI_DisplayText_read != 0)
				{
					this.text_name[i].Text = string.Concat((int)clsGlobal.AnalogNonCachedArray[i].ChannelID + 1, ".  ", clsGlobal.AnalogNonCachedArray[i].DisplayText);
				}
				this.txtAIRes[i].Size = new Size((int)this.txtbox_w, (int)this.txtbox_h);
				this.panel1.Controls.Add(this.text_name[i]);
				this.panel1.Controls.Add(this.txtAIRes[i]);
			}
			this.ResumeLayout();
		}

		/// <summary>
		/// Builds a single column starting at y 26, with a raw text box at x 400 beside each
		/// processed box. The display-option group is hidden because this mode alternates raw and
		/// processed reads by itself.
		/// </summary>
		private void init_H()
		{
			this.groupBox1.Visible = false;
			this.text_name = new Label[this.AI_max_count];
			this.txtAIRes = new TextBox[this.AI_max_count];
			this.txtRaw = new TextBox[this.AI_max_count];
			for (int i = 0; i < this.AI_max_count; i++)
			{
				this.text_name[i] = new Label();
				this.txtAIRes[i] = new TextBox();
				this.text_name[i].Location = new Point((int)this.lbl_base, (int)(this.lbl_W * (short)i + this.lbl_base_H));
				this.txtAIRes[i].Location = new Point(240, (int)(this.lbl_W * (short)i + this.lbl_base_H));
				this.text_name[i].Size = new Size(112, (int)this.lbl_W);
				this.text_name[i].AutoSize = true;
				if (AI_DisplayText_read != 0)
				{
					this.text_name[i].Text = string.Concat((int)clsGlobal.AnalogNonCachedArray[i].ChannelID + 1, ".  ", clsGlobal.AnalogNonCachedArray[i].DisplayText);
				}
				this.txtAIRes[i].Size = new Size((int)this.txtbox_w, (int)this.txtbox_h);
				this.panel1.Controls.Add(this.text_name[i]);
				this.panel1.Controls.Add(this.txtAIRes[i]);
			}
			for (int j = 0; j < this.AI_max_count; j++)
			{
				this.txtRaw[j] = new TextBox();
				this.txtRaw[j].Location = new Point(400, (int)(this.lbl_base_H + this.lbl_W * (short)j));
				this.txtRaw[j].Size = new Size((int)this.txtbox_w, (int)this.txtbox_h);
				this.panel1.Controls.Add(this.txtRaw[j]);
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && this.components != null)
			{
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.panel1 = new Panel();
			this.lbl_raw_value = new Label();
			this.lbl_pro_value = new Label();
			this.progressBar1 = new ProgressBar();
			this.btnHelp = new Button();
			this.groupBox1 = new GroupBox();
			this.radProcessed = new RadioButton();
			this.radRaw = new RadioButton();
			this.btnClose = new Button();
			this.timer1 = new System.Timers.Timer();
			this.helpProvider1 = new HelpProvider();
			this.panel1.SuspendLayout();
			this.groupBox1.SuspendLayout();
			((ISupportInitialize)this.timer1).BeginInit();
			base.SuspendLayout();
			this.panel1.AutoScroll = true;
			this.panel1.Controls.Add(this.lbl_raw_value);
			this.panel1.Controls.Add(this.lbl_pro_value);
			this.panel1.Controls.Add(this.progressBar1);
			this.panel1.Controls.Add(this.btnHelp);
			this.panel1.Controls.Add(this.groupBox1);
			this.panel1.Controls.Add(this.btnClose);
			this.panel1.Dock = DockStyle.Fill;
			this.panel1.Location = new Point(0, 0);
			this.panel1.Name = "panel1";
			this.panel1.Size = new Size(808, 598);
			this.panel1.TabIndex = 0;
			this.lbl_raw_value.Font = new Font("Microsoft Sans Serif", 8.25f, FontStyle.Regular, GraphicsUnit.Point, 0);
			this.lbl_raw_value.Location = new Point(400, 8);
			this.lbl_raw_value.Name = "lbl_raw_value";
			this.lbl_raw_value.Size = new Size(88, 16);
			this.lbl_raw_value.TabIndex = 10;
			this.lbl_raw_value.Text = "Raw Value";
			this.lbl_pro_value.Font = new Font("Microsoft Sans Serif", 8.25f, FontStyle.Regular, GraphicsUnit.Point, 0);
			this.lbl_pro_value.Location = new Point(232, 8);
			this.lbl_pro_value.Name = "lbl_pro_value";
			this.lbl_pro_value.Size = new Size(96, 16);
			this.lbl_pro_value.TabIndex = 9;
			this.lbl_pro_value.Text = "Processed Value";
			this.progressBar1.Dock = DockStyle.Bottom;
			this.progressBar1.Location = new Point(0, 582);
			this.progressBar1.Name = "progressBar1";
			this.progressBar1.Size = new Size(808, 16);
			this.progressBar1.TabIndex = 8;
			this.btnHelp.Font = new Font("Microsoft Sans Serif", 8.25f, FontStyle.Bold, GraphicsUnit.Point, 0);
			this.btnHelp.Location = new Point(720, 544);
            this.btnHelp.Name = "btnHelp";
            this.btnHelp.Size = new Size(80, 32);
			this.btnHelp.TabIndex = 7;
			this.btnHelp.Text = "&Help";
            this.btnHelp.Click += new EventHandler(btnHelp_Click);
			this.groupBox1.Controls.Add(this.radProcessed);
			this.groupBox1.Controls.Add(this.radRaw);
			this.groupBox1.Location = new Point(8, 536);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new Size(360, 40);
			this.groupBox1.TabIndex = 5;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "Display_option";
			this.groupBox1.Enter += new EventHandler(this.groupBox1_Enter);
			this.radProcessed.Checked = true;
			this.radProcessed.Location = new Point(200, 16);
			this.radProcessed.Name = "radProcessed";
			this.radProcessed.Size = new Size(152, 16);
			this.radProcessed.TabIndex = 1;
			this.radProcessed.TabStop = true;
			this.radProcessed.Text = "Processed Value";
			this.radProcessed.CheckedChanged += new EventHandler(this.radProcessed_CheckedChanged);
			this.radRaw.Location = new Point(80, 16);
			this.radRaw.Name = "radRaw";
			this.radRaw.Size = new Size(104, 16);
			this.radRaw.TabIndex = 0;
			this.radRaw.Text = "Raw Value";
			this.radRaw.CheckedChanged += new EventHandler(this.radRaw_CheckedChanged);
			this.btnClose.Enabled = false;
			this.btnClose.Font = new Font("Microsoft Sans Serif", 8.25f, FontStyle.Bold, GraphicsUnit.Point, 0);
			this.btnClose.Location = new Point(632, 544);
			this.btnClose.Name = "btnClose";
			this.btnClose.Size = new Size(80, 32);
			this.btnClose.TabIndex = 2;
			this.btnClose.Text = "&Close";
			this.btnClose.Click += new EventHandler(this.btnClose_Click);
			this.timer1.Interval = 1200.0;
			this.timer1.SynchronizingObject = this;
			this.timer1.Elapsed += new ElapsedEventHandler(this.timer1_Elapsed);
			base.AutoScaleBaseSize = new Size(7, 15);
			base.AutoScroll = true;
			base.ClientSize = new Size(808, 598);
			base.Controls.Add(this.panel1);
			this.Font = new Font("Microsoft Sans Serif", 9.75f, FontStyle.Bold, GraphicsUnit.Point, 0);
			base.MaximizeBox = false;
			base.MinimizeBox = false;
			base.Name = "frmAIRes";
			this.helpProvider1.SetShowHelp(this, true);
			base.StartPosition = FormStartPosition.CenterScreen;
			this.Text = "Diagnostics - Analog Inputs";
			base.TopMost = true;
			base.Load += new EventHandler(this.frmAIRes_Load);
			base.Closed += new EventHandler(this.frmAIRes_Closed);
			this.panel1.ResumeLayout(false);
			this.groupBox1.ResumeLayout(false);
			((ISupportInitialize)this.timer1).EndInit();
			base.ResumeLayout(false);
		}

		/// <summary>
		/// If the device is offline, only the names are shown and no reads start. If names are
		/// already known, polling starts at once. Otherwise `clsReadAICFG` loads the configuration
		/// first and `read_all` starts polling when it finishes.
		/// </summary>
		private void frmAIRes_Load(object sender, EventArgs e)
		{
			if (MainForm._set_offline != 1)
			{
				if ((AI_DisplayText_read == 1 || clsGlobal.log_text_done == 1 || clsGlobal.log_text_only == 1))
				{
					update_display_text();
					this.GetAIRes();
					this.timer1.Enabled = true;
					this.btnClose.Enabled = true;
				}
				else
				{
					clsReadAICFG.NotifyDelegate notifyDelegate = new clsReadAICFG.NotifyDelegate(this.read_one);
					clsReadAICFG.NotifyDelegate1 notifyDelegate1 = new clsReadAICFG.NotifyDelegate1(this.read_all);
					clsReadAICFG _clsReadAICFG = new clsReadAICFG(notifyDelegate, notifyDelegate1, 1);
					_clsReadAICFG.Request_AI_CFG_NCA();
				}
			}
			else
			{
				update_display_text();
				this.btnClose.Enabled = true;
			}
		}
		
		/// <summary>
		/// Sends the read before subscribing. The handler removes itself after the first response,
		/// so each call pairs one request with one handler invocation.
		/// </summary>
		private void GetAIRes()
		{
			uint addr  = clsModbus.curraddr("AI_Result_start");
			clsGlobal.Modbus_comm.verReadWrite(clsGlobal.curSID, addr, (byte)clsGlobal.AnalogByteLen, 1, new byte[0]);
			clsGlobal.Modbus_comm.clsComm.OnComm += new EventHandler(this.clsComm_AI_res);
			res_count += 1;
		}
		
		/// <summary>
		/// Caps progress at 95 so the bar only reaches 100 when `read_all` reports completion.
		/// </summary>
		private void read_one()
		{
			if (this.progressBar1.Value < 95)
			{
				this.progressBar1.Value += 5;
			}
		}
		
		private void read_all()
		{
			this.progressBar1.Value = 100;
			this.update_display_text();
			this.GetAIRes();
			this.progressBar1.Visible = false;
			this.btnClose.Enabled = true;
			this.timer1.Enabled = true;
		}
		
		/// <summary>
		/// A raw read takes two requests. The first response (page 0) is parsed and shown, then a
		/// second read at offset 64 is sent. The handler stays subscribed, so that second response
		/// comes back here with `ai_count_raw` set to 1, after which the handler detaches. The
		/// display is refreshed after each page.
		/// </summary>
		private void clsComm_AI_Raw_res(object sender, EventArgs e)
		{
			this.update_res_raw();
			this.update_display_raw();
			if (this.ai_count_raw != 1)
			{
				this.ai_count_raw = this.ai_count_raw + 1;
				uint addr = clsModbus.curraddr("_Raw_A2D_Data_start") + 64;
				clsGlobal.Modbus_comm.verReadWrite(clsGlobal.curSID, addr, 22, 1, new byte[0]);
			}
			else
			{
				clsGlobal.Modbus_comm.clsComm.OnComm -= new EventHandler(this.clsComm_AI_Raw_res);
				this.res_count_raw -= 1;
			}
		}
		
		private void clsComm_AI_res(object sender, EventArgs e)
		{
			this.update_res();
			this.update_display();
			clsGlobal.Modbus_comm.clsComm.OnComm -= new EventHandler(this.clsComm_AI_res);
			this.res_count -= 1;
		}
		
		/// <summary>
		/// Page 0 fills slots 0–31 and page 1 fills slots 32 to `AI_CHANNEL_MAX`−1. Both take two
		/// bytes per value, starting at response byte 5. An invalid response leaves the previous
		/// values unchanged.
		/// </summary>
		private void update_res_raw()
		{
			int first_page_count = 32;
			Thread.Sleep(clsGlobal.delay_test);
			byte[] input = (byte[])clsGlobal.Modbus_comm.clsComm.Input;
			if (clsGlobal.Modbus_comm.IsValidResp(input, clsGlobal.curSID) == 0)
			{
				switch (this.ai_count_raw)
				{
					case 0:
					{
						for (int i = 0; i < first_page_count; i++)
						{
							int pos = i * 2 + 5;
							this.AI_res_raw[i] = (short)clsTools.Bytes_to_Word16(input[pos], input[pos + 1]);
						}
						break;
					}
					case 1:
					{
						for (int j = first_page_count; j < clsGlobal.AI_CHANNEL_MAX; j++)
						{
							int pos = (j - first_page_count) * 2 + 5;
							this.AI_res_raw[j] = (short)clsTools.Bytes_to_Word16(input[pos], input[pos + 1]);
						}
						break;
					}
				}
			}
		}
		
		/// <summary>
		/// Each channel gets a 4-byte value starting after the 3-byte Modbus read header. For
		/// example, channel 2 reads bytes 11–14.
		/// </summary>
		private void update_res()
		{
			int result_size = 4;
			Thread.Sleep(clsGlobal.delay_test);
			byte[] input = (byte[])clsGlobal.Modbus_comm.clsComm.Input;
			if (clsGlobal.Modbus_comm.IsValidResp(input, clsGlobal.curSID) == 0)
			{
				for (int i = 0; i < clsGlobal.AI_CHANNEL_MAX; i++)
				{
					int pos = i * result_size + 3;
					this.AI_res[i] = (int)clsTools.Bytes_to_Word32(input[pos], input[pos + 1], input[pos + 2], input[pos + 3]);
				}
			}
		}
		
		private void update_display_text()
		{
			for (int i = 0; i < this.AI_max_count; i++)
			{
				this.text_name[i].Text = string.Concat((int)clsGlobal.AnalogNonCachedArray[i].ChannelID + 1, ".  ", clsGlobal.AnalogNonCachedArray[i].DisplayText);
			}
		}
		
		private void update_display()
		{
			for (int i = 0; i < this.AI_max_count; i++)
			{
				this.txtAIRes[i].Text = (this.AI_res[i]).ToString();
			}
		}
		
		/// <summary>
		/// Maps raw slots to rows. Rows 0–16 show slots 12–28, and row 17 shows slot 30. Rows
		/// 18–20, 22–24, 26–28 and 30–32 show slots 0–2, 3–5, 6–8 and 9–11. Rows 21, 25, 29 and
		/// those above 32 show "N/A".
		/// </summary>
		private void update_display_raw()
		{
			for (int i = 0; i < this.AI_max_count; i++)
			{
				if (i >= 18)
				{
					if (i >= 18 && i < 21)
					{
						this.txtAIRes[i].Text = (this.AI_res_raw[i - 18]).ToString();
					}
					if (i >= 22 && i < 25)
					{
						this.txtAIRes[i].Text = (this.AI_res_raw[i - 19]).ToString();
					}
					if (i >= 26 && i < 29)
					{
						this.txtAIRes[i].Text = (this.AI_res_raw[i - 20]).ToString();
					}
					if (i >= 30 && i < 33)
					{
						this.txtAIRes[i].Text = (this.AI_res_raw[i - 21]).ToString();
					}
					if (i == 21 || i == 25 || i == 29 || i > 32)
					{
						this.txtAIRes[i].Text = "N/A";
					}
				}
				else if (i != 17)
				{
					this.txtAIRes[i].Text = (this.AI_res_raw[i + 12]).ToString();
				}
				else
				{
					this.txtAIRes[i].Text = (this.AI_res_raw[i + 13]).ToString();
				}
			}
		}
		
		/// <summary>
		/// `SynchronizingObject` is set to this form, so this runs on the UI thread. It first calls
		/// `setting_timer(0)` on `clsGlobal.Tools`. On an H panel it alternates a processed read
		/// and a raw read on each tick. Otherwise it follows the radio selection held in `bRaw`.
		/// </summary>
		private void timer1_Elapsed(object sender, ElapsedEventArgs e)
		{
			clsGlobal.Tools.setting_timer(0);
			if (clsGlobal.isHPanel())
			{
				if (this.bRaw != 1)
				{
					bRaw = 1;
					this.GetAIRes();
				}
				else
				{
					bRaw = 0;
					this.GetAIRes_Raw_H();
				}
			}
			else if (this.bRaw != 0)
			{
				this.GetAIRes_Raw();
			}
			else
			{
				this.GetAIRes();
			}
		}
		
		/// <summary>
		/// Resets the page index so that the first response is parsed as page 0.
		/// </summary>
		private void GetAIRes_Raw()
		{
			this.ai_count_raw = 0;
			uint addr  = clsModbus.curraddr("_Raw_A2D_Data_start");
			clsGlobal.Modbus_comm.verReadWrite(clsGlobal.curSID, addr, 64, 1, new byte[0]);
			clsGlobal.Modbus_comm.clsComm.OnComm += new EventHandler(this.clsComm_AI_Raw_res);
			this.res_count_raw += 1;
		}
		
		/// <summary>
		/// The timer is stopped before handlers are released, so no new request can subscribe again
		/// afterwards.
		/// </summary>
		private void frmAIRes_Closed(object sender, EventArgs e)
		{
			this.timer1.Enabled = false;
			this.release_res();
			this.timer1.Dispose();
		}

		/// <summary>
		/// Removes each handler once for every subscription its counter records as still waiting. A
		/// counter of zero removes nothing.
		/// </summary>
		private void release_res()
		{
			if (this.res_count != 0)
			{
				for (int i = 0; i < this.res_count; i++)
				{
					clsGlobal.Modbus_comm.clsComm.OnComm -= new EventHandler(this.clsComm_AI_res);
				}
			}
			if (this.res_count_raw != 0)
			{
				for (int j = 0; j < this.res_count_raw; j++)
				{
					clsGlobal.Modbus_comm.clsComm.OnComm -= new EventHandler(this.clsComm_AI_Raw_res);
				}
			}
			if (this.res_count_raw_H != 0)
			{
				for (int k = 0; k < this.res_count_raw_H; k++)
				{
					clsGlobal.Modbus_comm.clsComm.OnComm -= new EventHandler(this.clsComm_AI_Raw_res_H);
				}
			}
		}
		
		private void btnClose_Click(object sender, EventArgs e)
		{
			this.Close();
		}
		
		/// <summary>
		/// Both radio handlers derive `bRaw` from `radRaw.Checked`, so they agree whichever one
		/// fires. They then detach waiting handlers so that the next tick starts cleanly in the
		/// chosen mode.
		/// </summary>
		private void radRaw_CheckedChanged(object sender, EventArgs e)
		{
			if (!this.radRaw.Checked)
			{
				this.bRaw = 0;
			}
			else
			{
				this.bRaw = 1;
			}
			this.release_res();
		}
		
		private void radProcessed_CheckedChanged(object sender, EventArgs e)
		{
			if (!this.radRaw.Checked)
			{
				this.bRaw = 0;
			}
			else
			{
				this.bRaw = 1;
			}
			this.release_res();
		}
		
		private void groupBox1_Enter(object sender, EventArgs e)
		{
		}

        private void btnHelp_Click(object sender, EventArgs e)
        {
            Help.ShowHelp(this, this.helpProvider1.HelpNamespace);
        }

		private void btnPrint_Click(object sender, EventArgs e)
		{
		}
		
		/// <summary>
		/// Reads all raw values in one request. Unlike the two-page non-H read, there is no second
		/// page.
		/// </summary>
		private void GetAIRes_Raw_H()
		{
			uint addr = clsModbus.curraddr("_Raw_A2D_Data_start");
			clsGlobal.Modbus_comm.verReadWrite(clsGlobal.curSID, addr, 46, 1, new byte[0]);
			clsGlobal.Modbus_comm.clsComm.OnComm += new EventHandler(this.clsComm_AI_Raw_res_H);
			this.res_count_raw_H += 1;
		}
		
		private void clsComm_AI_Raw_res_H(object sender, EventArgs e)
		{
			this.update_res_raw_H();
			this.update_display_raw_H();
			clsGlobal.Modbus_comm.clsComm.OnComm -= new EventHandler(this.clsComm_AI_Raw_res_H);
			this.res_count_raw_H -= 1;
		}
		
		/// <summary>
		/// Waits a fixed 100 ms before reading the input buffer. It then takes two bytes per
		/// channel from byte 5 onward.
		/// </summary>
		private void update_res_raw_H()
		{
			Thread.Sleep(100);
			byte[] input = (byte[])clsGlobal.Modbus_comm.clsComm.Input;
			if (clsGlobal.Modbus_comm.IsValidResp(input, clsGlobal.curSID) == 0)
			{
				for (int i = 0; i < clsGlobal.AI_CHANNEL_MAX; i++)
				{
					int pos = i * 2 + 5;
					this.AI_res_raw[i] = (short)clsTools.Bytes_to_Word16(input[pos], input[pos + 1]);
				}
			}
		}
		
		/// <summary>
		/// Rows 0–9 show slots 6–15. Rows 10–12 show slots 0–2 and rows 14–16 show slots 3–5. Row
		/// 13 and rows above 16 show "N/A".
		/// </summary>
		private void update_display_raw_H()
		{
			for (int i = 0; i < this.AI_max_count; i++)
			{
				if (i >= 10)
				{
					if (i >= 10 && i < 13)
					{
						this.txtRaw[i].Text = (this.AI_res_raw[i - 10]).ToString();
					}
					if (i >= 14 && i < 17)
					{
						this.txtRaw[i].Text = (this.AI_res_raw[i - 11]).ToString();
					}
					if (i == 13 || i > 16)
					{
						this.txtRaw[i].Text = "N/A";
					}
				}
				else
				{
					this.txtRaw[i].Text = (this.AI_res_raw[i + 6]).ToString();
				}
			}
		}
	}
}
