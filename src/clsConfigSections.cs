using System;
using System.IO;
using System.Linq;

namespace Calveria
{
    public class governor_config
    {
        public ushort Standby_KP;
        public ushort Standby_KI;
        public ushort Standby_KD;
        public ushort Synchronizing_KP;
        public ushort Synchronizing_KI;
        public ushort Synchronizing_KD;
        public ushort Diesel;
        public ushort Target_Hz;
        public ushort Dump_Enable;
        public ushort Actuator_Type;
        public short Actuator_start_Position;
        public short Offset;
        public ushort Fullscale;
        public ushort Soft_Start;
        public ushort Engine_Linearization;
        public ushort Internal_Limit_or_Antiwindup;
        public uint Windup_Parameter;
        public ushort Pwm_Counts_per_ampx10;
        public ushort Power_KP;
        public short Synchronizing_gain;
        public double Desync_Hz;
        public ushort LowSpeedExercise_KP;
        public ushort LowSpeedExercise_KI;
        public ushort LowSpeedExercise_KD;
        public ushort LowSpeedExercise_StartPosition;
        public ushort SensorSource;
        public void MergeWith(governor_config c)
        {
            if (c.Standby_KP != 0) { Standby_KP = c.Standby_KP; }
            if (c.Standby_KI != 0) { Standby_KI = c.Standby_KI; }
            if (c.Standby_KD != 0) { Standby_KD = c.Standby_KD; }
            if (c.Synchronizing_KP != 0) { Synchronizing_KP = c.Synchronizing_KP; }
            if (c.Synchronizing_KI != 0) { Synchronizing_KI = c.Synchronizing_KI; }
            if (c.Synchronizing_KD != 0) { Synchronizing_KD = c.Synchronizing_KD; }
            if (c.Diesel != 0) { Diesel = c.Diesel; }
            if (c.Target_Hz != 0) { Target_Hz = c.Target_Hz; }
            if (c.Dump_Enable != 0) { Dump_Enable = c.Dump_Enable; }
            if (c.Actuator_Type != 0) { Actuator_Type = c.Actuator_Type; }
            if (c.Actuator_start_Position != 0) { Actuator_start_Position = c.Actuator_start_Position; }
            if (c.Offset != 0) { Offset = c.Offset; }
            if (c.Fullscale != 0) { Fullscale = c.Fullscale; }
            if (c.Soft_Start != 0) { Soft_Start = c.Soft_Start; }
            if (c.Engine_Linearization != 0) { Engine_Linearization = c.Engine_Linearization; }
            if (c.Internal_Limit_or_Antiwindup != 0) { Internal_Limit_or_Antiwindup = c.Internal_Limit_or_Antiwindup; }
            if (c.Windup_Parameter != 0) { Windup_Parameter = c.Windup_Parameter; }
            if (c.Pwm_Counts_per_ampx10 != 0) { Pwm_Counts_per_ampx10 = c.Pwm_Counts_per_ampx10; }
            if (c.Power_KP != 0) { Power_KP = c.Power_KP; }
            if (c.Synchronizing_gain != 0) { Synchronizing_gain = c.Synchronizing_gain; }
            if (c.Desync_Hz != 0) { Desync_Hz = c.Desync_Hz; }
            if (c.LowSpeedExercise_KP != 0) { LowSpeedExercise_KP = c.LowSpeedExercise_KP; }
            if (c.LowSpeedExercise_KI != 0) { LowSpeedExercise_KI = c.LowSpeedExercise_KI; }
            if (c.LowSpeedExercise_KD != 0) { LowSpeedExercise_KD = c.LowSpeedExercise_KD; }
            if (c.LowSpeedExercise_StartPosition != 0) { LowSpeedExercise_StartPosition = c.LowSpeedExercise_StartPosition; }
            SensorSource = (c.SensorSource < 0 ? (ushort)0 : c.SensorSource);
        }
    }
    public class regulator_config
    {
        public ushort Voltage_KP;
        public ushort Voltage_KI;
        public ushort Voltage_KD;
        public ushort Target_Volts;
        public ushort Pmg;
        public ushort VF_Corner1;
        public ushort VF_Corner2;
        public ushort VF_Slope;
        public ushort AVR_Dump_Improve;
        public ushort hvlim;
        public ushort lvlim;
        public ushort KW_Demand;
        public ushort Power_factor;
        public ushort Unit_Rated_Power;
        public ushort Panel_Type;
        public ushort neg_power_limit;
        public ushort Cksync_Board;
        public ushort MPS_flag;
        public byte Softload_XferPercent;
        public byte Softload_XferRampTime;
        public ushort MultiVoltage;
        public void MergeWith(regulator_config c)
        {
            if (c.Voltage_KP != 0) { Voltage_KP = c.Voltage_KP; }
            if (c.Voltage_KI != 0) { Voltage_KI = c.Voltage_KI; }
            if (c.Voltage_KD != 0) { Voltage_KD = c.Voltage_KD; }
            if (c.Target_Volts != 0) { Target_Volts = c.Target_Volts; }
            if (c.Pmg != 0) { Pmg = c.Pmg; }
            if (c.VF_Corner1 != 0) { VF_Corner1 = c.VF_Corner1; }
            if (c.VF_Corner2 != 0) { VF_Corner2 = c.VF_Corner2; }
            if (c.VF_Slope != 0) { VF_Slope = c.VF_Slope; }
            if (c.AVR_Dump_Improve != 0) { AVR_Dump_Improve = c.AVR_Dump_Improve; }
            if (c.hvlim != 0) { hvlim = c.hvlim; }
            if (c.lvlim != 0) { lvlim = c.lvlim; }
            if (c.KW_Demand != 0) { KW_Demand = c.KW_Demand; }
            if (c.Power_factor != 0) { Power_factor = c.Power_factor; }
            if (c.Unit_Rated_Power != 0) { Unit_Rated_Power = c.Unit_Rated_Power; }
            if (c.Panel_Type != 0) { Panel_Type = c.Panel_Type; }
            if (c.neg_power_limit != 0) { neg_power_limit = c.neg_power_limit; }
            if (c.Cksync_Board != 0) { Cksync_Board = c.Cksync_Board; }
            if (c.MPS_flag != 0) { MPS_flag = c.MPS_flag; }
            if (c.Softload_XferPercent != 0) { Softload_XferPercent = c.Softload_XferPercent; }
            if (c.Softload_XferRampTime != 0) { Softload_XferRampTime = c.Softload_XferRampTime; }
            if (c.MultiVoltage == 1) { MultiVoltage = 1; }
        }
    }
    public class clsport_cfg
    {
        public byte port_type;
        public byte baudrate;
        public byte parity;
        public byte modbusID;
    }
    public class Maintenance_settings
    {
        public string Maintenance_Display_Text;
        public string Cycle_type_1;
        public string Install_at_1;
        public string End_of_Life_1;
        public string Cycle_type_2;
        public string Install_at_2;
        public string End_of_Life_2;
    }
    public class PM_Gen_config
    {
        public string gen_name;
        public Int16 gen_kwmax;
        public Int16 gen_kwmin;
        public Int16 gen_kvarkw;
        public byte gen_priority;
        public byte gen_slaveID;
    }
    public class PM_Command_config
    {
        public Int16 kw;
        public Int16 pf;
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
    public class PM_Holiday_config
    {
        public byte holiday_month;
        public byte holiday_day;
    }
    public class PM_Gen_Sys_config
    {
        public UInt16 out_of_service;
        public UInt16 ats_xfer_delay;
        public UInt16 line_interrupt_delay;
        public UInt16 util_return_delay;
        public byte engine_minrun_time;
        public byte inphase_xfer_select;
        public byte gen_number;
        public byte tdn_time;
        public byte load_shed_ena;
        public void MergeWith(PM_Gen_Sys_config c)
        {
            if (c.out_of_service != 0) { out_of_service = c.out_of_service; }
            if (c.ats_xfer_delay != 0) { ats_xfer_delay = c.ats_xfer_delay; }
            if (c.line_interrupt_delay != 0) { line_interrupt_delay = c.line_interrupt_delay; }
            if (c.util_return_delay != 0) { util_return_delay = c.util_return_delay; }
            if (c.engine_minrun_time != 0) { engine_minrun_time = c.engine_minrun_time; }
            if (c.inphase_xfer_select != 0) { inphase_xfer_select = c.inphase_xfer_select; }
            if (c.gen_number != 0) { gen_number = c.gen_number; }
            if (c.tdn_time != 0) { tdn_time = c.tdn_time; }
            if (c.load_shed_ena != 0) { load_shed_ena = c.load_shed_ena; }
        }
    }
    public class PM_Gen_Sys_extra
    {
        public byte voltage_dropout;
        public byte voltage_pickup;
        public byte signal_b4_xfer;
        public UInt32 system_voltage;
        public byte num_commands;
        public byte num_holidays;
        public void MergeWith(PM_Gen_Sys_extra c)
        {
            if (c.voltage_dropout != 0) { voltage_dropout = c.voltage_dropout; }
            if (c.voltage_pickup != 0) { voltage_pickup = c.voltage_pickup; }
            if (c.signal_b4_xfer != 0) { signal_b4_xfer = c.signal_b4_xfer; }
            if (c.system_voltage != 0) { system_voltage = c.system_voltage; }
            if (c.num_commands != 0) { num_commands = c.num_commands; }
            if (c.num_holidays != 0) { num_holidays = c.num_holidays; }
        }
    }
    public class Air_Fuel_config
    {
        public bool enable;
        public UInt16 PulseWidth;
        public UInt16 KpUp;
        public UInt16 KpDown;
        public UInt16 step;
        public void MergeWith(Air_Fuel_config c)
        {
            if (c.enable)
            {
                enable = c.enable;
                PulseWidth = c.PulseWidth;
                KpUp = c.KpUp;
                KpDown = c.KpDown;
                step = c.step;
            }
        }
    }
    public class Thermal_Protection
    {
        public bool enable;
        public int Max_Stator_Temp;
        public int Max_Rotor_Temp;
        public int Is_520;
        public void MergeWith(Thermal_Protection c)
        {
            enable = c.enable;
            Max_Stator_Temp = c.Max_Stator_Temp;
            Max_Rotor_Temp = c.Max_Rotor_Temp;
            Is_520 = c.Is_520;
        }
    }
    public class CANbusConfig
    {
        private UInt16 mProtocolBitFlags;
        [System.Xml.Serialization.XmlArray("Parameters")]
        [System.Xml.Serialization.XmlArrayItem("AnalogInputSource")]
        public byte[] Parameters;

