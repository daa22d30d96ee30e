using System.Windows.Forms;
using Calveria;
using CalveriaPanel;
using Xunit;

namespace Calveria.Tests
{
	public class DiagnosticsTests
	{
		static void T(string s){System.IO.File.AppendAllText("/tmp/h9trace",System.DateTime.Now.ToString("HH:mm:ss.fff ")+s+"\n");}

		internal static PanelStandIn Online(PanelStandIn panel)
		{
			Ui.StartProgram(panel);
			clsGlobal.panelType = (byte)panel.ReadWord(0, PanelStandIn.REG_PANEL_TYPE);
			clsGlobal.DCPVersionInfo = panel.ReadText(0, PanelStandIn.PRODUCT_VERSION, 64);
			clsGlobal.curSID = 1;
			clsGlobal.Modbus_comm.init_port(1);
			clsGlobal._connect = 1;
			clsGlobal.log_text_done = 1;
			clsGlobal.init_channel_number();
			Ui.On<frmStartup_loading>(f => f.Close());
			Ui.Find<frmSite>().Close();
			Ui.Pump(200);
			return panel;
		}

		internal static PanelStandIn Online(ushort type, string release = "3.2A ")
		{
			return Online(new PanelStandIn(0, 1, type, "Generator Controller Release " + release, 2));
		}

		[Fact]
		public void AnalogInputsShowProcessedThenRawValues()
		{
			Ui.Run(() =>
			{
				PanelStandIn panel = Online(0);
				panel.Write(0, clsGlobal.vtag("AI_Result_start") + 4, new byte[] { 0, 0, 0x30, 0x39 });
				panel.WriteWord(0, clsGlobal.vtag("_Raw_A2D_Data_start") + 26, 777);
				string processed = null, raw = null;
				Ui.On<frmAIRes>(f =>
				{
					TextBox[] value = Ui.Field<TextBox[]>(f, "txtAIRes");
					Ui.WaitFor(() => value[1].Text == "12345", 3000);
					processed = value[1].Text;
					Ui.Field<RadioButton>(f, "radRaw").Checked = true;
					Ui.WaitFor(() => value[1].Text == "777", 4000);
					raw = value[1].Text;
					f.Close();
				});
				Ui.Menu("menuAIRes");
				Assert.Equal("12345", processed);
				Assert.Equal("777", raw);
			});
		}

		[Fact]
		public void DigitalInputsOnH100ShowProcessedAndRawStates()
		{
			Ui.Run(() =>
			{
				PanelStandIn panel = Online(9);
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
			Ui.Run(() =>
			{
				PanelStandIn panel = Online(0);
				uint addr = clsGlobal.vtag("DO_Results");
				panel.Write(0, addr, new byte[] { 0x80, 0, 0, 0x01 });
				string first = null, later = null;
				Ui.On<frmDORes1>(f =>
				{
					Label[] state = Ui.Field<Label[]>(f, "lab_color");
					Ui.WaitFor(() => state[0].Text == "ON", 3000);
					first = state[0].Text + state[1].Text + state[31].Text;
					panel.Write(0, addr, new byte[] { 0, 0x40 });
					Ui.WaitFor(() => state[9].Text == "ON", 3000);
					later = state[0].Text + state[9].Text;
					f.Close();
				});
				Ui.Menu("menuDORes");
				Assert.Equal("ONOFFON", first);
				Assert.Equal("OFFON", later);
			});
		}

		[Fact]
		public void DigitalOutputChannelsShowRawAndHuioBits()
		{
			Ui.Run(() =>
			{
				PanelStandIn panel = Online(9, "3.3A ");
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
