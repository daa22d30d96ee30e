using System;
using System.Windows.Forms;
using Calveria;
using CalveriaPanel;
using Xunit;

namespace Calveria.Tests
{
	public class GensetSettingsTests
	{
		static PanelStandIn Online(ushort type)
		{
			PanelStandIn p = Ui.StartPanel(type);
			Ui.Connect(p);
			return p;
		}

		// Opens the form (menu item name, or an action) and runs the test's action on it once it is shown.
		static void Drive<T>(object open, Action<T> act) where T : Form
		{
			Exception err = null;
			Ui.On<T>(f => f.BeginInvoke((Action)(() =>
			{
				try { act(f); } catch (Exception e) { err = e; }
				f.Close();
			})));
			if (open is string)
				Ui.Menu((string)open);
			else
				((Action)open)();
			if (err != null)
				throw new Exception("In " + typeof(T).Name, err);
		}

		static void Set(Form f, string field, string text)
		{
			Ui.Field<Control>(f, field).Text = text;
		}

		static void Apply(Form f)
		{
			Ui.Field<Button>(f, "btnApply").PerformClick();
		}

		[Fact]
		public void RegulatorFromToolbarAppliesTargetVoltsAndGain()
		{
			Ui.Run(() =>
			{
				using (PanelStandIn p = Online(9))
				{
					p.WriteWord(0, 0x043540, 100);
					p.WriteWord(0, 0x043546, 240);
					p.WriteWord(0, 0x043564, 0x1E05);
					clsGlobal.secu_level = 1;
					MainForm main = clsGlobal.main_form;
					Action toolbar = () => Ui.Call(main, "main_toolBar_ButtonClick", main,
						new ToolBarButtonClickEventArgs(Ui.Field<ToolBarButton>(main, "toolBarRegulator")));
					Drive<frmRegulator>(toolbar, f =>
					{
						Assert.Equal("100", Ui.Field<TextBox>(f, "txtRegKP").Text);
						Set(f, "txtRegKP", "150");
						Set(f, "txtTargetVolts", "480");
						Ui.Field<CheckBox>(f, "chkMultiVoltage").Checked = true;
						Apply(f);
					});
					Assert.Empty(Ui.Messages);
					Assert.Equal(150, p.ReadWord(0, 0x043540));
					Assert.Equal(480, p.ReadWord(0, 0x043546));
					Assert.Equal(0x1E05, p.ReadWord(0, 0x043564));
					Assert.Equal(1, p.ReadWord(0, 0x043566));
					Assert.Equal(new byte[] { 0, 1, 0x01, 0xE0 }, p.Read(0, 0x000458, 4));
					Drive<frmRegulator>("menuRegCFG", f =>
					{
						Assert.Equal("150", Ui.Field<TextBox>(f, "txtRegKP").Text);
						Assert.Equal("480", Ui.Field<TextBox>(f, "txtTargetVolts").Text);
					});
				}
			});
		}

		[Fact]
		public void GovernorAppliesGainAndActuatorType()
		{
			Ui.Run(() =>
			{
				using (PanelStandIn p = Online(0))
				{
					p.WriteWord(0, 0x0434c0, 300);
					p.WriteWord(0, 0x0434ce, 6000);
					p.WriteWord(0, 0x0434ea, 9);
					clsGlobal.secu_level = 1;
					Drive<frmGovernor>("menuGovCFG", f =>
					{
						Assert.Equal("300", Ui.Field<TextBox>(f, "txtStandbyKP").Text);
						Assert.Equal("9", Ui.Field<TextBox>(f, "txtSoftStartTimer").Text);
						Set(f, "txtStandbyKP", "320");
						Ui.Field<ComboBox>(f, "combActuator").SelectedIndex = 2;
						Apply(f);
					});
					Assert.Empty(Ui.Messages);
					Assert.Equal(320, p.ReadWord(0, 0x0434c0));
					Assert.Equal(2, p.ReadWord(0, 0x0434d2));
					Assert.Equal(6000, p.ReadWord(0, 0x0434ce));
					Assert.Equal(9, p.ReadWord(0, 0x0434ea));
					Drive<frmGovernor>("menuGovCFG", f =>
					{
						Assert.Equal("320", Ui.Field<TextBox>(f, "txtStandbyKP").Text);
						Assert.Equal(frmGovernor.actuator[2], Ui.Field<ComboBox>(f, "combActuator").Text);
					});
				}
			});
		}

		[Fact]
		public void NameplateShowsAndWritesSerialAndCustomerData()
		{
			Ui.Run(() =>
			{
				using (PanelStandIn p = Online(0))
				{
					p.WriteText(0, 0x041000, "SN-0001", 64);
					p.WriteText(0, 0x040fc0, "UUID 1234", 64);
					clsGlobal.secu_level = 2;
					Drive<frmNameplate>("menuNameplate", f =>
					{
						Assert.Equal("SN-0001", Ui.Field<TextBox>(f, "txtSerial").Text);
						Assert.Equal("UUID 1234", Ui.Field<TextBox>(f, "txtUUID").Text);
						Set(f, "txtSerial", "SN-0002");
						Set(f, "txtCustomer", "Acme Power\r\nSite 7");
						Apply(f);
					});
					Assert.Empty(Ui.Messages);
					Assert.Equal("SN-0002", p.ReadText(0, 0x041000, 64));
					Assert.Equal("Acme Power\r\nSite 7", p.ReadText(0, 0x041040, 192));
					string report = frmReports.NameplateReportString(false);
					Assert.Contains("SN-0002", report);
					Assert.Contains("Site 7", report);
				}
			});
		}

