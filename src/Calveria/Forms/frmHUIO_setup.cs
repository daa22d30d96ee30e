namespace Calveria
{
	using System;
	using System.Windows.Forms;

	public class frmHUIO_setup : System.Windows.Forms.Form
	{
		public frmHUIO_setup()
		{
		}

		public static void WriteHUIOConfig()
		{
		}
	}
}
