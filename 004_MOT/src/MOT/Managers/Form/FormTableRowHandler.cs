/*
 * Base for handlers of a form table: subclasses supply rows and add or delete them, Init must bind
 * the UI table first, and Submit then hands each UI row's submission to that row's own form
 * handler.
 */
using EvviRel.AppBase.X;
using MOT.Communication.Datatypes.Form;
using MOT.Model;
using MOT.ViewModel.Forms.Components;
using System.Collections.Generic;
using MOT.ViewModel.Forms.Components;
using MOT.Communication.Datatypes.Form;

namespace MOT.Managers.Form
{
    public abstract class FormTableRowHandler : FormHandler
    {
        protected UITable uiTbl;

        public abstract List<FormTableRow> GetRows(MFormTable mFormTable, object entity);
        
        public abstract bool AddNewRow(UITable tbl, XViewModel formVM = null);
        public abstract bool DeleteRow(UITable tbl, int index);

        public virtual void Init(UITable uiTbl)
        {
            this.uiTbl = uiTbl;
        }

        public override bool Handles(UITable uITable)
        {
            return false;
        }

        public virtual bool IsReadOnly(UITableRow row)
        {
            return false;
        }

        public override void Submit()
        {
            // Uses the table stored by Init; calling Submit before Init leaves uiTbl null.
            foreach (var r in uiTbl.Rows)
            {
                r.RowFormHandler.Submit();
            }
        }
    }
}
