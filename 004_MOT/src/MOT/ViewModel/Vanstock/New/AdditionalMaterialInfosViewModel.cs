/*
 * Carries the data for the additional-information page: a material master and, when the page is
 * opened from a stock, that stock's comment as OrderInfo. It exposes no menu commands.
 */
using EvviRel.AppBase.X;
using MOT.Communication.Datatypes.Warehousing;
using MOT.Communication.Datatypes.Warehousing.Materials;
using MOT.Sql.warehousing;
using MOT.Storage.OM;

namespace MOT.ViewModel.Vanstock.New
{
    public class AdditionalMaterialInfosViewModel : XViewModel
    {
        public static readonly string STACKMARK = "/logistics/new/AdditionalMaterialInfo.html";

        public string OrderInfo { get; private set; }

        public IMaterialMaster MaterialMaster { get; private set; }
        
        /// <summary>
        /// Chains to the material-master constructor first and then sets OrderInfo, the only path
        /// that fills it.
        /// </summary>
        public AdditionalMaterialInfosViewModel(IStock stock) : this(stock.MaterialMaster)
        {
            OrderInfo = stock.Comment;
        }

        public AdditionalMaterialInfosViewModel(IMaterialMaster materialMaster)
        {
            MaterialMaster = materialMaster;
        }

        protected AdditionalMaterialInfosViewModel(MaterialMaster m)
        {
            // Unwraps the contained Value rather than storing the wrapper itself.
            MaterialMaster = m.Value;
        }

        public override void AssignMenuCommands(XScreen xcs)
        {
        }
    }
}
