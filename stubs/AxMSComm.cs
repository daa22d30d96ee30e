// Stand-in for Microsoft's MSComm ActiveX serial control (AxMSCommLib.AxMSComm, MSCommLib),
// which cannot be had here. It keeps the members Calveria calls and carries the bytes over TCP:
// port N is reached at the host:port that the environment variable COMn names
// (e.g. COM1=127.0.0.1:5021). A port with no such setting fails to open, as a missing COM port does.
// Bytes are received on a background thread; OnComm is raised on the UI thread once RThreshold
// bytes are waiting.
namespace MSCommLib
{
	public enum InputModeConstants { comInputModeText = 0, comInputModeBinary = 1 }
}

namespace AxMSCommLib
{
	using System;
	using System.Collections.Generic;
	using System.Net.Sockets;
	using System.Threading;
	using System.Windows.Forms;

	public class AxMSComm : Control
	{
		private readonly object sync = new object();
		private readonly List<byte> buffer = new List<byte>();
		private TcpClient client;
		private NetworkStream stream;
		private bool raised;
		private bool queued;
		private short rThreshold;

		public short CommPort = 1;
		public string Settings = "9600,n,8,1";
		public short InputLen;
		public MSCommLib.InputModeConstants InputMode = MSCommLib.InputModeConstants.comInputModeText;
		public event EventHandler OnComm;

		public AxMSComm()
		{
			CreateHandle();
		}

		public short RThreshold
		{
			get { return rThreshold; }
			set { lock (sync) { rThreshold = value; raised = false; } Check(); }
		}

		public bool PortOpen
		{
			get { return client != null; }
			set
			{
				if (value == PortOpen)
					return;
				if (!value)
				{
					TcpClient c = client;
					client = null;
					stream = null;
					c.Close();
					return;
				}
				string target = Environment.GetEnvironmentVariable("COM" + CommPort);
				if (string.IsNullOrEmpty(target) || target.LastIndexOf(':') < 0)
					throw new InvalidOperationException("Port COM" + CommPort + " does not exist");
				int colon = target.LastIndexOf(':');
				TcpClient c2 = new TcpClient();
				c2.Connect(target.Substring(0, colon), int.Parse(target.Substring(colon + 1)));
				c2.NoDelay = true;
				client = c2;
				stream = c2.GetStream();
				lock (sync) { buffer.Clear(); raised = false; }
				Thread t = new Thread(Receive);
				t.IsBackground = true;
				t.Start(c2);
			}
		}

		public short InBufferCount
		{
			get { lock (sync) return (short)buffer.Count; }
			set { lock (sync) { buffer.Clear(); raised = false; } }
		}

		public byte[] Input
		{
			get
			{
				lock (sync)
				{
					int n = (InputLen > 0 && InputLen < buffer.Count) ? InputLen : buffer.Count;
					byte[] data = buffer.GetRange(0, n).ToArray();
					buffer.RemoveRange(0, n);
					raised = false;
					return data;
				}
			}
		}

		public object Output
		{
			set
			{
				byte[] data = value as byte[];
				if (data == null)
					data = System.Text.Encoding.ASCII.GetBytes(value.ToString());
				NetworkStream s = stream;
				if (s == null)
					throw new InvalidOperationException("Port is closed");
				try
				{
					s.Write(data, 0, data.Length);
				}
				catch (System.IO.IOException)
				{
					// the far end has gone: a serial line sends into the void, as here
				}
			}
		}

		private void Receive(object state)
		{
			TcpClient c = (TcpClient)state;
			byte[] chunk = new byte[1024];
			try
			{
				NetworkStream s = c.GetStream();
				int n;
				while ((n = s.Read(chunk, 0, chunk.Length)) > 0)
				{
					lock (sync)
					{
						for (int i = 0; i < n; i++)
							buffer.Add(chunk[i]);
					}
					Check();
				}
			}
			catch (Exception)
			{
			}
		}

		private void Check()
		{
			lock (sync)
			{
				if (raised || queued || rThreshold <= 0 || buffer.Count < rThreshold || !IsHandleCreated)
					return;
				raised = true;
				queued = true;	// one event at a time waits to be raised
			}
			BeginInvoke(new MethodInvoker(Raise));
		}

		private void Raise()
		{
			lock (sync)
				queued = false;
			EventHandler h = OnComm;
			if (h != null)
				h(this, EventArgs.Empty);
			Check();
		}
	}
}
