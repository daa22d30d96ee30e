using System;
using System.Windows.Forms;
using System.Timers; 
using System.IO;  //for access and print
using System.Threading; //for thread's sleep, use this class for waiting for response
using Calveria;

namespace Calveria
{
    /// <summary>
    /// Reads and writes the dialout number strings in pairs, two per 64-address block.
    /// </summary>
    public class clsDialoutRW
    {
        protected Read_one read_one_notify;
        protected Read_All read_all_notify;
        public Write_one write_one_notify;
        public Write_All write_all_notify;
        public Read_back_OK read_back_ok_notify;

        public delegate void Read_one();
        public delegate void Read_All();
        public delegate void Read_back_OK();
        public delegate void Write_one();
        public delegate void Write_All();

        byte[] buff_recv;
        /// <summary>
        /// Selects what a timeout resends: 1 repeats Read_Proc, 2 repeats Write_Proc.
        /// </summary>
        private byte pac_type = 0;
        private uint start_addr;
        private byte err_count = 0;
        private byte max_err_count = 5;
        private byte cur_no = 0;
        /// <summary>
        /// 1100 ms wait for each reply before a resend.
        /// </summary>
        System.Timers.Timer time_out = new System.Timers.Timer(1100);
        public clsDialoutRW()
        {
            Get_start_addr();
        }
        public clsDialoutRW(Read_one d, Read_All d1, Write_one d2, Write_All d3)
        {
            read_one_notify = d;
            read_all_notify = d1;
            write_one_notify = d2;
            write_all_notify = d3;
            Get_start_addr();
        }
        // pac_type 1, read packet; 2, write packet
        // properties
        public byte Current_dialout_number
        {
            get { return cur_no; }
            set { cur_no = value; }
        }
        // methods
        private void Get_start_addr()
        {
            start_addr = clsModbus.curraddr("Modem_Dial_Numbers_start");
        }
        /// <summary>
        /// Read from the attached genset the dialout number strings.
        /// </summary>
        public void Start_read()
        {
            // cur_no stays even; it names the first of the two numbers in the current block.
            cur_no = 0; 
            pac_type = 1;
            Read_Proc();
            clsGlobal.Modbus_comm.clsComm.OnComm += new System.EventHandler(this.OnRead_One);
            // Removing before adding keeps exactly one Elapsed handler however many times a read
            // or write is started.
            time_out.Elapsed -= new System.Timers.ElapsedEventHandler(time_out_Elapsed);
            time_out.Elapsed += new System.Timers.ElapsedEventHandler(time_out_Elapsed);
        }
        private void time_out_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            time_out.Stop();
            if (pac_type == 1)
            {
                // At most max_err_count resends. After that the timer stays stopped and no
                // callback reports the failure.
                if (err_count < max_err_count)
                {
                    Read_Proc(); 
                    err_count++; 
                }
            }
            else
            {
                if (err_count < max_err_count)
                { Write_Proc(); err_count++;}
            }
        }
        /// <summary>
        /// Write the dialout number strings to the attached genset.
        /// </summary>
        public void Start_write()
        {
            cur_no = 0;
            pac_type = 2;
            Write_Proc();
            clsGlobal.Modbus_comm.clsComm.OnComm += new System.EventHandler(this.OnWrite_One);
            time_out.Elapsed -= new System.Timers.ElapsedEventHandler(time_out_Elapsed);
            time_out.Elapsed += new System.Timers.ElapsedEventHandler(time_out_Elapsed);
        }

