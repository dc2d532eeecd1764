/*
 * Extends the service master search with editing of favourites, switching between a search mode
 * and a configure mode through SearchMode. In search mode a tap goes to the base selection. In
 * configure mode a tap flips an item's Selection, and any item with Added or Removed set enables
 * Save. Save writes those flags into the FavouriteManager and persists them. RefreshList is
 * overridden to ask before discarding unsaved changes, and searches pass the favourites filter,
 * the manager's keys and the task's allowed service ids.
 */
using EvviRel;
using EvviRel.AppBase;
using EvviRel.AppBase.Gui;
using EvviRel.AppBase.Gui.Command;
using EvviRel.AppBase.UIXView;
using EvviRel.AppBase.UIXView.Elements.Base;
using EvviRel.AppBase.UIXView.Panels;
using EvviRel.AppBase.UIXView.Panels.FlexPanel;
using EvviRel.AppBase.Utils;
using EvviRel.AppBase.X;
using MOT.Communication.Datatypes.Task;
using MOT.Managers;
using MOT.Storage.OM;
using System;
using System.Collections.Generic;
using System.Linq;

namespace MOT.ViewModel.Services
{
    public class ServiceMasterFavouriteManagement : ServiceMasterSearchViewModel
    {
        /// <summary>
        /// When true, the screen opens straight in configure mode, Configure is never added to the
        /// menu, and Finish leaves the screen instead of returning to search mode.
        /// </summary>
        private bool onlyManagement;
        private bool _OnlyFavourite;
        public bool OnlyFavourite
        {
            get
            {
                return _OnlyFavourite;
            }
            set
            {
                SetProperty(ref _OnlyFavourite, value);
                // Every assignment refreshes, even with an unchanged value, so the constructor,
                // Finish and OnConfigure all trigger a refresh through this property.
                RefreshList();
            }
        }

        protected MMenuCommand MiConfigureFavourite = new MMenuCommand(MApplication.GuiTranslate("ServiceMasterFavouriteManagement.Configure", "Configure"));
        protected MMenuCommand MiSave = new MMenuCommand(MApplication.GuiTranslate("ServiceMasterFavouriteManagement.Save", "Save"));
        protected MMenuCommand MiFinish = new MMenuCommand(MApplication.GuiTranslate("ServiceMasterFavouriteManagement.Finish", "Finish"));
        private bool _SearchMode = true;
        public bool SearchMode
        {
            get
            {
                return _SearchMode;
            }
            set
            {
                // Configure is visible only in search mode, while Save and Finish are visible only
                // in configure mode.
                SetProperty(ref _SearchMode, value);
                if (_SearchMode)
                {
                    MiConfigureFavourite.IsVisible = true;
                    MiSave.IsVisible = false;
                    MiFinish.IsVisible = false;
                }
                else
                {
                    MiConfigureFavourite.IsVisible = false;
                    MiSave.IsVisible = true;
                    MiFinish.IsVisible = true;
                }
            }
        }

        public ServiceMasterFavouriteManagement(MTask t, Action<ServiceMaster> onServiceMasterSelected, string type = null, bool onlyFavourite = false, FavouriteManager FavouriteManager = null, bool onlyManagement = false) : base(t, onServiceMasterSelected, type)
        {
            this.onlyManagement = onlyManagement;

            // A screen opened only for management starts in configure mode.
            SearchMode = !onlyManagement;

            OnlyFavourite = onlyFavourite;
            _fm = FavouriteManager;

            MiConfigureFavourite.OnEvent.OnEventPre = new MEventHandler.EventDelegatePre(OnConfigure);
            MiSave.OnEvent.OnEventPre = new MEventHandler.EventDelegatePre(OnSave);

            MiFinish.OnEvent.OnEventPre = new MEventHandler.EventDelegatePre(OnFinish);

            // Save starts disabled and is re-enabled only by CheckForUnsavedData, when some item
            // is Added or Removed.
            MiSave.IsEnabled = false;
        }

        private EventResult OnFinish(MEvent ev)
        {
            // Only Yes (save, then finish) and No (finish without saving) get handlers; the actual
            // work happens in those dialog handlers.
            if (MiSave.IsEnabled)
            {
                //ask for save
                MLApplication.MLInstance.ShowYesNoCancelMessage(MApplication.Translate("ServiceMasterFavouriteManagement.Save", "Save"), MApplication.Translate("ServiceMasterFavouriteManagement.SaveBeforeProceed", "Save before proceed?"),
                    MApplication.Translate("ServiceMasterFavouriteManagement.Yes", "Yes"),
                    MApplication.Translate("ServiceMasterFavouriteManagement.No", "No"),
                    MApplication.Translate("ServiceMasterFavouriteManagement.Cancel", "Cancel"),
                    new MEventHandler() { OnEventPre = OnSaveAndFinish },
                    new MEventHandler() { OnEventPre = Finish });
            }
            else
            {
                return Finish(ev);
            }

            // The menu event is cancelled right after the dialog is shown, so nothing proceeds
            // until the user answers.
            return EventResult.Canceled();
        }

