namespace Calveria
{
    public partial class frmTransferSwitch_CFG
    {
        // a soft-load (STS) transfer is always an in-phase transfer
        private void STS_set_inphase()
        {
            radInphase.Checked = true;
            radTDN.Enabled = false;
        }
    }
}
