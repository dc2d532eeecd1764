using System.Linq;
using AppBase.X.UIX;
using EvviRel.AppBase.X;
using Xunit;

namespace Tests.WelveVik
{
	public partial class LoginJobsTests
	{
		// Enter in a field of the login page: the page calls its view model's onPressEnter by name
		// (bindKoObservable of the path), which logs in as the login button does, so without a
		// server the program's connection error comes over the login screen.
		[Fact]
		public void EnterOnTheLoginPageLogsIn()
		{
			Assert.Equal(new[] { "dialog: No connection available!, on top of LoginViewModel" }, program.Run(nameof(Enter)));
		}

		private static void Enter()
		{
			var login = LoginPage();
			Call(login, "bindKoObservable", "user", "Username");
			Call(login, "updateProperty", "user", "tech");
			Call(login, "bindKoObservable", "password", "Password");
			Call(login, "updateProperty", "password", "secret");
			Call(login, "bindKoObservable", "enter", "onPressEnter");
			WaitFor(() => Stack.Dialogs.Count > 0 && Script("setWaitVisible(").LastOrDefault() == "setWaitVisible(false)");
			var message = XApplication.Instance.GetLastDialogWrapper()?.GetModel() as YesNoCancelDialogVM;
			Fact("dialog: " + message?.Message + ", on top of " + Stack.Last.Model.GetType().Name);
			if (message != null)
				XApplication.Instance.CloseDialog(message);
			WaitFor(() => Stack.Dialogs.Count == 0);
		}
	}
}
