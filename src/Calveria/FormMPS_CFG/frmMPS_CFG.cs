/*
 * A settings dialog for a generator control system, with four tabs: the generator list, timed
 * commands, holidays and system settings. Row edits go straight into the tab's ListView through
 * the Update and Edit buttons, and any change enables that tab's Apply button. Apply copies the
 * form state into shared memory using the *_to_ram helpers. Then, if a device is connected, it
 * starts the block write through cfg_all; if the program runs offline, it saves a partial file
 * instead. When the form closes, cfg_all resources are released, except when working offline with
 * no connection.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace Calveria
{
	public partial class frmMPS_CFG : System.Windows.Forms.Form
	{
		/// <summary>
		/// Static, so every instance of the form shares this same array of mode labels.
		/// </summary>
		public static string[] PM_Mode =  { "No PM Control", "Base Load", "Pwr LE Limit PF Fixed", "Pwr LE Limit PF Loadmatch", "Pwr LE Limit PF Soft", "Pwr LE Limit PF Hard", "Pwr GT Limit PF Fixed", "Pwr GT Limit PF Loadmatch", "Exercise Base Load", "Exercise With Transfer", "Exercise No Transfer", "Exercise Low Speed"};

		/// <summary>
		/// Rewrites column 0 as a 1-based position in list order, so IDs stay contiguous after
		/// edits and deletions. For example, deleting the second of three rows leaves IDs 1 and 2.
		/// </summary>
		private void update_GenIDs()
		{
			int i;
			for(i=0; i<lstGen_CFG.Items.Count; i++)
			{
				lstGen_CFG.Items[i].SubItems[0].Text = (i+1).ToString();
			}//i
		}

		/// <summary>
		/// Only the first selected row is overwritten, and the text is copied unparsed. With
		/// nothing selected, the method still renumbers and enables Apply.
		/// </summary>
		private void btnUpdate_gen_Click(object sender, System.EventArgs e)
		{
			Check_setting();
			System.Windows.Forms.ListView.SelectedListViewItemCollection items = lstGen_CFG.SelectedItems;
			int numitem = items.Count;
			if(numitem >0)
			{
				items[0].SubItems[1].Text = txtName.Text;
				items[0].SubItems[2].Text = txtMaxKW.Text;
				items[0].SubItems[3].Text = txtMinKW.Text;
				items[0].SubItems[4].Text = txtMaxkvar.Text;
				items[0].SubItems[5].Text = txtPriority.Text;
				items[0].SubItems[6].Text = txtSlaveID.Text;
			}
			update_GenIDs();
			btnApply_gen.Enabled = true;
		}
		/// <summary>
		/// Columns 0–12 here must match the order that lstCommand_SelectedIndexChanged reads them
		/// back. Column 12 stores the exclusion bitmap as decimal text, which is later parsed as a
		/// ushort.
		/// </summary>
		private void btnEdit_Com_Click(object sender, System.EventArgs e)
		{
			System.Windows.Forms.ListView.SelectedListViewItemCollection items = lstCommand.SelectedItems;
			int numitem = items.Count;
			if(numitem >0)
			{
				items[0].SubItems[0].Text = txtCommandID.Text;
				items[0].SubItems[1].Text = txtKW.Text;
				items[0].SubItems[2].Text = txtPF.Text;
				items[0].SubItems[3].Text = combMode.Text;
				items[0].SubItems[4].Text = comb_C_S_Month.Text;
				items[0].SubItems[5].Text = comb_C_S_Day.Text;
				items[0].SubItems[6].Text = comb_C_S_Hour.Text;
				items[0].SubItems[7].Text = comb_C_S_Min.Text;
				items[0].SubItems[8].Text = comb_C_E_Month.Text;
				items[0].SubItems[9].Text = comb_C_E_Day.Text;
				items[0].SubItems[10].Text = comb_C_E_Hour.Text;
				items[0].SubItems[11].Text = comb_C_E_Min.Text;
				items[0].SubItems[12].Text = Get_exclude_bitmap().ToString();
			}
			btnApply.Enabled = true;
		}
											     
		/// <summary>
		/// The ID is the item count taken before adding, so it is zero-based, and the new row's
		/// index equals id. After deletions IDs can repeat: with rows 0,1,2, deleting row 1 and
		/// then adding gives another "2".
		/// </summary>
		private void btnAdd_holiday_Click(object sender, System.EventArgs e)
		{
			int id = lstHoliday.Items.Count;
			lstHoliday.Items.Add(id.ToString());
			lstHoliday.Items[id].SubItems.Add(comboMonth.Text);
			lstHoliday.Items[id].SubItems.Add(comboDay.Text);
			btnApply_holiday.Enabled = true;
		}

		/// <summary>
		/// This event also fires when the selection is cleared, so Apply and Delete are enabled
		/// even when no row is selected.
		/// </summary>
		private void lstHoliday_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			btnApply_holiday.Enabled = true;
			btnDel_holiday.Enabled = true;
			System.Windows.Forms.ListView.SelectedListViewItemCollection items = lstHoliday.SelectedItems;
			int numitem = items.Count;
			if(numitem >0){
				comboMonth.Text = items[0].SubItems[1].Text;  
				comboDay.Text = items[0].SubItems[2].Text;  
			}
		}

		/// <summary>
		/// Loads the selected command into the editors. A parse failure on column 12 is swallowed.
		/// The fields already copied keep their new values and the exclusion controls stay
		/// unchanged.
		/// </summary>
		private void lstCommand_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			btnDel_Com.Enabled = true;
			btnApply.Enabled = true;
			System.Windows.Forms.ListView.SelectedListViewItemCollection items = lstCommand.SelectedItems;
			int numitem = items.Count;
			if(numitem >0)
			{
				try
				{
					txtCommandID.Text = items[0].SubItems[0].Text;
					txtKW.Text = items[0].SubItems[1].Text;
					txtPF.Text = items[0].SubItems[2].Text;
					combMode.Text = items[0].SubItems[3].Text;
					comb_C_S_Month.Text = items[0].SubItems[4].Text;
					comb_C_S_Day.Text = items[0].SubItems[5].Text;
					comb_C_S_Hour.Text = items[0].SubItems[6].Text;
					comb_C_S_Min.Text = items[0].SubItems[7].Text;
					comb_C_E_Month.Text = items[0].SubItems[8].Text;
					comb_C_E_Day.Text = items[0].SubItems[9].Text;
					comb_C_E_Hour.Text = items[0].SubItems[10].Text;
					comb_C_E_Min.Text = items[0].SubItems[11].Text;
					set_exclude(ushort.Parse(items[0].SubItems[12].Text));
				}						   
				catch(Exception)
				{
				}
				}
		}
		private void btnDelete_Click(object sender, System.EventArgs e)
		{
			// Removes only the first selected row and decrements the shared static generator
			// count. Deleting with no selection still renumbers and enables Apply.
			if(frmMPS._numberof_gen>0 &lstGen_CFG.SelectedItems.Count>0)
			{
				System.Windows.Forms.ListView.SelectedListViewItemCollection Items = lstGen_CFG.SelectedItems;
				Items[0].Remove();
				frmMPS._numberof_gen-=1;
			}
			update_GenIDs();
			btnApply_gen.Enabled = true;
		}

		private void btnDel_holiday_Click(object sender, System.EventArgs e)
		{
			if(lstHoliday.SelectedItems.Count >0)
			{
				btnDel_holiday.Enabled = false;
				System.Windows.Forms.ListView.SelectedListViewItemCollection Items = lstHoliday.SelectedItems;
				Items[0].Remove();
				btnApply_holiday.Enabled = true;
			}
		}

		/// <summary>
		/// Validating handler: setting e.Cancel keeps focus in the delay box. Empty, non-numeric,
		/// negative or over-65535 text always fails with "Expected an integer value"; a zero fails
		/// only while special ATS is checked.
		/// </summary>
		private void check_sys_limit(object sender, System.ComponentModel.CancelEventArgs e)
		{
			try
			{
				ushort i = ushort.Parse(txtATS_delay.Text);
				if(chkSpecialATS.Checked & (i<1)){
					e.Cancel = true;
					MessageBox.Show("The minimum value ATS transfer delay is 1", "Special ATS Operation", MessageBoxButtons.OK, MessageBoxIcon.Warning);
					txtATS_delay.Focus();
				}

			}
			catch{
				e.Cancel = true;
				MessageBox.Show("Expected an integer value.", "Bad parameter", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				txtATS_delay.Focus();
			}
		}

		private void btnApply_sys_Click(object sender, System.EventArgs e)
		{
			// The status is set to 1 before the write and to 3 if the write throws.
			clsGlobal.setting_status = 1;
			btnApply_sys.Enabled = false;
			// Both RAM copies must be filled before WriteSys_plus_Data and start_write_crit send
			// them.
			gen_to_ram();
			gen_sys_to_ram();

			if(clsGlobal._connect >0)
			{
				this.Cursor = Cursors.WaitCursor;
				progressBar1.Value = 0;
				progressBar1.Visible = true;
				try
				{
					// If parsing in WriteSys_plus_Data throws, start_write_crit is skipped and the
					// exception message is shown.
					WriteSys_plus_Data();
					cfg_all.start_write_crit();
				}
				catch(Exception ex)
				{
					this.Cursor = Cursors.Default;
					progressBar1.Visible = false;
					clsGlobal.Tools.setting_timer(0);
					clsGlobal.setting_status = 3;
					MessageBox.Show(ex.Message, "Bad parameter", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				}
			}
			else
				if(MainForm._set_offline ==1)
			{
				frmFileTransfer frmFT = new frmFileTransfer();
				frmFT.save_part_file(clsGlobal.offline_file_serial_no, clsGlobal.offline_file_description, frmFileTransfer.save_part_file_id.PM);
				frmFT.Dispose();
			}

			// Re-enabled in every path. When the form is neither connected nor offline, only the
			// RAM copies are updated.
			btnApply_sys.Enabled = true;
		}

		private void btnApply_Click(object sender, System.EventArgs e)
		{
			clsGlobal.setting_status = 1;
			
			// Unlike the system tab, Apply is not re-enabled here. A later edit or selection turns
			// it back on.
			btnApply.Enabled = false;
			command_to_ram();

			if(clsGlobal._connect >0){
				this.Cursor = Cursors.WaitCursor;
				progressBar1.Value = 0;
				progressBar1.Visible = true;
				cfg_all.start_write_crit();
			}
			else
				if(MainForm._set_offline ==1){
				frmFileTransfer frmFT = new frmFileTransfer();
				frmFT.save_part_file(clsGlobal.offline_file_serial_no, clsGlobal.offline_file_description, frmFileTransfer.save_part_file_id.PM);

				frmFT.Dispose();
			}
		}

		private void btnApply_holiday_Click(object sender, System.EventArgs e)
		{
			clsGlobal.setting_status = 1;
			holiday_to_ram();
			
			btnApply_holiday.Enabled = false;

			if (clsGlobal._connect > 0)
			{
				this.Cursor = Cursors.WaitCursor;
				progressBar1.Value = 0;
				progressBar1.Visible = true;
				cfg_all.start_write_crit();
			}
			else
				if(MainForm._set_offline ==1)
			{
				frmFileTransfer frmFT = new frmFileTransfer();
				frmFT.save_part_file(clsGlobal.offline_file_serial_no, clsGlobal.offline_file_description, frmFileTransfer.save_part_file_id.PM);

				frmFT.Dispose();
			}
		}

		/// <summary>
		/// Syncs both the config record and the shared static count with the list size. The byte
		/// cast wraps, so 256 rows would give 0.
		/// </summary>
		private void check_gen_num()
		{
			int i = lstGen_CFG.Items.Count;
			clsPM_CFG_ALL.gen_sys_cfg.gen_number = (byte)i;
			frmMPS._numberof_gen = (byte)i;
		}

		private void btnClose_gen_Click(object sender, System.EventArgs e)
		{
			this.Close();

		}

		private void btnClose_holiday_Click(object sender, System.EventArgs e)
		{
			this.Close();
		
		}

		private void btnClose_sys_Click(object sender, System.EventArgs e)
		{
			this.Close();
		
		}

		private void btnUpdate_holiday_Click(object sender, System.EventArgs e)
		{
			System.Windows.Forms.ListView.SelectedListViewItemCollection items = lstHoliday.SelectedItems;
			int numitem = items.Count;
			if(numitem >0){
				items[0].SubItems[1].Text = comboMonth.Text;
				items[0].SubItems[2].Text = comboDay.Text;
			}
			btnApply_holiday.Enabled = true;
		}

		private void frmMPS_CFG_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// Skips the release only in offline mode with no connection. Any connection, or not
			// being offline, releases.
			if(!(MainForm._set_offline==1) | clsGlobal._connect>0)
			{
				cfg_all.release_res();
			}
		}

		private void sys_changed(object sender, System.EventArgs e)
		{
			btnApply_sys.Enabled = true;
		}

		/// <summary>
		/// Reads the system block in one request, then waits 300 ms, plus another 100 ms if no
		/// reply has arrived. Nothing is parsed if the buffer is still empty.
		/// </summary>
		private void GetSys_plus_Data()
		{
			clsGlobal.Modbus_comm.verReadWrite(clsGlobal.curSID, clsGlobal.vtag("RPM_Num_Flywheel_Teeth_start"), (byte)clsGlobal.gen.RWsize, (byte)1, new byte[0]);

			System.Threading.Thread.Sleep(300);
			if (clsGlobal.Modbus_comm.clsComm.InBufferCount == 0)
				System.Threading.Thread.Sleep(100);
			if (clsGlobal.Modbus_comm.clsComm.InBufferCount > 0) { 
			byte[] ret = (byte[])clsGlobal.Modbus_comm.clsComm.Input;
			// The payload starts at offset 5. It holds five 16-bit words, three single bytes and
			// two more words, 17 bytes in all, so the reply must be at least 22 bytes long.
			int i=5;
			clsGlobal.gen.RPM1_Num_Flywheel_Teeth = (ushort)clsTools.Bytes_to_Word16(ret[i], ret[i+1]);i+=2;
			clsGlobal.gen.RPM2_Num_Flywheel_Teeth = (ushort)clsTools.Bytes_to_Word16(ret[i], ret[i+1]);i+=2;
			clsGlobal.gen.RPM3_Num_Flywheel_Teeth = (ushort)clsTools.Bytes_to_Word16(ret[i], ret[i+1]);i+=2;
			clsGlobal.gen.UTIL_CT_Ratio = (ushort)clsTools.Bytes_to_Word16(ret[i], ret[i+1]);i+=2;
			clsGlobal.gen.GEN_CT_Ratio = (ushort)clsTools.Bytes_to_Word16(ret[i], ret[i+1]);i+=2;
			clsGlobal.gen.UTIL_Phase_to_Neutral = (byte)ret[i++];
			clsGlobal.gen.GEN_Phase_to_Neutral = (byte)ret[i++];
			clsGlobal.gen.Phase = (byte)ret[i++];
			clsGlobal.gen.target_gen_RPM = (ushort)clsTools.Bytes_to_Word16(ret[i], ret[i+1]);i+=2;
			clsGlobal.gen.lowspeed_RPM = (ushort)clsTools.Bytes_to_Word16(ret[i], ret[i+1]);i+=2;

			// Only the utility CT ratio and phase-to-neutral are shown. The other values stay in
			// clsGlobal.gen so the write can send them back unchanged.
			txtCT_ratio.Text = (clsGlobal.gen.UTIL_CT_Ratio).ToString();
			comb_util.Text = clsGlobal.YES_NO_str(clsGlobal.gen.UTIL_Phase_to_Neutral);
			}
		}

		/// <summary>
		/// Builds the same 17-byte layout that GetSys_plus_Data parses, so RWsize must be at least
		/// 17 or indexing throws. Only the two UI fields come from the form; the rest echo the
		/// values last read.
		/// </summary>
		private void WriteSys_plus_Data()
		{
			byte[] irdata = new byte[(byte)clsGlobal.gen.RWsize];

			try
			{
				// A non-numeric or out-of-range ratio throws here, before anything is sent.
				clsGlobal.gen.UTIL_CT_Ratio = ushort.Parse(txtCT_ratio.Text);
				clsGlobal.gen.UTIL_Phase_to_Neutral = (byte)clsGlobal.Tools.Get_yes_no(comb_util.Text);
				int i = 0;
				clsTools.Word16_to_Bytes(clsGlobal.gen.RPM1_Num_Flywheel_Teeth, ref irdata[i], ref irdata[i + 1]);
				i+=2;
				clsTools.Word16_to_Bytes(clsGlobal.gen.RPM2_Num_Flywheel_Teeth, ref irdata[i], ref irdata[i + 1]);
				i+=2;
				clsTools.Word16_to_Bytes(clsGlobal.gen.RPM3_Num_Flywheel_Teeth, ref irdata[i], ref irdata[i + 1]);
				i+=2;
				clsTools.Word16_to_Bytes(clsGlobal.gen.UTIL_CT_Ratio, ref irdata[i], ref irdata[i + 1]);
				i+=2;
				clsTools.Word16_to_Bytes(clsGlobal.gen.GEN_CT_Ratio, ref irdata[i], ref irdata[i + 1]);
				i+=2;
				irdata[i++] = clsGlobal.gen.UTIL_Phase_to_Neutral;
				irdata[i++] = clsGlobal.gen.GEN_Phase_to_Neutral;
				irdata[i++] = clsGlobal.gen.Phase;
				clsTools.Word16_to_Bytes(clsGlobal.gen.target_gen_RPM, ref irdata[i], ref irdata[i + 1]);
				i+=2;
				clsTools.Word16_to_Bytes(clsGlobal.gen.lowspeed_RPM, ref irdata[i], ref irdata[i + 1]);
				i+=2;

				// Write back
				clsGlobal.Modbus_comm.verReadWrite(clsGlobal.curSID, clsGlobal.vtag("RPM_Num_Flywheel_Teeth_start"),
					(byte)clsGlobal.gen.RWsize, (byte)2, irdata);

				//Check result

				System.Threading.Thread.Sleep(300);
				if (clsGlobal.Modbus_comm.clsComm.InBufferCount > 0)
				{
					byte[] ret = (byte[])clsGlobal.Modbus_comm.clsComm.Input;
				}
			}
			catch
			{
				// Rethrows so btnApply_sys_Click can reset the cursor and status and report the
				// error.
				throw;
			}
		}

		private void frmMPS_CFG_KeyUp(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			// Handles only a bare PrintScreen; with Alt, Ctrl or Shift held, the key passes
			// through unhandled.
			if (e.KeyCode == Keys.PrintScreen && !e.Alt && !e.Control && !e.Shift)
			{
				print_active_tab_config();

				e.Handled = true;
			}
		}

		private void btnPrint_Click(object sender, System.EventArgs e)
		{
			print_active_tab_config();
		}

		private void print_active_tab_config()
		{
			// Initializes report object and sets section flag
			frmReports frmRep = new frmReports();

			// Each tab selects exactly one report section. Any index outside 1–3 falls to the
			// generator section.
			switch (tabControl1.SelectedIndex)
			{
					// Tab #0 - Gen set Configuration
				case 0:
				default: frmRep.ReportSectionFlags.MPS_Generators = true;
					break;							   

					// Tab #1 - Command Configuration
				case 1: frmRep.ReportSectionFlags.MPS_Commands = true;
					break;

					// Tab #2 - Holiday Configuration
				case 2: frmRep.ReportSectionFlags.MPS_Holidays = true;
					break;

					// Tab #3 - System Setting
				case 3: frmRep.ReportSectionFlags.MPS_SystemSettings = true;
					break;
			}

			// Generates
			frmRep.generate_report();

			// Prints
			frmRep.Print_Report();

			// Releases object
			frmRep.Dispose();
		}
		/// <summary>
		/// Checking special ATS forces chkLoad on, raises a delay below 1 to 1, and zeroes and
		/// disables the four ATS fields. Non-numeric delay text is left for check_sys_limit to
		/// reject.
		/// </summary>
		private void chkSpecialATS_CheckedChanged(object sender, System.EventArgs e)
		{
			if (chkSpecialATS.Checked)
			{
				chkLoad.Checked = true;
				try {
					if (int.Parse(txtATS_delay.Text) < 1)
						txtATS_delay.Text = "1";
				} catch {
				}
				txtATS1.Text = "0";
				txtATS2.Text = "0";
				txtATS3.Text = "0";
				txtATS4.Text = "0";
				txtATS1.Enabled = false;
				txtATS2.Enabled = false;
				txtATS3.Enabled = false;
				txtATS4.Enabled = false;
			}
			else
			{
				// Unchecking only re-enables the fields; their earlier values are not restored.
				txtATS1.Enabled = true;
				txtATS2.Enabled = true;
				txtATS3.Enabled = true;
				txtATS4.Enabled = true;
			}
		}

		/// <summary>
		/// Empty, non-numeric or out-of-range IDs (e.g. 0 or 16) are replaced by get_next_slaveID
		/// after a warning. e.Cancel is never set, so focus can still leave the box.
		/// </summary>
		private void txtSlaveID_Validating(object sender, System.ComponentModel.CancelEventArgs e)
		{
			if(txtSlaveID.Text != ""){
				int slaveID;
				if(!int.TryParse(txtSlaveID.Text, out slaveID) || slaveID <= 0 || slaveID > 15)
				{
					MessageBox.Show("SlaveID must be 1 -- 15", "Warning", MessageBoxButtons.OK, MessageBoxIcon.Warning);
					txtSlaveID.Text = get_next_slaveID().ToString();
				}
			}
			else{
				MessageBox.Show("SlaveID must be 1 -- 15", "Warning", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				txtSlaveID.Text = get_next_slaveID().ToString();
			}
		}

		private void panel5_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
		{
		
		}
	}

}
