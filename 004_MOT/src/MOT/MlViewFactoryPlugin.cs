/*
 * Declares a view-factory plugin base that leaves building report signature dialogs to subclasses.
 */
using EvviRel.AppBase.X;
using MOT.ViewModel.Report;

namespace MOT
{
    public abstract class MlViewFactoryPlugin : IXViewFactoryPlugin
    {
        public abstract XDialog CreateSignatureDialog(ReportSignatureViewModel signatureViewModel);
    }
}
