/*
 * Keeps one stored package box that records which returned materials are packed, next to an
 * in-memory list of returned materials that are each flagged as in or out of the box. The
 * singleton creates the box table and loads the stored row when it is constructed, and again
 * whenever the database reports it was attached. InitializeFromReturnedMaterials rebuilds the list
 * from a given set of materials and restores the flags from the stored box. The add and remove
 * methods change flags, and Save rewrites the box contents from the flagged entries and stores
 * them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Utils;
using MOT.Communication.Datatypes.Warehousing.Materials;
using MOT.DB;
using MOT.Storage;
using MOT.Storage.OM;

namespace MOT.Managers {
    public class PackageboxManager {
        private static PackageboxManager _Instance;

        public ObservableRangeCollection<ElementReturnMaterialList> ReturnMaterialsStatus { get; private set; }
        public PackageBox PackageBox { get; private set; }


        /// <summary>
        /// The first access runs the constructor, which uses MLApplication.MLInstance.DB, so the
        /// database must exist before anything touches Instance.
        /// </summary>
        public static PackageboxManager Instance {
            get {
                if (_Instance == null) {
                    _Instance = new PackageboxManager();
                }
                return _Instance;
            }
        }

        protected PackageboxManager() {
            this.InitializeDB();
            // Reruns InitializeDB when a database is attached, so its table and box row are set up
            // and loaded too.
            MLApplication.MLInstance.DB.DatabaseEventNotification += new EventHandler<DatabaseEvent>(this.OnDbNotification);
        }

        private void OnDbNotification(object sender, DatabaseEvent e) {
            if (e.EventType == DatabaseEventType.DbAttached) {
                this.InitializeDB();
            }
        }

        public void InitializeDB() {
            MLApplication.MLInstance.DB.CreateTable(typeof(PackageBox), 4);
            // The list is created before Load because Load may call CreateNewBox and then Save,
            // which reads this list. A reattach therefore starts with an empty list until
            // InitializeFromReturnedMaterials runs again.
            this.ReturnMaterialsStatus = new ObservableRangeCollection<ElementReturnMaterialList>();

            this.Load();
        }

        public void Reset() {
            MLApplication.MLInstance.DB.DeleteAll<PackageBox>();
            // Only the entries flagged as in the box leave the list; unpacked entries stay. Load
            // then finds no stored row and creates and saves a fresh box, which is empty because
            // no flagged entries remain.
            this.ReturnMaterialsStatus.RemoveAll((ElementReturnMaterialList rm) => { return rm.InBox; });

            this.Load();
        }

        private void Load() {
            MLDatabase db = MLApplication.MLInstance.DB;
            // If the table has no row, a new box is built and saved. The null checks below make
            // sure later code can iterate ElementInTheBox without null checks of its own.
            this.PackageBox = db.ExecuteQuerySingle<PackageBox>("select * from tbpackagebox");
            if (this.PackageBox == null) {
                this.CreateNewBox();
            }

            if (this.PackageBox.Val == null) {
                this.PackageBox.Val = new MPackageBoxInfo();
            }

            if (this.PackageBox.Val.ElementInTheBox == null) {
                this.PackageBox.Val.ElementInTheBox = new List<MPackageBoxElement>();
            }
        }

        protected void CreateNewBox() {
            this.PackageBox = new PackageBox();

            this.PackageBox.Val = new MPackageBoxInfo();
            // The vanstock id is copied only when a vanstock is loaded; otherwise it keeps its
            // default.
            if (VanstockStorage.Instance.Vanstock != null) {
                this.PackageBox.Val.VanstockId = VanstockStorage.Instance.Vanstock.Id;
            }

            this.PackageBox.Val.ElementInTheBox = new List<MPackageBoxElement>();
            
            this.Save();
        }

        public void Save() {
            if (this.PackageBox == null) {
                return;
            }

            MLDatabase db = MLApplication.MLInstance.DB;

            // The box contents are rebuilt from the flags each time, not patched. For example,
            // entries with ids 5, 7 and 9 where only 7 is flagged give ElementInTheBox = [7].
            IEnumerable<MPackageBoxElement> elementInBoxCollection = (from x in this.ReturnMaterialsStatus.ToList()
                                                                         where x.InBox
                                                                         select x).Select(obj => new MPackageBoxElement() { 
                                                                             ReturnedMaterialId = obj.ReturnedMaterial.Id,
                                                                             ReturnedMaterial = obj.ReturnedMaterial
                                                                         });

            this.PackageBox.Val.ElementInTheBox = new List<MPackageBoxElement>(elementInBoxCollection);

            db.Save(this.PackageBox);
            
            // Raises a change on the list after every save so bound views refresh.
            Instance.ReturnMaterialsStatus.NotifyCollectionChanged();
        }

        public virtual void RemoveReturnedMaterialFromPackage(int returnedMaterialId) {
            // Only the first entry with a matching id changes. An unknown id changes nothing and
            // skips the save.
            ElementReturnMaterialList result = (from x in this.ReturnMaterialsStatus
                                                   where x.ReturnedMaterial.Id == returnedMaterialId
                                                   select x).FirstOrDefault<ElementReturnMaterialList>();
            if (result != null) {
                result.InBox = false;
                this.Save();
            }
        }

        public virtual void AddReturnedMaterialIntoPackage(int returnedMaterialId) {
            ElementReturnMaterialList result = (from x in this.ReturnMaterialsStatus
                                                   where x.ReturnedMaterial.Id == returnedMaterialId
                                                   select x).FirstOrDefault<ElementReturnMaterialList>();
            if (result != null) {
                result.InBox = true;
                this.Save();
            }
        }

        public virtual void AddReturnedMaterialsIntoPackage(int[] returnedMaterialIds) {
            // Ids with no matching entry are ignored. Save runs even when nothing matched, for
            // example with an empty array.
            List<ElementReturnMaterialList> list = (from x in this.ReturnMaterialsStatus
                                                       where returnedMaterialIds.Contains(x.ReturnedMaterial.Id)
                                                       select x).ToList<ElementReturnMaterialList>();

            foreach (ElementReturnMaterialList current in list) {
                current.InBox = true;
            }

            this.Save();
        }

        public virtual void InitializeFromReturnedMaterials(List<MReturnedMaterial> listMaterials) {
            if (this.PackageBox == null) {
                this.CreateNewBox();
            }

            // Notifications are paused so that clearing and adding entries raise no per-item
            // events. The finally block turns them back on and raises a single Changed, even if an
            // exception occurs.
            this.ReturnMaterialsStatus.CollectionChangedActive = false;
            try {
                this.ReturnMaterialsStatus.Clear();
                if (listMaterials != null) {

                    List<int> ids = new List<int>(listMaterials.Count);
                    ids.AddRange(listMaterials.Select((MReturnedMaterial retMaterial) => { return retMaterial.MaterialMasterId; }));

                    // Master data is fetched in one batch for all ids. A material with no entry in
                    // the dictionary keeps whatever MaterialMaster it already had.
                    Dictionary<int, MaterialMaster> dictionaryMaterials = MLApplication.MLInstance.MaterialMasterManager.FindAsDictionary(ids.ToArray(), 200);

                    foreach (MReturnedMaterial current in listMaterials) {
                        ElementReturnMaterialList elem = new ElementReturnMaterialList();
                        MaterialMaster material = null;
                        dictionaryMaterials.TryGetValue(current.MaterialMasterId, out material);
                        elem.ReturnedMaterial = current;

                        if (material != null) {
                            elem.ReturnedMaterial.MaterialMaster = new MMaterialMaster(material.Value);
                        }
                        this.ReturnMaterialsStatus.Add(elem);
                    }

                    MLDatabase db = MLApplication.MLInstance.DB;

                    // Restores the packed flags by matching stored ids against the new list.
                    // Stored ids that are no longer in the list are ignored. Nothing is saved
                    // here, so those ids stay stored until the next Save drops them. If
                    // listMaterials is null, the list stays empty and this step is skipped.
                    foreach (MPackageBoxElement elem in this.PackageBox.Val.ElementInTheBox) {
                        ElementReturnMaterialList result = this.ReturnMaterialsStatus.Find(x => x.ReturnedMaterial.Id == elem.ReturnedMaterialId);
                        if (result != null) {
                            result.InBox = true;
                        }
                    }
                }
            } finally {
                this.ReturnMaterialsStatus.CollectionChangedActive = true;
                this.ReturnMaterialsStatus.Changed();
            }
        }
    }

    /// <summary>
    /// A bindable row that pairs a returned material with its packed flag. Each setter goes through
    /// SetProperty so bindings are notified of changes.
    /// </summary>
    public class ElementReturnMaterialList : BindableBase {
        private MReturnedMaterial _returnedMaterial;
        private bool _inBox;
        private string _additionalInfo;

        public ElementReturnMaterialList() {
            this._returnedMaterial = null;
        }

        public MReturnedMaterial ReturnedMaterial {
            get { return this._returnedMaterial; }
            set { SetProperty(ref this._returnedMaterial, value, "ReturnedMaterial"); }
        }

        /// <summary>
        /// This is the flag that Save filters on when it writes the box contents.
        /// </summary>
        public bool InBox {
            get { return this._inBox; }
            set { SetProperty(ref this._inBox, value, "InBox"); }
        }

        public string AdditionalInfo {
            get { return this._additionalInfo; }
            set { SetProperty(ref this._additionalInfo, value, "AdditionalInfo"); }
        }
        public String getJavaEntityClassName() {
            return "";
        }
    }
}
