/*
 * Lists the personal texts of the general group and keeps that list and the local file in step
 * with edits and deletions. The texts are loaded through a PersonalTextHelper bound to GROUPNAME.
 * AddEditPersonalById opens MLPersonalTextViewModel with a copy of the list and gives it a
 * callback that merges each returned text, saves the list through the helper and refreshes the
 * screen. DeletePersonalText runs a platform event: OnBack removes the text on the server and in
 * the local file, then OnPost removes it from the visible list.
 */
using EvviRel.AppBase;
using EvviRel.AppBase.Gui;
using EvviRel.AppBase.Utils;
using EvviRel.AppBase.X;
using MOT.Communication.Datatypes;
using MOT.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;
using MOT.Synchronization;
using EvviRel.AppBase.Log;

namespace MOT.ViewModel.PersonalText
{
    public class MLPersonalTextListViewModel : XViewModel
    {
        public const string STACKMARK = "MLPERSONALTEXTLIST";
        /// <summary>
        /// Built for GROUPNAME in the constructor; OnBack reads its mpt list again when deleting.
        /// </summary>
        private PersonalTextHelper pth;

        public ObservableRangeCollection<MPersonalText> PersonalTextList { get; set; }

        private string GROUPNAME = MLPersonalTextConstants.GROUPNAME_GENERAL;
        public MLPersonalTextListViewModel()
        {
            this.PersonalTextList = new ObservableRangeCollection<MPersonalText>();
            this.pth = new PersonalTextHelper(GROUPNAME);
            // A null or empty list from the helper leaves PersonalTextList empty.
            List<MPersonalText> temp = pth.mpt;
            if (temp != null && temp.Count > 0)
            {
                this.PersonalTextList.AddRange(temp);
            }
        }

        /// <summary>
        /// An id that is not in the list, such as 0, gives FirstOrDefault null, so the editor opens
        /// in create mode. For a new text the callback below can run twice: once from the editor's
        /// OnCreatePost and once from SendPersonalTextAsyncHandler with the server's reply.
        /// </summary>
        public void AddEditPersonalById(int id)
        {
            // make a copy of the current list and let MLPersonalTextViewModel make its corrections
            var vm = new MLPersonalTextViewModel(this.PersonalTextList.FirstOrDefault(x => x.Id == id)
                                                , this.PersonalTextList.ToList());

            vm.OnPersonalTextEntered = (perTxt) =>
                {
                    // 1. apply the entered text to the list
                    if (perTxt.Id < 0 && perTxt.MotId == 0)
                    {
                        // create new entry
                        PersonalTextList.Add(perTxt);
                        // The new row now carries its temporary negative id in both Id and MotId.
                        perTxt.MotId = perTxt.Id; 

                    }
                    else if (perTxt.Id > 0 && perTxt.MotId == 0
                            || perTxt.Id < 0 && perTxt.MotId < 0)
                    {
                        // update existing entry where MotId == 0 (not updated at server yet/never)
                        // or update existing entry where MotId == negative id (has already been updated once/will be updated/not synched)
                        var toupdate = PersonalTextList.FirstOrDefault(x => x.Id == perTxt.Id);
                        toupdate.Name = perTxt.Name;
                        toupdate.Value = perTxt.Value;
                    }
                    else
                    {
                        // Reached when Id is positive and MotId is not zero. For example, Id 57
                        // with MotId -123456789 finds the row whose Id is -123456789 and renumbers
                        // it to 57.
                        var toupdate = PersonalTextList.FirstOrDefault(x => x.Id == perTxt.MotId);
                        toupdate.Id = perTxt.Id;
                        toupdate.Name = perTxt.Name;
                        toupdate.Value = perTxt.Value;
                    }

                    // 2. update local file's list with modified list
                    pth.UpdatePersonalTextList(this.PersonalTextList.ToList(), GROUPNAME);

                    // 3. refresh screen (for modal screens)
                    this.PersonalTextList.NotifyCollectionChanged();
            };

            var screen = MLApplication.MLInstance.XViewFatory.CreatePersonaleTextView(vm);

            // The stack is first returned to this list's marker, so the editor opens directly
            // above the list.
            XApplication.Instance.BackToPreviousMarker(STACKMARK);
            XApplication.Instance.NavigateTo(screen, NavigationType.Back);
        }

        /// <summary>
        /// Negative ids are texts that have only a temporary id and are ignored here; zero and
        /// positive ids go ahead. The id travels as the event's Additional value, and no pre
        /// handler is given.
        /// </summary>
        public void DeletePersonalText(int id)
        {
            if(id < 0)
            {
                return;
            }
            // custom event --> fires externally, so part of MApplication.Instance.Platform.ExecuteEvent
            MApplication.Instance.Platform.ExecuteEvent(new MEventHandler(null, OnBack, OnPost), id);
        }

        private void OnPost(MEvent ev, EventResult param)
        {
            if (param.Result == EventResult.ResultFlag.Ok)
            {
                
                // OnBack puts the id in ResultValue as an int, so this cast matches it.
                int toRemoveId = (int)param.ResultValue;
                // Only positive ids are removed from the visible list, even though zero got past
                // DeletePersonalText.
                if(toRemoveId > 0)
                {
                    var item = this.PersonalTextList.FirstOrDefault(x => x.Id == toRemoveId);
                    if (item != null)
                    {
                        this.PersonalTextList.Remove(item);
                    }
                }
            }
        }


        /// <summary>
        /// The server removal and the local file rewrite share one try block. Any exception shows
        /// an error, logs it and returns Canceled, so OnPost removes nothing from the screen.
        /// </summary>
        private EventResult OnBack(MEvent ev, EventResult param)
        {
            // send removal to server and update the local list
            MPersonalText elemToRemove = null;
            int elemId;
            try
            {
                elemId = (int)ev.Additional;
                MLApplication.MLInstance.MonoService.RemovePersonalText<RemovePersonalTextAsyncHandler>(new RemovePersonalTextAsyncHandler(), elemId);
                List<MPersonalText> list = pth.mpt;
                elemToRemove = list.FirstOrDefault(x => x.Id == elemId);
                list.Remove(elemToRemove);
                this.pth.UpdatePersonalTextList(list, MLPersonalTextConstants.GROUPNAME_GENERAL);
            }
            catch (Exception e)
            {
                MApplication.Instance.ShowMessage(MApplication.Translate("Error", "Error", new object[] { }),
                                        MApplication.Translate("Error", "Error msg", new object[] { }),
                                        MessageType.Error);

                Logger.error(e);

                return EventResult.Canceled();
            }

            // Either branch gives the requested id, because the element was looked up by that same
            // id.
            return EventResult.OK(elemToRemove != null ? elemToRemove.Id : elemId);
        }


        /// <summary>
        /// This list adds no menu commands to its screen.
        /// </summary>
        public override void AssignMenuCommands(XScreen xcs)
        {
        }
    }
}
