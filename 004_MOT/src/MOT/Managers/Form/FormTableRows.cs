/*
 * Row handlers for form tables. FormTableRow keeps an arbitrary row context and a sequence number
 * and is bound to its UI row by Init. FormTableRowBaseClass treats the context as an entity,
 * filling empty cells from it and writing dirty cells back on Submit. The generic FormTableRow<T>
 * sets the sequence from the entity id and types the entity.
 */
using System.Linq;
using MOT.Communication.Datatypes.Form;
using MOT.Model;
using MOT.Sql;
using MOT.ViewModel.Forms.Components;
using MOT.ViewModel.Forms.Components;
using MOT.Sql;
using MOT.Communication.Datatypes.Form;

namespace MOT.Managers.Form
{
    public abstract class FormTableRow : FormHandler
    {
        protected UITableRow uiRow;

        public abstract bool IsNewRow(MFormTable tbl);

        public int Seq { get; protected set; }

        public object RowContext { get; set; }

        public FormTableRow( object rowdContext)
        {
            this.RowContext = rowdContext;
        }
        public void Init(UITableRow uiRow)
        {
            this.uiRow = uiRow;
        }

        public virtual int Sequence
        {
            get
            {
                return Seq;
            }
        }
    }

    public abstract class FormTableRowBaseClass : FormTableRow
    {
        public FormTableRowBaseClass(BaseClass entity):base(entity)
        {
           
        }

        protected virtual BaseClass _Entity
        {
            get
            {
                return RowContext as BaseClass;
            }
        }

        public virtual int EntityId
        {
            get
            {
                return Seq;
            }
        }

        public override void InitField(UIFieldBase uiFld)
        {
            // A cell that already holds a value is left as is, so it is not overwritten from the
            // entity.
            if (uiFld.Value != null) {
                return;
            }
            uiFld.InitWithObject(_Entity, false);
        }

        public override void Submit()
        {
            if (_Entity == null)
            {
                return;
            }

            // Only dirty cells are written back, each submitted first; uiRow must have been set by
            // Init.
            foreach (var fld in uiRow.ColumnValues.Where(x => x.IsDirty())) 
            {
                fld.Submit();
                fld.WriteBackToObject(_Entity);
            }
        }
    }

    public class FormTableRow<T> : FormTableRowBaseClass where T : BaseClass
    {
        public FormTableRow(T entity, int entiyId) : base(entity)
        {
            Seq = entiyId;          
        }

        protected T Entity
        {
            get
            {
                return _Entity as T;
            }
        }

        public override bool IsNewRow(MFormTable tbl)
        {
            // An id of zero or below marks a row not yet stored, e.g. Seq -1 is new, Seq 12 is
            // not.
            return this.Seq <= 0;
        }
    }
}
