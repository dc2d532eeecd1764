// Stand-in for the corporate identity provider (see IdentityProvider.cs): started by hand as
//   mono stubs/IdentityProvider/bin/Debug/IdentityProvider.exe [address]
// it listens on the address (default: the setting "Address" of IdentityProvider.exe.config) with
// the accounts of the setting "Accounts" and the clients of "Clients" (name=secret;...), until it
// is stopped, printing a line a request.
using System;
using System.Configuration;
using System.Linq;
using System.Threading;

namespace IdentityProvider
{
	public static class Program
	{
		public static void Main(string[] args)
		{
			var address = args.Length > 0 ? args[0] : ConfigurationManager.AppSettings["Address"];
			var provider = new IdentityProvider(address, Pairs(ConfigurationManager.AppSettings["Accounts"]), Pairs(ConfigurationManager.AppSettings["Clients"]));
			provider.Start();
			Console.WriteLine("identity provider: listening on " + provider.Issuer);
			Thread.Sleep(Timeout.Infinite);
		}

		private static System.Collections.Generic.Dictionary<string, string> Pairs(string setting)
		{
			return (setting ?? "").Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries)
				.Select(p => p.Split(new[] { '=' }, 2)).ToDictionary(p => p[0].Trim(), p => p.Length > 1 ? p[1] : "");
		}
	}
}
