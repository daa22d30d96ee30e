using System;
using System.IO;
using System.Text;
using System.Windows.Forms;
using Calveria;
using CalveriaPanel;
using Xunit;

namespace Calveria.Tests
{
	public class ChannelConfigTests
	{
		const uint AI_PROM = 0x041640, AI_CRIT = 0x040040, DI_PROM = 0x041bc0, DI_CRIT = 0x0405c0, DO_PROM = 0x041fc0, DO_CRIT = 0x0406c0;

		// Opens a form from its menu and runs 'use' on it once it is up (outside the dialog watcher, so
		// it may wait and meet message boxes), then closes it.
		static void Open<T>(string menu, Action<T> use) where T : Form
		{
			Exception error = null;
			Ui.On<T>(f => f.BeginInvoke(new MethodInvoker(() =>
			{
				try { use(f); }
				catch (Exception e) { error = e; }
				f.Close();
			})));
			Ui.Menu(menu);
			if (error != null)
				throw new Exception("in " + typeof(T).Name, error);
		}

		static void Goto(Form f, int no)
		{
			Ui.Field<TextBox>(f, "txtChannelNo_Goto").Text = no.ToString();
			Ui.Field<Button>(f, "btnGoto").PerformClick();
		}

		// presses a button that starts panel traffic and waits until the form's progress bar is gone
		static void Press(Form f, string button, string prog)
		{
			Ui.Field<Button>(f, button).PerformClick();
			Assert.True(Ui.WaitFor(() => !Ui.Field<ProgressBar>(f, prog).Visible, 8000));
		}

		static TextBox Box(Form f, string name) { return Ui.Field<TextBox>(f, name); }

		static TextBox Value(Form f, int i) { return Ui.Field<TextBox[]>(f, "txtValue")[i]; }

		static ComboBox Combo(Form f, string name) { return Ui.Field<ComboBox>(f, name); }

		// the report text that a form's Print button sends to the printer
		static string Report(Action<frmReports> select)
		{
			frmReports r = new frmReports();
			select(r);
			r.generate_report();
			string text = Ui.Field<TextBox>(r, "txtReport").Text;
			r.Dispose();
			return text;
		}

		static void Connect(PanelStandIn panel, byte level)
		{
			Ui.Connect(panel);
			clsGlobal.secu_level = level;
		}

		[Fact]
		public void AnalogInputChannelTextAndLimitAreStoredAndReadBack()
		{
			using (PanelStandIn panel = Ui.StartPanel(0))
				Ui.Run(() =>
				{
					Connect(panel, 1);
					Open<frmAICFG>("mAICFG", f =>
					{
						Goto(f, 3);
						Box(f, "txtDisplayText").Text = "Oil Press 2";
						Value(f, 1).Text = "-150";	// Setpoint GT 1
						Press(f, "btnApply", "AI_prog");
					});
					Assert.Equal("Oil Press 2", panel.ReadText(0, AI_PROM + 2 * 32 + 2, 20).Trim());
					Assert.Equal(-150, (short)panel.ReadWord(0, AI_CRIT + 2 * 32 + 16));
					clsGlobal.AnalogNonCachedArray[2].DisplayText = "";
					clsGlobal.AnalogCachedArray[2].SetptGT1 = 0;
					string text = null, limit = null;
					Open<frmAICFG>("mAICFG", f =>
					{
						Press(f, "btnRefresh", "AI_prog");
						Goto(f, 3);
						text = Box(f, "txtDisplayText").Text;
						limit = Value(f, 1).Text;
					});
					Assert.Equal("Oil Press 2", text);
					Assert.Equal("-150", limit);
					string report = Report(r => r.ReportSectionFlags.AIConfig = 3);
					Assert.Contains("Channel 3:  Oil Press 2", report);
					Assert.Contains("Setpoint GT 1: -150", report);
				});
		}

