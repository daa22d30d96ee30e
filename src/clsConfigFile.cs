/*
 * Defines the XML shape of a controller configuration file for XmlSerializer. The attributes map
 * each public field to an element or to a wrapped array of items. MergeWith overlays a second
 * configuration onto this one, treating empty strings, null or empty arrays and zero numbers in
 * the source as "not present". Nested sections are created on demand and merged field by field
 * through their own MergeWith, while arrays are replaced as a whole.
 */
using System;
using System.Xml.Serialization;
using System.Collections;
using System.Windows.Forms;

namespace Calveria
{
    /// <summary>
    /// Root element of the serialized file is "Configurations".
    /// </summary>
    [XmlRootAttribute("Configurations")]
    public class clsConfig_file
    {

        /// <summary>
        /// Static, so XmlSerializer does not write it. Only the instance field XML_File_Version
        /// appears in the file.
        /// </summary>
        public static uint _XML_FILE_VERSION = 1;    //目前XML格式版本
        [XmlElementAttribute("Serial_Number", typeof(String))]
        public string serial_no;
        [XmlElementAttribute("File_Description", typeof(String))]
        public string file_desc;
        [XmlElementAttribute("CalveRia_Version", typeof(String))]
        public string CalveRia_Version;
        [XmlElementAttribute("XML_File_Version", typeof(uint))]
        public UInt32 XML_File_Version;
        [XmlElementAttribute("DCP_Version_Info", typeof(String))]
        public string DCP_Version_Info;
        [XmlElementAttribute("DCP_Firmware_Filename", typeof(String))]
        public string DCP_Firmware_Filename;
        [XmlElementAttribute("DCP_UUID_Info", typeof(String))]
        public string DCP_UUID_Info;
        /// <summary>
        /// XmlArray names the wrapper element and XmlArrayItem names each child. For example, two
        /// entries serialize as a DCP_Include_array element holding two DCP_Include_file elements.
        /// </summary>
        [XmlArray("DCP_Include_array"), XmlArrayItem("DCP_Include_file", typeof(string))]
        public System.Collections.ArrayList DCP_Include_array;
        [XmlArrayItem("Analog_Channels"), XmlArray("Analog_Input_Channels")]
        public AI_config[] AI_config_array;
        [XmlArray("Digital_Input_Channels"), XmlArrayItem("Digital_Inputs")]
        public DI_config[] DI_config_array;
        [XmlArray("Digital_Outputs"),XmlArrayItem("Output_Functions")]
        public DO_config[] DO_config_array;
        [XmlElementAttribute("Engine", typeof(engine_config))]
        public engine_config eng_config;
        [XmlElementAttribute("Generator", typeof(generator_config))]
        public generator_config gen_config;
        [XmlElementAttribute("Governor", typeof(governor_config))]
        public governor_config gov_config;
        [XmlElementAttribute("Voltage_regulator", typeof(regulator_config))]
        public regulator_config avr_config;
        [XmlArrayItem("Comm_Ports"), XmlArray("Comm_Port_Settings")]
        public clsport_cfg[] port_cfg;
        [XmlArray("Dialout_Numbers"), XmlArrayItem("Dialout_Number", typeof(string))]
        public string[] dialout_number;
        /// <summary>
        /// No attribute, so the serializer uses the field name as the wrapper element and its
        /// default item naming.
        /// </summary>
        public Maintenance_settings[] Maintenance;
        [XmlElementAttribute("Bifuel_settings", typeof(bifuel_config))]
        public bifuel_config bifuel_settings;
        [XmlArray("Power_Manager_Gens"), XmlArrayItem("Gen_Settings")]
        public PM_Gen_config[] PM_gen_config;
        [XmlArray("Power_Manager_Commands"), XmlArrayItem("Command_Settings")]
        public PM_Command_config[] PM_com_config;
        [XmlArray("Power_Manager_Holidays"), XmlArrayItem("Holiday_Settings")]
        public PM_Holiday_config[] PM_holi_config;
        [XmlElementAttribute("Power_Manager_System_Settings", typeof(PM_Gen_Sys_config))]
        public PM_Gen_Sys_config pm_sys_config;
        /// <summary>
        /// Only the item name is given, so the wrapper element takes the field name load_shed_set.
        /// The same applies to ats_load below.
        /// </summary>
        [XmlArrayItem("Power_Manager_System_load_shed_set")]
        public UInt16[] load_shed_set;
        [XmlArrayItem("Power_Manager_System_ats_load")]
        public UInt16[] ats_load;
        [XmlElementAttribute("PM_Gen_Sys_extra", typeof(PM_Gen_Sys_extra))]
        public PM_Gen_Sys_extra IC_plus;
        /// <summary>
        /// 255 is the initializer value and serves as the merge sentinel: MergeWith copies this
        /// field only when the source holds anything other than 255.
        /// </summary>
        public UInt16 governor_soft_start_timer = 255;
        [XmlElementAttribute("Air_Fuel_Settings")]
        public Air_Fuel_config Air_Fuel;
        [XmlElementAttribute("Thermal_Protection")]
        public Thermal_Protection I2T;
        [XmlElementAttribute("Transfer_Switch")]
        public Transfer_Switch Xfer;
        /// <summary>
        /// XmlElementAttribute on an array writes each value as a repeated AlarmLog_par_ChID
        /// element with no wrapper element.
        /// </summary>
        [XmlElementAttribute("AlarmLog_par_ChID")]
        public UInt16[] AlarmLog_par_ChID;
        [XmlElementAttribute("EventLog_par_ChID")]
        public UInt16[] EventLog_par_ChID;
        [XmlElementAttribute("CANbusConfig")]
        public CANbusConfig CANbus;
        [XmlElementAttribute("HUIOConfig")]    //HUIOConfig-225
        public clsHUIOConfig HUIO;
        /// <summary>
        /// Overlays values from c onto this instance and returns at once if c is null. Strings are
        /// copied when their SafeString form is non-empty, and arrays are copied by reference when
        /// non-null and non-empty, so both objects then share the same array. Nested sections in c
        /// are merged into this object's section, which is created first if missing.
        /// CalveRia_Version, XML_File_Version and DCP_Include_array are not touched.
        /// </summary>
        public void MergeWith(clsConfig_file c)
        {
            if (c == null) return;
            if (clsGlobal.SafeString(c.serial_no).Length > 0) this.serial_no = c.serial_no;
            if (clsGlobal.SafeString(c.file_desc).Length > 0) this.file_desc = c.file_desc;
            if (clsGlobal.SafeString(c.DCP_Version_Info).Length > 0) this.DCP_Version_Info = c.DCP_Version_Info;
            if (clsGlobal.SafeString(c.DCP_Firmware_Filename).Length > 0) this.DCP_Firmware_Filename = c.DCP_Firmware_Filename;
            // Cleared on every merge, regardless of what either object held.
            this.DCP_UUID_Info = "";
            if (c.AI_config_array != null && c.AI_config_array.Length > 0) this.AI_config_array = c.AI_config_array;
            if (c.DI_config_array != null && c.DI_config_array.Length > 0) this.DI_config_array = c.DI_config_array;
            if (c.DO_config_array != null && c.DO_config_array.Length > 0) this.DO_config_array = c.DO_config_array;
            // Creating the target before calling its MergeWith means a section present only in c
            // is built from c's non-zero fields, with zeros elsewhere.
            if (c.eng_config != null && this.eng_config == null) this.eng_config = new engine_config();
            if (c.eng_config != null) this.eng_config.MergeWith(c.eng_config);
            if (c.gen_config != null && this.gen_config == null) this.gen_config = new generator_config();
            if (c.gen_config != null) this.gen_config.MergeWith(c.gen_config);
            if (c.gov_config != null && this.gov_config == null) this.gov_config = new governor_config();
            if (c.gov_config != null) this.gov_config.MergeWith(c.gov_config);
            if (c.avr_config != null && this.avr_config == null) this.avr_config = new regulator_config();
            if (c.avr_config != null) this.avr_config.MergeWith(c.avr_config);
            if (c.port_cfg != null && c.port_cfg.Length > 0) this.port_cfg = c.port_cfg;
            if (c.dialout_number != null && c.dialout_number.Length > 0) this.dialout_number = c.dialout_number;
            if (c.Maintenance != null && c.Maintenance.Length > 0) this.Maintenance = c.Maintenance;
            if (c.bifuel_settings != null && this.bifuel_settings == null) this.bifuel_settings = new bifuel_config();
            if (c.bifuel_settings != null) this.bifuel_settings.MergeWith(c.bifuel_settings);
            if (c.PM_gen_config != null && c.PM_gen_config.Length > 0) this.PM_gen_config = c.PM_gen_config;
            if (c.PM_com_config != null && c.PM_com_config.Length > 0) this.PM_com_config = c.PM_com_config;
            if (c.PM_holi_config != null && c.PM_holi_config.Length > 0) this.PM_holi_config = c.PM_holi_config;
            if (c.pm_sys_config != null && this.pm_sys_config == null) this.pm_sys_config = new PM_Gen_Sys_config();
            if (c.pm_sys_config != null) this.pm_sys_config.MergeWith(c.pm_sys_config);
            if (c.load_shed_set != null && c.load_shed_set.Length > 0) this.load_shed_set = c.load_shed_set;
            if (c.ats_load != null && c.ats_load.Length > 0) this.ats_load = c.ats_load;
            if (c.IC_plus != null && this.IC_plus == null) this.IC_plus = new PM_Gen_Sys_extra();
            if (c.IC_plus != null) this.IC_plus.MergeWith(c.IC_plus);
            // Uses 255, not zero, as "not set". For example, a source value of 0 overwrites this
            // field, but 255 leaves it unchanged.
            if (c.governor_soft_start_timer != 255) this.governor_soft_start_timer = c.governor_soft_start_timer;
            if (c.Air_Fuel != null && this.Air_Fuel == null) this.Air_Fuel = new Air_Fuel_config();
            if (c.Air_Fuel != null) this.Air_Fuel.MergeWith(c.Air_Fuel);
            if (c.I2T != null && this.I2T == null) this.I2T = new Thermal_Protection();
            if (c.I2T != null) this.I2T.MergeWith(c.I2T);
            if (c.Xfer != null && this.Xfer == null) this.Xfer = new Transfer_Switch();
            if (c.Xfer != null) this.Xfer.MergeWith(c.Xfer);
            // Only null is checked here, so an empty array in c replaces this object's array.
            if (c.AlarmLog_par_ChID != null) this.AlarmLog_par_ChID = c.AlarmLog_par_ChID;
            if (c.EventLog_par_ChID != null) this.EventLog_par_ChID = c.EventLog_par_ChID;

            // Unlike the sections above, CANbus and HUIO are always created even when c has none,
            // so after a merge they are never null.
            if (this.CANbus == null) this.CANbus = new CANbusConfig();    //CANbusConfig-222
            if (c.CANbus != null) this.CANbus.MergeWith(c.CANbus);            
            if (this.HUIO == null) this.HUIO = new clsHUIOConfig();    //HUIOConfig-225
            if (c.HUIO != null) this.HUIO.MergeWith(c.HUIO);
        }
    }

