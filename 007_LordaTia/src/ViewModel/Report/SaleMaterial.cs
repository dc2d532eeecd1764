/*
 * One material line of a sale: the material master record, quantity, discount, final price and the
 * bin location's name and id. Every property goes through SetProperty, so bound views hear of each
 * change.
 */
using EvviRel.AppBase.Model;
using MOT.Storage.OM;

namespace LordaTia.ViewModel.Report
{
    public class SaleMaterial : BindableBase
    {
        private MaterialMaster _materialMaster;
        private int _quantity;
        private decimal _discount;
        /// <summary>
        /// Stored as given; nothing here derives it from quantity or discount, so it changes only
        /// when assigned.
        /// </summary>
        private decimal _finalPrice;

        /// <summary>
        /// Bin location name and id are separate fields and are not kept in step here.
        /// </summary>
        private string _binLocationName;

        private int _binLocationId;

        public MaterialMaster MaterialMaster
        {
            get => _materialMaster;
            set => SetProperty(ref _materialMaster, value, nameof(MaterialMaster));
        }

        public int Quantity
        {
            get => _quantity;
            set => SetProperty(ref _quantity, value, nameof(Quantity));
        }

        public decimal Discount
        {
            get => _discount;
            set => SetProperty(ref _discount, value, nameof(Discount));
        }

        public decimal FinalPrice
        {
            get => _finalPrice;
            set => SetProperty(ref _finalPrice, value, nameof(FinalPrice));
        }

        public string BinLocationName
        {
            get => _binLocationName;
            set => SetProperty(ref _binLocationName, value, nameof(BinLocationName));
        }

        public int BinLocationId
        {
            get => _binLocationId;
            set => SetProperty(ref _binLocationId, value, nameof(BinLocationId));
        }
    }
}
