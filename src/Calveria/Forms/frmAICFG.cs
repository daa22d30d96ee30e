using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Calveria
{
	/// <summary>
	/// Configuration > Analog Input Channels: one channel at a time, its text, units and settings.
	/// </summary>
	public class frmAICFG : Form
	{
		private byte cur_chno;

		private bool has_CANbus;

		private Panel panel1;

		private TextBox txtChannelNo;

		private TextBox txtDisplayText;

		private TextBox txtUnits;

		private Label label4;

		private Panel panel4;

		private Label label6;

		private ComboBox cmbFunction;

		private ComboBox cmbAssign;

		private ComboBox cmbMode;

		private ComboBox cmbCompare;

		private ComboBox cmbSource;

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

		private ProgressBar AI_prog;

		private clsReadAICFG ReadAI;

		private clsReadAICFG WriteAI;

		// the numeric settings of a channel, in the order of Get_values
		private static string[] value_name = { "Setpoint Type", "Setpoint GT 1", "Setpoint LT 1", "Setpoint GT 2", "Setpoint LT 2", "Hysteresis", "Event Setpoint", "Delay Time GT",
			"Delay Time LT", "Delay Spec", "Coefficient 1", "Coefficient 2", "Coefficient 3", "Calibration", "Scaling", "Options ETLSCDS" };

		private static int[] value_min = { 0, -32768, -32768, -32768, -32768, -32768, -32768, 0, 0, 0, -32768, -32768, -32768, -32768, -32768, 0 };

		private static int[] value_max = { 255, 32767, 32767, 32767, 32767, 32767, 32767, 65535, 65535, 255, 32767, 32767, 32767, 32767, 32767, 255 };

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private Container components = null;

		public frmAICFG()
		{
			InitializeComponent();
			Icon = clsGlobal.main_form.Icon;
			helpProvider1.HelpNamespace = clsGlobal.AppexePath + "help/Analog_Input_Configuration.html";
			if (clsGlobal.secu_level < 1)
			{
				btnApply.Enabled = false;
			}
			has_CANbus = clsGlobal.HasCANbus();
			cmbSource.Enabled = has_CANbus;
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
			AI_prog = new ProgressBar();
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
			panel1.Size = new Size(616, 96);
			panel1.TabIndex = 74;
			txtChannelNo = Add_row(panel1, "Channel No", new TextBox(), 0);
			txtChannelNo.ReadOnly = true;
			txtDisplayText = Add_row(panel1, "Display Text", new TextBox(), 1);
			txtDisplayText.MaxLength = clsGlobal.DISPLAY_TEXT_LEN;
			txtUnits = Add_row(panel1, "Units", new TextBox(), 3);
			txtUnits.MaxLength = clsGlobal.UNITS_TEXT_LEN;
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
			panel4.Location = new Point(12, 116);
			panel4.Name = "panel4";
			panel4.Size = new Size(616, 356);
			panel4.TabIndex = 77;
			cmbFunction = Add_combo(panel4, "Function", clsGlobal.AI_function_str, 0);
			cmbAssign = Add_combo(panel4, "Analog Assign", clsGlobal.AI_AnalogAssign_str, 1);
			cmbMode = Add_combo(panel4, "Option Mode", clsGlobal.Enable_0_1_bit, 2);
			cmbCompare = Add_combo(panel4, "Compare", clsGlobal.Enable_2_3_4_bit, 3);
			cmbSource = Add_combo(panel4, "CAN Source", CANbusConfig._SPN_Strings, 4);
			txtValue = new TextBox[value_name.Length];
			for (int i = 0; i < value_name.Length; i++)
			{
				txtValue[i] = Add_row(panel4, value_name[i], new TextBox(), i + 6);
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
			panel2.Location = new Point(12, 480);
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
			panel3.Location = new Point(360, 536);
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
			btnPrint.Location = new Point(22, 545);
			btnPrint.Name = "btnPrint";
			btnPrint.Size = new Size(86, 36);
			btnPrint.TabIndex = 88;
			btnPrint.Text = "Print";
			btnPrint.Click += new EventHandler(btnPrint_Click);
			// 
			// btnRefresh
			// 
			btnRefresh.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold, GraphicsUnit.Point, 0);
			btnRefresh.Location = new Point(118, 545);
			btnRefresh.Name = "btnRefresh";
			btnRefresh.Size = new Size(96, 36);
			btnRefresh.TabIndex = 87;
			btnRefresh.Text = "&Refresh";
			btnRefresh.Click += new EventHandler(btnRefresh_Click);
			// 
			// AI_prog
			// 
			AI_prog.Dock = DockStyle.Bottom;
			AI_prog.Name = "AI_prog";
			AI_prog.Size = new Size(640, 19);
			AI_prog.TabIndex = 89;
			AI_prog.Visible = false;
			// 
			// frmAICFG
			// 
			AutoScaleBaseSize = new Size(6, 15);
			ClientSize = new Size(640, 610);
			Controls.Add(AI_prog);
			Controls.Add(btnPrint);
			Controls.Add(btnRefresh);
			Controls.Add(panel3);
			Controls.Add(panel2);
			Controls.Add(panel4);
			Controls.Add(panel1);
			KeyPreview = true;
			Name = "frmAICFG";
			Text = "Analog Input Channel Configuration";
			Load += new EventHandler(frmAICFG_Load);
			KeyUp += new KeyEventHandler(frmAICFG_KeyUp);
			panel1.ResumeLayout(false);
			panel4.ResumeLayout(false);
			panel2.ResumeLayout(false);
			panel3.ResumeLayout(false);
			ResumeLayout(false);
		}

		/// <summary>
		/// Puts a labelled control in row 'row' of a settings panel (two rows side by side).
		/// </summary>
		internal static T Add_row<T>(Panel panel, string name, T box, int row) where T : Control
		{
			Label label = new Label();
			label.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold, GraphicsUnit.Point, 0);
			label.Location = new Point(10 + row % 2 * 300, 36 + row / 2 * 28);
			label.Size = new Size(126, 24);
			label.Text = name;
			box.Location = new Point(140 + row % 2 * 300, 34 + row / 2 * 28);
			box.Size = new Size(156, 24);
			box.TabIndex = row + 1;
			panel.Controls.Add(label);
			panel.Controls.Add(box);
			return box;
		}

		internal static ComboBox Add_combo(Panel panel, string name, string[] items, int row)
		{
			ComboBox cmb = Add_row(panel, name, new ComboBox(), row);
			cmb.DropDownStyle = ComboBoxStyle.DropDownList;
			cmb.Items.AddRange(items);
			return cmb;
		}

		/// <summary>
		/// Selects entry 'index', or nothing for a value the list has no name for.
		/// </summary>
		internal static void Select(ComboBox cmb, int index)
		{
			cmb.SelectedIndex = (index >= 0 && index < cmb.Items.Count) ? index : -1;
		}

		internal static string Item(string[] names, int index)
		{
			return (index >= 0 && index < names.Length) ? names[index] : index.ToString();
		}

		/// <summary>
		/// Option mode byte: bits 0-1 the enable mode (Enable_0_1_bit), bits 2-4 the compare (Enable_2_3_4_bit).
		/// </summary>
		internal static void Show_modes(byte modes, ComboBox cmbMode, ComboBox cmbCompare)
		{
			Select(cmbMode, modes & 0x03);
			Select(cmbCompare, (modes >> 2) & 0x07);
		}

		internal static byte Get_modes(byte modes, ComboBox cmbMode, ComboBox cmbCompare)
		{
			if (cmbMode.SelectedIndex >= 0)
			{
				modes = (byte)((modes & 0xFC) | cmbMode.SelectedIndex);
			}
			if (cmbCompare.SelectedIndex >= 0)
			{
				modes = (byte)((modes & 0xE3) | (cmbCompare.SelectedIndex << 2));
			}
			return modes;
		}

		internal static string Modes_string(byte modes)
		{
			return "Option Mode: " + Item(clsGlobal.Enable_0_1_bit, modes & 0x03) + ",  Compare: " + Item(clsGlobal.Enable_2_3_4_bit, (modes >> 2) & 0x07);
		}

		/// <summary>
		/// Refuses a value box outside its range with the form's message, as frmEngine does.
		/// </summary>
		internal static bool Values_ok(TextBox[] boxes, string[] names, int[] min, int[] max)
		{
			for (int i = 0; i < boxes.Length; i++)
			{
				bool ok = (min[i] < 0) ? clsGlobal.Tools.Limit_check_short(boxes[i].Text, (short)min[i], (short)max[i]) : clsGlobal.Tools.Limit_check_ushort(boxes[i].Text, (ushort)min[i], (ushort)max[i]);
				if (!ok)
				{
					MessageBox.Show("The range of '" + names[i] + "' is " + min[i] + " - " + max[i], "Out of range", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
					return false;
				}
			}
			return true;
		}

		internal static bool Text_ok(TextBox box)
		{
			if (box.Text.Trim().Length > 0)
			{
				return true;
			}
			MessageBox.Show("The 'Display Text' can not be empty", "Out of range", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
			return false;
		}

		private static int[] Get_values(int ChannelNo)
		{
			AnalogCached a = clsGlobal.AnalogCachedArray[ChannelNo];
			return new int[] { a.SetptType, a.SetptGT1, a.SetptLT1, a.SetptGT2, a.SetptLT2, a.Hysteresis, a.EventSetpoint, a.DelayTimeGT,
				a.DelayTimeLT, a.Delay_spec, a.Coefficients1, a.Coefficients2, a.Coefficients3, a.Calibration, a.Scaling, a.OpetionETLSCDS };
		}

		public void updateDisplayScreen(byte ChannelNo)
		{
			cur_chno = ChannelNo;
			txtChannelNo_Goto.Text = (ChannelNo + 1).ToString();
			txtChannelNo.Text = (ChannelNo + 1).ToString();
			txtDisplayText.Text = ("" + clsGlobal.AnalogNonCachedArray[ChannelNo].DisplayText).Trim();
			txtUnits.Text = ("" + clsGlobal.AnalogNonCachedArray[ChannelNo].Units).Trim();
			AnalogCached a = clsGlobal.AnalogCachedArray[ChannelNo];
			Select(cmbFunction, a.Function);
			Select(cmbAssign, (a.AnalogAssign == 255) ? 8 : a.AnalogAssign - 24);
			Show_modes(a.OpetionModes, cmbMode, cmbCompare);
			Select(cmbSource, has_CANbus ? (clsGlobal.CANbus.Parameters[ChannelNo] + 1) % 256 : -1);
			int[] v = Get_values(ChannelNo);
			for (int i = 0; i < v.Length; i++)
			{
				txtValue[i].Text = v[i].ToString();
			}
		}

		private void UpdateRam(byte ChannelNo)
		{
			int[] v = new int[txtValue.Length];
			for (int i = 0; i < v.Length; i++)
			{
				v[i] = int.Parse(txtValue[i].Text);
			}
			clsGlobal.AnalogNonCachedArray[ChannelNo].DisplayText = txtDisplayText.Text.Trim();
			clsGlobal.AnalogNonCachedArray[ChannelNo].Units = txtUnits.Text.Trim();
			AnalogCached a = clsGlobal.AnalogCachedArray[ChannelNo];
			a.SetptType = (byte)v[0];
			a.SetptGT1 = (short)v[1];
			a.SetptLT1 = (short)v[2];
			a.SetptGT2 = (short)v[3];
			a.SetptLT2 = (short)v[4];
			a.Hysteresis = (short)v[5];
			a.EventSetpoint = (short)v[6];
			a.DelayTimeGT = (ushort)v[7];
			a.DelayTimeLT = (ushort)v[8];
			a.Delay_spec = (byte)v[9];
			a.Coefficients1 = (short)v[10];
			a.Coefficients2 = (short)v[11];
			a.Coefficients3 = (short)v[12];
			a.Calibration = (short)v[13];
			a.Scaling = (short)v[14];
			a.OpetionETLSCDS = (byte)v[15];
			if (cmbFunction.SelectedIndex >= 0)
			{
				a.Function = (byte)cmbFunction.SelectedIndex;
			}
			if (cmbAssign.SelectedIndex >= 0)
			{
				a.AnalogAssign = (byte)((cmbAssign.SelectedIndex == 8) ? 255 : cmbAssign.SelectedIndex + 24);
			}
			a.OpetionModes = Get_modes(a.OpetionModes, cmbMode, cmbCompare);
			clsGlobal.AnalogCachedArray[ChannelNo] = a;
			if (has_CANbus && cmbSource.SelectedIndex >= 0)
			{
				clsGlobal.CANbus.Parameters[ChannelNo] = (byte)(cmbSource.SelectedIndex - 1);
			}
		}

		private void btnApply_Click(object sender, EventArgs e)
		{
			if (!Text_ok(txtDisplayText) || !Values_ok(txtValue, value_name, value_min, value_max))
			{
				return;
			}
			if (clsGlobal._connect > 0)
			{
				clsGlobal.setting_status = 1;
				btnApply.Enabled = false;
				UpdateRam(cur_chno);
				AI_prog.Value = 0;
				AI_prog.Visible = true;
				WriteAI = new clsReadAICFG(new clsReadAICFG.Write_Statue(AI_Write_One), new clsReadAICFG.Write_Finish(AI_Write_Finish), null);
				WriteAI.Write_AI_NCA(cur_chno);
			}
			else
			{
				UpdateRam(cur_chno);
				frmFileTransfer transfer = new frmFileTransfer();
				transfer.save_part_file(clsGlobal.offline_file_serial_no, clsGlobal.offline_file_description, frmFileTransfer.save_part_file_id.AnalogInput);
				transfer.Dispose();
			}
		}

		private void AI_Write_One()
		{
			AI_prog.Value = 50;
			WriteAI.Write_AI_CA(cur_chno);
		}

		private void AI_Write_Finish()
		{
			frmPortCFG.WriteGlobalCANbusConfigToPanel();
			AI_prog.Value = 100;
			AI_prog.Visible = false;
			btnApply.Enabled = true;
			clsGlobal.Tools.setting_timer(0);
			clsGlobal.setting_status = 3;
		}

		private void Read_panel()
		{
			Cursor = Cursors.WaitCursor;
			btnClose.Enabled = false;
			AI_prog.Value = 0;
			AI_prog.Visible = true;
			ReadAI = new clsReadAICFG(new clsReadAICFG.NotifyDelegate(prog_notify), new clsReadAICFG.NotifyDelegate1(AI_Read_Finish), new clsReadAICFG.timeout(AI_Read_Timeout));
			ReadAI.Request_AI_CFG_NCA();
		}

		private void prog_notify()
		{
			if (AI_prog.Value < 100)
			{
				AI_prog.Value += 5;
			}
			else
			{
				AI_prog.Value = 0;
			}
		}

		private void AI_Read_Timeout()
		{
			BeginInvoke(new MethodInvoker(AI_Read_Finish));
		}

		private void AI_Read_Finish()
		{
			AI_prog.Value = 100;
			updateDisplayScreen(cur_chno);
			AI_prog.Visible = false;
			btnClose.Enabled = true;
			Cursor = Cursors.Default;
			clsGlobal.Tools.setting_timer(0);
			clsGlobal.setting_status = 3;
		}

		private void frmAICFG_Load(object sender, EventArgs e)
		{
			if (clsGlobal._connect > 0)
			{
				// the CAN sources are written back with every Apply, so take the panel's first
				frmPortCFG.ReadGlobalCANbusConfigFromPanel();
				if (clsGlobal.log_text_done == 0)
				{
					Read_panel();
					return;
				}
			}
			updateDisplayScreen(0);
		}

		private void btnRefresh_Click(object sender, EventArgs e)
		{
			if (clsGlobal._connect > 0)
			{
				frmPortCFG.ReadGlobalCANbusConfigFromPanel();
				Read_panel();
			}
		}

		private void btnNext_Click(object sender, EventArgs e)
		{
			if (cur_chno < clsGlobal.AI_CHANNEL_MAX - 1)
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
			if (int.TryParse(txtChannelNo_Goto.Text, out ChannelNo) && ChannelNo >= 1 && ChannelNo <= clsGlobal.AI_CHANNEL_MAX)
			{
				updateDisplayScreen((byte)(ChannelNo - 1));
				return;
			}
			MessageBox.Show("The range of 'Channel Number' is 1 -- " + clsGlobal.AI_CHANNEL_MAX, "Out of range", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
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
			reports.ReportSectionFlags.AIConfig = cur_chno + 1;
			reports.generate_report();
			reports.Print_Report();
			reports.Dispose();
		}

		private void btnPrint_Click(object sender, EventArgs e)
		{
			print_this_form();
		}

		private void frmAICFG_KeyUp(object sender, KeyEventArgs e)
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
			int end_index = clsGlobal.AI_CHANNEL_MAX - 1;
			string output_str = "";
			if (selector > 0)
			{
				start_index = end_index = selector - 1;
			}
			for (int i = start_index; i <= end_index; i++)
			{
				AnalogCached a = clsGlobal.AnalogCachedArray[i];
				output_str += "Channel " + (i + 1) + ":  " + ("" + clsGlobal.AnalogNonCachedArray[i].DisplayText).Trim() + " (" + ("" + clsGlobal.AnalogNonCachedArray[i].Units).Trim() + ")\r\n";
				output_str += "  Function: " + Item(clsGlobal.AI_function_str, a.Function) + ",  Analog Assign: " + Item(clsGlobal.AI_AnalogAssign_str, (a.AnalogAssign == 255) ? 8 : a.AnalogAssign - 24) + "\r\n";
				output_str += "  " + Modes_string(a.OpetionModes);
				if (clsGlobal.HasCANbus())
				{
					output_str += ",  CAN Source: " + CANbusConfig.ParamToString(clsGlobal.CANbus.Parameters[i]);
				}
				int[] v = Get_values(i);
				for (int j = 0; j < v.Length; j++)
				{
					output_str += ((j % 4 == 0) ? "\r\n  " : ",  ") + value_name[j] + ": " + v[j];
				}
				output_str += "\r\n";
			}
			return output_str;
		}
	}
}
