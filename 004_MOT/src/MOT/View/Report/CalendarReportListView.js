// Script of the CalendarReportListView page (CalendarReportListView.SetJSFilePath), put after the
// report list's script and before the page's view model is created.
// The page names its view model class (JSViewModelClass), which the renderer creates with new: it is the
// generic view model under this name. The bindings call no function of their own.
var CalendarReportListViewModelClass = LOKTemplate.UIX.ViewGenericModel;
