using System;
using System.Linq;
using System.Windows.Forms;
using Calveria;
using CalveriaPanel;
using Xunit;

namespace Calveria.Tests
{
	/// <summary>Power-manager views (frmMPS, frmMPS_IC), their generator tiles and frmMPS_CFG.</summary>
	public class MpsTests
	{
		const uint CRIT = 0x040AC0, PROM = 0x043680, RWFN = 0x000366;

		// a power manager with two generators ALPHA and BRAVO at sub-slaves 1 and 2
		static PanelStandIn Panel(ushort type)
		{
			PanelStandIn p = Ui.StartPanel(type);
			p.WriteText(0, PROM, "ALPHA", 16);
			p.WriteText(0, PROM + 16, "BRAVO", 16);
			p.Write(0, CRIT + 98, new byte[] { 1, 2 });
			return p;
		}

		// starts the program and connects to the panel, which opens its view
		static Form Open(PanelStandIn panel, short type)
		{
			MainForm main = Ui.StartProgram(panel);
			main.WindowState = FormWindowState.Normal;		// without a window manager a maximized window has no height
			main.Bounds = new System.Drawing.Rectangle(0, 0, 1200, 900);
			Ui.ConnectSite();
			Assert.Equal(type, clsGlobal.panelType);
			Form view = (Form)Ui.Find<frmMPS>() ?? Ui.Find<frmMPS_IC>();
			Assert.True(Ui.WaitFor(() => Ui.Field<Button>(view, "btnConfig").Enabled, 15000));
			return view;
		}

		static userGen Tile(Form view, int i)
		{
			return Ui.Field<userGen[]>(view, "g1")[i];
		}

		// runs the script on a dialog once it shows, outside the harness's answering tick so that
		// message boxes the script raises are answered too; the script's failure is rethrown
		static void Dialog<T>(Action open, Action<T> script) where T : Form
		{
			Exception err = null;
			Ui.On<T>(f =>
			{
				Timer t = new Timer();
				t.Interval = 10;
				t.Tick += delegate
				{
					t.Stop();
					try { script(f); }
					catch (Exception e) { err = e; }
					finally { f.Close(); }
				};
				t.Start();
			});
			open();
			if (err != null)
				throw new Exception("dialog script failed", err);
		}

		static void Press(Form f, string button)
		{
			Ui.Field<Button>(f, button).PerformClick();
		}

		static void Fill(Form f, string box, string text)
		{
			Ui.Field<Control>(f, box).Text = text;
		}

		// waits until the dialog's read or write through clsPM_CFG_ALL has finished
		static void Done(Form cfg)
		{
			Assert.True(Ui.WaitFor(() => !Ui.Field<ProgressBar>(cfg, "progressBar1").Visible, 15000));
		}

		[Theory]
		[InlineData(3)]
		[InlineData(4)]
		public void DiagramDrawsGeneratorsAndFollowsThePanel(short type)
		{
			Ui.Run(() =>
			{
				using (PanelStandIn panel = Panel((ushort)type))
				{
					Form view = Open(panel, type);
					Assert.Equal(2, view.Controls.OfType<userGen>().Count());
					Assert.True(Ui.WaitFor(() => Tile(view, 1).Text == "BRAVO", 5000));
					panel.WriteWord(0, RWFN + 10, 150);		// gen 1 kW
					panel.WriteWord(0, RWFN + 30, 85);		// gen 1 PF x100
					panel.Write(0, RWFN + 50, new byte[] { 9, 15 });	// status: running, comm fault
					Assert.True(Ui.WaitFor(() => Ui.Field<short>(Tile(view, 0), "kw") == 150, 5000));
					Assert.Equal(85, Ui.Field<short>(Tile(view, 0), "pf"));
					Assert.Equal(1, Ui.Field<byte>(Tile(view, 0), "running"));
					Assert.Equal(1, Ui.Field<byte>(Tile(view, 1), "comm_fault"));
					foreach (Label l in Labels(view))		// Mono draws no text in a box lower than its line
						Assert.True(l.Text == "" || l.Font.Height <= l.ClientSize.Height, l.Name + " is blank");
					int painted = 0;
					Ui.Field<Panel>(view, "pal_a").Paint += delegate { painted++; };
					panel.Write(0, clsGlobal.vtag("AI_Bus_AVG_Curr_RMS"), new byte[] { 0, 0, 3, 0x84 });	// utility amps 900
					Assert.True(Ui.WaitFor(() => Ui.Field<int>(view, "util_amps") == 900, 5000));
					painted = 0;
					Assert.True(Ui.WaitFor(() => painted > 0, 5000));		// the amps meter is redrawn
				}
			});
		}

