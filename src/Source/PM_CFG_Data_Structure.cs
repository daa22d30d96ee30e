/*
 * Reads and writes a power-manager configuration held in two device memory blocks: a 110-byte
 * critical block and a 570-byte block. Each block moves in 64-byte packets over the shared Modbus
 * link, and its bytes are mapped to and from the static configuration arrays. A read is a chain of
 * OnComm handlers: start_crit_req asks for packet 0, and each valid reply is copied into Crit_All
 * before the next packet is requested. The last reply is decoded into the structures and starts
 * the same cycle for Prom_All, which ends by calling d_prom. A write serializes the structures,
 * sends the critical packets and then the others, and ends with d_write. A 1.2 s timer and the
 * prom_s stage drive resends, and release_res detaches pending handlers.
 */
using System;
using System.IO.Ports;

namespace Calveria
{
    /// <summary>
    /// The configuration values are static, so every instance reads into and writes from the same
    /// arrays; only the byte buffers, packet indexes, counters and timer belong to an instance.
    /// </summary>
    public class clsPM_CFG_ALL
    {
        #region Cfg All
        //power manager byte len
        public const byte PM_CRIT_BYTE_LEN = 110;
        /// <summary>
        /// With a start offset of 0, the 110-byte block travels as one full packet plus a 46-byte
        /// tail, and the 570-byte block as eight full packets plus a 58-byte tail.
        /// </summary>
        public const short PM_PROM_BYTE_LEN = 570;
        public const byte PM_REC_BUFF_MAX_LEN = 71;

        public const byte MAX_PM_CMDS = 20; // max number of PM commands
        public const byte MAX_HOLIDAYS = 40; // max number of holidays supported
        //declare PM related values
        public const short HOLIDAY_BIT = 128;
        /// <summary>
        /// Each command takes 16 bytes of Prom_All starting at offset 160, so the 20 commands fill
        /// offsets 160 to 479.
        /// </summary>
        public const byte COMMAND_LEN = 16;
        public const byte GEN_NAME_LEN = 16;
        /// <summary>
        /// Holidays are month/day byte pairs starting at offset 480, so the 40 holidays fill
        /// offsets 480 to 559.
        /// </summary>
        public const byte HOLIDAY_LEN = 2;
        public const short NO_DAY_MIN = 0;  //min number for no day
        public const short NO_DAY_MAX = 255;//max number for no day

        public const byte MAX_NUM_GENS = 10;
        public const byte MAX_NUM_GEN_NAME = 16;
        public const byte MAX_NUM_LOAD_SHEDS = 4;
        public const byte MAX_NUM_ATS_OUTPUTS = 4;
        public const byte MAX_NUM_IC_EXTRA_ITEM = 8;
        /// <summary>
        /// special_ATS_enabled reports true only when both of the first two ATS load words hold
        /// this value.
        /// </summary>
        public const ushort specialATS_zero = 0xFF98;

        /// <summary>
        /// These names match the prom_s values 0 to 3 that time_out_Elapsed switches on, but the
        /// code sets prom_s with literal numbers.
        /// </summary>
        private const byte CURRENT_S_CRIT_R = 0;
        private const byte CURRENT_S_PROM_R = 1;
        private const byte CURRENT_S_CRIT_W = 2;
        private const byte CURRENT_S_PROM_W = 3;

        //Power Manager Control Value
        public enum PM_Mode : byte 
        {
            No_PM_Control = 0,
            Base_Load = 1,
            Pwr_LE_Limit_PF_Fixed = 2,
            Pwr_LE_Limit_PF_Loadmatch = 3,
            Pwr_LE_Limit_PF_Soft = 4,
            Pwr_LE_Limit_PF_Hard = 5,
            Pwr_GT_Limit_PF_Fixed = 6,
            Pwr_GT_Limit_PF_Loadmatch = 7,
            Pwr_GT_Limit_PF_Soft = 8,
            Exercise_With_Transfer = 9,
            Exercise_No_Transfer = 10,
            Exercise_Low_Speed = 11,
            /// <summary>
            /// Shares the value 11 with Exercise_Low_Speed; the static method of the same name can
            /// return 10 instead.
            /// </summary>
            Max_PM_Control_Value = 11
        };

        /// <summary>
        /// d_prom runs once a full read has finished, d_write once a full write has finished, and
        /// d_status after each non-final packet as a progress signal.
        /// </summary>
        protected Read_prom d_prom;
        protected Write_prom d_write;
        protected process_status d_status;

        /// <summary>
        /// Stored as 16-bit words in Crit_All: load sheds at bytes 62–69 and ATS outputs at 70–77.
        /// </summary>
        public static ushort[] load_shed_set = new ushort[MAX_NUM_LOAD_SHEDS]; //4 load sheds
        public static ushort[] ats_load = new ushort[MAX_NUM_ATS_OUTPUTS]; //4 ats outputs

        /// <summary>
        /// Generator limits, priorities and slave IDs come from the critical block; the names come
        /// from the first 160 bytes of Prom_All.
        /// </summary>
        public static Gen_CFG[] gen_cfg = new Gen_CFG[MAX_NUM_GENS];   //10 gens
        public static Command_CFG[] command_cfg = new Command_CFG[MAX_PM_CMDS]; // 20 commands
        public static Holiday_CFG[] holiday_cfg = new Holiday_CFG[MAX_HOLIDAYS]; // 40 holidays
        public static Gen_Sys_CFG gen_sys_cfg = new Gen_Sys_CFG();

