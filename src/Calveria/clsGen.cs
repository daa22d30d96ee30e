/*
 * Gives named access to controller setting blocks that are held as raw arrays. Regulator, Engine
 * and Bifuel wrap a ushort array and map each property to a fixed slot, so that array must be
 * assigned before any slot property is used. Generator keeps its values in plain fields and
 * normalizes its phase value. Transfer_switch_struct lays out a byte buffer as six shared exercise
 * bytes followed by one 20-byte record per switch. Its array-valued properties copy a field out
 * for every switch that clsGlobal.Real_Max_SW_Num reports, or write all of them back.
 */
#pragma warning disable 612, 618
namespace Calveria
{
	using System.Windows.Forms;
	using System.Security.Cryptography;

	/// <summary>
	/// Each property reads or writes one slot of RegArray, so the struct holds no settings of its
	/// own. Copies of the struct share the same array, and a write through any copy is seen by all
	/// of them.
	/// </summary>
	struct Regulator
	{
		public ushort[] RegArray;

		/// <summary>
		/// Fixed at 40, which is twice the 20 word slots (0 through 19) that the properties use. It
		/// is not read from RegArray.Length.
		/// </summary>
		public short RWsize { get { return (short)40; } }
		public ushort Voltage_KP { get { return RegArray[0]; } set { RegArray[0] = value; } }
		public ushort Voltage_KI { get { return RegArray[1]; } set { RegArray[1] = value; } }
		public ushort Voltage_KD { get { return RegArray[2]; } set { RegArray[2] = value; } }
		public ushort Target_Volts { get { return RegArray[3]; } set { RegArray[3] = value; } }
		public ushort Pmg { get { return RegArray[4]; } set { RegArray[4] = value; } }
		public ushort VF_Corner1 { get { return RegArray[5]; } set { RegArray[5] = value; } }
		public ushort VF_Corner2 { get { return RegArray[6]; } set { RegArray[6] = value; } }
		public ushort VF_Slope { get { return RegArray[7]; } set { RegArray[7] = value; } }
		public ushort AVR_Dump_Improve { get { return RegArray[8]; } set { RegArray[8] = value; } }
		public ushort hvlim { get { return RegArray[9]; } set { RegArray[9] = value; } }
		public ushort lvlim { get { return RegArray[10]; } set { RegArray[10] = value; } }
		public ushort KW_Demand { get { return RegArray[11]; } set { RegArray[11] = value; } }
		public ushort Power_factor { get { return RegArray[12]; } set { RegArray[12] = value; } }
		public ushort Unit_Rated_Power { get { return RegArray[13]; } set { RegArray[13] = value; } }
		public ushort Panel_Type { get { return RegArray[14]; } set { RegArray[14] = value; } }
		public ushort neg_power_limit { get { return RegArray[15]; } set { RegArray[15] = value; } }
		public ushort Cksync_Board { get { return RegArray[16]; } set { RegArray[16] = value; } }
		public ushort MPS_flag { get { return RegArray[17]; } set { RegArray[17] = value; } }
		/// <summary>
		/// High byte of slot 18. The setter ORs in the current low byte, so the ramp time survives.
		/// Example: a slot value of 0x320A reads 50 here and 10 as the ramp time, and setting 75
		/// then stores 0x4B0A.
		/// </summary>
		public byte STS_Xfer_Percent // 0 - 100
		{
			get
			{
				return (byte)((RegArray[18] >> 8) & 0xff);
			}
			set
			{
				RegArray[18] = (ushort)((value << 8) | (STS_Xfer_Ramp_Time));
			}
		}
		/// <summary>
		/// Low byte of slot 18. The setter reuses the current high byte, so writing the two halves
		/// in either order gives the same word. Neither setter checks the ranges noted beside them.
		/// </summary>
		public byte STS_Xfer_Ramp_Time  // 1 - 30
		{
			get
			{
				return (byte)(RegArray[18] & 0xff);
			}
			set
			{
				RegArray[18] = (ushort)((STS_Xfer_Percent << 8) | value);
			}
		}
		/// <summary>
		/// Reduced to a flag on both sides. Only a stored 1 reads as 1, and writing anything other
		/// than 1, such as 2, stores 0.
		/// </summary>
		public ushort MultiVoltage { get { return (ushort)((RegArray[19] == 1) ? 1 : 0); } set { RegArray[19] = (ushort)((value == 1) ? 1 : 0); } }
	}
	/// <summary>
	/// Uses the same slot mapping as Regulator, over twelve slots (0 through 11) of EngArray.
	/// RWsize is fixed at 24, twice that count.
	/// </summary>
	struct Engine
	{
		public ushort[] EngArray;