    /// <summary>
    /// Plain serialized record for one analog input channel. Each public field becomes a child
    /// element named after the field.
    /// </summary>
    public class AI_config
    {
        public Int16 ChannelID;
        public String DisplayText;
        public String Units;
        public Int16 EventSetpoint;
        public Int16 Coefficients1;
        public Int16 Coefficients2;
        public Int16 Coefficients3;
        public Int16 Calibration;
        public Int16 Scaling;
        public UInt16 DelayTimeGT;
        public UInt16 DelayTimeLT;
        public Int16 SetptGT1;
        public Int16 SetptLT1;
        public Int16 SetptGT2;
        public Int16 SetptLT2;
        public Int16 Hysteresis;
        public byte SetptType;
        public byte Function;
        public byte AnalogAssign;
        public byte OpetionModes;
        public byte OpetionETLSCDS;
        public byte Delay_spec;
    }

    /// <summary>
    /// Serialized record for one digital input channel.
    /// </summary>
    public class DI_config
    {
        public Int16 ChannelID;
        public String DisplayText;
        public UInt16 DelayTimeGT;
        public UInt16 DelayTimeLT;
        public byte OpetionModes;
        public byte OpetionETLSCDS;
    }

    /// <summary>
    /// Serialized record for one digital output, with OutputAssign as its only extra field beyond
    /// those in DI_config.
    /// </summary>
    public class DO_config
    {
        public Int16 ChannelID;
        public String DisplayText;
        public UInt16 DelayTimeGT;
        public UInt16 DelayTimeLT;
        public byte OpetionModes;
        public byte OpetionETLSCDS;
        public byte OutputAssign;
    }

