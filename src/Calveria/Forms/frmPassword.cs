namespace Calveria
{
	using System;
	using System.Windows.Forms;

	public class frmPassword : System.Windows.Forms.Form
	{
		public frmPassword()
		{
		}
	}
}
