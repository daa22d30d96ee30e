// Stand-in for a generator-set controller panel (a device that cannot be had here): a plain Modbus
// RTU slave on a loopback TCP port. It keeps one memory image per sub-slave that writes change and
// reads return (registers for RAM below 0x2000, 64-byte file pages for EEPROM, logs and
// diagnostics), answers functions 03, 06, 10, 14 and 15 (11/12 as aliases of 14/15) with a correct
// CRC, an exception for what it does not hold, and stays silent to anything that is not a frame for
// its slave ID. Its only starting values are the panel type, the version text and the generator
// count. Tests start the same class in-process on a free port.
namespace CalveriaPanel
{
	using System;
	using System.Collections.Generic;
	using System.Net;
	using System.Net.Sockets;
	using System.Text;
	using System.Threading;

	public class PanelStandIn : IDisposable
	{
		public const uint REG_PANEL_TYPE = 0x04355C;
		public const uint PRODUCT_VERSION = 0x000040;
		public const uint GEN_NUMBER = 0x040AC0 + 86;
		public const uint ALARM_STRING_INDEX = 0x0003C0;
		public const uint ALARM_STRING_OF_INDEX = 0x0003C2;

		private readonly TcpListener listener;
		private readonly object sync = new object();
		private readonly Dictionary<uint, byte[]> pages = new Dictionary<uint, byte[]>();
		private readonly List<TcpClient> clients = new List<TcpClient>();
		private volatile bool running = true;

		public byte SlaveID;
		public int Port { get { return ((IPEndPoint)listener.LocalEndpoint).Port; } }
		public int FramesAnswered;
		/// <summary>The firmware's own texts of internal channel IDs (195 on), e.g. alarms that no I/O channel raises.</summary>
		public readonly Dictionary<int, string> InternalTexts = new Dictionary<int, string>();

		public PanelStandIn(int port, byte slaveId, ushort panelType, string version, byte gens)
		{
			SlaveID = slaveId;
			for (byte sub = 0; sub < 16; sub++)
			{
				WriteWord(sub, REG_PANEL_TYPE, sub == 0 ? panelType : (ushort)0);
				WriteText(sub, PRODUCT_VERSION, version, 64);
			}
			Write(0, GEN_NUMBER, new byte[] { gens });
			listener = new TcpListener(IPAddress.Loopback, port);
			listener.Start();
			Thread t = new Thread(Accept);
			t.IsBackground = true;
			t.Start();
		}

		public void Dispose()
		{
			running = false;
			listener.Stop();
			lock (clients)
				foreach (TcpClient c in clients)
					c.Close();
		}

		// ---- memory image ----

		private static bool Mapped(uint addr)
		{
			return addr < 0x2000 || (addr >= 0x040000 && addr < 0x048000)
				|| (addr >= 0x070000 && addr < 0x074000) || (addr >= 0x0FFFFF00 && addr <= 0x0FFFFFFF);
		}

		private byte[] Page(byte sub, uint addr)
		{
			uint key = ((uint)sub << 28) | (addr & 0x0FFFFFC0);
			byte[] p;
			if (!pages.TryGetValue(key, out p))
			{
				p = new byte[64];
				pages[key] = p;
			}
			return p;
		}

		public byte[] Read(byte sub, uint addr, int len)
		{
			byte[] data = new byte[len];
			lock (sync)
				for (int i = 0; i < len; i++)
					data[i] = Page(sub, addr + (uint)i)[(addr + i) & 0x3F];
			return data;
		}

		public void Write(byte sub, uint addr, byte[] data)
		{
			lock (sync)
				for (int i = 0; i < data.Length; i++)
					Page(sub, addr + (uint)i)[(addr + i) & 0x3F] = data[i];
		}

		public ushort ReadWord(byte sub, uint addr)
		{
			byte[] d = Read(sub, addr, 2);
			return (ushort)((d[0] << 8) | d[1]);
		}

		public void WriteWord(byte sub, uint addr, ushort value)
		{
			Write(sub, addr, new byte[] { (byte)(value >> 8), (byte)value });
		}

		public string ReadText(byte sub, uint addr, int len)
		{
			byte[] d = Read(sub, addr, len);
			int n = Array.IndexOf(d, (byte)0);
			return Encoding.ASCII.GetString(d, 0, n < 0 ? len : n);
		}

		public void WriteText(byte sub, uint addr, string text, int len)
		{
			byte[] d = new byte[len];
			Encoding.ASCII.GetBytes(text, 0, Math.Min(text.Length, len), d, 0);
			Write(sub, addr, d);
		}

		// the display text of a global channel ID (AI 0-42, DI 43-74, DO 75 on) from the channel tables
		private string ChannelText(byte sub, int id)
		{
			if (id < 43)
				return ReadText(sub, 0x041640 + (uint)id * 32 + 2, 20);
			if (id < 75)
				return ReadText(sub, 0x041BC0 + (uint)(id - 43) * 32 + 2, 20);
			if (id < 195)
				return ReadText(sub, 0x041FC0 + (uint)(id - 75) * 32 + 2, 20);
			string text;
			return InternalTexts.TryGetValue(id, out text) ? text : "";
		}

