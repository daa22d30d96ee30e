/*
 * Holds the tool's connection settings as static values that are persisted to a per-user XML file
 * under the local application data folder. Every property getter and setter first calls
 * Initialize, so the first access of any property loads the file. Loading starts from built-in
 * defaults, which an optional legacy file in the executable folder can override. Each setter
 * records whether the value actually changed, and Synchronize then rewrites the whole file only in
 * that case.
 */
using System;
using System.Data;

namespace Calveria
{
    public class clsAppSettings
    {
        /// <summary>
        /// Per-user settings file. Read_AppSettings loads it by column name, and Write_AppSettings
        /// overwrites it with a single row.
        /// </summary>
        public static string AppSettings_FullPath = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "CalveRia-DCP_AppSettings.xml");
        /// <summary>
        /// m_Initialized guards the one-time load. m_Changed is set by each setter and cleared by
        /// Synchronize, so it only reflects the most recent assignment.
        /// </summary>
        static bool m_Initialized = false, m_Changed = false;
        // Data
        private static byte m_Serial_Port;		// Serial Port
        private static byte m_Modem_Port;		// Modem Port
        private static string m_Serial_Speed;		// Serial Speed
        private static string m_Modem_Speed;        // Modem Speed
        private static byte m_Connect_Type;		// Connect_Type
        private static string m_Modem_SetString;	// Modem Settings
        private static string m_Config_Name;		// Config Name
        private static string m_Path;				// Path
        private static string m_Serial_Number;      // Service Tool Number
        /// <summary>
        /// Public, unlike the other fields: writing it directly skips the change check and the file
        /// write that the Last_Con_Site property performs.
        /// </summary>
        public static string m_Last_Con_Site;

        /// <summary>
        /// Private constructor, so all access goes through the static members.
        /// </summary>
        private clsAppSettings()
        {
        }

        public static byte Serial_Port
        {
            get { Initialize(); return m_Serial_Port; }
            set
            {
                Initialize();
                // Byte values are compared by value, so assigning the current value leaves
                // m_Changed false and no file write follows.
                if (m_Serial_Port != value) m_Changed = true; else m_Changed = false;
                m_Serial_Port = value;
                // Called after the assignment so that the value written to disk is the new one.
                Synchronize();
            }
        }

        public static byte Modem_Port
        {
            get { Initialize(); return m_Modem_Port; }
            set
            {
                Initialize();
                if (m_Modem_Port != value) m_Changed = true; else m_Changed = false;
                m_Modem_Port = value;
                Synchronize();
            }
        }

        public static string Serial_Speed
        {
            get { Initialize(); return m_Serial_Speed; }
            set
            {
                Initialize();
                // Ordinal-style comparison through CompareTo. A result of 0 means the text is
                // identical, and in that case Synchronize skips the write.
                if (m_Serial_Speed.CompareTo(value) != 0) m_Changed = true; else m_Changed = false;
                m_Serial_Speed = value;
                Synchronize();
            }
        }

        public static string Modem_Speed
        {
            get { Initialize(); return m_Modem_Speed; }
            set
            {
                Initialize();
                if (m_Modem_Speed.CompareTo(value) != 0) m_Changed = true; else m_Changed = false;
                m_Modem_Speed = value;
                Synchronize();
            }
        }


        public static byte Connect_Type
        {
            get { Initialize(); return m_Connect_Type; }
            set
            {
                Initialize();
                if (m_Connect_Type != value) m_Changed = true; else m_Changed = false;
                m_Connect_Type = value;
                Synchronize();
            }
        }

        public static string Modem_SetString
        {
            get { Initialize(); return m_Modem_SetString; }
            set
            {
                Initialize();
                if (m_Modem_SetString.CompareTo(value) != 0) m_Changed = true; else m_Changed = false;
                m_Modem_SetString = value;
                Synchronize();
            }
        }


        public static string Config_Name
        {
            get { Initialize(); return m_Config_Name; }
            set
            {
                Initialize();
                if (m_Config_Name.CompareTo(value) != 0) m_Changed = true; else m_Changed = false;
                m_Config_Name = value;
                Synchronize();
            }
        }

        public static string Path
        {
            get { Initialize(); return m_Path; }
            set
            {
                Initialize();
                if (m_Path.CompareTo(value) != 0) m_Changed = true; else m_Changed = false;
                m_Path = value;
                Synchronize();
            }
        }

