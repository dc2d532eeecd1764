// Script of the ExpenseView page (ExpenseView.SetJSFilePath), put before the page's view model is created.
// The other bindings bind to the members of its view model (ExpenseViewModel).

// ApprovalStatusType: NotDecided = 0, Approved = 10, Discarded = 20.
function isExpenseApproved(expense) {
    return ko.unwrap(expense.ApprovalStatus) == 10;
}

// Background of an expense row after its approval status.
function getStatusCol(expense) {
    switch (ko.unwrap(expense.ApprovalStatus)) {
        case 10: return '#90EE90';
        case 20: return '#F08080';
        default: return '#FFFFFF';
    }
}
