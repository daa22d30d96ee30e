namespace Calveria
{
	using System;
	using System.Windows.Forms;

	public class frmDICFGForm : System.Windows.Forms.Form
	{
		public frmDICFGForm()
		{
		}

		public static string ReportString(int selector)
		{
			return "";
		}
	}
}
