/*
 * Runs a maintenance-data exchange with the current station as a chain of request/response steps
 * over the shared Modbus_comm link. A read pass fills clsGlobal.m_type, m_life and m_init from the
 * device, and a write pass sends them back in the same blocks. Each step sets pac_type, sends one
 * request, starts the 1100 ms time_out timer and subscribes its own handler to OnComm. That
 * handler stops the timer, unsubscribes, checks the reply and, on success, starts the next step; a
 * bad reply or a timeout repeats the same step until err_count reaches MAX_ERR_COUNT. The full
 * read pass runs from read_MaintType to read_all_ok, and the write pass from write_Maint_Type to
 * write_all_ok.
 */
using System.Timers;

namespace Calveria
{
    public class clsMaintRW
    {
        /// <summary>
        /// Upper bound on err_count; once it is reached, neither time_out_Elapsed nor a
        /// failed-reply branch sends again, so the pass stops at the current step without calling
        /// any callback.
        /// </summary>
        private const byte MAX_ERR_COUNT = 5;
        /// <summary>
        /// read_one_ok is invoked after each successful read step and read_all_ok once after the
        /// last read block; only the read constructor sets them.
        /// </summary>
        protected read_one read_one_ok;
        protected read_all read_all_ok;
        /// <summary>
        /// Write counterparts, invoked after each successful write step and after the final block;
        /// being public, they can also be assigned after construction.
        /// </summary>
        public write_one write_one_ok;
        public write_all write_all_ok;
        /// <summary>
        /// Counts failures of the current step, bad replies and timeouts alike. It is reset after a
        /// successful step but not after the final step of a pass, so failures on that last block
        /// carry into the next pass.
        /// </summary>
        private int err_count = 0;
        /// <summary>
        /// One timer for every step: started after each request and stopped by the reply handler.
        /// If 1100 ms pass first, time_out_Elapsed repeats the step named by pac_type.
        /// </summary>
        private System.Timers.Timer time_out = new System.Timers.Timer(1100);

        /// <summary>
        /// Identifies the step in flight, 0x01 to 0x04 for reads and 0x05 to 0x08 for writes, so
        /// the timeout handler knows which OnComm handler to detach and which request to repeat.
        /// </summary>
        private byte pac_type;
        private uint life_pac_len, life_left_len, life_pac_count;


        public delegate void read_one();
        public delegate void read_all();
        public delegate void write_one();
        public delegate void write_all();


        /// <summary>
        /// This form attaches no Elapsed handler, so on an instance built this way a timed-out
        /// request is never retried.
        /// </summary>
        public clsMaintRW()
        {
            init_use();
        }
        public clsMaintRW(read_one d, read_all d1)
        {
            init_use();
            read_one_ok = d;
            read_all_ok = d1;
            time_out.Elapsed += time_out_Elapsed;
        }
        public clsMaintRW(write_one d2, write_all d3)
        {
            init_use();
            write_one_ok = d2;
            write_all_ok = d3;
            time_out.Elapsed += time_out_Elapsed;
        }

        /// <summary>
        /// Computed once per instance from clsGlobal.vtag values, so tag changes made afterwards
        /// are not seen by this object.
        /// </summary>
        private void init_use()
        {
            life_pac_len = (uint)(clsGlobal.vtag("_Maint_Type_count") * clsGlobal.vtag("_Maint_Lifetime_size"));
            // Distance between the total lifetime size and 64 in either direction: 72 gives 8, and
            // 40 gives 24.
            life_left_len = (life_pac_len > 64) ? (life_pac_len - 64) : (64 - life_pac_len);
            // How many lifetime entries fit in one 64-byte block; with a _Maint_Lifetime_size of 4
            // this is 16.
            life_pac_count = 64 / clsGlobal.vtag("_Maint_Lifetime_size");
        }

