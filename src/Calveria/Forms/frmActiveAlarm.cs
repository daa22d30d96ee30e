namespace Calveria
{
	using System;
	using System.Windows.Forms;

	public class frmActiveAlarm : System.Windows.Forms.Form
	{
		public frmActiveAlarm(byte master_slave, short sub_slave, clsModbus comm)
		{
		}
	}
}
