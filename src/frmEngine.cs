/*
 * Shows the engine start and stop settings, target frequency and voltage, and voltage limits for a
 * generator panel, and lets the user edit them and send them back. When connected, Load sends a
 * non-blocking Modbus read, and the reply arrives through clsComm_OnComm_eng; the time_out timer
 * resends the request if no reply comes. After a valid reply the handler decodes the engine block
 * and then does blocking reads of the regulator and governor blocks. On Apply, check_limit
 * validates the fields, Update_ram packs them into clsGlobal arrays and the byte buffers set_data,
 * res_arr and res_arr_gov, and Update_panel writes those three blocks back. Update_ram writes into
 * res_arr and res_arr_gov at offsets that Get_extra_data and Get_gov_targetHz set, so an online
 * apply relies on those reads having run first.
 */
namespace Calveria
{
    using AxMSCommLib;
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.IO.Ports;
    using System.Threading;
    using System.Timers;
    using System.Windows.Forms;

    /// <summary>
    /// A security level below 1 makes every field view-only: Apply is disabled, text boxes are
    /// read-only, combo keystrokes are swallowed, and clicks show a warning.
    /// </summary>
    public class frmEngine : Form
    {
        private Button btnClose;
        private Button btnApply;
        private Label label12;
        private Label label13;
        private Label label14;
        private Label label15;
        private Label VF_Slope;
        private Label label6;
        private Label label7;
        private Label label8;
        private Label label3;
        private Label label4;
        private Label label2;
        private TextBox txtEngCFG12;
        private TextBox txtEngCFG11;
        private TextBox txtEngCFG10;
        private TextBox txtEngCFG9;
        private TextBox txtEngCFG8;
        private TextBox txtEngCFG7;
        private TextBox txtEngCFG6;
        private TextBox txtEngCFG5;
        private TextBox txtEngCFG4;
        private TextBox txtEngCFG3;
        private HelpProvider helpProvider1;
        /// <summary>
        /// Reply timeout for the engine-block read, in milliseconds; the constructor swaps it for a
        /// 2000 ms timer on dial-up links.
        /// </summary>
        private System.Timers.Timer time_out = new System.Timers.Timer(1100.0);
        /// <summary>
        /// Counts resends made by time_out_Elapsed; after five resends it stops and detaches the
        /// reply handler.
        /// </summary>
        private byte re_try_count = 0;
        /// <summary>
        /// Raw reply to the engine-block read; update_display decodes the words starting at byte 5.
        /// </summary>
        private byte[] recv_buff;
        /// <summary>
        /// The position in this array is the stored preheat mode, so Get_preheat and update_screen
        /// convert between the number and the combo text by index.
        /// </summary>
        public static string[] preheat_str = (new string[] { "PREHEAT DISABLED", "PREHEAT DURING CRANKING", "PREHEAT BEFORE & DURING CRANKING" });
        /// <summary>
        /// Packed engine block that Update_ram fills and Update_panel writes.
        /// </summary>
        private byte[] set_data = new byte[0x20];
        /// <summary>
        /// Offset that v_modbus_addr reports for Reg_Target_Volts; the target-volts word starts at
        /// this index in res_arr.
        /// </summary>
        private int skip_len;
        /// <summary>
        /// Byte gap from target volts to the high-voltage limit in res_arr; the low limit sits 2
        /// bytes after the high limit.
        /// </summary>
        private int inter_len;
        /// <summary>
        /// Regulator block as read from the panel, patched in place by update_extra_ram and written
        /// back whole by update_extra.
        /// </summary>
        private byte[] res_arr;
        /// <summary>
        /// Number of OnComm subscriptions this form counts as held; Load adds one, and a handler
        /// that detaches itself subtracts one.
        /// </summary>
        private byte res_count = 0;
        /// <summary>
        /// Offset of the target-Hz word inside res_arr_gov, set by Get_gov_targetHz and reused by
        /// update_extra_ram and update_gov.
        /// </summary>
        private int ex_gov_skip;
        private byte[] res_arr_gov;
        private ComboBox combPreheat;
        private TextBox txtGovCFG8;
        private Label label10;
        /// <summary>
        /// Load-accept voltage and frequency as whole percentages of their targets, filled by
        /// get_cur_load_accept.
        /// </summary>
        private byte cur_loadV_per;
        private byte cur_loadF_per;
        private TextBox txtRegCFG11;
        private TextBox txtRegCFG10;
        private TextBox txtRegCFG4;
        private Label label11;
        private Button btnHelp;
        private Button btnPrint;
        private Label lbl_RegCFG11;
        private Label lbl_RegCFG10;
        private byte[] res_arr_TSload;
        /// <summary>
        /// get_TSload_per requests this many bytes plus 2.
        /// </summary>
        private int ex_TSload_skip = 10;
        private Container components = null;

        /// <summary>
        /// The dial-up timer is created here, before Load attaches Elapsed, so the handler goes to
        /// whichever timer is current.
        /// </summary>
        public frmEngine()
        {
            this.InitializeComponent();
            base.Icon = clsGlobal.main_form.Icon;
            this.helpProvider1.HelpNamespace = clsGlobal.AppexePath + "help/Engine_Settings.html";
            if (clsGlobal.secu_level < 1)
            {
                this.btnApply.Enabled = false;
            }
            // The items must be in place before update_screen sets the combo text to one of them.
            this.combPreheat.Items.AddRange(preheat_str);
            this.set_display_init();
            if (frmSite.bDialup)
            {
                this.time_out = new System.Timers.Timer(2000.0);
            }
        }

        /// <summary>
        /// Setting Text from code also raises TextChanged, so filling the fields from the panel
        /// enables Apply as well, for users at level 1 or above.
        /// </summary>
        private void Anything_Changed(object sender, EventArgs e)
        {
            if (clsGlobal.secu_level >= 1)
            {
                this.btnApply.Enabled = true;
            }
        }

        /// <summary>
        /// Does nothing unless check_limit returns 0. When connected, it writes to the panel while
        /// both buttons are disabled, and marks setting_status 1 during the write and 3 afterwards.
        /// Apply stays disabled after a successful write; Update_panel re-enables it only on
        /// failure. When not connected, the values go into clsGlobal and the offline file as the
        /// eng_gov_avr part.
        /// </summary>
        private void btnApply_Click(object sender, EventArgs e)
        {
            if (this.check_limit() == 0)
            {
                if (clsGlobal._connect > 0)
                {
                    clsGlobal.setting_status = 1;
                    this.btnApply.Enabled = false;
                    this.btnClose.Enabled = false;
                    // Update_ram has to run first, because Update_panel sends the buffers it
                    // fills.
                    this.Update_ram();
                    this.Update_panel();
                    this.btnClose.Enabled = true;
                    clsGlobal.Tools.setting_timer(0);
                    clsGlobal.setting_status = 3;
                }
                else
                {
                    this.Update_ram();
                    frmFileTransfer transfer = new frmFileTransfer();
                    transfer.save_part_file(clsGlobal.offline_file_serial_no, clsGlobal.offline_file_description, frmFileTransfer.save_part_file_id.eng_gov_avr);
                    transfer.Dispose();
                }
            }
        }

        private void btnClose_Click(object sender, EventArgs e)
        {
            base.Close();
        }

        private void btnHelp_Click(object sender, EventArgs e)
        {
            Help.ShowHelp(this, this.helpProvider1.HelpNamespace);
        }

        private void btnPrint_Click(object sender, EventArgs e)
        {
            this.print_this_form();
        }

