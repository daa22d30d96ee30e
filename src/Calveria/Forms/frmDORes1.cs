#region

using System;
using System.Windows.Forms;
using System.Threading;

#endregion

namespace Calveria
{
    /// <summary>
    /// Diagnostics - Digital Output Functions: the ON/OFF state of every output function (DO_Results).
    /// </summary>
    public class frmDORes1 : Form
    {
        #region Fields

        public Label[] text_name;
        public Label[] lab_color;
        private Panel panel1;
        private ProgressBar progressBar1;
        private System.Timers.Timer timer1;
        private Button btnClose;
        private Button btnHelp;
        private HelpProvider helpProvider1;

        private uint addr;
        private int DO_max_count = clsGlobal.DO_CHANNEL_MAX;
        private byte[] DO_res = new byte[128];
        private byte res_count = 0;
        private byte DO_DisplayText_read = 0;
        private bool form_closed = false;

        #endregion

        #region Initialization

        public frmDORes1(byte init_text)
        {
            InitializeComponent();
            DO_DisplayText_read = init_text;
            init_form();
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.panel1 = new System.Windows.Forms.Panel();
            this.btnHelp = new System.Windows.Forms.Button();
            this.btnClose = new System.Windows.Forms.Button();
            this.progressBar1 = new System.Windows.Forms.ProgressBar();
            this.timer1 = new System.Timers.Timer();
            this.helpProvider1 = new System.Windows.Forms.HelpProvider();
            ((System.ComponentModel.ISupportInitialize)(this.timer1)).BeginInit();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right));
            this.panel1.AutoScroll = true;
            this.panel1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panel1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.panel1.Location = new System.Drawing.Point(16, 16);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(731, 473);
            this.panel1.TabIndex = 0;
            // 
            // btnHelp
            // 
            this.btnHelp.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnHelp.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnHelp.Location = new System.Drawing.Point(667, 505);
            this.btnHelp.Name = "btnHelp";
            this.btnHelp.Size = new System.Drawing.Size(80, 32);
            this.btnHelp.TabIndex = 2;
            this.btnHelp.Text = "&Help";
            this.btnHelp.Click += new System.EventHandler(this.btnHelp_Click);
            // 
            // btnClose
            // 
            this.btnClose.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnClose.Enabled = false;
            this.btnClose.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnClose.Location = new System.Drawing.Point(579, 505);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new System.Drawing.Size(80, 32);
            this.btnClose.TabIndex = 1;
            this.btnClose.Text = "&Close";
            this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
            // 
            // progressBar1
            // 
            this.progressBar1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.progressBar1.Location = new System.Drawing.Point(0, 557);
            this.progressBar1.Name = "progressBar1";
            this.progressBar1.Size = new System.Drawing.Size(763, 17);
            this.progressBar1.TabIndex = 3;
            // 
            // timer1
            // 
            this.timer1.Interval = 1200;
            this.timer1.SynchronizingObject = this;
            this.timer1.Elapsed += new System.Timers.ElapsedEventHandler(this.timer1_Elapsed);
            // 
            // frmDORes1
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(7, 15);
            this.ClientSize = new System.Drawing.Size(763, 574);
            this.Controls.Add(this.progressBar1);
            this.Controls.Add(this.btnClose);
            this.Controls.Add(this.btnHelp);
            this.Controls.Add(this.panel1);
            this.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmDORes1";
            this.helpProvider1.SetShowHelp(this, true);
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Diagnostics - Digital Output Functions";
            this.Load += new System.EventHandler(this.frmDORes1_Load);
            this.Closed += new System.EventHandler(this.frmDORes1_Closed);
            ((System.ComponentModel.ISupportInitialize)(this.timer1)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion

        private void init_form()
        {
            this.Icon = clsGlobal.main_form.Icon;
            this.helpProvider1.HelpNamespace = clsGlobal.AppexePath + "help/Diagnostics___Digital_Outputs.html";

            SuspendLayout();
            text_name = new Label[DO_max_count];
            lab_color = new Label[DO_max_count];
            for (int i = 0; i < DO_max_count; i++)
            {
                int x = (i < DO_max_count / 2) ? 0 : 350;
                int y = 16 + 24 * (i % (DO_max_count / 2));

                text_name[i] = new Label();
                text_name[i].Location = new System.Drawing.Point(x + 16, y);
                text_name[i].Size = new System.Drawing.Size(112, 24);
                text_name[i].AutoSize = true;
                if (DO_DisplayText_read != 0)
                {
                    text_name[i].Text = (i + 1) + ". " + clsGlobal.DONonCachedArray[i].DisplayText;
                }
                this.panel1.Controls.Add(text_name[i]);

                lab_color[i] = new Label();
                lab_color[i].Location = new System.Drawing.Point(x + 280, y);
                lab_color[i].Size = new System.Drawing.Size(38, 14);
                lab_color[i].TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
                lab_color[i].BackColor = System.Drawing.Color.Lime;
                this.panel1.Controls.Add(lab_color[i]);
            }
            ResumeLayout();

            addr = clsModbus.curraddr("DO_Results");
        }

        #endregion

        #region Form Events

        private void frmDORes1_Load(object sender, EventArgs e)
        {
            if (MainForm._set_offline != 1)
            {
                if (DO_DisplayText_read == 1 || clsGlobal.log_text_done == 1 || clsGlobal.log_text_only == 1)
                {
                    read_all();
                }
                else
                {
                    clsReadDOCFG rd_out = new clsReadDOCFG(new clsReadDOCFG.NotifyDelegate(read_one),
                                                           new clsReadDOCFG.Finish_DO(read_all),
                                                           new clsReadDOCFG.timeout(read_timeout),
                                                           (byte)LOOPBACK_DIAGNOSTIC_TYPE.DIGITAL_OUTPUT);
                    rd_out.Request_DO_CFG_NCA();
                }
            }
            else
            {
                update_display_text();
                btnClose.Enabled = true;
            }
        }

        private void GetDORes()
        {
            /* frames request */
            clsGlobal.Modbus_comm.verReadWrite(clsGlobal.curSID, addr, 16, (byte)MODBUS_REQ_TYPE.READ_RES, new byte[0]);
            clsGlobal.Modbus_comm.clsComm.OnComm += new EventHandler(this.clsComm_DO_res);
            res_count++;
        }

        private void read_one()
        {
            if (progressBar1.Value < 98)
                progressBar1.Value += 2;
        }

        private void read_all()
        {
            if (form_closed)
                return;

            progressBar1.Value = 100;

            update_display_text();
            GetDORes();

            progressBar1.Visible = false;

            btnClose.Enabled = true;
            timer1.Enabled = true;
        }

        // the texts could not be read: raised on the reader's timer thread
        private void read_timeout()
        {
            BeginInvoke(new MethodInvoker(delegate { btnClose.Enabled = true; }));
        }

        private void clsComm_DO_res(object sender, EventArgs e)
        {
            clsGlobal.Modbus_comm.clsComm.OnComm -= new EventHandler(this.clsComm_DO_res);
            res_count--;

            update_res();
            update_display();
        }

        private void update_res()
        {
            Thread.Sleep(clsGlobal.delay_test);

            byte[] resp = (byte[])clsGlobal.Modbus_comm.clsComm.Input;
            if (clsGlobal.Modbus_comm.IsValidResp(resp, clsGlobal.curSID) == 0)
            {
                for (int i = 0; i < DO_max_count; i++)
                {
                    DO_res[i] = (byte)((int)resp[3 + i / 8] & (0x80 >> (i % 8)));
                }
            }
        }

        private void update_display_text()
        {
            for (int i = 0; i < DO_max_count; i++)
            {
                text_name[i].Text = (i + 1) + ". " + clsGlobal.DONonCachedArray[i].DisplayText;
            }
        }

        private void update_display()
        {
            for (int i = 0; i < DO_max_count; i++)
            {
                if (DO_res[i] == 0)
                {
                    lab_color[i].BackColor = System.Drawing.Color.Lime;
                    lab_color[i].Text = "OFF";
                }
                else
                {
                    lab_color[i].BackColor = System.Drawing.Color.Red;
                    lab_color[i].Text = "ON";
                }
            }
        }

        private void timer1_Elapsed(Object sender, System.Timers.ElapsedEventArgs e)
        {
            clsGlobal.Tools.setting_timer(0);
            GetDORes();
        }

        private void release_res()
        {
            for (int i = 0; i < res_count; i++)
                clsGlobal.Modbus_comm.clsComm.OnComm -= new EventHandler(this.clsComm_DO_res);
        }

        private void frmDORes1_Closed(object sender, EventArgs e)
        {
            form_closed = true;
            timer1.Enabled = false;
            release_res();
            timer1.Dispose();
        }

        private void btnClose_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private void btnHelp_Click(object sender, EventArgs e)
        {
            Help.ShowHelp(this, this.helpProvider1.HelpNamespace);
        }

        #endregion
    }
}
