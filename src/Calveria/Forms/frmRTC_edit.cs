namespace Calveria
{
	using System;
	using System.Windows.Forms;

	public class frmRTC_edit : System.Windows.Forms.Form
	{
		public frmRTC_edit()
		{
		}
	}
}
