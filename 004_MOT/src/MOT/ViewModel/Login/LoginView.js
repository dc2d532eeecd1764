// Script of the login page (LoginView.SetJSFilePath), put before the page's view model is created.
// The login page has no script of its own beyond the generic view model and its bindings.
