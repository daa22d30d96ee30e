namespace Calveria
{
	using System;
	using System.Windows.Forms;

	public class frmRegulator : System.Windows.Forms.Form
	{
		public frmRegulator()
		{
		}

		public static void Sync_MultiVoltage_Parameters()
		{
		}
	}
}
