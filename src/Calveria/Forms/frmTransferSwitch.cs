namespace Calveria
{
	using System;
	using System.Windows.Forms;

	public class frmTransferSwitch : System.Windows.Forms.Form
	{
		public frmTransferSwitch()
		{
		}
	}
}
