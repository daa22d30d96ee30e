namespace Calveria
{
	using System;
	using System.Drawing;
	using System.Windows.Forms;

	/// <summary>
	/// One generator of the power-manager one-line diagram: name, kW, PF and the run, auto, alarm and
	/// comm-fault indicators, drawn in OnPaint (the parent suspends its layout). A click selects it.
	/// </summary>
	public class userGen : System.Windows.Forms.UserControl
	{
		public delegate void Notify_Click();
		public byte curSelect;

		private byte index;
		private Notify_Click notify;
		private short kw;
		private short pf;
		private byte running;
		private byte auto_led;
		private byte alarm;
		private byte comm_fault;
		private int run_frame;

		public userGen(byte index, string name, Notify_Click notify)
		{
			this.index = index;
			this.notify = notify;
			this.Text = name;
			this.BackColor = Color.FromArgb(224, 224, 224);
			this.Cursor = Cursors.Hand;
			this.SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw, true);
		}

		public void set_update(short kw, short pf, byte running, byte auto_led, byte alarm, byte comm_fault)
		{
			this.kw = kw;
			this.pf = pf;
			this.running = running;
			this.auto_led = auto_led;
			this.alarm = alarm;
			this.comm_fault = comm_fault;
			Invalidate();
		}

		public void set_run()
		{
			run_frame = (run_frame + 1) % 4;
			Invalidate();
		}

		protected override void OnTextChanged(EventArgs e)
		{
			base.OnTextChanged(e);
			Invalidate();
		}

		protected override void OnClick(EventArgs e)
		{
			base.OnClick(e);
			curSelect = (byte)(index + 1);
			if (notify != null)
				notify();
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			Graphics g = e.Graphics;
			int w = ClientSize.Width, h = ClientSize.Height;
			Font fnt = this.Font;
			StringFormat center = new StringFormat();
			center.Alignment = StringAlignment.Center;
			g.DrawRectangle(Pens.Gray, 0, 0, w - 1, h - 1);
			g.DrawString(Text, fnt, Brushes.Black, new RectangleF(0, 2, w, 16), center);

			// the generator symbol; a running set turns red and its rotor mark turns with set_run()
			int d = Math.Min(w / 2, h / 3);
			int cx = w / 2, cy = 20 + d / 2;
			Pen pen = new Pen((running != 0) ? Color.Red : Color.Black, 2);
			g.DrawEllipse(pen, cx - d / 2, cy - d / 2, d, d);
			g.DrawString("G", fnt, (running != 0) ? Brushes.Red : Brushes.Black, new RectangleF(cx - d / 2, cy - 7, d, 14), center);
			if (running != 0)
			{
				double a = run_frame * Math.PI / 2;
				g.DrawLine(pen, cx, cy, cx + (int)((d / 2 - 2) * Math.Cos(a)), cy + (int)((d / 2 - 2) * Math.Sin(a)));
			}
			pen.Dispose();

			int y = cy + d / 2 + 2;
			g.DrawString(kw.ToString() + " kW", fnt, Brushes.Black, new RectangleF(0, y, w, 14), center);
			g.DrawString("PF " + ((float)pf / 100).ToString("###0.00"), fnt, Brushes.Black, new RectangleF(0, y + 14, w, 14), center);

			// indicators: Run, Auto, Alarm, Comm fault
			string[] names = { "Run", "Auto", "Alm", "Com" };
			byte[] on = { running, auto_led, alarm, comm_fault };
			Color[] lit = { Color.Lime, Color.Lime, Color.Red, Color.Orange };
			int cell = w / 4, ly = h - 24;
			Font small = new Font(fnt.FontFamily, 6.5F);
			for (int i = 0; i < 4; i++)
			{
				SolidBrush b = new SolidBrush((on[i] != 0) ? lit[i] : Color.Silver);
				g.FillEllipse(b, i * cell + cell / 2 - 5, ly, 10, 10);
				g.DrawEllipse(Pens.Black, i * cell + cell / 2 - 5, ly, 10, 10);
				g.DrawString(names[i], small, Brushes.Black, new RectangleF(i * cell, ly + 10, cell, 12), center);
				b.Dispose();
			}
			small.Dispose();
			center.Dispose();
		}
	}
}
