using System;
using System.Drawing;
using System.Windows.Forms;

namespace Calveria
{
	public partial class frmTransferSwitch_STS
	{
		/// <summary>
		/// End points of the arrow from label a to label b: 1 (and 0) right side of a to left side of b,
		/// 2 bottom of a to top of b, 3 left side of a to right side of b, 4 top of a to bottom of b.
		/// </summary>
		internal static void line_pt(Label a, Label b, int dir, out Point start, out Point end)
		{
			switch (dir)
			{
				case 2:
					start = new Point(a.Left + a.Width / 2, a.Bottom);
					end = new Point(b.Left + b.Width / 2, b.Top);
					break;
				case 3:
					start = new Point(a.Left, a.Top + a.Height / 2);
					end = new Point(b.Right, b.Top + b.Height / 2);
					break;
				case 4:
					start = new Point(a.Left + a.Width / 2, a.Top);
					end = new Point(b.Left + b.Width / 2, b.Bottom);
					break;
				default:
					start = new Point(a.Right, a.Top + a.Height / 2);
					end = new Point(b.Left, b.Top + b.Height / 2);
					break;
			}
		}
	}
}
