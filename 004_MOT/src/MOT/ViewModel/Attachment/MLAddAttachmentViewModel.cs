/*
 * Collects the details of a new attachment before it is stored. These are the owner it belongs to,
 * chosen from the given owners, and the type and type name picked from lists. When OK is pressed,
 * the owner ids and chosen codes are written into Attachment, the finished object goes to
 * CreationConfirmed, and the page navigates back. Cancel just navigates back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EvviRel.AppBase;
using EvviRel.AppBase.Gui;
using EvviRel.AppBase.X;
using MOT.Communication.Datatypes;
using MOT.Communication.Datatypes.Lov;

namespace MOT.ViewModel.Attachment
{
    /// <summary>
    /// Attachment details page (MLAddAttachmentView) for a new attachment: its owner (task, appliance
    /// ...), type name, name and comments. OK hands the attachment to CreationConfirmed (the
    /// attachments screen stores it) and goes back.
    /// </summary>
    public class MLAddAttachmentViewModel : XViewModel
    {
        private MAttachment _attachment;
        private IMAttachmentOwner _attachmentOwnerSelected;
        private MLOVEntry _selectedAttachmentType;
        private MLOVEntry _selectedAttachmentNameType;

        /// <summary>Raised by OK with the completed attachment.</summary>
        public event Action<MAttachment> CreationConfirmed;

        /// <summary>Told the "synchronise with EIS" choice of the page, when it is offered.</summary>
        public Action<bool> OnSynchWithEisSelected { get; set; }

        public bool ShowSynchWithEis { get; }

        public MMenuCommand OkCommand { get; }
        public MMenuCommand CancelCommand { get; }

        public List<IMAttachmentOwner> AttachmentOwners { get; }

        /// <summary>No attachment types are held on the device; the page hides the select then.</summary>
        public List<MLOVEntry> AttachmentTypeList { get; protected set; } = new List<MLOVEntry>();
        public List<MLOVEntry> AttachmentTypeNameList { get; protected set; }

        /// <summary>
        /// A caller without a preset type name gets the first name in the list, and no synchronise
        /// option is shown.
        /// </summary>
        public MLAddAttachmentViewModel(List<IMAttachmentOwner> attachmentOwners) : this(attachmentOwners, null, false)
        {
        }

        public MLAddAttachmentViewModel(List<IMAttachmentOwner> attachmentOwners, string taskAttachmentType, bool showSynchWithEis)
        {
            AttachmentOwners = attachmentOwners ?? new List<IMAttachmentOwner>();
            ShowSynchWithEis = showSynchWithEis;
            AttachmentTypeNameList = MLApplication.MLInstance.LOVManager.GetLov("TASKATTACH_TYPE_NAME", "TASKATTACH_TYPE_NAME");
            // The name type whose Code equals taskAttachmentType is preselected; if none matches,
            // the first entry is used, and the result is null when the list is empty or missing.
            _selectedAttachmentNameType = AttachmentTypeNameList?.FirstOrDefault(x => x.Code == taskAttachmentType) ?? AttachmentTypeNameList?.FirstOrDefault();
            // The first owner is preselected, so OK fails only when the owner list is empty or the
            // selection has been cleared.
            _attachmentOwnerSelected = AttachmentOwners.FirstOrDefault();

            OkCommand = new MMenuCommand(MApplication.GuiTranslate("Ok", "Ok"), OnOk, null, null);
            // Cancel navigates back without raising CreationConfirmed, so nothing is stored.
            CancelCommand = new MMenuCommand(MApplication.GuiTranslate("Cancel", "Cancel"), ev =>
            {
                XApplication.Instance.BackToPreviousScreen();
                return EventResult.Canceled();
            }, null, null);
        }

        public MAttachment Attachment { get => _attachment; set => SetProperty(ref _attachment, value); }

        public IMAttachmentOwner AttachmentOwnerSelected { get => _attachmentOwnerSelected; set => SetProperty(ref _attachmentOwnerSelected, value); }

        public MLOVEntry SelectedAttachmentType { get => _selectedAttachmentType; set => SetProperty(ref _selectedAttachmentType, value); }

        public MLOVEntry SelectedAttachmentNameType { get => _selectedAttachmentNameType; set => SetProperty(ref _selectedAttachmentNameType, value); }

        /// <summary>Binds the attachment to the owner with that id and class id.</summary>
        public void SetAttachmentOwner(int ownerId, int ownerClassId)
        {
            // Attachment must already be set before this runs; both ids are written even when no
            // owner in the list matches, in which case the selection becomes null.
            Attachment.OwnerId = ownerId;
            Attachment.OwnerCid = ownerClassId;
            AttachmentOwnerSelected = AttachmentOwners.FirstOrDefault(x => x.Id == ownerId && x.ClassId == ownerClassId);
        }

        protected void NotifyCreationConfirmed(MAttachment attachment)
        {
            CreationConfirmed?.Invoke(attachment);
        }

        protected virtual EventResult OnOk(MEvent ev)
        {
            // The check stops OK without an owner, so the attachment is never confirmed without
            // OwnerId and OwnerCid.
            if (AttachmentOwnerSelected == null)
            {
                MApplication.Instance.ShowMessage(MApplication.Translate("Error", "Error"), MApplication.Translate("AddAttachmentDetails_NoOwner", "Choose where the attachment is added."));
                return EventResult.Canceled();
            }
            // The selected owner is written again through SetAttachmentOwner, so the attachment's
            // ids match the selection at the moment OK is pressed.
            SetAttachmentOwner(AttachmentOwnerSelected.Id, AttachmentOwnerSelected.ClassId);
            // A type or name left unselected keeps whatever value the attachment already had.
            if (SelectedAttachmentType != null)
                Attachment.AttachmentType = SelectedAttachmentType.Id;
            if (SelectedAttachmentNameType != null)
                Attachment.AttachmentTypeName = SelectedAttachmentNameType.Code;

            // The listeners get the attachment before the page navigates back.
            NotifyCreationConfirmed(Attachment);
            XApplication.Instance.BackToPreviousScreen();
            return EventResult.Canceled();
        }

        public override void AssignMenuCommands(XScreen screen)
        {
            screen.AddMenuElement(OkCommand);
            screen.AddMenuElement(CancelCommand);
        }
    }
}
