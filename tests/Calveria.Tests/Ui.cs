using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Calveria;
using CalveriaPanel;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Calveria.Tests
{
	/// <summary>
	/// Runs test bodies on one long-lived UI thread, pumps its messages, answers modal dialogs, and
	/// starts the program and the panel stand-in the way a user would.
	/// </summary>
	public static class Ui
	{
		private static Thread thread;
		private static int generation;
		private static readonly AutoResetEvent work = new AutoResetEvent(false);
		private static readonly AutoResetEvent done = new AutoResetEvent(false);
		private static Action body;
		private static Exception failure;
		private static readonly List<KeyValuePair<Func<Form, bool>, Action<Form>>> handlers = new List<KeyValuePair<Func<Form, bool>, Action<Form>>>();
		private static readonly List<Form> handled = new List<Form>();
		public static readonly List<string> Messages = new List<string>();

		public static void Run(Action test)
		{
			if (thread == null)
			{
				thread = new Thread(Loop);
				thread.SetApartmentState(ApartmentState.STA);
				thread.IsBackground = true;
				thread.Start(++generation);
			}
			body = test;
			failure = null;
			work.Set();
			if (!done.WaitOne(TimeSpan.FromMinutes(4)))
			{
				thread = null;	// the stuck body keeps its thread; the next test gets a new one
				throw new TimeoutException("Test body did not finish");
			}
			if (failure != null)
				throw new Exception("Test body failed", failure);
		}

		private static void Loop(object gen)
		{
			System.Windows.Forms.Timer watch = null;
			while (true)
			{
				work.WaitOne();
				if (watch == null)
				{
					watch = new System.Windows.Forms.Timer();
					watch.Interval = 50;
					watch.Tick += delegate { Answer(); };
					watch.Start();
				}
				handlers.Clear();
				handled.Clear();
				Messages.Clear();
				try
				{
					body();
				}
				catch (Exception e)
				{
					failure = e;
				}
				finally
				{
					try { Cleanup(); } catch (Exception) { }
				}
				if ((int)gen != generation)
					return;	// abandoned after a time-out
				done.Set();
			}
		}

		/// <summary>When a form matching the test is shown (modal or not), runs the action on it once.</summary>
		public static void On<T>(Action<T> action) where T : Form
		{
			handlers.Add(new KeyValuePair<Func<Form, bool>, Action<Form>>(f => f is T, f => action((T)f)));
		}

		/// <summary>Answers the next message box whose text contains the given words by pressing the button.</summary>
		public static void OnMessage(string contains, DialogResult answer)
		{
			handlers.Add(new KeyValuePair<Func<Form, bool>, Action<Form>>(
				f => IsMessageBox(f) && AllText(f).Contains(contains), f => Press(f, answer)));
		}

		private static bool IsMessageBox(Form f)
		{
			return f.GetType().Name == "MessageBoxForm";
		}

		public static string AllText(Control c)
		{
			string s = c.Text ?? "";
			foreach (Control k in c.Controls)
				s += "\n" + AllText(k);
			FieldInfo msg = c.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
			if (msg != null)
				s += "\n" + msg.GetValue(c);
			return s;
		}

		private static void Press(Form f, DialogResult answer)
		{
			f.DialogResult = answer;
			f.Close();
		}

		private static bool busy;

		private static void Answer()
		{
			if (busy)
				return;
			busy = true;
			try
			{
				foreach (Form f in new List<Form>(OpenForms()))
				{
					if (!f.Visible || handled.Contains(f))
						continue;
					if (IsMessageBox(f) && !handled.Contains(f))
						Messages.Add(AllText(f));
					for (int i = 0; i < handlers.Count; i++)
					{
						if (handlers[i].Key(f))
						{
							handled.Add(f);
							Action<Form> a = handlers[i].Value;
							handlers.RemoveAt(i);
							a(f);
							break;
						}
					}
					if (IsMessageBox(f) && !handled.Contains(f))
					{
						handled.Add(f);
						Press(f, DialogResult.OK);	// unexpected messages are noted and closed
					}
				}
			}
			finally
			{
				busy = false;
			}
		}

		private static IEnumerable<Form> OpenForms()
		{
			List<Form> list = new List<Form>();
			foreach (Form f in Application.OpenForms)
				list.Add(f);
			return list;
		}

		/// <summary>Pumps the UI thread's messages for the given time.</summary>
		public static void Pump(int ms)
		{
			DateTime end = DateTime.Now.AddMilliseconds(ms);
			while (DateTime.Now < end)
			{
				Application.DoEvents();
				Thread.Sleep(10);
			}
		}

		/// <summary>Pumps until the condition holds; false when it did not within the time.</summary>
		public static bool WaitFor(Func<bool> condition, int ms)
		{
			DateTime end = DateTime.Now.AddMilliseconds(ms);
			while (DateTime.Now < end)
			{
				if (condition())
					return true;
				Application.DoEvents();
				Thread.Sleep(10);
			}
			return condition();
		}

		public static T Field<T>(object owner, string name)
		{
			Type t = owner as Type ?? owner.GetType();
			for (; t != null; t = t.BaseType)
			{
				FieldInfo f = t.GetField(name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static);
				if (f != null)
					return (T)f.GetValue(owner is Type ? null : owner);
			}
			throw new MissingFieldException(owner.ToString(), name);
		}

		public static object Call(object owner, string method, params object[] args)
		{
			Type t = owner as Type ?? owner.GetType();
			MethodInfo m = null;
			for (; m == null && t != null; t = t.BaseType)
				foreach (MethodInfo c in t.GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static | BindingFlags.DeclaredOnly))
					if (c.Name == method && c.GetParameters().Length == args.Length)
						m = c;
			return m.Invoke(owner is Type ? null : owner, args);
		}

		/// <summary>Clicks a menu item of the main window, by its field name.</summary>
		public static void Menu(string name)
		{
			Field<MenuItem>(clsGlobal.main_form, name).PerformClick();
		}

		public static T Find<T>() where T : Form
		{
			foreach (Form f in OpenForms())
				if (f is T)
					return (T)f;
			return null;
		}

		/// <summary>Starts the program as Main does, with the serial port COM1 pointed at the panel.</summary>
		public static MainForm StartProgram(PanelStandIn panel, params string[] args)
		{
			Environment.SetEnvironmentVariable("COM1", panel == null ? null : "127.0.0.1:" + panel.Port);
			Reset();
			clsGlobal.main_form = new MainForm();
			// the test host's folder lacks the trailing '/' that the program's own folder has
			clsGlobal.AppexePath = AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/') + "/";
			Field<HelpProvider>(clsGlobal.main_form, "helpProvider1").HelpNamespace = clsGlobal.AppexePath + "help/index.html";
			Call(clsGlobal.main_form, "user_port_init");
			clsPort.current_serial_port = 1;
			clsGlobal.Connect_type = 1;
			clsGlobal.CommandLine.ParseArgs(args);
			clsGlobal.main_form.Show();
			Pump(300);
			return clsGlobal.main_form;
		}

		/// <summary>Starts a panel stand-in on a free loopback port.</summary>
		public static PanelStandIn StartPanel(ushort type = 0, byte sid = 1, byte gens = 2)
		{
			return new PanelStandIn(0, sid, type, "Generator Controller Release 3.2A ", gens);
		}

		/// <summary>Starts the program and connects to the panel through the site window (serial, blank password).</summary>
		public static MainForm Connect(PanelStandIn panel)
		{
			MainForm main = StartProgram(panel);
			ConnectSite();
			return main;
		}

		/// <summary>Connects the running program through its site window (serial, blank password).</summary>
		public static void ConnectSite()
		{
			frmSite site = Find<frmSite>();
			On<frmPassword>(p => { p.DialogResult = DialogResult.OK; p.Close(); });
			Call(site, "btnConnect_Click", site, EventArgs.Empty);
			WaitFor(() => clsGlobal._connect > 0 && Find<frmSite>() == null, 20000);
			Pump(500);
		}

		private static void Reset()
		{
			clsGlobal._connect = 0;
			MainForm._set_offline = 0;
			MainForm._current_sub_slave = 0;
			MainForm.lost_comm = 0;
			MainForm.loss_comm_msg = 0;
			clsGlobal.log_text_done = 0;
			clsGlobal.secu_level = 0;
			clsGlobal.panelType = 0;
		}

		private static void Cleanup()
		{
			handlers.Clear();
			foreach (Form f in new List<Form>(OpenForms()))
				if (f.Modal)
					f.Close();
			if (clsGlobal.main_form != null && !clsGlobal.main_form.IsDisposed)
			{
				clsGlobal.main_form.Close();
				clsGlobal.main_form.Dispose();
			}
			Pump(100);
			if (clsGlobal.Modbus_comm != null && clsGlobal.Modbus_comm.clsComm.PortOpen)
				clsGlobal.Modbus_comm.clsComm.PortOpen = false;
		}
	}
}