        /// <summary>
        /// The lifetime area is read in three requests: 64 at the start, 64 at start+64 and 16 at
        /// start+128, each handler starting the next request.
        /// </summary>
        public void read_lifeTime()
        {
            pac_type = 0x02;
            uint addr = clsModbus.curraddr("_Maint_Lifetime_start");  
            // Read steps pass 0x01 with an empty payload; write steps pass 0x02 with the data to
            // store.
            clsGlobal.Modbus_comm.verReadWrite(clsGlobal.curSID, addr, 64, 0x01, new byte[0]);
            time_out.Start();
            clsGlobal.Modbus_comm.clsComm.OnComm += on_read_lifeTime;          
        }
        private void on_read_lifeTime(object sender, System.EventArgs e)
        {
            time_out.Stop();
            // Detaching first keeps this handler from running again on the next step's reply,
            // since every step listens on the same OnComm event.
            clsGlobal.Modbus_comm.clsComm.OnComm -= on_read_lifeTime;
            // Each read handler waits delay_test before taking Input; the write handlers take it
            // at once.
            System.Threading.Thread.Sleep(clsGlobal.delay_test);
            byte[] data_recv = (byte[])clsGlobal.Modbus_comm.clsComm.Input;
            // A zero result from IsValidResp counts as a good reply; any other value counts as a
            // failure and, below the limit, sends the same request again.
            if (clsGlobal.Modbus_comm.IsValidResp(data_recv,clsGlobal.curSID)==0)
            {
                read_one_ok();
                update_lifeTime(data_recv);
                err_count = 0; 
                read_lifeUsed_1();    
            }
            else if (err_count < MAX_ERR_COUNT)
            { 
                err_count++;
                read_lifeTime();
            }
        }
        
        private void update_lifeTime(byte[] data_recv)
        {
            uint i_addr = 5u;
            for (int i = 0; i < life_pac_count; i++)
            { 
                // Each entry is four bytes combined by Bytes_to_Word32, but the step between
                // entries is _Maint_Lifetime_size, so a size above 4 leaves bytes between entries
                // unread.
                clsGlobal.m_life[i] = clsTools.Bytes_to_Word32(data_recv[i_addr],data_recv[i_addr+1],data_recv[i_addr+2],data_recv[i_addr+3]);
                i_addr += clsGlobal.vtag("_Maint_Lifetime_size");
            }
        }

        public void read_lifeUsed_1()
        {    
            pac_type = 0x03;
            uint addr = clsModbus.curraddr("_Maint_Lifetime_start") + 64;
            clsGlobal.Modbus_comm.verReadWrite(clsGlobal.curSID, addr, 64, 0x01, new byte[0]);
            time_out.Start();
            clsGlobal.Modbus_comm.clsComm.OnComm += on_read_lifeUsed_1; 
        }
        private void on_read_lifeUsed_1(object sender, System.EventArgs e)
        {
            time_out.Stop();
            clsGlobal.Modbus_comm.clsComm.OnComm -= on_read_lifeUsed_1;
            System.Threading.Thread.Sleep(clsGlobal.delay_test);
            byte[] data_recv = (byte[])clsGlobal.Modbus_comm.clsComm.Input;
            if (clsGlobal.Modbus_comm.IsValidResp(data_recv, clsGlobal.curSID) == 0)
            {
                read_one_ok();
                System.Threading.Thread.Sleep(clsGlobal.delay_test);
                update_lifeUsed_1(data_recv);
                err_count = 0;
                read_lifeUsed_2();
            }
            else if (err_count < MAX_ERR_COUNT)
            {  read_lifeUsed_1();
               err_count++; 
            }
        }

        private void on_read_lifeUsed_2(object sender, System.EventArgs e)
        {
            time_out.Stop();
            clsGlobal.Modbus_comm.clsComm.OnComm-= on_read_lifeUsed_2;
            System.Threading.Thread.Sleep(clsGlobal.delay_test);
            byte[] data_recv = (byte[])clsGlobal.Modbus_comm.clsComm.Input;
            if (clsGlobal.Modbus_comm.IsValidResp(data_recv, clsGlobal.curSID) == 0)
            {
                read_one_ok();
                System.Threading.Thread.Sleep(clsGlobal.delay_test);
                update_lifeUsed_2(data_recv);
                read_all_ok();
                // Only the constructors attach this handler, so after it is removed here a later
                // pass on the same instance gets no timeout retries.
                time_out.Elapsed -= time_out_Elapsed;// critical
            }
            else if (err_count < MAX_ERR_COUNT)
            {  read_lifeUsed_2(); 
               err_count++; 
            }
        }
        public void read_lifeUsed_2()
        {
            pac_type = 0x04;
            uint addr = clsModbus.curraddr("_Maint_Lifetime_start") + 128;
            clsGlobal.Modbus_comm.verReadWrite(clsGlobal.curSID, addr, 16, 0x01, new byte[0]);
            time_out.Start();
            clsGlobal.Modbus_comm.clsComm.OnComm += on_read_lifeUsed_2; 
        }

