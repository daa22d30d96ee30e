/*
 * Defines a partial WinForms dialog whose controls sit on four tab pages (tabGen, tabCommand,
 * tabHoliday and tabSystem) and are created by InitializeComponent. The constructor builds the
 * controls first and then runs initForm. initForm copies the main window's icon, points the help
 * provider at an HTML file beside the executable, and picks which control groups to show from the
 * global panel type. It also fills the month, day, hour and minute combo boxes. The four help
 * buttons all open that one help file, and Dispose releases the designer's component container
 * before the base form cleans up.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using GPanelLoaderLib;

namespace Calveria
{
	public partial class frmMPS_CFG : System.Windows.Forms.Form
	{
        /// <summary>
        /// Tab control that holds the four pages declared below it. initForm does not change which
        /// page is selected.
        /// </summary>
        private System.Windows.Forms.TabControl tabControl1;
		private System.Windows.Forms.TabPage tabGen;
		private System.Windows.Forms.TabPage tabCommand;
		private System.Windows.Forms.TabPage tabHoliday;
		private System.Windows.Forms.TextBox txtCommandID;
        private System.Windows.Forms.Panel panel3;
		private System.Windows.Forms.Label label2;
        private System.Windows.Forms.ImageList imageList1;
        private System.Windows.Forms.Panel panel5;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Button btnAdd;
        private System.Windows.Forms.Button btnDelete;
        private System.Windows.Forms.TextBox txtSlaveID;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.TextBox txtGenID;
        private System.Windows.Forms.Splitter splitter1;
        private System.Windows.Forms.ListView lstGen_CFG;
        private System.Windows.Forms.ColumnHeader columnHeader1;
        private System.Windows.Forms.ColumnHeader columnHeader2;
        private System.Windows.Forms.ColumnHeader columnHeader3;
        private System.Windows.Forms.ColumnHeader columnHeader4;
        private System.Windows.Forms.ColumnHeader columnHeader5;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.Label label10;
        private System.Windows.Forms.Label label11;
        private System.Windows.Forms.TextBox txtName;
        private System.Windows.Forms.TextBox txtMaxKW;
        private System.Windows.Forms.TextBox txtMinKW;
        private System.Windows.Forms.TextBox txtMaxkvar;
        private System.Windows.Forms.ColumnHeader columnHeader6;
        private System.Windows.Forms.ColumnHeader columnHeader7;
        private System.Windows.Forms.Label label12;
        private System.Windows.Forms.TextBox txtPriority;
        private System.Windows.Forms.Panel panel4;
        private System.Windows.Forms.ListView lstHoliday;
        private System.Windows.Forms.Splitter splitter2;
        private System.Windows.Forms.ColumnHeader columnHeader8;
        private System.Windows.Forms.ColumnHeader columnHeader9;
        private System.Windows.Forms.ComboBox combMode;
        private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.Button btnClose;
        private System.Windows.Forms.Button btnApply;
        private System.Windows.Forms.Panel panel6;
        private System.Windows.Forms.Panel panel7;
        private System.Windows.Forms.Button btnClose_gen;
        private System.Windows.Forms.Button btnApply_gen;
        private System.Windows.Forms.TabPage tabSystem;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.Label label17;
        private System.Windows.Forms.Label label18;
        private System.Windows.Forms.Label label19;
        private System.Windows.Forms.Label label20;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.Label label21;
        private System.Windows.Forms.Label label22;
        private System.Windows.Forms.Label label23;
        private System.Windows.Forms.Label label24;
        private System.Windows.Forms.GroupBox groupBox3;
        private System.Windows.Forms.Label label13;
        private System.Windows.Forms.Panel panel8;

        /// <summary>
        /// Text boxes on the system page, grouped by their ATS prefix: a delay value and four
        /// numbered entries.
        /// </summary>
        private System.Windows.Forms.TextBox txtATS_delay;
        private System.Windows.Forms.TextBox txtATS4;
        private System.Windows.Forms.TextBox txtATS3;
        private System.Windows.Forms.TextBox txtATS2;
        private System.Windows.Forms.TextBox txtATS1;

        /// <summary>
        /// Load-related inputs: a checkbox, four numbered load boxes, and the kW and power-factor
        /// boxes.
        /// </summary>
        private System.Windows.Forms.CheckBox chkLoad;
        private System.Windows.Forms.TextBox txtLoad4;
        private System.Windows.Forms.TextBox txtLoad3;
        private System.Windows.Forms.TextBox txtLoad2;
        private System.Windows.Forms.TextBox txtLoad1;
        private System.Windows.Forms.TextBox txtKW;
        private System.Windows.Forms.TextBox txtPF;
        private System.Windows.Forms.Label label14;
        private System.Windows.Forms.Label label15;
        private System.Windows.Forms.ColumnHeader columnHeader16;
		private System.ComponentModel.IContainer components;
        /// <summary>
        /// Ten out-of-service checkboxes, numbered 1 to 10 from the bottom of the list up.
        /// </summary>
        private System.Windows.Forms.CheckBox chkOut_service_10;
        private System.Windows.Forms.CheckBox chkOut_service_9;
        private System.Windows.Forms.CheckBox chkOut_service_8;
        private System.Windows.Forms.CheckBox chkOut_service_7;
        private System.Windows.Forms.CheckBox chkOut_service_6;
        private System.Windows.Forms.CheckBox chkOut_service_5;
        private System.Windows.Forms.CheckBox chkOut_service_4;
        private System.Windows.Forms.CheckBox chkOut_service_3;
        private System.Windows.Forms.CheckBox chkOut_service_2;
        private System.Windows.Forms.CheckBox chkOut_service_1;
        private System.Windows.Forms.Label label36;
        private System.Windows.Forms.ComboBox comboMonth;
        private System.Windows.Forms.ComboBox comboDay;
        private System.Windows.Forms.Label label37;
        private System.Windows.Forms.GroupBox groupBox5;
        /// <summary>
        /// End-time selectors (month, day, hour, minute). initForm fills them with the same ranges
        /// as the matching start-time combos.
        /// </summary>
        private System.Windows.Forms.ComboBox comb_C_E_Min;
        private System.Windows.Forms.Label label26;
        private System.Windows.Forms.ComboBox comb_C_E_Hour;
        private System.Windows.Forms.Label label33;
        private System.Windows.Forms.ComboBox comb_C_E_Day;
        private System.Windows.Forms.Label label34;
        private System.Windows.Forms.ComboBox comb_C_E_Month;
        private System.Windows.Forms.Label label35;
        private System.Windows.Forms.GroupBox groupBox4;
        /// <summary>
        /// Start-time selectors. Month and day hold the strings "1".."12" and "1".."31", hour and
        /// minute hold "0".."23" and "0".."59", so only hour and minute have an item index equal to
        /// their value.
        /// </summary>
        private System.Windows.Forms.ComboBox comb_C_S_Min;
        private System.Windows.Forms.Label label32;
        private System.Windows.Forms.ComboBox comb_C_S_Hour;
        private System.Windows.Forms.Label label31;
        private System.Windows.Forms.ComboBox comb_C_S_Day;
        private System.Windows.Forms.Label label30;
        private System.Windows.Forms.ComboBox comb_C_S_Month;
        private System.Windows.Forms.Label label27;
        private System.Windows.Forms.ListView lstCommand;
        private System.Windows.Forms.ColumnHeader columnHeader17;
        private System.Windows.Forms.ColumnHeader columnHeader18;
        private System.Windows.Forms.ColumnHeader columnHeader19;
        private System.Windows.Forms.ColumnHeader columnHeader20;
        private System.Windows.Forms.ColumnHeader columnHeader21;
        private System.Windows.Forms.ColumnHeader columnHeader22;
        private System.Windows.Forms.ColumnHeader columnHeader23;
        private System.Windows.Forms.ColumnHeader columnHeader24;
        private System.Windows.Forms.ColumnHeader columnHeader25;
        private System.Windows.Forms.ColumnHeader columnHeader26;
        private System.Windows.Forms.ColumnHeader columnHeader27;
        private System.Windows.Forms.ColumnHeader columnHeader28;
        private System.Windows.Forms.Button btnEdit_Com;
        private System.Windows.Forms.Button btnUpdate_gen;
        private System.Windows.Forms.GroupBox groupBox6;
        /// <summary>
        /// Eight checkboxes named bit0 to bit7, one per bit of an eight-bit value.
        /// </summary>
        private System.Windows.Forms.CheckBox chk_e_bit7;
        private System.Windows.Forms.CheckBox chk_e_bit6;
        private System.Windows.Forms.CheckBox chk_e_bit5;
        private System.Windows.Forms.CheckBox chk_e_bit4;
        private System.Windows.Forms.CheckBox chk_e_bit3;
        private System.Windows.Forms.CheckBox chk_e_bit2;
        private System.Windows.Forms.CheckBox chk_e_bit1;
        private System.Windows.Forms.CheckBox chk_e_bit0;
        private System.Windows.Forms.ColumnHeader columnHeader10;
        private System.Windows.Forms.ProgressBar progressBar1;
        /// <summary>
        /// Group shown only when the panel type is 4 or 5. initForm switches it on or off together
        /// with txtPriority and its label, and always sets groupBox2 to the opposite state.
        /// </summary>
        private System.Windows.Forms.GroupBox IC_plus;
        private System.Windows.Forms.CheckBox chkInph_transf;
        private System.Windows.Forms.Label label25;
        private System.Windows.Forms.TextBox txtIC5;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.TextBox txtIC4;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.TextBox txtIC3;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.TextBox txtIC2;
        private System.Windows.Forms.TextBox txtIC1;
        private System.Windows.Forms.TextBox txtIC6;
        private System.Windows.Forms.Label label16;
        private System.Windows.Forms.Label label28;
        private System.Windows.Forms.TextBox txtIC7;
        private System.Windows.Forms.Label label38;
        private System.Windows.Forms.Label label39;
        private System.Windows.Forms.Label label40;
        private System.Windows.Forms.Label label41;
        private System.Windows.Forms.Label label42;
        private System.Windows.Forms.Label label43;
        private System.Windows.Forms.Label label44;
        /// <summary>
        /// Its HelpNamespace is set in initForm, and every help button passes that same path to
        /// Help.ShowHelp.
        /// </summary>
        private System.Windows.Forms.HelpProvider helpProvider1;
        private System.Windows.Forms.Button btnHelp_Gen;
        private System.Windows.Forms.Button btnHelp_Command;
        private System.Windows.Forms.Button btnHelp_Holiday;
        private System.Windows.Forms.Button btnHelp_System;
        private System.Windows.Forms.GroupBox groupBox7;
        private System.Windows.Forms.Label label48;
        private System.Windows.Forms.ComboBox comb_util;
        private System.Windows.Forms.Label label47;
        private System.Windows.Forms.TextBox txtIC0;
        private System.Windows.Forms.TextBox txtCT_ratio;
        private System.Windows.Forms.Button btnPrint_sys;
        private System.Windows.Forms.Button btnPrint_holiday;
        private System.Windows.Forms.Button btnPrint_command;
        private System.Windows.Forms.Button btnPrint_gen;
        private System.Windows.Forms.Button btnAdd_Com;
        private System.Windows.Forms.Button btnDel_Com;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Button btnApply_sys;
        private System.Windows.Forms.Button btnClose_sys;
        private System.Windows.Forms.Button btnAdd_holiday;
        private System.Windows.Forms.Button btnUpdate_holiday;
        private System.Windows.Forms.Button btnDel_holiday;
        private System.Windows.Forms.Button btnClose_holiday;
        private System.Windows.Forms.Button btnApply_holiday;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.Label label29;
        private System.Windows.Forms.Label label49;
        private System.Windows.Forms.Label label50;
        private System.Windows.Forms.Label label51;
        private System.Windows.Forms.Label label52;
        private System.Windows.Forms.Label label53;
        private System.Windows.Forms.Label label54;
        private System.Windows.Forms.Label label55;
        private System.Windows.Forms.CheckBox chkSpecialATS;
        private System.Windows.Forms.Label lblSV2;
        private System.Windows.Forms.Label lblSV1;
        private System.Windows.Forms.Label label56;

        /// <summary>
        /// Fields typed with nested types of clsPM_CFG_ALL. None of them is assigned in the
        /// constructor or initForm.
        /// </summary>
        private clsPM_CFG_ALL.Write_prom d1;
        private clsPM_CFG_ALL.Read_prom d2;
        private clsPM_CFG_ALL.process_status d3;

        /// <summary>
        /// Configuration object of type clsPM_CFG_ALL. The constructor and initForm do not assign
        /// it, so it stays null until something else sets it.
        /// </summary>
        private clsPM_CFG_ALL cfg_all;

        /// <summary>
        /// Opens the help file set in initForm. The same call is made for every tab, so no
        /// tab-specific section is chosen.
        /// </summary>
        private void btnHelp_Gen_Click(object sender, System.EventArgs e)
        {
            Help.ShowHelp(this, this.helpProvider1.HelpNamespace);
        }

        private void btnHelp_Command_Click(object sender, System.EventArgs e)
        {
            Help.ShowHelp(this, this.helpProvider1.HelpNamespace);
        }

        private void btnHelp_Holiday_Click(object sender, System.EventArgs e)
        {
            Help.ShowHelp(this, this.helpProvider1.HelpNamespace);
        }

        private void btnHelp_System_Click(object sender, System.EventArgs e)
        {
            Help.ShowHelp(this, this.helpProvider1.HelpNamespace);
        }

        /// <summary>
        /// A WinForms timer created with each form instance. Its events run on the UI thread, and
        /// nothing here sets its interval or starts it.
        /// </summary>
        System.Windows.Forms.Timer timeout = new System.Windows.Forms.Timer();
        /// <summary>
        /// Flag that starts false for every new form.
        /// </summary>
        bool bWaiting = false;

		/// <summary>
		/// InitializeComponent must run before initForm. initForm reads and changes controls such
		/// as helpProvider1, the combo boxes and IC_plus, which are null until the designer code
		/// creates them.
		/// </summary>
		public frmMPS_CFG()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

            // Runs the extra setup once per form instance, straight after the controls exist.
            initForm();
		}

        /// <summary>
        /// Called only from the constructor. The combo Items are appended to, not replaced, so
        /// every list is filled exactly once here.
        /// </summary>
        void initForm()
        {
            // Needs clsGlobal.main_form to be set before this dialog is built; otherwise reading
            // its Icon throws NullReferenceException.
            Icon = clsGlobal.main_form.Icon;
            // The relative path is joined by plain concatenation, so AppexePath must end with a
            // directory separator for the file to be found, for example "C:\\app\\" plus
            // "help/MPS_Configuration.html".
            helpProvider1.HelpNamespace = clsGlobal.AppexePath + @"help/MPS_Configuration.html";

            // Panel types 4 and 5 get the priority box, its label and the IC_plus group, with
            // groupBox2 hidden. Any other value, including 0 or an unknown type, falls to the else
            // branch, which shows groupBox2 and hides the other three.
            if ((clsGlobal.panelType == 5) || (clsGlobal.panelType == 4))
            {
                txtPriority.Visible = true;
                label12.Visible = true;
                IC_plus.Visible = true;
                groupBox2.Visible = false;
            }
            else
            {
                // Mirror of the branch above, so each of the four controls ends in a known
                // visibility whatever the designer defaults were.
                txtPriority.Visible = false;
                label12.Visible = false;
                IC_plus.Visible = false;
                groupBox2.Visible = true;
            }

            // The upper bound 13 is exclusive, so i runs 1..12 and each month combo gets twelve
            // entries. Entry "1" is at index 0.
            for (int i = 1; i < 13; i++)
            {
                comboMonth.Items.Add(i.ToString());
                comb_C_S_Month.Items.Add(i.ToString());
                comb_C_E_Month.Items.Add(i.ToString());
            }

            // Days run 1..31 in all three day combos, the same 31 entries whatever month is
            // selected.
            for (int i = 1; i < 32; i++)
            {
                comboDay.Items.Add(i.ToString());
                comb_C_S_Day.Items.Add(i.ToString());
                comb_C_E_Day.Items.Add(i.ToString());
            }

            // Hours start at 0, so i runs 0..23, and each hour combo has 24 entries whose index
            // equals the hour.
            for (int i = 0; i < 24; i++)
            {
                comb_C_S_Hour.Items.Add(i.ToString());
                comb_C_E_Hour.Items.Add(i.ToString());
            }

            // Minutes 0..59 give 60 entries per minute combo. As with hours, the index equals the
            // value.
            for (int i = 0; i < 60; i++)
            {
                comb_C_S_Min.Items.Add(i.ToString());
                comb_C_E_Min.Items.Add(i.ToString());
            }
            
        }
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// disposing is true only on an explicit Dispose or Close call. From a finalizer it is
			// false, and managed objects such as components must not be touched then.
			if( disposing )
			{
				// components can be null when the designer created nothing that needs it, so it is
				// checked before disposing.
				if (components != null) 
				{
					components.Dispose();
				}
			}
			// Called in both cases so the base Form always releases its window handle and child
			// controls.
			base.Dispose( disposing );
		}

	}
}
