using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Calveria
{
	/// <summary>
	/// Configuration > Digital Input Channels: one channel at a time, its text, delays and options.
	/// </summary>
	public class frmDICFGForm : Form
	{
		private byte cur_chno;

		private Panel panel1;

		private TextBox txtChannelNo;

		private TextBox txtDisplayText;

		private Label label4;

		private Panel panel4;

		private Label label6;

		private ComboBox cmbMode;

		private ComboBox cmbCompare;

		private TextBox[] txtValue;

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

		private ProgressBar DI_prog;

		private clsReadIn ReadDI;

		private clsReadIn WriteDI;

		private static string[] value_name = { "Delay Time GT", "Delay Time LT", "Options ETLSCDS" };

		private static int[] value_min = { 0, 0, 0 };

		private static int[] value_max = { 65535, 65535, 255 };

		private Container components = null;

		public frmDICFGForm()
		{
			InitializeComponent();
			Icon = clsGlobal.main_form.Icon;
			helpProvider1.HelpNamespace = clsGlobal.AppexePath + "help/Digital_Input_Configuration.html";
			if (clsGlobal.secu_level < 1)
			{
				btnApply.Enabled = false;
			}
		}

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
			label4 = new Label();
			panel4 = new Panel();
			label6 = new Label();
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
			DI_prog = new ProgressBar();
			panel1.SuspendLayout();
			panel4.SuspendLayout();
			panel2.SuspendLayout();
			panel3.SuspendLayout();
			SuspendLayout();
			// 
			// panel1
			// 
			panel1.BorderStyle = BorderStyle.Fixed3D;
			panel1.Controls.Add(label4);
			panel1.Location = new Point(12, 12);
			panel1.Name = "panel1";
			panel1.Size = new Size(616, 68);
			panel1.TabIndex = 74;
			txtChannelNo = frmAICFG.Add_row(panel1, "Channel No", new TextBox(), 0);
			txtChannelNo.ReadOnly = true;
			txtDisplayText = frmAICFG.Add_row(panel1, "Display Text", new TextBox(), 1);
			txtDisplayText.MaxLength = clsGlobal.DISPLAY_TEXT_LEN;
			// 
			// label4
			// 
			label4.BackColor = Color.FromArgb(192, 192, 255);
			label4.Dock = DockStyle.Top;
			label4.Font = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Bold, GraphicsUnit.Point, 0);
			label4.Name = "label4";
			label4.Size = new Size(612, 28);
			label4.Text = "  Channel Text";
			label4.TextAlign = ContentAlignment.MiddleLeft;
			// 
			// panel4
			// 
			panel4.BorderStyle = BorderStyle.Fixed3D;
			panel4.Controls.Add(label6);
			panel4.Location = new Point(12, 88);
			panel4.Name = "panel4";
			panel4.Size = new Size(616, 128);
			panel4.TabIndex = 77;
			cmbMode = frmAICFG.Add_combo(panel4, "Option Mode", clsGlobal.Enable_0_1_bit, 0);
			cmbCompare = frmAICFG.Add_combo(panel4, "Compare", clsGlobal.Enable_2_3_4_bit, 1);
			txtValue = new TextBox[value_name.Length];
			for (int i = 0; i < value_name.Length; i++)
			{
				txtValue[i] = frmAICFG.Add_row(panel4, value_name[i], new TextBox(), i + 2);
			}
			// 
			// label6
			// 
			label6.BackColor = Color.FromArgb(192, 192, 255);
			label6.Dock = DockStyle.Top;
			label6.Font = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Bold, GraphicsUnit.Point, 0);
			label6.Name = "label6";
			label6.Size = new Size(612, 28);
			label6.Text = "  Channel Settings";
			label6.TextAlign = ContentAlignment.MiddleLeft;
			// 
			// panel2
			// 
			panel2.Controls.Add(btnGoto);
			panel2.Controls.Add(txtChannelNo_Goto);
			panel2.Controls.Add(btnPrev);
			panel2.Controls.Add(btnNext);
			panel2.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold, GraphicsUnit.Point, 0);
			panel2.Location = new Point(12, 224);
			panel2.Name = "panel2";
			panel2.Size = new Size(368, 47);
			panel2.TabIndex = 75;
			// 
			// btnGoto
			// 
			btnGoto.Location = new Point(163, 9);
			btnGoto.Name = "btnGoto";
			btnGoto.Size = new Size(96, 37);
			btnGoto.TabIndex = 15;
			btnGoto.Text = "&Go to ...";
			btnGoto.Click += new EventHandler(btnGoto_Click);
			// 
			// txtChannelNo_Goto
			// 
			txtChannelNo_Goto.Location = new Point(269, 18);
			txtChannelNo_Goto.Name = "txtChannelNo_Goto";
			txtChannelNo_Goto.Size = new Size(57, 23);
			txtChannelNo_Goto.TabIndex = 12;
			txtChannelNo_Goto.Text = "1";
			// 
			// btnPrev
			// 
			btnPrev.Location = new Point(10, 9);
			btnPrev.Name = "btnPrev";
			btnPrev.Size = new Size(67, 37);
			btnPrev.TabIndex = 9;
			btnPrev.Text = "&Prev";
			btnPrev.Click += new EventHandler(btnPrev_Click);
			// 
			// btnNext
			// 
			btnNext.Location = new Point(86, 9);
			btnNext.Name = "btnNext";
			btnNext.Size = new Size(68, 37);
			btnNext.TabIndex = 14;
			btnNext.Text = "&Next";
			btnNext.Click += new EventHandler(btnNext_Click);
			// 
			// panel3
			// 
			panel3.Controls.Add(btnHelp);
			panel3.Controls.Add(btnClose);
			panel3.Controls.Add(btnApply);
			panel3.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold, GraphicsUnit.Point, 0);
			panel3.Location = new Point(360, 280);
			panel3.Name = "panel3";
			panel3.Size = new Size(268, 47);
			panel3.TabIndex = 76;
			// 
			// btnHelp
			// 
			btnHelp.Location = new Point(182, 9);
			btnHelp.Name = "btnHelp";
			btnHelp.Size = new Size(77, 37);
			btnHelp.TabIndex = 8;
			btnHelp.Text = "&Help";
			btnHelp.Click += new EventHandler(btnHelp_Click);
			// 
			// btnClose
			// 
			btnClose.Location = new Point(96, 9);
			btnClose.Name = "btnClose";
			btnClose.Size = new Size(77, 37);
			btnClose.TabIndex = 1;
			btnClose.Text = "&Close";
			btnClose.Click += new EventHandler(btnClose_Click);
			// 
			// btnApply
			// 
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
			btnPrint.Location = new Point(22, 289);
			btnPrint.Name = "btnPrint";
			btnPrint.Size = new Size(86, 36);
			btnPrint.TabIndex = 88;
			btnPrint.Text = "Print";
			btnPrint.Click += new EventHandler(btnPrint_Click);
			// 
			// btnRefresh
			// 
			btnRefresh.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold, GraphicsUnit.Point, 0);
			btnRefresh.Location = new Point(118, 289);
			btnRefresh.Name = "btnRefresh";
			btnRefresh.Size = new Size(96, 36);
			btnRefresh.TabIndex = 87;
			btnRefresh.Text = "&Refresh";
			btnRefresh.Click += new EventHandler(btnRefresh_Click);
			// 
			// DI_prog
			// 
			DI_prog.Dock = DockStyle.Bottom;
			DI_prog.Name = "DI_prog";
			DI_prog.Size = new Size(640, 19);
			DI_prog.TabIndex = 89;
			DI_prog.Visible = false;
			// 
			// frmDICFGForm
			// 
			AutoScaleBaseSize = new Size(6, 15);
			ClientSize = new Size(640, 354);
			Controls.Add(DI_prog);
			Controls.Add(btnPrint);
			Controls.Add(btnRefresh);
			Controls.Add(panel3);
			Controls.Add(panel2);
			Controls.Add(panel4);
			Controls.Add(panel1);
			KeyPreview = true;
			Name = "frmDICFGForm";
			Text = "Digital Input Channel Configuration";
			Load += new EventHandler(frmDICFGForm_Load);
			KeyUp += new KeyEventHandler(frmDICFGForm_KeyUp);
			panel1.ResumeLayout(false);
			panel4.ResumeLayout(false);
			panel2.ResumeLayout(false);
			panel3.ResumeLayout(false);
			ResumeLayout(false);
		}

		public void updateDisplayScreen(byte ChannelNo)
		{
			cur_chno = ChannelNo;
			txtChannelNo_Goto.Text = (ChannelNo + 1).ToString();
			txtChannelNo.Text = (ChannelNo + 1).ToString();
			txtDisplayText.Text = ("" + clsGlobal.DINonCachedArray[ChannelNo].DisplayText).Trim();
			DICached d = clsGlobal.DICachedArray[ChannelNo];
			frmAICFG.Show_modes(d.OpetionModes, cmbMode, cmbCompare);
			txtValue[0].Text = d.DelayTimeGT.ToString();
			txtValue[1].Text = d.DelayTimeLT.ToString();
			txtValue[2].Text = d.OpetionETLSCDS.ToString();
		}

		private void UpdateRam(byte ChannelNo)
		{
			clsGlobal.DINonCachedArray[ChannelNo].DisplayText = txtDisplayText.Text.Trim();
			clsGlobal.DICachedArray[ChannelNo].DelayTimeGT = ushort.Parse(txtValue[0].Text);
			clsGlobal.DICachedArray[ChannelNo].DelayTimeLT = ushort.Parse(txtValue[1].Text);
			clsGlobal.DICachedArray[ChannelNo].OpetionETLSCDS = byte.Parse(txtValue[2].Text);
			clsGlobal.DICachedArray[ChannelNo].OpetionModes = frmAICFG.Get_modes(clsGlobal.DICachedArray[ChannelNo].OpetionModes, cmbMode, cmbCompare);
		}

		private void btnApply_Click(object sender, EventArgs e)
		{
			if (!frmAICFG.Text_ok(txtDisplayText) || !frmAICFG.Values_ok(txtValue, value_name, value_min, value_max))
			{
				return;
			}
			if (clsGlobal._connect > 0)
			{
				clsGlobal.setting_status = 1;
				btnApply.Enabled = false;
				UpdateRam(cur_chno);
				DI_prog.Value = 0;
				DI_prog.Visible = true;
				WriteDI = new clsReadIn(new clsReadIn.Write_DI(DI_Write_One), new clsReadIn.Write_DI_Finish(DI_Write_Finish), null);
				WriteDI.Write_DI_NCA(cur_chno);
			}
			else
			{
				UpdateRam(cur_chno);
				frmFileTransfer transfer = new frmFileTransfer();
				transfer.save_part_file(clsGlobal.offline_file_serial_no, clsGlobal.offline_file_description, frmFileTransfer.save_part_file_id.DigitalInput);
				transfer.Dispose();
			}
		}

		private void DI_Write_One()
		{
			DI_prog.Value = 50;
			WriteDI.Write_DI_CA(cur_chno);
		}

		private void DI_Write_Finish()
		{
			DI_prog.Value = 100;
			DI_prog.Visible = false;
			btnApply.Enabled = true;
			clsGlobal.Tools.setting_timer(0);
			clsGlobal.setting_status = 3;
		}

		private void Read_panel()
		{
			Cursor = Cursors.WaitCursor;
			btnClose.Enabled = false;
			DI_prog.Value = 0;
			DI_prog.Visible = true;
			ReadDI = new clsReadIn(new clsReadIn.NotifyDelegate(DI_Read_Finish), new clsReadIn.NotifyOne(prog_notify));
			ReadDI.Process();
		}

		private void prog_notify()
		{
			if (DI_prog.Value < 100)
			{
				DI_prog.Value += 5;
			}
			else
			{
				DI_prog.Value = 0;
			}
		}

		private void DI_Read_Finish()
		{
			DI_prog.Value = 100;
			updateDisplayScreen(cur_chno);
			DI_prog.Visible = false;
			btnClose.Enabled = true;
			Cursor = Cursors.Default;
			clsGlobal.Tools.setting_timer(0);
			clsGlobal.setting_status = 3;
		}

		private void frmDICFGForm_Load(object sender, EventArgs e)
		{
			if (clsGlobal._connect > 0 && clsGlobal.log_text_done == 0)
			{
				Read_panel();
				return;
			}
			updateDisplayScreen(0);
		}

		private void btnRefresh_Click(object sender, EventArgs e)
		{
			if (clsGlobal._connect > 0)
			{
				Read_panel();
			}
		}

		private void btnNext_Click(object sender, EventArgs e)
		{
			if (cur_chno < clsGlobal.DI_CHANNEL_MAX - 1)
			{
				updateDisplayScreen((byte)(cur_chno + 1));
			}
		}

		private void btnPrev_Click(object sender, EventArgs e)
		{
			if (cur_chno > 0)
			{
				updateDisplayScreen((byte)(cur_chno - 1));
			}
		}

		private void btnGoto_Click(object sender, EventArgs e)
		{
			int ChannelNo;
			if (int.TryParse(txtChannelNo_Goto.Text, out ChannelNo) && ChannelNo >= 1 && ChannelNo <= clsGlobal.DI_CHANNEL_MAX)
			{
				updateDisplayScreen((byte)(ChannelNo - 1));
				return;
			}
			MessageBox.Show("The range of 'Channel Number' is 1 -- " + clsGlobal.DI_CHANNEL_MAX, "Out of range", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
			updateDisplayScreen(cur_chno);
		}

		private void btnClose_Click(object sender, EventArgs e)
		{
			Close();
		}

		private void btnHelp_Click(object sender, EventArgs e)
		{
			Help.ShowHelp(this, helpProvider1.HelpNamespace);
		}

		private void print_this_form()
		{
			frmReports reports = new frmReports();
			reports.ReportSectionFlags.DIConfig = cur_chno + 1;
			reports.generate_report();
			reports.Print_Report();
			reports.Dispose();
		}

		private void btnPrint_Click(object sender, EventArgs e)
		{
			print_this_form();
		}

		private void frmDICFGForm_KeyUp(object sender, KeyEventArgs e)
		{
			if (e.KeyCode == Keys.PrintScreen && !(e.Alt | e.Control | e.Shift))
			{
				print_this_form();
				e.Handled = true;
			}
		}

		/// <summary>
		/// The settings of channel 'selector' (1-based), or of all channels for selector &lt;= 0, as report text.
		/// </summary>
		public static string ReportString(int selector)
		{
			int start_index = 0;
			int end_index = clsGlobal.DI_CHANNEL_MAX - 1;
			string output_str = "";
			if (selector > 0)
			{
				start_index = end_index = selector - 1;
			}
			for (int i = start_index; i <= end_index; i++)
			{
				DICached d = clsGlobal.DICachedArray[i];
				output_str += "Channel " + (i + 1) + ":  " + ("" + clsGlobal.DINonCachedArray[i].DisplayText).Trim() + "\r\n";
				output_str += "  " + frmAICFG.Modes_string(d.OpetionModes) + ",  Options ETLSCDS: " + d.OpetionETLSCDS + "\r\n";
				output_str += "  Delay Time GT: " + d.DelayTimeGT + ",  Delay Time LT: " + d.DelayTimeLT + "\r\n";
			}
			return output_str;
		}
	}
}
