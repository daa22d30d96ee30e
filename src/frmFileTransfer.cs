/*
 * Moves a whole controller configuration between the connected panel and an XML file, in either
 * direction, using the static clsGlobal structures as the shared staging area. Reading starts in
 * btnStart1_Click and runs as a chain of completion callbacks: gen data, DI, AI, DO, ports,
 * dialout numbers, maintenance and, except on H panels, power manager. The chain ends in prom_all,
 * which serializes everything through SaveToFile. Downloading deserializes a file and its include
 * files, may offer a firmware load, copies the file into RAM with update_ram and writes it back
 * through a similar chain that ends in write_all_PM.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data;
using System.Xml.Serialization;
using System.IO;
using GPanelLoaderLib;

namespace Calveria
{
    /// <summary>
    /// Download and Upload configuration file.
    /// </summary>
	public class frmFileTransfer : System.Windows.Forms.Form
	{
		#region refrences
		private System.Windows.Forms.GroupBox groupBox1;
		/// <summary>
		/// Target path for the read-and-save; Check_file_Name appends ".xml" when needed, and
		/// SaveToFile writes here unless offline mode is set.
		/// </summary>
		private System.Windows.Forms.TextBox txtModelID;
		private System.Windows.Forms.Label labStatue;
		private System.Windows.Forms.TextBox textBox1;
		private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
		private System.Windows.Forms.GroupBox groupBox2;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Button btnClose;
		private System.Windows.Forms.ProgressBar progPtoF;
		private System.Windows.Forms.ProgressBar progFtoP;
		private System.Windows.Forms.Button btnStart1;
		private System.Windows.Forms.Button btnStart2;
		private System.Windows.Forms.HelpProvider helpProvider1;
		private System.Windows.Forms.OpenFileDialog openFileDialog1;
		private System.Windows.Forms.Button btnBrowser;
		/// <summary>
		/// Source file for the download; btnStart2_Click refuses to start while it is empty.
		/// </summary>
		private System.Windows.Forms.TextBox txtFile_Name;
		private System.Windows.Forms.Label labWrite_Statues;
		private System.Windows.Forms.SaveFileDialog saveFileDialog1;
		private System.Windows.Forms.Button btnSaveTo;
		private System.Windows.Forms.Button btnHelp;
		private System.Windows.Forms.TextBox txtComment;
		private System.Windows.Forms.Label label3;
		/// <summary>
		/// Filled from the panel nameplate by recv_Serial_Number and written into the saved file;
		/// prom_all falls back to the file path when it is empty.
		/// </summary>
		private System.Windows.Forms.TextBox txt_read_serial;
		/// <summary>
		/// Serial number that update_serial_no writes to the panel nameplate before the download
		/// chain starts; btnStart2_Click requires it to be non-empty.
		/// </summary>
		private System.Windows.Forms.TextBox txt_write_serial;
		private System.Windows.Forms.Label label5;
		/// <summary>
		/// Invoked at the very end of write_all_PM, after the status label shows completion, and
		/// only when a caller supplied one.
		/// </summary>
		public Auto_Download_Finish download_done;
		/// <summary>
		/// Hidden by the designer; frmFileTransfer_Load enables it only when the dongle level is 2
		/// or more.
		/// </summary>
		private System.Windows.Forms.CheckBox chkWriteCalibration;
        /// <summary>
        /// Created in Read_port_cfg; its read_done callback, read_port_cfg_ok, moves the read chain
        /// on to the dialout numbers.
        /// </summary>
        private clsPort_cfg port_cfg_read;
        /// <summary>
        /// Created in write_port_cfg; its write_done callback, write_port_cfg_ok, moves the write
        /// chain on to the dialout numbers.
        /// </summary>
        private clsPort_cfg port_cfg_write;
        /// <summary>
        /// Replaced on each call to Get_dialout_number or Write_dialout_number; both build it with
        /// the same four callbacks and differ only in which of Start_read or Start_write they call.
        /// </summary>
        private clsDialoutRW dialout_CFG;

		/// <summary>
		/// Designer container that Dispose releases when it is not null.
		/// </summary>
		private System.ComponentModel.Container components = null;

        // bCancel = 0, then DCP config process running
        // bCancel = 1, then cancel DCP setting
        private byte[] bCancel = new byte[ 2 ];

        /// <summary>
        /// Progress counter shared by several chain steps; each step that uses it resets it to 0
        /// first, so only one step reads it at a time.
        /// </summary>
        private byte count = 0;

        /// <summary>
        /// Set by Xfer_ram_update: true when the file's transfer switch block was copied into RAM
        /// without an exception, false otherwise. write_all_PM skips the transfer switch write when
        /// it is false.
        /// </summary>
        private bool file_has_xfer_sw_settings = true;
        /// <summary>
        /// Signature of the callback that the second constructor stores in download_done.
        /// </summary>
        public delegate void Auto_Download_Finish();

		#endregion

		//! Define file type in offline wizard dialog
		public enum save_part_file_id
		{
			/// <summary>
			/// Passed to save_part_file to choose which sections are refreshed from RAM; some
			/// values refresh more than one section, for example AnalogInput and port_cfg both
			/// refresh the CANbus section as well.
			/// </summary>
			AnalogInput,
			DigitalInput,
			DigitalOutput,
			eng_gov_avr,
			gov,
			gen,
			avr,
			port_cfg,
			PM,
			dialout_number,
			Maintenance,
			bifuel,
			AirFuel,
			I2T,
			Transfer_switch,
			AlarmEvent_LogParams
		};

		/*! \brief Constructor of frmFileTransfer
		Initialize this form
		*/
		public frmFileTransfer()
		{
			// Must run first, because the next lines use helpProvider1, which InitializeComponent
			// creates.
			InitializeComponent();
			// Takes the icon from clsGlobal.main_form, so the main form must exist before this
			// dialog is built.
			Icon = clsGlobal.main_form.Icon;
			helpProvider1.HelpNamespace = clsGlobal.AppexePath + "help/File_Transfer.html";
			// Builds a four-entry port config in a local object.
			user_ini();
		}

        /*! \brief	Construct of frmFileTransfer with callback function.
         * \param	d	Callback function when the file has been reading all from the connected panel and the dialog displaying the status of "Finished" the reading.
         */
		public frmFileTransfer( Auto_Download_Finish d )
		{
			// Same setup as the parameterless constructor, plus the completion callback.
			InitializeComponent();
			// Stored here but read only at the end of write_all_PM, after a successful download.
			download_done = d;
			Icon = clsGlobal.main_form.Icon;
			helpProvider1.HelpNamespace = clsGlobal.AppexePath + "help/File_Transfer.html";
			user_ini();
		}
		/*! \brief Clean up any resources being used
			\param disposing Clean is true
		*/
		protected override void Dispose( bool disposing )
		{
			// The designer container is released only on an explicit dispose, not when called from
			// a finalizer.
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
		/*! \brief Required method for Designer support - do not modify
		 *         the contents of this method with the code editor
		*/
		private void InitializeComponent()
		{
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.txt_read_serial = new System.Windows.Forms.TextBox();
            this.btnSaveTo = new System.Windows.Forms.Button();
            this.label2 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.textBox1 = new System.Windows.Forms.TextBox();
            this.labStatue = new System.Windows.Forms.Label();
            this.txtModelID = new System.Windows.Forms.TextBox();
            this.btnStart1 = new System.Windows.Forms.Button();
            this.progPtoF = new System.Windows.Forms.ProgressBar();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.chkWriteCalibration = new System.Windows.Forms.CheckBox();
            this.label5 = new System.Windows.Forms.Label();
            this.txt_write_serial = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.txtComment = new System.Windows.Forms.TextBox();
            this.btnBrowser = new System.Windows.Forms.Button();
            this.txtFile_Name = new System.Windows.Forms.TextBox();
            this.label4 = new System.Windows.Forms.Label();
            this.labWrite_Statues = new System.Windows.Forms.Label();
            this.btnStart2 = new System.Windows.Forms.Button();
            this.progFtoP = new System.Windows.Forms.ProgressBar();
            this.btnClose = new System.Windows.Forms.Button();
            this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
            this.saveFileDialog1 = new System.Windows.Forms.SaveFileDialog();
            this.btnHelp = new System.Windows.Forms.Button();
            this.helpProvider1 = new System.Windows.Forms.HelpProvider();
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.txt_read_serial);
            this.groupBox1.Controls.Add(this.btnSaveTo);
            this.groupBox1.Controls.Add(this.label2);
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.Controls.Add(this.textBox1);
            this.groupBox1.Controls.Add(this.labStatue);
            this.groupBox1.Controls.Add(this.txtModelID);
            this.groupBox1.Controls.Add(this.btnStart1);
            this.groupBox1.Controls.Add(this.progPtoF);
            this.groupBox1.Location = new System.Drawing.Point(16, 8);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(624, 200);
            this.groupBox1.TabIndex = 1;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Read Panel Configuration and Save to File";
            // 
            // txt_read_serial
            // 
            this.txt_read_serial.BackColor = System.Drawing.SystemColors.Window;
            this.txt_read_serial.Location = new System.Drawing.Point(24, 72);
            this.txt_read_serial.Name = "txt_read_serial";
            this.txt_read_serial.Size = new System.Drawing.Size(304, 22);
            this.txt_read_serial.TabIndex = 9;
            this.txt_read_serial.Text = "";
            // 
            // btnSaveTo
            // 
            this.btnSaveTo.Location = new System.Drawing.Point(248, 24);
            this.btnSaveTo.Name = "btnSaveTo";
            this.btnSaveTo.Size = new System.Drawing.Size(80, 24);
            this.btnSaveTo.TabIndex = 8;
            this.btnSaveTo.Text = "Save to ...";
            this.btnSaveTo.Click += new System.EventHandler(this.btnSaveTo_Click);
            // 
            // label2
            // 
            this.label2.Location = new System.Drawing.Point(24, 104);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(232, 16);
            this.label2.TabIndex = 7;
            this.label2.Text = "Description or Comment";
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(24, 48);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(200, 16);
            this.label1.TabIndex = 6;
            this.label1.Text = "Serial Number";
            // 
            // textBox1
            // 
            this.textBox1.BackColor = System.Drawing.SystemColors.Window;
            this.textBox1.Location = new System.Drawing.Point(24, 128);
            this.textBox1.Multiline = true;
            this.textBox1.Name = "textBox1";
            this.textBox1.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.textBox1.Size = new System.Drawing.Size(312, 40);
            this.textBox1.TabIndex = 5;
            this.textBox1.Text = "";
            // 
            // labStatue
            // 
            this.labStatue.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.labStatue.Location = new System.Drawing.Point(360, 24);
            this.labStatue.Name = "labStatue";
            this.labStatue.Size = new System.Drawing.Size(256, 64);
            this.labStatue.TabIndex = 4;
            this.labStatue.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // txtModelID
            // 
            this.txtModelID.BackColor = System.Drawing.SystemColors.Window;
            this.txtModelID.Location = new System.Drawing.Point(24, 24);
            this.txtModelID.Name = "txtModelID";
            this.txtModelID.Size = new System.Drawing.Size(208, 22);
            this.txtModelID.TabIndex = 3;
            this.txtModelID.Text = "";
            // 
            // btnStart1
            // 
            this.btnStart1.Enabled = false;
            this.btnStart1.Location = new System.Drawing.Point(392, 144);
            this.btnStart1.Name = "btnStart1";
            this.btnStart1.Size = new System.Drawing.Size(216, 24);
            this.btnStart1.TabIndex = 2;
            this.btnStart1.Text = "&Start Reading from Panel";
            this.btnStart1.Click += new System.EventHandler(this.btnStart1_Click);
            // 
            // progPtoF
            // 
            this.progPtoF.Location = new System.Drawing.Point(24, 176);
            this.progPtoF.Name = "progPtoF";
            this.progPtoF.Size = new System.Drawing.Size(584, 16);
            this.progPtoF.TabIndex = 1;
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.chkWriteCalibration);
            this.groupBox2.Controls.Add(this.label5);
            this.groupBox2.Controls.Add(this.txt_write_serial);
            this.groupBox2.Controls.Add(this.label3);
            this.groupBox2.Controls.Add(this.txtComment);
            this.groupBox2.Controls.Add(this.btnBrowser);
            this.groupBox2.Controls.Add(this.txtFile_Name);
            this.groupBox2.Controls.Add(this.label4);
            this.groupBox2.Controls.Add(this.labWrite_Statues);
            this.groupBox2.Controls.Add(this.btnStart2);
            this.groupBox2.Controls.Add(this.progFtoP);
            this.groupBox2.Location = new System.Drawing.Point(16, 216);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(624, 208);
            this.groupBox2.TabIndex = 2;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Read Configuration from file and download to Panel";
            // 
            // chkWriteCalibration
            // 
            this.chkWriteCalibration.BackColor = System.Drawing.SystemColors.Control;
            this.chkWriteCalibration.Location = new System.Drawing.Point(368, 112);
            this.chkWriteCalibration.Name = "chkWriteCalibration";
            this.chkWriteCalibration.Size = new System.Drawing.Size(240, 24);
            this.chkWriteCalibration.TabIndex = 20;
            this.chkWriteCalibration.Text = "Overwrite Calibration Factors";
            this.chkWriteCalibration.Visible = false;
            // 
            // label5
            // 
            this.label5.Location = new System.Drawing.Point(16, 72);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(200, 16);
            this.label5.TabIndex = 19;
            this.label5.Text = "Serial Number";
            // 
            // txt_write_serial
            // 
            this.txt_write_serial.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(255)), ((System.Byte)(128)), ((System.Byte)(128)));
            this.txt_write_serial.Location = new System.Drawing.Point(16, 88);
            this.txt_write_serial.Name = "txt_write_serial";
            this.txt_write_serial.Size = new System.Drawing.Size(224, 22);
            this.txt_write_serial.TabIndex = 18;
            this.txt_write_serial.Text = "";
            // 
            // label3
            // 
            this.label3.Location = new System.Drawing.Point(16, 112);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(232, 16);
            this.label3.TabIndex = 17;
            this.label3.Text = "Description or Comment";
            // 
            // txtComment
            // 
            this.txtComment.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(255)), ((System.Byte)(128)), ((System.Byte)(128)));
            this.txtComment.Location = new System.Drawing.Point(16, 136);
            this.txtComment.Multiline = true;
            this.txtComment.Name = "txtComment";
            this.txtComment.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.txtComment.Size = new System.Drawing.Size(304, 40);
            this.txtComment.TabIndex = 16;
            this.txtComment.Text = "";
            // 
            // btnBrowser
            // 
            this.btnBrowser.Location = new System.Drawing.Point(248, 48);
            this.btnBrowser.Name = "btnBrowser";
            this.btnBrowser.Size = new System.Drawing.Size(72, 24);
            this.btnBrowser.TabIndex = 9;
            this.btnBrowser.Text = "Browse ";
            this.btnBrowser.Click += new System.EventHandler(this.btnBrowser_Click);
            // 
            // txtFile_Name
            // 
            this.txtFile_Name.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(255)), ((System.Byte)(128)), ((System.Byte)(128)));
            this.txtFile_Name.Location = new System.Drawing.Point(16, 48);
            this.txtFile_Name.Name = "txtFile_Name";
            this.txtFile_Name.Size = new System.Drawing.Size(224, 22);
            this.txtFile_Name.TabIndex = 8;
            this.txtFile_Name.Text = "";
            // 
            // label4
            // 
            this.label4.Location = new System.Drawing.Point(16, 32);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(232, 16);
            this.label4.TabIndex = 6;
            this.label4.Text = "Select Model ID or File Name";
            // 
            // labWrite_Statues
            // 
            this.labWrite_Statues.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.labWrite_Statues.Location = new System.Drawing.Point(336, 24);
            this.labWrite_Statues.Name = "labWrite_Statues";
            this.labWrite_Statues.Size = new System.Drawing.Size(272, 72);
            this.labWrite_Statues.TabIndex = 4;
            this.labWrite_Statues.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // btnStart2
            // 
            this.btnStart2.Enabled = false;
            this.btnStart2.Location = new System.Drawing.Point(392, 152);
            this.btnStart2.Name = "btnStart2";
            this.btnStart2.Size = new System.Drawing.Size(216, 24);
            this.btnStart2.TabIndex = 2;
            this.btnStart2.Text = "&Start Downloading to Panel";
            this.btnStart2.Click += new System.EventHandler(this.btnStart2_Click);
            // 
            // progFtoP
            // 
            this.progFtoP.Location = new System.Drawing.Point(16, 184);
            this.progFtoP.Name = "progFtoP";
            this.progFtoP.Size = new System.Drawing.Size(592, 16);
            this.progFtoP.TabIndex = 1;
            // 
            // btnClose
            // 
            this.btnClose.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.btnClose.Location = new System.Drawing.Point(472, 432);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new System.Drawing.Size(80, 32);
            this.btnClose.TabIndex = 3;
            this.btnClose.Text = "&Close";
            this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
            // 
            // btnHelp
            // 
            this.btnHelp.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.btnHelp.Location = new System.Drawing.Point(560, 432);
            this.btnHelp.Name = "btnHelp";
            this.btnHelp.Size = new System.Drawing.Size(80, 32);
            this.btnHelp.TabIndex = 8;
            this.btnHelp.Text = "&Help";
            this.btnHelp.Click += new System.EventHandler(this.btnHelp_Click);
            // 
            // frmFileTransfer
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(7, 15);
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(648, 470);
            this.Controls.Add(this.btnHelp);
            this.Controls.Add(this.btnClose);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.groupBox1);
            this.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmFileTransfer";
            this.helpProvider1.SetShowHelp(this, true);
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "File Transfer";
            this.Load += new System.EventHandler(this.frmFileTransfer_Load);
            this.groupBox1.ResumeLayout(false);
            this.groupBox2.ResumeLayout(false);
            this.ResumeLayout(false);

		}
		#endregion
		/*! \brief This routine initializes a port config array.
         */
		private void user_ini()
		{
			// Builds a config with four port_cfg entries, the same count that update_port_cfg
			// packs from port_byte_arr.
			clsConfig_file config = new clsConfig_file();
			config.port_cfg = new clsport_cfg[4]; 
			for( int i = 0 ; i < 4 ; ++i )
			{
				config.port_cfg[i] = new clsport_cfg();
			}
		}

		#region Serialization & DeSerialization of the file

		/// <summary>
		/// Writes the config as XML to file_name, replacing any existing file. Any exception is
		/// shown in a message box and not rethrown, so callers such as SaveToFile and
		/// save_part_file carry on as if the write had succeeded.
		/// </summary>
		private void SerializeConfig( clsConfig_file config , string file_name )
		{
			try
			{
				StreamWriter streamWriter = new StreamWriter( file_name );
				XmlSerializer xmlSer = new XmlSerializer( typeof( clsConfig_file ) );

				xmlSer.Serialize( streamWriter , config );
				streamWriter.Close();
			}
			catch( Exception e )
			{
				MessageBox.Show( e.ToString() );
			}
		}

		/// <summary>
		/// Overload with no starting config, so the first file that loads becomes the result that
		/// the others merge into.
		/// </summary>
		public static clsConfig_file DeserializeConfig( string file_name )
		{
			return DeserializeConfig(file_name, null);
		}

		/*! \brief This routine de-serializate the config file and assigns to clsConfig_file object i.e, aConfig.
		 *  \param  file_name Name of the file.
		 *  \param aConfig The clsConfig_file object to which the config should be assigned.
		 *  \return Returns the assigned clsConfig_file object i.e, aConfig .
		 */
		public static clsConfig_file DeserializeConfig(string file_name, clsConfig_file aConfig)
		{
			// Loads file_name and then every entry of clsGlobal.CommandLine.FileList, including
			// entries already there before the call, and merges them into one config. Includes
			// named by a loaded file are appended to FileList while the loop runs, and the loop
			// bound rereads Count, so they are loaded in the same pass. Example: FileList holds 1
			// entry (n = 1) and the top file includes A and B; the loop visits i = -1, 0, 1, 2,
			// then RemoveRange(1, 2) leaves only the original entry. A file that fails is reported
			// and skipped, and the result is null if none loads.
			string fname;
			// Remembers the list length before any includes are added, so the includes can be
			// trimmed off at the end.
			int n = clsGlobal.CommandLine.FileList.Count;
			// Index -1 stands for file_name itself; indices from 0 walk FileList as it grows.
			for( int i = -1 ; i < clsGlobal.CommandLine.FileList.Count ; ++i )
			{
				// The first include file is the top level file being openned...
				if (i < 0) {
					fname = file_name;
				} else {
					fname = (string) clsGlobal.CommandLine.FileList[i];
				}
				try
				{
					// Opens the file for reading only; a missing file throws here and is reported
					// by the catch below.
					var streamReader = new FileStream(fname, FileMode.Open, FileAccess.Read);
					// The root element must be named "Configurations" for the file to deserialize.
					var xmlSer = new XmlSerializer(typeof(clsConfig_file), new XmlRootAttribute("Configurations"));

					clsConfig_file aConfig2 = (clsConfig_file) xmlSer.Deserialize(streamReader);

					// Bring in any include files it references...
					if (aConfig2.DCP_Include_array != null  &&  aConfig2.DCP_Include_array.Count > 0) {
						// Throws on a name already in FileList; the catch then reports it, and
						// this file's config is not merged.
						Add_to_Include_Array(aConfig2.DCP_Include_array);
					}

					streamReader.Close();

					// With no starting config, the first file that loads becomes the base; every
					// later file is merged into it with MergeWith, so the merge order follows the
					// list order.
					if (aConfig == null)
					{
						aConfig = aConfig2;
					}
					else
					{
						aConfig.MergeWith(aConfig2);
					}
				}
				catch( Exception e )
				{
					// Reports the failure and continues with the next file rather than aborting
					// the whole load.
					clsGlobal.Tools.Display_err( e.ToString() , "Configurations" );
				}
			}
			// Removes the include entries added during this call, so a later call starts from the
			// same FileList.
			clsGlobal.CommandLine.FileList.RemoveRange(n, clsGlobal.CommandLine.FileList.Count - n);

			return aConfig;
		}

		/*! \brief	Add the referenced files to the file list of clsGlobal.CommandLine.FileList
		 *  \param	aList	Reference an array of referenced file names.
		 */
		public static void Add_to_Include_Array(ArrayList aList) {
			// Appends each name in aList to FileList, throwing if it matches any entry already
			// there by a case-insensitive comparison. Because names are appended one at a time, a
			// duplicate within aList is caught too, and an include chain A to B to A stops at the
			// second A. The comparison is on the plain text, so "a.xml" and "A.XML" match but two
			// different spellings of the same path do not.
			ArrayList FList = clsGlobal.CommandLine.FileList;
			for (int i = 0; i < aList.Count; i++) {
				for (int j = 0; j < FList.Count; j++) {
					if (String.Compare((string) aList[i], (string) FList[j], true) == 0) {
						throw( new Exception( "Duplicate or re-entrant file include reference in config: \"" + aList[i] + "\"." ) );
					}
				}
				FList.Add(aList[i]);
			}
		}
		#endregion 

		/*! \brief This routine initialize this form when load.
		*/
		private void frmFileTransfer_Load(object sender, System.EventArgs e)
		{
			// Both dialogs show only XML files.
			saveFileDialog1.Filter = "XML File(*.xml) | *.xml";
			openFileDialog1.Filter = "XML File(*.xml) | *.xml";

			// The checkbox is enabled only for dongle level 2 or higher.
			chkWriteCalibration.Enabled = (clsGlobal.DongleLevel() >= 2);

			// Copy from info from Connect dialog...
			if (clsGlobal._connect != 0) 
			{
				// When a connection already exists, both start buttons are enabled; otherwise they
				// stay disabled, as the designer left them.
				clsGlobal.setting_status = 3;
				btnStart1.Enabled = true;
				btnStart2.Enabled = true;
			}
			// A serial number from the command line pre-fills both serial boxes. With a path as
			// well, the save target becomes Path\product\<serial>.xml; for example, serial "123"
			// gives product\123.xml under that path.
			if (clsGlobal.CommandLine.SerialNumber.Length > 0) {
				txt_read_serial.Text = clsGlobal.CommandLine.SerialNumber;
				txt_write_serial.Text = clsGlobal.CommandLine.SerialNumber;
				if (clsGlobal.CommandLine.Path.Length > 0) {
					txtModelID.Text = Path.Combine(clsGlobal.CommandLine.Path, "product", clsGlobal.CommandLine.SerialNumber + ".xml");
				}
			}
			// A config name from the command line becomes the download source, placed under
			// Path\template when a path was given, or used as is otherwise.
			if (clsGlobal.CommandLine.ConfigName.Length > 0) {
				txtFile_Name.Text = (clsGlobal.CommandLine.Path.Length > 0) ? 
					Path.Combine(clsGlobal.CommandLine.Path, "template", clsGlobal.CommandLine.ConfigName) : 
					clsGlobal.CommandLine.ConfigName;
			}
		}

		/*!\brief Start to upload the file (all settings of the connected panel) to the connected panel and the work done by callback function - frmFileTransfer.SaveToFile .*/
		private void btnStart1_Click(object sender, System.EventArgs e)
		{
			// The button text acts as the state: "&Start Reading from Panel" starts the read chain
			// and turns the button into "&Cancel", "&Cancel" only raises the cancel flag, and
			// "&Finished" closes the dialog. Any other text does nothing.
			switch( btnStart1.Text )
			{
				case "&Start Reading from Panel":
					// Repeats until a file name is accepted; if the user cancels the save dialog,
					// the read is abandoned before anything is sent to the panel.
					while( !Check_file_Name() )
					{
						// If the file name has not given a name then the Save File Dialog pops up;
						MessageBox.Show( "File name required" , "Please name a file where calibration settings will be saved to..." , MessageBoxButtons.OK , MessageBoxIcon.Warning );
						saveFileDialog1.FileName = txtModelID.Text;
						if( saveFileDialog1.ShowDialog( this ) == DialogResult.OK )
						{
							txtModelID.Text = saveFileDialog1.FileName;
							btnStart1.Text = "&Start Reading from Panel";
						}
						else
							return;
					}

					// Status stays 1 during the read, and prom_all sets it back to 3 at the end.
					clsGlobal.setting_status = 1;
					progPtoF.Visible = true;
					progPtoF.Value = 0;
					btnStart1.Text = "&Cancel";
					// Clears any cancel left over from an earlier run before the chain checks it.
					bCancel[0] = 0;
					// These three calls run in sequence before the callback chain starts;
					// GetSerial_Number blocks while it polls for the reply.
					GetSerial_Number();		// Get Serial number and show it on ReadFrom Text box.
					GetDCPVersionInfo();
					frmPortCFG.ReadGlobalCANbusConfigFromPanel();
					// Starts the asynchronous chain, which continues through config_read.
					Get_config();
					break;

				case "&Cancel":
					bCancel[0] = 1;
					break;

				case "&Finished":
					Close();
					break;
			}
		}
		/// <summary>
		/// Returns false only for an empty name. Otherwise it appends ".xml" when the name is
		/// shorter than four characters or does not end in ".xml", and returns true. Examples:
		/// "panel" becomes "panel.xml", and "a.XML" becomes "a.XML.xml" because the check is
		/// case-sensitive.
		/// </summary>
		private bool Check_file_Name()
		{
			if( txtModelID.Text != "" )
			{
				if( txtModelID.Text.Trim().Length < 4 || txtModelID.Text.Substring( txtModelID.Text.Trim().Length - 4 , 4 ) != ".xml" )
				{
					txtModelID.Text = txtModelID.Text + ".xml";
				}
				return true;
			}
			return false;
		}

		/*! \brief This routine call to get the all settings of the connected panel.
		*/
		void Get_config()
		{		
			// First step of the read chain: clsAll_config reads the general data and calls
			// config_read when it is done.
			clsAll_config.NotifyDelegate notify = new clsAll_config.NotifyDelegate( config_read );
			clsAll_config left = new clsAll_config( notify );
			left.GetGenData();
		}

		/*! \brief This routine call when get all gov, gen and avr config
		*/
		public void config_read()
		{
			// Passes control from the general data read to the DI read.
			Pro_PToF();
		}

		/*! \brief This routine get the digital input configuration and calls the display function.
		*/
		void Pro_PToF()
		{	
			// When a cancel has been requested, the chain stops here and nothing further is read.
			// Otherwise clsReadIn reads the DI channels, calling prog_notify per step and Notify
			// when done. The label and the bar reset run after Process returns.
			if( bCancel[ 0 ] == 0 )
			{
				clsReadIn.NotifyDelegate delegate1 = new clsReadIn.NotifyDelegate( Notify );
				clsReadIn.NotifyOne notify = new clsReadIn.NotifyOne( prog_notify );
				clsReadIn left = new clsReadIn( delegate1 , notify );
				left.Process();
				labStatue.Text = "Reading Digital Input Channel Data ";
				progPtoF.Value = 0;
			}
		}

		/*! \brief This routine shows the progress.
		*/
		private void prog_notify()
		{
			// Adds 5 only while the value is at most 95, so the bar tops out at exactly 100; for
			// example 95 becomes 100 and further calls leave it there.
			if( progPtoF.Value <= 95)
				progPtoF.Value = progPtoF.Value + 5;		
		}

		/*! \brief This routine call to get analog input channel configuration.
		*/
		void Notify()
		{
			// Shows the DI read as complete, then, unless cancelled, resets the bar and count and
			// starts the AI read; after a cancel the label changes and the chain ends.
			clsGlobal.Tools.setting_timer( 0 );
			progPtoF.Value = 100;
			if( bCancel[ 0 ] == 0 )
			{
				labStatue.Text = "Reading Analog Channel Data";
				progPtoF.Value = 0;
				count = 0;
				ReadAIProc();
			}
			else
			{
				labStatue.Text = "Action Canceled";
			}		
		}

		/*! \brief This routine get the analog input channel configuration.
		*/
		void ReadAIProc()
		{
			// AI_Finish runs per channel and AI_Finish_ALL when all are done.
			clsReadAICFG aICFG = new clsReadAICFG( new clsReadAICFG.NotifyDelegate( AI_Finish ) , new clsReadAICFG.NotifyDelegate1( AI_Finish_ALL ) );
			aICFG.Request_AI_CFG_NCA();
		}

		/*! \brief This routine call when get all analog input channel config and calls the digital output config funtion.
		*/
		void AI_Finish_ALL()
		{
			// Same pattern as Notify: marks the AI read complete, then moves on to the DO read
			// unless cancelled.
			clsGlobal.Tools.setting_timer( 0 );
			progPtoF.Value = 100;
			if( bCancel[ 0 ] == 0 )
			{
				labStatue.Text = "Reading Digital Output Channel Data";
				progPtoF.Value = 0;
				count = 0;
				ReadDOProc();
			}
			else
			{
				labStatue.Text = "Action Canceled";
			}
		}

		/*! \brief This routine call to get the analog input config.
		*/
		void AI_Finish()
		{
			// Scales the count to a percentage over 44 steps with integer division; for example,
			// count 11 gives 25 and count 44 gives 100. Calls after the 44th leave the bar
			// unchanged.
			if( count < 44 )
			{
				count++;
				progPtoF.Value = (int)count * 100 / 44;
			}
		}

		/*! \brief This routine get the digital output config.
		*/
		void ReadDOProc()
		{			
			// dDO_Notify runs per channel and DO_ALL_Notify when all are done.
			clsReadDOCFG dOCFG = new clsReadDOCFG( new clsReadDOCFG.NotifyDelegate( dDO_Notify ) , new clsReadDOCFG.Finish_DO( DO_ALL_Notify ) );
			dOCFG.Request_DO_CFG_NCA();
		}

		/*! \brief This routine shows the progress of get the digital output config.
		*/
		void dDO_Notify()
		{
			// The bar shows the raw channel count, not a percentage; after 16 channels it reads
			// 16, and it stops growing at DO_CHANNEL_MAX.
			if( count < clsGlobal.DO_CHANNEL_MAX )
			{
				count++;
				progPtoF.Value = (int)count;
			}				
		}

		/*! \brief This routine to get the digital output config of all channels compeletely.
		*/
		void DO_ALL_Notify()
		{
			// From this step on, the read chain no longer consults the cancel flag and runs
			// through to the save.
			clsGlobal.Tools.setting_timer( 0 );
			progPtoF.Value = 100;
			Read_port_cfg();
		}

		#region For generation of HMI

		/// <summary>
		/// Only the read side is started here; dialout_R_Finish continues the chain once all
		/// numbers have been read.
		/// </summary>
		private void Get_dialout_number()
		{
			progPtoF.Value = 0;
			count = 0;
			clsDialoutRW.Read_one read_one = new clsDialoutRW.Read_one(dialout_R);
			clsDialoutRW.Read_All read_all = new clsDialoutRW.Read_All(dialout_R_Finish);
			clsDialoutRW.Write_one write_one = new clsDialoutRW.Write_one(dialout_W);
			clsDialoutRW.Write_All dialout_write_finish = new clsDialoutRW.Write_All(dialout_Write_All);
			
			dialout_CFG = new clsDialoutRW(read_one, read_all, write_one, dialout_write_finish);
			dialout_CFG.Start_read();
		}

		//! Do nothing, just increase some progress bar values, when the serial gets one dialout number from the controller.
		private void dialout_R()
		{
			// Each number read adds 20 to the bar.
			count++;
			progPtoF.Value += 20;
		}
			
		//! Finishing read dialout numbers.
		private void dialout_R_Finish()
		{
			// Reached after the dialout read, and also wired as the read-complete callback in
			// Write_dialout_number; here it moves the read chain on to maintenance.
			clsGlobal.Tools.setting_timer( 0 );
			progPtoF.Value = 0;
			Get_Maint_CFG();
		}
		/*! \brief This routine call get maintence type config 
		 */
		private void Get_Maint_CFG()
		{
			// read_one_maint runs per entry and read_all_maint when the maintenance read is done.
			clsMaintRW.read_one one = new clsMaintRW.read_one( read_one_maint );
			clsMaintRW.read_all read = new clsMaintRW.read_all( read_all_maint );
			clsMaintRW left = new clsMaintRW( one, read );
			
			left.read_MaintType();
		}

		/*! \brief This routine call when one channel of maintence type config read 
		 */
		private void read_one_maint()
		{
			// Each entry adds 5 to the bar.
			count++;
			progPtoF.Value = progPtoF.Value + 5;
		}

		/*! \brief This routine call when all of maintence type config read 
		 */
		private void read_all_maint()
		{			
			// H panels have no power manager data, so they skip straight to prom_all; other panels
			// read the power manager first, and its completion callback is also prom_all.
			progPtoF.Value = 0;
			if( !clsGlobal.isHPanel() )
			{
				labStatue.Text =  "Reading PowerManager Data" ;
				Get_PM_config();
			}
			else
			{
				prom_all();
			}			
		}

        /// <summary>
        /// Per-number write callback, which leaves the bar untouched.
        /// </summary>
        private void dialout_W() { }

        /*! \brief This routine call to get the power manager config 
		 */
		private void Get_PM_config()
		{
			// The Read_prom callback, prom_all, continues the chain when the power manager read
			// completes; p_status advances the bar meanwhile.
			progPtoF.Value = 0;
			progPtoF.Visible = true;
			clsPM_CFG_ALL.Write_prom notifyDelegate = new clsPM_CFG_ALL.Write_prom( write_all );
			clsPM_CFG_ALL.Read_prom prom = new clsPM_CFG_ALL.Read_prom( prom_all );
			clsPM_CFG_ALL.process_status status = new clsPM_CFG_ALL.process_status( p_status );
			clsPM_CFG_ALL left = new clsPM_CFG_ALL( notifyDelegate , prom , status );
			left.start_crit_req();
		}

		//! Nothing to do when reading the power manager config.
		private void write_all()
		{
		}

		/*! \brief This routine bring up frmAirFuel and read panel data.
		 */
		private void ReadAirFuel()
		{
			// Creates the form only to run its read, then disposes it; SaveToFile later copies
			// clsGlobal.AirFuel into the file.
			frmAirFuel left = new frmAirFuel();
			left.get_AirFuel_config();
			left.Dispose();
		}

		/*! \brief This routine update i2t properties.
		 */
		private void ReadI2T()
		{
			// Same pattern as ReadAirFuel, for the I2T properties that update_I2T later saves.
			frmI2T_CFG left = new frmI2T_CFG();
			left.get_I2T_prop();
			left.Dispose();
		}

		/*! \brief This routine get xfer setting.
		 */
		private void ReadXfer()
		{
			// Same pattern, for the transfer switch settings that update_Xfer later saves.
			frmTransferSwitch_CFG left = new frmTransferSwitch_CFG();
			left.get_setting();
			left.Dispose();
		}

		/*! \brief This routine call to get the power manager config aall others
		 */
		void prom_all()
		{
			// Final step of the read chain: reads the remaining sections synchronously, marks the
			// read finished and saves the file. The button is disabled during the save and
			// re-enabled afterwards with the text "&Finished", so a later click closes the dialog.
			ReadAirFuel();
			ReadI2T();
			ReadXfer();
			read_AlarmEventLogParams();
			clsGlobal.Tools.setting_timer( 0 );
			clsGlobal.setting_status = 3;
			progPtoF.Value = 100;
			btnStart1.Enabled = false;
			btnStart1.Text =  "&Finished" ;
			labStatue.Text =  "Uploading Completed" ;
			// When the panel returned no serial number, the file path is stored in its place.
			String serial_no = txt_read_serial.Text;
			if (serial_no == "") {
				serial_no = txtModelID.Text;
			}
			SaveToFile( serial_no, textBox1.Text );
			btnStart1.Enabled = true;
			progPtoF.Visible = false;
		}

		//! This routine shws the progress by 5
		private void p_status()
		{
			// Power manager read progress: adds 5 while below 95, so the bar never passes 100.
			if( progPtoF.Value < 95 )
				progPtoF.Value = progPtoF.Value + 5;
		}

		#endregion

		#region Save the Config File
		/*! \brief	This routine store all configuration to file.
		 *  This routine called by frmFileTransfer.prom_all
		 *  \param	serial_no	Serial number going to be written into the file.
		 *  \param	file_description	Description going to be written into the file.
		 */
		public void SaveToFile( string serial_no , string file_description )
		{
			// Builds a fresh config from the current RAM state: header fields first, then one
			// update_ section after another. Bifuel and power manager are left out for H panels,
			// and the transfer switch only when the panel has one. The result is written to
			// txtModelID, or to clsGlobal.offline_file_name in offline mode.
			clsConfig_file aConfig = new clsConfig_file();
			aConfig.serial_no = serial_no;
			aConfig.file_desc = file_description;
			aConfig.CalveRia_Version = clsGlobal.version_number;
			aConfig.XML_File_Version = clsConfig_file._XML_FILE_VERSION;
			aConfig.DCP_Version_Info = clsGlobal.DCPVersionInfo;
			aConfig.DCP_UUID_Info = frmNameplate.UuidInfo;
			// update_AI fills an existing array rather than creating one, so it must be allocated
			// here; update_DI and update_DO allocate their own.
			aConfig.AI_config_array = new AI_config[clsGlobal.AI_CHANNEL_MAX];
			update_AI( aConfig );				
			update_DI( aConfig );				
			update_DO( aConfig );				
			update_eng( aConfig );
			update_gov( aConfig );			
			update_gen( aConfig );
			update_avr( aConfig );
			update_port_cfg( aConfig );
			update_CANbus( aConfig );			
			update_HUIO( aConfig );

			// These sections come from clsGlobal arrays filled by the dialout and maintenance
			// reads.
			update_dialout_number( aConfig );				
			update_Maintenance( aConfig );				
			if( !clsGlobal.isHPanel() )
			{
				update_bifuel( aConfig );				
				update_PM( aConfig );
				update_PM_sys( aConfig );
			}
			update_AirFuel( aConfig );
			update_I2T( aConfig );
			if(clsGlobal.HasTransferSwitch())
			  update_Xfer(aConfig);
			AlarmEventLogParams_toConfig( aConfig );
			// A value of 1 means offline mode, where the file path comes from the offline wizard
			// rather than the text box.
			if( MainForm._set_offline != 1 )
			{
				SerializeConfig( aConfig , txtModelID.Text );
			}
			else
			{
				SerializeConfig( aConfig , clsGlobal.offline_file_name );
			}
		}

        /*! \brief This routine stores the whole configuration to file.
         *	\param	serial_no	Serial number going to be writen into the file
         *  \param	file_description	Description going to be written into the file.
         *  \param	update_id	Whether stores AI or DO or gov or gen, etc.
         */
		public void save_part_file( string serial_no , string file_description , save_part_file_id update_id )
		{
			// Refreshes only the chosen sections of clsGlobal.offline_Config, changing that shared
			// object in place, then rewrites the whole file. Sections not chosen keep whatever was
			// loaded. When the stored version differs from this program's, it is relabelled; for
			// example, a file marked "1.0" loaded into version "2.0" becomes "2.0 (offline
			// mixed)".
			clsConfig_file aConfig = clsGlobal.offline_Config;
			if (aConfig.CalveRia_Version == null || aConfig.CalveRia_Version.CompareTo(clsGlobal.version_number) != 0) {
				aConfig.CalveRia_Version = clsGlobal.version_number + " (offline mixed)";
			}
			switch( update_id )
			{
				// update_AI writes into offline_Config's existing AI_config_array, which must
				// already hold AI_CHANNEL_MAX entries.
				case save_part_file_id.AnalogInput:
					update_AI( aConfig );					
					update_CANbus( aConfig );					
					break;

				case save_part_file_id.DigitalInput:
					update_DI( aConfig );					
					break;

				case save_part_file_id.DigitalOutput:
					update_DO( aConfig );					
					break;

				// Combined case that refreshes engine, governor and regulator together; the
				// generator has its own case.
				case save_part_file_id.eng_gov_avr:
					update_eng( aConfig );
					update_gov( aConfig );
					update_avr( aConfig );
					break;

				case save_part_file_id.gov:
					update_gov( aConfig );
					break;

				case save_part_file_id.gen:
					update_gen( aConfig );
					break;

				case save_part_file_id.avr:
					update_avr( aConfig );
					break;

				case save_part_file_id.port_cfg:
					update_port_cfg( aConfig );
					update_CANbus( aConfig );					
					break;

				case save_part_file_id.PM:
					update_PM( aConfig );
					update_PM_sys( aConfig );
					break;

				case save_part_file_id.dialout_number:
					update_dialout_number( aConfig );
					break;

				case save_part_file_id.Maintenance:
					update_Maintenance( aConfig );
					break;

				case save_part_file_id.bifuel:
					update_bifuel( aConfig );
					break;

				case save_part_file_id.AirFuel:
					update_AirFuel( aConfig );
					break;

				case save_part_file_id.I2T:
					update_I2T( aConfig );
					break;

				case save_part_file_id.Transfer_switch:
					update_Xfer( aConfig );
					break;

				case save_part_file_id.AlarmEvent_LogParams:
					AlarmEventLogParams_toConfig( aConfig );
					break;

				// An unknown id refreshes nothing, but the file is still rewritten below.
				default:
					break;
			}

			// Same choice of target path as SaveToFile.
			if( MainForm._set_offline != 1 )
			{
				SerializeConfig( aConfig , txtModelID.Text );
			}
			else
			{
				SerializeConfig( aConfig , clsGlobal.offline_file_name );
			}
		}
		/*! \brief This routine stores the analog input channel configuration to file.
		 */
		void update_AI( clsConfig_file aConfig )
		{
			// ChannelID is the loop index, while DI and DO copy ChannelID from the non-cached
			// entry. Text fields come from the non-cached array and every other field from the
			// cached one.
			for( short i = 0 ; i < clsGlobal.AI_CHANNEL_MAX ; ++i )
			{
				aConfig.AI_config_array[i] = new AI_config();
				aConfig.AI_config_array[i].ChannelID = i;
				aConfig.AI_config_array[i].DisplayText = clsGlobal.AnalogNonCachedArray[i].DisplayText;
				aConfig.AI_config_array[i].Units = clsGlobal.AnalogNonCachedArray[i].Units;
				aConfig.AI_config_array[i].AnalogAssign = clsGlobal.AnalogCachedArray[i].AnalogAssign;
				aConfig.AI_config_array[i].Calibration = clsGlobal.AnalogCachedArray[i].Calibration;
				aConfig.AI_config_array[i].Coefficients1 = clsGlobal.AnalogCachedArray[i].Coefficients1;
				aConfig.AI_config_array[i].Coefficients2 = clsGlobal.AnalogCachedArray[i].Coefficients2;
				aConfig.AI_config_array[i].Coefficients3 = clsGlobal.AnalogCachedArray[i].Coefficients3;
				aConfig.AI_config_array[i].DelayTimeGT = clsGlobal.AnalogCachedArray[i].DelayTimeGT;
				aConfig.AI_config_array[i].DelayTimeLT = clsGlobal.AnalogCachedArray[i].DelayTimeLT;
				aConfig.AI_config_array[i].EventSetpoint = clsGlobal.AnalogCachedArray[i].EventSetpoint;
				aConfig.AI_config_array[i].Function = clsGlobal.AnalogCachedArray[i].Function;
				aConfig.AI_config_array[i].Hysteresis = clsGlobal.AnalogCachedArray[i].Hysteresis;
				aConfig.AI_config_array[i].OpetionETLSCDS = clsGlobal.AnalogCachedArray[i].OpetionETLSCDS;
				aConfig.AI_config_array[i].OpetionModes = clsGlobal.AnalogCachedArray[i].OpetionModes;
				aConfig.AI_config_array[i].Scaling = clsGlobal.AnalogCachedArray[i].Scaling;
				aConfig.AI_config_array[i].SetptGT1 = clsGlobal.AnalogCachedArray[i].SetptGT1;
				aConfig.AI_config_array[i].SetptGT2 = clsGlobal.AnalogCachedArray[i].SetptGT2;
				aConfig.AI_config_array[i].SetptLT1 = clsGlobal.AnalogCachedArray[i].SetptLT1;
				aConfig.AI_config_array[i].SetptLT2 = clsGlobal.AnalogCachedArray[i].SetptLT2;
				aConfig.AI_config_array[i].SetptType = clsGlobal.AnalogCachedArray[i].SetptType;
				aConfig.AI_config_array[i].Delay_spec = clsGlobal.AnalogCachedArray[i].Delay_spec;
			}
		}

		/*! \brief This routine stores the digital input channel configuration to file.
		 */
		void update_DI( clsConfig_file aConfig )
		{
			// Allocated here with DI_CHANNEL_MAX entries, so any previous array on the config is
			// replaced.
			aConfig.DI_config_array = new DI_config[clsGlobal.DI_CHANNEL_MAX];			
			for( int i = 0 ; i < clsGlobal.DI_CHANNEL_MAX ; ++i )
			{
				aConfig.DI_config_array[i] = new DI_config();
				aConfig.DI_config_array[i].ChannelID = clsGlobal.DINonCachedArray[i].ChannelID;
				aConfig.DI_config_array[i].DisplayText = clsGlobal.DINonCachedArray[i].DisplayText;
				aConfig.DI_config_array[i].DelayTimeGT = clsGlobal.DICachedArray[i].DelayTimeGT;
				aConfig.DI_config_array[i].DelayTimeLT = clsGlobal.DICachedArray[i].DelayTimeLT;
				aConfig.DI_config_array[i].OpetionETLSCDS = clsGlobal.DICachedArray[i].OpetionETLSCDS;
				aConfig.DI_config_array[i].OpetionModes = clsGlobal.DICachedArray[i].OpetionModes;
			}
		}

		/*! \brief This routine stores the digital output channel configuration to file.
		 */
		void update_DO( clsConfig_file aConfig )
		{
			// Allocated here; the RAM-side names Option* map onto the file-side names Opetion*.
			aConfig.DO_config_array = new DO_config[clsGlobal.DO_CHANNEL_MAX];
			for( int i = 0 ; i < clsGlobal.DO_CHANNEL_MAX ; ++i )
			{
				aConfig.DO_config_array[i] = new DO_config();
				aConfig.DO_config_array[i].ChannelID = clsGlobal.DONonCachedArray[i].ChannelID;
				aConfig.DO_config_array[i].DisplayText = clsGlobal.DONonCachedArray[i].DisplayText;
				aConfig.DO_config_array[i].DelayTimeGT = clsGlobal.DOCachedArray[i].DelayTimeGT;
				aConfig.DO_config_array[i].DelayTimeLT = clsGlobal.DOCachedArray[i].DelayTimeLT;
				aConfig.DO_config_array[i].OpetionETLSCDS = clsGlobal.DOCachedArray[i].OptionETLSCDS;
				aConfig.DO_config_array[i].OpetionModes = clsGlobal.DOCachedArray[i].OptionModes;
				aConfig.DO_config_array[i].OutputAssign = clsGlobal.DOCachedArray[i].OutputAssign;
			}
		}

		/*! \brief This routine stores the engine configuration to file.
		 */
		void update_eng( clsConfig_file aConfig )
		{
			// Each _old field is set equal to its current value, which eng_ram_update later uses
			// to restore the three values when they all load as zero.
			aConfig.eng_config = new engine_config();
			aConfig.eng_config.transfer_en = clsGlobal.eng.transfer_en;
			aConfig.eng_config.transfer_en_old = aConfig.eng_config.transfer_en;
			aConfig.eng_config.preheat_en = clsGlobal.eng.preheat_en;
			aConfig.eng_config.preheat_en_old = aConfig.eng_config.preheat_en;
			aConfig.eng_config.preheat_time = clsGlobal.eng.preheat_time;
			aConfig.eng_config.preheat_time_old = aConfig.eng_config.preheat_time;
			aConfig.eng_config.RPM_Started = clsGlobal.eng.RPM_Started;
			aConfig.eng_config.Start_Time = clsGlobal.eng.Start_Time;
			aConfig.eng_config.Hold_Off_Time = clsGlobal.eng.Hold_Off_Time;
			aConfig.eng_config.Warm_Time = clsGlobal.eng.Warm_Time;
			aConfig.eng_config.Cool_Time = clsGlobal.eng.Cool_Time;
			aConfig.eng_config.Pause_Time = clsGlobal.eng.Pause_Time;
			aConfig.eng_config.Start_Attempts = clsGlobal.eng.Start_Attempts;
			aConfig.eng_config.Load_Accept_Frequency = clsGlobal.eng.Load_Accept_Frequency;
			aConfig.eng_config.Load_Accept_Voltage = clsGlobal.eng.Load_Accept_Voltage;
		}

		/*! \brief This routine stores the generator configuration to file.
		 */	
		void update_gen( clsConfig_file aConfig )
		{
			// The file names Target_RPM and Lowspeed_RPM map to target_gen_RPM and lowspeed_RPM in
			// RAM.
			aConfig.gen_config = new generator_config();
			aConfig.gen_config.RPM1_Num_Flywheel_Teeth = clsGlobal.gen.RPM1_Num_Flywheel_Teeth;
			aConfig.gen_config.RPM2_Num_Flywheel_Teeth = clsGlobal.gen.RPM2_Num_Flywheel_Teeth;
			aConfig.gen_config.RPM3_Num_Flywheel_Teeth = clsGlobal.gen.RPM3_Num_Flywheel_Teeth;
			aConfig.gen_config.UTIL_CT_Ratio = clsGlobal.gen.UTIL_CT_Ratio;
			aConfig.gen_config.GEN_CT_Ratio = clsGlobal.gen.GEN_CT_Ratio;
			aConfig.gen_config.UTIL_Phase_to_Neutral = clsGlobal.gen.UTIL_Phase_to_Neutral;
			aConfig.gen_config.GEN_Phase_to_Neutral = clsGlobal.gen.GEN_Phase_to_Neutral;
			aConfig.gen_config.Phase = clsGlobal.gen.Phase;
			aConfig.gen_config.Target_RPM = clsGlobal.gen.target_gen_RPM;
			aConfig.gen_config.Lowspeed_RPM = clsGlobal.gen.lowspeed_RPM;
		}

		/*! \brief This routine stores the regulator configuration to file.
		 */
		void update_avr( clsConfig_file aConfig )
		{
			// The file fields Softload_XferPercent and Softload_XferRampTime are taken from the
			// regulator's STS_Xfer values.
			aConfig.avr_config = new regulator_config();
			aConfig.avr_config.Voltage_KP = clsGlobal.reg.Voltage_KP;
			aConfig.avr_config.Voltage_KI = clsGlobal.reg.Voltage_KI;
			aConfig.avr_config.Voltage_KD = clsGlobal.reg.Voltage_KD;
			aConfig.avr_config.Target_Volts = clsGlobal.reg.Target_Volts;
			aConfig.avr_config.Pmg = clsGlobal.reg.Pmg;
			aConfig.avr_config.VF_Corner1 = clsGlobal.reg.VF_Corner1;
			aConfig.avr_config.VF_Corner2 = clsGlobal.reg.VF_Corner2;
			aConfig.avr_config.VF_Slope = clsGlobal.reg.VF_Slope;
			aConfig.avr_config.AVR_Dump_Improve = clsGlobal.reg.AVR_Dump_Improve;
			aConfig.avr_config.hvlim = clsGlobal.reg.hvlim;
			aConfig.avr_config.lvlim = clsGlobal.reg.lvlim;
			aConfig.avr_config.KW_Demand = clsGlobal.reg.KW_Demand;
			aConfig.avr_config.Power_factor = clsGlobal.reg.Power_factor;
			aConfig.avr_config.Unit_Rated_Power = clsGlobal.reg.Unit_Rated_Power;
			aConfig.avr_config.Panel_Type = clsGlobal.reg.Panel_Type;
			aConfig.avr_config.neg_power_limit = clsGlobal.reg.neg_power_limit;
			aConfig.avr_config.Cksync_Board = clsGlobal.reg.Cksync_Board;
			aConfig.avr_config.MPS_flag = clsGlobal.reg.MPS_flag;
            aConfig.avr_config.Softload_XferPercent = clsGlobal.reg.STS_Xfer_Percent;
            aConfig.avr_config.Softload_XferRampTime = clsGlobal.reg.STS_Xfer_Ramp_Time;
			aConfig.avr_config.MultiVoltage = clsGlobal.reg.MultiVoltage;
		}

		/*! \brief This routine stores the CANbus configuration to file.
		 */
		void update_CANbus( clsConfig_file aConfig )
		{
			// A CANbus section is created even when clsGlobal.CANbus is null, so the file then
			// carries a default-valued section.
			aConfig.CANbus = new CANbusConfig();
			if (clsGlobal.CANbus != null) {
				aConfig.CANbus.ProtocolBitFlags = clsGlobal.CANbus.ProtocolBitFlags;
				aConfig.CANbus.Parameters = clsGlobal.CANbus.Parameters;
			}
		}

		//! This routine stores the HUIO settings to the config.
		void update_HUIO( clsConfig_file aConfig )
		{
			// Starts from an empty HUIO config and merges the RAM settings into it, so no older
			// HUIO data on this config survives.
			aConfig.HUIO = new clsHUIOConfig();
			if (clsGlobal.HUIO != null) {
				aConfig.HUIO.MergeWith( clsGlobal.HUIO );
			}
		}

		/*! \brief  This routine stores the governor configuration to file.
			\param aConfig An object contain the governor configuration.
		*/
		void update_gov( clsConfig_file aConfig )
		{
			// Replaces the governor section entirely; the soft start timer is stored at the top
			// level of the config, not inside gov_config.
			aConfig.gov_config = new governor_config();
			aConfig.gov_config.Standby_KP = clsGlobal.gov.Standby_KP;
			aConfig.gov_config.Standby_KI = clsGlobal.gov.Standby_KI;
			aConfig.gov_config.Standby_KD = clsGlobal.gov.Standby_KD;
			aConfig.gov_config.Synchronizing_KP = clsGlobal.gov.Synchronizing_KP;
			aConfig.gov_config.Synchronizing_KI = clsGlobal.gov.Synchronizing_KI;
			aConfig.gov_config.Synchronizing_KD = clsGlobal.gov.Synchronizing_KD;
			aConfig.gov_config.Diesel = clsGlobal.gov.Diesel;
			aConfig.gov_config.Target_Hz = clsGlobal.gov.Target_Hz;
			aConfig.gov_config.Dump_Enable = clsGlobal.gov.Dump_Enable;
			aConfig.gov_config.Actuator_Type = clsGlobal.gov.Actuator_Type;
			aConfig.gov_config.Actuator_start_Position = clsGlobal.gov.Actuator_start_Position;
			aConfig.gov_config.Offset = clsGlobal.gov.Offset;
			aConfig.gov_config.Fullscale = clsGlobal.gov.Fullscale;
			aConfig.gov_config.Soft_Start = clsGlobal.gov.Soft_Start;
			aConfig.gov_config.Engine_Linearization = clsGlobal.gov.Engine_Linearization;
			aConfig.gov_config.Internal_Limit_or_Antiwindup = clsGlobal.gov.Internal_Limit_or_Antiwindup;
			aConfig.gov_config.Pwm_Counts_per_ampx10 = clsGlobal.gov.Pwm_Counts_per_ampx10;
			aConfig.gov_config.Power_KP = clsGlobal.gov.Power_KP;
			aConfig.gov_config.Synchronizing_gain = clsGlobal.gov.Synchronizing_gain;
			aConfig.governor_soft_start_timer = clsGlobal.gov.Soft_start_timer;
			aConfig.gov_config.LowSpeedExercise_KP = clsGlobal.gov.LowSpeedExercise_KP;
			aConfig.gov_config.LowSpeedExercise_KI = clsGlobal.gov.LowSpeedExercise_KI;
			aConfig.gov_config.LowSpeedExercise_KD = clsGlobal.gov.LowSpeedExercise_KD;
			aConfig.gov_config.LowSpeedExercise_StartPosition = clsGlobal.gov.LowSpeedExercise_StartPosition;
			aConfig.gov_config.Windup_Parameter = clsGlobal.gov.GovArray_Windup_Parameter;
			aConfig.gov_config.Desync_Hz = clsGlobal.gov.Desync_Hz;
			aConfig.gov_config.SensorSource = clsGlobal.gov.SensorSource;
		}

		/*! \brief This routine stores the dialout number configuration to file.
		 */
		void update_dialout_number( clsConfig_file Config )
		{
			// Ten fixed slots, with empty strings stored as null; update_dialout_ram turns null
			// back into "".
			Config.dialout_number = new string[10];
			for( int i = 0 ; i < 10 ; ++i )
			{
				if( clsGlobal.dialout_number[i] != "")
				{
					Config.dialout_number[i] = clsGlobal.dialout_number[i];
				}
				else
				{
					Config.dialout_number[i] = null;
				}
			}
		}

		/*! \brief This routine stores the maintenance type configuration to file.
		 */
		void update_Maintenance( clsConfig_file Config )
		{            
			int j;
			// Each maintenance name owns two slots in m_type, m_init and m_life, at 2i and 2i+1,
			// and the values are saved as strings. For example, entry 3 uses slots 6 and 7.
			Config.Maintenance = new Maintenance_settings[ clsGlobal.maint_name.Length ];
			
			for( int i = 0 ; i < clsGlobal.maint_name.Length ; ++i )
			{
				j = i * 2;
				Config.Maintenance[i] = new Maintenance_settings();
				Config.Maintenance[ i ].Maintenance_Display_Text = clsGlobal.maint_name[ i ];
				Config.Maintenance[ i ].Cycle_type_1 = clsGlobal.m_type[ j ].ToString();
				Config.Maintenance[ i ].Cycle_type_2 = clsGlobal.m_type[ j+1 ].ToString();
				Config.Maintenance[ i ].Install_at_1 = clsGlobal.m_init[ j ].ToString();
				Config.Maintenance[ i ].Install_at_2 = clsGlobal.m_init[ j+1 ].ToString();
				Config.Maintenance[ i ].End_of_Life_1 = clsGlobal.m_life[ j ].ToString();
				Config.Maintenance[ i ].End_of_Life_2 = clsGlobal.m_life[ j+1 ].ToString();
			}
		}

		/*! \brief This routine stores the bifuel control configuration to file.
		 */
		void update_bifuel( clsConfig_file aConfig )
		{
			// Saves the first six entries of BifuelArray in a fixed order, and bifuel_ram_update
			// restores them in the same order. The last two are cast to byte, which keeps only the
			// low 8 bits; for example, 300 would be stored as 44.
			int i = 0;
			aConfig.bifuel_settings = new bifuel_config();
			aConfig.bifuel_settings.Gas_Controller_P_Gain = clsGlobal.Bi_fuel.BifuelArray[i];
			++i;
			aConfig.bifuel_settings.Gas_Controller_I_Gain = clsGlobal.Bi_fuel.BifuelArray[i];
			++i;
			aConfig.bifuel_settings.Gas_Controller_D_Gain = clsGlobal.Bi_fuel.BifuelArray[i];
			++i;
			aConfig.bifuel_settings.Gas_Set_Point = clsGlobal.Bi_fuel.BifuelArray[i];
			++i;
			aConfig.bifuel_settings.Engine_Type = (byte)clsGlobal.Bi_fuel.BifuelArray[i];
			++i;
			aConfig.bifuel_settings.Auto_Gas_Control = (byte)clsGlobal.Bi_fuel.BifuelArray[i];
			++i;
		}

		/*! \brief This routine stores the power manager generator, command and holiday configuration to file.
		 */
		void update_PM( clsConfig_file Config )
		{
			// Fixed table sizes of 10 generators, 20 commands and 40 holidays are saved in full;
			// the counts actually in use are saved separately in IC_plus by update_PM_sys.
			Config.PM_gen_config = new PM_Gen_config[10];
			for( int i = 0 ; i < 10 ; ++i )
			{
				Config.PM_gen_config[i] = new PM_Gen_config();
				Config.PM_gen_config[i].gen_name = clsPM_CFG_ALL.gen_cfg[i].gen_name;
				Config.PM_gen_config[i].gen_kwmax = clsPM_CFG_ALL.gen_cfg[i].gen_kwmax;
				Config.PM_gen_config[i].gen_kwmin = clsPM_CFG_ALL.gen_cfg[i].gen_kwmin;
				Config.PM_gen_config[i].gen_kvarkw = clsPM_CFG_ALL.gen_cfg[i].gen_kvarkw;
				Config.PM_gen_config[i].gen_priority = clsPM_CFG_ALL.gen_cfg[i].gen_priority;
				Config.PM_gen_config[i].gen_slaveID = clsPM_CFG_ALL.gen_cfg[i].gen_slaveID;
			}

			Config.PM_com_config = new PM_Command_config[20];
			for( int i = 0 ; i < 20 ; ++i )
			{
				Config.PM_com_config[i] = new PM_Command_config();
				Config.PM_com_config[i].kw = clsPM_CFG_ALL.command_cfg[i].kw;
				Config.PM_com_config[i].pm_mode = clsPM_CFG_ALL.command_cfg[i].pm_mode;
				Config.PM_com_config[i].start_day = clsPM_CFG_ALL.command_cfg[i].start_day;
				Config.PM_com_config[i].start_hour = clsPM_CFG_ALL.command_cfg[i].start_hour;
				Config.PM_com_config[i].start_min = clsPM_CFG_ALL.command_cfg[i].start_min;
				Config.PM_com_config[i].start_month = clsPM_CFG_ALL.command_cfg[i].start_month;
				Config.PM_com_config[i].end_day = clsPM_CFG_ALL.command_cfg[i].end_day;
				Config.PM_com_config[i].end_hour = clsPM_CFG_ALL.command_cfg[i].end_hour;
				Config.PM_com_config[i].end_min = clsPM_CFG_ALL.command_cfg[i].end_min;
				Config.PM_com_config[i].end_month = clsPM_CFG_ALL.command_cfg[i].end_month;
				Config.PM_com_config[i].exclude = clsPM_CFG_ALL.command_cfg[i].exclude;
			}

			Config.PM_holi_config = new PM_Holiday_config[40];
			for( int i = 0 ; i < 40 ; ++i )
			{
				Config.PM_holi_config[i] = new PM_Holiday_config();
				Config.PM_holi_config[i].holiday_month = clsPM_CFG_ALL.holiday_cfg[i].holiday_month;
				Config.PM_holi_config[i].holiday_day = clsPM_CFG_ALL.holiday_cfg[i].holiday_day;
			}
		}

		/*! \brief This routine stores the power manager system configuration to file.
		 */
		void update_PM_sys( clsConfig_file Config )
		{
			// An existing system section is reused, as happens with the offline config, but the
			// load shed, ATS load and IC_plus parts are always replaced.
			if( Config.pm_sys_config == null )
			{
				Config.pm_sys_config = new PM_Gen_Sys_config();
			}
			Config.pm_sys_config.out_of_service = clsPM_CFG_ALL.gen_sys_cfg.out_of_service;
			Config.pm_sys_config.ats_xfer_delay = clsPM_CFG_ALL.gen_sys_cfg.ats_xfer_delay;
			Config.pm_sys_config.line_interrupt_delay = clsPM_CFG_ALL.gen_sys_cfg.line_interrupt_delay;
			Config.pm_sys_config.util_return_delay = clsPM_CFG_ALL.gen_sys_cfg.util_return_delay;
			Config.pm_sys_config.engine_minrun_time = clsPM_CFG_ALL.gen_sys_cfg.engine_minrun_time;
			Config.pm_sys_config.inphase_xfer_select = clsPM_CFG_ALL.gen_sys_cfg.inphase_xfer_select;
			Config.pm_sys_config.gen_number = clsPM_CFG_ALL.gen_sys_cfg.gen_number;
			Config.pm_sys_config.tdn_time = clsPM_CFG_ALL.gen_sys_cfg.tdn_time;
			Config.pm_sys_config.load_shed_ena = clsPM_CFG_ALL.gen_sys_cfg.load_shed_ena;

			Config.load_shed_set = new ushort[4];
			Config.ats_load = new ushort[4];
			Config.IC_plus = new PM_Gen_Sys_extra();
			Config.IC_plus.voltage_dropout = clsPM_CFG_ALL.voltage_dropout;
			Config.IC_plus.voltage_pickup = clsPM_CFG_ALL.voltage_pickup;
			Config.IC_plus.system_voltage = clsPM_CFG_ALL.system_voltage;
			Config.IC_plus.signal_b4_xfer = clsPM_CFG_ALL.singnal_b4_xfer_time;
			Config.IC_plus.num_commands = clsPM_CFG_ALL.command_number;
			Config.IC_plus.num_holidays = clsPM_CFG_ALL.holiday_number;

			// Four entries each, copied one by one from the power manager arrays.
			for( int i = 0 ; i < 4 ; ++i )
			{
				Config.load_shed_set[ i ] = clsPM_CFG_ALL.load_shed_set[ i ];
			}
			for( int i = 0 ; i < 4 ; ++i )
			{
				Config.ats_load[ i ] = clsPM_CFG_ALL.ats_load[ i ];
			}
		}
		#endregion
		
		/*!\brief Close this dialog.*/
		private void btnClose_Click(object sender, System.EventArgs e)
		{
			// Closing during a transfer only closes the dialog.
			Close();
		}

		#region Config to Panel
		/*! \brief This routine reads the named configuration file into RAM and keeps it as the offline configuration.
         */
        public void get_file_cfg(string file_name)
        {
            // When the file cannot be loaded, RAM and the offline state stay unchanged. Otherwise
            // the file is pushed into RAM first, and the same object becomes
            // clsGlobal.offline_Config, which save_part_file later edits in place.
            clsConfig_file aConfig = DeserializeConfig(file_name);
            if (aConfig == null)
                return;
            update_ram(aConfig);
            clsGlobal.offline_Config = aConfig;
            clsGlobal.offline_file_serial_no = aConfig.serial_no;
            clsGlobal.offline_file_description = aConfig.file_desc;
        }

		/*! \brief  This function read all setting from a configuration file and save to a different configuration file with the version number.
		 * This function allow the user to convert a existing configuration file which are commonely ".XML" file but may not with the
		 * version number string to the current version configuration file.
		 * \param  open_file_name   Name of the configuration file that are going to be converted.
		 * \param  save_file_name   Name of the converted configuration file that are going to be saved.
         */
		public void convert_file(string open_file_name, string save_file_name) 
		{
			// Stamps the current version numbers, pushes the file into RAM and reads the dialout
			// and maintenance sections back out before saving. That round trip normalizes them:
			// for example, a maintenance value that cannot be parsed is zeroed in RAM and then
			// saved as "0". update_ram also rewrites the engine _old fields on this config.
			clsConfig_file aConfig = DeserializeConfig(open_file_name);
			if (aConfig == null)
				return;
			aConfig.CalveRia_Version = clsGlobal.version_number;
			aConfig.XML_File_Version = clsConfig_file._XML_FILE_VERSION;
			update_ram(aConfig);
			update_dialout_number(aConfig);
			update_Maintenance(aConfig);
			SerializeConfig(aConfig, save_file_name);
		}

        //! Down load all the setting describing in the config file to the controller by making a confirmation before do it.
		private void btnStart2_Click(object sender, System.EventArgs e)
		{
			// Checks run in a fixed order: a finished run closes the dialog; security level below
			// 2, a missing file or a missing serial refuses to start; the file is then loaded, and
			// the firmware check runs only when a serial or path was given on the command line.
			if (btnStart2.Text == "&Finished") 
			{
				Close();
				return;
			}

			if (clsGlobal.secu_level < 2) 
			{
				MessageBox.Show(clsGlobal.Security_warning, "Security warning" , MessageBoxButtons.OK , MessageBoxIcon.Warning );
				return;
			}

			if( txtFile_Name.Text.Length == 0 )
			{
				MessageBox.Show( "Please select the file" , "Select the file" , MessageBoxButtons.OK , MessageBoxIcon.Warning );
				return;
			}				

			if( txt_write_serial.Text.Length == 0 )
			{
				MessageBox.Show( "Please enter serial number" , "Serial number" , MessageBoxButtons.OK , MessageBoxIcon.Warning );
				return;
			}
				
			// check if the firmware proper for the unit type; if not, ask to download it...
			// reference firmware file on network path = clsGlobal.CommandLine.Path + "\\firmware\\" + filename
			clsConfig_file aConfig = DeserializeConfig( txtFile_Name.Text );
			// A file that could not be loaded stops the download before the panel is touched.
			if( aConfig == null )
			{
				return;
			}

			// The firmware comparison is made only in the factory flow, when serial or path
			// parameters were given on the command line.
			if( clsGlobal.CommandLine.HasSerialOrPathParams ) 
			{
				String current_firmware_filename = "";
				String modi_firmware_filename = "";
				
				// The version string reported by the connected panel, compared below with the
				// expected one.
				frmVersion frm_verson = new frmVersion();
				String detected_version = frm_verson.GetVersionInfo();
				frm_verson.Dispose();

				// File name without its folder, used for the "Model_" lookup below.
				String relative_config_filename = clsCurrent_Firmware.File_Basename(txtFile_Name.Text);

				// ***** Check specific serial number file *****
				if( relative_config_filename.Length >= 6  &&  relative_config_filename.Substring(0,6).CompareTo("Model_") == 0 ) {
					// Three sources are tried in turn, and the first that yields a version wins: a
					// lookup by a "Model_" file name, the firmware named inside the config file,
					// and a lookup by the panel type name indexed by the file's Panel_Type.
					modi_firmware_filename = clsCurrent_Firmware.Firmware_Filename_for( relative_config_filename );
					current_firmware_filename = clsCurrent_Firmware.Version_Info_for( relative_config_filename );
				}

				// ***** Check model based on common config setting files *****
				if( current_firmware_filename.Length <= 0  &&  clsGlobal.SafeString(aConfig.DCP_Firmware_Filename).Trim().Length > 0 ) {
					// Used only when the "Model_" lookup found nothing and the file names its own
					// firmware.
					modi_firmware_filename = clsGlobal.SafeString(aConfig.DCP_Firmware_Filename).Trim();
					current_firmware_filename = clsGlobal.SafeString(aConfig.DCP_Version_Info).Trim();
				}

				// ***** Check model based on external file mapping *****
				if( current_firmware_filename.Length <= 0 ) {
					// Last resort: the firmware and version are looked up by the name that
					// PANELHELP_str gives for the file's panel type.
					current_firmware_filename = clsCurrent_Firmware.Version_Info_for( clsGlobal.PANELHELP_str[ aConfig.avr_config.Panel_Type ] );
					modi_firmware_filename = clsCurrent_Firmware.Firmware_Filename_for( clsGlobal.PANELHELP_str[ aConfig.avr_config.Panel_Type ] );
				}

				// ***** Check error case *****
				if( current_firmware_filename.Length <= 0 ) 
				{
					// When no expected version is found, the user is warned but the download still
					// goes ahead.
					MessageBox.Show(
						"Unable to find current firmware version from the version database!  " +
						"Please be sure that this computer has a working network connection with access to " +
						"\"" + clsGlobal.CommandLine.Path + "\".", "Incomplete Factory Information!" , 
						MessageBoxButtons.OK , MessageBoxIcon.Warning
						);

					// ***** Check Final step => compare version numbers *****
				} 
				else if (detected_version.CompareTo(current_firmware_filename) != 0 && clsGlobal.IsCompatiblePanelFirmware( (ushort)clsGlobal.panelType, aConfig.avr_config.Panel_Type ) )
				{
					// Offered only when the versions differ and the panel firmware is compatible
					// with the file's panel type. Answering Yes runs the loader and closes the
					// dialog without downloading the config; No continues with the download.
					if (MessageBox.Show(
						"Detected firmware \"" + detected_version + 
						"\"\r\nbut should be: \"" + current_firmware_filename + "\".\r\n"+
						"Would you like to load firmware now?", 
						"Firmware Recommendation" , 
						MessageBoxButtons.YesNo, MessageBoxIcon.Question , 
						MessageBoxDefaultButton.Button1 ) == DialogResult.Yes) 
					{
						Call_Firmware_Loader(Path.Combine(clsGlobal.CommandLine.Path, "firmware", modi_firmware_filename));
						Close();
						return;
					}
				}
			}
				
			// From here on the transfer counts as running, and the button stays disabled until
			// write_all_PM re-enables it.
			clsGlobal.setting_status = 1;
			progFtoP.Visible = true;
			progFtoP.Value = 0;
			btnStart2.Enabled = false;

			// A file made for a different panel type needs explicit confirmation; declining
			// re-enables the button and returns before RAM is changed.
			if (aConfig.avr_config.Panel_Type != clsGlobal.panelType)
			{
				frmDownloadConfirm aConfirm = new frmDownloadConfirm(aConfig.avr_config.Panel_Type);
				if (aConfirm.ShowDialog() != DialogResult.OK)
				{
					btnStart2.Enabled = true;
					return;
				}
			}

			// Overwrites the RAM configuration with the file, which the write chain then reads as
			// its source.
			update_ram( aConfig );
			// The nameplate serial is written before the configuration chain starts.
			update_serial_no();
			// Waits 300 ms between the nameplate write and the first configuration write.
			System.Threading.Thread.Sleep( 300 );
			Write_to_Panel();
		}

        //! Call the firmware loader with the named firmware file for loading the controller.
		void Call_Firmware_Loader(String filename) 
		{
			// Disconnects the main form, writes a start-up file for the loader and runs the loader
			// on the same serial port and station ID, then tells the user to power-cycle the
			// controller. Device type 0 and the reference value lrc are passed as initialized
			// here.
			uint lrc = 0;
			byte g_ucDeviceType = 0; // Board type from DeviceType enum in GPanelLoader
			byte port = clsPort.current_serial_port; // Currently selected port number from clsPort comment box
			String desc = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal)+"\\logfile.log";
			int dost = (int)clsGlobal.curSID;
			string aswptit = clsGlobal.SET_STRING;
			// The main connection is closed before the loader starts.
			clsGlobal.main_form.disConnect() ;
			// Write a start-up configuration file for the loader!
			StreamWriter sw=File.CreateText("ldrcfg.cfg");
			if(sw != null)
			{
				sw.Write(filename + "\n"
					+ System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal) + "\\logfile.log\n"
					+ (char)0 + (char)0 + (char)0 + (char)0 + (char)1 + (char)6
					+ (char)0 + (char)0 + (char)0 + (char)12 + (char)0 + (char)0 + (char)0);
				sw.Close();
			}
			GPanelLoaderLib.LoaderInterfaceClass loader = new GPanelLoaderLib.LoaderInterfaceClass();
			loader.StartLoaderInterface(
				(uint)dost, (uint) port, (uint) g_ucDeviceType, desc, aswptit, ref lrc );
			MessageBox.Show("You must now power-cycle the controller." +
				"  Turn off AC and disconnect battery briefly.  Then you can re-connect and restart " +
				"the factory configuration download process.",
				"Power cycle the control!",
				MessageBoxButtons.OK, MessageBoxIcon.Warning );
		}

        /*! \brief This routine stores the CAN bus configuration to ram.
         */
        void update_CANbus_ram( clsConfig_file Config )
		{
			// Always replaces the RAM object, so a file without a CANbus section leaves default
			// CANbus settings in RAM.
			clsGlobal.CANbus = new CANbusConfig();
			if (Config.CANbus != null) {
				clsGlobal.CANbus.ProtocolBitFlags = Config.CANbus.ProtocolBitFlags;
				clsGlobal.CANbus.Parameters = Config.CANbus.Parameters;
			}
		}

		//! This routine stores the HUIO settings to RAM.
		void update_HUIO_ram( clsConfig_file Config )
		{
			// Same pattern for HUIO: a fresh object, with the file's settings merged in when
			// present.
			clsGlobal.HUIO = new clsHUIOConfig();
			if (Config.HUIO != null) {
				clsGlobal.HUIO.MergeWith(Config.HUIO);
			}
		}


        /*! \brief This routine stores the analog input channel configuration to ram.
         */
        void update_AI_ram( clsConfig_file Config )
		{
			// The arrays grow to the panel's AI channel count when they are smaller and never
			// shrink. The loop covers the smaller of that count and the file's entry count, so
			// with 48 channels and a 44-entry file, channels 0 to 43 are updated and 44 to 47 keep
			// their old values.
			if( clsGlobal.AnalogNonCachedArray.Length < clsGlobal.vtag( "AI_Chan_Crit_count" ) )
			{
				clsGlobal.AnalogNonCachedArray = new AnalogNonCached[clsGlobal.vtag( "AI_Chan_Crit_count" )];
			}
			if( clsGlobal.AnalogCachedArray.Length < clsGlobal.vtag( "AI_Chan_Crit_count" ) )
			{
				clsGlobal.AnalogCachedArray = new AnalogCached[clsGlobal.vtag( "AI_Chan_Crit_count" )];
			}

			for( int i = 0 ; i < Math.Min( clsGlobal.vtag( "AI_Chan_Crit_count" ) , Config.AI_config_array.Length ) ; ++i )
			{
				clsGlobal.AnalogNonCachedArray[i].ChannelID = Config.AI_config_array[i].ChannelID;
				clsGlobal.AnalogNonCachedArray[i].DisplayText = Config.AI_config_array[i].DisplayText;
				clsGlobal.AnalogNonCachedArray[i].Units = Config.AI_config_array[i].Units;
				clsGlobal.AnalogCachedArray[i].AnalogAssign = Config.AI_config_array[i].AnalogAssign;
				clsGlobal.AnalogCachedArray[i].Calibration = Config.AI_config_array[i].Calibration;
				clsGlobal.AnalogCachedArray[i].Coefficients1 = Config.AI_config_array[i].Coefficients1;
				clsGlobal.AnalogCachedArray[i].Coefficients2 = Config.AI_config_array[i].Coefficients2;
				clsGlobal.AnalogCachedArray[i].Coefficients3 = Config.AI_config_array[i].Coefficients3;
				clsGlobal.AnalogCachedArray[i].DelayTimeGT = Config.AI_config_array[i].DelayTimeGT;
				clsGlobal.AnalogCachedArray[i].DelayTimeLT = Config.AI_config_array[i].DelayTimeLT;
				clsGlobal.AnalogCachedArray[i].EventSetpoint = Config.AI_config_array[i].EventSetpoint;
				clsGlobal.AnalogCachedArray[i].Function = Config.AI_config_array[i].Function;
				clsGlobal.AnalogCachedArray[i].Hysteresis = Config.AI_config_array[i].Hysteresis;
				clsGlobal.AnalogCachedArray[i].OpetionETLSCDS = Config.AI_config_array[i].OpetionETLSCDS;
				clsGlobal.AnalogCachedArray[i].OpetionModes = Config.AI_config_array[i].OpetionModes;
				clsGlobal.AnalogCachedArray[i].Scaling = Config.AI_config_array[i].Scaling;
				clsGlobal.AnalogCachedArray[i].SetptGT1 = Config.AI_config_array[i].SetptGT1;
				clsGlobal.AnalogCachedArray[i].SetptGT2 = Config.AI_config_array[i].SetptGT2;
				clsGlobal.AnalogCachedArray[i].SetptLT1 = Config.AI_config_array[i].SetptLT1;
				clsGlobal.AnalogCachedArray[i].SetptLT2 = Config.AI_config_array[i].SetptLT2;
				clsGlobal.AnalogCachedArray[i].SetptType = Config.AI_config_array[i].SetptType;
				clsGlobal.AnalogCachedArray[i].Delay_spec = Config.AI_config_array[i].Delay_spec;
			}
		}

        /*! \brief This routine stores the digital input channel configuration to ram.
         */
        void update_DI_ram( clsConfig_file Config )
		{
			// Same grow-only rule and shorter-of-the-two loop as the AI update, bounded by
			// DI_CHANNEL_MAX.
			if( clsGlobal.DINonCachedArray.Length < clsGlobal.DI_CHANNEL_MAX )
			{
				clsGlobal.DINonCachedArray = new DINonCached[clsGlobal.DI_CHANNEL_MAX];
			}
			if( clsGlobal.DICachedArray.Length < clsGlobal.DI_CHANNEL_MAX )
			{
				clsGlobal.DICachedArray = new DICached[clsGlobal.DI_CHANNEL_MAX];
			}

			for( int i = 0 ; i < Math.Min( clsGlobal.DI_CHANNEL_MAX , Config.DI_config_array.Length ) ; ++i )
			{
				clsGlobal.DINonCachedArray[i].ChannelID = Config.DI_config_array[i].ChannelID;
				clsGlobal.DINonCachedArray[i].DisplayText = Config.DI_config_array[i].DisplayText;
				clsGlobal.DICachedArray[i].DelayTimeGT = Config.DI_config_array[i].DelayTimeGT;
				clsGlobal.DICachedArray[i].DelayTimeLT = Config.DI_config_array[i].DelayTimeLT;
				clsGlobal.DICachedArray[i].OpetionETLSCDS = Config.DI_config_array[i].OpetionETLSCDS;
				clsGlobal.DICachedArray[i].OpetionModes = Config.DI_config_array[i].OpetionModes;
			}
		}

        /*! \brief This routine stores the digital output channel configuration to ram.
         */
        void update_DO_ram( clsConfig_file Config )
		{
			// Same pattern for DO, bounded by DO_CHANNEL_MAX; file names Opetion* map back to
			// Option* in RAM.
			if( clsGlobal.DONonCachedArray.Length < clsGlobal.DO_CHANNEL_MAX )
			{
				clsGlobal.DONonCachedArray = new DONonCached[clsGlobal.DO_CHANNEL_MAX];
			}
			if( clsGlobal.DOCachedArray.Length < clsGlobal.DO_CHANNEL_MAX )
			{
				clsGlobal.DOCachedArray = new DOCached[clsGlobal.DO_CHANNEL_MAX];
			}

			for( int i = 0 ; i < Math.Min( clsGlobal.DO_CHANNEL_MAX , Config.DO_config_array.Length ) ; ++i )
			{
				clsGlobal.DONonCachedArray[i].ChannelID = Config.DO_config_array[i].ChannelID;
				clsGlobal.DONonCachedArray[i].DisplayText = Config.DO_config_array[i].DisplayText;
				clsGlobal.DOCachedArray[i].DelayTimeGT = Config.DO_config_array[i].DelayTimeGT;
				clsGlobal.DOCachedArray[i].DelayTimeLT = Config.DO_config_array[i].DelayTimeLT;
				clsGlobal.DOCachedArray[i].OptionETLSCDS = Config.DO_config_array[i].OpetionETLSCDS;
				clsGlobal.DOCachedArray[i].OptionModes = Config.DO_config_array[i].OpetionModes;
				clsGlobal.DOCachedArray[i].OutputAssign = Config.DO_config_array[i].OutputAssign;
			}
		}

        //! This routine stores all configuration to ram.
        public void update_ram( clsConfig_file Config )
		{
			// Copies every section of the file into RAM, skipping bifuel and power manager on H
			// panels. The AI, DI, DO, engine, governor, generator and regulator sections are read
			// without null checks, so a file lacking one of them throws out of this method. The
			// later sections handle gaps with their own try blocks or defaults.
			update_AI_ram( Config );				
			update_DI_ram( Config );				
			update_DO_ram( Config );				
			eng_ram_update( Config );
			gov_ram_update( Config );						
			gen_ram_update( Config );
			avr_ram_update( Config );
			update_port_cfg_ram( Config );
			update_CANbus_ram( Config );
			update_HUIO_ram( Config );

			update_dialout_ram( Config );				
			update_maint_ram( Config );				
			if( !clsGlobal.isHPanel() )
			{
				bifuel_ram_update( Config );
				PM_ram_update( Config );
			}
			AirFuel_ram_update( Config );
			I2T_ram_update( Config );
			Xfer_ram_update( Config );
			AlarmEventLogParams_fromConfig( Config );
		}

        /*! \brief This routine stores engine configuration to ram.
         */
        private void eng_ram_update( clsConfig_file Config )
		{
			// When transfer_en, preheat_en and preheat_time all load as zero, they are restored
			// from their _old copies; otherwise the _old copies are refreshed, so the passed
			// config is changed either way. The values then fill EngArray[0] to [11] in a fixed
			// order. For example, 0, 0, 0 with _old values 1, 1, 30 put 1, 1, 30 into slots 0 to
			// 2.
			int i = 0;
			if( ( Config.eng_config.transfer_en == 0 ) && ( Config.eng_config.preheat_en == 0 ) && ( Config.eng_config.preheat_time == 0 ) )
			{
				Config.eng_config.transfer_en = Config.eng_config.transfer_en_old;
				Config.eng_config.preheat_en = Config.eng_config.preheat_en_old;
				Config.eng_config.preheat_time = Config.eng_config.preheat_time_old;
			}
			else
			{
				Config.eng_config.transfer_en_old = Config.eng_config.transfer_en;
				Config.eng_config.preheat_en_old = Config.eng_config.preheat_en;
				Config.eng_config.preheat_time_old = Config.eng_config.preheat_time;
			}
			clsGlobal.eng.EngArray[i] = Config.eng_config.transfer_en;			
			clsGlobal.eng.EngArray[i + 1] = Config.eng_config.preheat_en;			
			clsGlobal.eng.EngArray[i + 2] = Config.eng_config.preheat_time;
			i = i + 3;
			clsGlobal.eng.EngArray[i] = Config.eng_config.RPM_Started;	
			++i;
			clsGlobal.eng.EngArray[i] = Config.eng_config.Start_Time;
			++i;
			clsGlobal.eng.EngArray[i] = Config.eng_config.Hold_Off_Time;
			++i;
			clsGlobal.eng.EngArray[i] = Config.eng_config.Warm_Time;
			++i;
			clsGlobal.eng.EngArray[i] = Config.eng_config.Cool_Time;
			++i;
			clsGlobal.eng.EngArray[i] = Config.eng_config.Pause_Time;
			++i;
			clsGlobal.eng.EngArray[i] = Config.eng_config.Start_Attempts;
			++i;
			clsGlobal.eng.EngArray[i] = Config.eng_config.Load_Accept_Frequency;			
			++i;
			clsGlobal.eng.EngArray[i] = Config.eng_config.Load_Accept_Voltage;			
		}

		/*! \brief This routine stores governor configuration to ram.
			\param Config Object contain configuration of governor.
		*/
		private void gov_ram_update( clsConfig_file Config )
		{
			clsGlobal.gov.Standby_KP = Config.gov_config.Standby_KP;
			clsGlobal.gov.Standby_KI = Config.gov_config.Standby_KI;
			clsGlobal.gov.Standby_KD = Config.gov_config.Standby_KD;
			clsGlobal.gov.Synchronizing_KP = Config.gov_config.Synchronizing_KP;
			clsGlobal.gov.Synchronizing_KI = Config.gov_config.Synchronizing_KI;
			clsGlobal.gov.Synchronizing_KD = Config.gov_config.Synchronizing_KD;
			clsGlobal.gov.Diesel = Config.gov_config.Diesel;
			clsGlobal.gov.Target_Hz = Config.gov_config.Target_Hz;
			clsGlobal.gov.Dump_Enable = Config.gov_config.Dump_Enable;
			clsGlobal.gov.Actuator_Type = Config.gov_config.Actuator_Type;
			clsGlobal.gov.Actuator_start_Position = Config.gov_config.Actuator_start_Position;
			clsGlobal.gov.Offset = Config.gov_config.Offset;
			clsGlobal.gov.Fullscale = Config.gov_config.Fullscale;
			clsGlobal.gov.Soft_Start = Config.gov_config.Soft_Start;
			clsGlobal.gov.Engine_Linearization = Config.gov_config.Engine_Linearization;
			clsGlobal.gov.Internal_Limit_or_Antiwindup = Config.gov_config.Internal_Limit_or_Antiwindup;
			clsGlobal.gov.Pwm_Counts_per_ampx10 = Config.gov_config.Pwm_Counts_per_ampx10;
			clsGlobal.gov.Power_KP = Config.gov_config.Power_KP;
			clsGlobal.gov.Synchronizing_gain = Config.gov_config.Synchronizing_gain;
			// When all four low speed exercise values are zero, the synchronizing gains are used
			// in their place, with Synchronizing_gain cast to ushort as the start position.
			if ((Config.gov_config.LowSpeedExercise_KP == 0) && (Config.gov_config.LowSpeedExercise_KI == 0) && (Config.gov_config.LowSpeedExercise_KD == 0) && (Config.gov_config.LowSpeedExercise_StartPosition == 0)) 
			{
				clsGlobal.gov.LowSpeedExercise_KP = Config.gov_config.Synchronizing_KP;
				clsGlobal.gov.LowSpeedExercise_KI = Config.gov_config.Synchronizing_KI;
				clsGlobal.gov.LowSpeedExercise_KD = Config.gov_config.Synchronizing_KD;
				clsGlobal.gov.LowSpeedExercise_StartPosition = (ushort) Config.gov_config.Synchronizing_gain;
			} else {
				clsGlobal.gov.LowSpeedExercise_KP = Config.gov_config.LowSpeedExercise_KP;
				clsGlobal.gov.LowSpeedExercise_KI = Config.gov_config.LowSpeedExercise_KI;
				clsGlobal.gov.LowSpeedExercise_KD = Config.gov_config.LowSpeedExercise_KD;
				clsGlobal.gov.LowSpeedExercise_StartPosition = Config.gov_config.LowSpeedExercise_StartPosition;
			}
			clsGlobal.gov.SensorSource = Config.gov_config.SensorSource;
			clsGlobal.gov.GovArray_Windup_Parameter = Config.gov_config.Windup_Parameter;
			// A stored value of 255 means the timer is read from the panel, but only while
			// connected; otherwise the file's value, 255 included, goes into RAM.
			if (Config.governor_soft_start_timer == 255 && clsGlobal._connect > 0) {
				GetSoftStartTimerFromConnectedDevice();
			} else {
				clsGlobal.gov.Soft_start_timer = Config.governor_soft_start_timer;
			}
		}

        //! This routine reads the governor soft start timer from the controller.
        private void GetSoftStartTimerFromConnectedDevice() {
            // Reads the governor block starting at the Gov_Standby_KP address and takes the timer
            // from raw input bytes 47 and 48. It waits 300 ms, plus 100 ms more when nothing has
            // arrived; if still nothing has arrived, the RAM timer keeps its previous value.
            uint store_addr = clsModbus.curraddr("Gov_Standby_KP");
            clsGlobal.Modbus_comm.verReadWrite(clsGlobal.curSID, store_addr, (byte)clsGlobal.gov.RWsize, 1);

            System.Threading.Thread.Sleep(300);
            if (clsGlobal.Modbus_comm.clsComm.InBufferCount==0) {
                System.Threading.Thread.Sleep(100);
            }

            if (clsGlobal.Modbus_comm.clsComm.InBufferCount>0) {
                byte[] buff = (byte[])clsGlobal.Modbus_comm.clsComm.Input;
                clsGlobal.gov.Soft_start_timer = clsTools.Bytes_to_Word16(buff[47], buff[48]);
            }
        }

        /*! \brief This routine stores generator configuration to ram.
         */
        void gen_ram_update( clsConfig_file Config )
		{
			// initialize runs before the copies, so the file values are written over whatever it
			// sets.
			clsGlobal.gen.initialize();
			clsGlobal.gen.RPM1_Num_Flywheel_Teeth = Config.gen_config.RPM1_Num_Flywheel_Teeth;
			clsGlobal.gen.RPM2_Num_Flywheel_Teeth = Config.gen_config.RPM2_Num_Flywheel_Teeth;
			clsGlobal.gen.RPM3_Num_Flywheel_Teeth = Config.gen_config.RPM3_Num_Flywheel_Teeth;
			clsGlobal.gen.UTIL_CT_Ratio = Config.gen_config.UTIL_CT_Ratio;
			clsGlobal.gen.GEN_CT_Ratio = Config.gen_config.GEN_CT_Ratio;
			clsGlobal.gen.UTIL_Phase_to_Neutral = Config.gen_config.UTIL_Phase_to_Neutral;
			clsGlobal.gen.GEN_Phase_to_Neutral = Config.gen_config.GEN_Phase_to_Neutral;
			clsGlobal.gen.Phase = Config.gen_config.Phase;
			clsGlobal.gen.target_gen_RPM = Config.gen_config.Target_RPM;
			clsGlobal.gen.lowspeed_RPM = Config.gen_config.Lowspeed_RPM;
		}

        //! This routine stores regulator configuration to ram.
        private void avr_ram_update( clsConfig_file Config )
		{
			// Panel_Type is copied into RAM here as well; btnStart2_Click compares the file's
			// Panel_Type with clsGlobal.panelType, not with this field.
			clsGlobal.reg.Voltage_KP = Config.avr_config.Voltage_KP;
			clsGlobal.reg.Voltage_KI = Config.avr_config.Voltage_KI;
			clsGlobal.reg.Voltage_KD = Config.avr_config.Voltage_KD;
			clsGlobal.reg.Target_Volts = Config.avr_config.Target_Volts;
			clsGlobal.reg.Pmg = Config.avr_config.Pmg;
			clsGlobal.reg.VF_Corner1 = Config.avr_config.VF_Corner1;
			clsGlobal.reg.VF_Corner2 = Config.avr_config.VF_Corner2;
			clsGlobal.reg.VF_Slope = Config.avr_config.VF_Slope;
			clsGlobal.reg.AVR_Dump_Improve = Config.avr_config.AVR_Dump_Improve;
			clsGlobal.reg.hvlim = Config.avr_config.hvlim;
			clsGlobal.reg.lvlim = Config.avr_config.lvlim;
			clsGlobal.reg.KW_Demand = Config.avr_config.KW_Demand;
			clsGlobal.reg.Power_factor = Config.avr_config.Power_factor;
			clsGlobal.reg.Unit_Rated_Power = Config.avr_config.Unit_Rated_Power;
			clsGlobal.reg.Panel_Type = Config.avr_config.Panel_Type;
			clsGlobal.reg.neg_power_limit = Config.avr_config.neg_power_limit;
			clsGlobal.reg.Cksync_Board = Config.avr_config.Cksync_Board;
			clsGlobal.reg.MPS_flag = Config.avr_config.MPS_flag;
			clsGlobal.reg.STS_Xfer_Percent = Config.avr_config.Softload_XferPercent;
			clsGlobal.reg.STS_Xfer_Ramp_Time = Config.avr_config.Softload_XferRampTime;
			clsGlobal.reg.MultiVoltage = Config.avr_config.MultiVoltage;
		}

        /*! \brief This routine stores bifuel configuration to ram.
         */
        void bifuel_ram_update( clsConfig_file Config )
		{
			// Any exception, such as a file without a bifuel section, zeroes all six entries
			// instead.
			try
			{
				int i = 0;
				clsGlobal.Bi_fuel.BifuelArray[i] = Config.bifuel_settings.Gas_Controller_P_Gain;
				++i;
				clsGlobal.Bi_fuel.BifuelArray[i] = Config.bifuel_settings.Gas_Controller_I_Gain;
				++i;
				clsGlobal.Bi_fuel.BifuelArray[i] = Config.bifuel_settings.Gas_Controller_D_Gain;
				++i;
				clsGlobal.Bi_fuel.BifuelArray[i] = Config.bifuel_settings.Gas_Set_Point;
				++i;
				clsGlobal.Bi_fuel.BifuelArray[i] = Config.bifuel_settings.Engine_Type;
				++i;
				clsGlobal.Bi_fuel.BifuelArray[i] = Config.bifuel_settings.Auto_Gas_Control;
				++i;
			}
			catch
			{
				for( int i = 0 ; i < 6 ; ++i )
				{
					clsGlobal.Bi_fuel.BifuelArray[i] = 0;
				}
			}
		}

        /*! \brief This routine stores power manager generator configuration to ram.
         */
        int PM_ram_gen_update(clsConfig_file Config)
        {
            // Returns 0 on success and -1 after reporting an error; entries copied before the
            // failure stay updated.
            try
            {
                for (int i = 0; i < 10; ++i)
                {
                    clsPM_CFG_ALL.gen_cfg[i].gen_name = Config.PM_gen_config[i].gen_name;
                    clsPM_CFG_ALL.gen_cfg[i].gen_kwmax = Config.PM_gen_config[i].gen_kwmax;
                    clsPM_CFG_ALL.gen_cfg[i].gen_kwmin = Config.PM_gen_config[i].gen_kwmin;
                    clsPM_CFG_ALL.gen_cfg[i].gen_kvarkw = Config.PM_gen_config[i].gen_kvarkw;
                    clsPM_CFG_ALL.gen_cfg[i].gen_priority = Config.PM_gen_config[i].gen_priority;
                    clsPM_CFG_ALL.gen_cfg[i].gen_slaveID = Config.PM_gen_config[i].gen_slaveID;
                }
                return 0;
            }
            catch (Exception e)
            {
                clsGlobal.Tools.Display_err(e.ToString(), "PM_gen_update");
                return -1;
            }
        }

        //! Stores power manager command configuration to RAM
        int PM_ram_command_update( clsConfig_file Config )
		{
			// Same pattern for the 20 command entries, returning 0 or -1.
			try
			{
				for( int i = 0 ; i < 20 ; ++i )
				{
					clsPM_CFG_ALL.command_cfg[i].kw = Config.PM_com_config[i].kw;
					clsPM_CFG_ALL.command_cfg[i].pm_mode = Config.PM_com_config[i].pm_mode;
					clsPM_CFG_ALL.command_cfg[i].start_day = Config.PM_com_config[i].start_day;
					clsPM_CFG_ALL.command_cfg[i].start_hour = Config.PM_com_config[i].start_hour;
					clsPM_CFG_ALL.command_cfg[i].start_min = Config.PM_com_config[i].start_min;
					clsPM_CFG_ALL.command_cfg[i].start_month = Config.PM_com_config[i].start_month;
					clsPM_CFG_ALL.command_cfg[i].end_day = Config.PM_com_config[i].end_day;
					clsPM_CFG_ALL.command_cfg[i].end_hour = Config.PM_com_config[i].end_hour;
					clsPM_CFG_ALL.command_cfg[i].end_min = Config.PM_com_config[i].end_min;
					clsPM_CFG_ALL.command_cfg[i].end_month = Config.PM_com_config[i].end_month;
					clsPM_CFG_ALL.command_cfg[i].exclude = Config.PM_com_config[i].exclude;
				}
				return 0;
			}
			catch(Exception e)
			{
				clsGlobal.Tools.Display_err( e.ToString() , "PM_command_update" );
				return -1;
			}
		}

        //! Stores holiday configuration to RAM.
        int PM_ram_holiday_update( clsConfig_file Config )
		{
			// Same pattern for the 40 holiday entries.
			try
			{
				for( int i = 0 ; i < 40 ; ++i )
				{
					clsPM_CFG_ALL.holiday_cfg[i].holiday_month = Config.PM_holi_config[i].holiday_month;
					clsPM_CFG_ALL.holiday_cfg[i].holiday_day = Config.PM_holi_config[i].holiday_day;
				}
				return 0;
			}
			catch( Exception e )
			{
				clsGlobal.Tools.Display_err( e.ToString() , "PM_holiday_update" );
				return -1;
			}
		}

        //! Stores all power manager configuration to RAM.
        void PM_ram_update( clsConfig_file Config )
		{
			// The three table updates run independently, so a failure in one does not stop the
			// others; the system part below has its own try block.
			PM_ram_gen_update( Config );
			PM_ram_command_update( Config );
			PM_ram_holiday_update( Config );

			try
			{
				clsPM_CFG_ALL.gen_sys_cfg.out_of_service = Config.pm_sys_config.out_of_service;
				clsPM_CFG_ALL.gen_sys_cfg.ats_xfer_delay = Config.pm_sys_config.ats_xfer_delay;
				clsPM_CFG_ALL.gen_sys_cfg.line_interrupt_delay = Config.pm_sys_config.line_interrupt_delay;
				clsPM_CFG_ALL.gen_sys_cfg.util_return_delay = Config.pm_sys_config.util_return_delay;
				clsPM_CFG_ALL.gen_sys_cfg.engine_minrun_time = Config.pm_sys_config.engine_minrun_time;
				clsPM_CFG_ALL.gen_sys_cfg.inphase_xfer_select = Config.pm_sys_config.inphase_xfer_select;
				clsPM_CFG_ALL.gen_sys_cfg.gen_number = Config.pm_sys_config.gen_number;
				clsPM_CFG_ALL.gen_sys_cfg.tdn_time = Config.pm_sys_config.tdn_time;
				clsPM_CFG_ALL.gen_sys_cfg.load_shed_ena = Config.pm_sys_config.load_shed_ena;

				clsPM_CFG_ALL.voltage_dropout = Config.IC_plus.voltage_dropout;
				clsPM_CFG_ALL.voltage_pickup = Config.IC_plus.voltage_pickup;
				clsPM_CFG_ALL.system_voltage = Config.IC_plus.system_voltage;
				clsPM_CFG_ALL.singnal_b4_xfer_time = Config.IC_plus.signal_b4_xfer;
				clsPM_CFG_ALL.command_number = Config.IC_plus.num_commands;
				clsPM_CFG_ALL.holiday_number = Config.IC_plus.num_holidays;

				for( int i = 0 ; i < 4 ; ++i )
				{
					clsPM_CFG_ALL.load_shed_set[ i ] = Config.load_shed_set[ i ];
				}
				for( int i = 0 ; i < 4 ; ++i )
				{
					clsPM_CFG_ALL.ats_load[ i ] = Config.ats_load[ i ];
				}
			}
			catch( Exception e )
			{
				clsGlobal.Tools.Display_err( e.ToString() , "PM_system_update" );
			}
		}

        //! Write all configuration onto the controller.
        private void Write_to_Panel()
		{
			// The CANbus and HUIO settings are written first, in sequence, then the DI write
			// starts the callback chain, which continues in write_finish.
			frmPortCFG.WriteGlobalCANbusConfigToPanel();
			frmHUIO_setup.WriteHUIOConfig();
			clsWriteDI.Write_DI_one notify = new clsWriteDI.Write_DI_one( write_one );
			clsWriteDI.Write_DI_Finish finish = new clsWriteDI.Write_DI_Finish( write_finish );
			clsWriteDI left = new clsWriteDI( notify , finish );
			left.Start_Write_NCA();
			labWrite_Statues.Text = "Download Digital Input Configuration Settings";
			progFtoP.Value = 0;
		}

        //! Counting progress
		private void write_one()
		{
			// Adds 5 per DI step while below 95, so the bar never passes 100.
			if( progFtoP.Value < 95 )
				progFtoP.Value = progFtoP.Value + 5;
		}

        //! Finish writing DI configuration
		private void write_finish()
		{
			// Unless cancelled, moves on to the AI write; it resets the read bar and count, and
			// the write bar is reset in WriteAIProc.
			progFtoP.Value = 100;
			if( bCancel[ 1 ] == 0 )
			{
				labWrite_Statues.Text = "Download Analog Channel Data";
				progPtoF.Value = 0;
				count = 0;
				WriteAIProc();
			}
			else
			{
				labWrite_Statues.Text = "Action Canceled";
			}
		}

        //! Write AI config onto the controller.
        private void WriteAIProc()
		{
			// write_one_AI runs per channel and write_finish_AI when all are done.
			clsWriteAI.Write_AI_one notify = new clsWriteAI.Write_AI_one( write_one_AI );
			clsWriteAI.Write_AI_Finish finish = new clsWriteAI.Write_AI_Finish( write_finish_AI );
			clsWriteAI left = new clsWriteAI( notify , finish );
			progFtoP.Value = 0;
			left.Start_Write_NCA();
		}

        //! Count progress.
        private void write_one_AI()
		{
			// Same 5-step progress as write_one.
			if( progFtoP.Value < 95 )
				progFtoP.Value = progFtoP.Value + 5;
		}

        //! Finish writing AI config.
        private void write_finish_AI()
		{
			// Moves on to the DO write unless a cancel has been requested.
			clsGlobal.Tools.setting_timer( 0 );
			progFtoP.Value = 100;
			if( bCancel[ 1 ] == 0 )
			{
				labWrite_Statues.Text = "Download Digital Output Data";
				progPtoF.Value = 0;	
				WriteDOProc();
			}
			else
			{
				labWrite_Statues.Text = "Action Canceled";
			}
		}

        //! Write DO config onto the controller.
        private void WriteDOProc()
		{
			// write_one_DO runs per channel and write_finish_DO when all are done.
			clsWriteDO.Write_DO_one notify = new clsWriteDO.Write_DO_one( write_one_DO );
			clsWriteDO.Write_DO_Finish finish = new clsWriteDO.Write_DO_Finish( write_finish_DO );
			clsWriteDO left = new clsWriteDO( notify , finish );
			progFtoP.Value = 0;
			left.Start_Write_NCA();
		}

        //! Count progress.
        private void write_one_DO()
		{
			// Adds 1 per DO channel, up to 100.
			if( progFtoP.Value < 100 )
				progFtoP.Value = progFtoP.Value + 1;
		}

        //! Finish writing DO config.
        private void write_finish_DO()
		{
			clsGlobal.Tools.setting_timer( 0 );
			// No cancel check follows this point; the remaining writes run to the end.
			labWrite_Statues.Text = "Download All Other Data";
			// Moves the write chain on to the general configuration write.
			WriteAllConfig();
		}

        //! Write all config except for AI,DI,DO and PM.
        private void WriteAllConfig()
		{
			// clsAll_config writes the general data and calls config_write when done.
			clsAll_config.write_done write = new clsAll_config.write_done( config_write );
			clsAll_config left = new clsAll_config( write );
			left.SetGenData();
		}

        //! Finish of writing all config except for AI,DI,DO and PM.
        void config_write()
		{
			// Moves on to the port configuration write.
			progFtoP.Value = 100;			
			write_port_cfg();
		}

        //! Write PM config to controller.
        public void WritePMConfig()
		{
			// write_all_PM runs when the power manager write completes, ending the download;
			// p_status_PM advances the bar meanwhile.
			clsPM_CFG_ALL.Write_prom notifyDelegate = new clsPM_CFG_ALL.Write_prom( write_all_PM );
			clsPM_CFG_ALL.process_status status = new clsPM_CFG_ALL.process_status( p_status_PM );
			clsPM_CFG_ALL left = new clsPM_CFG_ALL( notifyDelegate , status );
			left.start_write_crit();
			progFtoP.Value = 0;
			progFtoP.Visible = true;
		}

        //! Write AirFuel config to controller.
        private void write_AirFuel()
		{
			// Writes the air/fuel settings from RAM to the panel through a temporary form.
			frmAirFuel left = new frmAirFuel();
			left.write_panel();
		}

        //! Write I2T config to controller.
        private void write_I2T()
		{
			// Temporary form used only to push the I2T settings, disposed right after.
			frmI2T_CFG left = new frmI2T_CFG();
			left.update_panel();
			left.Dispose();
		}

        //! Write transfer switch config to controller.
        private void write_Xfer()
		{
			// Temporary form used only to push the transfer switch settings, disposed right after.
			frmTransferSwitch_CFG left = new frmTransferSwitch_CFG();
			left.write_panel();
			left.Dispose();
		}

        //! Read Alarm and EventLog Parameters from Controller
        private void read_AlarmEventLogParams() {
            // Only read in/out of the controller, no dialog...
            frmLogsetting f = new frmLogsetting( frmLogsetting.LogTypes.Alarm );
            // Waits 400 ms after the read before the form is disposed.
            f.ReadLogParams();
            System.Threading.Thread.Sleep( 400 );

            f.Dispose();
        }

        //! Write Alarm and EventLog Parameters to Controller
        private void write_AlarmEventLogParams() {
            // Only read in/out of the controller, no dialog...
            frmLogsetting f = new frmLogsetting( frmLogsetting.LogTypes.Alarm );
            // Writes the alarm and event log parameters held in RAM.
            f.send_to_panel( frmLogsetting.LogTypes._neither );
            f.Dispose();
		}

        //! Write power manager configuration onto the controller and finish downloading to the controller.
        private void write_all_PM() {
            // Last step of the write chain: writes air/fuel, I2T, the transfer switch when the
            // file had valid settings for it, the log parameters and multi-voltage sync, in that
            // order. It then marks the transfer finished, re-enables the button as "&Finished" and
            // finally calls download_done.
            write_AirFuel();
            write_I2T();
            if (file_has_xfer_sw_settings) {
                write_Xfer();
            }
            write_AlarmEventLogParams();
            frmRegulator.Sync_MultiVoltage_Parameters();
            clsGlobal.Tools.setting_timer(0);
            clsGlobal.setting_status = 3;
            progFtoP.Visible = false;
            btnStart2.Text = "&Finished";
            labWrite_Statues.Text = "Downloading Completed";
            btnStart2.Enabled = true;
            if (download_done != null) {
                download_done();
            }
        }

        //! Count progress.
        private void p_status_PM()
		{
			// Adds 10 while below 90, so the bar stops at 90 until write_all_PM hides it; for
			// example, 80 becomes 90 and further calls leave it there.
			if( progFtoP.Value < 90 )
				progFtoP.Value = progFtoP.Value + 10;
		}
		#endregion

		private void btnBrowser_Click(object sender, System.EventArgs e)
		{
			// With a command-line path, the dialog opens there and restores the working directory
			// when it closes.
			if( clsGlobal.CommandLine.Path.Length > 0 )
			{
				openFileDialog1.InitialDirectory = clsGlobal.CommandLine.Path;
				openFileDialog1.RestoreDirectory = true;
			}
            if(openFileDialog1.ShowDialog( this ) == DialogResult.OK)
			{
				txtFile_Name.Text = openFileDialog1.FileName;
				btnStart2.Text = "&Start Downloading to Panel";
				// Loads the file at once so load and include errors are reported on selection;
				// btnStart2_Click loads the file again when the download starts.
				DeserializeConfig( txtFile_Name.Text );
			}			
		}

		private void btnSaveTo_Click(object sender, System.EventArgs e)
		{
			// Pre-fills the dialog with the current name and resets the read button so a finished
			// run can start again.
			saveFileDialog1.FileName = txtModelID.Text;
			if( saveFileDialog1.ShowDialog( this ) == DialogResult.OK)
			{
				txtModelID.Text = saveFileDialog1.FileName;
				btnStart1.Text = "&Start Reading from Panel";
			}
		}

		/// <summary>
		/// The reader's read_done callback continues the chain through read_port_cfg_ok.
		/// </summary>
		private void Read_port_cfg()
		{			
			clsPort_cfg.read_done notifyDelegate = new clsPort_cfg.read_done( read_port_cfg_ok );
			port_cfg_read = new clsPort_cfg( notifyDelegate );
			port_cfg_read.Read_port_cfg();
		}

		void read_port_cfg_ok()
		{
			// Moves the read chain from the ports on to the dialout numbers.
			Get_dialout_number();
		}

		private void write_port_cfg_ok()
		{
			// Moves the write chain from the ports on to the dialout numbers.
			Write_dialout_number();
		}

		private void dialout_Write_All()
		{
			// Moves the write chain from the dialout numbers on to maintenance.
			Write_maint();
		}

		void write_one_maint()
		{
		}

		/// <summary>
		/// H panels finish the download straight away; other panels write the power manager first,
		/// whose completion also ends in write_all_PM.
		/// </summary>
		void write_all_maint()
		{
			if( clsGlobal.isHPanel() )
			{
				write_all_PM();
			}
			else
			{
				WritePMConfig();
			}
		}

		private void Write_maint()
		{
			// Per-entry write progress is a no-op; write_all_maint runs when all entries have been
			// written.
			clsMaintRW.write_one notify = new clsMaintRW.write_one( write_one_maint );
			clsMaintRW.write_all all = new clsMaintRW.write_all( write_all_maint );
			clsMaintRW left = new clsMaintRW( notify , all );
			left.write_Maint_Type();
		}

		private void Write_dialout_number()
		{
			// The same callbacks as the read side are passed, but only Start_write runs, so
			// dialout_Write_All is the one that continues the chain.
			clsDialoutRW.Read_one read_one = new clsDialoutRW.Read_one(dialout_R);
			clsDialoutRW.Read_All Read_end = new clsDialoutRW.Read_All(dialout_R_Finish);
			clsDialoutRW.Write_one write_f = new clsDialoutRW.Write_one(dialout_W);
			clsDialoutRW.Write_All write_notify = new clsDialoutRW.Write_All(dialout_Write_All);
			
			dialout_CFG = new clsDialoutRW(read_one, Read_end, write_f, write_notify);
			dialout_CFG.Start_write();
		}

		private void write_port_cfg()
		{
			// write_port_cfg_ok continues the write chain once the ports are written.
			clsPort_cfg.write_done notifyDelegate = new clsPort_cfg.write_done( write_port_cfg_ok );
			port_cfg_write = new clsPort_cfg( notifyDelegate );
			port_cfg_write.Write_port_cfg();
		}

		private void update_port_cfg( clsConfig_file aConfig )
		{
			// Packs four bytes per port into port_byte_arr in the order type, baud rate, parity,
			// Modbus ID; for example, port j = 2 uses indices 8 to 11.
			int i = 0;
			aConfig.port_cfg = new clsport_cfg[4]; 
			for( int j = 0 ; j < 4 ; ++j )
			{
				aConfig.port_cfg[j] = new clsport_cfg();
				aConfig.port_cfg[j].port_type = clsGlobal.port_byte_arr[i];
				aConfig.port_cfg[j].baudrate = clsGlobal.port_byte_arr[i+1];
				aConfig.port_cfg[j].parity = clsGlobal.port_byte_arr[i+2];
				aConfig.port_cfg[j].modbusID = clsGlobal.port_byte_arr[i+3];
				i += 4;
			}
		}

		private void update_port_cfg_ram( clsConfig_file aConfig )
		{
			// Reverse of update_port_cfg, using the same four-byte stride.
			int i = 0;
			try
			{
				for( int j = 0 ; j < 4 ; ++j )
				{
					clsGlobal.port_byte_arr[i] = aConfig.port_cfg[j].port_type;
					clsGlobal.port_byte_arr[i+1] = aConfig.port_cfg[j].baudrate;
					clsGlobal.port_byte_arr[i+2] = aConfig.port_cfg[j].parity;
					clsGlobal.port_byte_arr[i+3] = aConfig.port_cfg[j].modbusID;
					i += 4;
				}
			}
			catch( IndexOutOfRangeException e )
			{
				// Only an index error is caught; a file with no port_cfg entries raises a null
				// reference that propagates to update_ram.
				clsGlobal.Tools.Display_err( e.ToString() , "file_Port_config" );
			}
		}


        /*! \brief This routine stores the dialout number configuration to ram.
         */
        void update_dialout_ram( clsConfig_file aConfig )
		{
			// Null entries become empty strings. Any exception, such as a missing array or fewer
			// than ten entries, clears all ten numbers, including those already copied; for
			// example, a file with 3 entries fails at index 3 and leaves every number empty.
			try
			{
				for( int i = 0 ; i < 10 ; ++i )
				{
					if( aConfig.dialout_number[i] != null )
					{
						clsGlobal.dialout_number[i] = aConfig.dialout_number[i];
					}
					else
					{
						clsGlobal.dialout_number[i] = "";
					}
				}
			}
			catch
			{
				for( int i = 0 ; i < 10 ; ++i )
				{
					clsGlobal.dialout_number[i] = "";
				}
			}
		}

        /*! \brief This routine stores maintenance type configuration to ram.
         */
        void update_maint_ram( clsConfig_file aConfig )
		{
            // Parses each pair of values back into the two slots per entry; a single value that
            // fails to parse, or a missing entry, zeroes every maintenance slot rather than
            // keeping a partial load.
            int j;
			try
			{
                for (int i = 0; i < clsGlobal.maint_name.Length; ++i )
				{
					j = i * 2;					
					clsGlobal.m_type[j] = Byte.Parse( aConfig.Maintenance[ i ].Cycle_type_1 );
					clsGlobal.m_type[j+1] = Byte.Parse( aConfig.Maintenance[ i ].Cycle_type_2 );
					clsGlobal.m_init[j] = UInt32.Parse( aConfig.Maintenance[ i ].Install_at_1 );
					clsGlobal.m_init[j+1] = UInt32.Parse( aConfig.Maintenance[ i ].Install_at_2 );
					clsGlobal.m_life[j] = UInt32.Parse( aConfig.Maintenance[ i ].End_of_Life_1 );
					clsGlobal.m_life[j+1] = UInt32.Parse( aConfig.Maintenance[ i ].End_of_Life_2 );
				}
			}
			catch
			{
                for (int i = 0; i < clsGlobal.maint_name.Length; ++i)
				{
					j = i * 2;					
					clsGlobal.m_type[j] = 0;
					clsGlobal.m_type[j+1] = 0;
					clsGlobal.m_init[j] = 0;
					clsGlobal.m_init[j+1] = 0;
					clsGlobal.m_life[j] = 0;
					clsGlobal.m_life[j+1] = 0;
				}
			}
		}

		//! Help
		private void btnHelp_Click(object sender, System.EventArgs e)
		{
			Help.ShowHelp( this, helpProvider1.HelpNamespace );
		}

        //! Read the text of DCP version and store it in clsGlobal.
		private void GetDCPVersionInfo()
		{
			// Stores the version string that SaveToFile later writes into the file header.
			frmVersion frm_verson = new frmVersion();
			clsGlobal.DCPVersionInfo = frm_verson.GetVersionInfo();

			if (clsGlobal.DCPVersionInfo.Length == 0) { // Sometimes needs a delay to receive reply from panel
				clsGlobal.DCPVersionInfo = frm_verson.GetVersionInfo();
			}
		}

        //! Read Serial Number.
		private void GetSerial_Number()
		{
			// Read in the serial number...
			uint store_addr = clsModbus.curraddr("Nameplate_Data");// get send address
			// Requests 64 bytes of nameplate data; recv_Serial_Number collects the reply.
			clsGlobal.Modbus_comm.verReadWrite(clsGlobal.curSID, store_addr, 64, 1); // 1 = read
			recv_Serial_Number();
		}

		private void recv_Serial_Number()
		{
            // Polls every 300 ms until a valid reply arrives; each pass that finds the input
            // buffer empty counts toward a limit of five. Without a valid reply the serial box is
            // set to an empty string. The local count hides the field of the same name.
            byte count = 0;
            int ok = 0;
            String resp = "";

            do {
                System.Threading.Thread.Sleep(300);
                if (clsGlobal.Modbus_comm.clsComm.InBufferCount > 0)
                {
                    byte[] buff = (byte[])clsGlobal.Modbus_comm.clsComm.Input;
                    if (clsGlobal.Modbus_comm.IsValidResp(buff,clsGlobal.curSID)==0) {
                        resp = clsGlobal.Tools.GetString(buff, 64, 5);
                        ok = 1;
                    }
				} 
				else 
				{
					++count;
				}
			} 
            while ((ok != 1) && (count < 5)) ;

            txt_read_serial.Text = resp;
		}

        /*! \brief This routine writes the entered serial number to the controller nameplate.
         */
        private void update_serial_no()
		{
			// Copies the serial text into a 64-byte buffer, one byte per character, with the rest
			// left at zero, and writes it to the nameplate. The serial must be at most 64
			// characters, each with a code below 256, or the array store or the conversion throws.
			byte[] store_data = new byte[64];
			int i = txt_write_serial.TextLength;
			char[] val = txt_write_serial.Text.ToCharArray( 0 , i );
			for( byte j = 0 ; j < i ; ++j )
			{
				store_data[ j ] = System.Convert.ToByte( val[ j ] );
			}
			if( i < 64 )
			{
				for( int j = i ; j < 64 ; ++j )
				{
					store_data[ j ] = 0;
				}
			}
			// Operation 2 writes all 64 bytes back to the nameplate address.
			clsGlobal.Modbus_comm.verReadWrite(clsGlobal.curSID, clsModbus.curraddr("Nameplate_Data"), 64, 2, store_data);
		}

		#region Transfer Switch Settings 

        //! Update the transfer switch settings from ram to file.
        private void update_Xfer( clsConfig_file aConfig )
		{
			// Creates the section when missing, otherwise reuses it, as with the offline config.
			// Switches are numbered from 1, so entry 0 gets switch_number 1.
			if( aConfig.Xfer == null )
			{
				aConfig.Xfer = new Transfer_Switch();
			}

			aConfig.Xfer.exercise.exercise_yes = clsGlobal.Transfer_switch.exercise_yes;
			aConfig.Xfer.exercise.lowspeed_yes = clsGlobal.Transfer_switch.low_speed;			
			aConfig.Xfer.exercise.exercise_day = clsGlobal.Transfer_switch.ext_exer_day;			
			aConfig.Xfer.exercise.exercise_hour = clsGlobal.Transfer_switch.exer_hour;			
			aConfig.Xfer.exercise.exercise_minute = clsGlobal.Transfer_switch.exer_minute;			
			aConfig.Xfer.exercise.exercise_duration = clsGlobal.Transfer_switch.duration;
			aConfig.Xfer.exercise.exercise_with_transfer = clsGlobal.Transfer_switch.exercise_with_transfer;
			aConfig.Xfer.external_transfer_switch = new ext_switch[clsGlobal.Real_Max_SW_Num];

			for( int i = 0 ; i < clsGlobal.Real_Max_SW_Num ; ++i )
			{
				aConfig.Xfer.external_transfer_switch[i].switch_number = (ushort)(i+1);
				aConfig.Xfer.external_transfer_switch[i].deviation = clsGlobal.Transfer_switch.deviation[ i ];
				aConfig.Xfer.external_transfer_switch[i].deviation_neg = clsGlobal.Transfer_switch.neg_deviation[ i ];
				aConfig.Xfer.external_transfer_switch[i].hysteresis = clsGlobal.Transfer_switch.hysteresis[ i ];
				aConfig.Xfer.external_transfer_switch[i].line_interrupt_delay = clsGlobal.Transfer_switch.line_interrupt_delay[ i ];
				aConfig.Xfer.external_transfer_switch[i].min_run_time = clsGlobal.Transfer_switch.min_run_time[ i ];
				aConfig.Xfer.external_transfer_switch[i].return_to_util_time = clsGlobal.Transfer_switch.return_to_util_time[ i ];
				aConfig.Xfer.external_transfer_switch[i].signal_b4_xfer_delay = clsGlobal.Transfer_switch.signal_b4_xfer_delay[ i ];
				aConfig.Xfer.external_transfer_switch[i].tdn_delay = clsGlobal.Transfer_switch.tdn_timer[ i ];
				// The type is masked with 0x1B, so only those bits are saved; for example, 0x1F is
				// stored as 0x1B.
				aConfig.Xfer.external_transfer_switch[i].transfer_switch_type = (ushort)((clsGlobal.Transfer_switch.ext_xfer_type[ i ] & 0x1B));//2011-9-29 only options are grounded N GND and 3-wire
				aConfig.Xfer.external_transfer_switch[i].utility_calibration = clsGlobal.Transfer_switch.util_calibration[ i ];
				aConfig.Xfer.external_transfer_switch[i].gen_calibration = clsGlobal.Transfer_switch.gen_calibration[ i ];
				aConfig.Xfer.external_transfer_switch[i].CT_ratio = clsGlobal.Transfer_switch.CT_Ratio[ i ];
			}
		}

        //! Update transfer switch settings from file to ram.
        private void Xfer_ram_update(clsConfig_file aConfig)
        {
            // Copies the exercise schedule, then each per-switch field, into the global transfer
            // switch arrays. Any exception, such as a file without an Xfer section or with fewer
            // than Real_Max_SW_Num switches, sets file_has_xfer_sw_settings to false, so
            // write_all_PM does not write the transfer switch; fields copied before the failure
            // keep their new values.
            try
            {
                clsGlobal.Transfer_switch.exercise_yes = aConfig.Xfer.exercise.exercise_yes;
                clsGlobal.Transfer_switch.low_speed = aConfig.Xfer.exercise.lowspeed_yes;
                clsGlobal.Transfer_switch.ext_exer_day = aConfig.Xfer.exercise.exercise_day;
                clsGlobal.Transfer_switch.exer_hour = aConfig.Xfer.exercise.exercise_hour;
                clsGlobal.Transfer_switch.exer_minute = aConfig.Xfer.exercise.exercise_minute;
                clsGlobal.Transfer_switch.duration = aConfig.Xfer.exercise.exercise_duration;
                clsGlobal.Transfer_switch.exercise_with_transfer = aConfig.Xfer.exercise.exercise_with_transfer;
                ushort[] tempus = new ushort[clsGlobal.Real_Max_SW_Num];
                byte[] tempub = new byte[clsGlobal.Real_Max_SW_Num];
                for (int i = 0; i < clsGlobal.Real_Max_SW_Num; ++i)
                {
                    tempus[i] = aConfig.Xfer.external_transfer_switch[i].deviation;
                }
                clsGlobal.Transfer_switch.deviation = tempus;
                for (int i = 0; i < clsGlobal.Real_Max_SW_Num; ++i)
                {
                    tempus[i] = aConfig.Xfer.external_transfer_switch[i].deviation_neg;
                }
                clsGlobal.Transfer_switch.neg_deviation = tempus;
                for (int i = 0; i < clsGlobal.Real_Max_SW_Num; ++i)
                {
                    tempus[i] = aConfig.Xfer.external_transfer_switch[i].hysteresis;
                }
                clsGlobal.Transfer_switch.hysteresis = tempus;
                for (int i = 0; i < clsGlobal.Real_Max_SW_Num; ++i)
                {
                    tempub[i] = aConfig.Xfer.external_transfer_switch[i].line_interrupt_delay;
                }
                clsGlobal.Transfer_switch.line_interrupt_delay = tempub;
                for (int i = 0; i < clsGlobal.Real_Max_SW_Num; ++i)
                {
                    tempub[i] = aConfig.Xfer.external_transfer_switch[i].min_run_time;
                }
                clsGlobal.Transfer_switch.min_run_time = tempub;
                for (int i = 0; i < clsGlobal.Real_Max_SW_Num; ++i)
                {
                    tempub[i] = aConfig.Xfer.external_transfer_switch[i].return_to_util_time;
                }
                clsGlobal.Transfer_switch.return_to_util_time = tempub;
                for (int i = 0; i < clsGlobal.Real_Max_SW_Num; ++i)
                {
                    tempub[i] = aConfig.Xfer.external_transfer_switch[i].signal_b4_xfer_delay;
                }
                clsGlobal.Transfer_switch.signal_b4_xfer_delay = tempub;
                for (int i = 0; i < clsGlobal.Real_Max_SW_Num; ++i)
                {
                    tempus[i] = aConfig.Xfer.external_transfer_switch[i].tdn_delay;
                }
                clsGlobal.Transfer_switch.tdn_timer = tempus;
                for (int i = 0; i < clsGlobal.Real_Max_SW_Num; ++i)
                {
                    tempus[i] = aConfig.Xfer.external_transfer_switch[i].utility_calibration;
                }
                clsGlobal.Transfer_switch.util_calibration = tempus;
                for (int i = 0; i < clsGlobal.Real_Max_SW_Num; ++i)
                {
                    tempus[i] = aConfig.Xfer.external_transfer_switch[i].gen_calibration;
                }
                clsGlobal.Transfer_switch.gen_calibration = tempus;
                for (int i = 0; i < clsGlobal.Real_Max_SW_Num; ++i)
                {
                    tempus[i] = aConfig.Xfer.external_transfer_switch[i].CT_ratio;
                }
                clsGlobal.Transfer_switch.CT_Ratio = tempus;

                for (int i = 0; i < clsGlobal.Real_Max_SW_Num; ++i)
                {
                    tempus[i] = aConfig.Xfer.external_transfer_switch[i].transfer_switch_type;
                }
                clsGlobal.Transfer_switch.ext_xfer_type = tempus;
                // Reached only when every field was copied without an exception.
                file_has_xfer_sw_settings = true;
            }
            catch
            {
                file_has_xfer_sw_settings = false;
            }

        }

		#endregion

		#region Alarm Event Log settings

		private void AlarmEventLogParams_toConfig( clsConfig_file aConfig ){
			// Copies the current alarm and event log channel IDs into the config.
			aConfig.AlarmLog_par_ChID = clsGlobal.curAlarmLog_par_ChID;
			aConfig.EventLog_par_ChID = clsGlobal.curEventLog_par_ChID;
		}
		private void AlarmEventLogParams_fromConfig( clsConfig_file aConfig ){
			// A file without these arrays loads six zero entries for each.
			clsGlobal.curAlarmLog_par_ChID = aConfig.AlarmLog_par_ChID!=null ? aConfig.AlarmLog_par_ChID : new ushort[6];
			clsGlobal.curEventLog_par_ChID = aConfig.EventLog_par_ChID!=null ? aConfig.EventLog_par_ChID : new ushort[6];
		}
		#endregion

		#region I2T

		private void update_I2T( clsConfig_file aConfig )
		{
			// Creates the section when missing, otherwise refreshes the existing one in place.
			if( aConfig.I2T == null )
			{
				aConfig.I2T = new Thermal_Protection();
			}
			aConfig.I2T.enable = clsGlobal.I2T_prop.enable;
			aConfig.I2T.Max_Stator_Temp = clsGlobal.I2T_prop.Max_Stator_temp;
			aConfig.I2T.Max_Rotor_Temp = clsGlobal.I2T_prop.Max_Rotor_temp;
			aConfig.I2T.Is_520 = clsGlobal.I2T_prop.Is_520;
		}

		#endregion

		#region Air Fuel Ratio

		private void update_AirFuel( clsConfig_file aConfig )
		{
			// Same create-or-reuse rule as update_I2T, for the air/fuel section.
			if( aConfig.Air_Fuel == null )
			{
				aConfig.Air_Fuel = new Air_Fuel_config();
			}
			aConfig.Air_Fuel.enable = clsGlobal.AirFuel.enable;
			aConfig.Air_Fuel.PulseWidth = clsGlobal.AirFuel.PulseWidth;
			aConfig.Air_Fuel.KpUp = clsGlobal.AirFuel.KpUp;
			aConfig.Air_Fuel.KpDown = clsGlobal.AirFuel.KpDown;
			aConfig.Air_Fuel.step = clsGlobal.AirFuel.step;
		}

		private void I2T_ram_update( clsConfig_file Config )
		{
			// A file without an I2T section loads the defaults of a new Thermal_Protection into
			// RAM, and the config object gains that section.
			if( Config.I2T == null )
			{
				Config.I2T = new Thermal_Protection();
			}
			clsGlobal.I2T_prop.enable = Config.I2T.enable;
			clsGlobal.I2T_prop.Max_Stator_temp = Config.I2T.Max_Stator_Temp;
			clsGlobal.I2T_prop.Max_Rotor_temp = Config.I2T.Max_Rotor_Temp;
			clsGlobal.I2T_prop.Is_520 = Config.I2T.Is_520;
		}

		private void AirFuel_ram_update( clsConfig_file Config )
		{

			// Same default rule for air/fuel: a missing section is created with defaults, which
			// are then copied into RAM.
			if( Config.Air_Fuel == null )
			{
				Config.Air_Fuel = new Air_Fuel_config();
			}
			clsGlobal.AirFuel.enable = Config.Air_Fuel.enable;
			clsGlobal.AirFuel.PulseWidth = Config.Air_Fuel.PulseWidth;
			clsGlobal.AirFuel.KpUp = Config.Air_Fuel.KpUp;
			clsGlobal.AirFuel.KpDown = Config.Air_Fuel.KpDown;
			clsGlobal.AirFuel.step = Config.Air_Fuel.step;
		}
		#endregion Air Fuel ratio
	}
}