		[Fact]
		public void BiFuelAppliesGainsSetPointAndEngineType()
		{
			Ui.Run(() =>
			{
				using (PanelStandIn p = Online(6))
				{
					p.Write(0, 0x043900, new byte[] { 0, 10, 0, 20, 0, 30, 0, 40, 1, 0 });
					clsGlobal.secu_level = 1;
					Assert.True(Ui.Field<MenuItem>(clsGlobal.main_form, "menuBifuel_cfg").Visible);
					Drive<frmBifuelSetting>("menuBifuel_cfg", f =>
					{
						Assert.Equal("40", Ui.Field<TextBox>(f, "txtGasSetPoint").Text);
						Assert.Equal(1, Ui.Field<ComboBox>(f, "combEngineType").SelectedIndex);
						Set(f, "txtGasKP", "11");
						Set(f, "txtGasSetPoint", "45");
						Ui.Field<ComboBox>(f, "combEngineType").SelectedIndex = 2;
						Ui.Field<CheckBox>(f, "chkAutoGas").Checked = true;
						Apply(f);
					});
					Assert.Empty(Ui.Messages);
					Assert.Equal(new byte[] { 0, 11, 0, 20, 0, 30, 0, 45, 2, 1 }, p.Read(0, 0x043900, 10));
				}
			});
		}

		[Fact]
		public void EngineSettingsApplyStoresValue()
		{
			Ui.Run(() =>
			{
				using (PanelStandIn p = Online(0))
				{
					p.WriteWord(0, 0x041404, 5);
					p.WriteWord(0, 0x041418, 1234);		// engine hours, after the engine block
					p.WriteWord(0, 0x041414, 54);
					p.WriteWord(0, 0x041416, 216);
					p.WriteWord(0, 0x043546, 240);
					p.WriteWord(0, 0x043552, 260);
					p.WriteWord(0, 0x043554, 220);
					p.WriteWord(0, 0x0434ce, 5990);		// 60 Hz with a desync offset of -0.10 Hz
					clsGlobal.secu_level = 1;
					Drive<frmEngine>("menuEngCFG", f =>
					{
						TextBox t = Ui.Field<TextBox>(f, "txtEngCFG3");
						Assert.True(Ui.WaitFor(() => t.Text == "5", 5000));
						t.Text = "12";
						Apply(f);
					});
					Assert.Equal(12, p.ReadWord(0, 0x041404));
					Assert.Equal(1234, p.ReadWord(0, 0x041418));
					Assert.Equal(5990, p.ReadWord(0, 0x0434ce));
				}
			});
		}

		[Fact]
		public void GeneratorSettingsApplyStoresValue()
		{
			Ui.Run(() =>
			{
				using (PanelStandIn p = Online(0))
				{
					p.Write(0, 0x040a80, new byte[] { 0, 100, 0, 100, 0, 100, 0, 5, 0, 5, 0, 0, 3, 7, 8, 5, 0x78 });
					clsGlobal.secu_level = 2;
					Drive<frmGeneratorCFG>("menuGenCFG", f =>
					{
						TextBox t = Ui.Field<TextBox>(f, "txtGenCFG5");
						Assert.True(Ui.WaitFor(() => t.Text == "5", 5000));
						t.Text = "";
						Apply(f);	// an empty CT ratio is refused, not a crash
						t.Text = "40";
						Apply(f);
					});
					Assert.Contains(Ui.Messages, m => m.Contains("Expected an integer value."));
					Assert.Equal(40, p.ReadWord(0, 0x040a88));
				}
			});
		}

		[Fact]
		public void OutOfLimitValueIsRefusedAndNothingWritten()
		{
			Ui.Run(() =>
			{
				using (PanelStandIn p = Online(0))
				{
					p.WriteWord(0, 0x043540, 100);
					p.WriteWord(0, 0x043546, 240);
					clsGlobal.secu_level = 1;
					Drive<frmRegulator>("menuRegCFG", f =>
					{
						Set(f, "txtRegKP", "150");
						Set(f, "txtCorner1", "75");
						Apply(f);
					});
					Assert.Contains(Ui.Messages, m => m.Contains("The range of 'VF Corner 1' is 0 - 70"));
					Assert.Equal(100, p.ReadWord(0, 0x043540));
				}
			});
		}