        /// <summary>
        /// The constructors that take delegates replace this with clsGlobal.Modbus_comm, so those
        /// instances share the application's link and its OnComm event.
        /// </summary>
        clsModbus comm1 = new clsModbus();
        public byte[] Crit_All = new byte[PM_CRIT_BYTE_LEN];
        public byte[] Prom_All = new byte[PM_PROM_BYTE_LEN];

        /// <summary>
        /// Of these, only the start offsets are used. They come from v_modbus_addr in the
        /// start_*_req methods and feed the packet-count calculation, so a write run before any
        /// read works with offsets of 0.
        /// </summary>
        private int crit_start_offset, prom_start_offset;
        private int crit_start_file_no, crit_start_rec_no;
        private int prom_start_file_no, prom_start_rec_no;
        /// <summary>
        /// These hold the index of the last packet, not a packet count: packets 0 through this
        /// index are exchanged.
        /// </summary>
        private int max_crit_pac_no, max_prom_pac_no;
        private int crit_index = 0;
        private int prom_index = 0;
        private UInt32 currAddr = 0;
        private UInt32 start_crit_addr = 0, start_prom_addr = 0;
        /// <summary>
        /// Replaced on each response by the link's Input array; the payload bytes begin at index 5.
        /// </summary>
        private byte[] buff_recv = new byte[PM_REC_BUFF_MAX_LEN];

        public byte pm_prom_pac_no = 0;
        public byte pm_prom_index = 0;

        /// <summary>
        /// These are decoded from Prom_All bytes 560–568 and written back to the same bytes.
        /// </summary>
        public static byte command_number;
        public static byte holiday_number;
        public static UInt32 system_voltage;
        public static byte voltage_pickup;
        public static byte voltage_dropout;
        public static byte singnal_b4_xfer_time;

        /// <summary>
        /// AutoReset is left at the System.Timers default, so once started the timer keeps firing
        /// until Stop is called; its Elapsed handler resends the packet at the current index.
        /// </summary>
        System.Timers.Timer time_out = new System.Timers.Timer(1200);

        /// <summary>
        /// Holds 0 while reading the critical block, 1 while reading the other block, 2 while
        /// writing the critical block and 3 while writing the other block; time_out_Elapsed picks
        /// its retry branch from it.
        /// </summary>
        byte prom_s = 0;
        /// <summary>
        /// Each counter rises when a sequence subscribes its handler and falls when that sequence
        /// completes; release_res uses the counts to unsubscribe handlers that are still pending.
        /// </summary>
        private int res_count_crit_r = 0, res_count_crit_w = 0, res_count_prom_r = 0, res_count_prom_w = 0;

        public static bool special_ATS_enabled()
        {
            return (ats_load[0] == specialATS_zero) && (ats_load[1] == specialATS_zero);
        }

        /// <summary>
        /// Compares the firmware release as text, not as a number, against "2.2D " including its
        /// trailing space. A release that sorts earlier, such as "2.2C ", yields 10, and anything
        /// else yields 11. Any exception while fetching or parsing the version also yields 11.
        /// </summary>
        public static int Max_PM_Control_Value()
        {
            try
            {
                string firmware = clsGlobal.FirmwareReleaseFromVersionInfo(clsGlobal.DCPVersionInfo);
                return (firmware.CompareTo("2.2D ") < 0) ? 10 : 11;
            }
            catch                   // be defensive
            {
                return 11;
            }
        }

        /// <summary>
        /// Leaves every delegate null and keeps the private clsModbus from the field initializer;
        /// the transfer methods call the delegates, so they need one of the other constructors.
        /// </summary>
        public clsPM_CFG_ALL()
        {
        }

        /// <summary>
        /// Binds all three callbacks and the shared link, which lets both the read and write
        /// sequences complete.
        /// </summary>
        public clsPM_CFG_ALL(Write_prom d1, Read_prom d2, process_status d3)
        {
            d_write = d1;
            d_prom = d2;
            d_status = d3;
            comm1 = clsGlobal.Modbus_comm;
        }

        /// <summary>
        /// d_prom stays null here, so this instance serves the write path; a read that reached its
        /// final d_prom() call would throw NullReferenceException.
        /// </summary>
        public clsPM_CFG_ALL(Write_prom d1, process_status d3)
        {
            d_write = d1;
            d_status = d3;
            comm1 = clsGlobal.Modbus_comm;
        }

