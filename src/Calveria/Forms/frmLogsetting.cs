namespace Calveria
{
	using System;
	using System.Windows.Forms;

	public class frmLogsetting : System.Windows.Forms.Form
	{
		public frmLogsetting(LogTypes type)
		{
		}

		public enum LogTypes { Alarm, Event, _neither }

		public void ReadLogParams()
		{
		}

		public void send_to_panel(LogTypes from)
		{
		}

		public static string Get_Ch_Text(short chID)
		{
			return "";
		}

		public static string ReportString()
		{
			return "";
		}
	}
}