		static System.Collections.Generic.IEnumerable<Label> Labels(Control c)
		{
			foreach (Control k in c.Controls)
			{
				if (k is Label)
					yield return (Label)k;
				foreach (Label l in Labels(k))
					yield return l;
			}
		}

		[Theory]
		[InlineData(3, 6, typeof(frmBiFuel))]
		[InlineData(4, 0, typeof(frmFPanelForm))]
		public void GeneratorClickOpensItsGensetView(short type, ushort subType, Type viewType)
		{
			Ui.Run(() =>
			{
				using (PanelStandIn panel = Panel((ushort)type))
				{
					panel.WriteWord(2, PanelStandIn.REG_PANEL_TYPE, subType);
					Form view = Open(panel, type);
					Ui.Call(Tile(view, 1), "OnClick", EventArgs.Empty);
					Form gen = Application.OpenForms.Cast<Form>().First(f => f.GetType() == viewType);
					Assert.Equal("BRAVO", gen.Text);
					Assert.Equal(2, MainForm._current_sub_slave);
					Assert.False(Ui.Field<Timer>(view, "PM_time").Enabled);
					Ui.Call(Tile(view, 0), "OnClick", EventArgs.Empty);		// another generator while one is open
					Assert.True(gen.IsDisposed);
					Assert.Equal(1, MainForm._current_sub_slave);
					gen = Application.OpenForms.Cast<Form>().Single(f => f is frmFPanelForm || f is frmBiFuel);
					gen.Close();
					Ui.Pump(200);
					Assert.Equal(0, MainForm._current_sub_slave);
					Assert.True(Ui.Field<Timer>(view, "PM_time").Enabled);
					panel.WriteWord(2, PanelStandIn.REG_PANEL_TYPE, 4);		// a type no genset view shows
					Ui.Call(Tile(view, 1), "OnClick", EventArgs.Empty);
					Assert.Contains(Ui.Messages, m => m.Contains("Panel type error"));
					Assert.Equal(0, MainForm._current_sub_slave);
					Assert.True(Ui.Field<Timer>(view, "PM_time").Enabled);
				}
			});
		}