		public short RWsize { get { return (short)24; } }
		public ushort transfer_en { get { return EngArray[0]; } set { EngArray[0] = value; } }
		public ushort preheat_en { get { return EngArray[1]; } set { EngArray[1] = value; } }
		public ushort preheat_time { get { return EngArray[2]; } set { EngArray[2] = value; } }
		public ushort RPM_Started { get { return EngArray[3]; } set { EngArray[3] = value; } }
		public ushort Start_Time { get { return EngArray[4]; } set { EngArray[4] = value; } }
		public ushort Hold_Off_Time { get { return EngArray[5]; } set { EngArray[5] = value; } }
		public ushort Warm_Time { get { return EngArray[6]; } set { EngArray[6] = value; } }
		public ushort Cool_Time { get { return EngArray[7]; } set { EngArray[7] = value; } }
		public ushort Pause_Time { get { return EngArray[8]; } set { EngArray[8] = value; } }
		public ushort Start_Attempts { get { return EngArray[9]; } set { EngArray[9] = value; } }
		public ushort Load_Accept_Frequency { get { return EngArray[10]; } set { EngArray[10] = value; } }
		public ushort Load_Accept_Voltage { get { return EngArray[11]; } set { EngArray[11] = value; } }
	}
	/// <summary>
	/// Unlike the other blocks, values live in the struct's own fields, so copying a Generator
	/// copies its settings.
	/// </summary>
	struct Generator
	{
		public ushort RPM1_Num_Flywheel_Teeth;
		public ushort RPM2_Num_Flywheel_Teeth;
		public ushort RPM3_Num_Flywheel_Teeth;
		public ushort UTIL_CT_Ratio;
		public ushort GEN_CT_Ratio;
		public byte UTIL_Phase_to_Neutral;
		public byte GEN_Phase_to_Neutral;
		private byte mPhase;
		public ushort target_gen_RPM;
		public ushort lowspeed_RPM;
		public short RWsize { get { return (short)18; } }

