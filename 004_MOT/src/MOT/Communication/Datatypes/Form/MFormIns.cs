/*
 * Identifies one form instance either by its FormId or by the composite of configuration, form
 * type, owner, task and extra parameter, and turns that identity into a where clause. Equals
 * follows the same two-way identity, and ToString likewise prefers the id. FatherId is carried as
 * a property but takes part in none of these.
 */
using EvviRel.AppBase.Db;
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Xml;

namespace MOT.Communication.Datatypes.Form
{
    public class MFormIns : BindableBase, IBean
    {

        #region Fields
        /// <summary>
        /// Every key is nullable, and null counts as a real key value: Equals matches it by
        /// equality and ToSqlWhere matches it with "is null".
        /// </summary>
        private int? _FatherId;

        private int? _ConfigId;

        private string _ExtraParam;

        private int? _FormId;

        private string _FormType;

        private int? _OwnerId;

        private int? _TaskId;
        #endregion

        /// <summary>
        /// A matching non-null FormId is enough for equality. If both ids are set and differ, the
        /// instances are not equal; otherwise equality falls back to the composite key.
        /// </summary>
        public override bool Equals(object obj)
        {
            var otherFormIns = obj as MFormIns;
            if (otherFormIns == null)
            {
                return false;
            }

            if (FormId != null && otherFormIns.FormId != null)
            {
                return FormId == otherFormIns.FormId;
            }

            // The string parts compare by value with ==, and two int? parts are equal when both
            // are null or both hold the same number.
            if (ConfigId == otherFormIns.ConfigId &&
                FormType == otherFormIns.FormType &&
                OwnerId == otherFormIns.OwnerId &&
                TaskId == otherFormIns.TaskId &&
                ExtraParam == otherFormIns.ExtraParam)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// The hash uses only the configuration and the form type. Instances equal by their
        /// composite fields share them, and so do two copies of one form, with or without its
        /// FormId, so such pairs behave as one key in hashed collections.
        /// </summary>
        public override int GetHashCode()
        {
            // The type is weighted by a multiplier so that swapped values give different sums.
            // Overflow wraps silently in the default unchecked context.
            return (ConfigId ?? 0).GetHashCode()
                + (FormType ?? "").GetHashCode() * 59;
        }

        #region Properties

        /// <summary>
        /// Bears the Transient attribute with CommTransient set and DBTransient cleared. It is not
        /// part of the identity used by Equals, GetHashCode, ToSqlWhere or ToString.
        /// </summary>
        [Transient(CommTransient = true, DBTransient = false)]
        public int? FatherId
        {
            get { return _FatherId; }
            set
            {
                SetProperty(ref this._FatherId, value);
            }
        }

        public virtual string getJavaEntityClassName()
        {
            return "ch.evvirel.mlogistics.monomot.comm.datatypes.form.MFormIns";
        }


        public int? ConfigId
        {
            get { return _ConfigId; }
            set
            {
                SetProperty(ref this._ConfigId, value);
            }
        }

        public string ExtraParam
        {
            get { return _ExtraParam; }
            set
            {
                SetProperty(ref this._ExtraParam, value);
            }
        }

        public int? FormId
        {
            get { return _FormId; }
            set
            {
                SetProperty(ref this._FormId, value);
            }
        }

        public string FormType
        {
            get { return _FormType; }
            set
            {
                SetProperty(ref this._FormType, value);
            }
        }

        public int? OwnerId
        {
            get { return _OwnerId; }
            set
            {
                SetProperty(ref this._OwnerId, value);
            }
        }

        public int? TaskId
        {
            get { return _TaskId; }
            set
            {
                SetProperty(ref this._TaskId, value);
            }
        }

        #endregion
        #region Constructors
        public MFormIns()
        {
        }

        /// <summary>
        /// Leaves ExtraParam null, so composite equality and the where clause both require a null
        /// ExtraParam.
        /// </summary>
        public MFormIns(int? taskId, int? formId, int? configId, int? ownerId, string formType)
        {
            TaskId = taskId;
            FormId = formId;
            ConfigId = configId;
            OwnerId = ownerId;
            FormType = formType;
        }
        /// <summary>
        /// Builds a composite key with no FormId, TaskId or ExtraParam. These three stay null, and
        /// ToSqlWhere will demand that they be null in the row.
        /// </summary>
        public MFormIns(string formType, int? ownerId, int? configId)
        {
            ConfigId = configId;
            OwnerId = ownerId;
            FormType = formType;
        }
        /// <summary>
        /// Only FormId is set, so equality with another instance that holds a FormId depends on the
        /// id alone.
        /// </summary>
        public MFormIns(int formId)
        {
            FormId = formId;
        }
        /// <summary>
        /// Emits one condition for each of the six keys, starting from "where 1=1" so that each
        /// condition can be appended with " and". Null keys become "is null" and are never omitted.
        /// Text values are quoted with embedded single quotes doubled, so a'b becomes 'a''b'. For
        /// example, ConfigId 3 with FormType X and the rest null gives ConfigId = 3, FormId is
        /// null, FormType = 'X', OwnerId is null, TaskId is null and ExtraParam is null.
        /// </summary>
        public string ToSqlWhere()
        {
            string hql = "where 1=1 ";
            if (ConfigId == null)
            {
                hql += " and ConfigId is null ";
            }
            else
            {
                hql += " and ConfigId = " + ConfigId;
            }
            if (FormId == null)
            {
                hql += " and FormId is null ";
            }
            else
            {
                hql += " and FormId = " + FormId;
            }
            if (FormType == null)
            {
                hql += " and FormType is null ";
            }
            else
            {
                hql += " and FormType = '" + FormType.Replace("'", "''") + "'";
            }
            if (OwnerId == null)
            {
                hql += " and OwnerId is null ";
            }
            else
            {
                hql += " and OwnerId = " + OwnerId;
            }
            if (TaskId == null)
            {
                hql += " and TaskId is null ";
            }
            else
            {
                hql += " and TaskId = " + TaskId;
            }
            if (ExtraParam == null)
            {
                hql += " and ExtraParam is null ";
            }
            else
            {
                hql += " and ExtraParam = '" + ExtraParam.Replace("'", "''") + "' ";
            }
            return hql;
        }
        /// <summary>
        /// FormId 12 gives "Form#12". Without an id the composite is shown, and null parts print as
        /// empty text, for example "Form[T, Owner:, Config:4]".
        /// </summary>
        public override string ToString()
        {
            if (FormId != null)
            {
                return "Form#" + FormId;
            }
            return "Form[" + FormType + ", Owner:" + OwnerId + ", Config:" + ConfigId + "]";
        }
        #endregion Constructors
    }
}
