/*
 * Lets the user pick a print device from one of two sources. If the caller passes a list, that
 * list is used and filtered by name. If the list is null, devices are queried through
 * QrPrintDevice.GetListSynchrounous, up to MAXSEARCHRESULT rows. The chosen device goes to the
 * OnItemSelected callback, and the app returns to the previous screen. NetLocation only keeps the
 * network location passed in; the search here does not use it.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using EvviRel.AppBase;
using EvviRel.AppBase.X;
using EvviRel.AppBase.Gui;
using EvviRel.AppBase.Gui.Command;
using EvviRel.AppBase.Utils;
using EvviRel.AppBase.Communication.Exceptions;

using ch.evvirel.mlogistics.core;

using MOT.Communication;
using MOT.Communication.Datatypes;
using MOT.Communication.Datatypes.Task;
using MOT.Sql;
using MOT.Storage;
using MOT.Sql.QrPrintDevice.sql;
using MOT.ViewModel.Vanstock.New;

using Newtonsoft.Json.Linq;

namespace MOT.ViewModel.Task
{
    public class MPrintDeviceSearchViewViewModel : XViewModel
    {
		private string _toSearch;
		private string _netLocation;
        public ObservableRangeCollection<MPrintDevice> ItemList { get; set; }

		public Action<MPrintDevice> OnItemSelected { get; set; }

		/// <summary>
		/// The STACKMARK for this ViewModel
		/// </summary>
		public static readonly string STACKMARK = "PRINTDEVICESEARCH";

		public MPrintDeviceSearchViewViewModel(String strToSearch, List<MPrintDevice> list, String nl)
		{
			_toSearch = strToSearch == null ? "" : strToSearch;
			this.NetLocation = nl == null ? null : nl;
			this.ItemList = new ObservableRangeCollection<MPrintDevice>();
			
			if (list != null)
			{
				this.ItemList.AddRange(list);
				// The filter is a case-sensitive substring match on Name: for example, "Lab" keeps
				// "Lab-2" but not "lab-2". An empty or null text keeps the whole list. Filtering
				// assigns a new collection to ItemList instead of changing the one just filled.
				if (!String.IsNullOrEmpty(_toSearch))
				{
					this.ItemList = new ObservableRangeCollection<MPrintDevice>(ItemList.Where(row => row.Name.Contains(_toSearch)).ToList());
				}
			}
			else
			{
				this.Search();
			}
		}

		private void Search()
		{
			MApplication.Instance.Platform.ExecuteEvent(new MEventHandler(
				delegate (MEvent ev, EventResult a)
				{
					try
					{
						this.ItemList.Clear();

						QueryList<QrPrintDevice> qrPrintDeviceList = QrPrintDevice.GetListSynchrounous<QrPrintDevice>(_toSearch, null, null, null, MLPrintAttachmentConstants.MAXSEARCHRESULT);
						
						// Each row is copied into an MPrintDevice with its Id, Name and
						// Description. A null or empty query result leaves ItemList empty and
						// shows no message.
						if (qrPrintDeviceList != null && qrPrintDeviceList.Count > 0)
						{
							List<MPrintDevice> mOutList = new List<MPrintDevice>();
							foreach (var qrDev in qrPrintDeviceList)
							{
								mOutList.Add(new MPrintDevice()
								{
									Id = qrDev.Id,
									Name = qrDev.Name,
									Desc = qrDev.Description
								});
							}

							this.ItemList.AddRange(mOutList);
							// A result of exactly MAXSEARCHRESULT rows is taken to mean the query
							// was cut off, so a warning is shown while the rows found are kept.
							if (qrPrintDeviceList.Count == MLPrintAttachmentConstants.MAXSEARCHRESULT)
							{
								MApplication.Instance.ShowMessage(MApplication.Translate("Warning", "Warning"), MApplication.Translate("MLPrintDeviceSearchViewModel_PaginationWarning", "Result contains more then {0} entries", MLPrintAttachmentConstants.MAXSEARCHRESULT), MessageType.Info);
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
		/// Ons the selected item is selected.
		/// </summary>
		/// <param name="id">Identifier.</param>
		public void OnSelectedSearchObject(int id)
		{
			// id is a row index into the current ItemList, which is the filtered list when a
			// search text was given.
			MPrintDevice selectedItem = this.ItemList[id];
			if (OnItemSelected != null && selectedItem != null)
			{
				this.OnItemSelected(this.ItemList[id]);
			}
			XApplication.Instance.BackToPreviousScreen();
		}

		public string NetLocation
		{
			get
			{
				return _netLocation;
			}
			set
			{
				this.SetProperty(ref _netLocation, value, "SelNetLocation");
			}
		}
		
		public override void AssignMenuCommands(XScreen xcs)
		{
		}
	}
}
