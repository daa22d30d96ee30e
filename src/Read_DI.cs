/*
 * Reads and writes the configuration of the digital input channels on the current controller over
 * the shared Modbus link, 64 bytes per request. A read runs as a chain of events: the non-cached
 * blocks (channel ID and display text, two channels per block) come first, then, unless _type is
 * non-zero, the cached blocks (delay times and option flags, eight channels per block). Each reply
 * handler decodes its block into the clsGlobal arrays and requests the next block. A timer sends
 * the current block again if no reply arrives. Writes go the other way: the array entries are
 * packed into one block and sent, and the matching delegate is called on the reply. The request
 * counters res_1 and res_2 let abort_reading remove handlers that are still attached.
 */
using System;
using System.Timers;
using System.Windows.Forms;

namespace Calveria
{
    public class clsReadIn : IDisposable
    {
        /// <summary>
        /// Constructors choose between two roles. Read sequences report through owner and
        /// prog_notify; write operations report through write_DI and write_all_DI.
        /// </summary>
        public delegate void NotifyDelegate();
        public delegate void NotifyOne();
        public delegate void Write_DI();
        public delegate void Write_DI_Finish();
        public delegate void Read_back_DI_OK();

        protected NotifyDelegate owner;
        protected NotifyOne prog_notify;
        public Write_DI write_DI;
        public Write_DI_Finish write_all_DI;
        public Read_back_DI_OK read_back_DI_ok;

        /// <summary>
        /// Index of the non-cached 64-byte block in flight, counted from 0.
        /// </summary>
        byte DI_NCA_No = 0;
        byte DI_CA_No = 0;
        /// <summary>
        /// Set to 1 once the cached phase starts, so the timeout handler sends the request again to
        /// the cached area and not the non-cached one.
        /// </summary>
        byte pac_CA = 0;
        private byte[] buff_recv;
        private byte _type = 0;
        /// <summary>
        /// A reply is expected within 1.1 seconds; after that time_out_Elapsed sends the current
        /// block request again.
        /// </summary>
        System.Timers.Timer time_out = new System.Timers.Timer(1100);
        byte current_ch_no_DI;
        /// <summary>
        /// Counts failed attempts on the current block and is reset after each good reply; no new
        /// request is sent once it reaches clsGlobal.MAX_ERR_COUNT.
        /// </summary>
        byte err_count = 0;
        int res_1 = 0;
        int res_2 = 0;
        UInt32 cur_crit_start; 
        UInt32 cur_prom_start;
        int max_NA_pac_number;

        public clsReadIn()
        {
            init();
        }
        public clsReadIn(NotifyDelegate d, NotifyOne d1)
        {
            owner = d;
            prog_notify = d1;
            init();
        }
        public clsReadIn(NotifyDelegate d, NotifyOne d1, byte type)
        {
            owner = d;
            prog_notify = d1;
            _type = type;
            init();
        }
        public clsReadIn(Write_DI d2, Write_DI_Finish d3, Read_back_DI_OK d4)
        {
            write_DI = d2;
            write_all_DI = d3;
            read_back_DI_ok = d4;
            init();
        }
        /// <summary>
        /// Index of the last non-cached block, with two channels per block. For 22 channels it is
        /// 22/2 - 1 = 10, so blocks 0 to 10 are read. For 23 channels it is 11, so 12 blocks are
        /// read and block 11 holds only one channel.
        /// </summary>
        public void init()
        {
            max_NA_pac_number = clsGlobal.DI_CHANNEL_MAX / 2 + ((clsGlobal.DI_CHANNEL_MAX % 2 == 0) ? -1 : 0);
        }
        public byte Current_ChNo_DI
        {
            get
            {
                return current_ch_no_DI;
            }
            set
            {
                current_ch_no_DI = value;
            }
        }

        /// <summary>
        /// Starts a full read. The addresses must be loaded before the first request, because every
        /// block address is an offset from them.
        /// </summary>
        public void Process()
        {
            set_current_ver_addr_DI();
            Request_DI_CFG_NCA();
        }

        private void Request_DI_CFG_NCA()
        {
            clsGlobal.Modbus_comm.clsComm.OnComm += new EventHandler(clsComm_OnComm_read_NCA);
            res_1++;

            clsGlobal.Modbus_comm.verReadWrite(clsGlobal.curSID, this.cur_prom_start, 64, 1, new byte[0]);

            // Each call adds another Elapsed handler to the same timer.
            time_out.Elapsed += new ElapsedEventHandler(time_out_Elapsed);
            time_out.Start();
        }

