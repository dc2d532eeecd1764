/*
 * Shows the decisions of a task's decision node, sorted by link name, and lets the user pick one,
 * identified by its next node id, before proceeding. The chosen id is kept in TempEntityStorage
 * under the key TaskDecisionsNode, and the constructor reads that key to preselect the last
 * choice. On Proceed, the screen is closed and the reports listed on the chosen decision are
 * removed when a different choice was stored earlier. The new choice is then stored and a task FSM
 * event is dispatched.
 */
using System.Collections.Generic;
using System.Linq;
using EvviRel.AppBase;
using EvviRel.AppBase.Gui;
using EvviRel.AppBase.Utils;
using EvviRel.AppBase.X;
using MOT.Bl.TaskFSM;
using MOT.Communication.Datatypes.Decision;
using MOT.Communication.Datatypes.Task;
using MOT.Managers;
using MOT.Storage;

namespace MOT.ViewModel.Task
{
    public class DecisionsNodeChoiceViewModel : XViewModel
    {
        public const string StackMark = "/task/DecisionsNodeChoice.html";

        // Menu commands
        protected MMenuCommand MiGo = new MMenuCommand(MApplication.GuiTranslate("DecisionsNodeChoiceViewModel_Proceed", "Proceed"));

        // Bound fields
        private List<MDecision> _decisionNodes;
        public List<MDecision> DecisionNodes
        {
            get => _decisionNodes;
            set => SetProperty(ref _decisionNodes, value);
        }

        private int? _decisionNodeId;
        public int? DecisionNodeId
        {
            get => _decisionNodeId;
            set
            {
                SetProperty(ref _decisionNodeId, value);
                // IsValid is recomputed on every change, including the preselection in the
                // constructor, and is true only while an id is set.
                IsValid = CanProceed();
            }
        }

        private bool _isValid;
        public bool IsValid
        {
            get => _isValid;
            set => SetProperty(ref _isValid, value);
        }

        // Fields
        public string Title { get; set; }

        private MTask _task;
        private TaskFsmEvent _evtToDispatch;


        public DecisionsNodeChoiceViewModel(MTask task, TaskFsmEvent evtToDispatch)
        {
            _task = task;
            _evtToDispatch = evtToDispatch;

            MiGo.OnEvent.OnEventPre = Proceed;

            DecisionNodes = task.DecisionNode.Decisions.OrderBy(e => e.LinkName).ToList();
            Title = task.DecisionNode.Title;

            // Restores the earlier choice, or null when none is stored, which leaves IsValid
            // false.
            DecisionNodeId = TempEntityStorage.Get<int?>("TaskDecisionsNode", null);
        }

        public override void AssignMenuCommands(XScreen xcs)
        {
            xcs.AddMenuElement(MiGo);
        }

        private bool CanProceed()
        {
            if (!DecisionNodeId.HasValue)
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        private EventResult Proceed(MEvent ev)
        {
            XApplication.Instance.BackToPreviousScreen();

            // Maps the chosen id back to its decision by NextNodeId; decision is null when no
            // entry matches.
            var decision = _task.DecisionNode.Decisions.Find(e => e.NextNodeId == DecisionNodeId);

            var keyValue = TempEntityStorage.Get<int?>("TaskDecisionsNode", null);

            // Reports are removed only when a choice was stored before and it differs from the new
            // decision's next node. For example, stored 5 and chosen 7 removes the reports of the
            // decision leading to 7, while a first choice or the same choice removes nothing.
            if (keyValue.HasValue && decision != null && (keyValue ?? 0) != decision.NextNodeId)
            {
                foreach (var report in decision.Reports.OrEmptyIfNull())
                {
                    MLApplication.MLInstance.ReportManager.Remove(_task.Id, TBReportStorageEntry.EntityType.Task, report.ReportType, taskAllocId: _task.TaskAllocId);
                }
            }

            new TempEntityStorage().Store("TaskDecisionsNode", DecisionNodeId);

            if (DecisionNodeId != null)
            {
                // Without an event from the caller, a CloseEvent flagged with DecisionNodeTaken is
                // dispatched.
                MLApplication.MLInstance.MOTModel.TaskModel.TaskFSM.DispatchTaskEvent(_evtToDispatch ?? new CloseEvent() { DecisionNodeTaken = true }, _task, null);
            }

            return EventResult.Canceled();
        }
    }
}
