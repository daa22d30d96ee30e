/*
 * Shows 32 digital output channels as a two-column grid of numbered name labels, each with a
 * coloured OFF/ON marker, and refreshes them from the device over Modbus. The constructor builds
 * the labels and picks channel names by clsGlobal.panelType. On load, and on every 800 ms timer
 * tick while connected, Get_Raw_output sends a read for "DO_Raw_Bits" and subscribes
 * clsComm_DO_Raw_res to the comm object's OnComm event. That handler unsubscribes, unpacks the
 * reply bits into DO_raw_res, adds a second HUIO read when present, then repaints the markers.
 * res_count_raw counts subscriptions still attached so that closing the form can detach them.
 */
namespace Calveria
{
    using System;
    using System.Drawing;
    using System.Windows.Forms;

    /// <summary>
    /// This form is used to show the digital output channels.
    /// </summary> 
    public class frmDORaw : System.Windows.Forms.Form
    {
        /// <summary>
        /// Sets the size of both label arrays and the bound of every loop; DO_raw_res and the name
        /// tables are fixed at 32 entries, so raising this needs them enlarged too.
        /// </summary>
        private byte DO_raw_max_count = 32;//total number of digital output
        /// <summary>
        /// Goes up by one per request subscription and down by one per handled reply, so it equals
        /// the number of OnComm subscriptions still attached.
        /// </summary>
        private byte res_count_raw = 0;//0: no response, any other count: the count of response
        public System.Windows.Forms.Label[] text_name;//if no channel, this is blank
        public System.Windows.Forms.Label[] lab_color;//lime: off, red: on
        /// <summary>
        /// Index i holds channel i+1 as 0 or 1 from bit unpacking; a reply that fails validation
        /// leaves it untouched, so it keeps the last good states.
        /// </summary>
        private byte[] DO_raw_res = new byte[32];//output latched channel result, the final value of this array determines the color
        /// <summary>
        /// Index i names channel i+1; the last 16 entries cover four groups of four outputs, the
        /// same 16 channels (indices 16-31) that Get_Raw_output_HUIO fills.
        /// </summary>
        public string[] DO_HUIO_str = new string[]{
                                                   "STARTER RELAY ON",
                                                   "FUEL RELAY ON",
                                                   "FAULT RELAY",
                                                   "USER ASSIGNED 04",
                                                   "USER ASSIGNED 05",
                                                   "USER ASSIGNED 06",
                                                   "USER ASSIGNED 07",
                                                   "USER ASSIGNED 08",
                                                   "USER ASSIGNED 09",
                                                   "Watch Dog Toggle", 
                                                   "Throttle Driver PWM", 
                                                   "PreHeat RelayOn ", 
                                                   "Air/Fuel Ratio PWM", 
                                                   "AVR GateTrigger A",
                                                   "Fault LED",
                                                   "Not In Auto LED",
                                                   "HUIO 1, output 1",
                                                   "HUIO 1, output 2",
                                                   "HUIO 1, output 3",
                                                   "HUIO 1, output 4",
                                                   "HUIO 2, output 1",
                                                   "HUIO 2, output 2",
                                                   "HUIO 2, output 3",
                                                   "HUIO 2, output 4",
                                                   "HUIO 3, output 1",
                                                   "HUIO 3, output 2",
                                                   "HUIO 3, output 3",
                                                   "HUIO 3, output 4",
                                                   "HUIO 4, output 1",
                                                   "HUIO 4, output 2",
                                                   "HUIO 4, output 3",
                                                   "HUIO 4, output 4"
                                               };
        /// <summary>
        /// Names used for panel type 9 when clsGlobal.HasHUIO() is false.
        /// </summary>
        public string[] DO_Raw_HPanel_str = new string[]{
            "STARTER RELAY ON",
            "FUEL RELAY ON",
            "FAULT RELAY",
            "USER ASSIGNED 04",
            "USER ASSIGNED 05",
            "USER ASSIGNED 06",
            "USER ASSIGNED 07",
            "USER ASSIGNED 08",
            "USER ASSIGNED 09",
            "FAULT LED ON (Display)",
            "A/D MUX SELECT 0 (internal)",
            "A/D MUX SELECT 1 (internal)",
            "A/D MUX SELECT 2 (internal)",
            "NOT IN AUTO LED ON (Display)",
            "NOT AVAILABLE",
            "NOT AVAILABLE",
            "NOT AVAILABLE",
            "NOT AVAILABLE",
            "OVERSPD CIRC RESET (internal)",
            "BACKLIGHT (Display)",
            "DISPLAY ENABLE 2 (Display)",
            "DISPLAY ENABLE 1 (Display)",
            "DISPLAY REG SELECT  (Display)",
            "DISPLAY READ/WRITE  (Display)",
            "PREHEAT RELAY ON",
            "AIR/FUEL RATIO PWM",
            "RS485 DIRECTION (internal)",
            "THROTTLE DRIVER PWM",
            "RESERVED",
            "WATCHDOG TOGGLE (internal)",
            "AVR GATE TRIGGER A",
            "AVR GATE TRIGGER B"
                                      };
        /*Exciter as bifuel control panel section*/
        private string[] DO_Raw_Bifuel_str = new string[]{
                "STARTER RELAY ON",
                "FUEL RELAY ON",
                "FAULT RELAY",
                "PREHEAT RELAY ON",
                "KNOCK ENGINE MODEL SELECT",
                "GAS RELAY ON",
                "AUTO LED ON",
                "KNOCK CALIBRATE REQUEST",
                "FAULT LED ON",
                "CAC FAN RELAY ON",
                "CLOSE UTILITY SWITCH #2",
                "OPEN GENERATOR SWITCH",
                "OPEN UTILITY SWITCH",
                "CLOSE GENERATOR SWITCH #1",
                "CLOSE UTILITY SWITCH #1",
                "CLOSE GENERATOR SWITCH #2",
                "USER ASSIGNED 17",
                "OPEN CAC BYPASS VALVE",
                "CLOSE CAC BYPASS VALVE",
                "USER ASSIGNED 20",
                "USER ASSIGNED 21",
                "USER ASSIGNED 22",
                "USER ASSIGNED 23",
                "USER ASSIGNED 24",
                "PWM 5 OUTPUT",
                "PWM 6 OUTPUT",
                "MCB UV TRIP",
                "THROTTLE 1 ENABLE",
                "THROTTLE 2 ENABLE",
                "WATCHDOG TOGGLE",
                "RESERVED",
                "RESERVED"
                                                    };
        /// <summary>
        /// Names used for panel types 0-2, and for types 3-5 when MainForm._current_sub_slave is
        /// above zero.
        /// </summary>
        private string[] DO_Raw_EC_str = new string[]{
            "START RELAY ON",
            "FUEL RELAY ON",
            "FAULT RELAY ON",
            "PREHEAT RELAY ON",
            "USER ASSIGNED 05",
            "USER ASSIGNED 06",
            "AUTO LED ON",
            "USER ASSIGNED 08",
            "FAULT LED ON",
            "USER ASSIGNED 10",
            "CLOSE UTILITY SWITCH #2",
            "OPEN GENERATOR SWITCH",
            "OPEN UTILITY SWITCH",
            "CLOSE GENERATOR SWITCH #1",
            "CLOSE UTILITY SWITCH #1",
            "CLOSE GENERATOR SWITCH #2",
            "USER ASSIGNED 17",
            "OPEN CAC BYPASS VALVE",
            "CLOSE CAC BYPASS VALVE",
            "USER ASSIGNED 20",
            "USER ASSIGNED 21",
            "USER ASSIGNED 22",
            "USER ASSIGNED 23",
            "USER ASSIGNED 24",
            "PWM 5 OUTPUT",
            "PWM 6 OUTPUT",
            "MCB UV TRIP",
            "THROTTLE 1 ENABLE",
            "THROTTLE 2 ENABLE",
            "WATCHDOG TOGGLE",
            "RESERVED",
            "RESERVED"
                                      };
        /// <summary>
        /// Names used for panel types 3-5 when MainForm._current_sub_slave is zero.
        /// </summary>
        private string[] DO_Raw_PM_str = new string[]{
            "USER ASSIGNED 01",
            "USER ASSIGNED 02",
            "FAULT RELAY ON",
            "USER ASSIGNED 04",
            "USER ASSIGNED 05",
            "USER ASSIGNED 06",
            "AUTO LED ON",
            "USER ASSIGNED 08",
            "FAULT LED ON",
            "USER ASSIGNED 10",
            "USER ASSIGNED 11",
            "USER ASSIGNED 12",
            "USER ASSIGNED 13",
            "USER ASSIGNED 14",
            "USER ASSIGNED 15",
            "USER ASSIGNED 16",
            "LOAD SHED 0",
            "LOAD SHED 1",
            "LOAD SHED 2",
            "ATS 0",
            "ATS 1",
            "ATS 2",
            "ALL RUNNING",
            "EXERCISE WITH TRANSFER",
            "PWM 5 OUTPUT",
            "PWM 6 OUTPUT",
            "MCB UV TRIP",
            "THROTTLE 1 ENABLE",
            "THROTTLE 2 ENABLE",
            "WATCHDOG TOGGLE",
            "RESERVED",
            "RESERVED"
                                        };
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Button btnPrint;
        private System.Windows.Forms.Button btnClose;
        private System.Windows.Forms.Timer timer1;
        /// <summary>
        ///    Required designer variable.
        /// </summary>
        private System.Windows.Forms.Button btnHelp;
        /// <summary>
        /// Owns timer1, so Dispose releases the timer through this container.
        /// </summary>
        private System.ComponentModel.IContainer components;
        /// <summary>
        /// HelpNamespace is filled in init_form and read back by btnHelp_Click.
        /// </summary>
        private HelpProvider helpProvider1;
        /// <summary>
        /// Initialize output channel labels and form items
        /// </summary>     
        public frmDORaw()
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
            // Must run after InitializeComponent, because it adds labels to panel1 and sets
            // helpProvider1, and neither exists before.
            init_form();
        }
        /// <summary>
        /// Initialize output channel labels and form items
        /// </summary> 
        private void init_form()
        {
            // Takes the icon from the main form, so clsGlobal.main_form must already be set when
            // this form is built.
            this.Icon = clsGlobal.main_form.Icon;
            // Help page path is built from the application folder and opened later by the Help
            // button.
            this.helpProvider1.HelpNamespace = clsGlobal.AppexePath + "help/Diagnostics___Digital_Outputs.html";
            text_name = new Label[DO_raw_max_count];
            // The first 16 names go in a left column at x=16 and the rest in a right column at
            // x=316, with y=16+24*row; for i=20 the row is 4, giving (316, 112).
            for (int i = 0; i < DO_raw_max_count; i++)
            {
                text_name[i] = new Label();
                if (i < DO_raw_max_count / 2)
                    text_name[i].Location = new System.Drawing.Point(16, 24 * i + 16);
                else
                    text_name[i].Location = new System.Drawing.Point(316, 16 + 24 * (i - DO_raw_max_count / 2));
                text_name[i].Size = new System.Drawing.Size(112, 24);
                text_name[i].AutoSize = true;
                // One-based prefix, e.g. i=0 gives "1. "; if panelType is outside 0-9 no case
                // matches and the label shows only this number.
                text_name[i].Text = (i + 1).ToString() + ". ";

                switch(clsGlobal.panelType)
                {
                    case 0:
                    case 1:
                    case 2:
                        text_name[i].Text += DO_Raw_EC_str[i];
                        break;
                    case 3:
                    case 4:
                    case 5:
                        // For panel types 3-5 a sub slave above zero gets the EC names; otherwise
                        // the PM names are used.
                        if (MainForm._current_sub_slave > 0)
                            text_name[i].Text += DO_Raw_EC_str[i];
                        else
                            text_name[i].Text += DO_Raw_PM_str[i];
                        break;
                    /*Exciter as bifuel control panel section*/
                    case 6:
                    case 7:
                    case 8:
                        text_name[i].Text += this.DO_Raw_Bifuel_str[i];
                        break;
                    case 9:
                        // With HUIO present, names come from clsGlobal.DO_CH_Array, which must
                        // hold at least 32 entries.
                        if (clsGlobal.HasHUIO())
                        {
                            text_name[i].Text += clsGlobal.DO_CH_Array[i].DisplayText;
                        }
                        else //default set
                        {
                            text_name[i].Text += DO_Raw_HPanel_str[i];
                        }
                        break;
                }
                this.panel1.Controls.Add(text_name[i]);
            }
            //show the color mark
            lab_color = new Label[DO_raw_max_count];
            // Markers sit at x=250 and x=550 on the same rows as the names, so marker i lines up
            // with name i. They start Lime with no text until the first reply repaints them.
            for (int i = 0; i < DO_raw_max_count; i++)
            {
                lab_color[i] = new Label();
                if (i < DO_raw_max_count / 2)
                    lab_color[i].Location = new System.Drawing.Point(250, 24 * i + 16);
                else
                    lab_color[i].Location = new System.Drawing.Point(550, 16 + 24 * (i - DO_raw_max_count / 2));
                lab_color[i].Size = new System.Drawing.Size(28, 14);
                lab_color[i].BackColor = Color.Lime;
                this.panel1.Controls.Add(lab_color[i]);
            }
            this.SuspendLayout();
        }
        #region Windows 窗体设计器生成的代码
        /// <summary>
        /// 清理所有正在使用的资源。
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
        /// <summary>
        /// 设计器支持所需的方法 - 不要使用代码编辑器修改
        /// 此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.panel1 = new System.Windows.Forms.Panel();
            this.btnPrint = new System.Windows.Forms.Button();
            this.btnClose = new System.Windows.Forms.Button();
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            this.btnHelp = new System.Windows.Forms.Button();
            this.helpProvider1 = new System.Windows.Forms.HelpProvider();
            this.SuspendLayout();
            //
            // panel1
            //
            this.panel1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                | System.Windows.Forms.AnchorStyles.Left)
                | System.Windows.Forms.AnchorStyles.Right)));
            this.panel1.Location = new System.Drawing.Point(8, 8);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(672, 392);
            this.panel1.TabIndex = 0;
            //
            // btnPrint
            //
            this.btnPrint.Enabled = false;
            this.btnPrint.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnPrint.Location = new System.Drawing.Point(425, 409);
            this.btnPrint.Name = "btnPrint";
            this.btnPrint.Size = new System.Drawing.Size(80, 32);
            this.btnPrint.TabIndex = 9;
            this.btnPrint.Text = "&Print";
            this.btnPrint.Visible = false;
            this.btnPrint.Click += new System.EventHandler(this.btnPrint_Click);
            //
            // btnClose
            //
            this.btnClose.Enabled = false;
            this.btnClose.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnClose.Location = new System.Drawing.Point(513, 409);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new System.Drawing.Size(80, 32);
            this.btnClose.TabIndex = 8;
            this.btnClose.Text = "&Close";
            this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
            //
            // timer1
            //
            this.timer1.Enabled = true;
            this.timer1.Interval = 800;
            this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
            //
            // btnHelp
            //
            this.btnHelp.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnHelp.Location = new System.Drawing.Point(600, 408);
            this.btnHelp.Name = "btnHelp";
            this.btnHelp.Size = new System.Drawing.Size(80, 32);
            this.btnHelp.TabIndex = 10;
            this.btnHelp.Text = "&Help";
            this.btnHelp.Click += new System.EventHandler(this.btnHelp_Click);
            //
            // frmDORaw
            //
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(688, 446);
            this.Controls.Add(this.btnHelp);
            this.Controls.Add(this.btnPrint);
            this.Controls.Add(this.btnClose);
            this.Controls.Add(this.panel1);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmDORaw";
            this.helpProvider1.SetShowHelp(this, true);
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Diagnostics - Digital Output Channels";
            this.TopMost = true;
            this.Load += new System.EventHandler(this.frmDORaw_Load);
            this.Closed += new System.EventHandler(this.frmDORaw_Closed);
            this.ResumeLayout(false);
        }
        #endregion

        /// <summary>
        /// When connected, the first read goes out at once instead of waiting for a tick, and Close
        /// stays disabled until the reply handler enables it. When not connected no reply will
        /// come, so Close is enabled straight away.
        /// </summary>
        private void frmDORaw_Load(object sender, System.EventArgs e)
        {
            if (clsGlobal._connect > 0)
            {
                Get_Raw_output();
            }
            else
            {
                btnClose.Enabled = true;
            }
        }

        /// <summary>
        /// Second, blocking read for HUIO outputs. It sends the request, waits, and reads the comm
        /// Input buffer directly instead of going through OnComm, then fills channels 17-32.
        /// </summary>
        private void Get_Raw_output_HUIO()
        {
            int i, j;
            uint huio_address;
            byte[] res;
            int res_addr = 7; //Response value starts

            huio_address = clsModbus.curraddr("_HUIO");
            clsGlobal.Modbus_comm.verReadWrite(clsGlobal.curSID, huio_address, 8, 1, new byte[0]);

            // Thread.Sleep blocks the calling thread for 300 ms before the buffer is read.
            System.Threading.Thread.Sleep(300);
            res = clsGlobal.Modbus_comm.clsComm.Input;
            // IsValidResp returns 0 for a valid reply; otherwise indices 16-31 keep their previous
            // values.
            if (clsGlobal.Modbus_comm.IsValidResp(res,clsGlobal.curSID) == 0)
            {
                int res_temp;
                for (i = 0; i < 2; i++)
                {
                    // Byte i covers indices j..j+7 with the most significant bit first. i=0 gives
                    // j=16 and i=1 gives j=24; for example, res[7]=0xA0 sets indices 16 and 18, so
                    // channels 17 and 19 show ON.
                    j = i * 8 + 16;// first 16 is Output channels of Control module.
                    res_temp = res[i + res_addr];
                    DO_raw_res[j] = (byte)((res_temp & 0x80) >> 7);
                    DO_raw_res[j + 1] = (byte)((res_temp & 0x40) >> 6);
                    DO_raw_res[j + 2] = (byte)((res_temp & 0x20) >> 5);
                    DO_raw_res[j + 3] = (byte)((res_temp & 0x10) >> 4);
                    DO_raw_res[j + 4] = (byte)((res_temp & 0x08) >> 3);
                    DO_raw_res[j + 5] = (byte)((res_temp & 0x04) >> 2);
                    DO_raw_res[j + 6] = (byte)((res_temp & 0x02) >> 1);
                    DO_raw_res[j + 7] = (byte)((res_temp & 0x01));
                }
            }
        }
        
        
        /// <summary>
        /// Get the latched value of the digital output channels
        /// </summary>
        private void Get_Raw_output()
        {
            uint output_address;
            // The register address is looked up by name, so this depends on clsModbus having an
            // entry for "DO_Raw_Bits".
            output_address = clsModbus.curraddr("DO_Raw_Bits");
            
            clsGlobal.Modbus_comm.verReadWrite(clsGlobal.curSID,
                output_address, 4, 1, new byte[0]);

            // Each call adds one subscription, and the counter rises with it so release_res can
            // remove the same number. If a tick fires before a reply, a second subscription stacks
            // up.
            clsGlobal.Modbus_comm.clsComm.OnComm += new System.EventHandler(clsComm_DO_Raw_res);
            res_count_raw++;
        }
        /// <summary>
        /// Response to the request and update form information
        /// </summary>
        private void clsComm_DO_Raw_res(object sender, System.EventArgs e)
        {
            // Removes one subscription so each request is handled once; with several pending, the
            // rest stay attached and each later OnComm event uses one of them.
            clsGlobal.Modbus_comm.clsComm.OnComm -= new System.EventHandler(clsComm_DO_Raw_res);
            res_count_raw--;
            // With HUIO present, update_HUIO fills channels 1-16 with its own bit map; otherwise
            // update_raw_res fills all 32 from four bytes in order.
            if (clsGlobal.HasHUIO())
            {
                update_HUIO();
            }
            else
            {
                update_raw_res();
            }
            // The HUIO read fills channels 17-32 before the repaint, so both halves appear in the
            // same pass.
            if (clsGlobal.HasHUIO())
                Get_Raw_output_HUIO();
            update_raw_display();
            // Print and Close stay disabled until the first reply has been handled.
            btnClose.Enabled = true;
            btnPrint.Enabled = true;
        }
        /// <summary>
        /// Check response validation and analize response
        /// </summary>
        private void update_raw_res()
        {
            int i, j, res_addr;
            byte[] res;
            j = 0; //DO (The number of raw digital output commands)
            // Data bytes begin at offset 3 of the reply. Byte i sets indices 8i to 8i+7 with the
            // most significant bit first; for example, res[3]=0x81 sets indices 0 and 7, so
            // channels 1 and 8 show ON.
            res_addr = 3; //Response value starts

            // Waits 100 ms before reading the comm Input buffer.
            System.Threading.Thread.Sleep(100);
            res = clsGlobal.Modbus_comm.clsComm.Input;
            if (clsGlobal.Modbus_comm.IsValidResp(res,clsGlobal.curSID) == 0)
            {
                int res_temp;
                for (i = 0; i < 4; i++)
                {
                    j = i * 8;
                    res_temp = res[i + res_addr];
                    DO_raw_res[j] = (byte)((res_temp & 0x80) >> 7);
                    DO_raw_res[j + 1] = (byte)((res_temp & 0x40) >> 6);
                    DO_raw_res[j + 2] = (byte)((res_temp & 0x20) >> 5);
                    DO_raw_res[j + 3] = (byte)((res_temp & 0x10) >> 4);
                    DO_raw_res[j + 4] = (byte)((res_temp & 0x08) >> 3);
                    DO_raw_res[j + 5] = (byte)((res_temp & 0x04) >> 2);
                    DO_raw_res[j + 6] = (byte)((res_temp & 0x02) >> 1);
                    DO_raw_res[j + 7] = (byte)((res_temp & 0x01));
                }
            }
        }

        /// <summary>
        /// Decodes the first read when HUIO is present. The first data byte maps straight onto
        /// indices 0-7, and the next three bytes feed only chosen bits into indices 8-15, out of
        /// order. Indices 16-31 are left for Get_Raw_output_HUIO.
        /// </summary>
        private void update_HUIO()
        {
            int res_addr;
            byte[] res;
            res_addr = 3; //Response value starts

            System.Threading.Thread.Sleep(100);
            res = clsGlobal.Modbus_comm.clsComm.Input;
            if (clsGlobal.Modbus_comm.IsValidResp(res,clsGlobal.curSID) == 0)
            {
                int res_temp;
                res_temp = res[res_addr];
                DO_raw_res[0] = (byte)((res_temp & 0x80) >> 7);
                DO_raw_res[1] = (byte)((res_temp & 0x40) >> 6);
                DO_raw_res[2] = (byte)((res_temp & 0x20) >> 5);
                DO_raw_res[3] = (byte)((res_temp & 0x10) >> 4);
                DO_raw_res[4] = (byte)((res_temp & 0x08) >> 3);
                DO_raw_res[5] = (byte)((res_temp & 0x04) >> 2);
                DO_raw_res[6] = (byte)((res_temp & 0x02) >> 1);
                DO_raw_res[7] = (byte)((res_temp & 0x01));
                // From the second data byte only bit 7 goes to index 8, bit 6 to index 14 and bit
                // 2 to index 15; its other bits are ignored.
                res_temp = res[res_addr + 1];
                DO_raw_res[8] = (byte)((res_temp & 0x80) >> 7);
                DO_raw_res[14] = (byte)((res_temp & 0x40) >> 6);
                DO_raw_res[15] = (byte)((res_temp & 0x04) >> 2);
                res_temp = res[res_addr + 2];
                // Only bit 0 of the third data byte is used, and it goes to index 11.
                DO_raw_res[11] = (byte)((res_temp & 0x01));
                res_temp = res[res_addr + 3];
                // From the fourth data byte, bit 7 goes to index 12, bit 5 to 10, bit 3 to 9 and
                // bit 2 to 13.
                DO_raw_res[12] = (byte)((res_temp & 0x80) >> 7);
                DO_raw_res[10] = (byte)((res_temp & 0x20) >> 5);
                DO_raw_res[9] = (byte)((res_temp & 0x08) >> 3);
                DO_raw_res[13] = (byte)((res_temp & 0x04) >> 2);
            }
        }

        /// <summary>
        /// update the form display
        /// </summary>
        private void update_raw_display()
        {
            // Repaints all 32 markers on every call: 0 gives Lime "OFF" and any other value gives
            // Red "ON".
            for (int i = 0; i < DO_raw_max_count; i++)
            {
                if (DO_raw_res[i] == 0)
                {
                    lab_color[i].BackColor = Color.Lime;
                    lab_color[i].Text = "OFF";
                }
                else
                {
                    lab_color[i].BackColor = Color.Red;
                    lab_color[i].Text = "ON";
                }
            }

        }
        /// <summary>
        /// Timer to update the global data
        /// </summary>
        private void timer1_Tick(object sender, System.EventArgs e)
        {
            // Polls every 800 ms, but only while clsGlobal._connect is above zero; when
            // disconnected no request is sent and the markers keep their last state.
            if (clsGlobal._connect > 0)
            {
                clsGlobal.Tools.setting_timer(0);
                Get_Raw_output();

            }
        }
        /// <summary>
        /// Close the form
        /// </summary>
        private void frmDORaw_Closed(object sender, System.EventArgs e)
        {
            // The timer is stopped before subscriptions are released, so no tick can add a new
            // subscription after release_res has run.
            timer1.Enabled = false;
            // Detaches pending handlers so the comm object no longer calls into the closed form.
            release_res();
            timer1.Dispose();
        }
        /// <summary>
        /// Close the form
        /// </summary>
        private void btnClose_Click(object sender, System.EventArgs e)
        {
            // Closing raises the Closed event, which stops the timer and releases the
            // subscriptions.
            this.Close();
        }
        ///<summary>
        /// Show the helper
        /// </summary>
        private void btnHelp_Click(object sender, System.EventArgs e)
        {
            // Opens the HTML page whose path init_form stored in HelpNamespace.
            Help.ShowHelp(this, this.helpProvider1.HelpNamespace);
        }
        /// <summary>
        /// Release the response monitor link
        /// </summary>
        private void release_res()
        {
            // Removes one handler per counted pending request; the counter itself is left
            // unchanged.
            if (res_count_raw != 0)
            {
                for (int i = 0; i < res_count_raw; i++)
                {
                    clsGlobal.Modbus_comm.clsComm.OnComm -= new System.EventHandler(this.clsComm_DO_Raw_res);
                }
            }
        }

        private void btnPrint_Click(object sender, System.EventArgs e)
        {
        }
    }
}