        private void clsComm_OnComm_read_NCA(object sender, EventArgs e)
        {
            time_out.Stop();
            System.Threading.Thread.Sleep(clsGlobal.delay_test);
            buff_recv = (byte[])clsGlobal.Modbus_comm.clsComm.Input;
            byte error = clsGlobal.Modbus_comm.IsValidResp(buff_recv, clsGlobal.curSID);
            if (error == 0)
            {
                // On an odd channel count the final block carries only its first half.
                if (DI_NCA_No == max_NA_pac_number && clsGlobal.DI_CHANNEL_MAX % 2 != 0)
                {
                    updateDI_NCA(1);//last half
                }
                else
                {
                    updateDI_NCA(0);
                }
                // Called once for each good block, so a caller can advance a progress indicator.
                prog_notify();
                err_count = 0;
                if (DI_NCA_No < max_NA_pac_number)
                {//DI source 1-2,3-4,5-6 lower half,...,21-22
                    DI_NCA_No++;
                    System.Threading.Thread.Sleep(clsGlobal.delay_test);

                    // Block n starts n*64 bytes past the non-cached base.
                    UInt32 addr = (UInt32)(this.cur_prom_start + DI_NCA_No * 64);
                    clsGlobal.Modbus_comm.verReadWrite(clsGlobal.curSID, addr, 64, 1, new byte[0]);
                    time_out.Start();
                }
                else
                {
                    clsGlobal.Modbus_comm.clsComm.OnComm -= new System.EventHandler(clsComm_OnComm_read_NCA);
                    res_1--;
                    // A non-zero _type stops after the non-cached phase; zero continues into the
                    // cached blocks.
                    if (_type != 0)
                    {
                        owner();
                    }
                    else
                    {
                        DI_CA_No = 0;
                        pac_CA = 1;
                        Request_DI_CFG_CA();
                    }
                }
            }
            else
            {
                // After a bad reply the same block is requested again until err_count reaches
                // MAX_ERR_COUNT. The timer is restarted either way, so a request that was not sent
                // still ends in a timeout.
                UInt32 addr = (UInt32)(this.cur_prom_start + DI_NCA_No * 64);
                err_count++;
                if (err_count < clsGlobal.MAX_ERR_COUNT)
                    clsGlobal.Modbus_comm.verReadWrite(clsGlobal.curSID, addr, 64, 1, new byte[0]);
                time_out.Start();
            }
        }

        /// <summary>
        /// Runs on a timer thread. The input buffer is cleared so that a late reply is not decoded
        /// as the answer to the new request.
        /// </summary>
        private void time_out_Elapsed(object sender, ElapsedEventArgs e)
        {
            time_out.Stop();
            MainForm.time_out_count++;
            err_count++;
            clsGlobal.Modbus_comm.clsComm.InBufferCount = 0;
            // Once the limit is reached, no request is sent and the timer stays stopped, so
            // neither owner nor the next block is reached.
            if (err_count < clsGlobal.MAX_ERR_COUNT)
            {
                UInt32 tmpaddr;
                if (pac_CA == 1)
                {
                    tmpaddr = (UInt32)(this.cur_crit_start + DI_CA_No * 64);

                }
                else
                {
                    tmpaddr = (UInt32)(this.cur_prom_start + DI_NCA_No * 64);
                }
                clsGlobal.Modbus_comm.verReadWrite(clsGlobal.curSID, tmpaddr, 64, 1, new byte[0]);
                time_out.Start();
            }
        }

        private void Request_DI_CFG_CA()
        {
            clsGlobal.Modbus_comm.clsComm.OnComm += new EventHandler(clsComm_OnComm_read_CA);
            res_2++;
            clsGlobal.Modbus_comm.verReadWrite(clsGlobal.curSID, this.cur_crit_start, 64, 1, new byte[0]);

            time_out.Start();
        }

