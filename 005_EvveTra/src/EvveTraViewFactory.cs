/*
 * Adds a screen builder for material search that shows an EvveTraMaterialSearchViewModel in a web
 * view loading the MaterialsSearch page under /logistics, through the base CreateWebViewScreen.
 */
using MOT;
using MOT.ViewModel.Attachment;
using MOT.ViewModel.Task;
using MOT.ViewModel.Vanstock.Old;
using MOT.Communication.Datatypes;
using MOT.Communication.Datatypes.Task;
using MOT.Storage.OM;
using MOT.ViewModel.TaskList;
using EvviRel.AppBase;
using EvviRel.AppBase.X;
using AppbaseX = EvviRel.AppBase.X;
using XApplication = EvviRel.AppBase.X.XApplication;
using Task = MOT.Communication.Datatypes.Task.MTask;
using MOT.ViewModel.Utility;

namespace EvveTra
{
    public abstract class EvveTraViewFactory : MlViewFactory
    {
        public AppbaseX.XScreen CreateMaterialSearchViewScreen(EvveTraMaterialSearchViewModel vm)
        {
            return base.CreateWebViewScreen("/logistics/MaterialsSearch.html", vm);
        }
    }
}
