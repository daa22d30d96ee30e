/*
 * Converts between device register bytes and application values, reads and writes controller
 * registers over the shared Modbus link, and validates text typed into configuration screens. Most
 * methods work on static state in clsGlobal and MainForm. The current station ID, sub-slave number
 * and tag table feed each register access, and each access waits a fixed sleep before reading the
 * raw input buffer. Trend saving chains several methods: setting_timer calls save_trend_data when
 * a remote trend is queued. That may fetch fresh results with Get_res_data before append_data_file
 * writes one CSV line from the shared channel and analog arrays. The rest are conversions, string
 * and range checks, and small readers of global state.
 */
using System;
using System.Windows.Forms;
using System.Threading;
using System.IO.Ports;
using System.Resources;
using Microsoft.Win32;

namespace Calveria
{
	/// <summary>
	/// Summary description for clsTools.
	/// </summary>
	  public class clsTools
	    {
        public enum TREND_MODE : byte { SLOW_SPEED = 0, MEDIUM_SPEED = 1, HI_SPEED = 2 }
        public enum TRIGG_TYPE : byte { STARTUP = 1, STOP_END = 2 }
        /// <summary>
        /// Flag read by chk_com_lost as evidence of traffic since the last check; any nonzero value
        /// resets the miss counter and is cleared there.
        /// </summary>
        public int com_chk = 0;
        public const ushort SCALE_D = 1024;

         /// <summary>
         /// Extra multiplier getAmps applies after the CT ratio.
         /// </summary>
         public const ushort CURRENT_CIRCUIT_GAIN_SCALE = 5;
         public const ushort MAX_A2D_VALUE = 1023;

	   	/// <summary>
	   	/// Number of consecutive chk_com_lost calls that found com_chk at zero; above 10 that
	   	/// method reports a lost link.
	   	/// </summary>
	   	public int comm_lost_count = 0;
		public clsTools()
		{
			

		}

        /// <summary>
        /// The first operand is cast to float, so the whole product is computed in float and large
        /// v, cal and scale values cannot overflow int. Example: v=1000, cal=1024, scale=1024 gives
        /// 1000*1048576/1.048576e6*1.023 = 1023.0.
        /// </summary>
        public float getVolts(int v, int cal, int scale)
        {
            return (float)((float)v * cal * scale / 1.048576e6f * 1.023f);

        }

	  /// <summary>
	  /// Same scaling as getVolts without the 1.023 factor, then times the CT ratio and
	  /// CURRENT_CIRCUIT_GAIN_SCALE and divided by 708.9397. Example: i=1000, cal=1024, scale=1024,
	  /// ct=100 gives 1000, then 500000, then about 705.28.
	  /// </summary>
	  public float getAmps(int i, int cal, int scale, int ct)
	  {

		  float fI;
		  
		  fI = (float)i * cal * scale /1.048576e6f;
		  fI = fI * ct * CURRENT_CIRCUIT_GAIN_SCALE;
          fI /= 708.9397f;

		  return fI;

	  }

       /// <summary>
       /// Maps 1..7 to Sunday..Saturday; 0 and anything above 7 give an empty string, and slot 0
       /// only lets the day number serve directly as the index.
       /// </summary>
       public string get_day_week(byte weekday)
       {
          
           string[] str_ = new string[8];
           str_[0] = "";
           str_[1] = "Sunday";
           str_[2] = "Monday";
           str_[3] = "Tuesday";
           str_[4] = "Wednesday";
           str_[5] = "Thursday";
           str_[6] = "Friday";
           str_[7] = "Saturday";
           if ((weekday < 8)&&(weekday > 0))
               return str_[weekday];
           return "";
       }
       /// <summary>
       /// Reverse of get_day_week, trying each number 1..7 in turn; text matching no day name,
       /// including the empty string, yields 0, which get_day_week maps back to empty.
       /// </summary>
       public byte Get_weekday_byte(string day_str)
       {
           for (byte i = 1; i < 8; i++)
               if (get_day_week(i) == day_str)
                   return i;

            return 0;
       }