    public class engine_config
    {
        /// <summary>
        /// Each element spelling is bound to its own field, the spaced name to the _old field and
        /// the underscored name to the other. MergeWith carries both over independently, and
        /// nothing here copies an _old value into its counterpart.
        /// </summary>
        [XmlElementAttribute("Transfer enable")]
        public UInt16 transfer_en_old;
        [XmlElementAttribute("Transfer_enable")]
        public UInt16 transfer_en;
        [XmlElementAttribute("Preheat enable")]
        public UInt16 preheat_en_old;
        [XmlElementAttribute("Preheat_enable")]
        public UInt16 preheat_en;
        [XmlElementAttribute("Preheat time")]
        public UInt16 preheat_time_old;
        [XmlElementAttribute("Preheat_time")]
        public UInt16 preheat_time;
        public UInt16 RPM_Started;
        public UInt16 Start_Time;
        public UInt16 Hold_Off_Time;
        public UInt16 Warm_Time;
        public UInt16 Cool_Time;
        public UInt16 Pause_Time;
        public UInt16 Start_Attempts;
        public UInt16 Load_Accept_Frequency;
        public UInt16 Load_Accept_Voltage;

        /// <summary>
        /// Copies each non-zero field of c and leaves the rest untouched, so a genuine zero in c
        /// cannot clear a value. For example, with this.Start_Time 10 and c.Start_Time 0, the
        /// result stays 10. c must not be null, and clsConfig_file.MergeWith checks that before
        /// calling.
        /// </summary>
        public void MergeWith(engine_config c)
        {
            if (c.transfer_en_old != 0) this.transfer_en_old = c.transfer_en_old;
            if (c.transfer_en != 0) this.transfer_en = c.transfer_en;
            if (c.preheat_en_old != 0) this.preheat_en_old = c.preheat_en_old;
            if (c.preheat_en != 0) this.preheat_en = c.preheat_en;
            if (c.preheat_time_old != 0) this.preheat_time_old = c.preheat_time_old;
            if (c.preheat_time != 0) this.preheat_time = c.preheat_time;
            if (c.RPM_Started != 0) this.RPM_Started = c.RPM_Started ;
            if (c.Start_Time != 0) this.Start_Time = c.Start_Time;
            if (c.Hold_Off_Time != 0) this.Hold_Off_Time = c.Hold_Off_Time;
            if (c.Warm_Time != 0) this.Warm_Time = c.Warm_Time;
            if (c.Cool_Time != 0) this.Cool_Time = c.Cool_Time;
            if (c.Pause_Time != 0) this.Pause_Time = c.Pause_Time;
            if (c.Start_Attempts != 0) this.Start_Attempts = c.Start_Attempts;
            if (c.Load_Accept_Frequency != 0) this.Load_Accept_Frequency = c.Load_Accept_Frequency;
            if (c.Load_Accept_Voltage != 0) this.Load_Accept_Voltage = c.Load_Accept_Voltage;
        }
    }

