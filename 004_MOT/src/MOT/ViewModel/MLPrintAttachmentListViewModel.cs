/*
 * Builds a selection of task attachments and sends it for printing, faxing or e-mailing.
 * LoadAttachment groups the attachments per task into Attachments and adds for each task a
 * synthetic report entry whose Id is the negated task Id. SelectedAttachment,
 * SelectedMaterialReport, SelectAll and ClearAll keep two id sets, and those sets enable or
 * disable the print menu entry. When that entry runs, OnPrintPre checks printability and
 * OnPrintBack calls ExecutePrintToServer. ExecutePrintToServer splits the selected ids by sign and
 * picks the server call from Code, and OnPrintPost reports the outcome and returns to the previous
 * screen.
 */
using EvviRel.AppBase;
using EvviRel.AppBase.Communication.Exceptions;
using EvviRel.AppBase.Gui;
using EvviRel.AppBase.Gui.Command;
using EvviRel.AppBase.Log;
using EvviRel.AppBase.Utils;
using EvviRel.AppBase.X;
using MOT.Communication;
using MOT.Communication.Datatypes;
using MOT.Communication.Datatypes.Task;
using MOT.ViewModel.Attachment;
using MOT.ViewModel.Task;
using System;
using System.Collections.Generic;
using System.Linq;

namespace MOT.ViewModel
{
    public class MLPrintAttachmentListViewModel : MLAttachmentsViewModel
    {
        /// <summary>
        /// One group per task; for a father task, index 0 holds the father's own attachments and
        /// the children follow in Children order, and OnPrintPre looks only at index 0 when
        /// checking printability.
        /// </summary>
        private List<TaskAttachments> _attachments = new List<TaskAttachments>();

        protected MMenuCommand MiPrint;
        public static readonly string STACKMARK = "PRINTATTACHMENTLIST";

        public MTask Mtask;
        /// <summary>
        /// Target of the send: parsed as an int for the resource and device codes, passed as text
        /// for the fax and e-mail codes.
        /// </summary>
        public string Value;
        /// <summary>
        /// Selects the server call in ExecutePrintToServer, the menu title and the result message;
        /// the e-mail code also bypasses the printability check.
        /// </summary>
        public int Code;
        public RelayCommand SelectAllCommand { get; protected set; }
        public RelayCommand ClearAllCommand { get; protected set; }
        public List<TaskAttachments> Attachments
        {
            get => _attachments;
            set => SetProperty(ref _attachments, value);
        }
        /// <summary>
        /// Positive ids are real attachments, negative ids are the synthetic report entries of the
        /// task whose Id is the negated value.
        /// </summary>
        private ObservableRangeCollection<Int64> _selectedAttachments = new ObservableRangeCollection<Int64>();
        public ObservableRangeCollection<Int64> SelectedAttachments
        {
            get => _selectedAttachments;
            set
            {
                SetProperty(ref _selectedAttachments, value);
                setMenuVisibility();
            }
        }
        /// <summary>
        /// Selected material report ids; each one is negated when sent to the server.
        /// </summary>
        private ObservableRangeCollection<Int64> _selectedMaterialReports = new ObservableRangeCollection<Int64>();
        public ObservableRangeCollection<Int64> SelectedMaterialReportsAttachments
        {
            get => _selectedMaterialReports;
            set
            {
                SetProperty(ref _selectedMaterialReports, value);
                setMenuVisibility();
            }
        }

        public MLPrintAttachmentListViewModel(MTask task) : base(task, null)
        {
            Mtask = task;
        }

        /// <summary>
        /// Collects the ids of every group, including the negative report ids, so afterwards every
        /// listed entry is selected and print is enabled whenever any group has an entry.
        /// </summary>
        public void SelectAll(object userdata)
        {
            List<long> allAttachments = new List<long>();
            List<long> allMaterialReports = new List<long>();
            foreach (var ta in Attachments)
            {
                allAttachments.AddRange(ta.Attachments.Select(x => (long)x.Id));
                allMaterialReports.AddRange(ta.MaterialReports.Select(x => (long)x.Id));
            }
            SelectedAttachments.Clear();
            SelectedAttachments.Set(allAttachments);
            SelectedMaterialReportsAttachments.Clear();
            SelectedMaterialReportsAttachments.Set(allMaterialReports);
            setMenuVisibility();
        }

        public void ClearAll(object userdata)
        {
            SelectedAttachments.Clear();
            SelectedMaterialReportsAttachments.Clear();
            setMenuVisibility();
        }

