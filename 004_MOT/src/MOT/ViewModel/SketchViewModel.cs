using System;
using EvviRel.AppBase;
using EvviRel.AppBase.Gui;
using EvviRel.AppBase.WebView;
using EvviRel.AppBase.X;

namespace MOT.ViewModel
{
    /// <summary>
    /// Sketch dialog ("/task/Sketch.html", opened by UIPicturesHelper.EditPicture): the page draws on
    /// Sketch (a data URL, empty for a new sketch) and calls Save with the drawn image; the image
    /// and the picture's Id go to the onSave handler and the dialog closes.
    /// </summary>
    public class SketchViewModel : XViewModel, IXDialogMenuCommandProvider
    {
        private readonly Action<string, long> _onSave;

        public string Sketch { get; set; }

        /// <summary>Temporary attachment id of the edited picture; 0 for a new sketch.</summary>
        public long Id { get; set; }

        public WebViewHandler WebView { get; set; }

        public MMenuCommand CancelCommand { get; }

        public SketchViewModel(Action<string, long> onSave)
        {
            _onSave = onSave;
            CancelCommand = new MMenuCommand(MApplication.GuiTranslate("Cancel", "Cancel"), ev =>
            {
                Cancel();
                return EventResult.Canceled();
            }, null, null);
        }

        public void AssignMenuCommands(XDialog xcs)
        {
            xcs.AddMenuElement(CancelCommand);
        }

        /// <summary>Called by the page with the drawn image (base64).</summary>
        public void Save(string base64)
        {
            _onSave?.Invoke(base64, Id);
            XApplication.Instance.CloseDialog(this);
        }

        /// <summary>Called by the page when the sketch is dropped.</summary>
        public void Cancel()
        {
            XApplication.Instance.CloseDialog(this);
        }
    }
}