		/// <summary>
		/// The getter also stores the normalized value back into mPhase. A default struct whose
		/// mPhase is 0 therefore reads 3 and keeps 3 from then on.
		/// </summary>
		public byte Phase
		{
			get
			{
				return mPhase = fix_phase_value(mPhase);
			}
			set
			{
				mPhase = fix_phase_value(value);
			}
		}
		/// <summary>
		/// Example: 1 and 3 pass through unchanged, while 0, 2 or 255 all come back as 3.
		/// </summary>
		private static byte fix_phase_value(byte val)
		{
			switch (val)
			{
				case 1:
				case 3:
					// These are OK
					break;
				default:
					// Anything that is not single or three phase
					// is normalized to three phase.
					val = 3;
					break;
			}
			return val;
		}
		/// <summary>
		/// Zeroes every field except Phase. Phase is assigned through its setter, so it ends at 3
		/// rather than 0.
		/// </summary>
		public void initialize()
		{
			this.RPM1_Num_Flywheel_Teeth = (ushort)0;
			this.RPM2_Num_Flywheel_Teeth = (ushort)0;
			this.RPM3_Num_Flywheel_Teeth = (ushort)0;
			this.UTIL_CT_Ratio = (ushort)0;
			this.GEN_CT_Ratio = (ushort)0;
			this.UTIL_Phase_to_Neutral = (byte)0;
			this.GEN_Phase_to_Neutral = (byte)0;
			this.Phase = (byte)0;
			this.target_gen_RPM = (ushort)0;
			this.lowspeed_RPM = (ushort)0;
		}
	}
	/// <summary>
	/// Maps six slots (0 through 5) of BifuelArray by position. RWsize is a fixed 10 and is not
	/// tied to the array length.
	/// </summary>
	struct Bifuel
	{
		public ushort[] BifuelArray;
		public short RWsize { get { return (short)10; } }
		public ushort GasKP { get { return BifuelArray[0]; } set { BifuelArray[0] = value; } }
		public ushort GasKI { get { return BifuelArray[1]; } set { BifuelArray[1] = value; } }
		public ushort GasKD { get { return BifuelArray[2]; } set { BifuelArray[2] = value; } }
		public ushort GasSetPoint { get { return BifuelArray[3]; } set { BifuelArray[3] = value; } }
		public ushort EngineType { get { return BifuelArray[4]; } set { BifuelArray[4] = value; } }
		public ushort AutoGasControl { get { return BifuelArray[5]; } set { BifuelArray[5] = value; } }
	}
	/// <summary>
	/// Bytes 0 through 5 hold one shared exercise schedule. Each switch n then owns bytes 6+20n
	/// through 25+20n, and every per-switch property reaches its field at its start offset plus 20
	/// times the switch index. So 166 = 6 + 8×20 bytes fits eight switches, and 86 = 6 + 4×20 fits
	/// four.
	/// </summary>
	public struct Transfer_switch_struct
	{
		// code bytes 0..25 in a 166 byte TX transaction like this (with pad byte being the 20th byte (extra fit the transfer_switch_array[][20]):
		// byt nontr1              :6;         bit 0,1,2,3,4,5  unused zero filled
		// byt enable_low_speed    :1;         bit 6=1 mean TRUE
		// byt exercise_yes        :1;         bit 7=1 mean TRUE
		// byt ext_exer_day;                   offset 1
		// byt exer_hour;                      offset 2
		// byt exer_minute;                    offset 3
		// byt duration;                       offset 4 = 5 minutes
		// byt exercise_with_transfer;         offset 5 = 0 for false
		// word deviation[SWITCH_MAX];         offset 6,7 and 10,11   and 14,15
		// word neg_deviation[SWITCH_MAX];     offset 8,9 and 12,13   and 16,17
		// word hysteresis[SWITCH_MAX];        offset 10,11 and 18,19 and 23,24
		// byt line_interrupt_delay[SWITCH_MAX]; offset 12 and PAD and        and 23
		// byt min_run_time[SWITCH_MAX];       offset 13 and      and      and  24
		// byt return_to_util_time[SWITCH_MAX]; offset 14 and      and      and  25
		// byt signal_b4_xfer_delay[SWITCH_MAX]; offset 15 and      and      and  
		// word tdn_timer[SWITCH_MAX];         offset 16,17 and 20,21
		// word util_calibration;              offset 18,19
		// word gen_calibration;               offset 20,21
		// word CT_Ratio;                      offset 22,23
		// word ext_xfer_type;                 offset 24,25

		private const int _exercise_control_startbyte = 0;
		private const int _exercise_control = 1;  // see code above ("nontr1" is the magic here)
		private const int _ext_exer_day_startbyte = 1;
		private const int _ext_exer_day = 1;
		private const int _exer_hour_startbyte = 2;
		private const int _exer_hour = 1;
		private const int _exer_minute_startbyte = 3;
		private const int _exer_minute = 1;
		private const int _duration_startbyte = 4;
		private const int _duration = 1;
		private const int _exercise_with_transfer_startbyte = 5;
		private const int _exercise_with_transfer = 1;   // TRUE or FALSE (TRUE = 1 else FALSE==0)
		/// <summary>
		/// Length of the shared header, equal to the first per-switch offset, _deviation_startbyte.
		/// </summary>
		public const int exercise_len = 6;
		private const int _deviation_startbyte = 6;
		private const int _deviation = 2;
		private const int _neg_deviation_startbyte = 8;
		private const int _neg_deviation = 2;
		private const int _hysteresis_startbyte = 10;
		private const int _hysteresis = 2;
		private const int _line_interrupt_delay_startbyte = 12;
		private const int _line_interrupt_delay = 1;
		private const int _min_run_time_startbyte = 13;
		private const int _min_run_time = 1;
		private const int _return_to_util_time_startbyte = 14;
		private const int _return_to_util_time = 1;
		private const int _signal_b4_xfer_delay_startbyte = 15;
		private const int _signal_b4_xfer_delay = 1;
		private const int _tdn_timer_startbyte = 16;
		private const int _tdn_timer = 2;
		private const int _util_calibration_startbyte = 18;
		private const int _util_calibration = 2;
		private const int _gen_calibration_startbyte = 20;
		private const int _gen_calibration = 2;
		private const int _CT_ratio_startbyte = 22;
		private const int _CT_ratio = 2;
		private const int _ext_xfer_type_startbyte = 24;
		private const int _ext_xfer_type = 2;
		/// <summary>
		/// Header plus one switch record: 6 + 20.
		/// </summary>
		public const int _total_bytes_1 = 26;
        /// <summary>
        /// Stride between the same field of consecutive switches. For example, deviation for switch
        /// index 1 starts at 6 + 20 = 26.
        /// </summary>
        public const int _transfer_only_len = 20;
		/// <summary>
		/// Size that initialize allocates. It has room for switch indexes 0 through 7, whose last
		/// byte is ext_xfer_type's second byte at 24 + 7×20 + 1 = 165.
		/// </summary>
		private const int _total_bytes = 166;
		/// <summary>
		/// Room only for switch indexes 0 through 3, whose last byte is 24 + 3×20 + 1 = 85.
		/// </summary>
		private const int _total_bytes_4SW = 86;
		// 166 EF QC378_2.125 and below
		//  86 EF QC378F_2.2E and after
		// 166 HPanel


