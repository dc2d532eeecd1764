/*
 * Collects the networks a task must or may run before it moves from its current status to a
 * destination status, sorts them into mandatory and optional lists for the NetworkList web view,
 * and opens one of them on its own. Static helpers combine TaskNetworksStorage, NetworkPersistency
 * and direct database queries to decide whether a status change may go ahead. NetworkViewModel
 * calls back into this object when a network ends or is ignored. That callback updates the Done
 * flags and the Proceed button, then either fires the proceed callback or opens the next network.
 */
using EvviRel.AppBase;
using EvviRel.AppBase.Db;
using EvviRel.AppBase.Gui;
using EvviRel.AppBase.Gui.Command;
using EvviRel.AppBase.Utilities;
using EvviRel.AppBase.Utils;
using static EvviRel.AppBase.Utils.Extentions;
using EvviRel.AppBase.X;
using MOT.Communication.Datatypes.Networks;
using MOT.Communication.Datatypes.Task;
using MOT.Communication.Datatypes.Transactionnetwork;
using MOT.DB;
using MOT.Model.Network;
using MOT.Storage;
using MOT.ViewModel;
using MOT.ViewModel.Report;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Linq.Expressions;
using System.Net.NetworkInformation;

namespace MOT.ViewModel.Networks.TransactionNetwork
{
    public class TransactionNetworkVM : XViewModel
    {
        /// <summary>
        /// Marker for the list screen; the constructor returns to any earlier screen with this
        /// marker before pushing a new one, so rebuilding the list does not stack duplicates.
        /// </summary>
        public static readonly string StackMarker = "TransactionNetworkList";
        private MTask _task;
        private int _destinationStatus;

        [AvoidAutomaticDispose("")]
        private Action<TaskStatus> OnProceed;
        private Action<int> OnIgnore;

        private bool fromTaskDetails;
        private bool openPartial;

        /// <summary>
        /// Holds every network; the mandatory and optional collections share the same objects, so
        /// setting Done here shows in whichever list holds the entry.
        /// </summary>
        private List<TransactionNetworkInfoStatus> NetworkList = new List<TransactionNetworkInfoStatus>();
        protected MMenuCommand MiProceed = new MMenuCommand(EvviRel.AppBase.MApplication.GuiTranslate("TransactionNetwork_Proceed", "Proceed", new object[0]));

        public ObservableCollection<TransactionNetworkInfoStatus> MandatoryNetworkList { get; set; }
        public ObservableCollection<TransactionNetworkInfoStatus> OptionalNetworkList { get; set; }


        public TransactionNetworkVM(MTask task, int destinationStatus, Action<TaskStatus> onProceed, Action<int> onIgnore, bool fromTaskDetails, bool onlyTransactionNetwork = true, bool openPartial = false)
        {
            _task = task;
            this.openPartial = openPartial;
            this.fromTaskDetails = fromTaskDetails;
            _destinationStatus = destinationStatus;
            OnProceed = onProceed;
            OnIgnore = onIgnore;

            // Each item pairs the network settings (Item1, supplying Mandatory, AutoStart and the
            // cloned properties) with its state record (Item2, supplying NetworkStateId and the
            // process name).
            var netwrokList = TaskNetworksStorage.Instance.GetTaskTransactionStatusNetwork(task.Id, task.Status, destinationStatus, onlyTransactionNetwork);

            // With no networks, construction ends here: both public lists stay null, the Proceed
            // handler is never attached and no screen or network is opened.
            if (netwrokList == null || netwrokList.Count == 0)
                return;

            MandatoryNetworkList = new ObservableCollection<TransactionNetworkInfoStatus>();
            OptionalNetworkList = new ObservableCollection<TransactionNetworkInfoStatus>();
            foreach (var item in netwrokList)
            {
                int networkId = item.Item2.NetworkStateId;
                TransactionNetworkInfoStatus ntwInfo = new TransactionNetworkInfoStatus();
                Cloner.CloneProperties(item.Item1, ntwInfo);
                ntwInfo.Done = CheckForDone(networkId);
                ntwInfo.Name = item.Item2.NetworkProcessName;
                NetworkList.Add(ntwInfo);
                if (item.Item1.Mandatory)
                {
                    MandatoryNetworkList.Add(ntwInfo);
                }
                else
                {
                    OptionalNetworkList.Add(ntwInfo);
                }
            }
            // The Proceed button is enabled only while CanProceed holds and is re-evaluated
            // whenever a network ends.
            MiProceed.OnEvent.OnEventPre = OnProceedPressed;
            MiProceed.IsEnabled = CanProceed();
            // When coming from task details, no list screen is pushed and a network is opened
            // directly over the current screen.
            if (!fromTaskDetails)
            {
                MApplication.Instance.Platform.BackToPreviousMarker(StackMarker, true, null, true);
                XScreen screen = MLApplication.MLInstance.XViewFatory.CreateWebViewScreen("/networks/NetworkList.html", this, null, StackMarker);
                XApplication.Instance.NavigateTo(screen, NavigationType.Back);
            }
            if (openPartial)
            {
                OpenPartialCompiledNetwork();
            }
            else
            {
                // Forcing applies only when the task already has the destination status and
                // exactly one network exists; that network then opens even without AutoStart, as
                // long as it is not done.
                OpenAutoStartNetwork((task.Status == destinationStatus) && (NetworkList.Count == 1));
            }
        }

