/*
 * Drives one node of a network workflow. It wraps a Node, builds a UIFormModel for the node's main
 * form and for each additional form, and for fork nodes gathers the outgoing links as the
 * decisions to choose from. Menu commands get their handlers in the constructor. Back, ignore and
 * feedback are passed to the owning NetworkViewModel. Confirming validates the forms and runs
 * their save scripts, then hands the node and the chosen decision to the Confirmed delegate. A
 * plugin may be opened automatically after construction, and its completion callback can confirm
 * the node.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MOT.Communication.Datatypes.Form;
using MOT.Communication.Datatypes.Lov;
using MOT.Communication.Datatypes.Networks;
using MOT.Communication.Datatypes.Task;
using MOT.ContextMap;
using MOT.Helpers;
using MOT.Model.Network;
using MOT.ViewModel.Forms;
using MOT.ViewModel.Forms.Components;
using MOT.ViewModel.Task;
using EvviRel.AppBase;
using EvviRel.AppBase.Gui;
using EvviRel.AppBase.Gui.Command;
using EvviRel.AppBase.Log;
using EvviRel.AppBase.Utils;
using EvviRel.AppBase.X;
using Newtonsoft.Json;

namespace MOT.ViewModel.Networks
{
    public class NodeViewModel : XViewModel
    {
        /// <summary>
        /// The constructor stores this view model in every form context under this key.
        /// </summary>
        public const string NodeFromCtxAttributeKey = "NodeVM";
        private Node _currentNode;

        /// <summary>
        /// Called by ConfirmNode with the current node and the chosen link's end node, or null for
        /// a non-fork node. While it is null, ConfirmNode still validates and runs save scripts but
        /// neither submits nor finishes the node.
        /// </summary>
        [JsonIgnore] public OnConfirm Confirmed { get; set; }

        public INode Node => _currentNode.NodeDt;
        private List<INodeLink> _links;

        /// <summary>
        /// Filled once in the constructor and only for fork nodes, sorted by ShowSequence and then
        /// Name; for any other node it stays empty.
        /// </summary>
        public List<INodeLink> Links
        {
            get
            {
                return _links;
            }
        }

        private string _selecetedLink;

        /// <summary>
        /// Holds the chosen link's end node id as a string, not a link name. ConfirmNode compares
        /// it with End.Id.ToString(), and SetSuggestedDecision turns a ChooseName into this id.
        /// </summary>
        public string SelectedLink
        {
            get
            {
                return _selecetedLink;
            }
            set
            {
                SetProperty(ref _selecetedLink, value);
            }
        }

        
 
        /// <summary>
        /// Takes only the first screen of each form and drops forms whose screen list is null or
        /// empty, so the count can be lower than FormCount.
        /// </summary>
        public List<UIScreen> Screens
        {
            get
            {
                return UiFormModels.Select(x => x.Form.Screens.OrEmptyIfNull().FirstOrDefault()).Where(x => x != null).ToList();
            }
        }

        
        public int FormCount => UiFormModels.Count;
        /// <summary>
        /// The node's main form comes first when present, followed by the additional forms in
        /// SequenceNr order.
        /// </summary>
        public List<UIFormModel> UiFormModels { get; private set; } = new List<UIFormModel>();
        
        [JsonIgnore]
        private NetworkViewModel _networkModel;
        
        public object InternalPlugInModel { get; set; }
        public string PlugInName { get; set; }

        [JsonIgnore] public MTask Task { get; private set; }
        public int? TaskId => Task?.Id;
        
        public static readonly string StackMarker = "Node";

        /// <summary>
        /// Each of these commands gets its handler through OnEvent.OnEventPre in the constructor;
        /// AssignMenuCommands decides which ones reach a screen.
        /// </summary>
        protected MMenuCommand MiConfirm = new MMenuCommand(MApplication.GuiTranslate("NodeViewModel_ConfirmNode", "Confirm"));

        protected MMenuCommand MiBack = new MMenuCommand(MApplication.GuiTranslate("NodeViewModel_BackNodeMi", "Node Back"));

        protected MMenuCommand MiFeedBack = new MMenuCommand(MApplication.GuiTranslate("NodeViewModel_MiFeedBack", "Feedback Network Error"));

        protected MMenuCommand MiIgnore = new MMenuCommand(MApplication.GuiTranslate("NodeViewModel_IgnoreNetwork", "Ignore Network"));

        protected MMenuCommand MiDetails = new MMenuCommand(MApplication.GuiTranslate("NodeViewModel_TaskOverview", "View Task"));

        protected MMenuCommand MiBackScreen = new MMenuCommand(MApplication.GuiTranslate("NodeViewModel_BackScreenMi", "Screen Back"));

        public NodeViewModel(Node node, NetworkViewModel networkViewModel)
        {
            _currentNode = node;
            _networkModel = networkViewModel;
            Task = networkViewModel.Task;
            Logger.info($"@@@@@ Network: { _networkModel.Network.NetworkDt.Id}  TaskId: { TaskId?.ToString() ?? "-" } @@@@@");
            Logger.info($"Node : {node.LocalizedText}  - {node.Name} - Id {node.NodeId}");
            
            //============         ALL FORMS IN LIST         ==============================
            if (node.Form != null)
            {
                var formViewModel = new UIFormModel(networkViewModel.Task);
                // Each form gets its own network JS adapter from the FormManager, bound to this
                // view model.
                formViewModel.SetForm(node.Form as MForm,  MLApplication.MLInstance.FormManager.AddNetworkAdditionalJSAdapter(this, null) );
                formViewModel.Form.FormCtx.SetAttribute(NodeFromCtxAttributeKey, this);

                Logger.info($"Forms: ");

                foreach (var screen in formViewModel.Form.Screens)
                {
                    // A screen with no fields, or with only hidden fields, is marked hidden.
                    if (screen.IsEmptyOrAllHiddenFields())
                    {
                        screen.Hidden = true;
                    }

                    foreach (var fieldBase in screen.Fields)
                    {
                        Logger.info($"\t\t\t\t : {fieldBase.Field.SortSeq}  - {fieldBase.Field.FieldName} ] {fieldBase.Field.Label}");
                    }
                }

                UiFormModels.Add(formViewModel);
            }

            if (Node.AdditionalForms != null)
            {
                // Sorts the additional forms by SequenceNr and writes them back into the node's
                // own list, so the list stays ordered after this point. Cast<MForm> throws
                // InvalidCastException if any entry is not an MForm.
                var addForms = Node.AdditionalForms.Cast<MForm>().OrderBy(s => s.SequenceNr).ToList();
                Node.AdditionalForms.Clear();
                Node.AdditionalForms.AddRange(addForms);

                foreach (var form in Node.AdditionalForms.OrEmptyIfNull())
                {
                   

                    var formViewModel = new UIFormModel(networkViewModel.Task);
                    formViewModel.SetForm(form as MForm, MLApplication.MLInstance.FormManager.AddNetworkAdditionalJSAdapter(this, null));
                    formViewModel.Form.FormCtx.SetAttribute(NodeFromCtxAttributeKey, this);

                    Logger.info($"Forms: ");

                    foreach (var screen in formViewModel.Form.Screens)
                    {
                        if (screen.IsEmptyOrAllHiddenFields())
                        {
                            screen.Hidden = true;
                        }

                        foreach (var fieldBase in screen.Fields)
                        {
                            Logger.info($"\t\t\t\t : {fieldBase.Field.SortSeq}  - {fieldBase.Field.FieldName} ] {fieldBase.Field.Label}");
                        }
                    }

                    UiFormModels.Add(formViewModel);
                }
            }
            //============         ALL FORMS IN LIST         ==============================
            
            
            MiConfirm.OnEvent.OnEventPre = ConfirmNode;

            InternalPlugInModel = GetInnerPlugInModel(node);
            // The display name comes from the TASKSTATUSNET_PLUGIN list of values; if the code is
            // not found there, the raw plugin code is used.
            if (!node.PlugIn.IsNullOrEmpty())
            {
                var entry = LovHelper.GetByCode<MLOVEntry>(MLApplication.MLInstance.LOVManager.GetLov("TASKSTATUSNET_PLUGIN", "TASKSTATUSNET_PLUGIN"), node.PlugIn);
                PlugInName = entry != null ? entry.Text : node.PlugIn;
            }



            MiBack.OnEvent.OnEventPre = BackNode;
            MiBackScreen.OnEvent.OnEventPre = BackScreen;
            MiIgnore.OnEvent.OnEventPre = IgnoreNetwork;
            MiFeedBack.OnEvent.OnEventPre = FeedBack;

            _links = new List<INodeLink>();
            if (_currentNode.IsForkNode)
            {
                string suggestedDecision = null;
                Logger.info($"Decisions: ");
                foreach (var nodeLink in _currentNode.OutgoingLinks)
                {
                    // Only the first link whose end node Id equals AutomaticChosenNodeId is taken.
                    // Its Name is used, or the end node's Name when the link has none.
                    // SetSuggestedDecision later looks this string up by ChooseName.
                    if (suggestedDecision == null && _currentNode.NodeDt.AutomaticChosenNodeId != null)
                    {
                        if (networkViewModel.Network.GetNode(nodeLink.Link.EndNodeId)?.NodeDt?.Id == _currentNode.NodeDt.AutomaticChosenNodeId)
                        {
                            suggestedDecision = nodeLink.Name ?? networkViewModel.Network.GetNode(nodeLink.Link.EndNodeId).Name;
                        }
                    }

                    // Copies the node link's localized text onto the link object that goes into
                    // Links.
                    nodeLink.Link.LocalizedText = nodeLink.LocalizedText;
                    _links.Add(nodeLink.Link);


                }

                // For example, links with (ShowSequence, Name) of (1, "B"), (1, "A") and (0, "C")
                // end up in the order C, A, B.
                _links = _links.OrderBy(x => x.ShowSequence).ThenBy(x => x.Name).ToList();
                foreach (var link in _links)
                {
                    Logger.info($"\t\t{link.ShowSequence}) { link.Name } - { link.LocalizedText }");
                }
                
                if (suggestedDecision != null) 
                    SetSuggestedDecision(suggestedDecision);
            }
            MiDetails.OnEvent.OnEventPre = OpenTaskView;

            // For an auto-start plugin, Confirm is disabled when the factory reports that the
            // plugin triggers confirmation itself. The plugin opens through a postponed UI call,
            // after the constructor has finished. confirmPlugin and the error path in OpenPlugIn
            // enable Confirm again.
            if (node.AutoStartPlugin && !node.PlugIn.IsNullOrEmpty())
            {
                MiConfirm.IsEnabled = !MLApplication.MLInstance.MLViewModelFactory.IsConfirmInvokedFromPlugIn(node.PlugIn, node);
                MLApplication.MLInstance.PostponeExecuteInUI(() => { this.OpenPlugIn();});
            }
            
            Logger.info("@@@@@ Network: " + _networkModel.Network.NetworkDt.NetworkProcessName + " @@@@@");
        }

        /// <summary>
        /// Like the other menu handlers here, it returns EventResult.Canceled after doing its work.
        /// </summary>
        private EventResult BackScreen(MEvent ev)
        {
            XApplication.Instance.BackToPreviousScreen();

            return EventResult.Canceled();
        }

        /// <summary>
        /// Opens the network task's details in read-only mode, with back navigation.
        /// </summary>
        private EventResult OpenTaskView(MEvent ev)
        {
            var taskDetailsVM = MLApplication.MLInstance.MLViewModelFactory.CreateTaskDetailsViewModel(_networkModel.Task);
            taskDetailsVM.TaskOverviewType = TaskOverviewType.Readonly;
            var view = MLApplication.MLInstance.XViewFatory.CreateTaskOverviewView(taskDetailsVM);
            XApplication.Instance.NavigateTo(view, NavigationType.Back);

            return EventResult.Canceled();
        }

        private EventResult FeedBack(MEvent ev)
        {
            _networkModel.OnFeedBackNetwork();

            return EventResult.Canceled();
        }

        private EventResult IgnoreNetwork(MEvent ev)
        {
            _networkModel.OnIgnoreNetwork();

            return EventResult.Canceled();
        }

        /// <summary>
        /// The meaning of the false argument is defined by NetworkViewModel.BackNode.
        /// </summary>
        private EventResult BackNode(MEvent ev)
        {
            _networkModel.BackNode(false);

            return EventResult.Canceled();
        }

        protected object GetInnerPlugInModel(Node node)
        {
            return MLApplication.MLInstance.MLViewModelFactory.GetInternalPlugInModel(node);
        }

        /// <summary>
        /// Goes through the forms in order. A form that has a Form must pass CheckIsValid and then
        /// its save script, and the first failure cancels. When a model has no Form, every model is
        /// checked with IsValid(true) instead. Only when Confirmed is set are all forms submitted,
        /// and this happens before a fork node's decision is checked.
        /// </summary>
        public EventResult ConfirmNode(MEvent ev)
        {
            Logger.info($"Confirm Node Name : {_currentNode.Name}");
            foreach (var uiFormModel in UiFormModels)
            {
                if (uiFormModel.Form != null)
                {
                    if (!uiFormModel.Form.CheckIsValid())
                    {
                        Logger.info($"Confirm Node : Form not valid! - Confirm aborted.");
                        return EventResult.Canceled();
                    }

                    if (!uiFormModel.Form.FormCtx.js.ExecuteSaveScript())
                    {
                        Logger.error($"{this}.UIForm {uiFormModel.Form.Form.FormName}, {uiFormModel.Form.Form.SaveScript} avoid Save!");
                        return EventResult.Canceled();
                    }
                }
                else
                {
                    //============         ALL FORMS IN LIST         ==============================
                    foreach (var formModel in UiFormModels)
                    {
                        if (!formModel.IsValid(true))
                        {
                            Logger.info($"Confirm Node : Form {formModel.Form.FormLabel} not valid! - Confirm aborted.");
                            return EventResult.Canceled();
                        }
                    }
                    //============         ALL FORMS IN LIST         ==============================
                }
            }

            if (Confirmed != null)
            {
                // submit the valid forms dataset
                foreach (var uiFormModel in UiFormModels)
                {
                    uiFormModel.Submit();
                }

                // ############ All Validations are ok - now lets finish this node ###########

                if (_currentNode.IsForkNode)
                {
                    if (SelectedLink == null)
                    {
                        Logger.info($"Confirm Node : Decision not taken - Confirm aborted.");
                        MApplication.Instance.ShowMessage(
                            MApplication.Translate("Error", "Error"),
                            $"{MApplication.Translate("NodeViewModel.PleaseTakeADecision", "Please, select a decision!")}",
                            MessageType.Error);
                        return EventResult.Canceled();
                    }

                    // First throws InvalidOperationException if no outgoing link's end id matches
                    // SelectedLink.
                    var decisionNode = _currentNode.OutgoingLinks.First(n => (n.End.Id.ToString() ?? "") == SelectedLink);
                    Logger.info($"Confirm Node : Decision: {decisionNode.Name} Text: {decisionNode.LocalizedText}");
                    Confirmed(_currentNode, decisionNode.End);
                }
                else
                {
                    Confirmed(_currentNode, null);
                }
            }

            return EventResult.Canceled();
        }

        /// <summary>
        /// Selects the link whose ChooseName matches and then confirms. If nothing matches,
        /// SelectedLink becomes null and a fork node shows the "select a decision" error.
        /// </summary>
        public void ExecuteDecision(string link)
        {
            SetSuggestedDecision(link);
            ConfirmNode(null);
            return;
        }

        public void ExecuteBackNode()
        {
            BackNode(null);
        }

        public void SetSuggestedDecision(string decisionName)
        {
            NodeLink decisionNode = _currentNode.OutgoingLinks.FirstOrDefault(
                                        (NodeLink e) => e.ChooseName == decisionName);
            // Stores the end node id as a string, or null when no outgoing link has that
            // ChooseName.
            SelectedLink = decisionNode == null ? null : (decisionNode.Link.EndNodeId.ToString() ?? "");
        }

        public override void AssignMenuCommands(XScreen screen)
        {
            screen.AddMenuElement(MiConfirm);
            screen.AddMenuElement(MiDetails);
            screen.AddMenuElement(MiBack);
            // Ignore is left out only when the transaction info marks the network as mandatory;
            // missing info counts as not mandatory.
            if (_networkModel.TransactionNetworkInfo?.Mandatory != true)
            {
                screen.AddMenuElement(MiIgnore);
            }

            screen.AddMenuElement(MiFeedBack);
            screen.AddMenuElement(MiBackScreen);
        }

        public virtual void CustomizeMenuVisibility()
        {
        }

        public void OpenUrl(string url)
        {
            Logger.info($"Opening Url :{url}");
            // A URL that starts with "I:" opens in an in-app web view screen with back navigation;
            // any other URL goes to the platform browser. A null url throws here.
            if (url.StartsWith("I:"))
            {
                var view = MLApplication.MLInstance.XViewFatory.CreateWebViewScreen(url, this);
                XApplication.Instance.NavigateTo(view, NavigationType.Back);
            }
            else
            {
                MApplication.Instance.Platform.OpenUrlInBrowser(url);
            }
        }

        public void OpenPlugIn()
        {
            Logger.info($"Opening plugin :{Node.PlugIn}");
            // If opening fails, Confirm is enabled again, since auto-start may have disabled it.
            // The error message shown is the inner exception's message when there is one.
            try            
            {
                OpenPlugIn(Node.PlugIn);
            }
            catch (Exception e)
            {
                MiConfirm.IsEnabled = true;
                Logger.error(e);
                MApplication.Instance.ShowMessage(
                    MApplication.Translate("Error", "Error"),
                    $"{e.InnerException?.Message ?? e.Message}",
                    MessageType.Error);
                Logger.error(e);
            }
        }

        public void OpenPlugIn(string plugInName)
        {
            // Returns to this view model's screen before opening the plugin. Earlier plugin data
            // is read from the network context under "{plugin}_{nodeName}", for example
            // "Scan_Check", and defaults to a new ContextData. confirmPlugin is passed as the
            // completion callback.
            XApplication.Instance.BackToLastScreenModel(this, true, null, true);
            var lastData = (ContextData) _currentNode.Network.Context.GetData().Get($"{plugInName}_{Node.Name}", new ContextData());
            MLApplication.MLInstance.MLViewModelFactory.OpenPlugIn(plugInName, _currentNode, _networkModel.Network.NetworkDt.Id, _networkModel.Task?.Id, confirmPlugin, _currentNode.Network, lastData);
        }

        public void confirmPlugin(PluginResult res)
        {
            XApplication.Instance.BackToLastScreenModel(this, true, null, true);
            // Confirms after the plugin when the node auto-starts it or the result asks for it; a
            // null result confirms only for auto-start nodes.
            if (Node.AutoStartPlugin || (res != null && res.ConfirmNodeAfterExecution))
            {
                MiConfirm.IsEnabled = true;
                ConfirmNode(null);
            }
        }

        public IContext GetContext()
        {
            return _currentNode.Network.GetContext();
        }

        /// <summary>
        /// The second argument is the chosen decision's end node, or null when the node is not a
        /// fork.
        /// </summary>
        public delegate void OnConfirm(MOT.Model.Network.Node node, MOT.Model.Network.Node decision);
        
    }
}
