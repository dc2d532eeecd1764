/*
 * Offers a menu command that downloads the SNA list PDF for the current vanstock and opens it,
 * next to the given list of SNA spare entries. The constructor hooks the command's pre-event to
 * OnGetSNAPDFPre, which starts PrintSNAMaterialsPDF without awaiting it and returns a canceled
 * result. The download runs on a worker task while the activity screen is shown. The body is
 * opened under a temp file name built from the response, failures are logged and reported to the
 * user, and the finally block hides the screen.
 */
using EvviRel.AppBase;
using EvviRel.AppBase.Gui;
using EvviRel.AppBase.Gui.Command;
using EvviRel.AppBase.Log;
using EvviRel.AppBase.X;
using MOT.Managers;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Threading;
using System.Threading.Tasks;
using EvveTra.Communication;
using EvveTra.Communication.Datatypes;
using EvveTra.Communication.Datatypes.Task;

namespace LordaTia.ViewModel.CustomFeatures.DailyNeederMaterials
{
    public class LordaTiaSNAMaterialsViewModel : XViewModel
    {
        private List<MWCSNASpareEntry> _snaEntries;
        public List<MWCSNASpareEntry> SNAEntries { get => _snaEntries; set => SetProperty(ref _snaEntries, value); }

        public LordaTiaSNAMaterialsViewModel(List<MWCSNASpareEntry> entries)
        {
            SNAEntries = entries;

            // The command does its work in this pre-event handler.
            getPDFCommand.OnEvent.OnEventPre = OnGetSNAPDFPre;
        }

        private MMenuCommand getPDFCommand = new MMenuCommand(MApplication.GuiTranslate("LordaTiaSNAMaterialsViewModel_GET_SNAPDF", "Get SNA PDF", Array.Empty<object>()), null);

        private EventResult OnGetSNAPDFPre(MEvent ev)
        {
            PrintSNAMaterialsPDF();
            // PrintSNAMaterialsPDF is async void, so it runs on this thread up to its first await
            // and then returns, and the canceled result is given while the request is still
            // running.
            return EventResult.Canceled();
        }

        private async void PrintSNAMaterialsPDF()
        {
            // The token from the activity screen is passed to the server call, so the request can
            // see a cancel made on that screen.
            CancellationToken? ct = MApplication.Instance.Platform.ShowActivityScreen(true);
            MGetSNAListDocumentResponse lResponse = null;
            try
            {
                MGetSNAListDocumentRequest request = new MGetSNAListDocumentRequest { VanstockID = VanstockManager.Instance.Vanstock.Id };
                lResponse = await System.Threading.Tasks.Task.Run(() => { return MonoServiceEvveTra.EvveTraInstance.RetrieveSNAListDocument(ct, request); });
                // A null response opens nothing, and the finally block still hides the activity
                // screen.
                if (lResponse != null)
                {
                    // The temp file name takes the response's file name and extension, and the
                    // body is then opened under that name.
                    string tempFilename = MApplication.Instance.Platform.FileSystemService.buildtempFilename(-1L, -1, -1L, lResponse.Filename, lResponse.FileExtension, 0);
                    MApplication.Instance.Platform.FileSystemService.OpenFile(tempFilename, lResponse.Body);
                }
            }
            catch (Exception ex)
            {
                Logger.error(ex);
                MApplication.Instance.ShowMessage(MApplication.Translate("Error", "Error", Array.Empty<object>()), MApplication.Translate("LordaTiaSNAMaterialsViewModel_ErrorRetrivingSNAPDF", "Error in comminucation to server.", Array.Empty<object>()));

            }
            finally
            {
                MApplication.Instance.Platform.HideActivityScreen();
            }
        }

        public override void AssignMenuCommands(XScreen xcs)
        {
            xcs.AddMenuElement(getPDFCommand);
        }
    }
}
