using System;
using System.Windows.Forms;
using Calveria;
using CalveriaPanel;
using Xunit;

namespace Calveria.Tests
{
	public class PanelViewTests
	{
		private static frmFPanelForm Open(PanelStandIn panel)
		{
			Ui.Connect(panel);
			return Ui.Find<frmFPanelForm>();
		}

		private static void SetAnalog(PanelStandIn panel, int ch, int value)
		{
			panel.Write(0, clsGlobal.vtag("AI_Result_start") + (uint)ch * 4, new byte[] { (byte)(value >> 24), (byte)(value >> 16), (byte)(value >> 8), (byte)value });
		}

		private static string Value(frmFPanelForm view, int row)
		{
			return Ui.Field<Label[]>(view, "lab_value")[row].Text;
		}

		[Fact]
		public void GensetViewShowsLiveValuesLedsAndClock()
		{
			using (PanelStandIn panel = Ui.StartPanel(0))
				Ui.Run(() =>
				{
					panel.Write(0, clsGlobal.vtag("RTC_Hours"), new byte[] { 10, 30, 0, 6, 3, 15, 24, 0 });
					panel.Write(0, clsGlobal.vtag("_Engine_Front_Panel_LEDs") + 1, new byte[] { 0x40 | 0x04 });
					SetAnalog(panel, 2, 45);
					SetAnalog(panel, 30, 480);
					panel.WriteText(0, clsGlobal.vtag("AI_Chan_Prom_start") + 2 * 32 + 22, "PSI", 6);
					frmFPanelForm view = Open(panel);
					Assert.Equal(FormWindowState.Maximized, view.WindowState);
					Assert.True(Ui.WaitFor(() => Value(view, 0) == "480", 10000));
					Assert.Equal("45 PSI", Value(view, 8));
					Assert.Equal("10:30; Friday, 03-15-24", Ui.Field<Label>(view, "lab_clock").Text);
					Assert.Equal("Key Switch: Auto", Ui.Field<Label>(view, "lab_key").Text);
					Assert.Equal(System.Drawing.Color.Lime, Ui.Field<Label>(view, "led_run").BackColor);
					SetAnalog(panel, 30, 470);
					Assert.True(Ui.WaitFor(() => Value(view, 0) == "470", 10000));
				});
		}

		[Fact]
		public void H100ViewReadsH100ChannelNumbers()
		{
			using (PanelStandIn panel = Ui.StartPanel(9))
				Ui.Run(() =>
				{
					SetAnalog(panel, 14, 240);
					SetAnalog(panel, 9, 1380);
					frmFPanelForm view = Open(panel);
					Assert.Equal("H-100", view.Text.Trim());
					Assert.True(Ui.WaitFor(() => Value(view, 0) == "240", 10000));
					Assert.Equal("13.80", Value(view, 9));
				});
		}

		[Fact]
		public void BiFuelPanelOpensBiFuelViewWithEngineType()
		{
			using (PanelStandIn panel = Ui.StartPanel(6))
				Ui.Run(() =>
				{
					panel.Write(0, clsGlobal.vtag("_BiFuel_Prom") + 8, new byte[] { 1 });
					SetAnalog(panel, 30, 415);
					frmFPanelForm view = Open(panel);
					Assert.IsType<frmBiFuel>(view);
					Assert.Equal(1, (int)clsGlobal.w_reg[4].active_statue);
					Assert.Contains("Engine Type: " + clsGlobal.engine_type_str(1), Ui.AllText(view));
					Assert.True(Ui.WaitFor(() => Value(view, 0) == "415", 10000));
				});
		}

