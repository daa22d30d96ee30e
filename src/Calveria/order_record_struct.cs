/*
 * Holds one order record as an array of strings read from a comma-separated line. Each column is
 * reached through an enum position, and missing trailing columns read as empty strings. ParseLine
 * fills the record, and TemplatePattern then builds a file-name wildcard from it. TemplatePattern
 * uses the model when there is one, returns a fixed pattern when only a type code exists, and
 * otherwise uses the fuel letter and engine size. It can write a dashed model back into the
 * record.
 */
using System;
using System.Text.RegularExpressions;

namespace Calveria
{
    /* PACKING RECORD STRUCTURE...
    Outstanding Orders
	SERIAL#
	GENERATOR_TYPE
	FUEL_TYPE_GENERAL
	KW_RATING
	VOLTAGE_CODE
	PHASE
	FREQUENCY
	ENGINE_SIZE
	FUEL_TYPE_SPECIFIC
	ENGINE_SPEED
	CONTROL_PANEL
	EXCITATION
	ENCLOSURE
	MUFFLER
	MAIN_LINE_CIRCUIT_BREAKER
	DASH
	MFG_DATE
	*/
	internal struct order_record_struct
	{
		/// <summary>
		/// These positions are the column order ParseLine expects. _max is 18, so a fresh record
		/// holds 19 fields.
		/// </summary>
		private enum idx
		{
			SerialNumber = 0,
			GeneratorType = 1,
			FuelTypeGeneral = 2,
			KWRating = 3,
			VoltageCode = 4,
			Phase = 5,
			Frequency = 6,
			EngineSize = 7,
			FuelTypeSpecific = 8,
			EngineRPM = 9,
			ControlPanel = 10,
			Excitation = 11,
			Enclosure = 12,
			Muffler = 13,
			MainLineCrctBkr = 14,
			DASH = 15,
			MFGDate = 16,
			Model = 17,
			TypeCode = 18,
			_max = TypeCode
		}

		private string[] fields;
		private void Initialize() { fields = new string[((int)idx._max)+1]; for (int i=0; i<=(((int)idx._max)+0); i++) fields[i] = ""; }
		/// <summary>
		/// A parsed line may have fewer than 19 columns, so any position past the end reads as
		/// empty.
		/// </summary>
		private string GetField(idx index) { if (fields==null) Initialize(); if (index>=(idx)fields.Length) return ""; return clsGlobal.SafeString(fields[(int)index]); }
		/// <summary>
		/// A short array is grown to 19 entries, keeping its earlier values. An array longer than
		/// 19 is left as it is.
		/// </summary>
		private string SetField(idx index, string value) { if (fields==null) Initialize(); if (fields.Length<=(int)index) Array.Resize(ref fields, ((int)idx._max)+1); return fields[(int)index] = value; }
		public string SerialNumber { get { return GetField(idx.SerialNumber); } set { SetField(idx.SerialNumber, value); } }
		public string GeneratorType { get { return GetField(idx.GeneratorType); } set { SetField(idx.GeneratorType, value); } }
		public string FuelTypeGeneral { get { return GetField(idx.FuelTypeGeneral); } set { SetField(idx.FuelTypeGeneral, value); } }
		public string KWRating { get { return GetField(idx.KWRating); } set { SetField(idx.KWRating, value); } }
		public string VoltageCode { get { return GetField(idx.VoltageCode); } set { SetField(idx.VoltageCode, value); } }
		public string Phase { get { return GetField(idx.Phase); } set { SetField(idx.Phase, value); } }
		public string Frequency { get { return GetField(idx.Frequency); } set { SetField(idx.Frequency, value); } }
		public string EngineSize { get { return GetField(idx.EngineSize); } set { SetField(idx.EngineSize, value); } }
		public string FuelTypeSpecific { get { return GetField(idx.FuelTypeSpecific); } set { SetField(idx.FuelTypeSpecific, value); } }
		public string EngineRPM { get { return GetField(idx.EngineRPM); } set { SetField(idx.EngineRPM, value); } }
		public string ControlPanel { get { return GetField(idx.ControlPanel); } set { SetField(idx.ControlPanel, value); } }
		public string Excitation { get { return GetField(idx.Excitation); } set { SetField(idx.Excitation, value); } }
		public string Enclosure { get { return GetField(idx.Enclosure); } set { SetField(idx.Enclosure, value); } }
		public string Muffler { get { return GetField(idx.Muffler); } set { SetField(idx.Muffler, value); } }
		public string MainLineCrctBkr { get { return GetField(idx.MainLineCrctBkr); } set { SetField(idx.MainLineCrctBkr, value); } }
		public string DASH { get { return GetField(idx.DASH); } set { SetField(idx.DASH, value); } }
		public string MFGDate { get { return GetField(idx.MFGDate); } set { SetField(idx.MFGDate, value); } }
		/// <summary>
		/// Model and TypeCode are trimmed on both read and write, so setting them needs a non-null
		/// value.
		/// </summary>
		public string Model { get { return GetField(idx.Model).Trim(); } set { SetField(idx.Model, value.Trim()); } }
		public string TypeCode { get { return GetField(idx.TypeCode).Trim(); } set { SetField(idx.TypeCode, value.Trim()); } }

