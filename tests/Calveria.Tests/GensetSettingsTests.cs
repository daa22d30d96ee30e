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
		public void EngineSettingsApplyStoresValue()
		{
			Ui.Run(() =>
			{
				using (PanelStandIn p = Online(0))
				{
					p.WriteWord(0, 0x041404, 5);
					p.WriteWord(0, 0x041414, 54);
					p.WriteWord(0, 0x041416, 216);
					p.WriteWord(0, 0x043546, 240);
					p.WriteWord(0, 0x043552, 260);
					p.WriteWord(0, 0x043554, 220);
					p.WriteWord(0, 0x0434ce, 6000);
					clsGlobal.secu_level = 1;
					Drive<frmEngine>("menuEngCFG", f =>
					{
						TextBox t = Ui.Field<TextBox>(f, "txtEngCFG3");
						Assert.True(Ui.WaitFor(() => t.Text == "5", 5000));
						t.Text = "12";
						Apply(f);
					});
					Assert.Equal(12, p.ReadWord(0, 0x041404));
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
						t.Text = "40";
						Apply(f);
					});
					Assert.Equal(40, p.ReadWord(0, 0x040a88));
				}
			});
		}
	}
}
