/*
 * Merges a task's required services with its stored performed services into one entry per service
 * master key and publishes them in an observable list. Update fills a fresh dictionary: required
 * quantities first, then each performed service recorded through SetUsed. BuildUpdateResult then
 * replaces the list contents. A null task yields an empty list. The steps are protected virtual,
 * so a subclass can swap the info type or the merging.
 */
using EvviRel.AppBase.Utils;
using MOT.Communication.Datatypes.Task;
using MOT.Storage;
using MOT.Storage.OM;
using System.Collections.Generic;
using System.Linq;

namespace MOT.ViewModel.Task.Services
{
    /// <summary>
    /// Data structure which holds the required and performed task services.
    /// </summary>
    public class MLTaskServicesList
    {
        public ObservableRangeCollection<MLTaskServiceInfo> TaskServiceInfoList { get; private set; }

        public MLTaskServicesList()
        {
            TaskServiceInfoList = new ObservableRangeCollection<MLTaskServiceInfo>();
        }

        public virtual void Update(MTask task)
        {
            // Keyed by ServiceMaster.Key, so a required entry and a performed service with the
            // same key share one info.
            Dictionary<object, MLTaskServiceInfo> current = new Dictionary<object, MLTaskServiceInfo>();

            if (task != null)
            {
                // where are the services required in this task
                if (task.RequiredServices != null)
                {
                    foreach (MTaskRequiredService trs in task.RequiredServices)
                    {
                        UpdateRequiredServices(trs, current);
                    }
                }

                // Which services are already used
                foreach (PerformedService perfSvc in TaskServiceStorage.Instance.FindByTaskId(task.Id))
                {
                    UpdateUsedServices(perfSvc, current);
                }
            }

            BuildUpdateResult(current);
        }

        protected virtual void BuildUpdateResult(Dictionary<object,MLTaskServiceInfo> current)
        {
            // Set replaces the contents in dictionary enumeration order, which is not sorted by
            // key.
            TaskServiceInfoList.Set(current.Values.ToList());
        }

        protected virtual void UpdateRequiredServices(MTaskRequiredService trs, Dictionary<object, MLTaskServiceInfo> taskSvcInfoDictionary)
        {
            // Required entries without a master are skipped and never reach the list.
            if (trs.ServiceMaster == null)
            {
                return;
            }

            MLTaskServiceInfo info;
            if (!taskSvcInfoDictionary.TryGetValue(trs.ServiceMaster.Key, out info))
            {
                info = CreateTaskServiceInfo();
                // A required entry stores a copy of its master, while a performed-only entry
                // stores the performed service's own master object.
                info.ServiceMaster = new ServiceMaster(trs.ServiceMaster);
                taskSvcInfoDictionary.Add(trs.ServiceMaster.Key, info);
            }
            // Quantities accumulate per key: two required entries of the same master with
            // quantities 2 and 3 add 5 to RequiredCount.
            info.RequiredCount += trs.Quantity;
        }

        protected virtual void UpdateUsedServices(PerformedService perfSvc, Dictionary<object, MLTaskServiceInfo> taskSvcInfoDictionary)
        {
            MLTaskServiceInfo info;
            // Unlike the required path, there is no null check here, so every performed service
            // needs a master.
            if (!taskSvcInfoDictionary.TryGetValue(perfSvc.ServiceMaster.Key, out info))
            {
                info = CreateTaskServiceInfo();
                info.ServiceMaster = perfSvc.ServiceMaster;
                taskSvcInfoDictionary.Add(perfSvc.ServiceMaster.Key, info);
            }

            info.SetUsed(perfSvc);
        }

        protected virtual MLTaskServiceInfo CreateTaskServiceInfo()
        {
            return new MLTaskServiceInfo();
        }
    }
}
