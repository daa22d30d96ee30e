using System;
using System.Drawing;
using System.Windows.Forms;
using Calveria;
using CalveriaPanel;
using Xunit;

namespace Calveria.Tests
{
	public class TransferSwitchTests
	{
		static readonly uint Block = 0x043AC0;			// _Exercise_Control_Struct
		static readonly uint Access = 0x001D40;			// External_Switch_Access

		// A panel whose switches hold workable settings; switch 1 is an external switch with communication.
		static PanelStandIn Panel(ushort type)
		{
			PanelStandIn panel = Ui.StartPanel(type);
			panel.Write(0, Block, new byte[] { 0, 2, 9, 15, 20, 0 });
			for (uint i = 0; i < 8; i++)
			{
				uint s = Block + 20 * i;
				panel.Write(0, s + 6, new byte[] { 0, 48, 0, 48, 0, 10, 2, 5, 5, 0, 0, 0, 4, 0, 4, 0, 0, 100, 0, (byte)(i == 0 ? 0x10 : 0) });
			}
			panel.WriteWord(0, 0x043546, 480);			// Reg_Target_Volts
			return panel;
		}

		static void Open<T>(string menu, Action<T> use) where T : Form
		{
			Exception error = null;
			Ui.On<T>(f => f.BeginInvoke(new MethodInvoker(() =>
			{
				try { use(f); }
				catch (Exception e) { error = e; }
				f.Close();
			})));
			Ui.Menu(menu);
			if (error != null)
				throw new Exception("in " + typeof(T).Name, error);
		}

		static void Press(Form f, string button)
		{
			Ui.Call(f, button + "_Click", f, EventArgs.Empty);
		}

		[Fact]
		public void SwitchTwoDelaysAndTypeAreWrittenToThePanel()
		{
			using (PanelStandIn panel = Panel(0))
			Ui.Run(() =>
			{
				panel.Write(0, Block + 96, new byte[] { 0x5A });	// past the 86-byte block of four switches
				Ui.Connect(panel);
				clsGlobal.secu_level = 1;
				Open<frmTransferSwitch_CFG>("menu_TSwitch", f =>
				{
					Ui.Field<TextBox>(f, "txtSwitchlNo_Goto").Text = "2";
					Press(f, "btnGoTo");
					Ui.Field<TextBox>(f, "txtIntDelay").Text = "7";
					Ui.Field<TextBox>(f, "txtReturn").Text = "12";
					Ui.Field<TextBox>(f, "txtSBT").Text = "3";
					Ui.Field<RadioButton>(f, "radTDN").Checked = true;
					Ui.Field<TextBox>(f, "txtTDNTime").Text = "2.5";
					Press(f, "btnApply");
				});
				byte[] sw2 = panel.Read(0, Block + 20, 26);
				Assert.Equal(new byte[] { 7, 5, 12, 3, 0, 25 }, new byte[] { sw2[12], sw2[13], sw2[14], sw2[15], sw2[16], sw2[17] });
				Assert.Equal(0x01, panel.ReadWord(0, Block + 20 + 24));		// TDN, no external communication
				Assert.Equal(0x10, panel.ReadWord(0, Block + 24));			// switch 1 kept
				Assert.Equal(1, panel.ReadWord(0, Access + 0x40));			// the panel was told to go to switch 2
				Assert.Equal(0x5A, panel.Read(0, Block + 96, 1)[0]);
				Assert.Empty(Ui.Messages);
			});
		}

		[Fact]
		public void ExerciseDayTimeAndTransferAreWrittenToThePanel()
		{
			using (PanelStandIn panel = Panel(0))
			Ui.Run(() =>
			{
				Ui.Connect(panel);
				clsGlobal.secu_level = 1;
				Open<frmExercise_CFG>("menuExercise", f =>
				{
					Ui.Field<CheckBox>(f, "chkExs").Checked = true;
					Ui.Field<ComboBox>(f, "combDayOfWeek").Text = "WEDNESDAY";
					Ui.Field<TextBox>(f, "txtHour").Text = "14";
					Ui.Field<TextBox>(f, "txtMin").Text = "30";
					Ui.Field<CheckBox>(f, "chkOnEx").Checked = true;
					Press(f, "btnApply");
				});
				Assert.Equal(new byte[] { 1, 3, 14, 30, 20, 1 }, panel.Read(0, Block, 6));	// duration kept: the form has no field for it
				Assert.Empty(Ui.Messages);
			});
		}

