namespace Calveria
{
	using System;

	public struct AnalogNonCached
	{
		public short ChannelID;
		public string DisplayText;
		public string Units;
	}

	public struct DINonCached
	{
		public short ChannelID;
		public string DisplayText;
	}

	public struct DICached
	{
		public ushort DelayTimeGT;
		public ushort DelayTimeLT;
		public byte OpetionModes;
		public byte OpetionETLSCDS;
	}

	public struct DONonCached
	{
		public short ChannelID;
		public string DisplayText;
	}

	public struct DOCached
	{
		public ushort DelayTimeGT;
		public ushort DelayTimeLT;
		public byte OptionModes;
		public byte OptionETLSCDS;
		public byte OutputAssign;
	}

	public struct cfg_back
	{
		public AnalogNonCached[] temp_AI_NCA;
		public AnalogCached[] temp_AI_CA;
		public DINonCached[] temp_DI_NCA;
		public DICached[] temp_DI_CA;
		public DONonCached[] temp_DO_NCA;
		public DOCached[] temp_DO_CA;
	}

	public struct front_panel_t
	{
		public byte not_auto_led;
		public byte running_led;
		public byte linepwr_led;
		public byte genpwr_led;
		public byte fault_led;
		public byte auto_sw;
		public byte manual_sw;
	}

	public struct rtc
	{
		public byte hours;
		public byte minutes;
		public byte seconds;
		public byte day;
		public byte month;
		public byte date;
		public byte year;
	}

	public struct user_win_reg
	{
		public byte open_statue;
		public byte active_statue;
	}

	public struct alarm_log_binary_struct
	{
		public short channelID;
		public byte gt;
		public byte alarm;
		public string Time;
		public string Date;
		public short[] param;
	}

	public struct Gen_CFG
	{
		public string gen_name;
		public short gen_kwmax;
		public short gen_kwmin;
		public short gen_kvarkw;
		public byte gen_priority;
		public byte gen_slaveID;
	}

	public struct Command_CFG
	{
		public short kw;
		public short pf;
		public byte start_month;
		public byte start_day;
		public byte start_hour;
		public byte start_min;
		public byte end_month;
		public byte end_day;
		public byte end_hour;
		public byte end_min;
		public byte exclude;
		public byte pm_mode;
	}

	public struct Holiday_CFG
	{
		public byte holiday_month;
		public byte holiday_day;
	}

	public struct Gen_Sys_CFG
	{
		public ushort out_of_service;
		public ushort ats_xfer_delay;
		public ushort line_interrupt_delay;
		public ushort util_return_delay;
		public byte engine_minrun_time;
		public byte inphase_xfer_select;
		public byte gen_number;
		public byte tdn_time;
		public byte load_shed_ena;
	}

	public struct exercise_t
	{
		public bool exercise_yes;
		public bool lowspeed_yes;
		public byte exercise_day;
		public byte exercise_hour;
		public byte exercise_minute;
		public byte exercise_duration;
		public byte exercise_with_transfer;
	}

	public struct ext_switch
	{
		public ushort switch_number;
		public ushort deviation;
		public ushort deviation_neg;
		public ushort hysteresis;
		public byte line_interrupt_delay;
		public byte min_run_time;
		public byte return_to_util_time;
		public byte signal_b4_xfer_delay;
		public ushort tdn_delay;
		public ushort transfer_switch_type;
		public ushort utility_calibration;
		public ushort gen_calibration;
		public ushort CT_ratio;
	}

	public enum MODBUS_REQ_TYPE : byte { READ_RES = 1, WRITE_RES = 2 }

	public enum cmdDir : byte { READ = 1, WRITE = 2 }

	public enum DICHANNELS : short { DI01 = 43 }

	public enum LOOPBACK_DIAGNOSTIC_TYPE : byte { NONE = 0, ANALOG_INPUT = 1, DIGITAL_INPUT = 2, DIGITAL_OUTPUT = 3 }

	public enum tasks : byte { TASK_DELAY = 0, TASK_FORCE = 1 }

	public static class SETTING_STATUS
	{
		public const byte NONE = 0;
		public const byte IDLE = 1;
		public const byte QUEUED = 2;
		public const byte BUSY = 3;
	}

	public static class FpCalveRia
	{
		public enum EngineState : byte { Not_In_Comm = 0, Stopped = 1, Cranking = 6, Starting = 7, Warming = 8, Running = 9, Idling = 10, Cooling = 11, ECU_Control_Active = 12, Fault_Override_Reset = 13, Fault_ECU_Reset = 14, Fault_Comm_Link = 15 }
	}
}

namespace clsMPS_Config
{
}
