/*
 * Base for a material search source. Subclasses implement searching, activation for a task,
 * initialization and the list of search targets they support. IsProviderEnabled fills that list on
 * first use and logs its decision. GetDefaultStorageLocation resolves the logistics manager's
 * default location ID through the warehouse cache.
 */
using System.Collections.Generic;
using System.Linq;
using EvviRel.AppBase.Log;
using EvviRel.AppBase.Model;
using MOT.Communication.Datatypes.Task;
using MOT.Storage;
using MOT.Storage.OM;
using MOT.ViewModel.Logistic;

namespace MOT.Model.Logistics
{
    public abstract class MaterialSearchProvider : BindableBase
    {
        public abstract void Search(MaterialSearchViewModel msvm, string filter);

        public abstract bool IsActiveForTask(MTask task);

        public abstract void InitializeAllowedSearchingTypes();

        public abstract void Initialize(MaterialSearchViewModel msvm);

        public abstract void Initialize(MTask task);

        public string ProviderKey { get; set; }

        public string DisplayName { get; set; }

        public string HtmlView { get; set; }

        public List<SearchingTarget> AllowedSearchingTypes { get; set; }

        public bool IsProviderEnabled(SearchingTarget currentTarget)
        {
            // Only a null list triggers initialization; an empty list is not reloaded, so it
            // yields false on every call.
            if (AllowedSearchingTypes == null)
            {
                InitializeAllowedSearchingTypes();
            }
            // A list that is still null or empty after initialization counts as disabled and is
            // logged as an error.
            if (AllowedSearchingTypes == null || !AllowedSearchingTypes.Any())
            {
                Logger.error("MaterialSearchProvider.IsProviderEnabled: '{0}' AllowedSearchingTypes list is empty", ProviderKey);
                return false;
            }
            if (AllowedSearchingTypes.Contains(currentTarget))
            {
                Logger.info("MaterialSearchProvider.IsProviderEnabled: '{0}' Provider Enabled", ProviderKey);
                return true;
            }
            Logger.info("MaterialSearchProvider.IsProviderEnabled: '{0}' Provider NOT Enabled", ProviderKey);
            return false;
        }

        public virtual StorageLocation GetDefaultStorageLocation()
        {
            var warehouseId = MLApplication.MLInstance.LogisticsManager.GetDefaultStorageLocationId();
            // Returns null when there is no default ID or the cache finds nothing for it;
            // otherwise returns the first match.
            if (warehouseId.HasValue)
            {
                var wh = WarehouseCacheStorage.Instance.Find(new[] { warehouseId.Value });
                if (wh != null && wh.Any())
                {
                    return wh[0];
                }
            }
            return null;
        }
    }
}
