/*
 * Shows and edits a generator configuration block: three engine flywheel-teeth counts, utility and
 * generator CT ratios, phase, normal RPM and quiet-test RPM. When a panel is connected, Load sends
 * a Modbus read and waits for the OnComm reply, with a timeout that retries. The reply is decoded
 * into clsGlobal.gen and copied to the controls. Offline, the controls are filled straight from
 * clsGlobal.gen. Apply validates the inputs, writes them back into clsGlobal.gen and packs them in
 * the byte order the read decodes, then writes them to the panel or saves them to the offline
 * file.
 */
using System ;
using System.Drawing ;
using System.ComponentModel ;
using System.Windows.Forms ;

namespace Calveria {
    public class frmGeneratorCFG : System.Windows.Forms.Form {

        /// <summary>
        /// Height used by the H-panel layout, which hides three rows and so needs less room than
        /// the designer size.
        /// </summary>
        const int H_FORM_HEIGHT = 352 ;

        private System.Windows.Forms.Label label9;
		private System.Windows.Forms.Button btnClose;
		private System.Windows.Forms.TextBox txtGenCFG5;
		private System.Windows.Forms.TextBox txtGenCFG4;
		private System.Windows.Forms.TextBox txtGenCFG3;
		private System.Windows.Forms.TextBox txtGenCFG2;
		private System.Windows.Forms.TextBox txtGenCFG1;
		private System.Windows.Forms.Button btnApply;
		private System.Windows.Forms.HelpProvider helpProvider1;
		private System.ComponentModel.Container components = null;
		/// <summary>
		/// Last reply taken from the comm input; update_display decodes it starting at offset 5.
		/// </summary>
		private byte[] recv_buff = null;
        /// <summary>
        /// Outgoing payload, built by Update_ram and sent by Update_panel; it stays null until
        /// Update_ram has run.
        /// </summary>
        private byte[] set_data = null ;
        private System.Windows.Forms.Button btnHelp;
		private System.Windows.Forms.Button btnPrint;
		/// <summary>
		/// Number of times clsComm_OnComm_gen has been subscribed to OnComm; release_res removes
		/// that many subscriptions.
		/// </summary>
		private byte res_count=0 ;
		/// <summary>
		/// Timeout retries used so far; time_out_Elapsed stops re-requesting once this reaches 5.
		/// </summary>
		private byte re_try_count=0 ;
        private System.Windows.Forms.Label lbl_gen_ct;
        private System.Windows.Forms.Label lbl_util_ct;
        private System.Windows.Forms.Label lbl_e3;
        private System.Windows.Forms.Label lbl_e2;
        private System.Windows.Forms.ComboBox comb_phase;
        private System.Windows.Forms.Label labPhase;
		/// <summary>
		/// Reply timeout in milliseconds. The constructor replaces this timer with a 2000 ms one on
		/// dial-up, before Load attaches Elapsed, so the handler is attached to the timer that is
		/// actually started.
		/// </summary>
		private System.Timers.Timer time_out = new System.Timers.Timer(1200) ;
        private System.Windows.Forms.ComboBox comb_norm_RPM;
        private System.Windows.Forms.ComboBox comb_Lo_RPM;
        private System.Windows.Forms.Label lblLoRPM;
        private System.Windows.Forms.Label lblRPM;
        private string three_phase_str = "Three Phase";
        private string single_phase_str = "Single Phase";
        /// <summary>
        /// Choices for the two RPM combos; both are DropDownList style, so only these values can be
        /// picked.
        /// </summary>
        int[] validRPM = { 1800, 2286, 2340, 2664, 2790, 2970, 3006, 3600 };
        int[] lowspeedRPM = { 1400, 1800 };
	
	
        public frmGeneratorCFG () {
			
			InitializeComponent ();
			this.Icon = clsGlobal.main_form.Icon ;
            helpProvider1.HelpNamespace = clsGlobal.AppexePath + "help/Generator_Settings.html";

            // Both layouts hide, move or fill designer controls, so they must run after
            // InitializeComponent.
            if (clsGlobal.isHPanel()) {
                init_H_form();
            } else {
                init_form();
            }

            foreach (int rpm in validRPM) {
                comb_norm_RPM.Items.Add(rpm.ToString());
            }
            
            foreach (int rpm in lowspeedRPM) {
                comb_Lo_RPM.Items.Add(rpm.ToString());
            }

            if (frmSite.bDialup)
            {
                time_out = new System.Timers.Timer(2000);
            }
		}

