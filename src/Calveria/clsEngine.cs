#pragma warning disable 612, 618
namespace Calveria
{
	using System;
	using System.Windows.Forms;

    /// <summary>
    /// Byte image of the thermal protection setup. The array is a reference inside a struct, so
    /// copies made after it is allocated share the same bytes. A copy that allocates it while it is
    /// still null leaves the original null.
    /// </summary>
    public struct Thermal_Protection_struct
    {
        // This data has to be packed into a SETUP_THERM_PROTECTION_S
        // that is 14 bytes long
        // byt and bit-fields in range 0-7
        //   word is 16bit unsigned,
        //   word32 is 32 bits unsigned
        //   dword is 16bit unsigned (but MOST significant word!!!)
        //   dword32 is 32 bits unsigned (first byte is most significant word!!!)
        // typedef struct
        // {
        //     byt Unused          :7;         byte []=0 and 0x7f
        //     byt enable          :1;         byte []=0 and 0x80
        //     dword32 Max_Stator_temp;        byte []=2..5 with [2] being the msb
        //     dword32 Max_Rotor_temp;         byte []=6..9 with [6] being the msb
        //     dword32 Is_520;                 byte []=10..13 with [10] being the msb
        // } SETUP_THERM_PROTECTION_S;
        // extern SETUP_THERM_PROTECTION_S therm_protect;
        private const int _enable_startbyte = 0;
        private const int _enable_bytes = 2;
        private const int _max_stator_temp_startbyte = 2;
        private const int _max_stator_temp_bytes = 4;
        private const int _max_rotor_temp_startbyte = 6;
        private const int _max_rotor_temp_bytes = 4;
        private const int _is_520_startbyte = 10;
        private const int _is_520_bytes = 4;    // <-- fore_future use
        private const int _total_bytes = 14;


        public byte[] ThermalArray;

        /// <summary>
        /// Allocates the 14 zeroed bytes only when missing, so existing contents are never reset.
        /// Only the enable accessors call this. The temperature accessors need ThermalArray already
        /// allocated.
        /// </summary>
        public void initialize()
        {
            if (ThermalArray == null)
            {
                ThermalArray = new byte[_total_bytes];
            }
        }

        public bool enable
        {
            get
            {
                initialize();
                // A nonzero value in either of bytes 0 and 1 counts as enabled.
                return (ThermalArray[_enable_startbyte] != 0) ||
                       (ThermalArray[_enable_startbyte + 1] != 0);
            }
            set
            {
                initialize();
                // Byte 0 is always cleared and the flag goes into byte 1 as 0 or 1.
                ThermalArray[_enable_startbyte] = 0;
                ThermalArray[_enable_startbyte + 1] = (byte)((value) ? 1 : 0);
            }
        }
        /// <summary>
        /// Occupies bytes 2..5 with byte 2 as the most significant, per the layout above.
        /// </summary>
        public int Max_Stator_temp
        {
            get
            {
                return (int)clsTools.Bytes_to_Word32(ThermalArray[_max_stator_temp_startbyte],
                    ThermalArray[_max_stator_temp_startbyte + 1],
                    ThermalArray[_max_stator_temp_startbyte + 2],
                    ThermalArray[_max_stator_temp_startbyte + 3]);
            }
            set
            {
                clsTools.Word32_to_Bytes(value,
                    ref ThermalArray[_max_stator_temp_startbyte],
                    ref ThermalArray[_max_stator_temp_startbyte + 1],
                    ref ThermalArray[_max_stator_temp_startbyte + 2],
                    ref ThermalArray[_max_stator_temp_startbyte + 3]);
            }
        }
        public int Max_Rotor_temp
        {
            get
            {
                return (int)clsTools.Bytes_to_Word32(ThermalArray[_max_rotor_temp_startbyte],
                    ThermalArray[_max_rotor_temp_startbyte + 1],
                    ThermalArray[_max_rotor_temp_startbyte + 2],
                    ThermalArray[_max_rotor_temp_startbyte + 3]);
            }
            set
            {
                clsTools.Word32_to_Bytes(value,
                    ref ThermalArray[_max_rotor_temp_startbyte],
                    ref ThermalArray[_max_rotor_temp_startbyte + 1],
                    ref ThermalArray[_max_rotor_temp_startbyte + 2],
                    ref ThermalArray[_max_rotor_temp_startbyte + 3]);
            }
        }
        public int Is_520
        {
            get
            {
                return (int)clsTools.Bytes_to_Word32(ThermalArray[_is_520_startbyte],
                    ThermalArray[_is_520_startbyte + 1],
                    ThermalArray[_is_520_startbyte + 2],
                    ThermalArray[_is_520_startbyte + 3]);
            }
            set
            {
                clsTools.Word32_to_Bytes(value,
                    ref ThermalArray[_is_520_startbyte],
                    ref ThermalArray[_is_520_startbyte + 1],
                    ref ThermalArray[_is_520_startbyte + 2],
                    ref ThermalArray[_is_520_startbyte + 3]);
            }
        }
    }

