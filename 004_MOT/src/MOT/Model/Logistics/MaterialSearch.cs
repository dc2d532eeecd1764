/*
 * Process-wide registry of material search providers, created on first access. Providers are kept
 * in the order they were added. For a given task, only the providers that report themselves active
 * are returned, and each is first initialized with that task. A task whose type belongs to a
 * different business organization than the van stock gets no providers.
 */
using System.Collections.Generic;
using System.Linq;
using MOT.Communication.Datatypes.Task;
using MOT.Managers;
using MOT.ViewModel.Logistic;

namespace MOT.Model.Logistics
{
    public class MaterialSearch
    {
        private static MaterialSearch _Instance;

        public static MaterialSearch Instance
        {
            get
            {
                if (_Instance == null)
                    _Instance = new MaterialSearch();
                return _Instance;
            }
        }

        public IReadOnlyList<MaterialSearchProvider> SearchProviders => _SearchProviders;

        private List<MaterialSearchProvider> _SearchProviders = new List<MaterialSearchProvider>();

        public void AddProvider(MaterialSearchProvider p)
        {
            _SearchProviders.Add(p);
        }

        public bool CheckVanstockTaskBusinessOrganization(MTask t)
        {
            // A null task or a null task type yields false before the van stock is read.
            return t != null && t.TaskType != null && VanstockManager.Instance.Vanstock.BoId == t.TaskType.BoId;
        }

        public IEnumerable<MaterialSearchProvider> GetProvidersActiveForTask(MTask task)
        {
            if (!CheckVanstockTaskBusinessOrganization(task))
                return new List<MaterialSearchProvider>();

            // ToList evaluates the filter once, so Initialize runs only for the providers active
            // at this moment, and that same list is returned.
            var enabledProv = SearchProviders.Where(x => x.IsActiveForTask(task)).ToList();
            foreach (var materialSearchProvider in enabledProv)
            {
                materialSearchProvider.Initialize(task);
            }
            return enabledProv;
        }
    }
}