        /// <summary>
        /// Starts the full read and sets prom_s to 0. With offset 0, max_crit_pac_no = (110 + 0) /
        /// 64 = 1, so packet 0 and tail packet 1 are read. Each handler is removed before it is
        /// added, so repeated starts leave one subscription. time_out_Elapsed is attached only
        /// here, so timeout retries in any stage need this method to have run once.
        /// </summary>
        public void start_crit_req()
        {
            prom_s = 0;
            crit_index = 0;
            start_crit_addr = clsGlobal.vtag("_Power_Manager_Crit");
           
            currAddr = start_crit_addr;
            comm1.v_modbus_addr(currAddr, out crit_start_file_no, out crit_start_rec_no, out crit_start_offset);
            max_crit_pac_no = (clsPM_CFG_ALL.PM_CRIT_BYTE_LEN + crit_start_offset) / 64;

            // Every read asks for 0x40 bytes, even for the tail packet; only the needed part is
            // copied afterwards.
            comm1.verReadWrite(clsGlobal.curSID, currAddr, 0x40, 0x01, new byte[0x0]);
            res_count_crit_r ++;
            comm1.clsComm.OnComm -= new EventHandler(clsComm_OnComm_crit);
            comm1.clsComm.OnComm += new EventHandler(clsComm_OnComm_crit);
            time_out.Start();
            time_out.Elapsed -= new System.Timers.ElapsedEventHandler(time_out_Elapsed);
            time_out.Elapsed += new System.Timers.ElapsedEventHandler(time_out_Elapsed);
        }

        /// <summary>
        /// Called by the critical handler after its last packet, so a critical read always
        /// continues into this read. With offset 0, max_prom_pac_no = 570 / 64 = 8: packets 0–7 are
        /// full and packet 8 carries the 58-byte tail.
        /// </summary>
        public void start_prom_req()
        {
            prom_s = 1;
            prom_index = 0;
            start_prom_addr = clsGlobal.vtag("_Power_Manager_Prom");
            
            currAddr = start_prom_addr;
            comm1.v_modbus_addr(currAddr, out prom_start_file_no, out prom_start_rec_no, out prom_start_offset);
            max_prom_pac_no = (clsPM_CFG_ALL.PM_PROM_BYTE_LEN + prom_start_offset) / 64;

            comm1.verReadWrite(clsGlobal.curSID, currAddr, 0x40, 0x01, new byte[0x0]);

            res_count_prom_r ++;
            time_out.Start();
            comm1.clsComm.OnComm -= new EventHandler(clsComm_OnComm_prom);
            comm1.clsComm.OnComm += new EventHandler(clsComm_OnComm_prom);
        }

        /// <summary>
        /// Requests packet crit_index at start + 0x40 × index (index 1 gives start + 0x40). It also
        /// serves as the retry after a bad CRC or a timeout, because the index is unchanged in
        /// those cases.
        /// </summary>
        private void crit_request()
        {
            currAddr = (UInt32)(start_crit_addr + 0x40 * crit_index);
            comm1.verReadWrite(clsGlobal.curSID, currAddr, 0x40, 0x01, new byte[0x0]);
            time_out.Start();
        }

        /// <summary>
        /// A crc_validate result of 0 counts as a good frame; a bad frame requests the same packet
        /// again. A good non-final packet is copied, reported through d_status, and followed by a
        /// request for the next one. The final packet is copied, the handler detached, Crit_All
        /// decoded into the static structures, and then the second read started.
        /// </summary>
        private void clsComm_OnComm_crit(object sender, EventArgs e)
        {
            time_out.Stop();
            System.Threading.Thread.Sleep(clsGlobal.delay_test);

            // buff_recv takes the link's array as it is, so its length follows the reply rather
            // than the field's initial size.
            buff_recv = (byte[])comm1.clsComm.Input;

            if (comm1.crc_validate(buff_recv) == 0)
            {
                if (crit_index == max_crit_pac_no)
                {
                    fill_crit_byte_last();
                    // Detaching before start_prom_req keeps this handler from also consuming the
                    // second block's replies, which arrive on the same OnComm event.
                    comm1.clsComm.OnComm -= new EventHandler(clsComm_OnComm_crit);
                    res_count_crit_r --;
                    struct_feed();
                    System.Threading.Thread.Sleep(clsGlobal.delay_test);

                    prom_s = 1;
 
                    start_prom_req();
                } //end of if crit index
                else
                {
                    fill_crit_byte();
                    d_status();
                    crit_index++;
                    System.Threading.Thread.Sleep(clsGlobal.delay_test);
                    
                    crit_request();
                } //end of else (not the last)
            }
            else
            {
                crit_request();
            }
        }

        private void clsComm_OnComm_prom(object sender, EventArgs e)
        {
            time_out.Stop();
            System.Threading.Thread.Sleep(clsGlobal.delay_test);   
            // If nothing has arrived after the first pause, waits one more delay_test period
            // before taking Input.
            if (comm1.clsComm.InBufferCount == 0)
            {
                System.Threading.Thread.Sleep(clsGlobal.delay_test);
            }

            buff_recv = (byte[])comm1.clsComm.Input;

            if (comm1.crc_validate(buff_recv) == 0)
            {
                // GetGen_NameStr and prom_fill_struct read disjoint ranges (0–159 and 160–568),
                // and d_prom is called only after both have filled the structures.
                if (prom_index == max_prom_pac_no)
                {
                    fill_prom_byte_last();
                    res_count_prom_r --;
               
                    comm1.clsComm.OnComm -= new EventHandler(clsComm_OnComm_prom);
                    GetGen_NameStr();
                    prom_fill_struct();
                    d_prom();
                }
                else
                {
                    fill_prom_byte();
                    d_status();
                    prom_index++;
                    System.Threading.Thread.Sleep(clsGlobal.delay_test);
                    
                    prom_request();
                }
            } 
            else
            {
                    prom_request();
            }

        }