        private void update_lifeUsed_1(byte[] data_recv)
        {
            uint i_addr = 5u;
            uint rest_num=clsGlobal.vtag("_Maint_Life_Used_count");
            // Continues m_life where update_lifeTime stopped, at index life_pac_count, up to
            // _Maint_Life_Used_count, at 4 bytes each; 14 m_init entries follow. With two tail
            // entries and a size of 4, 2×4 + 14×4 = 64 bytes, the block read_lifeUsed_1 requests.
            for (int i = (int)life_pac_count; i < rest_num; i++)
            { 
                clsGlobal.m_life[i]= clsTools.Bytes_to_Word32(data_recv[i_addr],data_recv[i_addr+1],data_recv[i_addr+2],data_recv[i_addr+3]);
                i_addr += 4;
            }
            for (int i = 0; i < 14; i++)
            {  
               clsGlobal.m_init[i] = clsTools.Bytes_to_Word32(data_recv[i_addr], data_recv[i_addr + 1], data_recv[i_addr + 2], data_recv[i_addr + 3]);
               i_addr += clsGlobal.vtag("_Maint_Life_Used_size");
            }
        }
        private void update_lifeUsed_2(byte[] data_recv)
        {
            uint i_addr = 5u;
            // m_init[14..17] come from the 16-byte third block: 4 entries × 4 bytes starting at
            // byte 5.
            for (int i = 14; i < 18; i++)
            { 
               clsGlobal.m_init[i] = clsTools.Bytes_to_Word32(data_recv[i_addr], data_recv[i_addr + 1], data_recv[i_addr + 2], data_recv[i_addr + 3]);
               i_addr += clsGlobal.vtag("_Maint_Life_Used_size");   
            }
        }

        public void read_MaintType()
        {
            pac_type = 0x01;
            // Type count × type size, cut to its low 8 bits by the byte cast.
            byte dat_len = (byte)(clsGlobal.vtag("_Maint_Type_count") * clsGlobal.vtag("_Maint_Type_size"));
            uint addr = clsModbus.curraddr("_Maint_Type_start");
            clsGlobal.Modbus_comm.verReadWrite(clsGlobal.curSID, addr, dat_len , 0x01, new byte[0]);
            time_out.Start();
            clsGlobal.Modbus_comm.clsComm.OnComm += on_read_MaintType;    
        }

