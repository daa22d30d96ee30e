namespace Calveria
{
	using System;
	using System.Windows.Forms;

	public class frmVersion : System.Windows.Forms.Form
	{
		public frmVersion()
		{
		}

		public string GetVersionInfo()
		{
			return "";
		}
	}
}
