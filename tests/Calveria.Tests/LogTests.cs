using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Calveria;
using CalveriaPanel;
using Xunit;

namespace Calveria.Tests
{
	public class LogTests
	{
		const uint ALARM_LOG = 0x041480, EVENT_LOG = 0x070d00, LOG_PARAMS = 0x042ec0;

		// one 21-byte log record: channel ID, flags (bit 7 high, bits 6-5 type), h m s month day year, 6 params
		static byte[] Entry(int ch, byte flags, byte hour, byte min, params short[] par)
		{
			byte[] e = new byte[21];
			e[0] = (byte)(ch >> 8); e[1] = (byte)ch; e[2] = flags;
			e[3] = hour; e[4] = min; e[5] = 0; e[6] = 5; e[7] = 6; e[8] = 24;
			for (int i = 0; i < 6; i++)
			{
				short p = i < par.Length ? par[i] : (short)0;
				e[9 + i * 2] = (byte)(p >> 8); e[10 + i * 2] = (byte)p;
			}
			return e;
		}

		// channel names, log parameters (alarm: Oil Temp, Oil Pressure; event: Coolant Temp) and two entries per log
		static PanelStandIn SeededPanel()
		{
			PanelStandIn panel = Ui.StartPanel(0);
			string[] names = { "Oil Temp", "Coolant Temp", "Oil Pressure" };
			for (int i = 0; i < names.Length; i++)
				panel.WriteText(0, 0x041640 + (uint)i * 32 + 2, names[i], 20);
			byte[] par = new byte[24];
			for (int i = 0; i < 24; i++) par[i] = 0xFF;
			par[0] = 0; par[1] = 0; par[2] = 0; par[3] = 2; par[12] = 0; par[13] = 1;
			panel.Write(0, LOG_PARAMS, par);
			foreach (uint log in new uint[] { ALARM_LOG, EVENT_LOG })
			{
				panel.WriteWord(0, log, 2);
				for (int i = 0; i < 20; i++)
					panel.Write(0, log + 2 + (uint)i * 21, Entry(-1, 0, 0, 0));
				panel.Write(0, log + 2, Entry(1, 0xE0, 10, 30, 181, 45));
				panel.Write(0, log + 23, Entry(2, 0x20, 11, 15, 20, -3));
			}
			return panel;
		}

		// opens a log view from its menu, waits for its list, hands it over and closes the view
		static void ViewLog<T>(string menu, Action<ListView> check) where T : Form
		{
			bool seen = false;
			Ui.On<T>(f =>
			{
				ListView list = Ui.Field<ListView>(f, typeof(T) == typeof(frmAlarmLog_Display) ? "lstAlarmLog" : "lstEventLog");
				Ui.WaitFor(() => Ui.Field<Button>(f, "btnClose").Enabled, 15000);
				check(list);
				seen = true;
				f.Close();
			});
			Ui.Menu(menu);
			Assert.True(seen);
		}

		[Fact]
		public void AlarmLogListsEntriesWithParameters()
		{
			using (PanelStandIn panel = SeededPanel())
			Ui.Run(() =>
			{
				panel.InternalTexts[336] = "Overspeed";		// an internal channel: its text comes from the panel
				panel.WriteWord(0, ALARM_LOG, 3);
				panel.Write(0, ALARM_LOG + 44, Entry(336, 0xC0, 12, 0));
				Ui.Connect(panel);
				ViewLog<frmAlarmLog_Display>("menu_Alarmlog", list =>
				{
					Assert.Equal("Oil Temp", list.Columns[5].Text);
					Assert.Equal("Oil Pressure", list.Columns[6].Text);
					Assert.Equal("Overspeed", list.Items[0].Text);
					ListViewItem newest = list.Items[1], older = list.Items[2];
					Assert.Equal("Oil Pressure", newest.Text);
					Assert.Equal("Warning", newest.SubItems[1].Text);
					Assert.Equal("Low", newest.SubItems[2].Text);
					Assert.Contains("11:15", newest.SubItems[3].Text);
					Assert.Equal(new DateTime(2024, 5, 6).ToShortDateString(), newest.SubItems[4].Text);
					Assert.Equal("-3", newest.SubItems[6].Text);
					Assert.Equal("Coolant Temp", older.Text);
					Assert.Equal("Shutdown", older.SubItems[1].Text);
					Assert.Equal("High", older.SubItems[2].Text);
					Assert.Equal("181", older.SubItems[5].Text);
					Assert.Equal("Empty", list.Items[3].Text);
				});
				Assert.Contains("Coolant Temp", frmAlarmLog_Display.ReportString);
			});
		}

