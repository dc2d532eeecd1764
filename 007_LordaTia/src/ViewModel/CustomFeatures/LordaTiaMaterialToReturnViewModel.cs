/*
 * Loads the materials that can be returned for the current vanstock and lets the user filter them,
 * select one and open a return or scrap adjustment screen for it. Query results fill a full
 * backing list, and a filtered copy of that list is what the view binds to. Setting Filter or
 * receiving new data rebuilds the filtered list. Return and Scrap both go through _DoAction, which
 * hands the selected entry to the adjustment view model. That view model's confirm callback
 * subtracts the confirmed quantity from the entry shown here.
 */
using EvviRel.AppBase;
using EvviRel.AppBase.Gui;
using EvviRel.AppBase.Utils;
using EvviRel.AppBase.X;
using EvveTra;
using EvveTra.Sql.SE;
using System;
using System.Collections.Generic;
using System.Linq;


namespace LordaTia.ViewModel.CustomFeatures
{
	public class LordaTiaMaterialToReturnViewModel : XViewModel
	{
		/// <summary>
		/// Marker passed to BackToPreviousMarker so that any sub screen opened above this one is
		/// closed when a new entry is selected.
		/// </summary>
		public const string Stackmark = "LordaTiaMaterialToReturnViewModel";
		/// <summary>
		/// Action codes that _DoAction turns into the scrap and return flags of the adjustment view
		/// model.
		/// </summary>
		const int DoReturn = 10;
		const int DoScrap = 20;
		protected MMenuCommand ReturnCmd;
		protected MMenuCommand ScrapCmd;
		private string _filter;
		public string Filter
		{
			get { return _filter; }
			set
			{
				SetProperty(ref _filter, value);
				// Each assignment, including an empty one, rebuilds MaterialsList from the full
				// list.
				FilterMaterialList();
			}
		}
		protected QrListMaterialToReturn _selectedEntry;
		public QrListMaterialToReturn SelectedEntry
		{
			get
			{
				return _selectedEntry;
			}
			set
			{
				SetProperty(ref _selectedEntry, value);
			}
		}

		public void SetSelectedEntryId(int value)
		{
			// Matches on invId against the currently filtered list, so an entry hidden by Filter
			// cannot be selected here.
			SelectedEntry = MaterialsList.FirstOrDefault(inv => (inv.invId == value));

			//remove sub screen if present
			XApplication.Instance.BackToPreviousMarker(Stackmark);

			// Return is offered only when the selected row allows it; Scrap stays visible.
			ReturnCmd.Visible = SelectedEntry.ReturnPossible;
		}


		/// <summary>
		/// Unfiltered query result; MaterialsList is always rebuilt from this and never from
		/// itself.
		/// </summary>
		private ObservableRangeCollection<QrListMaterialToReturn> _fullMaterialsList;
		private ObservableRangeCollection<QrListMaterialToReturn> _materialsList;
		public ObservableRangeCollection<QrListMaterialToReturn> MaterialsList
		{
			get
			{
				return _materialsList;
			}
			set
			{	
				_materialsList = value;
				SetProperty(ref _materialsList, value);
			}
		}

		public LordaTiaMaterialToReturnViewModel() : base()
		{
			_materialsList = new ObservableRangeCollection<QrListMaterialToReturn>();
			_fullMaterialsList = new ObservableRangeCollection<QrListMaterialToReturn>();


			ReturnCmd = new MMenuCommand(MApplication.Translate("ImmediateReturnMaterial", "Return Material"), null);
			ReturnCmd.Set(null, OnReturnComPre, null, null);

			ScrapCmd = new MMenuCommand(MApplication.Translate("ImmediateScrapMaterial", "Scrap Material"), null);
			ScrapCmd.Set(null, OnScrapComPre, null, null);

			// The query result arrives later through OnListRetrieved, so both lists start empty.
			LoadData();
		}

		private EventResult OnScrapComPre(EvviRel.AppBase.MEvent ev)
		{
			return _DoAction(DoScrap);
		}

		private EventResult OnReturnComPre(EvviRel.AppBase.MEvent ev)
		{
			return _DoAction(DoReturn);
		}


		private EventResult _DoAction(int action)
		{
			if (SelectedEntry == null)
			{
				return EvviRel.AppBase.EventResult.Canceled();
			}
			else
			{
				// Exactly one of the two flags is true, because action is either DoScrap or
				// DoReturn.
				var vm = new LordaTiaMaterialToReturnAdjustmentViewModel(SelectedEntry, action == DoScrap, action == DoReturn);
				vm.ConfirmCallBack = (qty =>
				{
					// The quantity confirmed on the adjustment screen is taken off the entry in
					// place, for example 10 - 3 leaves 7.
					SelectedEntry.Quantity -= qty;

					OnPropertyChanged(nameof(MaterialsList));
				});

				var adjustmentView = ((LordaTiaViewFactory)EvveTra.EvveTraApplication.EvveTraInstance.XViewFatory).CreateMaterialToReturnAdjustmentView(vm);

				XApplication.Instance.NavigateTo(adjustmentView);
			}
			return EvviRel.AppBase.EventResult.OK();
		}

		public void LoadData()
		{
			EvveTra.Sql.SE.QrListMaterialToReturn.Execute(MOT.Managers.VanstockManager.Instance.Vanstock.Id, OnListRetrieved);
		}

		private void OnListRetrieved(MOT.Query.QueryResult qrResult)
		{
			// A null result or an empty parse leaves the previously loaded list unchanged.
			if (qrResult == null)
				return;
			var qry = MOT.Sql.BaseClass.ParseResultList<EvveTra.Sql.SE.QrListMaterialToReturn>(qrResult);
			if (qry != null && qry.Count > 0)
			{
				_fullMaterialsList.Clear();
				_fullMaterialsList.AddRange(qry);
				FilterMaterialList();
			}
		}

		private void FilterMaterialList()
		{
			MaterialsList.Clear();
			// Case-insensitive substring match on description, material key or bin location. For
			// example, Filter "AB" keeps a row described as "Cable", and an empty Filter keeps
			// every row.
			MaterialsList.AddRange(
				_fullMaterialsList.Where(x =>
					Filter.IsNullOrEmpty() ||
						x.Description.ToLower().Contains(Filter.ToLower()) ||
						x.MaterialKey.ToLower().Contains(Filter.ToLower()) ||
						x.BinLocName.ToLower().Contains(Filter.ToLower())
				)
			);
		}

		public override void AssignMenuCommands(XScreen xcs)
		{
			xcs.AddMenuElement(ReturnCmd);
			xcs.AddMenuElement(ScrapCmd);
		}


	}
}
