/*
 * Lists the sites stored in the SiteTable table of the local Access database dbUser.mdb in a grid,
 * lets the user pick one, and connects to the panel at that site's slave address. The link can be
 * a serial port, a dialed modem, or an incoming call. The constructor builds the controls, opens
 * the database connection and fills the grid, and the Load event then restores the last connection
 * type and row. Connecting asks for a password, opens the link and polls the panel type through
 * GetPanelType, which records the result in clsGlobal and closes the form on success. Grid edits
 * are written back to the database on Apply or on Enter.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data;
using System.Data.OleDb;
using System.Threading;

using GPanelLoaderLib;

namespace Calveria
{
	public class frmSite : System.Windows.Forms.Form
	{
		/// <summary>
		/// Static, so other forms can read it. Connect sets it from chk_Dialup, and
		/// chk_Dialup_CheckedChanged keeps it in step with the box.
		/// </summary>
		public static bool bDialup;
		private System.Windows.Forms.DataGrid SitedataGrid;
		private System.Windows.Forms.Button btnConnect;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.RadioButton radioModem;
		private System.Windows.Forms.RadioButton radioSerial;
		private System.Data.OleDb.OleDbConnection _connection;
		private System.Windows.Forms.GroupBox groupBox2;
		private System.Windows.Forms.Button button2;
		private System.Data.DataSet dataset;
		/// <summary>
		/// Holds the last reply copied from the port by recv_panelType. GetString reads characters
		/// from it starting at index 3.
		/// </summary>
		private byte[] recv_buff;
		private System.Windows.Forms.Label labTelNo;
		private System.Windows.Forms.Label labSiteName;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.Label labSlaveAddr;
		private System.Windows.Forms.Button btnApply;
		private System.Windows.Forms.Label labDial;
		/// <summary>
		/// btnConnect_Click copies one of these into clsGlobal.delay_test: MODEM_DELAY when the
		/// modem link is chosen, LOCAL_DELAY otherwise.
		/// </summary>
		public const int MODEM_DELAY = 4;
		public const int LOCAL_DELAY = 1;
		private System.Windows.Forms.FolderBrowserDialog folderBrowserDialog1;
		private System.Windows.Forms.OpenFileDialog openFileDialog1;
		private System.Windows.Forms.Button btnCodeLoader;
		private System.Windows.Forms.Button btnHelp;
		private System.Windows.Forms.HelpProvider helpProvider1;
		/// <summary>
		/// Members are numbered in declaration order from LDR_NO_ERROR = 0, so inserting a member
		/// shifts the value of every member after it.
		/// </summary>
		private enum loaderError_enum: uint
		{
			LDR_NO_ERROR = 0,
			LDR_ALREADY_RUNNING,
			LDR_INVALID_SLAVE_ADDRESS,
			LDR_THREAD_FAILED,
			LDR_LOG_FILE_OPEN_FAIL,
			LDR_APP_FILE_OPEN_FAIL,
			LDR_APP_FILE_CORRUPT,
			LDR_APP_FILE_INVALID_ADDRESS,
			LDR_APP_FILE_READ_FAIL,
			LDR_FAILED_PORT_OPEN,
			LDR_FAILED_GET_COMM_STATE,
			LDR_FAILED_SET_COMM_STATE,
			LDR_FAILED_SET_COMM_TIMEOUTS,
			LDR_FAILED_PURGE_COMM,
			LDR_FAILED_COM_TX,
			LDR_FAILED_COM_RX,
			LDR_GPANEL_RESPONSE_FAILED,
			LDR_GPANEL_BACKUP_FAILED,
			LDR_GPANEL_PGM_INIT_FAILED,
			LDR_GPANEL_ERASE_FAILED,
			LDR_GPANEL_PROGRAM_FAILED,
			LDR_GPANEL_PROGRAM_CRC_FAILED,
			LDR_UNEXPECTED_GPANEL_RESPONSE,
			LDR_FAILED_MODEM_CONNECT,
			LDR_OUT_OF_MEMORY,
			LDR_ABORT_EVENT_FAILED,
			LDR_ABORTED_EVENT_FAILED,
			LDR_INTERNAL_ERROR1
		};
		private System.Windows.Forms.GroupBox group_netlink;
		private System.Windows.Forms.CheckBox chk_Dialup;
		private System.Windows.Forms.CheckBox chk_LAN;
		private System.Windows.Forms.CheckBox chk_HS;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Order matters: init_form and LoadData use controls made by InitializeComponent, and
		/// LoadData needs the _connection opened by init_DB_Connection. If the database fails to
		/// open, _connection stays null and LoadData reports "Can't load data".
		/// </summary>
		public frmSite()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			init_form();
			init_DB_Connection();
			LoadData();
		}


		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(frmSite));
			this.SitedataGrid = new System.Windows.Forms.DataGrid();
			this.btnConnect = new System.Windows.Forms.Button();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.group_netlink = new System.Windows.Forms.GroupBox();
			this.chk_Dialup = new System.Windows.Forms.CheckBox();
			this.chk_LAN = new System.Windows.Forms.CheckBox();
			this.chk_HS = new System.Windows.Forms.CheckBox();
			this.radioModem = new System.Windows.Forms.RadioButton();
			this.radioSerial = new System.Windows.Forms.RadioButton();
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			this.labSlaveAddr = new System.Windows.Forms.Label();
			this.label5 = new System.Windows.Forms.Label();
			this.label4 = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.labTelNo = new System.Windows.Forms.Label();
			this.labSiteName = new System.Windows.Forms.Label();
			this.button2 = new System.Windows.Forms.Button();
			this.btnApply = new System.Windows.Forms.Button();
			this.labDial = new System.Windows.Forms.Label();
			this.folderBrowserDialog1 = new System.Windows.Forms.FolderBrowserDialog();
			this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
			this.btnCodeLoader = new System.Windows.Forms.Button();
			this.btnHelp = new System.Windows.Forms.Button();
			this.helpProvider1 = new System.Windows.Forms.HelpProvider();
			((System.ComponentModel.ISupportInitialize)(this.SitedataGrid)).BeginInit();
			this.groupBox1.SuspendLayout();
			this.group_netlink.SuspendLayout();
			this.groupBox2.SuspendLayout();
			this.SuspendLayout();
			// 
			// SitedataGrid
			// 
			this.SitedataGrid.AllowSorting = false;
			this.SitedataGrid.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right));
			this.SitedataGrid.DataMember = "";
			this.SitedataGrid.HeaderForeColor = System.Drawing.SystemColors.ControlText;
			this.SitedataGrid.Location = new System.Drawing.Point(38, 18);
			this.SitedataGrid.Name = "SitedataGrid";
			this.SitedataGrid.ParentRowsVisible = false;
			this.SitedataGrid.Size = new System.Drawing.Size(730, 240);
			this.SitedataGrid.TabIndex = 0;
			this.SitedataGrid.KeyDown += new System.Windows.Forms.KeyEventHandler(this.SitedataGrid_KeyDown);
			this.SitedataGrid.MouseUp += new System.Windows.Forms.MouseEventHandler(this.SitedataGrid_MouseUp);
			this.SitedataGrid.Navigate += new System.Windows.Forms.NavigateEventHandler(this.SitedataGrid_Navigate);
			// 
			// btnConnect
			// 
			this.btnConnect.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.btnConnect.Font = new System.Drawing.Font("Microsoft Sans Serif", 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.btnConnect.Image = ((System.Drawing.Image)(resources.GetObject("btnConnect.Image")));
			this.btnConnect.ImageAlign = System.Drawing.ContentAlignment.TopCenter;
			this.btnConnect.Location = new System.Drawing.Point(778, 323);
			this.btnConnect.Name = "btnConnect";
			this.btnConnect.Size = new System.Drawing.Size(124, 74);
			this.btnConnect.TabIndex = 1;
			this.btnConnect.Text = "   &Connect         ";
			this.btnConnect.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
			this.btnConnect.Click += new System.EventHandler(this.btnConnect_Click);
			this.btnConnect.MouseUp += new System.Windows.Forms.MouseEventHandler(this.btnConnect_MouseUp);
			// 
			// groupBox1
			// 
			this.groupBox1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right));
			this.groupBox1.Controls.Add(this.group_netlink);
			this.groupBox1.Controls.Add(this.radioModem);
			this.groupBox1.Controls.Add(this.radioSerial);
			this.groupBox1.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.groupBox1.Location = new System.Drawing.Point(29, 268);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(740, 84);
			this.groupBox1.TabIndex = 2;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "Connection type";
			// 
			// group_netlink
			// 
			this.group_netlink.Controls.Add(this.chk_Dialup);
			this.group_netlink.Controls.Add(this.chk_LAN);
			this.group_netlink.Controls.Add(this.chk_HS);
			this.group_netlink.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.8F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.group_netlink.Location = new System.Drawing.Point(360, 16);
			this.group_netlink.Name = "group_netlink";
			this.group_netlink.Size = new System.Drawing.Size(376, 64);
			this.group_netlink.TabIndex = 3;
			this.group_netlink.TabStop = false;
			this.group_netlink.Text = "Internet Link";
			// 
			// chk_Dialup
			// 
			this.chk_Dialup.Location = new System.Drawing.Point(280, 24);
			this.chk_Dialup.Name = "chk_Dialup";
			this.chk_Dialup.Size = new System.Drawing.Size(80, 32);
			this.chk_Dialup.TabIndex = 2;
			this.chk_Dialup.Text = "Dial up";
			this.chk_Dialup.CheckedChanged += new System.EventHandler(this.chk_Dialup_CheckedChanged);
			// 
			// chk_LAN
			// 
			this.chk_LAN.Location = new System.Drawing.Point(16, 24);
			this.chk_LAN.Name = "chk_LAN";
			this.chk_LAN.Size = new System.Drawing.Size(72, 32);
			this.chk_LAN.TabIndex = 1;
			this.chk_LAN.Text = "LAN";
			this.chk_LAN.CheckedChanged += new System.EventHandler(this.chk_LAN_CheckedChanged);
			// 
			// chk_HS
			// 
			this.chk_HS.Location = new System.Drawing.Point(96, 24);
			this.chk_HS.Name = "chk_HS";
			this.chk_HS.Size = new System.Drawing.Size(168, 32);
			this.chk_HS.TabIndex = 0;
			this.chk_HS.Text = "High speed (Cable)";
			this.chk_HS.CheckedChanged += new System.EventHandler(this.chk_HS_CheckedChanged);
			// 
			// radioModem
			// 
			this.radioModem.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
			this.radioModem.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.radioModem.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.radioModem.Location = new System.Drawing.Point(192, 37);
			this.radioModem.Name = "radioModem";
			this.radioModem.Size = new System.Drawing.Size(152, 27);
			this.radioModem.TabIndex = 1;
			this.radioModem.Text = "Modem link";
			this.radioModem.CheckedChanged += new System.EventHandler(this.radioModem_CheckedChanged);
			// 
			// radioSerial
			// 
			this.radioSerial.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
			this.radioSerial.Checked = true;
			this.radioSerial.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.radioSerial.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.radioSerial.ImageAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.radioSerial.ImageIndex = 2;
			this.radioSerial.Location = new System.Drawing.Point(58, 33);
			this.radioSerial.Name = "radioSerial";
			this.radioSerial.Size = new System.Drawing.Size(124, 32);
			this.radioSerial.TabIndex = 0;
			this.radioSerial.TabStop = true;
			this.radioSerial.Text = "Serial link";
			this.radioSerial.CheckedChanged += new System.EventHandler(this.radioSerial_CheckedChanged);
			// 
			// groupBox2
			// 
			this.groupBox2.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right));
			this.groupBox2.Controls.Add(this.labSlaveAddr);
			this.groupBox2.Controls.Add(this.label5);
			this.groupBox2.Controls.Add(this.label4);
			this.groupBox2.Controls.Add(this.label3);
			this.groupBox2.Controls.Add(this.labTelNo);
			this.groupBox2.Controls.Add(this.labSiteName);
			this.groupBox2.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.groupBox2.Location = new System.Drawing.Point(29, 360);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.Size = new System.Drawing.Size(740, 102);
			this.groupBox2.TabIndex = 3;
			this.groupBox2.TabStop = false;
			this.groupBox2.Text = "Confirm Connect Site";
			// 
			// labSlaveAddr
			// 
			this.labSlaveAddr.Location = new System.Drawing.Point(394, 55);
			this.labSlaveAddr.Name = "labSlaveAddr";
			this.labSlaveAddr.Size = new System.Drawing.Size(134, 28);
			this.labSlaveAddr.TabIndex = 5;
			this.labSlaveAddr.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// label5
			// 
			this.label5.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.label5.Location = new System.Drawing.Point(384, 28);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(144, 18);
			this.label5.TabIndex = 4;
			this.label5.Text = "Slave Address";
			this.label5.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// label4
			// 
			this.label4.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.label4.Location = new System.Drawing.Point(202, 28);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(172, 18);
			this.label4.TabIndex = 3;
			this.label4.Text = "Site Tel. Number ";
			this.label4.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// label3
			// 
			this.label3.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.label3.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.label3.Location = new System.Drawing.Point(19, 28);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(173, 18);
			this.label3.TabIndex = 2;
			this.label3.Text = "Site Name ";
			this.label3.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// labTelNo
			// 
			this.labTelNo.Location = new System.Drawing.Point(211, 55);
			this.labTelNo.Name = "labTelNo";
			this.labTelNo.Size = new System.Drawing.Size(173, 28);
			this.labTelNo.TabIndex = 1;
			this.labTelNo.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// labSiteName
			// 
			this.labSiteName.Location = new System.Drawing.Point(19, 55);
			this.labSiteName.Name = "labSiteName";
			this.labSiteName.Size = new System.Drawing.Size(183, 28);
			this.labSiteName.TabIndex = 0;
			this.labSiteName.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// button2
			// 
			this.button2.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.button2.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.button2.Image = ((System.Drawing.Image)(resources.GetObject("button2.Image")));
			this.button2.ImageAlign = System.Drawing.ContentAlignment.TopCenter;
			this.button2.Location = new System.Drawing.Point(778, 120);
			this.button2.Name = "button2";
			this.button2.Size = new System.Drawing.Size(124, 74);
			this.button2.TabIndex = 5;
			this.button2.Text = "&Waiting call";
			this.button2.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
			this.button2.Click += new System.EventHandler(this.button2_Click);
			// 
			// btnApply
			// 
			this.btnApply.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.btnApply.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.btnApply.Image = ((System.Drawing.Image)(resources.GetObject("btnApply.Image")));
			this.btnApply.ImageAlign = System.Drawing.ContentAlignment.TopCenter;
			this.btnApply.Location = new System.Drawing.Point(778, 18);
			this.btnApply.Name = "btnApply";
			this.btnApply.Size = new System.Drawing.Size(124, 74);
			this.btnApply.TabIndex = 7;
			this.btnApply.Text = "&Apply";
			this.btnApply.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
			this.btnApply.Click += new System.EventHandler(this.btnApply_Click);
			this.btnApply.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.btnApply_HelpRequested);
			// 
			// labDial
			// 
			this.labDial.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.labDial.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.labDial.Location = new System.Drawing.Point(797, 443);
			this.labDial.Name = "labDial";
			this.labDial.Size = new System.Drawing.Size(105, 9);
			this.labDial.TabIndex = 8;
			this.labDial.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			this.labDial.Visible = false;
			// 
			// btnCodeLoader
			// 
			this.btnCodeLoader.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.btnCodeLoader.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(255)), ((System.Byte)(128)), ((System.Byte)(128)));
			this.btnCodeLoader.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.btnCodeLoader.Image = ((System.Drawing.Image)(resources.GetObject("btnCodeLoader.Image")));
			this.btnCodeLoader.ImageAlign = System.Drawing.ContentAlignment.TopCenter;
			this.btnCodeLoader.Location = new System.Drawing.Point(778, 222);
			this.btnCodeLoader.Name = "btnCodeLoader";
			this.btnCodeLoader.Size = new System.Drawing.Size(124, 83);
			this.btnCodeLoader.TabIndex = 12;
			this.btnCodeLoader.Text = "&Software Upgrade";
			this.btnCodeLoader.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
			this.btnCodeLoader.Click += new System.EventHandler(this.btnCodeLoader_Click);
			// 
			// btnHelp
			// 
			this.btnHelp.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.btnHelp.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.btnHelp.Location = new System.Drawing.Point(778, 425);
			this.btnHelp.Name = "btnHelp";
			this.btnHelp.Size = new System.Drawing.Size(124, 37);
			this.btnHelp.TabIndex = 13;
			this.btnHelp.Text = "&Help";
			this.btnHelp.Click += new System.EventHandler(this.btnHelp_Click);
			// 
			// frmSite
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(6, 15);
			this.AutoScroll = true;
			this.ClientSize = new System.Drawing.Size(910, 476);
			this.Controls.Add(this.btnHelp);
			this.Controls.Add(this.btnCodeLoader);
			this.Controls.Add(this.labDial);
			this.Controls.Add(this.btnApply);
			this.Controls.Add(this.button2);
			this.Controls.Add(this.groupBox2);
			this.Controls.Add(this.SitedataGrid);
			this.Controls.Add(this.groupBox1);
			this.Controls.Add(this.btnConnect);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.KeyPreview = true;
			this.MinimizeBox = false;
			this.Name = "frmSite";
			this.helpProvider1.SetShowHelp(this, true);
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "User Site Table";
			this.TopMost = true;
			this.Load += new System.EventHandler(this.frmSite_Load);
			this.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.frmSite_HelpRequested);
			((System.ComponentModel.ISupportInitialize)(this.SitedataGrid)).EndInit();
			this.groupBox1.ResumeLayout(false);
			this.group_netlink.ResumeLayout(false);
			this.groupBox2.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion
		private void btnHelp_Click(object sender, System.EventArgs e)
		{
			Help.ShowHelp(this, this.helpProvider1.HelpNamespace);
		}

		/// <summary>
		/// The Internet Link group is enabled only when clsTools.Has_CommRedirector returns true.
		/// The help file path is built from the application directory.
		/// </summary>
		private void init_form()
		{
			group_netlink.Enabled = clsTools.Has_CommRedirector();
			this.Icon				= clsGlobal.main_form.Icon;
			this.helpProvider1.HelpNamespace = clsGlobal.AppexePath + "help/User_Site_Table.html";
		}
		
		/// <summary>
		/// Opens dbUser.mdb from the application directory through the Jet OLE DB provider and
		/// keeps the connection open for the life of the form. On failure the error is shown and
		/// _connection is left unset.
		/// </summary>
		private void init_DB_Connection()
		{
			string strDir = clsGlobal.AppexePath + "dbUser.mdb";			
			try
			{				
				string connectionString = string.Format("Provider=Microsoft.Jet.OLEDB.4.0;Data Source={0};User ID=;Password=;",strDir);

				
				OleDbConnection conn = new OleDbConnection(connectionString);
				conn.Open();				
				_connection = conn;
			}
			catch(Exception e2)
			{
				MessageBox.Show("Open User Database error: " + e2.ToString(),"ERROR",MessageBoxButtons.OK,MessageBoxIcon.Warning);
			}
		}
		
		/// <summary>
		/// TableDirect reads the whole SiteTable. Fill names the result table "Table", which is why
		/// DataMember must be "Table". The command and adapter are disposed, but the shared
		/// connection stays open.
		/// </summary>
		private void LoadData()
		{
			OleDbCommand selectCommand = null;;
			OleDbDataAdapter adapter = null;;

			try
			{
				selectCommand = _connection.CreateCommand();
				selectCommand.CommandText = "SiteTable";
				selectCommand.CommandType = CommandType.TableDirect;

				adapter = new OleDbDataAdapter(selectCommand);
				dataset = new DataSet();
				adapter.Fill(dataset);

				SitedataGrid.DataSource	=	dataset;
				SitedataGrid.DataMember	=	"Table";
				SitedataGrid.CaptionText=	"User Site Table";
			}
			catch
			{
				MessageBox.Show("Can't load data ","ERROR",MessageBoxButtons.OK,MessageBoxIcon.Warning);
			}
			finally
			{
                if(adapter != null)adapter.Dispose();
				if(selectCommand != null)selectCommand.Dispose();
			}
		}

		private void btnConnect_Click(object sender, System.EventArgs e)
		{
			if(this.radioModem.Checked)
			{
				clsGlobal.delay_test = MODEM_DELAY;
			}
			else
			{
				clsGlobal.delay_test = LOCAL_DELAY;
			}
			Connect();

		}

		/// <summary>
		/// Returns false if the password dialog is cancelled, no site is selected, or the address
		/// does not parse as a byte (0 to 255, so "300" is rejected). If a link already exists
		/// (_connect != 0), port setup is skipped and the panel is polled at once.
		/// save_connect_type runs on every path that passed validation, including a failed port
		/// open.
		/// </summary>
		private bool Connect()
		{
			frmPassword frm = new frmPassword();
			if(frm.ShowDialog() ==DialogResult.Cancel)return false;
			
			if(labSlaveAddr.Text.Trim().Length == 0)
			{
				MessageBox.Show("Please select a site to connect.","ERROR",MessageBoxButtons.OK,MessageBoxIcon.Warning);
				return false;
			}
			try
			{
				clsGlobal.curSID = byte.Parse(labSlaveAddr.Text);
			}
			catch
			{
				MessageBox.Show("Check Slave address please","ERROR",MessageBoxButtons.OK,MessageBoxIcon.Warning);
				return false;
			}
			this.Cursor = Cursors.WaitCursor;
			this.btnConnect.Enabled = false;
			MainForm._set_offline =0;

			if(clsGlobal._connect != 0)
			{
				GetPanelType();
			}
			else if(radioSerial.Checked)
			{
				// Connect_type 1 means serial and 2 means modem. frmSite_Load maps 2 back to the
				// modem radio button.
				clsGlobal.Connect_type = 1;
				if(chk_Dialup.Checked)
					bDialup = true;
				else
					bDialup = false;


				// init_port returns 1 on success. On failure, the port list dialog lets the user
				// pick another port.
				if(clsGlobal.Modbus_comm.init_port(clsGlobal.Connect_type) ==1)
				{
					GetPanelType();
					this.btnConnect.Enabled = true;
				}
				else
				{
					this.Cursor = Cursors.Default;
					MessageBox.Show("Open port error, check the port setting.\r\n" +
						"Current selected serial port is: COM" + clsPort.current_serial_port.ToString() ,"ERROR",MessageBoxButtons.OK,MessageBoxIcon.Warning);
					clsPortListCFG frm1 = new clsPortListCFG();
					frm1.ShowDialog();
				}
			}
			else
			{
				clsGlobal.Connect_type = 2;		
				this.labDial.Visible = true;						
				
				// The dialing dialog receives the site's telephone number and is expected to leave
				// clsGlobal._connect above zero once the call connects.
				frmModemconnecting frm1 = new frmModemconnecting(this.labTelNo.Text);
				frm1.ShowDialog();
				this.Cursor = Cursors.Default;
				
				if(clsGlobal._connect >0)
				{
					// Binary input mode makes the port's Input return a byte array, which
					// recv_panelType casts to byte[].
					clsGlobal.Modbus_comm.clsComm.InputMode =MSCommLib.InputModeConstants.comInputModeBinary;
					GetPanelType();
				}
			}
			save_connect_type();
			return true;
		}
		/// <summary>
		/// Stores the selected row index as text. frmSite_Load parses it back to reselect that row
		/// next time.
		/// </summary>
		private void save_connect_type()
		{
			clsAppSettings.Connect_Type = clsGlobal.Connect_type;
			clsAppSettings.Last_Con_Site =SitedataGrid.CurrentCell.RowNumber.ToString();
		}

		private void GetPanelType_offline()
		{
            
			frmoffline_get_type frm = new frmoffline_get_type();
			frm.ShowDialog();
			this.Close();
		}

		/// <summary>
		/// Sends a request for the Reg_Panel_Type register, waits one second, and reads the reply
		/// if any bytes arrived. If nothing arrived, it waits another 300 ms, then 200 ms more once
		/// data appears. A reply shorter than 3 bytes is marked -1. The panel type is the byte
		/// third from the end; for a 7-byte reply that is index 4. A positive code within the
		/// clsModbus.exception_code table is shown to the user.
		/// </summary>
		public void recv_panelType()
		{
			int recNum;
			int exError = 0;

			clsGlobal.Modbus_comm.verReadWrite(clsGlobal.curSID, clsGlobal.vtag("Reg_Panel_Type"),2,1,new byte []{});			
			Thread.Sleep(1000);//delay check
			if(clsGlobal.Modbus_comm.clsComm.InBufferCount > 0)
			{
				recv_buff = (byte[])clsGlobal.Modbus_comm.clsComm.Input;
				exError = clsGlobal.Modbus_comm.IsValidResp(recv_buff,clsGlobal.curSID);
				if(exError ==0)
				{
					recNum =recv_buff.Length;
					clsGlobal.panelType = recv_buff[recNum-3];
					clsGlobal._connect = 1;
                    clsGlobal.main_form.EnableMenuPerConnectionStatus();
				}		 
			}
			else
			{
				Thread.Sleep(300);
				if(clsGlobal.Modbus_comm.clsComm.InBufferCount > 0)
				{
					Thread.Sleep(200);
					recv_buff = (byte[])clsGlobal.Modbus_comm.clsComm.Input;
					if(recv_buff != null && recv_buff.Length >= 3)
						exError = clsGlobal.Modbus_comm.IsValidResp(recv_buff,clsGlobal.curSID);
					else
						exError = -1;

					if(exError ==0)
					{
						recNum =recv_buff.Length;
						clsGlobal.panelType = recv_buff[recNum-3];
						clsGlobal._connect = 1;
						clsGlobal.main_form.EnableMenuPerConnectionStatus();
					}
                }
			}
			if((exError >0) & (exError < clsModbus.exception_code.Length))
			{
				MessageBox.Show(clsModbus.exception_code[exError],"ERROR",MessageBoxButtons.OK,MessageBoxIcon.Warning);
			}

		}

		/// <summary>
		/// Calls recv_panelType up to 10 times, counting only failed attempts, so the loop ends on
		/// the first success or after 10 failures (at least 10 seconds of waiting). On success it
		/// starts the timer, reads the alarm reset setting, sets up channel numbers and closes the
		/// form.
		/// </summary>
		public void GetPanelType()
		{
			int t1 =0;
			
			do
			{
				recv_panelType();
				if(clsGlobal._connect != 1)t1 = t1 +1;				
			}
			while ((clsGlobal._connect != 1 ) & (t1 < 10));
			if(clsGlobal._connect == 1)
			{	
                clsGlobal.Tools.setting_timer(1);
                
                clsGlobal.alarm_reset_enable =clsGlobal.Tools.get_alarm_reset_enable();

				clsGlobal.init_channel_number();
				this.Close();

			}
			else
			{
				this.Cursor = Cursors.Default;
				// The user can test slave addresses instead. Declining closes the port and then
				// offers offline work.
				if(MessageBox.Show("No response from panel.  Do you want to check the slave ID?\r\n" +
						"Current slave address is " + clsGlobal.curSID + 
						"\r\nCurrent comm setting is " + clsGlobal.Modbus_comm.clsComm.Settings.ToString() ,
						"Check current Slave ID?",MessageBoxButtons.YesNo,MessageBoxIcon.Question)==DialogResult.Yes)
				{
					frmTestSlaveAddr frmTest = new frmTestSlaveAddr();			
					frmTest.ShowDialog();
				}
				else
				{
                    if (clsGlobal.Modbus_comm.clsComm.PortOpen) clsGlobal.Modbus_comm.clsComm.PortOpen = false;
					if(MessageBox.Show("Do you want to work offline?","Offline?",MessageBoxButtons.YesNo,MessageBoxIcon.Question)==DialogResult.Yes)
					{
						MainForm._set_offline = 1;
						GetPanelType_offline();
					}
				}
				// A modem link is hung up whichever answer the user gave.
				if(clsGlobal.Connect_type == 2)
				{
					modem_reset();
				}
			}
			
		}

		/// <summary>
		/// Sends the "+++" escape and then ATH0 to hang up, each ending in a carriage return and
		/// followed by a 200 ms pause, then closes the port. _connect is cleared even if the port
		/// was already closed.
		/// </summary>
		private void modem_reset()
		{
			if(clsGlobal.Modbus_comm.clsComm.PortOpen)
			{		
				clsGlobal.Modbus_comm.clsComm.Output ="+++" + (Convert.ToChar(13));	
				Thread.Sleep(200);	
				clsGlobal.Modbus_comm.clsComm.Output  = "+++ATH0" + (Convert.ToChar(13));	
				Thread.Sleep(200);
				clsGlobal.Modbus_comm.clsComm.PortOpen = false;
			}
			clsGlobal._connect = 0;
		}

		/// <summary>
		/// Sets _connect to 10 for offline work or 1 otherwise, according to MainForm._set_offline,
		/// fixes panelType at 2, refreshes the main menu and closes the form.
		/// </summary>
		private void GetPanelType1()
		{
			if(MainForm._set_offline == 1)
			{
				clsGlobal._connect = 10;				
				clsGlobal.main_form.EnableMenuPerConnectionStatus();
			}
			else
			{
				clsGlobal._connect = 1;
				clsGlobal.main_form.EnableMenuPerConnectionStatus();
			}
			clsGlobal.panelType = 2;
			this.Close();

		}

		private int Get_numberof_Gen()
		{
			return clsGlobal.Modbus_comm.waitRS_S_Reg(clsGlobal.curSID,1u,2,1);
		}

		private void dataView2_ListChanged(object sender, System.ComponentModel.ListChangedEventArgs e)
		{
			
		}

		private void SitedataGrid_Navigate( object sender, System.Windows.Forms.NavigateEventArgs ne)
		{
			try
			{
				DataGridCell curCell = SitedataGrid.CurrentCell;
				SitedataGrid.CurrentCell.RowNumber.ToString();

			}
			catch
			{
			}
		}

		/// <summary>
		/// Waiting for the panel to call in: first the dial-out settings dialog, then the waiting
		/// dialog, and only if both return OK is the call taken by getting_call.
		/// </summary>
		private void button2_Click(object sender, System.EventArgs e)
		{
			this.Cursor =Cursors.WaitCursor;
			MainForm._set_offline =0;
				
			frmDialoutCFG frm =new frmDialoutCFG();
			if(frm.ShowDialog()==DialogResult.OK)
			{
			    
				frmWaitingCall frm1=new frmWaitingCall();
				if(frm1.ShowDialog()==DialogResult.OK)
				{
					getting_call();
				}
			}
			this.Cursor =Cursors.Default;
		}

		/// <summary>
		/// getting_call and Back_to_Waiting call each other. The cycle ends only when a call is
		/// accepted or the user cancels a waiting dialog.
		/// </summary>
		private void getting_call()
		{
			frmGetIncomingCall frm = new frmGetIncomingCall();
			if(frm.ShowDialog(this) == DialogResult.OK)
			{
				clsGlobal.Modbus_comm.clsComm.InputMode =MSCommLib.InputModeConstants.comInputModeBinary;
				GetPanelType();
			}
			else
				Back_to_Waiting();
		}
		/// <summary>
		/// Hangs up and closes the port like modem_reset, but also refreshes the main menu before
		/// showing the waiting dialog again.
		/// </summary>
		private void Back_to_Waiting()
		{
			clsGlobal.Modbus_comm.clsComm.Output ="+++" + Convert.ToChar(13);	
			Thread.Sleep(200);	
			clsGlobal.Modbus_comm.clsComm.Output  = "+++ATH0" + Convert.ToChar(13);	
			Thread.Sleep(200);	
			clsGlobal.Modbus_comm.clsComm.PortOpen = false;			
			
			clsGlobal._connect = 0;
			clsGlobal.main_form.EnableMenuPerConnectionStatus();
			// Gives the port time to close before the waiting dialog may reopen it.
			Thread.Sleep(1000);//wait for port colsed.
			frmWaitingCall frm1=new frmWaitingCall();
			if(frm1.ShowDialog()==DialogResult.OK)
			{
				getting_call();			    
			}
		}


		/// <summary>
		/// Copies columns 1, 2 and 3 of the current row into the name, telephone and slave address
		/// labels. DataGridCell is a struct, so changing ColumnNumber on the local copy does not
		/// move the grid's selection. An empty or unparsable address silently sets curSID to 0.
		/// </summary>
		private void get_select()
		{	
   
			DataGridCell curCell = SitedataGrid.CurrentCell;
			
			curCell.ColumnNumber = 1;
			this.labSiteName.Text = SitedataGrid[curCell].ToString();

			curCell.ColumnNumber = 2;
			this.labTelNo.Text = SitedataGrid[curCell].ToString();

			curCell.ColumnNumber = 3;
			this.labSlaveAddr.Text = SitedataGrid[curCell].ToString();
			if(this.labSlaveAddr.Text != "")
			{
				try
				{
					clsGlobal.curSID =byte.Parse(labSlaveAddr.Text);
				}
				catch
				{
					clsGlobal.curSID  = 0;
				}
			}
			else
			{
				clsGlobal.curSID  = 0;
			}
			this.btnConnect.Enabled = true;			
			
		}
		/// <summary>
		/// Works like get_select, but an unparsable address shows a warning and returns before the
		/// Connect button is enabled. In that case curSID keeps its previous value, and the bad
		/// text in the label makes Connect reject it again.
		/// </summary>
		private void SitedataGrid_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			DataGridCell curCell = SitedataGrid.CurrentCell;
			
			curCell.ColumnNumber = 1;
			this.labSiteName.Text = SitedataGrid[curCell].ToString();

			curCell.ColumnNumber = 2;
			this.labTelNo.Text = SitedataGrid[curCell].ToString();

			curCell.ColumnNumber = 3;
			this.labSlaveAddr.Text = SitedataGrid[curCell].ToString();
			if(this.labSlaveAddr.Text != "")
			{
				try
				{
					clsGlobal.curSID =byte.Parse(labSlaveAddr.Text);
				}
				catch
				{
					MessageBox.Show("Check Slave address please");
					return;
				}
			}
			else
			{
				clsGlobal.curSID  = 0;
			}
			this.btnConnect.Enabled = true;			
			
		
		}

		/// <summary>
		/// Restores the radio button from the saved connection type.
		/// </summary>
		private void frmSite_Load(object sender, System.EventArgs e)
		{
			if(clsGlobal.Connect_type ==2)
				this.radioModem.Checked =true;
			else
				this.radioSerial.Checked =true;
			// The saved row is restored only when it is below the row count. For example, saved
			// "3" with 5 rows selects row 3, but with 3 rows the default row is kept.
			if(((DataSet)this.SitedataGrid.DataSource).Tables[0].Rows.Count >int.Parse(clsAppSettings.Last_Con_Site))
				SitedataGrid.CurrentCell = new DataGridCell(int.Parse(clsAppSettings.Last_Con_Site),  0);
			// Fills the confirmation labels only when the table has at least one row.
			if(dataset != null && dataset.Tables.Count > 0 && dataset.Tables[0].Rows.Count > 0)
				get_select();
			
		}

		/// <summary>
		/// OleDbCommandBuilder attaches itself to the adapter and generates the insert, update and
		/// delete commands from the TableDirect select. It must exist before Update is called.
		/// Update writes back only the rows whose RowState shows a change.
		/// </summary>
		private void btnApply_Click(object sender, System.EventArgs e)
		{
			OleDbCommand selectCommand=null;
			OleDbDataAdapter adapter=null;
			DataSet dataGenset=(DataSet)this.SitedataGrid.DataSource;
			if(dataGenset==null)
			{
				MessageBox.Show("You must load a Dataset","ERROR",MessageBoxButtons.OK,MessageBoxIcon.Warning);
				return;
			}
			
			
			try
			{
				// Create a command to use
				selectCommand = _connection.CreateCommand();
				selectCommand.CommandText = "SiteTable";
				selectCommand.CommandType = CommandType.TableDirect;
			 
				// Create an adapater to use
				adapter = new OleDbDataAdapter(selectCommand);
				OleDbCommandBuilder builder = new OleDbCommandBuilder(adapter);
			 
				adapter.Update(dataGenset);
				MessageBox.Show("Change have been saved");
			}
			catch(Exception e3)
			{
				MessageBox.Show(e3.ToString(),"ERROR",MessageBoxButtons.OK,MessageBoxIcon.Warning);
			}
			finally
			{
                if(adapter != null)adapter.Dispose();
				if(selectCommand != null)selectCommand.Dispose();
			}
		
		}
		/// <summary>
		/// Same save as btnApply_Click, triggered by pressing Enter in the grid.
		/// </summary>
		private void updateDB()
		{
			OleDbCommand selectCommand=null;
			OleDbDataAdapter adapter=null;
			DataSet dataGenset=(DataSet)this.SitedataGrid.DataSource;
			if(dataGenset==null)
			{
				MessageBox.Show("You must load a Dataset","ERROR",MessageBoxButtons.OK,MessageBoxIcon.Warning);
				return;
			}			
			
			try
			{
				// Create a command to use
				selectCommand = _connection.CreateCommand();
				selectCommand.CommandText = "SiteTable";
				selectCommand.CommandType = CommandType.TableDirect;
			 
				// Create an adapater to use
				adapter = new OleDbDataAdapter(selectCommand);
				OleDbCommandBuilder builder = new OleDbCommandBuilder(adapter);
			 
				adapter.Update(dataGenset);
				MessageBox.Show("Change have been saved");
			}
			catch(Exception e4)
			{
				MessageBox.Show(e4.ToString(),"ERROR",MessageBoxButtons.OK,MessageBoxIcon.Warning);
			}
			finally
			{
                if(adapter != null)adapter.Dispose();
				if(selectCommand != null)selectCommand.Dispose();
			}		
		}

		private void SitedataGrid_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			if(e.KeyCode == Keys.Enter)
			{
				updateDB();				
			}
		}

		/// <summary>
		/// Builds a string of str_len characters, one per byte, starting at recv_buff index 3. For
		/// example, str_len 4 reads indexes 3 to 6.
		/// </summary>
		private string GetString(byte str_len)
		{
			string theString = "";
			for (int i=0; i<str_len; i++)
			{
				theString += Convert.ToChar(recv_buff[i+3]);
			}
			return theString;
		}

		private void frmSite_HelpRequested(object sender, System.Windows.Forms.HelpEventArgs hlpevent)
		{
		}

		/// <summary>
		/// Shows the control's Tag text on the button. Setting Handled stops the request from
		/// reaching the form's own help handler.
		/// </summary>
		private void btnApply_HelpRequested(object sender, System.Windows.Forms.HelpEventArgs hlpevent)
		{
			Control ctrlHelp;
			ctrlHelp = (Control)sender;
			btnApply.Text = (string)ctrlHelp.Tag;
			hlpevent.Handled = true;
		}

		/// <summary>
		/// Requires a security level of at least 2. Below that, the password dialog is shown, and
		/// the level is checked again after it closes. The modem flag and port follow the radio
		/// buttons, and the site's telephone number and slave address go to the loader. l_Error is
		/// passed by reference to the loader.
		/// </summary>
		private void btnCodeLoader_Click(object sender, System.EventArgs e)
		{			
			if(clsGlobal.secu_level <2)
			{
				frmPassword frm = new frmPassword();
				frm.ShowDialog();
			}
			if(clsGlobal.secu_level >= 2)
			{
				uint l_Error = 0;
				byte modem = 0;
				byte port_num=0;
				if(radioModem.Checked)
				{
					modem = 1;
					port_num = clsPort.current_modem_port;
				}
				else
				{
					port_num = clsPort.current_serial_port;
				}

				LoaderInterfaceClass loader_obj = new LoaderInterfaceClass();				
				loader_obj.StartLoaderInterface((uint)clsGlobal.curSID,(uint)port_num,(uint)modem,this.labTelNo.Text,clsGlobal.SET_STRING,ref l_Error);
			}
			else
			{
				MessageBox.Show(clsGlobal.Security_warning,"Security warning",MessageBoxButtons.OK,MessageBoxIcon.Warning);
			}
			
		}

		/// <summary>
		/// A right click opens the password dialog without starting a connection.
		/// </summary>
		private void btnConnect_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			if(e.Button == MouseButtons.Right)
			{
				frmPassword frmP = new frmPassword();
				frmP.ShowDialog();
			}
		}

		private void radioSerial_CheckedChanged(object sender, System.EventArgs e)
		{
			
		}

		/// <summary>
		/// The three Internet Link boxes exclude one another, and checking any of them forces the
		/// serial link. Unchecking the other boxes runs their handlers, which act only when
		/// checked, except chk_Dialup, which clears bDialup.
		/// </summary>
		private void chk_LAN_CheckedChanged(object sender, System.EventArgs e)
		{
			if(chk_LAN.Checked)
			{
				chk_HS.Checked = false;
				chk_Dialup.Checked = false;
				radioModem.Checked = false;
				radioSerial.Checked = true;
			}
		}

		private void chk_HS_CheckedChanged(object sender, System.EventArgs e)
		{
			if(chk_HS.Checked)
			{
				chk_LAN.Checked = false;
				chk_Dialup.Checked = false;
				radioModem.Checked = false;
				radioSerial.Checked = true;
			}
		}

		/// <summary>
		/// bDialup follows this box in both directions, and Connect reads the box again before
		/// opening the port.
		/// </summary>
		private void chk_Dialup_CheckedChanged(object sender, System.EventArgs e)
		{
			if(chk_Dialup.Checked)
			{
				chk_LAN.Checked = false;
				chk_HS.Checked = false;
				radioModem.Checked = false;
				radioSerial.Checked = true;
				bDialup = true;

				
			}
			else
				bDialup =false;
		}

		/// <summary>
		/// Choosing the modem link clears all three Internet Link boxes. Clearing chk_Dialup also
		/// resets bDialup through its handler.
		/// </summary>
		private void radioModem_CheckedChanged(object sender, System.EventArgs e)
		{
			if(radioModem.Checked)
			{
				chk_LAN.Checked = false;
				chk_HS.Checked = false;
				chk_Dialup.Checked = false;
			}
		}

	}
}
