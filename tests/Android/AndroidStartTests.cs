using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace Tests.Android
{
	public class AndroidStartTests
	{
		/// <summary>
		/// The Android program as the host (stubs/AndroidHost) starts it: the launcher activity creates
		/// LordaTiaApplication on AMotPlatform, navigation shows the login screen, whose page the web view
		/// is served, and the activity stops cleanly. Run as its own process, with its own home and data.
		/// </summary>
		[Fact]
		public void LauncherActivityReachesTheLoginPageAndStopsCleanly()
		{
			string host = Path.GetFullPath(Path.Combine(Path.GetDirectoryName(typeof(AndroidStartTests).Assembly.Location),
				"..", "..", "..", "stubs", "AndroidHost", "bin", "Debug", "AndroidHost.exe"));
			string home = Path.Combine(Path.GetTempPath(), "android-start-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(home);
			var psi = new ProcessStartInfo("mono", "\"" + host + "\" --stop-after-start")
			{
				UseShellExecute = false,
				RedirectStandardOutput = true,
				RedirectStandardError = true,
				WorkingDirectory = home
			};
			psi.EnvironmentVariables["HOME"] = home;
			psi.EnvironmentVariables["TMPDIR"] = home;
			try
			{
				using (var process = Process.Start(psi))
				{
					var errors = process.StandardError.ReadToEndAsync();
					string output = process.StandardOutput.ReadToEnd();
					Assert.True(process.WaitForExit(120000));
					Assert.True(process.ExitCode == 0, output + errors.Result);
					Assert.Matches(@"host: web view http://this\.is\.fake/settings/LoginView\.html, page of [1-9]\d* characters", output);
					Assert.Contains("host: stopped", output);
				}
			}
			finally
			{
				Directory.Delete(home, true);
			}
		}
	}
}
