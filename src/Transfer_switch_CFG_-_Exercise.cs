/*
 * Edits a transfer switch's weekly exercise schedule: an enable flag, an hour and minute, a day of
 * week, a quiet-test option and a transfer-on-exercise option. On load, when connected, the
 * exercise bytes are read from the panel over Modbus into
 * clsGlobal.Transfer_switch.transfer_switch_array, and update_display then copies the shared
 * Transfer_switch fields into the controls. Apply goes the other way: update_ram copies the
 * controls into those fields, then write_panel sends the array's leading bytes to the panel. When
 * offline, Apply saves a part file instead. ReportString formats the same shared fields for the
 * printed report.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

#pragma warning disable 414, 219, 168

namespace Calveria
{
	/// <summary>
	/// Summary description for frmExercise_CFG.
	/// </summary>
	public class frmExercise_CFG: System.Windows.Forms.Form
	{
		const byte ONCHECK		=1;
		const byte NOTCHECK		=0;
		/// <summary>
		/// Byte count of the exercise block at _Exercise_Control_Struct, used for both the read in
		/// get_setting and the write in write_panel.
		/// </summary>
		public const byte exercise_byte_len = 6;

		/// <summary>
		/// The array index is the stored day value, so 0 is SUNDAY and 6 is SATURDAY; get_day,
		/// update_display and ReportString all depend on this order.
		/// </summary>
		public static string[] day_string = new string[] 
        {
            "SUNDAY",
            "MONDAY",
            "TUESDAY",
            "WEDNESDAY",
            "THURSDAY",
            "FRIDAY",
            "SATURDAY"
        };
		
		private System.Windows.Forms.HelpProvider helpProvider1;
		private System.Windows.Forms.Button btnPrint;
		private System.Windows.Forms.Button btnHelp;
		private System.Windows.Forms.Button btnClose;
		private System.Windows.Forms.Button btnApply;
		
		private System.Windows.Forms.Panel pal_Exs;
		private System.Windows.Forms.CheckBox chkOnEx;
		private System.Windows.Forms.TextBox txtMin;
		private System.Windows.Forms.TextBox textBox1;
		private System.Windows.Forms.ComboBox combDayOfWeek;
		private System.Windows.Forms.CheckBox chkLowspeed;
		private System.Windows.Forms.TextBox txtHour;
		private System.Windows.Forms.Label label8;
		private System.Windows.Forms.Label label7;
		private System.Windows.Forms.CheckBox chkExs;
		
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		
		public frmExercise_CFG()
		{
			InitializeComponent();
			this.Icon = clsGlobal.main_form.Icon;
			helpProvider1.HelpNamespace = clsGlobal.AppexePath + "help/Exercise.html";
			// Must run after InitializeComponent, because init fills combDayOfWeek and sets the
			// text boxes' ReadOnly.
			init();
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
			this.helpProvider1 = new System.Windows.Forms.HelpProvider();
			this.btnPrint = new System.Windows.Forms.Button();
			this.btnHelp = new System.Windows.Forms.Button();
			this.btnClose = new System.Windows.Forms.Button();
			this.btnApply = new System.Windows.Forms.Button();
			this.pal_Exs = new System.Windows.Forms.Panel();
			this.chkOnEx = new System.Windows.Forms.CheckBox();
			this.txtMin = new System.Windows.Forms.TextBox();
			this.textBox1 = new System.Windows.Forms.TextBox();
			this.combDayOfWeek = new System.Windows.Forms.ComboBox();
			this.chkLowspeed = new System.Windows.Forms.CheckBox();
			this.txtHour = new System.Windows.Forms.TextBox();
			this.label8 = new System.Windows.Forms.Label();
			this.label7 = new System.Windows.Forms.Label();
			this.chkExs = new System.Windows.Forms.CheckBox();
			this.pal_Exs.SuspendLayout();
			this.SuspendLayout();
			// 
			// btnPrint
			// 
			this.btnPrint.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((Byte)(0)));
			this.btnPrint.Location = new System.Drawing.Point(112, 128);
			this.btnPrint.Name = "btnPrint";
			this.btnPrint.Size = new System.Drawing.Size(80, 32);
			this.btnPrint.TabIndex = 32;
			this.btnPrint.Text = "&Print";
			this.btnPrint.Click += new System.EventHandler(this.btnPrint_Click);
			// 
			// btnHelp
			// 
			this.btnHelp.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((Byte)(0)));
			this.btnHelp.Location = new System.Drawing.Point(296, 128);
			this.btnHelp.Name = "btnHelp";
			this.btnHelp.Size = new System.Drawing.Size(80, 32);
			this.btnHelp.TabIndex = 34;
			this.btnHelp.Text = "&Help";
			this.btnHelp.Click += new System.EventHandler(this.btnHelp_Click);
			// 
			// btnClose
			// 
			this.btnClose.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((Byte)(0)));
			this.btnClose.Location = new System.Drawing.Point(200, 128);
			this.btnClose.Name = "btnClose";
			this.btnClose.Size = new System.Drawing.Size(80, 32);
			this.btnClose.TabIndex = 33;
			this.btnClose.Text = "&Close";
			this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
			// 
			// btnApply
			// 
			this.btnApply.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((Byte)(0)));
			this.btnApply.Location = new System.Drawing.Point(24, 128);
			this.btnApply.Name = "btnApply";
			this.btnApply.Size = new System.Drawing.Size(80, 32);
			this.btnApply.TabIndex = 31;
			this.btnApply.Text = "&Apply";
			this.btnApply.Click += new System.EventHandler(this.btnApply_Click);
			// 
			// pal_Exs
			// 
			this.pal_Exs.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.pal_Exs.Controls.Add(this.chkOnEx);
			this.pal_Exs.Controls.Add(this.txtMin);
			this.pal_Exs.Controls.Add(this.textBox1);
			this.pal_Exs.Controls.Add(this.combDayOfWeek);
			this.pal_Exs.Controls.Add(this.chkLowspeed);
			this.pal_Exs.Controls.Add(this.txtHour);
			this.pal_Exs.Controls.Add(this.label8);
			this.pal_Exs.Controls.Add(this.label7);
			this.pal_Exs.Location = new System.Drawing.Point(24, 40);
			this.pal_Exs.Name = "pal_Exs";
			this.pal_Exs.Size = new System.Drawing.Size(352, 80);
			this.pal_Exs.TabIndex = 35;
			// 
			// chkOnEx
			// 
			this.chkOnEx.BackColor = System.Drawing.Color.FromArgb(((Byte)(255)), ((Byte)(192)), ((Byte)(192)));
			this.chkOnEx.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((Byte)(0)));
			this.chkOnEx.Location = new System.Drawing.Point(168, 40);
			this.chkOnEx.Name = "chkOnEx";
			this.chkOnEx.Size = new System.Drawing.Size(168, 24);
			this.chkOnEx.TabIndex = 39;
			this.chkOnEx.Text = "Transfer on exercise";
			this.chkOnEx.KeyDown += new System.Windows.Forms.KeyEventHandler(this.Security_warning);
			this.chkOnEx.MouseDown += new System.Windows.Forms.MouseEventHandler(this.Security_warning);
			this.chkOnEx.CheckedChanged += new System.EventHandler(this.chkOnEx_CheckedChanged);
			// 
			// txtMin
			// 
			this.txtMin.BackColor = System.Drawing.Color.FromArgb(((Byte)(255)), ((Byte)(192)), ((Byte)(192)));
			this.txtMin.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((Byte)(0)));
			this.txtMin.Location = new System.Drawing.Point(120, 8);
			this.txtMin.MaxLength = 2;
			this.txtMin.Name = "txtMin";
			this.txtMin.Size = new System.Drawing.Size(40, 22);
			this.txtMin.TabIndex = 10;
			this.txtMin.Text = "";
			this.txtMin.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
			this.txtMin.Validating += new System.ComponentModel.CancelEventHandler(this.txtMin_Validating);
			// 
			// textBox1
			// 
			this.textBox1.BackColor = System.Drawing.Color.FromArgb(((Byte)(255)), ((Byte)(192)), ((Byte)(192)));
			this.textBox1.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((Byte)(0)));
			this.textBox1.Location = new System.Drawing.Point(104, 8);
			this.textBox1.Name = "textBox1";
			this.textBox1.ReadOnly = true;
			this.textBox1.Size = new System.Drawing.Size(24, 22);
			this.textBox1.TabIndex = 10;
			this.textBox1.Text = ":";
			this.textBox1.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
			// 
			// combDayOfWeek
			// 
			this.combDayOfWeek.BackColor = System.Drawing.Color.FromArgb(((Byte)(255)), ((Byte)(192)), ((Byte)(192)));
			this.combDayOfWeek.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.combDayOfWeek.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((Byte)(0)));
			this.combDayOfWeek.Location = new System.Drawing.Point(248, 8);
			this.combDayOfWeek.Name = "combDayOfWeek";
			this.combDayOfWeek.Size = new System.Drawing.Size(96, 24);
			this.combDayOfWeek.TabIndex = 11;
			// 
			// chkLowspeed
			// 
			this.chkLowspeed.BackColor = System.Drawing.Color.FromArgb(((Byte)(255)), ((Byte)(192)), ((Byte)(192)));
			this.chkLowspeed.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((Byte)(0)));
			this.chkLowspeed.Location = new System.Drawing.Point(8, 40);
			this.chkLowspeed.Name = "chkLowspeed";
			this.chkLowspeed.Size = new System.Drawing.Size(152, 24);
			this.chkLowspeed.TabIndex = 13;
			this.chkLowspeed.Text = "Quiet-Test";
			this.chkLowspeed.KeyDown += new System.Windows.Forms.KeyEventHandler(this.Security_warning);
			this.chkLowspeed.MouseDown += new System.Windows.Forms.MouseEventHandler(this.Security_warning);
			this.chkLowspeed.CheckedChanged += new System.EventHandler(this.chkLowspeed_CheckedChanged);
			// 
			// txtHour
			// 
			this.txtHour.BackColor = System.Drawing.Color.FromArgb(((Byte)(255)), ((Byte)(192)), ((Byte)(192)));
			this.txtHour.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((Byte)(0)));
			this.txtHour.Location = new System.Drawing.Point(64, 8);
			this.txtHour.MaxLength = 2;
			this.txtHour.Name = "txtHour";
			this.txtHour.Size = new System.Drawing.Size(48, 22);
			this.txtHour.TabIndex = 9;
			this.txtHour.Text = "";
			this.txtHour.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
			this.txtHour.Validating += new System.ComponentModel.CancelEventHandler(this.txtHour_Validating);
			// 
			// label8
			// 
			this.label8.Location = new System.Drawing.Point(168, 8);
			this.label8.Name = "label8";
			this.label8.Size = new System.Drawing.Size(72, 24);
			this.label8.TabIndex = 1;
			this.label8.Text = "Day of Week";
			// 
			// label7
			// 
			this.label7.Location = new System.Drawing.Point(8, 8);
			this.label7.Name = "label7";
			this.label7.Size = new System.Drawing.Size(40, 24);
			this.label7.TabIndex = 0;
			this.label7.Text = "Time";
			// 
			// chkExs
			// 
			this.chkExs.BackColor = System.Drawing.Color.FromArgb(((Byte)(255)), ((Byte)(192)), ((Byte)(192)));
			this.chkExs.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((Byte)(0)));
			this.chkExs.Location = new System.Drawing.Point(24, 16);
			this.chkExs.Name = "chkExs";
			this.chkExs.Size = new System.Drawing.Size(352, 24);
			this.chkExs.TabIndex = 30;
			this.chkExs.Text = "Select Exercise";
			this.chkExs.KeyDown += new System.Windows.Forms.KeyEventHandler(this.Security_warning);
			this.chkExs.MouseDown += new System.Windows.Forms.MouseEventHandler(this.Security_warning);
			this.chkExs.CheckedChanged += new System.EventHandler(this.chkExs_CheckedChanged);
			// 
			// frmExercise_CFG
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(400, 182);
			this.Controls.Add(this.btnPrint);
			this.Controls.Add(this.btnHelp);
			this.Controls.Add(this.btnClose);
			this.Controls.Add(this.btnApply);
			this.Controls.Add(this.pal_Exs);
			this.Controls.Add(this.chkExs);
			this.Name = "frmExercise_CFG";
			this.helpProvider1.SetShowHelp(this, true);
			this.Text = "Exercise Configuration";
			this.Load += new System.EventHandler(this.frmExercise_CFG_Load);
			this.pal_Exs.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		#endregion

		private void init()
		{
			combDayOfWeek.Items.AddRange(day_string);  
			
			// Below security level 1 the time fields become read-only; the checkboxes are guarded
			// by the Security_warning handlers instead.
			if(clsGlobal.secu_level<1)
			{
				txtHour.ReadOnly=true;
				txtMin.ReadOnly=true;
			}
		}
		
		/// <summary>
		/// Matches the combo box's current text against day_string and returns its index, so
		/// "TUESDAY" gives 2; any text that matches no entry, such as an empty combo, gives 0xff.
		/// </summary>
		private byte get_day(string str_day)
		{
			for(byte d=0;d<day_string.Length;d++)
			{
				if(combDayOfWeek.Text==day_string[d])
				{
					return d;
				}
			}
			return 0xff;
		}

		/// <summary>
		/// byte.Parse throws on empty or non-numeric text or on values over 255, and the catch then
		/// returns false so no write happens. Fields assigned before the failing parse keep their
		/// new values.
		/// </summary>
		private bool update_ram()
		{
			try
			{
				clsGlobal.Transfer_switch.exercise_yes=chkExs.Checked;
				clsGlobal.Transfer_switch.low_speed=chkLowspeed.Checked;
				clsGlobal.Transfer_switch.ext_exer_day=get_day(this.combDayOfWeek.Text);
				clsGlobal.Transfer_switch.exer_hour=byte.Parse(this.txtHour.Text);
				clsGlobal.Transfer_switch.exer_minute=byte.Parse(this.txtMin.Text);
		
				if(chkOnEx.Checked)
				{
					clsGlobal.Transfer_switch.exercise_with_transfer=1;
				}
				else
				{
					clsGlobal.Transfer_switch.exercise_with_transfer=0;
				}

				return true;
			}
			catch
			{
				return false;
			}
		}

		private void update_display()
		{
			// The "##00" format pads to at least two digits, so 7 shows as "07".
			this.txtHour.Text=clsGlobal.Transfer_switch.exer_hour.ToString("##00");
			this.txtMin.Text=clsGlobal.Transfer_switch.exer_minute.ToString("##00");
			chkExs.Checked=clsGlobal.Transfer_switch.exercise_yes;

			if(clsGlobal.Transfer_switch.exercise_with_transfer==1)
			{
				chkOnEx.Checked=true;
			}
			else
			{
				chkOnEx.Checked=false;
			}

			// Set explicitly because chkExs_CheckedChanged fires only when the checked state
			// actually changes.
			pal_Exs.Enabled=chkExs.Checked;
			
			// Setting this after chkOnEx matters: if both flags are set,
			// chkLowspeed_CheckedChanged unchecks chkOnEx, so quiet test wins.
			chkLowspeed.Checked=clsGlobal.Transfer_switch.low_speed; //quiet test

			try
			{
				// An out-of-range day such as 0xff throws here; the exception is swallowed and the
				// combo keeps its previous text.
				this.combDayOfWeek.Text=day_string[clsGlobal.Transfer_switch.ext_exer_day];
			}
			catch
			{
			}

			// Refreshes ext_SW_comm_enable. When that flag is off, transfer on exercise is forced
			// off and locked.
			clsGlobal.get_ext_SW_comm_flag();
			if(clsGlobal.ext_SW_comm_enable)
			{
				this.chkOnEx.Enabled=true;
			}
			else
			{
				this.chkOnEx.Checked=false;
				this.chkOnEx.Enabled=false;
			}

		}
			
		
		public void get_setting()
		{
			const int get_length =exercise_byte_len ; 
           
			uint start_addr =clsModbus.curraddr("_Exercise_Control_Struct");
		
			// Passes mode 1 with an empty buffer, then waits a fixed 300 ms for the reply.
			clsGlobal.Modbus_comm.verReadWrite(clsGlobal.curSID,start_addr,get_length,1,new byte[0]);
			
			System.Threading.Thread.Sleep(300);
			// The reply must be longer than get_length bytes. Six bytes are taken after skipping
			// its first five; a shorter reply leaves the array unchanged.
			if(clsGlobal.Modbus_comm.clsComm.InBufferCount>get_length)
			{
				byte[] str= (byte[])clsGlobal.Modbus_comm.clsComm.Input;
				Array.Copy(str,5,clsGlobal.Transfer_switch.transfer_switch_array,0,get_length); 
			}
		
		}
		

		private void frmExercise_CFG_Load(object sender, System.EventArgs e)
		{
			if(clsGlobal._connect>0)
			{	

				// When the transfer switch settings are already loaded, only the exercise block is
				// reread. Otherwise a temporary frmTransferSwitch_CFG does its own full read and
				// is disposed.
				if(frmTransferSwitch_CFG.b_SW_loaded)
				{
					get_setting();
				}
				else
				{
					frmTransferSwitch_CFG ts_cfg=new frmTransferSwitch_CFG();
					ts_cfg.get_setting();
					ts_cfg.Dispose();
				}
			}

			// Runs even when offline, showing whatever Transfer_switch currently holds.
			update_display();
		}

		private void btnClose_Click(object sender, System.EventArgs e)
		{
			this.Close();
		}

		/// <summary>
		/// Transfer on exercise and quiet test exclude each other: checking one clears and disables
		/// the other.
		/// </summary>
		private void chkOnEx_CheckedChanged(object sender, System.EventArgs e)
		{
			if(chkOnEx.Checked==true)
			{
				this.chkLowspeed.Checked=false;
				this.chkLowspeed.Enabled=false;
			}
			else
			{
				this.chkLowspeed.Enabled=true;
			}
		}

		private void chkLowspeed_CheckedChanged(object sender, System.EventArgs e)
		{
			if(chkLowspeed.Checked==true)
			{
				this.chkOnEx.Checked=false;
				this.chkOnEx.Enabled=false;
			}
			else
			{
				

				// Re-enabling depends on ext_SW_comm_enable as last refreshed by update_display.
				if(clsGlobal.ext_SW_comm_enable)
				{
					this.chkOnEx.Enabled=true;
				}
				else
				{
					this.chkOnEx.Checked=false;
					this.chkOnEx.Enabled=false;
				}
			}
		}

		private void txtHour_Validating(object sender, System.ComponentModel.CancelEventArgs e)
		{	
			// Cancelling keeps focus in the box until the hour is within 0 to 23.
			if(clsGlobal.Tools.Limit_check_short(txtHour.Text,0,23)==false)
			{
				MessageBox.Show("'" +"Hour" + "'" + " Out of range","Out of range",MessageBoxButtons.OK,MessageBoxIcon.Warning);
				e.Cancel=true;
			
			}
		}

		private void txtMin_Validating(object sender, System.ComponentModel.CancelEventArgs e)
		{
			if (clsGlobal.Tools.Limit_check_short(txtMin.Text,0,59)==false)
			{
				MessageBox.Show("'" +"Mins" + "'" + " Out of range","Out of range",MessageBoxButtons.OK,MessageBoxIcon.Warning);
				e.Cancel=true;
			}
		}

		private void chkExs_CheckedChanged(object sender, System.EventArgs e)
		{
			pal_Exs.Enabled=chkExs.Checked;
		}
		
	
		

		private void btnApply_Click(object sender, System.EventArgs e)
		{
			// When online, the panel is written only if every field parsed. When offline, the
			// update_ram result is ignored and the part file is saved regardless.
			if(clsGlobal._connect>0)
			{
				if (update_ram())
				{
					write_panel();
				}
			}
			else
			{
				//offline version send TransferSwitch command  
				update_ram();
				frmFileTransfer fileTransfer_form=new frmFileTransfer();
				fileTransfer_form.save_part_file(clsGlobal.offline_file_serial_no,clsGlobal.offline_file_description,frmFileTransfer.save_part_file_id.Transfer_switch);
				fileTransfer_form.Dispose();
			}
		}
		
		public void write_panel()
		{
			// Sends the first exercise_byte_len bytes of the shared array with mode 2, then waits
			// 200 ms before reading the input buffer.
			uint start_addr =clsModbus.curraddr("_Exercise_Control_Struct"); 
			
			byte[] str=new byte[exercise_byte_len ];
			
			Array.Copy(clsGlobal.Transfer_switch.transfer_switch_array,0,str,0,exercise_byte_len );

			clsGlobal.Modbus_comm.verReadWrite(clsGlobal.curSID,start_addr,exercise_byte_len ,2,str);
			System.Threading.Thread.Sleep(200);
			byte[] str_resurned=(byte[])clsGlobal.Modbus_comm.clsComm.Input;	
			
		
		}

		private void btnHelp_Click(object sender, System.EventArgs e)
		{
			Help.ShowHelp(this,helpProvider1.HelpNamespace);	
		}

		
		private void Security_warning(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			// Only unmodified keys trigger the warning; below level 1 the key is also marked
			// handled, so the checkbox does not toggle.
			if(!e.Alt&&!e.Control&&!e.Shift)
			{
				warning_msg();
				if(clsGlobal.secu_level<1)
				{
					//Key press = disable
					e.Handled=true;
				}
			}
		}

		private void Security_warning(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			((CheckBox)sender).AutoCheck=clsGlobal.secu_level>=1;
			warning_msg();
		}

		private void warning_msg()
		{
			if (clsGlobal.secu_level<1)
			{
				MessageBox.Show(clsGlobal.Security_warning,"Security warning",MessageBoxButtons.OK,MessageBoxIcon.Warning);
			}
		}

		
		#region print report

		private void print_this_form()
		{
			// Builds a report with only the exercise section flagged, prints it, then disposes the
			// form.
			frmReports report_frm=new frmReports();
			report_frm.ReportSectionFlags.Exercise=true;
			report_frm.generate_report();
			report_frm.Print_Report();
			report_frm.Dispose();
		}


		private void btnPrint_Click(object sender, System.EventArgs e)
		{
			print_this_form();
		}

		private void frmTransferSwitch_CFG_KeyUp(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			//PrintScreen on Keyboard
			if(e.KeyCode==Keys.PrintScreen&&!e.Alt&&!e.Control&&!e.Shift)
			{
				print_this_form();
				e.Handled=true;
			}
			
		}

		/// <summary>
		/// Reads the shared Transfer_switch fields, not the form's controls, so it reports the last
		/// loaded or applied values. A day outside 0 to 6 is shown in hex, so 0xff gives "(INVALID:
		/// 0xff)".
		/// </summary>
		public static string ReportString()
		{
			string uStr = "";
			byte day = clsGlobal.Transfer_switch.ext_exer_day;

			uStr = uStr + "Select Exercise:  " + ((clsGlobal.Transfer_switch.exercise_yes ? "Enabled" : "Disabled")) + "\r\n";
			uStr = uStr + "  Time:  " + clsGlobal.Transfer_switch.exer_hour.ToString("##00") + ":" + clsGlobal.Transfer_switch.exer_minute.ToString("##00") + "\r\n";
			
			string DayOfWeek;
			
			if(day<day_string.GetLowerBound(0)  || day>day_string.GetUpperBound(0))
			{         
				DayOfWeek = "(INVALID: 0x"+day.ToString("x2")+")";
			}
			else
			{
				DayOfWeek = day_string[clsGlobal.Transfer_switch.ext_exer_day];
			}

			uStr = uStr + "  Day:  " + DayOfWeek + "\r\n";
			uStr = uStr + "  Duration:  " + clsGlobal.Transfer_switch.duration + "\r\n";
			uStr = uStr + "  Low Speed?:  " + ((clsGlobal.Transfer_switch.low_speed ? "Yes" : "No")) + "\r\n";
			uStr = uStr + "  Transfer on exercise?:  " + (((clsGlobal.Transfer_switch.exercise_with_transfer == 0) ? "No" : "Yes")) + "\r\n";
			
			uStr += "\r\n";
			
			return uStr;
		}

		#endregion
	}
}
