using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Calveria;
using CalveriaPanel;
using Xunit;

namespace Calveria.Tests
{
	public class TrendMaintDialTests
	{
		const uint MAINT_TYPE = 0x040bc0, MAINT_LIFE = 0x043980, DIAL_NUMBERS = 0x043280;

		static void WriteLong(PanelStandIn panel, uint addr, uint v)
		{
			panel.Write(0, addr, new byte[] { (byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v });
		}

		static uint ReadLong(PanelStandIn panel, uint addr)
		{
			byte[] d = panel.Read(0, addr, 4);
			return (uint)(d[0] << 24 | d[1] << 16 | d[2] << 8 | d[3]);
		}

		const uint TREND_CFG = 0x040b80, TREND_LOG = 0x0736c0;

		// names AI channels 0-2 and puts a full slow-speed trend log (500 frames) of channels 0 and 2 in the panel
		static PanelStandIn TrendPanel()
		{
			PanelStandIn panel = Ui.StartPanel(0);
			string[] names = { "Oil Temp", "Coolant Temp", "Oil Pressure" };
			for (int i = 0; i < names.Length; i++)
				panel.WriteText(0, 0x041640 + (uint)i * 32 + 2, names[i], 20);
			byte[] none = new byte[12];
			for (int i = 0; i < none.Length; i++) none[i] = 0xFF;
			panel.Write(0, TREND_CFG + 6, none);	// no channels set up yet
			WriteLong(panel, TREND_LOG + 3, 1704067200);	// start 2024-01-01 00:00
			panel.WriteWord(0, TREND_LOG + 15, 1000);	// log size
			panel.Write(0, TREND_LOG + 17, new byte[] { 2, 0, 0, 0x01, 0xF4, 0, 0, 0, 0, 0, 2, 0xFF, 0xFF });	// 2 channels, 500 frames, next 0, IDs 0 and 2
			for (int k = 0; k < 500; k++)
			{
				panel.WriteWord(0, TREND_LOG + 64 + (uint)k * 4, (ushort)(100 + k));
				panel.WriteWord(0, TREND_LOG + 66 + (uint)k * 4, (ushort)(1000 - k));
			}
			return panel;
		}

		[Fact]
		public void LocalTrendingSettingsAreStoredAndTheLogIsGraphedAndSaved()
		{
			using (PanelStandIn panel = TrendPanel())
			Ui.Run(() =>
			{
				Ui.Connect(panel);
				string csv = Path.Combine(Path.GetTempPath(), "calveria-trend-" + Guid.NewGuid() + ".csv");
				string[] labels = new string[2];
				uint graphed = 0;
				int painted = 0, redrawn = 0;
				Ui.On<frmTrending_CFG>(f =>
				{
					ComboBox[] ch = Ui.Field<ComboBox[]>(f, "comb_ch");
					ch[0].SelectedItem = "Oil Temp";
					ch[1].SelectedItem = "Oil Pressure";
					Ui.Field<ComboBox>(f, "comb_speed").SelectedItem = "Slow";
					Ui.Field<TextBox>(f, "txtInterval").Text = "10";
					Ui.Field<Button>(f, "btnApply").PerformClick();
					LogTests.When(g => g is frmTrending_local, g =>
					{
						frmTrending_local v = (frmTrending_local)g;
						Ui.Field<Panel>(v, "pal_graph").Paint += delegate { painted++; };
						Ui.WaitFor(() => !Ui.Field<bool>(v, "_first_load"), 10000);
						Ui.Pump(200);
						painted = 0;
						Ui.Field<Button>(v, "btnDatapt").PerformClick();
						redrawn = painted;
						labels[0] = v.trend_CH[0].Text;
						labels[1] = v.trend_CH[1].Text;
						graphed = Ui.Field<uint>(v, "read_len");
						LogTests.AnswerFileDialog(csv);
						Ui.Field<Button>(v, "btnSave").PerformClick();
						v.Close();
					});
					Ui.Field<Button>(f, "btnView").PerformClick();
					f.Close();
				});
				Ui.Menu("menuTrendingCFG");
				Assert.Equal(10, panel.ReadWord(0, TREND_CFG));
				Assert.Equal(new byte[] { 0, 0, 0, 2, 0xFF, 0xFF }, panel.Read(0, TREND_CFG + 6, 6));
				Assert.Equal(new[] { "Oil Temp", "Oil Pressure" }, labels);
				Assert.Equal(500u, graphed);
				Assert.True(redrawn > 0, "graph redrawn on Data Point On/Off");
				string[] lines = File.ReadAllLines(csv);
				File.Delete(csv);
				Assert.StartsWith(new DateTime(2024, 1, 1).ToString(), lines[1]);
				Assert.Equal("Oil Temp,Oil Pressure,", lines[3]);
				Assert.Equal("100,1000,", lines[4]);
				Assert.Equal("599,501,", lines[503]);
			});
		}

		static void SetAI(PanelStandIn panel, int ch, int v)
		{
			WriteLong(panel, clsGlobal.vtag("AI_Result_start") + (uint)ch * 4, (uint)v);
		}

		// picks Oil Temp and Oil Pressure in the remote trending view, sets the mode and interval, presses Start
		static void StartRemote(frmRemote_Trending_View f, string mode, bool fast, string interval)
		{
			ComboBox[] ch = f.comb_ID;
			for (int i = 0; i < ch.Length; i++)
				ch[i].Text = i == 0 ? "Oil Temp" : i == 1 ? "Oil Pressure" : "NULL CHANNEL";
			Ui.Field<CheckBox>(f, "chkFast").Checked = fast;
			Ui.Field<RadioButton>(f, mode).Checked = true;
			Ui.Field<ComboBox>(f, "comb_time_unit").Text = "sec";
			Ui.Field<TextBox>(f, "txt_inteval").Text = interval;
			Ui.Field<Button>(f, "btnStart").PerformClick();
		}

		[Fact]
		public void RemoteTrendingFollowsThePanelAndAppendsRowsToTheFile()
		{
			using (PanelStandIn panel = TrendPanel())
			Ui.Run(() =>
			{
				Ui.Connect(panel);
				string csv = Path.Combine(Path.GetTempPath(), "calveria-remote-" + Guid.NewGuid() + ".csv");
				Exception early = null;
				string state = null;
				Ui.On<frmRemote_Trending_View>(f => f.BeginInvoke(new Action(() =>
				{
					Ui.Field<TextBox>(f, "txtFileName").Text = csv;
					StartRemote(f, "rd_file", true, "5");	// fast File mode stopped before its first reply
					early = Record.Exception(() => Ui.Field<Button>(f, "btnStart").PerformClick());
					if (early == null)
						early = Record.Exception(() => StartRemote(f, "rd_Realtime", false, "x"));	// not a number: asked again
					Ui.Field<TextBox>(f, "txt_inteval").Text = "0";
					Ui.Field<ComboBox>(f, "comb_time_unit").Text = "min";	// no minimum is set in minutes
					if (early == null)
						early = Record.Exception(() => Ui.Field<Button>(f, "btnStart").PerformClick());
					state = Ui.Field<Button>(f, "btnStart").Text;
					f.Close();
				})));
				Ui.Menu("menuRemoteTrending");
				Assert.Null(early);
				Assert.Equal("Start", state);
				Assert.Equal(2, Ui.Messages.Count(m => m.Contains("Please enter the interval time")));
				Ui.On<frmRemote_Trending_View>(f =>
				{
					SetAI(panel, 0, 150);
					SetAI(panel, 2, 40);
					StartRemote(f, "rd_Realtime", false, "0.5");
					Assert.True(Ui.WaitFor(() => clsGlobal.trending_item[0].res_v == 150 && clsGlobal.trending_item[1].res_v == 40, 5000));
					SetAI(panel, 0, 175);
					Assert.True(Ui.WaitFor(() => clsGlobal.trending_item[0].res_v == 175, 5000));
					System.Collections.ArrayList dots = Ui.Field<System.Collections.ArrayList>(f, "trend_dot_array");
					Assert.Equal(new[] { 175, 40 }, ((int[])dots[dots.Count - 1]).Take(2));
					Ui.Field<Button>(f, "btnStart").PerformClick();

					Ui.Field<TextBox>(f, "txtFileName").Text = csv;
					StartRemote(f, "rd_file", true, "0.2");
					Ui.Pump(1000);
					SetAI(panel, 2, 41);
					Ui.Pump(1000);
					Ui.Field<Button>(f, "btnStart").PerformClick();
					f.Close();
				});
				Ui.Menu("menuRemoteTrending");
				string[] lines = File.ReadAllLines(csv);
				File.Delete(csv);
				Assert.Equal("Oil Temp,Oil Pressure,Interval Timer,Start Time", lines[0]);
				Assert.StartsWith("175,40,200ms,", lines[1]);
				Assert.Equal("175,41,", lines[lines.Length - 1]);
				Assert.True(lines.Length > 6);

				// plain File mode goes on logging the panel's values after the view is closed, until Stop,
				// and reads them itself once a settings Apply has left setting_status 3
				Ui.On<frmRemote_Trending_View>(f =>
				{
					Ui.Field<TextBox>(f, "txtFileName").Text = csv;
					StartRemote(f, "rd_file", false, "1");
					f.Close();
				});
				Ui.Menu("menuRemoteTrending");
				clsGlobal.setting_status = 3;
				SetAI(panel, 0, 180);
				Ui.Pump(4000);
				Ui.On<frmRemote_Trending_View>(f =>
				{
					Assert.Equal("Stop", Ui.Field<Button>(f, "btnStart").Text);
					Ui.Field<Button>(f, "btnStart").PerformClick();
					f.Close();
				});
				Ui.Menu("menuRemoteTrending");
				lines = File.ReadAllLines(csv);
				File.Delete(csv);
				Assert.StartsWith("Oil Temp,Oil Pressure,NULL CHANNEL,", lines[0]);
				Assert.Equal("180,41,,,,,,,", lines[lines.Length - 1]);
				Assert.True(lines.Length > 2);
			});
		}

		[Fact]
		public void HighSpeedScalingKindFollowsTheChannel()
		{
			clsGlobal.panelType = 0;
			Assert.Equal(new[] { 0, 0, 1, 2, 3, 4, -1, -1 }, new ushort[] { 38, 39, 33, 22, 26, 18, 17, 0xFFFF }.Select(c => frmTrending_CFG.Get_CH_Type(c)));
			clsGlobal.panelType = (short)clsGlobal.panelTypeEnum.H_100;
			Assert.Equal(new[] { 0, 1, 2, -1 }, new ushort[] { 20, 14, 10, 9 }.Select(c => frmTrending_CFG.Get_CH_Type(c)));
			clsGlobal.panelType = 0;
		}

		[Fact]
		public void OutOfRangeSettingsAreRefusedAndNotWritten()
		{
			using (PanelStandIn panel = TrendPanel())
			Ui.Run(() =>
			{
				WriteLong(panel, MAINT_LIFE, 500);
				panel.WriteWord(0, TREND_CFG, 10);
				Ui.Connect(panel);
				string shown = "";
				Action answer = () => LogTests.When(g => g.GetType().Name == "MessageBoxForm", g => { shown += Ui.AllText(g); g.Close(); });
				Ui.On<frmMaint>(f =>
				{
					Ui.WaitFor(() => Ui.Field<Button>(f, "btnApply").Enabled, 10000);
					Ui.Field<TextBox[]>(f, "txt_life")[0].Text = "soon";
					answer();
					Ui.Field<Button>(f, "btnApply").PerformClick();
					f.Close();
				});
				Ui.Menu("menuMaint");
				Ui.On<frmTrending_CFG>(f =>
				{
					Ui.Field<TextBox>(f, "txtInterval").Text = "0";
					answer();
					Ui.Field<Button>(f, "btnApply").PerformClick();
					f.Close();
				});
				Ui.Menu("menuTrendingCFG");
				Assert.Contains("'Oil Life' Out of range", shown);
				Assert.Contains("'Interval' Out of range", shown);
				Assert.Equal(500u, ReadLong(panel, MAINT_LIFE));
				Assert.Equal(10, panel.ReadWord(0, TREND_CFG));
			});
		}

		[Fact]
		public void MaintenanceLifeIsStoredAndShownAgain()
		{
			using (PanelStandIn panel = Ui.StartPanel(0))
			Ui.Run(() =>
			{
				panel.Write(0, MAINT_TYPE, new byte[] { 1, 0, 2, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 7 });
				WriteLong(panel, MAINT_LIFE, 500);	// item 1, criterion 1: 500 run hours
				WriteLong(panel, MAINT_LIFE + 17 * 4, 17);	// last life, in the second page
				WriteLong(panel, MAINT_LIFE + 18 * 4, 120);	// first "install at"
				WriteLong(panel, MAINT_LIFE + 20 * 4, 1704067200);	// item 2 date criterion installed 2024-01-01
				WriteLong(panel, MAINT_LIFE + 35 * 4, 35);	// last "install at", in the third page
				Ui.Connect(panel);
				Ui.On<frmMaint>(f =>
				{
					TextBox[] life = Ui.Field<TextBox[]>(f, "txt_life");
					Ui.WaitFor(() => Ui.Field<Button>(f, "btnApply").Enabled, 10000);
					Assert.Equal("500", life[0].Text);
					Assert.Equal("Run hours", Ui.Field<ComboBox[]>(f, "comb_type")[0].Text);
					Assert.Equal(new DateTime(2024, 1, 1).ToShortDateString(), Ui.Field<TextBox[]>(f, "txt_init")[2].Text);
					life[0].Text = "750";
					Ui.Field<Button>(f, "btnApply").PerformClick();
					Ui.WaitFor(() => Ui.Field<Button>(f, "btnApply").Enabled, 10000);
					f.Close();
				});
				Ui.Menu("menuMaint");
				Assert.Equal(new uint[] { 17, 120, 35 }, new uint[] { clsGlobal.m_life[17], clsGlobal.m_init[0], clsGlobal.m_init[17] });
				Assert.Equal(0, clsGlobal.m_type[17]);	// an unknown type reads as "not used"
				Assert.Equal(750u, ReadLong(panel, MAINT_LIFE));
				Assert.Equal(1704067200u, ReadLong(panel, MAINT_LIFE + 20 * 4));
				clsGlobal.m_life[0] = 0;
				string shown = null;
				Ui.On<frmMaint>(f =>
				{
					Ui.WaitFor(() => Ui.Field<Button>(f, "btnApply").Enabled, 10000);
					shown = Ui.Field<TextBox[]>(f, "txt_life")[0].Text;
					f.Close();
				});
				Ui.Menu("menuMaint");
				Assert.Equal("750", shown);
			});
		}

		[Fact]
		public void DialOutNumberIsStoredAndShownAgain()
		{
			using (PanelStandIn panel = Ui.StartPanel(0))
			Ui.Run(() =>
			{
				panel.WriteText(0, DIAL_NUMBERS, "5551234", 32);
				panel.WriteText(0, DIAL_NUMBERS + 9 * 32, "9,5550010", 32);
				Ui.Connect(panel);
				Ui.On<frmDialout_setting>(f =>
				{
					TextBox[] no = Ui.Field<TextBox[]>(f, "txt_no");
					Ui.WaitFor(() => Ui.Field<Button>(f, "btnApply").Enabled, 10000);
					Assert.Equal("5551234", no[0].Text);
					Assert.Equal("9,5550010", no[9].Text);
					no[0].Text = "*70,5550001";
					Ui.Field<Button>(f, "btnApply").PerformClick();
					Ui.WaitFor(() => Ui.Field<Button>(f, "btnApply").Enabled, 10000);
					f.Close();
				});
				Ui.Menu("menuDialout");
				Assert.Equal("*70,5550001", panel.ReadText(0, DIAL_NUMBERS, 32));
				Assert.Equal("9,5550010", panel.ReadText(0, DIAL_NUMBERS + 9 * 32, 32));
				Assert.Equal("*70,5550001", clsGlobal.dialout_number[0]);
				string shown = null;
				clsGlobal.dialout_number[0] = "";
				Ui.On<frmDialout_setting>(f =>
				{
					Ui.WaitFor(() => Ui.Field<Button>(f, "btnApply").Enabled, 10000);
					shown = Ui.Field<TextBox[]>(f, "txt_no")[0].Text;
					f.Close();
				});
				Ui.Menu("menuDialout");
				Assert.Equal("*70,5550001", shown);
			});
		}
	}
}
