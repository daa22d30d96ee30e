namespace Calveria
{
	using System;
	using System.Windows.Forms;

	public class frmILC : System.Windows.Forms.Form
	{
		public frmILC()
		{
		}
	}
}