    public class generator_config
    {
        public UInt16 RPM1_Num_Flywheel_Teeth;
        public UInt16 RPM2_Num_Flywheel_Teeth;
        public UInt16 RPM3_Num_Flywheel_Teeth;
        public UInt16 UTIL_CT_Ratio;
        public UInt16 GEN_CT_Ratio;
        public byte UTIL_Phase_to_Neutral;
        public byte GEN_Phase_to_Neutral;
        public byte Phase;
        public UInt16 Target_RPM;
        public UInt16 Lowspeed_RPM;


        /// <summary>
        /// Same zero-means-absent rule as engine_config.MergeWith. For example, c.Phase 0 keeps the
        /// current Phase, while c.Phase 3 replaces it.
        /// </summary>
        public void MergeWith(generator_config c)
        {
            if (c.RPM1_Num_Flywheel_Teeth != 0) this.RPM1_Num_Flywheel_Teeth = c.RPM1_Num_Flywheel_Teeth;
            if (c.RPM2_Num_Flywheel_Teeth != 0) this.RPM2_Num_Flywheel_Teeth = c.RPM2_Num_Flywheel_Teeth;
            if (c.RPM3_Num_Flywheel_Teeth != 0) this.RPM3_Num_Flywheel_Teeth = c.RPM3_Num_Flywheel_Teeth;
            if (c.UTIL_CT_Ratio != 0) this.UTIL_CT_Ratio = c.UTIL_CT_Ratio;
            if (c.GEN_CT_Ratio != 0) this.GEN_CT_Ratio = c.GEN_CT_Ratio;
            if (c.UTIL_Phase_to_Neutral != 0) this.UTIL_Phase_to_Neutral = c.UTIL_Phase_to_Neutral;
            if (c.GEN_Phase_to_Neutral != 0) this.GEN_Phase_to_Neutral = c.GEN_Phase_to_Neutral;
            if (c.Phase != 0) this.Phase = c.Phase;
            if (c.Target_RPM != 0) this.Target_RPM = c.Target_RPM;
            if (c.Lowspeed_RPM != 0) this.Lowspeed_RPM = c.Lowspeed_RPM;
        }
    }

    public class bifuel_config
    {
        public UInt16 Gas_Controller_P_Gain;
        public UInt16 Gas_Controller_I_Gain;
        public UInt16 Gas_Controller_D_Gain;
        public UInt16 Gas_Set_Point;
        public byte Engine_Type;
        public byte Auto_Gas_Control;

        /// <summary>
        /// Same rule for the gas controller settings: only non-zero gains, set point and flags from
        /// c overwrite this object's values.
        /// </summary>
        public void MergeWith(bifuel_config c)
        {
            if (c.Gas_Controller_P_Gain != 0) this.Gas_Controller_P_Gain = c.Gas_Controller_P_Gain;
            if (c.Gas_Controller_I_Gain != 0) this.Gas_Controller_I_Gain = c.Gas_Controller_I_Gain;
            if (c.Gas_Controller_D_Gain != 0) this.Gas_Controller_D_Gain = c.Gas_Controller_D_Gain;
            if (c.Gas_Set_Point != 0) this.Gas_Set_Point = c.Gas_Set_Point;
            if (c.Engine_Type != 0) this.Engine_Type = c.Engine_Type;
            if (c.Auto_Gas_Control != 0) this.Auto_Gas_Control = c.Auto_Gas_Control;
        }
    }
}
