/*
 * Drives one step of a network workflow on screen. The view model wraps a single node, builds the
 * node's optional form, resolves a display name for its plug-in and, for a fork node, collects and
 * sorts its outgoing links as the decisions the user can pick. Menu commands route to handlers
 * that confirm the node, step back, ignore or report the network, or open task details, and each
 * of these handlers returns a canceled result. Confirming validates and submits the form, then
 * passes the node and the chosen link's end node (or null) to the Confirmed delegate. Confirmed
 * must be set before confirming, or nothing advances. The static plug-in helpers attach photos or
 * files to the active task; the autosend variants set owner and description and confirm the
 * attachment on the UI thread.
 */
using EvviRel.AppBase;
using EvviRel.AppBase.Gui;
using EvviRel.AppBase.Gui.Command;
using EvviRel.AppBase.Utils;
using EvviRel.AppBase.Utilities;
using EvviRel.AppBase.X;
using MOT.Communication.Datatypes.Networks;
using MOT.Communication.Datatypes.Task;
using MOT.Helpers;
using MOT.Model;
using MOT.Model.Network;
using MOT.ViewModel;
using MOT.ViewModel.Attachment;
using MOT.ViewModel.Forms;
using MOT.ViewModel.Forms.Components;
using MOT.ViewModel.Task;
using System;
using System.Collections.Generic;
using System.Linq;
using MOT.Communication.Datatypes.Transactionnetwork;
using Logger = EvviRel.AppBase.Log.Logger;

namespace MOT.ViewModel.Networks
{
    public class NodeViewModelNew : XViewModel
    {
        public static readonly String StackMarker = "Node";

        /// <summary>
        /// These menu entries get translated labels. The constructor binds each entry's pre-event
        /// handler, and AssignMenuCommands decides which entries appear on the screen.
        /// </summary>
        protected MMenuCommand MiConfirm = new MMenuCommand(MApplication.GuiTranslate("NodeViewModel_ConfirmNode", "Confirm"));
        protected MMenuCommand MiBack = new MMenuCommand(MApplication.GuiTranslate("NodeViewModel_BackNodeMi", "Node Back"));
        protected MMenuCommand MiFeedBack = new MMenuCommand(MApplication.GuiTranslate("NodeViewModel_MiFeedBack", "Feedback Network Error"));
        protected MMenuCommand MiIgnore = new MMenuCommand(MApplication.GuiTranslate("NodeViewModel_IgnoreNetwork", "Ignore Network"));
        protected MMenuCommand MiDetails = new MMenuCommand(MApplication.GuiTranslate("NodeViewModel_TaskOverview", "View Task"));
        protected MMenuCommand MiBackScreen = new MMenuCommand(MApplication.GuiTranslate("NodeViewModel_BackScreenMi", "Screen Back"));


        /// <summary>
        /// This is the model node shown by this screen. Node exposes its NodeDt data, while
        /// ConfirmNode reads its fork flag and outgoing links.
        /// </summary>
        private MOT.Model.Network.Node _currentNode;

        /// <summary>
        /// The delegate receives the confirmed node and, for a fork node, the end node of the
        /// chosen link. For any other node the second argument is null.
        /// </summary>
        public delegate void OnConfirm(MOT.Model.Network.Node node, MOT.Model.Network.Node decision);

        /// <summary>
        /// Gets or sets the confirmed.
        /// </summary>
        /// <value>
        /// The confirmed.
        /// </value>
        [Newtonsoft.Json.JsonIgnore]
        public OnConfirm Confirmed { get; set; }

        /// <summary>
        /// Gets the node.
        /// </summary>
        /// <value>
        /// The node.
        /// </value>
        public INode Node
        {
            get { return _currentNode.NodeDt; }
        }


        /// <summary>
        /// The list is filled only for fork nodes, sorted by ShowSequence and then by Name; for any
        /// other node it stays empty.
        /// </summary>
        private List<INodeLink> _links;

        /// <summary>
        /// Gets the node links.
        /// </summary>
        /// <value>
        /// The links.
        /// </value>
        public List<INodeLink> Links
        {
            get { return _links; }
        }

        /// <summary>
        /// This holds the id of the chosen link's end node as a string. ConfirmNode compares it
        /// with End.Id.ToString(), and a null value means no decision has been taken yet.
        /// </summary>
        private string _selecetedLink;

