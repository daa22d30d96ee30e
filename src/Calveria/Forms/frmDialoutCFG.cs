namespace Calveria
{
	using System;
	using System.Windows.Forms;

	public class frmDialoutCFG : System.Windows.Forms.Form
	{
		public frmDialoutCFG()
		{
		}
	}
}