        public static void Word16_to_Bytes(ushort word, ref byte Hi_byte, ref byte Lo_byte)
        {
            // Big-endian split: 0x1234 gives Hi_byte 0x12 and Lo_byte 0x34.
            Hi_byte = (byte)(word >> 8);
            Lo_byte = (byte)(word & 0x00FF);
        }

        public static void Word16_to_Bytes(short word, ref byte Hi_byte, ref byte Lo_byte)
        {
            // The cast keeps the two's-complement bits, so -2 becomes 0xFFFE and splits into 0xFF
            // and 0xFE.
            Word16_to_Bytes((ushort)word, ref Hi_byte, ref Lo_byte);
        }

        public static ushort Bytes_to_Word16(byte Hi_byte, byte Lo_byte)
        {
            return (ushort)((Hi_byte << 8) | (Lo_byte));
        }

        public static short Bytes_to_SignedWord16(byte Hi_byte, byte Lo_byte)
        {
            // Casting the 16-bit pattern to short restores the sign: bytes 0xFF, 0xFE give -2,
            // where Bytes_to_Word16 gives 65534 for the same bytes.
            return (short)((Hi_byte << 8) | (Lo_byte));
        }

        public static uint Bytes_to_Word32(byte Byte1, byte Byte2, byte Byte3, byte Byte4)
        {
            // Byte1 is the most significant byte. When Byte1 is 0x80 or more the int shift result
            // is negative, and the cast to uint recovers the bit pattern in the default unchecked
            // context.
            return (uint)((Byte1 << 24) | (Byte2 << 16) | (Byte3 << 8) | Byte4);
        }

        public static void Word32_to_Bytes(uint word, ref byte b1, ref byte b2, ref byte b3, ref byte b4)
        {
            b1 = (byte)((word >> 24) & 0xff);
            b2 = (byte)((word >> 16) & 0xff);
            b3 = (byte)((word >> 8) & 0xff);
            b4 = (byte)(word & 0xff);
            
        }

        public static void Word32_to_Bytes(int word, ref byte b1, ref byte b2, ref byte b3, ref byte b4)
        {
            // Reinterprets the int as uint bit for bit, so -1 yields four 0xFF bytes.
            Word32_to_Bytes((uint)word, ref b1, ref b2, ref b3, ref b4);
            
        }

        /// <summary>
        /// Copies up to len bytes from offset, one char per byte value, stopping early at the first
        /// 0x00 or 0xFF. Reading past the end throws inside the try and only ends the loop, so a
        /// short buffer gives a truncated string and a null buffer an empty one.
        /// </summary>
        public string GetString(byte[] buff_data, byte len, byte offset)
        {
            string str = "";
            for (int i = 0; i < len; i++) 
            {
                byte c;
                try
                {
                    c = buff_data[i + offset];
                    if ((c == 0) || (c == 0xff))
                        throw (new Exception());
                }
                catch
                {
                    break;
                }
                str = str + (char)c;


            }

            return str;

        }

        /// <summary>
        /// Unlike GetString, only a NUL byte ends the text early, and the range is clamped before
        /// reading instead of relying on exceptions. If offset lies beyond the buffer, length turns
        /// negative, the loop runs zero times and the result is empty.
        /// </summary>
        public static string ByteArray_to_String(byte[] buffer, int length, int offset)
        {
            string str = "";

            // A negative offset counts back from the end: with a 10-byte buffer, -3 becomes 7;
            // anything below -Length is clamped to 0.
            if (offset < 0)         // Not to exceed array border
            {
                offset = buffer.Length + offset;
                if (offset < 0)
                    offset = 0;
            }

            // Example: Length 10, offset 7, length 5 is cut to 3 so the loop stops at the last
            // byte.
            if (offset + length > buffer.Length)
                length = buffer.Length - offset;

            for (int i = offset; i < (offset + length); i++)
            {
                char c = Convert.ToChar(buffer[i]);
                if (c == '\0')
                    break;

                str = str + c;
            }
			
			return str;
        }

