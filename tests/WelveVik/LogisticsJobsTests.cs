using System;
using System.Linq;
using System.Windows.Forms;
using EvviRel.AppBase.Gui;
using MOT;
using MOT.Managers;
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
		// for the van (other jobs of the collection may have changed them before). After the
		// program is closed and started again with its local data, it lists the same, from the
		// material master and the lists of values (lovdb, envcodedb, codemapdb) downloaded before.
		[Fact]
		public void VanStockListsTheMaterialsOfTheVan()
		{
			var facts = Facts(nameof(VanStock));
			var stock = program.Server.Store.Rows("select m.material_key || ' ' || b.name || ' ' || s.quantity || coalesce(' ' || s.serial_number, '') as line"
				+ " from stock s join materials m on m.id = s.material_id join bin_locations b on b.id = s.bin_location_id"
				+ " where s.storage_location_id = 200 and s.quantity > 0 order by m.material_key, b.name").Select(r => (string)r["line"]);
			var bins = string.Join(" ", program.Server.Store.Rows("select name from bin_locations where storage_location_id = 200 order by name").Select(r => r["name"]));
			var expected = new[] { "van: VAN-200 SV20 AAA, bins " + bins, "lists: FOUND LOSS CORR, CH GB, F01 F02 F10" }.Concat(stock).ToArray();
			Assert.Equal(expected, facts);
			Assert.Contains("MAT-1005 B1 1 CB7-000123", facts);
			program.Restart();
			Assert.Equal(expected, Facts(nameof(VanStock)));
		}

		private static void VanStock()
		{
			var vm = OpenVanStock();
			Fact("van: " + vm.Vanstock.ExternalId + " " + vm.Vanstock.LicensePlateNr + ", bins " + string.Join(" ", vm.Vanstock.BinLocations.Select(b => b.Name).OrderBy(n => n)));
			Fact("lists: " + string.Join(" ", MLApplication.MLInstance.LOVManager.GetLov("INVENTORY", "INVENTORY_ADJUSTMENT").Select(l => l.Code))
				+ ", " + string.Join(" ", EnvCodeStorage.Instance.Get(null, "COUNTRY").Select(c => c.CODEVALUE))
				+ ", " + string.Join(" ", MLApplication.MLInstance.CodeMapManager.GetDefaultFiltered(logicname: "FAULT_CODE").Select(c => c.Codevalue).OrderBy(c => c)));
			foreach (var inventory in vm.Inventories.OrderBy(i => i.MaterialMaster.MaterialKey).ThenBy(i => i.BinLocation?.Name))
				Fact((inventory.MaterialMaster.MaterialKey + " " + inventory.BinLocation?.Name + " " + inventory.Quantity + " " + inventory.SerialNumber).Trim());
		}

		// M17 add item and stock adjustment (the reasons come from the lists of values): a flue gas
		// thermostat (MAT-1008) found in the van is added to bin A2, and 2 of the ignition
		// electrodes (MAT-1003) are booked out as lost (inventoryAdjustment); the stand-in's stock
		// changes and the van stock shows it. No material chosen, a quantity left empty, a missing
		// reason and a decrease below the stock get the screens' own messages.
		[Fact]
		public void AddedItemAndAdjustmentChangeTheStock()
		{
			var store = program.Server.Store;
			var electrodes = Convert.ToInt64(store.Scalar("select sum(quantity) from stock where storage_location_id = 200 and material_id = 1003"));
			Assert.Equal(new[]
			{
				"no material: A material must be selected",
				"empty quantity: Invalid value for quantity",
				"no reason: A reason must be selected",
				"added: MAT-1008 A2 3",
				"below stock: Invalid value for quantity",
				"adjusted: MAT-1003 A2 " + (electrodes - 2),
			}, Facts(nameof(AddItemAndAdjust)));
			Assert.Equal(3L, store.Scalar("select quantity from stock where storage_location_id = 200 and bin_location_id = 2 and material_id = 1008"));
			Assert.Equal(electrodes - 2, store.Scalar("select sum(quantity) from stock where storage_location_id = 200 and material_id = 1003"));
			Assert.Equal("FOUND 3,LOSS -2", string.Join(",", store.Rows("select reason || ' ' || quantity as a from stock_adjustments where material_id in (1003, 1008) order by id").Select(r => r["a"])));
		}

		private static void AddItemAndAdjust()
		{
			var vm = OpenVanStock();
			var shown = Script("addScreen(").Count(a => a.Contains("/logistics/old/NewInventoryItem.html"));
			MenuCommand("Add");
			var add = AddedScreen("/logistics/old/NewInventoryItem.html", shown + 1).Item1;
			var addVm = (global::MOT.ViewModel.Vanstock.Old.MLNewInventoryItemViewModel)Stack.Last.Model;
			MenuCommand("Ok");
			Fact("no material: " + Message());
			Set(add, "filter", "Filter", "MAT-1008");
			Do(add, "ExecuteLocalSearch()");
			WaitFor(() => addVm.Materials.Any(m => m.Id == 1008));
			Do(add, "SetSelectedMaterialId(1008)");
			Set(add, "bin", "SelectedBinLocationId", "2");
			Set(add, "quantity", "Difference", "0");
			MenuCommand("Ok");
			Fact("empty quantity: " + Message());
			Set(add, "quantity", "Difference", "3");
			MenuCommand("Ok");
			Fact("no reason: " + Message());
			Set(add, "reason", "SelectedReasonCode", "FOUND");
			MenuCommand("Ok");
			// The list is read in the waits, which ask again while a sync refills it.
			string added = null;
			WaitFor(() => Stack.Last.Model == vm && (added = string.Join(", ", vm.Inventories.Where(i => i.MaterialMasterId == 1008).Select(i => i.MaterialMaster.MaterialKey + " " + i.BinLocation.Name + " " + i.Quantity))) != "");
			Fact("added: " + added);

			var page = LastScreen("/logistics/old/VanStock.html");
			global::MOT.Storage.OM.Inventory electrodes = null;
			WaitFor(() => (electrodes = vm.Inventories.Single(i => i.MaterialMasterId == 1003)) != null);
			var held = electrodes.Quantity;
			Do(page, "SetSelectedInventoryId(" + electrodes.Id + ")");
			shown = Script("addScreen(").Count(a => a.Contains("/logistics/old/InventoryItemAdjustment.html"));
			MenuCommand("Inventory Adjustment");
			var adjust = AddedScreen("/logistics/old/InventoryItemAdjustment.html", shown + 1).Item1;
			Set(adjust, "reason", "SelectedReasonCode", "LOSS");
			Set(adjust, "quantity", "Difference", (-held - 1).ToString());
			MenuCommand("Ok");
			Fact("below stock: " + Message());
			Set(adjust, "quantity", "Difference", "-2");
			MenuCommand("Ok");
			string adjusted = null;
			WaitFor(() => Stack.Last.Model == vm && vm.Inventories.Any(i => i.MaterialMasterId == 1003 && i.Quantity == held - 2)
				&& (adjusted = string.Join(", ", vm.Inventories.Where(i => i.MaterialMasterId == 1003).Select(i => i.MaterialMaster.MaterialKey + " " + i.BinLocation.Name + " " + i.Quantity))) != null);
			Fact("adjusted: " + adjusted);
		}

		// M17 bin movement: 5 of the gasket sets (MAT-1004) move from bin A2 to bin A1; moving
		// more than the bin holds is refused by the screen with its own message, nothing is sent.
		// (A delivery of another test may have put gasket sets into A1 before.)
		[Fact]
		public void BinMovementMovesStockBetweenBins()
		{
			Func<int, long> held = bin => Convert.ToInt64(program.Server.Store.Scalar("select coalesce(sum(quantity), 0) from stock where storage_location_id = 200 and material_id = 1004 and bin_location_id = @bin", new { bin }));
			var a1 = held(1);
			var a2 = held(2);
			Assert.Equal(new[]
			{
				"too many: Invalid value for quantity",
				"moved: A1 +5, A2 -5",
			}, Facts(nameof(BinMovement)));
			Assert.Equal(new[] { a1 + 5, a2 - 5 }, new[] { held(1), held(2) });
		}

		private static void BinMovement()
		{
			var vm = OpenVanStock();
			var page = LastScreen("/logistics/old/VanStock.html");
			Func<string, int> held = bin => vm.Inventories.Where(i => i.MaterialMaster.MaterialKey == "MAT-1004" && i.BinLocation?.Name == bin).Sum(i => i.Quantity);
			var a1 = held("A1");
			var a2 = held("A2");
			foreach (var difference in new[] { a2 + 1, 5 })
			{
				Do(page, "SetSelectedInventoryId(" + vm.Inventories.Single(i => i.MaterialMaster.MaterialKey == "MAT-1004" && i.BinLocation.Name == "A2").Id + ")");
				var shown = Script("addScreen(").Count(a => a.Contains("/logistics/old/InventoryItemMovement.html"));
				MenuCommand("Inventory Movement");
				var movement = AddedScreen("/logistics/old/InventoryItemMovement.html", shown + 1).Item1;
				Set(movement, "bin", "SelectedBinLocationId", "1");
				Set(movement, "quantity", "Difference", difference.ToString());
				MenuCommand("Ok");
				if (difference != 5)
				{
					Fact("too many: " + Message());
					MenuCommand("Cancel");
				}
				WaitFor(() => Stack.Last.Model == vm);
			}
			WaitFor(() => held("A1") == a1 + 5 && held("A2") == a2 - 5);
			Fact("moved: A1 +" + (held("A1") - a1) + ", A2 -" + (a2 - held("A2")));
		}

		// M17 move to another van: 2 of the 5 pressure sensors (MAT-1002) move from the van to
		// Mia's van VAN-202 after the confirmation; more than the van holds is refused by the
		// screen with its own message.
		[Fact]
		public void MoveToAnotherVanMovesStockToThatVan()
		{
			Assert.Equal(new[]
			{
				"van 202: SV22 CCC",
				"confirm: Are you sure moving material?",
				"too many: Quantity to be moved is greater than available quantity",
				"confirm: Are you sure moving material?",
				"done: Movement occurred",
				"left: 3",
			}, Facts(nameof(MoveToAnotherVan)));
			Assert.Equal(3L, program.Server.Store.Scalar("select quantity from stock where storage_location_id = 200 and material_id = 1002"));
			Assert.Equal(5L, program.Server.Store.Scalar("select quantity from stock where storage_location_id = 202 and material_id = 1002 and bin_location_id = 6"));
		}

		private static void MoveToAnotherVan()
		{
			var vm = OpenVanStock();
			var page = LastScreen("/logistics/old/VanStock.html");
			var sensor = vm.Inventories.Single(i => i.MaterialMaster.MaterialKey == "MAT-1002").Id;
			Do(page, "SetSelectedInventoryId(" + sensor + ")");
			MenuCommand("Move");
			var move = LastScreen("/logistics/old/VanstockMovement.html");
			var moveVm = (global::MOT.ViewModel.Vanstock.Old.MLVanstockMovementViewModelOld)Stack.Last.Model;
			Fact("van 202: " + moveVm.AvailableVanstocks.Single(v => v.Id == 202).LicensePlateNr);
			Do(move, "SetSelectedVanstockId(202)");
			Set(move, "quantity", "QuantityToMove", "6");
			MenuCommand("Ok");
			Fact("confirm: " + Confirm());
			Fact("too many: " + Message());
			Set(move, "quantity", "QuantityToMove", "2");
			MenuCommand("Ok");
			Fact("confirm: " + Confirm());
			Fact("done: " + Message());
			WaitFor(() => Stack.Last.Model == vm);
			Fact("left: " + vm.Inventories.Single(i => i.Id == sensor).Quantity);
		}

		// M18 replenishment: the van's replenishment entries (synced with the van); an entry's
		// maximum stock is changed (modifyReplenishmentEntry) and an entry is created for another
		// material found in the material master (createReplenishmentEntry), both brought back by
		// the re-sync; a minimum above the maximum is refused by the screen.
		[Fact]
		public void ReplenishmentEntriesAreChangedAndCreated()
		{
			Assert.Equal(new[]
			{
				"entries: MAT-1001 1-3 A1, MAT-1002 2-6 A1, MAT-1004 20-50 A2",
				"invalid: Entries are not correct",
				"modified: MAT-1001 1-3 A1, MAT-1002 2-8 B1, MAT-1004 20-50 A2",
				"created: MAT-1001 1-3 A1, MAT-1002 2-8 B1, MAT-1004 20-50 A2, MAT-1006 1-2 A2",
				"van's bins without the edit screen's placeholder: True",
			}, Facts(nameof(Replenishment)));
			Assert.Equal("2-8 B1|1-2 A2 1", string.Join("|", program.Server.Store.Rows("select min_stock || '-' || max_stock || ' ' || default_bin_location || coalesce(' ' || nullif(mot_created, 0), '') as e"
				+ " from replenishment_entries where storage_location_id = 200 and material_id in (1002, 1006) order by material_id").Select(r => r["e"])));
		}

		private static void Replenishment()
		{
			var van = OpenVanStock();
			var shown = Script("addScreen(").Count(a => a.Contains("/logistics/old/ReplenishmentList.html"));
			MenuCommand("Replenishment");
			var page = AddedScreen("/logistics/old/ReplenishmentList.html", shown + 1).Item1;
			var vm = (global::MOT.ViewModel.Vanstock.Old.MLReplenishmentViewModel)Stack.Last.Model;
			Func<string> entries = () => string.Join(", ", vm.ReplenishmentList.Select(e => e.MMaterialMaster.MaterialKey + " " + e.MinStock + "-" + e.MaxStock + " " + e.DefaultBinLocName));
			Fact("entries: " + entries());

			shown = Script("addScreen(").Count(a => a.Contains("/logistics/old/EditReplenishment.html"));
			Do(page, "OpenReplenishment(" + vm.ReplenishmentList.ToList().FindIndex(e => e.MaterialMasterId == 1002) + ")");
			var edit = AddedScreen("/logistics/old/EditReplenishment.html", shown + 1).Item1;
			WaitFor(() => Stack.Last.Model is global::MOT.ViewModel.Vanstock.Old.MLEditReplenishmentViewModel);
			Set(edit, "min", "MinStock", "9");
			MenuCommand("Confirm");
			Fact("invalid: " + Message());
			Set(edit, "min", "MinStock", "2");
			Set(edit, "max", "MaxStock", "8");
			Set(edit, "bin", "SelectedBinLocationId", "3");
			MenuCommand("Confirm");
			string shownEntries = null;
			WaitFor(() => Stack.Last.Model == vm && vm.ReplenishmentList.Any(e => e.MaterialMasterId == 1002 && e.MaxStock == 8) && (shownEntries = entries()) != null);
			Fact("modified: " + shownEntries);

			shown = Script("addScreen(").Count(a => a.Contains("/logistics/MaterialMasterSearchView.html"));
			MenuCommand("Create");
			var search = AddedScreen("/logistics/MaterialMasterSearchView.html", shown + 1).Item1;
			WaitFor(() => Stack.Last.Model is global::MOT.ViewModel.MaterialMasterSearchViewModel);
			var searchVm = (global::MOT.ViewModel.MaterialMasterSearchViewModel)Stack.Last.Model;
			Set(search, "filter", "Filter", "MAT-1006");
			Do(search, "ExecuteLocalSearch()");
			WaitFor(() => searchVm.Materials.Any(m => m.Id == 1006));
			shown = Script("addScreen(").Count(a => a.Contains("/logistics/old/EditReplenishment.html"));
			Do(search, "SetSelectedMaterialId(1006)");
			edit = AddedScreen("/logistics/old/EditReplenishment.html", shown + 1).Item1;
			WaitFor(() => Stack.Last.Model is global::MOT.ViewModel.Vanstock.Old.MLEditReplenishmentViewModel);
			Set(edit, "min", "MinStock", "1");
			Set(edit, "max", "MaxStock", "2");
			Set(edit, "bin", "SelectedBinLocationId", "2");
			MenuCommand("Confirm");
			WaitFor(() => Stack.Last.Model == vm && vm.ReplenishmentList.Any(e => e.MaterialMasterId == 1006) && (shownEntries = entries()) != null);
			Fact("created: " + shownEntries);
			Fact("van's bins without the edit screen's placeholder: " + VanstockManager.Instance.Vanstock.BinLocations.All(b => b.Id > 0));
		}

		// M19 bin locations: a bin location is created (createBinLocation) and renamed
		// (renameBinLocation); the van's bins come back from the server with the change. A name the
		// van has already is not valid for a new bin.
		[Fact]
		public void BinLocationsAreCreatedAndRenamed()
		{
			Assert.Equal(new[]
			{
				"bins: A1 A2 B1",
				"A1 valid: False",
				"created: A1 A2 B1 C1",
				"renamed: A1 A2 B1 C2",
			}, Facts(nameof(BinLocations)));
			Assert.Equal("A1,A2,B1,C2", string.Join(",", program.Server.Store.Rows("select name from bin_locations where storage_location_id = 200 order by name").Select(r => r["name"])));
		}

		private static void BinLocations()
		{
			OpenVanStock();
			var shown = Script("addScreen(").Count(a => a.Contains("/logistics/old/BinLocationManagement.html"));
			MenuCommand("BinLocations");
			var page = AddedScreen("/logistics/old/BinLocationManagement.html", shown + 1).Item1;
			var vm = (global::MOT.ViewModel.Vanstock.Old.MLBinLocationManagementViewModel)Stack.Last.Model;
			Func<string> bins = () => string.Join(" ", vm.BinLocations.Select(b => b.Name).OrderBy(n => n));
			Fact("bins: " + bins());
			Set(page, "name", "NewBinLocationName", "A1");
			Fact("A1 valid: " + vm.NewBinLocationValid);
			Set(page, "name", "NewBinLocationName", "C1");
			Do(page, "CreateBinlocation(C1)");
			WaitFor(() => VanstockManager.Instance.Vanstock.BinLocations.Any(b => b.Name == "C1") && vm.BinLocations.Any(b => b.Name == "C1" && b.Id > 0));
			Fact("created: " + bins());
			Do(page, "EditConfirmed(" + vm.BinLocations.FindIndex(b => b.Name == "C1") + ",C2)");
			WaitFor(() => VanstockManager.Instance.Vanstock.BinLocations.Any(b => b.Name == "C2") && vm.BinLocations.Any(b => b.Name == "C2"));
			Fact("renamed: " + bins());
		}

		// M20 change van stock: the technician chooses the spare van VAN-201, which has no known
		// position (setCurrentVanStock); after the re-sync the program works from that van and lists
		// its stock; back to VAN-200.
		[Fact]
		public void ChangeVanStockWorksFromTheChosenVan()
		{
			program.Server.Store.Execute("update storage_locations set latitude = null, longitude = null where id = 201");
			try
			{
				Assert.Equal(new[]
				{
					"van 201: SV21 BBB, attached to nobody; own van listed: False",
					"confirm: Is the selected vanstock the new assigned?",
					"van: VAN-201, stock: MAT-1001 1, MAT-1006 2",
					"back: VAN-200",
				}, Facts(nameof(ChangeVanStock)));
			}
			finally
			{
				program.Server.Store.Execute("update storage_locations set latitude = 57.14, longitude = -2.09 where id = 201");
			}
			Assert.Equal(200L, program.Server.Store.Scalar("select van_id from current_vans where username = 'tech'"));
			Assert.Equal("Tom Tech", program.Server.Store.Scalar("select attached_resource_name from storage_locations where id = 200"));
		}

		private static void ChangeVanStock()
		{
			foreach (var van in new[] { 201, 200 })
			{
				AtMainMenu();
				var vm = (global::MOT.ViewModel.Vanstock.MLChangeVanstockViewModel)OpenFromMenu("ChangeVanstockCommand", "/logistics/VanstockSelection.html");
				var page = LastScreen("/logistics/VanstockSelection.html");
				WaitFor(() => vm.AvailableVanstocks.Any(v => v.Id == van));
				if (van == 201)
					Fact("van 201: " + vm.AvailableVanstocks.Where(v => v.Id == 201).Select(v => v.LicensePlateNr + ", attached to " + (v.AttachedResourceName ?? "nobody")).Single()
						+ "; own van listed: " + vm.AvailableVanstocks.Any(v => v.Id == 200));
				Do(page, "SetSelectedVanstockId(" + van + ")");
				var message = Confirm();
				WaitFor(() => VanstockManager.Instance.Vanstock?.Id == van && Script("setWaitVisible(").LastOrDefault() != "setWaitVisible(true)", 60);
				if (van == 201)
				{
					Fact(message == null ? "no confirmation" : "confirm: " + message);
					WaitFor(() => InventoryStorage.Instance.Inventories.Any());
					Fact("van: " + VanstockManager.Instance.Vanstock.ExternalId + ", stock: " + string.Join(", ", InventoryStorage.Instance.Inventories
						.Select(i => MLApplication.MLInstance.MaterialMasterManager.FindByMaterialId(i.MaterialMasterId).MaterialKey + " " + i.Quantity).OrderBy(t => t)));
				}
				else
					Fact("back: " + VanstockManager.Instance.Vanstock.ExternalId);
			}
		}

		// M21 deliveries: the open deliveries to the van (DELIVERIES); on delivery DL-9001 one
		// pump and 7 of the 10 gasket sets are received into bin A1 and saved (saveDelivery);
		// opened again it shows them. Finishing with a line received short and no reason is
		// refused by the screen; the 3 gasket sets left are received and the delivery is finished
		// (finishDelivery): all its lines go into the van's stock, in the program as at the stand-in.
		[Fact]
		public void FinishedDeliveryAddsItsLinesToTheStock()
		{
			var store = program.Server.Store;
			Func<int, long> held = material => Convert.ToInt64(store.Scalar("select coalesce(sum(quantity), 0) from stock where storage_location_id = 200 and bin_location_id = 1 and material_id = @material", new { material }));
			var before = new[] { held(1001), held(1004) };
			var facts = Facts(nameof(Deliveries));
			Assert.Equal(new[]
			{
				"deliveries: DL-9001 (2 lines), DL-9002 (1 lines)",
				"confirm: Are you sure?",
				"saved and opened again: MAT-1001 1, MAT-1004 7",
				"confirm: Are you sure?",
				"short: Please insert reason code for difference in quantities",
				"confirm: Are you sure?",
				"open: DL-9002",
				"stock: MAT-1001 +1, MAT-1004 +10",
				"in A1: MAT-1001 " + held(1001) + ", MAT-1004 " + held(1004),
			}, facts);
			Assert.Equal(new[] { before[0] + 1, before[1] + 10 }, new[] { held(1001), held(1004) });
			Assert.Equal("FINISHED", store.Scalar("select status from deliveries where id = 9001"));
			Assert.Equal("1,10", string.Join(",", store.Rows("select received_quantity from delivery_lines where delivery_id = 9001 order by line_number").Select(r => r["received_quantity"])));
		}

		private static void Deliveries()
		{
			AtMainMenu();
			Func<int, int> inA1 = material => InventoryStorage.Instance.Inventories.Where(i => i.MaterialMasterId == material && i.BinLocationId == 1).Sum(i => i.Quantity);
			var before = new[] { 1001, 1004 }.ToDictionary(m => m, inA1);
			var vm = (global::MOT.ViewModel.Delivery.DeliveriesViewModel)OpenFromMenu("OpenDeliveriesCommand", "/logistics/DeliveriesView.html");
			var page = LastScreen("/logistics/DeliveriesView.html");
			WaitFor(() => vm.Deliveries.Any(d => d.Id == 9001));
			Fact("deliveries: " + string.Join(", ", vm.Deliveries.OrderBy(d => d.ExternalId).Select(d => d.ExternalId + " (" + d.DeliveryLines.Count + " lines)")));
			Func<global::MOT.ViewModel.Delivery.DeliveryViewModelOld> open = () =>
			{
				var shown = Script("addScreen(").Count(a => a.Contains("/logistics/old/DeliveryView.html"));
				Do(page, "SelectDelivery(9001)");
				AddedScreen("/logistics/old/DeliveryView.html", shown + 1);
				WaitFor(() => Stack.Last.Model is global::MOT.ViewModel.Delivery.DeliveryViewModelOld);
				return (global::MOT.ViewModel.Delivery.DeliveryViewModelOld)Stack.Last.Model;
			};
			Action<global::MOT.ViewModel.Delivery.DeliveryViewModelOld, int, int> receive = (dvm, material, quantity) =>
			{
				var delivery = LastScreen("/logistics/old/DeliveryView.html");
				Set(delivery, "line", "DelLineId", dvm.Delivery.DeliveryLines.Single(l => l.MaterialMasterId == material).Id.ToString());
				Set(delivery, "bin", "BinLocationId", "1");
				Set(delivery, "quantity", "Quantity", quantity.ToString());
				Do(delivery, "AddDeliveryLinePosition()");
			};
			var dvm = open();
			receive(dvm, 1001, 1);
			receive(dvm, 1004, 7);
			MenuCommand("Save");
			Fact("confirm: " + Confirm());
			WaitFor(() => Stack.Last.Model == vm);
			dvm = open();
			Fact("saved and opened again: " + string.Join(", ", dvm.Delivery.DeliveryLines.OrderBy(l => l.LineNumber).Select(l => l.MaterialMaster.MaterialKey + " " + l.TotalReceivedQuantity)));
			MenuCommand("Finish");
			Fact("confirm: " + Confirm());
			Fact("short: " + Message());
			receive(dvm, 1004, 3);
			MenuCommand("Finish");
			Fact("confirm: " + Confirm());
			WaitFor(() => Stack.Last.Model == vm && vm.Deliveries.All(d => d.Id != 9001));
			Fact("open: " + string.Join(", ", vm.Deliveries.Select(d => d.ExternalId)));
			WaitFor(() => inA1(1001) == before[1001] + 1 && inA1(1004) == before[1004] + 10);
			Fact("stock: " + string.Join(", ", before.Select(b => "MAT-" + b.Key + " +" + (inA1(b.Key) - b.Value))));
			Fact("in A1: MAT-1001 " + inA1(1001) + ", MAT-1004 " + inA1(1004));
		}

		// M22 availability check: a material picked in the material master search is looked up
		// in the other vans and the warehouses (QrAvailabilityCheck), nearest first.
		[Fact]
		public void AvailabilityCheckFindsTheMaterialElsewhere()
		{
			Assert.Equal(new[]
			{
				"found: MAT-1001 Circulation pump 25/60",
				"Central warehouse WAREHOUSE 25",
				"Spare van VAN 1",
				"North warehouse WAREHOUSE 4",
			}, Facts(nameof(AvailabilityCheck)));
		}

		private static void AvailabilityCheck()
		{
			AtMainMenu();
			var vm = (global::MOT.ViewModel.AvailabilityCheck.MLAvailabilityCheckViewModel)OpenFromMenu("OpenAvailabilityCheckCommand", "/logistics/MaterialMasterSearchView.html");
			var search = LastScreen("/logistics/MaterialMasterSearchView.html");
			Set(search, "filter", "Filter", "pump");
			Do(search, "ExecuteLocalSearch()");
			WaitFor(() => vm.Materials.Any());
			Fact("found: " + string.Join(", ", vm.Materials.Where(m => m.Id == 1001).Select(m => m.MaterialKey + " " + m.Description)));
			Do(search, "SetSelectedMaterialId(1001)");
			LastScreen("/logistics/AvailabilityCheckQueryResponseView.html");
			WaitFor(() => Stack.Last.Model is global::MOT.ViewModel.AvailabilityCheck.MlAvailabilityCheckResultViewModel);
			var result = (global::MOT.ViewModel.AvailabilityCheck.MlAvailabilityCheckResultViewModel)Stack.Last.Model;
			WaitFor(() => result.ResultList.Count > 0);
			foreach (global::MOT.Sql.logistics.QrAvailabilityCheck row in result.ResultList)
				Fact(row.SlName + " " + row.Discriminator + " " + row.Quantity);
		}

		// M23 return materials: the job opens the packaging box; its Add lists the returned
		// materials that wait for a box, from the returned-material history of the tasks held (the
		// list tasks' too): the door seal returned on the closed task 1301. It is put into the box,
		// which is sent with its barcode (sendPackageBox): the stand-in keeps the box with its
		// material, which is no longer offered after the next task sync. Sending without a barcode
		// gets the screen's own message; the barcode of a box sent before is refused by the stand-in.
		[Fact]
		public void PackagingBoxIsSentWithItsReturnedMaterial()
		{
			var store = program.Server.Store;
			var returned = store.Scalar("select id from returned_materials where task_id = 1301");
			try
			{
				Assert.Equal(new[]
				{
					"returned: 1301 S-200 1",
					"in the box: 1301 S-200",
					"no barcode: Please fill up the barcode.",
					"barcode taken: Packaging box PB-1001 was sent already",
					"sent: box empty, box screen left",
					"returned after the task sync: ",
				}, Facts(nameof(PackagingBox)));
				Assert.Equal("PB-2001 200 " + returned, string.Join("|", store.Rows("select b.barcode || ' ' || b.storage_location_id || ' ' || e.returned_material_id as b"
					+ " from package_boxes b join package_box_elements e on e.box_id = b.id where b.username = 'tech' and b.barcode = 'PB-2001'").Select(r => r["b"])));
			}
			finally
			{
				store.Execute("delete from package_box_elements where returned_material_id = @returned", new { returned });
				store.Execute("delete from package_boxes where barcode = 'PB-2001'");
			}
		}

		private static void PackagingBox()
		{
			AtMainMenu();
			Func<global::MOT.ViewModel.PackagingMaterial.MLPackagingMaterialViewModel> add = () =>
			{
				var vm = (global::MOT.ViewModel.PackagingMaterial.MLPackagingMaterialSummaryViewModel)OpenFromMenu("OpenPackagingMaterialCommand", "/logistics/PackageMaterialsSummary.html");
				var shown = Script("addScreen(").Count(a => a.Contains("/logistics/PackageMaterials.html"));
				MenuCommand("Add");
				AddedScreen("/logistics/PackageMaterials.html", shown + 1);
				WaitFor(() => Stack.Last.Model is global::MOT.ViewModel.PackagingMaterial.MLPackagingMaterialViewModel);
				return (global::MOT.ViewModel.PackagingMaterial.MLPackagingMaterialViewModel)Stack.Last.Model;
			};
			Func<global::MOT.ViewModel.PackagingMaterial.MLPackagingMaterialViewModel, string> offered = vm => string.Join(", ", vm.ListReturnMaterial.Where(e => !e.InBox)
				.Select(e => e.ReturnedMaterial.TaskId + " " + e.ReturnedMaterial.MaterialMaster?.MaterialKey + " " + e.ReturnedMaterial.Quantity));
			var list = add();
			var page = LastScreen("/logistics/PackageMaterials.html");
			Fact("returned: " + offered(list));
			Do(page, "SetSelectedMaterialId(" + list.ListReturnMaterial.Single(e => e.ReturnedMaterial.TaskId == 1301).ReturnedMaterial.Id + ")");
			MenuCommand("Add to box");
			WaitFor(() => list.ListReturnMaterial.Any(e => e.InBox));
			Application.OpenForms.OfType<DesktopForm>().First().Invoke(new Action(() => list.BackCommand.Execute(null)));
			WaitFor(() => Stack.Last.Model is global::MOT.ViewModel.PackagingMaterial.MLPackagingMaterialSummaryViewModel);
			var summaryVm = (global::MOT.ViewModel.PackagingMaterial.MLPackagingMaterialSummaryViewModel)Stack.Last.Model;
			var summary = LastScreen("/logistics/PackageMaterialsSummary.html");
			Fact("in the box: " + string.Join(", ", summaryVm.ListMaterialsInTheBox.Where(e => e.InBox).Select(e => e.ReturnedMaterial.TaskId + " " + e.ReturnedMaterial.MaterialMaster?.MaterialKey)));
			MenuCommand("Send");
			Fact("no barcode: " + Message());
			Set(summary, "barcode", "Barcode", "PB-1001");
			MenuCommand("Send");
			Fact("barcode taken: " + Message());
			Set(summary, "barcode", "Barcode", "PB-2001");
			MenuCommand("Send");
			WaitFor(() => Stack.Last.Model != summaryVm && (PackageboxManager.Instance.PackageBox?.Val?.ElementInTheBox?.Count ?? 0) == 0 && Script("setWaitVisible(").LastOrDefault() != "setWaitVisible(true)", 60);
			Fact("sent: box empty, box screen left");

			// The program's task sync brings the tasks' returned materials again.
			global::EvviRel.AppBase.MApplication.Instance.Platform.ExecuteEvent(new global::EvviRel.AppBase.MEventHandler(null, (ev, result) =>
			{
				MLApplication.MLInstance.MOTModel.SynchronizationManager.ForceNow("TASKLIST");
				return global::EvviRel.AppBase.EventResult.OK(null);
			}, null), null);
			WaitFor(() => MLApplication.MLInstance.MOTModel.TaskModel.FindTaskById(1301)?.ReturnedMaterialHistory?.Count == 0);
			AtMainMenu();
			Fact("returned after the task sync: " + offered(add()));
		}

		// M25 materials day list: the materials of the technician's tasks of today
		// (QrMaterialOfTheDay), with what the van holds of each.
		[Fact]
		public void MaterialsDayListShowsTodaysMaterials()
		{
			Assert.Equal(new[]
			{
				"1101 MAT-1001 1 used 0, van " + program.Server.Store.Scalar("select sum(quantity) from stock where storage_location_id = 200 and material_id = 1001"),
				"1101 MAT-1004 2 used 1, van " + program.Server.Store.Scalar("select sum(quantity) from stock where storage_location_id = 200 and material_id = 1004"),
				"1102 MAT-1006 1 used 0, van 0",
			}, Facts(nameof(MaterialsDayList)));
		}

		private static void MaterialsDayList()
		{
			AtMainMenu();
			var vm = (global::MOT.ViewModel.MaterialsDayList.MLMaterialsDayListViewModel)OpenFromMenu("OpenMaterialsDayListCommand", "/logistics/MaterialsDayList.html");
			WaitFor(() => vm.DayMatarialsList.Count > 0);
			foreach (global::MOT.Sql.logistics.QrMaterialOfTheDay row in vm.DayMatarialsList)
				Fact(row.TaskId + " " + row.MaterialKey + " " + row.Quantity + " used " + row.UsedQTY + ", van " + row.VanQuantity);
		}

		// M24 inventory count: the van's count task (small data) with the counts expected of it
		// (getExpectedInventoryCounts); a count is started (startInventoryCount) and aborted
		// (abortInventoryCount); a new one is started, counted with one difference and finished
		// (storeInventoryCount): the stand-in keeps the counts and the van's stock becomes what was
		// counted. While a count runs, the van can't be changed.
		[Fact]
		public void InventoryCountIsStoredAndAborted()
		{
			var store = program.Server.Store;
			var cableTies = Convert.ToInt64(store.Scalar("select quantity from stock where storage_location_id = 200 and material_id = 1007"));
			Assert.Equal(new[]
			{
				"task: 8001 Yearly van count, new",
				"expected: True, shown: A1",
				"start: Are you sure you want start and inventory count?",
				"counting: 8001",
				"change van: Change vanstock not allowed because an inventory counting already started!",
				"abort: Are you sure you want abort this inventory count?",
				"aborted: no task",
				"start: Are you sure you want start and inventory count?",
				"counting: True",
				"finish: Are you sure you want consolidate inventory count?",
				"finished: no task",
			}, Facts(nameof(InventoryCount)));
			Assert.Equal(210L, store.Scalar("select status from inventory_tasks where id = 8001"));
			var task = store.Rows("select id, status from inventory_tasks where id > 8001 order by id desc limit 1").Single();
			Assert.Equal(30L, task["status"]);
			Assert.Equal(cableTies - 2, store.Scalar("select quantity from inventory_counts where task_id = @id and material_id = 1007", new { id = task["id"] }));
			Assert.Equal(cableTies - 2, store.Scalar("select quantity from stock where storage_location_id = 200 and material_id = 1007"));
		}

		private static void InventoryCount()
		{
			AtMainMenu();
			var vm = (global::MOT.ViewModel.InventoryCounting.InventoryCountingViewModel)OpenFromMenu("OpenInventoryCountCommand", "/logistics/old/InventoryCountingView.html");
			var task = InventoryCountStorage.Instance.ActiveInventoryTask;
			Fact("task: " + task?.TaskId + " " + task?.Description + ", " + (task?.Status == 10 ? "new" : task?.Status.ToString()));
			// The screen shows one bin at a time (the first, A1); the count covers all bins.
			WaitFor(() => InventoryCountStorage.Instance.Inventories.Any(i => i.MaterialMaster?.MaterialKey == "MAT-1007") && vm.Inventories.Any());
			Fact("expected: " + InventoryCountStorage.Instance.Inventories.Any(i => i.MaterialMaster.MaterialKey == "MAT-1007" && i.ExpectedQuantity > 0 && i.Quantity == null)
				+ ", shown: " + string.Join(" ", vm.Inventories.Select(i => i.BinlocationName).Distinct()));
			MenuCommand("Start");
			Fact("start: " + Confirm());
			WaitFor(() => vm.InventoryCountingStarted && InventoryCountStorage.Instance.ActiveInventoryTask?.Status == 20, 60);
			Fact("counting: " + InventoryCountStorage.Instance.ActiveInventoryTask.TaskId);
			try
			{
				Application.OpenForms.OfType<DesktopForm>().First().Invoke(new Action(() => MLApplication.MLInstance.MLViewModelFactory.CreateChangeVanstockViewModel()));
			}
			catch (Exception e)
			{
				Fact("change van: " + e.GetBaseException().Message);
			}
			MenuCommand("Abort");
			Fact("abort: " + Confirm());
			WaitFor(() => !vm.InventoryCountingStarted && InventoryCountStorage.Instance.ActiveInventoryTask == null, 60);
			Fact("aborted: no task");

			MenuCommand("Start");
			Fact("start: " + Confirm());
			WaitFor(() => vm.InventoryCountingStarted && InventoryCountStorage.Instance.ActiveInventoryTask?.Status == 20, 60);
			Fact("counting: " + (InventoryCountStorage.Instance.ActiveInventoryTask.TaskId > 8001));
			WaitFor(() => InventoryCountStorage.Instance.Inventories.Count > 0);
			// The technician counts each entry (its serial number where it has one); two cable ties are missing.
			Application.OpenForms.OfType<DesktopForm>().First().Invoke(new Action(() =>
			{
				foreach (var item in InventoryCountStorage.Instance.Inventories.ToList())
				{
					item.SerialNumber = item.ExpectedSerialNumber;
					item.Quantity = item.ExpectedQuantity - (item.MaterialMasterId == 1007 ? 2 : 0);
				}
			}));
			MenuCommand("Finish");
			Fact("finish: " + Confirm());
			WaitFor(() => InventoryCountStorage.Instance.ActiveInventoryTask == null && !vm.InventoryCountingStarted
				&& InventoryStorage.Instance.Inventories.Any(i => i.MaterialMasterId == 1007 && i.Id > 0), 60);
			Fact("finished: no task");
		}

		// M26 purchase orders: the technician's open orders (PURCHASE_ORDER); a new order gets
		// the expected delivery date (getPurchaseOrderDeliveryExpectedDate), the central warehouse
		// and a line of a material found in the material master, whose quantity is then changed on the
		// order's screen (kept: the order read again after a sync shows it), and is finished
		// (closePurchaseOrder): it comes back from the stand-in as a created order. Finish is
		// offered to a new order with a line only. An open order is discarded
		// (discardPurchaseOrder). A quantity of 0 is refused by the screen.
		[Fact]
		public void PurchaseOrdersAreCreatedClosedAndDiscarded()
		{
			var store = program.Server.Store;
			Assert.Equal(new[]
			{
				"orders: 6001 (2 lines), 6002 (1 lines)",
				"new: -1",
				"expected: True",
				"menu: Create, Discard",
				"quantity 0: The selected quantity is not valid",
				"line: MAT-1006 x3",
				"menu: Create, Discard, Finish",
				"edited: MAT-1006 x4",
				"finish: Are you sure you want to finish this purchase order?",
				"created: 1 line MAT-1006 x4, state 10",
				"6002 menu: Discard",
				"discard: Are you sure you want to discard this purchase order?",
				"orders: 6001, new",
			}, Facts(nameof(PurchaseOrders)));
			Assert.Equal(40L, store.Scalar("select state from purchase_orders where id = 6002"));
			var created = store.Rows("select p.id, p.warehouse_id, p.state, l.material_id, l.quantity from purchase_orders p join purchase_order_lines l on l.purchase_order_id = p.id where p.id > 6002").Single();
			Assert.Equal(new object[] { 100L, 10L, 1006L, 4L }, new[] { created["warehouse_id"], created["state"], created["material_id"], created["quantity"] });
		}

		private static void PurchaseOrders()
		{
			AtMainMenu();
			var vm = (global::MOT.ViewModel.PurchaseOrder.MLPurchaseOrderListViewModel)OpenFromMenu("OpenPurchaseOrderListCommand", "/logistics/purchaseOrders/PurchaseOrdersView.html");
			var list = LastScreen("/logistics/purchaseOrders/PurchaseOrdersView.html");
			Fact("orders: " + string.Join(", ", vm.PurchaseOrders.OrderBy(p => p.Id).Select(p => p.Id + " (" + p.PurchaseOrderLines.Count + " lines)")));
			MenuCommand("Create");
			WaitFor(() => vm.PurchaseOrders.Any(p => p.Id < 0));
			Fact("new: " + vm.PurchaseOrders.Single(p => p.Id < 0).Id);
			MenuCommand("Get Delivery Date");
			WaitFor(() => vm.PurchaseOrders.Single(p => p.Id < 0).ExpectedFulfilTime != null);
			Fact("expected: " + (vm.PurchaseOrders.Single(p => p.Id < 0).ExpectedFulfilTime > DateTime.Now));

			var shown = Script("addScreen(").Count(a => a.Contains("/logistics/purchaseOrders/PurchaseOrderView.html"));
			Do(list, "OpenPurchaseOrder(-1)");
			var orderPage = AddedScreen("/logistics/purchaseOrders/PurchaseOrderView.html", shown + 1).Item1;
			WaitFor(() => Stack.Last.Model is global::MOT.ViewModel.PurchaseOrder.MLPurchaseOrderViewModel);
			var order = (global::MOT.ViewModel.PurchaseOrder.MLPurchaseOrderViewModel)Stack.Last.Model;
			Fact("menu: " + Menus());
			Set(orderPage, "warehouse", "SelectedWarehouseId", "100");
			shown = Script("addScreen(").Count(a => a.Contains("/logistics/MaterialMasterSearchView.html"));
			MenuCommand("Create");
			var search = AddedScreen("/logistics/MaterialMasterSearchView.html", shown + 1).Item1;
			WaitFor(() => Stack.Last.Model is global::MOT.ViewModel.MaterialMasterSearchViewModel);
			var searchVm = (global::MOT.ViewModel.MaterialMasterSearchViewModel)Stack.Last.Model;
			Set(search, "filter", "Filter", "MAT-1006");
			Do(search, "ExecuteLocalSearch()");
			WaitFor(() => searchVm.Materials.Any(m => m.Id == 1006));
			Do(search, "OnMaterialWithQuantitySelected(1006,0)");
			Fact("quantity 0: " + Message());
			Do(search, "OnMaterialWithQuantitySelected(1006,3)");
			WaitFor(() => Stack.Last.Model == order && order.PurchaseOrder.PurchaseOrderLines.Count == 1);
			Fact("line: " + string.Join(", ", order.PurchaseOrder.PurchaseOrderLines.Select(l => l.MMaterialMaster.MaterialKey + " x" + l.Quantity)));
			Fact("menu: " + Menus());
			Set(orderPage, "quantity0", "PurchaseOrder.PurchaseOrderLines[0].Quantity", "4");
			// The list reads the orders stored again after the purchase order sync; the order is opened again from it.
			var held = vm.PurchaseOrders;
			global::EvviRel.AppBase.MApplication.Instance.Platform.ExecuteEvent(new global::EvviRel.AppBase.MEventHandler(null, (ev, result) =>
			{
				MLApplication.MLInstance.MOTModel.SynchronizationManager.ForceNow("PURCHASE_ORDER");
				return global::EvviRel.AppBase.EventResult.OK(null);
			}, null), null);
			WaitFor(() => vm.PurchaseOrders != held);
			shown = Script("addScreen(").Count(a => a.Contains("/logistics/purchaseOrders/PurchaseOrderView.html"));
			Do(list, "OpenPurchaseOrder(-1)");
			AddedScreen("/logistics/purchaseOrders/PurchaseOrderView.html", shown + 1);
			WaitFor(() => Stack.Last.Model is global::MOT.ViewModel.PurchaseOrder.MLPurchaseOrderViewModel && Stack.Last.Model != order);
			order = (global::MOT.ViewModel.PurchaseOrder.MLPurchaseOrderViewModel)Stack.Last.Model;
			Fact("edited: " + string.Join(", ", order.PurchaseOrder.PurchaseOrderLines.Select(l => l.MMaterialMaster.MaterialKey + " x" + l.Quantity)));
			MenuCommand("Finish");
			Fact("finish: " + Confirm());
			WaitFor(() => Stack.Last.Model == vm && vm.PurchaseOrders.Any(p => p.Id > 6002), 60);
			var created = vm.PurchaseOrders.Single(p => p.Id > 6002);
			Fact("created: " + created.PurchaseOrderLines.Count + " line " + string.Join(", ", created.PurchaseOrderLines.Select(l => l.MMaterialMaster.MaterialKey + " x" + l.Quantity)) + ", state " + created.State);

			shown = Script("addScreen(").Count(a => a.Contains("/logistics/purchaseOrders/PurchaseOrderView.html"));
			Do(list, "OpenPurchaseOrder(6002)");
			AddedScreen("/logistics/purchaseOrders/PurchaseOrderView.html", shown + 1);
			WaitFor(() => Stack.Last.Model is global::MOT.ViewModel.PurchaseOrder.MLPurchaseOrderViewModel);
			Fact("6002 menu: " + Menus());
			MenuCommand("Discard");
			Fact("discard: " + Confirm());
			WaitFor(() => Stack.Last.Model == vm && vm.PurchaseOrders.All(p => p.Id != 6002));
			Fact("orders: " + string.Join(", ", vm.PurchaseOrders.OrderBy(p => p.Id).Select(p => p.Id > 6002 ? "new" : p.Id.ToString())));
		}

		// ---- helpers ---------------------------------------------------------------------------

		/// <summary>
		/// Driver.WaitFor with room for a slower machine (CI): a wait ends as soon as its condition
		/// holds, so only a failing wait takes the longer time. A condition that reads a list while
		/// the program fills it is asked again.
		/// </summary>
		private static void WaitFor(Func<bool> condition, int seconds = 90)
		{
			Driver.WaitFor(() =>
			{
				try
				{
					return condition();
				}
				catch (InvalidOperationException e) when (e.Message.StartsWith("Collection was modified"))
				{
					return false;
				}
			}, Math.Max(seconds, 90));
		}

		/// <summary>The facts of a job run in the program's domain; those of a job that threw go to the output too.</summary>
		private string[] Facts(string job)
		{
			var facts = program.Run(GetType(), job);
			if (facts.Any(f => f.Contains("Exception:")))
				Console.WriteLine(job + ": " + string.Join(" | ", facts));
			return facts;
		}


		/// <summary>Logged in as the technician (another job may have left another user logged in), at the main menu, no dialog open.</summary>
		private static void AtMainMenu()
		{
			if (Screen() != "LoginViewModel" && MLApplication.MLInstance.ResourceModel?.UserInfo?.Username != "tech")
				AtLoginScreen();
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

		private static int calls;

		/// <summary>Calls a member of the page's view model as the page's bindings do ("Method(arg,...)"), under a key of its own (a key binds once).</summary>
		private static void Do(string page, string call)
		{
			Call(page, "bindKoObservable", "call" + System.Threading.Interlocked.Increment(ref calls), call);
		}

		/// <summary>Enters a value into the page's element bound to that path, as the page does when the user types, and waits until the view model holds it.</summary>
		private static void Set(string page, string element, string path, string value)
		{
			Enter(page, element, path, value);
			WaitFor(() => Call(page, "bindKoObservable", element, path).Trim('"') == value);
		}

		/// <summary>
		/// The message dialogs shown, newest last (a dialog can be answered once the screen stack
		/// shows it). A periodic sync may put the report of a failed query ("QueryName :...") over
		/// the screen at any time; those are not the job's.
		/// </summary>
		private static global::AppBase.X.UIX.YesNoCancelDialogVM[] Dialogs()
		{
			var mapper = (System.Collections.Generic.List<global::EvviRel.AppBase.X.ModelDialogWrapper>)typeof(global::EvviRel.AppBase.X.XApplication)
				.GetField("mapper", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(global::EvviRel.AppBase.X.XApplication.Instance);
			var shown = Stack.Dialogs.ToArray();
			return mapper.ToArray().Where(w => shown.Contains(w.GetDialog())).Select(w => w.GetModel()).OfType<global::AppBase.X.UIX.YesNoCancelDialogVM>()
				.Where(d => d.Message == null || !d.Message.StartsWith("QueryName :")).ToArray();
		}

		/// <summary>The message of the newest message dialog, once the wait indicator is gone; the dialog is closed.</summary>
		private static string Message()
		{
			global::AppBase.X.UIX.YesNoCancelDialogVM dialog = null;
			WaitFor(() => (dialog = Dialogs().LastOrDefault(d => !d.NegativeButtonVisible && !d.CancelButtonVisible)) != null && Script("setWaitVisible(").LastOrDefault() != "setWaitVisible(true)");
			Application.OpenForms.OfType<DesktopForm>().First().Invoke(new Action(() => global::EvviRel.AppBase.X.XApplication.Instance.CloseDialog(dialog)));
			WaitFor(() => !Dialogs().Contains(dialog));
			return dialog.Message;
		}

		/// <summary>Answers the newest confirmation with its positive button; returns its message.</summary>
		private static string Confirm()
		{
			global::AppBase.X.UIX.YesNoCancelDialogVM dialog = null;
			WaitFor(() => (dialog = Dialogs().LastOrDefault(d => d.NegativeButtonVisible || d.CancelButtonVisible)) != null && Script("setWaitVisible(").LastOrDefault() != "setWaitVisible(true)");
			Application.OpenForms.OfType<DesktopForm>().First().Invoke(new Action(() => dialog.YesCommand.Execute(null)));
			WaitFor(() => !Dialogs().Contains(dialog));
			return dialog.Message;
		}

		/// <summary>The visible commands of the top screen's menu bar.</summary>
		private static string Menus() => string.Join(", ", Stack.Last.Model.Menus.Where(m => m.Visible).Select(m => m.Text).OrderBy(t => t));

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
