namespace Calveria
{
	using System;
	using System.Windows.Forms;

	public class frmoffline_get_type : System.Windows.Forms.Form
	{
		public frmoffline_get_type()
		{
		}
	}
}