		[Fact]
		public void ConfigurationReadsEditsAppliesAndRereads()
		{
			Ui.Run(() =>
			{
				using (PanelStandIn panel = Panel(3))
				{
					panel.Write(0, PROM + 160, new byte[] { 0, 100, 0, 90, 1, 1, 8, 0, 12, 31, 17, 0, 0, 1 });
					panel.Write(0, PROM + 560, new byte[] { 1 });	// one command
					panel.WriteWord(0, CRIT + 78, 5);				// ATS transfer delay
					panel.Write(0, PROM + 570, new byte[] { 0xAA, 0xAA, 0xAA, 0xAA, 0xAA, 0xAA });	// just past the 570 PROM bytes
					Form view = Open(panel, 3);
					Dialog<frmMPS_CFG>(() => Press(view, "btnConfig"), cfg =>
					{
						Done(cfg);
						ListView gens = Ui.Field<ListView>(cfg, "lstGen_CFG");
						Assert.Equal(new[] { "ALPHA", "BRAVO" }, gens.Items.Cast<ListViewItem>().Select(i => i.SubItems[1].Text));
						Assert.Equal("5", Ui.Field<TextBox>(cfg, "txtATS_delay").Text);
						ListView cmds = Ui.Field<ListView>(cfg, "lstCommand");
						Assert.Equal("Base Load", cmds.Items[0].SubItems[3].Text);

						// generator: a duplicate slave ID is refused, a free one added
						Fill(cfg, "txtName", "GAMMA"); Fill(cfg, "txtMaxKW", "300"); Fill(cfg, "txtMinKW", "50");
						Fill(cfg, "txtMaxkvar", "100"); Fill(cfg, "txtSlaveID", "2");
						Ui.OnMessage("Duplicate Slave ID", DialogResult.OK);
						Press(cfg, "btnAdd");
						Assert.Equal(2, gens.Items.Count);
						Fill(cfg, "txtSlaveID", "");
						Press(cfg, "btnAdd");		// no slave ID: refused
						Fill(cfg, "txtSlaveID", "3"); Fill(cfg, "txtMaxkvar", "0");
						Press(cfg, "btnAdd");		// no MaxKVAR: refused
						Assert.Equal(2, gens.Items.Count);
						Fill(cfg, "txtMaxkvar", "100");
						Press(cfg, "btnAdd");
						Press(cfg, "btnApply_gen");
						Done(cfg);
						// command, holiday, system delay
						Ui.Field<TabControl>(cfg, "tabControl1").SelectedIndex = 1;
						cmds.Items[0].Selected = true;
						Fill(cfg, "txtKW", "250");
						Ui.Field<GroupBox>(cfg, "groupBox6").Controls.Cast<CheckBox>().First(c => c.Text == "Sunday").Checked = true;
						Press(cfg, "btnEdit_Com");
						Press(cfg, "btnApply");
						Done(cfg);
						Ui.Field<TabControl>(cfg, "tabControl1").SelectedIndex = 2;
						Fill(cfg, "comboMonth", "12"); Fill(cfg, "comboDay", "25");
						Press(cfg, "btnAdd_holiday");
						Press(cfg, "btnApply_holiday");
						Done(cfg);
						Ui.Field<TabControl>(cfg, "tabControl1").SelectedIndex = 3;
						Fill(cfg, "txtATS_delay", "7");
						Press(cfg, "btnApply_sys");
						Done(cfg);
						Press(cfg, "btnPrint_sys");
					});
					Assert.Equal(3, panel.Read(0, CRIT + 86, 1)[0]);
					Assert.Equal(300, panel.ReadWord(0, CRIT + 4));
					Assert.Equal(3, panel.Read(0, CRIT + 100, 1)[0]);
					Assert.Equal("GAMMA", panel.ReadText(0, PROM + 32, 16));
					Assert.Equal(250, panel.ReadWord(0, PROM + 160));
					Assert.Equal(0x40, panel.Read(0, PROM + 172, 1)[0]);
					Assert.EndsWith(" Su", frmReports.MPS_Commands_ReportString().Split('\n')[2].TrimEnd());
					Assert.Equal(new byte[] { 12, 25 }, panel.Read(0, PROM + 480, 2));
					Assert.Equal(new byte[] { 1, 1 }, panel.Read(0, PROM + 560, 2));
					Assert.Equal(7, panel.ReadWord(0, CRIT + 78));
					Assert.Equal(new byte[] { 0xAA, 0xAA, 0xAA, 0xAA, 0xAA, 0xAA }, panel.Read(0, PROM + 570, 6));	// the last PROM packet is 58 bytes
					Assert.Equal(3, view.Controls.OfType<userGen>().Count());

					Dialog<frmMPS_CFG>(() => Press(view, "btnConfig"), cfg =>
					{
						Done(cfg);
						Assert.Equal("GAMMA", Ui.Field<ListView>(cfg, "lstGen_CFG").Items[2].SubItems[1].Text);
						Assert.Equal("250", Ui.Field<ListView>(cfg, "lstCommand").Items[0].SubItems[1].Text);
						Assert.Equal("25", Ui.Field<ListView>(cfg, "lstHoliday").Items[0].SubItems[2].Text);
						Assert.Equal("7", Ui.Field<TextBox>(cfg, "txtATS_delay").Text);
						panel.Write(0, CRIT + 86, new byte[] { 10 });		// the panel now keeps the most generators it can
					});
					Assert.Equal(10, view.Controls.OfType<userGen>().Count());
				}
			});
		}

