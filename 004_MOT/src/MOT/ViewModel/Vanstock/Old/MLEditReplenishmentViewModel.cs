/*
 * Holds the form state of a replenishment entry: material, minimum and maximum stock, active flag
 * and default bin location. The Confirm command validates the fields and only raises Confirmed;
 * saving is left to whoever subscribes, which reads the properties. BinLocationsList is taken from
 * the stored vanstock with a "No BinLocation" entry of Id -1 at the top. The entry constructor
 * fills the fields from an existing entry.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using EvviRel.AppBase;
using EvviRel.AppBase.Gui;
using EvviRel.AppBase.Gui.Command;
using EvviRel.AppBase.X;
using MOT.Communication.Datatypes.Warehousing;
using MOT.Sql.warehousing;
using MOT.Storage;
using MOT.Storage.OM;

namespace MOT.ViewModel.Vanstock.Old
{
    public class MLEditReplenishmentViewModel : XViewModel
    {
        /// <summary>
        /// Raised only when validation passes; the sender is this view model.
        /// </summary>
        public event EventHandler Confirmed;
        private int _materialId;
        private MaterialMaster _materialMaster;
        private int _minStock;
        private int _maxStock;
        private bool _active;
        private string _defaultBinLocationName;

        private readonly MMenuCommand _okCmd;

        private IBinLocation _selectedBinLocation;
        public IBinLocation SelectedBinLocation
        {
            get
            {
                return _selectedBinLocation;
            }
            set
            {
                SetProperty(ref _selectedBinLocation, value);
            }
        }

        public List<IBinLocation> BinLocationsList { get; set; }

        public MLEditReplenishmentViewModel()
        {
            // -1 means no material chosen, which validation rejects.
            _materialId = -1;
            _materialMaster = null;

            var okHnd = new MEventHandler()
            {
                OnEventPre = ev =>
                {
                    // Accepts only a chosen material, both limits above zero and min not above
                    // max: min 5, max 5 passes, min 0 or min 6 with max 5 is rejected.
                    if (_materialId == -1
                        || _minStock > _maxStock
                        || _maxStock <= 0
                        || _minStock <= 0)
                    {

                        var caption = MApplication.Translate("EditReplenishmentView_InvalidFormTitle", "Invalid data");
                        var message = MApplication.Translate("EditReplenishmentView_InvalidFormMessage", "Entries are not correct");
                        MLApplication.MLInstance.ShowMessage(caption, message, MessageType.Warn);
                        return EventResult.Canceled();
                    }

                     if (Confirmed != null)
                    {
                        Confirmed(this, null);
                    }

                     
                    // Canceled also on success, so the command does nothing beyond raising
                    // Confirmed.
                    return EventResult.Canceled();
                }
            };

            _okCmd = new MMenuCommand(MApplication.GuiTranslate("EditReplenishmentView_Confirm", "Confirm"))
            {
                OnEvent = okHnd,
                Visible = true
            };
            BinLocationsList = new List<IBinLocation>(VanstockStorage.Instance.Vanstock.BinLocations);
            // The placeholder at index 0 lets the user choose no bin; its Id is -1.
            BinLocationsList.Insert(0, new BinLocation { Id = -1, Name = MApplication.Translate("EditReplenishmentList_NoBinLoc", "No BinLocation") });
        }

        public MLEditReplenishmentViewModel(IReplenishmentEntry entry)
            : this()
        {
            // this() runs first, so BinLocationsList exists before the Find below.
            _materialId = entry.MaterialMasterId;
            _materialMaster = MLApplication.MLInstance.MaterialMasterManager.FindByMaterialId(_materialId);
            _minStock = entry.MinStock;
            _maxStock = entry.MaxStock;
            _active = entry.Active;
            _defaultBinLocationName = entry.DefaultBinLocName;
            // Matched by name; with no match SelectedBinLocation stays null.
            SelectedBinLocation = BinLocationsList.Find(el => el.Name == entry.DefaultBinLocName);
        }

        public int? SelectedBinLocationId
        {
            get
            {
                // Null when nothing is selected; the placeholder gives -1.
                return _selectedBinLocation?.Id;
            }
            set
            {
                // A null or unknown id clears the selection.
                SelectedBinLocation = BinLocationsList.FirstOrDefault(bl => bl.Id == value);
            }
        }

        public int MaterialId
        {
            get
            {
                return _materialId;
            }
            set
            {
                // The material is looked up only when the id changes; MaterialText is raised in
                // both cases.
                if (_materialId != value)
                {
                    _materialMaster = MLApplication.MLInstance.MaterialMasterManager.FindByMaterialId(value);
                }
                SetProperty(ref _materialId, value);
                OnPropertyChanged("MaterialText");
            }
        }

        public string MaterialText
        {
            get
            {
                if (_materialMaster == null)
                {
                    // Shown when no material master was found, including for id -1.
                    return "--";
                }

                return string.Format("{0} - {1}", _materialMaster.MaterialKey, _materialMaster.Description);
            }
        }

        public int MinStock
        {
            get
            {
                return _minStock;
            }
            set
            {
                SetProperty(ref _minStock, value);
            }
        }

        public int MaxStock
        {
            get
            {
                return _maxStock;
            }
            set
            {
                SetProperty(ref _maxStock, value);
            }
        }

        public bool Active
        {
            get
            {
                return _active;
            }
            set
            {
                SetProperty(ref _active, value);
            }
        }

        public override void AssignMenuCommands(XScreen xcs)
        {
            xcs.AddMenuElement(_okCmd);
        }
    }
}