		[Fact]
		public void DigitalInputTextDelayAndModeAreStoredAndReadBack()
		{
			using (PanelStandIn panel = Ui.StartPanel(0))
				Ui.Run(() =>
				{
					Connect(panel, 1);
					Open<frmDICFGForm>("mDICFG", f =>
					{
						Goto(f, 4);
						Box(f, "txtDisplayText").Text = "Low Fuel";
						Value(f, 0).Text = "12";	// Delay Time GT
						Combo(f, "cmbMode").SelectedIndex = 2;
						Press(f, "btnApply", "DI_prog");
					});
					Assert.Equal("Low Fuel", panel.ReadText(0, DI_PROM + 3 * 32 + 2, 20).Trim());
					Assert.Equal(12, panel.ReadWord(0, DI_CRIT + 3 * 8));
					Assert.Equal(2, panel.Read(0, DI_CRIT + 3 * 8 + 4, 1)[0] & 3);
					clsGlobal.DINonCachedArray[3].DisplayText = "";
					clsGlobal.DICachedArray[3] = new DICached();
					string shown = null;
					Open<frmDICFGForm>("mDICFG", f =>
					{
						Press(f, "btnRefresh", "DI_prog");
						Goto(f, 4);
						shown = Box(f, "txtDisplayText").Text + "/" + Value(f, 0).Text + "/" + Combo(f, "cmbMode").Text;
					});
					Assert.Equal("Low Fuel/12/HOLD OFF", shown);
					Assert.Contains("Channel 4:  Low Fuel\r\n    Option Mode: HOLD OFF", Report(r => r.ReportSectionFlags.DIConfig = 4));
				});
		}

		[Fact]
		public void DigitalOutputFunctionTextAndAssignmentAreStoredAndReadBack()
		{
			using (PanelStandIn panel = Ui.StartPanel(0))
				Ui.Run(() =>
				{
					Connect(panel, 1);
					Open<frmDOCFGForm>("DOCFG", f =>
					{
						Goto(f, 10);
						Box(f, "txtDisplayText").Text = "Horn";
						Combo(f, "cmbOutput").SelectedIndex = 6;	// DISCRETE_OUT_7
						Press(f, "btnApply", "DO_prog");
					});
					Assert.Equal("Horn", panel.ReadText(0, DO_PROM + 9 * 32 + 2, 20).Trim());
					Assert.Equal(6, panel.Read(0, DO_CRIT + 9 * 8 + 6, 1)[0]);
					clsGlobal.DONonCachedArray[9].DisplayText = "";
					clsGlobal.DOCachedArray[9] = new DOCached();
					string shown = null;
					Open<frmDOCFGForm>("DOCFG", f =>
					{
						Press(f, "btnRefresh", "DO_prog");
						Goto(f, 10);
						shown = Box(f, "txtDisplayText").Text + "/" + Combo(f, "cmbOutput").Text;
					});
					Assert.Equal("Horn/DISCRETE_OUT_7", shown);
				});
		}

		[Fact]
		public void DigitalOutputChannelIsRenamed()
		{
			using (PanelStandIn panel = Ui.StartPanel(0))
				Ui.Run(() =>
				{
					panel.WriteWord(0, 0x043b80, 75);	// the channel IDs of DO 1 and 2 stay as the panel has them
					panel.WriteWord(0, 0x043b80 + 32, 76);
					Connect(panel, 1);
					Open<frmDO_CH>("menuDO_CH", f =>
					{
						Goto(f, 2);
						Box(f, "txtDisplayText").Text = "Pump Relay";
						Box(f, "txtChannelNo_Goto").Text = "5";	// typed but not gone to: Apply keeps the channel shown
						Press(f, "btnApply", "DO_prog");
						Goto(f, 1);
						Box(f, "txtDisplayText").Text = "Fuel Relay";
						Press(f, "btnApply", "DO_prog");
						Box(f, "txtChannelNo_Goto").Text = "x";
						Ui.Field<Button>(f, "btnGoto").PerformClick();	// not a number: the range message
						Box(f, "txtChannelNo_Goto").Text = "x";
						Ui.Field<Button>(f, "btnNext").PerformClick();
					});
					Assert.Contains(Ui.Messages, m => m.Contains("The range of 'Channel Number' is 1 -- 32"));
					Assert.Equal(new ushort[] { 75, 76 }, new[] { panel.ReadWord(0, 0x043b80), panel.ReadWord(0, 0x043b80 + 32) });
					Assert.Equal("Pump Relay", panel.ReadText(0, clsGlobal.vtag("DO_ChannelNames_start") + 32 + 2, 20).Trim());
					Assert.Equal("Pump Relay", clsGlobal.DO_CH_Array[1].DisplayText);
				});
		}

