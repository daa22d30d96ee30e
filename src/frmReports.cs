/*
 * Builds a plain-text report of controller settings and readings from shared static data, shows it
 * in a read-only text box, and can save or print it. On load and on each checkbox change,
 * generate_report_from_checkboxes turns the checkboxes into ReportSectionFlags, and
 * generate_report joins the matching section strings in a fixed order into txtReport. Other code
 * can also set the public ReportSectionFlags itself and then call generate_report. Printing writes
 * the text to a file, reopens it as fileToPrint, and lets the PrintPage handler read it page by
 * page. The handler takes the header lines from txtReport, counted by headerLineCount. The static
 * section builders can be called without an open form, but they branch on the static isHpanel.
 */
using System;
using System.Windows.Forms;
using System.Drawing.Printing;	//PrintDocument
using System.Drawing;
using System.IO;	//reporting
using Microsoft.Win32;

namespace Calveria
{
	public class frmReports : System.Windows.Forms.Form
	{
		/// <summary>
		/// Point size for every printed font; the on-screen text box uses its own 8.25 point font.
		/// </summary>
		private const float fontSize = 8f;

		private HelpProvider helpProvider1;
		private Label lblType;
		/// <summary>
		/// Holds the finished report text; printing also reads its first headerLineCount lines
		/// directly from here.
		/// </summary>
		private TextBox txtReport;
		private Button btnSave;
		private Button btnPrint;
		private Button btnClose;
		private Button btnHelp;
		private CheckBox chkDisplayPanel;
		private CheckBox chkConfiguration;
		private CheckBox chkEventLog;
		private CheckBox chkAlarmLog;
		private PrintDocument printDocument1;
		/// <summary>
		/// Replaced during printing: bold for the header lines at the start of each page, then
		/// regular or underlined as each body line is read.
		/// </summary>
		private Font printFont;
		/// <summary>
		/// Opened by Print_Report and read across successive PrintPage calls; it is only valid
		/// between its opening and the Close after Print returns.
		/// </summary>
		private StreamReader fileToPrint;	//for printing
		/// <summary>
		/// Number of leading report lines that printing takes from txtReport instead of the file;
		/// generate_report sets it to match the header it writes.
		/// </summary>
		private int headerLineCount;
		private System.Windows.Forms.CheckBox chkNameplate;
		private System.Windows.Forms.CheckBox chkDialout;
		private System.Windows.Forms.CheckBox chkDCPVersion;
		/// <summary>
		/// Static so the static section builders can pick H-panel or split-core channels and omit
		/// lines; it is set in the constructor, so before any frmReports exists it keeps the
		/// default false.
		/// </summary>
		public static bool isHpanel;
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Selects the report sections: each bool includes its section, and the three int members
		/// are passed through as the selector argument of the matching form's ReportString.
		/// </summary>
		public struct ReportSectionFlags_struct
		{
			public bool DisplayPanel;
			public bool Governor;
			public bool Regulator;
			public bool Engine;
			public bool Generator;
			public bool BiFuel;
			public bool MPS_Generators;
			public bool MPS_Commands;
			public bool MPS_Holidays;
			public bool MPS_SystemSettings;
			public bool AlarmLog;
			public bool EventLog;
			public bool Nameplate;
			public bool Dialout;
			public bool DCPVersion;
			public bool AirFuel;
			public bool ThermalProtection;
			public int AIConfig;	//0=no report, 1=selected form report only, -1=all
			public int DIConfig;	//0=no report, 1=selected form report only, -1=all
			public int TransferSwitch;	//0=no report, 1=selected form report only, -1=all
			public bool Exercise;
			public bool LogSettings;
		}
		/// <summary>
		/// Public so callers can call Zero_ReportSectionFlags, set chosen members and call
		/// generate_report without using the checkboxes.
		/// </summary>
		public ReportSectionFlags_struct ReportSectionFlags;

		/// <summary>
		/// Reset to 0 by Print_Report and incremented once per PrintPage call; it is shown at the
		/// end of the first printed line of each page.
		/// </summary>
		int page_number = 0;

		/// <summary>
		/// InitializeComponent must run first, because helpProvider1 and the other controls used
		/// below are created there.
		/// </summary>
		public frmReports()
		{
			InitializeComponent();
			Icon = clsGlobal.main_form.Icon;
			helpProvider1.HelpNamespace = clsGlobal.AppexePath + "help/Reports.html";

			Zero_ReportSectionFlags(); //initialize
			// Refreshes the static panel kind each time the form is built, before Load generates
			// the first report.
			isHpanel = clsGlobal.isHPanel();
		}