        /// <summary>
        /// Returns 0 when all fields pass. Otherwise it shows a message for the first failing field
        /// and returns 1. Target Hz and target volts are checked before the load-accept bounds that
        /// parse them, so the parses only see text that has already passed a range check.
        /// </summary>
        private byte check_limit()
        {
            if (!clsGlobal.Tools.Limit_check_ushort(this.txtEngCFG3.Text, 0, 30))
            {
                MessageBox.Show("The range of 'Preheat time' is 0 - 30 (s)", "Out of range", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return 1;
            }
            if (!clsGlobal.Tools.Limit_check_ushort(this.txtEngCFG4.Text, 0, 0x7d0))
            {
                MessageBox.Show("The range of 'Start detection RPM' is 0 - 2000 (rpm)", "Out of range", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return 1;
            }
            if (!clsGlobal.Tools.Limit_check_ushort(this.txtEngCFG5.Text, 0, 15))
            {
                MessageBox.Show("The range of 'Crank time' is 0 - 15 (s)", "Out of range", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return 1;
            }
            if (!clsGlobal.Tools.Limit_check_ushort(this.txtEngCFG6.Text, 0, 60))
            {
                MessageBox.Show("The range of 'Alarm hold off time' is 0 - 60 (s)", "Out of range", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return 1;
            }
            if (!clsGlobal.Tools.Limit_check_ushort(this.txtEngCFG7.Text, 0, 0x4b0))
            {
                MessageBox.Show("The range of 'Engine Warmup time' is 0 - 1200 (s)", "Out of range", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return 1;
            }
            if (!clsGlobal.Tools.Limit_check_ushort(this.txtEngCFG8.Text, 0, 0x4b0))
            {
                MessageBox.Show("The range of 'Engine Cooldown time' is 0 - 1200 (s)", "Out of range", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return 1;
            }
            if (!clsGlobal.Tools.Limit_check_ushort(this.txtEngCFG9.Text, 0, 15))
            {
                MessageBox.Show("The range of 'Pause between cranks time' is 0 - 15 (s)", "Out of range", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return 1;
            }
            if (!clsGlobal.Tools.Limit_check_ushort(this.txtEngCFG10.Text, 0, 20))
            {
                MessageBox.Show("The range of 'Number of start attempts' is 0 - 20", "Out of range", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return 1;
            }
            if (!clsGlobal.Tools.Limit_check_ushort(this.txtRegCFG4.Text, 100, 0x3e8))
            {
                MessageBox.Show("The range of 'Target Volts' is 100 - 1000(Vrms)", "Out of range", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return 1;
            }
            if (!clsGlobal.Tools.Limit_check_ushort(this.txtGovCFG8.Text, 0x30, 0x3f))
            {
                MessageBox.Show("The range of 'Target Hz' is 48 - 63(Hz)", "Out of range", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return 1;
            }
            // Load-accept frequency must lie between 85% and 95% of target Hz, using integer
            // division: 60 Hz gives 5100/100 = 51 and 5700/100 = 57.
            ushort low_limit = (ushort) ((ushort.Parse(this.txtGovCFG8.Text) * 0x55) / 100);
            ushort high_limit = (ushort) ((ushort.Parse(this.txtGovCFG8.Text) * 0x5f) / 100);
            if (!clsGlobal.Tools.Limit_check_ushort(this.txtEngCFG11.Text, low_limit, high_limit))
            {
                MessageBox.Show("The range of 'Load accept frequency' is " + low_limit.ToString() + " - " + high_limit.ToString() + "(Hz)", "Out of range", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return 1;
            }
            // The same 85% to 95% band applies to voltage: 480 V gives 408 to 456.
            low_limit = (ushort) ((ushort.Parse(this.txtRegCFG4.Text) * 0x55) / 100);
            high_limit = (ushort) ((ushort.Parse(this.txtRegCFG4.Text) * 0x5f) / 100);
            if (!clsGlobal.Tools.Limit_check_ushort(this.txtEngCFG12.Text, low_limit, high_limit))
            {
                MessageBox.Show("The range of 'Load accept voltage' is" + low_limit.ToString() + " - " + high_limit.ToString() + "(Vrms)", "Out of range", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return 1;
            }
            // On an H panel these two fields are hidden by set_display_init, so they are not
            // checked.
            if (!clsGlobal.isHPanel())
            {
                if (!clsGlobal.Tools.Limit_check_ushort(this.txtRegCFG10.Text, 50, 0x4b0))
                {
                    MessageBox.Show("The range of 'High Voltage Limit' is 50 - 1200(Vrms)", "Out of range", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    return 1;
                }
                if (!clsGlobal.Tools.Limit_check_ushort(this.txtRegCFG11.Text, 50, 0x3e8))
                {
                    MessageBox.Show("The range of 'Low Voltage Limit' is 50 - 1000(Vrms)", "Out of range", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    return 1;
                }
            }
            return 0;
        }

        /// <summary>
        /// Handles replies to GetEngData. A reply that is valid for curSID detaches this handler,
        /// and release_res removes any further subscriptions. The handler then decodes the block
        /// and does blocking reads of the regulator and governor values. Because the handler is
        /// detached first, those later replies are read by their own methods and not by this one.
        /// An empty or invalid buffer causes a resend and restarts the timer.
        /// </summary>
        private void clsComm_OnComm_eng(object sender, EventArgs e)
        {
            this.time_out.Stop();
            this.Cursor = Cursors.Default;
            Thread.Sleep(clsGlobal.delay_test);
            if (clsGlobal.Modbus_comm.clsComm.InBufferCount > 0)
            {
                this.recv_buff = (byte[]) clsGlobal.Modbus_comm.clsComm.Input;
                if (clsGlobal.Modbus_comm.IsValidResp(this.recv_buff, clsGlobal.curSID) == 0)
                {
                    clsGlobal.Modbus_comm.clsComm.OnComm -= new EventHandler(this.clsComm_OnComm_eng);
                    this.res_count = (byte) (this.res_count - 1);
                    this.release_res();
                    this.update_display();
                    this.Get_extra_data();
                    this.Get_gov_targetHz();
                    clsGlobal.Tools.setting_timer(0);
                    clsGlobal.setting_status = 3;
                }
                else
                {
                    this.GetEngData();
                    this.time_out.Start();
                }
            }
            else
            {
                this.GetEngData();
                this.time_out.Start();
            }
        }

        /// <summary>
        /// Swallows key presses in the preheat combo for users below level 1, so the keyboard
        /// cannot change the selection.
        /// </summary>
        private void comb_readonly(object sender, KeyPressEventArgs e)
        {
            if (clsGlobal.secu_level < 1)
            {
                e.Handled = true;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Fires for keys typed in any control, because InitializeComponent sets KeyPreview; only
        /// PrintScreen with no modifier prints.
        /// </summary>
        private void frmEngine_KeyUp(object sender, KeyEventArgs e)
        {
            if (((e.KeyCode == Keys.PrintScreen) && !e.Alt) && (!e.Control && !e.Shift))
            {
                this.print_this_form();
                e.Handled = true;
            }
        }

        /// <summary>
        /// Reads from the panel unless the application is offline and not connected. In that case
        /// it fills the fields from the clsGlobal copies.
        /// </summary>
        private void frmEngine_Load(object sender, EventArgs e)
        {
            if ((MainForm._set_offline != 1) || (clsGlobal._connect > 0))
            {
                this.Cursor = Cursors.WaitCursor;
                this.GetEngData();
                clsGlobal.Modbus_comm.clsComm.OnComm += new EventHandler(this.clsComm_OnComm_eng);
                this.res_count = (byte) (this.res_count + 1);
                this.time_out.Elapsed += new ElapsedEventHandler(this.time_out_Elapsed);
                this.time_out.Start();
            }
            else
            {
                this.update_screen();
                this.update_extra_screen();
            }
        }

        /// <summary>
        /// Finds the index of the combo text in preheat_str. Any text that does not match, such as
        /// the "(not valid)" text from update_screen, maps to 0, the first entry.
        /// </summary>
        private ushort Get_preheat(string preheat)
        {
            for (ushort i = 0; i < preheat_str.Length; i++)
            {
                if (preheat_str[i] == preheat)
                {
                    return i;
                }
            }
            return 0;
        }

        /// <summary>
        /// Reads 12 bytes from _External_Switch_Config_Struct into res_arr_TSload. It checks the
        /// input buffer after 200 ms, and once more after another 200 ms if the buffer was empty.
        /// If no valid reply arrives, the array stays zero-filled.
        /// </summary>
        private void get_TSload_per()
        {
            uint addr = clsModbus.curraddr("_External_Switch_Config_Struct");
            int len = this.ex_TSload_skip + 2;
            this.res_arr_TSload = new byte[len];
            clsGlobal.Modbus_comm.verReadWrite(clsGlobal.curSID, addr, (byte) len, 1, new byte[0]);
            Thread.Sleep(200);
            if (clsGlobal.Modbus_comm.clsComm.InBufferCount > 0)
            {
                byte[] buff = (byte[]) clsGlobal.Modbus_comm.clsComm.Input;
                if (clsGlobal.Modbus_comm.IsValidResp(buff, clsGlobal.curSID) == 0)
                {
                    Array.Copy(buff, 5, this.res_arr_TSload, 0, len);
                }
            }
            else
            {
                Thread.Sleep(200);
                if (clsGlobal.Modbus_comm.clsComm.InBufferCount > 0)
                {
                    byte[] buffer2 = (byte[]) clsGlobal.Modbus_comm.clsComm.Input;
                    if (clsGlobal.Modbus_comm.IsValidResp(buffer2, clsGlobal.curSID) == 0)
                    {
                        Array.Copy(buffer2, 5, this.res_arr_TSload, 0, len);
                    }
                }
            }
        }

        /// <summary>
        /// Integer percentages of target: 51 Hz at 60 Hz gives 5100/60 = 85, and 408 V at 480 V
        /// gives 85. Once check_limit has passed, the divisors are at least 48 and 100.
        /// </summary>
        private void get_cur_load_accept()
        {
            this.cur_loadF_per = (byte) ((100 * Convert.ToUInt16(this.txtEngCFG11.Text)) / Convert.ToUInt16(this.txtGovCFG8.Text));
            this.cur_loadV_per = (byte) ((100 * Convert.ToUInt16(this.txtEngCFG12.Text)) / Convert.ToUInt16(this.txtRegCFG4.Text));
        }

        /// <summary>
        /// Reads the regulator span from target volts through the low limit. The span is len bytes
        /// plus the skip_len lead-in, and it goes into res_arr. For example, with skip_len 0 and
        /// inter_len 10, len is 16: target volts is at bytes 0–1, the high limit at 10–11 and the
        /// low limit at 12–13. The three words go into RegArray[3], [9] and [10] and are shown in
        /// the fields.
        /// </summary>
        private void Get_extra_data()
        {
            int file;
            int rec;
            uint addr = clsModbus.curraddr("Reg_Target_Volts");
            clsGlobal.Modbus_comm.v_modbus_addr(addr, out file, out rec, out this.skip_len);
            this.inter_len = (int) (clsGlobal.vtag("Reg_hvlim") - clsGlobal.vtag("Reg_Target_Volts"));
            int len = (2 + this.inter_len) + 4;
            bool read_ok = false;
            this.res_arr = new byte[len + this.skip_len];
            clsGlobal.Modbus_comm.verReadWrite(clsGlobal.curSID, addr, (byte) len, 1, new byte[0]);
            // Waits 400 ms and checks the buffer, then tries once more if nothing has arrived. No
            // second request is sent.
            Thread.Sleep(400);
            if (clsGlobal.Modbus_comm.clsComm.InBufferCount > 0)
            {
                byte[] buff = (byte[]) clsGlobal.Modbus_comm.clsComm.Input;
                if (clsGlobal.Modbus_comm.IsValidResp(buff, clsGlobal.curSID) == 0)
                {
                    // Reply data starts at byte 5, the same as in the other reads in this form.
                    Array.Copy(buff, 5, this.res_arr, 0, len + this.skip_len);
                    read_ok = true;
                }
            }
            else
            {
                Thread.Sleep(400);
                if (clsGlobal.Modbus_comm.clsComm.InBufferCount > 0)
                {
                    byte[] buffer2 = (byte[]) clsGlobal.Modbus_comm.clsComm.Input;
                    if (clsGlobal.Modbus_comm.IsValidResp(buffer2, clsGlobal.curSID) == 0)
                    {
                        Array.Copy(buffer2, 5, this.res_arr, 0, len + this.skip_len);
                        read_ok = true;
                    }
                }
            }
            // If neither attempt succeeds, the fields keep their previous text and res_arr stays
            // zero-filled.
            if (read_ok)
            {
                int skip_len = this.skip_len;
                clsGlobal.reg.RegArray[3] = clsTools.Bytes_to_Word16(this.res_arr[skip_len], this.res_arr[skip_len + 1]);
                this.txtRegCFG4.Text = clsGlobal.reg.RegArray[3].ToString();
                skip_len += this.inter_len;
                clsGlobal.reg.RegArray[9] = clsTools.Bytes_to_Word16(this.res_arr[skip_len], this.res_arr[skip_len + 1]);
                this.txtRegCFG10.Text = clsGlobal.reg.RegArray[9].ToString();
                skip_len += 2;
                clsGlobal.reg.RegArray[10] = clsTools.Bytes_to_Word16(this.res_arr[skip_len], this.res_arr[skip_len + 1]);
                this.txtRegCFG11.Text = clsGlobal.reg.RegArray[10].ToString();
                base.Refresh();
            }
        }

        /// <summary>
        /// Sends the read for the target-Hz word up to 10 times, 400 ms apart, until IsValidResp
        /// returns 0. It then copies ex_gov_skip plus 2 bytes into res_arr_gov and stores the word
        /// in GovArray[7].
        /// </summary>
        private void Get_gov_targetHz()
        {
            int file;
            uint addr = clsModbus.curraddr("Gov_Target_Hz");
            // Both record outputs go to the same variable; only the skip offset is kept.
            clsGlobal.Modbus_comm.v_modbus_addr(addr, out file, out file, out this.ex_gov_skip);
            int len = 2;
            this.res_arr_gov = new byte[len + this.ex_gov_skip];
            byte[] buff = new byte[100];
            int tries = 0;
            do
            {
                clsGlobal.Modbus_comm.verReadWrite(clsGlobal.curSID, addr, (byte) len, 1, new byte[0]);
                Thread.Sleep(400);
                buff = (byte[]) clsGlobal.Modbus_comm.clsComm.Input;
                tries++;
            }
            while ((clsGlobal.Modbus_comm.IsValidResp(buff, clsGlobal.curSID) > 0) && (tries < 10));
            if (tries < 10)
            {
                Array.Copy(buff, 5, this.res_arr_gov, 0, len + this.ex_gov_skip);
                if (this.res_arr_gov.Length > 0)
                {
                    int ex_gov_skip = this.ex_gov_skip;
                    clsGlobal.gov.GovArray[7] = clsTools.Bytes_to_Word16(this.res_arr_gov[ex_gov_skip], this.res_arr_gov[ex_gov_skip + 1]);
                    this.txtGovCFG8.Text = clsGlobal.gov.Target_Hz.ToString();
                }
            }
        }

        /// <summary>
        /// Starts the non-blocking read of 0x40 bytes from EN_Transfer_Enable (mode 1 is a read;
        /// the writes use mode 2). Setting InBufferCount to 0 on the MSComm control clears stale
        /// input, so the next OnComm sees only this reply.
        /// </summary>
        private void GetEngData()
        {
            uint addr = clsModbus.curraddr("EN_Transfer_Enable");
            clsGlobal.Modbus_comm.clsComm.InBufferCount = 0;
            clsGlobal.Modbus_comm.verReadWrite(clsGlobal.curSID, addr, 0x40, 1, new byte[0]);
        }

        /// <summary>
        /// In the layout, every editable field sends KeyDown and MouseDown to Security_warning, and
        /// TextChanged or SelectedIndexChanged to Anything_Changed.
        /// </summary>
        private void InitializeComponent()
        {
            this.btnClose = new Button();
            this.btnApply = new Button();
            this.txtEngCFG12 = new TextBox();
            this.txtEngCFG11 = new TextBox();
            this.txtEngCFG10 = new TextBox();
            this.txtEngCFG9 = new TextBox();
            this.txtEngCFG8 = new TextBox();
            this.txtEngCFG7 = new TextBox();
            this.txtEngCFG6 = new TextBox();
            this.txtEngCFG5 = new TextBox();
            this.txtEngCFG4 = new TextBox();
            this.txtEngCFG3 = new TextBox();
            this.label12 = new Label();
            this.label13 = new Label();
            this.label14 = new Label();
            this.label15 = new Label();
            this.VF_Slope = new Label();
            this.label6 = new Label();
            this.label7 = new Label();
            this.label8 = new Label();
            this.label3 = new Label();
            this.label4 = new Label();
            this.label2 = new Label();
            this.combPreheat = new ComboBox();
            this.txtGovCFG8 = new TextBox();
            this.label10 = new Label();
            this.txtRegCFG11 = new TextBox();
            this.txtRegCFG10 = new TextBox();
            this.txtRegCFG4 = new TextBox();
            this.lbl_RegCFG11 = new Label();
            this.lbl_RegCFG10 = new Label();
            this.label11 = new Label();
            this.btnHelp = new Button();
            this.helpProvider1 = new HelpProvider();
            this.btnPrint = new Button();
            base.SuspendLayout();
            this.btnClose.Font = new Font("Microsoft Sans Serif", 8.25f, FontStyle.Bold, GraphicsUnit.Point, 0);
            this.btnClose.Location = new Point(0x1f8, 0x158);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new Size(0x60, 0x25);
            this.btnClose.TabIndex = 0x12;
            this.btnClose.Text = "&Close";
            this.btnClose.Click += new EventHandler(this.btnClose_Click);
            this.btnApply.Font = new Font("Microsoft Sans Serif", 8.25f, FontStyle.Bold, GraphicsUnit.Point, 0);
            this.btnApply.Location = new Point(0x128, 0x158);
            this.btnApply.Name = "btnApply";
            this.btnApply.Size = new Size(0x60, 0x25);
            this.btnApply.TabIndex = 0x10;
            this.btnApply.Text = "&Apply";
            this.btnApply.Click += new EventHandler(this.btnApply_Click);
            this.txtEngCFG12.BackColor = Color.FromArgb(0xff, 0xc0, 0xc0);
            this.txtEngCFG12.Font = new Font("Microsoft Sans Serif", 9.75f, FontStyle.Bold, GraphicsUnit.Point, 0);
            this.txtEngCFG12.Location = new Point(0x266, 0xaf);
            this.txtEngCFG12.Name = "txtEngCFG12";
            this.txtEngCFG12.Size = new Size(0x60, 0x1a);
            this.txtEngCFG12.TabIndex = 13;
            this.txtEngCFG12.Text = "";
            this.txtEngCFG12.KeyDown += new KeyEventHandler(this.Security_warning);
            this.txtEngCFG12.MouseDown += new MouseEventHandler(this.Security_warning);
            this.txtEngCFG12.TextChanged += new EventHandler(this.Anything_Changed);
            this.txtEngCFG11.BackColor = Color.FromArgb(0xff, 0xc0, 0xc0);
            this.txtEngCFG11.Font = new Font("Microsoft Sans Serif", 9.75f, FontStyle.Bold, GraphicsUnit.Point, 0);
            this.txtEngCFG11.Location = new Point(0x266, 0x8a);
            this.txtEngCFG11.Name = "txtEngCFG11";
            this.txtEngCFG11.Size = new Size(0x60, 0x1a);
            this.txtEngCFG11.TabIndex = 12;
            this.txtEngCFG11.Text = "";
            this.txtEngCFG11.KeyDown += new KeyEventHandler(this.Security_warning);
            this.txtEngCFG11.MouseDown += new MouseEventHandler(this.Security_warning);
            this.txtEngCFG11.TextChanged += new EventHandler(this.Anything_Changed);
            this.txtEngCFG10.BackColor = Color.FromArgb(0xff, 0xc0, 0xc0);
            this.txtEngCFG10.Font = new Font("Microsoft Sans Serif", 9.75f, FontStyle.Bold, GraphicsUnit.Point, 0);
            this.txtEngCFG10.Location = new Point(0x266, 0x66);
            this.txtEngCFG10.Name = "txtEngCFG10";
            this.txtEngCFG10.Size = new Size(0x60, 0x1a);
            this.txtEngCFG10.TabIndex = 11;
            this.txtEngCFG10.Text = "";
            this.txtEngCFG10.KeyDown += new KeyEventHandler(this.Security_warning);
            this.txtEngCFG10.MouseDown += new MouseEventHandler(this.Security_warning);
            this.txtEngCFG10.TextChanged += new EventHandler(this.Anything_Changed);
            this.txtEngCFG9.BackColor = Color.FromArgb(0xff, 0xc0, 0xc0);
            this.txtEngCFG9.Font = new Font("Microsoft Sans Serif", 9.75f, FontStyle.Bold, GraphicsUnit.Point, 0);
            this.txtEngCFG9.Location = new Point(0x266, 0x4a);
            this.txtEngCFG9.Name = "txtEngCFG9";
            this.txtEngCFG9.Size = new Size(0x60, 0x1a);
            this.txtEngCFG9.TabIndex = 10;
            this.txtEngCFG9.Text = "";
            this.txtEngCFG9.KeyDown += new KeyEventHandler(this.Security_warning);
            this.txtEngCFG9.MouseDown += new MouseEventHandler(this.Security_warning);
            this.txtEngCFG9.TextChanged += new EventHandler(this.Anything_Changed);
            this.txtEngCFG8.BackColor = Color.FromArgb(0xff, 0xc0, 0xc0);
            this.txtEngCFG8.Font = new Font("Microsoft Sans Serif", 9.75f, FontStyle.Bold, GraphicsUnit.Point, 0);
            this.txtEngCFG8.Location = new Point(0x266, 0x25);
            this.txtEngCFG8.Name = "txtEngCFG8";
            this.txtEngCFG8.Size = new Size(0x60, 0x1a);
            this.txtEngCFG8.TabIndex = 9;
            this.txtEngCFG8.Text = "";
            this.txtEngCFG8.KeyDown += new KeyEventHandler(this.Security_warning);
            this.txtEngCFG8.MouseDown += new MouseEventHandler(this.Security_warning);
            this.txtEngCFG8.TextChanged += new EventHandler(this.Anything_Changed);
            this.txtEngCFG7.BackColor = Color.FromArgb(0xff, 0xc0, 0xc0);
            this.txtEngCFG7.Font = new Font("Microsoft Sans Serif", 9.75f, FontStyle.Bold, GraphicsUnit.Point, 0);
            this.txtEngCFG7.Location = new Point(250, 0xb9);
            this.txtEngCFG7.Name = "txtEngCFG7";
            this.txtEngCFG7.Size = new Size(0x60, 0x1a);
            this.txtEngCFG7.TabIndex = 5;
            this.txtEngCFG7.Text = "";
            this.txtEngCFG7.KeyDown += new KeyEventHandler(this.Security_warning);
            this.txtEngCFG7.MouseDown += new MouseEventHandler(this.Security_warning);
            this.txtEngCFG7.TextChanged += new EventHandler(this.Anything_Changed);
            this.txtEngCFG6.BackColor = Color.FromArgb(0xff, 0xc0, 0xc0);
            this.txtEngCFG6.Font = new Font("Microsoft Sans Serif", 9.75f, FontStyle.Bold, GraphicsUnit.Point, 0);
            this.txtEngCFG6.Location = new Point(250, 0x94);
            this.txtEngCFG6.Name = "txtEngCFG6";
            this.txtEngCFG6.Size = new Size(0x60, 0x1a);
            this.txtEngCFG6.TabIndex = 4;
            this.txtEngCFG6.Text = "";
            this.txtEngCFG6.KeyDown += new KeyEventHandler(this.Security_warning);
            this.txtEngCFG6.MouseDown += new MouseEventHandler(this.Security_warning);
            this.txtEngCFG6.TextChanged += new EventHandler(this.Anything_Changed);
            this.txtEngCFG5.BackColor = Color.FromArgb(0xff, 0xc0, 0xc0);
            this.txtEngCFG5.Font = new Font("Microsoft Sans Serif", 9.75f, FontStyle.Bold, GraphicsUnit.Point, 0);
            this.txtEngCFG5.Location = new Point(250, 0x6f);
            this.txtEngCFG5.Name = "txtEngCFG5";
            this.txtEngCFG5.Size = new Size(0x60, 0x1a);
            this.txtEngCFG5.TabIndex = 3;
            this.txtEngCFG5.Text = "";
            this.txtEngCFG5.KeyDown += new KeyEventHandler(this.Security_warning);
            this.txtEngCFG5.MouseDown += new MouseEventHandler(this.Security_warning);
            this.txtEngCFG5.TextChanged += new EventHandler(this.Anything_Changed);
            this.txtEngCFG4.BackColor = Color.FromArgb(0xff, 0xc0, 0xc0);
            this.txtEngCFG4.Font = new Font("Microsoft Sans Serif", 9.75f, FontStyle.Bold, GraphicsUnit.Point, 0);
            this.txtEngCFG4.Location = new Point(250, 0x4a);
            this.txtEngCFG4.Name = "txtEngCFG4";
            this.txtEngCFG4.Size = new Size(0x60, 0x1a);
            this.txtEngCFG4.TabIndex = 2;
            this.txtEngCFG4.Text = "";
            this.txtEngCFG4.KeyDown += new KeyEventHandler(this.Security_warning);
            this.txtEngCFG4.MouseDown += new MouseEventHandler(this.Security_warning);
            this.txtEngCFG4.TextChanged += new EventHandler(this.Anything_Changed);
            this.txtEngCFG3.BackColor = Color.FromArgb(0xff, 0xc0, 0xc0);
            this.txtEngCFG3.Font = new Font("Microsoft Sans Serif", 9.75f, FontStyle.Bold, GraphicsUnit.Point, 0);
            this.txtEngCFG3.Location = new Point(250, 0x25);
            this.txtEngCFG3.Name = "txtEngCFG3";
            this.txtEngCFG3.Size = new Size(0x60, 0x1a);
            this.txtEngCFG3.TabIndex = 1;
            this.txtEngCFG3.Text = "";
            this.txtEngCFG3.KeyDown += new KeyEventHandler(this.Security_warning);
            this.txtEngCFG3.MouseDown += new MouseEventHandler(this.Security_warning);
            this.txtEngCFG3.TextChanged += new EventHandler(this.Anything_Changed);
            this.label12.Font = new Font("Microsoft Sans Serif", 9.75f, FontStyle.Bold, GraphicsUnit.Point, 0);
            this.label12.Location = new Point(0x163, 0xaf);
            this.label12.Name = "label12";
            this.label12.Size = new Size(250, 0x1c);
            this.label12.TabIndex = 0x21;
            this.label12.Text = "Load accept voltage (Vrms)";
            this.label12.TextAlign = ContentAlignment.MiddleLeft;
            this.label13.Font = new Font("Microsoft Sans Serif", 9.75f, FontStyle.Bold, GraphicsUnit.Point, 0);
            this.label13.Location = new Point(0x163, 0x8a);
            this.label13.Name = "label13";
            this.label13.Size = new Size(250, 0x1c);
            this.label13.TabIndex = 0x20;
            this.label13.Text = "Load accept frequency (Hz)";
            this.label13.TextAlign = ContentAlignment.MiddleLeft;
            this.label14.Font = new Font("Microsoft Sans Serif", 9.75f, FontStyle.Bold, GraphicsUnit.Point, 0);
            this.label14.Location = new Point(0x163, 0x66);
            this.label14.Name = "label14";
            this.label14.Size = new Size(250, 0x1b);
            this.label14.TabIndex = 0x1f;
            this.label14.Text = "Number of start attempts";
            this.label14.TextAlign = ContentAlignment.MiddleLeft;
            this.label15.Font = new Font("Microsoft Sans Serif", 9.75f, FontStyle.Bold, GraphicsUnit.Point, 0);
            this.label15.Location = new Point(0x163, 0x41);
            this.label15.Name = "label15";
            this.label15.Size = new Size(250, 0x1b);
            this.label15.TabIndex = 30;
            this.label15.Text = "Pause between cranks time (s)";
            this.label15.TextAlign = ContentAlignment.MiddleLeft;
            this.VF_Slope.Font = new Font("Microsoft Sans Serif", 9.75f, FontStyle.Bold, GraphicsUnit.Point, 0);
            this.VF_Slope.Location = new Point(0x163, 0x20);
            this.VF_Slope.Name = "VF_Slope";
            this.VF_Slope.Size = new Size(250, 0x1b);
            this.VF_Slope.TabIndex = 0x1d;
            this.VF_Slope.Text = "Engine Cooldown time (s)";
            this.VF_Slope.TextAlign = ContentAlignment.MiddleLeft;
            this.label6.Font = new Font("Microsoft Sans Serif", 9.75f, FontStyle.Bold, GraphicsUnit.Point, 0);
            this.label6.Location = new Point(0x13, 0xb9);
            this.label6.Name = "label6";
            this.label6.Size = new Size(0xca, 0x1b);
            this.label6.TabIndex = 0x19;
            this.label6.Text = "Engine Warmup time (s)";
            this.label6.TextAlign = ContentAlignment.MiddleLeft;
            this.label7.Font = new Font("Microsoft Sans Serif", 9.75f, FontStyle.Bold, GraphicsUnit.Point, 0);
            this.label7.Location = new Point(0x13, 0x94);
            this.label7.Name = "label7";
            this.label7.Size = new Size(0xca, 0x1b);
            this.label7.TabIndex = 0x18;
            this.label7.Text = "Alarm hold off time (s)";
            this.label7.TextAlign = ContentAlignment.MiddleLeft;
            this.label8.Font = new Font("Microsoft Sans Serif", 9.75f, FontStyle.Bold, GraphicsUnit.Point, 0);
            this.label8.Location = new Point(0x13, 0x6f);
            this.label8.Name = "label8";
            this.label8.Size = new Size(0xca, 0x1b);
            this.label8.TabIndex = 0x17;
            this.label8.Text = "Crank time (s)";
            this.label8.TextAlign = ContentAlignment.MiddleLeft;
            this.label3.Font = new Font("Microsoft Sans Serif", 9.75f, FontStyle.Bold, GraphicsUnit.Point, 0);
            this.label3.Location = new Point(0x13, 0x4a);
            this.label3.Name = "label3";
            this.label3.Size = new Size(0xdd, 0x1c);
            this.label3.TabIndex = 0x16;
            this.label3.Text = "Start detection RPM (rpm)";
            this.label3.TextAlign = ContentAlignment.MiddleLeft;
            this.label4.Font = new Font("Microsoft Sans Serif", 9.75f, FontStyle.Bold, GraphicsUnit.Point, 0);
            this.label4.Location = new Point(0x13, 0x25);
            this.label4.Name = "label4";
            this.label4.Size = new Size(0xca, 0x1b);
            this.label4.TabIndex = 0x15;
            this.label4.Text = "Preheat time (s)";
            this.label4.TextAlign = ContentAlignment.MiddleLeft;
            this.label2.Font = new Font("Microsoft Sans Serif", 9.75f, FontStyle.Bold, GraphicsUnit.Point, 0);
            this.label2.Location = new Point(0x13, 0x128);
            this.label2.Name = "label2";
            this.label2.Size = new Size(0xca, 0x1c);
            this.label2.TabIndex = 0x1c;
            this.label2.Text = "Preheat Enable";
            this.label2.TextAlign = ContentAlignment.MiddleLeft;
            this.combPreheat.BackColor = Color.FromArgb(0xff, 0xc0, 0xc0);
            this.combPreheat.DropDownStyle = ComboBoxStyle.DropDownList;
            this.combPreheat.Location = new Point(250, 0x128);
            this.combPreheat.Name = "combPreheat";
            this.combPreheat.Size = new Size(0x180, 0x18);
            this.combPreheat.TabIndex = 8;
            this.combPreheat.KeyDown += new KeyEventHandler(this.Security_warning);
            this.combPreheat.MouseDown += new MouseEventHandler(this.Security_warning);
            this.combPreheat.KeyPress += new KeyPressEventHandler(this.comb_readonly);
            this.combPreheat.SelectedIndexChanged += new EventHandler(this.Anything_Changed);
            this.txtGovCFG8.BackColor = Color.FromArgb(0xff, 0xc0, 0xc0);
            this.txtGovCFG8.Font = new Font("Microsoft Sans Serif", 9.75f, FontStyle.Bold, GraphicsUnit.Point, 0);
            this.txtGovCFG8.Location = new Point(250, 0xde);
            this.txtGovCFG8.Name = "txtGovCFG8";
            this.txtGovCFG8.Size = new Size(0x60, 0x1a);
            this.txtGovCFG8.TabIndex = 6;
            this.txtGovCFG8.Text = "";
            this.txtGovCFG8.KeyDown += new KeyEventHandler(this.Security_warning);
            this.txtGovCFG8.MouseDown += new MouseEventHandler(this.Security_warning);
            this.txtGovCFG8.TextChanged += new EventHandler(this.Anything_Changed);
            this.label10.Font = new Font("Microsoft Sans Serif", 9.75f, FontStyle.Bold, GraphicsUnit.Point, 0);
            this.label10.Location = new Point(0x13, 0xde);
            this.label10.Name = "label10";
            this.label10.Size = new Size(0xca, 0x1b);
            this.label10.TabIndex = 0x1a;
            this.label10.Text = "Target_Hz (Hz)";
            this.label10.TextAlign = ContentAlignment.MiddleLeft;
            this.txtRegCFG11.BackColor = Color.FromArgb(0xff, 0xc0, 0xc0);
            this.txtRegCFG11.Font = new Font("Microsoft Sans Serif", 9.75f, FontStyle.Bold, GraphicsUnit.Point, 0);
            this.txtRegCFG11.Location = new Point(0x266, 0xf9);
            this.txtRegCFG11.Name = "txtRegCFG11";
            this.txtRegCFG11.Size = new Size(0x60, 0x1a);
            this.txtRegCFG11.TabIndex = 15;
            this.txtRegCFG11.Text = "";
            this.txtRegCFG11.KeyDown += new KeyEventHandler(this.Security_warning);
            this.txtRegCFG11.MouseDown += new MouseEventHandler(this.Security_warning);
            this.txtRegCFG11.TextChanged += new EventHandler(this.Anything_Changed);
            this.txtRegCFG10.BackColor = Color.FromArgb(0xff, 0xc0, 0xc0);
            this.txtRegCFG10.Font = new Font("Microsoft Sans Serif", 9.75f, FontStyle.Bold, GraphicsUnit.Point, 0);
            this.txtRegCFG10.Location = new Point(0x266, 212);
            this.txtRegCFG10.Name = "txtRegCFG10";
            this.txtRegCFG10.Size = new Size(0x60, 0x1a);
            this.txtRegCFG10.TabIndex = 14;
            this.txtRegCFG10.Text = "";
            this.txtRegCFG10.KeyDown += new KeyEventHandler(this.Security_warning);
            this.txtRegCFG10.MouseDown += new MouseEventHandler(this.Security_warning);
            this.txtRegCFG10.TextChanged += new EventHandler(this.Anything_Changed);
            this.txtRegCFG4.BackColor = Color.FromArgb(0xff, 0xc0, 0xc0);
            this.txtRegCFG4.Font = new Font("Microsoft Sans Serif", 9.75f, FontStyle.Bold, GraphicsUnit.Point, 0);
            this.txtRegCFG4.Location = new Point(250, 0x102);
            this.txtRegCFG4.Name = "txtRegCFG4";
            this.txtRegCFG4.Size = new Size(0x60, 0x1a);
            this.txtRegCFG4.TabIndex = 7;
            this.txtRegCFG4.Text = "";
            this.txtRegCFG4.KeyDown += new KeyEventHandler(this.Security_warning);
            this.txtRegCFG4.MouseDown += new MouseEventHandler(this.Security_warning);
            this.txtRegCFG4.TextChanged += new EventHandler(this.Anything_Changed);
            this.lbl_RegCFG11.Font = new Font("Microsoft Sans Serif", 9.75f, FontStyle.Bold, GraphicsUnit.Point, 0);
            this.lbl_RegCFG11.Location = new Point(0x163, 0xf9);
            this.lbl_RegCFG11.Name = "lbl_RegCFG11";
            this.lbl_RegCFG11.Size = new Size(250, 0x1c);
            this.lbl_RegCFG11.TabIndex = 0x23;
            this.lbl_RegCFG11.Text = "Low Voltage Limit (Vrms)";
            this.lbl_RegCFG11.TextAlign = ContentAlignment.MiddleLeft;
            this.lbl_RegCFG10.Font = new Font("Microsoft Sans Serif", 9.75f, FontStyle.Bold, GraphicsUnit.Point, 0);
            this.lbl_RegCFG10.Location = new Point(0x163, 212);
            this.lbl_RegCFG10.Name = "lbl_RegCFG10";
            this.lbl_RegCFG10.Size = new Size(250, 0x1c);
            this.lbl_RegCFG10.TabIndex = 0x22;
            this.lbl_RegCFG10.Text = "High Voltage Limit (Vrms)";
            this.lbl_RegCFG10.TextAlign = ContentAlignment.MiddleLeft;
            this.label11.Font = new Font("Microsoft Sans Serif", 9.75f, FontStyle.Bold, GraphicsUnit.Point, 0);
            this.label11.Location = new Point(0x13, 0x102);
            this.label11.Name = "label11";
            this.label11.Size = new Size(0xca, 0x1c);
            this.label11.TabIndex = 0x1b;
            this.label11.Text = "Target Volts (Vrms)";
            this.label11.TextAlign = ContentAlignment.MiddleLeft;
            this.btnHelp.Font = new Font("Microsoft Sans Serif", 8.25f, FontStyle.Bold, GraphicsUnit.Point, 0);
            this.btnHelp.Location = new Point(0x268, 0x158);
            this.btnHelp.Name = "btnHelp";
            this.btnHelp.Size = new Size(0x60, 0x25);
            this.btnHelp.TabIndex = 19;
            this.btnHelp.Text = "&Help";
            this.btnHelp.Click += new EventHandler(this.btnHelp_Click);
            this.btnPrint.Font = new Font("Microsoft Sans Serif", 8.25f, FontStyle.Bold, GraphicsUnit.Point, 0);
            this.btnPrint.Location = new Point(400, 0x158);
            this.btnPrint.Name = "btnPrint";
            this.btnPrint.Size = new Size(0x60, 0x25);
            this.btnPrint.TabIndex = 0x11;
            this.btnPrint.Text = "&Print";
            this.btnPrint.Click += new EventHandler(this.btnPrint_Click);
            base.AutoScaleBaseSize = new Size(6, 15);
            base.ClientSize = new Size(0x2d8, 392);
            base.Controls.Add(this.btnPrint);
            base.Controls.Add(this.btnHelp);
            base.Controls.Add(this.txtRegCFG11);
            base.Controls.Add(this.txtRegCFG10);
            base.Controls.Add(this.txtRegCFG4);
            base.Controls.Add(this.txtGovCFG8);
            base.Controls.Add(this.txtEngCFG12);
            base.Controls.Add(this.txtEngCFG11);
            base.Controls.Add(this.txtEngCFG10);
            base.Controls.Add(this.txtEngCFG9);
            base.Controls.Add(this.txtEngCFG8);
            base.Controls.Add(this.txtEngCFG7);
            base.Controls.Add(this.txtEngCFG6);
            base.Controls.Add(this.txtEngCFG5);
            base.Controls.Add(this.txtEngCFG4);
            base.Controls.Add(this.txtEngCFG3);
            base.Controls.Add(this.lbl_RegCFG11);
            base.Controls.Add(this.lbl_RegCFG10);
            base.Controls.Add(this.label11);
            base.Controls.Add(this.label10);
            base.Controls.Add(this.combPreheat);
            base.Controls.Add(this.btnClose);
            base.Controls.Add(this.btnApply);
            base.Controls.Add(this.label12);
            base.Controls.Add(this.label13);
            base.Controls.Add(this.label14);
            base.Controls.Add(this.label15);
            base.Controls.Add(this.VF_Slope);
            base.Controls.Add(this.label6);
            base.Controls.Add(this.label7);
            base.Controls.Add(this.label8);
            base.Controls.Add(this.label3);
            base.Controls.Add(this.label4);
            base.Controls.Add(this.label2);
            base.KeyPreview = true;
            base.MaximizeBox = false;
            base.MinimizeBox = false;
            base.Name = "frmEngine";
            this.helpProvider1.SetShowHelp(this, true);
            this.Text = "Engine Settings";
            base.Load += new EventHandler(this.frmEngine_Load);
            base.KeyUp += new KeyEventHandler(this.frmEngine_KeyUp);
            base.ResumeLayout(false);
        }

        /// <summary>
        /// Builds and prints a report with its Engine section flag set, then disposes the report
        /// form.
        /// </summary>
        private void print_this_form()
        {
            frmReports reports = new frmReports();
            reports.ReportSectionFlags.Engine = true;
            reports.generate_report();
            reports.Print_Report();
            reports.Dispose();
        }

        /// <summary>
        /// Removes the handler res_count more times. Removing a delegate that is not subscribed has
        /// no effect, and res_count itself is left unchanged.
        /// </summary>
        private void release_res()
        {
            if (this.res_count != 0)
            {
                for (byte i = 0; i < this.res_count; i = (byte) (i + 1))
                {
                    clsGlobal.Modbus_comm.clsComm.OnComm -= new EventHandler(this.clsComm_OnComm_eng);
                }
            }
            Thread.Sleep(clsGlobal.delay_test);
        }

        /// <summary>
        /// Only unmodified keys trigger the warning. For users below level 1 the key is also marked
        /// handled, so it is not typed.
        /// </summary>
        private void Security_warning(object sender, KeyEventArgs e)
        {
            if (!(e.Alt || e.Control || e.Shift))
            {
                this.warning_msg();
                if (clsGlobal.secu_level < 1)
                {
                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// warning_msg checks the level itself, so clicks from users at level 1 or above pass
        /// silently.
        /// </summary>
        private void Security_warning(object sender, MouseEventArgs e)
        {
            this.warning_msg();
        }

        /// <summary>
        /// Applies the read-only state for low security levels. On an H panel it also hides the
        /// high and low voltage limit fields, which check_limit then skips.
        /// </summary>
        private void set_display_init()
        {
            if (clsGlobal.secu_level < 1)
            {
                this.txtEngCFG3.ReadOnly = true;
                this.txtEngCFG4.ReadOnly = true;
                this.txtEngCFG5.ReadOnly = true;
                this.txtEngCFG6.ReadOnly = true;
                this.txtEngCFG7.ReadOnly = true;
                this.txtGovCFG8.ReadOnly = true;
                this.txtRegCFG4.ReadOnly = true;
                this.txtEngCFG8.ReadOnly = true;
                this.txtEngCFG9.ReadOnly = true;
                this.txtEngCFG10.ReadOnly = true;
                this.txtEngCFG11.ReadOnly = true;
                this.txtRegCFG10.ReadOnly = true;
                this.txtRegCFG11.ReadOnly = true;
            }
            if (clsGlobal.isHPanel())
            {
                this.lbl_RegCFG10.Visible = false;
                this.lbl_RegCFG11.Visible = false;
                this.txtRegCFG10.Visible = false;
                this.txtRegCFG11.Visible = false;
            }
        }

        /// <summary>
        /// Each expiry resends the request, up to five times, so at most six requests are made in
        /// all. After that it detaches the reply handler and the fields keep their current
        /// contents.
        /// </summary>
        private void time_out_Elapsed(object sender, ElapsedEventArgs e)
        {
            this.time_out.Stop();
            if (this.re_try_count < 5)
            {
                this.re_try_count = (byte) (this.re_try_count + 1);
                this.GetEngData();
                this.time_out.Start();
            }
            else
            {
                clsGlobal.Modbus_comm.clsComm.OnComm -= new EventHandler(this.clsComm_OnComm_eng);
                this.res_count = (byte) (this.res_count - 1);
            }
        }

        /// <summary>
        /// Writes the engine block (0x18 bytes from set_data), then the regulator span, then the
        /// governor word. Each write is tried up to 10 times, 400 ms apart. Because of
        /// short-circuit evaluation, each later write runs only if the earlier ones succeeded.
        /// Regulator multi-voltage parameters are synced only when all three writes succeed.
        /// </summary>
        private void Update_panel()
        {
            short tries = 0;
            uint addr = clsModbus.curraddr("EN_Transfer_Enable");
            byte[] buff = new byte[100];
            do
            {
                clsGlobal.Modbus_comm.verReadWrite(clsGlobal.curSID, addr, 0x18, 2, this.set_data);
                Thread.Sleep(400);
                buff = (byte[]) clsGlobal.Modbus_comm.clsComm.Input;
                tries = (short) (tries + 1);
            }
            while ((clsGlobal.Modbus_comm.IsValidResp(buff, clsGlobal.curSID) > 0) && (tries < 10));
            if ((clsGlobal.Modbus_comm.IsValidResp(buff, clsGlobal.curSID) > 0) || !this.update_extra() || !this.update_gov())
            {
                MessageBox.Show("The engine settings could not be written to the panel.", "Communication error", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                this.btnApply.Enabled = true;
                return;
            }
            frmRegulator.Sync_MultiVoltage_Parameters();
        }

        /// <summary>
        /// The write length matches res_arr.Length from Get_extra_data, so the whole buffer goes
        /// back. This includes the skip lead-in and the bytes between target volts and the high
        /// limit, unchanged from the read. It returns true when the last reply is valid.
        /// </summary>
        private bool update_extra()
        {
            short tries = 0;
            int len = ((this.skip_len + 2) + this.inter_len) + 4;
            uint addr = clsModbus.curraddr("Reg_Target_Volts");
            byte[] buff = new byte[100];
            do
            {
                clsGlobal.Modbus_comm.verReadWrite(clsGlobal.curSID, addr, (byte) len, 2, this.res_arr);
                Thread.Sleep(400);
                buff = (byte[]) clsGlobal.Modbus_comm.clsComm.Input;
                tries = (short) (tries + 1);
            }
            while ((clsGlobal.Modbus_comm.IsValidResp(buff, clsGlobal.curSID) > 0) && (tries < 10));
            return clsGlobal.Modbus_comm.IsValidResp(buff, clsGlobal.curSID) == 0;
        }

        /// <summary>
        /// Always updates the clsGlobal copies from the text fields. The byte buffers are patched
        /// only when connected, at the offsets Get_gov_targetHz and Get_extra_data used to read
        /// them.
        /// </summary>
        private void update_extra_ram()
        {
            int ex_gov_skip = this.ex_gov_skip;
            clsGlobal.gov.Target_Hz = ushort.Parse(this.txtGovCFG8.Text);
            if (clsGlobal._connect > 0)
            {
                clsTools.Word16_to_Bytes(clsGlobal.gov.GovArray[7], ref this.res_arr_gov[ex_gov_skip], ref this.res_arr_gov[ex_gov_skip + 1]);
            }
            // From this point the local is reused as the offset into res_arr, not res_arr_gov.
            ex_gov_skip = this.skip_len;
            clsGlobal.reg.RegArray[3] = ushort.Parse(this.txtRegCFG4.Text);
            if (clsGlobal._connect > 0)
            {
                clsTools.Word16_to_Bytes(clsGlobal.reg.RegArray[3], ref this.res_arr[ex_gov_skip], ref this.res_arr[ex_gov_skip + 1]);
            }
            ex_gov_skip += this.inter_len;
            clsGlobal.reg.RegArray[9] = ushort.Parse(this.txtRegCFG10.Text);
            if (clsGlobal._connect > 0)
            {
                clsTools.Word16_to_Bytes(clsGlobal.reg.RegArray[9], ref this.res_arr[ex_gov_skip], ref this.res_arr[ex_gov_skip + 1]);
            }
            ex_gov_skip += 2;
            clsGlobal.reg.RegArray[10] = ushort.Parse(this.txtRegCFG11.Text);
            if (clsGlobal._connect > 0)
            {
                clsTools.Word16_to_Bytes(clsGlobal.reg.RegArray[10], ref this.res_arr[ex_gov_skip], ref this.res_arr[ex_gov_skip + 1]);
            }
        }

        /// <summary>
        /// Offline counterpart of Get_extra_data, taking the values from the clsGlobal copies.
        /// </summary>
        private void update_extra_screen()
        {
            this.txtGovCFG8.Text = clsGlobal.gov.Target_Hz.ToString();
            this.txtRegCFG4.Text = clsGlobal.reg.Target_Volts.ToString();
            this.txtRegCFG10.Text = clsGlobal.reg.hvlim.ToString();
            this.txtRegCFG11.Text = clsGlobal.reg.lvlim.ToString();
        }

        /// <summary>
        /// Writes ex_gov_skip plus 2 bytes, which is all of res_arr_gov, and returns true when the
        /// last reply is valid.
        /// </summary>
        private bool update_gov()
        {
            short tries = 0;
            int len = this.ex_gov_skip + 2;
            uint addr = clsModbus.curraddr("Gov_Target_Hz");
            byte[] buff = new byte[100];
            do
            {
                clsGlobal.Modbus_comm.verReadWrite(clsGlobal.curSID, addr, (byte) len, 2, this.res_arr_gov);
                Thread.Sleep(400);
                buff = (byte[]) clsGlobal.Modbus_comm.clsComm.Input;
                tries = (short) (tries + 1);
            }
            while ((clsGlobal.Modbus_comm.IsValidResp(buff, clsGlobal.curSID) > 0) && (tries < 10));
            return clsGlobal.Modbus_comm.IsValidResp(buff, clsGlobal.curSID) == 0;
        }

        /// <summary>
        /// Fields fill EngArray[1] to [11] in the same order update_screen reads them. EngArray[0]
        /// is not taken from the form, so the value decoded from the panel is sent back unchanged.
        /// Packing RWsize/2 words needs RWsize to be no more than the 32 bytes of set_data.
        /// </summary>
        private void Update_ram()
        {
            int index = 1;
            clsGlobal.eng.EngArray[index] = this.Get_preheat(this.combPreheat.Text);
            index++;
            clsGlobal.eng.EngArray[index] = ushort.Parse(this.txtEngCFG3.Text);
            index++;
            clsGlobal.eng.EngArray[index] = ushort.Parse(this.txtEngCFG4.Text);
            index++;
            clsGlobal.eng.EngArray[index] = ushort.Parse(this.txtEngCFG5.Text);
            index++;
            clsGlobal.eng.EngArray[index] = ushort.Parse(this.txtEngCFG6.Text);
            index++;
            clsGlobal.eng.EngArray[index] = ushort.Parse(this.txtEngCFG7.Text);
            index++;
            clsGlobal.eng.EngArray[index] = ushort.Parse(this.txtEngCFG8.Text);
            index++;
            clsGlobal.eng.EngArray[index] = ushort.Parse(this.txtEngCFG9.Text);
            index++;
            clsGlobal.eng.EngArray[index] = ushort.Parse(this.txtEngCFG10.Text);
            index++;
            clsGlobal.eng.EngArray[index] = ushort.Parse(this.txtEngCFG11.Text);
            index++;
            clsGlobal.eng.EngArray[index] = ushort.Parse(this.txtEngCFG12.Text);
            index = 0;
            for (int i = 0; i < (clsGlobal.eng.RWsize / 2); i++)
            {
                clsTools.Word16_to_Bytes(clsGlobal.eng.EngArray[i], ref this.set_data[index], ref this.set_data[index + 1]);
                index += 2;
            }
            this.update_extra_ram();
            Thread.Sleep(50);
        }

        /// <summary>
        /// A preheat value past the end of preheat_str is shown as hex: 5 becomes "0x0005 (not
        /// valid)". Applying that text stores 0 through Get_preheat.
        /// </summary>
        private void update_screen()
        {
            uint preheat_en = clsGlobal.eng.preheat_en;
            if (preheat_en < preheat_str.Length)
            {
                this.combPreheat.Text = preheat_str[preheat_en];
            }
            else
            {
                this.combPreheat.Text = "0x" + preheat_en.ToString("X4") + " (not valid)";
            }
            this.txtEngCFG3.Text = clsGlobal.eng.preheat_time.ToString();
            this.txtEngCFG4.Text = clsGlobal.eng.RPM_Started.ToString();
            this.txtEngCFG5.Text = clsGlobal.eng.Start_Time.ToString();
            this.txtEngCFG6.Text = clsGlobal.eng.Hold_Off_Time.ToString();
            this.txtEngCFG7.Text = clsGlobal.eng.Warm_Time.ToString();
            this.txtEngCFG8.Text = clsGlobal.eng.Cool_Time.ToString();
            this.txtEngCFG9.Text = clsGlobal.eng.Pause_Time.ToString();
            this.txtEngCFG10.Text = clsGlobal.eng.Start_Attempts.ToString();
            this.txtEngCFG11.Text = clsGlobal.eng.Load_Accept_Frequency.ToString();
            this.txtEngCFG12.Text = clsGlobal.eng.Load_Accept_Voltage.ToString();
        }

        /// <summary>
        /// Decodes RWsize/2 words two bytes at a time from byte 5 of the reply: word 0 from bytes
        /// 5–6, word 1 from 7–8, and so on. An empty reply leaves EngArray unchanged.
        /// </summary>
        private void update_display()
        {
            int index = 5;
            for (int i = 0; i < (clsGlobal.eng.RWsize / 2); i++)
            {
                if (this.recv_buff.Length != 0)
                {
                    clsGlobal.eng.EngArray[i] = clsTools.Bytes_to_Word16(this.recv_buff[index], this.recv_buff[index + 1]);
                }
                index += 2;
            }
            this.update_screen();
        }

        /// <summary>
        /// Shows the shared security warning text, but only to users below level 1.
        /// </summary>
        private void warning_msg()
        {
            if (clsGlobal.secu_level < 1)
            {
                MessageBox.Show(clsGlobal.Security_warning, "Security warning", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }
        }
    }
}