        private void Read_Proc()
        {
            // Integer division maps a number to its block, e.g. cur_no 4 gives start_addr + 128.
            uint start_count = (uint)(cur_no / 2*64 + start_addr);
            clsGlobal.Modbus_comm.verReadWrite(clsGlobal.curSID, start_count, 64, 1, new byte[0]);
            time_out.Start();
        }
        /// <summary>
        /// Packs numbers cur_no and cur_no+1 into one 64-byte block, 32 bytes each. Characters
        /// rejected by Valid_tel are dropped and the rest zero-filled. Each number may keep at most
        /// 32 accepted characters, and dialout_number needs an entry at cur_no+1.
        /// </summary>
        private void Write_Proc()
        {
            int str_len = 0;
            int str_len2 = 0;
            uint start_count = (uint)(cur_no / 2 * 64 + start_addr);
            byte[] data = new byte[64];
            /* First Number Set */
            str_len = clsGlobal.dialout_number[cur_no].Length;
            char[] chrNo = clsGlobal.dialout_number[cur_no].ToCharArray(0, str_len);
            for (int i = 0; i < str_len; i++)
            {
                // Convert.ToByte throws OverflowException for a character above 255.
                if (Valid_tel(Convert.ToByte(chrNo[i])) == true)
                {
                    data[str_len2] = Convert.ToByte(chrNo[i]);
                    str_len2++;
                }
            }
            if (str_len2 < 32)
            {
                for (int j = str_len2; j < 32; j++)
                {
                    data[j] = 0;
                }
            }
            /* Second Dial number Set */
            str_len = clsGlobal.dialout_number[cur_no + 1].Length;
            chrNo = clsGlobal.dialout_number[cur_no + 1].ToCharArray(0, str_len);
            str_len2 = 0;
            for (int i = 0; i < str_len; i++)
            {
                if (Valid_tel(Convert.ToByte(chrNo[i])) == true)
                {
                    data[str_len2 + 32] = Convert.ToByte(chrNo[i]);
                    str_len2++;
                }
            }
            if (str_len2 < 32)
            {
                for (int j = str_len2 + 32; j < 64; j++)
                {
                    data[j] = 0;
                }
            }
            clsGlobal.Modbus_comm.verReadWrite(clsGlobal.curSID, start_count, 64, 2, data);
            time_out.Start();
        }
        private void OnWrite_One(object sender, System.EventArgs e)
        {
            time_out.Stop();
            // A reply resets the retry budget for the next block.
            err_count = 0; 
            Thread.Sleep(clsGlobal.delay_test);
            buff_recv = (byte[])clsGlobal.Modbus_comm.clsComm.Input;
            update_dialout_no();
            write_one_notify();
            // Steps two numbers per reply, e.g. a count of 8 sends blocks for 0, 2, 4 and 6, then
            // detaches.
            if (cur_no < clsGlobal.vtag("Modem_Dial_Numbers_count") - 2)
            {
                cur_no += 2;
                Write_Proc();
            }
            else
            {
                write_all_notify();
                clsGlobal.Modbus_comm.clsComm.OnComm -= new System.EventHandler(this.OnWrite_One);
            }
        }
        private void OnRead_One(object sender, System.EventArgs e)
        {
            time_out.Stop();
            err_count = 0;
            Thread.Sleep(clsGlobal.delay_test);
            buff_recv = (byte[])clsGlobal.Modbus_comm.clsComm.Input;
            byte err = clsGlobal.Modbus_comm.IsValidResp(buff_recv, clsGlobal.curSID);
            if (err == 0)
            {
                update_dialout_no();
                read_one_notify();
                if (cur_no < clsGlobal.vtag("Modem_Dial_Numbers_count") - 2)
                {
                    cur_no += 2;
                    Read_Proc();
                }
                else
                {
                    read_all_notify();
                    clsGlobal.Modbus_comm.clsComm.OnComm -= new System.EventHandler(this.OnRead_One);
                }
            }
            else
            {
               // err indexes exception_code for the message. No further request is sent for this
               // read.
               clsGlobal.Tools.Display_err(clsModbus.exception_code[err], "dialout_number_read");
            }
        }

        private void update_dialout_no()
        {
            for (byte i = 0; i < 2; i++)
            {
                clsGlobal.dialout_number[cur_no + i]=GetStr(i);
            }
        }
        /// <summary>
        /// second_part 0 or 1 selects the number, which starts size bytes further on and 5 bytes
        /// into the reply. E.g. size 32 with second_part 1 reads bytes 37 to 68. Rejected bytes,
        /// including zero padding, are skipped.
        /// </summary>
        private String GetStr(byte second_part)
        {
            String text = "";
            uint size, start_addr;
            size = clsGlobal.vtag("Modem_Dial_Numbers_size");
            start_addr = (uint)(second_part * size);
            for (uint i = 0; i < size; i++)
            {
                char num_char = Convert.ToChar(buff_recv[start_addr + i + 5]);	//grab a number
                if (Valid_tel(num_char))
                {
                    text += num_char;
                }

            }
            return (text);
        }
        private bool Valid_tel(int number)
        {
            bool val = false;
            // & binds tighter than |, so this accepts 48..57 or 64..68. Both operators evaluate
            // every operand. The codes listed below are also accepted, and every other value is
            // rejected.
            if (number < 58 & number > 0x2f | number < 69 & number > 0x3f)
            {
                val = true;
            }
            else if (number == 20 | number == 27 | number == 33 | number == 35 | number == 42 | number == 0x57 | number == 44)
            {
                val = true;
            }
            return val;
        }
    }
}
