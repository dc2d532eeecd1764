// Script of the CalendarItemDetailsView page (CalendarItemDetailsView.SetJSFilePath), put before the page's view model is created.
// The other bindings bind to the members of its view model (CalendarItemDetailsViewModel); the date and
// duration formats come from the page's converters.

// Whether the shown calendar item is a task (ITaskCalendarItem, which carries the TaskId).
function taskReferenced() {
    var vm = ko.dataFor(document.body);
    var item = vm ? ko.unwrap(vm.CalendarItem) : null;
    return !!item && typeof item.TaskId !== 'undefined';
}

// Label of a work activity: its activity and its info.
function getWorkActivityString(activity) {
    return [ko.unwrap(activity.Activity), ko.unwrap(activity.Info)].filter(function (text) { return text; }).join(' - ');
}
