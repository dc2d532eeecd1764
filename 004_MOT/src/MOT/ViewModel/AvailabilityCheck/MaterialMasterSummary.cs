/*
 * Bindable copy of a stored material master's fields. The mapping constructor reads each value
 * once, so later changes to the source object are not reflected here. Every property except
 * AddInfo2 raises change notification through SetProperty.
 */
using EvviRel.AppBase.Model;
using MOT.Storage;

namespace MOT.ViewModel.AvailabilityCheck
{
    public class MaterialMasterSummary : BindableBase
    {
        /// <summary>
        /// Leaves every field at its default: 0, false or null.
        /// </summary>
        public MaterialMasterSummary()
            : base()
        {
        }

        /// <summary>
        /// Maps field by field; mm is read without a null check, so it must not be null.
        /// </summary>
        public MaterialMasterSummary(MOT.Storage.OM.MaterialMaster mm)
        {
            this.Id = mm.Id;
            this.SerialNumberManaged = mm.SerialNumberManaged;
            this.MaterialKey = mm.MaterialKey;
            this.Description = mm.Description;
            this.Purchaseable = mm.Purchaseable;
            this.ExternalId2 = mm.ExternalId2;
            this.StockOnly = mm.StockOnly;
            // The source's BoId lands in Boid.
            this.Boid = mm.BoId;
            // AddInfo is set to an empty string rather than copied, while AddInfo2 is taken from
            // the source.
            this.AddInfo = "";
            this.AddInfo2 = mm.AddInfo2;
        }

        private int _id;
        public int Id { get { return this._id; } set { SetProperty(ref this._id, value); } }

        private bool _serialNumberManaged;
        public bool SerialNumberManaged { get { return this._serialNumberManaged; } set { SetProperty(ref this._serialNumberManaged, value); } }

        private bool _purchaseable;
        public bool Purchaseable { get { return this._purchaseable; } set { SetProperty(ref this._purchaseable, value); } }

        private bool _stockOnly;
        public bool StockOnly { get { return this._stockOnly; } set { SetProperty(ref this._stockOnly, value); } }

        private string _description;
        public string Description { get { return this._description; } set { SetProperty(ref this._description, value); } }

        private string _externalId2;
        public string ExternalId2 { get { return this._externalId2; } set { SetProperty(ref this._externalId2, value); } }

        private string _MaterialKey;
        public string MaterialKey { get { return this._MaterialKey; } set { SetProperty(ref this._MaterialKey, value); } }

        private int _boid;
        public int Boid { get { return this._boid; } set { SetProperty(ref this._boid, value); } }

        private string _addInfo;
        public string AddInfo { get { return this._addInfo; } set { SetProperty(ref this._addInfo, value); } }

		/// <summary>
		/// A plain auto-property: unlike the other properties, setting it raises no change
		/// notification.
		/// </summary>
		public string AddInfo2 { get; set; }
	}
}
