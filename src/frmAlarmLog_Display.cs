/*
 * Shows a device's alarm log in a maximised list window, read over Modbus through the shared
 * `clsGlobal.Modbus_comm` link. Loading can go through up to three asynchronous stages: reading
 * the analog and digital display texts, reading the 24-byte log setting, and then reading the
 * 422-byte alarm log. The log is read in six 64-byte chunks and a final 38-byte chunk. Each stage
 * sends a request, starts `time_out` and waits for an `OnComm` callback; that callback either
 * starts the next stage or lets the timer resend. The finished records are parsed into
 * `clsGlobal.alarm_log_ram`, listed newest first, and can be printed through `frmReports`.
 */
using System.Threading;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System;

namespace Calveria
{
    public class frmAlarmLog_Display : System.Windows.Forms.Form
    {
        public enum log_cols { channel_txt, type, hi_lo, time, date, param1, param2, param3, param4, param5, param6 }
        public frmAlarmLog_Display()
        {
            InitializeComponent();
            this.Icon = clsGlobal.main_form.Icon;
            helpProvider1.HelpNamespace = clsGlobal.AppexePath + "help/Alarm_Log.html";
            // Publishes the list through the static `Log` field so other code can reach the rows
            // this form fills.
            Log = lstAlarmLog;
            // double time-out if need to read logsetting inside
            if (frmSite.bDialup)
            {
                // Replaces the default 1000 ms timer built by the field initializer, so dial-up
                // links wait 2000 ms before a request counts as unanswered.
                time_out = new System.Timers.Timer(2000);
            }
            // Setting a `SynchronizingObject` makes `Elapsed` run on this form's UI thread, so the
            // timeout handler can touch controls and the progress bar directly.
            time_out.SynchronizingObject = this;
        }
        /// <summary>
        /// Static, so the last textual report survives the form and is refreshed both before
        /// printing and on closing.
        /// </summary>
        public static string ReportString = "";
        private void StoreReportString()
        {
            // Textual Report String
            ReportString = frmReports.AlarmEventLogReportString(frmReports.AlarmEventSelector.Alarm);
        }
        #region "Windows Form Designer generated code "
        //Windows Form Designer generated code

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.ProgressBar progressBar1;
        private System.Windows.Forms.Button btnPrint;
        private System.Windows.Forms.Button btnClose;
        private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.ListView lstAlarmLog;
        private System.Windows.Forms.ColumnHeader ColumnHeader1;
        private System.Windows.Forms.ColumnHeader ColumnHeader2;
        private System.Windows.Forms.ColumnHeader ColumnHeader3;
        private System.Windows.Forms.ColumnHeader ColumnHeader4;
        private System.Windows.Forms.ColumnHeader ColumnHeader5;
        private System.Windows.Forms.ColumnHeader param1_name;
        private System.Windows.Forms.ColumnHeader param2_name;
        private System.Windows.Forms.ColumnHeader param3_name;
        private System.Windows.Forms.ColumnHeader param4_name;
        private System.Windows.Forms.ColumnHeader param5_name;
        private System.Windows.Forms.ColumnHeader param6_name;
        private System.Windows.Forms.HelpProvider helpProvider1;
        private System.Windows.Forms.Button btnHelp;
        private System.ComponentModel.Container components = null;
        public static ListView Log;

