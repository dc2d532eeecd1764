/*
 * Lists the attachments of a task and of its attachment owners, and lets the user add, show and
 * delete them. Add commands open a picker through AttachmentHelper. The chosen attachment is
 * either assigned directly or handed to an add-attachment screen. Both routes end in
 * OnAddAttachmentConfirmed, which validates the name and runs a two-stage platform event: the back
 * step saves and stores the attachment, and the post step raises change notifications. Deletion
 * follows the same pattern behind a grant check and a confirmation dialog. The constructor
 * subscribes to task storage events and Dispose unsubscribes. A separate result handler logs
 * failed report attachment saves and reports them to the user.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using MOT.Communication.Datatypes;
using MOT.Communication.Datatypes.Task;
using MOT.Communication.Datatypes.Lov;
using EvviRel.AppBase;
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Gui;
using EvviRel.AppBase.Gui.Command;
using EvviRel.AppBase.ViewModel;
using EvviRel.AppBase.Log;
using EvviRel.AppBase.Utils;
using EvviRel.AppBase.X;
using MOT.Helpers;
using MOT.Model;
using MOT.Sql.Attachment;
using MOT.Communication;
using static EvviRel.AppBase.MEventHandler;
using Log = EvviRel.AppBase.Log;

namespace MOT.ViewModel.Attachment
{

    /// <summary>
    /// Subclasses adjust behaviour through virtual hooks: PostProcess after owners are loaded, the
    /// Is...Allowed checks behind menu visibility, CreateTaskAttachView, and
    /// SaveAttachmentOnServer.
    /// </summary>
    public class MLAttachmentsViewModel: XViewModel
    {

        public const string CHOOSE_FILE_FILENAME = "filename";
        public const string CHOOSE_FILE_FILECONTENT = "content";
        public const string CHOOSE_FILE_EXTENSION = "extension";
        public const string CHOOSE_FILE_LENGTH = "length";

        /// <summary>
        /// May be null when passed to the constructor, and OnStorageEventNotification replaces it
        /// with a fresh lookup, so methods read the current instance on every call.
        /// </summary>
        public MTask MTask { get; protected set; }
        /// <summary>
        /// Starts as an empty collection, so AttachmentOwners is not null even when no task is
        /// given.
        /// </summary>
        private ObservableRangeCollection<IMAttachmentOwner> _attachmentOwners = new ObservableRangeCollection<IMAttachmentOwner>();

        /// <summary>
        /// Set only through ReadOnly; while true, every Is...Allowed check returns false.
        /// </summary>
        private bool _readOnly;

        /// <summary>
        /// Passed to AttachmentHelper.SaveAttachmentOnServer to receive the server result; public,
        /// so callers can replace it before a save runs.
        /// </summary>
        public StoreAttachmentResultHandler StoreAttachmentResultHandler;
        /// <summary>
        /// Post-stage delegates are created once in the constructor and reused for every save or
        /// delete event.
        /// </summary>
        public EventDelegatePost OnSendAttachmentPost;
        public EventDelegatePost OnDeleteAttachmentPost;

        /// <summary>
        /// Factory for the add-screen view model; AddCreatedAttachment passes null as the type name
        /// and the default creator ignores it.
        /// </summary>
        public delegate MLAddAttachmentViewModel CreateAddAttachmentViewModelDelegate(List<IMAttachmentOwner> attachmentOwners, string TaskAttachmentType);
        public CreateAddAttachmentViewModelDelegate createAddAttachmentVM;

        public ObservableRangeCollection<IMAttachmentOwner> AttachmentOwners
        {
            get
            {
                return _attachmentOwners;
            }
            set
            {
                base.SetProperty(ref _attachmentOwners, value);
            }
        }

        /// <summary>
        /// Setting this recomputes menu visibility at once, so a toggle takes effect without
        /// calling Init again.
        /// </summary>
        public bool ReadOnly
        {
            get
            {
                return _readOnly;
            }
            set
            {
                // The field must be set before SetMenusVisibilities runs, because the Is...Allowed
                // checks read ReadOnly.
                _readOnly = value;
                SetMenusVisibilities();
            }
        }

        public RelayCommand AddAttachment
        {
            get;
            private set;
        }

        public RelayCommand AddDocumentAttachment
        {
            get;
            private set;
        }

        public RelayCommand TakePhoto
        {
            get;
            private set;
        }

        public RelayCommand RecordAudio
        {
            get;
            private set;
        }

        /// <summary>
        /// Read by IsAddDocumentAttachmentAllowed, which keeps the document command hidden on any
        /// platform other than iOS.
        /// </summary>
        public bool IsAppTypeIOS
        {
            get
            {
                return MApplication.Instance.Platform.ApplicationType.Equals(ApplicationType.AppTypeIOS);
            }
        }

        /// <summary>
        /// Null until an add screen reports the user's choice through OnSynchWithEisSelected; the
        /// last choice stays stored and is passed to every later save.
        /// </summary>
        public bool? SynchWithEis { get; set; }

        //
        // Constructor.
        //
        public MLAttachmentsViewModel(MTask t, CreateAddAttachmentViewModelDelegate createDelegate = null)
        {
            MTask = t;

            // Create collection of all attachments
            if (MTask != null)
            {
                // With a null task the owner collection stays empty, and OnAddPhoto then keeps the
                // plain default name.
                AttachmentOwners = new ObservableRangeCollection<IMAttachmentOwner>(MTask.AllTaskAttachmentOwners());
            }

            //
            // Create commands.
            //
            AddAttachment = new RelayCommand(OnAddAttachment);
            AddDocumentAttachment = new RelayCommand(OnAddDocumentAttachment);
            TakePhoto = new RelayCommand(OnAddPhoto);
            RecordAudio = new RelayCommand(OnAddAudio);
            //
            // Create result handlers.
            //
            StoreAttachmentResultHandler = new StoreAttachmentResultHandler();
            OnSendAttachmentPost = new EventDelegatePost(SendAttachmentPost);
            OnDeleteAttachmentPost = new EventDelegatePost(DeleteAttachmentPost);

            // A null delegate falls back to the application's view model factory.
            createAddAttachmentVM = createDelegate ?? _defaultAddAttachmentCreator;
            //
            // Initialize the class.
            //
            Init();

            // The matching unsubscribe is in Dispose; until the view model is disposed, it keeps
            // receiving storage notifications.
            MLApplication.MLInstance.MOTModel.TaskModel.StorageEventNotification += OnStorageEventNotification;
        }

        private MLAddAttachmentViewModel _defaultAddAttachmentCreator(List<IMAttachmentOwner> attachmentOwners, string TaskAttachmentType)
        {
            // Passes a copy of the owner list and does not use the type name.
            return MLApplication.MLInstance.MLViewModelFactory.CreateAddAttachmentViewModel(attachmentOwners.ToList());
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            MLApplication.MLInstance.MOTModel.TaskModel.StorageEventNotification -= OnStorageEventNotification;
        }

        protected virtual void OnStorageEventNotification(object sender, TaskStorageEvent e)
        {
            // e.TaskId holds several ids; only events that include the current task's id are
            // handled, and a null task ignores all events.
            if (MTask != null && e.TaskId.Contains(MTask.Id))
            {
                // The task is looked up again because the stored instance may be stale; the lookup
                // also finds child tasks. A null result leaves MTask null and the owners
                // unchanged.
                MTask = MLApplication.MLInstance.MOTModel.TaskModel.FindTaskOrChildById(MTask.Id);
                if (MTask != null)
                {
                    // Set refreshes the existing collection instance, so bindings to
                    // AttachmentOwners see the new owners; PostProcess then runs as it does after
                    // Init.
                    AttachmentOwners.Set(MTask.AllTaskAttachmentOwners());
                    PostProcess();
                }
            }
        }

        //
        // Method initalizes the class.
        //
        protected void Init()
        {
            // Commands are hidden first, then PostProcess runs, so final visibility comes from the
            // Allowed checks after subclass processing.
            AddAttachment.IsVisible = false;
            AddDocumentAttachment.IsVisible = false;
            TakePhoto.IsVisible = false;
            PostProcess();
            SetMenusVisibilities();
        }

        /// <summary>
        /// Empty hook, called after the owners are built in Init and after each refresh.
        /// </summary>
        protected virtual void PostProcess()
        {
        }

        protected virtual void SetMenusVisibilities()
        {
            AddAttachment.IsVisible = IsAddAttachmentAllowed();
            AddDocumentAttachment.IsVisible = IsAddDocumentAttachmentAllowed();
            TakePhoto.IsVisible = IsTakePhotoAllowed();
            // Audio recording uses the same rule as the general add command.
            RecordAudio.IsVisible = IsAddAttachmentAllowed();
        }

        public virtual bool IsTakePhotoAllowed()
        {
            // A photo needs the add grant, a platform other than WinRT ARM, and an editable view.
            return MLApplication.MLInstance.UserGrants.CanCAN_ADD_ATTACHMENTS() && !MApplication.Instance.Platform.ApplicationType.Equals(ApplicationType.AppTypeWinRT_ARM) && !ReadOnly;
        }

        protected virtual bool IsAddAttachmentAllowed()
        {
            return MLApplication.MLInstance.UserGrants.CanCAN_ADD_ATTACHMENTS() && !ReadOnly;
        }

        protected virtual bool IsAddDocumentAttachmentAllowed()
        {
            return MLApplication.MLInstance.UserGrants.CanCAN_ADD_ATTACHMENTS() && IsAppTypeIOS && !ReadOnly;
        }

        //
        // Method executes the Add Attachment command.
        //
        public virtual void OnAddAttachment(object userData)
        {
            // Each add command first calls BackToPreviousMarker with STACKMARK and then starts its
            // picker.
            XApplication.Instance.BackToPreviousMarker(STACKMARK);
            // FromFiles returns a list, so its result goes to AddCreatedAttachments rather than to
            // the single-attachment path.
            AttachmentHelper.Instance.FromFiles(AddCreatedAttachments);
        }

        public virtual void OnAddDocumentAttachment(object userData)
        {
            XApplication.Instance.BackToPreviousMarker(STACKMARK);
            AttachmentHelper.Instance.FromFile(AddCreatedAttachment, false, false, FileType.Document);
        }

        public virtual void OnAddPhoto(object userData)
        {
            XApplication.Instance.BackToPreviousMarker(STACKMARK);
            // Stays "photo" when there are no owners; otherwise CheckFileName derives a name from
            // the names already starting with "photo" across all owners.
            var name = "photo";
            if (AttachmentOwners.Any())
            {
                List<string> attachNamesList = new List<string>();
                foreach (var owner in AttachmentOwners)
                {
                    // Owners whose Attachments is null add nothing to the name list.
                    if (owner.Attachments != null)
                    {
                        attachNamesList.AddRange(owner.Attachments.Where(a => a.Name.StartsWith("photo")).ToList().Select(a => a.Name));
                    }
                }
                name = AttachmentHelper.Instance.CheckFileName(attachNamesList);
            }
            // The captured photo always goes through the add screen via AddCreatedAttachment.
            AttachmentHelper.Instance.TakePhoto(AddCreatedAttachment, 0, false, name);
        }

        //
        // Method executes the Record Audio command.
        //
        public void OnAddAudio(object userData)
        {
            XApplication.Instance.BackToPreviousMarker(STACKMARK);
            // The recorder's event is passed to OnFileChosen, which hands the resulting attachment
            // to AddCreatedAttachment.
            MLApplication.MLInstance.Platform.RecordAudio(new MEventHandler(ev => AttachmentHelper.Instance.OnFileChosen(ev, AddCreatedAttachment)));
        }

        public virtual void AddCreatedAttachments(List<MAttachment> mAttachments)
        {
            var attachmentTypes = MLApplication.MLInstance.LOVManager.GetLov("TASKATTACH_TYPE_NAME", "TASKATTACH_TYPE_NAME");
            // Shortcut when nothing needs choosing: exactly one owner and at most one attachment
            // type. For example, one owner and a single type "X" give every attachment that
            // owner's Id and ClassId and type X, and each is confirmed without a screen.
            if (AttachmentOwners.OrEmptyIfNull().Count() == 1 && attachmentTypes.OrEmptyIfNull().Count() <= 1)
            {// IF attachment type is single select attachment without additional checks
                // With no type entry, or an entry with an empty Code, AttachmentTypeName is left
                // as it came from the picker.
                MLOVEntry attachmentType = attachmentTypes != null ? attachmentTypes.FirstOrDefault() : null;
                var owner = AttachmentOwners.FirstOrDefault();
                foreach (var attachment in mAttachments)
                {
                    attachment.OwnerId = owner.Id;
                    attachment.OwnerCid = owner.ClassId;
                    if (attachmentType != null && !attachmentType.Code.IsNullOrEmpty())
                    {
                        attachment.AttachmentTypeName = attachmentType.Code;
                    }
                    // Each attachment is confirmed separately, so each one runs its own save
                    // event.
                    OnAddAttachmentConfirmed(attachment);
                }
                return;
            }
            // With two or more owners, or several types, only the first attachment of the list
            // goes to the add screen; an empty list passes null.
            AddCreatedAttachment(mAttachments.FirstOrDefault());
        }

        //
        // Method executes the Add Attachment Back to save the attachment.
        //
        public virtual void AddCreatedAttachment(MAttachment newA)
        {
            // A new screen view model is built for each attachment, given a copy of the current
            // owners.
            var vm = createAddAttachmentVM(AttachmentOwners.ToList(), null);
            vm.Attachment = newA;
            // The user's sync choice is stored on this view model, where OnSendTaskAttachmentBack
            // reads it when saving.
            vm.OnSynchWithEisSelected = synchWithEis => SynchWithEis = synchWithEis;
            // Confirmation from the screen joins the same validation and save path as the shortcut
            // in AddCreatedAttachments.
            vm.CreationConfirmed += OnAddAttachmentConfirmed;

            // Screen creation and navigation are deferred to the UI thread through
            // PostponeExecuteInUI.
            MLApplication.MLInstance.PostponeExecuteInUI(() =>
            {
                var screen = CreateTaskAttachView(vm);
                XApplication.Instance.NavigateTo(screen, NavigationType.Back);
            });
        }

        protected virtual XScreen CreateTaskAttachView(MLAddAttachmentViewModel vm)
        {
            return MLApplication.MLInstance.XViewFatory.CreateTaskAttachmentView(vm);
        }

        //
        // Method executes the OnSendTaskAttachment.
        //
        public virtual void OnAddAttachmentConfirmed(MAttachment attachment)
        {
            // A null or empty name shows an error and nothing is saved.
            if (attachment.Name == null || attachment.Name.Length == 0)
            {
                MApplication.Instance.ShowMessage(MApplication.Translate("Error", "Error"), MApplication.Translate("MLAttachmentViewModel_NoNameEntered", "Cannot save the attachment if the Name is not specified"), MessageType.Error);
              

                return;
            }

            // The name of the attachment is too long, inform the user
            if (attachment.Name.Length > 128)
            {
                MApplication.Instance.ShowMessage(MApplication.Translate("Error", "Error"), MApplication.Translate("MLAddAattachmentViewModel_NameTooLong", "The attachment name cannot be longer than 128 characters"), MessageType.Error);
               
                return;
            }

            // The attachment travels as the event's Additional value; OnSendTaskAttachmentBack
            // does the work and SendAttachmentPost the notifications.
            MApplication.Instance.Platform.ExecuteEvent(
                new MEventHandler(null, OnSendTaskAttachmentBack, OnSendAttachmentPost), attachment);
        }
        //
        // Method executes the Send Task Attachment
        //
        protected virtual EventResult OnSendTaskAttachmentBack(MEvent ev, EventResult param)
        {
            // A payload that is not an MAttachment ends in a Canceled result without saving.
            var attachment = ev.Additional as MAttachment;
            if (attachment != null)
            {
                try
                {
                    // The task is updated in the model before the attachment is saved, and
                    // MTask.Id is passed as the target id.
                    MLApplication.MLInstance.MOTModel.TaskModel.UpdateTask(MTask);

                    SaveAttachmentOnServer(attachment, MTask.Id, SynchWithEis);
                    attachment.Body = null;
                }
                catch (Exception ex)
                {
                    // On any failure the user sees an error, a forced model sync runs, and the
                    // result is Canceled, so the attachment is not added to any owner.
                    MApplication.Instance.ShowMessage(MApplication.Translate("Error", "Error"), MApplication.Translate("MLAttachmentViewModel_CannotOpenDocument", "Cannot save the attachment, please check the name of the attachment"), MessageType.Error);
                    Logger.error(ex);

                    MLApplication.MLInstance.MOTModel.TaskModel.Sync(true);
                    return EventResult.Canceled();
                }
                // Only metadata stays in memory; the body is not kept once it has been saved.
                attachment.Body = null;  // show metadata without attachment body
                // The owner must match both Id and ClassId. If none matches, the result is
                // Canceled even though the save has already run.
                var sender = AttachmentOwners.FirstOrDefault(o => o.Id == attachment.OwnerId && o.ClassId == attachment.OwnerCid);
                if (sender != null)
                {
                    if (sender.Attachments == null)
                    {
                        sender.Attachments = new ObservableRangeCollection<MAttachment>();
                    }
                    sender.Attachments.Add(attachment);
                    // The owner travels in the result so SendAttachmentPost can notify it.
                    return EventResult.OK(sender);
                }
            }

            return EventResult.Canceled();
        }

        protected virtual void SaveAttachmentOnServer(MAttachment attachment, int id, bool? synchWithEis)
        {
            // Saves to the server with the shared result handler, then writes a copy through
            // SaveAttachmentOnFileSystem.
            AttachmentHelper.Instance.SaveAttachmentOnServer(this.StoreAttachmentResultHandler, attachment, true, id, synchWithEis);
            AttachmentHelper.Instance.SaveAttachmentOnFileSystem(attachment);
        }

        //
        // Method executes the SendTasAttachmentPost event.
        //
        protected virtual void SendAttachmentPost(MEvent ev, EventResult param)
        {
            // Yields null when the result is not a bindable owner. MTask is always notified, and
            // the owner is notified as well only when it is a different object.
            var objectModel = (param.ResultValue as IMAttachmentOwner) as BindableBase;
            MTask.OnPropertyChanged("Attachments");
            if (objectModel != MTask && objectModel != null)
            {
                objectModel.OnPropertyChanged("Attachments");
            }

            OnPropertyChanged("AttachmentOwners");
        }

        /// <summary>
        /// Search order: owners of the given class by Id; for ids of -1 or below, the attachment
        /// with that TempAttachClientId, or else that owner's last attachment; finally the root
        /// task's own attachments. Nothing happens when no match is found.
        /// </summary>
        public virtual void ShowAttachmentById(int id, int ownerClassId)
        {
            foreach (var owner in AttachmentOwners)
            {
                if (owner.ClassId == ownerClassId && owner.Attachments != null)
                {
                    var attach = owner.Attachments.FirstOrDefault(a => a.Id == id);
                    if (attach != null)
                    {
                        ShowAttachment(attach);
                        return;
                    }

                    // Even when no temporary id matches, the first owner of that class with any
                    // attachments shows its last attachment.
                    if (id <= -1 && owner.Attachments.Count > 0)
                    {
                        var currentA = owner.Attachments.FirstOrDefault(a => a.TempAttachClientId == id)
                            ?? owner.Attachments.Last();
                        ShowAttachment(currentA);
                        return;
                    }
                }
            }

            // If not found - maybe this is an attachment of the root Task
            // Search and show
            foreach (var taskAttachment in MTask.Attachments.OrEmptyIfNull())
            {
                if (taskAttachment.Id == id && taskAttachment.OwnerCid == ownerClassId)
                {
                    ShowAttachment(taskAttachment);
                    return;
                }
            }
        }

        public virtual void ShowAttachment(MAttachment a)
        {
            // Fills in the stream HID before AttachmentHelper opens the attachment.
            UpdateHid(a);

            AttachmentHelper.Instance.ShowAttachment(a, null);
        }

        protected virtual void UpdateHid(IAttachment a)
        {
            // An attachment that already has a HID keeps it.
            if (a.CLIENTQUERYSTREAMHID != null)
                return;

            // Search in nested tasks
            if (a.OwnerId != MTask?.Id)
            {
                foreach (var owner in AttachmentOwners)
                {
                    var t = owner as MTask;
                    if (owner.Id == a.OwnerId && t != null)
                    {
                        a.CLIENTQUERYSTREAMHID = t.Hid;
                        a.ClientQueryStreamCid = t.ClassId;
                    }
                }
            }
        }

        //
        // Method executes the deletion of the attachment.
        //
        public virtual void DeleteAttachmentById(int id, int ownerClassId)
        {
            // The plain overload always checks the remove grant.
            DeleteAttachmentById(id, ownerClassId, false);
        }

        public virtual void DeleteAttachmentById(int id, int ownerClassId, bool forced)
        {
            // Forcing skips only this grant check; the own-attachment check in DeleteAttachment
            // still applies.
            if (!forced && !MLApplication.MLInstance.UserGrants.CanCAN_REMOVE_ATTACHMENTS())
            {
                MApplication.Instance.ShowMessage(MApplication.Translate("Warning", "Warning"), MApplication.Translate("MLAttachmentViewModel_CannotDeleteDocumentWithoutGrant", "Cannot delete the attachment, you don't have the right."), MessageType.Warn);
               
                return;
            }

            // Runs only after the user confirms. Within owners of the given class, ids of 0 or
            // below match TempAttachClientId and others match Id; the first match is deleted and
            // the search stops.
            MEventHandler evConfirmed = new MEventHandler(ev =>
            {
                try
                {
                    foreach (var owner in AttachmentOwners)
                    {
                        if (owner.ClassId == ownerClassId && owner.Attachments != null)
                        {
                            var attachment = owner.Attachments.FirstOrDefault(a =>
                            {
                                if (id <= 0)
                                {
                                    return a.TempAttachClientId == id;
                                }
                                return a.Id == id;
                            });
                            if (attachment != null)
                            {
                                DeleteAttachment(attachment);
                                break;
                            }
                        }
                    }
                    // OK is returned even when no attachment matched.
                    return EventResult.OK(null);
                }
                catch (Exception ex)
                {
                    MApplication.Instance.ShowMessage(MApplication.Translate("Error", "Error"), MApplication.Translate("MLAttachmentViewModel_CannotDeleteDocument", "Cannot delete the attachment"), MessageType.Error);

                    Logger.error(ex);
                    return EventResult.Canceled();
                }
            });

            MApplication.Instance.ShowConfirmMessage(MApplication.Translate("Confirm", "Confirm"), MApplication.Translate("MLAttachmentViewModel_DeleteAttachment", "Do you want to delete this attachment?"), evConfirmed);
        }

        public void DeleteAttachment(MAttachment attachment)
        {
            // Blocks deletion when the attachment has a creator, the user holds the own-only
            // grant, and the usernames differ after upper-casing; for example, "abc" and "ABC"
            // count as the same user. An empty CreateUser never blocks.
            if (attachment != null && !attachment.CreateUser.IsNullOrEmpty()
                && MLApplication.MLInstance.UserGrants.CanALLOW_REMOVE_ONLY_OWN_ATTACHMENTS()
                && MLApplication.MLInstance.Preferences.Username.ToUpperInvariant() != attachment.CreateUser.ToUpperInvariant())
            {
                MApplication.Instance.ShowMessage(MApplication.Translate("Error", "Error"), MApplication.Translate("MLAttachmentViewModel_AllowDeleteOnlyOwnAttachment", "It is not possible to delete attachments that were not added by the SE himself."), MessageType.Error);
                return;
            }

            // Uses the same two-stage event as saving, with OnDeleteTaskAttachmentBack and
            // DeleteAttachmentPost.
            MApplication.Instance.Platform.ExecuteEvent(
                new MEventHandler(null, OnDeleteTaskAttachmentBack, OnDeleteAttachmentPost), attachment);
        }
        //
        // Method executes the Delete Task Attachment
        //
        protected virtual EventResult OnDeleteTaskAttachmentBack(MEvent ev, EventResult param)
        {
            var attachment = ev.Additional as MAttachment;
            if (attachment != null)
            {
                try
                {
                    // If the service call throws, the user sees an error, the result is Canceled,
                    // and no collection is changed.
                    MLApplication.MLInstance.MonoService.DeleteAttachment(new DeleteAttachmentResultHandler(), attachment);
                }
                catch (Exception ex)
                {
                    MApplication.Instance.ShowMessage(MApplication.Translate("Error", "Error"), MApplication.Translate("MLAttachmentViewModel_CannotDeleteDocument", "Cannot delete the attachment"), MessageType.Error);
                    Logger.error(ex);
                    return EventResult.Canceled();
                }
            }
            // After the service call the attachment is removed from the root task and then from
            // the owner that matches both Id and ClassId.
            MTask.Attachments.Remove(attachment);
            var sender = AttachmentOwners.FirstOrDefault(o => o.Id == attachment.OwnerId && o.ClassId == attachment.OwnerCid);
            if (sender != null)
            {
                if (sender.Attachments == null)
                {
                    sender.Attachments = new ObservableRangeCollection<MAttachment>();
                }
                sender.Attachments.Remove(attachment);
            }
            // The owner, which may be null, goes to DeleteAttachmentPost for notification.
            return EventResult.OK(sender);
        }

        //
        // Method executes the Delete Task Attachment Post
        //
        protected virtual void DeleteAttachmentPost(MEvent ev, EventResult param)
        {
            // Unlike SendAttachmentPost, the root task is notified here only when it is the
            // matched owner.
            var objectModel = (param.ResultValue as IMAttachmentOwner) as BindableBase;
            if (objectModel != null)
            {
                objectModel.OnPropertyChanged("Attachments");
            }

            OnPropertyChanged("AttachmentOwners");
        }

        private void ShowAttachmentURL(string pathURL)
        {
            // The browser opens only when the user confirms; declining uses an empty handler and
            // nothing happens.
            MEventHandler evBackConfirmed = new MEventHandler(ev =>
            {
                MApplication.Instance.Platform.OpenUrlInBrowser(pathURL);

                return EventResult.OK(null);
            });

            MEventHandler evNotConfirmed = new MEventHandler();

            MApplication.Instance.ShowConfirmMessage(MApplication.Translate("Confirm", "Confirm"), MApplication.Translate("MLAttachmentViewModel_ConfirmAttachmentOpen", "Open attachment?"), evBackConfirmed, evNotConfirmed);
        }

        //
        // Method executes the Assign Menu Commands event.
        //
        public override void AssignMenuCommands(XScreen xcs)
        {
        }

        /// <summary>
        /// Navigation marker that every add command returns to before starting its picker.
        /// </summary>
        public static readonly string STACKMARK = "Attachment";

    }

    /// <summary>
    /// Only failures are acted on: the exception is logged and shown, with its message appended to
    /// the fallback text. A successful result is ignored.
    /// </summary>
    public class SaveReportAttachmentResultHandler : IAsyncResultHandler<MAttachment>
    {
        public void AsyncResultHandler(MRpcMessage msg, MAttachment mAttachment, Exception exception)
        {
            if (exception != null)
            {
                Log.Logger.error(exception);
                MApplication.Instance.ShowMessage(MApplication.Translate("Error", "Error"), MApplication.Translate("StoreTaskAttachmentResult_ErrorOnServer", "It is not possible to save the attachment on the server: " + exception.Message), MessageType.Error);
            }
        }
    }


}
