/*
 * Holds one material that a task is missing: the task and material master ids, a whole-number
 * Quantity, the DeliverySl it is ordered with, a remark, an alternative description, five free
 * text slots and a nested MTaskMaterialInfo. It is a bindable bean with no logic of its own. Each
 * property reads its backing field and writes it through SetProperty of BindableBase rather than
 * by plain assignment. getJavaEntityClassName supplies the fixed class name that goes with it as
 * an IBean.
 */
using System;
using System.Collections.Generic;
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Xml;
using MOT.Communication.Datatypes.Warehousing;

namespace MOT.Communication.Datatypes.Warehousing.Materials
{
    /// <summary>
    /// Material missing for a task, ordered for delivery (DeliverySl) with a remark and free infos.
    /// </summary>
    public class MTaskMissingMaterial : BindableBase, IBean
    {
        /// <summary>
        /// Returns the same constant dotted class name for every instance; since the method is
        /// virtual, a subclass can return its own.
        /// </summary>
        public virtual string getJavaEntityClassName()
        {
            return "ch.evvirel.mlogistics.monomot.comm.datatypes.warehousing.materials.MTaskMissingMaterial";
        }

        private int _TaskId;

        public int TaskId
        {
            get => _TaskId;
            set => SetProperty(ref _TaskId, value);
        }

        private int _MaterialMasterId;

        public int MaterialMasterId
        {
            get => _MaterialMasterId;
            set => SetProperty(ref _MaterialMasterId, value);
        }

        /// <summary>
        /// An int, so only whole counts can be held; zero and negative values are not rejected
        /// here.
        /// </summary>
        private int _Quantity;

        public int Quantity
        {
            get => _Quantity;
            set => SetProperty(ref _Quantity, value);
        }

        private int _DeliverySl;

        public int DeliverySl
        {
            get => _DeliverySl;
            set => SetProperty(ref _DeliverySl, value);
        }

        private string _Remark;

        public string Remark
        {
            get => _Remark;
            set => SetProperty(ref _Remark, value);
        }

        private string _AltDescription;

        public string AltDescription
        {
            get => _AltDescription;
            set => SetProperty(ref _AltDescription, value);
        }

        private string _AddInfo1;

        public string AddInfo1
        {
            get => _AddInfo1;
            set => SetProperty(ref _AddInfo1, value);
        }

        private string _AddInfo2;

        public string AddInfo2
        {
            get => _AddInfo2;
            set => SetProperty(ref _AddInfo2, value);
        }

        private string _AddInfo3;

        public string AddInfo3
        {
            get => _AddInfo3;
            set => SetProperty(ref _AddInfo3, value);
        }

        private string _AddInfo4;

        public string AddInfo4
        {
            get => _AddInfo4;
            set => SetProperty(ref _AddInfo4, value);
        }

        private string _AddInfo5;

        public string AddInfo5
        {
            get => _AddInfo5;
            set => SetProperty(ref _AddInfo5, value);
        }

        /// <summary>
        /// Null until set. Assigning a new object swaps the reference through SetProperty, but
        /// changes made inside the MTaskMaterialInfo itself do not pass through this setter.
        /// </summary>
        private MTaskMaterialInfo _Info;

        public MTaskMaterialInfo Info
        {
            get => _Info;
            set => SetProperty(ref _Info, value);
        }
    }
}