        /// <summary>
        /// Same addressing as crit_request: packet 8 sits at start + 0x200, and a retry repeats the
        /// current index.
        /// </summary>
        private void prom_request()
        {
            currAddr = (UInt32)(start_prom_addr + 0x40 * prom_index);
            comm1.verReadWrite(clsGlobal.curSID, currAddr, 0x40, 0x01, new byte[0x0]);
            time_out.Start();
        }

        /// <summary>
        /// Recomputes both last-packet indexes from the offsets saved by the last read, serializes
        /// the static structures into Crit_All, and sends packet 0 with 0x02 where reads use 0x01.
        /// The handler is added without a prior removal, so each call adds one subscription, which
        /// res_count_crit_w records for release_res.
        /// </summary>
        public void start_write_crit()
        {
            prom_s = 2;

            max_crit_pac_no = (clsPM_CFG_ALL.PM_CRIT_BYTE_LEN + crit_start_offset) / 64;
            max_prom_pac_no = (clsPM_CFG_ALL.PM_PROM_BYTE_LEN + prom_start_offset) / 64;

            update_crit_all();
            crit_index = 0;
            byte[] temp_c = new byte[0x40];

            //fill the crit packet
            Array.Copy(Crit_All, 0x0, temp_c, 0x0, 0x40);

            currAddr = clsGlobal.vtag("_Power_Manager_Crit");
            comm1.verReadWrite(clsGlobal.curSID, currAddr, 0x40, 0x02, temp_c);

            res_count_crit_w ++;
            comm1.clsComm.OnComm += new EventHandler(clsComm_write_crit);
            time_out.Start();
        }

        /// <summary>
        /// last = 1 sends the tail of Crit_All (110 − 64 × max bytes, which is 46 when max is 1)
        /// with its own length; otherwise it sends the full 64-byte slice at crit_index.
        /// </summary>
        private void crit_write(byte last)
        {
            currAddr = (UInt32)(clsGlobal.vtag("_Power_Manager_Crit") + 0x40 * crit_index);

            if (last == 0x00)
            {
                comm1.verReadWrite(clsGlobal.curSID, currAddr, 0x40, 0x02, crit_byte_out());
            }
            else
            {
                comm1.verReadWrite(clsGlobal.curSID, currAddr, (byte)crit_byte_out_last().Length, 0x02, crit_byte_out_last());
            }
        }

        /// <summary>
        /// Byte layout: 0–19 kW max, 20–39 kW min and 40–59 kvar/kW, two bytes per generator; 60
        /// out-of-service word; 62–69 load sheds; 70–77 ATS loads; 78–83 three delay words; 84–87
        /// single-byte settings; 88–97 priorities; 98–107 slave IDs; 108 load-shed enable. Byte 109
        /// is not written, and struct_feed reads the same offsets.
        /// </summary>
        private void update_crit_all()
        {
            UInt16 i, temp;

            for (i = 0; i < MAX_NUM_GENS; i++)
            {
                clsTools.Word16_to_Bytes(gen_cfg[i].gen_kwmax, ref Crit_All[i * 0x2], ref Crit_All[i * 0x2 + 1]);
                clsTools.Word16_to_Bytes(gen_cfg[i].gen_kwmin, ref Crit_All[i * 0x2 + 20], ref Crit_All[i * 0x2 + 21]);
                clsTools.Word16_to_Bytes(gen_cfg[i].gen_kvarkw, ref Crit_All[i * 0x2 + 40], ref Crit_All[i * 0x2 + 41]);
            }

            temp = 60;

            clsTools.Word16_to_Bytes(gen_sys_cfg.out_of_service, ref Crit_All[temp], ref Crit_All[temp + 1]); temp += 2;

            for (i = 0; i < MAX_NUM_LOAD_SHEDS; i++)
            {
                clsTools.Word16_to_Bytes(load_shed_set[i], ref Crit_All[temp], ref Crit_All[temp + 1]);
                temp += 2;
            }

            for (i = 0; i < MAX_NUM_ATS_OUTPUTS; i++)
            {
                clsTools.Word16_to_Bytes(ats_load[i], ref Crit_All[temp], ref Crit_All[temp + 1]);
                temp += 2;
            }

            clsTools.Word16_to_Bytes(gen_sys_cfg.ats_xfer_delay, ref Crit_All[temp], ref Crit_All[temp + 1]); temp += 2;
            clsTools.Word16_to_Bytes(gen_sys_cfg.line_interrupt_delay, ref Crit_All[temp], ref Crit_All[temp + 1]); temp += 2;
            clsTools.Word16_to_Bytes(gen_sys_cfg.util_return_delay, ref Crit_All[temp], ref Crit_All[temp + 1]); temp += 2;

            Crit_All[temp] = gen_sys_cfg.engine_minrun_time; temp++;
            Crit_All[temp] = gen_sys_cfg.inphase_xfer_select; temp++;
            Crit_All[temp] = gen_sys_cfg.gen_number; temp++;
            Crit_All[temp] = gen_sys_cfg.tdn_time; temp++;   

            // After the four single-byte settings temp equals 88, the base for the priority table
            // and, 10 bytes later, the slave-ID table.
            for (i = 0; i < MAX_NUM_GENS; i++)
            {
                Crit_All[i + temp] = gen_cfg[i].gen_priority;
                Crit_All[i + temp + 10] = gen_cfg[i].gen_slaveID;
            }

            Crit_All[temp + 20] = gen_sys_cfg.load_shed_ena;


        }