        /// <summary>
        /// Gets or sets the selected link.
        /// </summary>
        /// <value>
        /// The selected link.
        /// </value>
        public string SelectedLink
        {
            get { return _selecetedLink; }
            set { SetProperty(ref _selecetedLink, value); }
        }


        /// <summary>
        /// Gets or sets the form.
        /// </summary>
        /// <value>
        /// The form.
        /// </value>
        public UIForm Form { get; set; }

        /// <summary>
        /// This is set only when the node has a form. When it is null, ConfirmNode skips both
        /// validation and submit.
        /// </summary>
        private UIFormModel uiFormModel;
        private NetworkViewModel _networkModel;

        public object InternalPlugInModel { get; set; }
        public string PlugInName { get; set; }
        /// <summary>
        /// Initializes a new instance of the <see cref="NodeViewModelNew" /> class.
        /// </summary>
        public NodeViewModelNew(MOT.Model.Network.Node node, NetworkViewModel networkViewModel)
        {
            _currentNode = node;
            _networkModel = networkViewModel;

            Logger.info($"@@@@@ Network: {_networkModel.Network.NetworkDt.Id}  TaskId: {(networkViewModel.Task?.Id).ToString() ?? "-"} @@@@@");
            Logger.info($"Node : {node.LocalizedText}  - {node.Name} - Id {node.NodeId}");
            if (node.Form != null)
            {
                // The form model is bound to the network's task, and the node form is cast to
                // MForm before it is set. Form stays null for nodes without a form.
                uiFormModel = new UIFormModel(networkViewModel.Task);
                uiFormModel.SetForm(node.Form as MOT.Communication.Datatypes.Form.MForm);
                Form = uiFormModel.Form;
            }


            MiConfirm.OnEvent.OnEventPre = ConfirmNode;

            InternalPlugInModel = GetInnerPlugInModel(node);

            if (!node.PlugIn.IsNullOrEmpty())
            {
                // The plug-in code is looked up in the list of values to get display text. When no
                // entry matches, the raw plug-in code becomes the name.
                var lovTaskNetworkStatus =
                    MLApplication.MLInstance.LOVManager.GetLov("TASKSTATUSNET_PLUGIN", "TASKSTATUSNET_PLUGIN");
                var plugInItem = lovTaskNetworkStatus.GetByCode<MOT.Communication.Datatypes.Lov.MLOVEntry>(node.PlugIn);
                PlugInName = plugInItem?.Text ?? node.PlugIn;
            }

            MiBack.OnEvent.OnEventPre = BackNode;
            MiBackScreen.OnEvent.OnEventPre = BackScreen;

            MiIgnore.OnEvent.OnEventPre = IgnoreNetwork;
            MiFeedBack.OnEvent.OnEventPre = FeedBack;


            // Get node links
            _links = new List<INodeLink>();


            // Only fork nodes offer decisions. Each outgoing link's localized text is copied onto
            // the link data before listing, so the sorted list carries the translated text. For
            // example, links (2, "B"), (1, "Z") and (1, "A") are ordered A, Z, B.
            if (_currentNode.IsForkNode)
            {
                Logger.info("Decisions: ");

                foreach (var link in _currentNode.OutgoingLinks)
                {
                    link.Link.LocalizedText = link.LocalizedText;
                    _links.Add(link.Link);
                }
                _links = _links.OrderBy(x => x.ShowSequence).ThenBy(x => x.Name).ToList();

                foreach (var link in _links)
                {
                    Logger.info($"\t\t{link.ShowSequence}) {link.Name} - {link.LocalizedText}");

                }
            }

            MiDetails.OnEvent.OnEventPre = OpenTaskView;

            // Auto-start plug-ins are opened here, during construction, once the links and
            // handlers are in place.
            if (node.AutoStartPlugin && !node.PlugIn.IsNullOrEmpty())
            {
                OpenPlugIn();
            }

            Logger.info($"@@@@@ Network: {_networkModel.Network.NetworkDt.NetworkProcessName } @@@@@");
        }

        private EventResult BackScreen(MEvent ev)
        {
            XApplication.Instance.BackToPreviousScreen();
            return EventResult.Canceled();
        }
        private EventResult OpenTaskView(MEvent ev)
        {
            // Builds a read-only task overview for the network's task and navigates to it with
            // back navigation.
            var taskDetailVM = MLApplication.MLInstance.MLViewModelFactory.CreateTaskDetailsViewModel(_networkModel.Task);
            taskDetailVM.TaskOverviewType = TaskOverviewType.Readonly;
            XScreen screen = MLApplication.MLInstance.XViewFatory.CreateTaskOverviewView(taskDetailVM);
            XApplication.Instance.NavigateTo(screen, NavigationType.Back);

            return EventResult.Canceled();
        }

