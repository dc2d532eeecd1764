/*
 * Searches material masters by a text filter and opens follow-up screens for a chosen material:
 * its substitutions, or its stock on other vans. When the SYNC_FILTERED_CACHE parameter is not
 * "1", every Filter change starts a local search. Otherwise searches run only through
 * ExecuteLocalSearch or ExecuteRemoteSearch. LoadData fetches up to 50 matches in a background
 * step, sorts them, and refills FilteredListMaterials in the post step. OnMaterialClick and
 * SearchOnOtherVans follow one pattern: show the activity screen, query the server on a worker
 * task, build the result view model, then on the UI thread go back to the Stackmark marker,
 * navigate, and hide the screen.
 */
using ch.evvirel.mlogistics.core;
using EvviRel.AppBase;
using EvviRel.AppBase.Log;
using EvviRel.AppBase.Utils;
using EvviRel.AppBase.X;
using MOT;
using MOT.Managers;
using MOT.Storage;
using MOT.Storage.OM;
using MOT.ViewModel;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using EvveTra;
using EvveTra.Communication;
using EvveTra.Sql.SE;
using LordaTia.Model;

namespace LordaTia.ViewModel.CustomFeatures.Substitutions
{
    
    public class LordaTiaSubstitutionsViewModel : XViewModel
    {

        /// <summary>
        /// The navigation marker both result flows return the stack to before they push their
        /// screen.
        /// </summary>
        public const string Stackmark = "LordaTiaSubstitutionsViewModel";

        private string _filter;
        /// <summary>
        /// SetProperty runs first, so the search that follows reads the new filter.
        /// </summary>
        public string Filter { get => _filter; set { SetProperty(ref _filter, value); if (!RemoteSearchAllowed) { LoadData(); } } }
        private bool _enableSearchOnOtherVans;

        public bool EnableSearchOnOtherVans
        {
            get => _enableSearchOnOtherVans;
            set => SetProperty(ref _enableSearchOnOtherVans, value);
        }

        public bool RemoteSearchAllowed { get; private set; }

        public void SetSelectedMaterial(int id)
        {
            
        }


        public LordaTiaSubstitutionsViewModel()
        {
            // Only the exact string "1" turns remote search on; a missing parameter or any other
            // value leaves it off.
            this.RemoteSearchAllowed = "1".Equals(ParametersStorage.Instance.Get("SYNC_FILTERED_CACHE"));
            // Set through the field, so construction triggers no search.
            _filter = "";
            _filteredListMaterials = new ();
            EnableSearchOnOtherVans = WCUserGrantsSE.hasGrant("MonoMOT.WC_ENABLE_SEARCHINVONOTHERVAN", false);
        }

        public void ExecuteRemoteSearch()
        {
            // Passes false as localSearc, which reaches GetMaterials as its third argument.
            LoadData(false);
        }

        public void ExecuteLocalSearch()
        {
            LoadData();
        }

        /// <summary>
        /// The post step clears and refills the list on the UI thread, so the last search to finish
        /// shows its results alone.
        /// </summary>
        private void LoadData(bool localSearc = true)
        {
            // The background step reads _filter when it runs, not when LoadData was called.
            MEventHandler eventHandler = new MEventHandler()
            {
                OnEventBackground = (ev, result) =>
                {
                    // At most 50 materials are fetched per search.
                    var l = MLApplication.MLInstance.MaterialMasterManager.GetMaterials(new FieldSearchMaterialMaster() { Filter = _filter }, 50, localSearc, true);
                    // The ordinal comparison sorts by character code, so "Zinc" comes before
                    // "bolt", and null descriptions come first.
                    l.Sort((x, y) => String.Compare(x.Description, y.Description, StringComparison.Ordinal));
                    return EventResult.OK(l);
                },

                OnEventPost = (ev, result) =>
                {
                    // The existing collection is cleared and refilled rather than replaced, so
                    // bound views keep the same instance.
                    FilteredListMaterials.Clear();
                    FilteredListMaterials.AddRange(result.ResultValue as System.Collections.Generic.IEnumerable<MaterialMaster>);
                    return;
                }
            };
            MApplication.Instance.ExecuteEvent(eventHandler, null);
        }

