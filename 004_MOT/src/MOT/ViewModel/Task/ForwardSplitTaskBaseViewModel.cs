/*
 * Base for screens that pick a service engineer for a task; subclasses supply the title, the
 * confirmation texts, the workbasket flag and the action run on confirmation. Once binding is
 * done, SearchResources runs a background query for active service engineers, filtered by Filter
 * and the workbasket flag. The post step then replaces Resources with the results or clears it.
 * SelectResource records the username and, when that user is found in Resources, the full name. It
 * then shows a confirmation whose handler is SelectResourceConfirmed.
 */
using System.Collections.Generic;
using System.Linq;
using EvviRel.AppBase;
using EvviRel.AppBase.Utils;
using EvviRel.AppBase.X;
using MOT.Communication.Datatypes.Task;
using MOT.Sql.task;
using MOT.Storage;

namespace MOT.ViewModel.Task
{
    public abstract class ForwardSplitTaskBaseViewModel : XViewModel
    {
        private string _filter = "";
        public string Filter
        {
            get => _filter;
            set => SetProperty(ref _filter, value);
        }

        public virtual bool OnlyWorkbasketEnabled() => true;

        /// <summary>
        /// Calls the virtual method on each read, so a subclass override applies to every search.
        /// </summary>
        private bool _onlyWorkbasketEnabled => OnlyWorkbasketEnabled();

        public string ViewTitle => SetViewTitle();

        private ObservableRangeCollection<IActiveServiceEngineer> _resources;
        public ObservableRangeCollection<IActiveServiceEngineer> Resources
        {
            get => _resources;
            private set => SetProperty(ref _resources, value);
        }

        public MTask Task
        {
            get;
            private set;
        }

        public ForwardSplitTaskBaseViewModel(MTask t)
        {
            Task = t;
            // Resources starts as an empty collection, so bindings and SelectResource see no
            // entries rather than null before the first search.
            Resources = new ObservableRangeCollection<IActiveServiceEngineer>();
        }

        protected abstract string GetConfirmMessageTitle();

        protected abstract string GetConfirmMessageBody();

        public void OnKoBindingDone(object o = null)
        {
            SearchResources();
        }

        public void SearchResources(object o = null)
        {
            MLApplication.MLInstance.ExecuteEvent(new MEventHandler(null, LoadActiveSeBack, LoadActiveSePost));
        }

        protected virtual EventResult LoadActiveSeBack(MEvent ev, EventResult res)
        {
            return EventResult.OK(QrActiveServiceEngineer.GetListSynchrounous<QrActiveServiceEngineer>(Filter, _onlyWorkbasketEnabled, null, null, null, null, false));
        }

        protected virtual void LoadActiveSePost(MEvent ev, EventResult res)
        {
            // A null, non-enumerable or empty result clears the list, so a search without matches
            // shows nothing.
            if (res.ResultValue is IEnumerable<IActiveServiceEngineer> ses && ses.Any())
            {
                Resources.ReplaceRange(ses);
            }
            else
            {
                Resources.Clear();
            }
        }
        
        protected string Username;
        protected string FullName;
        public void SelectResource(string username)
        {
            Username = username;

            // When the username is not in Resources, FullName keeps whatever value it held before.
            var se = Resources?.FirstOrDefault(r => r.UserName == username);

            if (se != null)
            {
                FullName = se.FirstName + " " + se.LastName;
            }
            
            var evt = new MEventHandler(SelectResourceConfirmed);
            
            // Title and body are requested only after Username and FullName are set, so subclasses
            // can use both in the confirmation text.
            MLApplication.MLInstance.ShowConfirmMessage(GetConfirmMessageTitle(), GetConfirmMessageBody(), evt);
        }

        public abstract EventResult SelectResourceConfirmed(MEvent _event);

        protected abstract string SetViewTitle();
    }
}
