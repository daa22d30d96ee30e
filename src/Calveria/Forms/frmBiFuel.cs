namespace Calveria
{
	using System;
	using System.Threading;
	using System.Windows.Forms;

	/// <summary>
	/// Display panel of a bi-fuel genset: the genset view plus the bi-fuel engine type.
	/// </summary>
	public class frmBiFuel : frmFPanelForm
	{
		private System.Windows.Forms.Label lab_engine_type;

		public frmBiFuel() : this((byte)0, (short)0)
		{
		}

		public frmBiFuel(byte master_slave, short sub_slave) : base(master_slave, sub_slave)
		{
			FORMID = 4;
			InitializeComponent();
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.lab_engine_type = new System.Windows.Forms.Label();
			// 
			// lab_engine_type
			// 
			this.lab_engine_type.Location = new System.Drawing.Point(12, 112);
			this.lab_engine_type.Name = "lab_engine_type";
			this.lab_engine_type.Size = new System.Drawing.Size(240, 20);
			this.lab_engine_type.Text = "Engine Type:";
			this.groupBox2.Controls.Add(this.lab_engine_type);
			this.Load += new System.EventHandler(this.frmBiFuel_Load);
		}
		#endregion

		private void frmBiFuel_Load(object sender, System.EventArgs e)
		{
			if (clsGlobal._connect > 0)
			{
				//engine type is the byte at +8 of the bi-fuel PROM block (4 words, then 2 bytes)
				clsGlobal.Modbus_comm.verReadWrite(clsGlobal.curSID, clsModbus.curraddr("_BiFuel_Prom"), clsGlobal.Bi_fuel.RWsize, 1);
				Thread.Sleep(400);
				byte[] recv_mb = (byte[])clsGlobal.Modbus_comm.clsComm.Input;
				if (clsGlobal.Modbus_comm.IsValidResp(recv_mb, clsGlobal.curSID) == 0)
					lab_engine_type.Text = "Engine Type: " + clsGlobal.engine_type_str(recv_mb[5 + 8]);
			}
		}
	}
}
