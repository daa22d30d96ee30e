namespace Calveria
{
	using System;
	using System.Windows.Forms;

	public class frmMaint : System.Windows.Forms.Form
	{
		public frmMaint()
		{
		}

		public static DateTime Time_T2DateTime(uint t)
		{
			return new DateTime(1970, 1, 1).AddSeconds(t);
		}
	}
}