		[Fact]
		public void IcViewFollowsTheGeneratorCountOfTheDialog()
		{
			Ui.Run(() =>
			{
				using (PanelStandIn panel = Panel(4))
				{
					Form view = Open(panel, 4);
					Dialog<frmMPS_CFG>(() => Ui.Call(view, "label1_Click", view, EventArgs.Empty), cfg =>
					{
						Done(cfg);
						Fill(cfg, "txtName", "GAMMA"); Fill(cfg, "txtMaxKW", "300"); Fill(cfg, "txtMinKW", "50");
						Fill(cfg, "txtMaxkvar", "100"); Fill(cfg, "txtSlaveID", "3");
						Press(cfg, "btnAdd");
						Press(cfg, "btnApply_gen");
						Done(cfg);
					});
					Assert.Equal(3, view.Controls.OfType<userGen>().Count());
					Dialog<frmMPS_CFG>(() => Ui.Call(view, "panel1_Click", view, EventArgs.Empty), cfg =>
					{
						Done(cfg);
						Ui.Field<ListView>(cfg, "lstGen_CFG").Items[0].Selected = true;
						Press(cfg, "btnDelete");
						Press(cfg, "btnApply_gen");
						Done(cfg);
					});
					Assert.Equal(2, panel.Read(0, CRIT + 86, 1)[0]);
					Assert.Equal(2, view.Controls.OfType<userGen>().Count());
				}
			});
		}

		[Fact]
		public void AlarmButtonsAndTransferButtonsWriteThePanel()
		{
			Ui.Run(() =>
			{
				using (PanelStandIn panel = Panel(10))
				{
					panel.WriteWord(0, RWFN + 70, 1);		// gen 1 switch closed
					Form view = Open(panel, 10);
					Press(view, "btnAlarm_ACK");
					Assert.Equal(1, panel.ReadWord(0, 0x25C));
					Ui.OnMessage("security password", DialogResult.OK);
					Press(view, "btnAlarm_reset");
					Assert.Equal(1, panel.ReadWord(0, 0x25C));
					clsGlobal.secu_level = 2;
					Press(view, "btnAlarm_reset");
					Assert.Equal(2, panel.ReadWord(0, 0x25C));
					bool listed = false;
					Ui.On<frmActiveAlarm>(f => { listed = true; f.Close(); });
					Ui.Call(view, "PM_alarm_Click", view, EventArgs.Empty);
					Assert.True(listed);
					Assert.Equal(0xFFFF, panel.ReadWord(0, 0x1BF0));

					Assert.True(Ui.WaitFor(() => Ui.Field<Button>(view, "btnTransferAndStop").Visible && Ui.Field<int>(view, "running_gen_count") > 0, 5000));
					Press(view, "btnStartAndTransfer");
					Assert.Equal(14, panel.ReadWord(0, 0x1AA0));
					Press(view, "btnTransferAndStop");
					Assert.Equal(15, panel.ReadWord(0, 0x1AA0));
				}
			});
		}

