namespace Calveria
{
	using System;
	using System.Windows.Forms;

	public class frmFactoryProgramming : System.Windows.Forms.Form
	{
		public frmFactoryProgramming()
		{
		}
	}
}