        /// <summary>
        /// After the same offset and length clamping as ByteArray_to_String, writes exactly length
        /// bytes, padding with zero bytes once input runs out so a short string leaves no earlier
        /// bytes in the field. A null input leaves the buffer untouched.
        /// </summary>
        public static void String_into_ByteArray(ref byte[] buffer, string input, int length, int offset)
        {
            if (input != null)
            {
                if (offset < 0)     // Not to exceed array border
                {
                    offset = buffer.Length + offset;
                    if (offset < 0)
                        offset = 0;
                }

                if (offset + length > buffer.Length)
                    length = buffer.Length - offset;

                for (int i = 0; i < length; i++)
                {
                    int idx = offset + i;
                    char c = ((i < input.Length) ? input.ToCharArray()[i] : '\0');
                    // Only the low 8 bits of each char are kept, so characters above U+00FF do not
                    // round-trip through ByteArray_to_String.
                    buffer[idx] = (byte)c;
                }
            }
        }

        /// <summary>
        /// Result depends only on MainForm._current_sub_slave: 400 when it is above zero, otherwise
        /// 150.
        /// </summary>
        public int delay_init()
        {
            int del_t = 200; 
            if (MainForm._current_sub_slave > 0)
                del_t = 400;
            else
                del_t = 150;
            return del_t;
        }

        public void Display_err(string err_msg, string function_name)
        {

			// Shows a modal box with the text "function_name:err_msg"; the call blocks until the
			// user presses OK.
			MessageBox.Show(function_name + ":" + err_msg, "ERROR", MessageBoxButtons.OK, MessageBoxIcon.Error);
		}



        public ushort get_reg_addr(uint addr_orig)
        {
            // Puts the low 4 bits of the current sub-slave number in the top nibble and keeps the
            // low 12 bits of addr_orig; the parts never overlap, so + acts as OR. Example:
            // sub-slave 2 and address 0x0123 give 0x2123.
            return (ushort)(((MainForm._current_sub_slave & 0x0f) << 12) + (addr_orig & 0x0fff)); 
        }

        /// <summary>
        /// Returns 0 or 1, the index of the matching YES_NO_str entry; an unmatched string also
        /// returns 0, the same as a match on entry 0.
        /// </summary>
        public ushort Get_yes_no(string yes_no_str)
        {
            for (ushort i = 0; i < 2; i++)
                if (yes_no_str == clsGlobal.YES_NO_str(i))
                    return i;
            return 0;
        }

        /// <summary>
        /// Does nothing while clsGlobal._connect is zero. A nonzero ignor_flag forces the
        /// inhibit-time write even when queue_on_setting is clear, and the trend check below runs
        /// whether or not a write happened.
        /// </summary>
        public void setting_timer(byte ignor_flag)
        {
            if (clsGlobal._connect > 0)
            {

                if ((clsGlobal.queue_on_setting != 0) || (ignor_flag != 0))
                {
                    // Sends half the _Modem_Inhibit tag value, e.g. 120 is sent as 60.
                    clsGlobal.Modbus_comm.S_Set(clsGlobal.curSID, clsGlobal.Modem_Inhibit_time, (ushort)(clsGlobal.vtag("_Modem_Inhibit") / 2));
                    Thread.Sleep(200);
                    byte[] resp = (byte[])clsGlobal.Modbus_comm.clsComm.Input;
                    // Clearing the queued flag after the write means a later call resends only if
                    // new settings are queued or ignor_flag is set.
                    clsGlobal.queue_on_setting = 0;

                    // With a sub-slave selected, set_sub_timer writes the same register again with
                    // the sub-slave number packed in.
                    if (MainForm._current_sub_slave > 0)
                        set_sub_timer();
                }
                if (clsGlobal.queue_remote_trend == 1)
                    save_trend_data();
            }

        }

