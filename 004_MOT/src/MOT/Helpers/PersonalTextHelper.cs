/*
 * Keeps personal texts, which are named values in groups, in SmallStuffStorage under
 * "PERSONAL_TEXT". mpt exposes the entries of the current group, or all entries when no group is
 * set. Add and Update change mpt, write the merged list back through UpdatePersonalTextList and
 * then send the change through MonoService. Their handlers report a failure and request
 * synchronization, or else invoke the caller's callback. The read methods project mpt into names,
 * values or list-of-values entries.
 */
using System;
using System.Collections.Generic;
using MOT.Communication.Datatypes;
using MOT.Synchronization;
using EvviRel.AppBase.Utils;
using System.Collections.ObjectModel;
using MOT.Communication.Datatypes.Lov;
using System.Linq;
using MOT.Communication;
using EvviRel.AppBase;

namespace MOT.Helpers
{
    public class PersonalTextHelper
    {
        string _filterGroupName;
        public List<MPersonalText> mpt { get; private set; }

        public PersonalTextHelper(string filterGroupName = null)
        {
            _filterGroupName = filterGroupName;
            refreshList(_filterGroupName);
        }
        /// <summary>
        /// With a group, the stored list minus that group's entries is appended to mptl, so storage
        /// then holds mptl plus the other groups. Without a group, mptl replaces the whole stored
        /// list.
        /// </summary>
        public void UpdatePersonalTextList(List<MPersonalText> mptl, string filterGroupName = null)
        {
            filterGroupName = filterGroupName ?? _filterGroupName;
            if (!filterGroupName.IsNullOrEmpty())
            {
                mpt = SmallStuffStorage.Instance.Get<List<MPersonalText>>("PERSONAL_TEXT");
                mpt.RemoveAll(e => e.GroupName==filterGroupName);
                mptl.AddRange(mpt);
            }
            // mpt is reloaded from what was just stored, so it reflects the merged list.
            SmallStuffStorage.Instance.Store("PERSONAL_TEXT", mptl.GetHashCode(), mptl, false);
            refreshList(filterGroupName);
        }
        void refreshList(string filterGroupName = null)
        {
            filterGroupName = filterGroupName ?? _filterGroupName;
            mpt = SmallStuffStorage.Instance.Get<List<MPersonalText>>("PERSONAL_TEXT");
            if (!string.IsNullOrEmpty(filterGroupName))
            {
                // FindAll creates a new list, so in this case mpt is not the stored list object.
                mpt = mpt.FindAll(x => x.GroupName == filterGroupName);
            }
        }
        public List<string> getNameFieldsAsArray()
        {
            if (mpt == null)
            {
                return null;
            }
            else
            {
                List<string> ret = new List<string>();
                foreach (MPersonalText e in mpt)
                {
                    ret.Add(e.Name);
                }
                return ret;
            }
        }
        public List<string> GeValuesAsArray()
        {
            if (mpt == null)
            {
                return null;
            }
            else
            {
                List<string> ret = new List<string>();
                foreach (MPersonalText e in mpt)
                {
                    ret.Add(e.Value);
                }
                return ret;
            }
        }
        /// <summary>
        /// The optional first entry has the code "pt_add/edit". Texts follow with codes by position
        /// rather than Id, and each value goes in Additionalinfo, so two texts get "pt_10" and
        /// "pt_20".
        /// </summary>
        public ObservableCollection<MLOVEntry> getNameFieldsAsLov(bool addEditEntry = true)
        {
            if (mpt == null)
            {
                return null;
            }
            else
            {
                int key = 0;
                List<MLOVEntry> ret = new List<MLOVEntry>();
                if (addEditEntry)
                {
                    ret.Add(new MLOVEntry()
                    {
                        Code = MLPersonalTextConstants.LOV_PREFIX + MLPersonalTextConstants.ADD_EDIT_PERSONAL_TEXT,
                        Text = MApplication.Translate("_MetaReportViewModel_addEditPersonalTextLabel", "Add/Edit...")
                    });
                }
                foreach (MPersonalText e in mpt)
                {
                    key += 10;
                    ret.Add(new MLOVEntry() { Code = MLPersonalTextConstants.LOV_PREFIX + key.ToString(), Text = e.Name, Additionalinfo = e.Value });
                }
                return new ObservableCollection<MLOVEntry>(ret);
            }
        }
        /// <summary>
        /// Receives the server reply to an added text and passes the returned MPersonalText to
        /// OnPersonalTextSent, if one is set.
        /// </summary>
        public class SendPersonalTextAsyncHandler : IAsyncResultHandler<MPersonalText>
        {
            public Action<MPersonalText> OnPersonalTextSent { get; set; }
            public SendPersonalTextAsyncHandler() { }
            public SendPersonalTextAsyncHandler(Action<MPersonalText> OnPersonalTextSent)
            {
                this.OnPersonalTextSent = OnPersonalTextSent;
            }
            public void AsyncResultHandler(MRpcMessage msg, MPersonalText result, Exception exception)
            {
                if (exception != null)
                {
                    MApplication.Instance.ShowMessage(MApplication.Translate("Error", "Error"), MApplication.Translate("MLPersonalTextViewModel_SendPersonalTextFailed", "Send Personal Text failed.") + "\n" + exception.Message, MessageType.Error);
                    // Requests an immediate synchronization run for the set identified by
                    // SmallStuffStorage's key.
                    MLApplication.MLInstance.MOTModel.SynchronizationManager.ForceNowAsync(null, SynchSetParameter.FromKey(SmallStuffStorage.Instance.GetKey()));
                    return;
                }
                OnPersonalTextSent?.Invoke(result);
            }
        }
        /// <summary>
        /// Works like SendPersonalTextAsyncHandler but for updates, and its callback takes no
        /// argument.
        /// </summary>
        public class UpdatePersonalTextAsyncHandler : IAsyncResultHandler<object>
        {
            public Action OnPersonalTextUpdated { get; set; }
            public UpdatePersonalTextAsyncHandler() { }
            public UpdatePersonalTextAsyncHandler(Action OnPersonalTextUpdated)
            {
                this.OnPersonalTextUpdated = OnPersonalTextUpdated;
            }

