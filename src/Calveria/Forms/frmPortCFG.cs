namespace Calveria
{
	using System;
	using System.Windows.Forms;

	public class frmPortCFG : System.Windows.Forms.Form
	{
		public frmPortCFG()
		{
		}

		public static void ReadGlobalCANbusConfigFromPanel()
		{
		}

		public static void WriteGlobalCANbusConfigToPanel()
		{
		}
	}
}