        /// <summary>
        /// A good frame while crit_index already equals max means the tail was accepted, so the
        /// second block's write starts. Otherwise the index advances, and the tail flag is computed
        /// after that increment, so with max 1 the second packet sent is the 46-byte tail. A bad
        /// CRC resends the packet at the unchanged index.
        /// </summary>
        private void clsComm_write_crit(object sender, EventArgs e)
        {
            time_out.Stop();
            buff_recv = (byte[])comm1.clsComm.Input;

            if (comm1.crc_validate(buff_recv) == 0)
            {
                if (crit_index == max_crit_pac_no)
                {
                    comm1.clsComm.OnComm -= new EventHandler(clsComm_write_crit);
                    res_count_crit_w --;

                    start_write_prom();
                }
                else
                {
                    d_status();
                    byte last = (byte)((++crit_index == max_crit_pac_no) ? 1 : 0);
                    crit_write(last);
                }
            }
            else
            {
                crit_write((byte)((crit_index == max_crit_pac_no) ? 1 : 0));
            }
        }

        /// <summary>
        /// Serializing first also clears clsGlobal.gen_name_change. The packet count comes from
        /// max_prom_pac_no, which start_write_crit or a prior read must already have set.
        /// </summary>
        public void start_write_prom()
        {
 
            prom_s = 3;
            prom_index = 0;

            prom_to_byte_arr();
            currAddr = clsGlobal.vtag("_Power_Manager_Prom");
            comm1.verReadWrite(clsGlobal.curSID, currAddr, 0x40, 0x02, prom_byte_out());

            res_count_prom_w ++;
            comm1.clsComm.OnComm += new EventHandler(clsComm_write_prom);
            time_out.Start();
        }

        /// <summary>
        /// The flag test is the reverse of crit_write's, but the meaning is the same: 1 sends the
        /// 58-byte tail at offset 512 when max is 8.
        /// </summary>
        private void prom_write(byte last)
        {
            currAddr = (UInt32)(clsGlobal.vtag("_Power_Manager_Prom") + 0x40 * prom_index);
            if (last == 0x01)
            {
                comm1.verReadWrite(clsGlobal.curSID, currAddr, (byte)prom_byte_out_last().Length, 0x02, prom_byte_out_last());
            }
            else
            {
                comm1.verReadWrite(clsGlobal.curSID, currAddr, 0x40, 0x02, prom_byte_out());
            }
        }

        /// <summary>
        /// A frame that fails the CRC is ignored here and the timer is left as it is, so a resend
        /// can come only from time_out_Elapsed. A good frame at the last index ends the whole write
        /// with d_write.
        /// </summary>
        private void clsComm_write_prom(object sender, EventArgs e)
        {
            System.Threading.Thread.Sleep(clsGlobal.delay_test);
            buff_recv = (byte[])comm1.clsComm.Input;

            if (comm1.crc_validate(buff_recv) == 0)
            {
                time_out.Stop();
                if (prom_index == max_prom_pac_no)
                {
                    res_count_prom_w --;
                    comm1.clsComm.OnComm -= new EventHandler(clsComm_write_prom);
                    d_write();
                }
                else
                {
                    d_status();
                    byte last = (byte)((++prom_index == max_prom_pac_no) ? 1 : 0);
                    prom_write(last);

                }
            }
        }

        /// <summary>
        /// Copies 110 − 64 × max payload bytes, starting at reply index 5, into the slot at 64 ×
        /// crit_index; with max 1 that is 46 bytes into Crit_All[64..109].
        /// </summary>
        private void fill_crit_byte_last()
        {
            UInt16 len = (UInt16)(PM_CRIT_BYTE_LEN - 0x40 * max_crit_pac_no);
            UInt16 len_which_pac = (UInt16)(0x40 * crit_index);
            for (UInt16 i = 0; i < len; i++)
            {
                Crit_All[len_which_pac + i] = buff_recv[i + 0x5];
            }
        }

        /// <summary>
        /// Copies one full 64-byte payload into the slot selected by crit_index; the caller
        /// advances the index afterwards.
        /// </summary>
        private void fill_crit_byte()
        {
            UInt16 len_which_pac = (UInt16)(0x40 * crit_index);
            for (UInt16 i = 0; i < 0x40; i++)
            {
                Crit_All[len_which_pac + i] = buff_recv[i + 0x5];
            }
        }

        private byte[] crit_byte_out()
        {
            byte[] b = new byte[0x40];
            UInt16 len_which_pac = (UInt16)(0x40 * crit_index);
            Array.Copy(Crit_All, len_which_pac, b, 0, 0x40);
            return b;

        }