        protected override void Dispose(bool disposing) {
          if (disposing) {
            if (components != null) {
              components.Dispose() ;
            }
          }
          base.Dispose(disposing) ;
        }
		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
            this.txtGenCFG5 = new System.Windows.Forms.TextBox();
            this.txtGenCFG4 = new System.Windows.Forms.TextBox();
            this.txtGenCFG3 = new System.Windows.Forms.TextBox();
            this.txtGenCFG2 = new System.Windows.Forms.TextBox();
            this.txtGenCFG1 = new System.Windows.Forms.TextBox();
            this.lbl_gen_ct = new System.Windows.Forms.Label();
            this.lbl_util_ct = new System.Windows.Forms.Label();
            this.lbl_e3 = new System.Windows.Forms.Label();
            this.lbl_e2 = new System.Windows.Forms.Label();
            this.label9 = new System.Windows.Forms.Label();
            this.btnClose = new System.Windows.Forms.Button();
            this.btnApply = new System.Windows.Forms.Button();
            this.btnHelp = new System.Windows.Forms.Button();
            this.helpProvider1 = new System.Windows.Forms.HelpProvider();
            this.btnPrint = new System.Windows.Forms.Button();
            this.comb_phase = new System.Windows.Forms.ComboBox();
            this.labPhase = new System.Windows.Forms.Label();
            this.comb_Lo_RPM = new System.Windows.Forms.ComboBox();
            this.comb_norm_RPM = new System.Windows.Forms.ComboBox();
            this.lblLoRPM = new System.Windows.Forms.Label();
            this.lblRPM = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // txtGenCFG5
            // 
            this.txtGenCFG5.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(255)), ((System.Byte)(128)), ((System.Byte)(128)));
            this.txtGenCFG5.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, ((System.Drawing.FontStyle)(System.Drawing.FontStyle.Bold)), System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.txtGenCFG5.Location = new System.Drawing.Point(326, 191);
            this.txtGenCFG5.Name = "txtGenCFG5";
            this.txtGenCFG5.Size = new System.Drawing.Size(154, 26);
            this.txtGenCFG5.TabIndex = 4;
            this.txtGenCFG5.Text = "";
            this.txtGenCFG5.KeyDown += new System.Windows.Forms.KeyEventHandler(this.Security_warning);
            this.txtGenCFG5.MouseDown += new System.Windows.Forms.MouseEventHandler(this.Security_warning);
            this.txtGenCFG5.TextChanged += new System.EventHandler(this.Anything_Changed);
            // 
            // txtGenCFG4
            // 
            this.txtGenCFG4.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(255)), ((System.Byte)(128)), ((System.Byte)(128)));
            this.txtGenCFG4.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, ((System.Drawing.FontStyle)(System.Drawing.FontStyle.Bold)), System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.txtGenCFG4.Location = new System.Drawing.Point(326, 130);
            this.txtGenCFG4.Name = "txtGenCFG4";
            this.txtGenCFG4.Size = new System.Drawing.Size(154, 26);
            this.txtGenCFG4.TabIndex = 3;
            this.txtGenCFG4.Text = "";
            this.txtGenCFG4.KeyDown += new System.Windows.Forms.KeyEventHandler(this.Security_warning);
            this.txtGenCFG4.MouseDown += new System.Windows.Forms.MouseEventHandler(this.Security_warning);
            this.txtGenCFG4.TextChanged += new System.EventHandler(this.Anything_Changed);
            // 
            // txtGenCFG3
            // 
            this.txtGenCFG3.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(255)), ((System.Byte)(128)), ((System.Byte)(128)));
            this.txtGenCFG3.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, ((System.Drawing.FontStyle)(System.Drawing.FontStyle.Bold)), System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.txtGenCFG3.Location = new System.Drawing.Point(326, 99);
            this.txtGenCFG3.Name = "txtGenCFG3";
            this.txtGenCFG3.Size = new System.Drawing.Size(154, 26);
            this.txtGenCFG3.TabIndex = 2;
            this.txtGenCFG3.Text = "";
            this.txtGenCFG3.KeyDown += new System.Windows.Forms.KeyEventHandler(this.Security_warning);
            this.txtGenCFG3.MouseDown += new System.Windows.Forms.MouseEventHandler(this.Security_warning);
            this.txtGenCFG3.Validating += new System.ComponentModel.CancelEventHandler(this.Integer_Validating);
            this.txtGenCFG3.TextChanged += new System.EventHandler(this.Anything_Changed);
            // 
            // txtGenCFG2
            // 
            this.txtGenCFG2.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(255)), ((System.Byte)(128)), ((System.Byte)(128)));
            this.txtGenCFG2.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, ((System.Drawing.FontStyle)(System.Drawing.FontStyle.Bold)), System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.txtGenCFG2.Location = new System.Drawing.Point(326, 68);
            this.txtGenCFG2.Name = "txtGenCFG2";
            this.txtGenCFG2.Size = new System.Drawing.Size(154, 26);
            this.txtGenCFG2.TabIndex = 1;
            this.txtGenCFG2.Text = "";
            this.txtGenCFG2.KeyDown += new System.Windows.Forms.KeyEventHandler(this.Security_warning);
            this.txtGenCFG2.MouseDown += new System.Windows.Forms.MouseEventHandler(this.Security_warning);
            this.txtGenCFG2.Validating += new System.ComponentModel.CancelEventHandler(this.Integer_Validating);
            this.txtGenCFG2.TextChanged += new System.EventHandler(this.Anything_Changed);
            // 
            // txtGenCFG1
            // 
            this.txtGenCFG1.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(255)), ((System.Byte)(128)), ((System.Byte)(128)));
            this.txtGenCFG1.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, ((System.Drawing.FontStyle)(System.Drawing.FontStyle.Bold)), System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.txtGenCFG1.ForeColor = System.Drawing.SystemColors.WindowText;
            this.txtGenCFG1.Location = new System.Drawing.Point(326, 37);
            this.txtGenCFG1.Name = "txtGenCFG1";
            this.txtGenCFG1.Size = new System.Drawing.Size(154, 26);
            this.txtGenCFG1.TabIndex = 0;
            this.txtGenCFG1.Text = "";
            this.txtGenCFG1.KeyDown += new System.Windows.Forms.KeyEventHandler(this.Security_warning);
            this.txtGenCFG1.MouseDown += new System.Windows.Forms.MouseEventHandler(this.Security_warning);
            this.txtGenCFG1.Validating += new System.ComponentModel.CancelEventHandler(this.Integer_Validating);
            this.txtGenCFG1.TextChanged += new System.EventHandler(this.Anything_Changed);
            // 
            // lbl_gen_ct
            // 
            this.lbl_gen_ct.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, ((System.Drawing.FontStyle)(System.Drawing.FontStyle.Bold)), System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.lbl_gen_ct.Location = new System.Drawing.Point(77, 189);
            this.lbl_gen_ct.Name = "lbl_gen_ct";
            this.lbl_gen_ct.Size = new System.Drawing.Size(230, 27);
            this.lbl_gen_ct.TabIndex = 15;
            this.lbl_gen_ct.Text = "GEN CT Ratio";
            this.lbl_gen_ct.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lbl_util_ct
            // 
            this.lbl_util_ct.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, ((System.Drawing.FontStyle)(System.Drawing.FontStyle.Bold)), System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.lbl_util_ct.Location = new System.Drawing.Point(77, 129);
            this.lbl_util_ct.Name = "lbl_util_ct";
            this.lbl_util_ct.Size = new System.Drawing.Size(230, 27);
            this.lbl_util_ct.TabIndex = 14;
            this.lbl_util_ct.Text = "UTIL CT Ratio";
            this.lbl_util_ct.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lbl_e3
            // 
            this.lbl_e3.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, ((System.Drawing.FontStyle)(System.Drawing.FontStyle.Bold)), System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.lbl_e3.Location = new System.Drawing.Point(77, 99);
            this.lbl_e3.Name = "lbl_e3";
            this.lbl_e3.Size = new System.Drawing.Size(230, 27);
            this.lbl_e3.TabIndex = 13;
            this.lbl_e3.Text = "Engine 3, flywheel teeth";
            this.lbl_e3.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lbl_e2
            // 
            this.lbl_e2.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, ((System.Drawing.FontStyle)(System.Drawing.FontStyle.Bold)), System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.lbl_e2.Location = new System.Drawing.Point(77, 68);
            this.lbl_e2.Name = "lbl_e2";
            this.lbl_e2.Size = new System.Drawing.Size(230, 28);
            this.lbl_e2.TabIndex = 12;
            this.lbl_e2.Text = "Engine 2, flywheel teeth";
            this.lbl_e2.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // label9
            // 
            this.label9.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, ((System.Drawing.FontStyle)(System.Drawing.FontStyle.Bold)), System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.label9.Location = new System.Drawing.Point(77, 37);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(230, 28);
            this.label9.TabIndex = 11;
            this.label9.Text = "Engine 1, flywheel teeth";
            this.label9.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // btnClose
            // 
            this.btnClose.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
            this.btnClose.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, ((System.Drawing.FontStyle)(System.Drawing.FontStyle.Bold)), System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.btnClose.Location = new System.Drawing.Point(284, 304);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new System.Drawing.Size(96, 37);
            this.btnClose.TabIndex = 9;
            this.btnClose.Text = "&Close";
            this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
            // 
            // btnApply
            // 
            this.btnApply.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
            this.btnApply.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, ((System.Drawing.FontStyle)(System.Drawing.FontStyle.Bold)), System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.btnApply.Location = new System.Drawing.Point(76, 304);
            this.btnApply.Name = "btnApply";
            this.btnApply.Size = new System.Drawing.Size(96, 37);
            this.btnApply.TabIndex = 7;
            this.btnApply.Text = "&Apply";
            this.btnApply.Click += new System.EventHandler(this.btnApply_Click);
            // 
            // btnHelp
            // 
            this.btnHelp.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
            this.btnHelp.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, ((System.Drawing.FontStyle)(System.Drawing.FontStyle.Bold)), System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.btnHelp.Location = new System.Drawing.Point(388, 304);
            this.btnHelp.Name = "btnHelp";
            this.btnHelp.Size = new System.Drawing.Size(96, 37);
            this.btnHelp.TabIndex = 10;
            this.btnHelp.Text = "&Help";
            this.btnHelp.Click += new System.EventHandler(this.btnHelp_Click);
            // 
            // btnPrint
            // 
            this.btnPrint.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
            this.btnPrint.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, ((System.Drawing.FontStyle)(System.Drawing.FontStyle.Bold)), System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.btnPrint.Location = new System.Drawing.Point(180, 304);
            this.btnPrint.Name = "btnPrint";
            this.btnPrint.Size = new System.Drawing.Size(96, 37);
            this.btnPrint.TabIndex = 8;
            this.btnPrint.Text = "&Print";
            this.btnPrint.Click += new System.EventHandler(this.btnPrint_Click);
            // 
            // comb_phase
            // 
            this.comb_phase.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(255)), ((System.Byte)(128)), ((System.Byte)(128)));
            this.comb_phase.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comb_phase.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, ((System.Drawing.FontStyle)(System.Drawing.FontStyle.Bold)), System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.comb_phase.Location = new System.Drawing.Point(326, 161);
            this.comb_phase.Name = "comb_phase";
            this.comb_phase.Size = new System.Drawing.Size(154, 25);
            this.comb_phase.TabIndex = 18;
            this.comb_phase.KeyDown += new System.Windows.Forms.KeyEventHandler(this.Security_warning);
            this.comb_phase.MouseDown += new System.Windows.Forms.MouseEventHandler(this.Security_warning);
            this.comb_phase.TextChanged += new System.EventHandler(this.Anything_Changed);
            // 
            // labPhase
            // 
            this.labPhase.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, ((System.Drawing.FontStyle)(System.Drawing.FontStyle.Bold)), System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.labPhase.Location = new System.Drawing.Point(77, 159);
            this.labPhase.Name = "labPhase";
            this.labPhase.Size = new System.Drawing.Size(230, 27);
            this.labPhase.TabIndex = 19;
            this.labPhase.Text = "GEN Phase Configuration";
            this.labPhase.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // comb_Lo_RPM
            // 
            this.comb_Lo_RPM.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(255)), ((System.Byte)(128)), ((System.Byte)(128)));
            this.comb_Lo_RPM.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comb_Lo_RPM.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, ((System.Drawing.FontStyle)(System.Drawing.FontStyle.Bold)), System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.comb_Lo_RPM.Location = new System.Drawing.Point(326, 252);
            this.comb_Lo_RPM.Name = "comb_Lo_RPM";
            this.comb_Lo_RPM.Size = new System.Drawing.Size(154, 25);
            this.comb_Lo_RPM.TabIndex = 21;
            // 
            // comb_norm_RPM
            // 
            this.comb_norm_RPM.AllowDrop = true;
            this.comb_norm_RPM.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(255)), ((System.Byte)(128)), ((System.Byte)(128)));
            this.comb_norm_RPM.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comb_norm_RPM.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, ((System.Drawing.FontStyle)(System.Drawing.FontStyle.Bold)), System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.comb_norm_RPM.Location = new System.Drawing.Point(326, 222);
            this.comb_norm_RPM.Name = "comb_norm_RPM";
            this.comb_norm_RPM.Size = new System.Drawing.Size(154, 25);
            this.comb_norm_RPM.TabIndex = 20;
            // 
            // lblLoRPM
            // 
            this.lblLoRPM.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, ((System.Drawing.FontStyle)(System.Drawing.FontStyle.Bold)), System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.lblLoRPM.Location = new System.Drawing.Point(77, 250);
            this.lblLoRPM.Name = "lblLoRPM";
            this.lblLoRPM.Size = new System.Drawing.Size(230, 28);
            this.lblLoRPM.TabIndex = 23;
            this.lblLoRPM.Text = "Quiet-Test  RPM";
            this.lblLoRPM.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lblRPM
            // 
            this.lblRPM.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, ((System.Drawing.FontStyle)(System.Drawing.FontStyle.Bold)), System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.lblRPM.Location = new System.Drawing.Point(77, 219);
            this.lblRPM.Name = "lblRPM";
            this.lblRPM.Size = new System.Drawing.Size(230, 28);
            this.lblRPM.TabIndex = 22;
            this.lblRPM.Text = "60 Hertz RPM";
            this.lblRPM.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // frmGeneratorCFG
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(6, 15);
            this.ClientSize = new System.Drawing.Size(504, 376);
            this.Controls.Add(this.comb_Lo_RPM);
            this.Controls.Add(this.comb_norm_RPM);
            this.Controls.Add(this.lblLoRPM);
            this.Controls.Add(this.lblRPM);
            this.Controls.Add(this.comb_phase);
            this.Controls.Add(this.labPhase);
            this.Controls.Add(this.btnPrint);
            this.Controls.Add(this.btnHelp);
            this.Controls.Add(this.btnApply);
            this.Controls.Add(this.btnClose);
            this.Controls.Add(this.txtGenCFG5);
            this.Controls.Add(this.txtGenCFG4);
            this.Controls.Add(this.txtGenCFG3);
            this.Controls.Add(this.txtGenCFG2);
            this.Controls.Add(this.txtGenCFG1);
            this.Controls.Add(this.lbl_gen_ct);
            this.Controls.Add(this.lbl_util_ct);
            this.Controls.Add(this.lbl_e3);
            this.Controls.Add(this.lbl_e2);
            this.Controls.Add(this.label9);
            this.KeyPreview = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmGeneratorCFG";
            this.helpProvider1.SetShowHelp(this, true);
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Generator Settings";
            this.Load += new System.EventHandler(this.frmGeneratorCFG_Load);
            this.KeyUp += new System.Windows.Forms.KeyEventHandler(this.frmGeneratorCFG_KeyUp);
            this.ResumeLayout(false);
        }
		#endregion

		/// <summary>
		/// Connected: send the read, hook the reply handler, count that subscription and start the
		/// timeout. Offline: show the values already held in clsGlobal.gen.
		/// </summary>
		private void frmGeneratorCFG_Load(object sender, System.EventArgs e) {

			if(clsGlobal._connect > 0) {
				GetGenData() ;
				clsGlobal.Modbus_comm.clsComm.OnComm += new System.EventHandler(this.clsComm_OnComm_gen);
				res_count ++ ;
				time_out.Elapsed += new System.Timers.ElapsedEventHandler(time_out_Elapsed) ;
				time_out.Start() ;
			} else {
				update_screen_from_globals() ;
			}

			// With a connected panel and security level below 2, the text boxes become read-only
			// and Apply is disabled. Offline, editing stays open at any level. On bools, & gives
			// the same result as &&.
			if(clsGlobal._connect > 0 & clsGlobal.secu_level<2) {
				txtGenCFG1.ReadOnly = true;
				txtGenCFG2.ReadOnly = true;
				txtGenCFG3.ReadOnly = true;
				txtGenCFG4.ReadOnly = true;
				txtGenCFG5.ReadOnly = true;
				btnApply.Enabled = false;
			}
		}

		/// <summary>
		/// Each timeout re-sends the read and re-arms the timer, at most 5 times; after that the
		/// timer stays stopped and the form keeps whatever it shows.
		/// </summary>
		private void time_out_Elapsed(object sender, System.Timers.ElapsedEventArgs e) {
			time_out.Stop() ;
			if(re_try_count <5) {
				re_try_count ++ ;
				GetGenData() ;
				time_out.Start() ;
			}
		}

		private void btnClose_Click(object sender, System.EventArgs e) {
			this.Close();
		}

		/// <summary>
		/// Requests clsGlobal.gen.RWsize starting at the flywheel-teeth address of the current
		/// slave ID. It passes 1 with an empty payload, where Update_panel passes 2 with set_data.
		/// </summary>
		private void GetGenData() {
            clsGlobal.Modbus_comm.verReadWrite(clsGlobal.curSID, clsModbus.curraddr("RPM_Num_Flywheel_Teeth_start"), clsGlobal.gen.RWsize, 1, new byte[0]);
		}

		/// <summary>
		/// The timer is stopped first so a timeout cannot re-send while this reply is being
		/// checked.
		/// </summary>
		private void clsComm_OnComm_gen(object sender, System.EventArgs e) {
			time_out.Stop() ;

			System.Threading.Thread.Sleep(clsGlobal.delay_test) ;
			recv_buff = (byte[]) clsGlobal.Modbus_comm.clsComm.Input ;  
			// A valid reply unsubscribes the handler, releases the remaining subscriptions,
			// decodes into clsGlobal.gen, refreshes the controls and sets setting_status to 3. An
			// invalid reply sends the read again and re-arms the timer without counting against
			// re_try_count.
			if(clsGlobal.Modbus_comm.IsValidResp(recv_buff, clsGlobal.curSID) == 0) {

				System.Threading.Thread.Sleep(clsGlobal.delay_test) ;
				clsGlobal.Modbus_comm.clsComm.OnComm -= new System.EventHandler(this.clsComm_OnComm_gen);
				res_count -- ;
				release_res() ;
				update_display();
				update_screen_from_globals() ;
				clsGlobal.setting_status = 3 ;
			} else {
				GetGenData() ;
				time_out.Start() ;
			}
		}

		/// <summary>
		/// Synchronous variant of the read: it polls the input buffer once after 300 ms instead of
		/// waiting for OnComm. A valid reply updates clsGlobal.gen only, not the controls.
		/// </summary>
		public void get_gen_data() {
            clsGlobal.Modbus_comm.verReadWrite(clsGlobal.curSID, clsModbus.curraddr("RPM_Num_Flywheel_Teeth_start"), clsGlobal.gen.RWsize, 1, new byte[0]);

			System.Threading.Thread.Sleep(300) ;
			if(clsGlobal.Modbus_comm.clsComm.InBufferCount > 0) {
				recv_buff = (byte[]) clsGlobal.Modbus_comm.clsComm.Input ; 
				if(clsGlobal.Modbus_comm.IsValidResp(recv_buff, clsGlobal.curSID) == 0) {
					update_display() ;
				}
			}
		}

		/// <summary>
		/// Reads five 16-bit words at offsets 5-6, 7-8, 9-10, 11-12 and 13-14, single bytes at 15,
		/// 16 and 17, then two words at 18-19 and 20-21. recv_buff must therefore hold at least 22
		/// bytes. Update_ram packs the same fields in the same order from offset 0.
		/// </summary>
		private void update_display() {
			int i=5;

			clsGlobal.gen.RPM1_Num_Flywheel_Teeth = clsTools.Bytes_to_Word16(recv_buff[i], recv_buff[i+1]);
			i += 2 ;
			clsGlobal.gen.RPM2_Num_Flywheel_Teeth = clsTools.Bytes_to_Word16(recv_buff[i], recv_buff[i+1]);
			i += 2 ;
			clsGlobal.gen.RPM3_Num_Flywheel_Teeth = clsTools.Bytes_to_Word16(recv_buff[i], recv_buff[i+1]);
			i += 2 ;
			clsGlobal.gen.UTIL_CT_Ratio = clsTools.Bytes_to_Word16(recv_buff[i], recv_buff[i+1]);
			i += 2 ;
			clsGlobal.gen.GEN_CT_Ratio = clsTools.Bytes_to_Word16(recv_buff[i], recv_buff[i+1]);
			i += 2 ;
			clsGlobal.gen.UTIL_Phase_to_Neutral = recv_buff[i++];
			clsGlobal.gen.GEN_Phase_to_Neutral = recv_buff[i++];
			clsGlobal.gen.Phase = recv_buff[i++];
			clsGlobal.gen.target_gen_RPM = clsTools.Bytes_to_Word16(recv_buff[i], recv_buff[i + 1]);
			i += 2;
			clsGlobal.gen.lowspeed_RPM = clsTools.Bytes_to_Word16(recv_buff[i], recv_buff[i + 1]);
			i += 2;
		}

		/// <summary>
		/// Setting Text here raises TextChanged on the boxes and the phase combo, which runs
		/// Anything_Changed and enables Apply.
		/// </summary>
		private void update_screen_from_globals() {
			txtGenCFG1.Text = clsGlobal.gen.RPM1_Num_Flywheel_Teeth.ToString();
			txtGenCFG2.Text = clsGlobal.gen.RPM2_Num_Flywheel_Teeth.ToString();
			txtGenCFG3.Text = clsGlobal.gen.RPM3_Num_Flywheel_Teeth.ToString();
			txtGenCFG4.Text = clsGlobal.gen.UTIL_CT_Ratio.ToString();
			txtGenCFG5.Text = clsGlobal.gen.GEN_CT_Ratio.ToString();
			// Phase 1 shows as single phase; any other value shows as three phase.
			comb_phase.Text = (clsGlobal.gen.Phase == 1 ? single_phase_str : three_phase_str) ;
			comb_norm_RPM.Text = clsGlobal.gen.target_gen_RPM.ToString() ;
			comb_Lo_RPM.Text = clsGlobal.gen.lowspeed_RPM.ToString() ;
		}

		/// <summary>
		/// Removes the handler once per counted subscription, then pauses 100 ms. When called from
		/// clsComm_OnComm_gen, res_count has already been decremented for the removal made there,
		/// so with one subscription it goes from 1 to 0 and this loop does nothing.
		/// </summary>
		private void release_res() {
			if(res_count != 0) {
				for(byte i=0 ; i<res_count ; i++) {
					clsGlobal.Modbus_comm.clsComm.OnComm -= new System.EventHandler(this.clsComm_OnComm_gen);
				}
			}
			System.Threading.Thread.Sleep(100);
		}

		/// <summary>
		/// Nothing happens unless check_limit returns 0. When connected, a security level below 2
		/// gets a warning and stops. Otherwise setting_status is 1 during the write and 3 after it.
		/// </summary>
		private void btnApply_Click(object sender, System.EventArgs e) {
			if(check_limit() == 0) {
				if(clsGlobal._connect > 0) {
					if(clsGlobal.secu_level<2) {
						MessageBox.Show(clsGlobal.Security_warning, "Security warning", MessageBoxButtons.OK, MessageBoxIcon.Warning) ;
						return ;
					}

					clsGlobal.setting_status = 1 ;
					btnApply.Enabled = false ;
					// Update_ram must come first, because it refreshes clsGlobal.gen and builds
					// the set_data that Update_panel sends.
					Update_ram() ;
					Update_panel() ;
					clsGlobal.Tools.setting_timer(0);
					clsGlobal.setting_status = 3 ;
				} else {
					// Offline, the edited values go into clsGlobal.gen and then into the generator
					// part of the offline file.
					Update_ram() ;
					frmFileTransfer frmFT = new frmFileTransfer() ;
					frmFT.save_part_file(clsGlobal.offline_file_serial_no, clsGlobal.offline_file_description, frmFileTransfer.save_part_file_id.gen) ;
					frmFT.Dispose() ;
				}
			}
      }

		/// <summary>
		/// Writes set_data, waits 400 ms and checks the input buffer once; a valid reply only
		/// changes the title. Apply is re-enabled whether or not a reply came.
		/// </summary>
		private void Update_panel() {
            clsGlobal.Modbus_comm.verReadWrite(clsGlobal.curSID, clsModbus.curraddr("RPM_Num_Flywheel_Teeth_start"), clsGlobal.gen.RWsize, 2, set_data);

			System.Threading.Thread.Sleep(400) ;
			if(clsGlobal.Modbus_comm.clsComm.InBufferCount > 0) {
				byte[] temp_buff = (byte[]) clsGlobal.Modbus_comm.clsComm.Input ; 
				if(clsGlobal.Modbus_comm.IsValidResp(temp_buff, clsGlobal.curSID) == 0) {
					this.Text = "Generator Settings OK";
				}
			}
			btnApply.Enabled = true ;
		}

		/// <summary>
		/// The payload is 17 bytes: five words, three bytes, then two words. RWsize must therefore
		/// be at least 17 for the indexing below to stay in range.
		/// </summary>
		private void Update_ram() {
			set_data = new byte [clsGlobal.gen.RWsize] ;

			clsGlobal.gen.RPM1_Num_Flywheel_Teeth = ushort.Parse(txtGenCFG1.Text) ;
			clsGlobal.gen.RPM2_Num_Flywheel_Teeth = ushort.Parse(txtGenCFG2.Text) ;
			clsGlobal.gen.RPM3_Num_Flywheel_Teeth = ushort.Parse(txtGenCFG3.Text) ;
			clsGlobal.gen.UTIL_CT_Ratio = ushort.Parse(txtGenCFG4.Text) ;
			clsGlobal.gen.GEN_CT_Ratio = ushort.Parse(txtGenCFG5.Text) ;
            // The combo text maps back to 1 for single phase and to 3 for anything else, including
            // empty text.
            clsGlobal.gen.Phase = (byte)((comb_phase.Text == single_phase_str) ? 1 : 3) ;
			clsGlobal.gen.target_gen_RPM = ushort.Parse(comb_norm_RPM.Text) ;
			clsGlobal.gen.lowspeed_RPM = ushort.Parse(comb_Lo_RPM.Text) ;

			int i=0 ;
			clsTools.Word16_to_Bytes(clsGlobal.gen.RPM1_Num_Flywheel_Teeth, ref set_data[i], ref set_data[i+1]) ;
			i += 2 ;
			clsTools.Word16_to_Bytes(clsGlobal.gen.RPM2_Num_Flywheel_Teeth, ref set_data[i], ref set_data[i+1]) ;
			i += 2 ;
			clsTools.Word16_to_Bytes(clsGlobal.gen.RPM3_Num_Flywheel_Teeth, ref set_data[i], ref set_data[i+1]) ;
			i += 2 ;
			clsTools.Word16_to_Bytes(clsGlobal.gen.UTIL_CT_Ratio, ref set_data[i], ref set_data[i+1]) ;
			i += 2 ;
			clsTools.Word16_to_Bytes(clsGlobal.gen.GEN_CT_Ratio, ref set_data[i], ref set_data[i+1]) ;
			i += 2 ;
			// The two phase-to-neutral bytes have no control on this form, so the values from the
			// last read or load are written back unchanged.
			set_data[i++] = clsGlobal.gen.UTIL_Phase_to_Neutral ;
			set_data[i++] = clsGlobal.gen.GEN_Phase_to_Neutral ;
			set_data[i++] = clsGlobal.gen.Phase ;
			clsTools.Word16_to_Bytes(clsGlobal.gen.target_gen_RPM, ref set_data[i], ref set_data[i+1]) ;
			i += 2 ;
			clsTools.Word16_to_Bytes(clsGlobal.gen.lowspeed_RPM, ref set_data[i], ref set_data[i+1]) ;
			i += 2 ;
			System.Threading.Thread.Sleep(50) ;
		}
		
		// Returns 1 if there is a user error
		private byte check_limit() {

			// Checks run in order and stop at the first failure, so Apply shows only one message.
			// The teeth counts use the 1 to 1000 range that the messages name.
			if(!clsGlobal.Tools.Limit_check_short(txtGenCFG1.Text, 1, 1000)) {
				MessageBox.Show("The range of 'Engine 1, flywheel teeth' is 1 - 1000 ", "Out of range", MessageBoxButtons.OK, MessageBoxIcon.Warning)  ;
				return(1) ;
			}
			if(!clsGlobal.Tools.Limit_check_short(txtGenCFG2.Text, 1, 1000)) {
				MessageBox.Show("The range of 'Engine 2, flywheel teeth' is 1 - 1000 ", "Out of range", MessageBoxButtons.OK, MessageBoxIcon.Warning)  ;
				return(1) ;
			}
			if(!clsGlobal.Tools.Limit_check_short(txtGenCFG3.Text, 1, 1000)) {
				MessageBox.Show("The range of 'Engine 3, flywheel teeth' is 1 - 1000 ", "Out of range", MessageBoxButtons.OK, MessageBoxIcon.Warning)  ;
				return(1) ;
			}
			// The CT ratios are only required to parse as ushort, which accepts 0 to 65535; for
			// example "70000" fails here.
			foreach(TextBox tb in new TextBox[] {txtGenCFG4, txtGenCFG5}) {
				try {
					ushort.Parse(tb.Text);
				} catch {
					MessageBox.Show("Expected an integer value.","Bad parameter", MessageBoxButtons.OK, MessageBoxIcon.Warning);
					return(1) ;
				}
			}
			// The RPM combos are only checked for being non-empty.
			if(comb_norm_RPM.Text == "") {
				MessageBox.Show("'60 Hertz RPM' is invalid", "Out of range", MessageBoxButtons.OK, MessageBoxIcon.Warning)  ;
				return(1) ;
			}
			if(comb_Lo_RPM.Text == "") {
				MessageBox.Show("'Quiet-Test RPM' is invalid", "Out of range", MessageBoxButtons.OK, MessageBoxIcon.Warning)  ;
				return(1) ;
			}

			return(0) ;
		}

		private void btnHelp_Click(object sender, System.EventArgs e) {
            System.Windows.Forms.Help.ShowHelp(this, helpProvider1.HelpNamespace);
        }

        /// <summary>
        /// Prints a report with only the Generator section flag set, then disposes the report form.
        /// </summary>
        private void print_this_form() {
            frmReports frmR = new frmReports();

            frmR.ReportSectionFlags.Generator = true;
            frmR.generate_report();
            frmR.Print_Report();

            frmR.Dispose();
        }

        private void btnPrint_Click(object sender, System.EventArgs e) {
            print_this_form();
        }

        /// <summary>
        /// KeyPreview is set, so releasing PrintScreen with no modifier prints from any control on
        /// the form.
        /// </summary>
        private void frmGeneratorCFG_KeyUp(object sender, System.Windows.Forms.KeyEventArgs e) {
            if ((e.KeyCode == Keys.PrintScreen) && !e.Alt && !e.Control && !e.Shift) {
                print_this_form();
                e.Handled = true;
            }
        }

		/// <summary>
		/// Checks all three teeth boxes whenever any one of them validates. Each failing box shows
		/// its own message and takes focus, and Cancel keeps focus from leaving.
		/// </summary>
		private void Integer_Validating(object sender, System.ComponentModel.CancelEventArgs e)
		{
			foreach(TextBox tb in new TextBox[] {txtGenCFG1, txtGenCFG2, txtGenCFG3})
			{
				try
				{
					ushort.Parse(tb.Text);
				}
				catch
				{
					e.Cancel = true ;
					MessageBox.Show("Expected an integer value.","Bad parameter", MessageBoxButtons.OK, MessageBoxIcon.Warning);
					tb.Focus();
				}
			}
		}

		/// <summary>
		/// Fires for user edits and for programmatic Text changes alike.
		/// </summary>
		private void Anything_Changed(object sender, System.EventArgs e)
		{
			btnApply.Enabled = true ;
		}

		/// <summary>
		/// Swallows key presses for users below security level 2.
		/// </summary>
		private void comb_readonly(object sender, System.Windows.Forms.KeyPressEventArgs e)
		{
			// Make the combos read only...
			if(clsGlobal.secu_level <2) {
				e.Handled = true ;
			}
		}

		// Remember, this event is fired before the key stroke gets acted upon thus we block it here.
		private void Security_warning(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			// Only keys pressed without Alt, Control or Shift trigger the warning, so combinations
			// pass. The key is marked handled only below level 2, and warning_msg shows only below
			// level 2.
			if(!(e.Alt | e.Control | e.Shift)) {
				warning_msg() ;
				if(clsGlobal.secu_level <2) {
					e.Handled = true ;
				}
			}
		}
		/// <summary>
		/// Mouse presses only warn; nothing here blocks them.
		/// </summary>
		private void Security_warning(object sender, System.Windows.Forms.MouseEventArgs e) {
			warning_msg() ;
		}

		private void warning_msg() {
			if(clsGlobal.secu_level <2) {
				MessageBox.Show(clsGlobal.Security_warning, "Security warning", MessageBoxButtons.OK, MessageBoxIcon.Warning)  ;
			}
		}

        /// <summary>
        /// Hides the phase row and shifts the rows below it up one slot. Each location is copied
        /// before that control is itself moved, so the statement order must be kept. For example,
        /// comb_Lo_RPM goes from y 252 to comb_norm_RPM's 222, and only then does comb_norm_RPM
        /// move to 191.
        /// </summary>
        private void init_form() {
            labPhase.Visible = false;
            comb_phase.Visible = false;

            lblLoRPM.Location = lblRPM.Location;

            comb_Lo_RPM.Location = comb_norm_RPM.Location;

            lblRPM.Location = lbl_gen_ct.Location;

            comb_norm_RPM.Location = txtGenCFG5.Location;

            lbl_gen_ct.Location = labPhase.Location;

            txtGenCFG5.Location = comb_phase.Location;
        }

        //change display (like in H panel)
        private void init_H_form()
        {
            // Hides the engine 2, engine 3 and utility CT rows, then packs the remaining rows
            // upward. As in init_form, each location is read before that control moves; for
            // example, lblLoRPM takes labPhase's y 159 before labPhase moves to 99.
            lbl_e2.Visible = false;
            txtGenCFG2.Visible = false;

            lbl_e3.Visible = false;
            txtGenCFG3.Visible = false;

            lbl_util_ct.Visible = false;
            txtGenCFG4.Visible = false;

            lblRPM.Location = lbl_util_ct.Location;
            comb_norm_RPM.Location = txtGenCFG4.Location;

            lblLoRPM.Location = labPhase.Location;
            comb_Lo_RPM.Location = comb_phase.Location;

            labPhase.Location = lbl_e3.Location;
            comb_phase.Location = txtGenCFG3.Location;

            lbl_gen_ct.Location = lbl_e2.Location;
            txtGenCFG5.Location = txtGenCFG2.Location;

            this.Height = H_FORM_HEIGHT;
            // Only this layout fills the phase combo, so it is the only one where a phase can be
            // chosen.
            comb_phase.Items.Add(single_phase_str);
            comb_phase.Items.Add(three_phase_str);
        }
    }
}
