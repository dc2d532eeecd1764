/*
 * MUsedMaterialInfo holds price and handling details for a used material. It can be built empty,
 * or from an MUsedMaterial, in which case FinalPrice is looked up in the material master.
 * ToMUsedMaterialInfo produces an independent copy of the four values.
 */
using EvviRel.AppBase.Xml;
using System;
using EvviRel.AppBase.Model;
using MOT.Storage.OM;

namespace MOT.Communication.Datatypes.Warehousing.Materials
{
    public class MUsedMaterialInfo : BindableBase, IBean
    {
        private bool? _CheckMaterial;
        private decimal? _FinalPrice;
        private decimal? _FinalPriceNet;
        private bool _PrintWhenReturn;


        public MUsedMaterialInfo() { }
        /// <summary>
        /// Needs a non-null mum and an initialized MLApplication.MLInstance. If no master entry
        /// matches, every price stays null; CheckMaterial and FinalPriceNet are never set here.
        /// </summary>
        public MUsedMaterialInfo(MUsedMaterial mum)
        {
            var m = MLApplication.MLInstance.MaterialMasterManager.FindByMaterialId(mum.MaterialMasterId);
            if (m != null)
            {
                FinalPrice = m.UnitPrice;
            }
        }

        /// <summary>
        /// Returns a new instance carrying the same four values. All of them are value types, so
        /// changing the copy leaves this object untouched.
        /// </summary>
        public MUsedMaterialInfo ToMUsedMaterialInfo()
        {
            return new MUsedMaterialInfo() { CheckMaterial = _CheckMaterial, FinalPrice = _FinalPrice, FinalPriceNet = FinalPriceNet, PrintWhenReturn = _PrintWhenReturn };
        }

        public virtual String getJavaEntityClassName()
        {
			return "ch.evvirel.mlogistics.monomot.comm.datatypes.warehousing.materials.MUsedMaterialInfo";
        }

        public bool? CheckMaterial { get { return _CheckMaterial; } set { SetProperty(ref _CheckMaterial, value); } }
        public decimal? FinalPrice { get { return _FinalPrice; } set { SetProperty(ref _FinalPrice, value); } }
        public decimal? FinalPriceNet { get { return _FinalPriceNet; } set { SetProperty(ref _FinalPriceNet, value); } }
        public bool PrintWhenReturn { get { return _PrintWhenReturn; } set { SetProperty(ref _PrintWhenReturn, value); } }
    }
}