        /// <summary>
        /// Resumes only the first network that has persisted started data; later started networks
        /// are left alone.
        /// </summary>
        private void OpenPartialCompiledNetwork()
        {
            foreach (TransactionNetworkInfoStatus networkItem in NetworkList)
            {
                if (NetworkPersistency.Instance.IsStartedNetwork(networkItem.StnId))
                {
                    this.OnEditNetwork(networkItem.StnId);
                    break;
                }
            }
        }


        /// <summary>
        /// Opens at most one network: the first one not done that is either marked AutoStart or
        /// forced.
        /// </summary>
        private void OpenAutoStartNetwork(bool forced)
        {
            foreach (TransactionNetworkInfoStatus networkItem in NetworkList)
            {
                if (!networkItem.Done && (forced || networkItem.AutoStart))
                {
                    this.OnEditNetwork(networkItem.StnId);
                    break;
                }
            }
        }

        /// <summary>
        /// The event result is always Canceled, whether or not the proceed callback ran, and the
        /// callback receives TaskStatus.Any rather than a specific milestone.
        /// </summary>
        private EventResult OnProceedPressed(MEvent ev)
        {
            if (CanProceed() && (OnProceed != null))
                OnProceed(TaskStatus.Any);
            return EventResult.Canceled();
        }

        /// <summary>
        /// Proceeding is blocked by any network that counts as required and is not done. A network
        /// is done when completed; an optional one also counts as done when ignored, but a
        /// mandatory one does not. With ignoreMandatory true, optional networks count as required
        /// too. Example: a single optional network that is neither completed nor ignored gives true
        /// by default and false with ignoreMandatory set. No networks gives true.
        /// </summary>
        public static bool CanProceed(MTask task, int destinationStatus, bool onlyTransactionStatusNetwork = true, bool ignoreMandatory = false)
        {
            var networkList = TaskNetworksStorage.Instance.GetTaskTransactionStatusNetworkList(task.Id, task.Status, destinationStatus, onlyTransactionStatusNetwork);
            if (networkList == null || networkList.Count == 0)
                return true;

            foreach (var networkId in networkList)
            {
                bool mandatory = CheckForMandatory(networkId);
                bool done = CheckForDone(networkId);
                if (!done)
                {
                    if (!mandatory)
                    {
                        done = NetworkPersistency.Instance.IsIgnoredNetwork(networkId);
                    }
                }
                if ((mandatory || ignoreMandatory) && !done)
                    return false;
            }
            return true;
        }

