/*
 * Supplies an expense type list and an observable unit list, each with its selected entry, tied to
 * an ExpenseViewModel. SetExpenseType takes a type string, and Reset is also provided.
 */
namespace MOT.ViewModel.Expenses.Provider
{
    using EvviRel.AppBase.Utils;
    using MOT.Communication.Datatypes.Lov;
    using MOT.Sql.lov;
    using System.Collections.Generic;

    public interface IExpenseLovProvider
    {
        List<MLOVEntry> ExpenseTypeList { get; set; }
        MLOVEntry SelectedExpenseType { get; set; }

        ObservableRangeCollection<MLOVEntry> ExpenseUnitList { get; set; }
        MLOVEntry SelectedExpenseUnit { get; set; }

        ExpenseViewModel ExpenseViewModel { get; set; }

        void SetExpenseType(string type);
        void Reset();
    }
}
