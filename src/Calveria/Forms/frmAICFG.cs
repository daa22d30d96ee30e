namespace Calveria
{
	using System;
	using System.Windows.Forms;

	public class frmAICFG : System.Windows.Forms.Form
	{
		public frmAICFG()
		{
		}

		public static string ReportString(int selector)
		{
			return "";
		}
	}
}
