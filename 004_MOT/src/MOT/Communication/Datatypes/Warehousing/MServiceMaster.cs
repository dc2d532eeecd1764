/*
 * Holds one service definition: identifiers, texts, customer and service groupings, a duration,
 * price strings, two flags and nine free additional info strings, each written through SetProperty
 * under its own name.
 */
using System;

using EvviRel.AppBase.Xml;
using EvviRel.AppBase.Model;

namespace MOT.Communication.Datatypes.Warehousing
{
    public class MServiceMaster : BindableBase, IBean, IServiceMaster
    {
        /// <summary>
        /// Returns a fixed qualified type name for IBean; renaming or moving this C# class does not
        /// change it.
        /// </summary>
        public virtual string getJavaEntityClassName()
        {
            return "ch.evvirel.mlogistics.monomot.comm.datatypes.warehousing.MServiceMaster";
        }

        /// <summary>
        /// No field is initialised, so the strings start null, the numbers 0, the flags false and
        /// TaskTypeId null until a setter fills them.
        /// </summary>
        private System.Boolean _Active;
        /// <summary>
        /// AddInfo1 to AddInfo9 are nine interchangeable string slots, and this class gives none of
        /// them a fixed meaning.
        /// </summary>
        private System.String _AddInfo1;
        private System.String _AddInfo2;
        private System.String _AddInfo3;
        private System.String _AddInfo4;
        private System.String _AddInfo5;
        private System.String _AddInfo6;
        private System.String _AddInfo7;
        private System.String _AddInfo8;
        private System.String _AddInfo9;
        /// <summary>
        /// BoId is a non-nullable int here, whereas MInventoryTask declares its BoId as nullable.
        /// </summary>
        private System.Int32 _BoId;
        private System.Boolean _Chargeable;
        /// <summary>
        /// The three customer group strings are stored independently; nothing here checks that a
        /// subgroup belongs to its group.
        /// </summary>
        private System.String _CustomerGroup;
        private System.String _CustomerMaingroup;
        private System.String _CustomerSubgroup;
        private System.String _Description;
        /// <summary>
        /// Duration is a double, so fractional values are kept; this class does not fix its unit.
        /// </summary>
        private System.Double _Duration;
        private System.Int32 _Id;
        /// <summary>
        /// Key is a string stored beside the numeric Id and BoId, and none of the three is derived
        /// from another.
        /// </summary>
        private System.String _Key;
        private System.String _PriceCurrency;
        private System.String _ServiceGroup;
        /// <summary>
        /// Nullable, so a service may be linked to no task type.
        /// </summary>
        private System.Nullable<Int32> _TaskTypeId;
        /// <summary>
        /// Type is a string here, unlike the int Type codes of MInventoryTask.
        /// </summary>
        private System.String _Type;
        private System.String _UnitOfMeasure;
        /// <summary>
        /// Both prices are strings, so number formatting, decimal separator or an empty value is
        /// kept as received and must be parsed by any code that computes with them; PriceCurrency
        /// is likewise a free string.
        /// </summary>
        private System.String _UnitPrice;
        private System.String _UnitPrice2;

		/// <summary>
		/// Active and Chargeable are independent flags, both false until set.
		/// </summary>
		public bool Active {
			get { 
				return this._Active; 
			}
			set{ 
				base.SetProperty(ref  this._Active, value, "Active"); 
			}
		}

		public string AddInfo1 {
			get { 
				return this._AddInfo1; 
			}
			set{ 
				base.SetProperty(ref  this._AddInfo1, value, "AddInfo1"); 
			}
		}

		public string AddInfo2 {
			get { 
				return this._AddInfo2; 
			}
			set{ 
				base.SetProperty(ref  this._AddInfo2, value, "AddInfo2"); 
			}
		}

		public string AddInfo3 {
			get { 
				return this._AddInfo3; 
			}
			set{ 
				base.SetProperty(ref  this._AddInfo3, value, "AddInfo3"); 
			}
		}

		public string AddInfo4 {
			get { 
				return this._AddInfo4; 
			}
			set{ 
				base.SetProperty(ref  this._AddInfo4, value, "AddInfo4"); 
			}
		}

