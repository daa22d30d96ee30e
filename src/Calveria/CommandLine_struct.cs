/*
 * Parses command-line arguments into a path, serial number, config and firmware names, a transfer
 * flag and loose file names. When only a serial number is given, it also looks up a configuration
 * template from order CSV files and template files under a base directory. ParseArgs resets every
 * option, consumes flags and their values, then either restores the values stored by old_info
 * (when -t is present) or calls SearchSerial. SearchSerial tries the current Path first and falls
 * back to DefaultPath. The lookup takes the latest order record for the serial, then picks a
 * template whose name fits that record's pattern and type code.
 */
using System;
using System.Collections;
using System.IO;
using System.Windows.Forms;

namespace Calveria
{
    struct CommandLine_struct
    {
        private string opt_Path;
        private string opt_SerialNumber;
        private string opt_ConfigName;
        private string opt_FirmwareName;
        private bool opt_Transfer;
        private ArrayList opt_FileList;

        /// <summary>
        /// Set by old_info and restored by ParseArgs when -t is given; ParseArgs never clears them,
        /// so old_info must be called before ParseArgs for the restore to carry values.
        /// </summary>
        private string old_ConfigName;
        private string old_Path;
        private string old_SerialNumber;
        public void old_info(string configname, string path, string serialnumber) { old_ConfigName = clsGlobal.SafeString(configname); old_Path = clsGlobal.SafeString(path); old_SerialNumber = clsGlobal.SafeString(serialnumber); }

        public string Path { get { return clsGlobal.SafeString(opt_Path); } set { opt_Path = clsGlobal.SafeString(value); } }
        public string SerialNumber { get { return clsGlobal.SafeString(opt_SerialNumber); } set { opt_SerialNumber = clsGlobal.SafeString(value); } }
        public string ConfigName { get { return clsGlobal.SafeString(opt_ConfigName); } set { opt_ConfigName = clsGlobal.SafeString(value); } }
        public string FirmwareName { get { return clsGlobal.SafeString(opt_FirmwareName); } set { opt_FirmwareName = clsGlobal.SafeString(value); } }
        public bool Transfer { get { return opt_Transfer; } set { opt_Transfer = value; } }
        /// <summary>
        /// Creates the list on first read, since a default struct holds a null list.
        /// </summary>
        public ArrayList FileList { get { if (opt_FileList == null) opt_FileList = new ArrayList(); return opt_FileList; } set { opt_FileList = value; } }

        /// <summary>
        /// True when any of the four text options is non-empty; Transfer and FileList are not
        /// counted.
        /// </summary>
        public bool HasSerialOrPathParams { get { return (Path.Length > 0 || SerialNumber.Length > 0 || ConfigName.Length > 0 || FirmwareName.Length > 0); } }

        public string DefaultPath { get { return @"\\fileserver.example\pmdcp"; } }
        public void SearchSerial()
        {
            string fwname, cfgname;

            // If the lookup fails, Path is replaced by DefaultPath and the lookup runs again
            // there; the second result is assigned whatever it is, empty strings when it also
            // fails.
            if (Get_Firmware_Config_from_Serial(Path, SerialNumber, out fwname, out cfgname))
            {
                FirmwareName = fwname;
                ConfigName = cfgname;
                return;
            }

            Path = DefaultPath;
            Get_Firmware_Config_from_Serial(DefaultPath, SerialNumber, out fwname, out cfgname);
            FirmwareName = fwname;
            ConfigName = cfgname;
        }

        public void ParseArgs(string[] args)
        {
            // Resets every option so a repeated call keeps nothing from earlier arguments.
            opt_Path = "";
            opt_SerialNumber = "";
            opt_ConfigName = "";
            opt_FirmwareName = "";
            opt_Transfer = false;
            opt_FileList = new ArrayList();

            int i = 0;
            while (i < args.Length)
            {
                // An argument whose trimmed first char is '-' is an option; anything else becomes
                // a file list entry.
                if (args[i].Trim().ToCharArray()[0] == '-') // option
                {
                    // Every option except -t needs a following value; when it is the last argument
                    // it is reported and skipped. E.g. args {"-s"}: Length 1 < 0+2, so i becomes 1
                    // and the loop ends.
                    if (args[i].Trim() != "-t" && args.Length < i + 2) { Console.WriteLine("Incomplete option, \"" + args[i] + "\"."); i += 1; continue; }
                    switch (args[i].Trim())
                    {
                        case "-p": opt_Path = args[i + 1].Trim(); i += 2; break;
                        case "-s": opt_SerialNumber = args[i + 1].Trim(); i += 2; break;
                        case "-c": opt_ConfigName = args[i + 1].Trim(); i += 2; break;
                        case "-f": opt_FirmwareName = args[i + 1].Trim(); i += 2; break;
                        case "-t": opt_Transfer = true; i += 1; break;
                        // An unknown option skips only itself, so a value after it is read as a
                        // file name.
                        default: MessageBox.Show("Unknown option, \"" + args[i].Trim() + "\".", "Bad commandline option", MessageBoxButtons.OK, MessageBoxIcon.Warning); i += 1; break;
                    }
                }
                else
                {
                    opt_FileList.Add(args[i].Trim());
                    i += 1;
                }
            }
            // IF WE WANT TO TRANSFER FILE FROM THE PANEL...
            //  REUSE THE OLD SERIAL NUMBER, PATH AND CONFIG SELECTION
            if (opt_Transfer)
            {
                ConfigName = old_ConfigName;
                Path = old_Path;
                SerialNumber = old_SerialNumber;
                return;
            }

            // IF WE HAVE A SERIAL NUMBER, AUTOMATICALLY LOOK UP THE CONFIGURATION AND FIRMWARE...
            if (SerialNumber.Length > 0 && FirmwareName.Length == 0 && ConfigName.Length == 0)
            {
                SearchSerial();
            }
        }

