/*
 * Links one package box entry to a returned material, both by its int id and by the full
 * MReturnedMaterial object.
 */
using System;
using System.Collections.Generic;
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Xml;

namespace MOT.Communication.Datatypes.Warehousing.Materials
{
    /// <summary>
    /// A returned material put in a package box.
    /// </summary>
    public class MPackageBoxElement : BindableBase, IBean
    {
        public virtual string getJavaEntityClassName()
        {
            return "ch.evvirel.mlogistics.monomot.comm.datatypes.warehousing.materials.MPackageBoxElement";
        }

        private int _ReturnedMaterialId;

        public int ReturnedMaterialId
        {
            get => _ReturnedMaterialId;
            set => SetProperty(ref _ReturnedMaterialId, value);
        }

        /// <summary>
        /// Held next to ReturnedMaterialId but not tied to it: setting either one leaves the other
        /// unchanged, so a sender has to keep the two consistent.
        /// </summary>
        private MReturnedMaterial _ReturnedMaterial;

        public MReturnedMaterial ReturnedMaterial
        {
            get => _ReturnedMaterial;
            set => SetProperty(ref _ReturnedMaterial, value);
        }
    }
}