        public void set_sub_timer()
        {
            uint sm;
            // The sub-slave goes into the top 4 bits only when
            // INHIBIT_MODEM_THROUGH_SYSTEM_CONTROLLER is set; otherwise this write carries the
            // same value as the plain one in setting_timer.
            sm = (clsGlobal.INHIBIT_MODEM_THROUGH_SYSTEM_CONTROLLER) ? MainForm._current_sub_slave : 0u;
            // Example: sub-slave 3 and a tag value of 120 give (3<<12)|60 = 0x303C; the 0xFFFF
            // mask drops anything shifted above 16 bits.
            ushort inhibit_time_ = (ushort)(((sm << 12) | (clsGlobal.vtag("_Modem_Inhibit") / 2)) & 0x0ffff);
            clsGlobal.Modbus_comm.S_Set(clsGlobal.curSID, clsGlobal.Modem_Inhibit_time, inhibit_time_);
            Thread.Sleep(200);
            byte[] resp = (byte[])clsGlobal.Modbus_comm.clsComm.Input;
        }

        /// <summary>
        /// When setting_status is 3, fresh results are read from the device into Analog_data first;
        /// otherwise append_data_file writes whatever Analog_data already holds. Clearing
        /// queue_remote_trend afterwards stops setting_timer from saving again until another sample
        /// is queued.
        /// </summary>
        public void save_trend_data()
        {
            if (clsGlobal.setting_status == 3)
                Get_res_data();

            append_data_file();

            clsGlobal.queue_remote_trend = 0;
        }

        public void Get_res_data()
        {
            // Length requested is result count times result size, truncated to a byte, so a
            // product above 255 wraps.
            byte res_count = (byte)(clsGlobal.vtag("AI_Result_count") * clsGlobal.vtag("AI_Result_size"));
            byte val_size = (byte)clsGlobal.vtag("AI_Result_size");
            clsGlobal.Modbus_comm.verReadWrite(clsGlobal.curSID, clsModbus.curraddr("AI_Result_start"), res_count, 1, new byte[0]);
            System.Threading.Thread.Sleep(300);
            byte[] v_res_array = (byte[])clsGlobal.Modbus_comm.clsComm.Input;
            int offset;

            // Values are copied only when IsValidResp returns 0; on a bad or missing reply
            // Analog_data and the trend items keep their previous values.
            if (clsGlobal.Modbus_comm.IsValidResp(v_res_array, clsGlobal.curSID) == 0)
            {
                // get 8 channel results values
                for (int i = 0; i < 8; i++)
                {
                    // A channel ID of 0xFF marks an unused trend slot.
                    if (clsGlobal.selcted_CH_ID[i] == 0xff) continue;
                    // Results are laid out by channel ID after a 3-byte response header: with a
                    // 4-byte result size, channel 2 starts at index 11. Each value is read as four
                    // big-endian bytes.
                    offset = clsGlobal.selcted_CH_ID[i] * val_size + 3;
                    clsGlobal.Analog_data[clsGlobal.selcted_CH_ID[i]] = clsGlobal.trending_item[i].res_v = (int)clsTools.Bytes_to_Word32(v_res_array[offset], v_res_array[offset + 1], v_res_array[offset + 2], v_res_array[offset + 3]);
                    clsGlobal.trending_item[i].pt = null;

                }
            }
        }
        /// <summary>
        /// Appends one CSV line to trending_file_name, creating the file if needed, with eight
        /// comma-terminated fields, one per trend slot, left empty where the slot ID is 0xFF. Each
        /// value also refreshes res_v from Analog_data.
        /// </summary>
        public void append_data_file()
        {
            byte chid = 0;
            System.IO.StreamWriter str = new System.IO.StreamWriter(clsGlobal.trending_file_name, true);
                for (int id = 0; id < 8; id++)
                {
                    chid = clsGlobal.selcted_CH_ID[id];
                    if (chid != 0xff)
                    {
                        clsGlobal.trending_item[id].res_v = (int)clsGlobal.Analog_data[chid];
                        str.Write(clsGlobal.trending_item[id].res_v.ToString());
                    }

                    str.Write(",");

                }
                // Only the first line written while first_append is 1 also gets the trend interval
                // in ms and a local date and time; the flag is cleared below, so later lines hold
                // channel values only.
                if (MainForm.first_append == 1)
                {
                    str.Write(((int)MainForm.remote_trend_time.Interval).ToString() + "ms");
                    str.Write(",");
                    str.Write((DateTime.Now.ToShortDateString() + "; " + DateTime.Now.ToShortTimeString()));
                }
                str.Write(str.NewLine);
                str.Close();
                MainForm.first_append = 0;
        }

