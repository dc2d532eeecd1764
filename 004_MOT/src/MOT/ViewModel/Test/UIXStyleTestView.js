// Script of the UIXStyleTestView page (UIXStyleTestView.SetJSFilePath), put before the page's view model is created.
// The other bindings bind to the members of its view model.

// "Open All" (true) and "Close All" (false): opens or closes every collapsable panel (details element).
function toggleCollapsablePanels(open) {
    var panels = document.getElementsByTagName('details');
    for (var i = 0; i < panels.length; i++) {
        panels[i].open = open;
    }
}
