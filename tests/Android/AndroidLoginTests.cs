using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Threading;
using Newtonsoft.Json;
using Xunit;

namespace Tests.Android
{
	public class AndroidLoginTests
	{
		/// <summary>
		/// L1 on the Android program: the server stand-in runs in the tests' domain on a free port, which the
		/// program's server list (AppConfig.json in the host's working folder) names; the host (stubs/AndroidHost)
		/// runs as its own process with its own home. The login page's calls go through the web view's bridge as
		/// the page's script makes them: the technician's name and password, then the login button. The stand-in
		/// opens the session with the technician's profile, the main menu page reaches a web view, and the host
		/// stops cleanly.
		/// </summary>
		[Fact]
		public void TechnicianLogsInToTheMainMenuPage()
		{
			string address = "http://127.0.0.1:" + FreePort() + "/pub/comm";
			string home = Path.Combine(Path.GetTempPath(), "android-login-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(home);
			File.WriteAllText(Path.Combine(home, "AppConfig.json"),
				"{ \"ServerAddresses\": [ { \"Name\": \"Local\", \"Address\": \"" + address + "\", \"MandatorySelected\": true } ], \"ServerAddressEditable\": true }");
			var lines = new List<string>();
			Process process = null;
			try
			{
				using (var server = new global::Server.Server(address))
				{
					server.Start();
					process = Start(home, lines);
					WaitFor(lines, "host: running;.*");

					const string login = "/settings/LoginView.html";
					Call(process, login, "bindKoObservable", "user", "Username");
					Call(process, login, "updateProperty", "user", "tech");
					Call(process, login, "bindKoObservable", "password", "Password");
					Call(process, login, "updateProperty", "password", "secret");
					Call(process, login, "bindKoObservable", "login", "LoginCommand");
					Call(process, login, "execute", "{\"key\":\"login\"}");
					WaitFor(lines, @"host: web view http://this\.is\.fake/MainMenu\.html, page of [1-9]\d* characters");

					process.StandardInput.WriteLine("stop");
					process.StandardInput.Flush();
					Assert.True(process.WaitForExit(60000));
					process.WaitForExit();
					Assert.Equal(0, process.ExitCode);
					lock (lines)
					{
						Assert.Contains("host: stopped", lines);
						Assert.Equal(6, lines.Count(l => l.StartsWith("host: call ") && l.Contains(" answered ")));
					}
					Assert.Equal("TECHNICIAN", server.Store.Scalar("select profile from sessions where username = 'tech' and logged_out is null order by created desc limit 1"));
				}
			}
			finally
			{
				if (process != null && !process.HasExited)
					process.Kill();
				process?.Dispose();
				Directory.Delete(home, true);
			}
		}

		// The host without --stop-after-start: it runs until a line other than a page call arrives.
		internal static Process Start(string home, List<string> lines)
		{
			string host = Path.GetFullPath(Path.Combine(Path.GetDirectoryName(typeof(AndroidLoginTests).Assembly.Location),
				"..", "..", "..", "stubs", "AndroidHost", "bin", "Debug", "AndroidHost.exe"));
			var psi = new ProcessStartInfo("mono", "\"" + host + "\"")
			{
				UseShellExecute = false,
				RedirectStandardInput = true,
				RedirectStandardOutput = true,
				RedirectStandardError = true,
				WorkingDirectory = home
			};
			psi.EnvironmentVariables["HOME"] = home;
			psi.EnvironmentVariables["XDG_CONFIG_HOME"] = Path.Combine(home, ".config");
			psi.EnvironmentVariables["TMPDIR"] = home;
			var process = Process.Start(psi);
			process.OutputDataReceived += (s, e) => { if (e.Data != null) lock (lines) lines.Add(e.Data); };
			// The program's log (standard error): its lines "log: ...".
			process.ErrorDataReceived += (s, e) => { if (e.Data != null) lock (lines) lines.Add("log: " + e.Data); };
			process.BeginOutputReadLine();
			process.BeginErrorReadLine();
			return process;
		}

		// A call of the page's script, CsJsInterop.call(pageId, method, arguments), made through the host.
		internal static void Call(Process process, string page, string method, params string[] args)
		{
			process.StandardInput.WriteLine("call " + page + " " + method + " " + JsonConvert.SerializeObject(args));
			process.StandardInput.Flush();
		}

		internal static void WaitFor(List<string> lines, string pattern, int seconds = 120, int count = 1)
		{
			var clock = Stopwatch.StartNew();
			while (true)
			{
				lock (lines)
				{
					if (lines.Count(l => Regex.IsMatch(l, "^" + pattern + "$")) >= count)
						return;
					if (clock.Elapsed > TimeSpan.FromSeconds(seconds))
						throw new TimeoutException(pattern + " not seen in: " + string.Join("\n", lines));
				}
				Thread.Sleep(50);
			}
		}

		internal static int FreePort()
		{
			var listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			var port = ((IPEndPoint)listener.LocalEndpoint).Port;
			listener.Stop();
			return port;
		}
	}
}
