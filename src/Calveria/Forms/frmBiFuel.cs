namespace Calveria
{
	using System;
	using System.Windows.Forms;

	public class frmBiFuel : System.Windows.Forms.Form
	{
		public frmBiFuel()
		{
		}

		public byte FORMID = 4;

		public frmBiFuel(byte master_slave, short sub_slave)
		{
		}

		public void set_abort(byte abort)
		{
		}
	}
}
