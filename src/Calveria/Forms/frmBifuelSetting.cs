namespace Calveria
{
	using System;
	using System.Windows.Forms;

	public class frmBifuelSetting : System.Windows.Forms.Form
	{
		public frmBifuelSetting()
		{
		}

		public static string[] engine_type = { };
	}
}