        /// <summary>
        /// True as soon as one network has persisted started data; no networks gives false.
        /// </summary>
        public static bool CheckForStartedNetworks(MTask task, int destinationStatus, bool onlyTransactionStatusNetwork = true)
        {
            var networkList = TaskNetworksStorage.Instance.GetTaskTransactionStatusNetworkList(task.Id, task.Status, destinationStatus, onlyTransactionStatusNetwork);
            if (networkList == null || networkList.Count == 0)
                return false;

            foreach (var networkId in networkList)
            {
                if (NetworkPersistency.Instance.IsStartedNetwork(networkId))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Looks only at transaction status networks and counts only completed networks, not
        /// ignored ones; an empty list gives true.
        /// </summary>
        public static bool AllNetworksDone(MTask task, int destinationStatus)
        {
            var networkList = TaskNetworksStorage.Instance.GetTaskTransactionStatusNetwork(task.Id, task.Status, destinationStatus, true);
            if (networkList == null || networkList.Count == 0)
                return true;

            foreach (var item in networkList)
            {
                if (!CheckForDone(item.Item2.NetworkStateId))
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Uses the given source status instead of the task's current status; an empty list gives
        /// false.
        /// </summary>
        public static bool AtLestOneNetworkDone(MTask task, int srcStatus, int dstStatus, bool onlyTransactionStatusNetwork = true)
        {
            var networkList = TaskNetworksStorage.Instance.GetTaskTransactionStatusNetwork(task.Id, srcStatus, dstStatus, onlyTransactionStatusNetwork);
            if (networkList == null || networkList.Count == 0)
                return false;

            foreach (var item in networkList)
            {
                if (CheckForDone(item.Item2.NetworkStateId))
                    return true;
            }
            return false;
        }

        private bool CanProceed()
        {
            return CanProceed(_task, _destinationStatus);
        }

        /// <summary>
        /// Only the existence of a matching row matters; any exception is swallowed and reported as
        /// false.
        /// </summary>
        public static bool CheckForTransactionNetwork(MTask task, int destinationStatus)
        {
            int taskId = task.Id;
            int taskStatus = task.Status;
            MLDatabase db = MLApplication.MLInstance.DB;
            try
            {
                string query = $"Select 1 from tbtasknetworksstorage where TaskId={taskId}  and SourceState={taskStatus} and (DestinationState={destinationStatus}) order by sequence, networkname";

                using (var cursor = db.ExecuteQuery(query))
                {
                    return cursor.Next();
                }
            }
            catch
            {
            }
            return false;
        }

        /// <summary>
        /// Reads the mandatory flag from the database. A failed query yields false, so the network
        /// is then handled as optional.
        /// </summary>
        public static bool CheckForMandatory(int networkStateId)
        {
            MLDatabase db = MLApplication.MLInstance.DB;
            try
            {
                string query = $"Select 1 from tbtasknetworksstorage where taskstatusnetworkid={networkStateId} and mandatory=1";

                using (var cursor = db.ExecuteQuery(query))
                {
                    return cursor.Next();
                }
            }
            catch
            {
            }
            return false;
        }

        private static bool CheckForDone(int networkStateId)
        {
            return NetworkPersistency.Instance.IsCompletedNetwork(networkStateId);
        }

        /// <summary>
        /// The id must be the StnId of an entry in NetworkList. A network that is done or ignored
        /// is not reopened; instead a reset is offered.
        /// </summary>
        public void OnEditNetwork(int id)
        {
            var network = NetworkList.FirstOrDefault(e => e.StnId == id);
            if (network.Done || NetworkPersistency.Instance.IsIgnoredNetwork(id))
            {
                // On reset, the persisted network data and the temporary entities in category
                // "Network_<StnId>" plus "_Task<TaskId>" (e.g. "Network_7_Task42") are deleted. A
                // new view model then rebuilds the list and reopens a network with default
                // options.
                MEventHandler resetEvent = new MEventHandler((ev) =>
                {
                    MApplication.Instance.Platform.BackToPreviousScreen();
                    NetworkPersistency.Instance.DeleteCurrentNetworkData(id);
                    TempEntityStorage.DeleteByCategory("Network_" + network.StnId.ToString() +
                        (_task != null ? "_Task" + _task.Id.ToString() : ""));
                    new TransactionNetworkVM(this._task, this._destinationStatus, OnProceed, OnIgnore, fromTaskDetails);
                    return EventResult.Canceled();
                });

                string message = network.Name + "\n" + MApplication.Translate("TransactionNetworkVM.NetworkAlreadyProcessedMessage", "Network is processed. Do you want to reset?", new object[0]);
                MLApplication.MLInstance.ShowYesNoCancelMessage(MApplication.Translate("Info", "Info", new object[0]), message, resetEvent);

                return;
            }
            // Starts the network; NetworkViewModel reports back through OnEndNetwork or
            // OnIgnoredNetwork.
            NetworkViewModel nVm = new NetworkViewModel(OnEndNetwork, OnIgnoredNetwork, _task, network, null, this);
            nVm.Next();
        }

        /// <summary>
        /// Marks the finished network done and returns to this list screen before deciding what
        /// comes next.
        /// </summary>
        private void OnEndNetwork(int ntsId, TaskStatus milestone)
        {
            TransactionNetworkInfoStatus ntw = NetworkList.FirstOrDefault(e => e.StnId == ntsId);
            ntw.Done = true;

            MApplication.Instance.Platform.BackToPreviousScreenModel(this, true);

            // Update status of "Proceed"-menu button
            MiProceed.IsEnabled = CanProceed();

            // AllNetworksDone is given the current status as destination, so this branch covers a
            // same-status transition whose networks are all completed. With more than one network,
            // the finished network's milestone is replaced by Any.
            if (AllNetworksDone(_task, _task.Status) && (_destinationStatus == _task.Status))
            {
                if (NetworkList.Count > 1)
                {
                    milestone = TaskStatus.Any;
                }

                OnProceed?.Invoke(milestone);
            }
            else
            {
                // In normal mode the next auto-start network is opened and the proceed callback
                // does not fire.
                if (!openPartial)
                {
                    OpenAutoStartNetwork(false);
                    return;
                }

                // In partial mode the stack is unwound to the task overview or, if that is absent,
                // to the package overview before proceeding with the milestone.
                if (MApplication.Instance.Platform.HasScreenByStackMarker("TaskOverview"))
                {
                    MApplication.Instance.Platform.BackToPreviousMarker("TaskOverview", true);
                }
                else if (MApplication.Instance.Platform.HasScreenByStackMarker("/task/package/PackageOverview.html"))
                {
                    MApplication.Instance.Platform.BackToPreviousMarker("/task/package/PackageOverview.html", true);
                }
                OnProceed?.Invoke(milestone);
            }
        }

        /// <summary>
        /// Only forwards the id; the list entry and the Proceed button are left unchanged.
        /// </summary>
        private void OnIgnoredNetwork(int ntsId, TaskStatus milestone)
        {
            OnIgnore?.Invoke(ntsId);
        }

        public override void AssignMenuCommands(XScreen screen)
        {
            screen.AddMenuElement(MiProceed);
        }
    }
}
