// Script of the legacy screen wrapper page (LegacyScreenWrapperView.SetJSFilePath), put before the page's view model is created.
// LegacyScreenWrapperView.LoadJSViewModel puts cs2js('Src', '<source>'); in place of the line below,
// which hands the source of the wrapped screen to the page.
[KONOMAPAGETITLE]