		// ---- link ----

		private void Accept()
		{
			while (running)
			{
				TcpClient c;
				try
				{
					c = listener.AcceptTcpClient();
				}
				catch (Exception)
				{
					return;
				}
				lock (clients)
					clients.Add(c);
				Thread t = new Thread(Serve);
				t.IsBackground = true;
				t.Start(c);
			}
		}

		protected virtual void Serve(object state)
		{
			TcpClient c = (TcpClient)state;
			try
			{
				c.NoDelay = true;
				ServeModbus(c.GetStream(), new List<byte>());
			}
			catch (Exception)
			{
			}
			finally
			{
				c.Close();
			}
		}

		protected void ServeModbus(NetworkStream s, List<byte> buf)
		{
			byte[] chunk = new byte[1024];
			DateTime last = DateTime.Now;
			int n;
			while (running && (n = s.Read(chunk, 0, chunk.Length)) > 0)
				Feed(s, buf, chunk, n, ref last);
		}

		// adds received bytes to the frame buffer and answers every whole frame in it
		protected void Feed(NetworkStream s, List<byte> buf, byte[] chunk, int n, ref DateTime last)
		{
			if ((DateTime.Now - last).TotalMilliseconds > 100)
				buf.Clear();	// a silent gap ends any partial frame
			last = DateTime.Now;
			for (int i = 0; i < n; i++)
				buf.Add(chunk[i]);
			byte[] reply;
			while (TakeFrame(buf, out reply))
				if (reply != null)
					s.Write(reply, 0, reply.Length);
		}

		private static int FrameLength(List<byte> b)
		{
			if (b.Count < 3)
				return -1;
			switch (b[1])
			{
				case 0x03:
				case 0x06:
					return 8;
				case 0x10:
					return b.Count < 7 ? -1 : 9 + b[6];
				case 0x11:
				case 0x12:
				case 0x14:
				case 0x15:
					return 5 + b[2];
				default:
					return 0;
			}
		}

		// takes one frame from the head of the buffer; false when more bytes are needed
		private bool TakeFrame(List<byte> buf, out byte[] reply)
		{
			reply = null;
			int len = FrameLength(buf);
			if (len < 0 || buf.Count < len)
				return false;
			if (len == 0 || !CrcOk(buf, len))
			{
				buf.RemoveAt(0);
				return true;
			}
			byte[] frame = buf.GetRange(0, len).ToArray();
			buf.RemoveRange(0, len);
			if (frame[0] == SlaveID)
			{
				reply = Answer(frame);
				Interlocked.Increment(ref FramesAnswered);
			}
			return true;
		}

		private static bool CrcOk(List<byte> b, int len)
		{
			ushort crc = Crc(b.GetRange(0, len - 2).ToArray(), len - 2);
			return b[len - 2] == (byte)crc && b[len - 1] == (byte)(crc >> 8);
		}

		public static ushort Crc(byte[] data, int len)
		{
			ushort crc = 0xFFFF;
			for (int i = 0; i < len; i++)
			{
				crc ^= data[i];
				for (int k = 0; k < 8; k++)
					crc = (ushort)(((crc & 1) != 0) ? ((crc >> 1) ^ 0xA001) : (crc >> 1));
			}
			return crc;
		}

		private static byte[] Seal(byte[] body)
		{
			byte[] f = new byte[body.Length + 2];
			Array.Copy(body, f, body.Length);
			ushort crc = Crc(body, body.Length);
			f[body.Length] = (byte)crc;
			f[body.Length + 1] = (byte)(crc >> 8);
			return f;
		}

		private byte[] Exception(byte fc, byte code)
		{
			return Seal(new byte[] { SlaveID, (byte)(fc | 0x80), code });
		}

