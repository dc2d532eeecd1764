/*
 * Attachment screen that puts Ok before Cancel and gives both commands EvveTra icons. On Ok it
 * names the attachment after the current tick count, reports the creation, and returns to the
 * previous screen.
 */
using System.Collections.Generic;
using MOT.Storage.OM;
using MOT.Communication.Datatypes;
using EvviRel.AppBase;
using EvviRel.AppBase.X;
using MOT.ViewModel.Attachment;

namespace EvveTra.ViewModel.Task
{
    public class EvveTraAddAttachmentViewModel : MLAddAttachmentViewModel
    {
        public EvveTraAddAttachmentViewModel(List<IMAttachmentOwner> attachmentOwners) : base(attachmentOwners, null, false)
        {
            this.OkCommand.MenuIndex = 10;
            this.CancelCommand.MenuIndex = 20;

            OkCommand.IconName = EvveTraIconNameConstants.Confirm;
            CancelCommand.IconName = EvveTraIconNameConstants.Cancel;
        }

        protected override EventResult OnOk(MEvent ev)
        {
            // With a single owner, that owner is set without asking the user.
            if (AttachmentOwners.Count <= 1)
            {
                SetAttachmentOwner(AttachmentOwners[0].Id, AttachmentOwners[0].ClassId);
            }

            // The name is the numeric value of DateTime.Now.Ticks.
            Attachment.Name = System.DateTime.Now.Ticks.ToString();

            NotifyCreationConfirmed(Attachment);

            XApplication.Instance.BackToPreviousScreen();

            return EventResult.Canceled();
        }
    }
}
