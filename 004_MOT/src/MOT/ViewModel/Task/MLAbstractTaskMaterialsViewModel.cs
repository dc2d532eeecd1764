using ch.evvirel.mlogistics.core.Controller;
using ch.evvirel.mlogistics.core.Service;
using ch.evvirel.mlogistics.core.X;
using ch.evvirel.mlogistics.ui;
using MOT.Communication.Datatypes.Task;
using MOT.Storage.OM;
using EvviRel.AppBase.Gui;
using MOT.Sql.task;
using ch.evvirel.logos.x;
using EvviRel.AppBase.Gui.Command;
using EvviRel.AppBase;
using EvviRel.Native.TableService.Query;
using EvviRel.AppBase.UIXView.Elements.Base;
using EvviRel.AppBase.Psl;
using EvviRel.AppBase.X;
using EvviRel.AppBase.UIXView;
using ch.evvirel.mlogistics.evvirel;
using EvviRel.AppBase.UIXView.Panels.FlexPanel;
using EvviRel.AppBase.UIXView.Elements.Extended;
using ch.evvirel.mlogistics.comm;
using MOT.Communication.Datatypes;
using EvviRel.AppBase.UIXView.KOBinding.JS;
using EvviRel.AppBase.UIXView.Panels.Footer;
using EvviRel.AppBase.Log;

namespace MOT.ViewModel.Task
{
    /// <summary>
    /// Base for the task materials screen; holds only its page path and stack mark.
    /// </summary>
    public abstract class MLAbstractTaskMaterialsViewModel : XViewModel
    {
        public const string Html = "/task/logistics/TaskMaterial.html";

        /// <summary>
        /// Marker used to find this screen on the navigation stack.
        /// </summary>
        public static readonly string StackMark = "TASK_MATERIALS";
    }
}
