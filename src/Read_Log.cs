/*
 * Fetches the controller's trend log over Modbus in 64-byte blocks and exposes it through static
 * fields on frmTrending_local. Block 0 at _TrendLog_Binary is the header, read with a blocking
 * sleep-and-poll by get_log_head; its frame count, channel count and log size decide how many data
 * blocks init plans. Request_log_data then walks blocks 1, 2 and onward through the OnComm event.
 * Each reply is decoded into data_log at the matching word offset, read_one is called per block
 * and read_all is called at the end. A retry timer sends the current block again if no reply
 * arrives. Index mode repeats the header-then-data cycle on a timer, and save_file writes the
 * header details to a CSV file.
 */
using System;
using System.Timers;
using System.IO;
using System.Windows.Forms;
using System.Threading;

namespace Calveria
{
    public class clsReadTrending
    {
        public delegate void Notify_read_all();
        public delegate void Notify_read_one();
        /// <summary>
        /// Holds a display choice that set_view_mode stores and nothing here reads.
        /// </summary>
        public enum view_status : byte
        {
            SAVE_TO_FILE = 0,
            VIEW_GRAPH = 1
        }

        protected Notify_read_one read_one;
        protected Notify_read_all read_all;
        private Int16 data_pac_num;
        private Int16 total_pac;
        private byte total_last;
        private byte[] buff_recv;
        /// <summary>
        /// AutoReset is left at its default of true, so after a lost reply the request is sent
        /// again every 1.8 seconds until a reply stops the timer.
        /// </summary>
        System.Timers.Timer time_out = new System.Timers.Timer(1800);
        private ushort old_index = 0;
        System.Timers.Timer index_mode_timer = new System.Timers.Timer();

        /// <summary>
        /// Upper limit on log bytes fetched when the log is full: 2000 bytes, or 31 full blocks and
        /// 16 bytes.
        /// </summary>
        public static ushort MAX_LOG_BYTES = 2000;
        /// <summary>
        /// Used to convert negative samples in trend speed 2; see update_log_data.
        /// </summary>
        public static ushort neg_off = 32768;
        private byte _view = 0;
        /// <summary>
        /// Number of log-data handlers attached; release_res removes that many.
        /// </summary>
        int res_count = 0;
        int log_index = 0;

        public clsReadTrending()
        {
            init();
        }

        public clsReadTrending(Notify_read_one d, Notify_read_all d1)
        {
            read_one = d;
            read_all = d1;
            init();
        }

        public void set_view_mode(byte view_mode)
        {
            _view = view_mode;
        }

        /// <summary>
        /// Block 0 is the header, so data starts at block 1. The data size is frames times
        /// channels, in 16-bit words. For example, 100 frames of 4 channels make 400 words, or 800
        /// bytes, giving 12 full blocks and a final 32 bytes. The log header must already be
        /// loaded.
        /// </summary>
        private void init()
        {
            data_pac_num = 1;
            // The product is cut to 16 bits by the ushort cast.
            ushort data_to_read_len = (ushort)(frmTrending_local.log_header.valid_frames * frmTrending_local.log_header.channels_per_frame);
            if (data_to_read_len >= frmTrending_local.log_header.log_size)
            {
                total_pac = (Int16)(MAX_LOG_BYTES / 64);
                total_last = (byte)(MAX_LOG_BYTES % 64);
            }
            else
            {
                total_pac = (Int16)(data_to_read_len * 2 / 64);
                total_last = (byte)(data_to_read_len * 2 % 64);
            }
        }
        public uint get_current_addr()
        {
            // Data block n is read at the log base plus n*64.
            return (uint)(clsModbus.curraddr("_TrendLog_Binary") + data_pac_num * 64);
        }
        /// <summary>
        /// Removing before adding keeps one handler attached however often the read is restarted;
        /// the timer handler is treated the same way.
        /// </summary>
        public void Request_log_data()
        {
            init();
            clsGlobal.Modbus_comm.clsComm.OnComm -= new EventHandler(clsComm_OnComm_log_data);
            clsGlobal.Modbus_comm.clsComm.OnComm += new EventHandler(clsComm_OnComm_log_data);
            res_count++;
            clsGlobal.Modbus_comm.verReadWrite(clsGlobal.curSID, this.get_current_addr(), 64, 1, new byte[0]);

            time_out.Elapsed -= new ElapsedEventHandler(time_out_Elapsed);
            time_out.Elapsed += new ElapsedEventHandler(time_out_Elapsed);
            time_out.Start();

        }