		[Fact]
		public void EmptyTextAndOutOfRangeValueAreRefusedAndReadersCannotApply()
		{
			using (PanelStandIn panel = Ui.StartPanel(0))
				Ui.Run(() =>
				{
					Connect(panel, 0);
					bool apply = true;
					Open<frmAICFG>("mAICFG", f => apply = Ui.Field<Button>(f, "btnApply").Enabled);
					Assert.False(apply);
					clsGlobal.secu_level = 1;
					byte[] before = panel.Read(0, DI_CRIT, 64);
					Open<frmDICFGForm>("mDICFG", f =>
					{
						Box(f, "txtDisplayText").Text = " ";
						Ui.Field<Button>(f, "btnApply").PerformClick();
						Box(f, "txtDisplayText").Text = "Remote Start";
						Value(f, 1).Text = "70000";
						Ui.Field<Button>(f, "btnApply").PerformClick();
					});
					Assert.Equal(2, Ui.Messages.Count);
					Assert.Contains("'Display Text' can not be empty", Ui.Messages[0]);
					Assert.Contains("'Delay Time LT' is 0 - 65535", Ui.Messages[1]);
					Assert.Equal(before, panel.Read(0, DI_CRIT, 64));
					Assert.NotEqual("Remote Start", clsGlobal.DINonCachedArray[0].DisplayText);
				});
		}

		[Fact]
		public void OfflineApplySavesTheChannelToTheOfflineFile()
		{
			Ui.Run(() =>
			{
				Ui.StartProgram(null);
				MainForm._set_offline = 1;	// as an offline file opened for editing leaves it
				clsGlobal.secu_level = 1;
				clsGlobal.init_channel_number();
				clsGlobal.offline_file_name = Path.GetTempFileName();
				Open<frmDOCFGForm>("DOCFG", f =>
				{
					Goto(f, 120);
					Box(f, "txtDisplayText").Text = "Spare Output";
					Ui.Field<Button>(f, "btnApply").PerformClick();
				});
				string file = File.ReadAllText(clsGlobal.offline_file_name);
				File.Delete(clsGlobal.offline_file_name);
				Assert.Contains("<DisplayText>Spare Output</DisplayText>", file);
			});
		}

		static void Wait(Action<Action> start)
		{
			bool done = false;
			start(() => done = true);
			Assert.True(Ui.WaitFor(() => done, 15000));
		}

		static byte[] Bytes(params object[] parts)
		{
			byte[] b = new byte[0];
			foreach (object p in parts)
			{
				byte[] n = p is string ? Encoding.ASCII.GetBytes((string)p) : (byte[])p;
				byte[] c = new byte[b.Length + n.Length];
				b.CopyTo(c, 0);
				n.CopyTo(c, b.Length);
				b = c;
			}
			return b;
		}

