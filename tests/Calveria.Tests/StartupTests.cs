using System.Windows.Forms;
using Calveria;
using Xunit;

namespace Calveria.Tests
{
	public class StartupTests
	{
		[Fact]
		public void MainWindowOpensWithMenusAndSiteTable()
		{
			Ui.Run(() =>
			{
				MainForm main = Ui.StartProgram(null);
				Assert.Equal("Calveria-DCP", main.Text);
				Assert.NotNull(Ui.Find<frmSite>());
				Assert.True(Ui.Field<MenuItem>(main, "menuConnect").Enabled);
				Assert.False(Ui.Field<MenuItem>(main, "menuDisConnect").Enabled);
				Assert.False(Ui.Field<MenuItem>(main, "menuFileTransfer").Enabled);
			});
		}

		[Fact]
		public void AboutShowsProductAndVersion()
		{
			Ui.Run(() =>
			{
				Ui.StartProgram(null);
				string text = null;
				Ui.On<frmAbout>(f => { text = Ui.AllText(f); f.Close(); });
				Ui.Menu("menuAbout");
				Assert.Contains("Calveria-DCP", text);
				Assert.Contains("Version " + clsGlobal.version_number, text);
			});
		}

		[Fact]
		public void LargeToolbarTogglesAndExitCloses()
		{
			Ui.Run(() =>
			{
				MainForm main = Ui.StartProgram(null);
				ToolBar bar = Ui.Field<ToolBar>(main, "main_toolBar");
				Ui.Menu("menuLargeToolbar");
				Assert.Equal(64, bar.ButtonSize.Width);
				Ui.Menu("menuLargeToolbar");
				Assert.Equal(27, bar.ButtonSize.Width);
				Ui.Menu("menuExit");
				Ui.Pump(200);
				Assert.True(main.IsDisposed || !main.Visible);
			});
		}
	}
}
