/*
 * Shows the on/off state of each digital input channel of the current device over Modbus and
 * refreshes it on a 1200 ms timer. Construction builds the indicator labels in one of two layouts,
 * chosen by clsGlobal.isHPanel(): two columns with one indicator per channel, or one column with
 * processed and raw indicators side by side. When online, Load either starts polling at once or
 * first runs a clsReadIn pass that advances the progress bar and calls read_all when done. Each
 * poll sends a read request, subscribes a one-shot handler to the shared OnComm event and counts
 * it. The handler unsubscribes, waits, unpacks the reply bits into DI_res or DI_res_raw and
 * repaints; release_res uses the counts to drop pending subscriptions when the option changes or
 * the form closes.
 */
#region

using System;
using System.Windows.Forms;
using System.Threading;
using Calveria;

#endregion

namespace Calveria
{
    /// <summary>
    /// The timer's SynchronizingObject is this form, so each Elapsed tick, and the request it
    /// sends, runs on the UI thread.
    /// </summary>
    public class frmDIRes : Form
    {
        #region Constants

        /// <summary>
        /// Wait in Get_HUIO between sending its request and reading clsComm.Input; the other decode
        /// methods wait a literal 200 ms for the same purpose.
        /// </summary>
        private const byte DELAY_MS = 200;

        #endregion

        #region Fields

        /// <summary>
        /// Channel name labels, one per channel, created at runtime by init_form or init_H and
        /// added to panel1.
        /// </summary>
        public Label[] text_name;
        private Panel panel1;
        /// <summary>
        /// Indicators for DI_res; lab_color_raw shows DI_res_raw and is created only by init_H, so
        /// code using it must run only when bHpanel is set.
        /// </summary>
        public Label[] lab_color;
        public Label[] lab_color_raw;
        private ProgressBar progressBar1;
        private System.Timers.Timer timer1;
        private Button btnClose;
        private Button btnPrint;
        private GroupBox groupBox1;
        private RadioButton radProcessed;
        private RadioButton radRaw;
        private HelpProvider helpProvider1;
        private Button btnHelp;

        /// <summary>
        /// Register addresses looked up by name at the end of init_form: addr for processed
        /// results, addr_raw for raw bits.
        /// </summary>
        private uint addr;
        private uint addr_raw;
        private Label lbl_raw_value;
        private Label lbl_pro_value;
        /// <summary>
        /// Set once in init_form; it fixes both the layout and the decode and poll path for the
        /// life of the form.
        /// </summary>
        private bool bHpanel;

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;

        private int DI_max_count = clsGlobal.DI_CHANNEL_MAX;
        /// <summary>
        /// Per-channel states where any nonzero value means ON; each entry holds the masked bit
        /// itself (for example 0x20), not 0 or 1.
        /// </summary>
        private byte[] DI_res = new byte[32];
        private byte[] DI_res_raw = new byte[32];
        /// <summary>
        /// Count of OnComm subscriptions each request method has added and its handler has not yet
        /// removed; release_res unsubscribes that many.
        /// </summary>
        private byte res_count = 0, res_count_raw = 0, res_count_raw_H = 0;
        /// <summary>
        /// Nonzero means channel names are filled in at construction; a value of 1 also lets Load
        /// skip the clsReadIn pass.
        /// </summary>
        private byte DI_DisplayText_read = 0;
        /// <summary>
        /// In the H layout a toggle that alternates raw and processed polls on each tick; otherwise
        /// it mirrors the Raw radio button.
        /// </summary>
        private byte bRaw = 0;

        #endregion

        #region Initialization

        public frmDIRes()
        {
            InitializeComponent();
            init_form();
        }

