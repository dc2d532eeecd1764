// Script of the SwitchProfileView page (SwitchProfileView.SetJSFilePath), put before the page's view model is created.
// The page's bindings call no function of their own: they bind to the members of its view model.
