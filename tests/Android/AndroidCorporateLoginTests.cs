using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Security.Cryptography.X509Certificates;
using System.Text.RegularExpressions;
using Xunit;
using static Tests.Android.AndroidLoginTests;

namespace Tests.Android
{
	// L2 and L3, the corporate login of the login screen, on the Android program: its activity hands the
	// browser's return on (OnResume notifies the OIDC context), which the Windows program has no way to. The
	// server stand-in listens on an https address (the corporate login takes no other), with its placeholder
	// certificate in the trust store of the host's home; the identity provider stand-in signs the accounts in.
	public class AndroidCorporateLoginTests
	{
		private const string LoginPage = "/settings/LoginView.html";

		/// <summary>
		/// L2: the corporate login button (DoCorporateLogin) checks the version, then opens the server's sign-in in
		/// the browser; the browser goes on to the identity provider, where the user signs in, and back through the
		/// server to the program's address; back in the program, it fetches its session from the server with its
		/// secret and logs in with it (doLogin), and the main menu page is shown.
		/// </summary>
		[Fact]
		public void CorporateLoginSignsInInTheBrowserAndOpensTheMainMenu()
		{
			Run(changePasswordPage: null, (server, provider, process, lines) =>
			{
				var before = server.Store.Scalar("select count(*) from sessions where username = 'tech'");
				// The page shows the corporate login; "Switch Login Type" (ToggleCorporateLogin) switches to the user
				// name and password and back.
				foreach (var path in new[] { "ShowCorporateLogin", "ToggleCorporateLogin()", "ShowCorporateLogin", "ToggleCorporateLogin()", "ShowCorporateLogin" })
					Call(process, LoginPage, "bindKoObservable", "switch" + Guid.NewGuid().ToString("N"), path);
				WaitFor(lines, "host: call bindKoObservable answered.*", 60, 5);
				lock (lines)
					Assert.Equal(new[] { "true", "null", "false", "null", "true" }, lines.Where(l => l.StartsWith("host: call bindKoObservable answered"))
						.Select(l => l.Substring("host: call bindKoObservable answered".Length).Trim()));
				Call(process, LoginPage, "bindKoObservable", "corporate" + Guid.NewGuid().ToString("N"), "DoCorporateLogin()");
				var opened = Opened(lines);
				Assert.StartsWith(server.Address + "/MOT/oidc?hash=", opened);
				var visited = new List<string>();
				var back = Browser(opened, server.Certificate, "tech", "corporate", visited);
				Assert.Equal(new[] { "server", "identity provider: sign-in page", "identity provider: signed in", "server" },
					visited.Select(v => v.StartsWith(server.Address) ? "server" : v));
				Assert.False(back.StartsWith("http"), back);

				process.StandardInput.WriteLine("return");
				process.StandardInput.Flush();
				WaitFor(lines, @"host: web view http://this\.is\.fake/MainMenu\.html, page of [1-9]\d* characters");
				Assert.Equal(Convert.ToInt64(before) + 1, server.Store.Scalar("select count(*) from sessions where username = 'tech'"));
				Assert.Equal("tech TECHNICIAN fetched", server.Store.Scalar("select l.username || ' ' || s.profile || case when l.fetched is null then '' else ' fetched' end"
					+ " from oidc_logins l join sessions s on s.token = l.token where s.logged_out is null"));
			});
		}

		/// <summary>
		/// L2 when the user comes back to the program without signing in: the server knows no sign-in for the
		/// program's secret (401), the program shows its "Access denied" and opens no session.
		/// </summary>
		[Fact]
		public void CorporateLoginWithoutSigningInIsRefused()
		{
			Run(changePasswordPage: null, (server, provider, process, lines) =>
			{
				var sessions = server.Store.Scalar("select count(*) from sessions");
				Call(process, LoginPage, "bindKoObservable", "corporate" + Guid.NewGuid().ToString("N"), "DoCorporateLogin()");
				Assert.StartsWith(server.Address + "/MOT/oidc?hash=", Opened(lines));
				process.StandardInput.WriteLine("return");
				process.StandardInput.Flush();
				WaitFor(lines, "log: .*Showing message titled: Error with message: .*", 60);
				lock (lines)
					Assert.EndsWith("Showing message titled: Error with message: Access denied type: Error", lines.First(l => l.Contains("Showing message titled: Error")));
				Assert.Equal(sessions, server.Store.Scalar("select count(*) from sessions"));
			});
		}

		/// <summary>
		/// L3: where the program's configuration names the identity provider's password page, the corporate login's
		/// "Change Password" opens it in the browser, and the program stays at its login screen.
		/// </summary>
		[Fact]
		public void ChangeCorporatePasswordOpensTheIdentityProvidersPage()
		{
			Run(changePasswordPage: "/password", (server, provider, process, lines) =>
			{
				var key = "change" + Guid.NewGuid().ToString("N");
				Call(process, LoginPage, "bindKoObservable", key, "ChangeOIDCPasswordCommand");
				Call(process, LoginPage, "execute", "{\"key\":\"" + key + "\"}");
				var opened = Opened(lines);
				Assert.Equal(provider.Issuer + "/password", opened);
				using (var client = new HttpClient())
					Assert.Contains("<h1>Change password</h1>", client.GetStringAsync(opened).Result);
				process.StandardInput.WriteLine("return");
				process.StandardInput.Flush();
				WaitFor(lines, "host: OnResume");
				Assert.Equal(0L, server.Store.Scalar("select count(*) from oidc_logins"));
			});
		}

