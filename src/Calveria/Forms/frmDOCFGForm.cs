namespace Calveria
{
	using System;
	using System.Windows.Forms;

	public class frmDOCFGForm : System.Windows.Forms.Form
	{
		public frmDOCFGForm()
		{
		}
	}
}
