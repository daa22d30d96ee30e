using System;

namespace Calveria
{
	public partial class frmRemote_Trending_View
	{
		// prepares fast trending of the first two selected channels; false when nothing can be trended
		private bool init_fast_trend()
		{
			fast_trend_num = 0;
			Get_selected_CH_ID();
			if (fast_trend_num == 0)
				return false;
			set_multi_fast_ch();
			init_realtime_data();
			PA_fast = new System.Drawing.Point[MAX_DOT_COUNT];
			trend_fast_array.Clear();
			res_count_fast = 0;
			try
			{
				fast_timer.Interval = get_Interval(get_timer_type(comb_time_unit.Text), float.Parse(txt_inteval.Text));
			}
			catch (FormatException)
			{
				return false;
			}
			return true;
		}
	}
}