        private void clsComm_OnComm_read_CA(object sender, EventArgs e)
        {
            time_out.Stop();
            System.Threading.Thread.Sleep(clsGlobal.delay_test);
            buff_recv = (byte[])clsGlobal.Modbus_comm.clsComm.Input;
            byte error = clsGlobal.Modbus_comm.IsValidResp(buff_recv, clsGlobal.curSID);
            if (error != 0)
            {
                UInt32 retryaddr = (UInt32)(this.cur_crit_start + DI_CA_No * 64);
                err_count++;
                if (err_count < clsGlobal.MAX_ERR_COUNT)
                    clsGlobal.Modbus_comm.verReadWrite(clsGlobal.curSID, retryaddr, 64, 1, new byte[0]);
                time_out.Start();
                return;
            }
            // On an H panel, block 3 holds only three channels.
            if (clsGlobal.isHPanel() && DI_CA_No == 3)
            {
                updateDI_CA(1); //last one statement
            }
            else
            {
                updateDI_CA(0);
            }

            err_count = 0;
            // The last cached block index is 3 on an H panel with HUIO and 1 on an H panel without
            // it. Otherwise it is one less than DI_CA_CH_No_64.
            int max_di = clsGlobal.DI_CA_CH_No_64 - 1;
            if (clsGlobal.isHPanel())
            {
                if (clsGlobal.HasHUIO())
                {
                    max_di = 3;
                }
                else
                {
                    max_di = 1;
                }
            }
            if (DI_CA_No < max_di)
            {
                DI_CA_No++;
                UInt32 tmpaddr = (UInt32)(this.cur_crit_start + DI_CA_No * 64);
                clsGlobal.Modbus_comm.verReadWrite(clsGlobal.curSID, tmpaddr, 64, 1, new byte[0]);
                time_out.Start();
            }
            else
            {
                clsGlobal.Modbus_comm.clsComm.OnComm -= new System.EventHandler(clsComm_OnComm_read_CA);
                res_2--;
                // owner is called only after every cached block has arrived.
                owner();
            }
        }

        /// <summary>
        /// Block n covers channels 2n and 2n+1; for example, block 3 fills channels 6 and 7. Each
        /// channel takes 32 bytes of the reply. last_half limits the block to channel 2n.
        /// </summary>
        private void updateDI_NCA(byte last_half)
        {
            short start_index = (short)(DI_NCA_No * 2);
            short max_index = (short)((last_half > 0) ? start_index : (start_index + 1));
            byte position;
            byte str_len = 20;


            for (int i = start_index; i <= max_index; i++)
            {
                position = (byte)(i - start_index);
                // Only byte 6 of each 32-byte record goes into ChannelID; byte 5 is skipped.
                clsGlobal.DINonCachedArray[i].ChannelID = buff_recv[position * 32 + 5 + 1];
                string display_text = GetString(position, str_len);
                clsGlobal.DINonCachedArray[i].DisplayText = display_text;
            }
        }

