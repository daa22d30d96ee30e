namespace Calveria
{
	using System;
	using System.Windows.Forms;

	public class userGen : System.Windows.Forms.UserControl
	{
		public delegate void Notify_Click();
		public byte curSelect;

		public userGen(byte index, string name, Notify_Click notify)
		{
		}

		public void set_update(short kw, short pf, byte running, byte auto_led, byte alarm, byte comm_fault)
		{
		}

		public void set_run()
		{
		}
	}
}
