/*
 * Extends the material master search screen so the user can mark materials as favourites and store
 * them through a favourite manager. Toggling list items sets each material's added or removed
 * marks, and the Save command is enabled only while at least one mark exists. Every refresh or
 * finish through this class first checks for such marks and asks whether to save them. Favourite
 * ids from the manager feed the search filter, so the favourites-only view lists just those
 * materials.
 */
using MOT.Managers;
using MOT.Storage.OM;
using EvviRel.AppBase;
using EvviRel.AppBase.Gui;
using EvviRel.AppBase.X;

namespace MOT.ViewModel
{
    public class MaterialMasterFavouriteManagement : MaterialMasterSearchViewModel
    {
        #region PROPERTIES

        private bool _OnlyFavourite;
        /// <summary>
        /// Setting this reloads the list through the overriding refresh, so pending marks trigger
        /// the save prompt first.
        /// </summary>
        public bool OnlyFavourite
        {
            get => _OnlyFavourite;
            set
            {
                SetProperty(ref _OnlyFavourite, value);
                RefreshMaterials();
            }
        }

        #endregion

        #region MENU

        protected MMenuCommand MiSave = new MMenuCommand(MApplication.GuiTranslate("ServiceMasterFavouriteManagement.Save", "Save"), null);
        protected MMenuCommand MiFinish = new MMenuCommand(MApplication.GuiTranslate("ServiceMasterFavouriteManagement.Finish", "Finish"), null);

        #endregion

        #region FAVOURITE

        private FavouriteManager _fm;

        #endregion

        /// <summary>
        /// The search is built by the base with its second argument false; the Save command starts
        /// disabled until an item is marked.
        /// </summary>
        public MaterialMasterFavouriteManagement(FieldSearchMaterialMaster fieldSearchMaterialMaster, bool onlyFavourite = false, FavouriteManager FavouriteManager = null) : base(fieldSearchMaterialMaster, false)
        {
            MiSave.OnEvent.OnEventPre = OnSave;
            MiFinish.OnEvent.OnEventPre = OnFinish;
            OnlyFavourite = onlyFavourite;
            _fm = FavouriteManager;
            MiSave.IsEnabled = false;
        }

        /// <summary>
        /// With unsaved marks, asks Yes/No/Cancel: Yes saves then finishes, No finishes without
        /// saving; cancelling runs neither handler.
        /// </summary>
        private EventResult OnFinish(MEvent ev)
        {
            if (MiSave.IsEnabled)
            {
                MEventHandler meh0 = new MEventHandler()
                {
                    OnEventPre = OnSaveAndFinish
                };
                MEventHandler meh1 = new MEventHandler()
                {
                    OnEventPre = Finish
                };
                MLApplication.MLInstance.ShowYesNoCancelMessage(
                    MApplication.Translate("ServiceMasterFavouriteManagement.Save", "Save"),
                    MApplication.Translate("ServiceMasterFavouriteManagement.SaveBeforeProceed", "Save before proceed?"),
                    MApplication.Translate("ServiceMasterFavouriteManagement.Yes", "Yes"),
                    MApplication.Translate("ServiceMasterFavouriteManagement.No", "No"),
                    MApplication.Translate("ServiceMasterFavouriteManagement.Cancel", "Cancel"),
                    meh0, meh1);
            }
            else
            {
                return Finish(ev);
            }
            return EventResult.Canceled();
        }

        /// <summary>
        /// Calls the base refresh directly so the unsaved-data prompt is skipped before leaving the
        /// screen.
        /// </summary>
        private EventResult Finish(MEvent ev)
        {
            base.RefreshMaterials();
            XApplication.Instance.BackToPreviousScreen();
            return EventResult.Canceled();
        }

        private EventResult OnSaveAndFinish(MEvent ev)
        {
            OnSave(ev);
            Finish(ev);
            return EventResult.Canceled();
        }