        public frmDIRes(byte init_text)
        {
            InitializeComponent();
            // Must be stored before init_form runs, because init_form reads it to decide whether
            // to fill in the channel names.
            DI_DisplayText_read = init_text;
            init_form();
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
            this.panel1 = new System.Windows.Forms.Panel();
            this.lbl_raw_value = new System.Windows.Forms.Label();
            this.lbl_pro_value = new System.Windows.Forms.Label();
            this.btnHelp = new System.Windows.Forms.Button();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.radProcessed = new System.Windows.Forms.RadioButton();
            this.radRaw = new System.Windows.Forms.RadioButton();
            this.btnPrint = new System.Windows.Forms.Button();
            this.btnClose = new System.Windows.Forms.Button();
            this.progressBar1 = new System.Windows.Forms.ProgressBar();
            this.timer1 = new System.Timers.Timer();
            this.helpProvider1 = new System.Windows.Forms.HelpProvider();
            this.panel1.SuspendLayout();
            this.groupBox1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.timer1)).BeginInit();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right));
            this.panel1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panel1.Controls.Add(this.lbl_raw_value);
            this.panel1.Controls.Add(this.lbl_pro_value);
            this.panel1.Controls.Add(this.btnHelp);
            this.panel1.Controls.Add(this.groupBox1);
            this.panel1.Controls.Add(this.btnPrint);
            this.panel1.Controls.Add(this.btnClose);
            this.panel1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.panel1.Location = new System.Drawing.Point(16, 16);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(731, 537);
            this.panel1.TabIndex = 0;
            // 
            // lbl_raw_value
            // 
            this.lbl_raw_value.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lbl_raw_value.Location = new System.Drawing.Point(392, 8);
            this.lbl_raw_value.Name = "lbl_raw_value";
            this.lbl_raw_value.Size = new System.Drawing.Size(107, 16);
            this.lbl_raw_value.TabIndex = 12;
            this.lbl_raw_value.Text = "Raw Value";
            // 
            // lbl_pro_value
            // 
            this.lbl_pro_value.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lbl_pro_value.Location = new System.Drawing.Point(238, 8);
            this.lbl_pro_value.Name = "lbl_pro_value";
            this.lbl_pro_value.Size = new System.Drawing.Size(147, 16);
            this.lbl_pro_value.TabIndex = 11;
            this.lbl_pro_value.Text = "Processed Value";
            // 
            // btnHelp
            // 
            this.btnHelp.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnHelp.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnHelp.Location = new System.Drawing.Point(643, 497);
            this.btnHelp.Name = "btnHelp";
            this.btnHelp.Size = new System.Drawing.Size(80, 32);
            this.btnHelp.TabIndex = 9;
            this.btnHelp.Text = "&Help";
            this.btnHelp.Click += new System.EventHandler(this.btnHelp_Click);
            // 
            // groupBox1
            // 
            this.groupBox1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.groupBox1.Controls.Add(this.radProcessed);
            this.groupBox1.Controls.Add(this.radRaw);
            this.groupBox1.Location = new System.Drawing.Point(8, 489);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(360, 40);
            this.groupBox1.TabIndex = 8;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Display_option";
            // 
            // radProcessed
            // 
            this.radProcessed.Checked = true;
            this.radProcessed.Location = new System.Drawing.Point(200, 16);
            this.radProcessed.Name = "radProcessed";
            this.radProcessed.Size = new System.Drawing.Size(152, 16);
            this.radProcessed.TabIndex = 1;
            this.radProcessed.TabStop = true;
            this.radProcessed.Text = "Processed Value";
            this.radProcessed.CheckedChanged += new System.EventHandler(this.radProcessed_CheckedChanged);
            // 
            // radRaw
            // 
            this.radRaw.Location = new System.Drawing.Point(80, 16);
            this.radRaw.Name = "radRaw";
            this.radRaw.Size = new System.Drawing.Size(104, 16);
            this.radRaw.TabIndex = 0;
            this.radRaw.Text = "Raw Value";
            this.radRaw.CheckedChanged += new System.EventHandler(this.radRaw_CheckedChanged);
            // 
            // btnPrint
            // 
            this.btnPrint.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnPrint.Enabled = false;
            this.btnPrint.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnPrint.Location = new System.Drawing.Point(467, 497);
            this.btnPrint.Name = "btnPrint";
            this.btnPrint.Size = new System.Drawing.Size(80, 32);
            this.btnPrint.TabIndex = 7;
            this.btnPrint.Text = "&Print";
            this.btnPrint.Visible = false;
            this.btnPrint.Click += new System.EventHandler(this.btnPrint_Click);
            // 
            // btnClose
            // 
            this.btnClose.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnClose.Enabled = false;
            this.btnClose.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnClose.Location = new System.Drawing.Point(555, 497);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new System.Drawing.Size(80, 32);
            this.btnClose.TabIndex = 3;
            this.btnClose.Text = "&Close";
            this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
            // 
            // progressBar1
            // 
            this.progressBar1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.progressBar1.Location = new System.Drawing.Point(0, 557);
            this.progressBar1.Name = "progressBar1";
            this.progressBar1.Size = new System.Drawing.Size(763, 17);
            this.progressBar1.TabIndex = 1;
            // 
            // timer1
            // 
            this.timer1.Interval = 1200;
            this.timer1.SynchronizingObject = this;
            this.timer1.Elapsed += new System.Timers.ElapsedEventHandler(this.timer1_Elapsed);
            // 
            // frmDIRes
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(7, 15);
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(763, 574);
            this.Controls.Add(this.progressBar1);
            this.Controls.Add(this.panel1);
            this.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Name = "frmDIRes";
            this.helpProvider1.SetShowHelp(this, true);
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Diagnostics - Digital Input Channels";
            this.Load += new System.EventHandler(this.frmDIRes_Load);
            this.Closed += new System.EventHandler(this.frmDIRes_Closed);
            this.panel1.ResumeLayout(false);
            this.groupBox1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.timer1)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion

        private void init_form()
        {
            this.Icon = clsGlobal.main_form.Icon;
            this.helpProvider1.HelpNamespace = clsGlobal.AppexePath + "help/Diagnostics___Digital_Inputs.html";
            bHpanel = clsGlobal.isHPanel();

            // Layout is suspended while one or two labels per channel are added, then resumed
            // once.
            SuspendLayout();

            if (bHpanel)
            {
                init_H();
            }
            else
            {
                text_name = new Label[DI_max_count];
                for (int i = 0; i < DI_max_count; i++)
                {
                    // The column headers only make sense in the H layout; here they are hidden,
                    // repeatedly, inside the loop.
                    lbl_pro_value.Visible = false;
                    lbl_raw_value.Visible = false;
                    text_name[i] = new Label();
                    // First half of the channels goes in the left column, the rest in a right
                    // column whose rows restart at zero. With a count of 20, index 12 gets row 2,
                    // so y = 16 + 48 = 64; an odd count puts the extra channel on the right.
                    if (i < DI_max_count / 2)
                    {
                        text_name[i].Location = new System.Drawing.Point(16, 24 * i + 16);
                    }
                    else
                    {
                        text_name[i].Location = new System.Drawing.Point(316, 16 + 24 * (i - DI_max_count / 2));
                    }

                    text_name[i].Size = new System.Drawing.Size(112, 24);
                    text_name[i].AutoSize = true;
                    if (DI_DisplayText_read != 0)
                    {
                        // The arithmetic runs before the string concatenation, giving a 1-based
                        // number: a ChannelID equal to DI01 + 4 shows "5.  " followed by the
                        // display text.
                        text_name[i].Text = clsGlobal.DINonCachedArray[i].ChannelID - (int)DICHANNELS.DI01 + 1 + ".  " +
                                            clsGlobal.DINonCachedArray[i].DisplayText;

                    }
                    this.panel1.Controls.Add(text_name[i]);
                }
                lab_color = new Label[DI_max_count];
                for (int i = 0; i < DI_max_count; i++)
                {
                    lab_color[i] = new Label();
                    if (i < DI_max_count / 2)
                    {
                        lab_color[i].Location = new System.Drawing.Point(250, 24 * i + 16);
                    }
                    else
                    {
                        lab_color[i].Location = new System.Drawing.Point(550, 16 + 24 * (i - DI_max_count / 2));
                    }

                    lab_color[i].Size = new System.Drawing.Size(38, 14);
                    lab_color[i].TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
                    // Green matches the OFF colour used by update_display, so indicators look off
                    // until the first reply arrives.
                    lab_color[i].BackColor = System.Drawing.Color.Lime;
                    this.panel1.Controls.Add(lab_color[i]);
                }
            }

            ResumeLayout();

            // Both addresses are resolved after the labels exist and are reused by every later
            // poll.
            addr_raw = clsModbus.curraddr("DI_Raw_Bits");
            addr = clsModbus.curraddr("DI_Results");
        }

        private void init_H()
        {
            // The display option is hidden because the H layout alternates raw and processed polls
            // on its own.
            groupBox1.Visible = false;
            // Display channel text
            text_name = new Label[DI_max_count];
            for (int i = 0; i < DI_max_count; i++)
            {
                text_name[i] = new Label();
                // A single column starting at y = 32 leaves room for the header labels at y = 8.
                text_name[i].Location = new System.Drawing.Point(16, 24 * i + 32);
                text_name[i].Size = new System.Drawing.Size(112, 24);
                text_name[i].AutoSize = true;
                if (DI_DisplayText_read != 0)
                {
                    text_name[i].Text = clsGlobal.DINonCachedArray[i].ChannelID - (int)DICHANNELS.DI01 + 1 + ".  " +
                                        clsGlobal.DINonCachedArray[i].DisplayText;
                }
                this.panel1.Controls.Add(text_name[i]);
            }

            lab_color = new Label[DI_max_count];
            for (int i = 0; i < DI_max_count; i++)
            {
                lab_color[i] = new Label();
                lab_color[i].Location = new System.Drawing.Point(300, 24 * i + 32);
                lab_color[i].Size = new System.Drawing.Size(38, 14);
                lab_color[i].TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
                lab_color[i].BackColor = System.Drawing.Color.Lime;
                this.panel1.Controls.Add(lab_color[i]);
            }

            lab_color_raw = new Label[DI_max_count];
            for (int i = 0; i < DI_max_count; i++)
            {
                lab_color_raw[i] = new Label();
                // Raw indicators sit at x = 450, beside the processed ones at x = 300, under their
                // respective headers.
                lab_color_raw[i].Location = new System.Drawing.Point(450, 24 * i + 32);
                lab_color_raw[i].Size = new System.Drawing.Size(38, 14);
                lab_color_raw[i].TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
                lab_color_raw[i].BackColor = System.Drawing.Color.Lime;
                this.panel1.Controls.Add(lab_color_raw[i]);
            }
        }

        #endregion

        #region Form Events

        private void frmDIRes_Load(object sender, EventArgs e)
        {
            // Offline, only the channel names are shown; no request is sent and the timer stays
            // off.
            if (MainForm._set_offline != 1)
            {
                // When names are already available, polling starts at once; otherwise clsReadIn
                // reads them first.
                if (DI_DisplayText_read == 1 || clsGlobal.log_text_done == 1 || clsGlobal.log_text_only == 1)
                {
                    update_display_text();
                    GetDIRes();
                    timer1.Enabled = true;

                    btnPrint.Enabled = true;
                    btnClose.Enabled = true;
                }
                else
                {
                    // clsReadIn calls read_one as it goes and read_all at the end; polling begins
                    // only in read_all.
                    clsReadIn.NotifyDelegate read_all_notify = new clsReadIn.NotifyDelegate(read_all);
                    clsReadIn.NotifyOne read_one_notify = new clsReadIn.NotifyOne(read_one);
                    clsReadIn rd_in = new clsReadIn(read_all_notify, read_one_notify, (byte)LOOPBACK_DIAGNOSTIC_TYPE.DIGITAL_INPUT);
                    rd_in.Process();
                }
            }
            else
            {
                update_display_text();
                btnPrint.Enabled = true;
                btnClose.Enabled = true;
            }
        }

        private void GetDIRes()
        {
            /* frames request */
            clsGlobal.Modbus_comm.verReadWrite(clsGlobal.curSID, addr, 4, (byte)MODBUS_REQ_TYPE.READ_RES, new byte[0]);
            // Each call adds one subscription and bumps res_count, so release_res can remove it if
            // no reply arrives.
            clsGlobal.Modbus_comm.clsComm.OnComm += new EventHandler(this.clsComm_DI_res);
            res_count++;
        }

        private void GetDIRes_Raw()
        {
            /* frames request */
            clsGlobal.Modbus_comm.verReadWrite(clsGlobal.curSID, addr_raw, 4, (byte)MODBUS_REQ_TYPE.READ_RES, new byte[0]);
            clsGlobal.Modbus_comm.clsComm.OnComm += new EventHandler(this.clsComm_DI_Raw_res);
            res_count_raw++;
        }

        private void read_one()
        {
            // Progress stops at 90 so that 100 is set only by read_all.
            if (progressBar1.Value < 90)
                progressBar1.Value += 10;
        }

        private void read_all()
        {
            progressBar1.Value = 100;

            update_display_text();
            GetDIRes();

            progressBar1.Visible = false;

            btnClose.Enabled = true;
            btnPrint.Enabled = true;
            timer1.Enabled = true;
        }

        private void clsComm_DI_res(object sender, EventArgs e)
        {
            // A new delegate for the same target and method compares equal, so this removes one of
            // the form's matching subscriptions.
            clsGlobal.Modbus_comm.clsComm.OnComm -= new EventHandler(this.clsComm_DI_res);
            res_count--;

            // The H layout decodes 11 processed channels from two reply bytes; the other layout
            // decodes 32 from four bytes.
            if (bHpanel)
            {
                update_res_H();
            }
            else
            {
                update_res();
            }

            update_display();
        }

        private void clsComm_DI_Raw_res(object sender, EventArgs e)
        {
            clsGlobal.Modbus_comm.clsComm.OnComm -= new EventHandler(this.clsComm_DI_Raw_res);
            res_count_raw--;
            update_res_raw();
            update_display();
        }

        private void Get_HUIO()
        {
            // This local hides the addr field; the read is synchronous, so the reply is taken from
            // Input after a fixed wait instead of through OnComm.
            uint addr = clsModbus.curraddr("DI_HUIO_Raw_Bits");
            clsGlobal.Modbus_comm.verReadWrite(clsGlobal.curSID, addr, 12, (byte)MODBUS_REQ_TYPE.READ_RES, new byte[0]);
            Thread.Sleep(DELAY_MS);

            byte[] resp = (byte[])clsGlobal.Modbus_comm.clsComm.Input;
            if (clsGlobal.Modbus_comm.IsValidResp(resp, clsGlobal.curSID) == 0)
            {
                int k = 0;
                // Raw bits come from resp[3..4] and processed bits from resp[11..12], filling
                // channels 11 to 26. Example i = 9: k = 1, remain = 1, mask 0x40, so
                // DI_res_raw[20] = resp[4] & 0x40 and DI_res[20] = resp[12] & 0x40.
                for (int i = 0; i < 16; i++)
                {
                    k = i / 8;
                    int remain = i % 8;
                    DI_res_raw[11 + i] = (byte)((int)resp[3 + k] & (1 << (7 - remain)));
                    DI_res[11 + i] = (byte)((int)resp[11 + k] & (1 << (7 - remain)));
                }
            }
        }

        private void update_res_raw()
        {
            int n = 0;
            Thread.Sleep(200);

            byte[] resp = (byte[])clsGlobal.Modbus_comm.clsComm.Input;
            if (clsGlobal.Modbus_comm.IsValidResp(resp, clsGlobal.curSID) == 0)
            {
                // Raw bits are unpacked into DI_res, so the single lab_color column shows them;
                // four bytes from resp[5] cover 32 channels, most significant bit first, e.g.
                // resp[6] & 0x80 goes to DI_res[8].
                for (int i = 0; i < 4; i++)
                {
                    n = i * 8;
                    DI_res[n + 0] = (byte)((int)resp[5 + i] & 0x80);
                    DI_res[n + 1] = (byte)((int)resp[5 + i] & 0x40);
                    DI_res[n + 2] = (byte)((int)resp[5 + i] & 0x20);
                    DI_res[n + 3] = (byte)((int)resp[5 + i] & 0x10);
                    DI_res[n + 4] = (byte)((int)resp[5 + i] & 0x08);
                    DI_res[n + 5] = (byte)((int)resp[5 + i] & 0x04);
                    DI_res[n + 6] = (byte)((int)resp[5 + i] & 0x02);
                    DI_res[n + 7] = (byte)((int)resp[5 + i] & 0x01);
                }
            }
        }

        private void update_res()
        {
            int n = 0;
            Thread.Sleep(200);

            byte[] resp = (byte[])clsGlobal.Modbus_comm.clsComm.Input;
            if (clsGlobal.Modbus_comm.IsValidResp(resp, clsGlobal.curSID) == 0)
            {
                // Byte resp[3 + i] feeds channels 8i to 8i + 7, most significant bit first:
                // resp[3] = 0xA0 gives DI_res[0] = 0x80, DI_res[2] = 0x20 and zero for channels 1
                // and 3 to 7.
                for (int i = 0; i < 4; i++)
                {
                    n = i * 8;
                    DI_res[n + 0] = (byte)((int)resp[3 + i] & 0x80);
                    DI_res[n + 1] = (byte)((int)resp[3 + i] & 0x40);
                    DI_res[n + 2] = (byte)((int)resp[3 + i] & 0x20);
                    DI_res[n + 3] = (byte)((int)resp[3 + i] & 0x10);
                    DI_res[n + 4] = (byte)((int)resp[3 + i] & 0x08);
                    DI_res[n + 5] = (byte)((int)resp[3 + i] & 0x04);
                    DI_res[n + 6] = (byte)((int)resp[3 + i] & 0x02);
                    DI_res[n + 7] = (byte)((int)resp[3 + i] & 0x01);
                }
            }
        }

        private void update_res_H()
        {
            Thread.Sleep(200);

            byte[] resp = (byte[])clsGlobal.Modbus_comm.clsComm.Input;

            if (clsGlobal.Modbus_comm.IsValidResp(resp, clsGlobal.curSID) == 0)
            {
                // Channels 0 to 7 come from resp[3], most significant bit first.
                DI_res[0] = (byte)((int)resp[3] & (1 << 7));
                DI_res[1] = (byte)((int)resp[3] & (1 << 6));
                DI_res[2] = (byte)((int)resp[3] & (1 << 5));
                DI_res[3] = (byte)((int)resp[3] & (1 << 4));
                DI_res[4] = (byte)((int)resp[3] & (1 << 3));
                DI_res[5] = (byte)((int)resp[3] & (1 << 2));
                DI_res[6] = (byte)((int)resp[3] & (1 << 1));
                DI_res[7] = (byte)((int)resp[3] & (1 << 0));

                // Channels 8 to 10 use bits 1, 2 and 0 of resp[5] in that order; entries from 11
                // up keep the values Get_HUIO last wrote.
                DI_res[8] = (byte)((int)resp[5] & (1 << 1));
                DI_res[9] = (byte)((int)resp[5] & (1 << 2));
                DI_res[10] = (byte)((int)resp[5] & (1 << 0));
            }
        }

        private void update_display_text()
        {
            // Requires text_name to be built already; it overwrites any names set at construction.
            for (int i = 0; i < DI_max_count; i++)
            {
                text_name[i].Text = clsGlobal.DINonCachedArray[i].ChannelID - (int)DICHANNELS.DI01 + 1 + ".  " +
                                    clsGlobal.DINonCachedArray[i].DisplayText;
            }
        }

        private void update_display()
        {
            for (int i = 0; i < DI_max_count; i++)
            {
                // Zero shows green OFF; any masked bit shows red ON.
                if (DI_res[i] == 0)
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

            // Ticks alternate, starting with processed because bRaw starts at 0, so in the H
            // layout each kind refreshes every second tick, about every 2400 ms.
            if (bHpanel)
            {
                if (bRaw == 1)
                {
                    bRaw = 0;
                    GetDIRes_Raw_H();
                }
                else
                {
                    bRaw = 1;
                    GetDIRes();
                }
            }
            else
            {
                // Here bRaw is only read; it changes only through the radio buttons.
                if (bRaw == 1)
                {
                    GetDIRes_Raw();
                }
                else
                {
                    GetDIRes();
                }
            }
        }

        private void release_res()
        {
            // One removal per outstanding request of each kind.
            if (res_count != 0)
            {
                for (int i = 0; i < res_count; i++)
                    clsGlobal.Modbus_comm.clsComm.OnComm -= new EventHandler(this.clsComm_DI_res);
            }

            if (res_count_raw != 0)
            {
                for (int i = 0; i < res_count_raw; i++)
                    clsGlobal.Modbus_comm.clsComm.OnComm -= new EventHandler(this.clsComm_DI_Raw_res);
            }

            if (res_count_raw_H != 0)
            {
                for (int i = 0; i < res_count_raw_H; i++)
                    clsGlobal.Modbus_comm.clsComm.OnComm -= new EventHandler(this.clsComm_DI_Raw_res_H);
            }
        }

        private void frmDIRes_Closed(object sender, EventArgs e)
        {
            // The timer is stopped first so that no tick can add a subscription after release_res
            // has run.
            timer1.Enabled = false;
            release_res();
            timer1.Dispose();
        }

        private void btnClose_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private void radRaw_CheckedChanged(object sender, EventArgs e)
        {
            // Moving the selection raises CheckedChanged on both radio buttons, so this release
            // and the bRaw update run twice, with the same result.
            release_res();

            if (this.radRaw.Checked == true)
            {
                bRaw = 1;
            }
            else
            {
                bRaw = 0;
            }
        }

        private void radProcessed_CheckedChanged(object sender, EventArgs e)
        {
            release_res();

            if (this.radRaw.Checked == true)
            {
                bRaw = 1;
            }
            else
            {
                bRaw = 0;
            }
        }

        private void btnHelp_Click(object sender, EventArgs e)
        {
            Help.ShowHelp(this, this.helpProvider1.HelpNamespace);
        }

        private void btnPrint_Click(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Same request as GetDIRes_Raw but tracked with its own handler and counter so release_res
        /// can remove it separately.
        /// </summary>
        private void GetDIRes_Raw_H()
        {
            /* frames request */
            clsGlobal.Modbus_comm.verReadWrite(clsGlobal.curSID, addr_raw, 4, (byte)MODBUS_REQ_TYPE.READ_RES, new byte[0]);
            clsGlobal.Modbus_comm.clsComm.OnComm += new EventHandler(this.clsComm_DI_Raw_res_H);
            res_count_raw_H++;
        }

        private void clsComm_DI_Raw_res_H(object sender, EventArgs e)
        {
            clsGlobal.Modbus_comm.clsComm.OnComm -= new EventHandler(this.clsComm_DI_Raw_res_H);
            res_count_raw_H--;
            // Raw channels 0 to 10 are decoded first; Get_HUIO then sends a second, synchronous
            // request for channels 11 to 26 and refreshes both arrays, and only the raw column is
            // repainted.
            update_res_raw_H();
            Get_HUIO();
            update_display_H();
        }

        private void update_res_raw_H()
        {
            int n = 0;
            int idx = 5;
            Thread.Sleep(200);

            byte[] resp = (byte[])clsGlobal.Modbus_comm.clsComm.Input;
            if (clsGlobal.Modbus_comm.IsValidResp(resp, clsGlobal.curSID) == 0)
            {
                // With idx = 5 the bits come from resp[5] here and resp[7] below, mirroring the
                // layout update_res_H reads at resp[3] and resp[5].
                DI_res_raw[n + 0] = (byte)((int)resp[idx] & (1 << 7));
                DI_res_raw[n + 1] = (byte)((int)resp[idx] & (1 << 6));
                DI_res_raw[n + 2] = (byte)((int)resp[idx] & (1 << 5));
                DI_res_raw[n + 3] = (byte)((int)resp[idx] & (1 << 4));
                DI_res_raw[n + 4] = (byte)((int)resp[idx] & (1 << 3));
                DI_res_raw[n + 5] = (byte)((int)resp[idx] & (1 << 2));
                DI_res_raw[n + 6] = (byte)((int)resp[idx] & (1 << 1));
                DI_res_raw[n + 7] = (byte)((int)resp[idx] & (1 << 0));

                // Channels 8 to 10 again use bits 1, 2 and 0 in that order.
                DI_res_raw[n + 8] = (byte)((int)resp[idx + 2] & (1 << 1));
                DI_res_raw[n + 9] = (byte)((int)resp[idx + 2] & (1 << 2));
                DI_res_raw[n + 10] = (byte)((int)resp[idx + 2] & (1 << 0));
            }
        }

        private void update_display_H()
        {
            for (int i = 0; i < DI_max_count; i++)
            {
                // Only the raw column is repainted; the processed column updates on the alternate
                // tick through update_display.
                if (DI_res_raw[i] == 0)
                {
                    lab_color_raw[i].BackColor = System.Drawing.Color.Lime;
                    lab_color_raw[i].Text = "OFF";
                }
                else
                {
                    lab_color_raw[i].BackColor = System.Drawing.Color.Red;
                    lab_color_raw[i].Text = "ON";
                }
            }
        }

        #endregion
    }
}
