namespace Calveria
{
	using System;
	using System.Windows.Forms;

	public class frmGetIncomingCall : System.Windows.Forms.Form
	{
		public frmGetIncomingCall()
		{
		}
	}
}