        /// <summary>
        /// Block n covers channels 8n to 8n+7, or only 8n to 8n+2 when last_half is set. Each
        /// record is DI_Chan_Crit_size bytes, starting at offset 5.
        /// </summary>
        private void updateDI_CA(byte last_half)
        {
            short start_index = (short)(DI_CA_No * 8);
            short max_index = (short)(start_index + 8);
            if (last_half > 0)
            {
                max_index = (short)(start_index + 3);
            }
            byte position = 0;
            byte i = 0;

            try
            {
                for (short index = start_index; index < max_index; index++)
                {
                    position = (byte)(index - start_index);
                    // The offset is kept in a byte, so it wraps past 255. It is computed again for
                    // each record, so the step of 3 at the end of the loop has no effect on the
                    // next record.
                    i = (byte)(position * (byte)clsGlobal.vtag("DI_Chan_Crit_size") + 5);
                    clsGlobal.DICachedArray[index].DelayTimeGT = clsTools.Bytes_to_Word16(buff_recv[i], buff_recv[i + 1]);
                    i = (byte)(i + 2);
                    clsGlobal.DICachedArray[index].DelayTimeLT = clsTools.Bytes_to_Word16(buff_recv[i], buff_recv[i + 1]);
                    i = (byte)(i + 2);
                    // A mode byte of 0xFF is stored as 0.
                    clsGlobal.DICachedArray[index].OpetionModes = (buff_recv[i] != 0xFF) ? buff_recv[i] : (byte)0;
                    i++;
                    clsGlobal.DICachedArray[index].OpetionETLSCDS = buff_recv[i];
                    i = (byte)(i + 3);
                }
            }
            catch
            {
            }
        }
        /// <summary>
        /// Both base addresses are looked up by name. Write_DI_NCA and Write_DI_CA move these
        /// fields in place, so this method must be called again before the next write or read.
        /// </summary>
        public void set_current_ver_addr_DI()
        {
            this.cur_crit_start = clsModbus.curraddr("DI_Chan_Crit_start");
            this.cur_prom_start = clsModbus.curraddr("DI_Chan_Prom_start");
        }
        /// <summary>
        /// Writes the channel's non-cached record. An even ChNo sends 32 bytes, holding only that
        /// channel, to the start of its block. An odd ChNo sends the whole 64-byte block, holding
        /// ChNo-1 and then ChNo, so its partner is rewritten from the array as well.
        /// </summary>
        public void Write_DI_NCA(byte ChNo)
        {
            set_current_ver_addr_DI();
            // For example, ChNo 5 targets block 2, at prom_start + 128.
            this.cur_prom_start = (UInt32)(cur_prom_start + ChNo / 2 * 64);

            byte data_len, flag_single;
            if ((ChNo % 2) == 0)//even channel number, first half only
            {
                data_len = 32;
                flag_single = 0;
            }
            else//odd channel number, both halves
            {
                data_len = 64;
                flag_single = 1;
            }

            byte[] change_value = new byte[data_len];
            int disp_len;
            byte pos;

            if (flag_single == 0)//each half
            {
                pos = 0;

                // Each record is a 16-bit channel ID followed by up to 20 text bytes, padded with
                // spaces (byte 32).
                clsTools.Word16_to_Bytes(clsGlobal.DINonCachedArray[ChNo].ChannelID, ref change_value[0], ref change_value[1]);
                disp_len = clsGlobal.DINonCachedArray[ChNo].DisplayText.Length;
                char[] disp_str = clsGlobal.DINonCachedArray[ChNo].DisplayText.ToCharArray(0, disp_len);
                for (byte i = 0; i < disp_len; i++)
                {
                    change_value[i + 2 + pos] = Convert.ToByte(disp_str[i]);
                }
                // Padding runs only for texts shorter than 19 characters. A 19-character text
                // leaves byte 21 at its initial zero.
                if (disp_len < 19)
                {
                    for (int i = disp_len; i < 20; i++)
                    {
                         change_value[i + 2 + pos] = (byte)32;
                    }
                }
           }
            else
            {
                // The loop runs twice, with i = 2 and then i = 1. It writes channel ChNo-1 at
                // offset 0 and channel ChNo at offset 32.
                for (int i = (flag_single + 1); i > 0; i--)
                {
                    pos = (byte)((2 - i) * 32);
                    clsTools.Word16_to_Bytes(clsGlobal.DINonCachedArray[ChNo + 1 - i].ChannelID, ref change_value[pos], ref change_value[1 + pos]);
                    disp_len = clsGlobal.DINonCachedArray[ChNo + 1 - i].DisplayText.Length;
                    char[] hddisp_str = clsGlobal.DINonCachedArray[ChNo + 1 - i].DisplayText.ToCharArray(0, disp_len);
                    for (byte j = 0; j < disp_len; j++)
                    {
                        change_value[j + 2 + pos] = Convert.ToByte(hddisp_str[j]);
                    }
                    for (int j = disp_len; j < 20; j++)
                    {
                        change_value[j + 2 + pos] = (byte)32;//blank space 
                    }
                }
            }
            clsGlobal.Modbus_comm.clsComm.OnComm += new EventHandler(clsComm_OnComm_NCA);
            // Mode 2 is used for every write here, and mode 1 for every read.
            clsGlobal.Modbus_comm.verReadWrite(clsGlobal.curSID, cur_prom_start, data_len, 2, change_value);
        }

