// Script of the MLTasksListView page (MLTasksListView.SetJSFilePath), put before the page's view model is created.
// The page's bindings bind to the members of its view model; getRow0 to getRow3, getStatusCol and
// getPriorityCol, which each task row calls, come from converters.js in the page head (HeaderExt).
