namespace Calveria
{
	using System;
	using System.Windows.Forms;

	public class frmTestSlaveAddr : System.Windows.Forms.Form
	{
		public frmTestSlaveAddr()
		{
		}
	}
}