        /// <summary>
        /// Writes three consecutive 16-bit registers from _mbstart_bits, each with a zero high byte
        /// and one flag in the low byte, in the order start, parallel, standby. Writes in this
        /// class pass 2 with a payload as the fourth argument; reads pass 1 with an empty array.
        /// </summary>
        public void set_start(byte calveria_start, byte parallel, byte standby)
        {

            byte[] data = new byte[6];
            data[0] = 0x00;
            data[1] = calveria_start;
            data[2] = 0x00;
            data[3] = parallel;
            data[4] = 0x00;
            data[5] = standby;

            clsGlobal.Modbus_comm.verReadWrite(clsGlobal.curSID, clsModbus.curraddr("_mbstart_bits"), 6, 2, data);
            System.Threading.Thread.Sleep(300);
            byte[] resp = (byte[])clsGlobal.Modbus_comm.clsComm.Input;
        }

        /// <summary>
        /// Accepts ASCII digits 0x30-0x39 and 0x40-0x44, plus the seven listed codes; anything
        /// else, such as lower-case letters or space, is rejected.
        /// </summary>
        public bool Valid_tel(int number)
        {
            bool res = false;
            if (((number < 0x3a) && (number > 0x2f)) ||         // 0-9
               ((number < 0x45) && (number > 0x3f)))		// @-D
            {
                res = true;
            }

            else if (number == 0x14 ||   // * tone
                 number == 0x1B ||   // ESC
                 number == 0x21 ||   // !
                 number == 0x23 ||   // #
                 number == 0x2A ||   // *
                 number == 0x57 ||   // W
                 number == 0x2C)     // ,

            {
                res = true;
            }
            return res;
        }

        /// <summary>
        /// Example: from zero with com_chk never set, calls 1 to 11 return 0 and raise the count to
        /// 11, and call 12 returns -1. Once the count is over 10 it returns -1 before looking at
        /// com_chk, and keeps doing so until comm_lost_count is lowered outside this method.
        /// </summary>
        public int chk_com_lost()
        {
            int res = 0;
            if (comm_lost_count > 10)
                return -1;

            if (com_chk == 0)
                comm_lost_count++;
            else
            {
                com_chk = 0;
                comm_lost_count = 0;
            }
            return res;
        }

        /// <summary>
        /// Zeros the governor, regulator, engine and bi-fuel arrays and two separate governor
        /// fields; generator settings are reset through gen.initialize instead.
        /// </summary>
        public void config_mem_clear()
        {
            // add clear configuration windows values for global variables
            {
                for (int i = 0; i < clsGlobal.gov.GovArray.Length; i++)
                    clsGlobal.gov.GovArray[i] = 0;
                clsGlobal.gov.Windup_Parameter = 0;
                clsGlobal.gov.Soft_start_timer = 0;
            }
            {
                for(int i = 0; i< clsGlobal.reg.RegArray.Length; i++)
                    clsGlobal.reg.RegArray[i] = 0;
            }
            {
                for (int i = 0; i < clsGlobal.eng.EngArray.Length; i++)
                    clsGlobal.eng.EngArray[i] = 0;
            }
            { clsGlobal.gen.initialize(); }
            {
                for (int i = 0; i < clsGlobal.Bi_fuel.BifuelArray.Length; i++)
                    clsGlobal.Bi_fuel.BifuelArray[i] = 0;
            }
        }