        public static string[] _SPN_Strings =
        {
        "Built-In Analog Input",
        "SPN 92: Engine % Load at this Speed",
        "SPN 94: Fuel Delivery Pressure",
        "SPN 100: Oil Pressure",
        "SPN 102: Turbocharger Boost Pressure",
        "SPN 105: Intake Manifold 1 Temp",
        "SPN 110: Coolant Temperature",
        "SPN 158: Battery Voltage, Switched",
        "SPN 174: Fuel Temperature",
        "SPN 183: Fuel Rate",
        "SPN 190: Engine Speed",
        "SPN 247: Total Hours of Operation",
        "SPN 250: Total Fuel Used",
        "SPN 513: Actual Engine - % Torque",
        "SPN 514: Nominal Friction - % Torque",
        "SPN 515: Engine Desired Speed",
        "SPN 1172: Turbocharger 1 Inlet Temp"
        };
        public static string ParamToString(byte param)
        {
            if (param == 255)
            { return _SPN_Strings[0]; }
            if (param < (_SPN_Strings.Length - 1))
            { return _SPN_Strings[param + 1]; }
            return ("(unknown SPN index, " + param.ToString() + ")");
        }
        [System.Xml.Serialization.XmlElement("ProtocolBitFlags")]
        public UInt16 ProtocolBitFlags
        {
            get { return mProtocolBitFlags; }
            set { mProtocolBitFlags = (value == 0xFFFF) ? (UInt16)0 : value; }
        }
        public CANbusConfig()
        {
            ProtocolBitFlags = 0;
            Parameters = new byte[43];
            for (int i = 0; i<Parameters.Length; i++)
            { Parameters[i] = 255; }
        }
        public CANbusConfig(byte[] data)
        {
            ProtocolBitFlags = 0;
            Parameters = new byte[43];
            if (data.Length >= 2)
            {
                ProtocolBitFlags = (UInt16)((data[0]<<8) + data[1]);
            }
            for (int i=0;i<(Math.Min(Parameters.Length+2,data.Length)-2);i++)
            {
                Parameters[i] = data[i+2];
            }
            for (int i = Math.Max(0, Math.Min(Parameters.Length + 2, data.Length) - 2); i < Parameters.Length; i++)
            { Parameters[i] = 255; }
        }
        public byte[] ToByteArray()
        {
            byte[] data = new byte[2 + Parameters.Length];
            data[0] = (byte)((ProtocolBitFlags>>8) & 0xFF);
            data[1] = (byte)(ProtocolBitFlags & 0xFF);
            for (int i = 0; i<Parameters.Length; i++)
            { data[2 + i] = Parameters[i]; }
            return data;
        }
        public void MergeWith(CANbusConfig c)
        {
            ProtocolBitFlags = c.ProtocolBitFlags;
            Parameters = c.Parameters;
        }
    }
    public class Transfer_Switch
    {
        public exercise_t exercise;
        public ext_switch[] external_transfer_switch;
        public void MergeWith(Transfer_Switch c)
        {
            if (c.exercise.exercise_yes) { exercise = c.exercise; }
            if (c.external_transfer_switch != null && c.external_transfer_switch.Length > 0) { external_transfer_switch = c.external_transfer_switch; }
        }
    }
    public class clsHUIOConfig
    {
        private ushort mEnable;
        public ushort Enable
        {
            get { return mEnable; }
            set { mEnable = (value == 0xFFFF) ? (UInt16)0 : value; }
        }
        public void MergeWith(clsHUIOConfig c)
        {
            Enable = c.Enable;
        }
    }
    [System.Xml.Serialization.XmlRoot("Current_Firmware")]
    public class clsCurrent_Firmware
    {
        [System.Xml.Serialization.XmlArray("Firmware_Descriptor_Array")]
        [System.Xml.Serialization.XmlArrayItem("Firmware_Descriptor")]
        public Firmware_Descriptor[] Firmware_Descriptor_array;

