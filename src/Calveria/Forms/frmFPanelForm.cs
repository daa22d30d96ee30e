namespace Calveria
{
	using System;
	using System.Windows.Forms;

	public class frmFPanelForm : System.Windows.Forms.Form
	{
		public frmFPanelForm()
		{
		}

		public byte FORMID = 1;

		public frmFPanelForm(byte master_slave, short sub_slave)
		{
		}

		public void set_abort(byte abort)
		{
		}
	}
}
