/*
 * Edits one personal text, or creates one when the constructor gets null. The Save command is
 * enabled only when both Name and Descr are filled in. Saving runs in three steps. OnCreatePre
 * rejects duplicate names. OnCreateBack sends an edit to the server, or makes a temporary negative
 * id for a new text. OnCreatePost reports the text through OnPersonalTextEntered, sends a new
 * text, then goes back. SendPersonalTextAsyncHandler passes the server's reply to the same
 * callback, while the update and send handlers report failures and force a synchronization.
 */
using EvviRel.AppBase;
using EvviRel.AppBase.Gui;
using EvviRel.AppBase.X;
using MOT.Communication;
using MOT.Communication.Datatypes;
using MOT.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;
using MOT.Synchronization;


namespace MOT.ViewModel.PersonalText
{
    public class MLPersonalTextViewModel : XViewModel
    {
        public const string STACKMARK = "MLPERSONALTEXT";

        /// <summary>
        /// A private copy of the caller's list, used only for the name checks, so later changes to
        /// the caller's list do not affect it.
        /// </summary>
        private List<MPersonalText> _localList;
        /// <summary>
        /// True only when the constructor got an existing text.
        /// </summary>
        private bool _editMode;

        MMenuCommand MiSend = new MMenuCommand(MApplication.GuiTranslate("PersonalText_SavePersonalText", "Save", new object[] { }), null);
        MPersonalText PersonalText;

        public Action<MPersonalText> OnPersonalTextEntered { get; set; }

        private String _name;
        public String Name
        {
            get { return _name; }
            set
            {
                SetProperty(ref _name, value, "Name");
                SetMenuVisibility();
            }
        }

        private String _descr;
        public String Descr
        {
            get { return _descr; }
            set
            {
                  SetProperty(ref _descr, value, "Descr");
                  SetMenuVisibility();
            }
        }

        /// <summary>
        /// Temporary id for a new text, set in OnCreateBack; it stays 0 in edit mode.
        /// </summary>
        int motId { get; set; }

        /// <summary>
        /// For example, Name "Home" with an empty Descr leaves Save disabled.
        /// </summary>
        private void SetMenuVisibility()
        {
            this.MiSend.IsEnabled = !(String.IsNullOrEmpty(Name) || String.IsNullOrEmpty(Descr));
        }

        public MLPersonalTextViewModel(MPersonalText mpt, List<MPersonalText> list = null)
        {
            // Save starts disabled; in edit mode the Name and Descr setters below recompute it
            // from the loaded values.
            this.MiSend.IsEnabled = false;
            MiSend.OnEvent.OnEventPre = this.OnCreatePre;
            MiSend.OnEvent.OnEventBackground = this.OnCreateBack;
            MiSend.OnEvent.OnEventPost = this.OnCreatePost;

            if (mpt != null)
            {
                this.PersonalText = mpt;
                this.Name = mpt.Name;
                this.Descr = mpt.Value;
                this._editMode = true;
            }

            this._localList = new List<MPersonalText>();
            if (list != null)
            {
                this._localList.AddRange(list);
            }
        }

        /// <summary>
        /// In create mode any name already in the list fails. In edit mode a name fails only if it
        /// was changed and is taken. So editing "A" and keeping the name "A" passes, but renaming
        /// it to an existing "B" fails.
        /// </summary>
        private EventResult OnCreatePre(MEvent ev)
        {            
            //Validate personal text name - must not exist
            if (_localList.FirstOrDefault(x => x.Name == this.Name) != null && this._editMode == false
                || (_editMode && this.Name != this.PersonalText.Name && _localList.FirstOrDefault(x => x.Name == this.Name) != null))
            {                
                MApplication.Instance.ShowMessage(MApplication.Translate("Error", "Error", new object[] { }),
                                        MApplication.Translate("MLPersonalTextViewModel_NameAlreadyExist", "Name already exists, please change name.", new object[] { }),
                                        MessageType.Error);

                return EventResult.Canceled();
            }

            return EventResult.OK(null);

        }
               

