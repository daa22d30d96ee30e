namespace Calveria
{
	using System;
	using System.Windows.Forms;

	public class frmModemconnecting : System.Windows.Forms.Form
	{
		public frmModemconnecting(string telNo)
		{
		}
	}
}
