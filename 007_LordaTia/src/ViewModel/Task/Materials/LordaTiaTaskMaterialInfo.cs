/*
 * Holds the LordaTia state of one task material on top of EvveTraTaskMaterialInfo. This covers
 * pricing, production range, appliance serial, container, the dummy flag, the description and
 * flags used by the view. Update builds the localized count label, and SuggestedCount rebuilds it
 * whenever it changes. IsWcReturnedMaterial works out from ProdFrom, ProdTo and
 * SerialOfTaskAppliance whether the material is a returned one. Assign copies the LordaTia fields
 * from another instance after the base copy.
 */
using EvviRel.AppBase;
using MOT;
using MOT.Storage.OM;
using MOT.ViewModel.Task.Materials;
using System;
using EvveTra.ViewModel.Task.Materials;

namespace LordaTia.ViewModel.Task.Materials
{
    public class LordaTiaTaskMaterialInfo : EvveTraTaskMaterialInfo
    {
        private int _suggestedCount;
        private bool _isAnalyticsPreventive;


        /// <summary>
        /// Setting SuggestedCount rebuilds DisplayMessage through Update, so the suggested part of
        /// the label follows the new value; a value of zero or less drops that part.
        /// </summary>
        public int SuggestedCount
        {
            get { return _suggestedCount; }
            set
            {
                this.SetProperty(ref this._suggestedCount, value);
                this.Update();
            }
        }

        public bool IsAnalyticsPreventive
        {
            get { return _isAnalyticsPreventive; }
            set
            {
                this.SetProperty(ref this._isAnalyticsPreventive, value);
            }
        }

        private bool _isMaterialChecked;

        public bool IsMaterialChecked
        {
            get { return _isMaterialChecked; }
            set { this.SetProperty(ref this._isMaterialChecked, value); }
        }


        private string _container;

        public string Container
        {
            get { return _container; }
            set { this.SetProperty(ref this._container, value); }
        }

        private decimal _unitMaterialNetPrice;
        public decimal UnitMaterialNetPrice
        {
            get { return _unitMaterialNetPrice; }
            set { this.SetProperty(ref this._unitMaterialNetPrice, value); }
        }

        private decimal _unitMaterialDiscount;
        public decimal UnitMaterialDiscount
        {
            get { return _unitMaterialDiscount; }
            set { this.SetProperty(ref this._unitMaterialDiscount, value); }
        }



        private string _prodFrom;
        /// <summary>
        /// ProdFrom and ProdTo bound a range of four-character codes that IsWcReturnedMaterial
        /// compares with part of SerialOfTaskAppliance.
        /// </summary>
        public string ProdFrom
        {
            get { return _prodFrom; }
            set { this.SetProperty(ref this._prodFrom, value); }
        }

        private string _prodTo;
        public string ProdTo
        {
            get { return _prodTo; }
            set { this.SetProperty(ref this._prodTo, value); }
        }


        private string _serialOfTaskAppliance;
        public string SerialOfTaskAppliance
        {
            get { return _serialOfTaskAppliance; }
            set { this.SetProperty(ref this._serialOfTaskAppliance, value); }
        }

        private int _previousVisitConsumptionQuantity;
        /// <summary>
        /// Reads 0 while CurrentVisit is true but keeps the stored value, so the quantity is
        /// returned again once CurrentVisit is false.
        /// </summary>
        public int PreviousVisitConsumptionQuantity
        {
            get { return CurrentVisit ? 0 : _previousVisitConsumptionQuantity; }
            set { this.SetProperty(ref this._previousVisitConsumptionQuantity, value); }
        }

        private bool _isDummy;

        public bool IsDummy
        {
            get { return _isDummy; }
            set { this.SetProperty(ref this._isDummy, value); }
        }

        private string _description;

        public string Description
        {
            get { return _description; }
            set { this.SetProperty(ref this._description, value); }
        }