        /// <summary>
        /// Reads the controller version text, retrying once if the first read is empty, and stores
        /// it in DCPVersionInfo for DCP_CFG_Warning. Empty text or text without a dot returns
        /// false.
        /// </summary>
        public bool get_alarm_reset_enable()
        {
            char[] split_result;
            bool chg_fun = false;
            frmVersion vs = new frmVersion();

            string v_str = vs.GetVersionInfo();
            if (v_str == "")
                v_str = vs.GetVersionInfo();

            clsGlobal.DCPVersionInfo = v_str;

            int ver_ok = v_str.IndexOf(".");
            if ((v_str != "") && (ver_ok > -1))
            {
                // len_ counts the characters from the dot to the end; the substring starts one
                // character before the dot, so split_result[0] is the digit before it, [1] the
                // dot, [2] and [3] the next two characters. Example: "V2.10" gives dot index 2,
                // len_ 3, and "2.10".
                int len_ = v_str.Length - ver_ok;
                v_str = v_str.Substring(ver_ok - 1, len_ + 1);
                split_result = v_str.ToCharArray(0, len_ + 1);

                // Trace: "2.10" is true here; "1.9H" has len_ 3, reaches the '9' branch and is
                // true because 'H' >= 'G'; "1.9A" is false there, as is "1.5" through the len_ < 3
                // test.
                if (split_result[0] > '1')
                    chg_fun = true;
                else if (((len_ > 4) && (split_result[len_] <= '9')) ||
                         ((len_ < 3) && (split_result[len_] < '9')))
                    chg_fun = false;
                else if (split_result[2] == '9')
                {
                    if (split_result[3] >= 'G')
                        chg_fun = true;
                    else
                        chg_fun = false;
                }
                else if (split_result[3] <= '9')
                    chg_fun = true;
                else
                    chg_fun = false;
            }

            vs.Dispose();

            return chg_fun;
        }

		/// <summary>
		/// With no version text yet it returns true. Text containing System, Power Manager or
		/// Integrat is checked first and gives true when panelType is outside 3..5; otherwise text
		/// containing Generator gives true when panelType is within 3..5. Text with none of these
		/// words gives false.
		/// </summary>
		public bool DCP_CFG_Warning()
		{
			int ok;
			
			if (clsGlobal.DCPVersionInfo.Length == 0) 
				return (true);
			
			ok = clsGlobal.DCPVersionInfo.IndexOf("System");
			if (ok < 0)
                ok = clsGlobal.DCPVersionInfo.IndexOf("Power Manager");
			if (ok < 0)
				ok = clsGlobal.DCPVersionInfo.IndexOf("Integrat");
			if (ok >= 0)
			{
				// system controller
				// check add generator type
				if ((clsGlobal.panelType < (byte)3) || (clsGlobal.panelType > (byte)5))
					return (true);           
				return (false);
			}
			else
			{
				ok = clsGlobal.DCPVersionInfo.IndexOf("Generator");	
				if (ok >= 0)
				{
					// generator controller
					// check add system control type
					if ((clsGlobal.panelType > (byte)2) && (clsGlobal.panelType < (byte)6))
						return (true);
					return (false);
				}
			}
			
			return(false);
		}

        /// <summary>
        /// Parses with the current culture; any failure, including null, bad format or a value
        /// beyond the short range, returns false with s_num 0.
        /// </summary>
        public bool IsValid_short(string s, out short s_num)
        {
            bool ret = true;
            s_num = 0;
            try
            {
                s_num = short.Parse(s);
            }
            catch
            {
                ret = false;
            }
            return ret;
        }

        /// <summary>
        /// Same pattern for double; default double.Parse also accepts exponents and thousands
        /// separators.
        /// </summary>
        public bool IsValid_double(string s, out double d_num)
        {
            bool ret = true;
            d_num = 0;
            try
            {
                d_num = double.Parse(s);
            }
            catch
            {
                ret = false;
            }
            return ret;
        }

        /// <summary>
        /// Both bounds are inclusive, so "5" passes for l=5, h=10; unparseable or overflowing text
        /// returns false just like a value outside the range. The sibling checks below differ only
        /// in the parsed type.
        /// </summary>
        public bool Limit_check_short(string s, short l, short h)               // check the setting value with low_limit, high_limit
        {
            bool ret = false;
            short num;
            try
            {
                num = short.Parse(s);
                if ((num >= l) && (num <= h))
                    ret = true;
            }
            catch
            {
                ret = false;
            }
            return ret;
        }


