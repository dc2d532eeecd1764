// Script of the message dialog page (YesNoCancelDialogView.SetJSFilePath), put before the page's view model is created.
// The dialog has no script of its own beyond the generic view model and the bindings of its text and buttons.
