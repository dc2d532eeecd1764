/*
 * Abstract base for task material info screens. It gives subclasses a MaterialChanged event and
 * the page constants they use. Subclasses call NotifyMaterialChanged to tell subscribers that the
 * material changed.
 */
using System;
using MOT.Communication.Datatypes.Task;
using MOT.Storage.OM;
using EvviRel.AppBase.Gui;
using MOT.Sql.task;
using EvviRel.AppBase.Gui.Command;
using EvviRel.AppBase;
using EvviRel.AppBase.UIXView;
using EvviRel.AppBase.UIXView.Panels.FlexPanel;
using EvviRel.AppBase.UIXView.Elements.Base;
using AppBase.UIXView.KOBinding.JS;
using MOT.Communication.Datatypes;
using EvviRel.AppBase.Utils;
using EvviRel.AppBase.UIXView.KOBinding;
using EvviRel.AppBase.X;
using static EvviRel.AppBase.UIXView.Panels.Footer;
using EvviRel.AppBase.Log;

namespace MOT.ViewModel.Task
{
    public abstract class MLAbstractTaskMaterialInfoViewModel : XViewModel
    {
        public event EventHandler MaterialChanged;
        
        /// <summary>
        /// The stack mark leaves out the "/task" prefix that Html carries, so the two are separate
        /// strings.
        /// </summary>
        public const string StackMark = "/logistics/TaskMaterialInfo.html";
        
        public string Html => "/task/logistics/TaskMaterialInfo.html";
        
        protected void NotifyMaterialChanged()
        {
            // The event is raised with null arguments, and nothing happens when there are no
            // subscribers.
            MaterialChanged?.Invoke(this, null);
        }
        
    }
}