        public static string Serial_Number
        {
            get { Initialize(); return m_Serial_Number; }
            set
            {
                Initialize();
                if (m_Serial_Number.CompareTo(value) != 0) m_Changed = true; else m_Changed = false;
                m_Serial_Number = value;
                Synchronize();
            }
        }

        public static string Last_Con_Site
        {
            get { Initialize(); return m_Last_Con_Site; }
            set
            {
                Initialize();
                // The value persists under the column name Last_Connect_Site, which differs from
                // this property's name.
                if (m_Last_Con_Site.CompareTo(value) != 0) m_Changed = true; else m_Changed = false;
                m_Last_Con_Site = value;
                Synchronize();
            }
        }

        /// <summary>
        /// Loads the settings only on the first call. The flag is set afterwards whether the load
        /// succeeded or fell back to defaults.
        /// </summary>
        private static void Initialize()
        {
            if (m_Initialized == false)
            {
                Read_AppSettings();
            }

            m_Initialized = true;
        }

        /// <summary>
        /// Writes the file only when the preceding setter saw a different value, then clears the
        /// flag for the next setter.
        /// </summary>
        private static void Synchronize()
        {
            if (m_Changed)
            {
                Write_AppSettings();
            }

            m_Changed = false;
        }

        /// <summary>
        /// Fills every field from defaults, then overwrites them from the per-user file. Any
        /// failure removes the file and writes a fresh one from the current field values.
        /// </summary>
        private static void Read_AppSettings()
        {
            // Defaults go first so that fields not reached before an exception still hold a usable
            // value.
            Set_Defaults();

            try
            {
                //read from xml
                DataSet dataSet_Settings = new DataSet();
                dataSet_Settings.ReadXml(AppSettings_FullPath);

                // Only the first row of the first table is used. An empty file or table throws
                // here and takes the catch path.
                DataRow dataRow_NetworkSettings = dataSet_Settings.Tables[0].Rows[0];

                // byte.Parse throws on text outside 0..255 or on a missing value. Fields already
                // assigned keep what was read, and the later ones keep their defaults.
                m_Serial_Port = byte.Parse(dataRow_NetworkSettings["Serial_Port"].ToString());
                m_Modem_Port = byte.Parse(dataRow_NetworkSettings["Modem_Port"].ToString());
                m_Serial_Speed = dataRow_NetworkSettings["Serial_Speed"].ToString();
                m_Modem_Speed = dataRow_NetworkSettings["Modem_Speed"].ToString();
                m_Connect_Type = byte.Parse(dataRow_NetworkSettings["Connect_Type"].ToString());
                m_Modem_SetString = dataRow_NetworkSettings["Modem_SetString"].ToString();
                m_Config_Name = dataRow_NetworkSettings["Config_Name"].ToString();
                m_Path = dataRow_NetworkSettings["Path"].ToString();
                m_Serial_Number = dataRow_NetworkSettings["Serial_Number"].ToString();
                m_Last_Con_Site = dataRow_NetworkSettings["Last_Connect_Site"].ToString();

                dataSet_Settings.Dispose();
            }
            catch
            {
                // Reached for any exception: missing file, missing column or bad number. Deleting
                // the file before rewriting it leaves a file in the current schema.
                if (System.IO.File.Exists(AppSettings_FullPath))
                {
                    System.IO.File.Delete(AppSettings_FullPath);
                }

                // Persists the mix of read and default values, so the next start reads cleanly.
                Write_AppSettings();
            }
        }