		public string AddInfo5 {
			get { 
				return this._AddInfo5; 
			}
			set{ 
				base.SetProperty(ref  this._AddInfo5, value, "AddInfo5"); 
			}
		}

		public string AddInfo6 {
			get { 
				return this._AddInfo6; 
			}
			set{ 
				base.SetProperty(ref  this._AddInfo6, value, "AddInfo6"); 
			}
		}

		public string AddInfo7 {
			get { 
				return this._AddInfo7; 
			}
			set{ 
				base.SetProperty(ref  this._AddInfo7, value, "AddInfo7"); 
			}
		}

		public string AddInfo8 {
			get { 
				return this._AddInfo8; 
			}
			set{ 
				base.SetProperty(ref  this._AddInfo8, value, "AddInfo8"); 
			}
		}

		public string AddInfo9 {
			get { 
				return this._AddInfo9; 
			}
			set{ 
				base.SetProperty(ref  this._AddInfo9, value, "AddInfo9"); 
			}
		}

		public int BoId {
			get { 
				return this._BoId; 
			}
			set{ 
				base.SetProperty(ref  this._BoId, value, "BoId"); 
			}
		}

		public bool Chargeable {
			get { 
				return this._Chargeable; 
			}
			set{ 
				base.SetProperty(ref  this._Chargeable, value, "Chargeable"); 
			}
		}

		public string CustomerGroup {
			get { 
				return this._CustomerGroup; 
			}
			set{ 
				base.SetProperty(ref  this._CustomerGroup, value, "CustomerGroup"); 
			}
		}

		public string CustomerMaingroup {
			get { 
				return this._CustomerMaingroup; 
			}
			set{ 
				base.SetProperty(ref  this._CustomerMaingroup, value, "CustomerMaingroup"); 
			}
		}

		public string CustomerSubgroup {
			get { 
				return this._CustomerSubgroup; 
			}
			set{ 
				base.SetProperty(ref  this._CustomerSubgroup, value, "CustomerSubgroup"); 
			}
		}

		public string Description {
			get { 
				return this._Description; 
			}
			set{ 
				base.SetProperty(ref  this._Description, value, "Description"); 
			}
		}

		public double Duration {
			get { 
				return this._Duration; 
			}
			set{ 
				base.SetProperty(ref  this._Duration, value, "Duration"); 
			}
		}

		public int Id {
			get { 
				return this._Id; 
			}
			set{ 
				base.SetProperty(ref  this._Id, value, "Id"); 
			}
		}

		public string Key {
			get { 
				return this._Key; 
			}
			set{ 
				base.SetProperty(ref  this._Key, value, "Key"); 
			}
		}

		public string PriceCurrency {
			get { 
				return this._PriceCurrency; 
			}
			set{ 
				base.SetProperty(ref  this._PriceCurrency, value, "PriceCurrency"); 
			}
		}

		public string ServiceGroup {
			get { 
				return this._ServiceGroup; 
			}
			set{ 
				base.SetProperty(ref  this._ServiceGroup, value, "ServiceGroup"); 
			}
		}

		public System.Nullable<int> TaskTypeId {
			get { 
				return this._TaskTypeId; 
			}
			set{ 
				base.SetProperty(ref  this._TaskTypeId, value, "TaskTypeId"); 
			}
		}

		public string Type {
			get { 
				return this._Type; 
			}
			set{ 
				base.SetProperty(ref  this._Type, value, "Type"); 
			}
		}

		public string UnitOfMeasure {
			get { 
				return this._UnitOfMeasure; 
			}
			set{ 
				base.SetProperty(ref  this._UnitOfMeasure, value, "UnitOfMeasure"); 
			}
		}

		public string UnitPrice {
			get { 
				return this._UnitPrice; 
			}
			set{ 
				base.SetProperty(ref  this._UnitPrice, value, "UnitPrice"); 
			}
		}

		public string UnitPrice2 {
			get { 
				return this._UnitPrice2; 
			}
			set{ 
				base.SetProperty(ref  this._UnitPrice2, value, "UnitPrice2"); 
			}
		}
	}
}
