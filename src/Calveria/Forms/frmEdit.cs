namespace Calveria
{
	using System;
	using System.Windows.Forms;

	/// <summary>
	/// Hidden form that hosts the serial port control shared by the whole program.
	/// </summary>
	public class frmEdit : System.Windows.Forms.Form
	{
		public AxMSCommLib.AxMSComm axMSComm1;

		public frmEdit()
		{
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			this.axMSComm1 = new AxMSCommLib.AxMSComm();
			this.SuspendLayout();
			this.axMSComm1.Name = "axMSComm1";
			this.Controls.Add(this.axMSComm1);
			this.Name = "frmEdit";
			this.ShowInTaskbar = false;
			this.Text = "frmEdit";
			this.ResumeLayout(false);
		}
	}
}