        /// <summary>
        /// Runs on a timer thread. Removing the stale handler before sending again matters: the
        /// repeated step subscribes the same handler again, and two subscriptions would run it
        /// twice on one reply. At the limit the timer stays stopped and nothing more is sent.
        /// </summary>
        private void time_out_Elapsed(object sender, ElapsedEventArgs e)
        {
            time_out.Stop();
            if (err_count < MAX_ERR_COUNT)
            {
                switch (pac_type)
                {
                    case 0x01:
                        { clsGlobal.Modbus_comm.clsComm.OnComm -= on_read_MaintType;
                          read_MaintType();
                          break; }
                    case 0x02:
                        { clsGlobal.Modbus_comm.clsComm.OnComm -= on_read_lifeTime;
                          read_lifeTime();
                          break; }
                    case 0x03:
                        { clsGlobal.Modbus_comm.clsComm.OnComm -= on_read_lifeUsed_1;
                          read_lifeUsed_1();
                          break; }
                    case 0x04:
                        { clsGlobal.Modbus_comm.clsComm.OnComm -= on_read_lifeUsed_2;
                          read_lifeUsed_2();
                          break; }
                    case 0x05:
                        { clsGlobal.Modbus_comm.clsComm.OnComm -= on_write_Maint_Type;
                          write_Maint_Type();
                          break; }
                    case 0x06:
                        { clsGlobal.Modbus_comm.clsComm.OnComm -= on_write_lifeTime;
                          write_lifeTime();
                          break; }
                    case 0x07:
                        { clsGlobal.Modbus_comm.clsComm.OnComm -= on_write_lifeUsed_1;
                          write_UsedTime_1();
                          break; }
                    case 0x08:
                        { clsGlobal.Modbus_comm.clsComm.OnComm -= on_write_lifeUsed_2;
                          write_UsedTime_2();
                          break; }
                }
                // Counted after the repeated request, and for any pac_type, including values the
                // switch does not match.
                err_count++;
            }
        }
        private void on_read_MaintType(object sender, System.EventArgs e)
        {
            time_out.Stop();
            clsGlobal.Modbus_comm.clsComm.OnComm -= on_read_MaintType;
            System.Threading.Thread.Sleep(clsGlobal.delay_test);
            byte[] data_recv = (byte[])clsGlobal.Modbus_comm.clsComm.Input;
            if (clsGlobal.Modbus_comm.IsValidResp(data_recv,clsGlobal.curSID)==0)
            {
                read_one_ok();
                update_MaintType(data_recv);
                err_count = 0; //clear
                read_lifeTime();
            }
            else if (err_count < MAX_ERR_COUNT)
            {
                read_MaintType();
                err_count++;
            }
        }
        private void update_MaintType(byte[] data_recv)
        {
            uint type_num = clsGlobal.vtag("_Maint_Type_count");
            int i_addr = 5; //数据地址从5开始
            for (int i = 0; i < type_num; i++)
            {
                // Each type is one byte, taken from consecutive bytes of the reply.
                clsGlobal.m_type[i] = data_recv[i_addr + i];
                // Values above 3 are forced to 0, so m_type holds only 0 through 3 after a read.
                if (clsGlobal.m_type[i] > 3) clsGlobal.m_type[i] = 0x00;
            }
        }
       

        /************************write process***************************/
        public void write_Maint_Type()
        {
            pac_type = 0x05;
            uint addr = clsModbus.curraddr("_Maint_Type_start");
            // Sends the whole m_type array, with its Length cut to one byte as the count, rather
            // than _Maint_Type_count entries.
            clsGlobal.Modbus_comm.verReadWrite(clsGlobal.curSID, addr, (byte)clsGlobal.m_type.Length , 0x02, clsGlobal.m_type);
            time_out.Start();
            clsGlobal.Modbus_comm.clsComm.OnComm += on_write_Maint_Type;    
        }
        private void on_write_Maint_Type(object sender, System.EventArgs e)
        {
            time_out.Stop();
            clsGlobal.Modbus_comm.clsComm.OnComm -= on_write_Maint_Type;
            byte[] data_recv = (byte[])clsGlobal.Modbus_comm.clsComm.Input;
            if (clsGlobal.Modbus_comm.IsValidResp(data_recv, clsGlobal.curSID) == 0)
            {
                write_one_ok();
                err_count = 0; //clear
                write_lifeTime();
            }
            else if (err_count < MAX_ERR_COUNT)
            {
                err_count++;
                write_Maint_Type();
            }
        }
      
        public void write_lifeTime()
        {
            pac_type = 0x06;
            uint addr = clsModbus.curraddr("_Maint_Lifetime_start");
            byte[] data = Get_life_set();
            clsGlobal.Modbus_comm.verReadWrite(clsGlobal.curSID, addr, 64, 0x02, data);
            time_out.Start();
            clsGlobal.Modbus_comm.clsComm.OnComm += on_write_lifeTime;    
        }
        private byte[] Get_life_set()
        {
            int i_addr = 0;
            // A new buffer is zero-filled, so slots past life_pac_count × 4 go out as zeros.
            // Entries are packed at a fixed 4-byte step, so 16 entries fill it exactly.
            byte[] data = new byte[64];
            for (int i = 0; i < life_pac_count; i++)
            {
                clsTools.Word32_to_Bytes(clsGlobal.m_life[i], ref data[i_addr], ref data[i_addr+1], ref data[i_addr+2], ref data[i_addr+3]);                 
                i_addr += 4;
            }  
            return data;
        }
        private void on_write_lifeTime(object sender, System.EventArgs e)
        {
            time_out.Stop();
            clsGlobal.Modbus_comm.clsComm.OnComm -= on_write_lifeTime;
            byte[] data_recv = (byte[])clsGlobal.Modbus_comm.clsComm.Input;
            if (clsGlobal.Modbus_comm.IsValidResp(data_recv, clsGlobal.curSID) == 0)
            {
                write_one_ok();
                err_count = 0; //clear
                write_UsedTime_1();
            }
            else if (err_count < MAX_ERR_COUNT)
            {
                err_count++;
                write_lifeTime();
            }
        }
       
