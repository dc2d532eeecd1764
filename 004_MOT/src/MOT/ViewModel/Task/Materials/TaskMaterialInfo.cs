/*
 * Tracks one material on a task: the used, returned and missing quantities from the current visit,
 * plus totals carried over from previous visits, and turns them into a translated summary held in
 * DisplayMessage. Each add method appends to a private list that is exposed only through a cached
 * read-only wrapper. It then calls Update to rebuild the message and raises change notifications.
 * A Quantity change on any used entry stored through AddUsed or Assign also reaches Update through
 * OnUMPropChanged. The previous-visit methods keep their own counters and lists, and they
 * overwrite DisplayMessage with a different format through FillDisplayMessage.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;

using Task = System.Threading.Tasks.Task;
using MOT.Storage.OM;
using MOT.Communication.Datatypes.Warehousing.Materials;
using EvviRel.AppBase.Model;
using EvviRel.AppBase;
using MOT.ViewModel.Task.Materials.Revisited;
using Log = EvviRel.AppBase.Log;

namespace MOT.ViewModel.Task.Materials
{
    public class TaskMaterialInfo : BindableBase
    {
        #region Props
        private bool _currentVisit = true;
        public bool CurrentVisit
        {
            get { return _currentVisit; }
            set
            {
                SetProperty(ref this._currentVisit, value);
            }
        }

        /// <summary>
        /// Copies another instance's state. The message and required count are taken as they are.
        /// Each list entry is rebuilt through its copy constructor, so the two instances do not
        /// hold the same entry objects. Every copied used entry is subscribed, so later quantity
        /// edits refresh this message. Update is not called, so DisplayMessage keeps the source's
        /// text, and the previous-visit lists and counters are not copied.
        /// </summary>
        public virtual void Assign(TaskMaterialInfo tmi)
        {
            this._displayMessage = tmi._displayMessage;

            this._requiredCount = tmi._requiredCount;

            this._missingList = tmi._missingList.Select(m => new TaskMissingMaterial(m)).ToList();
            this._returnedList = tmi._returnedList.Select(r => new ReturnedMaterial(r)).ToList();
            this._usedList = tmi._usedList.Select(u => new UsedMaterial(u)).ToList();

            foreach (var it in this._usedList)
            {
                it.PropertyChanged += OnUMPropChanged;
            }

            this.MaterialMaster = tmi.MaterialMaster;
        }

        public MaterialMaster MaterialMaster { get; set; }

        private int _requiredCount;
        /// <summary>
        /// Every set rebuilds the message, because a positive required count appears in it as the
        /// "of N" part.
        /// </summary>
        public int RequiredCount
        {
            get { return _requiredCount; }
            set
            {
                SetProperty(ref this._requiredCount, value);
                Update();
            }
        }

        private List<UsedMaterial> _usedList = new List<UsedMaterial>();
        private ReadOnlyCollection<UsedMaterial> _usedReadOnly;
        /// <summary>
        /// The wrapper is made on first read and then reused; it is a view over the private list,
        /// so entries added later through AddUsed appear in it.
        /// </summary>
        public ReadOnlyCollection<UsedMaterial> UsedList => _usedReadOnly ?? (_usedReadOnly = new ReadOnlyCollection<UsedMaterial>(this._usedList));

        private List<ReturnedMaterial> _returnedList = new List<ReturnedMaterial>();
        private ReadOnlyCollection<ReturnedMaterial> _returnedReadOnly;
        public ReadOnlyCollection<ReturnedMaterial> ReturnedList => _returnedReadOnly ?? (_returnedReadOnly = new ReadOnlyCollection<ReturnedMaterial>(this._returnedList));

        private List<TaskMissingMaterial> _missingList = new List<TaskMissingMaterial>();
        private ReadOnlyCollection<TaskMissingMaterial> _missingReadOnly;
        public ReadOnlyCollection<TaskMissingMaterial> MissingList => _missingReadOnly ?? (_missingReadOnly = new ReadOnlyCollection<TaskMissingMaterial>(this._missingList));

        /// <summary>
        /// A change notification for this value is raised only by AddMissing.
        /// </summary>
        public bool MissingVisible => MissingList.Any();

        public IMaterialPosition Position { get; set; }

        /// <summary>
        /// Duplicate test for serial-managed used entries: same bin, same storage location and same
        /// serial number; a subclass can override it to change what AddUsed rejects.
        /// </summary>
        protected virtual bool FindUsedMatCondition(UsedMaterial u, UsedMaterial um)
        {
            return u.BinLocationId == um.BinLocationId && u.StorageLocationId == um.StorageLocationId && u.SerialNumber == um.SerialNumber;
        }

        /// <summary>
        /// Materials without serial numbers merge into an entry at the same bin and storage
        /// location unless dontMergeQty is set. For example, an existing 3 plus an incoming 2
        /// leaves one entry of 5, and the incoming object is not stored. Serial-managed materials
        /// are never merged, and a duplicate throws ArgumentException. Because SingleOrDefault is
        /// used, two entries that already share a location make a later lookup throw
        /// InvalidOperationException.
        /// </summary>
        public void AddUsed(UsedMaterial um, bool dontMergeQty = false)
        {
            Log.Logger.info($"{this}.AddUsed(UsedMaterial um.Id:{um.Id}, bool dontMergeQty: {dontMergeQty})");

            UsedMaterial existing = null;

            if (!um.MaterialMaster.SerialNumberManaged) // mash qty
            {
                existing = dontMergeQty ? null : this._usedList.SingleOrDefault(u => u.BinLocationId == um.BinLocationId && u.StorageLocationId == um.StorageLocationId);
            }
            else
            {
                if (this._usedList.SingleOrDefault(u => FindUsedMatCondition(u, um)) != null)
                {
                    throw new ArgumentException("Used material with the same Serial Nr has been already added!!");
                }
            }

            if (existing == null)
            {
                this._usedList.Add(um);
                // Only a newly stored entry is subscribed, so later edits to its Quantity refresh
                // the message.
                um.PropertyChanged += OnUMPropChanged;
            }
            else
            {
                existing.Quantity = existing.Quantity + um.Quantity;
            }

            Update();
            // The wrapper reference does not change when the list grows, so binding targets are
            // told explicitly that its contents changed.
            OnPropertyChanged("UsedList");
        }

        /// <summary>
        /// Returned entries are not subscribed, so editing their quantity after adding does not
        /// refresh the message.
        /// </summary>
        public void AddReturned(ReturnedMaterial rm)
        {
            this._returnedList.Add(rm);
            Update();
            OnPropertyChanged("ReturnedList");
        }

        public void AddMissing(TaskMissingMaterial mm)
        {
            this._missingList.Add(mm);
            Update();
            OnPropertyChanged("MissingList");
            OnPropertyChanged("MissingVisible");
        }

        /// <summary>
        /// Drops entries with zero or negative quantity from all three lists; it does not call
        /// Update or raise any notification.
        /// </summary>
        public void RemoveNonValid()
        {
            this._usedList.RemoveAll(um => um.Quantity <= 0);
            this._returnedList.RemoveAll(um => um.Quantity <= 0);
            this._missingList.RemoveAll(mm => mm.Quantity <= 0);
        }

        private void OnUMPropChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Quantity")
            {
                Update();
            }
        }

        /// <summary>
        /// Each total is a sum of quantities, so entries of 3 and 4 give 7, and an empty list gives
        /// 0.
        /// </summary>
        public int UsedCount => this._usedList?.Sum(um => um.Quantity) ?? 0;

        public int ReturnedCount => this._returnedList?.Sum(rm => rm.Quantity) ?? 0;

        public int MissingCount => this._missingList?.Sum(mm => mm.Quantity) ?? 0;

        private string _displayMessage = "";
        public string DisplayMessage
        {
            get
            {
                return _displayMessage;
            }

            set
            {
                SetProperty(ref this._displayMessage, value);
            }
        }

        /// <summary>
        /// Builds the returned part and the missing part, each only when positive and each followed
        /// by a comma, and then the used part. The used part adds the unit when MaterialMaster is
        /// set and " of N" when RequiredCount is positive. With the fallback words, 1 returned,
        /// nothing missing and 4 used of 6 in unit PC gives "(1 returned, 4 PC of 6 used)".
        /// </summary>
        protected virtual void Update()
        {
            string t_usedText = MApplication.Translate("TaskMaterialInfo_Used","used");
            string t_missingText = MApplication.Translate("TaskMaterialInfo_Missing","ordered");
            string t_returnedText = MApplication.Translate("TaskMaterialInfo_Returned","returned");
            string t_of = MApplication.Translate("TaskMaterialInfo_Of","of");

            var usedCount = $"{UsedCount}";
            if(this.MaterialMaster != null)
            {
                usedCount = $"{UsedCount} {this.MaterialMaster.Value.UnitOfMeasure}";
            }

            var usedRequired = RequiredCount > 0 ? $" {t_of} {RequiredCount}" : "";
            var usedPart = $"{usedCount}{usedRequired} {t_usedText}";

            var returnedPart = ReturnedCount > 0 ? $"{ReturnedCount} {t_returnedText}, " : "";
            var missingPart = MissingCount > 0 ? $"{MissingCount} {t_missingText}, " : "";

            var msg = $"({returnedPart}{missingPart}{usedPart})";
            DisplayMessage = msg;
        }
        #endregion

        #region Visits Revisited Used & Returned Material Section

        /// <summary>
        /// Running totals of the quantities passed to AddPreviousMaterial; they grow on every call,
        /// including calls whose entry is merged into an existing one.
        /// </summary>
        public int PreviousUsedCounter { get; set; }
        public int PreviousReturnedCounter { get; set; }

        public enum PreviousMaterialType
        {
            Used,
            Missing,
            Returned,
        }

        /// <summary>
        /// Stores a material from an earlier visit in UsedMatPrevious or ReturnedMatPrevious.
        /// Missing throws NotImplementedException before any counter changes. An entry merges into
        /// one with the same MaterialId only when the material is tracked by neither serial number,
        /// batch nor split value; otherwise each call adds a separate entry. For example, used 2
        /// and then used 3 of a plain material leave one entry of 5 and a counter of 5.
        /// </summary>
        public void AddPreviousMaterial(UsedMaterialPrevioudVisit um, PreviousMaterialType previousMatType)
        {
            List<UsedMaterialPrevioudVisit> list;

            switch (previousMatType)
            {
                case PreviousMaterialType.Used:
                    list = UsedMatPrevious;
                    PreviousUsedCounter += um.Quantity;
                    break;
                case PreviousMaterialType.Returned:
                    list = ReturnedMatPrevious;
                    PreviousReturnedCounter += um.Quantity;
                    break;
                default:
                    throw new NotImplementedException(previousMatType.ToString());
            }

            var material = list.FirstOrDefault(it => it.MaterialId == um.MaterialId);
            if (material == null)
            {
                list.Add(um);
            }
            else if (MaterialMaster.SerialNumberManaged || (MaterialMaster.Value != null && (MaterialMaster.Value.BatchNrManaged || MaterialMaster.Value.SplitValueManaged)))
            {
                list.Add(um);
            }
            else
            {
                material.Quantity += um.Quantity;
            }

            // This replaces whatever Update last wrote with the previous-visit format.
            FillDisplayMessage(previousMatType);
        }


        /// <summary>
        /// For Used, it shows previous plus current used totals with the unit, followed by the
        /// required count when positive. For Returned, it shows the returned total, preceded by the
        /// previous used total and a line break when that total is positive. For example, 5 used
        /// and 2 returned in PC give "(5 PC used \n 2 PC returned)".
        /// </summary>
        private void FillDisplayMessage(PreviousMaterialType previousMatType)
        {
            switch (previousMatType)
            {
                case PreviousMaterialType.Used:

                    string usedRequired = RequiredCount > 0 ? $"({MApplication.Translate("TaskMaterialInfo_Of","of")}) {RequiredCount}" : "";
                    DisplayMessage = $"({PreviousUsedCounter + UsedCount} {MaterialMaster.Value.UnitOfMeasure} {MApplication.Translate("TaskMaterialInfo_Used","used")}" +
                        $"{usedRequired})";
                    break;

                case PreviousMaterialType.Returned:
                    string newLine = "\n";
                    string returned = PreviousUsedCounter > 0 ? $"({PreviousUsedCounter} {MaterialMaster.Value.UnitOfMeasure} {MApplication.Translate("TaskMaterialInfo_Used","used")} {newLine} " +
                                                                $"{PreviousReturnedCounter} {MaterialMaster.Value.UnitOfMeasure} {MApplication.Translate("TaskMaterialInfo_Returned","returned")})"
                                                              : $"({PreviousReturnedCounter} {MaterialMaster.Value.UnitOfMeasure} {MApplication.Translate("TaskMaterialInfo_Returned","returned")})";

                    DisplayMessage = returned;
                    break;
            }
        }

        /// <summary>
        /// Filled by AddPreviousMaterial, which appends to or merges into them; Assign does not
        /// copy them.
        /// </summary>
        public List<UsedMaterialPrevioudVisit> UsedMatPrevious = new List<UsedMaterialPrevioudVisit>();
        public List<UsedMaterialPrevioudVisit> ReturnedMatPrevious = new List<UsedMaterialPrevioudVisit>();
        #endregion
    }
}