        /// <summary>
        /// crit_write calls this twice, once for the length and once for the data; both calls
        /// return equal arrays because nothing changes in between.
        /// </summary>
        private byte[] crit_byte_out_last()
        {
            UInt16 len = (UInt16)(PM_CRIT_BYTE_LEN - 0x40 * max_crit_pac_no);
            byte[] b = new byte[len];
            UInt16 len_which_pac = (UInt16)(0x40 * crit_index);
            Array.Copy(Crit_All, len_which_pac, b, 0, len);
            return b;
        }

        private byte[] prom_byte_out()
        {
            byte[] b = new byte[0x40];
            UInt16 len_which_pac = (UInt16)(0x40 * prom_index);
            Array.Copy(Prom_All, len_which_pac, b, 0, 0x40);
            return b;
        }

        /// <summary>
        /// With max 8, returns Prom_All[512..569], 570 − 512 = 58 bytes.
        /// </summary>
        private byte[] prom_byte_out_last()
        {
            UInt16 len = (UInt16)(PM_PROM_BYTE_LEN - 0x40 * max_prom_pac_no);
            byte[] b = new byte[len];
            UInt16 len_which_pac = (UInt16)(0x40 * prom_index);
            Array.Copy(Prom_All, len_which_pac, b, 0, len);
            return b;
        }

        private void fill_prom_byte()
        {
            UInt16 len_which_pac = (UInt16)(0x40 * prom_index);
            for (UInt16 i = 0; i < 0x40; i++)
            {
                Prom_All[len_which_pac + i] = buff_recv[i + 0x5];
            }
        }

        /// <summary>
        /// With max 8 and prom_index 8, fills Prom_All[512..569] from reply bytes 5–62.
        /// </summary>
        private void fill_prom_byte_last()
        {
            UInt16 len = (UInt16)(PM_PROM_BYTE_LEN - 0x40 * max_prom_pac_no);
            UInt16 len_which_pac = (UInt16)(0x40 * prom_index);
            for (UInt16 i = 0; i < len; i++)
            {
                Prom_All[len_which_pac + i] = buff_recv[i + 0x5];
            }
        }

        /// <summary>
        /// Writes each generator name one byte per character into the 16-byte slot at 16 × i and
        /// pads the rest with zeros; "GEN 1" fills 5 bytes and zeros 11. Each name must be
        /// non-null, at most 16 characters long, and use characters Convert.ToByte accepts (up to
        /// U+00FF).
        /// </summary>
        private void gen_name_to_byte()
        {
            UInt16 name_len = 0;
            UInt16 name_start_pt = 0;
            char[] name_str = new char[GEN_NAME_LEN];

            for (UInt16 i = 0; i < MAX_NUM_GENS; i++)
            {
                name_start_pt = (UInt16)(i * GEN_NAME_LEN);
                name_len = (UInt16)gen_cfg[i].gen_name.Length;
                name_str = gen_cfg[i].gen_name.ToCharArray(0, name_len);

                for (UInt16 j = 0; j < name_len; j++)
                {
                    Prom_All[name_start_pt + j] = Convert.ToByte(name_str[j]);
                }

                if (name_len < GEN_NAME_LEN)
                {
                    for (UInt16 k = name_len; k < GEN_NAME_LEN; k++)
                        Prom_All[name_start_pt + k] = 0x0; //fill the rest with 0's
                }
            }
        }

        /// <summary>
        /// Layout: names 0–159; commands 160–479, 16 bytes each; holidays 480–559; 560 command
        /// count, 561 holiday count, 562–565 system voltage, 566 pickup, 567 dropout, 568
        /// signal-before-transfer time, 569 name-change flag.
        /// </summary>
        private void prom_to_byte_arr()
        {
            UInt16 temp1;
            UInt16 i, temp2;

            gen_name_to_byte();

            temp1 = 160;

            for (i = 0; i < MAX_PM_CMDS; i++)
            {
                temp2 = (UInt16)(temp1 + i * COMMAND_LEN);
                clsTools.Word16_to_Bytes(command_cfg[i].kw, ref Prom_All[temp2], ref Prom_All[temp2 + 1]); temp2 += 2;
                clsTools.Word16_to_Bytes(command_cfg[i].pf, ref Prom_All[temp2], ref Prom_All[temp2 + 1]); temp2 += 2;
                Prom_All[temp2] = command_cfg[i].start_month; temp2++;
                Prom_All[temp2] = command_cfg[i].start_day; temp2++;
                Prom_All[temp2] = command_cfg[i].start_hour; temp2++;
                Prom_All[temp2] = command_cfg[i].start_min; temp2++;
                Prom_All[temp2] = command_cfg[i].end_month; temp2++;
                Prom_All[temp2] = command_cfg[i].end_day; temp2++;
                Prom_All[temp2] = command_cfg[i].end_hour; temp2++;
                Prom_All[temp2] = command_cfg[i].end_min; temp2++;
                Prom_All[temp2] = command_cfg[i].exclude; temp2++;
                // After pm_mode at command offset 13 the cursor skips offset 14, which keeps its
                // earlier contents, and exclude is written again at offset 15; prom_fill_struct
                // reads neither of those bytes.
                Prom_All[temp2] = command_cfg[i].pm_mode; temp2 += 2;
                Prom_All[temp2] = command_cfg[i].exclude;
            }

            // 160 + 320 = 480, the end of the 20 × 16 command area, set directly rather than taken
            // from the loop's cursor.
            temp2 = (UInt16)(temp1 + 320);

            for (i = 0; i < MAX_HOLIDAYS; i++)
            {
                Prom_All[temp2] = holiday_cfg[i].holiday_month; temp2++;
                Prom_All[temp2] = holiday_cfg[i].holiday_day; temp2++;
            }

            Prom_All[temp2] = command_number; temp2++;
            Prom_All[temp2] = holiday_number; temp2++;
            clsTools.Word32_to_Bytes(system_voltage, ref Prom_All[temp2], ref Prom_All[temp2 + 1], ref Prom_All[temp2 + 2], ref Prom_All[temp2 + 3]); temp2 += 4;
            Prom_All[temp2] = voltage_pickup; temp2++;
            Prom_All[temp2] = voltage_dropout; temp2++;
            Prom_All[temp2] = singnal_b4_xfer_time; temp2++;
            //GEN_NAME_CHANGE reset prom_all bit after use
            Prom_All[temp2] = clsGlobal.gen_name_change;
            clsGlobal.gen_name_change = 0;
            System.Threading.Thread.Sleep(100);

        }

