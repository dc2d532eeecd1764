/*
 * Holds the results of a search for a material's inventory on other vans, together with the
 * material key that was searched, for display on a results screen. The constructor copies the
 * given results into the view model's own list. No menu commands are added beyond those of the
 * base.
 */
using EvviRel.AppBase.X;
using MOT.Communication;
using EvveTra.Communication.Datatypes.Warehousing;
using System.Collections.Generic;

namespace LordaTia.ViewModel.CustomFeatures
{
    public class LordaTiaarchInventoryOnOtherVansResultViewModel : XViewModel
    {
        public new const string Stackmark = "LordaTiaarchInventoryOnOtherVansResultViewModel";

        private List<MInventoryOtherVansSearchResult> _listInvs = new List<MInventoryOtherVansSearchResult>();

        public List<MInventoryOtherVansSearchResult> ListInvs
        {
            get => _listInvs;
            set => SetProperty(ref _listInvs, value);
        }

        private string _originalMaterialKeySearch;
        public string OriginalMaterialKeySearch
        {
            get => _originalMaterialKeySearch;
            set => SetProperty(ref _originalMaterialKeySearch, value);
        }

        public LordaTiaarchInventoryOnOtherVansResultViewModel(string materialKey, List<MInventoryOtherVansSearchResult> inventoryOnOtherVan)
        {
            // AddRange copies the entries, so adding to or removing from the caller's list
            // afterwards does not change ListInvs.
            _listInvs.AddRange(inventoryOnOtherVan);
            OriginalMaterialKeySearch = materialKey;
        }


        #region context meni

        public override void AssignMenuCommands(XScreen xcs)
        {
            base.AssignMenuCommands(xcs);
        }

        #endregion
    }
}
