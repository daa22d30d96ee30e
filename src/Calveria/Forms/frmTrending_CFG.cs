namespace Calveria
{
	using System;
	using System.Windows.Forms;

	public class frmTrending_CFG : System.Windows.Forms.Form
	{
		public frmTrending_CFG()
		{
		}

		public class Trending_cfg_t
		{
			public ushort[] Trending_CH = new ushort[clsGlobal.TRENDLOG_MAX_CHANNELS];
		}

		public static Trending_cfg_t trending_cfg = new Trending_cfg_t();

		public static int Get_CH_Type(ushort chID)
		{
			return -1;
		}

		public static bool IsBuffFull()
		{
			return false;
		}
	}
}