		[Fact]
		public void EventLogListsEntriesAndClearEmptiesIt()
		{
			using (PanelStandIn panel = SeededPanel())
			Ui.Run(() =>
			{
				Ui.Connect(panel);
				ViewLog<frmEventLog_Display>("menu_Eventlog", list =>
				{
					Assert.Equal(2, list.Items.Count);
					Assert.Equal("Coolant Temp", list.Columns[3].Text);
					Assert.Equal("Oil Pressure", list.Items[0].Text);
					Assert.Contains("11:15", list.Items[0].SubItems[1].Text);
					Assert.Equal("20", list.Items[0].SubItems[3].Text);
					Ui.Field<Button>(list.FindForm(), "btnClear").PerformClick();
					Assert.Empty(list.Items);
				});
				Assert.Equal(0, panel.ReadWord(0, EVENT_LOG));
				panel.SlaveID = 7;	// the next view's first request goes unanswered: its time-out asks again
				When(g => g is frmEventLog_Display, g => panel.SlaveID = 1);
				bool read = false;
				ViewLog<frmEventLog_Display>("menu_Eventlog", list => read = Ui.Field<Button>(list.FindForm(), "btnClose").Enabled);
				Assert.True(read);
			});
		}

		[Fact]
		public void LogParameterChoiceIsStoredAndNamesTheViewColumn()
		{
			using (PanelStandIn panel = SeededPanel())
			Ui.Run(() =>
			{
				Ui.Connect(panel);
				Ui.On<frmLogsetting>(f =>
				{
					ComboBox par2 = Ui.Field<ComboBox[]>(f, "comb_par")[1];
					Assert.Equal("Oil Pressure", par2.Text);
					par2.SelectedItem = "Coolant Temp";
					Ui.Field<Button>(f, "btnApply").PerformClick();
					f.Close();
				});
				Ui.Menu("menuLogsetting");
				Assert.Equal(1, panel.ReadWord(0, LOG_PARAMS + 2));
				Assert.Equal(1, panel.ReadWord(0, LOG_PARAMS + 12));	// event list kept
				Ui.On<frmLogsetting>(f =>
				{
					Ui.Field<ComboBox[]>(f, "comb_par")[1].SelectedItem = "Oil Temp";
					Ui.Field<Button>(f, "btnApply").PerformClick();
					f.Close();
				});
				Ui.Menu("menuEventLogsetting");
				Assert.Equal(0, panel.ReadWord(0, LOG_PARAMS + 14));
				Assert.Equal(0xFFFF, panel.ReadWord(0, LOG_PARAMS + 16));
				ViewLog<frmAlarmLog_Display>("menu_Alarmlog", list => Assert.Equal("Coolant Temp", list.Columns[6].Text));
				ViewLog<frmEventLog_Display>("menu_Eventlog", list => Assert.Equal("Oil Temp", list.Columns[4].Text));
				Assert.Contains("2: Coolant Temp", frmLogsetting.ReportString());
			});
		}

		// runs the action once on the first visible form that matches, also while another handler's dialog is open
		internal static void When(Func<Form, bool> match, Action<Form> action)
		{
			Timer t = new Timer();
			t.Interval = 100;
			t.Tick += delegate
			{
				foreach (Form g in new System.Collections.Generic.List<Form>(Application.OpenForms.Cast<Form>()))
					if (g.Visible && match(g))
					{
						t.Dispose();
						action(g);
						return;
					}
			};
			t.Start();
		}

		// answers the next file dialog (Mono's common dialog form) with the given file name
		internal static void AnswerFileDialog(string path)
		{
			When(g => g.GetType().FullName == "System.Windows.Forms.CommonDialog+DialogForm", g =>
			{
				Button ok = null;
				foreach (Control c in g.Controls)
				{
					if (c.GetType() == typeof(ComboBox))
						c.Text = path;	// the last combo box is the file name
					if (c is Button && (c.Text == "Save" || c.Text == "Open"))
						ok = (Button)c;
				}
				ok.PerformClick();
			});
		}

