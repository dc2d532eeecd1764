using System;
using System.Collections.Generic;
using System.Linq;
using EvviRel.AppBase;
using EvviRel.AppBase.X;
using EvviRel.AppBase.Utils;
using EvviRel.AppBase.Gui;
using EvviRel.AppBase.Log;

using MOT.Model.DecisionNode;
using MOT.Communication.Datatypes.Decision;
using MOT.Model;

namespace MOT.ViewModel
{
    /// <summary>
    /// ViewModel of the DecisionNode Screen
    /// </summary>
    internal class DecisionNodeViewModel : XViewModel
    {
        #region CONSTANTS

        /// <summary>
        /// Masked name of the current screen. Use with GuiTranslate
        /// e.g. GuiTranslate(DecisionNodeViewModel.StackMark+".Textbox", "Textbox")
        /// </summary>
        public const String StackMark = "/nodedecisions/NodeDecisions.html";

        #endregion

        #region PROPERTIES

        /// <summary>
        /// Decision Nodes of the current screen
        /// </summary>
        public ObservableRangeCollection<DecisionNodeModel> Decisions { get; set; }

        /// <summary>
        /// Basic decision nodes received from the server
        /// </summary>
        public List<MDecision> DecisionsNode { get; set; }

        #endregion

        #region ATTRIBUTE

        /// <summary>
        /// Keeps the current decision id
        /// </summary>
        private int lastDecision;

        /// <summary>
        /// Keeps the start decision node id
        /// </summary>
        private int startNodeId;

        /// <summary>
        /// Menu command to close the view
        /// </summary>
        private MMenuCommand closeMi = new MMenuCommand(MApplication.GuiTranslate("ActivityReportDetails.Close", "Close"), null);

        #endregion

        /// <summary>
        ///  Constructor to create a ViewModel to handle a DecisionNodeViewModel
        /// </summary>
        /// <param name="decisions">List of all available nodes</param>
        /// <param name="nodeId">Selected node id</param>
        public DecisionNodeViewModel(List<MDecision> decisions, int nodeId)
        {
            // The list is kept by reference, so later changes by the caller are seen here.
            this.DecisionsNode = decisions;
            startNodeId        = nodeId;
            lastDecision       = nodeId;

            // Dumps the whole decision table to the log as fixed-width columns, one row per entry,
            // before any node is built.
            string output = "\r\n";
            foreach(MDecision d in decisions)
            {
                output += string.Format("{0,4} | {1,4} | {2,4} | {3,20} | {4,20} | {5,20} | {6}\r\n", d.NodeId, d.DecisionId, d.NextNodeId, d.NodeName, d.DecisionName, d.LinkName, d.TextToDisplay);
            }
            Logger.info(output);

            // Load first dcision node from server response
            this.Decisions = new ObservableRangeCollection<DecisionNodeModel>();
            // An empty list leaves Decisions empty; a non-empty list with no entry for nodeId
            // makes First() throw.
            if (this.DecisionsNode.Count > 0)
            {
                List<MDecision> decs = this.DecisionsNode.FindAll(e => e.NodeId == lastDecision);
                // Only the first entry of the start node is followed; its DecisionId becomes the
                // first question to show.
                lastDecision         = decs.First().DecisionId;
                this.Decisions.Add(BuildNexDecisions());
            }

            // Configure menu events
            closeMi.OnEvent.OnEventBackground = OnCloseDecisionNodeBack;
        }

        /// <summary>
        /// Close the DecisionNode Screen and open ActivityReportScreen (Background)
        /// </summary>
        /// <param name="ev">Event data</param>
        /// <param name="preResult">Result from the Pre-event</param>
        /// <returns>EventResult</returns>
        private EventResult OnCloseDecisionNodeBack(MEvent ev, EventResult preResult)
        {
            List<MDecision> decisionList = new List<MDecision>();
            foreach (DecisionNodeModel nm in Decisions)
            {
                // Each shown question is mapped back by matching its NodeId against DecisionId; an
                // unmatched one adds null to the list.
                decisionList.Add(DecisionsNode.FirstOrDefault(n => n.DecisionId == nm.NodeId));
            }

            // The start node id is passed for both of the first two arguments.
            MLApplication.MLInstance.MonoService.CompleteActivityReport(new VoidResultHandler(), startNodeId, startNodeId, decisionList);
            MOT.ViewModel.MainMenu.MlMainMenuViewModel.OpenActivityReportView();
            return EventResult.OK(null);
        }

        /// <summary>
        /// Create a DecisionNodeModel based on the current decision id
        /// This method collect all the information available about a node
        /// this can be:
        ///     The questions
        ///     The options of each question
        ///     
        /// </summary>
        /// <returns>New Decision node</returns>
        private DecisionNodeModel BuildNexDecisions()
        {
            // Every entry sharing the current DecisionId is one option of the same question; none
            // makes First() below throw.
            List<MDecision> decs = this.DecisionsNode.FindAll(e => e.DecisionId == lastDecision);
            
            List<DecisionOptionModel> decisionOptions = new List<DecisionOptionModel>();
            // The leading blank option with -1 lets the question start with no answer picked.
            decisionOptions.Add(new DecisionOptionModel("", -1));
            foreach (MDecision d in decs)
            {
                // Each option carries NextNodeId, which OnDecisionChanged parses back into the
                // next DecisionId.
                decisionOptions.Add(new DecisionOptionModel(d.NodeName, d.NextNodeId));
            }

            DecisionNodeModel node = new DecisionNodeModel(lastDecision, decs.First().TextToDisplay, decisionOptions);
            node.DecisionChanged += OnDecisionChanged;
            
            return node;
        }

        /// <summary>
        /// Handle the Decision Change event
        /// </summary>
        /// <param name="sender">who trigger the event</param>
        /// <param name="args">Event parameters (unused)</param>
        private void OnDecisionChanged(Object sender, EventArgs args)
        {
            DecisionNodeModel dm = sender as DecisionNodeModel;
            if (dm == null)
            {
                return;
            }
            // IndexOf gives -1 for a node no longer in the list, so iNdx 0 stops the trim loop
            // below.
            int iNdx = Decisions.IndexOf(dm) + 1;

            // Drops every question after the changed one, so a new answer rebuilds the chain from
            // that point.
            while (Decisions.Count > iNdx && iNdx > 0)
            {
                Decisions.Remove(Decisions.Last());
            }

            // With an empty caption no follow-up is added and the last remaining question becomes
            // current.
            if (dm.DecisionCaption.IsNullOrEmpty())
            {
                lastDecision = Decisions.Last().NodeId;
                return; //we have an empty Caption
            }

            // SelectedOption must be numeric; a non-numeric value makes int.Parse throw.
            lastDecision = int.Parse(dm.SelectedOption);
            Decisions.Add(BuildNexDecisions());
        }

        /// <summary>
        /// Assign Menu View Commands
        /// </summary>
        /// <param name="xcs">XScreen</param>
        public override void AssignMenuCommands(XScreen xcs)
        {
            xcs.AddMenuElement(closeMi);
        }
    }
}
