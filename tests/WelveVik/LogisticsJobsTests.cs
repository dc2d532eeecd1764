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
		// after login brought, with their bin locations and quantities: those the stand-in holds
		// for the van (other jobs of the collection may have changed them before).
		[Fact]
		public void VanStockListsTheMaterialsOfTheVan()
		{
			var facts = program.Run(GetType(), nameof(VanStock));
			var stock = program.Server.Store.Rows("select m.material_key || ' ' || b.name || ' ' || s.quantity || coalesce(' ' || s.serial_number, '') as line"
				+ " from stock s join materials m on m.id = s.material_id join bin_locations b on b.id = s.bin_location_id"
				+ " where s.storage_location_id = 200 and s.quantity > 0 order by m.material_key, b.name").Select(r => (string)r["line"]);
			Assert.Equal(new[] { "van: VAN-200 SV20 AAA, bins A1 A2 B1" }.Concat(stock), facts);
			Assert.Contains("MAT-1005 B1 1 CB7-000123", facts);
		}

		private static void VanStock()
		{
			var vm = OpenVanStock();
			Fact("van: " + vm.Vanstock.ExternalId + " " + vm.Vanstock.LicensePlateNr + ", bins " + string.Join(" ", vm.Vanstock.BinLocations.Select(b => b.Name).OrderBy(n => n)));
			foreach (var inventory in vm.Inventories.OrderBy(i => i.MaterialMaster.MaterialKey).ThenBy(i => i.BinLocation?.Name))
				Fact((inventory.MaterialMaster.MaterialKey + " " + inventory.BinLocation?.Name + " " + inventory.Quantity + " " + inventory.SerialNumber).Trim());
		}

		// M17 bin movement: 5 of the 40 gasket sets (MAT-1004) move from bin A2 to bin A1; moving
		// more than the bin holds is refused by the screen with its own message, nothing is sent.
		[Fact]
		public void BinMovementMovesStockBetweenBins()
		{
			Assert.Equal(new[]
			{
				"too many: Invalid value for quantity",
				"after: MAT-1004 A1 5, MAT-1004 A2 35",
			}, Debug(program.Run(GetType(), nameof(BinMovement))));
			Assert.Equal("1:5,2:35", string.Join(",", program.Server.Store.Rows(
				"select bin_location_id || ':' || quantity as q from stock where storage_location_id = 200 and material_id = 1004 order by bin_location_id").Select(r => r["q"])));
		}

		private static void BinMovement()
		{
			var vm = OpenVanStock();
			var page = LastScreen("/logistics/old/VanStock.html");
			foreach (var difference in new[] { "41", "5" })
			{
				Call(page, "bindKoObservable", "row", "SetSelectedInventoryId(" + vm.Inventories.Single(i => i.MaterialMaster.MaterialKey == "MAT-1004" && i.BinLocation.Name == "A2").Id + ")");
				var shown = Script("addScreen(").Count(a => a.Contains("/logistics/old/InventoryItemMovement.html"));
				MenuCommand("Inventory Movement");
				var movement = AddedScreen("/logistics/old/InventoryItemMovement.html", shown + 1).Item1;
				Enter(movement, "bin", "SelectedBinLocationId", "1");
				Enter(movement, "quantity", "Difference", difference);
				MenuCommand("Ok");
				if (difference == "41")
				{
					Fact("too many: " + Message());
					MenuCommand("Cancel");
				}
				WaitFor(() => Stack.Last.Model == vm);
			}
			WaitFor(() => vm.Inventories.Count(i => i.MaterialMaster.MaterialKey == "MAT-1004") == 2);
			Fact("after: " + string.Join(", ", vm.Inventories.Where(i => i.MaterialMaster.MaterialKey == "MAT-1004").Select(i => "MAT-1004 " + i.BinLocation.Name + " " + i.Quantity)));
		}

		// M17 move to another van: 2 of the 5 pressure sensors (MAT-1002) move from the van to the
		// spare van VAN-201 after the confirmation; more than the van holds is refused by the
		// screen with its own message.
		[Fact]
		public void MoveToAnotherVanMovesStockToThatVan()
		{
			Assert.Equal(new[]
			{
				"vans: 201 SV21 BBB, 202 SV22 CCC",
				"confirm: Are you sure moving material?",
				"too many: Quantity to be moved is greater than available quantity",
				"confirm: Are you sure moving material?",
				"done: Movement occurred",
				"left: 3",
			}, Debug(program.Run(GetType(), nameof(MoveToAnotherVan))));
			Assert.Equal(3L, program.Server.Store.Scalar("select quantity from stock where storage_location_id = 200 and material_id = 1002"));
			Assert.Equal(2L, program.Server.Store.Scalar("select quantity from stock where storage_location_id = 201 and material_id = 1002 and bin_location_id = 4"));
		}

		private static void MoveToAnotherVan()
		{
			var vm = OpenVanStock();
			var page = LastScreen("/logistics/old/VanStock.html");
			var sensor = vm.Inventories.Single(i => i.MaterialMaster.MaterialKey == "MAT-1002").Id;
			Call(page, "bindKoObservable", "row", "SetSelectedInventoryId(" + sensor + ")");
			MenuCommand("Move");
			var move = LastScreen("/logistics/old/VanstockMovement.html");
			var moveVm = (global::MOT.ViewModel.Vanstock.Old.MLVanstockMovementViewModelOld)Stack.Last.Model;
			Fact("vans: " + string.Join(", ", moveVm.AvailableVanstocks.Select(v => v.Id + " " + v.LicensePlateNr)));
			Call(move, "bindKoObservable", "van", "SetSelectedVanstockId(201)");
			Enter(move, "quantity", "QuantityToMove", "6");
			MenuCommand("Ok");
			Fact("confirm: " + Confirm());
			Fact("too many: " + Message());
			Enter(move, "quantity", "QuantityToMove", "2");
			MenuCommand("Ok");
			Fact("confirm: " + Confirm());
			Fact("done: " + Message());
			WaitFor(() => Stack.Last.Model == vm);
			Fact("left: " + vm.Inventories.Single(i => i.Id == sensor).Quantity);
		}

		// ---- helpers ---------------------------------------------------------------------------

		private static string[] Debug(string[] facts)
		{
			foreach (var f in facts) Console.WriteLine("FACT: " + f);
			return facts;
		}

		/// <summary>Logged in, at the main menu, no dialog open.</summary>
		private static void AtMainMenu()
		{
			LoggedIn();
			WaitFor(() => Screen() != "" && Screen() != "LoginViewModel", 60);
			CloseDialogs();
		}

		/// <summary>The view model of the screen of that page that a main menu command opens.</summary>
		private static object OpenFromMenu(string command, string page)
		{
			var shown = Script("addScreen(").Count(a => a.Contains(page));
			Menu(command);
			AddedScreen(page, shown + 1);
			WaitFor(() => Stack.Last?.Model != null && Stack.Last.Model.GetType().Name != "LordaTiaTaskListViewModel");
			return Stack.Last.Model;
		}

		/// <summary>The van stock screen, opened from the main menu.</summary>
		private static global::MOT.ViewModel.Vanstock.Old.MlVanstockViewModelOld OpenVanStock()
		{
			AtMainMenu();
			return (global::MOT.ViewModel.Vanstock.Old.MlVanstockViewModelOld)OpenFromMenu("OpenVanstockCommand", "/logistics/old/VanStock.html");
		}

		/// <summary>The message of the dialog on top, once the wait indicator is gone; the dialog is closed.</summary>
		private static string Message()
		{
			WaitFor(() => Stack.Dialogs.Count > 0 && Script("setWaitVisible(").LastOrDefault() != "setWaitVisible(true)");
			var dialog = global::EvviRel.AppBase.X.XApplication.Instance.GetLastDialogWrapper()?.GetModel() as global::AppBase.X.UIX.YesNoCancelDialogVM;
			var count = Stack.Dialogs.Count;
			Application.OpenForms.OfType<DesktopForm>().First().Invoke(new Action(() => global::EvviRel.AppBase.X.XApplication.Instance.CloseLastOpenDialog()));
			WaitFor(() => Stack.Dialogs.Count < count);
			return dialog?.Message;
		}

		/// <summary>Answers the confirmation on top with its positive button, once the wait indicator is gone; returns its message.</summary>
		private static string Confirm()
		{
			WaitFor(() => Stack.Dialogs.Count > 0 && Script("setWaitVisible(").LastOrDefault() != "setWaitVisible(true)");
			var dialog = (global::AppBase.X.UIX.YesNoCancelDialogVM)global::EvviRel.AppBase.X.XApplication.Instance.GetLastDialogWrapper().GetModel();
			var count = Stack.Dialogs.Count;
			Application.OpenForms.OfType<DesktopForm>().First().Invoke(new Action(() => dialog.YesCommand.Execute(null)));
			WaitFor(() => Stack.Dialogs.Count < count);
			return dialog.Message;
		}

		/// <summary>Runs the visible command of the top screen's menu bar named so, as its menu button does (on the UI thread).</summary>
		private static void MenuCommand(string text)
		{
			MMenuCommand command = null;
			WaitFor(() => (command = Stack.Last?.Model?.Menus.FirstOrDefault(m => m.Visible && m.Text == text)) != null);
			// A command takes no second press within 200 ms of the last (MCommand.Execute).
			System.Threading.Thread.Sleep(250);
			Application.OpenForms.OfType<DesktopForm>().First().Invoke(new Action(() => command.Execute(null)));
		}
	}
}
