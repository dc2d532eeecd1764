/*
 * Singleton front for zip code and city lookup. It owns the ZipCityStorage, re-initialises it,
 * registers it with the synchronization manager and forwards text searches to it. It also opens
 * the search dialog, a web view page bound to a view model that reports the chosen entry through
 * the supplied callback.
 */
using System;
using System.Collections.Generic;
using EvviRel.AppBase;
using EvviRel.AppBase.Db;
using EvviRel.AppBase.Log;
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Utils;
using EvviRel.AppBase.WebView;
using EvviRel.AppBase.X;
using MOT.Communication.Datatypes.Sync;
using MOT.Communication.Datatypes.Sync.Request;
using MOT.Synchronization;
using MOT.ViewModel;

namespace MOT.Managers
{
    public  class ZipCityManager
    {
        static ZipCityManager _instance;

	    public ZipCityStorage Storage { get; }


	    /// <summary>
	    /// Created on first access. The storage constructor already initialises, so Initialize
	    /// later runs storage initialisation a second time.
	    /// </summary>
	    public static ZipCityManager Instance => _instance ?? (_instance = new ZipCityManager());

	    private ZipCityManager()
	    {
	        Storage = new ZipCityStorage();
	    }


		#region For View =================================================================
		internal IEnumerable<ZipCityStorage.ZipCityEntity> Searching(string filter)
		{
			return Storage.Search(filter);
		}


		public void Initialize(SynchronizationManager synchronizationManager)
		{
			Storage.Initialize();
			synchronizationManager.RegisterHandler(Storage);
		}

		public void OpenZipCitySearchVm(Action<ZipCityStorage.ZipCityEntity> onSelected, string stackmark)
		{
			// make a navigation to marker
			XApplication.Instance.BackToPreviousMarker(stackmark);

			// A missing callback is only logged; the dialog still opens.
			if (onSelected == null)
				Logger.error($"{this}.OpenZipCitySearchVm: Missing callback!");
			var pm = MLApplication.MLInstance.MLViewModelFactory.CreateZipCitySearchVm(onSelected);

			XApplication.Instance.NavigateToDialog(
				new XDialog(
					MLApplication.MLInstance.XViewFatory.CreateWebViewDialogProxy("/task/ZipCitySearch.html", pm,
						new WebViewHandler(pm)),
					pm), pm);
		}

		#endregion

    }
}