		// Shows Transfer Status and checks that the state labels follow the switch's bytes in the panel.
		static void StatusFollowsThePanel<T>(PanelStandIn panel) where T : Form
		{
			panel.Write(0, Access + 3, new byte[] { 0x40, 0x12, 0x00 });	// utility closed; utility loss delay, gen warming; utility connected
			panel.Write(0, Access + 62, new byte[] { 2, 5 });
			string first = null, later = null, title = null;
			bool error = false;
			Open<T>("menuXfer", f =>
			{
				Ui.WaitFor(() => Ui.Field<Label>(f, "lblUtilLoss").BackColor == Color.Yellow, 5000);
				first = Lit(f, "lblUtilLoss", "lbl_gen_warm", "lbl_util_connect", "lbl_gen_connect");
				title = f.Text;
				panel.Write(0, Access + 3, new byte[] { 0x80, 0xE3, 0x44 });	// gen closed; exercise mode, utility lost, ready for load; gen connected, error
				Ui.WaitFor(() => Ui.Field<Label>(f, "lbl_gen_connect").BackColor == Color.Yellow, 5000);
				later = Lit(f, "lbl_util_bad", "lbl_wait_load", "lbl_gen_connect", "lbl_util_connect") + Ui.Field<Label>(f, "lbl_mode").Text;
				error = Ui.Field<Label>(f, "lbl_xfer_err").Visible;
			});
			Assert.Equal("YYYN", first);
			Assert.Equal("Transfer Switch 1     Software Version: 2.5", title);
			Assert.Equal("YYYNExercise Mode", later);
			Assert.True(error);
			Assert.Empty(Ui.Messages);
		}

		static string Lit(Form f, params string[] labels)
		{
			string s = "";
			foreach (string l in labels)
				s += Ui.Field<Label>(f, l).BackColor == Color.Yellow ? "Y" : "N";
			return s;
		}

		[Fact]
		public void TransferStatusOfAnExternalSwitchFollowsThePanel()
		{
			using (PanelStandIn panel = Panel(0))
			Ui.Run(() =>
			{
				MainForm main = Ui.Connect(panel);
				Open<frmTransferSwitch_CFG>("menu_TSwitch", f => Assert.True(Ui.Field<TextBox>(f, "txtEngCFG8").ReadOnly));	// reads the switch settings; cooldown locked below level 1
				Assert.True(Ui.Field<MenuItem>(main, "menuXfer").Enabled);
				StatusFollowsThePanel<frmTransferSwitch>(panel);
			});
		}

		[Fact]
		public void TransferStatusLosingThePanelDisconnects()
		{
			using (PanelStandIn panel = Panel(0))
			Ui.Run(() =>
			{
				Ui.Connect(panel);
				Open<frmTransferSwitch_CFG>("menu_TSwitch", f => { });
				Open<frmTransferSwitch>("menuXfer", f =>
				{
					panel.Dispose();
					Ui.WaitFor(() => !f.Visible, 20000);
				});
				Assert.Contains(Ui.Messages, m => m.Contains("Lost Communication"));
				Assert.Contains(Ui.Messages, m => m.Contains("You Have Disconnected"));
				Assert.Equal(0, clsGlobal._connect);
				Assert.NotNull(Ui.Find<frmSite>());
			});
		}

		[Fact]
		public void TransferStatusOnASoftLoadingControllerFollowsThePanel()
		{
			using (PanelStandIn panel = Panel(10))
			Ui.Run(() =>
			{
				Ui.Connect(panel);
				StatusFollowsThePanel<frmTransferSwitch_STS>(panel);
			});
		}

		[Fact]
		public void IlcShowsThePanelsIlcData()
		{
			using (PanelStandIn panel = Ui.StartPanel(0))
			Ui.Run(() =>
			{
				uint ilc = clsGlobal.vtag("ILC_Data");
				panel.Write(0, ilc, new byte[] { 0x01, 0x02 });
				panel.Write(0, ilc + 0x33F, new byte[] { 0xAB });
				Ui.Connect(panel);
				string text = null;
				Open<frmILC>("menuILC", f => text = Ui.Field<TextBox>(f, "txtData").Text);
				Assert.StartsWith("000  01 02 00", text);
				Assert.Contains("330  00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 AB\r\n", text);
			});
		}

		[Fact]
		public void IlcOfflineSaysAConnectionIsNeeded()
		{
			Ui.Run(() =>
			{
				MainForm main = Ui.StartProgram(null);
				MainForm._set_offline = 1;
				main.EnableMenuPerConnectionStatus();
				string text = null;
				Open<frmILC>("menuILC", f => text = Ui.Field<TextBox>(f, "txtData").Text);
				Assert.Contains("connection to a panel is needed", text);
			});
		}
	}
}