        public EventResult ConfirmNode(MEvent ev)
        {
            Logger.info("Confirm Node Name : " + _currentNode.Name);

            // Validation comes first, with true passed to IsValid. An invalid form stops
            // confirmation before anything is submitted or any decision is checked.
            if (uiFormModel != null && !uiFormModel.IsValid(true))
            {
                Logger.info("Confirm Node : Form not valid! - Confirm aborted.");
                return EventResult.Canceled();
            }

            // Without a Confirmed handler the form is not submitted and no decision is checked.
            if (Confirmed != null)
            {
                // The form is submitted before the decision check, so a fork node with no selected
                // link still has its form submitted.
                uiFormModel?.Submit();

                if (_currentNode.IsForkNode)
                {
                    if (SelectedLink == null)
                    {
                        Logger.info($"Confirm Node : Decision not taken - Confirm aborted.");
                        MApplication.Instance.ShowMessage(MApplication.Translate("Error", "Error"), MApplication.Translate("NodeViewModel.PleaseTakeADecision", "Please, select a decision!"), MessageType.Error);
                        return EventResult.Canceled();
                    }

                    // First throws when no outgoing link ends at the selected id. For example,
                    // SelectedLink "42" matches the link whose End.Id is 42, and that link's End
                    // is passed on.
                    var link = _currentNode.OutgoingLinks.First(n => (n.End.Id.ToString() ?? "") == SelectedLink);

                    Logger.info($"Confirm Node : Decision: {link.Name} Text: {link.LocalizedText}");

                    Confirmed(_currentNode, link.End);
                }
                else
                {
                    Confirmed(_currentNode, null);
                }
            }

            // Every path returns Canceled, including a successful confirm.
            return EventResult.Canceled();
        }

        public override void AssignMenuCommands(XScreen screen)
        {
            screen.AddMenuElement(this.MiConfirm);
            screen.AddMenuElement(this.MiDetails);
            screen.AddMenuElement(this.MiBack);

            // Ignore is hidden only when transaction network info exists and is marked Mandatory.
            // When the info is missing, or the flag is false or null, Ignore is still shown.
            if (!(_networkModel.TransactionNetworkInfo?.Mandatory == true))
            {
                screen.AddMenuElement(this.MiIgnore);
            }
            screen.AddMenuElement(this.MiFeedBack);
            screen.AddMenuElement(this.MiBackScreen);
        }

        private EventResult FeedBack(MEvent ev)
        {
            this._networkModel.OnFeedBackNetwork();

            return EventResult.Canceled();
        }
        private EventResult IgnoreNetwork(MEvent ev)
        {
            this._networkModel.OnIgnoreNetwork();

            return EventResult.Canceled();
        }
        private EventResult BackNode(MEvent ev)
        {
            this._networkModel.BackNode(false);
            return EventResult.Canceled();
        }

        public virtual void CustomizeMenuVisibility()
        {
        }

        protected object GetInnerPlugInModel(MOT.Model.Network.Node node)
        {
           // Returns the internal model that the factory maps to this node's plug-in; the result
           // may be null.
           return MLApplication.MLInstance.MLViewModelFactory.GetInternalPlugInModel(node);
        }

        public void OpenUrl(string url)
        {
            Logger.info("Opening Url :" + url);

            // A url starting with "I:" opens in an in-app web view screen tied to this view model,
            // and any other url goes to the platform browser. A null url throws at StartsWith.
            if (url.StartsWith("I:"))
            {
                var screen = MLApplication.MLInstance.XViewFatory.CreateWebViewScreen(url, this);
                XApplication.Instance.NavigateTo(screen, NavigationType.Back);
                return;
            }
            MApplication.Instance.Platform.OpenUrlInBrowser(url);

        }

        public void OpenPlugIn()
        {
            Logger.info("Opening plugin :" + this.Node.PlugIn);
            // Passes the plug-in code, the node, the network id, the optional task id and
            // confirmPlugin as a callback, so a finished plug-in can confirm this node.
            MLApplication.MLInstance.MLViewModelFactory.OpenPlugIn(Node.PlugIn,this._currentNode, _networkModel.Network.NetworkDt.Id, _networkModel.Task?.Id,confirmPlugin);
        }

