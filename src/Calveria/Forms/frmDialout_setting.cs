namespace Calveria
{
	using System;
	using System.Windows.Forms;

	public class frmDialout_setting : System.Windows.Forms.Form
	{
		public frmDialout_setting()
		{
		}
	}
}
