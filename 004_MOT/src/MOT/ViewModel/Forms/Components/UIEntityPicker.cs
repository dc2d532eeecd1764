/*
 * An abstract picker field that lets the user choose a code from a search dialog built from
 * entries supplied by a subclass. OnPick asks BuildPickableEntryList for the entries and opens the
 * dialog. The chosen code is written to Value. Then, on the UI thread, navigation returns to the
 * form's first screen model and ReadablePickedValue is refreshed. Deleting runs the same callback
 * with an empty code, and the readable text is the raw value or "--".
 */
using EvviRel.AppBase;
using EvviRel.AppBase.Log;
using EvviRel.AppBase.X;
using MOT.Communication.Datatypes.Form;
using MOT.Communication.Datatypes.Lov;
using MOT.ViewModel.Forms.Components.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using EvviRel.AppBase.Proxy;
using EvviRel.AppBase.UIXView.Elements.Base;

namespace MOT.ViewModel.Forms.Components
{
    public abstract class UIEntityPicker : UIAbstractPicker
    {
        protected override string _toReadableStr()
        {
            if (string.IsNullOrEmpty(ValueStr) == false)
            {
                return ValueStr;
            }
            else
            {
                return "--";
            }
        }

        public UIEntityPicker()
        {

        }

        public override void Init(FormContext ctx)
        {
            base.Init(ctx);
            _context = ctx;
        }

        protected override void OnDelete()
        {
            OnSelectedFromDialogCallback("");
        }

        protected override void OnPick()
        {
            _openDialog(BuildPickableEntryList());
        }

        protected virtual IEnumerable<MLOVEntry> BuildPickableEntryList()
        {
            // The default gives an empty dialog; subclasses override this to supply real entries.
            return Enumerable.Empty<MLOVEntry>();
        }

        protected void _openDialog(IEnumerable<MLOVEntry> lov)
        {
            var search_dialog = new LovSearchDialog(
                new List<MLOVEntry>(lov),
                OnSelectedFromDialogCallback,
                Label
                );

            IXDialogProxy dialogProxy = MLApplication.MLInstance.XViewFatory.CreateWebViewDialogProxy(search_dialog.Html, search_dialog, null);
            var dialog = new XDialog(dialogProxy, search_dialog);
            XApplication.Instance.NavigateToDialog(dialog, search_dialog);
        }

        private void OnSelectedFromDialogCallback(String selectedCode)
        {
            Value = selectedCode;


            // Navigation and the readable-value refresh are postponed to the UI thread, after the
            // new value has been stored.
            MLApplication.MLInstance.PostponeExecuteInUI(() =>
            {
                XApplication.Instance.BackToFirstScreenModel((this.Form?.FormHandler?.ViewModel));
                OnPropertyChanged("ReadablePickedValue");
            });
        }
    }
}