        /// <summary>
        /// ushort.Parse rejects negative values, so "-1" fails instead of wrapping.
        /// </summary>
        public bool Limit_check_ushort(string s, ushort l, ushort h)               // check the setting value with low_limit, high_limit
        {
            bool ret = false;
            ushort num;
            try
            {
                num = ushort.Parse(s);
                if ((num >= l) && (num <= h))
                    ret = true;
            }
            catch
            {
                ret = false;
            }
            return ret;
        }

        public bool Limit_check_uint(string s, uint l, uint h)
        {
            bool ret = false;
            uint num;
            try
            {
                num = uint.Parse(s);
                if ((num >= l) && (num <= h))
                    ret = true;
            }
            catch
            {
                ret = false;
            }
            return ret;
        }

        public bool Limit_check_float(string s, float l, float h)
        {
            bool ret = false;
            float num;
            try
            {
                num = float.Parse(s);
                if ((num >= l) && (num <= h))
                    ret = true;
            }
            catch
            {
                ret = false;
            }
            return ret;
        }

        public bool Limit_check_double(string s, double l, double h)
        {
            bool ret = false;
            double num;
            try
            {
                num = double.Parse(s);
                if ((num >= l) && (num <= h))
                    ret = true;
            }
            catch
            {
                ret = false;
            }
            return ret;
        }


        /// <summary>
        /// Builds "hh:mm; Day, MM-DD-year" from rtc_display, with "##00" padding each number to at
        /// least two digits, so 7:05 on day 2 starts "07:05; Monday, ". A day value outside 1..7
        /// leaves the name empty.
        /// </summary>
        public string GetRTC()
        {
            string str = "";
            str = str + clsGlobal.rtc_display.hours.ToString("##00") + ":";

            str = str + clsGlobal.rtc_display.minutes.ToString("##00") + "; ";

            str = str + clsGlobal.Tools.get_day_week((byte)clsGlobal.rtc_display.day) + ", ";

            str = str + clsGlobal.rtc_display.month.ToString("##00") + "-";


            str = str + clsGlobal.rtc_display.date.ToString("##00") + "-";

            str += clsGlobal.rtc_display.year.ToString("##00");

            return str;
        }

		/// <summary>
		/// Selects the item whose text parses as the double nearest to d. Unparseable items are
		/// skipped, the first of equally near items wins, and if none parse the current selection
		/// stays. Example: items "50" and "60" with d = 57 select index 1.
		/// </summary>
		public static void setComboClosestDouble(ComboBox cmb,double d)
        {
            int bestIndex = cmb.SelectedIndex;
            double best = double.MaxValue;

            for (int i = 0; i < cmb.Items.Count; i++)
            {
                try
                {
                    double temp = Math.Abs(Double.Parse(cmb.GetItemText(cmb.Items[i])) - d);
                    if (temp < best)
                    {
                        bestIndex = i;
                        best = temp;
                    }
                }
                catch { }
            }
            cmb.SelectedIndex = bestIndex;
        }

        /// <summary>
        /// Writes one register with a zero high byte and the low 8 bits of output, so 0x0105 is
        /// sent as 5.
        /// </summary>
        public void Set_User_Output(ushort output)
        {
            uint offset = clsModbus.curraddr("User_Output_Function");

            byte[] put_data = new byte[2];
            put_data[0] = 0;
            put_data[1] = (byte)output;

            clsGlobal.Modbus_comm.verReadWrite(clsGlobal.curSID, offset, 2,
                                2, put_data);
            System.Threading.Thread.Sleep(300);
            byte[] temp_buffer = (byte[])clsGlobal.Modbus_comm.clsComm.Input;
        }