        private void clsComm_OnComm_log_data(object sender, EventArgs e)
        {
            time_out.Stop();
            System.Threading.Thread.Sleep(clsGlobal.delay_test);
            buff_recv = (byte[])clsGlobal.Modbus_comm.clsComm.Input;

            update_log_data();
            read_one();
            // Trace with total_pac 12: the replies to blocks 1 to 11 each request the next full
            // block. After block 12, data_pac_num becomes 13 and the final total_last bytes are
            // requested. Their reply finds 13 > 12 and finishes. If total_last is 0, the read
            // finishes at 13 without a short read.
            if (data_pac_num <= total_pac)
            {
                data_pac_num++;
                if (data_pac_num == (total_pac + 1))
                {
                    if (total_last > 0)
                    {
                        clsGlobal.Modbus_comm.verReadWrite(clsGlobal.curSID, this.get_current_addr(), total_last, 1, new byte[0]);
                    }
                    else
                    {
                        read_all();
                        clsGlobal.Modbus_comm.clsComm.OnComm -= new System.EventHandler(clsComm_OnComm_log_data);
                        res_count--;
                        return;
                    }
                }
                else
                {
                    clsGlobal.Modbus_comm.verReadWrite(clsGlobal.curSID, this.get_current_addr(), 64, 1, new byte[0]);
                }
                time_out.Start();
            }
            else
            {
                read_all();
                clsGlobal.Modbus_comm.clsComm.OnComm -= new System.EventHandler(clsComm_OnComm_log_data);
                res_count--;
            }
        }

        /// <summary>
        /// Sends the current block again without counting attempts; if no reply ever arrives, this
        /// repeats while the timer runs.
        /// </summary>
        private void time_out_Elapsed(object sender, ElapsedEventArgs e)
        {
            if (data_pac_num <= (total_pac + 1))
            {
                if (data_pac_num == (total_pac + 1))
                {
                    clsGlobal.Modbus_comm.verReadWrite(clsGlobal.curSID, this.get_current_addr(), total_last, 1, new byte[0]);
                }
                else
                {
                    clsGlobal.Modbus_comm.verReadWrite(clsGlobal.curSID, this.get_current_addr(), 64, 1, new byte[0]);
                }
            }

        }

        /// <summary>
        /// Block n fills data_log from word (n-1)*32. Five leading bytes and two trailing bytes of
        /// each reply are skipped, and the remaining bytes are read as 16-bit samples.
        /// </summary>
        private void update_log_data()
        {
            int i = 5;
            log_index = (data_pac_num - 1) * 64 / 2;
            int frm_max = buff_recv.Length - i - 2;
            if (buff_recv.Length > frm_max)
            {
                for (int j = 0; j < (frm_max / 2); j++)
                {
                    frmTrending_local.data_log[log_index + j] = (Int16)clsTools.Bytes_to_Word16(buff_recv[i], buff_recv[i + 1]);
                    // In trend speed 2 a negative sample is read as a sign bit plus a 15-bit size.
                    // For example, raw 0x8005 is -32763 as Int16; 32768 - 32763 gives 5, which is
                    // stored as -5.
                    if (clsGlobal.trend_speed == 2 && frmTrending_local.data_log[log_index + j] < 0)
                    {
                        frmTrending_local.data_log[log_index + j] =
                            (Int16)(-1 * (neg_off + frmTrending_local.data_log[log_index + j]));
                    }
                    i = (int)(i + 2);
                }
            }
        }

