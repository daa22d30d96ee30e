using System;
using System.Windows.Forms;
using Calveria;
using CalveriaPanel;
using Xunit;

namespace Calveria.Tests
{
	public class DiagnosticsTests
	{
		internal static PanelStandIn Panel(ushort type, string release = "3.2A ")
		{
			return new PanelStandIn(0, 1, type, "Generator Controller Release " + release, 2);
		}

		[Fact]
		public void AnalogInputsShowProcessedThenRawValues()
		{
			using (PanelStandIn panel = Panel(0))
			Ui.Run(() =>
			{
				Ui.Connect(panel);
				panel.Write(0, clsGlobal.vtag("AI_Result_start") + 4, new byte[] { 0, 0, 0x30, 0x39 });
				panel.WriteWord(0, clsGlobal.vtag("_Raw_A2D_Data_start") + 26, 777);
				panel.WriteWord(0, clsGlobal.vtag("_Raw_A2D_Data_start") + 18, 555);	// raw A/D word 9: generator volts A, channel 31
				string processed = null, raw = null;
				Ui.On<frmAIRes>(f =>
				{
					TextBox[] value = Ui.Field<TextBox[]>(f, "txtAIRes");
					Ui.WaitFor(() => value[1].Text == "12345", 3000);
					processed = value[1].Text;
					Ui.Field<RadioButton>(f, "radRaw").Checked = true;
					Ui.WaitFor(() => value[1].Text == "777", 4000);
					raw = value[1].Text + "/" + value[30].Text;
					f.Close();
				});
				Ui.Menu("menuAIRes");
				Assert.Equal("12345", processed);
				Assert.Equal("777/555", raw);
			});
		}

		[Fact]
		public void DigitalInputsOnH100ShowProcessedAndRawStates()
		{
			using (PanelStandIn panel = Panel(9))
			Ui.Run(() =>
			{
				Ui.Connect(panel);
				panel.Write(0, clsGlobal.vtag("DI_Results"), new byte[] { 0x80 });
				panel.Write(0, clsGlobal.vtag("DI_Raw_Bits"), new byte[] { 0x40 });
				string seen = null;
				Ui.On<frmDIRes>(f =>
				{
					Label[] state = Ui.Field<Label[]>(f, "lab_color");
					Label[] raw = Ui.Field<Label[]>(f, "lab_color_raw");
					Ui.WaitFor(() => state[0].Text == "ON" && raw[1].Text == "ON", 5000);
					seen = state[0].Text + state[1].Text + raw[0].Text + raw[1].Text;
					f.Close();
				});
				Ui.Menu("menuDIRes");
				Assert.Equal("ONOFFOFFON", seen);
			});
		}

		[Fact]
		public void DigitalOutputFunctionsFollowThePanel()
		{
			using (PanelStandIn panel = Panel(0))
			Ui.Run(() =>
			{
				panel.WriteText(0, clsGlobal.vtag("DO_Chan_Prom_start") + 2 * 32 + 2, "FUEL RELAY", 20);
				Ui.Connect(panel);
				uint addr = clsGlobal.vtag("DO_Results");
				panel.Write(0, addr, new byte[] { 0x80, 0, 0, 0x01 });
				string first = null, later = null, name = null;
				Ui.On<frmDORes1>(f =>
				{
					name = Ui.Field<Label[]>(f, "text_name")[2].Text.Trim();
					Label[] state = Ui.Field<Label[]>(f, "lab_color");
					Ui.WaitFor(() => state[0].Text == "ON", 3000);
					first = state[0].Text + state[1].Text + state[31].Text;
					panel.Write(0, addr, new byte[] { 0, 0x40 });
					Ui.WaitFor(() => state[9].Text == "ON", 3000);
					later = state[0].Text + state[9].Text;
					f.Close();
				});
				Ui.Menu("menuDORes");
				Assert.Equal("3. FUEL RELAY", name);
				Assert.Equal("ONOFFON", first);
				Assert.Equal("OFFON", later);
			});
		}

		[Fact]
		public void DigitalOutputFunctionsReadTheirOwnTextsWhenLoadingWasCancelled()
		{
			using (PanelStandIn panel = Panel(0))
			Ui.Run(() =>
			{
				panel.WriteText(0, clsGlobal.vtag("DO_Chan_Prom_start") + 119 * 32 + 2, "LAST OUTPUT", 20);
				for (int i = 0; i < 3; i++)	// the loading at connect, again by the genset view, and by the menu
					Ui.On<frmStartup_loading>(f => Ui.Call(f, "btnCancel_Click", f, EventArgs.Empty));
				Ui.Connect(panel);
				string name = null;
				Ui.On<frmDORes1>(f =>
				{
					Label[] text = Ui.Field<Label[]>(f, "text_name");
					Ui.WaitFor(() => Ui.Field<Button>(f, "btnClose").Enabled, 30000);
					name = text[119].Text.Trim();
					f.Close();
				});
				Ui.Menu("menuDORes");
				Assert.Equal(0, clsGlobal.log_text_done);
				Assert.Equal("120. LAST OUTPUT", name);
				frmDORes1 early = new frmDORes1(0);	// closed by its close box while the texts are still read
				early.Show();
				early.Close();
				Ui.Pump(5000);
				Assert.False(Ui.Field<System.Timers.Timer>(early, "timer1").Enabled);
			});
		}

		[Fact]
		public void DigitalOutputChannelsShowRawAndHuioBits()
		{
			using (PanelStandIn panel = Panel(9, "3.3A "))
			Ui.Run(() =>
			{
				Ui.Connect(panel);
				panel.Write(0, clsGlobal.vtag("DO_Raw_Bits"), new byte[] { 0x80, 0x40 });
				panel.Write(0, clsGlobal.vtag("_HUIO") + 4, new byte[] { 0x00, 0x01 });
				string seen = null;
				Ui.On<frmDORaw>(f =>
				{
					Label[] state = Ui.Field<Label[]>(f, "lab_color");
					Ui.WaitFor(() => state[0].Text == "ON", 3000);
					seen = state[0].Text + state[14].Text + state[16].Text + state[31].Text;
					f.Close();
				});
				Ui.Menu("menuDORaw");
				Assert.Equal("ONONOFFON", seen);
			});
		}
	}
}
