/*
 * Holds the cached settings of one analog input as plain fields, with a single property that
 * clamps the assignment byte.
 */
#pragma warning disable 612, 618
namespace Calveria
{
	using System;
	using System.Windows.Forms;

	public struct AnalogCached
	{
		public short EventSetpoint;
		public short Coefficients1;
		public short Coefficients2;
		public short Coefficients3;
		public short Calibration;   // 16bit
		public short Scaling;
		public ushort DelayTimeGT;
		public ushort DelayTimeLT;
		public short SetptGT1;
		public short SetptLT1;
		public short SetptGT2;
		public short SetptLT2;
		public short Hysteresis;
		public byte SetptType;  // value_type_t
		public byte Function;   // byte - Signal_function_t
		private byte pAnalogAssign; // byte
		public byte AnalogAssign
		{
			get
			{
				return pAnalogAssign;
			}
			set
			{
				// Values above 31 become 255, and values below 24 are raised to 24. For example,
				// 10 stores 24, 27 stays 27, and 40 stores 255. A new struct reads 0 here because
				// the field is only clamped through this setter.
				pAnalogAssign = Math.Max((byte)24, (value > 31) ? (byte)255 : value);
			}
		}
		public byte OpetionModes;// Alarm_mode_type_t - byte
		public byte OpetionETLSCDS;// Shutdown_type_t - byte
		public byte Delay_spec;
	}
}