		private byte[] Answer(byte[] f)
		{
			byte fc = f[1];
			switch (fc)
			{
				case 0x03:
				case 0x06:
				case 0x10:
				{
					int reg = (f[2] << 8) | f[3];
					byte sub = (byte)(reg >> 12);
					uint addr = (uint)(reg & 0x0FFF) * 2;
					int words = (fc == 0x06) ? 1 : (f[4] << 8) | f[5];
					if (words < 1 || words > 125 || !Mapped(addr + (uint)words * 2 - 1))
						return Exception(fc, 2);
					if (fc == 0x03)
					{
						byte[] data = Read(sub, addr, words * 2);
						byte[] r = new byte[3 + data.Length];
						r[0] = SlaveID;
						r[1] = fc;
						r[2] = (byte)data.Length;
						Array.Copy(data, 0, r, 3, data.Length);
						return Seal(r);
					}
					byte[] payload = new byte[words * 2];
					Array.Copy(f, fc == 0x06 ? 4 : 7, payload, 0, payload.Length);
					Write(sub, addr, payload);
					if (addr == ALARM_STRING_INDEX)
						WriteText(sub, ALARM_STRING_OF_INDEX, ChannelText(sub, (payload[0] << 8) | payload[1]), 32);
					return Seal(new byte[] { SlaveID, fc, f[2], f[3], f[4], f[5] });
				}
				case 0x11:
				case 0x12:
				case 0x14:
				case 0x15:
				{
					int file = (f[4] << 8) | f[5];
					int rec = (f[6] << 8) | f[7];
					int words = (f[8] << 8) | f[9];
					byte sub = (byte)(file >> 12);
					uint addr = ((uint)(file & 0x0FFF) << 16) | (uint)(rec * 2);
					if (f[3] != 6 || words < 1 || words > 125 || !Mapped(addr) || !Mapped(addr + (uint)words * 2 - 1))
						return Exception(fc, 2);
					if (fc == 0x14 || fc == 0x11)
					{
						byte[] data = Read(sub, addr, words * 2);
						byte[] r = new byte[5 + data.Length];
						r[0] = SlaveID;
						r[1] = fc;
						r[2] = (byte)(data.Length + 2);
						r[3] = (byte)(data.Length + 1);
						r[4] = 6;
						Array.Copy(data, 0, r, 5, data.Length);
						return Seal(r);
					}
					byte[] payload = new byte[Math.Min(words * 2, f.Length - 12)];
					Array.Copy(f, 10, payload, 0, payload.Length);
					Write(sub, addr, payload);
					return f;
				}
				default:
					return Exception(fc, 1);
			}
		}
	}
	/// <summary>
	/// The panel behind a Hayes modem (--modem). In command mode AT commands are answered OK, ATD with
	/// CONNECT and the speed (or DialReply, e.g. BUSY) and ATA with CONNECT; an init string with S0=n
	/// (n > 0) sets auto-answer, so that Ring() rings and then connects. Online it is the Modbus panel
	/// until +++ returns it to command mode, where ATH hangs up.
	/// </summary>
	public class ModemStandIn : PanelStandIn
	{
		public string Speed = "33600";
		public string DialReply;
		public readonly List<string> Commands = new List<string>();
		public volatile bool Online;
		private volatile bool autoAnswer;
		private NetworkStream line;

		public ModemStandIn(int port, byte slaveId, ushort panelType, string version, byte gens)
			: base(port, slaveId, panelType, version, gens)
		{
		}

		/// <summary>An incoming call: RING, then CONNECT when auto-answer is set.</summary>
		public void Ring()
		{
			Say("RING");
			if (autoAnswer)
			{
				Thread.Sleep(300);
				Online = true;
				Say("CONNECT " + Speed);
			}
		}

		private void Say(string text)
		{
			NetworkStream s = line;
			byte[] b = Encoding.ASCII.GetBytes("\r\n" + text + "\r\n");
			if (s != null)
				lock (s)
					s.Write(b, 0, b.Length);
		}

		protected override void Serve(object state)
		{
			TcpClient c = (TcpClient)state;
			NetworkStream s = c.GetStream();
			line = s;
			Online = false;
			try
			{
				List<byte> buf = new List<byte>();
				StringBuilder cmd = new StringBuilder();
				byte[] chunk = new byte[1024];
				DateTime last = DateTime.Now;
				int n;
				while ((n = s.Read(chunk, 0, chunk.Length)) > 0)
				{
					string text = Encoding.ASCII.GetString(chunk, 0, n);
					if (Online && text.StartsWith("+++"))
					{
						Online = false;
						Say("OK");
					}
					else if (Online)
					{
						Feed(s, buf, chunk, n, ref last);
						continue;
					}
					foreach (char ch in text)
					{
						if (ch != '\r')
						{
							cmd.Append(ch);
							continue;
						}
						Command(cmd.ToString().ToUpper());
						cmd.Length = 0;
					}
				}
			}
			catch (Exception)
			{
			}
			finally
			{
				if (line == s)
					Online = false;
				c.Close();
			}
		}

		private void Command(string line)
		{
			int at = line.IndexOf("AT");
			if (at < 0)
				return;
			string cmd = line.Substring(at).Trim();
			lock (Commands)
				Commands.Add(cmd);
			int s0 = cmd.IndexOf("S0=");
			if (s0 >= 0)
				autoAnswer = cmd.Length > s0 + 3 && cmd[s0 + 3] != '0';
			if (cmd.StartsWith("ATH"))
				Online = false;
			if (cmd.StartsWith("ATD") || cmd == "ATA")
			{
				Online = cmd == "ATA" || DialReply == null;
				Say(Online ? "CONNECT " + Speed : DialReply);
			}
			else
				Say("OK");
		}
	}
}
