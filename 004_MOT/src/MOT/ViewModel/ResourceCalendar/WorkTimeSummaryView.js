// Script of the WorkTimeSummaryView page (WorkTimeSummaryView.SetJSFilePath), put before the page's view model is created.
// The other bindings bind to the members of its view model (WorkTimeSummaryViewModel); the rows are
// calendar entries (QrPlannedCalendar) whose times come as date strings.

// An entry that has ended: its heading takes the first work start and last work end.
function isEndedPlanned(entry) {
    return !!ko.unwrap(ko.unwrap(entry).Ended);
}

// Date heading of an entry: the day it begins, and the day it ends when that is another day.
function getDateString(begin, end) {
    var from = begin ? new Date(begin).toLocaleDateString() : '';
    var to = end ? new Date(end).toLocaleDateString() : '';
    return to && to !== from ? from + ' - ' + to : from;
}

// Time from begin to end as hours:minutes.
function getDurationString(begin, end) {
    if (!begin || !end)
        return '';
    var minutes = Math.round((new Date(end) - new Date(begin)) / 60000);
    return Math.floor(minutes / 60) + ':' + ('0' + minutes % 60).slice(-2);
}

// Planned times: the interval from begin to end as clock times.
function getInterval(begin, end) {
    var time = function (value) {
        return value ? new Date(value).toLocaleTimeString([], { hour: '2-digit', minute: '2-digit' }) : '';
    };
    return time(begin) + ' - ' + time(end);
}

// Whether the entries at the two indexes of the list fall on the same day (as their headings show it),
// so that a date heading is shown only where the day changes.
function sameDateString(list, first, second) {
    var day = function (entry) {
        entry = ko.unwrap(entry);
        return new Date(ko.unwrap(isEndedPlanned(entry) ? entry.FirstWorkStart : entry.Begin)).toDateString();
    };
    var entries = ko.unwrap(list);
    return day(entries[first]) === day(entries[second]);
}
