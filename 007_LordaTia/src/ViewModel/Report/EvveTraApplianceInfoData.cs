/*
 * Holds the check state of an appliance's details for a report: five text statuses (model, model
 * number, serial number, purchase date, industrial code) and a confirmed flag. Every property goes
 * through SetProperty, so bindings hear of each change. No value here is derived from another.
 */
using EvviRel.AppBase.Model;

namespace LordaTia.ViewModel.Report
{
    public class EvveTraApplianceInfoData : BindableBase
    {
        /// <summary>
        /// Each status starts as "nok" and keeps it until a caller assigns something else; this
        /// class never sets another value itself.
        /// </summary>
        private string _applianceModelStatus = "nok";

        private string _applianceModelNumberStatus = "nok";

        public string _applianceSerialNumberStatus = "nok";

        public string _appliancePurchaseDateStatus = "nok";

        public string _applianceIndustrialCodeStatus = "nok";
        /// <summary>
        /// Starts false, so the details count as unconfirmed until a caller sets the flag.
        /// </summary>
        private bool _applianceInfoConfirmed = false;

        public string ApplianceModelStatus
        {
            get => _applianceModelStatus;
            set => SetProperty(ref _applianceModelStatus, value, nameof(ApplianceModelStatus));
        }


        public string ApplianceModelNumberStatus
        {
            get => _applianceModelNumberStatus;
            set => SetProperty(ref _applianceModelNumberStatus, value, nameof(ApplianceModelNumberStatus));
        }


        public string ApplianceSerialNumberStatus
        {
            get => _applianceSerialNumberStatus;
            set => SetProperty(ref _applianceSerialNumberStatus, value, nameof(ApplianceSerialNumberStatus));
        }

        public string AppliancePurchaseDateStatus
        {
            get => _appliancePurchaseDateStatus;
            set => SetProperty(ref _appliancePurchaseDateStatus, value, nameof(AppliancePurchaseDateStatus));
        }


        public string ApplianceIndustrialCodeStatus
        {
            get => _applianceIndustrialCodeStatus;
            set => SetProperty(ref _applianceIndustrialCodeStatus, value, nameof(ApplianceIndustrialCodeStatus));
        }

        public bool ApplianceInfoConfirmed
        {
            get => _applianceInfoConfirmed;
            set => SetProperty(ref _applianceInfoConfirmed, value, nameof(ApplianceInfoConfirmed));
        }
    }
}