		[Fact]
		public void ReportHoldsSettingsAndLogsAndIsSavedAndPrinted()
		{
			using (PanelStandIn panel = SeededPanel())
			Ui.Run(() =>
			{
				panel.WriteText(0, 0x041FC0 + 30 * 32 + 2, "Horn", 20);	// DO 30, the user output
				panel.WriteWord(0, clsGlobal.vtag("User_Output_Function"), 1);
				Ui.Connect(panel);
				ViewLog<frmAlarmLog_Display>("menu_Alarmlog", list => { });
				ViewLog<frmEventLog_Display>("menu_Eventlog", list => { });
				string path = Path.Combine(Path.GetTempPath(), "calveria-report-" + Guid.NewGuid() + ".txt");
				string text = null;
				Ui.On<frmReports>(f =>
				{
					foreach (string box in new[] { "chkConfiguration", "chkDisplayPanel", "chkAlarmLog", "chkEventLog" })
						Ui.Field<CheckBox>(f, box).Checked = true;
					text = Ui.Field<TextBox>(f, "txtReport").Text;
					AnswerFileDialog(path);
					Ui.Field<Button>(f, "btnSave").PerformClick();
					Ui.Field<Button>(f, "btnPrint").PerformClick();
					f.Close();
				});
				string pdfs = Path.Combine(Environment.GetEnvironmentVariable("HOME"), "PDF");	// the PDF printer's output
				DateTime asked = DateTime.Now.AddSeconds(-1);
				Ui.Menu("menuReports");
				Assert.True(Ui.WaitFor(() => Directory.Exists(pdfs) && Array.Exists(Directory.GetFiles(pdfs), f => File.GetLastWriteTime(f) > asked), 20000));
				foreach (string part in new[] { "PM-GC Report:", "User Output (\"Horn\"): ON", "Governor Settings:", "Engine Settings:", "Exercise Configuration:" })
					Assert.Contains(part, text);
				string alarm = text.Substring(text.IndexOf("Alarm Log:")), events = text.Substring(text.IndexOf("Event Log:"));
				Assert.Matches(@"Oil Temp\s+Oil Pressure", alarm);
				Assert.Matches(@" 1 Oil Pressure\s+Warning\s+Low", alarm);
				Assert.Matches(@"Coolant Temp\s+NULL CHANNEL", events);
				Assert.Matches(@" 2 Coolant Temp .*181\s+45", events);
				Assert.Equal(text, File.ReadAllText(path));
				File.Delete(path);
			});
		}

		[Fact]
		public void ChannelIdsCountAnalogThenDigitalInputsThenOutputs()
		{
			Ui.Run(() =>
			{
				Ui.StartProgram(null);
				clsGlobal.init_channel_number();
				clsGlobal.AnalogNonCachedArray[42].DisplayText = "RPM 3";
				clsGlobal.DINonCachedArray[0].DisplayText = "Low Fuel";
				clsGlobal.DONonCachedArray[0].DisplayText = "Horn";
				Assert.Equal("RPM 3", frmLogsetting.Get_Ch_Text(42));
				Assert.Equal("Low Fuel", frmLogsetting.Get_Ch_Text(43));
				Assert.Equal("Horn", frmLogsetting.Get_Ch_Text(75));
				Assert.Equal(75, clsGlobal.ChStr_to_ChID("Horn"));
				Assert.Equal(clsGlobal.NULL_CHANNEL_STR, frmLogsetting.Get_Ch_Text(-1));
				Assert.Equal(clsGlobal.NULL_CHANNEL_STR, frmLogsetting.Get_Ch_Text(195));
			});
		}

		[Fact]
		public void LogEntryBytesDecode()
		{
			Ui.Run(() =>
			{
				Ui.StartProgram(null);
				frmAlarmLog_Display f = new frmAlarmLog_Display();
				byte[] ram = Ui.Field<byte[]>(f, "ram_buff");
				ram[1] = 1;
				Array.Copy(Entry(0x0102, 0xC0, 23, 59, -1, 32767), 0, ram, 2, 21);
				Array.Copy(Entry(-1, 0x60, 99, 0), 0, ram, 23, 21);	// empty, with an invalid time
				clsGlobal.alarm_log_ram[1].Time = "kept";
				Ui.Call(f, "save_struct");
				f.Dispose();
				alarm_log_binary_struct e = clsGlobal.alarm_log_ram[0];
				Assert.Equal(0x0102, e.channelID);
				Assert.Equal(1, e.gt);
				Assert.Equal(2, e.alarm);
				Assert.Equal(new DateTime(2024, 5, 6, 23, 59, 0).ToShortTimeString(), e.Time);
				Assert.Equal(new DateTime(2024, 5, 6).ToShortDateString(), e.Date);
				Assert.Equal(new short[] { -1, 32767, 0, 0, 0, 0 }, e.param);
				Assert.Equal(-1, clsGlobal.alarm_log_ram[1].channelID);
				Assert.Equal(0, clsGlobal.alarm_log_ram[1].gt);
				Assert.Equal(3, clsGlobal.alarm_log_ram[1].alarm);
				Assert.Equal("kept", clsGlobal.alarm_log_ram[1].Time);
			});
		}
	}
}
