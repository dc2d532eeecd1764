/*
 * Edits the bin locations of the current vanstock. Names are copied into QrBinLocation objects,
 * and new or edited names are validated against them. Rename and create requests go through
 * MonoService, and the local list is updated at once. When a reply arrives, EditBinlocationHandler
 * forces synchronization of the vanstock and rebuilds the list from VanstockManager.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EvviRel.AppBase.Model;
using EvviRel.AppBase.X;
using MOT.Communication.Datatypes;
using MOT.Managers;
using MOT.Sql.warehousing;
using MOT.Storage.OM;

namespace MOT.ViewModel.Vanstock.Old
{
    public class MLBinLocationManagementViewModel : XViewModel
    {
        /// <summary>
        /// Holds copies, so local renames do not change the vanstock's own bin location objects.
        /// </summary>
        public List<IBinLocation> BinLocations { get; private set; }

        private string _newBinLocationName;
        public string NewBinLocationName
        {
            get
            {
                return _newBinLocationName;
            }
            set
            {
                SetProperty(ref _newBinLocationName, value);
                // Valid only when non-empty and unlike every existing name, compared
                // case-sensitively: with "A1" present, "A1" is invalid and "a1" is valid.
                NewBinLocationValid = !string.IsNullOrEmpty(_newBinLocationName) && BinLocations.All(bl => bl.Name != _newBinLocationName);
            }
        }

        private bool _newBinLocationValid;
        public bool NewBinLocationValid
        {
            get
            {
                return _newBinLocationValid;
            }
            set
            {
                SetProperty(ref _newBinLocationValid, value);
            }
        }

        private string _editBinLocationName;
        public string EditBinLocationName
        {
            get
            {
                return _editBinLocationName;
            }
            set
            {
                SetProperty(ref _editBinLocationName, value);
                // Same rule as for new names, so keeping the current name of the edited location
                // counts as invalid because that name is in the list.
                EditBinLocationValid = !string.IsNullOrEmpty(_editBinLocationName) && BinLocations.All(bl => bl.Name != _editBinLocationName);
            }
        }

        private bool _editBinLocationValid;
        public bool EditBinLocationValid
        {
            get
            {
                return _editBinLocationValid;
            }
            set
            {
                SetProperty(ref _editBinLocationValid, value);
            }
        }

        public MLBinLocationManagementViewModel()
        {
            ReloadBinLocations();
        }

        private void ReloadBinLocations()
        {
            // A full rebuild that also replaces the optimistic entries added by EditConfirmed and
            // CreateBinlocation.
            BinLocations = VanstockManager.Instance.Vanstock.BinLocations.Select(bl => new QrBinLocation
            {
                Id = bl.Id,
                Name = bl.Name
            }).ToList<IBinLocation>();

            OnPropertyChanged("BinLocations");
        }

        public void EditConfirmed(int idx, string newName)
        {
            // idx indexes BinLocations; the old name is read before it is overwritten below
            // because the request identifies the bin by name.
            MLApplication.MLInstance.MonoService.RenameBinLocation<EditBinlocationHandler>(new EditBinlocationHandler(this), VanstockManager.Instance.Vanstock.Id, BinLocations[idx].Name, newName);

            BinLocations[idx].Name = newName;
            this.OnPropertyChanged("BinLocations");
        }

        public void CreateBinlocation(string name)
        {
            MLApplication.MLInstance.MonoService.CreateBinLocation<EditBinlocationHandler>(new EditBinlocationHandler(this), VanstockManager.Instance.Vanstock.Id, name);

            // Id -1 marks the entry until the reload after the reply brings the real one.
            BinLocations.Add(new QrBinLocation { Id = -1, Name = name });
            this.OnPropertyChanged("BinLocations");
            // Clearing the name runs the setter, which sets NewBinLocationValid to false.
            NewBinLocationName = "";
        }

        class EditBinlocationHandler : MOT.Communication.IAsyncResultHandler<Object>
        {
            private readonly MLBinLocationManagementViewModel _vm;
            public EditBinlocationHandler() { }
            public EditBinlocationHandler(MLBinLocationManagementViewModel self)
            {
                _vm = self;
            }

            /// <summary>
            /// Runs whether or not the call failed; the result is not read, the vanstock is
            /// synchronized and the list rebuilt in every case.
            /// </summary>
            public void AsyncResultHandler(MRpcMessage msg, Object result, Exception exception)
            {
                MLApplication.MLInstance.MOTModel.SynchronizationManager.ForceNow(new[] { VanstockManager.Instance.GetKey() });
                _vm.ReloadBinLocations();
            }
        }
    }
}