    	/// <summary>
    	/// Clean up any resources being used.
    	/// </summary>
    	protected override void Dispose( bool disposing )
		{
			// Only managed components are released here; base.Dispose runs in every case.
			if( disposing )
			{
				if (components != null) 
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
			this.lblType = new System.Windows.Forms.Label();
			this.txtReport = new System.Windows.Forms.TextBox();
			this.btnHelp = new System.Windows.Forms.Button();
			this.btnSave = new System.Windows.Forms.Button();
			this.btnPrint = new System.Windows.Forms.Button();
			this.btnClose = new System.Windows.Forms.Button();
			this.chkConfiguration = new System.Windows.Forms.CheckBox();
			this.chkDisplayPanel = new System.Windows.Forms.CheckBox();
			this.chkEventLog = new System.Windows.Forms.CheckBox();
			this.chkAlarmLog = new System.Windows.Forms.CheckBox();
			this.printDocument1 = new System.Drawing.Printing.PrintDocument();
			this.chkNameplate = new System.Windows.Forms.CheckBox();
			this.chkDialout = new System.Windows.Forms.CheckBox();
			this.chkDCPVersion = new System.Windows.Forms.CheckBox();
			this.SuspendLayout();
			// 
			// lblType
			// 
			this.lblType.Location = new System.Drawing.Point(8, 8);
			this.lblType.Name = "lblType";
			this.lblType.TabIndex = 1;
			this.lblType.Text = "Include:";
			// 
			// txtReport
			// 
			this.txtReport.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.txtReport.BackColor = System.Drawing.SystemColors.Window;
			this.txtReport.Font = new System.Drawing.Font("Courier New", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.txtReport.HideSelection = false;
			this.txtReport.Location = new System.Drawing.Point(136, 8);
			this.txtReport.Multiline = true;
			this.txtReport.Name = "txtReport";
			this.txtReport.ReadOnly = true;
			this.txtReport.ScrollBars = System.Windows.Forms.ScrollBars.Both;
			this.txtReport.Size = new System.Drawing.Size(520, 208);
			this.txtReport.TabIndex = 3;
			this.txtReport.TabStop = false;
			this.txtReport.Text = "         1         2         3         4         5         6         7\r\n1234567890123456789012345678901234567890123456789012345678901234567890";
			this.txtReport.WordWrap = false;
			// 
			// btnHelp
			// 
			this.btnHelp.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.btnHelp.Location = new System.Drawing.Point(584, 224);
			this.btnHelp.Name = "btnHelp";
			this.btnHelp.TabIndex = 3;
			this.btnHelp.Text = "&Help";
			this.btnHelp.Click += new System.EventHandler(this.btnHelp_Click);
			// 
			// btnSave
			// 
			this.btnSave.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.btnSave.Location = new System.Drawing.Point(504, 224);
			this.btnSave.Name = "btnSave";
			this.btnSave.TabIndex = 2;
			this.btnSave.Text = "&Save";
			this.btnSave.Click += new System.EventHandler(this.btnSave_Click);
			// 
			// btnPrint
			// 
			this.btnPrint.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.btnPrint.Location = new System.Drawing.Point(424, 224);
			this.btnPrint.Name = "btnPrint";
			this.btnPrint.TabIndex = 1;
			this.btnPrint.Text = "&Print";
			this.btnPrint.Click += new System.EventHandler(this.btnPrint_Click);
			// 
			// btnClose
			// 
			this.btnClose.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.btnClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnClose.Location = new System.Drawing.Point(344, 224);
			this.btnClose.Name = "btnClose";
			this.btnClose.TabIndex = 0;
			this.btnClose.Text = "&Close";
			// 
			// chkConfiguration
			// 
			this.chkConfiguration.Location = new System.Drawing.Point(24, 48);
			this.chkConfiguration.Name = "chkConfiguration";
			this.chkConfiguration.TabIndex = 10;
			this.chkConfiguration.Text = "Configuration";
			this.chkConfiguration.CheckedChanged += new System.EventHandler(this.chk_any_CheckedChanged);
			// 
			// chkDisplayPanel
			// 
			this.chkDisplayPanel.Location = new System.Drawing.Point(24, 24);
			this.chkDisplayPanel.Name = "chkDisplayPanel";
			this.chkDisplayPanel.TabIndex = 9;
			this.chkDisplayPanel.Text = "Display Panel";
			this.chkDisplayPanel.CheckedChanged += new System.EventHandler(this.chk_any_CheckedChanged);
			// 
			// chkEventLog
			// 
			this.chkEventLog.Location = new System.Drawing.Point(24, 96);
			this.chkEventLog.Name = "chkEventLog";
			this.chkEventLog.TabIndex = 8;
			this.chkEventLog.Text = "Event Log";
			this.chkEventLog.CheckedChanged += new System.EventHandler(this.chk_any_CheckedChanged);
			// 
			// chkAlarmLog
			// 
			this.chkAlarmLog.Location = new System.Drawing.Point(24, 72);
			this.chkAlarmLog.Name = "chkAlarmLog";
			this.chkAlarmLog.TabIndex = 7;
			this.chkAlarmLog.Text = "Alarm Log";
			this.chkAlarmLog.CheckedChanged += new System.EventHandler(this.chk_any_CheckedChanged);
			// 
			// printDocument1
			// 
			this.printDocument1.PrintPage += new System.Drawing.Printing.PrintPageEventHandler(this.printDocument1_PrintPage);
			// 
			// chkNameplate
			// 
			this.chkNameplate.Location = new System.Drawing.Point(24, 120);
			this.chkNameplate.Name = "chkNameplate";
			this.chkNameplate.TabIndex = 11;
			this.chkNameplate.Text = "Nameplate";
			this.chkNameplate.Visible = false;
			// 
			// chkDialout
			// 
			this.chkDialout.Location = new System.Drawing.Point(24, 144);
			this.chkDialout.Name = "chkDialout";
			this.chkDialout.TabIndex = 12;
			this.chkDialout.Text = "Dialout No.\'s";
			this.chkDialout.Visible = false;
			// 
			// chkDCPVersion
			// 
			this.chkDCPVersion.Location = new System.Drawing.Point(24, 168);
			this.chkDCPVersion.Name = "chkDCPVersion";
			this.chkDCPVersion.TabIndex = 13;
			this.chkDCPVersion.Text = "DCP Version";
			this.chkDCPVersion.Visible = false;
			// 
			// frmReports
			// 
			this.AcceptButton = this.btnClose;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.btnClose;
			this.ClientSize = new System.Drawing.Size(664, 253);
			this.Controls.Add(this.chkDCPVersion);
			this.Controls.Add(this.chkDialout);
			this.Controls.Add(this.chkNameplate);
			this.Controls.Add(this.chkConfiguration);
			this.Controls.Add(this.chkDisplayPanel);
			this.Controls.Add(this.chkEventLog);
			this.Controls.Add(this.chkAlarmLog);
			this.Controls.Add(this.btnClose);
			this.Controls.Add(this.btnPrint);
			this.Controls.Add(this.btnSave);
			this.Controls.Add(this.btnHelp);
			this.Controls.Add(this.txtReport);
			this.Controls.Add(this.lblType);
			this.KeyPreview = true;
			this.MinimizeBox = false;
			this.MinimumSize = new System.Drawing.Size(464, 184);
			this.Name = "frmReports";
			this.helpProvider1.SetShowHelp(this, true);
			this.Text = "Reports";
			this.Load += new System.EventHandler(this.frmReports_Load);
			this.KeyUp += new System.Windows.Forms.KeyEventHandler(this.frmReports_KeyUp);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Opens the same help file path that the constructor assigned to
		/// helpProvider1.HelpNamespace.
		/// </summary>
		private void btnHelp_Click(object sender, System.EventArgs e)
		{
			Help.ShowHelp(this, helpProvider1.HelpNamespace);
		}

		/// <summary>
		/// Clears every member of ReportSectionFlags: the seventeen chained bools, the three int
		/// selectors to 0, then Exercise and LogSettings.
		/// </summary>
		public void Zero_ReportSectionFlags()	//all to false
		{
			ReportSectionFlags.DisplayPanel
				= ReportSectionFlags.Governor
				= ReportSectionFlags.Regulator
				= ReportSectionFlags.Engine
				= ReportSectionFlags.Generator
				= ReportSectionFlags.BiFuel
				= ReportSectionFlags.MPS_Generators
				= ReportSectionFlags.MPS_Commands
				= ReportSectionFlags.MPS_Holidays
				= ReportSectionFlags.MPS_SystemSettings
				= ReportSectionFlags.AlarmLog
				= ReportSectionFlags.EventLog
				= ReportSectionFlags.Nameplate
				= ReportSectionFlags.Dialout
				= ReportSectionFlags.DCPVersion
				= ReportSectionFlags.AirFuel
				= ReportSectionFlags.ThermalProtection
				= false;
			ReportSectionFlags.AIConfig
				= ReportSectionFlags.DIConfig
				= ReportSectionFlags.TransferSwitch
				= 0;	//none of these sections
			ReportSectionFlags.Exercise = ReportSectionFlags.LogSettings = false;
		}
		
		/// <summary>
		/// Maps the checkboxes onto ReportSectionFlags and rebuilds the text; this method leaves
		/// AirFuel, ThermalProtection and LogSettings false.
		/// </summary>
		private void generate_report_from_checkboxes()
		{
			// Starting from a cleared set keeps no flags from an earlier run or from another
			// caller.
			Zero_ReportSectionFlags();
			ReportSectionFlags.DisplayPanel = chkDisplayPanel.Checked;
			if (chkConfiguration.Checked)
			{
				// Configuration expands to the MPS_ sections on system or integrated controllers,
				// and to the governor, regulator, engine and generator sections otherwise.
				if (clsGlobal.isSystemController()	//system controller
					|| clsGlobal.isIntegratedController()	//integrated controller
					)
					ReportSectionFlags.MPS_Generators
						= ReportSectionFlags.MPS_Commands
						= ReportSectionFlags.MPS_Holidays
						= ReportSectionFlags.MPS_SystemSettings
						= true;
				else
				{
					ReportSectionFlags.Governor
						= ReportSectionFlags.Regulator
						= ReportSectionFlags.Engine
						= ReportSectionFlags.Generator
						= true;
					// The bi-fuel section is added only when clsGlobal.isBiFuel() says so.
					ReportSectionFlags.BiFuel = clsGlobal.isBiFuel();
				}
				// -1 asks the analog and digital input reports for all entries, while the transfer
				// switch gets 1, following the selector meaning on the struct.
				ReportSectionFlags.AIConfig = -1;
				ReportSectionFlags.DIConfig = -1;
				ReportSectionFlags.TransferSwitch = 1;
				ReportSectionFlags.Exercise = true;
			}
			ReportSectionFlags.AlarmLog = chkAlarmLog.Checked;
			ReportSectionFlags.EventLog = chkEventLog.Checked;
			ReportSectionFlags.Nameplate = chkNameplate.Checked;
			ReportSectionFlags.Dialout = chkDialout.Checked;
			ReportSectionFlags.DCPVersion = chkDCPVersion.Checked;
			// Rebuilds at once so the text box always matches the checkboxes.
			generate_report();
		}

		/// <summary>
		/// Concatenates the header, each selected section in the order of the if-blocks below, and
		/// a closing line, then shows the result in txtReport.
		/// </summary>
		public void generate_report()
		{
			string rpt = "";
			bool any_sections_selected = false;

			// The title line plus one blank line make the two header lines that printing repeats
			// on every page.
			rpt = "CalveRia-DCP Report  (" + DateTime.Now.ToString() + ")\r\n\r\n";
			headerLineCount = 2;	//update this number when rpt is updated here
			// When the nameplate is not selected, NameplateReportString(false) still adds any
			// parts that are not empty, but that does not count as a selected section.
			if (ReportSectionFlags.Nameplate)
			{
				rpt += NameplateReportString(true);
				any_sections_selected = true;
			}
			else
				rpt += NameplateReportString(false);
			if (ReportSectionFlags.DCPVersion)
			{
				rpt += DCPVersionReportString();
				any_sections_selected = true;
			}
			if (ReportSectionFlags.DisplayPanel)
			{
				rpt += DisplayPanelReportString();
				any_sections_selected = true;
			}
			if (ReportSectionFlags.Governor)
			{
				rpt += GovernorReportString();
				any_sections_selected = true;
			}
			if (ReportSectionFlags.AirFuel)
			{
				rpt += AirFuelReportString();
				any_sections_selected = true;
			}
			if (ReportSectionFlags.Regulator)
			{
				rpt += RegulatorReportString();
				any_sections_selected = true;
			}
			if (ReportSectionFlags.ThermalProtection)
			{
				rpt += ThermalProtectionReportString();
				any_sections_selected = true;
			}
			if (ReportSectionFlags.Engine)
			{
				rpt += EngineReportString();
				any_sections_selected = true;
			}
			if (ReportSectionFlags.Generator)
			{
				rpt += GeneratorReportString();
				any_sections_selected = true;
			}
			if (ReportSectionFlags.BiFuel)
			{
				rpt += BiFuel_ReportString();
				any_sections_selected = true;
			}
			// Any non-zero selector includes the section; the value itself is passed on as the
			// selector.
			if (ReportSectionFlags.AIConfig != 0)
			{
				rpt += AIConfigReportString(ReportSectionFlags.AIConfig);
				any_sections_selected = true;
			}
			if (ReportSectionFlags.DIConfig != 0)
			{
				rpt += DIConfigReportString(ReportSectionFlags.DIConfig);
				any_sections_selected = true;
			}
			if (ReportSectionFlags.TransferSwitch != 0)
			{
				rpt += TransferSwitchReportString(ReportSectionFlags.TransferSwitch);
				any_sections_selected = true;
			}
			if (ReportSectionFlags.Exercise)
			{
				rpt += ExerciseReportString();
				any_sections_selected = true;
			}
			if (ReportSectionFlags.MPS_Generators)
			{
				rpt += MPS_Generators_ReportString();
				any_sections_selected = true;
			}
			if (ReportSectionFlags.MPS_Commands)
			{
				rpt += MPS_Commands_ReportString();
				any_sections_selected = true;
			}
			if (ReportSectionFlags.MPS_Holidays)
			{
				rpt += MPS_Holidays_ReportString();
				any_sections_selected = true;
			}
			if (ReportSectionFlags.MPS_SystemSettings)
			{
				rpt += MPS_SystemSettings_ReportString();
				any_sections_selected = true;
			}
			if (ReportSectionFlags.AlarmLog)
			{
				// The log text is built ahead of time by the log display form; frmReports_Load
				// disables the checkbox while that text is null.
				rpt += frmAlarmLog_Display.ReportString;
				any_sections_selected = true;
			}
			if (ReportSectionFlags.EventLog)
			{
				rpt += frmEventLog_Display.ReportString;
				any_sections_selected = true;
			}
			if (ReportSectionFlags.LogSettings)
			{
				rpt += LogSettingsReportString();
				any_sections_selected = true;
			}
			if (ReportSectionFlags.Dialout)
			{
				rpt += DialoutReportString();
				any_sections_selected = true;
			}
			//update just above here if including more stuff

			if (any_sections_selected)
				rpt += "END OF REPORT.\r\n";
			else
				rpt += "(NO REPORT SECTIONS SELECTED.)\r\n";
			// The closing line tells an empty selection apart from a finished report.
			txtReport.Text = rpt;
		}

		/// <summary>
		/// Prints the current text: saves it to a file, skips the header lines in that file, and
		/// runs the print job that reads the rest through PrintPage.
		/// </summary>
		public void Print_Report()
		{
			string fullname;

			// A fixed file under the local application data folder, overwritten on each print.
			fullname = System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData) + "\\Calveria-DCP-report.txt";
			write_text_to_file(txtReport.Text, fullname);

			this.fileToPrint = new StreamReader(fullname);
			for (int i = 0; i < headerLineCount; ++i)	//skip the header lines, which we will handle specially
				fileToPrint.ReadLine();
			page_number = 0;
			// Log tables are wide: the alarm columns add up to 21+9+6+9+9+6×12 = 126 characters,
			// plus 4 for the row number, making 130, so landscape is used whenever a log is
			// included.
			printDocument1.DefaultPageSettings.Landscape = (ReportSectionFlags.AlarmLog || ReportSectionFlags.EventLog);
			// Print raises PrintPage once per page until HasMorePages stays false, so the reader
			// can be closed once it returns.
			this.printDocument1.Print();
			this.fileToPrint.Close();
		}

		#region Buttons
		private void btnPrint_Click(object sender, System.EventArgs e)
		{
			Print_Report();
		}

		/// <summary>
		/// Offers report.txt in the Documents folder and writes the file only when OK is chosen
		/// with a non-empty file name.
		/// </summary>
		private void btnSave_Click(object sender, System.EventArgs e)
		{
			SaveFileDialog dlg = new SaveFileDialog();
			dlg.FileName = "report.txt";
			dlg.Title = "Save Report as Text";
			dlg.Filter = "Text files|*.txt";
			dlg.FilterIndex = 1;
			dlg.DefaultExt = "txt";
			dlg.InitialDirectory = System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments);
			dlg.RestoreDirectory = true;
			DialogResult result = dlg.ShowDialog();

			if ((result == DialogResult.OK)
				&& (dlg.FileName != ""))	//OK and selected a file name
			{
				write_text_to_file(txtReport.Text, dlg.FileName);
			}
		}

		/// <summary>
		/// File.CreateText creates the file or overwrites an existing one; any exception it throws
		/// reaches the caller.
		/// </summary>
		private void write_text_to_file(string txt, string fullpath)
		{
			StreamWriter outFile = File.CreateText(fullpath);
			if (outFile != null)
			{
				outFile.Write(txt);
				outFile.Close();
			}
		}

		#endregion
		/// <summary>
		/// Renders one page. Rows 0 to headerLineCount-1 are redrawn from txtReport on every page,
		/// so the header repeats. The rest are read from fileToPrint until the page is full or the
		/// file ends. More pages are requested only when the last read line was not null.
		/// </summary>
		private void printDocument1_PrintPage(object sender, System.Drawing.Printing.PrintPageEventArgs ev)
		{
			float yPos = 0;
			int i = 0;
			float leftMargin = ev.MarginBounds.Left;
			float topMargin = ev.MarginBounds.Top;
			string line = null;
			float linesPerPage;

			page_number++;

			// A new bold font is made at the start of every page, so the header lines always print
			// bold.
			this.printFont = new System.Drawing.Font("Courier New", fontSize, FontStyle.Bold);

			// Calculate the number of lines per page.
			linesPerPage = ev.MarginBounds.Height / this.printFont.GetHeight(ev.Graphics);

			// Print each line of the file.
			for (i = 0; i < linesPerPage; i++)
			{
				if (i < this.headerLineCount && i < this.txtReport.Lines.Length)
				{	//use our header
					line = this.txtReport.Lines[i];
					// The first header line is trimmed and padded to 70 characters, then "Page 12"
					// is padded left to 8 (" Page 12"), so the page number ends at column 78.
					if (i == 0)
						line = line.TrimEnd().PadRight(70) + ("Page " + page_number.ToString()).PadLeft(8);
				}
				else
				{	//use the data from the file
					// Body lines come from the file, whose header lines Print_Report already
					// skipped.
					line = fileToPrint.ReadLine();
					if (line != null && line.Length > 0)
					{
						// An indented line is printed regular; a line starting with a visible
						// character is a section heading and is underlined. Empty lines keep the
						// current font.
						if (char.IsWhiteSpace(line, 0))
						{	//not a heading line
							if (printFont.Style != FontStyle.Regular)
								printFont = new System.Drawing.Font("Courier New", fontSize, FontStyle.Regular);
						}
						else	//heading line
						{
							if (printFont.Style != FontStyle.Underline)
								printFont = new System.Drawing.Font("Courier New", fontSize, FontStyle.Underline);
						}
					}
				}
				// A null from ReadLine means end of file; line stays null, so the job ends after
				// this page.
				if (line == null)	//EOF
					break;

				// Every font has the same point size, so rows are evenly spaced whichever style is
				// in use.
				yPos = topMargin + (i * printFont.GetHeight(ev.Graphics));
				ev.Graphics.DrawString(line, printFont, System.Drawing.Brushes.Black, leftMargin, yPos, new StringFormat());
			}

			// now print, If more lines keep trying
			if (line != null)
				ev.HasMorePages = true;
		}

		/// <summary>
		/// A log checkbox can only be used once its display form has produced report text; a
		/// disabled box is also cleared. Then the first report is built.
		/// </summary>
		private void frmReports_Load(object sender, System.EventArgs e)
		{
			chkAlarmLog.Enabled = (frmAlarmLog_Display.ReportString == null) ? false : true;
			chkAlarmLog.Checked = chkAlarmLog.Enabled ? chkAlarmLog.Checked : false;
			chkEventLog.Enabled = (frmEventLog_Display.ReportString == null) ? false : true;
			chkEventLog.Checked = chkEventLog.Enabled ? chkEventLog.Checked : false;
			generate_report_from_checkboxes();
		}

		/// <summary>
		/// Each line right-aligns its label to 28 characters and its value to 16, after a two-space
		/// indent.
		/// </summary>
		public static string BiFuel_ReportString()
		{
			string rpt = "";

			rpt += "BiFuel Settings:\r\n";
			rpt += "  " + "Gas Controller \"P\" Gain: ".PadLeft(28)
				+ clsGlobal.Bi_fuel.GasKP.ToString().PadLeft(16) + "\r\n";
			rpt += "  " + "Gas Controller \"I\" Gain: ".PadLeft(28)
				+ clsGlobal.Bi_fuel.GasKI.ToString().PadLeft(16) + "\r\n";
			rpt += "  " + "Gas Controller \"D\" Gain: ".PadLeft(28)
				+ clsGlobal.Bi_fuel.GasKD.ToString().PadLeft(16) + "\r\n";
			rpt += "  " + "Gas Set Point (Test): ".PadLeft(28)
				+ clsGlobal.Bi_fuel.GasSetPoint.ToString().PadLeft(16) + "\r\n";
			rpt += "  " + "Engine Type: ".PadLeft(28)
				+ clsGlobal.engine_type_str(clsGlobal.Bi_fuel.EngineType).PadLeft(16) + "\r\n";
			rpt += "  " + "Auto Gas Control: ".PadLeft(28)
				+ (clsGlobal.Bi_fuel.AutoGasControl != 0 ? "YES" : "NO").PadLeft(16) + "\r\n";
			rpt += "\r\n";
			return rpt;
		}
		/// <summary>
		/// Prints a header row and then one row per configured generator, each value padded to its
		/// header's width; for example a kW Max of 150 becomes "     150". It shows a notice when
		/// gen_number is below 1.
		/// </summary>
		public static string MPS_Generators_ReportString()
		{
			string name = "Name".PadRight(20);
			string kwmax = "kW Max".PadLeft(8);
			string kwmin = "kW Min".PadLeft(8);
			string kwkvar = "kVAR/kW".PadLeft(8);
			string priority = "Priority".PadLeft(8);
			string slaveID = "Slave ID".PadLeft(8);
			string rpt = "";

			rpt += "MPS Generators:\r\n";
			if (clsPM_CFG_ALL.gen_sys_cfg.gen_number < 1)
				rpt += "(No generator configurations have been read.)\r\n";
			else
			{
				rpt += "  "
					+ name + "  "
					+ kwmax + "  "
					+ kwmin + "  "
					+ kwkvar + "  "
					+ priority + "  "
					+ slaveID
					+ "\r\n";
				for (byte g = 0; g < clsPM_CFG_ALL.gen_sys_cfg.gen_number; ++g)
					rpt += "  "
						+ clsPM_CFG_ALL.gen_cfg[g].gen_name.PadRight(name.Length) + "  "
						+ clsPM_CFG_ALL.gen_cfg[g].gen_kwmax.ToString().PadLeft(kwmax.Length) + "  "
						+ clsPM_CFG_ALL.gen_cfg[g].gen_kwmin.ToString().PadLeft(kwmin.Length) + "  "
						+ clsPM_CFG_ALL.gen_cfg[g].gen_kvarkw.ToString().PadLeft(kwkvar.Length) + "  "
						+ clsPM_CFG_ALL.gen_cfg[g].gen_priority.ToString().PadLeft(priority.Length) + "  "
						+ clsPM_CFG_ALL.gen_cfg[g].gen_slaveID.ToString().PadLeft(slaveID.Length)
						+ "\r\n";
			}
			rpt += "\r\n";
			return rpt;
		}

		/// <summary>
		/// Maps the low eight bits to day codes, with bit 7 as "Ho", bit 6 as "Su" down to bit 0 as
		/// "Sa". For example 0x41 gives "SuSa", 0 gives "(none)", and higher bits are ignored.
		/// </summary>
		private static string exclude_bits_to_dayString(ushort exclude)
		{
			string[] weekday_str = { "Ho", "Su", "Mo", "Tu", "We", "Th", "Fr", "Sa" };
			string allday;
			if (exclude == 0)
				allday = "(none)";
			else
			{
				allday = "";
				for (int d = 0; d < weekday_str.Length; ++d)
					if ((exclude & (1 << (weekday_str.Length - 1 - d))) != 0)
						allday += weekday_str[d];
			}
			return allday;
		}

		/// <summary>
		/// Lists at most 20 commands, numbered from 0, whatever command_number says. Mode text
		/// comes from frmMPS_CFG.PM_Mode indexed by pm_mode.
		/// </summary>
		public static string MPS_Commands_ReportString()
		{
			string number = "#".PadLeft(2);
			string kw = "kW".PadLeft(5);
			string pf = "PF".PadLeft(3);
			string mode = "Mode".PadRight(25);
			string start = "Start".PadRight(12);
			string end = "End".PadRight(12);
			string exclude = "Exclude".PadRight(16);
			string rpt = "";

			rpt += "MPS Commands:\r\n";
			if (clsPM_CFG_ALL.command_number < 1)
				rpt += "(No command configurations have been read.)\r\n";
			else
			{
				rpt += "  "
					+ number + "  "
					+ kw + "  "
					+ pf + "  "
					+ mode + "  "
					+ start + "  "
					+ end + "  "
					+ exclude
					+ "\r\n";
				// Start and end print as month abbreviation, space-padded day and zero-padded
				// time; for example day 5 at 7:00 gives "<abbr>  5 07:00", padded to 12.
				for (byte i = 0; i < clsPM_CFG_ALL.command_number && i < 20; ++i)
					rpt += "  "
						+ (i).ToString().PadLeft(number.Length) + "  "
						+ clsPM_CFG_ALL.command_cfg[i].kw.ToString().PadLeft(kw.Length) + "  "
						+ clsPM_CFG_ALL.command_cfg[i].pf.ToString().PadLeft(pf.Length) + "  "
						+ frmMPS_CFG.PM_Mode[clsPM_CFG_ALL.command_cfg[i].pm_mode].PadRight(mode.Length) + "  "
						+ (clsGlobal.MonthAbbr[clsPM_CFG_ALL.command_cfg[i].start_month]
							+ " " + clsPM_CFG_ALL.command_cfg[i].start_day.ToString().PadLeft(2)
							+ " " + clsPM_CFG_ALL.command_cfg[i].start_hour.ToString().PadLeft(2, '0')
							+ ":" + clsPM_CFG_ALL.command_cfg[i].start_min.ToString().PadLeft(2, '0')).PadRight(start.Length) + "  "
						+ (clsGlobal.MonthAbbr[clsPM_CFG_ALL.command_cfg[i].end_month]
							+ " " + clsPM_CFG_ALL.command_cfg[i].end_day.ToString().PadLeft(2)
							+ " " + clsPM_CFG_ALL.command_cfg[i].end_hour.ToString().PadLeft(2, '0')
							+ ":" + clsPM_CFG_ALL.command_cfg[i].end_min.ToString().PadLeft(2, '0')).PadRight(end.Length) + "  "
						+ exclude_bits_to_dayString(clsPM_CFG_ALL.command_cfg[i].exclude).PadRight(exclude.Length)
						+ "\r\n";
			}
			rpt += "\r\n";
			return rpt;
		}
		/// <summary>
		/// Lists holidays by zero-based index as a month abbreviation and a two-wide day; a count
		/// below 1 gives a notice.
		/// </summary>
		public static string MPS_Holidays_ReportString()
		{
			string number = "#".PadLeft(2);
			string date = "Date".PadRight(6);
			string rpt = "";

			rpt += "MPS Holidays:\r\n";
			if (clsPM_CFG_ALL.holiday_number < 1)
				rpt += "(No holidays, or holiday configuration not yet read.)\r\n";
			else
			{
				rpt += "  "
					+ number + "  "
					+ date
					+ "\r\n";
				for (byte h = 0; h < clsPM_CFG_ALL.holiday_number; ++h)
					rpt += "  "
						+ h.ToString().PadLeft(number.Length) + "  "
						+ (clsGlobal.MonthAbbr[clsPM_CFG_ALL.holiday_cfg[h].holiday_month]
							+ " " + clsPM_CFG_ALL.holiday_cfg[h].holiday_day.ToString().PadLeft(2)).PadRight(date.Length)
						+ "\r\n";
			}
			rpt += "\r\n";
			return rpt;
		}
		/// <summary>
		/// Reports load shed, line configuration and generator service state for any controller,
		/// then adds ATS lines for system controllers and timing lines for integrated controllers.
		/// </summary>
		public static string MPS_SystemSettings_ReportString()
		{
			string rpt = "";

			rpt += "MPS System Settings:\r\n";
			rpt += "  Load Shed\r\n";
			rpt += "    " + "Load Shed Enable: ".PadLeft(28)
				+ (clsPM_CFG_ALL.gen_sys_cfg.load_shed_ena!=0 ? "Enabled" : "Disabled").PadLeft(16) + "\r\n";
			rpt += "    " + "Critical Load: ".PadLeft(28)
				+ clsPM_CFG_ALL.load_shed_set[0].ToString().PadLeft(16) + "\r\n";
			rpt += "    " + "  Load Shed 1: ".PadLeft(28)
				+ clsPM_CFG_ALL.load_shed_set[1].ToString().PadLeft(16) + "\r\n";
			rpt += "    " + "  Load Shed 2: ".PadLeft(28)
				+ clsPM_CFG_ALL.load_shed_set[2].ToString().PadLeft(16) + "\r\n";
			rpt += "    " + "  Load Shed 3: ".PadLeft(28)
				+ clsPM_CFG_ALL.load_shed_set[3].ToString().PadLeft(16) + "\r\n";
			rpt += "  Line Configuration\r\n";
			rpt += "    " + "System Voltage: ".PadLeft(28)
				+ clsPM_CFG_ALL.system_voltage.ToString().PadLeft(16) + "\r\n";
			rpt += "    " + "Utility CT Ratio: ".PadLeft(28)
				+ clsGlobal.gen.UTIL_CT_Ratio.ToString().PadLeft(16) + "\r\n";
			rpt += "    " + "UTIL Phase-to-Neutral: ".PadLeft(28)
				+ clsGlobal.YES_NO_str(clsGlobal.gen.UTIL_Phase_to_Neutral).PadLeft(16)
				+ (clsGlobal.gen.UTIL_Phase_to_Neutral != 0 ? " (wye)" : " (delta)") + "\r\n";

			rpt += "  Out of Service\r\n";
			// Bit g of out_of_service marks generator g+1; for example 0x5 shows generators 1 and
			// 3 as out of service.
			for (int g = 0; g < clsGlobal.vtag("PM_Gen_Status_count"); ++g)
				rpt += "    " + (("Generator " + (g+1).ToString().PadLeft(2) + ": ").PadLeft(28))
				+ ((clsPM_CFG_ALL.gen_sys_cfg.out_of_service & (1 << g)) != 0 ? "OUT of service" : "IN service")
				+ "\r\n";
			if (clsGlobal.isSystemController())
			{
				rpt += "  ATS Load\r\n";
				// The four ATS load values are listed only while special ATS operation is off.
				if (!clsPM_CFG_ALL.special_ATS_enabled())	//this is the normal band between ats_loadband_start and ats_loadband_stop; show on report otherwise
				{
					rpt += "    " + "ATS Critical Load: ".PadLeft(28)
						+ clsPM_CFG_ALL.ats_load[0].ToString().PadLeft(16)
						+ "\r\n";
					rpt += "    " + "ATS Load 1: ".PadLeft(28)
						+ clsPM_CFG_ALL.ats_load[1].ToString().PadLeft(16)
						+ "\r\n";
					rpt += "    " + "ATS Load 2: ".PadLeft(28)
						+ clsPM_CFG_ALL.ats_load[2].ToString().PadLeft(16)
						+ "\r\n";
					rpt += "    " + "ATS Load 3: ".PadLeft(28)
						+ clsPM_CFG_ALL.ats_load[3].ToString().PadLeft(16)
						+ "\r\n";
				}
				rpt += "    " + "ATS Transfer Delay: ".PadLeft(28)
					+ clsPM_CFG_ALL.gen_sys_cfg.ats_xfer_delay.ToString().PadLeft(16)
					+ "\r\n";
				rpt += "    " + "Special ATS Operation: ".PadLeft(28)
					+ (clsPM_CFG_ALL.special_ATS_enabled() ? "Enabled" : "Disabled").PadLeft(16) + "\r\n";
			}
			if (clsGlobal.isIntegratedController())
			{
				rpt += "  Extra for Integratedd Controller\r\n";
				rpt += "    " + "% Voltage Dropout: ".PadLeft(28)
					+ clsPM_CFG_ALL.voltage_dropout.ToString().PadLeft(16) + "%" + "\r\n";
				rpt += "    " + "% Voltage Pickup: ".PadLeft(28)
					+ clsPM_CFG_ALL.voltage_pickup.ToString().PadLeft(16) + "%" + "\r\n";
				rpt += "    " + "Line Interruption Delay: ".PadLeft(28)
					+ clsPM_CFG_ALL.gen_sys_cfg.line_interrupt_delay.ToString().PadLeft(16)
					+ " [seconds]" + "\r\n";
				rpt += "    " + "Return to Utility Delay: ".PadLeft(28)
					+ clsPM_CFG_ALL.gen_sys_cfg.util_return_delay.ToString().PadLeft(16)
					+ " [seconds]" + "\r\n";
				rpt += "    " + "Signal Before Transfer: ".PadLeft(28)
					+ clsPM_CFG_ALL.singnal_b4_xfer_time.ToString().PadLeft(16)
					+ " [seconds]" + "\r\n";
				rpt += "    " + "Engine Minimum Run Time: ".PadLeft(28)
					+ clsPM_CFG_ALL.gen_sys_cfg.engine_minrun_time.ToString().PadLeft(16)
					+ " [minutes]" + "\r\n";
				// tdn_time counts 100 ms steps, so 25 prints as "25 x [100ms] (2.5 [seconds])".
				rpt += "    " + "TDN Time: ".PadLeft(28)
					+ clsPM_CFG_ALL.gen_sys_cfg.tdn_time.ToString().PadLeft(16)
					+ " x [100ms] ("
					+ (0.1 * (float)clsPM_CFG_ALL.gen_sys_cfg.tdn_time).ToString("#0.0")
					+ " [seconds])" + "\r\n";
				rpt += "    " + "Inphase Transfer: ".PadLeft(28)
					+ (clsPM_CFG_ALL.gen_sys_cfg.inphase_xfer_select != 0 ? "YES" : "NO").PadLeft(16)
					+ "\r\n";
			}
			rpt += "\r\n";
			return rpt;
		}
		/// <summary>
		/// The title uses the panel type name when panelType is in range. The two branches read the
		/// same quantities from different channel numbers for H panels and split-core panels.
		/// </summary>
		public static string DisplayPanelReportString()
		{
			string rpt = "";
			if (clsGlobal.panelType < clsGlobal.PANELTYPE_str.Length)
				rpt += clsGlobal.PANELTYPE_str[clsGlobal.panelType].TrimEnd() + " Report:\r\n";
			else
				rpt += "Display Panel Report:\r\n";
			try
			{
				if (isHpanel)
				{
					rpt += "  Volts A: " + clsGlobal.AnalogValueWithUnits(clsGlobal.H_100_ANALOG_CH.channel_14) + "\r\n";
					rpt += "  Volts B: " + clsGlobal.AnalogValueWithUnits(clsGlobal.H_100_ANALOG_CH.channel_15) + "\r\n";
					rpt += "  Volts C: " + clsGlobal.AnalogValueWithUnits(clsGlobal.H_100_ANALOG_CH.channel_16) + "\r\n";
					rpt += "\r\n";
					rpt += "  Amps A: " + clsGlobal.AnalogValueWithUnits(clsGlobal.H_100_ANALOG_CH.channel_10) + "\r\n";
					rpt += "  Amps B: " + clsGlobal.AnalogValueWithUnits(clsGlobal.H_100_ANALOG_CH.channel_11) + "\r\n";
					rpt += "  Amps C: " + clsGlobal.AnalogValueWithUnits(clsGlobal.H_100_ANALOG_CH.channel_12) + "\r\n";
					rpt += "\r\n";
					rpt += "  Oil Temperature: " + clsGlobal.AnalogValueWithUnits(clsGlobal.H_100_ANALOG_CH.channel_0) + "\r\n";
					rpt += "  Coolant Temperature: " + clsGlobal.AnalogValueWithUnits(clsGlobal.H_100_ANALOG_CH.channel_1) + "\r\n";
					rpt += "  Oil Pressure: " + clsGlobal.AnalogValueWithUnits(clsGlobal.H_100_ANALOG_CH.channel_2) + "\r\n";
					rpt += "\r\n";
					// Battery voltage is the raw value divided by 100 with at least two integer
					// digits: 1375 gives "13.75", 950 gives "09.50".
					rpt += "  Battery Voltage: "
						+ ((float)(clsGlobal.Analog_data[(int)clsGlobal.H_100_ANALOG_CH.channel_9] / 100f)).ToString("###00.00")
						+ " [" + clsGlobal.AnalogNonCachedArray[(int)clsGlobal.H_100_ANALOG_CH.channel_9].Units.TrimStart().TrimEnd() + "]\r\n";
					rpt += "\r\n";
					rpt += "  Power: " + clsGlobal.AnalogValueWithUnits(clsGlobal.H_100_ANALOG_CH.channel_18) + "\r\n";
					// Power factor is also a raw value divided by 100; 85 prints as "0.85".
					rpt += "  Power Factor: " + ((float)(clsGlobal.Analog_data[(int)clsGlobal.H_100_ANALOG_CH.channel_19] / 100f)).ToString("###0.00") + "\r\n";
					rpt += "  Frequency: " + clsGlobal.AnalogValueWithUnits(clsGlobal.H_100_ANALOG_CH.channel_20) + "\r\n";
					rpt += "  RPM: " + clsGlobal.AnalogValueWithUnits(clsGlobal.H_100_ANALOG_CH.channel_21) + "\r\n";
					rpt += "\r\n";
					rpt += "  Engine Hours: " + clsGlobal.engine_hours_run.ToString() + "\r\n";
					rpt += "  Real Time Clock: " + clsGlobal.Tools.GetRTC() + "\r\n";
					rpt += "  Lights and Keyswitch: " + led_display_as_strings() + "\r\n";
					rpt += "  User Output (\"" + clsGlobal.DONonCachedArray[(int)clsGlobal.DON.Output05].DisplayText
						+ "\"): " + (clsGlobal._connect == 0 ? "(unknown)"
							: (clsGlobal.Tools.Get_User_Output() != 0 ? "ON" : "OFF")) + "\r\n";
				}
				else	//splitcore
				{
					rpt += "  Volts A: " + clsGlobal.AnalogValueWithUnits(clsGlobal.channel_t.channel_30) + "\r\n";
					rpt += "  Volts B: " + clsGlobal.AnalogValueWithUnits(clsGlobal.channel_t.channel_31) + "\r\n";
					rpt += "  Volts C: " + clsGlobal.AnalogValueWithUnits(clsGlobal.channel_t.channel_32) + "\r\n";
					rpt += "\r\n";
					rpt += "  Amps A: " + clsGlobal.AnalogValueWithUnits(clsGlobal.channel_t.channel_22) + "\r\n";
					rpt += "  Amps B: " + clsGlobal.AnalogValueWithUnits(clsGlobal.channel_t.channel_23) + "\r\n";
					rpt += "  Amps C: " + clsGlobal.AnalogValueWithUnits(clsGlobal.channel_t.channel_24) + "\r\n";
					rpt += "\r\n";
					rpt += "  Oil Temperature: " + clsGlobal.AnalogValueWithUnits(clsGlobal.channel_t.channel_0) + "\r\n";
					rpt += "  Coolant Temperature: " + clsGlobal.AnalogValueWithUnits(clsGlobal.channel_t.channel_1) + "\r\n";
					rpt += "  Oil Pressure: " + clsGlobal.AnalogValueWithUnits(clsGlobal.channel_t.channel_2) + "\r\n";
					rpt += "\r\n";
					rpt += "  Battery Voltage: "
						+ ((float)(clsGlobal.Analog_data[(int)clsGlobal.channel_t.channel_17] / 100f)).ToString("###00.00")
						+ " [" + clsGlobal.AnalogNonCachedArray[(int)clsGlobal.channel_t.channel_17].Units.TrimStart().TrimEnd() + "]\r\n";
					rpt += "\r\n";
					rpt += "  Power: " + clsGlobal.AnalogValueWithUnits(clsGlobal.channel_t.channel_34) + "\r\n";
					rpt += "  Power Factor: " + ((float)(clsGlobal.Analog_data[(int)clsGlobal.channel_t.channel_36] / 100f)).ToString("###0.00") + "\r\n";
					rpt += "  Frequency: " + clsGlobal.AnalogValueWithUnits(clsGlobal.channel_t.channel_38) + "\r\n";
					rpt += "  RPM: " + clsGlobal.AnalogValueWithUnits(clsGlobal.channel_t.channel_40) + "\r\n";
					rpt += "\r\n";
					rpt += "  Engine Hours: " + clsGlobal.engine_hours_run.ToString() + "\r\n";
					rpt += "  Real Time Clock: " + clsGlobal.Tools.GetRTC() + "\r\n";
					rpt += "  Lights and Keyswitch: " + led_display_as_strings() + "\r\n";
					rpt += "  User Output (\"" + clsGlobal.DONonCachedArray[(int)clsGlobal.DON.Output05].DisplayText
						+ "\"): " + (clsGlobal._connect == 0 ? "(unknown)"
							: (clsGlobal.Tools.Get_User_Output() != 0 ? "ON" : "OFF")) + "\r\n";
				}
			}
			catch (Exception e)
			{
				// Any exception keeps the lines built so far, adds its message and a note, and
				// shows a message box; the section is still returned.
				rpt += "  " + e.Message + "\r\n(The analog configuration doesn't seem to be loaded.)\r\n";
				MessageBox.Show("You'll need to load the analog channel configurations in order to generate the main display report.");
			}
			rpt += "\r\n";
			return rpt;
		}
		/// <summary>
		/// Each of the three lights gives its label or "()", and the key switch reads Auto if
		/// auto_sw is set, else Man if manual_sw is set, else Off; with all lights off in manual
		/// this gives "() () () Key=Man".
		/// </summary>
		public static string led_display_as_strings()
		{
			string display;

			display = "";
			display += clsGlobal.front_panel_leds_array.not_auto_led != 0 ? "(Not Auto) " : "() ";
			display += clsGlobal.front_panel_leds_array.running_led != 0 ? "(Gen Run) " : "() ";
			display += clsGlobal.front_panel_leds_array.fault_led != 0 ? "(Alarm) " : "() ";
			display += "Key=" + (clsGlobal.front_panel_leds_array.auto_sw != 0 ? "Auto"
				: clsGlobal.front_panel_leds_array.manual_sw != 0 ? "Man" : "Off");
			return display;
		}
		/// <summary>
		/// Synchronizing, quiet-test and desync lines appear only when the governor reports that
		/// feature. An actuator type outside the name table shows in hex, e.g. 18 gives "UNKNOWN
		/// (0x0012)".
		/// </summary>
		public static string GovernorReportString()
		{
			string rpt = "";
			rpt += "Governor Settings:\r\n";
			rpt += "  Standby KP: " + clsGlobal.gov.Standby_KP.ToString() + "\r\n";
			rpt += "  Standby KI: " + clsGlobal.gov.Standby_KI.ToString() + "\r\n";
			rpt += "  Standby KD: " + clsGlobal.gov.Standby_KD.ToString() + "\r\n";
			if (clsGlobal.gov.HasSynchronizing())
			{
				rpt += "  Synchronizing KP: " + clsGlobal.gov.Synchronizing_KP.ToString() + "\r\n";
				rpt += "  Synchronizing KI: " + clsGlobal.gov.Synchronizing_KI.ToString() + "\r\n";
				rpt += "  Synchronizing KD: " + clsGlobal.gov.Synchronizing_KD.ToString() + "\r\n";
				rpt += "  Synchronizing Gain: " + clsGlobal.gov.Synchronizing_gain.ToString() + "\r\n";
			}
			else
				rpt += " (No synchronizing.)\r\n";
			if (clsGlobal.gov.HasLowSpeedExercise())
			{
				rpt += "  Quiet-Test KP: " + clsGlobal.gov.LowSpeedExercise_KP.ToString() + "\r\n";
				rpt += "  Quiet-Test KI: " + clsGlobal.gov.LowSpeedExercise_KI.ToString() + "\r\n";
				rpt += "  Quiet-Test KD: " + clsGlobal.gov.LowSpeedExercise_KD.ToString() + "\r\n";
				rpt += "  Quiet-Test Start Position: " + clsGlobal.gov.LowSpeedExercise_StartPosition.ToString() + "\r\n";
			}
			else
				rpt += " (No Quiet-Test feature.)\r\n";
			rpt += "  Diesel: " + clsGlobal.YES_NO_str(clsGlobal.gov.Diesel) + "\r\n";
			rpt += "  Dump Enable: " + frmGovernor.dump_inte[clsGlobal.gov.Dump_Enable] + "\r\n";
			rpt += "  Power KP: " + clsGlobal.gov.Power_KP.ToString() + "\r\n";
			rpt += "  Actuator Type: " + (clsGlobal.gov.Actuator_Type < frmGovernor.actuator.Length
				? frmGovernor.actuator[clsGlobal.gov.Actuator_Type]
				: "UNKNOWN (0x" + clsGlobal.gov.Actuator_Type.ToString("X4") + ")") + "\r\n";
			rpt += "  Actuator Start Position: " + clsGlobal.gov.Actuator_start_Position.ToString() + "\r\n";
			rpt += "  Offet: " + clsGlobal.gov.Offset.ToString() + "\r\n";
			rpt += "  Full scale: " + clsGlobal.gov.Fullscale.ToString() + "\r\n";
			rpt += "  Soft Start [Hz]: " + clsGlobal.gov.Soft_Start.ToString() + "\r\n";
			rpt += "  Engine Linearization: " + clsGlobal.gov.Engine_Linearization.ToString() + "\r\n";
			rpt += "  Integral limit OR Antiwindup: " + clsGlobal.YES_NO_str(clsGlobal.gov.Internal_Limit_or_Antiwindup) + "\r\n";
			rpt += "  Limit / windup param: " + clsGlobal.gov.Windup_Parameter.ToString() + "\r\n";
			rpt += "  PWM Counts per ampx10: " + clsGlobal.gov.Pwm_Counts_per_ampx10.ToString() + "\r\n";
			rpt += "  Soft Start Timer: " + clsGlobal.gov.Soft_start_timer.ToString() + "\r\n";
			if (clsGlobal.gov.HasDesyncParameter())
				rpt += "  Desynchronizing Offset [Hz]: " + clsGlobal.gov.Desync_Hz.ToString() + "\r\n";
			rpt += "\r\n";
			return rpt;
		}
		/// <summary>
		/// Several lines are left out on H panels. Out-of-range board and panel codes print as
		/// four-digit hex, and power factor is stored times 100, so 80 prints "0.8".
		/// </summary>
		public static string RegulatorReportString()
		{
			string rpt = "";
			rpt += "Regulator Settings:\r\n";
			rpt += "  Voltage KP: " + clsGlobal.reg.Voltage_KP.ToString() + "\r\n";
			rpt += "  Voltage KI: " + clsGlobal.reg.Voltage_KI.ToString() + "\r\n";
			rpt += "  Voltage KD: " + clsGlobal.reg.Voltage_KD.ToString() + "\r\n";
			rpt += "  pmg: " + clsGlobal.YES_NO_str(clsGlobal.reg.Pmg) + "\r\n";
			rpt += "  VF Corner 1 [Hz]: " + clsGlobal.reg.VF_Corner1.ToString() + "\r\n";
			rpt += "  VF Corner 2 [Hz]: " + clsGlobal.reg.VF_Corner2.ToString() + "\r\n";
			if (!isHpanel)
				rpt += "  SEL / CkSync Board: " + (clsGlobal.reg.Cksync_Board
						< clsGlobal.CkSync_SEL_str.Length
					? clsGlobal.CkSync_SEL_str[clsGlobal.reg.Cksync_Board]
					: "UNKNOWN (0x" + clsGlobal.reg.Cksync_Board.ToString("X4") + ")") + "\r\n";
			rpt += "  Panel Type: " + (clsGlobal.reg.Panel_Type
					< clsGlobal.PANELTYPE_str.Length
				? clsGlobal.PANELTYPE_str[clsGlobal.reg.Panel_Type]
				: "UNKNOWN (0x" + clsGlobal.reg.Panel_Type.ToString("X4") + ")") + "\r\n";
			rpt += "  Volts per Hertz [V/Hz]: " + clsGlobal.reg.VF_Slope.ToString() + "\r\n";
			rpt += "  AVR Dump Improve: " + clsGlobal.YES_NO_str(clsGlobal.reg.AVR_Dump_Improve) + "\r\n";
			if (!isHpanel)
			{
				rpt += "  kW Demand (kW): " + clsGlobal.reg.KW_Demand.ToString() + "\r\n";
				rpt += "  Power Factor: " + ((float)clsGlobal.reg.Power_factor / 100f).ToString("##0.0") + "\r\n";
			}
			rpt += "  Unit Rated Power [kW]: " + clsGlobal.reg.Unit_Rated_Power.ToString() + "\r\n";
			if (!isHpanel)
				rpt += "  Reverse Power Limit [kW]: " + clsGlobal.reg.neg_power_limit.ToString() + "\r\n";
			rpt += "  MultiVoltage Option: " + clsGlobal.YES_NO_str(clsGlobal.reg.MultiVoltage) + "\r\n";
			rpt += "\r\n";
			return rpt;
		}
		/// <summary>
		/// Mixes engine, governor target frequency and regulator values; a preheat code beyond
		/// frmEngine.preheat_str prints as its number.
		/// </summary>
		public static string EngineReportString()
		{
			string rpt = "";
			rpt += "Engine Settings:" + "\r\n";
			if (!isHpanel)
				rpt += "  Transfer on exercise: " + clsGlobal.YES_NO_str(clsGlobal.eng.transfer_en) + "\r\n";
			rpt += "  Preheat time [s]: " + clsGlobal.eng.preheat_time.ToString() + "\r\n";
			rpt += "  Start detection RPM: " + clsGlobal.eng.RPM_Started.ToString() + "\r\n";
			rpt += "  Crank time [s]: " + clsGlobal.eng.Start_Time.ToString() + "\r\n";
			rpt += "  Alarm hold off time [s]: " + clsGlobal.eng.Hold_Off_Time.ToString() + "\r\n";
			rpt += "  Engine Warmup time [s]: " + clsGlobal.eng.Warm_Time.ToString() + "\r\n";
			rpt += "  Target Freq. [Hz]: " + clsGlobal.gov.Target_Hz.ToString() + "\r\n";
			rpt += "  Target Volts [Vrms]: " + clsGlobal.reg.Target_Volts.ToString() + "\r\n";
			rpt += "  Preheat Enable: " + (((int)clsGlobal.eng.preheat_en < frmEngine.preheat_str.Length)
					? frmEngine.preheat_str[clsGlobal.eng.preheat_en]
					: clsGlobal.eng.preheat_en.ToString()) + "\r\n";
			rpt += "  Engine Cooldown time [s]: " + clsGlobal.eng.Cool_Time.ToString() + "\r\n";
			rpt += "  Pause between cranks time [s]: " + clsGlobal.eng.Pause_Time.ToString() + "\r\n";
			rpt += "  Number of start attempts: " + clsGlobal.eng.Start_Attempts.ToString() + "\r\n";
			rpt += "  Load accept frequency [Hz]: " + clsGlobal.eng.Load_Accept_Frequency.ToString() + "\r\n";
			rpt += "  Load accept voltage [Vrms]: " + clsGlobal.eng.Load_Accept_Voltage.ToString() + "\r\n";
			if (!isHpanel)
			{
				rpt += "  High Voltage Limit [Vrms]: " + clsGlobal.reg.hvlim.ToString() + "\r\n";
				rpt += "  Low Voltage Limit [Vrms]: " + clsGlobal.reg.lvlim.ToString() + "\r\n";
			}
			rpt += "\r\n";
			return rpt;
		}
		/// <summary>
		/// H panels show one flywheel tooth count plus the 60 Hz and quiet-test RPM targets; other
		/// panels show three tooth counts, the utility CT ratio and phases.
		/// </summary>
		public static string GeneratorReportString()
		{
			string rpt = "";
			rpt += "Generator Settings:" + "\r\n";
			rpt += "  Engine 1, flywheel teeth: " + clsGlobal.gen.RPM1_Num_Flywheel_Teeth.ToString() + "\r\n";
			if (!isHpanel)
			{
				rpt += "  Engine 2, flywheel teeth: " + clsGlobal.gen.RPM2_Num_Flywheel_Teeth.ToString() + "\r\n";
				rpt += "  Engine 3, flywheel teeth: " + clsGlobal.gen.RPM3_Num_Flywheel_Teeth.ToString() + "\r\n";
			}
			rpt += "  GEN CT Ratio: " + clsGlobal.gen.GEN_CT_Ratio.ToString() + "\r\n";
			if (!isHpanel)
			{
				rpt += "  UTIL CT Ratio: " + clsGlobal.gen.UTIL_CT_Ratio.ToString() + "\r\n";
				rpt += "  Number of Phases: " + clsGlobal.YES_NO_str(clsGlobal.gen.Phase) + "\r\n";
			}
			else
			{
				rpt += "  60 Hertz RPM: " + clsGlobal.gen.target_gen_RPM.ToString() + "\r\n";
				rpt += "  Quiet-Test RPM: " + clsGlobal.gen.lowspeed_RPM.ToString() + "\r\n";
			}
			rpt += "\r\n";
			return rpt;
		}

		/// <summary>
		/// Chooses which log AlarmEventLogReportString formats.
		/// </summary>
		public enum AlarmEventSelector
		{
			Alarm = 0,
			Event
		}
		/// <summary>
		/// Formats the first 20 rows of a log ListView as a fixed-width table. Alarm logs use all
		/// eleven columns and event logs leave out Type and Hi/Lo. Column widths start from
		/// columnW, a fresh local array on each call, so widening one only affects this call.
		/// </summary>
		public static string AlarmEventLogReportString(AlarmEventSelector type)
		{
			string[] columnHeaders = { "Channel Text", "Type", "Hi/Lo", "Time", "Date",
					"(param1)", "(param2)", "(param3)", "(param4)", "(param5)", "(param6)" };
			int[] columnW = { 21, 9, 6, 9, 9, 12, 12, 12, 12, 12, 12 };
			int[] fullList = {
				(int)frmAlarmLog_Display.log_cols.channel_txt, (int)frmAlarmLog_Display.log_cols.type,
				(int)frmAlarmLog_Display.log_cols.hi_lo, (int)frmAlarmLog_Display.log_cols.time,
				(int)frmAlarmLog_Display.log_cols.date, (int)frmAlarmLog_Display.log_cols.param1,
				(int)frmAlarmLog_Display.log_cols.param2, (int)frmAlarmLog_Display.log_cols.param3,
				(int)frmAlarmLog_Display.log_cols.param4, (int)frmAlarmLog_Display.log_cols.param5,
				(int)frmAlarmLog_Display.log_cols.param6 };
			int[] eventColumns = {
				(int)frmEventLog_Display.log_cols.channel_txt,
				(int)frmEventLog_Display.log_cols.time,
				(int)frmEventLog_Display.log_cols.date, (int)frmEventLog_Display.log_cols.param1,
				(int)frmEventLog_Display.log_cols.param2, (int)frmEventLog_Display.log_cols.param3,
				(int)frmEventLog_Display.log_cols.param4, (int)frmEventLog_Display.log_cols.param5,
				(int)frmEventLog_Display.log_cols.param6 };
			string configName;
			int[] columns;
			int rowlength;
			ListView wlist;
			string[] parameterNames;
			string rpt;

			switch (type)
			{
				case AlarmEventSelector.Alarm:
					configName = "Alarm";
					columns = fullList;
					wlist = frmAlarmLog_Display.Log;
					rowlength = 20;
					parameterNames = clsGlobal.curAlarmLog_par;
					break;
				case AlarmEventSelector.Event:
				default:
					configName = "Event";
					columns = eventColumns;
					wlist = frmEventLog_Display.Log;
					rowlength = 20;
					parameterNames = clsGlobal.curEventLog_par;
					break;
			}
			rpt = configName + " Log:\r\n";
			rpt += "".PadRight(4);
			for (int c = 0; c < columns.Length; ++c)	//column headers
			{
				string col;
				int par;
				// par is the position among the parameter columns and is negative for the columns
				// before param1.
				par = columns[c] - (int)frmAlarmLog_Display.log_cols.param1;
				if (par >= 0 && parameterNames.Length > par
					&& parameterNames[par] != null && parameterNames[par].Length > 0)
					col = parameterNames[par];
				else
					col = columnHeaders[columns[c]];
				// A header as long as its column widens it to its length plus one; a 12-character
				// name in a 12-wide column makes it 13.
				if (col.Length >= columnW[columns[c]])
					columnW[columns[c]] = col.Length + 1;	//extends adjacent columns
				if (columns[c] < (int)frmAlarmLog_Display.log_cols.param1)	//left-justified columns
					rpt += col.PadRight(columnW[columns[c]]);
				else
					rpt += col.PadLeft(columnW[columns[c]]);
			}
			rpt += "\r\n";
			for (int r = 0; r < rowlength; ++r)	//rows
			{
				// The row number is right-aligned to 3 and followed by a space, so row 1 starts "
				// 1 ".
				rpt += (r+1).ToString().PadLeft(3).PadRight(4);
				ListViewItem row = null;
				if (r < wlist.Items.Count)
					row = wlist.Items[r];
				// Rows beyond the log's item count show a single "." in the first column.
				if (row == null)
					rpt += ".".PadRight(columnW[columns[0]]);
				else	//value row
					for (int c = 0; c < columns.Length; ++c)
					{
						string item;
						// Subitems are read by position c in the row, and missing ones print as
						// ".".
						if (c < row.SubItems.Count && row.SubItems[c] != null && row.SubItems[c].Text != null)
							item = row.SubItems[c].Text.Trim();
						else
							item = ".";
						if (columns[c] < (int)frmAlarmLog_Display.log_cols.param1)	//left-justified columns
							rpt += item.PadRight(columnW[columns[c]]);
						else
							rpt += item.PadLeft(columnW[columns[c]]);
					}
				rpt += "\r\n";
			}
			rpt += "\r\n";
			return rpt;
		}
		/// <summary>
		/// Wraps the log settings form's text under a heading with a two-space indent.
		/// </summary>
		public static string LogSettingsReportString()
		{
			string rpt = "";
			rpt += "Log Settings:\r\n";
			rpt += IndentMultiLineString(2, frmLogsetting.ReportString()) + "\r\n";
			rpt += "\r\n";
			return rpt;
		}
		/// <summary>
		/// Splitting on CR and LF separately turns each CRLF into an empty entry, and empty entries
		/// are dropped. So ("a\r\n\r\nb", 2) gives "  a\r\n  b" with blank lines removed, no
		/// trailing newline, and "" for empty input.
		/// </summary>
		public static string IndentMultiLineString(int InSpaces, string Str)
		{
			string[] lines;
			string rpt;

			lines = Str.Split(new char[] { '\r', '\n' });
			rpt = "";
			for (int i = 0; i < lines.Length; ++i)
				if (lines[i].Length > 0)
				{
					if (rpt.Length > 0)
						rpt += "\r\n";
					rpt += new string(' ', InSpaces);
					rpt += lines[i];
				}
			return rpt;
		}
		/// <summary>
		/// ShowAll prints all three parts even when empty; otherwise only parts with text are
		/// printed. The heading is added only when some part was written, so the result can be "".
		/// </summary>
		public static string NameplateReportString(bool ShowAll)
		{
			string serial = frmNameplate.SerialNumber.Trim();
			string custom = frmNameplate.CustomerData.Trim();
			string uuid = frmNameplate.UuidInfo;
			string rpt = "";
			if (ShowAll || serial.Length > 0)
				rpt += "  Serial No.: " + serial + "\r\n";
			if (ShowAll || custom.Length > 0)
			{
				rpt += "  Customer Data:\r\n";
				rpt += IndentMultiLineString(4, custom) + "\r\n";
			}
			if (ShowAll || uuid.Length > 0)
			{
				rpt += "  UUID Info:\r\n";
				rpt += IndentMultiLineString(4, uuid) + "\r\n";
			}
			if (rpt.Length > 0)
				rpt = "Nameplate Data:\r\n" + rpt + "\r\n";
			return rpt;
		}
		/// <summary>
		/// Numbers entries from 1 and prints "(n/a)" for null or blank numbers.
		/// </summary>
		public static string DialoutReportString()
		{
			string rpt = "Dialout Numbers:\r\n";
			for (int i = 0; i < clsGlobal.dialout_number.Length; ++i)
			{
				string aDialoutNo = clsGlobal.dialout_number[i];
				rpt += "  " + (i+1).ToString() + ": ";
				if (aDialoutNo != null && aDialoutNo.Trim().Length > 0)
					rpt += aDialoutNo.Trim();
				else
					rpt += "(n/a)";
				rpt += "\r\n";
			}
			rpt += "\r\n";
			return rpt;
		}
		/// <summary>
		/// The version text is cached in clsGlobal.DCPVersionInfo. Only when it is empty and a
		/// connection exists is the device asked through frmVersion, with one retry, and the answer
		/// is kept for later reports.
		/// </summary>
		public static string DCPVersionReportString()
		{
			string rpt = "DCP Version:  ";
			if (clsGlobal.DCPVersionInfo.Length == 0 && clsGlobal._connect > 0)
			{
				frmVersion ver_form = new frmVersion();
				clsGlobal.DCPVersionInfo = ver_form.GetVersionInfo();
				if (clsGlobal.DCPVersionInfo.Length == 0)	//no response
					clsGlobal.DCPVersionInfo = ver_form.GetVersionInfo();	//try again

			}
			if (clsGlobal.DCPVersionInfo.Length > 0)
				rpt += clsGlobal.DCPVersionInfo.Trim() + "\r\n";
			else
				rpt += "(unknown)\r\n";
			rpt += "\r\n";
			return rpt;
		}

		/// <summary>
		/// When control is disabled, each value line is wrapped in parentheses; for example a pulse
		/// width of 40 prints "    (Pulse Width:  40)".
		/// </summary>
		public static string AirFuelReportString()
		{
			string retVal;
			retVal = "Air/Fuel Ratio Control:\r\n";
			if (clsGlobal.AirFuel.Air_Fuel_array == null)
				retVal += "  (unknown)\r\n";
			else
			{
				string enable_str, parentheticalL, parentheticalR;
				if (clsGlobal.AirFuel.enable)
				{
					enable_str = "Enabled";
					parentheticalL = "";
					parentheticalR = "";
				}
				else
				{
					enable_str = "Disabled";
					parentheticalL = "(";
					parentheticalR = ")";
				}
				retVal += "  Air/Fuel Control:  " + enable_str + "\r\n";
				retVal += "    " + (parentheticalL) + "Pulse Width:  " + (clsGlobal.AirFuel.PulseWidth.ToString()) + (parentheticalR) + "\r\n";
				retVal += "    " + (parentheticalL) + "Kp Up:  " + (clsGlobal.AirFuel.KpUp.ToString()) + (parentheticalR) + "\r\n";
				retVal += "    " + (parentheticalL) + "Kp Down:  " + (clsGlobal.AirFuel.KpDown.ToString()) + (parentheticalR) + "\r\n";
				retVal += "    " + (parentheticalL) + "Oxygen Threshold:  " + (clsGlobal.AirFuel.step.ToString()) + (parentheticalR) + "\r\n";
			}
			retVal += "\r\n";
			return retVal;
		}

		public static string ThermalProtectionReportString()
		{
			// Any Is_520 value other than 0 or -1 reports the 520 size.
			bool is520 = (clsGlobal.I2T_prop.Is_520 != 0 && clsGlobal.I2T_prop.Is_520 != -1);
			string retVal;
			retVal = "Thermal Protection:\r\n";
			retVal += "  Enabled:  " + (clsGlobal.I2T_prop.enable ? "Yes" : "No") + "\r\n";
			retVal += "    Alternator Size:  " + (is520 ? "520" : "390") + "\r\n";
			retVal += "    Generator Phase:  " + clsGlobal.gen.Phase.ToString() + "\r\n";
			retVal += "    Unit Rated Power:  " + clsGlobal.reg.Unit_Rated_Power.ToString() + " kW\r\n";
			// The three thermal limit percentages are listed only while connected.
			if (clsGlobal._connect > 0)
			{
				retVal += "    Stator Thermal Limit:  " + frmI2T_CFG.StatorPercent.ToString() + "%\r\n";
				retVal += "    Rotor Thermal Limit:  " + frmI2T_CFG.RotorPercent.ToString() + "%\r\n";
				retVal += "    Bar Thermal Limit:  " + frmI2T_CFG.BarPercent.ToString() + "%\r\n";
			}
			retVal += "\r\n";
			return retVal;
		}

		/// <summary>
		/// The selector goes unchanged to frmAICFG.ReportString, and the result is indented by two
		/// spaces.
		/// </summary>
		public static string AIConfigReportString(int selector)
		{
			string retVal;
			retVal = "Analog Input Configuration:\r\n";
			retVal += IndentMultiLineString(2, frmAICFG.ReportString(selector)) + "\r\n";
			retVal += "\r\n";
			return retVal;
		}

		public static string DIConfigReportString(int selector)
		{
			string retVal;
			retVal = "Digital Input Configuration:\r\n";
			retVal += IndentMultiLineString(2, frmDICFGForm.ReportString(selector)) + "\r\n";
			retVal += "\r\n";
			return retVal;
		}

		public static string TransferSwitchReportString(int selector)
		{
			string retVal;
			retVal = "Transfer Switch Control:\r\n";
			retVal += IndentMultiLineString(2, frmTransferSwitch_CFG.ReportString(selector)) + "\r\n";
			retVal += "\r\n";
			return retVal;
		}

		public static string ExerciseReportString()
		{
			string retVal;
			retVal = "Exercise Configuration:\r\n";
			retVal += IndentMultiLineString(2, frmExercise_CFG.ReportString()) + "\r\n";
			retVal += "\r\n";
			return retVal;
		}
		/// <summary>
		/// Wired to the Display Panel, Configuration, Alarm Log and Event Log checkboxes, so any
		/// change rebuilds the report.
		/// </summary>
		private void chk_any_CheckedChanged(object sender, System.EventArgs e)
		{
			generate_report_from_checkboxes();
		}

		/// <summary>
		/// KeyPreview lets the form see Print Screen even when a child control has focus; the key
		/// alone prints, and with a modifier it is ignored.
		/// </summary>
		private void frmReports_KeyUp(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			if (e.KeyCode == System.Windows.Forms.Keys.PrintScreen && !e.Alt && !e.Control && !e.Shift)	//Printscreen, not with any modifier keys
			{
				Print_Report();
				e.Handled = true;
			}
		}
	}
}
