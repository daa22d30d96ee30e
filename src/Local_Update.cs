/*
 * Keeps a live snapshot of one controller's readings in shared globals: the real-time clock, the
 * front-panel LED bits, the engine running hours and every analog channel value. AI_RES_READ first
 * runs three blocking exchanges, each of which sends a request, sleeps and then polls the port's
 * input buffer once or twice. It then starts the analog read without blocking and leaves the
 * result to clsComm_OnComm_AI_res, which fills clsGlobal.Analog_data and calls the owner delegate.
 * _resource_count counts the OnComm subscriptions still open, so that release_res can remove them
 * if the reply never arrives.
 */
using System;
using System.Timers;

namespace Calveria
{
    /// <summary>
    /// Each instance serves one controller and reports finished analog reads through the delegate
    /// it is given.
    /// </summary>
    public class clsResUpdate
    {
        /// <summary>
        /// Holds the last analog reply, kept so the event handler can decode it after the read
        /// completes.
        /// </summary>
        private byte[] receive_byte;
        public delegate void NotifyDelegate();
        protected NotifyDelegate owner;
        /// <summary>
        /// Placed into the top four bits of the front-panel LED address so the request reaches this
        /// sub-slave.
        /// </summary>
        private short _sub_slave;
        /// <summary>
        /// Goes up on each OnComm subscription and down when the handler removes itself;
        /// release_res uses it as the number of unsubscribes to run.
        /// </summary>
        byte _resource_count = 0;
        protected byte _master_slave = 0;
        protected UInt32 curaddr;