        public MLPrintAttachmentListViewModel(MTask task, int code, string value) : base(task, null)
        {

            // Fax and e-mail codes get the "Send" title; every other code gets "Print".
            var elementTitle = code == MLPrintAttachmentConstants.FAXEMAILATTACHMENT || code == MLPrintAttachmentConstants.EMAILATTACHMENT ?
            MApplication.GuiTranslate("MLPrintAttachmentList_Fax_Email_Send", "Send")
            : MApplication.GuiTranslate("MLPrintAttachmentList_Print_Send", "Print");
            MiPrint = new MMenuCommand(elementTitle);
            // The command's pre step can cancel, the background step does the server call and the
            // post step reports the result.
            MiPrint.OnEvent.OnEventPre = OnPrintPre;
            MiPrint.OnEvent.OnEventBackground = OnPrintBack;
            MiPrint.OnEvent.OnEventPost = OnPrintPost;
            Mtask = task;
            Value = value;
            Code = code;
            // LoadAttachment also creates the select commands; the assignments below replace those
            // instances.
            LoadAttachment(task);
            SelectAllCommand = new RelayCommand(SelectAll);
            ClearAllCommand = new RelayCommand(ClearAll);
            SelectAllCommand.IsVisible = true;
            ClearAllCommand.IsVisible = true;
        }
        /// <summary>
        /// attachments for ap are handeled speciel
        /// if father is ap is load all sub task attachments
        /// </summary>
        protected virtual void LoadAttachment(MTask task)
        {
            // A father gets its own group plus one group per child; any other task gets a single
            // group.
            if (task.IsFather)
            {
                TaskAttachments taskAttachments = new TaskAttachments();
                // Groups are added to the existing list, so the Attachments setter and its change
                // notification are not involved.
                Attachments.Add(taskAttachments);
                // The father's own attachments are taken unfiltered, while child and single tasks
                // drop entries of type "task report" and get a synthetic report entry instead.
                taskAttachments.Attachments.Set(task.Attachments);
                taskAttachments.TaskDescription = "";

                //add ap packet report
                MAttachment packetAttachement = new MAttachment()
                {
                    Id = -1 * task.Id,
                    Name = MApplication.Translate("MLPrintAttachmentListViewModel_Packet", "Packet Report"),
                    Size = 0,
                    FileExtension = ".pdf",
                };

                // The packet entry has Id -task.Id, for example -100 for father task 100, and
                // getTaskList turns it back into 100 when it is selected.
                packetAttachement.Printable = true;
                taskAttachments.Attachments.Add(packetAttachement);
                //load and save atachments of the sub tasks
                foreach (MTask subTask in task.Children)
                {
                    TaskAttachments subTaskAttachments = new TaskAttachments();
                    Attachments.Add(subTaskAttachments);
                    subTaskAttachments.Attachments.Set(subTask.Attachments.Where(e => e.AttachmentTypeName != "task report"));
                    // Id and type name are joined by a space, so child task 57 gets "57 " followed
                    // by its type name.
                    subTaskAttachments.TaskDescription = subTask.Id.ToString() + " " + subTask.TaskType.Name;
                    packetAttachement = new MAttachment()
                    {
                        Id = -1 * subTask.Id,
                        Name = MApplication.Translate("MLPrintAttachmentListViewModel", "Task Report"),
                        Size = 0,
                        FileExtension = ".pdf",
                    };

                    packetAttachement.Printable = true;

                    subTaskAttachments.Attachments.Add(packetAttachement);
                    // Runs after the report entry is added, so an override sees the group with its
                    // report already in place.
                    AddMaterialReportAttachement(subTask, subTaskAttachments);
                }
            }
            else
            {
                TaskAttachments taskAttachments = new TaskAttachments();
                Attachments.Add(taskAttachments);
                taskAttachments.Attachments.Set(task.Attachments.Where(e => e.AttachmentTypeName != "task report"));
                taskAttachments.TaskDescription = task.Id.ToString() + " " + task.TaskType.Name;
                // Unlike the father and child report entries, this one sets no file extension.
                MAttachment taskReport = new MAttachment()
                {
                    Id = -1 * task.Id,
                    Name = MApplication.Translate("MLPrintAttachmentListViewModel", "Task Report"),
                    Size = 0,
                    Printable = true,

                };
                taskAttachments.Attachments.Add(taskReport);
                AddMaterialReportAttachement(task, taskAttachments);
            }
            SelectAllCommand = new RelayCommand(SelectAll);
            ClearAllCommand = new RelayCommand(ClearAll);
            SelectAllCommand.IsVisible = true;
            ClearAllCommand.IsVisible = true;
        }

        /// <summary>
        /// Called once for each child of a father, or once for a single task; this base version
        /// adds nothing, and overrides fill the given group's material reports.
        /// </summary>
        protected virtual void AddMaterialReportAttachement(MTask task, TaskAttachments ta)
        {
        }

