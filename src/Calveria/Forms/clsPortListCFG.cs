namespace Calveria
{
	using System;
	using System.Windows.Forms;

	public class clsPortListCFG : System.Windows.Forms.Form
	{
		public clsPortListCFG()
		{
		}
	}
}
