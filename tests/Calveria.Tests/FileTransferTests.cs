using System;
using System.IO;
using System.Windows.Forms;
using Calveria;
using CalveriaPanel;
using Xunit;

namespace Calveria.Tests
{
	public class FileTransferTests
	{
		// File > File Transfer, "Start Reading from Panel" into the given file
		private static void ReadPanelToFile(string file)
		{
			Ui.On<frmFileTransfer>(f =>
			{
				Ui.Field<TextBox>(f, "txtModelID").Text = file;
				Button start = Ui.Field<Button>(f, "btnStart1");
				start.PerformClick();
				Ui.WaitFor(() => start.Text == "&Finished", 120000);
				f.Close();
			});
			Ui.Menu("menuFileTransfer");
		}

		[Fact]
		public void ReadingFromPanelSavesItsSettings()
		{
			using (PanelStandIn panel = Ui.StartPanel(0))
			{
				panel.WriteText(0, 0x041640 + 3 * 32 + 2, "Coolant Level", 20);
				panel.WriteWord(0, 0x041400 + 8, 15);	// engine start time
				string file = Path.GetTempFileName() + ".xml";
				Ui.Run(() =>
				{
					Ui.Connect(panel);
					ReadPanelToFile(file);
				});
				string xml = File.ReadAllText(file);
				Assert.Contains("Coolant Level", xml);
			}
		}
	}
}