	/// <summary>
	/// Governor setup words indexed by slot. GovArray must be assigned before any accessor runs.
	/// Struct copies share GovArray but each carries its own GovArray_Windup_Parameter.
	/// </summary>
	public struct Governor
	{
		public ushort[] GovArray;
		public uint GovArray_Windup_Parameter; // force init to 0

		public short RWsize { get { return (short)54; } }
		public ushort Standby_KP
		{
			get { return GovArray[0]; }
			set { GovArray[0] = value; }
		}
		public ushort Standby_KI
		{
			get { return GovArray[1]; }
			set { GovArray[1] = value; }
		}
		public ushort Standby_KD
		{
			get { return GovArray[2]; }
			set { GovArray[2] = value; }
		}
        public ushort Synchronizing_KP
        {
            get { return GovArray[3]; }
            set { GovArray[3] = value; }
        }
        public ushort Synchronizing_KI
        {
            get { return GovArray[4]; }
            set { GovArray[4] = value; }
        }
        public ushort Synchronizing_KD
        {
            get { return GovArray[5]; }
            set { GovArray[5] = value; }
        }
        public ushort Diesel
        {
            get { return GovArray[6]; }
            set { GovArray[6] = value; }
        }
        /// <summary>
        /// Without desync support slot 7 holds whole hertz. With it, slot 7 holds hundredths, e.g.
        /// 6050 reads 60 and 5920 reads 60 (both within 0.9 Hz of 60). 5800 reads 58 by integer
        /// division.
        /// </summary>
        public ushort Target_Hz
        {
            get
            {
                // Adjust_for_Desync must be called
                // after reading new setup information
                // from the controller
                Adjust_for_Desync();
                // Adjust_for_Desync has already rewritten slot 7 into the unit this branch
                // expects.
                if (HasDesyncParameter())
                {
                    // gov array index of 7 is extra precision
                    if (Math.Abs(GovArray[7] - 6000) <= 90)
                    {
                        // If it is within -0.9 to +0.9, set it to 6000 (60Hz)
                        return 60;
                    }
                    else if (Math.Abs(GovArray[7] - 5000) <= 90)
                    {
                        // If it is within -0.9 to +0.9, set it to 5000 (50Hz)
                        return 50;
                    }
                    return (ushort)(GovArray[7] / 100);
                }
                else
                {
                    return GovArray[7];
                }
            }
            set
            {
                // Adjust_for_Desync must be called
                // after reading new setup information
                // from the controller
                Adjust_for_Desync();
                if (HasDesyncParameter())
                {
                    // gov array index of 7 is extra precision
                    GovArray[7] = (ushort)((value * 100) + (GovArray[7] - (Target_Hz * 100)));
                }
                else
                {
                    GovArray[7] = value;
                }
            }
        }
        public ushort Dump_Enable
        {
            get { return GovArray[8]; }
            set { GovArray[8] = value; }
        }
        public ushort Actuator_Type
        {
            get { return GovArray[9]; }
            set { GovArray[9] = value; }
        }
        public short Actuator_start_Position
        {
            get { return (short)GovArray[10]; }
            set { GovArray[10] = (ushort)value; }
        }
        public short Offset
        {
            get { return (short)GovArray[11]; }
            set { GovArray[11] = (ushort)value; }
        }
        public ushort Fullscale
        {
            get { return GovArray[12]; }
            set { GovArray[12] = value; }
        }
        public ushort Soft_Start
        {
            get { return GovArray[13]; }
            set { GovArray[13] = value; }
        }
        public ushort Engine_Linearization
        {
            get { return GovArray[14]; }
            set { GovArray[14] = value; }
        }
        public ushort Internal_Limit_or_Antiwindup
        {
            get { return GovArray[15]; }
            set { GovArray[15] = value; }
        }
        public ushort Pwm_Counts_per_ampx10
        {
            get { return GovArray[16]; }
            set { GovArray[16] = value; }
        }
        public ushort Power_KP
        {
            get { return GovArray[17]; }
            set { GovArray[17] = value; }
        }
        /// <summary>
        /// Never lets a value below 1 through. Reading rewrites a stored 0 as 1, so the getter
        /// changes GovArray.
        /// </summary>
        public short Synchronizing_gain
        {
            get
            {
                if (GovArray[18] < 1)
                {
                    GovArray[18] = 1;
                }
                return (short)GovArray[18];
            }
            set { GovArray[18] = (ushort)((value < 1) ? 1 : value); }
        }
        public ushort Soft_start_timer
        {
            get { return GovArray[19]; }
            set { GovArray[19] = value; }
        }
        /// <summary>
        /// Slots 3..5 and 18 are shared with the synchronizing values. They are read from there
        /// only for releases from 2.1A up to but not including 2.2E.
        /// </summary>
        public ushort LowSpeedExercise_KP
        {
            get
            {
                // 2.2E and above - KP,KI,KD
                // are part of KW sync.
                if (this.ReadLowspeedFromSyncVars())
                {
                    return GovArray[3];
                }
                else
                {
                    return GovArray[20];
                }
            }
            set
            {
                // KP,KI,KD are part of KW sync
                // 2.2E and above - we shouldn't write them here
                GovArray[20] = value;
                if (this.WriteLowspeedToSyncVars())
                {
                    GovArray[3] = value;
                }
            }
        }
        public ushort LowSpeedExercise_KI
        {
            get
            {
                // 2.2E and above - KP,KI,KD
                // are part of KW sync.
                if (this.ReadLowspeedFromSyncVars())
                {
                    return GovArray[4];
                }
                else
                {
                    return GovArray[21];
                }
            }
            set
            {
                // KP,KI,KD are part of KW sync
                // 2.2E and above - we shouldn't write them here
                GovArray[21] = value;
                if (this.WriteLowspeedToSyncVars())
                {
                    GovArray[4] = value;
                }
            }
        }
        public ushort LowSpeedExercise_KD
        {
            get
            {
                // 2.2E and above - KP,KI,KD
                // are part of KW sync.
                if (this.ReadLowspeedFromSyncVars())
                {
                    return GovArray[5];
                }
                else
                {
                    return GovArray[22];
                }
            }
            set
            {
                // KP,KI,KD are part of KW sync
                // 2.2E and above - we shouldn't write them here
                GovArray[22] = value;
                if (this.WriteLowspeedToSyncVars())
                {
                    GovArray[5] = value;
                }
            }
        }
        public ushort LowSpeedExercise_StartPosition
        {
            get
            {
                if (this.ReadLowspeedFromSyncVars())
                {
                    return GovArray[18];
                }
                else
                {
                    return GovArray[23];
                }
            }
            set
            {
                // For 2.1A and later this also writes slot 18 directly, bypassing the minimum of 1
                // that Synchronizing_gain enforces.
                GovArray[23] = value;
                if (this.WriteLowspeedToSyncVars())
                {
                    GovArray[18] = value;
                }
            }
        }
        public ushort SensorSource
        {
            get
            {
                // 2.1A and above
                if (GovArray[24] > 32767)
                {
                    GovArray[24] = 0;
                }
                return GovArray[24];
            }
            set
            {
                // 2.1A and above
                GovArray[24] = (value > 32767) ? (ushort)0 : value;
            }
        }
        public uint Windup_Parameter
        {    // H-100 2.1A and above
            get
            {
                // If this goes over 32767 the governor code will
                // remove it for us
                return GovArray_Windup_Parameter;
            }
            set
            {
                // 2.2E and above
                GovArray_Windup_Parameter = value;
            }
        }
        /// <summary>
        /// Offset of slot 7 from the snapped nominal, in hertz. Example: 5920 with nominal 60 gives
        /// -0.8. Without desync support it always reads 0 and writes are ignored.
        /// </summary>
        public double Desync_Hz
        {
            // Standard nominal frequency exchange value is in 0.1 Hertz; high precision is 0.01 Hertz
            get
            {
                // Adjust_for_Desync must be called
                // after reading new setup information
                // from the controller
                Adjust_for_Desync();
                if (HasDesyncParameter())
                {
                    return ((double)(GovArray[7] - (Target_Hz * 100)) / 100.0);
                }
                else
                {
                    return 0.0;
                }
            }
            set
            {
                // Adjust_for_Desync must be called
                // after reading new setup information
                // from the controller
                Adjust_for_Desync();
                if (HasDesyncParameter())
                {
                    // Hundredths are truncated toward zero, e.g. 0.456 Hz at 60 Hz stores 6045.
                    GovArray[7] = (ushort)((Target_Hz * 100) + (int)(value * 100.0));
                }
            }
        }
        /// <summary>
        /// True only when the text after "Release " sorts at or after "2.0C" by string comparison.
        /// Everything following that marker takes part in the comparison.
        /// </summary>
        public bool HasDesyncParameter()
        {
            // H-100 2.1A and above, H-Panel 2.0C and above
            bool ret = false;

            // While connected with no version text, this opens a frmVersion and queries up to
            // twice. It does so on every call until version text is obtained. Every Target_Hz and
            // Desync_Hz access reaches this more than once.
            if (clsGlobal.DCPVersionInfo.Length == 0 && clsGlobal._connect > 0)
            {
                // Try getting it again if we are connected to a panel
                frmVersion _frmVersion = new frmVersion();
                clsGlobal.DCPVersionInfo = _frmVersion.GetVersionInfo();
                if (clsGlobal.DCPVersionInfo.Length == 0)
                {
                    // Try again
                    clsGlobal.DCPVersionInfo = _frmVersion.GetVersionInfo();
                }
            }
            if (clsGlobal.DCPVersionInfo.Length > 0)
            {
                // We have version info, look at it to be sure
                int ndx = clsGlobal.DCPVersionInfo.IndexOf("Release ");
                if (ndx > -1)
                {
                    string ver = clsGlobal.DCPVersionInfo.Substring(ndx + "Release ".Length);
                    if (ver.CompareTo("2.0C") >= 0)
                    {
                        ret = true;
                    }
                }
                // else - something wrong with version!!!!!!!!!!!!!!
            }
            else
            {
                // Not connected, what to do???
                ret = false;
            }
            return ret;
        }