        /// <summary>
        /// In edit mode MotId follows the sign of Id: Id -5 sends MotId -5, Id 12 sends MotId 0.
        /// These match the update branches of MLPersonalTextListViewModel.
        /// </summary>
        void OnCreatePost(MEvent ev, EventResult param)
        {
            if (OnPersonalTextEntered != null)
            {
                if (_editMode)
                {
                    OnPersonalTextEntered.Invoke(new MPersonalText() { Id = this.PersonalText.Id, MotId = this.PersonalText.Id < 0 ? this.PersonalText.Id : 0, Name = this.Name, Value = this.Descr, GroupName = MLPersonalTextConstants.GROUPNAME_GENERAL});
                }
                else
                {
                    OnPersonalTextEntered.Invoke(new MPersonalText() {Id = this.motId, Name = this.Name, Value = this.Descr, GroupName = MLPersonalTextConstants.GROUPNAME_GENERAL});                    
                }
            }
            // A new text is sent once it is listed: the server's answer finds its row by the
            // temporary id and gives it the server's id.
            if (!_editMode)
            {
                MonoService.Instance.AddPersonalText<SendPersonalTextAsyncHandler>(new SendPersonalTextAsyncHandler(this.OnPersonalTextEntered), MLPersonalTextConstants.GROUPNAME_GENERAL, this.Name, this.Descr, motId);
            }
            // Runs after the callback and the send in every case, so the editor closes even while
            // the server reply is still pending.
            XApplication.Instance.BackToPreviousScreen();

        }

        /// <summary>
        /// In edit mode the server update uses the stored Id, even when that id is a negative
        /// temporary one.
        /// </summary>
        private EventResult OnCreateBack(MEvent ev, EventResult param)
        {
            if (this.PersonalText != null)
            {
                MonoService.Instance.UpdatePersonalText<UpdatePersonalTextAsyncHandler>(new UpdatePersonalTextAsyncHandler(), this.PersonalText.Id, this.Name, this.Descr);
            }
            else
            {
                // Temporary local id: always zero or less. For example, ticks cast to int as
                // 123456789 become -123456789. The same value is sent to the server (OnCreatePost)
                // so its reply can be matched back to this row.
                this.motId = -Math.Abs((int)DateTime.Now.Ticks);
            }

            return EventResult.OK(null);

        }




        public override void AssignMenuCommands(XScreen xcs)
        {
            xcs.AddMenuElement(this.MiSend);
        }
    }

    /// <summary>
    /// Holds the list view model's callback, so the server's MPersonalText reply goes through the
    /// same merge as local edits.
    /// </summary>
    public class SendPersonalTextAsyncHandler : IAsyncResultHandler<MPersonalText>
    {
        public Action<MPersonalText> OnPersonalTextEntered {get; set;}
        /// <summary>
        /// Without a callback a successful result is ignored.
        /// </summary>
        public SendPersonalTextAsyncHandler()
        {
        }

        public SendPersonalTextAsyncHandler(Action<MPersonalText> OnPersonalTextEntered)
        {
            this.OnPersonalTextEntered = OnPersonalTextEntered;
        }

        public void AsyncResultHandler(MRpcMessage msg, MPersonalText result, Exception exception)
        {
            // On failure the user sees the message and a SmallStuff synchronization is forced. The
            // callback is not called, so the row keeps its temporary id.
            if (exception != null)
            {
                MApplication.Instance.ShowMessage(MApplication.Translate("Error", "Error", new object[] { }), MApplication.Translate("MLPersonalTextViewModel_SendPersonalTextFailed", "Send Personal Text failed.", new object[] { }) + "\n" + exception.Message, MessageType.Error);
                MLApplication.MLInstance.MOTModel.SynchronizationManager.ForceNowAsync(null, SynchSetParameter.FromKey(SmallStuffStorage.Instance.GetKey()));
                return;
            }

            if (OnPersonalTextEntered != null)
            {
                OnPersonalTextEntered.Invoke(result);
            }


            return;
        }
    }

    /// <summary>
    /// Acts only on failure: it shows the error and forces the same synchronization; a success
    /// result is ignored.
    /// </summary>
    public class UpdatePersonalTextAsyncHandler : IAsyncResultHandler<Object>
    {
        public void AsyncResultHandler(MRpcMessage msg, Object result, Exception exception)
        {
            if (exception != null)
            {
                MApplication.Instance.ShowMessage(MApplication.Translate("Error", "Error", new object[] { }), MApplication.Translate("MLPersonalTextViewModel_SendPersonalTextFailed", "Send Personal Text failed.", new object[] { }) + "\n" + exception.Message, MessageType.Error);
                MLApplication.MLInstance.MOTModel.SynchronizationManager.ForceNowAsync(null, SynchSetParameter.FromKey(SmallStuffStorage.Instance.GetKey()));
                return;
            }

            return;
        }
    }
}
