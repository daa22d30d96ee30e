namespace Calveria
{
	using System;
	using System.Windows.Forms;

	public class frmStartup_loading : System.Windows.Forms.Form
	{
		public frmStartup_loading()
		{
		}
	}
}
