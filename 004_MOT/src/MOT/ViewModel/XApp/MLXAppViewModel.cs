/*
 * Supplies app-wide display data: the resource's full name, the selected server address, a cloud
 * icon for connection state and a synchronize command. The constructor subscribes to the resource
 * model, the MOT model and the notice of a new main communication manager. Each new manager is
 * then subscribed for status and queue-size changes, and these all feed UpdateCloudStatusIcon.
 * That method sets CloudStatus, whose setter picks the icon and posts the change notification
 * through the application's UI scheduling.
 */
using EvviRel.AppBase;
using EvviRel.AppBase.Communication;
using EvviRel.AppBase.Gui.Command;
using MOT.Managers;
using System;
using System.ComponentModel;
using static MOT.Communication.CommunicationManager;

namespace MOT.ViewModel.XApp
{
    public class MLXAppViewModel : AppBase.X.XAppViewModel
    {
        public RelayCommand Syncronize { get; protected set; }
        /// <summary>
        /// Null when ResourceModel or its User is null; re-announced on any resource model property
        /// change.
        /// </summary>
        public String ResourceName => MLApplication.MLInstance.ResourceModel?.User?.FullName;

        public string ServerAddress => MLApplication.MLInstance.Preferences.SelectedServerAddress;
        /// <summary>
        /// Shows the ok icon until the first status update arrives.
        /// </summary>
        public string CloudIcon { get; set; } = "icon-cloud-ok";

        public enum CloudStatusEnum
        {
            cloudOk, // connect and synch ok
            cloudOff, // disconnected
            cloudSync // connected but still busy sync 
        }
        private CloudStatusEnum _cloudStatus;
        /// <summary>
        /// Excluded from JSON serialization; setting it changes CloudIcon and announces only
        /// CloudIcon, never CloudStatus itself.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public CloudStatusEnum CloudStatus
        {
            get { return _cloudStatus; }
            set
            {
                _cloudStatus = value;
                switch (_cloudStatus)
                {
                    case CloudStatusEnum.cloudOk:
                        CloudIcon = "icon-cloud-ok";
                        break;
                    case CloudStatusEnum.cloudOff:
                        CloudIcon = "icon-cloud-off";
                        break;
                    case CloudStatusEnum.cloudSync:
                        CloudIcon = "icon-cloud-sync";
                        break;
                }
                // The notification is posted through PostponeExecuteInUI rather than raised
                // directly in the setter.
                MLApplication.MLInstance.PostponeExecuteInUI(() => { OnPropertyChanged(nameof(CloudIcon)); });
            }
        }


        public MLXAppViewModel() : base()
        {
            // Starts hidden and becomes visible once the MOT model reports a
            // SynchronizationManager.
            Syncronize = new RelayCommand(OnSyncronize) { IsEnabled = true, IsVisible = false };
            MLApplication.MLInstance.ResourceModel.PropertyChanged += OnResourceModelPropertyChanged;
            MLApplication.MLInstance.MOTModel.PropertyChanged += OnMOTModelPropertyChanged;
            MLApplication.MLInstance.NotifyNewMainCommunicationManager += OnNotifyNewMainCommunicationManager;
        }
        private void OnNotifyNewMainCommunicationManager(object sender, EventArgs e)
        {
            MLApplication.MLInstance.MainCommunicationManager.CommunicationStatusChanged += OnCommunicationStatusChanged;
            MLApplication.MLInstance.MainCommunicationManager.QueueSizeChanged += OnCommunicationQueueSizeChanged;
            // Applies the new manager's current status and queue size at once, without waiting for
            // its first event.
            UpdateCloudStatusIcon(MLApplication.MLInstance.MainCommunicationManager.Status, MLApplication.MLInstance.MainCommunicationManager.QueueSize);

        }
            public void OnCommunicationStatusChanged(ConnectionStatus status, int queueSize)
        {
            UpdateCloudStatusIcon(status, queueSize);
        }
        public void OnCommunicationQueueSizeChanged(object sender, int queueSize)
        {
            UpdateCloudStatusIcon((sender as MOT.Communication.CommunicationManager).Status, queueSize);
        }

        public void UpdateCloudStatusIcon(ConnectionStatus status, int queueSize)
        {
            // Offline outranks any queue size. Otherwise a non-empty queue shows sync: a
            // non-offline status with queue size 3 gives cloudSync, and with size 0 gives cloudOk.
            if (status == ConnectionStatus.Offline)
            {
                CloudStatus = CloudStatusEnum.cloudOff;
                return;
            }
            if (queueSize > 0)
            {
                CloudStatus = CloudStatusEnum.cloudSync;
                return;
            }
            CloudStatus = CloudStatusEnum.cloudOk;
        }

        private void OnMOTModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(MLApplication.MLInstance.MOTModel.SynchronizationManager))
            {
                // Visible exactly when a SynchronizationManager is present; the command property
                // is re-announced so bindings read the new flag.
                Syncronize.IsVisible = MLApplication.MLInstance.MOTModel.SynchronizationManager != null;
                OnPropertyChanged(nameof(Syncronize));
            }
        }

        private void OnResourceModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            OnPropertyChanged(nameof(ResourceName));
        }

        protected void OnSyncronize(object userData)
        {
            MLApplication.MLInstance.ForceSynchronize(userData);
        }

    }
}
