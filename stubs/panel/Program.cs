// Console start of the panel stand-in (see PanelStandIn.cs).
// Usage: panel [--port 5021] [--sid 1] [--type 0] [--gens 2] [--version "Generator Controller Release 3.2A "]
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
			for (int i = 0; i + 1 < args.Length; i += 2)
			{
				switch (args[i])
				{
					case "--port": port = int.Parse(args[i + 1]); break;
					case "--sid": sid = byte.Parse(args[i + 1]); break;
					case "--type": type = ushort.Parse(args[i + 1]); break;
					case "--gens": gens = byte.Parse(args[i + 1]); break;
					case "--version": version = args[i + 1]; break;
				}
			}
			PanelStandIn panel = new PanelStandIn(port, sid, type, version, gens);
			Console.WriteLine("Panel stand-in: type " + type + ", slave ID " + sid + ", on 127.0.0.1:" + panel.Port);
			Thread.Sleep(Timeout.Infinite);
		}
	}
}
