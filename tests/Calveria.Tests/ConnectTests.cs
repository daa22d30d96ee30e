using System;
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
	}
}