        /// <summary>
        /// Builds a one-table, one-row DataSet from the fields and saves it with its schema.
        /// WriteSchema keeps the byte column types, so they are typed again when the file is read
        /// back.
        /// </summary>
        private static void Write_AppSettings()
        {
            DataSet dataSet_Settings = new DataSet();
            DataTable dataTable_Settings = new DataTable("AppSettings");

            // The column order must match the order of the values in newObject, because Rows.Add
            // fills the columns positionally.
            dataTable_Settings.Columns.Add("Serial_Port", Type.GetType("System.Byte"));
            dataTable_Settings.Columns.Add("Modem_Port", Type.GetType("System.Byte"));
            dataTable_Settings.Columns.Add("Serial_Speed", Type.GetType("System.String"));
            dataTable_Settings.Columns.Add("Modem_Speed", Type.GetType("System.String"));
            dataTable_Settings.Columns.Add("Connect_Type", Type.GetType("System.Byte"));
            dataTable_Settings.Columns.Add("Modem_SetString", Type.GetType("System.String"));
            dataTable_Settings.Columns.Add("Config_Name", Type.GetType("System.String"));
            dataTable_Settings.Columns.Add("Path", Type.GetType("System.String"));
            dataTable_Settings.Columns.Add("Serial_Number", Type.GetType("System.String"));
            dataTable_Settings.Columns.Add("Last_Connect_Site", Type.GetType("System.String"));

            // Same order as the columns above. For example, the third value, m_Serial_Speed, lands
            // in Serial_Speed.
            object[] newObject = { m_Serial_Port, m_Modem_Port, m_Serial_Speed, m_Modem_Speed, m_Connect_Type, m_Modem_SetString, m_Config_Name, m_Path, m_Serial_Number, m_Last_Con_Site };
            dataTable_Settings.Rows.Add(newObject);

            dataSet_Settings.Tables.Add(dataTable_Settings);

            try
            {
                //write to xml
                dataSet_Settings.WriteXml(AppSettings_FullPath, System.Data.XmlWriteMode.WriteSchema);
            }
            catch (Exception exception)
            {
                // A failed write is only reported to the user. The in-memory values stay set, and
                // the caller continues without an exception.
                System.Windows.Forms.MessageBox.Show("Couldn't write application settings file, \"" + AppSettings_FullPath + "\".\r\n(" + exception.Message + ")", "Error writing AppSettings", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
            }

            dataSet_Settings.Dispose();
        }

        /// <summary>
        /// Sets hard-coded defaults and lets AppSetting.xml next to the executable override the
        /// first six of them. It also triggers port detection and replaces a zero serial port with
        /// 1 and a zero modem port with 3.
        /// </summary>
        private static void Set_Defaults()
        {
            // Plain concatenation, so the result depends on AppexePath already ending in a
            // separator.
            string m_xml_file_name = clsGlobal.AppexePath + "AppSetting.xml";
            m_Serial_Port = 1;
            m_Modem_Port = 3;
            // Default speeds are picked from clsGlobal.Baudrate_str by index (3 for serial, 7 for
            // modem).
            m_Serial_Speed = clsGlobal.Baudrate_str[3];
            m_Modem_Speed = clsGlobal.Baudrate_str[7];
            m_Connect_Type = 1;
            m_Modem_SetString = "AT&FE0Q0V1B0S0=2";
            m_Config_Name = "";
            m_Path = "";
            m_Serial_Number = "";
            m_Last_Con_Site = "0";

            // Read errors in this optional file are swallowed, so whatever was assigned before the
            // failure stays and the rest remain defaults.
            if (System.IO.File.Exists(m_xml_file_name))
            {
                try
                {
                    //read from xml
                    DataSet dataSet_Settings = new DataSet();
                    dataSet_Settings.ReadXml(m_xml_file_name);

                    DataRow dataRow_NetworkSettings = dataSet_Settings.Tables[0].Rows[0];

                    // Read by column position, not by name: columns 0 to 5 must be in the same
                    // order as the per-user file's first six columns.
                    m_Serial_Port = byte.Parse(dataRow_NetworkSettings[0].ToString());
                    m_Modem_Port = byte.Parse(dataRow_NetworkSettings[1].ToString());
                    m_Serial_Speed = dataRow_NetworkSettings[2].ToString();
                    m_Modem_Speed = dataRow_NetworkSettings[3].ToString();
                    m_Connect_Type = byte.Parse(dataRow_NetworkSettings[4].ToString());
                    m_Modem_SetString = dataRow_NetworkSettings[5].ToString();

                    dataSet_Settings.Dispose();
                }
                catch
                {

                }
            }



            // Runs on every load, after the defaults are set, and adjusts clsPort's static port
            // numbers rather than this class's fields.
            clsPort my_port = new clsPort();
            my_port.Detect_modem_port();
            if (clsPort.current_serial_port == 0)
                clsPort.current_serial_port = 1;

            if (clsPort.current_modem_port == 0)
                clsPort.current_modem_port = 3;

        }
    }
}
