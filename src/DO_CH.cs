using System;
using System.Windows.Forms;
using System.Threading; //for thread's sleep, use this class for waiting for response
using Calveria;
using Timer = System.Timers.Timer;
namespace Calveria
{
	/// <summary>
	/// Reads and writes the DO channel names of the attached unit.
	/// </summary>
	public class clsDO_CH : IDisposable
	{
		public delegate void NotifyDelegate();
		protected NotifyDelegate owner;
        public delegate void Write_Statue();
        public Write_Statue write_one;
        public delegate void Write_Finish();
        public Write_Finish write_all;

        public delegate void Finish_DO_CH();
        protected Finish_DO_CH DO_F;
        public delegate void timeout();
		protected timeout timeout_notify;
        byte[] buff_recv;
        private byte DO_CH_No;

        private byte current_ch_no; 
        public byte Current_ChNo
        {
            get { return current_ch_no; }
            set { current_ch_no = value; }
        }
        #region constructors
        public clsDO_CH()
		{
		}


		public clsDO_CH(NotifyDelegate d,Finish_DO_CH d1)
		{
			owner = d;
            DO_F = d1;
			set_current_ver_addr_DO();
        }
        public clsDO_CH(NotifyDelegate d,Finish_DO_CH d1, timeout time_out)
		{
			owner = d;
            DO_F = d1;
            timeout_notify = time_out;
			set_current_ver_addr_DO();
		}
        public clsDO_CH(NotifyDelegate d, Finish_DO_CH d1, timeout time_out,byte type)
        {
            owner = d;
            DO_F = d1;
            timeout_notify = time_out;
            set_current_ver_addr_DO();
        }
        public clsDO_CH(Write_Finish d)
        {
            write_all = d;
            set_current_ver_addr_DO();
        }
        #endregion
        /// <summary>
        /// Resets cur_ch_start to the base of the name area. Write_DO_CH calls this first so its
        /// block offset is never added on top of an earlier one.
        /// </summary>
        public void set_current_ver_addr_DO()
        {
            cur_ch_start = clsModbus.curraddr("DO_ChannelNames_start");
        }
        /// <summary>
        /// Each request gets 1100 ms for a reply before the elapsed handler resends it.
        /// </summary>
        Timer time_out = new Timer(1100);
        byte err_count = 0;
        uint cur_ch_start;
        /// <summary>
        /// Reading resumes at the block in DO_CH_No, which this method does not reset.
        /// </summary>
        public void Request_DO_CH()
		{
            clsGlobal.Modbus_comm.clsComm.OnComm += new System.EventHandler(this.clsComm_OnComm_read);
            // res_1 counts read subscriptions, so release_res can detach as many as were added.
            res_1++;
            clsGlobal.Modbus_comm.verReadWrite(clsGlobal.curSID, cur_ch_start, 64, 1, new byte[0]); 

            time_out.Elapsed += new System.Timers.ElapsedEventHandler(time_out_Elapsed);
            time_out.Start();
        }

