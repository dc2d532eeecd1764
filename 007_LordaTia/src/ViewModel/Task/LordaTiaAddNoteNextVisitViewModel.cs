/*
 * Dialog that lets the user enter a note for the next visit of a task. OK sends the note to the
 * server without waiting, stores it on the local task at once and then closes the dialog. Cancel
 * closes the dialog without changes.
 */
using EvviRel.AppBase;
using EvviRel.AppBase.Gui;
using EvviRel.AppBase.Gui.Command;
using EvviRel.AppBase.X;
using MOT;
using EvveTra.Communication;
using EvveTra.Communication.Datatypes.Task;
using EvveTra.Sql;
using LordaTia.Model;
using EvveTra.Sql.SE;

namespace LordaTia.ViewModel.Task
{
    class LordaTiaAddNoteNextVisitViewModel : XViewModel, IXDialogMenuCommandProvider
    {

        private string _note;
        public string Note
        {
            get => _note;
            set
            {
                SetProperty(ref _note, value);
            }
        }

        private EvveTra.Communication.Datatypes.Task.MWCTaskSe wcTask;


        private MMenuCommand OkCommand = new MMenuCommand(MApplication.GuiTranslate("OK"), null);
        private MMenuCommand CancelCommand = new MMenuCommand(MApplication.GuiTranslate("Cancel"), null);

        public LordaTiaAddNoteNextVisitViewModel(EvveTra.Communication.Datatypes.Task.MWCTaskSe task)
        {
            // OK does its work in the background handler and closes the dialog afterwards in the
            // post handler.
            OkCommand.OnEvent.OnEventBackground = OnOkBackground;
            OkCommand.OnEvent.OnEventPost = OnOkPost;
            CancelCommand.OnEvent.OnEventPre = OnCancel;
            wcTask = task;
        }


        private void OnOkPost(MEvent ev, EventResult param)
        {
            XApplication.Instance.CloseDialog(this);
        }

        private EventResult OnCancel(MEvent ev)
        {
            XApplication.Instance.CloseDialog(this);
            return EventResult.Canceled();
        }

        private EventResult OnOkBackground(MEvent ev, EventResult param)
        {
            //launch web service
            MUpdateNoTeSecondVisitRequest reqMsg = new MUpdateNoTeSecondVisitRequest();
            reqMsg.NoteValue = Note;
            reqMsg.TaskId = wcTask.Id;
            // The call does not wait for the server. Its outcome goes to the async handler, which
            // only reports errors.
            MonoServiceEvveTra.EvveTraInstance.UpdateNoteSecondVisit(new LordaTiaAddNoteNextVisitAsyncHandler(), reqMsg);

            {
                // Update locally
                wcTask.NoteSecondVisit = Note;
                // The local task is changed and saved right away, regardless of the server
                // outcome, so a failed send still leaves the new note stored locally.
                MLApplication.MLInstance.MOTModel.TaskModel.UpdateTask(wcTask);
            }


            return EventResult.OK();
        }

        public void AssignMenuCommands(XDialog xcs)
        {
            xcs.AddMenuElement(OkCommand);
            xcs.AddMenuElement(CancelCommand);
        }
    }
}