		[Fact]
		public void AlarmWindowListsAlarmsAndAckAndResetWriteAlarmAck()
		{
			using (PanelStandIn panel = Ui.StartPanel(0))
				Ui.Run(() =>
				{
					panel.WriteText(0, clsGlobal.vtag("_Page_Alarms_start") + 64, "LOW OIL PRESSURE", 64);
					frmFPanelForm view = Open(panel);
					object[] alarms = null;
					Ui.On<frmActiveAlarm>(f => { alarms = new object[2]; Ui.Field<ListBox>(f, "lstAlarm").Items.CopyTo(alarms, 0); f.Close(); });
					Ui.Call(view, "PM_alarm_Click", view, EventArgs.Empty);
					Assert.Equal(new object[] { "LOW OIL PRESSURE", null }, alarms);
					Assert.Equal(0xFFFF, panel.ReadWord(0, clsGlobal.vtag("_Page_Alarm_Paging")));
					Ui.Field<Button>(view, "btnAlarm_ACK").PerformClick();
					Assert.Equal(1, panel.ReadWord(0, clsGlobal.vtag("Alarm_ACK")));
					clsGlobal.secu_level = 2;
					Ui.Field<Button>(view, "btnAlarm_reset").PerformClick();
					Assert.Equal(2, panel.ReadWord(0, clsGlobal.vtag("Alarm_ACK")));
					Assert.True(Ui.Field<Timer>(view, "PM_time").Enabled);
				});
		}

		[Fact]
		public void AlarmResetBelowLevelTwoIsRefused()
		{
			using (PanelStandIn panel = Ui.StartPanel(0))
				Ui.Run(() =>
				{
					frmFPanelForm view = Open(panel);
					Ui.Field<Button>(view, "btnAlarm_reset").PerformClick();
					Ui.Pump(200);
					Assert.Contains(Ui.Messages, m => m.Contains("different security password"));
					Assert.Equal(0, panel.ReadWord(0, clsGlobal.vtag("Alarm_ACK")));
				});
		}

		[Fact]
		public void ClockEditWritesPanelRtcAndViewShowsIt()
		{
			using (PanelStandIn panel = Ui.StartPanel(0))
				Ui.Run(() =>
				{
					frmFPanelForm view = Open(panel);
					Ui.On<frmRTC_edit>(f =>
					{
						Ui.Field<DateTimePicker>(f, "dtpDate").Value = new DateTime(2025, 7, 4);
						Ui.Field<DateTimePicker>(f, "dtpTime").Value = new DateTime(2025, 7, 4, 14, 5, 9);
						Ui.Field<Button>(f, "btnApply").PerformClick();
					});
					Ui.Call(view, "lab_clock_Click", view, EventArgs.Empty);
					Assert.Equal(new byte[] { 14, 5, 9, 6, 7, 4, 25, 0 }, panel.Read(0, clsGlobal.vtag("RTC_Hours"), 8));
					Assert.True(Ui.WaitFor(() => Ui.Field<Label>(view, "lab_clock").Text == "14:05; Friday, 07-04-25", 10000));
				});
		}

		[Fact]
		public void ConfigMenuPausesPollingUntilClosed()
		{
			using (PanelStandIn panel = Ui.StartPanel(0))
				Ui.Run(() =>
				{
					frmFPanelForm view = Open(panel);
					Timer poll = Ui.Field<Timer>(view, "PM_time");
					bool paused = false;
					Ui.On<frmEngine>(f => { paused = !poll.Enabled && clsGlobal.w_reg[1].active_statue == 0; f.Close(); });
					Ui.Menu("menuEngCFG");
					Assert.True(paused);
					Assert.True(poll.Enabled);
					SetAnalog(panel, 30, 399);
					Assert.True(Ui.WaitFor(() => Value(view, 0) == "399", 10000));
				});
		}

		[Fact]
		public void StoppedPanelClosesViewWithLostCommunicationAndDisconnects()
		{
			using (PanelStandIn panel = Ui.StartPanel(0))
				Ui.Run(() =>
				{
					Open(panel);
					panel.Dispose();
					Assert.True(Ui.WaitFor(() => Ui.Find<frmFPanelForm>() == null, 60000));
					Ui.Pump(300);
					Assert.Contains(Ui.Messages, m => m.Contains("Lost Communication"));
					Assert.Equal(0, clsGlobal._connect);
					Assert.False(clsGlobal.Modbus_comm.clsComm.PortOpen);
				});
		}
	}
}
