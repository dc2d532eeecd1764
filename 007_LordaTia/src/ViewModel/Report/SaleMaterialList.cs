/*
 * Bindable holder of sale material lines; the constructor starts it with an empty collection, so
 * ListMaterials is not null until reassigned.
 */
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Utils;

namespace LordaTia.ViewModel.Report
{
    public class SaleMaterialList : BindableBase
    {
        private ObservableRangeCollection<SaleMaterial> _listMaterials;

        public ObservableRangeCollection<SaleMaterial> ListMaterials
        {
            get => _listMaterials;
            set => SetProperty(ref _listMaterials, value, nameof(ListMaterials));
        }

        public SaleMaterialList()
        {
            ListMaterials = new ObservableRangeCollection<SaleMaterial>();
        }
    }
}
