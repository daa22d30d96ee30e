namespace Calveria
{
	using System;
	using System.Windows.Forms;

	public class frmGovernor : System.Windows.Forms.Form
	{
		public frmGovernor()
		{
		}

		public static string[] dump_inte = { "NO", "YES" };
		public static string[] actuator = { };
	}
}
