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
		internal const uint AI3_TEXT = 0x041640 + 3 * 32 + 2, START_TIME = 0x041400 + 8, COOL_TIME = 0x041400 + 14,
			SENSOR_SOURCE = 0x0434c0 + 52, NAMEPLATE = 0x041000;

		// When File Transfer shows, runs the action from its own message loop (so message boxes get answered)
		internal static void OnTransfer(Action<frmFileTransfer> act)
		{
			Ui.On<frmFileTransfer>(f => f.BeginInvoke((Action)(() => { act(f); f.Close(); })));
		}

		// File > File Transfer, "Start Reading from Panel" into the given file
		private static void ReadPanelToFile(string file)
		{
			OnTransfer(f =>
			{
				Ui.Field<TextBox>(f, "txtModelID").Text = file;
				Button start = Ui.Field<Button>(f, "btnStart1");
				start.PerformClick();
				Ui.WaitFor(() => start.Text == "&Finished", 120000);
			});
			Ui.Menu("menuFileTransfer");
		}

		// In the open File Transfer: names the file and serial, then "Start Downloading to Panel"
		private static void Download(frmFileTransfer f, string file)
		{
			Ui.Field<TextBox>(f, "txtFile_Name").Text = file;
			Ui.Field<TextBox>(f, "txt_write_serial").Text = "SN-77";
			Button start = Ui.Field<Button>(f, "btnStart2");
			start.PerformClick();
			Ui.WaitFor(() => start.Enabled, 120000);
		}

		// A copy of the shipped default configuration with the engine settings a user would give
		internal static string ConfigFile(ushort startTime)
		{
			System.Xml.Serialization.XmlSerializer x = new System.Xml.Serialization.XmlSerializer(typeof(clsConfig_file));
			clsConfig_file c;
			using (StreamReader r = new StreamReader(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, clsGlobal.DEFALT_FILE_NAME)))
				c = (clsConfig_file)x.Deserialize(r);
			c.eng_config.Start_Time = startTime;
			c.eng_config.Load_Accept_Frequency = 54;
			c.eng_config.Load_Accept_Voltage = 216;
			c.avr_config.Target_Volts = 240;
			c.avr_config.hvlim = 260;
			c.avr_config.lvlim = 200;
			string file = Path.GetTempFileName() + ".xml";
			using (StreamWriter w = new StreamWriter(file))
				x.Serialize(w, c);
			return file;
		}

		// Connection > Demo: the password dialog closed, then the panel type and the file
		private static void Demo(int type, string file)
		{
			Ui.On<frmPassword>(p => p.Close());
			Ui.On<frmoffline_get_type>(f =>
			{
				Ui.Field<ComboBox>(f, "combPanelType").SelectedIndex = type;
				Ui.Field<TextBox>(f, "txtFile").Text = file;
				Ui.Field<Button>(f, "btnOK").PerformClick();
			});
			Ui.Menu("mnuOffline");
		}

		[Fact]
		public void ReadingFromPanelSavesItsSettings()
		{
			using (PanelStandIn panel = Ui.StartPanel(0))
			{
				panel.WriteText(0, AI3_TEXT, "Coolant Level", 20);
				panel.WriteWord(0, START_TIME, 15);
				panel.WriteWord(0, SENSOR_SOURCE, 2);
				string file = Path.GetTempFileName() + ".xml";
				Ui.Run(() =>
				{
					Ui.Connect(panel);
					ReadPanelToFile(file);
				});
				clsConfig_file c = frmFileTransfer.DeserializeConfig(file);
				Assert.Equal("Coolant Level", c.AI_config_array[3].DisplayText);
				Assert.Equal(15, c.eng_config.Start_Time);
				Assert.Equal(2, c.gov_config.SensorSource);
				Assert.Equal(4, c.port_cfg.Length);
				Assert.Equal(9, c.Maintenance.Length);
			}
		}

		[Fact]
		public void PanelToFileToPanelCarriesTheSettings()
		{
			string file = Path.GetTempFileName() + ".xml";
			using (PanelStandIn a = Ui.StartPanel(0))
			using (PanelStandIn b = Ui.StartPanel(0))
			{
				a.WriteText(0, AI3_TEXT, "Coolant Level", 20);
				a.WriteWord(0, START_TIME, 15);
				a.WriteWord(0, SENSOR_SOURCE, 2);
				b.WriteText(0, AI3_TEXT, "Fuel Level", 20);
				b.WriteWord(0, START_TIME, 9);
				Ui.Run(() =>
				{
					Ui.Connect(a);
					ReadPanelToFile(file);
				});
				Ui.Run(() =>
				{
					Ui.Connect(b);
					clsGlobal.secu_level = 2;
					OnTransfer(f => Download(f, file));
					Ui.Menu("menuFileTransfer");
				});
				Assert.Equal("Coolant Level", b.ReadText(0, AI3_TEXT, 20).TrimEnd());
				Assert.Equal(15, b.ReadWord(0, START_TIME));
				Assert.Equal(2, b.ReadWord(0, SENSOR_SOURCE));
				Assert.Equal("SN-77", b.ReadText(0, NAMEPLATE, 64));
			}
		}

		[Fact]
		public void DownloadNeedsLevelTwoAndAsksForAnotherPanelType()
		{
			using (PanelStandIn panel = Ui.StartPanel(0))
			{
				Ui.Run(() =>
				{
					Ui.Connect(panel);
					string asked = null;
					bool again = false;
					OnTransfer(f =>
					{
						Download(f, clsGlobal.AppexePath + clsGlobal.H_DEFALT_FILE_NAME);
						clsGlobal.secu_level = 2;
						Ui.On<frmDownloadConfirm>(c => { asked = Ui.AllText(c); c.Close(); });
						Download(f, clsGlobal.AppexePath + clsGlobal.H_DEFALT_FILE_NAME);
						again = Ui.Field<Button>(f, "btnStart2").Enabled;
					});
					Ui.Menu("menuFileTransfer");
					Assert.Contains(Ui.Messages, m => m.Contains("is not sufficient"));
					Assert.True(again);
					Assert.Contains("H-100", asked);
					Assert.Contains("changes its type", asked);
				});
				Assert.Equal(0, panel.ReadWord(0, PanelStandIn.REG_PANEL_TYPE));
				Assert.Equal("", panel.ReadText(0, NAMEPLATE, 64));
			}
		}

		[Fact]
		public void DemoEditsTheChosenFile()
		{
			string file = ConfigFile(7);
			Ui.Run(() =>
			{
				MainForm main = Ui.StartProgram(null);
				Demo(0, file);
				Assert.NotNull(Ui.Find<frmFPanelForm>());
				Assert.Equal(0, clsGlobal._connect);
				clsGlobal.secu_level = 1;
				string shown = null;
				Ui.On<frmEngine>(f =>
				{
					shown = Ui.Field<TextBox>(f, "txtEngCFG5").Text;
					Ui.Field<TextBox>(f, "txtEngCFG5").Text = "11";
					Ui.Field<Button>(f, "btnApply").PerformClick();
					f.Close();
				});
				Ui.Menu("menuEngCFG");
				Assert.Equal("7", shown);
			});
			Assert.Equal(11, frmFileTransfer.DeserializeConfig(file).eng_config.Start_Time);
		}

		[Fact]
		public void DemoWithANewFileStartsFromTheDefaultsAndCancelLeavesOffline()
		{
			string file = Path.GetTempFileName() + ".xml";
			Ui.Run(() =>
			{
				MainForm main = Ui.StartProgram(null);
				Ui.On<frmPassword>(p => p.Close());
				Ui.On<frmoffline_get_type>(f => Ui.Field<Button>(f, "btnCancel").PerformClick());
				Ui.Menu("mnuOffline");
				Assert.Equal(0, MainForm._set_offline);
				Assert.True(Ui.Field<MenuItem>(main, "mnuOffline").Enabled);
				Ui.On<frmPassword>(p => p.Close());
				Ui.On<frmoffline_get_type>(f =>
				{
					Ui.Field<TextBox>(f, "txtFile").Text = Path.Combine(Path.GetTempPath(), "no-such-folder", "x.xml");
					Timer t = new Timer { Interval = 10 };	// outside the answering tick, so the message is answered
					t.Tick += delegate { t.Stop(); Ui.Field<Button>(f, "btnOK").PerformClick(); f.Close(); };
					t.Start();
				});
				Ui.Menu("mnuOffline");
				Assert.Contains(Ui.Messages, m => m.Contains("Cannot create the configuration file"));
				Assert.Equal(0, MainForm._set_offline);
				Demo(9, file);
				Assert.Equal(9, clsGlobal.panelType);
				Assert.Equal("Default configuration", clsGlobal.offline_file_description);
				File.WriteAllText(file + ".bad", "<Configurations><Engine>");		// a file cut short
				new frmFileTransfer().get_file_cfg(file + ".bad");
				Assert.Contains(Ui.Messages, m => m.Contains("Configurations:"));
				Assert.Equal("Default configuration", clsGlobal.offline_file_description);
			});
			Assert.Equal(9, frmFileTransfer.DeserializeConfig(file).avr_config.Panel_Type);
		}

		[Fact]
		public void TransferOptionOpensFileTransferAndMergesCommandLineFiles()
		{
			string overlay = Path.GetTempFileName() + ".xml";
			File.WriteAllText(overlay, "<Configurations><Engine><Start_Time>12</Start_Time></Engine></Configurations>");
			using (PanelStandIn panel = Ui.StartPanel(0))
			{
				panel.WriteWord(0, COOL_TIME, 77);
				bool opened = false;
				Ui.Run(() =>
				{
					Ui.StartProgram(panel, "-t", overlay);
					clsGlobal.secu_level = 2;
					OnTransfer(f =>
					{
						opened = true;
						Download(f, clsGlobal.AppexePath + clsGlobal.DEFALT_FILE_NAME);
					});
					Ui.ConnectSite();
				});
				Assert.True(opened);
				Assert.True(12 == panel.ReadWord(0, START_TIME), string.Join("|", Ui.Messages));
				Assert.Equal(0, panel.ReadWord(0, COOL_TIME));
			}
		}

		[Fact]
		public void AFileWithAnIncludeLoadsAlikeTheSecondTime()
		{
			string include = Path.GetTempFileName() + ".xml";
			File.WriteAllText(include, "<Configurations><Engine><Start_Time>12</Start_Time></Engine></Configurations>");
			string file = ConfigFile(7);
			File.WriteAllText(file, File.ReadAllText(file).Replace("<Analog_Input_Channels>",
				"<DCP_Include_array><DCP_Include_file>" + include + "</DCP_Include_file></DCP_Include_array><Analog_Input_Channels>"));
			Ui.Run(() =>
			{
				Ui.StartProgram(null);
				Demo(0, file);
				Ui.Menu("menuDisConnect");
				Demo(0, file);
				Assert.Equal(12, clsGlobal.eng.Start_Time);
				Assert.Equal(240, clsGlobal.reg.Target_Volts);
			});
		}
	}
}