		[Fact]
		public void SettingsBelowTheirSecurityLevelAreReadOnly()
		{
			Ui.Run(() =>
			{
				using (PanelStandIn p = Online(0))
				{
					p.WriteText(0, 0x041000, "SN-0001", 64);
					Drive<frmGovernor>("menuGovCFG", f =>
					{
						Assert.False(Ui.Field<Button>(f, "btnApply").Enabled);
						Assert.True(Ui.Field<TextBox>(f, "txtStandbyKP").ReadOnly);
					});
					clsGlobal.secu_level = 1;
					Drive<frmNameplate>("menuNameplate", f =>
					{
						Assert.True(Ui.Field<TextBox>(f, "txtSerial").ReadOnly);
						Set(f, "txtSerial", "SN-0002");
						Apply(f);
					});
					Assert.Contains(Ui.Messages, m => m.Contains("is not sufficient to change this"));
					Assert.Equal("SN-0001", p.ReadText(0, 0x041000, 64));
				}
			});
		}

		[Fact]
		public void OfflineApplySavesToTheOfflineFile()
		{
			string file = System.IO.Path.GetTempFileName();
			Ui.Run(() =>
			{
				Ui.StartProgram(null);
				MainForm._set_offline = 1;
				clsGlobal.offline_file_name = file;
				clsGlobal.secu_level = 1;
				clsGlobal.gov.Standby_KP = 300;
				Drive<frmGovernor>("menuGovCFG", f =>
				{
					Assert.Equal("300", Ui.Field<TextBox>(f, "txtStandbyKP").Text);
					Set(f, "txtStandbyKP", "310");
					Apply(f);
				});
			});
			Assert.Equal(310, frmFileTransfer.DeserializeConfig(file).gov_config.Standby_KP);
			System.IO.File.Delete(file);
		}

		[Fact]
		public void AllConfigBlocksRoundTripThroughThePanel()
		{
			Ui.Run(() =>
			{
				using (PanelStandIn p = Online(0))
				{
					clsGlobal.eng.Cool_Time = 300;
					clsGlobal.gov.Standby_KD = 5;
					clsGlobal.gov.Windup_Parameter = 0x12345;
					clsGlobal.gov.Soft_start_timer = 7;
					clsGlobal.gov.SensorSource = 3;
					clsGlobal.gen.GEN_CT_Ratio = 400;
					clsGlobal.gen.Phase = 1;
					clsGlobal.gen.lowspeed_RPM = 1400;
					clsGlobal.reg.MultiVoltage = 1;
					clsGlobal.Bi_fuel.GasSetPoint = 45;
					clsGlobal.Bi_fuel.EngineType = 2;
					clsGlobal.Bi_fuel.AutoGasControl = 1;
					int calls = 0;
					new clsAll_config(new clsAll_config.write_done(() => calls++)).SetGenData();
					Assert.Equal(1, calls);
					Assert.Equal(300, p.ReadWord(0, 0x04140e));
					Assert.Equal(5, p.ReadWord(0, 0x0434c4));
					Assert.Equal(new byte[] { 0, 1, 0x23, 0x45 }, p.Read(0, 0x0434e0, 4));
					Assert.Equal(7, p.ReadWord(0, 0x0434ea));
					Assert.Equal(3, p.ReadWord(0, 0x0434f4));
					Assert.Equal(400, p.ReadWord(0, 0x040a88));
					Assert.Equal(1, p.Read(0, 0x040a8c, 1)[0]);
					Assert.Equal(1400, p.ReadWord(0, 0x040a8f));
					Assert.Equal(1, p.ReadWord(0, 0x043566));
					Assert.Equal(new byte[] { 0, 45, 2, 1 }, p.Read(0, 0x043906, 4));
					p.WriteWord(0, 0x04140e, 301);
					p.Write(0, 0x0434e0, new byte[] { 0, 0, 0x7f, 0xff });
					p.WriteWord(0, 0x0434ea, 8);
					p.Write(0, 0x040a8c, new byte[] { 3 });
					p.WriteWord(0, 0x043540, 77);
					p.Write(0, 0x043908, new byte[] { 3, 0 });
					new clsAll_config(new clsAll_config.NotifyDelegate(() => calls++)).GetGenData();
					Assert.Equal(2, calls);
					Assert.Equal(301, clsGlobal.eng.Cool_Time);
					Assert.Equal(5, clsGlobal.gov.Standby_KD);
					Assert.Equal(0x7fffu, clsGlobal.gov.Windup_Parameter);
					Assert.Equal(8, clsGlobal.gov.Soft_start_timer);
					Assert.Equal(3, clsGlobal.gen.Phase);
					Assert.Equal(1400, clsGlobal.gen.lowspeed_RPM);
					Assert.Equal(77, clsGlobal.reg.Voltage_KP);
					Assert.Equal(3, clsGlobal.Bi_fuel.EngineType);
					Assert.Equal(0, clsGlobal.Bi_fuel.AutoGasControl);
					p.SlaveID = 9;	// the panel falls silent: the write is not reported as done
					new clsAll_config(new clsAll_config.write_done(() => calls++)).SetGenData();
					Assert.Equal(2, calls);
					Assert.Contains(Ui.Messages, m => m.Contains("No response from panel"));
				}
			});
		}
	}
}