        /// <summary>
        /// Normalises slot 7 before every frequency access. It must give the same result when
        /// applied again, because the getters and setters call it repeatedly.
        /// </summary>
        private void Adjust_for_Desync()
        {
            // GovArray[7]; Desync_precision : byte
            double freq = 0.0;
            // 0 and 65535 are treated as unset and become 60 Hz.
            if (GovArray[7] == 0 || GovArray[7] == 65535)
            {
                freq = 60.0;
            }
            else
            {
                // Values below 100 are taken as whole hertz, and larger ones as hundredths. So 60
                // and 6000 both mean 60 Hz.
                if (GovArray[7] < 100)
                {
                    // once we read the panel, do rounding to 50
                    // or 60 Hertz if it is close
                    freq = (1.0 * GovArray[7]);
                }
                else
                {
                    // once we read the panel, do rounding to 50
                    // or 60 Hertz if it is close
                    freq = (0.01 * GovArray[7]);
                }
            }
            if (HasDesyncParameter())
            {
                // Stored as hundredths, e.g. 60 becomes 6000 and 6050 stays 6050.
                GovArray[7] = (ushort)Math.Round(freq * 100.0);
            }
            else
            {
                // Stored as whole hertz rounded to a multiple of 10, e.g. 5950 gives 59.5 Hz,
                // which becomes 60. Math.Round rounds halves to even, so 45 becomes 40 and 55
                // becomes 60.
                GovArray[7] = (ushort)(Math.Round(freq / 10.0) * 10.0);
            }

        }

