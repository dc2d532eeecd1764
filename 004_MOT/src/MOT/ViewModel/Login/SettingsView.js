// Script of the SettingsView page (SettingsView.SetJSFilePath), put before the page's view model is created.
// The other bindings bind to the members of its view model (SettingsViewModel).

// "Send Log files" button: shows the hidden section with the credentials and the send button
// (SendLogToServerCommand).
function onButtonClick() {
    document.getElementById('sendLogSection').style.display = '';
}
