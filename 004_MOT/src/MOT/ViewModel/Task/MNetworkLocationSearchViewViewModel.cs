/*
 * Searches the server for network locations that match the text given at construction and shows
 * the results in NetworkLocations. The search starts from the constructor and runs through the
 * platform's ExecuteEvent. When the user picks a row, that location is passed to the
 * OnNetworkLocationSelected callback and the app returns to the previous screen. Communication
 * errors and results that were cut short are reported in a message box.
 */
using System;
using System.Collections.Generic;

using EvviRel.AppBase;
using EvviRel.AppBase.X;
using EvviRel.AppBase.Gui;
using EvviRel.AppBase.Gui.Command;
using EvviRel.AppBase.Utils;
using EvviRel.AppBase.Communication.Exceptions;

using MOT.Communication;
using MOT.Communication.Datatypes;
using MOT.Communication.Datatypes.Task;
using MOT.Sql;
using MOT.Storage;

using Newtonsoft.Json.Linq;

namespace MOT.ViewModel.Task
{
	public class MNetworkLocationSearchViewViewModel : XViewModel
	{
		private string _toSearch;

		public ObservableRangeCollection<MNetworkLocation> NetworkLocations {  get; set; }
		public Action<MNetworkLocation> OnNetworkLocationSelected {  get; set; }

		/// <summary>
		/// The STACKMARK for this ViewModel
		/// </summary>
		public static readonly string STACKMARK = "NETWORKLOCATIONSEARCH";

		public MNetworkLocationSearchViewViewModel(String strToSearch)
		{
			// A null search text becomes an empty string before it is passed to
			// GetNetworkLocations.
			_toSearch = strToSearch == null ? "" : strToSearch;
			this.NetworkLocations = new ObservableRangeCollection<MNetworkLocation>();
			this.Search();
		}

		private void Search()
		{
			MApplication.Instance.Platform.ExecuteEvent(new MEventHandler(
				delegate (MEvent ev, EventResult a)
				{
					try
					{
						this.NetworkLocations.Clear();
						MNetworkLocationResponse response = MonoService.Instance.GetNetworkLocations(_toSearch, MLPrintAttachmentConstants.MAXSEARCHRESULT);
						if (response != null) {
							this.NetworkLocations.AddRange(response.List);
							// A negative DiffCount from the server means more matches exist than
							// MAXSEARCHRESULT allows. The partial list is kept, and only an info
							// message is shown.
							if (response.DiffCount < 0) {
								 MApplication.Instance.ShowMessage(MApplication.Translate("Warning", "Warning"), MApplication.Translate("MLNetworkLocationSearchViewModel_PaginationWarning", "Result contains more then {0} entries", MLPrintAttachmentConstants.MAXSEARCHRESULT), MessageType.Info);
							}
						}
					}
					catch (CommunicationException e)
					{
						MApplication.Instance.ShowMessage(MApplication.Translate("Error", "Error"), e.Message, MessageType.Error);
						return EventResult.Canceled();
					}
					return EventResult.Canceled();
				}), null);
		}

		/// <summary>
		/// Ons the selected location is selected.
		/// </summary>
		/// <param name="id">Identifier.</param>
		public void OnSelectedSearchObject(int id)
		{
			//search for Network Location instance in this.NetworkLocation
			MNetworkLocation selectedNetLocation = this.NetworkLocations[id];
			// id is a row index into NetworkLocations, so an index out of range throws before this
			// check. The callback is skipped when it is not set, but the screen is closed either
			// way.
			if (OnNetworkLocationSelected != null && selectedNetLocation != null) {
				this.OnNetworkLocationSelected(this.NetworkLocations[id]);
			}
			XApplication.Instance.BackToPreviousScreen();
		}
		

		public override void AssignMenuCommands(XScreen xcs)
		{
		}

	}
}