		[Fact]
		public void ConfigurationBytesRoundTripThroughPmCfgAll()
		{
			clsPM_CFG_ALL cfg = new clsPM_CFG_ALL();
			clsPM_CFG_ALL.gen_cfg[1] = new Gen_CFG { gen_name = "BRAVO", gen_kwmax = 500, gen_kwmin = -20, gen_kvarkw = 300, gen_priority = 4, gen_slaveID = 9 };
			for (int i = 0; i < 10; i++)
				if (i != 1) clsPM_CFG_ALL.gen_cfg[i].gen_name = "";
			clsPM_CFG_ALL.command_cfg[2] = new Command_CFG { kw = 250, pf = 90, start_month = 1, start_day = 2, start_hour = 3, start_min = 4,
				end_month = 5, end_day = 6, end_hour = 7, end_min = 8, exclude = 0x81, pm_mode = 9 };
			clsPM_CFG_ALL.holiday_cfg[3] = new Holiday_CFG { holiday_month = 12, holiday_day = 25 };
			clsPM_CFG_ALL.gen_sys_cfg = new Gen_Sys_CFG { out_of_service = 0x202, ats_xfer_delay = 7, line_interrupt_delay = 8, util_return_delay = 9,
				engine_minrun_time = 10, inphase_xfer_select = 1, gen_number = 2, tdn_time = 11, load_shed_ena = 1 };
			clsPM_CFG_ALL.command_number = 3;
			clsPM_CFG_ALL.holiday_number = 4;
			clsPM_CFG_ALL.system_voltage = 480;
			Ui.Call(cfg, "update_crit_all");
			Ui.Call(cfg, "prom_to_byte_arr");

			byte[] c = cfg.Crit_All, p = cfg.Prom_All;
			Assert.Equal(new byte[] { 1, 0xF4 }, new[] { c[2], c[3] });		// kwmax[1]
			Assert.Equal(new byte[] { 0xFF, 0xEC }, new[] { c[22], c[23] });	// kwmin[1]
			Assert.Equal(new byte[] { 2, 2, 0, 7, 0, 8, 0, 9, 10, 1, 2, 11 }, c.Skip(60).Take(2).Concat(c.Skip(78).Take(10)));
			Assert.Equal(new byte[] { 4, 9, 1 }, new[] { c[89], c[99], c[108] });
			Assert.Equal("BRAVO", System.Text.Encoding.ASCII.GetString(p, 16, 5));
			Assert.Equal(new byte[] { 0, 250, 0, 90, 1, 2, 3, 4, 5, 6, 7, 8, 0x81, 9, 0, 0x81 }, p.Skip(160 + 32).Take(16));
			Assert.Equal(new byte[] { 12, 25 }, p.Skip(486).Take(2));
			Assert.Equal(new byte[] { 3, 4, 0, 0, 1, 0xE0 }, p.Skip(560).Take(6));

			clsPM_CFG_ALL.gen_cfg = new Gen_CFG[10];
			clsPM_CFG_ALL.command_cfg = new Command_CFG[20];
			clsPM_CFG_ALL.holiday_cfg = new Holiday_CFG[40];
			clsPM_CFG_ALL.gen_sys_cfg = new Gen_Sys_CFG();
			Ui.Call(cfg, "struct_feed");
			Ui.Call(cfg, "GetGen_NameStr");
			Ui.Call(cfg, "prom_fill_struct");
			Assert.Equal(new Gen_CFG { gen_name = "BRAVO", gen_kwmax = 500, gen_kwmin = -20, gen_kvarkw = 300, gen_priority = 4, gen_slaveID = 9 }, clsPM_CFG_ALL.gen_cfg[1]);
			Assert.Equal(250, clsPM_CFG_ALL.command_cfg[2].kw);
			Assert.Equal(0x81, clsPM_CFG_ALL.command_cfg[2].exclude);
			Assert.Equal(9, clsPM_CFG_ALL.command_cfg[2].pm_mode);
			Assert.Equal(25, clsPM_CFG_ALL.holiday_cfg[3].holiday_day);
			Assert.Equal(11, clsPM_CFG_ALL.gen_sys_cfg.tdn_time);
			Assert.Equal(0x202, clsPM_CFG_ALL.gen_sys_cfg.out_of_service);
			Assert.Equal(480u, clsPM_CFG_ALL.system_voltage);
		}
	}
}