        private void InitializeComponent()
        {
            this.panel1 = new System.Windows.Forms.Panel();
            this.btnHelp = new System.Windows.Forms.Button();
            this.btnPrint = new System.Windows.Forms.Button();
            this.btnClose = new System.Windows.Forms.Button();
            this.progressBar1 = new System.Windows.Forms.ProgressBar();
            this.panel2 = new System.Windows.Forms.Panel();
            this.lstAlarmLog = new System.Windows.Forms.ListView();
            this.ColumnHeader1 = new System.Windows.Forms.ColumnHeader();
            this.ColumnHeader2 = new System.Windows.Forms.ColumnHeader();
            this.ColumnHeader3 = new System.Windows.Forms.ColumnHeader();
            this.ColumnHeader4 = new System.Windows.Forms.ColumnHeader();
            this.ColumnHeader5 = new System.Windows.Forms.ColumnHeader();
            this.param1_name = new System.Windows.Forms.ColumnHeader();
            this.param2_name = new System.Windows.Forms.ColumnHeader();
            this.param3_name = new System.Windows.Forms.ColumnHeader();
            this.param4_name = new System.Windows.Forms.ColumnHeader();
            this.param5_name = new System.Windows.Forms.ColumnHeader();
            this.param6_name = new System.Windows.Forms.ColumnHeader();
            this.helpProvider1 = new System.Windows.Forms.HelpProvider();
            this.panel1.SuspendLayout();
            this.panel2.SuspendLayout();
            this.SuspendLayout();
            //
            //panel1
            //
            this.panel1.Controls.Add(this.btnHelp);
            this.panel1.Controls.Add(this.btnPrint);
            this.panel1.Controls.Add(this.btnClose);
            this.panel1.Controls.Add(this.progressBar1);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panel1.Location = new System.Drawing.Point(0, 406);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(704, 56);
            this.panel1.TabIndex = 2;
            //
            //btnHelp
            //
            this.btnHelp.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            this.btnHelp.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, System.Convert.ToByte(0));
            this.btnHelp.Location = new System.Drawing.Point(616, 8);
            this.btnHelp.Name = "btnHelp";
            this.btnHelp.Size = new System.Drawing.Size(80, 32);
            this.btnHelp.TabIndex = 10;
            this.btnHelp.Text = "&Help";
            this.btnHelp.Click += new System.EventHandler(this.btnHelp_Click);
            //
            //btnPrint
            //
            this.btnPrint.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            this.btnPrint.Enabled = false;
            this.btnPrint.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, System.Convert.ToByte(0));
            this.btnPrint.Location = new System.Drawing.Point(440, 8);
            this.btnPrint.Name = "btnPrint";
            this.btnPrint.Size = new System.Drawing.Size(80, 32);
            this.btnPrint.TabIndex = 9;
            this.btnPrint.Text = "&Print";
            this.btnPrint.Click += new System.EventHandler(this.btnPrint_Click);
            //
            //btnClose
            //
            this.btnClose.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            this.btnClose.Enabled = false;
            this.btnClose.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, System.Convert.ToByte(0));
            this.btnClose.Location = new System.Drawing.Point(528, 8);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new System.Drawing.Size(80, 32);
            this.btnClose.TabIndex = 8;
            this.btnClose.Text = "&Close";
            this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
            //
            //progressBar1
            //
            this.progressBar1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.progressBar1.Location = new System.Drawing.Point(0, 40);
            this.progressBar1.Name = "progressBar1";
            this.progressBar1.Size = new System.Drawing.Size(704, 16);
            this.progressBar1.TabIndex = 2;
            //
            //panel2
            //
            this.panel2.AutoScroll = true;
            this.panel2.Controls.Add(this.lstAlarmLog);
            this.panel2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel2.Location = new System.Drawing.Point(0, 0);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(704, 406);
            this.panel2.TabIndex = 3;
            //
            //lstAlarmLog
            //
            this.lstAlarmLog.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
														this.ColumnHeader1,
														this.ColumnHeader2,
														this.ColumnHeader3,
														this.ColumnHeader4,
														this.ColumnHeader5,
														this.param1_name,
														this.param2_name,
														this.param3_name,
														this.param4_name,
														this.param5_name,
														this.param6_name});
            this.lstAlarmLog.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lstAlarmLog.GridLines = true;
            this.lstAlarmLog.Location = new System.Drawing.Point(0, 0);
            this.lstAlarmLog.Name = "lstAlarmLog";
            this.lstAlarmLog.Size = new System.Drawing.Size(704, 406);
            this.lstAlarmLog.TabIndex = 1;
            this.lstAlarmLog.View = System.Windows.Forms.View.Details;
            //
            //ColumnHeader1
            //
            this.ColumnHeader1.Text = "Channel Text";
            this.ColumnHeader1.Width = 160;
            //
            //ColumnHeader2
            //
            this.ColumnHeader2.Text = "alarm/warning";
            this.ColumnHeader2.Width = 80;
            //
            //ColumnHeader3
            //
            this.ColumnHeader3.Text = "Hi/Lo";
            this.ColumnHeader3.Width = 50;
            //
            //ColumnHeader4
            //
            this.ColumnHeader4.Text = "Time";
            //
            //ColumnHeader5
            //
            this.ColumnHeader5.Text = "Date";
            //
            //param1_name
            //
            this.param1_name.Text = "param1";
            this.param1_name.Width = 120;
            //
            //param2_name
            //
            this.param2_name.Text = "param2";
            this.param2_name.Width = 120;
            //
            //param3_name
            //
            this.param3_name.Text = "param3";
            this.param3_name.Width = 120;
            //
            //param4_name
            //
            this.param4_name.Text = "param4";
            this.param4_name.Width = 110;
            //
            //param5_name
            //
            this.param5_name.Text = "param5";
            this.param5_name.Width = 120;
            //
            //param6_name
            //
            this.param6_name.Text = "param6";
            this.param6_name.Width = 120;
            //
            //frmAlarmLog_Display
            //
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(704, 462);
            this.Controls.Add(this.panel2);
            this.Controls.Add(this.panel1);
            this.KeyPreview = true;
            this.Name = "frmAlarmLog_Display";
            this.helpProvider1.SetShowHelp(this, true);
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Alarm Log";
            this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
            this.Closing += new System.ComponentModel.CancelEventHandler(this.frmAlarmLog_Display_Closing);
            this.Load += new System.EventHandler(this.frmAlarmLog_Display_Load);
            this.KeyUp += new System.Windows.Forms.KeyEventHandler(this.frmAlarmLog_Display_KeyUp);
            this.panel1.ResumeLayout(false);
            this.panel2.ResumeLayout(false);
            this.ResumeLayout(false);

        }


        /// <summary>
        /// Chooses the first load stage. In offline mode with no connection it only enables the
        /// buttons. Otherwise it reads the display texts first, or skips straight to the log
        /// setting or the alarm log when earlier runs already set the `clsGlobal` flags.
        /// </summary>
        private void frmAlarmLog_Display_Load(System.Object sender, System.EventArgs e)
        {
            clsGlobal.Tools.setting_timer(1);
            //
            if ((MainForm._set_offline == 1) && clsGlobal._connect <= 0)
            {
                btnPrint.Enabled = true;
                btnClose.Enabled = true;
                return;
            }

            // The wait cursor stays on until `clsComm_OnComm_alarmLog` has shown the whole log.
            this.Cursor = Cursors.WaitCursor;
            if (clsGlobal.log_text_done == 0 && clsGlobal.log_text_only == 0)
            {
                Read_AI_DI_DispalyText();
            }
            else
            {
                // The timeout handler is hooked only once a Modbus read stage is about to begin;
                // the display-text path hooks it later, in `On_read_all`.
                time_out.Elapsed += new System.Timers.ElapsedEventHandler(time_out_Elapsed);
                if (clsGlobal.log_param_done == 1)
                {
                    initForm();
                    Read_alarm_log();
                }
                else
                {
                    Read_log_setting();
                }
            }
        }



        /// <summary>
        /// Sends the request for the current chunk and then hooks the alarm-log reply handler,
        /// which drives all remaining chunks.
        /// </summary>
        private void Read_alarm_log()
        {
            GetNextAlarmLog();
            clsGlobal.Modbus_comm.clsComm.OnComm += new System.EventHandler(clsComm_OnComm_alarmLog);
        }
        /// <summary>
        /// Hands the text reading to `clsReadAllDisplayText`, which calls `On_read_one` for each
        /// text read and `On_read_all` when it finishes; the reading is started from the digital
        /// inputs.
        /// </summary>
        private void Read_AI_DI_DispalyText()
        {
            clsReadAllDisplayText.NotifyOne SubOne = new clsReadAllDisplayText.NotifyOne(On_read_one);
            clsReadAllDisplayText.Read_All SubAll = new clsReadAllDisplayText.Read_All(On_read_all);
            clsReadAllDisplayText Read_AI_OBJ = new clsReadAllDisplayText(SubAll, SubOne);

            Read_AI_OBJ.Start_Read_DI();
        }
        /// <summary>
        /// Advances the bar by `step` and wraps it to 0 instead of passing 100, so it cycles as an
        /// activity indicator. For example, 90 with step 5 gives 95, but 96 with step 5 gives 0
        /// because 96 is not below 95.
        /// </summary>
        private void update_prog(int step)
        {
            if (progressBar1.Value < (100 - step))
            {
                progressBar1.Value = progressBar1.Value + step;
            }
            else
            {
                progressBar1.Value = 0;
            }
            this.Refresh();
        }
        private void On_read_one()
        {
            update_prog(prog_step);
        }
        /// <summary>
        /// Continues loading after the texts are read. The disposed check covers the case where the
        /// form was closed while the read was still running.
        /// </summary>
        private void On_read_all()
        {
            if (IsDisposed) return;
            //clear flag no matter get text done or not
            clsGlobal.log_text_only = 1;
            time_out.Elapsed += new System.Timers.ElapsedEventHandler(time_out_Elapsed);
            update_prog(5);

            if (clsGlobal.log_param_done == 1)
            {
                Read_alarm_log();
            }
            else
            {
                Read_log_setting();
            }
            this.Refresh();

        }
        /// <summary>
        /// Columns 5 to 10 hold the six parameter values; any non-empty name in `curAlarmLog_par`
        /// replaces the default "paramN" header.
        /// </summary>
        private void initForm()
        {
            // change the header to user defined
            for (int i = 0; i < 6; i++)
            {
                if (clsGlobal.curAlarmLog_par[i] != "")
                {
                    lstAlarmLog.Columns[i + 5].Text = (clsGlobal.curAlarmLog_par[i]);
                }
            }
            if ((!logsetting_ok) && (log_setting))
            {
                Read_log_setting();
            }
        }

        /// <summary>
        /// Index of the chunk being read: 0 to 5 are 64-byte chunks and 6 is the last 38-byte one.
        /// It only advances on a valid reply, so a timeout resends the same chunk.
        /// </summary>
        private byte _count = 0;
        /// <summary>
        /// Position in the 20-record ring just after the newest entry, taken from byte 1 of the log
        /// buffer.
        /// </summary>
        private byte _start_index = 0;
        private void GetNextAlarmLog()
        {
            clsGlobal.Tools.setting_timer(0);
            // Modbus
            UInt32 offset = (uint)(clsModbus.curraddr("_Alarmlog_Next_Index") + _count * 64);
            clsGlobal.Modbus_comm.verReadWrite(clsGlobal.curSID, offset, 64, 1);

            time_out.Start();
        }


        /// <summary>
        /// The timeout is armed after every request and stopped when a valid reply arrives, so
        /// `time_out_Elapsed` runs only when a reply is late or invalid.
        /// </summary>
        private System.Timers.Timer time_out = new System.Timers.Timer(1000);
        private short retry_count = 0;
        /// <summary>
        /// While the log setting is being read, a timeout retries up to 3 times. After that it
        /// drops the setting read and goes on to the alarm log with the default headers. During the
        /// log read, a timeout resends the current chunk, using the short length when `_count` is
        /// 6.
        /// </summary>
        private void time_out_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            time_out.Stop();
            update_prog(5);

            // can't get response, continue set next one
            if (log_setting)
            {
                // alarm_log will be read after read log setting
                if (retry_count < 3)
                {
                    // Unhooks the setting handler before `Read_log_setting` hooks it again, so one
                    // reply is not handled twice.
                    clsGlobal.Modbus_comm.clsComm.OnComm -= new System.EventHandler(clsComm_OnComm_read_logsetting);
                    Read_log_setting();
                    retry_count += 1;
                }
                else
                {
                    // skip this channel
                    clear_log_setting();
                    Read_alarm_log();
                }
            }
            else if (_count == 6)
            {
                GetLast_pac();
            }
            else
            {
                GetNextAlarmLog();
            }
        }
        /// <summary>
        /// Ends the setting stage: unhooks its handler, resets the retry counter and clears
        /// `log_setting`, so later timeouts follow the alarm-log branch.
        /// </summary>
        private void clear_log_setting()
        {
            // disable OnComm event
            clsGlobal.Modbus_comm.clsComm.OnComm -= new System.EventHandler(clsComm_OnComm_read_logsetting);

            time_out.Stop();
            retry_count = 0;
            update_prog(5);
            log_setting = false;
        }
        private void GetLast_pac()
        {
            time_out.Stop();
            update_prog(5);

            // Modbus
            UInt32 offset = (uint)(clsModbus.curraddr("_Alarmlog_Next_Index") + _count * 64);
            // The final request reads only `last_pac_len` bytes, because six chunks of 64 (384
            // bytes) plus 38 fill the 422-byte buffer exactly.
            clsGlobal.Modbus_comm.verReadWrite(clsGlobal.curSID, offset, last_pac_len, 1);
            time_out.Start();
        }

        /// <summary>
        /// Raw log image: 2 header bytes followed by 20 records of 21 bytes each (2 + 20 × 21 =
        /// 422), filled chunk by chunk at `_count * 64`.
        /// </summary>
        private byte[] ram_buff = new byte[422];
        private byte last_pac_len = 38;
        /// <summary>
        /// Handles each alarm-log reply. On a valid reply it advances `_count` and asks for the
        /// next chunk. Once chunk 6 is stored it unhooks both handlers, parses and shows the log,
        /// and sets `setting_status` to 3. An invalid reply restarts the timer, so the timeout
        /// resends the request.
        /// </summary>
        public void clsComm_OnComm_alarmLog(System.Object sender, EventArgs e)
        {
            time_out.Stop();
            // if this is valid response, save it
            if (save_to_ram())
            {
                // read until all 6 is read
                if (_count < 6)
                {
                    _count += 1;
                    if (_count == 6)
                    {
                        GetLast_pac();
                    }
                    else
                    {
                        GetNextAlarmLog();
                    }
                }
                else
                {
                    // disable OnComm event
                    clsGlobal.Modbus_comm.clsComm.OnComm -= new System.EventHandler(clsComm_OnComm_alarmLog);
                    time_out.Elapsed -= new System.Timers.ElapsedEventHandler(time_out_Elapsed);
                    // parse to strucuture
                    save_struct();
                    update_prog(5);
                    update_display();
                    progressBar1.Visible = false;
                    this.Cursor = Cursors.Default;
                    clsGlobal.setting_status = 3;
                }
            }
            else
            {
                time_out.Start();
            }
        }
        /// <summary>
        /// After reading in all the data from Alarm log, update the display.
        /// </summary>
        private void update_display()
        {
            // Walks the ring backwards from `_start_index`, so row 0 is the newest record. For
            // example, with `_start_index` 3, row 0 reads record 2 and row 3 wraps from -1 to
            // record 19.
            string display_str;
            int i;
            int recv_ch_no;
            //check the counter to know how many alarm log has been recorded
            for (i = 0; i < 20; i++)
            {
                int j = _start_index - i - 1;
                if (j < 0)
                {
                    j += 20;
                }
                recv_ch_no = clsGlobal.alarm_log_ram[j].channelID;
                display_str = Get_Display_Text(recv_ch_no);
                // The "0xFFFF" text comes from `Get_Display_Text` when a channel number matches no
                // known range; such records show as a single "Empty" cell.
                if (display_str == "0xFFFF")
                {
                    lstAlarmLog.Items.Add("Empty");
                }
                else
                {
                    lstAlarmLog.Items.Add(display_str);
                    // The alarm level is the 2-bit value `save_struct` takes from the status byte,
                    // so 0 to 3 covers every value it can produce.
                    switch (clsGlobal.alarm_log_ram[j].alarm)
                    {
                        case 0:
                            display_str = "No Alarm";
                            break;
                        case 1:
                            display_str = "Warning";
                            break;
                        case 2:
                            display_str = "Alarm";
                            break;
                        case 3:
                            display_str = "Shutdown";
                            break;
                    }
                    lstAlarmLog.Items[i].SubItems.Add(display_str);

                    // Alarm/warning: H/L
                    display_str = "";
                    // Channels in the internal-string range have no high/low sense, so they show
                    // "N/A".
                    if ((recv_ch_no > (75 + clsGlobal.DO_CHANNEL_MAX)) & (recv_ch_no < 65535))
                    {
                        display_str = "N/A";
                    }
                    else
                    {
                        switch (clsGlobal.alarm_log_ram[j].gt)
                        {
                            case 0:
                                display_str = "Low";
                                break;
                            case 1:
                                display_str = "High";
                                break;
                        }
                    }
                    lstAlarmLog.Items[i].SubItems.Add(display_str);
                    lstAlarmLog.Items[i].SubItems.Add(clsGlobal.alarm_log_ram[j].Time.ToString());
                    lstAlarmLog.Items[i].SubItems.Add(clsGlobal.alarm_log_ram[j].Date.ToString());
                    for (int k = 0; k < 6; k++)
                    {
                        lstAlarmLog.Items[i].SubItems.Add(clsGlobal.alarm_log_ram[j].param[k].ToString());
                    }
                }
            }
            btnPrint.Enabled = true;
            btnClose.Enabled = true;
        }
        /// <summary>
        /// Maps a channel number to its label. Analog channels come first and digital inputs start
        /// at `AI_MAX`, so 43 maps to digital input 0. Outputs start at 75, which is `AI_MAX` +
        /// `DI_MAX`, so subtracting both gives the output index. Numbers above the output range and
        /// below 65535 are fetched from the device as text. Anything else yields "0xFFFF".
        /// </summary>
        public string Get_Display_Text(int ch_no)
        {
            if (ch_no >= 0)
            {
                if (ch_no < clsGlobal.AI_CHANNEL_MAX)
                {
                    return clsGlobal.AnalogNonCachedArray[ch_no].DisplayText;
                }
                else if ((ch_no >= AI_MAX) & (ch_no < (AI_MAX + DI_MAX)))
                {
                    ch_no = ch_no - AI_MAX;
                    return clsGlobal.DINonCachedArray[ch_no].DisplayText;
                }
                else if ((ch_no >= 75) & (ch_no < (75 + clsGlobal.DO_CHANNEL_MAX)))
                {
                    ch_no = ch_no - AI_MAX - DI_MAX;
                    return clsGlobal.DONonCachedArray[ch_no].DisplayText;
                }
                else if ((ch_no > (75 + clsGlobal.DO_CHANNEL_MAX)) & (ch_no < 65535))
                {
                    string str = this.Get_internal_str(ch_no);
                    if ((str == ""))
                    {
                        // When the device returns no readable text, the raw channel number is
                        // shown instead.
                        str = ch_no.ToString();
                    }
                    return str;
                }
            }
            return "0xFFFF";
        }
        /// <summary>
        /// Runs synchronously, using sleeps instead of the `OnComm` event. It sets the string index
        /// on the device, reads the input buffer to consume that reply, then requests the string
        /// and waits. The wait is longer on dial-up and for a sub-slave. It accepts the reply once
        /// more than 5 bytes have arrived, with one extra 200 ms wait before giving up and
        /// returning "".
        /// </summary>
        private string Get_internal_str(int ch_no)
        {
            string str = "";
            byte[] recv_byte;
            ushort addr;
            // The sub-slave number goes into the top 4 bits of the 16-bit address; for example,
            // sub-slave 1 gives 0x1000, OR'd with half the tag value.
            int slave = (MainForm._current_sub_slave << 12);
            addr = (ushort)(slave | (uint)(clsGlobal.vtag("Alarm_String_Index") / 2));
            clsGlobal.Modbus_comm.S_Set(clsGlobal.curSID, (short)ch_no, (ushort)addr);
            Thread.Sleep(300);
            // 2004-06-29: get respone back from the previous command
            if ((MainForm._current_sub_slave != 0))
            {
                Thread.Sleep(200);
            }
            recv_byte = (byte[])(clsGlobal.Modbus_comm.clsComm.Input);

            clsGlobal.Modbus_comm.verReadWrite(clsGlobal.curSID, clsModbus.curraddr("Alarm_String_of_Index"), clsGlobal.log_extra_str_len, 1);

            // 2004-07-20 increase the delay during dial up
            if (frmSite.bDialup)
            {
                Thread.Sleep((int)delay_dial_up);
            }
            else
            {
                Thread.Sleep(300);
            }
            // 2004-06-29: increase the delay to get slave#2 text
            if ((MainForm._current_sub_slave != 0))
            {
                Thread.Sleep(200);
            }

            if ((clsGlobal.Modbus_comm.clsComm.InBufferCount > 5))
            {
                // 2004-06-30 Change to byte array, shorter than str method
                recv_byte = (byte[])(clsGlobal.Modbus_comm.clsComm.Input);
                str = this.Get_str(recv_byte);
            }
            else
            {
                Thread.Sleep(200);
                if ((clsGlobal.Modbus_comm.clsComm.InBufferCount > 5))
                {
                    // 2004-06-30 Change to byte array, shorter than str method
                    recv_byte = (byte[])(clsGlobal.Modbus_comm.clsComm.Input);
                    str = this.Get_str(recv_byte);
                }
            }
            update_prog(5);

            return str;
        }
        /// <summary>
        /// Waits `delay_test`, then copies the reply payload, which starts 5 bytes into the reply,
        /// to this chunk's place in `ram_buff`. Returns false without copying when `IsValidResp`
        /// rejects the reply.
        /// </summary>
        private bool save_to_ram()
        {
            Thread.Sleep(clsGlobal.delay_test);
            byte[] recv_buff = (byte[])(clsGlobal.Modbus_comm.clsComm.Input);
            //test if it is valid response
            if (clsGlobal.Modbus_comm.IsValidResp(recv_buff, clsGlobal.curSID) == 0)
            {
                int pos = _count * 64;
                if (_count == 6)
                {
                    // special case, get last 38 bytes
                    System.Array.Copy(recv_buff, 5, ram_buff, pos, last_pac_len);
                }
                else
                {
                    System.Array.Copy(recv_buff, 5, ram_buff, pos, 64);
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Decodes `ram_buff` into the 20 shared `alarm_log_ram` records. Each record holds a
        /// 2-byte channel, one status byte, 6 time bytes (hour, minute, second, month, day, and
        /// year after 2000) and six 2-byte parameters.
        /// </summary>
        private void save_struct()
        {
            int start;
            const byte alarm_mask = 0x80; //128;
            const byte gt_mask = 0x60; //96;

            _start_index = ram_buff[1];
            // Falls back to 0 when the header index is above 20, so `update_display` still walks a
            // valid ring.
            if (_start_index > 20 | _start_index < 0)
            {
                _start_index = 0;
            }

            for (int i = 0; i < 20; i++)
            {
                start = i * 21 + 2;
                clsGlobal.alarm_log_ram[i].channelID = (short)(clsTools.Bytes_to_Word16(ram_buff[start], ram_buff[start + 1]));
                start += 2;
                // Bit 0x80 of the status byte sets `gt`, which is shown as High or Low. Bits 0x60
                // shifted right by 5 give the alarm level, 0 to 3.
                if ((ram_buff[start] & alarm_mask) > 0)
                {
                    clsGlobal.alarm_log_ram[i].gt = 1;
                }
                else
                {
                    clsGlobal.alarm_log_ram[i].gt = 0;
                }
                clsGlobal.alarm_log_ram[i].alarm = (byte)((ram_buff[start] & gt_mask) >> 5);
                start += 1;
                // An impossible date, such as month 0 from an empty record, makes the `DateTime`
                // constructor throw. The record then keeps whatever `Time` and `Date` it already
                // held.
                try
                {
                    DateTime tempDateTime = (new DateTime(2000 + ram_buff[start + 5], ram_buff[start + 3], ram_buff[start + 4], ram_buff[start], ram_buff[start + 1], ram_buff[start + 2]));
                    clsGlobal.alarm_log_ram[i].Time = tempDateTime.ToShortTimeString();
                    clsGlobal.alarm_log_ram[i].Date = tempDateTime.ToShortDateString();
                }
                catch
                {
                    //Ignore the invalid time.
                }
                start += 6;

                for (int j = 0; j < 6; j++)
                {
                    clsGlobal.alarm_log_ram[i].param[j] = (short)(clsTools.Bytes_to_Word16(ram_buff[start], ram_buff[start + 1]));
                    start += 2;
                }
            }
        }

        private void btnClose_Click(object sender, System.EventArgs e)
        {
            this.Close();
        }
        private void btnHelp_Click(object sender, System.EventArgs e)
        {
            System.Windows.Forms.Help.ShowHelp(this, helpProvider1.HelpNamespace);
        }
        /// <summary>
        /// The 24 setting bytes: six 2-byte alarm-log channel numbers followed by six 2-byte
        /// event-log channel numbers.
        /// </summary>
        private byte[] set_data = new byte[24];
        private int prog_step = 1;
        private const short RAM_BUFF_LEN = 422;
        private const short AI_MAX = 43;
        private const short DI_MAX = 32;
        private const byte PARAM_BYTES_LEN = 24;
        private int delay_dial_up = 600;
        /// <summary>
        /// True while the log-setting read is in flight; it sends timeouts to the retry branch in
        /// `time_out_Elapsed`.
        /// </summary>
        private bool log_setting = false;
        private bool logsetting_ok = false;
        /// <summary>
        /// Requests the 24 setting bytes, hooks their reply handler, and marks the setting stage
        /// active before arming the timer.
        /// </summary>
        private void Read_log_setting()
        {
            //alarm log setting starts from here to 24 bytes after
            UInt32 offset;
            offset = clsModbus.curraddr("AlarmLog_Parameters_start");
            clsGlobal.Modbus_comm.clsComm.OnComm += new System.EventHandler(clsComm_OnComm_read_logsetting);
            clsGlobal.Modbus_comm.verReadWrite(clsGlobal.curSID, offset, PARAM_BYTES_LEN, 1);

            log_setting = true;
            time_out.Start();
        }

        /// <summary>
        /// Parses the setting reply into channel names for both logs. On success it stops the
        /// timer, sets `log_param_done` so later loads skip this stage, relabels the columns, and
        /// starts the alarm-log read.
        /// </summary>
        public void clsComm_OnComm_read_logsetting(System.Object sender, EventArgs e)
        {
            int i, max;
            //disable OnComm event
            clsGlobal.Modbus_comm.clsComm.OnComm -= new System.EventHandler(clsComm_OnComm_read_logsetting);
            Thread.Sleep(clsGlobal.delay_test);
            byte[] recv_byte = (byte[])(clsGlobal.Modbus_comm.clsComm.Input);
            // A rejected or too-short reply leaves `log_setting` set, so the pending timeout
            // retries the request.
            if (clsGlobal.Modbus_comm.IsValidResp(recv_byte, clsGlobal.curSID) != 0 || recv_byte.Length < 5 + PARAM_BYTES_LEN)
            {
                return;     // the running time-out asks again
            }
            System.Array.Copy(recv_byte, 5, set_data, 0, PARAM_BYTES_LEN);

            time_out.Stop();
            retry_count = 0;
            update_prog(5);

            // get alarm log setting
            max = 6;
            byte[] command = new byte[max * 2 + 1]; //extra 1 is for log 
            for (i = 0; i < max; i++)
            {
                command[i * 2 + 0] = set_data[i * 2 + 0];
                command[i * 2 + 1] = set_data[i * 2 + 1];
                clsGlobal.curAlarmLog_par[i] = frmLogsetting.Get_Ch_Text((short)clsTools.Bytes_to_Word16(command[i * 2 + 0], command[i * 2 + 1]));
            }


            // get event log setting
            max = 6;
            for (i = 0; i < max; i++)
            {
                command[i * 2 + 0] = set_data[i * 2 + 12];
                command[i * 2 + 1] = set_data[i * 2 + 13];
                clsGlobal.curEventLog_par[i] = frmLogsetting.Get_Ch_Text((short)clsTools.Bytes_to_Word16(command[i * 2 + 0], command[i * 2 + 1]));
            }


            clsGlobal.log_param_done = 1;
            logsetting_ok = true;
            log_setting = false;
            initForm();
            Read_alarm_log();
        }
        /// <summary>
        /// Builds text from `log_extra_str_len` reply bytes, keeping only ASCII '-' through 'z' and
        /// spaces and dropping all other bytes. A short reply ends the loop through the ignored
        /// index exception, and whatever was gathered is returned.
        /// </summary>
        private string Get_str(byte[] recv_byte)
        {
            string str = "";
            int start = 3; // 3 bytes sub-slave# + func.+ count
            int i;
            byte ch;

            try
            {
                for (i = 0; i < clsGlobal.log_extra_str_len; i++)
                {
                    ch = recv_byte[i + start];
                    if ((ch > 44 & ch < 123))
                    {
                        str += Convert.ToChar(recv_byte[i + start]);
                    }
                    else if (ch == 32)
                    {
                        str += Convert.ToChar(recv_byte[i + start]);
                    }
                }
            }
            catch
            {
                //ignore error
            }
            return str;
        }
        /// <summary>
        /// Refreshes the static report text first, because the report form builds its alarm-log
        /// section from it.
        /// </summary>
        private void print_this_form()
        {
            StoreReportString();
            frmReports ReportForm = new frmReports();
            ReportForm.ReportSectionFlags.AlarmLog = true;
            ReportForm.generate_report();
            ReportForm.Print_Report();
            ReportForm.Dispose();
        }
        private void btnPrint_Click(System.Object sender, System.EventArgs e)
        {
            print_this_form();
        }

        /// <summary>
        /// Print Screen without modifiers prints the form; this works because `KeyPreview` is set.
        /// </summary>
        private void frmAlarmLog_Display_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.PrintScreen && !e.Alt && !e.Control && !e.Shift)
            {
                this.print_this_form();
                e.Handled = true;
            }
        }

        /// <summary>
        /// Stops the timer and unhooks every handler this form attached to the shared comm object,
        /// so late replies do not reach a closed form; then it saves the report text.
        /// </summary>
        private void frmAlarmLog_Display_Closing(object sender, CancelEventArgs e)
        {
            time_out.Stop();
            time_out.Elapsed -= new System.Timers.ElapsedEventHandler(time_out_Elapsed);
            clsGlobal.Modbus_comm.clsComm.OnComm -= new System.EventHandler(clsComm_OnComm_alarmLog);
            clsGlobal.Modbus_comm.clsComm.OnComm -= new System.EventHandler(clsComm_OnComm_read_logsetting);
            this.StoreReportString();
        }
    }
    #endregion
}
