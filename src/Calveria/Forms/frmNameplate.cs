namespace Calveria
{
	using System;
	using System.Windows.Forms;

	public class frmNameplate : System.Windows.Forms.Form
	{
		public frmNameplate()
		{
		}

		public static string SerialNumber { get { return ""; } }
		public static string CustomerData { get { return ""; } }
		public static string UuidInfo { get { return ""; } }
	}
}