        /// <summary>
        /// Keeps only positive ids; id 0 and the negative report ids are left out, so the selection
        /// {12, -100, 7} gives {12, 7}.
        /// </summary>
        protected List<long?> getAttachList()
        {
            List<long?> attachedList = new List<Int64?>();
            foreach (Int64 id in _selectedAttachments)
            {
                if (id > 0)
                {
                    attachedList.Add(id);
                }
            }
            return attachedList;
        }

        /// <summary>
        /// get the list of task if it's a ap task.
        /// </summary>
        protected List<long?> getTaskList(bool singleTask = false)
        {
            // Negative ids are report entries, and negating them yields task ids: the selection
            // {12, -100, -57} gives {100, 57}. With singleTask set, the list is empty.
            List<long?> taskList = new List<Int64?>();
            if (!singleTask)
            {
                foreach (Int64 id in _selectedAttachments)
                {
                    if (id < 0)
                    {
                        taskList.Add(id * -1);
                    }
                }
            }
            return taskList;
        }

        protected List<long?> getMaterialReportList(bool singleTask = false)
        {
            // Every selected id is negated whatever its sign, so {3, 8} gives {-3, -8}; with
            // singleTask set, the list is empty.
            List<long?> materialReportList = new List<Int64?>();
            if (!singleTask)
            {
                foreach (Int64 id in _selectedMaterialReports)
                {
                    materialReportList.Add(id * -1);
                }
            }
            return materialReportList;
        }

        private EventResult OnPrintPre(MEvent ev)
        {
            // The check runs only when ids are selected and groups exist; for the e-mail code it
            // is bypassed and the send proceeds.
            if (SelectedAttachments != null && SelectedAttachments.Count > 0
                && Attachments.Count > 0 && Code != MLPrintAttachmentConstants.EMAILATTACHMENT)//skip check for email job
            {
                // A single selection is looked up in the first group only; if it is found there
                // and is not printable, the user is told and the command stops.
                if (SelectedAttachments.Count == 1)
                {
                    if (Attachments[0].Attachments.FirstOrDefault(a => a.Id == SelectedAttachments[0] && !a.Printable) != null)
                    {
                        MApplication.Instance.ShowMessage(MApplication.Translate("Warning"),
                            MApplication.Translate("MLPrintAttachmentListViewModel_PrintableFlagFalse", "Print not possible for selected attachment"),
                            MessageType.Info);
                        return EventResult.Canceled();
                    }
                }
                else
                {
                    // Gathers the first group's selected entries whose Printable flag is false.
                    var nonPrintablesAttachmentList = Attachments[0].Attachments.Where(s => SelectedAttachments.Contains(s.Id) && !s.Printable).ToList();
                    if (nonPrintablesAttachmentList != null && nonPrintablesAttachmentList.Count > 0)
                    {
                        // The dialog handler removes the non-printable ids from the selection and
                        // then calls OnPrintBack itself, with OnPrintPost as the follow-up; the
                        // current run is cancelled, so on this path the send goes only through the
                        // dialog.
                        MApplication.Instance.ShowYesNoCancelMessage(
                            MApplication.Translate("Warning"),
                            MApplication.Translate("MLPrintAttachmentListViewModel_PrintableSomeAttachFlagFalse", "Not all selected attachments are printable. Non-printable will be deelected. Continue? Yes/No"),
                            new MEventHandler((e, r) =>
                            {
                                foreach (var nonPrintable in nonPrintablesAttachmentList)
                                {
                                    SelectedAttachments.Remove(nonPrintable.Id);
                                }
                                return OnPrintBack(e, r);
                            }, OnPrintPost));
                        return EventResult.Canceled();
                    }
                }
            }
            // Nothing blocked, so the background step may run.
            return EventResult.OK(null);
        }

        /// <summary>
        /// has to overridden for own code. For instance for app tower for working on user data etc.
        /// </summary>
        protected virtual EventResult OnPrintBack(MEvent ev, EventResult eventResult)
        {
            // Only a CommunicationException becomes an error message and a cancelled result; any
            // other exception leaves this method.
            try
            {
                ExecutePrintToServer();
                return EventResult.OK(null);
            }
            catch (CommunicationException commEx)
            {
                MApplication.Instance.ShowMessage(MApplication.Translate("Error"), commEx.Message, MessageType.Error);
                return EventResult.Canceled();
            }
        }