        /// <summary>
        /// Reverses the command, holiday and trailing-value part of prom_to_byte_arr; byte 569 is
        /// not read back, and the names are decoded separately.
        /// </summary>
        private void prom_fill_struct()
        {
            UInt16 temp1;
            UInt16 i, temp2;

            temp1 = 160;

            for (i = 0; i < MAX_PM_CMDS; i++)
            {
                temp2 = (UInt16)(temp1 + i * COMMAND_LEN);
                command_cfg[i].kw = (short)clsTools.Bytes_to_Word16(Prom_All[temp2], Prom_All[temp2 + 1]); temp2 += 2;
                command_cfg[i].pf = (short)clsTools.Bytes_to_Word16(Prom_All[temp2], Prom_All[temp2 + 1]); temp2 += 2;
                command_cfg[i].start_month = Prom_All[temp2]; temp2++;
                command_cfg[i].start_day = Prom_All[temp2]; temp2++;
                command_cfg[i].start_hour = Prom_All[temp2]; temp2++;
                command_cfg[i].start_min = Prom_All[temp2]; temp2++;
                command_cfg[i].end_month = Prom_All[temp2]; temp2++;
                command_cfg[i].end_day = Prom_All[temp2]; temp2++;
                command_cfg[i].end_hour = Prom_All[temp2]; temp2++;
                command_cfg[i].end_min = Prom_All[temp2]; temp2++;
                command_cfg[i].exclude = Prom_All[temp2]; temp2++;
                command_cfg[i].pm_mode = Prom_All[temp2]; temp2++;
            }

            temp2 = (UInt16)(temp1 + 320);

            for (i = 0; i < MAX_HOLIDAYS; i++)
            {
                holiday_cfg[i].holiday_month = Prom_All[temp2]; temp2++;
                holiday_cfg[i].holiday_day = Prom_All[temp2]; temp2++;
            }

            // Counts above their maximum become 0; a stored command_number of 25 exceeds 20 and is
            // replaced. The byte is never below zero.
            command_number = Prom_All[temp2]; if (command_number < 0 || command_number > MAX_PM_CMDS) command_number = 0; temp2++;
            holiday_number = Prom_All[temp2]; if (holiday_number < 0 || holiday_number > MAX_HOLIDAYS) holiday_number = 0; temp2++;
            system_voltage = clsTools.Bytes_to_Word32(Prom_All[temp2], Prom_All[temp2 + 1], Prom_All[temp2 + 2], Prom_All[temp2 + 3]); temp2 += 4;
            voltage_pickup = Prom_All[temp2]; temp2++;
            voltage_dropout = Prom_All[temp2]; temp2++;
            singnal_b4_xfer_time = Prom_All[temp2];

        }

        /// <summary>
        /// Rebuilds each of the 10 names from its 16-byte slot, keeping spaces and bytes 45–122 and
        /// dropping every other byte, so the zero padding vanishes. The bytes 'G','E','N',' ','1'
        /// followed by zeros yield "GEN 1", while characters such as '!' or '#' are dropped.
        /// </summary>
        private void GetGen_NameStr()
        {
            string strText = "";
            int genstart = 0;
            byte areChar;

            for (int gencount = 0; gencount <= 9; ++gencount)
            {
                strText = "";
                genstart = gencount * 16;

                for (int charCount = 0; charCount <= 15; ++charCount)
                {
                    areChar = Prom_All[genstart + charCount];
                    if (areChar > 44 & areChar < 123)

                        strText = strText + Convert.ToChar(Prom_All[genstart + charCount]);

                    else if (areChar == 32)
                        strText = strText + Convert.ToChar(Prom_All[genstart + charCount]);

                }
                gen_cfg[gencount].gen_name = strText;
            }
        }

