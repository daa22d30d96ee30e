namespace Calveria
{
	using System;

	public class clsAll_config
	{
		public delegate void NotifyDelegate();
		public delegate void write_done();

		public clsAll_config(NotifyDelegate notify)
		{
		}

		public clsAll_config(write_done done)
		{
		}

		public void GetGenData()
		{
		}

		public void SetGenData()
		{
		}
	}
}
