using System;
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
using EvviRel.AppBase.UIXView;
using EvviRel.AppBase.UIXView.Panels.FlexPanel;
using EvviRel.Native.TableService.Query;
using EvviRel.AppBase.UIXView.Elements.Base;
using EvviRel.AppBase.Psl;
using ch.evvirel.mlogistics.evvirel;
using EvviRel.AppBase.UIXView.KOBinding.JS;
using MOT.Communication.Datatypes;
using ch.evvirel.mlogistics.comm;
using EvviRel.AppBase.Utils;
using EvviRel.AppBase.UIXView.KOBinding;
using EvviRel.AppBase.X;
using EvviRel.AppBase.UIXView.Panels.Footer;
using EvviRel.AppBase.Log;

namespace MOT.ViewModel.Task
{
    /// <summary>
    /// Base for the task material info screen; raises MaterialChanged so listeners can refresh.
    /// </summary>
    public abstract class MLAbstractTaskMaterialInfoViewModel : XViewModel
    {
        public event EventHandler MaterialChanged;
        
        /// <summary>
        /// Stack mark is a shorter path than the Html property; the two are not interchangeable.
        /// </summary>
        public const string StackMark = "/logistics/TaskMaterialInfo.html";
        
        public string Html => "/task/logistics/TaskMaterialInfo.html";
        
        protected void NotifyMaterialChanged()
        {
            // Raised with null event args; handlers must not read them.
            MaterialChanged?.Invoke(this, null);
        }
        
    }
}