        /// <summary>
        /// determines print or email, with attachments a taskid and e-mail to send to
        /// </summary>
        public virtual void ExecutePrintToServer(bool singleTask = false)
        {
            // The same selection feeds all three id lists, and resync is requested when any task
            // report entry is selected: the selection {-100} gives the task list {100} and
            // reSynchNeeded true.
            List<long?> taskList = getTaskList(singleTask);
            bool resynchNeeded = taskList.Any();
            // Resource and device codes parse Value with int.Parse, so Value must hold integer
            // text. Fax sends Value as text, and e-mail sends no task Id. Any other code makes no
            // call.
            if (Code == MLPrintAttachmentConstants.RESOURCEATTACHMENT)
            {
                MonoService.Instance.PrintTask<SendPrintAsyncHandler>(new SendPrintAsyncHandler() { reSynchNeeded = resynchNeeded }, Mtask.Id, int.Parse(Value), getAttachList(), taskList, getMaterialReportList());
            }
            else if (Code == MLPrintAttachmentConstants.DEVICEATTACHMENT)
            {
                MonoService.Instance.PrintTask<SendPrintAsyncHandler>(new SendPrintAsyncHandler() { reSynchNeeded = resynchNeeded }, Mtask.Id, int.Parse(Value), getAttachList(), taskList, getMaterialReportList());
            }
            else if (Code == MLPrintAttachmentConstants.FAXEMAILATTACHMENT)
            {
                MonoService.Instance.PrintOnFax<SendPrintAsyncHandler>(new SendPrintAsyncHandler() { reSynchNeeded = resynchNeeded }, Mtask.Id, Value, getAttachList(), taskList, getMaterialReportList());
            }
            else if (Code == MLPrintAttachmentConstants.EMAILATTACHMENT)
            {
                MonoService.Instance.SendEmailAttachment<SendPrintAsyncHandler>(new SendPrintAsyncHandler() { reSynchNeeded = resynchNeeded }, Value, getAttachList(), taskList, getMaterialReportList());
            }
        }

        protected virtual void OnPrintPost(MEvent ev, EventResult param)
        {
            string sendMessage = MApplication.Translate("MLPrintAttachmentList_Print_Sent", "The print has been sent");
            // The default text is the print message; the e-mail and fax codes override it.
            if (Code == MLPrintAttachmentConstants.EMAILATTACHMENT)
            {
                sendMessage = MApplication.Translate("MLPrintAttachmentList_Email_Sent", "The email has been sent");
            }
            else if (Code == MLPrintAttachmentConstants.FAXEMAILATTACHMENT)
            {
                sendMessage = MApplication.Translate("MLPrintAttachmentList_Fax_Sent", "The fax has been sent");
            }
            // Only an Ok result shows the confirmation and leaves the screen; any other result
            // keeps the screen open.
            if (param.Result == EventResult.ResultFlag.Ok)
            {
                MApplication.Instance.ShowMessage(MApplication.Translate("Ok"), sendMessage, MessageType.Info);
                XApplication.Instance.BackToPreviousScreen();
            }

        }

        /// <summary>
        /// Toggles selId: it is added when Find gives 0 and removed otherwise, and then the print
        /// entry's enabled state is refreshed.
        /// </summary>
        public void SelectedAttachment(int selId)
        {
            if (_selectedAttachments.Find(x => x == selId) == 0)
            {
                _selectedAttachments.Add(selId);
            }
            else
            {
                _selectedAttachments.Remove(selId);
            }
            setMenuVisibility();
        }

        /// <summary>
        /// Same toggle as SelectedAttachment, applied to the material report set.
        /// </summary>
        public void SelectedMaterialReport(int selId)
        {
            if (_selectedMaterialReports.Find(x => x == selId) == 0)
            {
                _selectedMaterialReports.Add(selId);
            }
            else
            {
                _selectedMaterialReports.Remove(selId);
            }
            setMenuVisibility();
        }

        private void setMenuVisibility()
        {
            // Print is enabled while either set holds at least one id.
            MiPrint.IsEnabled = _selectedAttachments.Count > 0 || _selectedMaterialReports.Count > 0;
        }

        /// <summary>
        /// need an override for material report attachments
        ///   they will never be found in current task attachments
        /// </summary>
        public void ShowAttachmentById(int id)
        {
            // An empty list is only logged; the search below then finds nothing and nothing is
            // shown.
            if (Attachments == null || !Attachments.Any())
            {
                Logger.error("Attachments list is empty!!!!!!");
            }

            // Negative ids belong to the synthetic report entries; they are not looked up and
            // nothing is shown.
            if (id < 0)
            {
                Logger.warn("Attachment not found. id = -1 and name : {0}");
                return;
            }

            MAttachment attachment = null;
            // Groups are searched in order and the first match wins.
            foreach (var ta in Attachments)
            {
                attachment = ta.Attachments.FirstOrDefault(a => a.Id == id);
                if (attachment != null)
                    break;
            }

            if (attachment != null)
                ShowAttachment(attachment);
        }

        public override void AssignMenuCommands(XScreen xcs)
        {
            xcs.AddMenuElement(MiPrint);
            // Sets the enabled state from the current selection, so the entry starts disabled when
            // nothing is selected.
            setMenuVisibility();
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }
    }

}
