/*
 * Runs a repeating diagnostic poll of one device communication port over the Modbus link and shows
 * the results on the form. On load, and only while connected, the form writes 0xb to the map
 * register. Each test attaches clsComm_OnComm_Diag to the comm control's OnComm event and sends
 * the first read. Each OnComm callback then fills one field and sends the next read, four steps
 * per cycle. set_abort stops that chain and res_count lets release_res detach every subscription,
 * so the setup methods use the order: abort, wait, detach, write, restart. On close, the form
 * detaches its handler, writes page 4, resets the button register and restores map 1.
 */
namespace Calveria
{
	using AxMSCommLib;
	using System;
	using System.ComponentModel;
	using System.Drawing;
	using System.Threading;
	using System.Windows.Forms;

	public class frmPortTest : Form
	{
		private TextBox txtStatus;
		private TextBox txtBaudbit;
		private TextBox txtFunction;
		private Button btnHelp;
		private Button btnClose;
		private HelpProvider helpProvider1;
		/// <summary>
		/// Address of the next diagnostic read. It starts at base_addr and grows by 0x40 per step.
		/// </summary>
		private uint addr;
		private uint base_addr;
		private NumericUpDown num_port;
		private Label label1;
		private Label label2;
		private Label label3;
		private Label label4;
		private CheckBox chkTx;
		private CheckBox chkRx;
		private CheckBox chkErr;
		private Container components = null;
		/// <summary>
		/// Counts OnComm subscriptions made by start_test, so that release_res removes exactly that
		/// many.
		/// </summary>
		private byte res_count = 0x0;
		/// <summary>
		/// Step 0..3 of the poll cycle. It picks both the read length and the field that
		/// update_screen fills.
		/// </summary>
		private byte info_count = 0x0;
		private byte[] buff;
		private string[] testing_str = new string[] { "Start Test", "Stop Test" };
		/// <summary>
		/// While 1, the OnComm handler does not send the next read, which breaks the poll chain.
		/// </summary>
		private byte set_abort = 0x0;

		public frmPortTest()
		{
			this.InitializeComponent();
			this.base_addr = clsModbus.curraddr("_Comm_Diag_Function");
			this.Icon = clsGlobal.main_form.Icon;
			this.helpProvider1.HelpNamespace = clsGlobal.AppexePath + "help/Communications_Port_Test.html";
		}