        public clsResUpdate(NotifyDelegate d, byte master_slave, short sub_slave)
        {
            owner = d;
            _master_slave = master_slave;
            _sub_slave = sub_slave;

        }
        /// <summary>
        /// Runs the three blocking reads before the analog request goes out, so they do not share
        /// the input buffer with the analog reply. Each call adds one more handler to OnComm.
        /// </summary>
        public void AI_RES_READ()
        {
            ReceiveRTC();
            Get_Front_Panel_leds();
            Get_running_hours();
            // The register address is looked up by name through clsModbus for each call.
            curaddr = clsModbus.curraddr("AI_Result_start");
            clsGlobal.Modbus_comm.verReadWrite(clsGlobal.curSID, curaddr, (byte)clsGlobal.AnalogByteLen, 1, new byte[0]);
            clsGlobal.Modbus_comm.clsComm.OnComm += new EventHandler(clsComm_OnComm_AI_res);
            _resource_count++;
        }
        /// <summary>
        /// The hours are sent as a 32-bit count of tenths, so the value is divided by 10. For
        /// example, a raw value of 12345 is stored as 1234.5 hours.
        /// </summary>
        private void Get_running_hours()
        {
            int valid = 0;
            UInt32 tmp = clsModbus.curraddr("Engine_Hours_Now");
            clsGlobal.Modbus_comm.verReadWrite(clsGlobal.curSID, tmp, 4, 1, new byte[0]);
            // The reply is not awaited through an event; the thread sleeps for a fixed time and
            // then checks the buffer.
            System.Threading.Thread.Sleep(300);
            if (clsGlobal.Modbus_comm.clsComm.InBufferCount > 0)
            {
                byte[] _receive_byte = (byte[])clsGlobal.Modbus_comm.clsComm.Input;
                valid = clsGlobal.Modbus_comm.IsValidResp(_receive_byte, clsGlobal.curSID);
                if (valid == 0)
                {
                    clsGlobal.engine_hours_run = (float)(clsTools.Bytes_to_Word32(_receive_byte[3], _receive_byte[4], _receive_byte[5], _receive_byte[6])) / 10;
                }
            }
            else
            {
                System.Threading.Thread.Sleep(100);
                if (clsGlobal.Modbus_comm.clsComm.InBufferCount > 0)
                {
                    byte[] _receive_byte = (byte[])clsGlobal.Modbus_comm.clsComm.Input;
                    valid = clsGlobal.Modbus_comm.IsValidResp(_receive_byte, clsGlobal.curSID);
                    if (valid == 0)
                    {
                        clsGlobal.engine_hours_run = (float)(clsTools.Bytes_to_Word32(_receive_byte[3], _receive_byte[4], _receive_byte[5], _receive_byte[6])) / 10;
                    }
                }
                else
                {
                    MainForm.time_out_count++;
                }
            }
        }
        /// <summary>
        /// Reads the seven clock fields in the order hours, minutes, seconds, day, month, date,
        /// year, from consecutive bytes of the reply.
        /// </summary>
        private void ReceiveRTC()
        {
            clsGlobal.Modbus_comm.verReadWrite(clsGlobal.curSID, clsModbus.curraddr("RTC_Hours"), 8, 1, new byte[0]);
            System.Threading.Thread.Sleep(400);

            if (clsGlobal.Modbus_comm.clsComm.InBufferCount > 0)
            {
                // Reply data starts at offset 3, after the header bytes that the other decoders in
                // this class also skip.
                int pos = 3;
                byte[] _receive_byte = (byte[])clsGlobal.Modbus_comm.clsComm.Input;
                // A reply of eight bytes or fewer is dropped without a timeout being counted.
                if (_receive_byte.Length > 8)
                {
                    if (clsGlobal.Modbus_comm.crc_validate(_receive_byte) == 0)
                    {
                        clsGlobal.rtc_display.hours = _receive_byte[pos];
                        // The assignment expression gives the new value of pos, so these lines
                        // read offsets 4 to 9 in order.
                        clsGlobal.rtc_display.minutes = _receive_byte[pos = pos + 1];
                        clsGlobal.rtc_display.seconds = _receive_byte[pos = pos + 1];
                        clsGlobal.rtc_display.day = _receive_byte[pos = pos + 1];
                        clsGlobal.rtc_display.month = _receive_byte[pos = pos + 1];
                        clsGlobal.rtc_display.date = _receive_byte[pos = pos + 1];
                        clsGlobal.rtc_display.year = _receive_byte[pos = pos + 1];
                    }
                }
            }
            else
            {
                MainForm.time_out_count++;
            }
        }
        /// <summary>
        /// A reply that fails the CRC is ignored after the first wait but counted as a timeout
        /// after the second one.
        /// </summary>
        private void Get_Front_Panel_leds()
        {
            byte[] _receive_byte = new byte[7];
            // A sub_slave of 2, for example, adds 0x20000000 to the tag address; the mask keeps
            // only the top nibble.
            UInt32 addr = (UInt32)(_sub_slave << 28 & 0xF0000000) | clsGlobal.vtag("_Engine_Front_Panel_LEDs");
            clsGlobal.Modbus_comm.verReadWrite(clsGlobal.curSID, addr, 2, 1, new byte[0]);
            System.Threading.Thread.Sleep(300);
            if (clsGlobal.Modbus_comm.clsComm.InBufferCount > 0)
            {
                _receive_byte = (byte[])clsGlobal.Modbus_comm.clsComm.Input;
                if (clsGlobal.Modbus_comm.crc_validate(_receive_byte) == 0)
                {
                    // The LED bits are in byte 4 of the reply.
                    set_front_panel_leds(_receive_byte[4]);
                }
            }
            else
            {
                System.Threading.Thread.Sleep(200);
                if (clsGlobal.Modbus_comm.clsComm.InBufferCount > 0)
                {
                    _receive_byte = (byte[])clsGlobal.Modbus_comm.clsComm.Input;
                    if (clsGlobal.Modbus_comm.crc_validate(_receive_byte) == 0)
                    {
                        set_front_panel_leds(_receive_byte[4]);
                    }
                    else
                    {
                        MainForm.time_out_count++;
                    }
                }
                else
                {
                    MainForm.time_out_count++;
                }
            }
        }
        /// <summary>
        /// Each field stores the masked bit itself, not 0 or 1. For example, 0xC0 gives
        /// not_auto_led = 0x80 and running_led = 0x40, and the rest are zero. Bit 0 is not used.
        /// </summary>
        private void set_front_panel_leds(byte panel_leds)
        {
            clsGlobal.front_panel_leds_array.not_auto_led = (byte)(panel_leds & 0x80);
            clsGlobal.front_panel_leds_array.running_led = (byte)(panel_leds & 0x40);
            clsGlobal.front_panel_leds_array.linepwr_led = (byte)(panel_leds & 0x20);
            clsGlobal.front_panel_leds_array.genpwr_led = (byte)(panel_leds & 0x10);
            clsGlobal.front_panel_leds_array.fault_led = (byte)(panel_leds & 0x08);
            clsGlobal.front_panel_leds_array.auto_sw = (byte)(panel_leds & 0x04);
            clsGlobal.front_panel_leds_array.manual_sw = (byte)(panel_leds & 0x02);
        }
        void clsComm_OnComm_AI_res(object sender, EventArgs e)
        {
            // Removes itself first, so one reply produces one decode even though OnComm stays
            // shared with other readers.
            clsGlobal.Modbus_comm.clsComm.OnComm -= new EventHandler(clsComm_OnComm_AI_res);
            _resource_count--;
            System.Threading.Thread.Sleep(100);
            byte start_pos;
            receive_byte = (byte[])clsGlobal.Modbus_comm.clsComm.Input;
            byte err = clsGlobal.Modbus_comm.IsValidResp(receive_byte, clsGlobal.curSID);//crc_check
            if (err == 0)
            {

                for (int i = 0; i < clsGlobal.AI_CHANNEL_MAX; i++)
                {
                    // Each channel takes four bytes. Channel i is read from bytes 4i+3 to 4i+6, so
                    // channel 2 uses bytes 11 to 14.
                    start_pos = (byte)(i * 4);

                    clsGlobal.Analog_data[i] = (int)(clsTools.Bytes_to_Word32(receive_byte[start_pos + 3], receive_byte[start_pos + 4],
                                            receive_byte[start_pos + 5], receive_byte[start_pos + 6]));
                }
                // The owner is told only after a valid reply; if validation fails, Analog_data and
                // the owner are left untouched.
                owner();

            }
        }

        public void Dispose()
        {
            release_res();
        }
        /// <summary>
        /// Removes the AI handler once for each subscription still counted, then resets the counter
        /// so a second call does nothing.
        /// </summary>
        public void release_res()
        {
            for (int i = 0; i < _resource_count; i++)
            {
                try
                {
                    clsGlobal.Modbus_comm.clsComm.OnComm -= new System.EventHandler(clsComm_OnComm_AI_res);
                }
                catch (Exception)
                {
                }
            }
            _resource_count = 0;
            System.Threading.Thread.Sleep(100);
        }
    }
}
