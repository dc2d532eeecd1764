/*
 * Plug-in contract that builds a signature dialog from a report signature view model.
 */
using EvviRel.AppBase.X;
using MOT.ViewModel.Report;
using MOT.ViewModel.Task;

namespace MOT {
  public interface IXViewFactoryPlugin
  {
    XDialog CreateSignatureDialog( ReportSignatureViewModel signatureViewModel );
  }
}
