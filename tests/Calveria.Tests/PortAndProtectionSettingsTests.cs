using System;
using System.Windows.Forms;
using Calveria;
using CalveriaPanel;
using Xunit;

namespace Calveria.Tests
{
	/// <summary>Air/Fuel, Thermal Protection, HUIO and port settings, opened from the Configuration menu.</summary>
	public class PortAndProtectionSettingsTests
	{
		const uint AIR_FUEL = 0x040c00, I2T = 0x043a40, I2T_RAM = 0x000408, HUIO = 0x043240, PORTS = 0x043480, CAN = 0x040d00;

		private static PanelStandIn Open(ushort type, string release, byte level)
		{
			PanelStandIn panel = new PanelStandIn(0, 1, type, "Generator Controller Release " + release, 1);
			clsGlobal.DCPVersionInfo = "";
			Ui.Connect(panel);
			Assert.Equal(1, clsGlobal._connect);
			clsGlobal.secu_level = level;
			return panel;
		}

		/// <summary>Opens the dialog by its menu item and runs the action on it once it is shown, then closes it.</summary>
		private static void Dialog<T>(string menu, Action<T> action) where T : Form
		{
			Exception err = null;
			Ui.On<T>(f => f.BeginInvoke(new Action(() => { try { action(f); } catch (Exception e) { err = e; } f.Close(); })));
			Ui.Menu(menu);
			if (err != null)
				throw new Exception("In " + typeof(T).Name, err);
		}

		private static T Ctl<T>(Form f, string name)
		{
			return Ui.Field<T>(f, name);
		}

		[Fact]
		public void AirFuelApplyWritesTheBlockAndKeepsThePeriod()
		{
			Ui.Run(() =>
			{
				using (PanelStandIn panel = Open(0, "3.2A ", 1))
				{
					panel.WriteWord(0, AIR_FUEL + 2, 500);	// Period
					panel.WriteWord(0, AIR_FUEL + 4, 30);	// PulseWidth
					string shown = null;
					Dialog<frmAirFuel>("menuAirFuel", f =>
					{
						shown = Ctl<TextBox>(f, "txtPulseWidth").Text;
						Ctl<CheckBox>(f, "chkEnable").Checked = true;
						Ctl<TextBox>(f, "txtKpUp").Text = "12";
						Ctl<TextBox>(f, "txtStep").Text = "7";
						Ctl<Button>(f, "btnApply").PerformClick();
						Assert.Empty(Ui.Messages);
						panel.SlaveID = 9;	// the panel falls silent: the Apply is not passed over quietly
						Ctl<Button>(f, "btnApply").PerformClick();
						panel.SlaveID = 1;
					});
					Assert.Equal("30", shown);
					Assert.Contains(Ui.Messages, m => m.Contains("could not be written to the panel"));
					Assert.Equal(new byte[] { 0, 1, 0x01, 0xF4, 0, 30, 0, 12, 0, 0, 0, 7 }, panel.Read(0, AIR_FUEL, 12));
				}
			});
		}

		[Fact]
		public void ThermalProtectionShowsLimitsAndApplyWritesTheBlock()
		{
			Ui.Run(() =>
			{
				using (PanelStandIn panel = Open(0, "3.2A ", 1))
				{
					panel.Write(0, I2T, new byte[] { 0, 0, 0, 0, 0, 150 });
					panel.Write(0, I2T_RAM, new byte[] { 0, 0, 0, 37, 0, 0, 0, 12, 0, 0, 0, 5 });
					string info = null, stator = null;
					Dialog<frmI2T_CFG>("menuI2T", f =>
					{
						stator = Ctl<TextBox>(f, "txtStator").Text;
						info = Ctl<Label>(f, "lblInfo").Text;
						Ctl<CheckBox>(f, "chkEnable").Checked = true;
						Ctl<TextBox>(f, "txtRotor").Text = "120";
						Ctl<RadioButton>(f, "rad520").Checked = true;
						Ctl<Button>(f, "btnApply").PerformClick();
						Assert.Empty(Ui.Messages);
						panel.SlaveID = 9;
						Ctl<Button>(f, "btnApply").PerformClick();
						panel.SlaveID = 1;
					});
					Assert.Contains(Ui.Messages, m => m.Contains("could not be written to the panel"));
					Assert.Equal("150", stator);
					Assert.Contains("Stator Thermal Limit:  37%", info);
					Assert.Contains("Bar Thermal Limit:  5%", info);
					Assert.Equal(new byte[] { 0, 1, 0, 0, 0, 150, 0, 0, 0, 120, 0, 0, 0, 1 }, panel.Read(0, I2T, 14));
				}
			});
		}

