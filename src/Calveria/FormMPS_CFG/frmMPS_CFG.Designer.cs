namespace Calveria
{
	public partial class frmMPS_CFG
	{
		private void InitializeComponent()
		{
		}
	}
}
