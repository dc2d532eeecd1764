/*
 * Shows the packaging box held by a PackageboxManager and lets the user set its barcode (typed or
 * scanned), open the screen for adding packaging material, remove a selected returned material and
 * send the box. The shared state is the manager: its PackageBox.Val holds the barcode and the box
 * that is sent, and its ReturnMaterialsStatus collection is copied into ListMaterialsInTheBox
 * again after each change. Sending has three steps. The pre step checks the barcode and writes the
 * vanstock id into the box. The background step sends the box, resets the manager and forces a
 * "SmallStuff" synchronization. The post step returns to the initial screen. Dispose removes the
 * collection subscription that the constructor added.
 */
using EvviRel.AppBase;
using EvviRel.AppBase.Gui;
using EvviRel.AppBase.Gui.Command;
using EvviRel.AppBase.Utils;
using EvviRel.AppBase.X;
using MOT.Communication.Datatypes;
using MOT.Communication.Datatypes.Warehousing.Materials;
using System;
using MOT.Helpers;
using MOT.Synchronization;
using MOT.Managers;
using MOT.Storage;

namespace MOT.ViewModel.PackagingMaterial
{
    public class MLPackagingMaterialSummaryViewModel : XViewModel
    {
        /// <summary>
        /// Marker in the navigation stack; SetSelectedReturnedMaterialId uses it to return to this
        /// screen before it changes the selection.
        /// </summary>
        public const string STACKMARK = "PackagingMaterialSummary";

        public RelayCommand ScanFilter { get; private set; }

        /// <summary>
        /// The scanned text is passed to the UI through PostponeExecuteInUI and goes through the
        /// Barcode setter, so it is stored on the manager's box and raises a change notice. The two
        /// empty strings are passed to ScanBarcode unchanged.
        /// </summary>
        private void OnScanFilter(object userdata)
        {
            MApplication.Instance.Platform.ScanBarcode(new Action<string>((scan) =>
            {
                MApplication.Instance.PostponeExecuteInUI(() =>
                {
                    this.Barcode = scan;
                }
                 );
            }), String.Empty, String.Empty);
        }

        /// <summary>
        /// Only the Send command gets background and post handlers; Add and Remove get only a pre
        /// handler. All three are wired in the constructor.
        /// </summary>
        public MMenuCommand miSendBoxToServer = new MMenuCommand( MApplication.GuiTranslate("MLPackagingMaterialSummaryViewModel_SendBoxToServer", "Send", new object[] { }), null);
        protected MMenuCommand miRemoveFromBox = new MMenuCommand(MApplication.GuiTranslate("MLPackagingMaterialSummaryViewModel_RemoveFromBox", "Remove", new object[] { }), null);
        protected MMenuCommand miAdd = new MMenuCommand(MApplication.GuiTranslate("MLPackagingMaterialSummaryViewModel_Add", "Add", new object[] { }), null);

        /// <summary>
        /// -1 means nothing is selected. Remove is visible only for ids above zero, and
        /// OnRemoveSelectedFromBox also ignores ids of zero or less.
        /// </summary>
        private int _selectedReturnedMaterialId = -1;
        public int SelectedReturnedMaterialId
        {
            get { return _selectedReturnedMaterialId; }
            set
            {
                SetProperty(ref _selectedReturnedMaterialId,value);
                this.miRemoveFromBox.IsVisible = _selectedReturnedMaterialId > 0;
            }
        }
       
        protected PackageboxManager pm;
       /// <summary>
       /// Barcode has no backing field of its own; it reads and writes the manager's current
       /// package box, so OnSendBoxToServerBack sends exactly what the user entered.
       /// </summary>
       public string Barcode { get { return pm.PackageBox.Val.Barcode; } set { pm.PackageBox.Val.Barcode = value; OnPropertyChanged("Barcode"); } }


  
        /// <summary>
        /// Holds a copy of the manager's collection. It is replaced as a whole on each change and
        /// is never edited in place.
        /// </summary>
        private ObservableRangeCollection<ElementReturnMaterialList> _listMaterialsInTheBox;

        public ObservableRangeCollection<ElementReturnMaterialList> ListMaterialsInTheBox
        {
            get { return _listMaterialsInTheBox; }
            set { SetProperty(ref _listMaterialsInTheBox, value); }
        }

        public MLPackagingMaterialSummaryViewModel()
        {
            pm = GetPackageboxInstance();
            ListMaterialsInTheBox = new ObservableRangeCollection<ElementReturnMaterialList>(pm.ReturnMaterialsStatus);
            // The manager can outlive this view model, so the handler stays attached until Dispose
            // removes it; without that removal the manager would keep this instance referenced.
            pm.ReturnMaterialsStatus.CollectionChanged += ReturnMaterialsStatus_CollectionChanged;
            miSendBoxToServer.OnEvent.OnEventPre = OnSendBoxToServerPre;
            miSendBoxToServer.OnEvent.OnEventBackground = OnSendBoxToServerBack;
            miSendBoxToServer.OnEvent.OnEventPost = OnSendBoxToServerPost;

            miAdd.OnEvent.OnEventPre = OnAddPre;

            this.miRemoveFromBox.OnEvent.OnEventPre = OnRemoveSelectedFromBox;            
            this.miRemoveFromBox.IsVisible = false;

            this.ScanFilter = new RelayCommand(OnScanFilter);
            // The scan button is shown only when a camera exists and the user has the barcode
            // scanning grant.
            this.ScanFilter.IsVisible = MApplication.Instance.Platform.IsCameraAvailable() && MLApplication.MLInstance.UserGrants.CanBARCODE_SCANNING(false);
            ListMaterialsInTheBox.NotifyCollectionChanged();
        }

