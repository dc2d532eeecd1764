/*
 * Describes one package box: its barcode, the int id of the vanstock it comes from, and the list
 * of elements packed in it, each written through SetProperty.
 */
using System;
using System.Collections.Generic;
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Xml;

namespace MOT.Communication.Datatypes.Warehousing.Materials
{
    /// <summary>
    /// A box of returned materials sent from a vanstock, identified by its barcode.
    /// </summary>
    public class MPackageBoxInfo : BindableBase, IBean
    {
        public virtual string getJavaEntityClassName()
        {
            return "ch.evvirel.mlogistics.monomot.comm.datatypes.warehousing.materials.MPackageBoxInfo";
        }

        private string _Barcode;

        public string Barcode
        {
            get => _Barcode;
            set => SetProperty(ref _Barcode, value);
        }

        private int _VanstockId;

        public int VanstockId
        {
            get => _VanstockId;
            set => SetProperty(ref _VanstockId, value);
        }

        /// <summary>
        /// Null until a list is assigned. Adding or removing items goes past the setter, which runs
        /// only when a new list is assigned.
        /// </summary>
        private List<MPackageBoxElement> _ElementInTheBox;

        public List<MPackageBoxElement> ElementInTheBox
        {
            get => _ElementInTheBox;
            set => SetProperty(ref _ElementInTheBox, value);
        }
    }
}
