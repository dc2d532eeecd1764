/*
 * Wraps a dialog proxy: the constructor links dialog and proxy both ways, and the menu methods
 * keep the local command list and the proxy's view model menu in step.
 */
using System.Collections.Generic;
using EvviRel.AppBase.Gui;
using EvviRel.AppBase.Proxy;

namespace EvviRel.AppBase.X
{
    public class XDialog
    {
        /// <summary>
        ///     configuration property to indicated the content type of the dialog
        /// </summary>
        public DialogType Type { get; set; }

        public IXDialogProxy Proxy { get; protected set; }


        private readonly List<MMenuCommand> _menu = new List<MMenuCommand>();

        public List<MMenuCommand> Menus => _menu;


        public XDialog(IXDialogProxy proxy, IXDialogMenuCommandProvider cmp)
        {
            Proxy = proxy;
            // Proxy is already set when the provider runs, so any command it adds also reaches the
            // view model, while SetDialog comes only afterwards.
            if (cmp != null) cmp.AssignMenuCommands(this);

            proxy.SetDialog(this);
        }

        public void Show()
        {
            Proxy.Show();
        }

        public void Hide(bool invalidated)
        {
            Proxy.Hide(invalidated);
        }

        public void AddMenuElement(MMenuCommand item)
        {
            // With no proxy or web view handler, only the local list changes.
            Proxy?.WebViewHandler?.ViewModel.AddMenuElement(item);
            Menus.Add(item);
        }

        public void RemoveMenuElement(MMenuCommand item)
        {
            Proxy?.WebViewHandler?.ViewModel.RemoveMenuElement(item);
            Menus.Remove(item);
        }

        public void ClearMenu()
        {
            Proxy?.WebViewHandler?.ViewModel.ClearMenu();
            Menus.Clear();
        }
    }
}
