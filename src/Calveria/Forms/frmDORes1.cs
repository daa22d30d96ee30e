namespace Calveria
{
	using System;
	using System.Windows.Forms;

	public class frmDORes1 : System.Windows.Forms.Form
	{
		public frmDORes1(byte init_text)
		{
		}
	}
}
