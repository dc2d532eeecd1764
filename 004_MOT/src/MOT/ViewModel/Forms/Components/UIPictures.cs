/*
 * Backs a form field that holds a list of pictures. It wraps each entry of the field's
 * MFormFieldPicturesValue in an AttachObj, lets the user take, add, sketch, view, download and
 * delete pictures, and writes the list back into the field value after each change. SetField
 * rebuilds AttachList from the stored value. Most change paths end in _refreshAndUpdate, which
 * refreshes and announces the list, then rebuilds the value, validates it and recomputes Dirty.
 * Command visibility depends on ReadOnly, the current selection and switches read from the JSON
 * Parameters object, and is recomputed on the UI thread whenever any of these may change.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using EvviRel.AppBase;
using EvviRel.AppBase.Db;
using EvviRel.AppBase.Gui.Command;
using EvviRel.AppBase.Log;
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Utils;
using EvviRel.AppBase.X;
using MOT.Communication.Datatypes;
using MOT.Communication.Datatypes.Form;
using MOT.Communication.Datatypes.Form.Value;
using MOT.Communication.Datatypes.Genericattachment;
using MOT.Communication.Datatypes.Lov;
using MOT.Helpers;
using MOT.ViewModel.Forms.Components.Utils;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using EvviRel.AppBase.UIXView.Elements.Base;

namespace MOT.ViewModel.Forms.Components
{
    public class UIPictures : UIFieldBase
    {
        private const string _AttachType_FormBlob = "FormBlob";
        /// <summary>
        /// Working list shown by the view; _updateFieldValue copies it back into the field value,
        /// so it is the source of truth between edits.
        /// </summary>
        [Transient]
        public List<AttachObj> AttachList { get; } = new List<AttachObj>();

        public const string FieldTypeConst = "Pictures";
        public const string MaxPicturesKey = "MaxPictures";
        public const string AttachmentTypeEnabledKey = "EnableAttTypeSelection";
        public const string DefaultAttTypeKey = "AttachmentTypeName";
        public const string SketchEnabledKey = "EnableFentevexSketch";

        private AttachObj _selectedAttachment;

        private bool? _attachmentTypeEnabled;
        private string _defaultAttachmentTypeName;
        private bool? _sketchEnabled;
        /// <summary>
        /// Starts as the FormBlob type, but BuildAttachList overwrites it with the stored value's
        /// type name or the configured default.
        /// </summary>
        public string _AttachmentTypeName = _AttachType_FormBlob;

        [Transient]
        public RelayCommand EditPictureCmd { get; }
        [Transient]
        public RelayCommand SelectTypeNameCmd { get; }
        [Transient]
        public RelayCommand TakePictureCmd { get; }
        [Transient]
        public RelayCommand AddPictureCmd { get; }
        [Transient]
        public RelayCommand DeletePictureCmd { get; }
        [Transient]
        public RelayCommand DownloadPictureCmd { get; }
        [Transient]
        public RelayCommand ExpandPictureCmd { get; }

        public List<MLOVEntry> AttachmentTypeNameList { get; set; }

        public string AttachmentTypeName
        {
            get => _AttachmentTypeName;
            set
            {
                // An empty string is stored as null, so IsValid treats it as "no type chosen".
                this.SetProperty(ref _AttachmentTypeName, string.IsNullOrEmpty(value) ? null : value);
                // Writes the new type into the field value and into every attachment entry.
                _updateFieldValue();
            }
        }

        public bool AttachmentSelected
        {
            get => _selectedAttachment != null;
            // The value is derived from the selection, so assignments are ignored.
            set { }
        }

        /// <summary>
        /// Passing null clears the selection. Each wrapper's Selected flag is reset so that only
        /// the chosen one is highlighted.
        /// </summary>
        private void SelectAttachment(AttachObj ao)
        {
            _selectedAttachment = ao;

            foreach (var attach in AttachList)
            {
                attach.Selected = attach == ao;
            }

            OnPropertyChanged(nameof(AttachmentSelected));
            SetCommandsVisibility();
        }

        /// <summary>
        /// Null when no value has been set yet or the value is of another type; callers guard with
        /// ?. or replace the value first.
        /// </summary>
        private MFormFieldPicturesValue _ffp => _value as MFormFieldPicturesValue;

        public UIPictures()
        {
            TakePictureCmd = new RelayCommand(TakePicture);
            AddPictureCmd = new RelayCommand(AddFile);
            DeletePictureCmd = new RelayCommand(DeletePicture);
            DownloadPictureCmd = new RelayCommand(DownloadPicture);
            ExpandPictureCmd = new RelayCommand(ExpandPicture);
            EditPictureCmd = new RelayCommand(EditPicture);
            SelectTypeNameCmd = new RelayCommand(SelectTypeName);

            // Visibility depends on ReadOnly, so any change to it has to refresh the commands.
            PropertyChanged += OnChanged;

            var lbl = MApplication.Translate("Form.UIPictures.SelectType", "Select a type");
            // The type list is loaded once per field instance and feeds the LOV dialog opened by
            // SelectTypeNameCmd.
            AttachmentTypeNameList = MLApplication.MLInstance.LOVManager.GetLov(
                                        "TASKATTACH_TYPE_NAME", "TASKATTACH_TYPE_NAME",
                                        new Managers.LovParameters(true, lbl, null, Int32.MaxValue, true, null,
                                        false, true, true, false, null));
        }

        private void OnChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(ReadOnly))
            {
                SetCommandsVisibility();
            }
        }


        protected override void SetField(IFormField value)
        {
            // The base call must run first so that _ffp and Parameters reflect the new field
            // before the list and visibility are rebuilt.
            base.SetField(value);
            BuildAttachList();
            SetCommandsVisibility();
        }

        /// <summary>
        /// Set Control to read only
        /// </summary>
        /// <param name="readOnly">is read only</param>
        public override void MakeReadOnly(bool readOnly = true)
        {
            base.MakeReadOnly(readOnly);
            SetCommandsVisibility();
        }

        private void SetCommandsVisibility()
        {
            // Postponed to the UI thread, so the flags are read when the action runs, not when it
            // is queued.
            MApplication.Instance.PostponeExecuteInUI(
                () =>
                {
                    // Sketching needs a selected picture; adding a picture does not depend on the
                    // selection.
                    EditPictureCmd.IsVisible = !ReadOnly && SketchEnabled && _selectedAttachment != null;
                    DeletePictureCmd.IsVisible = !ReadOnly && _selectedAttachment != null;

                    SelectTypeNameCmd.IsVisible = !ReadOnly && AttachmentTypeEnabled;

                    TakePictureCmd.IsVisible = !ReadOnly;
                    AddPictureCmd.IsVisible = !ReadOnly;
                }, null);
        }

        protected override void SetValue(dynamic value)
        {
            // A null value or an empty string clears both the value and the list instead of
            // reaching the base setter.
            if (value == null || (value is string val && string.IsNullOrEmpty(val)))
            {
                _reset();
                return;
            }
            base.SetValue((object)value);
        }

        /// <summary>
        /// True when there is no value, no list, or every entry is flagged Deleted.
        /// </summary>
        public override bool IsNullOrEmpty => _ffp?.Value?.Where(v => !v.Deleted)?.IsNullOrEmpty() ?? true;


        private void BuildAttachList()
        {
            AttachList.Clear();

            if (_ffp != null)
            {
                // Writes the backing field directly, so loading a field neither rebuilds the value
                // nor raises a change notification.
                _AttachmentTypeName = _ffp.AttachmentTypeName;
            }

            if (_ffp?.Value != null)
            {
                // Each entry is wrapped and LoadFromFS looks for a local copy of the picture
                // before it is listed.
                AttachList.AddRange(_ffp.Value.Select(x => new AttachObj(x, this).LoadFromFS()));
            }

            // The stored type name wins; the configured default applies only when the stored one
            // is empty.
            if (string.IsNullOrEmpty(_AttachmentTypeName) && !string.IsNullOrEmpty(DefaultAttachmentTypeName))
            {
                _AttachmentTypeName = DefaultAttachmentTypeName;
            }
        }

        private void OnSelected(AttachObj attachObj)
        {
            Logger.info($"{this}.OnSelected: {attachObj.Name}");
            SelectAttachment(attachObj);
            SetCommandsVisibility();
        }

        private void EditPicture(object userData)
        {
            // The edit goes ahead when a picture is selected; with no selection it depends on the
            // limit check, which also shows the limit warning.
            if (_selectedAttachment != null || !_maxPicturesExceeded)
            {
                UIPicturesHelper.EditPicture(_selectedAttachment, onSave);
            }
        }

        #region Select Code from LOV Dialog

        private void _SelectTypeName(Action<string> callback)
        {
            // Entries with an empty code are left out, so the dialog cannot return a blank type.
            var ctx = new LovSearchDialog(AttachmentTypeNameList.Where(c => !c.Code.IsNullOrEmpty()).ToList(), callback, Label);
            XDialog dialog = new XDialog(MLApplication.MLInstance.XViewFatory.CreateWebViewDialogProxy(ctx.Html, ctx), ctx);
            XApplication.Instance.NavigateToDialog(dialog, ctx);
        }

        private void SelectTypeName(object userData)
        {
            _SelectTypeName(OnSelectedFromDialogCallback);
        }

        private void OnSelectedFromDialogCallback(string code)
        {
            // The setter already updates the field value; the next call rebuilds it a second time
            // with the same data.
            AttachmentTypeName = code;
            _updateFieldValue();
        }
        #endregion

        /// <summary>
        /// Called when a sketch is saved. The edited original is deleted and the list refreshed
        /// first, then the saved image becomes a new temporary attachment.
        /// </summary>
        private void onSave(string base64, long id)
        {
            if (_selectedAttachment != null)
            {
                UIPicturesHelper.DeletePicture(_selectedAttachment);
                _refreshAndUpdate(_selectedAttachment);
            }

            UIPicturesHelper.HandleTmpAttach(UIPicturesHelper.CreateAttachmentFromBase64(base64, id), this, _onChangedCB);
        }

        private void DeletePicture(object userData)
        {
            UIPicturesHelper.DeletePicture(_selectedAttachment);
            // Only entries without a server id (Id <= 0) leave the list; the others stay, and
            // IsNullOrEmpty and the limit skip those flagged Deleted.
            if (_selectedAttachment?.IsLocalData == true)
            {
                AttachList.Remove(_selectedAttachment);
            }

            // Clearing the selection hides the delete and edit commands again.
            SelectAttachment(null);
            SetCommandsVisibility();
            _onChangedCB();
        }

        private void DownloadPicture(object userData)
        {
            UIPicturesHelper.DownloadPicture(_selectedAttachment);
            // The picture is shown after the download call, then the list and value are refreshed.
            UIPicturesHelper.ShowPicture(_selectedAttachment);
            _refreshAndUpdate();
        }

        private void ExpandPicture(object userData)
        {
            UIPicturesHelper.ShowPicture(_selectedAttachment);
        }

        private void AddFile(object userData)
        {
            // The limit check also shows the warning message to the user.
            if (_maxPicturesExceeded)
            {
                return;
            }

            AttachmentHelper.Instance.FromFile(OnAddAttachmentConfirmed);
        }

        private void TakePicture(object userData)
        {
            if (_maxPicturesExceeded)
            {
                return;
            }

            // The platform returns the photo through the handler's Additional dictionary, which
            // the helper turns into an attachment.
            MLApplication.MLInstance.Platform.CapturePhoto(
                new MEventHandler((e, r) =>
                {
                    UIPicturesHelper.OnPhotoTakenBack(e.Additional as Dictionary<string, object>, this, _onChangedCB);
                    return null;
                }), AttachmentHelper.GetPhotoMaxSize());
        }

        private void OnAddAttachmentConfirmed(MAttachment attachment)
        {
            UIPicturesHelper.HandleTmpAttach(attachment, this, _onChangedCB);
        }

        private void _refreshList(AttachObj newAttachO = null)
        {
            // With no argument only the change notification is raised.
            if (newAttachO != null)
            {
                // An entry already in the list is put back at its index; a new one is appended and
                // becomes the selection.
                int index = AttachList.IndexOf(newAttachO);
                if (index >= 0)
                {
                    AttachList[index] = newAttachO;
                }
                else
                {
                    AttachList.Add(newAttachO);
                    SelectAttachment(newAttachO);
                }
            }

            // The notification is posted to the UI thread because callers such as the photo
            // callback may run elsewhere.
            MLApplication.MLInstance.PostponeExecuteInUI(() =>
            {
                OnPropertyChanged(nameof(AttachList));
            }, null);
        }

        private void _updateFieldValue()
        {
            // A new value object is assigned first so the lines below have something to fill.
            if (_ffp == null)
            {
                Value = new MFormFieldPicturesValue();
            }

            // The wrappers hand over their own MAttachTo objects, so the type name set below also
            // changes the objects held by AttachList.
            _ffp.Value = AttachList.Select(a => a.GetMAttachTo()).OrEmptyIfNull().ToList();
            _ffp.AttachmentTypeName = AttachmentTypeName;
            foreach (var item in _ffp.Value)
            {
                item.AttTypeName = AttachmentTypeName;
            }
            // Goes through the override above; _ffp is not null here, so it reaches the base
            // setter.
            SetValue(_ffp);
            ValidateInUI();
            Dirty = IsDirty();
        }

        private void _reset()
        {
            // The value is replaced before the list is cleared, so the following update writes an
            // empty list into a fresh value.
            Value = new MFormFieldPicturesValue();
            AttachList.Clear();
            _refreshAndUpdate();
        }

        private void _onChangedCB(AttachObj picture = null)
        {
            _refreshAndUpdate(picture);
            // Raised explicitly so bindings on Value see changes made through the helper
            // callbacks.
            OnPropertyChanged(nameof(Value));
        }

        private void _refreshAndUpdate(AttachObj picture = null)
        {
            _refreshList(picture);
            _updateFieldValue();
        }

        /// <summary>
        /// Not cached: the limit is read from Parameters on each call, and a missing or
        /// non-positive limit means no limit.
        /// </summary>
        private bool _maxPicturesExceeded
        {
            get
            {
                if (Parameters is JToken tk)
                {
                    try
                    {
                        var maxPictures = tk.Value<int>(MaxPicturesKey);
                        if (maxPictures > 0)
                        {
                            // Entries flagged Deleted don't count. With a limit of 3 and three
                            // live pictures this returns true and the message ends with "(3/3)".
                            if (AttachList.Where(a => !a.Deleted).Count() >= maxPictures)
                            {
                                MApplication.Instance.ShowMessage(MApplication.Translate("Warning", "Warning"),
                                    MApplication.Translate("Form.UIPictures.Error.AllowedPicturesNrExceeded", "Cannot add other Pictures: Max Number Exceeded") +
                                    $"\n({maxPictures}/{maxPictures})");
                                return true;
                            }
                        }

                    }
                    catch (Exception e)
                    {
                        // A limit that can't be read as an int is logged and treated as no limit.
                        Logger.error(e);
                    }
                }

                return false;
            }
        }

        public bool AttachmentTypeEnabled
        {
            get
            {
                if (_attachmentTypeEnabled.HasValue)
                {
                    return _attachmentTypeEnabled.Value;
                }

                if (Parameters is JToken tk)
                {
                    try
                    {
                        // A value that can't be read as bool is logged and treated as missing,
                        // which caches false.
                        var ate = tk.Value<bool?>(AttachmentTypeEnabledKey);
                        if (ate.HasValue)
                        {
                            _attachmentTypeEnabled = ate.Value;
                            return ate.Value;
                        }
                    }
                    catch (Exception e)
                    {
                        Logger.error(e);
                    }
                }

                _attachmentTypeEnabled = false;
                return false;
            }
        }

        /// <summary>
        /// DefaultAttachmentTypeName falls back to a fixed name instead of returning null, so this
        /// is true unless a default can't be read.
        /// </summary>
        public bool AttachmentTypeReadonly => ReadOnly || DefaultAttachmentTypeName != null;

        public string DefaultAttachmentTypeName
        {
            // Only a value found in Parameters is cached; the fallback is returned again on each
            // read.
            get
            {
                if (_defaultAttachmentTypeName != null)
                {
                    return _defaultAttachmentTypeName;
                }

                if (Parameters is JToken tk)
                {
                    try
                    {
                        var dtk = tk.Value<string>(DefaultAttTypeKey);
                        if (dtk != null)
                        {
                            _defaultAttachmentTypeName = dtk;
                            return dtk;
                        }
                    }
                    catch (Exception e)
                    {
                        Logger.error(e);
                    }
                }

                return "task report";
            }
        }

        /// <summary>
        /// The result is cached after the first read. Sketching is enabled unless the parameters
        /// explicitly set EnableFentevexSketch to false.
        /// </summary>
        public bool SketchEnabled
        {
            get
            {
                if (_sketchEnabled.HasValue)
                {
                    return _sketchEnabled.Value;
                }

                if (Parameters is JToken tk)
                {
                    try
                    {
                        // A value that can't be read as bool is logged and falls through to the
                        // cached default.
                        var sketch = tk.Value<bool?>(SketchEnabledKey);
                        if (sketch.HasValue)
                        {
                            _sketchEnabled = sketch.Value;
                            return sketch.Value;
                        }
                    }
                    catch (Exception e)
                    {
                        Logger.error(e);
                    }
                }

                _sketchEnabled = true;
                return true;
            }
        }

        public override bool IsValid()
        {
            if (!base.IsValid())
            {
                return false;
            }

            // A mandatory field ignores attachments flagged as deleted, like
            // IsNullOrEmpty.
            if (Mandatory && !AttachList.Any(a => !a.Deleted))
            {
                return false;
            }

            // A type is required once the list holds any entry, deleted ones included, while type
            // selection is enabled.
            if (!AttachList.IsNullOrEmpty() && AttachmentTypeEnabled && string.IsNullOrEmpty(AttachmentTypeName))
            {
                return false;
            }

            return true;
        }

        #region Class AttachObj

        /// <summary>
        /// Wraps one MAttachTo for display and selection and converts it to the request types the
        /// attachment helpers use.
        /// </summary>
        public class AttachObj : BindableBase
        {
            private readonly MAttachTo _attachTo;
            private UIPictures _parent;
            private bool _selected;

            #region Constants to be sent to the Form on String
            public const string FORM_BLOB = _AttachType_FormBlob;
            private const int OWNER_ID = 1;
            private const int OWNER_CID = 10717;
            #endregion
            [JsonIgnore]
            public string FSName => $"{Id}_{Name}";

            [JsonIgnore]
            public byte[] Body { get; set; }

            [Transient]
            public string ThumbBodyBase64 { get; set; }

            [JsonIgnore]
            public bool IsLocalData => Id <= 0;
            [JsonIgnore]
            public string Hid => _attachTo.Hid;

            [JsonIgnore]
            public bool HasBody => (Body?.Length ?? 0) > 0;

            public long TempAttachId { get; private set; }
            public long Id => _attachTo?.Id ?? -1;
            public string Name => _attachTo?.Name;
            public bool Deleted => _attachTo?.Deleted ?? false;

            public RelayCommand OnSelectedCmd { get; }

            public bool Selected { get => _selected; set => this.SetProperty(ref _selected, value); }


            /// <summary>
            /// Used for pictures not yet uploaded: a fresh MAttachTo is created, the temporary id
            /// is kept for the add request, and a missing file name becomes "photo.jpeg".
            /// </summary>
            public AttachObj(long tempAttachId, MAttachment attach, UIPictures uIPictures) : this(new MAttachTo(), uIPictures)
            {
                TempAttachId = tempAttachId;
                _attachTo.Name = attach.Filename ?? "photo.jpeg";
            }

            public AttachObj(MAttachTo attachTo, UIPictures uIPictures)
            {
                _attachTo = attachTo;
                _parent = uIPictures;
                OnSelectedCmd = new RelayCommand(OnSelected);
            }

            private void OnSelected(object userData)
            {
                _parent.OnSelected(this);
            }

            internal MAttachment ToAttch()
            {
                // Convert.ToInt32 throws an OverflowException for ids beyond the int range. A name
                // without a dot yields the whole name as extension.
                return new MAttachment()
                {
                    Id = Convert.ToInt32(Id),
                    CLIENTQUERYSTREAMHID = Hid,
                    ClientQueryStreamCid = 10055,
                    FileExtension = Name.Split('.').LastOrDefault()
                };
            }

            internal AttachObj LoadFromFS()
            {
                UIPicturesHelper.SearchPictureLocally(this);

                return this;
            }

            internal void Delete()
            {
                _attachTo.Deleted = true;
            }

            internal MAddGenericAttachmentRequest ToAddRequest()
            {
                // The request always uses the FormBlob type, not the field's selected type name.
                return new MAddGenericAttachmentRequest()
                {
                    TempAttachId = TempAttachId,
                    AttachmentTypeName = FORM_BLOB,
                    OwnerCid = OWNER_CID,
                    OwnerId = OWNER_ID,
                    Name = Name
                };
            }

            internal void FillFrom(MAddGenericAttachmentResponse resp)
            {
                // After the server answers, the wrapper takes the server id, hid and name.
                _attachTo.Id = resp.AttachId;
                _attachTo.Hid = resp.AttachHid;
                _attachTo.Name = resp.Name;
            }

            public MAttachTo GetMAttachTo()
            {
                // Returns the wrapped instance itself, so changes made through it are seen by this
                // wrapper.
                return _attachTo;
            }
        }
        #endregion
    }
}
