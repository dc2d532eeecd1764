/*
 * Pairs a dialog with its view model, holding the model only weakly so that GetModel returns null
 * after collection.
 */
namespace EvviRel.AppBase.X;

using System;

public class ModelDialogWrapper
{
    private WeakReference _XViewModel;
    private XDialog _XDialog;
    public ModelDialogWrapper(XViewModel xvm, XDialog dialog)
    {
        _XViewModel = new WeakReference(xvm);
        _XDialog = dialog;
    }
    public XDialog GetDialog() => _XDialog;
    public XViewModel GetModel() => (XViewModel)_XViewModel.Target;
}