        // Version 
        public static string Version_Info_for(String str)
        {
            try
            {
                if (instance == null)
                {
                    Load_Current_Firmware_Descriptors();
                }
                return (instance.Firmware_Descriptor_array[Index_of(str)].DCP_Version_Info.Trim());
            }
            catch
            {
            }

            return "";
        }

        // Firmware filename
        public static string Firmware_Filename_for(String str)
        {
            try
            {
                if (instance == null)
                {
                    Load_Current_Firmware_Descriptors();
                }
                return (instance.Firmware_Descriptor_array[Index_of(str)].DCP_Firmware_Filename);
            }
            catch
            {
            }

            return "";
        }
        private static int Index_of(String str)
        {
            int result = -1; // bad (typo?) string passed to us
            str = str.Trim().ToLower();
            if (instance == null)
            {
                Load_Current_Firmware_Descriptors();
            }
            if (result < 0)
            {
                // find using model input as SN e.g. LT10011
                for (int i = 0; i < instance.Firmware_Descriptor_array.Length; i++)
                {
                    String model_from_sn = clsGlobal.SafeString(instance.Firmware_Descriptor_array[i].Model_File).Trim().ToLower();
                    if (model_from_sn.Length > 0 && model_from_sn.CompareTo(str.Substring(0, Math.Min(str.Length, model_from_sn.Length))) == 0)
                    {
                        result = i;
                        break;
                    }
                }
            }
            if (result < 0)
            {
                // find using filename input e.g. LT10011.dcp or LT10011
                for (int i = 0; i < instance.Firmware_Descriptor_array.Length; i++)
                {
                    if (instance.Firmware_Descriptor_array[i].DCP_Firmware_Filename.Trim().ToLower().CompareTo(str) == 0)
                    {
                        result = i;
                        break;
                    }
                }
            }
            if (result < 0)
            {
                // find using alternate model number e.g. LT10109
                for (int i = 0; i < instance.Firmware_Descriptor_array.Length; i++)
                {
                    if (instance.Firmware_Descriptor_array[i].Panel_Type.Trim().ToLower().CompareTo(str) == 0)
                    {
                        result = i;
                        break;
                    }
                }
            }
            if (result < 0)
            {
                throw (new Exception("\"" + str + "\" not found in Current_Firmware file."));
            }
            return (result);
        }
        private static void Load_Current_Firmware_Descriptors()
        {
            String Firmware_XML = System.IO.Path.Combine(clsGlobal.CommandLine.Path, "firmware", "Current_Firmware.xml");
            try
            {
                System.IO.FileStream Firmware_reader = new System.IO.FileStream(Firmware_XML, System.IO.FileMode.Open, System.IO.FileAccess.Read);
                System.Xml.Serialization.XmlSerializer Firmware_reader_serializer = new System.Xml.Serialization.XmlSerializer(
                            typeof(clsCurrent_Firmware), new System.Xml.Serialization.XmlRootAttribute("Current_Firmware"));
                instance = (clsCurrent_Firmware)(Firmware_reader_serializer.Deserialize(Firmware_reader));
                Firmware_reader.Close();
            }
            catch (Exception e)
            {
                clsGlobal.Tools.Display_err(e.ToString(), "Configurations");
            }
        }
        private static clsCurrent_Firmware instance = null;
        public static String File_Basename(String fullpath)
        {
            try
            {
                String[] tempStringArray = fullpath.Split(new Char[] { '/', '\\', ':' });
                return (tempStringArray[tempStringArray.GetUpperBound(0)].Trim());
            }
            catch
            {
                return ("");
            }
        }
    }
    public class Firmware_Descriptor
    {
        public String Panel_Type;
        public String DCP_Version_Info;
        public String DCP_Firmware_Filename;
        public String Model_File;
    }
}
