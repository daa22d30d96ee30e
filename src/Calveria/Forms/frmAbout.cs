namespace Calveria
{
	using System;
	using System.Windows.Forms;

	public class frmAbout : System.Windows.Forms.Form
	{
		public frmAbout()
		{
		}
	}
}
