/*
 * Editor for a generator setup: a list of generators, system and transfer settings, timed commands
 * and holidays. These are held in the static tables of clsPM_CFG_ALL. On load the form either asks
 * a connected device for the settings through a clsPM_CFG_ALL instance and three callbacks, or,
 * when offline, fills the controls straight from those tables. The Load_* methods copy table
 * values into list views, text boxes and checkboxes. The *_to_ram methods parse the controls back
 * into the tables before an apply writes them to the device or saves them to a file. A 9-second
 * timer repeats the read request until the p_status callback clears bWaiting, and the buttons stay
 * disabled until a read finishes.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using MSCommLib;

namespace Calveria
{
    public partial class frmMPS_CFG : Form
    {
        /// <summary>
        /// Checks the generator entry fields before btnAdd_Click adds a row. MaxKVAR must be
        /// non-empty and greater than zero. SlaveID must be non-empty and not already used in the
        /// list. It shows a warning and returns false at the first check that fails. Non-numeric
        /// text makes int.Parse throw instead of producing a warning.
        /// </summary>
        private bool Check_setting()
        {
            if (txtMaxkvar.Text != "")
            {
                // Zero and negative values take the same warning as an empty field.
                if (int.Parse(txtMaxkvar.Text) <= 0)
                {
                    MessageBox.Show("MaxKVAR not set", "Warning", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    return false;
                }
            }
            else
            {
                MessageBox.Show("MaxKVAR not set", "Warning", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return false;
            }

            if (txtSlaveID.Text != "")
            {
                // Check_slave_ID compares against the list view rows, not against
                // clsPM_CFG_ALL.gen_cfg, so it also sees rows added but not yet applied.
                if (!Check_slave_ID(int.Parse(txtSlaveID.Text)))
                {
                    MessageBox.Show("Duplicate Slave ID", "Warning", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    return false;
                }
            }
            else
            {
                MessageBox.Show("SlaveID not set", "Warning", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return false;
            } 
            return true;
        }

        /// <summary>
        /// Adds the entry fields as a new row, numbered from 1, at the end of lstGen_CFG. The row
        /// is added only while the list holds fewer than MAX_NUM_GENS rows. The subitem order here
        /// (name, max kW, min kW, max kvar, priority, slave ID) must match gen_to_ram and
        /// lstGen_CFG_SelectedIndexChanged, which read the subitems by index 1 to 6.
        /// </summary>
        private void btnAdd_Click(object sender, EventArgs e)
        {
            // Validation runs first, so a duplicate or missing slave ID stops the add before any
            // row is created.
            if (!this.Check_setting()) return;

            int item_count;

            if (lstGen_CFG.Items.Count < clsPM_CFG_ALL.MAX_NUM_GENS)
            {
                // The new row's index equals the old count, so Items[item_count] addresses the row
                // just added.
                item_count = lstGen_CFG.Items.Count;

                lstGen_CFG.Items.Add((item_count + 1).ToString());
                lstGen_CFG.Items[item_count].SubItems.Add(txtName.Text);
                lstGen_CFG.Items[item_count].SubItems.Add(txtMaxKW.Text);
                lstGen_CFG.Items[item_count].SubItems.Add(txtMinKW.Text);
                lstGen_CFG.Items[item_count].SubItems.Add(txtMaxkvar.Text);
                lstGen_CFG.Items[item_count].SubItems.Add(txtPriority.Text);
                lstGen_CFG.Items[item_count].SubItems.Add(txtSlaveID.Text);
            }
            else
            {
                string mesg = "Maximum Generator count is ";
                Byte value = 10;
                MessageBox.Show(mesg + value.ToString() + ".", "ERROR", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }

            // Runs on both paths, including when the list is full.
            update_GenIDs();
            btnApply_gen.Enabled = true;

            // Moves the slave ID box one past the ID just used, so the next add proposes a fresh
            // value. For example, adding ID 4 leaves 5 in the box. It runs even when no row was
            // added, and a non-numeric box makes int.Parse throw here.
            int slave_id = int.Parse(txtSlaveID.Text) + 1;
            txtSlaveID.Text = slave_id.ToString();
        }

        /// <summary>
        /// Chooses between a device read and offline loading. The wait path runs unless the offline
        /// flag equals 1 and no connection is counted. On the wait path the three delegates are
        /// built from this form's methods and handed to a new clsPM_CFG_ALL. start_crit_req is then
        /// sent, and bWaiting is raised so timeout_Tick will repeat the request until p_status
        /// clears it.
        /// </summary>
        private void frmMPS_CFG_Load(object sender, EventArgs e)
        {
            // Fills the mode combo first, on both paths. Load_command indexes the same PM_Mode
            // array.
            init_form();
            if ((MainForm._set_offline != 1) || (clsGlobal._connect > 0))
            {
                Cursor = Cursors.WaitCursor;
                timeout.Interval = 9000;
                timeout.Enabled = true;
                // The handler is attached here and detached in timeout_Tick once the wait ends, so
                // it is attached only while a read is pending.
                timeout.Tick += new EventHandler(this.timeout_Tick);
                d1 = new clsPM_CFG_ALL.Write_prom(write_all);
                d2 = new clsPM_CFG_ALL.Read_prom(prom_all);
                d3 = new clsPM_CFG_ALL.process_status(p_status);
                cfg_all = new clsPM_CFG_ALL(d1, d2, d3);
                cfg_all.start_crit_req();
                bWaiting = true;
            }
            else
            {
                // Offline, the controls are filled straight from the current clsPM_CFG_ALL tables,
                // and the buttons are enabled with no device round trip.
                off_line_init();
                Load_gen_list();
                Load_gen_sys();
                Load_command();
                Load_holiday();
            }
        }

        /// <summary>
        /// Enables the same buttons and panel as screen_update and prom_all, but leaves the
        /// progress bar, cursor and global status alone, since no read was started.
        /// </summary>
        private void off_line_init()
        {
            btnClose_gen.Enabled = true;
            btnApply_gen.Enabled = true;
            btnApply.Enabled = true;
            btnClose.Enabled = true;
            btnClose_holiday.Enabled = true;
            btnApply_holiday.Enabled = true;
            btnClose_sys.Enabled = true;
            btnApply_sys.Enabled = true;
            panel1.Enabled = true;
        }

        /// <summary>
        /// Ends a wait after the timer sees bWaiting cleared. It hides the progress bar, restores
        /// the cursor and enables the buttons. It sets the same global timer and status values as
        /// prom_all and write_all.
        /// </summary>
        private void screen_update()
        {
            clsGlobal.Tools.setting_timer(0);
            clsGlobal.setting_status = 3;
            progressBar1.Visible = false;
            btnClose_gen.Enabled = true;
            btnApply_gen.Enabled = true;
            panel1.Enabled = true;
            btnApply.Enabled = true;
            btnClose.Enabled = true;
            btnClose_holiday.Enabled = true;
            btnApply_holiday.Enabled = true;
            btnClose_sys.Enabled = true;
            btnApply_sys.Enabled = true;
            Cursor = Cursors.Default;
        }

        /// <summary>
        /// Fires every 9000 ms. While bWaiting is still true it sends the read request again. The
        /// first tick after p_status has cleared bWaiting stops and detaches the timer and then
        /// calls screen_update.
        /// </summary>
        private void timeout_Tick(Object sender, EventArgs e)
        {
            if (bWaiting)
            {
                //Trying again!
                cfg_all.start_crit_req();
            }
            else
            {
                timeout.Stop();
                timeout.Enabled = false;
                timeout.Tick -= new System.EventHandler(this.timeout_Tick);
                screen_update();
            }
        }

        /// <summary>
        /// Callback that reports progress. It clears bWaiting, so the next timer tick ends the wait
        /// rather than resending. The bar grows by 5 only while it is below 96, which caps it at
        /// 100: 95 becomes 100, while 96 stays 96.
        /// </summary>
        private void p_status()
        {
            bWaiting = false;
            if (progressBar1.Value < 96)
                progressBar1.Value += 5;
        }


        /// <summary>
        /// Adds one row per configured generator from clsPM_CFG_ALL.gen_cfg, numbered from 1, then
        /// proposes the first free slave ID. Items[i] addresses the new row only if lstGen_CFG
        /// starts empty. If gen_number exceeds MAX_NUM_GENS, no rows are added at all.
        /// </summary>
        private void Load_gen_list()
        {
            byte value = clsPM_CFG_ALL.gen_sys_cfg.gen_number;

            if (value <= clsPM_CFG_ALL.MAX_NUM_GENS)
            {
                for (byte i = 0; i < value; i++)
                {
                    lstGen_CFG.Items.Add((i + 1).ToString());
                    lstGen_CFG.Items[i].SubItems.Add(clsPM_CFG_ALL.gen_cfg[i].gen_name);
                    lstGen_CFG.Items[i].SubItems.Add(clsPM_CFG_ALL.gen_cfg[i].gen_kwmax.ToString());
                    lstGen_CFG.Items[i].SubItems.Add(clsPM_CFG_ALL.gen_cfg[i].gen_kwmin.ToString());
                    lstGen_CFG.Items[i].SubItems.Add(clsPM_CFG_ALL.gen_cfg[i].gen_kvarkw.ToString());
                    lstGen_CFG.Items[i].SubItems.Add(clsPM_CFG_ALL.gen_cfg[i].gen_priority.ToString());
                    lstGen_CFG.Items[i].SubItems.Add(clsPM_CFG_ALL.gen_cfg[i].gen_slaveID.ToString());
                }
            }
            // Runs whatever the count, so the slave ID box is always refreshed from the table
            // data.
            txtSlaveID.Text = get_next_slaveID().ToString();
        }

        /// <summary>
        /// Returns false if any row's slave ID column (subitem 6) holds the same text as the ID.
        /// The comparison is textual, so a row holding "07" does not match 7.
        /// </summary>
        private bool Check_slave_ID(int checking_id)
        {
            for (int i = 0; i < lstGen_CFG.Items.Count; i++)
            {
                if (lstGen_CFG.Items[i].SubItems[6].Text == checking_id.ToString())
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Returns the lowest ID from 1 to 15 that no configured generator in clsPM_CFG_ALL.gen_cfg
        /// uses. For example, with IDs 1, 2 and 4 in use it returns 3. If all 15 are taken, or
        /// gen_number exceeds MAX_NUM_GENS, it falls back to 1. Rows added to the list view but not
        /// yet applied are not seen.
        /// </summary>
        private short get_next_slaveID()
        {
            bool used = false;
            short return_id = 1;

            byte gen_num = clsPM_CFG_ALL.gen_sys_cfg.gen_number;

            if (gen_num <= clsPM_CFG_ALL.MAX_NUM_GENS)
            {
                for (int j = 1; j < 16; j++)
                {
                    used = false;
                    // Scans every configured generator for candidate j. The flag is reset for each
                    // j, so only a match for the current candidate counts.
                    for (int i = 0; i < gen_num; i++)
                    {
                        if (j == clsPM_CFG_ALL.gen_cfg[i].gen_slaveID)
                        {
                            used = true;
                        }
                    }

                    if (used == false)
                    {
                        return_id = (short)j;
                        return return_id;
                    }
                }
            }

            return return_id;
        }

        /// <summary>
        /// Read-complete callback. It resets the global timer and status, fills the bar, and then
        /// loads every tab from the freshly read tables. GetSys_plus_Data runs before Load_gen_sys,
        /// so system values read through it are in place before the system tab is filled. After
        /// that it enables all buttons and restores the cursor.
        /// </summary>
        private void prom_all()
        {
            clsGlobal.Tools.setting_timer(0);
            clsGlobal.setting_status = 3;
            progressBar1.Value = 100;
            Load_gen_list();
            GetSys_plus_Data();
            Load_gen_sys();
            Load_command();
            Load_holiday();

            progressBar1.Visible = false;
            btnClose_gen.Enabled = true;
            btnApply_gen.Enabled = true;
            panel1.Enabled = true;
            btnApply.Enabled = true;
            btnClose.Enabled = true;
            btnClose_holiday.Enabled = true;
            btnApply_holiday.Enabled = true;
            btnClose_sys.Enabled = true;
            btnApply_sys.Enabled = true;

            // Repeats the checkbox assignment already made inside Load_gen_sys.
            chkSpecialATS.Checked = clsPM_CFG_ALL.special_ATS_enabled();
            Cursor = Cursors.Default;
        }

        /// <summary>
        /// Write-complete callback. It fills and hides the bar, resets it to 0 for the next apply,
        /// and restores the cursor and the global timer and status values.
        /// </summary>
        private void write_all()
        {
            progressBar1.Value = 100;
            progressBar1.Visible = false;
            progressBar1.Value = 0;
            Cursor = Cursors.Default;
            clsGlobal.Tools.setting_timer(0);
            clsGlobal.setting_status = 3;
        }

        /// <summary>
        /// Loads the mode names into combMode. Load_command and GetPM_mode use the position in
        /// PM_Mode as the mode number.
        /// </summary>
        private void init_form()
        {
            combMode.Items.AddRange(PM_Mode);
        }

        /// <summary>
        /// Sets the ten out-of-service checkboxes from bits 0 to 9 of the mask, where bit n maps to
        /// box n+1. For example, 0x205 ticks boxes 1, 3 and 10. Higher bits are ignored.
        /// Get_out_service_bitmap is the reverse.
        /// </summary>
        private void set_out_service(ushort out_service)
        {
            if ((out_service & 0x1) == 0)
                chkOut_service_1.Checked = false;
            else chkOut_service_1.Checked = true;
            if ((out_service & 0x2) == 0)
                chkOut_service_2.Checked = false;
            else chkOut_service_2.Checked = true;
            if ((out_service & 0x4) == 0)
                chkOut_service_3.Checked = false;
            else chkOut_service_3.Checked = true;
            if ((out_service & 0x8) == 0)
                chkOut_service_4.Checked = false;
            else chkOut_service_4.Checked = true;
            if ((out_service & 0x10) == 0)
                chkOut_service_5.Checked = false;
            else chkOut_service_5.Checked = true;
            if ((out_service & 0x20) == 0)
                chkOut_service_6.Checked = false;
            else chkOut_service_6.Checked = true;
            if ((out_service & 0x40) == 0)
                chkOut_service_7.Checked = false;
            else chkOut_service_7.Checked = true;
            if ((out_service & 0x80) == 0)
                chkOut_service_8.Checked = false;
            else chkOut_service_8.Checked = true;
            if ((out_service & 0x100) == 0)
                chkOut_service_9.Checked = false;
            else chkOut_service_9.Checked = true;
            if ((out_service & 0x200) == 0)
                chkOut_service_10.Checked = false;
            else chkOut_service_10.Checked = true;
        }

        /// <summary>
        /// Sets the eight exclude checkboxes from bits 0 to 7, where bit n maps to chk_e_bitn.
        /// Get_exclude_bitmap builds the same byte back.
        /// </summary>
        private void set_exclude(ushort exclude)
        {
            if ((exclude & 0x1) == 0)
                chk_e_bit0.Checked = false;
            else chk_e_bit0.Checked = true;
            if ((exclude & 0x2) == 0)
                chk_e_bit1.Checked = false;
            else chk_e_bit1.Checked = true;
            if ((exclude & 0x4) == 0)
                chk_e_bit2.Checked = false;
            else chk_e_bit2.Checked = true;
            if ((exclude & 0x8) == 0)
                chk_e_bit3.Checked = false;
            else chk_e_bit3.Checked = true;
            if ((exclude & 0x10) == 0)
                chk_e_bit4.Checked = false;
            else chk_e_bit4.Checked = true;
            if ((exclude & 0x20) == 0)
                chk_e_bit5.Checked = false;
            else chk_e_bit5.Checked = true;
            if ((exclude & 0x40) == 0)
                chk_e_bit6.Checked = false;
            else chk_e_bit6.Checked = true;
            if ((exclude & 0x80) == 0)
                chk_e_bit7.Checked = false;
            else chk_e_bit7.Checked = true;
        }

        /// <summary>
        /// Fills the system tab from clsPM_CFG_ALL and clsGlobal. These are the out-of-service
        /// mask, four load-shed and four ATS values, the transfer delay, the enable flags, and the
        /// utility CT settings. On panel types 3 and above it also fills the eight txtIC fields.
        /// gen_sys_to_ram reverses this mapping.
        /// </summary>
        private void Load_gen_sys()
        {
            set_out_service(clsPM_CFG_ALL.gen_sys_cfg.out_of_service);
            txtLoad1.Text = clsPM_CFG_ALL.load_shed_set[0].ToString();
            txtLoad2.Text = clsPM_CFG_ALL.load_shed_set[1].ToString();
            txtLoad3.Text = clsPM_CFG_ALL.load_shed_set[2].ToString();
            txtLoad4.Text = clsPM_CFG_ALL.load_shed_set[3].ToString();

            chkSpecialATS.Checked = clsPM_CFG_ALL.special_ATS_enabled();

            // With the special ATS mode on, the first two ATS boxes show 0 rather than the stored
            // values. gen_sys_to_ram writes its own fixed value for those two slots in that mode.
            if(chkSpecialATS.Checked == true)
            {
                txtATS1.Text = "0";
                txtATS2.Text = "0";
            }
            else
            {
                txtATS1.Text = clsPM_CFG_ALL.ats_load[0].ToString();
                txtATS2.Text = clsPM_CFG_ALL.ats_load[1].ToString();
            }

            txtATS3.Text = clsPM_CFG_ALL.ats_load[2].ToString();
            txtATS4.Text = clsPM_CFG_ALL.ats_load[3].ToString();
            txtATS_delay.Text = clsPM_CFG_ALL.gen_sys_cfg.ats_xfer_delay.ToString();

            // In special ATS mode the transfer delay shown is raised to at least 1. It is parsed
            // back from the box text, so a stored 0 becomes "1".
            if ((chkSpecialATS.Checked == true) && (int.Parse(txtATS_delay.Text) < 1))
            {
                txtATS_delay.Text = "1";
            }

            if (clsPM_CFG_ALL.gen_sys_cfg.load_shed_ena == 0)
                chkLoad.Checked = false;
            else
                chkLoad.Checked = true;

            if (clsPM_CFG_ALL.gen_sys_cfg.inphase_xfer_select == 0)
                chkInph_transf.Checked = false;
            else
                chkInph_transf.Checked = true;

            
            txtCT_ratio.Text = clsGlobal.gen.UTIL_CT_Ratio.ToString();
            comb_util.Text = clsGlobal.YES_NO_str(clsGlobal.gen.UTIL_Phase_to_Neutral);

            // The txtIC fields are filled only for panel types 3 and above. On lower types they
            // keep whatever they held, and gen_sys_to_ram skips them on the same condition.
            if (clsGlobal.panelType >= 3)
            {
                txtIC0.Text = clsPM_CFG_ALL.system_voltage.ToString();
                txtIC1.Text = clsPM_CFG_ALL.voltage_pickup.ToString();
                txtIC2.Text = clsPM_CFG_ALL.voltage_dropout.ToString();
                txtIC3.Text = clsPM_CFG_ALL.gen_sys_cfg.line_interrupt_delay.ToString();
                txtIC4.Text = clsPM_CFG_ALL.gen_sys_cfg.tdn_time.ToString();
                txtIC5.Text = clsPM_CFG_ALL.gen_sys_cfg.util_return_delay.ToString();
                txtIC6.Text = clsPM_CFG_ALL.singnal_b4_xfer_time.ToString();
                txtIC7.Text = clsPM_CFG_ALL.gen_sys_cfg.engine_minrun_time.ToString();
            }
        }

        /// <summary>
        /// Adds one row per stored command, numbered from 0, with kW, PF, mode name, start and end
        /// month, day, hour and minute, and the exclude byte. command_to_ram reads the subitems
        /// back by the same indexes 1 to 12. Nothing is loaded if command_number exceeds
        /// MAX_PM_CMDS, and Items[i] assumes lstCommand starts empty.
        /// </summary>
        private void Load_command()
        {
            if (clsPM_CFG_ALL.command_number <= clsPM_CFG_ALL.MAX_PM_CMDS)
            {
                for (byte i = 0; i < clsPM_CFG_ALL.command_number; i++)
                {
                    lstCommand.Items.Add(i.ToString());
                    lstCommand.Items[i].SubItems.Add(clsPM_CFG_ALL.command_cfg[i].kw.ToString());
                    lstCommand.Items[i].SubItems.Add(clsPM_CFG_ALL.command_cfg[i].pf.ToString());
                    // The mode number is turned into a byte and used as an index into PM_Mode, so
                    // a stored mode past the end of that array throws.
                    lstCommand.Items[i].SubItems.Add(PM_Mode[byte.Parse(clsPM_CFG_ALL.command_cfg[i].pm_mode.ToString())]);
                    lstCommand.Items[i].SubItems.Add(clsPM_CFG_ALL.command_cfg[i].start_month.ToString());
                    lstCommand.Items[i].SubItems.Add(clsPM_CFG_ALL.command_cfg[i].start_day.ToString());
                    lstCommand.Items[i].SubItems.Add(clsPM_CFG_ALL.command_cfg[i].start_hour.ToString());
                    lstCommand.Items[i].SubItems.Add(clsPM_CFG_ALL.command_cfg[i].start_min.ToString());
                    lstCommand.Items[i].SubItems.Add(clsPM_CFG_ALL.command_cfg[i].end_month.ToString());
                    lstCommand.Items[i].SubItems.Add(clsPM_CFG_ALL.command_cfg[i].end_day.ToString());
                    lstCommand.Items[i].SubItems.Add(clsPM_CFG_ALL.command_cfg[i].end_hour.ToString());
                    lstCommand.Items[i].SubItems.Add(clsPM_CFG_ALL.command_cfg[i].end_min.ToString());
                    lstCommand.Items[i].SubItems.Add(clsPM_CFG_ALL.command_cfg[i].exclude.ToString());
                    // Runs for every command, so the exclude checkboxes end up showing the last
                    // command's byte, or stay unchanged if there are none.
                    set_exclude(clsPM_CFG_ALL.command_cfg[i].exclude);
                }
            }
        }

        /// <summary>
        /// Adds one row per stored holiday, numbered from 0, holding month and day. Nothing is
        /// loaded when holiday_number exceeds MAX_HOLIDAYS. Like the other loaders, it relies on
        /// the list starting empty.
        /// </summary>
        private void Load_holiday()
        {
            if (clsPM_CFG_ALL.holiday_number <= clsPM_CFG_ALL.MAX_HOLIDAYS)
            {
                for (byte i = 0; i < clsPM_CFG_ALL.holiday_number; i++)
                {
                    lstHoliday.Items.Add(i.ToString());
                    lstHoliday.Items[i].SubItems.Add(clsPM_CFG_ALL.holiday_cfg[i].holiday_month.ToString());
                    lstHoliday.Items[i].SubItems.Add(clsPM_CFG_ALL.holiday_cfg[i].holiday_day.ToString());
                }
            }
        }

        private void btnClose_Click(object sender, EventArgs e)
        {
            this.Close();
        }
        /// <summary>
        /// Copies the first selected generator row back into the entry fields, using the same
        /// subitem order that btnAdd_Click writes. With nothing selected the fields are left as
        /// they were.
        /// </summary>
        private void lstGen_CFG_SelectedIndexChanged(object sender, EventArgs e)
        {
            ListView.SelectedListViewItemCollection sc = this.lstGen_CFG.SelectedItems;
            int count = sc.Count;

            if (count > 0)
            {
                txtName.Text = sc[0].SubItems[1].Text;
                txtMaxKW.Text = sc[0].SubItems[2].Text;
                txtMinKW.Text = sc[0].SubItems[3].Text;
                txtMaxkvar.Text = sc[0].SubItems[4].Text;
                txtPriority.Text = sc[0].SubItems[5].Text;
                txtSlaveID.Text = sc[0].SubItems[6].Text;
            }
        }

        /// <summary>
        /// Appends the command entry fields as a new row, numbered from 0 to match Load_command.
        /// The current exclude checkboxes are packed into a byte for the last column. Nothing is
        /// validated here, so bad text only fails when command_to_ram parses it.
        /// </summary>
        private void btnAdd_Com_Click(object sender, EventArgs e)
        {
            int item_count = lstCommand.Items.Count;

            lstCommand.Items.Add(item_count.ToString());
            lstCommand.Items[item_count].SubItems.Add(this.txtKW.Text);
            lstCommand.Items[item_count].SubItems.Add(this.txtPF.Text);
            lstCommand.Items[item_count].SubItems.Add(this.combMode.Text);
            lstCommand.Items[item_count].SubItems.Add(this.comb_C_S_Month.Text);
            lstCommand.Items[item_count].SubItems.Add(this.comb_C_S_Day.Text);
            lstCommand.Items[item_count].SubItems.Add(this.comb_C_S_Hour.Text);
            lstCommand.Items[item_count].SubItems.Add(this.comb_C_S_Min.Text);
            lstCommand.Items[item_count].SubItems.Add(this.comb_C_E_Month.Text);
            lstCommand.Items[item_count].SubItems.Add(this.comb_C_E_Day.Text);
            lstCommand.Items[item_count].SubItems.Add(this.comb_C_E_Hour.Text);
            lstCommand.Items[item_count].SubItems.Add(this.comb_C_E_Min.Text);
            lstCommand.Items[item_count].SubItems.Add(Get_exclude_bitmap().ToString());

            btnApply.Enabled = true;
        }

        /// <summary>
        /// Removes only the first selected command and disables the delete button. The remaining
        /// rows keep their original numbers in the first column.
        /// </summary>
        private void btnDel_Com_Click(object sender, EventArgs e)
        {
            if (lstCommand.SelectedItems.Count > 0)
            {
                btnDel_Com.Enabled = false;
                ListView.SelectedListViewItemCollection sc = this.lstCommand.SelectedItems;
                sc[0].Remove();
                btnApply.Enabled = true;
            }
        }

        /// <summary>
        /// Parses the generator and system tabs into clsPM_CFG_ALL before doing anything else, so
        /// the write or file save uses the edited values. When connected it starts the device write
        /// and disables the button until write_all reports completion. When disconnected and
        /// offline it saves the PM part of the offline file. A parse failure in either *_to_ram
        /// method throws before anything is sent.
        /// </summary>
        private void btnApply_gen_Click(object sender, EventArgs e)
        {
            clsGlobal.setting_status = 1;
            progressBar1.Value = 0;
            progressBar1.Visible = true;
            gen_to_ram();
            gen_sys_to_ram();

            if (clsGlobal._connect > 0)
            {
                Cursor = Cursors.WaitCursor;
                cfg_all.start_write_crit();
                btnApply_gen.Enabled = false;
            }
            else
            {
                if (MainForm._set_offline == 1)
                {
                    frmFileTransfer ft = new frmFileTransfer();
                    ft.save_part_file(clsGlobal.offline_file_serial_no, clsGlobal.offline_file_description,
                                        frmFileTransfer.save_part_file_id.PM);

                    ft.Dispose();
                }
            }
        }

        /// <summary>
        /// Copies each list row into gen_cfg at the same index, then sets gen_number and
        /// frmMPS._numberof_gen to the row count. Table entries past the row count are not cleared.
        /// Any name that differs after trimming sets clsGlobal.gen_name_change to 1. Nothing here
        /// sets it back to 0.
        /// </summary>
        private void gen_to_ram()
        {
            for (int i = 0; i < lstGen_CFG.Items.Count; i++)
            {
                if (clsPM_CFG_ALL.gen_cfg[i].gen_name != lstGen_CFG.Items[i].SubItems[1].Text.Trim())
                {
                    clsGlobal.gen_name_change = 1;
                }

                clsPM_CFG_ALL.gen_cfg[i].gen_name = lstGen_CFG.Items[i].SubItems[1].Text.Trim();
                clsPM_CFG_ALL.gen_cfg[i].gen_kwmax = short.Parse(lstGen_CFG.Items[i].SubItems[2].Text);
                clsPM_CFG_ALL.gen_cfg[i].gen_kwmin = short.Parse(lstGen_CFG.Items[i].SubItems[3].Text);
                clsPM_CFG_ALL.gen_cfg[i].gen_kvarkw = short.Parse(lstGen_CFG.Items[i].SubItems[4].Text);
                clsPM_CFG_ALL.gen_cfg[i].gen_priority = byte.Parse(lstGen_CFG.Items[i].SubItems[5].Text);
                clsPM_CFG_ALL.gen_cfg[i].gen_slaveID = byte.Parse(lstGen_CFG.Items[i].SubItems[6].Text);
            }
            clsPM_CFG_ALL.gen_sys_cfg.gen_number = frmMPS._numberof_gen = (byte)lstGen_CFG.Items.Count;
        }

        /// <summary>
        /// Maps a mode name to its position in PM_Mode, checking indexes 0 to
        /// Max_PM_Control_Value() inclusive. If a name appears more than once the last match wins.
        /// An unknown name gives 0.
        /// </summary>
        private byte GetPM_mode(string pm_mode)
        {
            byte PM_Mode_no = 0;

            for (int i = 0; i <= clsPM_CFG_ALL.Max_PM_Control_Value(); i++)
            {
                if (PM_Mode[i] == pm_mode)
                {
                    PM_Mode_no = (byte)i;
                }
            }

            return PM_Mode_no;
        }

        /// <summary>
        /// Copies at most MAX_PM_CMDS command rows into command_cfg, sets command_number to that
        /// count, and then zeroes every slot from the row count up to MAX_PM_CMDS. For example, 3
        /// rows with a limit of 8 fill slots 0 to 2 and clear slots 3 to 7. When the rows reach the
        /// limit the clearing loop does not run.
        /// </summary>
        private void command_to_ram()
        {
            for (int i = 0; i < lstCommand.Items.Count && i < clsPM_CFG_ALL.MAX_PM_CMDS; i++)
            {
                clsPM_CFG_ALL.command_cfg[i].kw = short.Parse(lstCommand.Items[i].SubItems[1].Text);
                clsPM_CFG_ALL.command_cfg[i].pf = short.Parse(lstCommand.Items[i].SubItems[2].Text);
                clsPM_CFG_ALL.command_cfg[i].pm_mode = GetPM_mode(lstCommand.Items[i].SubItems[3].Text);
                clsPM_CFG_ALL.command_cfg[i].start_month = byte.Parse(lstCommand.Items[i].SubItems[4].Text);
                clsPM_CFG_ALL.command_cfg[i].start_day = byte.Parse(lstCommand.Items[i].SubItems[5].Text);
                clsPM_CFG_ALL.command_cfg[i].start_hour = byte.Parse(lstCommand.Items[i].SubItems[6].Text);
                clsPM_CFG_ALL.command_cfg[i].start_min = byte.Parse(lstCommand.Items[i].SubItems[7].Text);
                clsPM_CFG_ALL.command_cfg[i].end_month = byte.Parse(lstCommand.Items[i].SubItems[8].Text);
                clsPM_CFG_ALL.command_cfg[i].end_day = byte.Parse(lstCommand.Items[i].SubItems[9].Text);
                clsPM_CFG_ALL.command_cfg[i].end_hour = byte.Parse(lstCommand.Items[i].SubItems[10].Text);
                clsPM_CFG_ALL.command_cfg[i].end_min = byte.Parse(lstCommand.Items[i].SubItems[11].Text);
                clsPM_CFG_ALL.command_cfg[i].exclude = byte.Parse(lstCommand.Items[i].SubItems[12].Text);
            }

            clsPM_CFG_ALL.command_number = (byte)Math.Min(lstCommand.Items.Count, clsPM_CFG_ALL.MAX_PM_CMDS);
            for (int i = lstCommand.Items.Count; i < clsPM_CFG_ALL.MAX_PM_CMDS; i++)
            {
                clsPM_CFG_ALL.command_cfg[i].kw = 0;
                clsPM_CFG_ALL.command_cfg[i].pf = 0;
                clsPM_CFG_ALL.command_cfg[i].pm_mode = 0;
                clsPM_CFG_ALL.command_cfg[i].start_month = 0;
                clsPM_CFG_ALL.command_cfg[i].start_day = 0;
                clsPM_CFG_ALL.command_cfg[i].start_hour = (byte)0;
                clsPM_CFG_ALL.command_cfg[i].start_min = 0;
                clsPM_CFG_ALL.command_cfg[i].end_month = (byte)0;
                clsPM_CFG_ALL.command_cfg[i].end_day = (byte)0;
                clsPM_CFG_ALL.command_cfg[i].end_hour = (byte)0;
                clsPM_CFG_ALL.command_cfg[i].end_min = (byte)0;
                clsPM_CFG_ALL.command_cfg[i].exclude = 0;
            }
        }

        /// <summary>
        /// Copies at most MAX_HOLIDAYS holiday rows and sets holiday_number to that count. Unlike
        /// command_to_ram, slots past the count keep their old values.
        /// </summary>
        private void holiday_to_ram()
        {
            for (int i = 0; i < lstHoliday.Items.Count && i < clsPM_CFG_ALL.MAX_HOLIDAYS; i++)
            {
                clsPM_CFG_ALL.holiday_cfg[i].holiday_month = byte.Parse(lstHoliday.Items[i].SubItems[1].Text);
                clsPM_CFG_ALL.holiday_cfg[i].holiday_day = byte.Parse(lstHoliday.Items[i].SubItems[2].Text);
            }
            clsPM_CFG_ALL.holiday_number = (byte)Math.Min(lstHoliday.Items.Count, clsPM_CFG_ALL.MAX_HOLIDAYS);
        }

        /// <summary>
        /// Builds the out-of-service mask, checkbox n giving bit n-1. Each bit is added at most
        /// once, so += acts as a bitwise OR here. The largest possible mask is 0x3FF.
        /// </summary>
        private ushort Get_out_service_bitmap()
        {
            ushort return_value = 0;

            if (chkOut_service_1.Checked == true)
                return_value += 0x1;
            if (chkOut_service_2.Checked == true)
                return_value += 0x2;
            if (chkOut_service_3.Checked == true)
                return_value += 0x4;
            if (chkOut_service_4.Checked == true)
                return_value += 0x8;
            if (chkOut_service_5.Checked == true)
                return_value += 0x10;
            if (chkOut_service_6.Checked == true)
                return_value += 0x20;
            if (chkOut_service_7.Checked == true)
                return_value += 0x40;
            if (chkOut_service_8.Checked == true)
                return_value += 0x80;
            if (chkOut_service_9.Checked == true)
                return_value += 0x100;
            if (chkOut_service_10.Checked == true)
                return_value += 0x200;

            return return_value;
        }

        /// <summary>
        /// Builds the exclude byte, chk_e_bitn giving bit n. All eight bits set gives 0xFF, which
        /// still fits in the byte.
        /// </summary>
        private byte Get_exclude_bitmap()
        {
            byte return_value = 0;

            if (chk_e_bit0.Checked == true)
                return_value += 0x1;
            if (chk_e_bit1.Checked == true)
                return_value += 0x2;
            if (chk_e_bit2.Checked == true)
                return_value += 0x4;
            if (chk_e_bit3.Checked == true)
                return_value += 0x8;
            if (chk_e_bit4.Checked == true)
                return_value += 0x10;
            if (chk_e_bit5.Checked == true)
                return_value += 0x20;
            if (chk_e_bit6.Checked == true)
                return_value += 0x40;
            if (chk_e_bit7.Checked == true)
                return_value += 0x80;

            return return_value;
        }

        /// <summary>
        /// Parses the system tab back into clsPM_CFG_ALL, mirroring Load_gen_sys. ushort.Parse and
        /// byte.Parse throw on empty, negative or too-large text, so a bad box aborts partway and
        /// leaves earlier fields already updated. On panel types 3 and above it also stores the
        /// txtIC fields and the in-phase transfer flag. On lower types these fields are not
        /// touched.
        /// </summary>
        private void gen_sys_to_ram()
        {
            clsPM_CFG_ALL.gen_sys_cfg.out_of_service = this.Get_out_service_bitmap();

            clsPM_CFG_ALL.load_shed_set[0] = ushort.Parse(txtLoad1.Text);
            clsPM_CFG_ALL.load_shed_set[1] = ushort.Parse(txtLoad2.Text);
            clsPM_CFG_ALL.load_shed_set[2] = ushort.Parse(txtLoad3.Text);
            clsPM_CFG_ALL.load_shed_set[3] = ushort.Parse(txtLoad4.Text);

            // In special ATS mode the first two ATS slots get a fixed value in place of the box
            // contents, which Load_gen_sys shows as 0.
            if(chkSpecialATS.Checked == true)
            {
                clsPM_CFG_ALL.ats_load[0] = 0xFF98;
                clsPM_CFG_ALL.ats_load[1] = 0xFF98;
            }
            else
            {
                clsPM_CFG_ALL.ats_load[0] = ushort.Parse(txtATS1.Text);
                clsPM_CFG_ALL.ats_load[1] = ushort.Parse(txtATS2.Text);
            }

            clsPM_CFG_ALL.ats_load[2] = ushort.Parse(txtATS3.Text);
            clsPM_CFG_ALL.ats_load[3] = ushort.Parse(txtATS4.Text);

            clsPM_CFG_ALL.gen_sys_cfg.ats_xfer_delay = ushort.Parse(txtATS_delay.Text);

            if (chkLoad.Checked == false)
                clsPM_CFG_ALL.gen_sys_cfg.load_shed_ena = (byte)0;
            else
                clsPM_CFG_ALL.gen_sys_cfg.load_shed_ena = (byte)1;            

            if (clsGlobal.panelType >= 3)
            {
                clsPM_CFG_ALL.gen_sys_cfg.line_interrupt_delay = ushort.Parse(txtIC3.Text);
                clsPM_CFG_ALL.gen_sys_cfg.tdn_time = byte.Parse(txtIC4.Text);
                clsPM_CFG_ALL.gen_sys_cfg.util_return_delay = ushort.Parse(txtIC5.Text);
                clsPM_CFG_ALL.gen_sys_cfg.engine_minrun_time = byte.Parse(txtIC7.Text);

                clsPM_CFG_ALL.system_voltage = uint.Parse(txtIC0.Text);
                clsPM_CFG_ALL.voltage_pickup = byte.Parse(txtIC1.Text);
                clsPM_CFG_ALL.voltage_dropout = byte.Parse(txtIC2.Text);
                clsPM_CFG_ALL.singnal_b4_xfer_time = byte.Parse(txtIC6.Text);

                if (chkInph_transf.Checked == true)
                    clsPM_CFG_ALL.gen_sys_cfg.inphase_xfer_select = 1;
                else
                    clsPM_CFG_ALL.gen_sys_cfg.inphase_xfer_select = 0;
            }
        }

        /// <summary>
        /// Formats month/day/year;hour:minute:00, with the year taken from today and no zero
        /// padding. For example, (3, 7, 9, 5) gives "3/7/&lt;current year&gt;;9:5:00".
        /// </summary>
        public string get_datatime_string(byte month, byte day, byte hour, byte min)
        {
            string return_value = "";
            return_value = return_value + month.ToString() + "/" + day.ToString() + "/" + DateTime.Today.Year.ToString() + ";" + hour.ToString() + ":" + min.ToString() + ":00";
            return return_value;
        }
    }
}
