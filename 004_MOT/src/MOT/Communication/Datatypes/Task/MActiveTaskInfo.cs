/*
 * Groups a task id with a decision node, a list of MLOVGroup entries and a map from
 * MSatusTransactionNetworkInfo to MNetwork. Each setter hands its field and name to SetProperty,
 * and getJavaEntityClassName gives a fixed dotted class name.
 */
using EvviRel.AppBase.Model;
using MOT.Communication.Datatypes.Networks;
using MOT.Communication.Datatypes.Decision;
using MOT.Communication.Datatypes.Lov;
using MOT.Communication.Datatypes.Transactionnetwork;
using System;
using System.Collections.Generic;
using EvviRel.AppBase.Xml;

namespace MOT.Communication.Datatypes.Task
{
    public class MActiveTaskInfo : BindableBase , IBean 
    {
        private List<MLOVGroup> _CustomLovList;
        private MDecisionNode _DecisionNode;
        private Int32 _TaskId;
        /// <summary>
        /// Keys are MSatusTransactionNetworkInfo objects, so whether a lookup finds an entry
        /// depends on how that type compares for equality.
        /// </summary>
        private Dictionary<MSatusTransactionNetworkInfo, MNetwork> _TransactionNetworks;


        public virtual string getJavaEntityClassName() {
            return "ch.evvirel.mlogistics.monomot.comm.datatypes.task.MActiveTaskInfo";
        }
    
        public List<MLOVGroup> CustomLovList
        {
            get { return _CustomLovList; }
            set { SetProperty(ref _CustomLovList, value, nameof(CustomLovList)); }
        }

    
        public MDecisionNode DecisionNode
        {
            get { return _DecisionNode; }
            set { SetProperty(ref _DecisionNode, value, nameof(DecisionNode)); }
        }

    
        public Int32 TaskId
        {
            get { return _TaskId; }
            set { SetProperty(ref _TaskId, value, nameof(TaskId)); }
        }

    
        /// <summary>
        /// Assigning a new dictionary goes through SetProperty; adding or removing entries in the
        /// current one does not.
        /// </summary>
        public Dictionary<MSatusTransactionNetworkInfo, MNetwork> TransactionNetworks
        {
            get { return _TransactionNetworks; }
            set { SetProperty(ref _TransactionNetworks, value, nameof(TransactionNetworks)); }
        }

    }
}