        /// <summary>
        /// Rewrites the records from the start of ChNo's cached block up to and including ChNo.
        /// With a record size of 8 and ChNo 10, ii is 2, so 24 bytes covering channels 8, 9 and 10
        /// go to cur_crit_start + 64.
        /// </summary>
        public void Write_DI_CA(byte ChNo)
        {
            byte pos = 0, ii;
            ii = (byte)(ChNo % (64 / clsGlobal.vtag("DI_Chan_Crit_size")));
            byte CMD_chno = (byte)(ChNo % (64 / clsGlobal.vtag("DI_Chan_Crit_size")) + 1);
            CMD_chno *= (byte)clsGlobal.vtag("DI_Chan_Crit_size");
            // This adds to the stored value and does not reload it, so set_current_ver_addr_DI
            // must run before each call.
            this.cur_crit_start = (UInt32)(cur_crit_start + ChNo / 8 * 64);

            byte dev;
            byte[] change_value = new byte[CMD_chno];
            for (byte i = 0; i < (ii + 1); i++)
            {
                dev = (byte)(ii - i);
                clsGlobal.vtag("DI_Chan_Crit_size");
                clsTools.Word16_to_Bytes(clsGlobal.DICachedArray[ChNo - dev].DelayTimeGT, ref change_value[pos], ref change_value[pos + 1]);
                pos = (byte)(pos + 2);
                clsTools.Word16_to_Bytes(clsGlobal.DICachedArray[ChNo - dev].DelayTimeLT, ref change_value[pos], ref change_value[pos + 1]);
                pos = (byte)(pos + 2);
                change_value[pos] = clsGlobal.DICachedArray[ChNo - dev].OpetionModes;
                pos++;
                change_value[pos] = clsGlobal.DICachedArray[ChNo - dev].OpetionETLSCDS;//Event, shutdown, latch
                // Each record is packed as 2+2+1+1 bytes plus 2 bytes left zero, which advances
                // pos by 8.
                pos = (byte)(pos + 3);
            }
            clsGlobal.Modbus_comm.clsComm.OnComm += new EventHandler(clsComm_OnComm_CA);
            clsGlobal.Modbus_comm.verReadWrite(clsGlobal.curSID, this.cur_crit_start, CMD_chno, 2, change_value);
        }

        /// <summary>
        /// Removes itself and reports completion whatever the reply contains; the input is read but
        /// not checked.
        /// </summary>
        void clsComm_OnComm_NCA(object sender, EventArgs e)
        {
            clsGlobal.Modbus_comm.clsComm.OnComm -= new EventHandler(clsComm_OnComm_NCA);

            byte[] receive_byte = (byte[])clsGlobal.Modbus_comm.clsComm.Input;
            write_DI();
        }

        void clsComm_OnComm_CA(object sender, EventArgs e)
        {
            clsGlobal.Modbus_comm.clsComm.OnComm -= new EventHandler(clsComm_OnComm_CA);

            byte[] receive_byte = (byte[])clsGlobal.Modbus_comm.clsComm.Input;
            write_all_DI();
        }
        /// <summary>
        /// Keeps only bytes 26 to 122 of the 20-byte text field. Other bytes, such as padding
        /// zeros, are dropped rather than replaced, so the result can be shorter than 20
        /// characters.
        /// </summary>
        private string GetString(byte position, byte str_len)
        {
            string str = "";
            int j = 0;
            j = position * clsGlobal.DI_NCA_BYTES_LEN + 7;
            byte tmp;
            for (int i = 0; i < str_len; i++)
            {
                tmp = buff_recv[j + i];
                if ((tmp > 25) && (tmp < 123))
                {
                    str += Convert.ToChar(tmp);
                }

            }
            return str;
        }
        /// <summary>
        /// Stops the retries and detaches the timer handler and the read handlers that are still
        /// attached. Write handlers are not affected.
        /// </summary>
        public void abort_reading()
        {
            time_out.Stop();
            time_out.Elapsed -= new ElapsedEventHandler(time_out_Elapsed);
            release_res();
            Dispose();
        }

        /// <summary>
        /// Runs one unsubscribe for each request counted in res_1 and res_2, removing a handler
        /// added for each request and not yet removed.
        /// </summary>
        private void release_res()
        {
            if (res_1 > 0)
            {
                for (int i = 0; i < res_1; i++)
                {
                    clsGlobal.Modbus_comm.clsComm.OnComm -= new System.EventHandler(clsComm_OnComm_read_NCA);
                }
            }
            if (res_2 > 0)
            {
                for (int i = 0; i < res_2; i++)
                {
                    clsGlobal.Modbus_comm.clsComm.OnComm -= new EventHandler(clsComm_OnComm_read_CA);
                }
            }
        }

        public void Dispose()
        {
        }

    }
}