        #region Methods
        /// <summary>
        /// Builds DisplayMessage from translated words and leaves out each part whose count is not
        /// positive; the used part is always present. With the default English texts, UsedCount 2
        /// in unit pcs, RequiredCount 5, SuggestedCount 3, ReturnedCount 1 and MissingCount 0 give
        /// "(1 returned, 2 pcs of 5 used of 3 suggested)".
        /// </summary>
        protected override void Update()
        {
            string strUsedBy = MLApplication.Translate("TaskMaterialInfo_Used", "used");
            string strMissingBy = MLApplication.Translate("TaskMaterialInfo_Missing", "ordered");
            string strReturnedBy = MLApplication.Translate("TaskMaterialInfo_Returned", "returned");
            string strOf = MLApplication.Translate("TaskMaterialInfo_Of", "of");
            string strSuggested = MLApplication.Translate("TaskMaterialInfo_Suggested", "suggested");

            // Without a material master only the number is shown, with no unit.
            string strUsedCount = (MaterialMaster == null) ? $"{UsedCount}" : $"{UsedCount} {MaterialMaster.Value.UnitOfMeasure}";
            string strRequiredCount = (RequiredCount > 0) ? $" {strOf} {RequiredCount}" : "";
            string strSuggestedCount = (SuggestedCount > 0) ? $" {strOf} {SuggestedCount} {strSuggested}" : "";

            string usedCount = $"{strUsedCount}{strRequiredCount} {strUsedBy}";
            string returnedCount = (ReturnedCount > 0) ? $"{ReturnedCount} {strReturnedBy}, " : "";
            string missingCount = (MissingCount > 0) ? $"{MissingCount} {strMissingBy}, " : "";

            string strLabelWithoutMaterialName = $"({returnedCount}{missingCount}{usedCount}{strSuggestedCount})";
            this.DisplayMessage = strLabelWithoutMaterialName;
        }
        #endregion

        #region Visual properties

        /// <summary>
        /// True only when all of these hold: ProdFrom and ProdTo are both set and not both "0000",
        /// the appliance serial has exactly 12 characters, and characters 3 to 6 of the serial lie
        /// within ProdFrom..ProdTo inclusive by string comparison. For serial "AB1234567890" the
        /// code is "1234", which lies in "1200".."1300" but not in "1300".."1400".
        /// </summary>
        public bool IsWcReturnedMaterial
        {
            get
            {
                if (this.ProdFrom == null || this.ProdTo == null)
                    return false;
                if ("0000".CompareTo(this.ProdFrom) == 0 &&
                    "0000".CompareTo(this.ProdTo) == 0)
                    return false;
                if (this.SerialOfTaskAppliance == null || this.SerialOfTaskAppliance.Length != 12)
                    return false;
                var filter = this.SerialOfTaskAppliance.Substring(2, 4);
                if (this.ProdFrom.CompareTo(filter) <= 0 && filter.CompareTo(this.ProdTo) <= 0)
                {
                    return true;
                }
                return false;
            }
            private set { }
        }
        #endregion

        /// <summary>
        /// tmi must be a LordaTiaTaskMaterialInfo: the as cast gives null for any other type, and
        /// the first property read then throws. Only these eight fields are copied; SuggestedCount,
        /// IsAnalyticsPreventive, IsMaterialChecked and PreviousVisitConsumptionQuantity keep this
        /// instance's values.
        /// </summary>
        public override void Assign(TaskMaterialInfo tmi)
        {
            base.Assign(tmi);
            var source = tmi as LordaTiaTaskMaterialInfo;
            this.IsDummy = source.IsDummy;
            this.Description = source.Description;
            this.ProdFrom = source.ProdFrom;
            this.ProdTo = source.ProdTo;
            this.UnitMaterialNetPrice = source.UnitMaterialNetPrice;
            this.UnitMaterialDiscount = source.UnitMaterialDiscount;
            this.SerialOfTaskAppliance = source.SerialOfTaskAppliance;
            this.Container = source.Container;
        }
    }
}
