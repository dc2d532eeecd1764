/*
 * Bindable summary of a storage location, filled from a stored StorageLocation. Label combines
 * Description and Name1 for entries flagged as warehouses and shows Name1 alone otherwise.
 */
using EvviRel.AppBase.Model;
using MOT.Communication.Datatypes.Warehousing;
using MOT.Storage;

namespace MOT.ViewModel.AvailabilityCheck
{
    public class WarehouseSummary : BindableBase
    {
        /// <summary>
        /// Example: Description "Main" and Name1 "North" give "Main - North". Label is computed on
        /// read and raises no notification of its own.
        /// </summary>
        public string Label { get { return this.IsWarehouse ? (this.Description + " - " + this.Name1) : this.Name1; } }

        private int _id;
        public int Id { get { return this._id; } set { SetProperty(ref this._id, value); } }

        private int _boId;
        public int BoId { get { return this._boId; } set { SetProperty(ref this._boId, value); } }

        private string _extId;
        public string ExtId { get { return this._extId; } set { SetProperty(ref this._extId, value); } }

        private string _name1;
        public string Name1 { get { return this._name1; } set { SetProperty(ref this._name1, value); } }

        private string _description;
        public string Description { get { return this._description; } set { SetProperty(ref this._description, value); } }

        private bool _recenltyUsed;
        public bool RecenltyUsed { get { return this._recenltyUsed; } set { SetProperty(ref this._recenltyUsed, value); } }
        public bool IsWarehouse { get; set; }
        public bool ConsumptionEnabled { get; set; }
		public WarehouseSummary()
		{
		}

		public WarehouseSummary(MOT.Storage.OM.StorageLocation sl)
		{
			// A null location keeps every default, so IsWarehouse stays false and Label is just
			// Name1, which is null.
			if (sl is null) return;

			this.Id = sl.Id;
			this.ExtId = sl.ExternalId;
			this.Name1 = sl.Name1;
			this.Description = sl.Description;
			this.BoId = sl.BoId;
			this.RecenltyUsed = false;
			// Every location mapped here is flagged IsWarehouse, whatever its subtype.
			this.IsWarehouse = true;

			// Only a Warehouse brings its own ConsumptionEnabled; any other storage location gets
			// true.
			if (sl is MOT.Storage.OM.Warehouse w)
			{
                this.ConsumptionEnabled = w.ConsumptionEnabled; 				
			}
			else
			{
                this.ConsumptionEnabled = true;				
            }

		}

    }
}