        static order_record_struct GetLatestOrderBySerial(string path, string serial, string ordersDir)
        {
            // Trailing slashes and backslashes are removed before listing.
            ordersDir = ordersDir.TrimEnd("\\/".ToCharArray());

            order_record_struct found_rec = new order_record_struct();
            found_rec.SerialNumber = "";
            // This sentinel date sorts below real "yyyy-mm-dd" text, so the first matching record
            // replaces it.
            found_rec.MFGDate = "0000-00-00";

            order_record_struct rec;

            string[] csvfiles;
            try { csvfiles = Directory.GetFiles(ordersDir, "*.csv"); }
            catch { return found_rec; }
            // Files are scanned in descending name order. Within a file, the record with the
            // greatest MFGDate string wins, and the scan stops after the first file holding any
            // match, so later files in the order are not read.
            Array.Sort(csvfiles);
            Array.Reverse(csvfiles);
            for (int j = 0; j < csvfiles.Length; j++)
            {
                StreamReader sr = File.OpenText(csvfiles[j]);
                string line;
                while ((line = sr.ReadLine()) != null)
                {
                    rec = new order_record_struct();
                    rec.ParseLine(line);

                    if (rec.MFGDate.Length > 0 && rec.MFGDate.CompareTo(found_rec.MFGDate) > 0 && rec.SerialNumber.CompareTo(serial) == 0)
                    {
                        found_rec = rec;
                    }
                }
                sr.Close();

                if (found_rec.SerialNumber.Length > 0) break;
            }

            return found_rec;
        }

        static bool Get_Firmware_Config_from_Serial(string path, string serial, out string firmware, out string config)
        {
            firmware = ""; config = "";

            // An empty path means relative "orders" and "template" folders.
            order_record_struct rec = GetLatestOrderBySerial(path, serial, path.Length>0?System.IO.Path.Combine(path, "orders"):@"orders");
            if (rec.SerialNumber.Length == 0) return false;

            string templateDir = (path.Length>0?System.IO.Path.Combine(path, "template"):@"template");
            string[] templates;
            try { templates = Directory.GetFiles(templateDir, rec.TemplatePattern()); }
            catch { return false; }
            if (templates.Length < 1) return false;
            
            Array.Sort(templates);
            // Without a type code, the last name in sorted order is taken. With one, the head of
            // the sorted list is dropped until its base name matches TypeCode + ".xml" under
            // MatchWildX, returning false when only one non-matching name remains.
            if (rec.TypeCode.Length == 0) { Array.Reverse(templates); }
            else { while (!MatchWildX(rec.TypeCode+".xml", clsGlobal.BaseName(templates[0]))) { if (templates.Length<2) return false; ArrayList new_list = new ArrayList(); new_list.AddRange(templates);  templates = new string[new_list.Count-1];  new_list.CopyTo(1, templates, 0, templates.Length); } }

            // The returned config is the chosen template's file name without its directory.
            config = System.IO.Path.GetFileName(templates[0]);
            if (config.StartsWith(templateDir+"\\") && config.Length > templateDir.Length+1) { config = config.Substring(templateDir.Length+1); }

            return true;
        }

        /// <summary>
        /// Case-insensitive equality of equal-length strings, where an 'x' on either side matches
        /// any char. E.g. "AB1x.xml" vs "ab12.xml": only position 3 differs and 'x' covers it, so
        /// true.
        /// </summary>
        static private bool MatchWildX(string a, string b)
        {
            if (a.Length != b.Length) return false;
            char[] a2 = a.ToLower().ToCharArray(), b2 = b.ToLower().ToCharArray();
            for (int i = 0; i < a2.Length; i++) { if (a2[i] != b2[i] && a2[i] != 'x' && b2[i] != 'x') { return false; } }
            return true;
        }
    }
}