        /// <summary>
        /// Confirms the node through the same path the menu command uses, passing no event.
        /// </summary>
        public void confirmPlugin(PluginResult res)
        {
            
            this.ConfirmNode(null);
        }

    }

    public class PluginResult
    {
        public bool ConfirmNodeAfterExecution { get; set; }

    }

    /// <summary>
    /// These are static helpers keyed by plug-in codes; the constants are the values compared
    /// against node.PlugIn.
    /// </summary>
    public class MLPlugIns
    {
        public const string PLUGIN_PHOTO = "Add Photo PlugIn";
        public const string PLUGIN_ADD_FILE = "Add File PlugIn";
        public const string PLUGIN_PHOTO_AUTOSEND = "Add Photo PlugIn autosend";
        public const string PLUGIN_ADD_FILE_AUTOSEND = "Add File PlugIn autosend";
        public const string PLUGIN_CUSTOMER_ADDRESS = "Customer Address";

        public static object GetInternalPlugInModel(MOT.Model.Network.Node node)
        {

            // Only the customer address plug-in has an internal model: the active task's main
            // contact information. The result is null if the active task or its main contact is
            // missing.
            if (node == null || node.PlugIn.IsNullOrEmpty()) return null;

            if (node.PlugIn == PLUGIN_CUSTOMER_ADDRESS)
            {
                return MLApplication.MLInstance.MOTModel.TaskModel.ActiveTask?.MainContact?.ContactInformation;
            }
            return null;
        }
        public static void OpenAddPhotoPlugIn(MOT.Model.Network.Node node, int? networkId)
        {
            // A new attachments view model for the active task receives the photo through
            // AddCreatedAttachment.
            var AttachmentsViewModel = new MLAttachmentsViewModel(MLApplication.MLInstance.MOTModel.TaskModel.ActiveTask);

            AttachmentHelper.Instance.TakePhoto(AttachmentsViewModel.AddCreatedAttachment, 0, false);
        }
        public static void OpenAddPhotoAutoSendPlugIn(MOT.Model.Network.Node node, int? networkId)
        {
            var AttachmentsViewModel = new MLAttachmentsViewModel(MLApplication.MLInstance.MOTModel.TaskModel.ActiveTask);
            // The callback first sets the attachment's owner to the task's class and id. On the UI
            // thread it then names the attachment with the current full time, tags it with the
            // node name and confirms it.
            Action<MOT.Communication.Datatypes.MAttachment> action = (att) =>
            {
                att.OwnerCid = AttachmentsViewModel.MTask.ClassId;
                att.OwnerId = AttachmentsViewModel.MTask.Id;

                MLApplication.MLInstance.PostponeExecuteInUI(() =>
                {
                    att.Name = $"Photo_{DateTimeUtils.ToFullTime(DateTime.Now)}";
                    att.Description = $"Added_Node_{node.Name}";
                    AttachmentsViewModel.OnAddAttachmentConfirmed(att);
                });
            };
            AttachmentHelper.Instance.TakePhoto(action, 0, false);
        }
        public static void OpenAddFilePlugIn(MOT.Model.Network.Node node, int? networkId)
        {
            var AttachmentsViewModel = new MLAttachmentsViewModel(MLApplication.MLInstance.MOTModel.TaskModel.ActiveTask);
            AttachmentHelper.Instance.FromFile(AttachmentsViewModel.AddCreatedAttachment);
        }

        public static void OpenAddFileAutoSendPlugIn(MOT.Model.Network.Node node, int? networkId)
        {
            var AttachmentsViewModel = new MLAttachmentsViewModel(MLApplication.MLInstance.MOTModel.TaskModel.ActiveTask);
            // This works like the photo autosend path, but the chosen file keeps its own name;
            // only the owner and description are set before confirming.
            Action<MOT.Communication.Datatypes.MAttachment> action = (att) =>
            {
                att.OwnerCid = AttachmentsViewModel.MTask.ClassId;
                att.OwnerId = AttachmentsViewModel.MTask.Id;

                MLApplication.MLInstance.PostponeExecuteInUI(() =>
                {
                    att.Description = $"Added_Node_{node.Name}";
                    AttachmentsViewModel.OnAddAttachmentConfirmed(att);
                });
            };
            AttachmentHelper.Instance.FromFile(action);
        }


    }


}
