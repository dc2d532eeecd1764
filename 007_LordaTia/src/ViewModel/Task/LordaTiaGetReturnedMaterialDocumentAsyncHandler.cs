/*
 * Receives the reply to a returned-material document request. An error is logged and shown. A
 * non-null reply is written to a temporary file and opened, and then the entry given at
 * construction, if any, is marked as printed.
 */
using System;
using EvviRel.AppBase;
using EvviRel.AppBase.Model;
using MOT.Communication;
using MOT.Communication.Datatypes;
using EvveTra.Communication.Datatypes.Warehousing;

namespace LordaTia.ViewModel.Task;

public class LordaTiaGetReturnedMaterialDocumentAsyncHandler: BindableBase, IAsyncResultHandler<MWCReturnMaterialResponse>
{
    MWCRerutnMaterialEntry _entryToBeUpdated;
    public LordaTiaGetReturnedMaterialDocumentAsyncHandler(MWCRerutnMaterialEntry entryToBeUpdated)
    {
        _entryToBeUpdated = entryToBeUpdated;
    }

    public LordaTiaGetReturnedMaterialDocumentAsyncHandler()
    {
    }

    public void AsyncResultHandler(MRpcMessage msg, MWCReturnMaterialResponse result, Exception exception)
    {
        // On error nothing is opened and the entry stays unmarked.
        if (exception != null) { //error
            EvviRel.AppBase.Log.Logger.error(exception);
            MApplication.Instance.ShowMessage(MApplication.Translate("Error", "Error"),
                exception.Message, EvviRel.AppBase.MessageType.Error);
            return;
        }
        if (result != null)
        {   
            string _outputFile = MApplication.Instance.Platform.FileSystemService.buildtempFilename(-1, 200007, -1, "ReturnedMaterial", result.FileType);
            MApplication.Instance.Platform.FileSystemService.OpenFile(_outputFile, result.Document);
            // The parameterless constructor leaves the entry null, so on that path the file is
            // only opened.
            if (_entryToBeUpdated != null) _entryToBeUpdated.Printed = true;
        }
    }
}