        /// <summary>
        /// Derived classes can supply another manager. It is called from the base constructor, so
        /// an override runs before the derived constructor body.
        /// </summary>
        protected virtual PackageboxManager GetPackageboxInstance()
        {
            return PackageboxManager.Instance;
        }

        /// <summary>
        /// Every kind of change, whether add, remove or reset, rebuilds the whole copy. Because it
        /// is a new instance, SetProperty raises a notice and bindings switch to the new
        /// collection.
        /// </summary>
        void ReturnMaterialsStatus_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            ListMaterialsInTheBox = new ObservableRangeCollection<ElementReturnMaterialList>(pm.ReturnMaterialsStatus);
        }

        #region EVENT_HANDLERS
             /// <summary>
             /// Opens the web view for adding packaging material with a freshly created view model;
             /// the null result is returned to the command framework.
             /// </summary>
             protected virtual EventResult OnAddPre(MEvent ev)
              {
                var vm = MLApplication.MLInstance.MLViewModelFactory.CreateMLPackagingMaterialViewModel();;
                var url = "/logistics/PackageMaterials.html";
                var screen = MLApplication.MLInstance.XViewFatory.CreateWebViewScreen(url, vm);

                XApplication.Instance.NavigateTo(screen, NavigationType.Back);
                return null;
             }

        #endregion
        protected override void Dispose(bool disposing)
        {
            pm.ReturnMaterialsStatus.CollectionChanged -= ReturnMaterialsStatus_CollectionChanged;
            base.Dispose(disposing);
        }

        /// <summary>
        /// Returns the stack to this screen first, then sets the id; an id above zero makes Remove
        /// visible.
        /// </summary>
        public void SetSelectedReturnedMaterialId(int id)
        {
            XApplication.Instance.BackToPreviousMarker(STACKMARK);
            this.SelectedReturnedMaterialId = id;
        }
     
        private EventResult OnRemoveSelectedFromBox(MEvent ev)       
       {
           if (SelectedReturnedMaterialId <= 0)
           {
               return null;
           }
           // The manager removes the material. If that changes ReturnMaterialsStatus,
           // ReturnMaterialsStatus_CollectionChanged refreshes the visible list.
           pm.RemoveReturnedMaterialFromPackage(SelectedReturnedMaterialId);
           return null;
       }



        #region SEND_BOX_QR
        /// <summary>
        /// Only a null or empty barcode is rejected; the user sees an error and the send is
        /// canceled.
        /// </summary>
        protected virtual bool AreConstraintsValid()
        {
            if (String.IsNullOrEmpty(Barcode))
            {   
                MApplication.Instance.ShowMessage(MApplication.Translate("Error", "Error", new object[] { }),
                                MApplication.Translate("Barcode_needed", "Please fill up the barcode.", new object[] { }),
                                    MessageType.Error);

                return false;
            }

            return true;
        }
        /// <summary>
        /// If no vanstock is loaded, the box keeps whatever VanstockId it already had.
        /// </summary>
        protected virtual void SetStorageLocationToPckBox(MPackageBoxInfo box)
        {
            if (VanstockStorage.Instance.Vanstock != null)
            {
                box.VanstockId = VanstockStorage.Instance.Vanstock.Id;
            }

        }

        /// <summary>
        /// Canceled stops the send. Otherwise the vanstock id is written to the box before the
        /// background step sends it.
        /// </summary>
        protected virtual EventResult OnSendBoxToServerPre(MEvent ev)
        {
            if (!AreConstraintsValid())
            {
                return EventResult.Canceled();
            }
            SetStorageLocationToPckBox(pm.PackageBox.Val);
            return EventResult.OK(null);
        }

        /// <summary>
        /// The order matters: the box is sent before pm.Reset(), and the "SmallStuff"
        /// synchronization is forced afterwards.
        /// </summary>
        private EventResult OnSendBoxToServerBack(MEvent ev, EventResult param)
        {
            MLApplication.MLInstance.MonoService.SendPackageBox(pm.PackageBox.Val);
            pm.Reset();
            MLApplication.MLInstance.MOTModel.SynchronizationManager.ForceNow(SynchSetParameter.FromKey("SmallStuff"));
            return EventResult.OK(null);
        }

        /// <summary>
        /// Static, and reads no instance state; it only leaves for the screen shown after login.
        /// </summary>
        public static void OnSendBoxToServerPost(MEvent ev, EventResult param)
        {
            MLApplication.MLInstance.NavigateToInitialScreenAfterLogin();
        }
        #endregion

        /// <summary>
        /// Menu order is Add, Remove, Send.
        /// </summary>
        public override void AssignMenuCommands(XScreen xcs)
        {
            xcs.AddMenuElement(this.miAdd);
            xcs.AddMenuElement(this.miRemoveFromBox);
            xcs.AddMenuElement(this.miSendBoxToServer);
        }

    }
}
