/*
 * Reads and writes the port configuration block at the "Port_Cfg" address over the shared
 * clsGlobal.Modbus_comm link, with clsGlobal.port_byte_arr as the buffer in both directions. Each
 * request subscribes a one-shot OnComm handler, which detaches itself, validates the reply, and
 * then either calls the completion delegate or repeats the request.
 */
using System;
using System.IO.Ports;

namespace Calveria
{
    public class clsPort_cfg
    {


        private System.Timers.Timer time_out = new System.Timers.Timer(1100);
        protected read_done read_ok;
        protected write_done write_ok;

        public clsPort_cfg()
        {
        }

        /// <summary>
        /// Each constructor sets only one delegate, so an instance supports either reading or
        /// writing.
        /// </summary>
        public clsPort_cfg(read_done d)
        {
            read_ok = d;
        }

        public clsPort_cfg(write_done d)
        {
            write_ok = d;
        }

        public void Read_port_cfg()
        {
            UInt32 addr = clsModbus.curraddr("Port_Cfg");
            clsGlobal.Modbus_comm.verReadWrite(clsGlobal.curSID, addr, clsGlobal.PORT_CFG_LEN, 1, new byte[0]);
            clsGlobal.Modbus_comm.clsComm.OnComm += new EventHandler(this.on_read_done);
        }

        /// <summary>
        /// Waits 100 ms, and if nothing is buffered yet, 300 ms more before taking Input; the
        /// payload starts at byte 5. An invalid reply triggers a new request, which subscribes this
        /// handler again.
        /// </summary>
        private void on_read_done(object sender, EventArgs e)
        {
            System.Threading.Thread.Sleep(100);
            clsGlobal.Modbus_comm.clsComm.OnComm -= new EventHandler(this.on_read_done);

            byte[] input;
            if (clsGlobal.Modbus_comm.clsComm.InBufferCount > 0)
            {
               input = (byte[])(clsGlobal.Modbus_comm.clsComm.Input);

                if (clsGlobal.Modbus_comm.IsValidResp(input, clsGlobal.curSID) == 0)
                {
                    Array.Copy(input, 5, clsGlobal.port_byte_arr, 0, clsGlobal.PORT_CFG_LEN);
                    read_ok();
                }
                else
                {
                    Read_port_cfg();
                }
            }
            else
            {
                System.Threading.Thread.Sleep(300);

                input = (byte[])(clsGlobal.Modbus_comm.clsComm.Input);
                
                if(clsGlobal.Modbus_comm.IsValidResp(input, clsGlobal.curSID) == 0)
                {
                    Array.Copy(input, 5, clsGlobal.port_byte_arr, 0, clsGlobal.PORT_CFG_LEN);
                    read_ok();
                }
                else
                {
                    Read_port_cfg();
                }
            }
        }

        /// <summary>
        /// Bytes 0–15 are summed with byte wraparound, byte 16 is set to 7 and added, and the sum
        /// goes into byte 17. If bytes 0–15 total 300, the checksum is (300 + 7) mod 256 = 51.
        /// </summary>
        public void Write_port_cfg()
        {

            UInt32 addr = clsModbus.curraddr("Port_Cfg");

            byte checksum = 0;
            for (int i = 0; i < 16; i++)
            {
                checksum += clsGlobal.port_byte_arr[i];
            }

            clsGlobal.port_byte_arr[16] = 7;
            checksum += 7;
            clsGlobal.port_byte_arr[17] = checksum;

            
            clsGlobal.Modbus_comm.verReadWrite(clsGlobal.curSID, addr, clsGlobal.PORT_CFG_LEN, 2, clsGlobal.port_byte_arr);

            clsGlobal.Modbus_comm.clsComm.OnComm += new EventHandler(this.on_write_done);
        }

        /// <summary>
        /// Detaching first leaves the retry's own subscription as the only one; an invalid reply
        /// rewrites the whole block and recomputes the checksum.
        /// </summary>
        private void on_write_done(object sender, EventArgs e)
        {
            clsGlobal.Modbus_comm.clsComm.OnComm -= new EventHandler(this.on_write_done);
            byte[] input = (byte[])(clsGlobal.Modbus_comm.clsComm.Input);

            if (clsGlobal.Modbus_comm.IsValidResp(input, clsGlobal.curSID) == 0)
            {
                write_ok();
            }
            else
            {
                Write_port_cfg();
            }
        }

        public delegate void read_done();
        public delegate void write_done();
    }
}
