/*
 * Abstract partial base for task material screens. This part holds only the HTML page path and the
 * stack mark that subclasses share for navigation.
 */
using MOT.Communication.Datatypes.Task;
using MOT.Storage.OM;
using EvviRel.AppBase.Gui;
using MOT.Sql.task;
using EvviRel.AppBase.Gui.Command;
using EvviRel.AppBase;
using EvviRel.AppBase.UIXView.Elements.Base;
using EvviRel.AppBase.X;
using EvviRel.AppBase.UIXView;
using EvviRel.AppBase.UIXView.Panels.FlexPanel;
using MOT.Communication.Datatypes;
using AppBase.UIXView.KOBinding.JS;
using static EvviRel.AppBase.UIXView.Panels.Footer;
using EvviRel.AppBase.Log;

namespace MOT.ViewModel.Task
{
    public abstract partial class MLAbstractTaskMaterialsViewModel : XViewModel
    {
        public const string Html = "/task/logistics/TaskMaterial.html";

        public static readonly string StackMark = "TASK_MATERIALS";
    }
}
