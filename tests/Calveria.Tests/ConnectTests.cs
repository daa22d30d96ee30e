using System;
using System.Data;
using System.Windows.Forms;
using Calveria;
using CalveriaPanel;
using Xunit;

namespace Calveria.Tests
{
	public class ConnectTests
	{
		[Fact]
		public void SerialConnectReadsTypeLoadsConfigAndOpensView()
		{
			using (PanelStandIn panel = Ui.StartPanel(0))
			{
				panel.WriteText(0, 0x041640 + 2, "Oil Temp", 20);	// AI channel 0's display text
				Ui.Run(() =>
				{
					MainForm main = Ui.Connect(panel);
					Assert.Equal(1, clsGlobal._connect);
					Assert.Equal(0, clsGlobal.panelType);
					Assert.Equal(1, clsGlobal.log_text_done);
					Assert.Equal("Oil Temp", clsGlobal.AnalogNonCachedArray[0].DisplayText.Trim());
					Assert.True(Ui.Field<MenuItem>(main, "menuDisConnect").Enabled);
					Assert.True(Ui.Field<MenuItem>(main, "menuFileTransfer").Enabled);
					Assert.Equal("Serial connection", Ui.Field<StatusBarPanel>(main, "stb_con_speed").Text);
					Assert.NotNull(Ui.Find<frmFPanelForm>());
					Assert.Equal(60, panel.ReadWord(0, clsGlobal.vtag("_Modem_Inhibit")));
				});
			}
		}
			[Fact]
		public void SiteRowClickFillsTheSiteFields()
		{
			Ui.Run(() =>
			{
				Ui.StartProgram(null);
				frmSite site = Ui.Find<frmSite>();
				DataGrid grid = Ui.Field<DataGrid>(site, "SitedataGrid");
				grid.CurrentCell = new DataGridCell(0, 0);
				Ui.Call(site, "SitedataGrid_MouseUp", grid, new MouseEventArgs(MouseButtons.Left, 1, 5, 5, 0));
				Assert.Equal("Main Site", Ui.Field<Label>(site, "labSiteName").Text);
				Assert.Equal("5551234", Ui.Field<Label>(site, "labTelNo").Text);
				Assert.Equal(1, clsGlobal.curSID);
			});
		}

		[Fact]
		public void SiteEditsAreSavedByEnterAndApplyAndReloaded()
		{
			Ui.Run(() =>
			{
				Ui.StartProgram(null);
				frmSite site = Ui.Find<frmSite>();
				DataTable table = ((DataSet)Ui.Field<DataGrid>(site, "SitedataGrid").DataSource).Tables[0];
				try
				{
					table.Rows[0][2] = "5559876";
					Ui.OnMessage("Change have been saved", DialogResult.OK);
					Ui.Call(site, "SitedataGrid_KeyDown", site, new KeyEventArgs(Keys.Enter));
					table.Rows[0][1] = "North Site";
					Ui.OnMessage("Change have been saved", DialogResult.OK);
					Ui.Field<Button>(site, "btnApply").PerformClick();
					Assert.Equal(2, Ui.Messages.FindAll(m => m.Contains("Change have been saved")).Count);

					Ui.Menu("menuExit");
					Ui.StartProgram(null);
					DataTable reloaded = ((DataSet)Ui.Field<DataGrid>(Ui.Find<frmSite>(), "SitedataGrid").DataSource).Tables[0];
					Assert.Equal("North Site", reloaded.Rows[0][1]);
					Assert.Equal("5559876", reloaded.Rows[0][2]);
					table = reloaded;
				}
				finally
				{
					table.Rows[0][1] = "Main Site";
					table.Rows[0][2] = "5551234";
					Ui.OnMessage("Change have been saved", DialogResult.OK);
					Ui.Call(Ui.Find<frmSite>(), "updateDB");
				}
			});
		}

		[Fact]
		public void SilentPanelOffersSlaveIdCheckThenOfflineWork()
		{
			using (PanelStandIn panel = Ui.StartPanel(0, 9))	// answers slave 9 only: the site's slave 1 is silent
			Ui.Run(() =>
			{
				Ui.StartProgram(panel);
				Ui.On<frmPassword>(p => { p.DialogResult = DialogResult.OK; p.Close(); });
				Ui.OnMessage("No response from panel", DialogResult.No);
				Ui.OnMessage("work offline", DialogResult.No);
				frmSite site = Ui.Find<frmSite>();
				Ui.Call(site, "btnConnect_Click", site, EventArgs.Empty);
				Assert.Contains(Ui.Messages, m => m.Contains("Do you want to check the slave ID?"));
				Assert.Contains(Ui.Messages, m => m.Contains("Do you want to work offline?"));
				Assert.Equal(0, clsGlobal._connect);
			});
		}

		[Fact]
		public void FailedPortOpenShowsErrorAndPortSettings()
		{
			Ui.Run(() =>
			{
				Ui.StartProgram(null);
				bool portForm = false;
				Ui.On<frmPassword>(p => { p.DialogResult = DialogResult.OK; p.Close(); });
				Ui.On<clsPortListCFG>(f => { portForm = true; f.Close(); });
				frmSite site = Ui.Find<frmSite>();
				Ui.Call(site, "btnConnect_Click", site, EventArgs.Empty);
				Assert.Contains(Ui.Messages, m => m.Contains("Open port error"));
				Assert.True(portForm);
			});
		}

		[Fact]
		public void VersionShowsThePanelsText()
		{
			using (PanelStandIn panel = Ui.StartPanel(0))
			{
				Ui.Run(() =>
				{
					Ui.Connect(panel);
					string text = null;
					Ui.On<frmVersion>(f => { text = Ui.AllText(f); f.Close(); });
					Ui.Menu("menuVersionInfo");
					Assert.Contains("Generator Controller Release 3.2A", text);
				});
			}
		}

		[Fact]
		public void DisconnectClearsModemInhibitAndClosesThePort()
		{
			using (PanelStandIn panel = Ui.StartPanel(0))
			{
				Ui.Run(() =>
				{
					MainForm main = Ui.Connect(panel);
					Ui.Menu("menuDisConnect");
					Assert.Equal(0, panel.ReadWord(0, clsGlobal.vtag("_Modem_Inhibit")));
					Assert.False(clsGlobal.Modbus_comm.clsComm.PortOpen);
					Assert.True(Ui.Field<MenuItem>(main, "menuConnect").Enabled);
					Assert.False(Ui.Field<MenuItem>(main, "menuFileTransfer").Enabled);
				});
			}
		}
	}
}
