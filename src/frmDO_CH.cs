/*
 * Edits the display text of the digital output channels held in clsGlobal.DO_CH_Array, indexed 0
 * to 31 and shown to the user as 1 to 32. On load, unless offline, it either has clsDO_CH read the
 * channel data, with prog_notify stepping the bar and DO_Read_Finish showing channel 0, or shows
 * channel 0 at once. Prev, Next and Go to move cur_chno through updateDisplayScreen. Apply may
 * store the trimmed text, then starts a write through a new clsDO_CH whose finish callback hides
 * the bar. setting_status becomes 1 when a write starts and 3 when a read or write ends.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Calveria
{
	public class frmDO_CH : Form
	{
		/// <summary>
		/// Zero-based index of the channel on screen; Apply writes this channel, and Prev/Next
		/// start from it when the Go to box does not parse.
		/// </summary>
		private byte cur_chno;
		private Panel panel1;

		private TextBox txtDisplayText;

		private TextBox txtChannelNo;

		private Label label3;

		private Label label2;

		private Label label4;

		private Panel panel2;

		private Button btnGoto;

		private TextBox txtChannelNo_Goto;

		private Button btnPrev;

		private Button btnNext;

		private Panel panel3;

		private Button btnHelp;

		private Button btnClose;

		private Button btnApply;

		private Button btnPrint;

		private Button btnRefresh;

		private HelpProvider helpProvider1;

		private ProgressBar DO_prog;

		private clsDO_CH.NotifyDelegate d;

		private clsDO_CH.Finish_DO_CH d1;

		private clsDO_CH ReadDO;

		public clsDO_CH WriteDO;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private Container components = null;

		public frmDO_CH()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			helpProvider1.HelpNamespace = clsGlobal.AppexePath + "help/Digital_Output_Channel.html";
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (!(components == null))
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			panel1 = new Panel();
			txtDisplayText = new TextBox();
			txtChannelNo = new TextBox();
			label3 = new Label();
			label2 = new Label();
			label4 = new Label();
			panel2 = new Panel();
			btnGoto = new Button();
			txtChannelNo_Goto = new TextBox();
			btnPrev = new Button();
			btnNext = new Button();
			panel3 = new Panel();
			btnHelp = new Button();
			btnClose = new Button();
			btnApply = new Button();
			btnPrint = new Button();
			btnRefresh = new Button();
			helpProvider1 = new HelpProvider();
			DO_prog = new ProgressBar();
			panel1.SuspendLayout();
			panel2.SuspendLayout();
			panel3.SuspendLayout();
			SuspendLayout();
			// 
			// panel1
			// 
			panel1.BorderStyle = BorderStyle.Fixed3D;
			panel1.Controls.Add(txtDisplayText);
			panel1.Controls.Add(txtChannelNo);
			panel1.Controls.Add(label3);
			panel1.Controls.Add(label2);
			panel1.Controls.Add(label4);
			panel1.Location = new Point(48, 16);
			panel1.Name = "panel1";
			panel1.Size = new Size(416, 148);
			panel1.TabIndex = 74;
			// 
			// txtDisplayText
			// 
			txtDisplayText.BackColor = Color.FromArgb(255, 192, 192);
			txtDisplayText.Font = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Bold, GraphicsUnit.Point, 0);
			txtDisplayText.ForeColor = Color.Black;
			txtDisplayText.Location = new Point(115, 92);
			txtDisplayText.MaxLength = 21;
			txtDisplayText.Name = "txtDisplayText";
			txtDisplayText.Size = new Size(279, 26);
			txtDisplayText.TabIndex = 1;
			txtDisplayText.Text = "";
			txtDisplayText.TextChanged += new EventHandler(LengthLimitedTextBox_Changed);
			// 
			// txtChannelNo
			// 
			txtChannelNo.BackColor = Color.FromArgb(255, 192, 192);
			txtChannelNo.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold, GraphicsUnit.Point, 0);
			txtChannelNo.Location = new Point(115, 55);
			txtChannelNo.MaxLength = 3;
			txtChannelNo.Name = "txtChannelNo";
			txtChannelNo.Size = new Size(279, 23);
			txtChannelNo.TabIndex = 0;
			txtChannelNo.Text = "";
			// 
			// label3
			// 
			label3.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold, GraphicsUnit.Point, 0);
			label3.Location = new Point(10, 92);
			label3.Name = "label3";
			label3.Size = new Size(96, 28);
			label3.TabIndex = 67;
			label3.Text = "Display Text";
			// 
			// label2
			// 
			label2.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold, GraphicsUnit.Point, 0);
			label2.Location = new Point(10, 55);
			label2.Name = "label2";
			label2.Size = new Size(96, 28);
			label2.TabIndex = 65;
			label2.Text = "Channel  ID";
			// 
			// label4
			// 
			label4.BackColor = Color.FromArgb(192, 192, 255);
			label4.Dock = DockStyle.Top;
			label4.Font = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Bold, GraphicsUnit.Point, 0);
			label4.Location = new Point(0, 0);
			label4.Name = "label4";
			label4.Size = new Size(412, 28);
			label4.TabIndex = 0;
			label4.Text = "  Channel Text";
			label4.TextAlign = ContentAlignment.MiddleLeft;
			// 
			// panel2
			// 
			panel2.Anchor = (AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
			panel2.Controls.Add(btnGoto);
			panel2.Controls.Add(txtChannelNo_Goto);
			panel2.Controls.Add(btnPrev);
			panel2.Controls.Add(btnNext);
			panel2.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold, GraphicsUnit.Point, 0);
			panel2.Location = new Point(56, 184);
			panel2.Name = "panel2";
			panel2.Size = new Size(368, 47);
			panel2.TabIndex = 75;
			// 
			// btnGoto
			// 
			btnGoto.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold, GraphicsUnit.Point, 0);
			btnGoto.Location = new Point(163, 9);
			btnGoto.Name = "btnGoto";
			btnGoto.Size = new Size(96, 37);
			btnGoto.TabIndex = 15;
			btnGoto.Text = "&Go to ...";
			btnGoto.Click += new EventHandler(btnGoto_Click);
			// 
			// txtChannelNo_Goto
			// 
			txtChannelNo_Goto.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold, GraphicsUnit.Point, 0);
			txtChannelNo_Goto.Location = new Point(269, 18);
			txtChannelNo_Goto.Name = "txtChannelNo_Goto";
			txtChannelNo_Goto.Size = new Size(57, 23);
			txtChannelNo_Goto.TabIndex = 12;
			txtChannelNo_Goto.Text = "1";
			// 
			// btnPrev
			// 
			btnPrev.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold, GraphicsUnit.Point, 0);
			btnPrev.Location = new Point(10, 9);
			btnPrev.Name = "btnPrev";
			btnPrev.Size = new Size(67, 37);
			btnPrev.TabIndex = 9;
			btnPrev.Text = "&Prev";
			btnPrev.Click += new EventHandler(btnPrev_Click);
			// 
			// btnNext
			// 
			btnNext.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold, GraphicsUnit.Point, 0);
			btnNext.Location = new Point(86, 9);
			btnNext.Name = "btnNext";
			btnNext.Size = new Size(68, 37);
			btnNext.TabIndex = 14;
			btnNext.Text = "&Next";
			btnNext.Click += new EventHandler(btnNext_Click);
			// 
			// panel3
			// 
			panel3.Anchor = (AnchorStyles.Bottom | AnchorStyles.Right);
			panel3.Controls.Add(btnHelp);
			panel3.Controls.Add(btnClose);
			panel3.Controls.Add(btnApply);
			panel3.Location = new Point(256, 248);
			panel3.Name = "panel3";
			panel3.Size = new Size(268, 47);
			panel3.TabIndex = 76;
			// 
			// btnHelp
			// 
			btnHelp.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold, GraphicsUnit.Point, 0);
			btnHelp.Location = new Point(182, 9);
			btnHelp.Name = "btnHelp";
			btnHelp.Size = new Size(77, 37);
			btnHelp.TabIndex = 8;
			btnHelp.Text = "&Help";
			btnHelp.Click += new EventHandler(btnHelp_Click);
			// 
			// btnClose
			// 
			btnClose.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold, GraphicsUnit.Point, 0);
			btnClose.Location = new Point(96, 9);
			btnClose.Name = "btnClose";
			btnClose.Size = new Size(77, 37);
			btnClose.TabIndex = 1;
			btnClose.Text = "&Close";
			btnClose.Click += new EventHandler(btnClose_Click);
			// 
			// btnApply
			// 
			btnApply.Enabled = false;
			btnApply.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold, GraphicsUnit.Point, 0);
			btnApply.Location = new Point(10, 9);
			btnApply.Name = "btnApply";
			btnApply.Size = new Size(76, 37);
			btnApply.TabIndex = 0;
			btnApply.Text = "&Apply";
			btnApply.Click += new EventHandler(btnApply_Click);
			// 
			// btnPrint
			// 
			btnPrint.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold, GraphicsUnit.Point, 0);
			btnPrint.Location = new Point(56, 256);
			btnPrint.Name = "btnPrint";
			btnPrint.Size = new Size(86, 36);
			btnPrint.TabIndex = 88;
			btnPrint.Text = "Print";
			// 
			// btnRefresh
			// 
			btnRefresh.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold, GraphicsUnit.Point, 0);
			btnRefresh.Location = new Point(152, 256);
			btnRefresh.Name = "btnRefresh";
			btnRefresh.Size = new Size(96, 36);
			btnRefresh.TabIndex = 87;
			btnRefresh.Text = "&Refresh";
			// 
			// DO_prog
			// 
			DO_prog.Dock = DockStyle.Bottom;
			DO_prog.Location = new Point(0, 309);
			DO_prog.Name = "DO_prog";
			DO_prog.Size = new Size(536, 19);
			DO_prog.TabIndex = 89;
			// 
			// frmDO_CH
			// 
			AutoScaleBaseSize = new Size(6, 15);
			ClientSize = new Size(536, 328);
			Controls.Add(DO_prog);
			Controls.Add(btnPrint);
			Controls.Add(btnRefresh);
			Controls.Add(panel3);
			Controls.Add(panel2);
			Controls.Add(panel1);
			Name = "frmDO_CH";
			Text = "Digital Output Channel";
			Load += new EventHandler(frmDO_CH_Load);
			panel1.ResumeLayout(false);
			panel2.ResumeLayout(false);
			panel3.ResumeLayout(false);
			ResumeLayout(false);
		}

		private void btnClose_Click(object sender, EventArgs e)
		{
			Close();
		}

		private void btnApply_Click(object sender, EventArgs e)
		{
			// Skipped only when the app is set offline and there is no connection.
			if (MainForm._set_offline != 1 || clsGlobal._connect > 0)
			{
				clsGlobal.setting_status = 1;
				btnApply.Enabled = false;
				byte ChannlNo = cur_chno;
				DO_prog.Value = 0;
				DO_prog.Visible = true;
				UpdateRam(ChannlNo);
				UpdatePanel(ChannlNo);
			}
		}

		private void UpdateRam(byte ChannlNo)
		{
			// Otherwise the array keeps its old text, but UpdatePanel still starts the write.
			if (clsGlobal.secu_level > 0 || clsGlobal._connect == 0)
			{
				clsGlobal.DO_CH_Array[ChannlNo].DisplayText = txtDisplayText.Text.Trim();
			}
		}

		private void UpdatePanel(byte ChannlNo)
		{
			cur_chno = ChannlNo;
			clsDO_CH.Write_Finish finish = DO_Write_Finish;
			WriteDO = new clsDO_CH(finish);
			WriteDO.Write_DO_CH(ChannlNo);
		}

		private void DO_Write_Finish()
		{
			DO_prog.Value = 100;
			DO_prog.Visible = false;
			clsGlobal.setting_status = 3;
		}

		private void btnHelp_Click(object sender, EventArgs e)
		{
			Help.ShowHelp(this, helpProvider1.HelpNamespace);
		}

		public void updateDisplayScreen(byte ChannelNo)
		{
			cur_chno = ChannelNo;
			// The shown number is one-based: index 4 shows "5".
			txtChannelNo.Text = (ChannelNo + 1).ToString();
			txtDisplayText.Text = clsGlobal.DO_CH_Array[ChannelNo].DisplayText;
		}

		private void btnNext_Click(object sender, EventArgs e)
		{
			btnApply.Enabled = true;
			int parsedNo;
			// A parsable Go to box, not cur_chno, sets the start: "7" gives index 6, Next moves to
			// 7 and shows "8". "0" casts to 255, fails the bound, and nothing moves; at index 31
			// Next stops.
			byte ChannelNo = int.TryParse(txtChannelNo_Goto.Text, out parsedNo) ? (byte)(parsedNo - 1) : cur_chno;
			if (ChannelNo < 31)
			{
				ChannelNo++;
				txtChannelNo_Goto.Text = (ChannelNo + 1).ToString();
				updateDisplayScreen(ChannelNo);
			}
		}

		private void btnPrev_Click(object sender, EventArgs e)
		{
			btnApply.Enabled = true;
			int parsedNo;
			// Same start rule as btnNext_Click; at index 0 Prev stops.
			byte ChannelNo = int.TryParse(txtChannelNo_Goto.Text, out parsedNo) ? (byte)(parsedNo - 1) : cur_chno;
			if (ChannelNo > 0)
			{
				ChannelNo--;
				txtChannelNo_Goto.Text = (ChannelNo + 1).ToString();
				updateDisplayScreen(ChannelNo);
			}
		}

		private void prog_notify()
		{
			// Steps by 5 per notification and wraps to 0 after 100, so long reads cycle the bar.
			if (DO_prog.Value < 100)
			{
				DO_prog.Value += 5;
			}
			else
			{
				DO_prog.Value = 0;
			}
			Refresh();
		}

		private void DO_Read_Finish()
		{
			DO_prog.Value = 100;
			updateDisplayScreen(0);
			DO_prog.Visible = false;
			btnClose.Enabled = true;
			Cursor = Cursors.Default;
			clsGlobal.Tools.setting_timer(0);
			clsGlobal.setting_status = 3;
		}

		private void LengthLimitedTextBox_Changed(object sender, EventArgs e)
		{
			try
			{
				TextBox obj = (TextBox)sender;
				// Keeps MaxLength - 1 characters: with MaxLength 21, a 21st character typed at the
				// end drops the first one, anywhere else drops the last one. The reassignment
				// raises this handler again, but the new length 20 ends it.
				if (obj.Text.Length > obj.MaxLength - 1)
				{
					int caretPos = obj.SelectionStart;
					if (caretPos >= obj.MaxLength)
					{
						caretPos = obj.MaxLength - 1;
						obj.Text = obj.Text.Substring(1, obj.MaxLength - 1);
					}
					else
					{
						obj.Text = obj.Text.Substring(0, obj.MaxLength - 1);
					}
					obj.SelectionStart = caretPos;
				}
			}
			catch
			{
			}
			// Runs on every change, including those made by updateDisplayScreen.
			btnApply.Enabled = true;
		}

		private void frmDO_CH_Load(object sender, EventArgs e)
		{
			if (MainForm._set_offline != 1)
			{
				d = prog_notify;
				d1 = DO_Read_Finish;
				ReadDO = new clsDO_CH(d, d1);
				// The read path returns here; DO_Read_Finish later shows channel 0 and sets the
				// status.
				if (clsGlobal.log_text_done == 0)
				{
					DO_prog.Visible = true;
					DO_prog.Value = 0;
					ReadDO.Request_DO_CH();
					return;
				}
				updateDisplayScreen(0);
				btnClose.Enabled = true;
				clsGlobal.setting_status = 3;
			}
		}

		private void btnGoto_Click(object sender, EventArgs e)
		{
			if (txtChannelNo_Goto.Text != "")
			{
				btnApply.Enabled = true;
				int parsedNo;
				int.TryParse(txtChannelNo_Goto.Text, out parsedNo);	// 0 when not a number: out of range
				byte ChannelNo = (byte)(parsedNo - 1);
				// The byte cast wraps -1 to 255, so "0" or a non-number fails this check.
				if (ChannelNo < 32)
				{
					updateDisplayScreen(ChannelNo);
					return;
				}
				MessageBox.Show("The range of 'Channel Number' is 1 -- 32", "Out of range", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
				txtChannelNo_Goto.Text = "1";
				ChannelNo = 0;
				updateDisplayScreen(ChannelNo);
			}
			else
			{
				// The shown channel is left as it was; only the box is reset.
				MessageBox.Show("The range of 'Channel Number' is 1 -- 32", "Out of range", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
				txtChannelNo_Goto.Text = "1";
			}
		}
	}
}
