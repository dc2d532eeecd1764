/*
 * Extends the material master search with a per-user option to look up stock on other vans, a
 * country-dependent sort list and a substitution result that reports kit picks. User grants read
 * at run time decide whether searching other vans and multi-substitutions are available. The
 * substitution result view model is wired so that a kit choice made there is raised again from
 * this view model's KitSelected event, carrying the multiplier and the multi-substitution list
 * loaded for that material. Searching other vans fetches on a worker thread and returns to the UI
 * thread to navigate and to hide the activity screen.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using ch.evvirel.mlogistics.core;
using EvviRel.AppBase;
using EvviRel.AppBase.Model;
using EvviRel.AppBase.X;
using MOT;
using MOT.Communication.Datatypes.Warehousing;
using MOT.ViewModel;
using EvveTra.Sql.SE;
using EvveTra.Communication;
using EvveTra.Communication.Datatypes.Warehousing;
using LordaTia.ViewModel.CustomFeatures.Substitutions;

namespace LordaTia.ViewModel
{
    class LordaTiaMaterialMasterSearchViewModel : MaterialMasterSearchViewModel
    {
        private bool _enableSearchOnOtherVans;

        public LordaTiaMaterialMasterSearchViewModel(FieldSearchMaterialMaster fieldSearchMaterialMaster, bool quantityRequired = false)
            : base(fieldSearchMaterialMaster, quantityRequired)
        {
            // The grant is read once, at construction. With no grant entry the default false
            // leaves the option off. Assigning through the property raises change notification for
            // bound views.
            EnableSearchOnOtherVans = LordaTia.Model.WCUserGrantsSE.hasGrant("MonoMOT.WC_ENABLE_SEARCHINVONOTHERVAN", false);
        }

        public bool EnableSearchOnOtherVans
        {
            get => _enableSearchOnOtherVans;
            set => SetProperty(ref _enableSearchOnOtherVans, value);
        }

        /// <summary>
        /// Raised when the user picks a kit in a substitution result created by this view model;
        /// subscribers get this view model as sender.
        /// </summary>
        public event System.EventHandler<MultiSubstitutionResultEventArgs> KitSelected;

        protected override List<MOT.ViewModel.Report.Ordering> GetOrderingsListLov()
        {
            List<MOT.ViewModel.Report.Ordering> list = new List<MOT.ViewModel.Report.Ordering>();
            // A no-sort entry is offered only for Swiss preferences, and it then comes first, so
            // the position of the other entries depends on the country.
            if (MLApplication.MLInstance.Preferences.Country == "CH")
            {
                list.Add(new MOT.ViewModel.Report.Ordering()
                { Key = "NoSort", OrderExp = null, OracleOrderExp = null, Description = MApplication.Translate("ListViewModel_NoOrdering", "No sorting") });
            }
            // The generic expression sorts on the key multiplied by one and then on the key as
            // text. In the Oracle expression, TRANSLATE and TRIM reduce a digits-only key to
            // nothing, so the CASE converts it with to_number, while any other key gets 0; ties
            // then break on the key text. For keys "12", "3" and "A7" this gives 12, 3 and 0, so
            // the order is A7, 3, 12.
            list.Add(new MOT.ViewModel.Report.Ordering()
            { Key = "MaterialKey", OrderExp = "MaterialKey * 1, MaterialKey", OracleOrderExp = "   CASE\r\n                                             WHEN TRIM(TRANSLATE(MaterialKey, '1234567890', ' ')) IS NULL THEN to_number(trim(MaterialKey))   \r\n                                             ELSE 0\r\n                                          END,\r\n                                          MaterialKey", Description = MApplication.Translate("ListViewModel_Ordering", "Order by") + " " + MApplication.Translate("MaterialMaster.MaterialKey", "MaterialKey") });
            list.Add(new MOT.ViewModel.Report.Ordering()
            { Key = "Description", OrderExp = "Description", OracleOrderExp = "Description", Description = MApplication.Translate("ListViewModel_Ordering", "Order by") + " " + MApplication.Translate("MaterialMaster.Description", "Description") });

            return list;
        }

        protected override SubstitutionsResultViewModel CreateSubstitutionsResultViewModel(int matId, CancellationToken? ct)
        {
            List<MSubstitutionSearchResult> materials = MonoServiceEvveTra.EvveTraInstance.GetSubstitutionList(ct, matId, 5);
            QueryList<QrMultiSubstitution> multiSubMaterials = null;
            // Plain substitutions are always requested from the service. Multi-substitutions are
            // queried locally only with the grant; otherwise an empty list is used, so the later
            // ToList and the captured list have something to work on.
            if (LordaTia.Model.WCUserGrantsSE.hasGrant("MonoMOT.WC_ENABLE_MULTI_SUBSTITUTION", false))
            {
                multiSubMaterials = QrMultiSubstitution.GetListSynchrounous<QrMultiSubstitution>(matId);
            }
            else 
            {
                multiSubMaterials = new QueryList<QrMultiSubstitution>();
            }
            
            
            if (materials == null && multiSubMaterials == null)
            {
                return null;
            }
            // Both lists go to the application's view model factory, cast to the LordaTia factory.
            // The handler built by OnKitSelected captures this material's multi-substitution list.
            LordaTiaSubstitutionsResultViewModel result = ((LordaTiaViewModelFactory)EvveTra.EvveTraApplication.EvveTraInstance.EvveTraViewModelFactory).CreateSubstitutionsResultViewModel(null, materials, multiSubMaterials.ToList(), true, true) as LordaTiaSubstitutionsResultViewModel;
            result.KitSelected += OnKitSelected(matId, multiSubMaterials);
            return result;
        }

        /// <summary>
        /// Builds the handler as a closure so that each substitution result forwards the list it
        /// was built for. Only the multiplier comes from the incoming event args; Materials is the
        /// multi-substitution list captured here.
        /// </summary>
        private EventHandler<MultiSubstitutionResultEventArgs> OnKitSelected(int matId, QueryList<QrMultiSubstitution> multiResult)
        {
            return (s, e) =>
            {
                KitSelected?.Invoke(this, new MultiSubstitutionResultEventArgs() { Multiplier = e.Multiplier, Materials = multiResult });
            };
        }

        public void SearchOnOtherVans(int matId, string materialKey)
        {
            try
            {
                // The token from the activity screen lets the user cancel the service call. Each
                // path below hides that screen again on the UI thread.
                var ct = MApplication.Instance.Platform.ShowActivityScreen(true);

                System.Threading.Tasks.Task.Run(() =>
                {
                    // A null result returns early after hiding the activity screen.
                    var materials = EvveTra.Communication.MonoServiceEvveTra.EvveTraInstance.GetInvetoryOnOtherVan(ct, matId);
                    if (materials == null)
                    {
                        MApplication.Instance.PostponeExecuteInUI(() => MApplication.Instance.Platform.HideActivityScreen());
                        return;
                    }

                    // The result view model is built on the worker thread; creating the screen and
                    // navigating happen in the UI callback.
                    LordaTiaViewModelFactory vmFactory = (LordaTiaViewModelFactory)EvveTra.EvveTraApplication.EvveTraInstance.EvveTraViewModelFactory;
                    LordaTia.ViewModel.CustomFeatures.LordaTiaarchInventoryOnOtherVansResultViewModel vm = vmFactory.CreateInventoryOnOtherVansViewModel(materialKey, materials);
                    MApplication.Instance.PostponeExecuteInUI(() =>
                    {
                        XScreen screen = ((LordaTiaViewFactory)EvveTra.EvveTraApplication.EvveTraInstance.EvveTraViewFactory).CreateInventoryOnOtherVansResultView(vm);
                        // Navigation first goes back to the material master search marker, then
                        // opens the result screen on top of it.
                        XApplication.Instance.BackToPreviousMarker("/logistics/MaterialMasterSearchView.html", true, null, true);
                        XApplication.Instance.NavigateTo(screen);

                        MApplication.Instance.Platform.HideActivityScreen(); //Stop activity screen
                    });
                }).ContinueWith(t =>
                {
                    // This continuation runs only when the task faults or is canceled. A fault is
                    // logged and the activity screen is hidden, because the success and null paths
                    // hide it themselves.
                    if (t.Exception != null)
                        EvviRel.AppBase.Log.Logger.error(t.Exception);
                    MApplication.Instance.PostponeExecuteInUI(() => MApplication.Instance.Platform.HideActivityScreen());
                }, TaskContinuationOptions.NotOnRanToCompletion);
            }
            catch(TaskCanceledException e)
            {
                // Only exceptions raised while showing the activity screen or starting the task
                // reach this catch. The task is not awaited, so failures inside it go to the
                // continuation instead.
                EvviRel.AppBase.Log.Logger.error(e);
                MApplication.Instance.Platform.HideActivityScreen();
            }
        }
    }
}
