namespace Calveria
{
	using System;
	using System.Windows.Forms;

	public class frmWaitingCall : System.Windows.Forms.Form
	{
		public frmWaitingCall()
		{
		}
	}
}