        /// <summary>
        /// Decodes Crit_All at the offsets update_crit_all writes; the three per-generator kW
        /// tables are cast to short, while the other words stay unsigned.
        /// </summary>
        private void struct_feed()
        {
            UInt16 i, temp;

            for (i = 0; i < MAX_NUM_GENS; i++)
            {
                gen_cfg[i].gen_kwmax = (short)(clsTools.Bytes_to_Word16(Crit_All[i * 0x2], Crit_All[2 * i + 1]));
                gen_cfg[i].gen_kwmin = (short)(clsTools.Bytes_to_Word16(Crit_All[2 * i + 20], Crit_All[2 * i + 21]));
                gen_cfg[i].gen_kvarkw = (short)(clsTools.Bytes_to_Word16(Crit_All[2 * i + 40], Crit_All[2 * i + 41]));
            }

            temp = 60;
            gen_sys_cfg.out_of_service = clsTools.Bytes_to_Word16(Crit_All[temp], Crit_All[temp + 1]); temp += 2;

            for (i = 0; i < MAX_NUM_LOAD_SHEDS; i++)
            {
                load_shed_set[i] = clsTools.Bytes_to_Word16(Crit_All[temp], Crit_All[temp + 1]);
                temp += 2;
            }

            for (i = 0; i < MAX_NUM_ATS_OUTPUTS; i++)
            {
                ats_load[i] = clsTools.Bytes_to_Word16(Crit_All[temp], Crit_All[temp + 1]);
                temp += 2;
            }
            gen_sys_cfg.ats_xfer_delay = clsTools.Bytes_to_Word16(Crit_All[temp], Crit_All[temp + 1]); temp += 2;
            gen_sys_cfg.line_interrupt_delay = clsTools.Bytes_to_Word16(Crit_All[temp], Crit_All[temp + 1]); temp += 2;
            gen_sys_cfg.util_return_delay = clsTools.Bytes_to_Word16(Crit_All[temp], Crit_All[temp + 1]); temp += 2;
            gen_sys_cfg.engine_minrun_time = Crit_All[temp]; temp++;
            gen_sys_cfg.inphase_xfer_select = Crit_All[temp]; temp++;
            gen_sys_cfg.gen_number = Crit_All[temp]; temp++;
            gen_sys_cfg.tdn_time = Crit_All[temp]; temp++;   
            for (i = 0; i < MAX_NUM_GENS; i++)
            {
                gen_cfg[i].gen_priority = Crit_All[i + temp];
                gen_cfg[i].gen_slaveID = Crit_All[i + temp + 10];
            }

            gen_sys_cfg.load_shed_ena = Crit_All[temp + 20];

        }


        /// <summary>
        /// Removes each handler as many times as its counter records and zeros the counters, which
        /// ends any read or write in progress. The timer is not stopped here, and time_out_Elapsed
        /// stays attached.
        /// </summary>
        public void release_res()
        {
            if (res_count_crit_r > 0)
            {
                for (int i = 0; i < res_count_crit_r; i++)
                {
                    comm1.clsComm.OnComm -= new EventHandler(clsComm_OnComm_crit);
                }
                res_count_crit_r = 0;
            }

            if (res_count_crit_w > 0)
            {
                for (int i = 0; i < res_count_crit_w; i++)
                {
                    comm1.clsComm.OnComm -= new EventHandler(clsComm_write_crit);
                }
                res_count_crit_w = 0;
            }
            if (res_count_prom_r > 0)
            {
                for (int i = 0; i < res_count_prom_r; i++)
                {
                    comm1.clsComm.OnComm -= new EventHandler(clsComm_OnComm_prom);
                }
                res_count_prom_r = 0;
            }
            if (res_count_prom_w > 0)
            {
                for (int i = 0; i < res_count_prom_w; i++)
                {
                    comm1.clsComm.OnComm -= new EventHandler(clsComm_write_prom);
                }
                res_count_prom_w = 0;
            }

        }
        /// <summary>
        /// Stops the timer and resends the packet at the current index for the stage held in
        /// prom_s. In the read stages, if bytes are waiting and the packet is not the last,
        /// buff_recv as it stands (it is not refreshed here) is copied into the current slot before
        /// the request repeats. The write stages resend with the tail flag set when the index
        /// equals max.
        /// </summary>
        private void time_out_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            time_out.Stop();
            switch (prom_s)
            {
                case 0:
                    {
                        if (comm1.clsComm.InBufferCount > 0 && crit_index < max_crit_pac_no)
                        {
                            fill_crit_byte();
                        }
                        crit_request();
                        break;
                    }
                case 1:
                    {
                        if (comm1.clsComm.InBufferCount > 0 && prom_index < max_prom_pac_no)
                        {
                            fill_prom_byte();
                        }
                        prom_request();
                        break;
                    }
                case 2:
                    {
                        if (crit_index == max_crit_pac_no)
                        {
                            crit_write(1);
                        }
                        else
                        {
                            crit_write(0);
                        }
                        break;
                    }
                case 3:
                    {
                        if (prom_index == max_prom_pac_no)
                        {
                            prom_write(1);
                        }
                        else
                        {
                            prom_write(0);
                        }
                        break;
                    }
            }
        }

        /// <summary>
        /// Parameterless callbacks, so the owner decides what runs on completion and on each
        /// progress step.
        /// </summary>
        public delegate void Read_prom();
        public delegate void Write_prom();
        public delegate void process_status();
        #endregion
    }
}
