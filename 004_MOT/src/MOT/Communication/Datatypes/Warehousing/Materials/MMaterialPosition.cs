using System;
using System.Collections.Generic;
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Xml;

namespace MOT.Communication.Datatypes.Warehousing.Materials
{
    /// <summary>
    /// The position of a material in a delivery or demand line: whether the piece is defective.
    /// </summary>
    public class MMaterialPosition : BindableBase, IBean, IMaterialPosition
    {
        public virtual string getJavaEntityClassName()
        {
            return "ch.evvirel.mlogistics.monomot.comm.datatypes.warehousing.materials.MMaterialPosition";
        }

        private bool _Defective;

        public bool Defective
        {
            get => _Defective;
            set => SetProperty(ref _Defective, value);
        }
    }
}
