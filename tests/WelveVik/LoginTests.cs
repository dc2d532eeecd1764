using System.Linq;
using Xunit;
using static Tests.WelveVik.Driver;

namespace Tests.WelveVik
{
	[Collection(WelveVikProgram.Collection)]
	public class LoginTests
	{
		private readonly WelveVikProgram program;

		public LoginTests(WelveVikProgram program)
		{
			this.program = program;
		}

		// L1: the technician logs in with the login button; the stand-in checks the password and
		// opens the session with the user's one profile, and the program shows its main menu.
		[Fact]
		public void TechnicianLogsInToTheMainMenu()
		{
			Assert.Equal(new[] { "menu: True" }, program.Run(GetType(), nameof(LogInTechnician)));
			Assert.Equal("TECHNICIAN", program.Server.Store.Scalar("select profile from sessions where username = 'tech' and logged_out is null order by created desc limit 1"));
		}

		private static void LogInTechnician()
		{
			LogIn();
			Fact("menu: " + Script("setMenu(").Any(s => s.Contains("/MainMenu.html")));
		}
	}
}