        private EventResult Finish(MEvent ev)
        {
            if (onlyManagement)
            {
                // A management-only screen has no search mode to return to, so Finish navigates
                // back.
                XApplication.Instance.BackToPreviousScreen();
                return EventResult.Canceled();
            }

            // Otherwise the list goes back to search mode filtered to favourites.
            SearchMode = true;
            OnlyFavourite = true;
            base.RefreshList();

            return EventResult.Canceled();
        }

        private EventResult OnSaveAndFinish(MEvent ev)
        {
            // Saving first clears Save, so the refresh that Finish triggers through OnlyFavourite
            // finds no unsaved data and doesn't prompt again.
            OnSave(ev);
            Finish(ev);
            return EventResult.Canceled();
        }

        private EventResult OnSave(MEvent ev)
        {
            //Save
            foreach (ServiceMaster sm in List)
            {
                // Items with neither flag set are skipped. Ids are turned into string keys by
                // concatenating an empty string.
                if (sm.Added)
                {
                    _fm.AddFavouriteKey(sm.Id + "", false);
                }
                else if (sm.Removed)
                {
                    _fm.RemoveKey(sm.Id + "", false);
                }
            }

            // The manager is persisted once, after the whole batch of changes.
            _fm.Save();

            MiSave.IsEnabled = false;
            // The base refresh is used here, which bypasses this class's unsaved-data prompt.
            base.RefreshList();
            return EventResult.Canceled();
        }

        public virtual EventResult OnConfigure(MEvent ev)
        {
            // Configure mode shows all services, not only favourites, so the user can add new
            // ones.
            SearchMode = false;
            OnlyFavourite = false;
            RefreshList();
            return EventResult.Canceled();
        }

        public override void AssignMenuCommands(XScreen screen)
        {
            base.AssignMenuCommands(screen);

            if (!onlyManagement)
            {
                screen.AddMenuElement(MiConfigureFavourite);
            }

            screen.AddMenuElement(MiSave);
            screen.AddMenuElement(MiFinish);

            // The back action is routed through OnBack, which refreshes (prompting if there are
            // unsaved changes) and returns true.
            screen.ManualBack = OnBack;
        }

        private bool OnBack()
        {
            RefreshList();
            return true;
        }

        protected FavouriteManager _fm;

        public override void SelectListItem(int index)
        {
            if (SearchMode)
            {
                base.SelectListItem(index);
            }
            else
            {
                //remove or add
                List[index].Selection = !List[index].Selection;
                // Save's enabled state is recomputed after every toggle.
                CheckForUnsavedData();
            }
        }

        private void CheckForUnsavedData()
        {
            // The scan stops at the first changed item; an empty list leaves Save disabled.
            bool IsEnabled = false;
            foreach (ServiceMaster sm in List)
            {
                if (sm.Added || sm.Removed)
                {
                    IsEnabled = true;
                    break;
                }
            }
            MiSave.IsEnabled = IsEnabled;

        }

        /// <summary>
        /// This hides an inherited SearchConfirm, ignores its argument and runs Search, which
        /// reaches this class's RefreshList.
        /// </summary>
        new public void SearchConfirm(object o)
        {
            Search(null);
        }

        /// <summary>
        /// This is the No handler of the refresh prompt.
        /// </summary>
        private EventResult OnSearch(MEvent ev)
        {
            Search(null);
            return EventResult.Canceled();
        }

        /// <summary>
        /// OnSave already refreshes through the base, so this handler does no separate search.
        /// </summary>
        private EventResult OnSaveAndSearch(MEvent ev)
        {
            OnSave(ev);
            MiSave.IsEnabled = false;
            return EventResult.Canceled();
        }

        protected override void OnSearchFilterUpdated(string filter, string ordering)
        {
            // This is null when Task or its allowed-services list is null. Otherwise it holds the
            // SERVICEMASTER_ID of each allowed entry.
            int[] taskAlloweddServicesIds = Task?.TaskAlloweddServicesIds?.Select(x => x.SERVICEMASTER_ID).ToArray();
            // Call search
            IEnumerable<ServiceMaster> services = ServiceMasterManager.Instance.Search(filter, Type, null, null, 50, ordering, OnlyFavourite, _fm.GetValue(), taskAlloweddServicesIds);
            if (services == null || !services.Any())
            {
                List.Clear();
                return;
            }
            List.ReplaceRange(services);
        }

        protected override void RefreshList()
        {
            CheckForUnsavedData();

            // The prompt appears only in configure mode with pending changes. Yes saves, and No
            // searches via OnSearch.
            if (MiSave.IsEnabled && !SearchMode)
            {
                //ask for save
                MLApplication.MLInstance.ShowConfirmMessage(MApplication.Translate("ServiceMasterFavouriteManagement.Save", "Save"),
                    MApplication.Translate("ServiceMasterFavouriteManagement.SaveBeforeProceed", "Save before proceed?"),
                    new MEventHandler() { OnEventPre = OnSaveAndSearch },
                    new MEventHandler() { OnEventPre = OnSearch });
            }
            else
            {
                base.RefreshList();
            }
        }
    }
}
