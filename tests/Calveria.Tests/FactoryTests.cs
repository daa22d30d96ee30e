using System;
using System.IO;
using System.Windows.Forms;
using Calveria;
using CalveriaPanel;
using Xunit;

namespace Calveria.Tests
{
	public class FactoryTests
	{
		private static string Factory(params string[] orders)
		{
			string path = Path.Combine(Path.GetTempPath(), "factory" + Guid.NewGuid().ToString("N").Substring(0, 8));
			Directory.CreateDirectory(path + "/orders");
			Directory.CreateDirectory(path + "/template");
			File.WriteAllLines(path + "/orders/orders.csv", orders);
			File.WriteAllText(path + "/template/G_2.4L_standby.xml", "<Configurations />");
			File.WriteAllText(path + "/template/D_4.5L_prime.xml", "<Configurations />");
			return path;
		}

		private static string Order(string serial, string fuel, string engine, string date)
		{
			return serial + ",SG,\"" + fuel + "\",60,V1,3,60,\"" + engine + " L\",NG,1800,H,S,E,M,B,-," + date + ",,";
		}

		[Fact]
		public void SerialAndPathOpenFactoryFormWithTheTemplateSaveItAndDownloadIt()
		{
			string path = Factory(Order("1234567", "GAS", "2.4", "2024-03-01"));
			File.Copy(FileTransferTests.ConfigFile(27), path + "/template/G_2.4L_standby.xml", true);
			using (PanelStandIn panel = Ui.StartPanel(0))
			{
				Ui.Run(() =>
				{
					string config = null;
					Ui.On<frmFactoryProgramming>(f => { config = Ui.Field<TextBox>(f, "txtConfig").Text; Ui.Field<Button>(f, "btnOK").PerformClick(); });
					Ui.StartProgram(panel, "-s", "1234567", "-p", path);
					Assert.Equal("G_2.4L_standby.xml", config);
					Assert.Equal("1234567", clsAppSettings.Serial_Number);
					Assert.Equal(path, clsAppSettings.Path);
					Assert.Equal("G_2.4L_standby.xml", clsAppSettings.Config_Name);
					Ui.ConnectSite();
					clsGlobal.secu_level = 2;
					FileTransferTests.OnTransfer(f =>
					{
						Button start = Ui.Field<Button>(f, "btnStart2");
						start.PerformClick();
						Ui.WaitFor(() => start.Enabled, 120000);
					});
					Ui.Menu("menuFileTransfer");
				});
				Assert.Equal(27, panel.ReadWord(0, FileTransferTests.START_TIME));
				Assert.Equal("1234567", panel.ReadText(0, FileTransferTests.NAMEPLATE, 64));
			}
		}

		[Fact]
		public void LookUpTakesTheNewestOrderOfTheSerial()
		{
			string path = Factory(Order("777", "GAS", "2.4", "2023-01-10"), Order("777", "DIESEL", "4.5", "2024-06-30"),
				Order("778", "GAS", "2.4", "2025-01-01"));
			CommandLine_struct line = new CommandLine_struct();
			line.ParseArgs(new string[] { "-s", "777", "-p", path });
			Assert.Equal("D_4.5L_prime.xml", line.ConfigName);
		}

		[Fact]
		public void ConfigOptionBecomesTheFileTransferDownloadFile()
		{
			using (PanelStandIn panel = Ui.StartPanel(0))
			{
				Ui.Run(() =>
				{
					Ui.On<frmFactoryProgramming>(f => Ui.Field<Button>(f, "btnOK").PerformClick());
					MainForm main = Ui.StartProgram(panel, "-c", "/tmp/template.xml");
					Ui.ConnectSite();
					string file = null;
					Ui.On<frmFileTransfer>(f => { file = Ui.Field<TextBox>(f, "txtFile_Name").Text; f.Close(); });
					Ui.Menu("menuFileTransfer");
					Assert.Equal("/tmp/template.xml", file);
				});
			}
		}