		protected override void Dispose(bool disposing)
		{
			if ((disposing && (this.components != null)))
			{
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.helpProvider1 = new HelpProvider();
			this.txtStatus = new TextBox();
			this.txtBaudbit = new TextBox();
			this.txtFunction = new TextBox();
			this.btnHelp = new Button();
			this.btnClose = new Button();
			this.num_port = new NumericUpDown();
			this.label1 = new Label();
			this.label2 = new Label();
			this.label3 = new Label();
			this.label4 = new Label();
			this.chkTx = new CheckBox();
			this.chkRx = new CheckBox();
			this.chkErr = new CheckBox();
			((ISupportInitialize) this.num_port).BeginInit();
			this.SuspendLayout();
			((Control) this.txtStatus).Font = new Font("Microsoft Sans Serif", 8.25f, FontStyle.Bold, GraphicsUnit.Point, 0);
			((Control) this.txtStatus).Location = new Point(0x58, 0x98);
			((Control) this.txtStatus).Name = "txtStatus";
			((Control) this.txtStatus).Size = new Size(0x158, 20);
			((Control) this.txtStatus).TabIndex = 13;
			((Control) this.txtStatus).Text = "";
			((Control) this.txtBaudbit).Font = new Font("Microsoft Sans Serif", 8.25f, FontStyle.Bold, GraphicsUnit.Point, 0);
			((Control) this.txtBaudbit).Location = new Point(0x58, 120);
			((Control) this.txtBaudbit).Name = "txtBaudbit";
			((Control) this.txtBaudbit).Size = new Size(0x158, 20);
			((Control) this.txtBaudbit).TabIndex = 12;
			((Control) this.txtBaudbit).Text = "";
			((Control) this.txtFunction).Font = new Font("Microsoft Sans Serif", 8.25f, FontStyle.Bold, GraphicsUnit.Point, 0);
			((Control) this.txtFunction).Location = new Point(0x58, 0x58);
			((Control) this.txtFunction).Name = "txtFunction";
			((Control) this.txtFunction).Size = new Size(0x158, 20);
			((Control) this.txtFunction).TabIndex = 11;
			((Control) this.txtFunction).Text = "";
			((Control) this.btnHelp).Font = new Font("Microsoft Sans Serif", 8.25f, FontStyle.Bold, GraphicsUnit.Point, 0);
			((Control) this.btnHelp).Location = new Point(0x160, 0xd0);
			((Control) this.btnHelp).Name = "btnHelp";
			((Control) this.btnHelp).Size = new Size(80, 0x20);
			((Control) this.btnHelp).TabIndex = 0x75;
			((Control) this.btnHelp).Text = "&Help";
			((Control) this.btnHelp).Click += new EventHandler(this.btnHelp_Click);
			((Control) this.btnClose).Font = new Font("Microsoft Sans Serif", 8.25f, FontStyle.Bold, GraphicsUnit.Point, 0);
			((Control) this.btnClose).Location = new Point(0x108, 0xd0);
			((Control) this.btnClose).Name = "btnClose";
			((Control) this.btnClose).Size = new Size(80, 0x20);
			((Control) this.btnClose).TabIndex = 0x74;
			((Control) this.btnClose).Text = "&Close";
			((Control) this.btnClose).Click += new EventHandler(this.btnClose_Click);
			((Control) this.num_port).Font = new Font("Microsoft Sans Serif", 8.25f, FontStyle.Bold, GraphicsUnit.Point, 0);
			((Control) this.num_port).Location = new Point(0x58, 40);
			NumericUpDown num = this.num_port;
			int[] bits = new int[4];
			bits[0] = 3;
			num.Maximum = new decimal(bits);
			((Control) this.num_port).Name = "num_port";
			((Control) this.num_port).Size = new Size(80, 20);
			((Control) this.num_port).TabIndex = 0x76;
			NumericUpDown down2 = this.num_port;
			int[] numArray2 = new int[4];
			numArray2[0] = 1;
			down2.Value = new decimal(numArray2);
			this.num_port.ValueChanged += new EventHandler(this.num_port_ValueChanged);
			this.label1.Location = new Point(8, 40);
			this.label1.Name = "label1";
			this.label1.Size = new Size(0x48, 0x10);
			this.label1.TabIndex = 120;
			this.label1.Text = "Port ";
			this.label2.Location = new Point(8, 0x58);
			this.label2.Name = "label2";
			this.label2.Size = new Size(0x48, 0x10);
			this.label2.TabIndex = 0x79;
			this.label2.Text = "Function";
			this.label3.Location = new Point(8, 120);
			this.label3.Name = "label3";
			this.label3.Size = new Size(0x48, 0x10);
			this.label3.TabIndex = 0x7a;
			this.label3.Text = "Baudrate";
			this.label4.Location = new Point(8, 0x98);
			this.label4.Name = "label4";
			this.label4.Size = new Size(0x48, 0x10);
			this.label4.TabIndex = 0x7b;
			this.label4.Text = "Status";
			((Control) this.chkTx).Font = new Font("Microsoft Sans Serif", 8.25f, FontStyle.Bold, GraphicsUnit.Point, 0);
			((Control) this.chkTx).Location = new Point(0xe0, 40);
			((Control) this.chkTx).Name = "chkTx";
			((Control) this.chkTx).Size = new Size(40, 0x10);
			((Control) this.chkTx).TabIndex = 0x7c;
			((Control) this.chkTx).Text = "Tx";
			((Control) this.chkRx).Font = new Font("Microsoft Sans Serif", 8.25f, FontStyle.Bold, GraphicsUnit.Point, 0);
			((Control) this.chkRx).Location = new Point(0x120, 40);
			((Control) this.chkRx).Name = "chkRx";
			((Control) this.chkRx).Size = new Size(40, 0x10);
			((Control) this.chkRx).TabIndex = 0x7d;
			((Control) this.chkRx).Text = "Rx";
			((Control) this.chkErr).Font = new Font("Microsoft Sans Serif", 8.25f, FontStyle.Bold, GraphicsUnit.Point, 0);
			((Control) this.chkErr).Location = new Point(360, 40);
			((Control) this.chkErr).Name = "chkErr";
			((Control) this.chkErr).Size = new Size(40, 0x10);
			((Control) this.chkErr).TabIndex = 0x7e;
			((Control) this.chkErr).Text = "Err";
			this.AutoScaleBaseSize = new Size(5, 13);
			base.ClientSize = new Size(0x1d8, 0x106);
			base.Controls.Add(this.chkErr);
			base.Controls.Add(this.chkRx);
			base.Controls.Add(this.chkTx);
			base.Controls.Add(this.label4);
			base.Controls.Add(this.label3);
			base.Controls.Add(this.label2);
			base.Controls.Add(this.label1);
			base.Controls.Add(this.num_port);
			base.Controls.Add(this.btnHelp);
			base.Controls.Add(this.btnClose);
			base.Controls.Add(this.txtStatus);
			base.Controls.Add(this.txtBaudbit);
			base.Controls.Add(this.txtFunction);
			base.Name = "frmPortTest";
			this.helpProvider1.SetShowHelp(this, true);
			this.Text = "COM Ports Diagnostics";
			base.Load += new EventHandler(this.frmPortTest_Load);
			base.Closed += new EventHandler(this.frmPortTest_Closed);
			((ISupportInitialize) this.num_port).EndInit();
			this.ResumeLayout(false);
		}

		private void frmPortTest_Load(object sender, EventArgs e)
		{
			// This lowers the port range from the designer's 0..3 to 0..1.
			if (clsGlobal.isHPanel())
			{
				this.num_port.Maximum = 1;
			}
			if (clsGlobal._connect > 0)
			{
				this.Set_map(0xb);
			}
		}

		private void Set_map(short map_value)
		{
			// Register is the sub-slave in the top four bits plus half the tag value, kept to 16
			// bits. For example, sub-slave 1 and tag 0x100 give 0x1000 | 0x80 = 0x1080.
			ushort reg = (ushort) (((MainForm._current_sub_slave << 12) | ((int) (clsGlobal.vtag("_HID_Map") / 2))) & 0xffff);
			clsGlobal.Modbus_comm.S_Set(clsGlobal.curSID, map_value, reg);
			// If nothing is buffered after 400 ms, the code waits 200 ms more and then takes Input
			// anyway.
			Thread.Sleep(400);
			if (clsGlobal.Modbus_comm.clsComm.InBufferCount > 0)
			{
				this.buff = (byte[]) clsGlobal.Modbus_comm.clsComm.Input;
				return;
			}
			Thread.Sleep(200);
			this.buff = (byte[]) clsGlobal.Modbus_comm.clsComm.Input;
		}

		private void read_page()
		{
			clsGlobal.Modbus_comm.verReadWrite(clsGlobal.curSID, clsModbus.curraddr("_HID_Page"), 2, 1, new byte[0]);
			Thread.Sleep(200);
			if (clsGlobal.Modbus_comm.clsComm.InBufferCount > 0)
			{
				byte[] input = (byte[]) clsGlobal.Modbus_comm.clsComm.Input;
				try
				{
					// The reply's byte 4 becomes the port number, and a changed value raises
					// num_port_ValueChanged. An out-of-range value or a short reply throws, and
					// the empty catch ignores it.
					this.num_port.Value = input[4];
				}
				catch
				{
				}
			}
		}

		private void start_test()
		{
			this.info_count = 0;
			this.addr = this.base_addr;
			// Every call adds one more subscription, so callers run release_res first to avoid
			// duplicate handlers.
			clsGlobal.Modbus_comm.clsComm.OnComm += new EventHandler(this.clsComm_OnComm_Diag);
			this.res_count++;
			this.Get_Diag_info();
		}

		private void btnHelp_Click(object sender, EventArgs e)
		{
			Help.ShowHelp(this, this.helpProvider1.HelpNamespace);
		}

		private void Get_Diag_info()
		{
			// Steps 0 to 2 request 0x40 and step 3 requests 4.
			if (this.info_count != 3)
			{
				clsGlobal.Modbus_comm.verReadWrite(clsGlobal.curSID, this.addr, 0x40, 1, new byte[0]);
			}
			else
			{
				clsGlobal.Modbus_comm.verReadWrite(clsGlobal.curSID, this.addr, 4, 1, new byte[0]);
			}
		}

		private void clsComm_OnComm_Diag(object sender, EventArgs e)
		{
			Thread.Sleep(100);
			this.update_screen();
			// The cycle reads base, base+0x40, base+0x80 and base+0xC0. After the last read it
			// rereads the page and wraps back to base.
			if (this.info_count < 3)
			{
				this.info_count = (byte) (this.info_count + 1);
				this.addr = (uint) (this.addr + 0x40);
			}
			else
			{
				this.read_page();
				this.info_count = 0;
				this.addr = this.base_addr;
				clsGlobal.Tools.setting_timer(0);
			}
			Thread.Sleep(100);
			if (this.set_abort != 1)
			{
				this.Get_Diag_info();
			}
		}

		private void update_screen()
		{
			byte[] input = (byte[]) clsGlobal.Modbus_comm.clsComm.Input;
			switch (this.info_count)
			{
				case 0:
					this.txtFunction.Text = clsGlobal.Tools.GetString(input, 0x40, 5);
					break;

				case 1:
					this.txtBaudbit.Text = clsGlobal.Tools.GetString(input, 0x40, 5);
					break;

				case 2:
					this.txtStatus.Text = clsGlobal.Tools.GetString(input, 0x40, 5);
					break;

				case 3:
					this.set_TxRx(input);
					break;
			}
		}

		private void set_TxRx(byte[] recv_buff)
		{
			Array array = recv_buff;
			// Flags are read from indexes 5, 6 and 7, and a nonzero value checks the box.
			if (array.Length >= 9)
			{
				CheckBox box = this.chkTx;
				bool flag = (recv_buff[5] == 0) ? false : true;
				box.Checked = flag;
				CheckBox box2 = this.chkRx;
				flag = (recv_buff[6] == 0) ? false : true;
				box2.Checked = flag;
				CheckBox box3 = this.chkErr;
				flag = (recv_buff[7] == 0) ? false : true;
				box3.Checked = flag;
			}
		}

		private void release_res()
		{
			// The count is copied first because the loop decrements the field.
			int res_count = this.res_count;
			for (int index = 0; index < res_count; index++)
			{
				clsGlobal.Modbus_comm.clsComm.OnComm -= new EventHandler(this.clsComm_OnComm_Diag);
				this.res_count = (byte) (this.res_count + -1);
			}
		}

		private void btnTest_Click(object sender, EventArgs e)
		{
			if (clsGlobal._connect > 0)
			{
				this.release_res();
				this.setButton();
				this.start_test();
			}
		}

		private void setButton()
		{
			this.set_abort = 1;
			// The pause gives any pending OnComm callback time to see set_abort before the handler
			// is detached.
			Thread.Sleep(200);
			this.release_res();
			ushort reg = (ushort) (((MainForm._current_sub_slave << 12) | ((int) (clsGlobal.vtag("_HID_Button") / 2))) & 0xffff);
			clsGlobal.Modbus_comm.S_Set(clsGlobal.curSID, 0xc00, reg);
			Thread.Sleep(200);
			if (clsGlobal.Modbus_comm.clsComm.InBufferCount > 0)
			{
				this.buff = (byte[]) clsGlobal.Modbus_comm.clsComm.Input;
			}
			else
			{
				Thread.Sleep(200);
				this.buff = (byte[]) clsGlobal.Modbus_comm.clsComm.Input;
			}
			this.set_abort = 0;
		}

		private void num_port_ValueChanged(object sender, EventArgs e)
		{
			if (clsGlobal._connect > 0)
			{
				this.set_abort = 1;
				Thread.Sleep(200);
				this.release_res();
				ushort reg = (ushort) (((MainForm._current_sub_slave << 12) | ((int) (clsGlobal.vtag("_HID_Page") / 2))) & 0xffff);
				clsGlobal.Modbus_comm.S_Set(clsGlobal.curSID, (short) this.num_port.Value, reg);
				Thread.Sleep(200);
				if (clsGlobal.Modbus_comm.clsComm.InBufferCount > 0)
				{
					this.buff = (byte[]) clsGlobal.Modbus_comm.clsComm.Input;
				}
				this.set_abort = 0;
				// Polling restarts from base_addr for the newly selected port.
				this.start_test();
			}
		}

		private void btnClose_Click(object sender, EventArgs e)
		{
			this.Close();
		}

		private void frmPortTest_Closed(object sender, EventArgs e)
		{
			if (clsGlobal._connect > 0)
			{
				this.release_res();
				this.clear_all_testing();
				// Map 1 is restored on close, where load had set 0xb.
				this.Set_map(1);
			}
		}

		private void clear_all_testing()
		{
			ushort reg = (ushort) (((MainForm._current_sub_slave << 12) | ((int) (clsGlobal.vtag("_HID_Page") / 2))) & 0xffff);
			clsGlobal.Modbus_comm.S_Set(clsGlobal.curSID, 4, reg);
			Thread.Sleep(200);
			if (clsGlobal.Modbus_comm.clsComm.InBufferCount > 0)
			{
				this.buff = (byte[]) clsGlobal.Modbus_comm.clsComm.Input;
			}
			this.setButton();
		}
	}
}