		[Fact]
		public void OneChannelOfEachKindRoundTripsThroughItsWriterAndReader()
		{
			using (PanelStandIn panel = Ui.StartPanel(0))
				Ui.Run(() =>
				{
					Connect(panel, 1);
					Ui.Call(clsGlobal.main_form, "Release_res");	// pauses the genset view as the channel menus do
					AnalogCached a = new AnalogCached { EventSetpoint = 0x0102, Coefficients1 = 0x0304, Coefficients2 = 0x0506, Coefficients3 = 0x0708, Calibration = 0x090A,
						Scaling = 0x0B0C, DelayTimeGT = 0x0D0E, DelayTimeLT = 0x0F10, SetptGT1 = 0x1112, SetptLT1 = 0x1314, SetptGT2 = 0x1516, SetptLT2 = 0x1718,
						Hysteresis = 0x191A, SetptType = 0x1B, Function = 0x1C, AnalogAssign = 0x1D, OpetionModes = 0x1E, OpetionETLSCDS = 0x1F, Delay_spec = 0x20 };
					DICached di = new DICached { DelayTimeGT = 0x0102, DelayTimeLT = 0x0304, OpetionModes = 5, OpetionETLSCDS = 6 };
					DOCached dout = new DOCached { DelayTimeGT = 0x0102, DelayTimeLT = 0x0304, OptionModes = 5, OptionETLSCDS = 6, OutputAssign = 7 };
					clsGlobal.AnalogNonCachedArray[5] = new AnalogNonCached { ChannelID = 5, DisplayText = "Fuel Level", Units = "%" };
					clsGlobal.AnalogCachedArray[5] = a;
					clsGlobal.DINonCachedArray[9] = new DINonCached { ChannelID = 9, DisplayText = "Door Open" };
					clsGlobal.DICachedArray[9] = di;
					clsGlobal.DONonCachedArray[17] = new DONonCached { ChannelID = 92, DisplayText = "Fan" };
					clsGlobal.DOCachedArray[17] = dout;
					Wait(d => { clsReadAICFG w = null; w = new clsReadAICFG(new clsReadAICFG.Write_Statue(() => w.Write_AI_CA(5)), new clsReadAICFG.Write_Finish(() => d()), null); w.Write_AI_NCA(5); });
					Wait(d => { clsReadIn w = null; w = new clsReadIn(new clsReadIn.Write_DI(() => w.Write_DI_CA(9)), new clsReadIn.Write_DI_Finish(() => d()), null); w.Write_DI_NCA(9); });
					Wait(d => { clsReadDOCFG w = null; w = new clsReadDOCFG(new clsReadDOCFG.Write_Statue(() => w.Write_DO_CA(17)), new clsReadDOCFG.Write_Finish(() => d()), null); w.Write_DO_NCA(17); });

					Assert.Equal(Bytes(new byte[] { 0, 5 }, "Fuel Level          %", new byte[5]), panel.Read(0, AI_PROM + 5 * 32, 28));
					Assert.Equal(Bytes(new byte[] { 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15, 16, 17, 18, 19, 20, 21, 22, 23, 24, 25, 26, 27, 28, 29, 30, 31, 32 }),
						panel.Read(0, AI_CRIT + 5 * 32, 32));
					Assert.Equal(Bytes(new byte[] { 0, 9 }, "Door Open           "), panel.Read(0, DI_PROM + 9 * 32, 22));
					Assert.Equal(new byte[] { 1, 2, 3, 4, 5, 6, 0, 0 }, panel.Read(0, DI_CRIT + 9 * 8, 8));
					Assert.Equal(Bytes(new byte[] { 0, 92 }, "Fan                 "), panel.Read(0, DO_PROM + 17 * 32, 22));
					Assert.Equal(new byte[] { 1, 2, 3, 4, 5, 6, 7, 0 }, panel.Read(0, DO_CRIT + 17 * 8, 8));

					clsGlobal.init_channel_number();
					Wait(d => new clsReadAICFG(delegate { }, new clsReadAICFG.NotifyDelegate1(() => d()), new clsReadAICFG.timeout(delegate { })).Request_AI_CFG_NCA());
					Wait(d => new clsReadIn(() => d(), delegate { }).Process());
					Wait(d => new clsReadDOCFG(delegate { }, new clsReadDOCFG.Finish_DO(() => d()), new clsReadDOCFG.timeout(delegate { })).Request_DO_CFG_NCA());
					Assert.Equal(a, clsGlobal.AnalogCachedArray[5]);
					Assert.Equal("5 Fuel Level %", clsGlobal.AnalogNonCachedArray[5].ChannelID + " " + clsGlobal.AnalogNonCachedArray[5].DisplayText.Trim() + " " + clsGlobal.AnalogNonCachedArray[5].Units.Trim());
					Assert.Equal(di, clsGlobal.DICachedArray[9]);
					Assert.Equal("9 Door Open", clsGlobal.DINonCachedArray[9].ChannelID + " " + clsGlobal.DINonCachedArray[9].DisplayText.Trim());
					Assert.Equal(dout, clsGlobal.DOCachedArray[17]);
					Assert.Equal("92 Fan", clsGlobal.DONonCachedArray[17].ChannelID + " " + clsGlobal.DONonCachedArray[17].DisplayText);
				});
		}
	}
}
