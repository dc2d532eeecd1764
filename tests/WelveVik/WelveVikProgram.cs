using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Xunit;

namespace Tests.WelveVik
{
	// The Windows program against the server stand-in, shared by the job tests of the collection:
	// the stand-in (stubs/Server) runs in the tests' domain on a free port, and the program runs
	// WelveVik.exe's Main on a thread of its own, in a domain of its own, from a working folder whose
	// AppConfig.json names that port (the server list's setting). Its local data starts empty. The
	// jobs run in the program's domain on the tests' thread, as the page's calls come from the
	// browser's. The domain stays until the process ends (under Mono, a domain created after
	// another was unloaded may crash while it starts): a restart closes the window and runs Main
	// again in a new domain, with the local data kept; the window is closed when the collection is
	// done.
	public sealed class WelveVikProgram : IDisposable
	{
		public const string Collection = "WelveVik program";

		private AppDomain domain;

		public global::Server.Server Server { get; private set; }

		public WelveVikProgram()
		{
			var port = FreePort();
			Address = "http://127.0.0.1:" + port + "/pub/comm";
			StartServer();
			folder = Path.Combine(Path.GetTempPath(), "welvevik-" + port);
			Directory.CreateDirectory(folder);
			File.WriteAllText(Path.Combine(folder, "AppConfig.json"),
				"{ \"ServerAddresses\": [ { \"Name\": \"Local\", \"Address\": \"" + Address + "\", \"MandatorySelected\": true } ], \"ServerAddressEditable\": true }");
			// The program's local data starts empty: LocalApplicationData/<name of the process's
			// executable> (WinPlatform.SetApplicationDataPath), the test runner's here.
			var data = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
				Path.GetFileNameWithoutExtension(System.Windows.Forms.Application.ExecutablePath));
			if (Directory.Exists(data))
				Directory.Delete(data, true);
			Start();
		}

		private readonly string folder;

		/// <summary>Closes the program and starts it again from its Main in a new domain, its local data kept.</summary>
		public void Restart()
		{
			domain.DoCallBack(Driver.Stop);
			main.Join(30000);
			Start();
		}

		private void Start()
		{
			var tests = typeof(WelveVikProgram).Assembly.Location;
			var setup = new AppDomainSetup { ApplicationBase = Path.GetDirectoryName(tests), ConfigurationFile = tests + ".config" };
			domain = AppDomain.CreateDomain("WelveVik jobs", null, setup);
			domain.SetData("address", Address);
			var current = Environment.CurrentDirectory;
			Environment.CurrentDirectory = folder;
			try
			{
				var started = domain;
				main = new Thread(() => started.ExecuteAssembly(Path.Combine(Path.GetDirectoryName(tests), "WelveVik.exe"))) { Name = "WelveVik" };
				main.SetApartmentState(ApartmentState.STA);
				main.Start();
				domain.DoCallBack(Driver.Started);
			}
			finally
			{
				Environment.CurrentDirectory = current;
			}
		}

		private Thread main;

		/// <summary>The RPC address of the stand-in that the program's server list names.</summary>
		public string Address { get; }

		/// <summary>Runs a static job of <paramref name="type"/> in the program's domain; returns the facts it noted (Driver.Fact), or its exception.</summary>
		public string[] Run(Type type, string job)
		{
			domain.SetData("job", type.AssemblyQualifiedName + "|" + job);
			domain.SetData("facts", "");
			domain.DoCallBack(Driver.RunJob);
			return ((string)domain.GetData("facts")).Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
		}

		/// <summary>Stops the stand-in (the program then finds no server) or starts it again with its seed.</summary>
		public void StopServer()
		{
			Server?.Dispose();
			Server = null;
		}

		public void StartServer()
		{
			Server = new global::Server.Server(Address);
			Server.Start();
		}

		public void Dispose()
		{
			domain.DoCallBack(Driver.Stop);
			main.Join(30000);
			StopServer();
		}

		private static int FreePort()
		{
			var listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			var port = ((IPEndPoint)listener.LocalEndpoint).Port;
			listener.Stop();
			return port;
		}

		[CollectionDefinition(Collection)]
		public class ProgramCollection : ICollectionFixture<WelveVikProgram>
		{
		}
	}
}
