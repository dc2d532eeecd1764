/*
 * Backs a dialog that shows a service-document URL and offers a single Ok menu entry that closes
 * it.
 */
using EvviRel.AppBase;
using EvviRel.AppBase.X;
using EvviRel.AppBase.Gui;
using EvviRel.AppBase.Gui.Command;

namespace LordaTia.ViewModel.Task;
public class LordaTiarviceDocsQRWM : XViewModel, IXDialogMenuCommandProvider {
    public const string StackMark = "/task/ServiceDocsQR.html";
    public string Url { get; set; }
    
    MMenuCommand okBtn;

    public LordaTiarviceDocsQRWM(string urlServiceDoc) {
        Url = urlServiceDoc;
        okBtn = new MMenuCommand(MApplication.GuiTranslate("ServiceDocsQR_Ok", "Ok"), null) {
            OnEvent = new MEventHandler(OnOkPre),
            Visible = true
        };
    }

    /// <summary>
    /// Closes the dialog and reports OK; nothing else happens.
    /// </summary>
    private EventResult OnOkPre(MEvent ev) {
        XApplication.Instance.CloseDialog(this, false);
        return EventResult.OK();
    }

    /// <summary>
    /// Implemented explicitly, so it can only be reached through the IXDialogMenuCommandProvider
    /// interface.
    /// </summary>
    void IXDialogMenuCommandProvider.AssignMenuCommands(XDialog xcs) {
        xcs.AddMenuElement(okBtn);
    }
}