		[Fact]
		public void EepromDumpIsBehindTheDongleAndWritesThePanelsPages()
		{
			using (PanelStandIn panel = Ui.StartPanel(0))
			{
				panel.WriteText(0, 0x040000, "EEPROM START", 16);
				panel.WriteText(0, 0x047FC0, "EEPROM END", 16);
				string file = Path.GetTempFileName();
				Ui.Run(() =>
				{
					MainForm main = Ui.Connect(panel);
					Assert.False(Ui.Field<MenuItem>(main, "menuEEPROM").Visible);
					Ui.Call(main, "Release_res");	// pauses the genset view as menuEEPROM_Click does
					frmEEPromDump first = new frmEEPromDump();
					first.Show();
					Ui.Field<TextBox>(first, "txtFileName").Text = file;
					Ui.Field<Button>(first, "btnStart").PerformClick();
					first.Close();	// closed from its title bar while dumping
					frmEEPromDump dump = new frmEEPromDump();
					dump.Show();
					Ui.Field<TextBox>(dump, "txtFileName").Text = file;
					Ui.Field<Button>(dump, "btnStart").PerformClick();
					Assert.True(Ui.WaitFor(() => Ui.Field<Button>(dump, "btnStart").Enabled, 60000));
					dump.Close();
				});
				byte[] bytes = File.ReadAllBytes(file);
				Assert.Equal(512 * 64, bytes.Length);
				Assert.Equal(panel.Read(0, 0x040000, 64), Slice(bytes, 0));
				Assert.Equal(panel.Read(0, 0x047FC0, 64), Slice(bytes, 511 * 64));
			}
		}

		private static byte[] Slice(byte[] b, int at)
		{
			byte[] s = new byte[64];
			Array.Copy(b, at, s, 0, 64);
			return s;
		}

		[Fact]
		public void SoftwareUpgradeCallsTheLoaderWithTheSitesSlaveAndPort()
		{
			Ui.Run(() =>
			{
				Ui.StartProgram(null);
				clsGlobal.secu_level = 2;
				Ui.Field<Button>(Ui.Find<frmSite>(), "btnCodeLoader").PerformClick();
				Assert.Contains(Ui.Messages, m => m.Contains("No panel answered the bootloader at slave address 1 on COM1"));
			});
		}

		[Fact]
		public void SoftwareUpgradeNeedsLevelTwo()
		{
			Ui.Run(() =>
			{
				Ui.StartProgram(null);
				Ui.On<frmPassword>(p => { p.DialogResult = DialogResult.OK; p.Close(); });
				Ui.Field<Button>(Ui.Find<frmSite>(), "btnCodeLoader").PerformClick();
				Assert.Contains(Ui.Messages, m => m.Contains(clsGlobal.Security_warning));
				Assert.DoesNotContain(Ui.Messages, m => m.Contains("bootloader"));
			});
		}
			[Fact]
		public void HelpIndexAndAFormsHelpButtonOpenTheirPages()
		{
			string dir = Path.Combine(Path.GetTempPath(), "viewer" + Guid.NewGuid().ToString("N").Substring(0, 8));
			Directory.CreateDirectory(dir);
			string opened = Path.Combine(dir, "opened.txt");
			File.WriteAllText(Path.Combine(dir, "viewer"), "#!/bin/sh\necho \"$1\" >> " + opened + "\n");
			System.Diagnostics.Process.Start("chmod", "+x " + Path.Combine(dir, "viewer")).WaitForExit();
			Environment.SetEnvironmentVariable("MONO_HELP_VIEWER", Path.Combine(dir, "viewer"));
			Ui.Run(() =>
			{
				Ui.StartProgram(null);
				Ui.Menu("menuHelpIndex");
				Ui.Field<Button>(Ui.Find<frmSite>(), "btnHelp").PerformClick();
				frmDO_CH channels = new frmDO_CH();		// as the Digital Output Channel menu makes it
				Ui.Call(channels, "btnHelp_Click", channels, EventArgs.Empty);
				Ui.WaitFor(() => File.Exists(opened) && File.ReadAllLines(opened).Length == 3, 5000);
			});
			string[] pages = File.ReadAllLines(opened);
			Assert.EndsWith("help/index.html", pages[0]);
			Assert.EndsWith("help/User_Site_Table.html", pages[1]);
			Assert.EndsWith("help/Digital_Output_Channel.html", pages[2]);
			Assert.All(pages, p => Assert.Contains("<h1>", File.ReadAllText(p)));
		}
	}
}