            public void AsyncResultHandler(MRpcMessage msg, object result, Exception exception)
            {
                if (exception != null)
                {
                    MApplication.Instance.ShowMessage(MApplication.Translate("Error", "Error"), MApplication.Translate("MLPersonalTextViewModel_SendPersonalTextFailed", "Send Personal Text failed.") + "\n" + exception.Message, MessageType.Error);
                    MLApplication.MLInstance.MOTModel.SynchronizationManager.ForceNowAsync(null, SynchSetParameter.FromKey(SmallStuffStorage.Instance.GetKey()));
                    return;
                }
                OnPersonalTextUpdated?.Invoke();
            }
        }
        public void Add(string Name, string Descr, string groupName = null, Action<MPersonalText> OnPersonalTextSent = null)
        {
            groupName = groupName ?? _filterGroupName;
            // The Id is the tick count cast to int, then made zero or negative, and the same Id is
            // sent with the request.
            MPersonalText mp = new MPersonalText() { Id = -Math.Abs((int)DateTime.Now.Ticks), Name = Name, Value = Descr, GroupName = groupName };
            // The entry goes into the current view, and UpdatePersonalTextList then merges that
            // view with the other groups in storage.
            mpt.Add(mp);
            UpdatePersonalTextList(mpt);
            MonoService.Instance.AddPersonalText<SendPersonalTextAsyncHandler>(new SendPersonalTextAsyncHandler(OnPersonalTextSent), mp.GroupName, Name, Descr, mp.Id);
        }
        public void Update(int id, string Name, string Descr, Action OnPersonalTextUpdated = null)
        {
            // Only entries in the current view are found. An unknown id changes nothing and sends
            // no request.
            var p = mpt.FirstOrDefault(x => x.Id == id);
            if (p != null)
            {
                p.Name = Name;
                p.Value = Descr;
                UpdatePersonalTextList(mpt);
                MonoService.Instance.UpdatePersonalText<UpdatePersonalTextAsyncHandler>(new UpdatePersonalTextAsyncHandler(OnPersonalTextUpdated), id, Name, Descr);
            }
        }
    }
}