        public void write_UsedTime_1()
        {
            pac_type = 0x07;
            uint addr = clsModbus.curraddr("_Maint_Lifetime_start") + 64;
            byte[] data = Get_used_set_1();
            clsGlobal.Modbus_comm.verReadWrite(clsGlobal.curSID, addr, 64, 0x02, data);
            time_out.Start();
            clsGlobal.Modbus_comm.clsComm.OnComm += on_write_lifeUsed_1;      
        }
        private byte[] Get_used_set_1()
        {
            int i_addr = 0;
            byte[] data = new byte[64];
            // Mirrors update_lifeUsed_1: the m_life tail from index life_pac_count, then
            // m_init[0..13], but always at a 4-byte step.
            uint rest_num = clsGlobal.vtag("_Maint_Life_Used_count");
            for (int i = (int)life_pac_count; i < rest_num; i++)
            {
                clsTools.Word32_to_Bytes(clsGlobal.m_life[i], ref data[i_addr], ref data[i_addr + 1], ref data[i_addr + 2], ref data[i_addr + 3]);
                i_addr += 4;
            }
            for (int i = 0; i < 14; i++)
            {
                clsTools.Word32_to_Bytes(clsGlobal.m_init[i], ref data[i_addr], ref data[i_addr + 1], ref data[i_addr + 2], ref data[i_addr + 3]);
                i_addr += 4;
            }
            return data;
        }
        private void on_write_lifeUsed_1(object sender, System.EventArgs e)
        {
            time_out.Stop();
            clsGlobal.Modbus_comm.clsComm.OnComm -= on_write_lifeUsed_1;
            byte[] data_recv = (byte[])clsGlobal.Modbus_comm.clsComm.Input;
            if (clsGlobal.Modbus_comm.IsValidResp(data_recv, clsGlobal.curSID) == 0)
            {
                write_one_ok();
                err_count = 0; //clear
                write_UsedTime_2();
            }
            else if (err_count < MAX_ERR_COUNT)
            {
                err_count++;
                write_UsedTime_1();
            }
        }
        public void write_UsedTime_2()
        {
            pac_type = 0x08;
            uint addr = clsModbus.curraddr("_Maint_Lifetime_start") + 128;
            byte[] data = Get_used_set_2();
            clsGlobal.Modbus_comm.verReadWrite(clsGlobal.curSID, addr, 16, 0x02, data);
            time_out.Start();
            clsGlobal.Modbus_comm.clsComm.OnComm += on_write_lifeUsed_2;    
        }
        private byte[] Get_used_set_2()
        {
            int i_addr = 0;
            // 16 bytes, matching the length write_UsedTime_2 sends: m_init[14..17] at 4 bytes
            // each.
            byte[] data = new byte[16];
            for (int i = 14; i < 18; i++)
            {
                clsTools.Word32_to_Bytes(clsGlobal.m_init[i], ref data[i_addr], ref data[i_addr + 1], ref data[i_addr + 2], ref data[i_addr + 3]);
                i_addr += 4;
            }
            return data;
        }
        private void on_write_lifeUsed_2(object sender, System.EventArgs e)
        {
            time_out.Stop();
            clsGlobal.Modbus_comm.clsComm.OnComm -= on_write_lifeUsed_2;
            byte[] data_recv = (byte[])clsGlobal.Modbus_comm.clsComm.Input;
            if (clsGlobal.Modbus_comm.IsValidResp(data_recv, clsGlobal.curSID) == 0)
            {
                // Ends the write pass the way on_read_lifeUsed_2 ends the read pass: callback,
                // then removal of the timeout handler, without resetting err_count.
                write_all_ok();
                time_out.Elapsed -= time_out_Elapsed;  // critical
            }
            else if (err_count < MAX_ERR_COUNT)
            {
                err_count++;
                write_UsedTime_2();
            }
        }
    }
}
