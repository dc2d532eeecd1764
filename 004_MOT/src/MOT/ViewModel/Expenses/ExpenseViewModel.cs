/*
 * Keeps the expense list of one calendar month in step with the expense storage. The constructor
 * subscribes to storage changes and loads once. After that, a month step, a storage change or a
 * save in the edit screen all end in Reload. Reload reads the expense-type list of values and the
 * month's expenses in a first handler, then a second handler swaps in the shown list, the type
 * list and the per-unit total. Deleting asks for confirmation and does nothing without the write
 * grant. Dispose must run so the storage stops calling back into a discarded view model.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using EvviRel.AppBase;
using EvviRel.AppBase.Gui;
using EvviRel.AppBase.Utilities;
using EvviRel.AppBase.Utils;
using EvviRel.AppBase.X;
using MOT.Communication.Datatypes;
using MOT.Communication.Datatypes.Lov;
using MOT.Storage;

namespace MOT.ViewModel.Expenses
{
    /// <summary>
    /// Expenses overview (ExpenseView, /resource/ExpensesOverview.html): the expenses of one month
    /// from ExpenseStorage with their total per unit, month navigation, and the ways to create and
    /// edit an expense (EditExpenseViewModel) or delete one.
    /// </summary>
    public class ExpenseViewModel : XViewModel
    {
        public const string StackMark = "ExpensesOverview";

        /// <summary>
        /// List of values of the expense types (code = MExpense.ExpType, text = its name).
        /// </summary>
        public const string LovMasterType = "EXPENSE";
        /// <summary>
        /// Passed with LovMasterType to LOVManager.GetLov in Reload; the codes of the returned
        /// entries are matched against an expense's type in GetExpensesNameForType.
        /// </summary>
        public const string LovGroupType = "EXPENSE_TYPE";

        /// <summary>
        /// Starts at the begin of the current month and only moves in whole months, which Reload
        /// relies on when it builds the range from this value to one millisecond before the next
        /// month.
        /// </summary>
        private DateTime _month = DateTime.Today.ToBeginOfMonth();
        private ObservableRangeCollection<MExpense> _filteredExpenses = new ObservableRangeCollection<MExpense>();
        private string _totalExpenses;

        /// <summary>
        /// Replaced, not cleared, on every load. Until the first load finishes it is empty, so
        /// names fall back to the raw codes. The edit screen gets whichever list instance is
        /// current when it opens.
        /// </summary>
        public List<MLOVEntry> ExpenseTypeList { get; private set; } = new List<MLOVEntry>();

        public MMenuCommand NewExpenseCommand { get; }

        public ExpenseViewModel()
        {
            NewExpenseCommand = new MMenuCommand(MApplication.GuiTranslate("ExpensesOverview_NewExpense", "New"), OnNewExpense, null, null);
            // Set once at construction. DeleteExpense checks ReadOnly again on every call.
            NewExpenseCommand.IsVisible = !ReadOnly;
            // Any change to the expense storage, including this screen's own deletes, reloads the
            // month. The event keeps a reference to this view model until Dispose removes the
            // handler.
            MLApplication.MLInstance.ExpenseManager.ExpenseStorage.StorageChanged += OnStorageChanged;
            Reload();
        }

        /// <summary>
        /// Without the write grant the expenses are only shown.
        /// </summary>
        public bool ReadOnly => !MLApplication.MLInstance.UserGrants.CanEXPENSES(true);

        /// <summary>
        /// Uses the current culture, so the month name follows the device language, followed by a
        /// four-digit year.
        /// </summary>
        public string CurrentMonth => _month.ToString("MMMM yyyy", CultureInfo.CurrentCulture);

        public ObservableRangeCollection<MExpense> FilteredExpenses
        {
            get => _filteredExpenses;
            set => SetProperty(ref _filteredExpenses, value);
        }

        public string TotalExpenses
        {
            get => _totalExpenses;
            set => SetProperty(ref _totalExpenses, value);
        }

        public void CurrentMonthExpense()
        {
            SetMonth(DateTime.Today.ToBeginOfMonth());
        }

        public void PreviousExpense()
        {
            SetMonth(_month.AddMonths(-1));
        }

        public void NextExpense()
        {
            SetMonth(_month.AddMonths(1));
        }

        /// <summary>
        /// CurrentMonth is raised at once, but the list and total change only when the load
        /// completes, so the header can briefly show the new month over the old expenses.
        /// </summary>
        private void SetMonth(DateTime month)
        {
            _month = month;
            OnPropertyChanged(nameof(CurrentMonth));
            Reload();
        }

        /// <summary>
        /// Name of an expense type for the list; the code itself when the list of values lacks it.
        /// </summary>
        public string GetExpensesNameForType(string type)
        {
            // Exact, case-sensitive code match; a type absent from the list, including null, is
            // returned unchanged.
            return ExpenseTypeList.FirstOrDefault(x => x.Code == type)?.Text ?? type;
        }

        public void SelectExpense(int id)
        {
            // Searches only the expenses of the shown month; an id not among them opens nothing.
            MExpense expense = FilteredExpenses.FirstOrDefault(x => x.Id == id);
            if (expense != null)
                OpenEditExpense(expense.Clone());
        }

        public void DeleteExpense(int id)
        {
            if (ReadOnly)
                return;
            // No reload is called here; the list refreshes only when the storage raises
            // StorageChanged after the delete.
            MApplication.Instance.ShowConfirmMessage(MApplication.Translate("Confirm", "Confirm"),
                MApplication.Translate("ExpensesOverview_ConfirmDelete", "Delete the expense?"),
                new MEventHandler(ev =>
                {
                    MLApplication.MLInstance.ExpenseManager.DeleteExpense(id);
                    return EventResult.OK(null);
                }));
        }

        private EventResult OnNewExpense(MEvent ev)
        {
            // Passing null, unlike the clone from SelectExpense, opens the editor with no existing
            // expense.
            OpenEditExpense(null);
            return EventResult.Canceled();
        }

        protected virtual void OpenEditExpense(MExpense expense)
        {
            XApplication.Instance.BackToLastScreenModel(this);
            // Reload runs after a save even if the storage raises no change event; when it raises
            // one as well, the month is simply loaded twice.
            var vm = new EditExpenseViewModel(expense, ExpenseTypeList) { OnExpenseSaved = Reload };
            var screen = MLApplication.MLInstance.XViewFatory.CreateWebViewScreen(EditExpenseView.HtmlViewConst, vm);
            XApplication.Instance.NavigateTo(screen, NavigationType.Back);
        }

        private void OnStorageChanged(object sender, ExpenseStorageChangeArgs e)
        {
            Reload();
        }

        /// <summary>
        /// Loads the types and the expenses of the shown month in the background and shows them.
        /// </summary>
        public void Reload()
        {
            // Start and end are copied into locals before the handler is queued, so a month change
            // while it runs doesn't alter this load's range.
            DateTime start = _month;
            // Example: for a month starting on the 1st of a 30-day month, the range ends on day 30
            // at 23:59:59.999, so an expense beginning at midnight of the next month is left out.
            DateTime end = _month.AddMonths(1).AddMilliseconds(-1);
            MLApplication.MLInstance.Platform.ExecuteEvent(new MEventHandler(
                (ev, pre) =>
                {
                    var types = MLApplication.MLInstance.LOVManager.GetLov(LovMasterType, LovGroupType);
                    // Entries without an MExpense are dropped, and the rest are sorted by Begin
                    // before they reach the list.
                    var expenses = MLApplication.MLInstance.ExpenseManager.GetExpenses(start, end, false)
                        .Select(x => x.MExpense).Where(x => x != null).OrderBy(x => x.Begin).ToList();
                    return EventResult.OK(Tuple.Create(types, expenses));
                },
                (ev, result) =>
                {
                    // A missing result or a result of another type leaves the previous list, types
                    // and total untouched.
                    var loaded = result?.ResultValue as Tuple<List<MLOVEntry>, List<MExpense>>;
                    if (loaded == null)
                        return;
                    // A null type list becomes an empty one, so name lookups and the edit screen
                    // never see null.
                    ExpenseTypeList = loaded.Item1 ?? new List<MLOVEntry>();
                    // ReplaceRange keeps the same collection instance, so the bound list refreshes
                    // in place and FilteredExpenses itself is not raised.
                    FilteredExpenses.ReplaceRange(loaded.Item2);
                    TotalExpenses = SumAmounts(loaded.Item2);
                }));
        }

        /// <summary>
        /// The amounts summed per unit, e.g. "120.50 CHF / 35 km"; amounts that are no number are left out.
        /// </summary>
        public static string SumAmounts(IEnumerable<MExpense> expenses)
        {
            // A null unit and an empty unit merge into one group, whose text loses its trailing
            // space through Trim. Example: "100,5" CHF, "20" CHF and "35" km give "120.5 CHF / 35
            // km" under a point-decimal culture; no expenses give an empty string.
            var sums = expenses
                .GroupBy(x => x.Unit ?? string.Empty)
                .Select(g => (g.Sum(x => ParseAmount(x.Amount) ?? 0m).ToString("0.##", CultureInfo.CurrentCulture) + " " + g.Key).Trim());
            return string.Join(" / ", sums);
        }

        public static decimal? ParseAmount(string amount)
        {
            // Null, empty or blank gives null, which SumAmounts counts as zero.
            if (string.IsNullOrWhiteSpace(amount))
                return null;
            decimal value;
            // Commas become points before parsing with the invariant culture, so "12,50" and
            // "12.50" both give 12.5. "1,234.5" turns into "1.234.5", fails to parse and gives
            // null.
            if (decimal.TryParse(amount.Trim().Replace(',', '.'), NumberStyles.Number, CultureInfo.InvariantCulture, out value))
                return value;
            return null;
        }

        public override void AssignMenuCommands(XScreen xcs)
        {
            xcs.AddMenuElement(NewExpenseCommand);
        }

        protected override void Dispose(bool disposing)
        {
            // Removes the handler added in the constructor, so the storage stops calling Reload on
            // a disposed view model.
            if (disposing)
                MLApplication.MLInstance.ExpenseManager.ExpenseStorage.StorageChanged -= OnStorageChanged;
            base.Dispose(disposing);
        }
    }
}