        public bool WriteLowspeedToSyncVars()
        {
            // panel version 2.1A and above shares the
            // memory used for LowSpeedExercise_KP, LowSpeedExercise_KI,
            // LowSpeedExercise_KD, and LowSpeedExercise_StartPosition
            // with KP, KI, KD, and KW sync.
            // Panel version 2.2E and above shares a new memory
            // location in the governor between KP, KI, KD, and KW Sync
            // We should write to the copy of this memory so both
            // feature have what they need
            bool ret;
            try
            {
                // Only these three panel types share the low-speed and synchronizing slots.
                if (((clsGlobal.panelTypeEnum)clsGlobal.panelType) == clsGlobal.panelTypeEnum.PM_GC ||
                    ((clsGlobal.panelTypeEnum)clsGlobal.panelType) == clsGlobal.panelTypeEnum.BIFUEL_PM_GC ||
                    ((clsGlobal.panelTypeEnum)clsGlobal.panelType) == clsGlobal.panelTypeEnum.H_100)
                {
                    string ver = clsGlobal.FirmwareReleaseFromVersionInfo(clsGlobal.DCPVersionInfo);
                    // Any exception, such as missing version info, makes this false, so only slots
                    // 20..23 are written.
                    ret = ver.CompareTo("2.1A ") >= 0;
                }
                else
                {
                    ret = false;
                }
            }
            catch
            {
                // don't have what we need
                ret = false;
            }
            return ret;
        }
        public bool ReadLowspeedFromSyncVars()
        {
            bool ret;
            try
            {
                if (((clsGlobal.panelTypeEnum)clsGlobal.panelType) == clsGlobal.panelTypeEnum.PM_GC ||
                    ((clsGlobal.panelTypeEnum)clsGlobal.panelType) == clsGlobal.panelTypeEnum.BIFUEL_PM_GC ||
                    ((clsGlobal.panelTypeEnum)clsGlobal.panelType) == clsGlobal.panelTypeEnum.H_100)
                {
                    string ver = clsGlobal.FirmwareReleaseFromVersionInfo(clsGlobal.DCPVersionInfo);
                    // 2.1A up to (not including) 2.2E, read KW Sync vars
                    ret = ver.CompareTo("2.1A ") >= 0 && ver.CompareTo("2.2E ") < 0;
                }
                else
                {
                    ret = false;
                }
            }
            catch
            {
                // don't have what we need
                ret = false;
            }
            return ret;
        }

