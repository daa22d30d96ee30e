using System;
using System.Windows.Forms;
using Calveria;
using CalveriaPanel;
using Xunit;

namespace Calveria.Tests
{
	/// <summary>Modem connections with the panel stand-in behind a modem on COM3: dial a site, take a panel's call, hang up.</summary>
	public class ModemTests
	{
		private static void RunWithModem(Action<MainForm, ModemStandIn> body)
		{
			using (ModemStandIn modem = new ModemStandIn(0, 1, 0, "Generator Controller Release 3.2A ", 2))
			Ui.Run(() =>
			{
				try
				{
					MainForm main = Ui.StartProgram(null);
					Environment.SetEnvironmentVariable("COM3", "127.0.0.1:" + modem.Port);
					clsPort.current_modem_port = 3;
					clsGlobal.SET_STRING = clsGlobal.DEFAULT_SET_STRING;
					body(main, modem);
				}
				finally
				{
					Environment.SetEnvironmentVariable("COM3", null);
					clsAppSettings.Connect_Type = 1;
				}
			});
		}

		private static void Dial()
		{
			frmSite site = Ui.Find<frmSite>();
			Ui.Field<RadioButton>(site, "radioModem").Checked = true;
			Ui.On<frmPassword>(p => { p.DialogResult = DialogResult.OK; p.Close(); });
			Ui.Call(site, "btnConnect_Click", site, EventArgs.Empty);
			Ui.WaitFor(() => clsGlobal._connect > 0 && Ui.Find<frmSite>() == null || Ui.Messages.Count > 0, 20000);
		}

		[Fact]
		public void ModemConnectDialsTheSiteAndOpensThePanelView()
		{
			RunWithModem((main, modem) =>
			{
				Dial();
				Assert.Contains("ATDT5551234", modem.Commands);
				Assert.Equal("Modem connection  33600", Ui.Field<StatusBarPanel>(main, "stb_con_speed").Text);
				Assert.Equal(1, clsGlobal.log_text_done);
				Assert.NotNull(Ui.Find<frmFPanelForm>());
			});
		}

		[Fact]
		public void WaitingCallTakesTheRingingPanelAndOpensItsView()
		{
			RunWithModem((main, modem) =>
			{
				clsPort.current_modem_port = 1;
				Ui.On<frmDialoutCFG>(f =>
				{
					Ui.Field<ComboBox>(f, "cmbModemPort").SelectedIndex = 2;
					Ui.Field<Button>(f, "btnOK").PerformClick();
				});
				Ui.On<frmWaitingCall>(f =>
				{
					Ui.WaitFor(() => modem.Commands.Contains(clsGlobal.DEFAULT_SET_STRING), 5000);
					modem.Ring();
				});
				frmSite site = Ui.Find<frmSite>();
				Ui.Call(site, "button2_Click", site, EventArgs.Empty);
				Ui.WaitFor(() => clsGlobal._connect > 0 && Ui.Find<frmSite>() == null, 20000);
				Assert.Equal("Modem connection  33600", Ui.Field<StatusBarPanel>(main, "stb_con_speed").Text);
				Assert.NotNull(Ui.Find<frmFPanelForm>());
			});
		}

		[Fact]
		public void BusyEndsTheDialAndDisconnectHangsUp()
		{
			RunWithModem((main, modem) =>
			{
				modem.DialReply = "BUSY";
				Dial();
				Assert.Contains(Ui.Messages, m => m.Contains("BUSY"));
				Assert.Contains("ATH0", modem.Commands);
				Assert.False(clsGlobal.Modbus_comm.clsComm.PortOpen);

				modem.DialReply = null;
				Dial();
				Assert.True(modem.Online);
				lock (modem.Commands)
					modem.Commands.Clear();
				Ui.Menu("menuDisConnect");
				Assert.Equal(new[] { "ATH0" }, modem.Commands);
				Assert.False(modem.Online);
				Assert.False(clsGlobal.Modbus_comm.clsComm.PortOpen);
			});
		}
	}
}