        public void OnMaterialClick(int matId)
        {
            CancellationToken? ct = null;
            try
            {
                // The token from the activity screen is handed to the server call inside the task.
                ct = MApplication.Instance.Platform.ShowActivityScreen(true);
                System.Threading.Tasks.Task.Run(() =>
                {
                    // The master is looked up on the worker thread and passed to the factory
                    // together with the results.
                    var requestMaster = MLApplication.MLInstance.MaterialMasterManager.FindByMaterialId(matId);

                    var response = MonoServiceEvveTra.EvveTraInstance.GetSubstitutionList(ct, matId, 5);
                    // The list starts empty and is replaced by the multi-substitution query only
                    // when the user has the grant.
                    QueryList<QrMultiSubstitution> list = new QueryList<QrMultiSubstitution>();
                    if (WCUserGrantsSE.hasGrant("MonoMOT.WC_ENABLE_MULTI_SUBSTITUTION", false))
                    { 
                        list = QrMultiSubstitution.GetListSynchrounous<QrMultiSubstitution>(matId);
                    }

                    // Without the grant the list is the empty one made above, so this early return
                    // needs the grant, a null query result and a null response together.
                    if (response == null && list == null)
                    {
                        MApplication.Instance.PostponeExecuteInUI(() => MApplication.Instance.Platform.HideActivityScreen());
                        return;
                    }

                    LordaTiaViewModelFactory vmFactory = (LordaTiaViewModelFactory)EvveTraApplication.EvveTraInstance.EvveTraViewModelFactory;
                    // Either the response or the list may be null past the check above; a null list
                    // is passed on empty.
                    SubstitutionsResultViewModel vm = vmFactory.CreateSubstitutionsResultViewModel(requestMaster, response, list.OrEmptyIfNull().ToList(), false, true);

                    // Navigation has to happen on the UI thread. The work runs inside Task.Run, so
                    // the catch below does not see exceptions or cancellation thrown there; the
                    // continuation logs them and hides the activity screen.
                    MLApplication.MLInstance.PostponeExecuteInUI(() =>
                    {
                        var mViewFac = EvveTraApplication.EvveTraInstance.EvveTraViewFactory;
                        var scrn = mViewFac.CreateSubstitutionsResultView(vm);

                        // The stack is first taken back to the Stackmark marker, and the result
                        // screen is then pushed on top of it.
                        XApplication.Instance.BackToPreviousMarker(Stackmark, true, null, true);
                        XApplication.Instance.NavigateTo(scrn, EvviRel.AppBase.Gui.NavigationType.Back);

                        MApplication.Instance.Platform.HideActivityScreen();
                    }
                );
                }).ContinueWith(t =>
                {
                    // On cancellation t.Exception is null, so only faults are logged, while the
                    // activity screen is hidden in both cases.
                    if (t.Exception != null)
                        Logger.error(t.Exception);
                    MApplication.Instance.PostponeExecuteInUI(() => MApplication.Instance.Platform.HideActivityScreen());
                }, TaskContinuationOptions.NotOnRanToCompletion);
            }
            catch (TaskCanceledException ex)
            {
                // Only code outside the Task.Run body can throw into this handler.
                Logger.error(ex);
                MApplication.Instance.Platform.HideActivityScreen();
            }
        }

        public void SearchOnOtherVans(int matId, string materialKey)
        {
            
            CancellationToken? ct = null;
            try
            {
                ct = MApplication.Instance.Platform.ShowActivityScreen(true);
                System.Threading.Tasks.Task.Run(() =>
                {
                    
                    // Only this one server call decides whether a result screen opens.
                    var response = MonoServiceEvveTra.EvveTraInstance.GetInvetoryOnOtherVan(ct, matId);

                    // A null response returns early after hiding the activity screen.
                    if (response == null)
                    {
                        MApplication.Instance.PostponeExecuteInUI(() => MApplication.Instance.Platform.HideActivityScreen());
                        return;
                    }

                    LordaTiaViewModelFactory vmFactory = (LordaTiaViewModelFactory)EvveTraApplication.EvveTraInstance.EvveTraViewModelFactory;
                    // The material key goes to the view model along with the server response.
                    var vm = vmFactory.CreateInventoryOnOtherVansViewModel(materialKey, response);

                    MLApplication.MLInstance.PostponeExecuteInUI(() =>
                    {
                        // Cast to LordaTiaViewFactory because CreateInventoryOnOtherVansResultView
                        // is called on that type.
                        var mViewFac = (LordaTiaViewFactory)EvveTraApplication.EvveTraInstance.EvveTraViewFactory;
                        var scrn = mViewFac.CreateInventoryOnOtherVansResultView(vm);

                        // Same marker handling as in OnMaterialClick, so both result screens sit
                        // directly above the same point in the stack.
                        XApplication.Instance.BackToPreviousMarker(Stackmark, true, null, true);
                        XApplication.Instance.NavigateTo(scrn, EvviRel.AppBase.Gui.NavigationType.Back);

                        MApplication.Instance.Platform.HideActivityScreen();
                    }
                );
                }).ContinueWith(t =>
                {
                    // As in OnMaterialClick, faults are logged and the activity screen is hidden
                    // on fault or cancel.
                    if (t.Exception != null)
                        Logger.error(t.Exception);
                    MApplication.Instance.PostponeExecuteInUI(() => MApplication.Instance.Platform.HideActivityScreen());
                }, TaskContinuationOptions.NotOnRanToCompletion);
            }
            catch (TaskCanceledException ex)
            {
                Logger.error(ex);
                MApplication.Instance.Platform.HideActivityScreen();
            }
        }


        /// <summary>
        /// Created in the constructor, before any LoadData post step writes into it.
        /// </summary>
        private ObservableRangeCollection<MaterialMaster> _filteredListMaterials;
        public ObservableRangeCollection<MaterialMaster> FilteredListMaterials
        {
            get => _filteredListMaterials;
            set => SetProperty(ref _filteredListMaterials, value);
        }

        public override void AssignMenuCommands(XScreen xcs)
        {
          
        }
    }
}
