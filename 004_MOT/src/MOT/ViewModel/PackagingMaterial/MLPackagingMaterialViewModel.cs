/*
 * Shows the returned materials held by a packaging manager and lets the user put the selected one
 * into a package box through a menu entry. The constructor takes the manager and its material list
 * and wires the entry's pre and post handlers. The entry's visibility follows the selection. The
 * pre handler blocks the action when nothing is selected. The post handler adds the material,
 * clears the selection and reloads the list. Disposal saves the manager.
 */
using System;
using System.Linq;
using EvviRel.AppBase;
using EvviRel.AppBase.Gui;
using static EvviRel.AppBase.MEventHandler;
using MOT.Managers;

namespace MOT.ViewModel.PackagingMaterial
{
    public class MLPackagingMaterialViewModel : EvviRel.AppBase.X.XViewModel
    {
        public const string STACKMARK = "PackagingMaterial";
        #region Members
        protected PackageboxManager Pm;
        private String _barcode;
        private EvviRel.AppBase.Utils.ObservableRangeCollection<ElementReturnMaterialList> _listReturnMaterial;
        private ElementReturnMaterialList? _selectedMaterial;
        #endregion Members

        public String Barcode
        {
            get { return _barcode; }
            set { SetProperty(ref _barcode, value); }
        }

        public EvviRel.AppBase.Utils.ObservableRangeCollection<ElementReturnMaterialList> ListReturnMaterial
        {
            get { return _listReturnMaterial; }
            set { SetProperty(ref _listReturnMaterial, value); }
        }

        public ElementReturnMaterialList? SelectedMaterial
        {
            get { return _selectedMaterial; }
            set
            {
                SetProperty(ref _selectedMaterial, value);
                OnSelectedMaterial();
            }
        }

        protected virtual void OnSelectedMaterial()
        {
            // The add entry is only offered while some material is selected.
            miAddToPackageBox.IsVisible = (SelectedMaterial != null);
        }

        public int SelectedMaterialId
        {
            // Yields -1 when nothing is selected.
            get { return SelectedMaterial?.ReturnedMaterial.Id ?? -1; }
            set
            {
                // An id that matches no listed material sets the selection to null, which also
                // hides the add entry.
                SelectedMaterial = ListReturnMaterial.FirstOrDefault( rm => rm.ReturnedMaterial.Id == value );
            }
        }

        public virtual void SetSelectedMaterialId(int id)
        {
            SelectedMaterialId = id;
        }

        #region Menu
        protected MMenuCommand miAddToPackageBox = new(
            MApplication.GuiTranslate( "MLPackagingMaterialViewModel_AddToPackage", "Add to box" ),
            null! );


        #endregion Menu

        public MLPackagingMaterialViewModel() : base()
        {
            // A virtual call from the constructor, so an override runs before any subclass
            // constructor body and must not depend on fields it sets.
            Pm = GetPackageboxInstance();
            // Sets the field directly, so no property change is raised during construction.
            _listReturnMaterial = Pm.ReturnMaterialsStatus;
            miAddToPackageBox.OnEvent.OnEventPre = OnAddToPackageBoxPre;
            miAddToPackageBox.OnEvent.OnEventPost = OnAddToPackageBoxPost;
            miAddToPackageBox.IsVisible = false;
        }

        protected virtual EventResult OnAddToPackageBoxPre( MEvent ev )
        {
            /* check that a material is selected */
            if( SelectedMaterial == null )
            {
                MApplication.Instance.ShowMessage( MApplication.Translate( "Error", "Error" ),
                    MApplication.Translate( "SelectMaterial_ErrorNoMaterialSelected",
                        "Please choose a material in the list" ), MessageType.Error );
                return EventResult.Canceled();
            }
            return EventResult.OK(null);
        }

        protected virtual void OnAddToPackageBoxPost( MEvent ev, EventResult param )
        {
            // Relies on the pre handler having checked that a material is selected.
            Pm.AddReturnedMaterialIntoPackage( SelectedMaterial!.ReturnedMaterial.Id );
            SelectedMaterial = null;
            miAddToPackageBox.IsVisible = false;
            // Re-reads the list from the manager after the addition.
            ListReturnMaterial = Pm.ReturnMaterialsStatus;
        }

        protected virtual PackageboxManager GetPackageboxInstance()
        {
            return PackageboxManager.Instance;
        }

        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                // The manager is saved only on explicit disposal, not from a finalizer path.
                Pm.Save();
            }
            base.Dispose( disposing );
        }

        /// <summary>
        /// Adds the add-to-box menu entry to the given screen.
        /// </summary>
        public override void AssignMenuCommands( EvviRel.AppBase.X.XScreen xcs )
        {
            xcs.AddMenuElement( miAddToPackageBox );
        }
    }
}