        /// <summary>
        /// Writes each added material id as a favourite and removes each removed id, saves once,
        /// then reloads through the base so the marks no longer count as unsaved.
        /// </summary>
        private EventResult OnSave(MEvent ev)
        {
            foreach(MaterialMaster m in Materials)
            {
                if(m.Added)
                {
                    _fm.AddFavouriteKey(m.Id.ToString() ?? "");
                }
                else if(m.Removed)
                {
                    _fm.RemoveKey(m.Id.ToString() ?? "");
                }
            }
            _fm.Save();
            MiSave.IsEnabled = false;
            base.RefreshMaterials();
            return EventResult.Canceled();
        }

        public virtual EventResult OnConfigure(MEvent ev)
        {
            OnlyFavourite = false;
            RefreshMaterials();
            return EventResult.Canceled();
        }

        /// <summary>
        /// The back action is routed through OnBack so leaving this way also passes through the
        /// unsaved-data check.
        /// </summary>
        public override void AssignMenuCommands(XScreen screen)
        {
            base.AssignMenuCommands(screen);
            screen.AddMenuElement(MiSave);
            screen.AddMenuElement(MiFinish);
            screen.ManualBack = OnBack;
            
        }

        private bool OnBack()
        {
            RefreshMaterials();
            return true;
        }

        /// <summary>
        /// Flips the selection of the item at the index, then rechecks the marks to enable or
        /// disable Save.
        /// </summary>
        public void SelectListItem(int index)
        {
            Materials[index].Selection = !Materials[index].Selection;
            CheckForUnsavedData();
        }

        /// <summary>
        /// Stops at the first material marked added or removed; Save is enabled only if one is
        /// found.
        /// </summary>
        private void CheckForUnsavedData()
        {
            bool dataUnsaved = false;
            foreach(MaterialMaster m in Materials)
            {
                if(m.Added || m.Removed)
                {
                    dataUnsaved = true;
                    break;
                }
            }
            MiSave.IsEnabled = dataUnsaved;
        }

        /// <summary>
        /// The "no" answer of the refresh prompt: reloads without saving, which drops the pending
        /// marks, and disables Save.
        /// </summary>
        private EventResult OnSearch(MEvent ev)
        {
            base.RefreshMaterials();
            MiSave.IsEnabled = false;
            return EventResult.Canceled();
        }

        private EventResult OnSaveAndSearch(MEvent ev)
        {
            OnSave(ev);
            base.RefreshMaterials();
            return EventResult.Canceled();
        }

        public void SearchConfirm(object s)
        {
            RefreshMaterials();
        }

        /// <summary>
        /// Applies the favourites-only flag and the manager's stored ids to the search filter.
        /// </summary>
        protected override void SetFieldOnFieldSerachMaterialMaster()
        {
            base.SetFieldOnFieldSerachMaterialMaster();
            FieldSearchMaterialMaster.OnlyAllowed = OnlyFavourite;
            FieldSearchMaterialMaster.AllowedIds = _fm.GetValue();
        }

        /// <summary>
        /// With unsaved marks, a prompt is shown and the reload runs in whichever handler the user
        /// picks; otherwise the base reloads now.
        /// </summary>
        public override void RefreshMaterials(bool localSearch = true)
        {
            CheckForUnsavedData();
            if(MiSave.IsEnabled)
            {
                MEventHandler meh0 = new MEventHandler()
                {
                    OnEventPre = OnSaveAndSearch
                };
                MEventHandler meh1 = new MEventHandler()
                {
                    OnEventPre = OnSearch
                };
                MLApplication.MLInstance.ShowConfirmMessage(
                    MApplication.Translate("ServiceMasterFavouriteManagement.Save", "Save"),
                    MApplication.Translate("ServiceMasterFavouriteManagement.SaveBeforeProceed", "Save before proceed?"),
                    meh0, meh1
                    );
            }
            else
            {
                base.RefreshMaterials(localSearch);
                // Recomputes the Save state from the reloaded items.
                CheckForUnsavedData();
            }
        }
    }
}