        /// <summary>
        /// Reads the same register back; resp[4] is returned only when data arrived within the 200
        /// ms wait and IsValidResp returns 0. A missing or invalid reply returns 0, the same as a
        /// stored 0.
        /// </summary>
        public ushort Get_User_Output()
        {
            int response_val;
            uint offset = clsModbus.curraddr("User_Output_Function");
            ushort user_output = 0;
            clsGlobal.Modbus_comm.verReadWrite(clsGlobal.curSID, offset, 2,
                                        1, new byte[0]);
            System.Threading.Thread.Sleep(200);

            if (clsGlobal.Modbus_comm.clsComm.InBufferCount > 0)
            {
                byte[] resp = (byte[])clsGlobal.Modbus_comm.clsComm.Input;

                response_val = clsGlobal.Modbus_comm.IsValidResp(resp, clsGlobal.curSID);
                if (response_val == 0)
                {
                    user_output = resp[4];                              
                }
            }

            return user_output;
        }

        /// <summary>
        /// The type of the channel configured for trend slot CH_no picks the conversion. Types 1
        /// and 3 use getVolts, type 2 uses getAmps with the generator CT ratio and type 4 with the
        /// utility CT ratio. Type 0 and unknown types return the raw value as float. Calibration
        /// and scaling come from the cached analog entry for that channel.
        /// </summary>
        public static float HS_V_A_Convert(int v_data, int CH_no)
        {
            switch (frmTrending_CFG.Get_CH_Type( frmTrending_CFG.trending_cfg.Trending_CH[CH_no]))
            {
                case 0:     // Frequency
                    return v_data;
                case 1:     // Voltage
                    return clsGlobal.Tools.getVolts(v_data, clsGlobal.AnalogCachedArray[(int)frmTrending_CFG.trending_cfg.Trending_CH[CH_no]].Calibration,
                                                            clsGlobal.AnalogCachedArray[(int)frmTrending_CFG.trending_cfg.Trending_CH[CH_no]].Scaling);
                case 2:     // Amp
                    return clsGlobal.Tools.getAmps(v_data, clsGlobal.AnalogCachedArray[(int)frmTrending_CFG.trending_cfg.Trending_CH[CH_no]].Calibration,
                                                           clsGlobal.AnalogCachedArray[(int)frmTrending_CFG.trending_cfg.Trending_CH[CH_no]].Scaling, clsGlobal.gen.GEN_CT_Ratio);
                case 3:     // Grid Voltage
                    return clsGlobal.Tools.getVolts(v_data, clsGlobal.AnalogCachedArray[(int)frmTrending_CFG.trending_cfg.Trending_CH[CH_no]].Calibration,
                                                            clsGlobal.AnalogCachedArray[(int)frmTrending_CFG.trending_cfg.Trending_CH[CH_no]].Scaling);
                case 4:     // Grid Amp
                    return clsGlobal.Tools.getAmps(v_data, clsGlobal.AnalogCachedArray[(int)frmTrending_CFG.trending_cfg.Trending_CH[CH_no]].Calibration,
                                                           clsGlobal.AnalogCachedArray[(int)frmTrending_CFG.trending_cfg.Trending_CH[CH_no]].Scaling, clsGlobal.gen.UTIL_CT_Ratio);
                default:
                    return v_data;
            }

        }
        /// <summary>
        /// Integer arithmetic truncates toward zero: F2C(100) is 340/9 = 37 and F2C(0) is -160/9 =
        /// -17, so the pair does not invert exactly, as C2F(37) is 98.
        /// </summary>
        public static int F2C(int deg_F)
        {
            return ((deg_F - 32) * 5) / 9;
        }
        public static int C2F(int deg_C)
        {
            return ((deg_C * 9) / 5 + 32);
        }

        /// <summary>
        /// b2 is printed without padding, so bytes 2 and 5 give "2.5" and 2 and 50 give "2.50".
        /// </summary>
        public static string get_soft_version(byte b1, byte b2, string str_sel_sw)
        {
            return str_sel_sw + "     Software Version: " + b1.ToString() + '.' + b2.ToString();
        }

		/// <summary>
		/// True when the named key exists under HKEY_LOCAL_MACHINE; OpenSubKey returns null for a
		/// missing key.
		/// </summary>
		public static bool Has_CommRedirector()
		{
			return (Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Lantronix\Redirector") != null);
		}
	   }
}
