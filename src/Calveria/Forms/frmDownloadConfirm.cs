namespace Calveria
{
	using System;
	using System.Windows.Forms;

	public class frmDownloadConfirm : System.Windows.Forms.Form
	{
		public frmDownloadConfirm(ushort filePanelType)
		{
		}
	}
}