		[Fact]
		public void HuioSetupWritesTheEnableBits()
		{
			Ui.Run(() =>
			{
				using (PanelStandIn panel = Open(9, "3.3A ", 2))
				{
					panel.WriteWord(0, HUIO, 0x0102);
					bool second = false;
					Dialog<frmHUIO_setup>("menuHUIOSEtup", f =>
					{
						CheckBox[] chk = Ctl<CheckBox[]>(f, "chkHUIO");
						second = chk[1].Checked;
						chk[0].Checked = true;
						chk[1].Checked = false;
						chk[3].Checked = true;
						Ctl<Button>(f, "btnApply").PerformClick();
					});
					Assert.True(second);
					Assert.Equal(0x0109, panel.ReadWord(0, HUIO));
				}
			});
		}

		[Fact]
		public void HuioSetupOfflineSavesToTheOfflineFile()
		{
			string file = System.IO.Path.GetTempFileName();
			Ui.Run(() =>
			{
				Ui.StartProgram(null);
				MainForm._set_offline = 1;
				clsGlobal.offline_file_name = file;
				clsGlobal.panelType = 9;
				clsGlobal.DCPVersionInfo = "";
				clsGlobal.HUIO.Enable = 4;
				Dialog<frmHUIO_setup>("menuHUIOSEtup", f =>
				{
					CheckBox[] chk = Ctl<CheckBox[]>(f, "chkHUIO");
					Assert.True(chk[2].Checked);
					chk[0].Checked = true;
					Ctl<Button>(f, "btnApply").PerformClick();
				});
			});
			Assert.Equal(5, frmFileTransfer.DeserializeConfig(file).HUIO.Enable);
			System.IO.File.Delete(file);
		}

		[Fact]
		public void HuioSetupOnAPanelWithoutHuioIsNotSupported()
		{
			Ui.Run(() =>
			{
				using (PanelStandIn panel = Open(0, "3.3A ", 2))
				{
					string text = null;
					bool apply = true;
					Dialog<frmHUIO_setup>("menuHUIOSEtup", f => { text = Ui.AllText(f); apply = Ctl<Button>(f, "btnApply").Enabled; });
					Assert.Contains("not supported", text);
					Assert.False(apply);
				}
			});
		}

		[Fact]
		public void PortSettingsApplyWritesPortsChecksumAndCanFlags()
		{
			Ui.Run(() =>
			{
				using (PanelStandIn panel = Open(0, "3.2A ", 2))
				{
					panel.Write(0, PORTS, new byte[] { 1, 3, 0, 1, 2, 3, 2, 5, 0, 0, 0, 1, 0, 0, 0, 1, 7, 27 });
					panel.Write(0, CAN, new byte[] { 0, 3, 255, 4 });
					string id = null, can = null, title = null;
					Dialog<frmPortCFG>("mPanelPortCFG", f =>
					{
						TextBox[] ids = Ctl<TextBox[]>(f, "txtID");
						Ui.WaitFor(() => ids[1].Text == "5", 3000);
						id = ids[1].Text;
						can = Ctl<TextBox>(f, "txtCANFlags").Text;
						Ctl<ComboBox[]>(f, "combBaud")[1].SelectedIndex = 5;
						ids[1].Text = "7";
						Ctl<TextBox>(f, "txtCANFlags").Text = "0005";
						Ctl<Button>(f, "btnApply").PerformClick();
						Ui.WaitFor(() => f.Text.EndsWith("OK"), 3000);
						title = f.Text;
					});
					Assert.Equal("5", id);
					Assert.Equal("0003", can);
					Assert.EndsWith("OK", title);
					Assert.Equal(new byte[] { 1, 3, 0, 1, 2, 5, 2, 7, 0, 0, 0, 1, 0, 0, 0, 1, 7, 30 }, panel.Read(0, PORTS, 18));
					Assert.Equal(new byte[] { 0, 5, 255, 4 }, panel.Read(0, CAN, 4));
				}
			});
		}

		[Fact]
		public void ModbusIdOutOfRangeIsRefusedAndNothingIsWritten()
		{
			Ui.Run(() =>
			{
				using (PanelStandIn panel = Open(0, "3.2A ", 2))
				{
					byte[] before = { 1, 3, 0, 1, 2, 3, 2, 5, 0, 0, 0, 1, 0, 0, 0, 1, 7, 27 };
					panel.Write(0, PORTS, before);
					Dialog<frmPortCFG>("mPanelPortCFG", f =>
					{
						TextBox[] ids = Ctl<TextBox[]>(f, "txtID");
						Ui.WaitFor(() => ids[1].Text == "5", 3000);
						ids[0].Text = "300";
						Ctl<Button>(f, "btnApply").PerformClick();
					});
					Assert.Contains(Ui.Messages, m => m.Contains("The range of 'Modbus ID' of Port 0 is 1 - 247"));
					Assert.Equal(before, panel.Read(0, PORTS, 18));
				}
			});
		}

		[Fact]
		public void AtSecurityLevelZeroThePanelSettingsAreReadOnly()
		{
			Ui.Run(() =>
			{
				using (PanelStandIn panel = Open(0, "3.2A ", 0))
				{
					bool apply = true;
					Dialog<frmAirFuel>("menuAirFuel", f => apply = Ctl<Button>(f, "btnApply").Enabled);
					Assert.False(apply);
				}
			});
		}
	}
}