        private void time_out_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            time_out.Stop();
            MainForm.time_out_count++;
            // Each timeout counts toward MAX_ERR_COUNT. Once it is reached, no request is sent and
            // timeout_notify is called if one was given.
            err_count++;
            clsGlobal.Modbus_comm.clsComm.InBufferCount = 0;
            if (err_count < clsGlobal.MAX_ERR_COUNT)
            {
                // Resends the block still pending. Blocks are 64 addresses apart, e.g. DO_CH_No 3
                // gives cur_ch_start + 192.
                uint start = (uint)(cur_ch_start + DO_CH_No * 64);
                clsGlobal.Modbus_comm.verReadWrite(clsGlobal.curSID, start, 64, 1, new byte[0]);
                time_out.Start();
            }
            else if (timeout_notify != null)
                timeout_notify();
        }
        // reads the channel names, two per response
        private void clsComm_OnComm_read(object sender, System.EventArgs e)
        {
            // Stop the timer first so a timeout cannot resend while this reply is handled.
            time_out.Stop();
            Thread.Sleep(clsGlobal.delay_test);
            buff_recv = (byte[])clsGlobal.Modbus_comm.clsComm.Input;
            uint start;
            if (clsGlobal.Modbus_comm.IsValidResp(buff_recv, clsGlobal.curSID) == 0)
            {
                updateDO_CH();
                owner();

                // A good reply resets the retry budget for the next block.
                err_count = 0;
                // Blocks 0 to 31 hold two channels each, so 32 replies fill channels 0 to 63.
                if (DO_CH_No < 31)
                {
                    DO_CH_No++;
                    start = (uint)(cur_ch_start + DO_CH_No * 64);
                    clsGlobal.Modbus_comm.verReadWrite(clsGlobal.curSID, start, 64, 1, new byte[0]);
                    time_out.Start();
                }
                else
                {
                    // After the last block the read handler is detached and res_1 lowered to
                    // match, then DO_F reports completion.
                    clsGlobal.Modbus_comm.clsComm.OnComm -= new System.EventHandler(this.clsComm_OnComm_read);

                    res_1--;
                    DO_F();
                }
            }
            else
            { 
                // A bad reply retries the same block. The timer restarts even when the budget is
                // spent, so the timeout path then calls timeout_notify.
                start = (uint)(cur_ch_start + DO_CH_No * 64);
                err_count++;
                if (err_count < clsGlobal.MAX_ERR_COUNT)
                    clsGlobal.Modbus_comm.verReadWrite(clsGlobal.curSID, start, 64, 1, new byte[0]);
                time_out.Start();
            }
        }
        /// <summary>
        /// Block n fills channels 2n and 2n+1 from two 32-byte records: ID in bytes 5-6 and name in
        /// bytes 7-26, then ID in 37-38 and name in 39-58.
        /// </summary>
        private void updateDO_CH()
        {
            uint DO_CHno = (uint)((DO_CH_No * 2));
            try
            {
                byte idx;
                for (short i = (short)DO_CHno; i <= DO_CHno + 1; i++)
                {
                    idx = (byte)(i - DO_CHno);
                    clsGlobal.DO_CH_Array[i].ChannelID = (short)clsTools.Bytes_to_Word16(buff_recv[idx * 32 + 5], buff_recv[idx * 32 + 6]);
                    clsGlobal.DO_CH_Array[i].DisplayText = GetString(idx,20);
                }
            }
            catch { }
        }
        /// <summary>
        /// An even channel is sent alone as the first 32-byte record of its block. An odd one is
        /// sent with its even partner as a full 64-byte block, e.g. ChNo 5 writes channels 4 and 5
        /// at the base + 128.
        /// </summary>
        public void Write_DO_CH(byte ChNo)
        {
            set_current_ver_addr_DO();
            // cur_ch_start is left at this block's address after the write.
            cur_ch_start = cur_ch_start + (uint)(ChNo / 2 * 64);
            byte Len, numberofWrite;
            if (ChNo % 2 == 0)
            {
                Len = 32; numberofWrite = 0;
            }
            else
            {
                Len = 64; numberofWrite = 1;
            }
            byte[] sndDataBuf = new byte[Len];
            int str_len;
            byte offset = 0;
            if (numberofWrite == 0)
            {
                offset = 0;
                clsTools.Word16_to_Bytes(clsGlobal.DO_CH_Array[ChNo].ChannelID, ref sndDataBuf[offset], ref sndDataBuf[1 + offset]);
                str_len = clsGlobal.DO_CH_Array[ChNo].DisplayText.Length;
                char[] chr_text = clsGlobal.DO_CH_Array[ChNo].DisplayText.ToCharArray(0, str_len);
                for (byte i = 0; i < str_len; i++)
                {
                    // Convert.ToByte throws OverflowException for a character above 255.
                    sndDataBuf[i + 2 + offset] = Convert.ToByte(chr_text[i]);
                }
                if (str_len < 19)
                {
                    for (int i = str_len; i < 20; i++)
                    {
                        sndDataBuf[i + 2 + offset] = 32;
                    }
                }
            }
            else
            {
                // j = 2 places channel ChNo-1 at offset 0, and j = 1 places ChNo at offset 32.
                for (int j = numberofWrite + 1; j > 0; j--)
                {
                    offset = (byte)((2 - j) * 32);
                    clsTools.Word16_to_Bytes(clsGlobal.DO_CH_Array[(ChNo + 1 - j)].ChannelID, ref sndDataBuf[offset], ref sndDataBuf[1 + offset]);
                    str_len = clsGlobal.DO_CH_Array[(ChNo + 1 - j)].DisplayText.Length;
                    char[] chr_text = clsGlobal.DO_CH_Array[ChNo + 1 - j].DisplayText.ToCharArray(0, str_len);
                    for (byte i = 0; i < str_len; i++)
                    {
                        sndDataBuf[i + 2 + offset] = Convert.ToByte(chr_text[i]);

                    }
                    // Names are space-padded to 20 bytes. The last 10 bytes of each 32-byte record
                    // stay zero.
                    for (int i = str_len; i < 20; i++)
                    {
                        sndDataBuf[i + 2 + offset] = 32;
                    }
                }
            }
            // Subscribed before the write is sent, so the reply event has a handler when it fires.
            clsGlobal.Modbus_comm.clsComm.OnComm += new System.EventHandler(this.clsComm_OnComm_NCA);
            clsGlobal.Modbus_comm.verReadWrite(clsGlobal.curSID, cur_ch_start, Len, 2, sndDataBuf);
        }
        private void clsComm_OnComm_NCA(object sender, System.EventArgs e)
        {
            // Detaches itself on the first reply, so only one write_all call follows each
            // Write_DO_CH.
            clsGlobal.Modbus_comm.clsComm.OnComm -= new System.EventHandler(this.clsComm_OnComm_NCA);
            byte[] buff_recv = (byte[])clsGlobal.Modbus_comm.clsComm.Input;
            write_all();
        }
        /// <summary>
        /// Reads str_len bytes from position*32+7, keeps only codes 26 to 122 and trims, so space
        /// padding from Write_DO_CH is removed.
        /// </summary>
        private String GetString(byte position, byte str_len)
        {

            String str = "";
            int start_addr = 0;
            start_addr = position * 32 + 7;
            for (int i = 0; i < str_len; i++)
            {
                byte chr = buff_recv[start_addr + i];
                if (chr > 25 && chr < 123) str += Convert.ToChar(chr);
            }
            str = str.Trim();

            return str;
        }
        int res_1=0;
        /// <summary>
        /// Stops the timer and detaches the timeout and every read subscription counted in res_1,
        /// so later ticks and replies no longer reach this instance.
        /// </summary>
        public void abort_reading_DO()
        {
            time_out.Stop(); time_out.Elapsed -= new System.Timers.ElapsedEventHandler(time_out_Elapsed);
            release_res();
            Dispose();
        }
        private void release_res()
        {
            for (int i = 0; i < res_1; i++)
                clsGlobal.Modbus_comm.clsComm.OnComm -= new System.EventHandler(this.clsComm_OnComm_read);
        }

        public void Dispose()
        {
        }
    }
}
