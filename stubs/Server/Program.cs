// Stand-in for the company's server (not part of the sources; see Server.cs): started by hand as
//   mono stubs/Server/bin/Debug/Server.exe [address]
// it listens on the address (default: the setting "Address" of Server.exe.config, the RPC address
// of the programs' server list) until it is stopped, printing a line a request.
using System;
using System.Configuration;
using System.Threading;

namespace Server
{
	public static class Program
	{
		public static void Main(string[] args)
		{
			var address = args.Length > 0 ? args[0] : ConfigurationManager.AppSettings["Address"];
			var server = new Server(address);
			server.Start();
			Console.WriteLine("server: listening on " + server.Address);
			Thread.Sleep(Timeout.Infinite);
		}
	}
}