		/// <summary>
		/// The identity provider and the server stand-in (https) on free ports, the host with a configuration that
		/// enables the corporate login (OIDC), the server's certificate trusted in its home; the job, then a clean stop.
		/// </summary>
		private static void Run(string changePasswordPage, Action<global::Server.Server, global::IdentityProvider.IdentityProvider, Process, List<string>> job)
		{
			string address = "https://127.0.0.1:" + FreePort() + "/pub/comm";
			string home = Path.Combine(Path.GetTempPath(), "android-corporate-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(home);
			var lines = new List<string>();
			Process process = null;
			try
			{
				using (var provider = new global::IdentityProvider.IdentityProvider("http://127.0.0.1:" + FreePort() + "/",
					new Dictionary<string, string> { ["tech"] = "corporate" }, new Dictionary<string, string> { ["evvetra"] = "evvetra-secret" }))
				using (var server = new global::Server.Server(address))
				{
					provider.Start();
					server.Start();
					server.Store.Execute("update oidc_provider set issuer = @issuer", new { issuer = provider.Issuer });
					File.WriteAllText(Path.Combine(home, "AppConfig.json"),
						"{ \"ServerAddresses\": [ { \"Name\": \"Local\", \"Address\": \"" + address + "\", \"MandatorySelected\": true } ], \"ServerAddressEditable\": true,"
						+ " \"CorporateLogin\": true, \"CorporateSSOType\": \"OIDC\""
						+ (changePasswordPage == null ? "" : ", \"ChangePasswordOIDCUrl\": \"" + provider.Issuer + changePasswordPage + "\"") + " }");
					Trust(home, server.Certificate);
					process = Start(home, lines);
					WaitFor(lines, "host: running;.*");

					job(server, provider, process, lines);

					process.StandardInput.WriteLine("stop");
					process.StandardInput.Flush();
					Assert.True(process.WaitForExit(60000));
					process.WaitForExit();
					Assert.Equal(0, process.ExitCode);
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

		/// <summary>
		/// The device trusts the server's certificate: it is in the user's trust store of the host's home, where
		/// Mono's TLS looks (named by the OpenSSL hash of its subject, CN=127.0.0.1).
		/// </summary>
		private static void Trust(string home, X509Certificate2 certificate)
		{
			var folder = Path.Combine(home, ".config", ".mono", "new-certs", "Trust");
			Directory.CreateDirectory(folder);
			File.WriteAllText(Path.Combine(folder, "88d0bdcb.0"), "-----BEGIN CERTIFICATE-----\n"
				+ Convert.ToBase64String(certificate.RawData, Base64FormattingOptions.InsertLineBreaks) + "\n-----END CERTIFICATE-----\n");
		}

		/// <summary>The address of the first activity that the program started in another app (the browser).</summary>
		private static string Opened(List<string> lines)
		{
			WaitFor(lines, @"host: activity android\.intent\.action\.VIEW \S+");
			lock (lines)
				return lines.First(l => l.StartsWith("host: activity android.intent.action.VIEW ")).Substring("host: activity android.intent.action.VIEW ".Length);
		}

		/// <summary>
		/// The user's browser: goes from the address that the program opened along the redirects, signs in with the
		/// account on the identity provider's sign-in page, until an address of another scheme (the program's own),
		/// which it answers. Notes each page it passes.
		/// </summary>
		private static string Browser(string address, X509Certificate2 serverCertificate, string user, string password, List<string> visited)
		{
			var handler = new HttpClientHandler
			{
				AllowAutoRedirect = false,
				ServerCertificateCustomValidationCallback = (message, certificate, chain, errors) => certificate?.Thumbprint == serverCertificate.Thumbprint
			};
			using (var client = new HttpClient(handler))
			{
				for (int step = 0; step < 10; step++)
				{
					if (!address.StartsWith("http://") && !address.StartsWith("https://"))
						return address;
					var answer = client.GetAsync(address).Result;
					if (answer.StatusCode == HttpStatusCode.Found)
					{
						visited.Add(address.Split('?')[0]);
						address = answer.Headers.GetValues("Location").First();
						continue;
					}
					var page = answer.Content.ReadAsStringAsync().Result;
					Assert.True(answer.StatusCode == HttpStatusCode.OK && page.Contains("<h1>Sign in</h1>"), address + ": " + page);
					visited.Add("identity provider: sign-in page");
					var fields = Regex.Matches(page, "<input type=\"hidden\" name=\"([^\"]+)\" value=\"([^\"]*)\">").Cast<Match>()
						.ToDictionary(m => m.Groups[1].Value, m => WebUtility.HtmlDecode(m.Groups[2].Value));
					fields["username"] = user;
					fields["password"] = password;
					var action = new Uri(new Uri(address), Regex.Match(page, "<form method=\"post\" action=\"([^\"]+)\"").Groups[1].Value);
					answer = client.PostAsync(action, new FormUrlEncodedContent(fields)).Result;
					Assert.True(answer.StatusCode == HttpStatusCode.Found, "sign-in: " + answer.StatusCode);
					visited.Add("identity provider: signed in");
					address = answer.Headers.GetValues("Location").First();
				}
			}
			throw new InvalidOperationException("The browser did not come back to the program");
		}
	}
}
