using System;
using System.Linq;
using System.Windows.Forms;
using EvviRel.AppBase.Gui;
using MOT;
using MOT.Storage;
using MOT_Win.Winform;
using Platform_Win.Controls;
using Xunit;
using static Tests.WelveVik.Driver;

namespace Tests.WelveVik
{
	// The logistics jobs of the main menu (van stock, deliveries, inventory count, purchase
	// orders ...), on the Windows program against the server stand-in (WelveVikProgram).
	[Collection(WelveVikProgram.Collection)]
	public class LogisticsJobsTests
	{
		private readonly WelveVikProgram program;

		public LogisticsJobsTests(WelveVikProgram program)
		{
			this.program = program;
		}

		// M16: the van stock lists the materials of the technician's van (VAN-200) that the sync
		// after login brought, with their bin locations and quantities.
		[Fact]
		public void VanStockListsTheMaterialsOfTheVan()
		{
			Assert.Equal(new[]
			{
				"van: VAN-200 SV20 AAA, bins A1 A2 B1",
				"MAT-1001 A1 2", "MAT-1002 A1 5", "MAT-1003 A2 10", "MAT-1004 A2 40", "MAT-1005 B1 1 CB7-000123", "MAT-1007 B1 300",
			}, program.Run(GetType(), nameof(VanStock)));
		}

		private static void VanStock()
		{
			var vm = OpenVanStock();
			Fact("van: " + vm.Vanstock.ExternalId + " " + vm.Vanstock.LicensePlateNr + ", bins " + string.Join(" ", vm.Vanstock.BinLocations.Select(b => b.Name).OrderBy(n => n)));
			foreach (var inventory in vm.Inventories)
				Fact((inventory.MaterialMaster.MaterialKey + " " + inventory.BinLocation?.Name + " " + inventory.Quantity + " " + inventory.SerialNumber).Trim());
		}

		// ---- helpers ---------------------------------------------------------------------------

		/// <summary>Logged in, at the main menu, no dialog open.</summary>
		private static void AtMainMenu()
		{
			LoggedIn();
			WaitFor(() => Screen() != "" && Screen() != "LoginViewModel", 60);
			CloseDialogs();
		}

		/// <summary>The van stock screen, opened from the main menu.</summary>
		private static global::MOT.ViewModel.Vanstock.Old.MlVanstockViewModelOld OpenVanStock()
		{
			AtMainMenu();
			Menu("OpenVanstockCommand");
			LastScreen("/logistics/old/VanStock.html");
			WaitFor(() => Stack.Last.Model is global::MOT.ViewModel.Vanstock.Old.MlVanstockViewModelOld);
			return (global::MOT.ViewModel.Vanstock.Old.MlVanstockViewModelOld)Stack.Last.Model;
		}

		/// <summary>Runs the visible command of the top screen's menu bar named so, as its menu button does (on the UI thread).</summary>
		private static void MenuCommand(string text)
		{
			MMenuCommand command = null;
			WaitFor(() => (command = Stack.Last.Model.Menus.FirstOrDefault(m => m.Visible && m.Text == text)) != null);
			Application.OpenForms.OfType<DesktopForm>().First().Invoke(new Action(() => command.Execute(null)));
		}
	}
}