		public byte[] transfer_switch_array;

		/// <summary>
		/// Allocates the 166-byte buffer only when none is set, so a buffer assigned beforehand, of
		/// any length, is kept and not cleared. Every property indexes transfer_switch_array
		/// directly, so either this call or an assignment must come first.
		/// </summary>
		public void initialize()
		{
			if (transfer_switch_array == null)
			{
				transfer_switch_array = new byte[_total_bytes];
			}
		}
		/// <summary>
		/// Only reports the 86-byte length. It does not resize or allocate the buffer.
		/// </summary>
		public int total_byte_4SW
		{
			get
			{
				return _total_bytes_4SW;
			}
		}

		/// <summary>
		/// Builds a fresh array of clsGlobal.Real_Max_SW_Num words on each read, joining bytes
		/// 6+20n and 7+20n with clsTools.Bytes_to_Word16. Changing an element of the returned array
		/// does not touch the buffer until the whole array is assigned back.
		/// </summary>
		public ushort[] deviation
		{
			get
			{
				ushort[] ret = new ushort[clsGlobal.Real_Max_SW_Num];
				for (int ndx = 0; ndx < clsGlobal.Real_Max_SW_Num; ndx++)
				{
					ret[ndx] = clsTools.Bytes_to_Word16(transfer_switch_array[_deviation_startbyte + (_transfer_only_len * ndx)],
						transfer_switch_array[_deviation_startbyte + (_transfer_only_len * ndx) + 1]);
				}
				return ret;
			}
			// Writes both bytes of each word in place through ref. The value must hold at least
			// Real_Max_SW_Num entries, and the buffer must reach the last switch's offset, or
			// indexing throws. Entries beyond that count are ignored.
			set
			{
				for (int ndx = 0; ndx < clsGlobal.Real_Max_SW_Num; ndx++)
				{
					clsTools.Word16_to_Bytes(value[ndx],
						ref transfer_switch_array[_deviation_startbyte + (_transfer_only_len * ndx)],
						ref transfer_switch_array[_deviation_startbyte + (_transfer_only_len * ndx) + 1]);
				}
			}
		}
		/// <summary>
		/// Same copy-out and write-back pattern as deviation, at bytes 8+20n and 9+20n.
		/// </summary>
		public ushort[] neg_deviation
		{
			get
			{
				ushort[] ret = new ushort[clsGlobal.Real_Max_SW_Num];
				for (int ndx = 0; ndx < clsGlobal.Real_Max_SW_Num; ndx++)
				{
					ret[ndx] = clsTools.Bytes_to_Word16(transfer_switch_array[_neg_deviation_startbyte + (_transfer_only_len * ndx)],
						transfer_switch_array[_neg_deviation_startbyte + (_transfer_only_len * ndx) + 1]);
				}
				return ret;
			}
			set
			{
				for (int ndx = 0; ndx < clsGlobal.Real_Max_SW_Num; ndx++)
				{
					clsTools.Word16_to_Bytes(value[ndx],
						ref transfer_switch_array[_neg_deviation_startbyte + (_transfer_only_len * ndx)],
						ref transfer_switch_array[_neg_deviation_startbyte + (_transfer_only_len * ndx) + 1]);
				}
			}
		}
		/// <summary>
		/// Same pattern at bytes 10+20n and 11+20n.
		/// </summary>
		public ushort[] hysteresis
		{
			get
			{
				ushort[] ret = new ushort[clsGlobal.Real_Max_SW_Num];
				for (int ndx = 0; ndx < clsGlobal.Real_Max_SW_Num; ndx++)
				{
					ret[ndx] = clsTools.Bytes_to_Word16(transfer_switch_array[_hysteresis_startbyte + (_transfer_only_len * ndx)],
						transfer_switch_array[_hysteresis_startbyte + (_transfer_only_len * ndx) + 1]);
				}
				return ret;
			}
			set
			{
				for (int ndx = 0; ndx < clsGlobal.Real_Max_SW_Num; ndx++)
				{
					clsTools.Word16_to_Bytes(value[ndx],
						ref transfer_switch_array[_hysteresis_startbyte + (_transfer_only_len * ndx)],
						ref transfer_switch_array[_hysteresis_startbyte + (_transfer_only_len * ndx) + 1]);
				}
			}
		}
		/// <summary>
		/// Single-byte field at 12+20n, copied per switch with no conversion. For example, switch
		/// index 2 reads byte 52.
		/// </summary>
		public byte[] line_interrupt_delay
		{
			get
			{
				byte[] ret = new byte[clsGlobal.Real_Max_SW_Num];
				for (int ndx = 0; ndx < clsGlobal.Real_Max_SW_Num; ndx++)
				{
					ret[ndx] = transfer_switch_array[_line_interrupt_delay_startbyte + (_transfer_only_len * ndx)];
				}
				return ret;
			}
			set
			{
				for (int ndx = 0; ndx < clsGlobal.Real_Max_SW_Num; ndx++)
				{
					transfer_switch_array[_line_interrupt_delay_startbyte + (_transfer_only_len * ndx)] = value[ndx];
				}
			}
		}
		/// <summary>
		/// Raw byte at 13+20n for each switch.
		/// </summary>
		public byte[] min_run_time
		{
            get
            {
                byte[] ret = new byte[clsGlobal.Real_Max_SW_Num];
                for (int ndx = 0; ndx < clsGlobal.Real_Max_SW_Num; ndx++)
                {
                    ret[ndx] = transfer_switch_array[_min_run_time_startbyte + (_transfer_only_len * ndx)];
                }
                return ret;
            }
			set
			{
				for (int ndx = 0; ndx < clsGlobal.Real_Max_SW_Num; ndx++)
				{
					transfer_switch_array[_min_run_time_startbyte + (_transfer_only_len * ndx)] = value[ndx];
				}
			}
		}
		/// <summary>
		/// Raw byte at 14+20n for each switch.
		/// </summary>
		public byte[] return_to_util_time
		{
			get
			{
				byte[] ret = new byte[clsGlobal.Real_Max_SW_Num];
				for (int ndx = 0; ndx < clsGlobal.Real_Max_SW_Num; ndx++)
				{
					ret[ndx] = transfer_switch_array[_return_to_util_time_startbyte + (_transfer_only_len * ndx)];
				}
				return ret;
			}
			set
			{
				for (int ndx = 0; ndx < clsGlobal.Real_Max_SW_Num; ndx++)
				{
					transfer_switch_array[_return_to_util_time_startbyte + (_transfer_only_len * ndx)] = value[ndx];
				}
			}
		}
		/// <summary>
		/// Raw byte at 15+20n, the last single-byte field before the word fields resume at 16+20n.
		/// </summary>
		public byte[] signal_b4_xfer_delay
		{
			get
			{
				byte[] ret = new byte[clsGlobal.Real_Max_SW_Num];
				for (int ndx = 0; ndx < clsGlobal.Real_Max_SW_Num; ndx++)
				{
					ret[ndx] = transfer_switch_array[_signal_b4_xfer_delay_startbyte + (_transfer_only_len * ndx)];
				}
				return ret;
			}
			set
			{
				for (int ndx = 0; ndx < clsGlobal.Real_Max_SW_Num; ndx++)
				{
					transfer_switch_array[_signal_b4_xfer_delay_startbyte + (_transfer_only_len * ndx)] = value[ndx];
				}
			}
		}
		/// <summary>
		/// Word at 16+20n and 17+20n. With an 86-byte buffer, switch index 3 uses bytes 76 and 77.
		/// </summary>
		public ushort[] tdn_timer
		{
			get
			{
				ushort[] ret = new ushort[clsGlobal.Real_Max_SW_Num];
				for (int ndx = 0; ndx < clsGlobal.Real_Max_SW_Num; ndx++)
				{
					ret[ndx] = clsTools.Bytes_to_Word16(transfer_switch_array[_tdn_timer_startbyte + (_transfer_only_len * ndx)],
						transfer_switch_array[_tdn_timer_startbyte + (_transfer_only_len * ndx) + 1]);
				}
				return ret;
			}
			set
			{
				for (int ndx = 0; ndx < clsGlobal.Real_Max_SW_Num; ndx++)
				{
					clsTools.Word16_to_Bytes(value[ndx],
						ref transfer_switch_array[_tdn_timer_startbyte + (_transfer_only_len * ndx)],
						ref transfer_switch_array[_tdn_timer_startbyte + (_transfer_only_len * ndx) + 1]);
				}
			}
		}
		/// <summary>
		/// Word at 24+20n and 25+20n, the final two bytes of each switch record. As the
		/// farthest-reaching field, it decides how many switches a buffer can hold.
		/// </summary>
		public ushort[] ext_xfer_type
		{
			get
			{
				ushort[] ret = new ushort[clsGlobal.Real_Max_SW_Num];
				for (int ndx = 0; ndx < clsGlobal.Real_Max_SW_Num; ndx++)
				{
					ret[ndx] = clsTools.Bytes_to_Word16(transfer_switch_array[_ext_xfer_type_startbyte + (_transfer_only_len * ndx)],
						transfer_switch_array[_ext_xfer_type_startbyte + (_transfer_only_len * ndx) + 1]);
				}
				return ret;
			}
			set
			{
				for (int ndx = 0; ndx < clsGlobal.Real_Max_SW_Num; ndx++)
				{
					clsTools.Word16_to_Bytes(value[ndx],
						ref transfer_switch_array[_ext_xfer_type_startbyte + (_transfer_only_len * ndx)],
						ref transfer_switch_array[_ext_xfer_type_startbyte + (_transfer_only_len * ndx) + 1]);
				}
			}
		}
		/// <summary>
		/// Word at 18+20n and 19+20n, kept separately for each switch.
		/// </summary>
		public ushort[] util_calibration
		{
			get
			{
				ushort[] ret = new ushort[clsGlobal.Real_Max_SW_Num];
				for (int ndx = 0; ndx < clsGlobal.Real_Max_SW_Num; ndx++)
				{
					ret[ndx] = clsTools.Bytes_to_Word16(transfer_switch_array[_util_calibration_startbyte + (_transfer_only_len * ndx)],
						transfer_switch_array[_util_calibration_startbyte + (_transfer_only_len * ndx) + 1]);
				}
				return ret;
			}
			set
			{
				for (int ndx = 0; ndx < clsGlobal.Real_Max_SW_Num; ndx++)
				{
					clsTools.Word16_to_Bytes(value[ndx],
						ref transfer_switch_array[_util_calibration_startbyte + (_transfer_only_len * ndx)],
						ref transfer_switch_array[_util_calibration_startbyte + (_transfer_only_len * ndx) + 1]);
				}
			}
		}
		/// <summary>
		/// Word at 20+20n and 21+20n, kept separately for each switch.
		/// </summary>
		public ushort[] gen_calibration
		{
			get
			{
				ushort[] ret = new ushort[clsGlobal.Real_Max_SW_Num];
				for (int ndx = 0; ndx < clsGlobal.Real_Max_SW_Num; ndx++)
				{
					ret[ndx] = clsTools.Bytes_to_Word16(transfer_switch_array[_gen_calibration_startbyte + (_transfer_only_len * ndx)],
						transfer_switch_array[_gen_calibration_startbyte + (_transfer_only_len * ndx) + 1]);
				}
				return ret;
			}
			set
			{
				for (int ndx = 0; ndx < clsGlobal.Real_Max_SW_Num; ndx++)
				{
					clsTools.Word16_to_Bytes(value[ndx],
						ref transfer_switch_array[_gen_calibration_startbyte + (_transfer_only_len * ndx)],
						ref transfer_switch_array[_gen_calibration_startbyte + (_transfer_only_len * ndx) + 1]);
				}
			}
		}
		/// <summary>
		/// Word at 22+20n and 23+20n. Nothing in this struct reads Generator's CT ratio fields.
		/// </summary>
		public ushort[] CT_Ratio
		{
			get
			{
				ushort[] ret = new ushort[clsGlobal.Real_Max_SW_Num];
				for (int ndx = 0; ndx < clsGlobal.Real_Max_SW_Num; ndx++)
				{
					ret[ndx] = clsTools.Bytes_to_Word16(transfer_switch_array[_CT_ratio_startbyte + (_transfer_only_len * ndx)],
						transfer_switch_array[_CT_ratio_startbyte + (_transfer_only_len * ndx) + 1]);
				}
				return ret;
			}
			set
			{
				for (int ndx = 0; ndx < clsGlobal.Real_Max_SW_Num; ndx++)
				{
					clsTools.Word16_to_Bytes(value[ndx],
						ref transfer_switch_array[_CT_ratio_startbyte + (_transfer_only_len * ndx)],
						ref transfer_switch_array[_CT_ratio_startbyte + (_transfer_only_len * ndx) + 1]);
				}
			}
		}
		/// <summary>
		/// Bit 0 of byte 0, a byte it shares with low_speed. The setter rewrites the whole byte
		/// from its current value, so the other bits survive.
		/// </summary>
		public bool exercise_yes
		{
			get
			{
				// If the low-bit of the exercise_control_startbyte is set
				// the exercise is enabled so it is TRUE otherwise exercise is disabled so FALSE
				return ((transfer_switch_array[_exercise_control_startbyte] & (byte)1) != (byte)0);
			}
			set
			{
				// turn on & off low bit the exercise_control_startbyte based on what the
				// passed in value is. 'value==TRUE' means 'set the low-bit' and value==FALSE' means 'clear the low bit'
				transfer_switch_array[_exercise_control_startbyte] = (byte)((value == true)
					? transfer_switch_array[_exercise_control_startbyte] | (byte)1       // SET bit
					: transfer_switch_array[_exercise_control_startbyte] & (byte)(254));  // CLEAR bit
			}
		}
		/// <summary>
		/// Bit 1 (mask 2) of the same byte 0 as exercise_yes. Setting it when the byte is 0x01
		/// gives 0x03, which leaves the exercise flag on.
		/// </summary>
		public bool low_speed
		{
			get
			{
				// If the low-bit+1 of the exercise_control_startbyte is set
				// the exercise is enabled so it is TRUE otherwise exercise is disabled so FALSE
				return ((transfer_switch_array[_exercise_control_startbyte] & (byte)2) != (byte)0);
			}
			set
			{
				// turn on & off low bit+1 the exercise_control_startbyte based on what the
				// passed in value is. 'value==TRUE' means 'set the low-bit+1' and value==FALSE' means 'clear the low bit+1'
				transfer_switch_array[_exercise_control_startbyte] = (byte)((value == true)
					? transfer_switch_array[_exercise_control_startbyte] | (byte)2        // SET bit
					: transfer_switch_array[_exercise_control_startbyte] & (byte)(249));   // CLEAR bit
			}
		}
		/// <summary>
		/// Header bytes 1 through 5 are shared by all switches. They are stored raw, with no range
		/// checks and no switch-index offset.
		/// </summary>
		public byte ext_exer_day
		{
			get { return transfer_switch_array[_ext_exer_day_startbyte]; }
			set { transfer_switch_array[_ext_exer_day_startbyte] = value; }
		}
		/// <summary>
		/// Byte 2, stored exactly as given.
		/// </summary>
		public byte exer_hour
		{
			get { return transfer_switch_array[_exer_hour_startbyte]; }
			set { transfer_switch_array[_exer_hour_startbyte] = value; }
		}
		public byte exer_minute
		{
			get { return transfer_switch_array[_exer_minute_startbyte]; }
			set { transfer_switch_array[_exer_minute_startbyte] = value; }
		}
		/// <summary>
		/// Byte 4, stored exactly as given.
		/// </summary>
		public byte duration
		{
			get { return transfer_switch_array[_duration_startbyte]; }
			set { transfer_switch_array[_duration_startbyte] = value; }
		}
		/// <summary>
		/// Byte 5. Any value written is kept as is, so readers see the raw byte rather than a
		/// normalized 0 or 1.
		/// </summary>
		public byte exercise_with_transfer
		{
			get { return transfer_switch_array[_exercise_with_transfer_startbyte]; }
			set { transfer_switch_array[_exercise_with_transfer_startbyte] = value; }
		}
	}
}
