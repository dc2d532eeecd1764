/*
 * Switches the user's current vanstock when a task whose logistics provider differs from the
 * current vanstock's provider is opened. The constructor subscribes to the task model's storage
 * events. OnStorageEventNotification keeps only ST_NONE events that include the active task and
 * checks providers with CheckIfExecVanstock. It then, in a background call, picks the matching
 * vanstock from QrSwitchVanstockOwned and runs ExecChange. ExecChange informs the service, clears
 * local vanstock storage, resyncs the vanstock, updates the cache, and resyncs service master and
 * delivery data.
 */
using System;
using System.Linq;
using MOT.Communication.Datatypes.Task;
using MOT.Model;
using MOT.Storage;
using MOT.Storage.OM;
using MOT.Synchronization;
using ch.evvirel.mlogistics.core;
using EvviRel.AppBase;
using MOT.Sql.QrSwitchVanstockOwned.sql;
using Log = EvviRel.AppBase.Log;

namespace MOT.Managers
{
    public class ChangeVanstockManager
    {
        private static ChangeVanstockManager _instance;
        /// <summary>
        /// Lock object for Init, which creates the single instance through MLApplication's factory
        /// method, so a subclass may be returned.
        /// </summary>
        private static object locker = new object();

        public ChangeVanstockManager()
        {
            MLApplication.MLInstance.MOTModel.TaskModel.StorageEventNotification += OnStorageEventNotification;
        }

        ~ChangeVanstockManager()
        {
            MLApplication.MLInstance.MOTModel.TaskModel.StorageEventNotification -= OnStorageEventNotification;
        }

        public static void Init()
        {
            lock (locker)
            {
                if (_instance == null) // Check if an instance was created in another thread meanwhile 
                {
                    _instance = MLApplication.MLInstance.CreateChangeVanstockManager();
                }
            }
        }

        private void OnStorageEventNotification(object sender, TaskStorageEvent e)
        {
            // Only if the storage event was opened from the same task
            if (e.StorageType.IntValue != (int)TaskStorageType.ST_NONE) return;
            var task = MLApplication.MLInstance.MOTModel.TaskModel.ActiveTask;
            if (task == null) return;
            if (!e.TaskId.Contains(task.Id)) return;
            // And if it's necessary to change vanstock
            if (!CheckIfExecVanstock(task)) return;

            // The query and the switch run through PostponeExecuteBack; the task captured here is
            // the one that was active when the event arrived.
            MLApplication.MLInstance.PostponeExecuteBack(() =>
            {
                var switchableVanstocks = QrSwitchVanstockOwned.GetListSynchrounous<QrSwitchVanstockOwned>(MLApplication.MLInstance.ResourceModel.User.Resource.Id);
                var vanstockToBePromotedId = GetVanstockToBePromoted(task,switchableVanstocks);
                if(vanstockToBePromotedId == null) return;
                ExecChange(VanstockManager.Instance.Vanstock, vanstockToBePromotedId.Value);

            }, true);
        }

        private static MTaskTypeParameter _getTaskTypeLogisticProvider(MTask task)
        {
            // Returns null when the task type has no LOGISTICS_PROVIDER parameter.
            return task.TaskType.TaskTypeParameters.FirstOrDefault(p => p.ParamName == "LOGISTICS_PROVIDER");
        }
        
        protected virtual bool CheckIfExecVanstock(MTask task)
        {
            // Check if we're operating between two Logistics Provider
            // To do it, check if the Task has a Logistic Provider and if it's different by the current vanstock
            var taskTypeParameterLogisticProvider = _getTaskTypeLogisticProvider(task);
            // A missing parameter or an empty value means no switch.
            if (string.IsNullOrEmpty(taskTypeParameterLogisticProvider?.ParamValue)) return false;
            
            if (!int.TryParse(taskTypeParameterLogisticProvider.ParamValue, out var taskLogisticProvider))
            {
                Log.Logger.warn("CheckIfExecVanstock Task has not a valid logistic provider'" + taskTypeParameterLogisticProvider.ParamValue +"'");
                return false;
            }

            var vanstockLogisticProvider = VanstockManager.Instance.Vanstock.BoLogisticsProvider;

            Log.Logger.info($"CheckIfExecVanstock LogisticProvider >> Task:'{taskTypeParameterLogisticProvider?.ParamValue}' " +
                            $"- Vanstock:'{vanstockLogisticProvider}'");
            // For example, a task value "12" against a vanstock provider of 7 returns true and a
            // switch starts; a non-numeric task value has already returned false above.
            return vanstockLogisticProvider != taskLogisticProvider;
        }
      
        
        protected virtual int? GetVanstockToBePromoted(MTask task, QueryList<QrSwitchVanstockOwned> switchableVanstocks)
        {
            // Get a vanstock by task
            var vanstockToBePromote = switchableVanstocks.FirstOrDefault(v =>
                v.LogisticsProvider == _getTaskTypeLogisticProvider(task).ParamValue);
            if (vanstockToBePromote == null)
            {
                Log.Logger.error(
                    "ChangeVanstockManager missing vanstock in cache for the task Logistic provider!!");
                return null;
            }

            return vanstockToBePromote.Id;
        }

        /// <summary>
        /// The server is told about the new vanstock first, and local vanstock storage is cleared
        /// before the forced sync; VanstockManager.Instance.Vanstock is read only after that sync.
        /// </summary>
        public static Vanstock ExecChange(Vanstock oldVanstock, int newVanstockId)
        {
            // The user opened a task with a lp different by current vanstock so change it
            
            //Ask to the server to change
            MLApplication.MLInstance.MonoService.SetCurrentVanStock(newVanstockId);

            //Clear Storage Cache
            VanstockStorage.Instance.ClearVanstock(MLApplication.MLInstance.DB);
            
            // Sync the current vanstock
            MLApplication.MLInstance.MOTModel.SynchronizationManager.ForceNow(SynchSetParameter.FromKey(VanstockManager.Instance.GetKey()));
            
            //Get the current vanstock
            var currentVanstock = VanstockManager.Instance.Vanstock;

            // The cache receives the old vanstock object together with the id of the vanstock now
            // current.
            VanstockCacheManager.CurrentVanstockChanged(oldVanstock, currentVanstock.Id);
            
            // The sync date is reset before the service master sync is forced, so that sync does
            // not run from the previous vanstock's sync time.
            ServiceMasterManager.Instance.Storage.ResetSyncDateTime();
            MLApplication.MLInstance.MOTModel.SynchronizationManager.ForceNow(SynchSetParameter.FromKey(ServiceMasterManager.Instance.Storage.GetKey()));
            // The delivery sync is started asynchronously, so ExecChange may return before it
            // finishes.
            MLApplication.MLInstance.MOTModel.SynchronizationManager.ForceNowAsync(null, SynchSetParameter.FromKey(MLApplication.MLInstance.DeliveryManager.GetKey()));

            return currentVanstock;
        }
    }
}
