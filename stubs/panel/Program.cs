// Console start of the panel stand-in (see PanelStandIn.cs).
// Usage: panel [--port 5021] [--sid 1] [--type 0] [--gens 2] [--version "Generator Controller Release 3.2A "] [--modem]
// With --modem the panel sits behind a Hayes modem (ModemStandIn); type "ring" and Enter to call in.
namespace CalveriaPanel
{
	using System;
	using System.Threading;

	public static class Program
	{
		public static void Main(string[] args)
		{
			int port = 5021;
			byte sid = 1, gens = 2;
			ushort type = 0;
			string version = "Generator Controller Release 3.2A ";
			bool modem = false;
			for (int i = 0; i < args.Length; i++)
			{
				switch (args[i])
				{
					case "--port": port = int.Parse(args[++i]); break;
					case "--sid": sid = byte.Parse(args[++i]); break;
					case "--type": type = ushort.Parse(args[++i]); break;
					case "--gens": gens = byte.Parse(args[++i]); break;
					case "--version": version = args[++i]; break;
					case "--modem": modem = true; break;
				}
			}
			PanelStandIn panel = modem ? new ModemStandIn(port, sid, type, version, gens) : new PanelStandIn(port, sid, type, version, gens);
			Console.WriteLine("Panel stand-in" + (modem ? " behind a modem" : "") + ": type " + type + ", slave ID " + sid + ", on 127.0.0.1:" + panel.Port);
			string input;
			while (modem && (input = Console.ReadLine()) != null)
				if (input.Trim() == "ring")
					((ModemStandIn)panel).Ring();
			Thread.Sleep(Timeout.Infinite);
		}
	}
}
