/*
 * Loads a task's purchase orders, deliveries and preorder purchase orders through three queries
 * and keeps each set in an observable list for display. It also holds the state and type value
 * lists for preorder materials. The constructor starts the queries and then loads the two value
 * lists. Each query reports to its own callback, which parses the rows, sorts them by key and
 * replaces the contents of its list.
 */
using System;
using System.Collections.Generic;
using EvviRel.AppBase.Utils;
using EvviRel.AppBase.X;
using MOT;
using MOT.Communication.Datatypes.Lov;
using MOT.Communication.Datatypes.Task;
using MOT.Managers;
using EvveTra.Communication.Datatypes.Task;
using EvveTra.Sql.SE.task;
using Log = EvviRel.AppBase.Log;
using QueryResult = MOT.Query.QueryResult;

namespace LordaTia.ViewModel.Task
{
    public class LordaTiaOrderLogisticsViewModel: XViewModel
    {
        private ObservableRangeCollection<QrWcTaskLogisticsPo> _poList = new ObservableRangeCollection<QrWcTaskLogisticsPo>();
        private ObservableRangeCollection<QrWcTaskLogisticsDeliv> _delivList = new ObservableRangeCollection<QrWcTaskLogisticsDeliv>();
        private ObservableRangeCollection<QrWcTaskLogisticsPreorderPO> _preorderPOList = new ObservableRangeCollection<QrWcTaskLogisticsPreorderPO>();
        private MWCTaskSe _wcTaskSe;
        private List<MLOVEntry> _listState;
        private List<MLOVEntry> _listType;

        /// <summary>
        /// The setter raises no change notification, and it is only assigned in the constructor.
        /// </summary>
        public MWCTaskSe WCSeTask
        {
            get => _wcTaskSe;
            private set
            {
                _wcTaskSe = value;
            }
        }

        public ObservableRangeCollection<QrWcTaskLogisticsPo> POList {
            get => _poList;
            set
            {
                _poList = value;
                SetProperty(ref _poList,value);
            }
        }

        public ObservableRangeCollection<QrWcTaskLogisticsDeliv> DelivList
        {
            get => _delivList;
            set
            {
                _delivList = value;
                SetProperty(ref _delivList, value);
            }
        }

        public ObservableRangeCollection<QrWcTaskLogisticsPreorderPO> PreorderPOList
        {
            get => _preorderPOList;
            set
            {
                _preorderPOList = value;
                SetProperty(ref _preorderPOList, value);
            }
        }

        public List<MLOVEntry> ListState
        {
            get => _listState;
            set
            {
                SetProperty(ref _listState, value);
            }
        }

        public List<MLOVEntry> ListType
        {
            get => _listType;
            set
            {
                SetProperty(ref _listType, value);
            }
        }

        public LordaTiaOrderLogisticsViewModel(MWCTaskSe wcTaskSe)
        {
            
            WCSeTask = wcTaskSe;
            LoadData();
            ListState = MLApplication.MLInstance.LOVManager.GetLov("PREORDERING_MATERIAL", "STATE");
            ListType = MLApplication.MLInstance.LOVManager.GetLov("PREORDERING_MATERIAL", "TYPE");
        }

        /// <summary>
        /// This method is public, so the lists can be reloaded. The first two queries are scoped to
        /// the current van stock and to the preferences' language and country, while the preorder
        /// query uses only the task id.
        /// </summary>
        public void LoadData()
        {
            QrWcTaskLogisticsPo.Execute(VanstockManager.Instance.Vanstock.Id, WCSeTask.Id, MLApplication.MLInstance.Preferences.Language, MLApplication.MLInstance.Preferences.Country, OnListPoRetrieved);
            QrWcTaskLogisticsDeliv.Execute(VanstockManager.Instance.Vanstock.Id, WCSeTask.Id, MLApplication.MLInstance.Preferences.Language, MLApplication.MLInstance.Preferences.Country, OnListDelivRetrieved);
            QrWcTaskLogisticsPreorderPO.Execute(WCSeTask.Id, OnListPreorderPORetrieved);
        }

        void OnListDelivRetrieved(QueryResult qrResult)
        {
            // A null result or an empty parse returns early and keeps the previous rows, so a
            // reload that finds nothing does not clear the list.
            if (qrResult == null) return;

            var records = MOT.Sql.BaseClass.ParseResultList<QrWcTaskLogisticsDeliv>(qrResult);

            if (records == null || records.Count <= 0) return;
            // Sorted by dId in ascending order; for example, ids 7, 3, 5 become 3, 5, 7.
            records.Sort((i1, i2) => i1.dId.CompareTo(i2.dId));

            // Clear followed by AddRange refills the existing collection, so views bound to
            // DelivList keep the same instance.
            DelivList.Clear();
            DelivList.AddRange(records);
        }
        
        void OnListPoRetrieved(QueryResult qrResult)
        {
            if (qrResult == null) return;

            var records = MOT.Sql.BaseClass.ParseResultList<QrWcTaskLogisticsPo>(qrResult);

            if (records == null || records.Count <= 0) return;
            // Same pattern as the delivery callback, ordered by poId.
            records.Sort((i1, i2) => i1.poId.CompareTo(i2.poId));

            POList.Clear();
            POList.AddRange(records);
        }

        void OnListPreorderPORetrieved(QueryResult qrResult)
        {
            if (qrResult == null) return;

            var records = MOT.Sql.BaseClass.ParseResultList<QrWcTaskLogisticsPreorderPO>(qrResult);

            if (records == null || records.Count <= 0) return;
            // Ordered by MATERIALKEY using its own CompareTo.
            records.Sort((i1, i2) => i1.MATERIALKEY.CompareTo(i2.MATERIALKEY));

            PreorderPOList.Clear();
            PreorderPOList.AddRange(records);
        }
    }

    
}