        /// <summary>
        /// Blocking read of block 0. It waits 200 ms, and 200 ms more if the buffer is still empty.
        /// On no reply, the header keeps its previous values.
        /// </summary>
        public void get_log_head()
        {
            clsGlobal.Modbus_comm.verReadWrite(clsGlobal.curSID, clsModbus.curraddr("_TrendLog_Binary"), 64, 1, new byte[0]);
            Thread.Sleep(200);
            if (clsGlobal.Modbus_comm.clsComm.InputLen > 0)
            {
                buff_recv = (byte[])clsGlobal.Modbus_comm.clsComm.Input;
                update_log_head();
            }
            else
            {
                Thread.Sleep(200);
                if (clsGlobal.Modbus_comm.clsComm.InputLen > 0)
                {
                    buff_recv = (byte[])clsGlobal.Modbus_comm.clsComm.Input;
                    update_log_head();
                }
            }
        }
        /// <summary>
        /// Header layout: byte 6 is the control byte (byte 5 is skipped), byte 7 the status, bytes
        /// 8–11 the start time, 12–15 the end time, 16–17 the log size, 18 the channel count, 19–22
        /// the valid frames, 23–24 the next index, then one 16-bit channel number per logged
        /// channel from byte 25.
        /// </summary>
        private void update_log_head()
        {
            int i = 5;
            frmTrending_local.log_header.trend_control = buff_recv[i + 1];//ignore first byte
            i = i + 2;
            frmTrending_local.log_header.trend_status = buff_recv[i];
            i++;
            frmTrending_local.log_header.start_time = clsTools.Bytes_to_Word32(buff_recv[i], buff_recv[i + 1],
                buff_recv[i + 2], buff_recv[i + 3]);
            i = i + 4;
            frmTrending_local.log_header.end_time = clsTools.Bytes_to_Word32(buff_recv[i], buff_recv[i + 1],
                buff_recv[i + 2], buff_recv[i + 3]);
            i = i + 4;
            frmTrending_local.log_header.log_size = clsTools.Bytes_to_Word16(buff_recv[i], buff_recv[i + 1]);
            i = i + 2;
            frmTrending_local.log_header.channels_per_frame = buff_recv[i];
            i++;
            frmTrending_local.log_header.valid_frames = clsTools.Bytes_to_Word32(buff_recv[i], buff_recv[i + 1],
                buff_recv[i + 2], buff_recv[i + 3]);
            i = i + 4;
            frmTrending_local.log_header.next_index = (ushort)clsTools.Bytes_to_Word16(buff_recv[i], buff_recv[i + 1]);
            i = i + 2;
            for (int j = 0; j < frmTrending_local.log_header.channels_per_frame; j++)
            {
                frmTrending_local.log_header.log_CHs[j] = (Int16)clsTools.Bytes_to_Word16(buff_recv[i], buff_recv[i + 1]);
                i = i + 2;
            }
        }
        /// <summary>
        /// parallel index mode or file mode
        /// </summary>
        /// <param name="append_interval"></param>
        public void start_index_mode(int append_interval)
        {
            // Each call adds another Elapsed handler to the timer.
            index_mode_timer.Interval = (double)append_interval;
            index_mode_timer.Elapsed += new ElapsedEventHandler(index_mode_Elapsed);
            index_mode_timer.Start();
        }

        private void index_mode_Elapsed(object sender, ElapsedEventArgs e)
        {
            // The previous next_index is kept before the header is refreshed.
            old_index = (ushort)frmTrending_local.log_header.next_index;
            get_log_head();
            // A new data read starts only when the header reports recorded frames.
            if (frmTrending_local.log_header.valid_frames > 0)
            {
                get_new_log();
            }
        }

        public void release_res()
        {
            if (res_count > 0)
            {
                for (int i = 0; i < res_count; i++)
                {
                    clsGlobal.Modbus_comm.clsComm.OnComm -= new System.EventHandler(clsComm_OnComm_log_data);
                }
            }
        }

        public void get_new_log()
        {
            Request_log_data();
        }

        public void append_file()
        {

        }

        private void got_all()
        {
            append_file();
        }

        /// <summary>
        /// Writes a header row of column names, then the start, trigger and end times converted by
        /// frmMaint.Time_T2DateTime, a blank line and one row of logged channel names. Returns
        /// false for an empty name or any exception during writing.
        /// </summary>
        public static bool save_file(string filename)
        {
            bool saved = true;
            if (filename == "")
                return false;
            try
            {
                StreamWriter sw = new StreamWriter(filename);
                int MAX_CHANNELS = frmTrending_local.log_header.channels_per_frame;
                sw.Write("Start Time");
                sw.Write(",");
                sw.Write("Trigger Time");
                sw.Write(",");
                sw.Write("End Time");
                sw.Write(",");
                sw.Write("Interval Timer");
                sw.Write(",");
                sw.Write("Trigger Condition");
                sw.Write(",");
                sw.Write("Trigger Channel");
                sw.Write(",");
                sw.Write("High/Mid Speed Interval");
                sw.Write(sw.NewLine);
                sw.Write(frmMaint.Time_T2DateTime(frmTrending_local.log_header.start_time).ToString());
                sw.Write(",");
                sw.Write(frmMaint.Time_T2DateTime(frmTrending_local.log_header.trig_time).ToString());
                sw.Write(",");
                sw.Write(frmMaint.Time_T2DateTime(frmTrending_local.log_header.end_time).ToString());
                sw.Write(sw.NewLine);
                sw.Write(sw.NewLine);
                for (int i = 0; i < MAX_CHANNELS; i++)
                {
                    // Each logged channel number selects its name from AnalogNonCachedArray.
                    sw.Write(clsGlobal.AnalogNonCachedArray[frmTrending_local.log_header.log_CHs[i]].DisplayText);
                    sw.Write(",");
                }
                sw.Write(sw.NewLine);
                sw.Close();
            }
            catch
            {
                saved = false;
            }
            return saved;
        }

    }
}