        public bool HasLowSpeedExercise()
        {
            bool ret;
            try
            {
                string ver = clsGlobal.FirmwareReleaseFromVersionInfo(clsGlobal.DCPVersionInfo);
                // Unlike the shared-slot checks, a failure here reports true.
                ret = ver.CompareTo("2.1A ") >= 0;
            }
            catch
            {
                // don't have what we need
                ret = true;  // default for backward compatibility with older DCP software and panel firmware
            }
            return ret;
        }
        public bool HasSynchronizing()
        {
            // H-100/PMG/PI don't have synchronizing gains
            bool ret;
            // BIFUEL_PM_GC is not listed, so it reports synchronizing gains.
            switch (clsGlobal.panelType)
            {
                case (short)clsGlobal.panelTypeEnum.PM_GC:
                case (short)clsGlobal.panelTypeEnum.H_100:
                case (short)clsGlobal.panelTypeEnum.PDP_800:

                    ret = false;
                    break;
                default:
                    ret = true;
                    break;
            }
            return ret;
        }
        public bool HasQuietTestRequest()
        {
            bool ret;
            try
            {
                string ver = clsGlobal.FirmwareReleaseFromVersionInfo(clsGlobal.DCPVersionInfo);
                // As with low-speed exercise, a failure reports true.
                ret = ver.CompareTo("2.2E ") >= 0;
            }
            catch
            {
                // don't have what we need
                ret = true;  // default for backward compatibility with older DCP software and panel firmware
            }
            return ret;
        }
        public bool HasPowerKP()
        {
            // P-Panel doesn't have power_kp.
            // H-Panel does.
            return clsGlobal.isHPanel();
        }
	}
}
