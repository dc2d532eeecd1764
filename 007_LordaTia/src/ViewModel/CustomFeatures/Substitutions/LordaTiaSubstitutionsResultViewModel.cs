/*
 * Presents substitution candidates for an original material, grouped under the parent material
 * each candidate belongs to, and lets the user confirm one. The constructor groups the
 * single-substitution results by parent id and key into SubstitutionHierarchy entries, keeps the
 * multi-substitution list, and creates an Ok menu command only when the screen is selectable. The
 * view calls SelectMaterial with a material id. Pressing Ok then raises the substitution-confirmed
 * event with that material, or shows an error when nothing is selected. KitEnabled needs both the
 * multi-substitution grant and the caller's flag.
 */
using ch.evvirel.mlogistics.core;
using EvviRel.AppBase;
using EvviRel.AppBase.Gui;
using EvviRel.AppBase.Gui.Command;
using EvviRel.AppBase.X;
using MOT;
using MOT.Communication.Datatypes.Warehousing;
using MOT.Storage.OM;
using MOT.ViewModel;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using EvveTra.Sql.SE;
using LordaTia.Model;
using QrMultiSubstitution = EvveTra.Sql.SE.QrMultiSubstitution;

namespace LordaTia.ViewModel.CustomFeatures.Substitutions
{
    public class LordaTiaSubstitutionsResultViewModel : SubstitutionsResultViewModel
    {
        /// <summary>
        /// Maps one parent's search results to MaterialMaster objects. Vanstock availability is
        /// copied both onto the master and onto its Value, while central and local warehouse
        /// availability go only onto Value.
        /// </summary>
        public class SubstitutionHierarchy
        {
            public SubstitutionHierarchy(int parentId, string materialKey, IEnumerable<MSubstitutionSearchResult> materialIds)
            {
                this.ParentMaterial = new MaterialMaster() { Id = parentId, MaterialKey = materialKey  };

                // Select is deferred, so each enumeration of Materials builds new MaterialMaster
                // objects and parses the prices again. SelectMaterial therefore gets a fresh
                // object, not one the view already holds.
                this.Materials = materialIds.Select(mat =>
                {
                    MaterialMaster result = new MaterialMaster();
                    result.Id = mat.MaterialId;
                    result.MaterialKey = mat.MaterialKey;
                    result.VanstockAvailable = mat.VanstockAvailable;
                    result.Description = mat.MaterialDescription;
                    result.Managed = mat.Managed;
                    result.Value = new MOT.Communication.Datatypes.Warehousing.Materials.MMaterialMaster();
                    result.Value.CentralWhAvailable = mat.CentralWhAvailable;
                    result.Value.LocalWhAvailable = mat.LocalWhAvailable;
                    result.Value.VanstockAvailable = mat.VanstockAvailable;
                    // With the invariant culture, "12.50" parses to 12.50 whatever the device
                    // culture is. A price not in that form throws when Materials is enumerated,
                    // not in this constructor.
                    result.Value.Unitprice = decimal.Parse(mat.UnitPrice, CultureInfo.InvariantCulture);
                    return result;
                });
            }

            public MaterialMaster ParentMaterial { get; private set; }
            public IEnumerable<MaterialMaster> Materials { get; private set; }

        }

        public event System.EventHandler<MultiSubstitutionResultEventArgs> KitSelected;

        private MaterialMaster _original;
        public MaterialMaster Original { get => _original; set => SetProperty(ref _original, value); }
        private List<SubstitutionHierarchy> _substitutionMaterials;
        private List<QrMultiSubstitution> _multiSubstitutionMaterials;
        public List<SubstitutionHierarchy> SubstitutionMaterials { get => _substitutionMaterials; set => SetProperty(ref _substitutionMaterials, value); }

        private readonly MMenuCommand _okCmd;
        private MaterialMaster _selectedMaterial;

        private bool _insertQuantity;
        public bool InsertQuantity
        {
            get => _insertQuantity;
            set => SetProperty(ref _insertQuantity, value);
        }
        
        private bool _isKitSelected;

        /// <summary>
        /// Set once in the constructor from the grant and the caller's flag.
        /// </summary>
        public bool KitEnabled { get; }

        public LordaTiaSubstitutionsResultViewModel(MaterialMaster origin, List<MSubstitutionSearchResult> singleResult, List<QrMultiSubstitution> multiResult, bool selectable, bool kitEnabled)
        {
            if(selectable)
            {
                // When selectable is false, _okCmd stays null and AssignMenuCommands adds no Ok
                // button.
                _okCmd = new MMenuCommand(MApplication.GuiTranslate("Ok", "Ok"));
                _okCmd.OnEvent.OnEventPost = OnOkPressed;
            }
           
            _original = origin;

            _substitutionMaterials = new List<SubstitutionHierarchy>();
            // The anonymous key compares both fields, so one parent id under two keys makes two
            // groups. Groups keep the order in which each parent first appears in singleResult.
            foreach (var grp in singleResult.GroupBy(s => new { Id = s.ParentMaterialId, Key = s.ParentKey }))
            {
                _substitutionMaterials.Add(new SubstitutionHierarchy(grp.Key.Id, grp.Key.Key, grp));
            }

            _multiSubstitutionMaterials = multiResult;
            // Both must hold: the multi-substitution grant and the caller's kitEnabled.
            this.KitEnabled = WCUserGrantsSE.hasGrant("MonoMOT.WC_ENABLE_MULTI_SUBSTITUTION", false) && kitEnabled;
        }

        private void OnOkPressed(MEvent ev, EventResult result)
        {
            if(_selectedMaterial == null)
            {
                MLApplication.MLInstance.ShowMessage(MApplication.Translate("Error", "Error"), MApplication.Translate("LordaTiaSubstitutionsResultView_SelectMaterial", "Please, select a material first."));
                return;
            }
            // The event carries the material picked through SelectMaterial.
            _onSubstitutionConfirmed.Raise(this, new SubstitutionResultEventArgs() { SelectedMaterial = _selectedMaterial }, false);
        }

        public void SelectMaterial(int matId)
        {
            // FirstOrDefault takes the first match if the same material id sits under two parents. An unknown id
            // clears the selection, and Ok then asks the user to pick one.
            _selectedMaterial = SubstitutionMaterials.SelectMany(s => s.Materials).FirstOrDefault(master => master.Id == matId);
        }

        public override void AssignMenuCommands(XScreen xcs)
        {
            // Null when the screen was built as not selectable.
            if (_okCmd != null)
            {
                xcs.AddMenuElement(_okCmd);
            }
        }
    }
}
