/*
 * Turns a material-master search into the start of an availability check. When the base search
 * reports a selection, the first selected material is taken and the navigation stack is unwound to
 * this search's marker. A result view model is then built for that material, wrapped in a web-view
 * screen and navigated to.
 */
namespace MOT.ViewModel.AvailabilityCheck
{
	using System.Collections.Generic;
	using System.Linq;
	using MOT.Communication.Datatypes.Warehousing.Materials;
	using ch.evvirel.mlogistics.core;
	using MOT.Storage;
	using MOT.Sql;
	using MOT.Sql.warehousing;
	using MOT.Communication.Datatypes.Warehousing;
	using EvviRel.AppBase.Gui;
	using EvviRel.AppBase.X;
	using static EvviRel.AppBase.MEventHandler;

	public class MLAvailabilityCheckViewModel : MaterialMasterSearchViewModel
	{
		/// <summary>
		/// Searches any material; the one chosen is checked for availability.
		/// </summary>
		public MLAvailabilityCheckViewModel() : base(new FieldSearchMaterialMaster())
		{
			OnMaterialMasterSelected += OnOnMaterialMasterSelected;
		}

		private void OnOnMaterialMasterSelected(List<IMaterialMaster> mms)
		{
			// An empty selection gives null here, and that null is passed on to the factory as it
			// is.
			var mm = mms.FirstOrDefault();

			// The stack is unwound to StackMark first, so the result screen is pushed from that
			// point.
			XApplication.Instance.BackToPreviousMarker(StackMark, true, null, true);
			
			XViewModel vm = MLApplication.MLInstance.MLViewModelFactory.CreateAvailabilityCheckResultViewModel(mm);
			XScreen xcs = MLApplication.MLInstance.XViewFatory.CreateWebViewScreen(MlAvailabilityCheckResultViewModel.Html, vm);
			XApplication.Instance.NavigateTo(xcs, NavigationType.Back);
		}
	}
}
