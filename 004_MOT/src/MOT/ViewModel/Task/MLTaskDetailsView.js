// Script of the MLTaskDetailsView page (MLTaskDetailsView.SetJSFilePath), put before the page's view model is created.
// The page's bindings bind to the members of its view model; executionLocationConverter, which the
// execution-location binding calls, comes from converters.js in the page head (HeaderExt).
