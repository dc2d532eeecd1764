/*
 * A bindable holder for one service on a task. It carries the required count, the performed record
 * if any, and a display text. Update rebuilds DisplayMessage whenever the required count changes,
 * a performed record is set or added to, or the watched record's Quantity changes.
 */
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Utils;
using MOT.Storage.OM;
using System.ComponentModel;
using EvviRel.AppBase;

namespace MOT.ViewModel.Task.Services
{
    /// <summary>
    /// Contains display info for a service and performed or used service objects
    /// </summary>
    public class MLTaskServiceInfo : BindableBase
    {
        private double _requiredCount;
        private PerformedService _performed;
        private bool _currentVisit = true;
        private string _displayMessage = "";

        public MLTaskServiceInfo()
        {
        }


        public bool CurrentVisit
        {
            get { return _currentVisit; }
            set { this.SetProperty(ref _currentVisit, value); }
        }

        /// <summary>
        /// Copies message and count straight into the fields without change notifications. Each
        /// call subscribes OnUMPropChanged again on the performed record.
        /// </summary>
        public virtual void Assign(MLTaskServiceInfo tsi)
        {
            this._displayMessage = tsi._displayMessage;
            this._requiredCount = tsi._requiredCount;
            if (_performed == null)
            {
                this._performed = new PerformedService(tsi.Performed);
            }
            else
            {
                this._performed.Assign(tsi.Performed);
            }
            this._performed.PropertyChanged += OnUMPropChanged;
            this.ServiceMaster = tsi.ServiceMaster;
        }

        public ServiceMaster ServiceMaster { get; set; }

        public double RequiredCount { get { return _requiredCount; } set { this.SetProperty(ref _requiredCount, value); Update(); } }

        public PerformedService Performed { get { return this._performed; } }

        /// <summary>
        /// If there is no record yet, us becomes it and is watched. Otherwise only its quantity is
        /// added: an existing 2 plus us at 1 gives 3, and us itself is not kept.
        /// </summary>
        public void SetUsed(PerformedService us)
        {
            if (_performed == null)
            {
                _performed = us;
                us.PropertyChanged += OnUMPropChanged;
            }
            else
            {
                _performed.Quantity += us.Quantity;
            }
            Update();
            OnPropertyChanged("Performed");
        }

        void OnUMPropChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Quantity")
            {
                Update();
            }
        }

        /// <summary>
        /// Returns 0 when no performed record exists.
        /// </summary>
        public double PerformedCount { get { if (Performed != null) { return this.Performed.Quantity; } return 0; } }

        public string DisplayMessage { get { return this._displayMessage; } set { this.SetProperty(ref this._displayMessage, value); } }

        /// <summary>
        /// Example, assuming the translations return their defaults: performed 2, unit "h",
        /// required 5 gives "2 h(of) 5 performed". With a required count of 0 or less the "(of) n"
        /// part is dropped, giving "2 h performed".
        /// </summary>
        void Update()
        {
            string performed = MApplication.Translate("TaskServiceInfo_Performed", "performed");
            string thisCount = (ServiceMaster == null ? $"{PerformedCount}"
                : $"{PerformedCount} {ServiceMaster.UnitOfMeasure}");
            string fromCount = (RequiredCount > 0 ? string.Format($"({MApplication.Translate("TaskMaterialInfo_Of", "of")}) {{0}}", RequiredCount) : "");
            string msg = string.Format("{0}{1} {2}", thisCount, fromCount, performed);
            this.DisplayMessage = msg;
        }
    }
}