        public bool ParseLine(string line)
        {
            Initialize();
            // The split does not treat quotes specially, so a comma inside a quoted column starts
            // a new field.
            fields = line.Split(",".ToCharArray());
            // Whitespace, then double quotes, then whitespace again are removed, so the raw text `
            // "ABC" ` becomes ABC.
            for (int i = 0; i < fields.Length; i++) { fields[i] = fields[i].Trim().Trim("\"".ToCharArray()).Trim(); }
            return true;
        }

		public string TemplatePattern()
		{
			// This is how many leading model characters go into the name: 11, or 12 for an MQT
			// model.
			int base12_model = 11;
			int[] qt_indexes = new int[] {9};
			int[] mqt_indexes = new int[] {10};

			string extension = "*.xml";
			string defaultname = "";

			// DETERMINE THE MODEL NAME...
			// Known Prefix Types...
			//   QT
			//   MQT
			if (Model.Length > 0)
			{
				// Example: for a 12-character QT model, index 9 is set to '-' and the first 11
				// characters are kept. Because the result is assigned to Model, the record itself
				// is changed.
				if (string.Compare("QT", Model.Substring(0, 2), true)==0)
				{
					char[] prettyname = Model.ToCharArray();
					for (int i=0; i<qt_indexes.Length && qt_indexes[i]<Model.Length; i++) prettyname[qt_indexes[i]] = '-';
					Model = new string(prettyname);
				}
				else if (string.Compare("MQT", Model.Substring(0, 3), true)==0)
				{
					char[] prettyname = Model.ToCharArray();
					for (int i=0; i<mqt_indexes.Length && mqt_indexes[i]<Model.Length; i++) prettyname[mqt_indexes[i]] = '-';
					Model = new string(prettyname);

					base12_model = 12;
				}
				
				if (Model.Length <= base12_model) defaultname = "Model_"+Model.ToUpper();
				else defaultname = "Model_"+Model.Substring(0, base12_model).ToUpper();
			}
			else
			{   //  OLD PRODUCT STYLE, USE THE FUELTYPE SIZE RPM GOVERNOR STYLE, etc...
                if (TypeCode.Length > 0) {
                    return "??????-*.xml";
                }
                // The general fuel type's first letter is uppercased and an underscore is added,
                // so Gas gives G_. An empty fuel type makes Substring throw, and the catch uses
                // M_.
                string fuel; try { fuel = FuelTypeGeneral.ToUpper().Substring(0, 1)+"_"; } catch { fuel = "M_"; }
				// Only D, G and B fuel types go on to add an engine size; every other letter gives
				// M_.
				if (fuel.CompareTo("D_")!=0 && fuel.CompareTo("G_")!=0 && fuel.CompareTo("B_")!=0)
				{
					defaultname = "M_";
				}
				else
				{
					defaultname = fuel;
					string engine;
					try { engine = EngineSize.Split(" ".ToCharArray())[0]; } catch { engine = ""; }
					// The first space-separated token must be digits, a dot and exactly one digit.
					// For example, 4.5 L with fuel G gives G_4.5L_*.xml, while 45 leaves the name
					// as G_*.xml.
					Regex regex2 = new Regex("^\\d+\\.\\d$");
					if (regex2.IsMatch(engine))
					{
						defaultname += engine+"L_";
					}
				}
				
			}

			// Example: Model_ plus the cut model gives a name like Model_ABC*.xml.
			return defaultname+extension;
		}
	}
}
