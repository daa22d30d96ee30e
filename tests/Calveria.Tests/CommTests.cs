using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Calveria;
using CalveriaPanel;
using Xunit;

namespace Calveria.Tests
{
	/// <summary>Comm port settings, slave ID probe, port diagnostics, and the Modbus frame rules they rest on.</summary>
	public class CommTests
	{
		[Fact]
		public void PortSettingsListDetectedPortsAndAreKeptForTheNextStart()
		{
			using (PanelStandIn panel = Ui.StartPanel())
			using (ModemStandIn modem = new ModemStandIn(0, 1, 0, "", 1))
			Ui.Run(() =>
			{
				string port = "" + clsAppSettings.Modem_Port, speed = clsAppSettings.Modem_Speed, init = clsAppSettings.Modem_SetString;
				try
				{
					Ui.StartProgram(panel);
					Environment.SetEnvironmentVariable("COM3", "127.0.0.1:" + modem.Port);
					string ports = null;
					Ui.On<clsPortListCFG>(f =>
					{
						ports = string.Join("|", Ui.Field<ListBox>(f, "lstPorts").Items.Cast<object>());
						Ui.Field<ComboBox>(f, "cmbModemPort").SelectedIndex = 2;
						Ui.Field<ComboBox>(f, "cmbModemSpeed").SelectedIndex = 5;
						Ui.Field<TextBox>(f, "txtSetString").Text = "AT&FE0Q0V1S0=1";
						Ui.Field<Button>(f, "btnOK").PerformClick();
					});
					Ui.Menu("menuChangeCommPortSettings");
					Assert.Equal("Direct Connect Port COM1|Modem Port COM3", ports);
					DataSet file = new DataSet();
					file.ReadXml(clsAppSettings.AppSettings_FullPath);
					Assert.Equal("3|19200|AT&FE0Q0V1S0=1", string.Join("|", file.Tables[0].Rows[0]["Modem_Port"], file.Tables[0].Rows[0]["Modem_Speed"], file.Tables[0].Rows[0]["Modem_SetString"]));
					Ui.Menu("menuExit");
					typeof(clsAppSettings).GetField("m_Initialized", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
					Ui.StartProgram(panel);	// the next start reads them from the file
					Assert.Equal(3, clsPort.current_modem_port);
					Assert.Equal(5, clsGlobal.modem_baud_rate);
					Assert.Equal("AT&FE0Q0V1S0=1", clsGlobal.SET_STRING);
				}
				finally
				{
					Environment.SetEnvironmentVariable("COM3", null);
					clsAppSettings.Modem_Port = byte.Parse(port);
					clsAppSettings.Modem_Speed = speed;
					clsAppSettings.Modem_SetString = init;
				}
			});
		}

		[Fact]
		public void SlaveIdProbeFindsThePanelOnSlaveFive()
		{
			using (PanelStandIn panel = Ui.StartPanel(0, 5))
			Ui.Run(() =>
			{
				Ui.StartProgram(panel);
				string result = null;
				Ui.On<frmTestSlaveAddr>(f =>
				{
					Button start = Ui.Field<Button>(f, "btnStart");
					start.PerformClick();
					Ui.WaitFor(() => start.Text == "&Start", 10000);
					result = Ui.Field<Label>(f, "labResult").Text;
					f.Close();
				});
				Ui.Menu("menuProbeForSlaveID");
				Assert.StartsWith("The panel answers on slave ID 5.", result);
			});
		}

		[Fact]
		public void PortDiagnosticsShowPortOneFromThePanel()
		{
			using (PanelStandIn panel = Ui.StartPanel())
			Ui.Run(() =>
			{
				panel.WriteText(0, clsGlobal.vtag("_Comm_Diag_Function"), "Modbus Slave", 64);
				panel.WriteText(0, clsGlobal.vtag("_Comm_Diag_Baudbit"), "9600 8N1", 64);
				panel.WriteText(0, clsGlobal.vtag("_Comm_Diag_Status"), "No errors", 64);
				panel.Write(0, clsGlobal.vtag("_Comm_Diag_Status") + 0x40, new byte[] { 1, 0, 1 });
				Ui.Connect(panel);
				string text = null;
				int page = 0;
				System.Threading.Timer guard = null;
				Ui.On<frmPortTest>(f =>
				{
					NumericUpDown port = Ui.Field<NumericUpDown>(f, "num_port");
					port.Value = 2;
					port.Value = 1;
					Timer check = new Timer();	// ticks only while the window still answers as it reads on and on
					check.Tick += delegate
					{
						text = Ui.AllText(f) + Ui.Field<CheckBox>(f, "chkTx").Checked + Ui.Field<CheckBox>(f, "chkRx").Checked + Ui.Field<CheckBox>(f, "chkErr").Checked;
						if (text.EndsWith("TrueFalseTrue") && text.Contains("No errors"))
						{
							page = panel.ReadWord(0, clsGlobal.vtag("_HID_Page"));
							f.Close();
						}
					};
					f.Closed += delegate { check.Stop(); };
					check.Start();
					guard = new System.Threading.Timer(delegate { try { f.BeginInvoke(new MethodInvoker(f.Close)); } catch (Exception) { } }, null, 15000, -1);
				});
				Ui.Menu("menu_COM_Diag");
				guard.Dispose();
				Assert.Contains("Modbus Slave", text);
				Assert.Contains("9600 8N1", text);
				Assert.EndsWith("TrueFalseTrue", text);
				Assert.Equal(1, page);
			});
		}

		private static byte[] Ask(byte sid, uint addr, int len, byte rw, byte[] data)
		{
			AxMSCommLib.AxMSComm comm = clsGlobal.Modbus_comm.clsComm;
			clsGlobal.Modbus_comm.verReadWrite(sid, addr, len, rw, data);
			Ui.WaitFor(() => comm.InBufferCount >= comm.RThreshold, 500);
			return comm.Input;
		}

		[Fact]
		public void RegisterAndFileWindowsRoundTripWithTheirOffsetsAndSkipBytes()
		{
			using (PanelStandIn panel = Ui.StartPanel())
			Ui.Run(() =>
			{
				Ui.StartProgram(panel);
				clsModbus mb = clsGlobal.Modbus_comm;
				Assert.Equal(1, mb.init_port(1));
				Assert.Equal(0, mb.IsValidResp(Ask(1, 0x1A9E, 2, 2, new byte[] { 0x12, 0x34 }), 1));
				Assert.Equal(0x1234, panel.ReadWord(0, 0x1A9E));
				byte[] r = Ask(1, 0x1A9E, 2, 1, null);
				Assert.Equal(0x1234, (r[3] << 8) | r[4]);	// register window: data at [3]

				panel.WriteWord(0, 0x04355C, 0x0607);
				r = Ask(1, 0x04355C, 2, 1, null);	// file window: from the page start 0x043540, data at [5]
				Assert.Equal(5 + 28 + 2 + 2, r.Length);
				Assert.Equal(6, r[5 + 28]);
				Assert.Equal(7, r[r.Length - 3]);
				byte[] w = new byte[30];
				Array.Copy(r, 5, w, 0, 28);
				w[29] = 9;	// the skip bytes read back lead the payload
				Assert.Equal(0, mb.IsValidResp(Ask(1, 0x04355C, 30, 2, w), 1));
				Assert.Equal(9, panel.ReadWord(0, 0x04355C));
			});
		}

		[Fact]
		public void ExceptionGivesItsCodeAndBadCrcWrongSlaveOrMissingPortAreRefused()
		{
			using (PanelStandIn panel = Ui.StartPanel())
			Ui.Run(() =>
			{
				Ui.StartProgram(panel);
				clsModbus mb = clsGlobal.Modbus_comm;
				mb.init_port(1);
				byte[] r = Ask(1, 0x050000, 2, 1, null);
				Assert.Equal("Illegal data address", clsModbus.exception_code[mb.IsValidResp(r, 1)]);
				r = Ask(1, 0x1A9E, 2, 1, null);
				Assert.Equal(0, mb.IsValidResp(r, 1));
				Assert.NotEqual(0, mb.IsValidResp(r, 2));
				r[3] ^= 0xFF;
				Assert.NotEqual(0, mb.IsValidResp(r, 1));
				Assert.Empty(Ask(2, 0x1A9E, 2, 1, null));	// the panel stays silent to another slave ID
				clsPort.current_serial_port = 6;
				Assert.Equal(0, mb.init_port(1));
				Assert.False(mb.clsComm.PortOpen);
			});
		}
	}
}
