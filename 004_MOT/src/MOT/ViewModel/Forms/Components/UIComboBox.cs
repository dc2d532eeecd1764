/*
 * A form combo box whose list of values comes from a list of values that depends on the field's
 * code type, master type and master value. That list is loaded into Values by UpdateLov: the
 * server list is tried first, then the client LOV manager, and the result is narrowed by
 * FilterValues. Setting a field, changing the master value, or changing the code type or master
 * type reloads the list. SetValue checks each assigned code against the loaded list, Text shows
 * its localized label, and IsValid checks mandatory fields against the same list.
 * UIComboBoxWithText reuses the list to append chosen captions to a free-text value.
 */
using EvviRel.AppBase;
using EvviRel.AppBase.Gui.Command;
using EvviRel.AppBase.Log;
using EvviRel.AppBase.Proxy;
using EvviRel.AppBase.Utils;
using EvviRel.AppBase.X;
using MOT.Communication.Datatypes.Form;
using MOT.Communication.Datatypes.Lov;
using MOT.Helpers;
using MOT.Managers;
using MOT.ViewModel.Forms.Components.Utils;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using EvviRel.AppBase.UIXView.Elements.Base;

namespace MOT.ViewModel.Forms.Components
{
    public class UIComboBox : UIFieldBase, IUIDetail, IUILOVField
    {
        private string _mastervalue;
        /// <summary>
        /// Chooses between reloading the list at once and the debounced background reload in
        /// UpdateLovDeferred.
        /// </summary>
        private bool _disableDeferred = true;
        /// <summary>
        /// Set while one background reload is waiting, so further change requests in that window
        /// return without queuing another load.
        /// </summary>
        private bool _deferred = false;
        private readonly Object _lockObj = false;
        private const Int32 _waitingIntervalMsec = 500;

        public ObservableRangeCollection<MLOVEntry> Values { get; set; }

        /// <summary>
        /// By the ShouldSerialize naming convention, serializers that honour it skip Values when
        /// the form is read-only.
        /// </summary>
        public bool ShouldSerializeValues()
        {
            return !FormReadOnly;
        }

        /// <summary>
        /// True when the filtered list has more than 30 entries, for example 31 entries but not 30.
        /// </summary>
        public bool IsJumboCombobox { get; private set; }

        public UIComboBox()
        {
            OpenComboboxInDialog = new RelayCommand(OnOpenComboboxInDialog);
            ClearCombobox = new RelayCommand(OnClearCombobox);
        }

        public RelayCommand OpenComboboxInDialog { get; }

        public RelayCommand ClearCombobox { get; }

        public override void SetCustomValue(object value)
        {
            // Loads the list first so the value is applied while real entries are present, rather
            // than only placeholder entries.
            if (!ValuesLoaded)
            {
                UpdateLov();
            }

            base.SetCustomValue(value);
        }

        public string Text
        {
            get
            {
                // The result is "--" when there are no entries, no value, or no entry whose code
                // matches the value.
                if (Values.OrEmptyIfNull().Count() == 0)
                {
                    return "--";
                }

                if (string.IsNullOrEmpty(ValueStr)) return "--";

                var selected = Values.FirstOrDefault(x => x.Code == ValueStr);

                if (selected != null)
                {
                    // The culture's language applies unless the app's Nls has a locale, in which
                    // case its Language wins. For example "FR" is lowercased to "fr"; if Text_fr
                    // is null, the plain Text is returned.
                    var lang = System.Globalization.CultureInfo.CurrentCulture.TwoLetterISOLanguageName;

                    if (MApplication.Instance.Nls.Locale != null)
                    {
                        lang = MApplication.Instance.Nls.Language;
                    }

                    if (lang.ToLower() == "de" && selected.Text_de != null)
                    {
                        return selected.Text_de;
                    }

                    if (lang.ToLower() == "fr" && selected.Text_fr != null)
                    {
                        return selected.Text_fr;
                    }

                    if (lang.ToLower() == "it" && selected.Text_it != null)
                    {
                        return selected.Text_it;
                    }

                    if (lang.ToLower() == "en" && selected.Text_en != null)
                    {
                        return selected.Text_en;
                    }

                    return selected.Text;
                }

                return "--";
            }
        }

        protected override void SetValue(object value)
        {
            //Reset unknown code to empty
            if (!(this is UIComboBoxWithText) && ValuesLoaded && Values.FirstOrDefault(e => e.Code == value?.ToString()) == null)
            {
                value = "";
            }

            //Normalize empty strings
            if (value is string s && string.IsNullOrEmpty(s))
            {
                base.SetValue(null);
                return;
            }

            base.SetValue(value);
        }

        /// <summary>
        /// Modify loaded values
        /// </summary>
        /// <param name="values"></param>
        protected virtual void FilterValues(List<MLOVEntry> values)
        {
            //Apply field regexp if exists
            if (Field.RegExp != null)
            {
                // Entries with a null code are kept whatever the pattern, so a blank first entry
                // survives the filter.
                values.RemoveAll(x => x.Code != null && !System.Text.RegularExpressions.Regex.IsMatch(x.Code, Field.RegExp));
            }
        }

        public string MasterValue
        {
            get { return _mastervalue; }
            set
            {
                // Only a real change of the master value triggers a reload.
                if (SetProperty(ref _mastervalue, value))
                {
                    UpdateLov();
                }
            }
        }

        protected override void SetCodeType(string value)
        {
            var oldValue = Codetype;
            base.SetCodeType(value);

            // Compares with the previous code type so that setting the same value does not reload
            // the list.
            if (oldValue != value)
            {
                UpdateLovDeferred();
            }
        }

        protected override void SetMastertype(string value)
        {
            var oldValue = Mastertype;
            base.SetMastertype(value);
            if (oldValue != value)
            {
                UpdateLovDeferred();
            }
        }

        protected virtual void UpdateLov()
        {
            // The list cannot be resolved before a field is set.
            if (Field == null) return;

            LovParameters par = new LovParameters()
            {
                defaultFirstValue = true,
                defaultFirstText = "",
                masterValue = MasterValue,
                count = int.MaxValue,
                subLovs = true,
                filter = null,
                searchCode = false,
                searchText = false,
                onlyRoot = true,
                fromCache = false
            };

            // The parameters ask for a blank default first entry, no count limit, sub-lists, root
            // entries only, and no cache.
            var values = FormUtils.LoadLOV(Field, par);

            //Try to load LOV on client if no values were loaded
            if (!(Field is MFormField formField && formField.Lovtype == "EnvCode")
                && values.All(v => v is MOT.Managers.DefaultMLOVEntry)
                )
            {
                values = MLApplication.MLInstance.LOVManager.GetLov(Field.Codetype, Field.Codetype, par);
            }

            FilterValues(values);

            if (!values.IsNullOrEmpty())
            {
                Values.Set(values);
            }
            else
            {
                Values.Clear();
            }

            // Measured after filtering, so entries removed by the field pattern do not count.
            IsJumboCombobox = values.Count > 30;
        }

        public void SetValues(IEnumerable<MLOVEntry> values)
        {
            Values.Set(values);
        }

        protected override void SetField(IFormField value)
        {
            base.SetField(value);

            // A fresh collection is created for every new field, and UpdateLov fills it.
            Values = new ObservableRangeCollection<MLOVEntry>();

            UpdateLov();
        }

        private void UpdateLovDeferred()
        {
            if (_disableDeferred)
            {
                // Update LOV instantly. Useful in unit tests to avoid task creation and synchronization
                UpdateLov();
            }
            else
            {
                // Defer LOV update because updating LOV for multiple parent items need just one final LOV update
                System.Threading.Tasks.Task.Run(() =>
                {
                    // Waiting for the last change before LOV update
                    try
                    {
                        Monitor.Enter(_lockObj);

                        if (_deferred)
                        {
                            return;
                        }

                        _deferred = true;
                        Monitor.Wait(_lockObj, _waitingIntervalMsec);
                        _deferred = false;
                    }
                    finally
                    {
                        Monitor.Exit(_lockObj);
                    }

                    UpdateLov();
                });
            }
        }

        public override string GetCaption()
        {
            // Unlike Text, this returns the unlocalized Text of the matching entry, or "" when
            // nothing matches.
            return Values?.FirstOrDefault(c => c.Code == ValueStr)?.Text ?? "";
        }

        public override bool IsValid()
        {
            // if it's marked as forced to be invalid, it IS invalid, period!
            if (ForceInvalid) return false;

            if (Field == null)
            {
                return true;
            }

            //if read only or not mandatory then valid
            if (ReadOnly || !Mandatory)
            {
                return true;
            }

            //can be empty !!!
            return Values.IsNullOrEmpty() || !ValueStr.IsNullOrEmpty() && Values.Any(v => v.Code == ValueStr);
        }

        protected virtual bool ValuesLoaded
        {
            get
            {
                // The list counts as loaded when at least one entry is not a DefaultMLOVEntry
                // placeholder.
                return Values.Any(v => !(v is MOT.Managers.DefaultMLOVEntry));
            }
        }

        private void OnOpenComboboxInDialog(object userData)
        {
            // Entries with an empty code, such as the blank default entry, are left out of the
            // search dialog.
            var search_dialog = new LovSearchDialog(
                Values.Where(c => !c.Code.IsNullOrEmpty()).ToList(),
                OnSelectedFromDialogCallback(),
                Label
            );

            IXDialogProxy dialogProxy =
                MLApplication.MLInstance.XViewFatory.CreateWebViewDialogProxy(search_dialog.Html, search_dialog, null);

            var dialog = new XDialog(dialogProxy, search_dialog);
            XApplication.Instance.NavigateToDialog(dialog, search_dialog);
        }

        private void OnClearCombobox(object userData)
        {
            // Goes through SetValue, where "" is stored as null.
            SetValue("");
        }

        private Action<String> OnSelectedFromDialogCallback()
        {
            return code =>
            {
                // The picked code passes through SetValue, so it is checked against the loaded
                // list like any other assignment.
                SetValue(code);
            };
        }

        /// <summary>
        /// Builds entries from the "CodeValue" and "Caption" keys of each dictionary; a dictionary
        /// missing either key throws KeyNotFoundException. The entries then get the same pattern
        /// filter and jumbo threshold as a loaded list, and replace its contents.
        /// </summary>
        public void setCustomLOV(Dictionary<string, string>[] lov)
        {
            List<MLOVEntry> entries = new List<MLOVEntry>();

            foreach (Dictionary<string, string> dic in lov)
            {
                var entry = new MLOVEntry();
                entry.Code = dic["CodeValue"];
                entry.Text = dic["Caption"];
                entries.Add(entry);
            }

            //Modify values
            FilterValues(entries);

            Values.Clear();
            Values.AddRange(entries);

            IsJumboCombobox = Values.Count > 30;
        }
    }

    public class UIComboBoxWithText : UIComboBox
    {
        public UIComboBoxWithText() { }

        private string _selectedCode;
        public string SelectedCode
        {
            get { return _selectedCode; }
            set
            {
                // Each assignment looks up the caption for the code in Values and hands it to
                // AddNewText, together with whether the code actually changed.
                var changed = SetProperty(ref _selectedCode, value);
                string selectedText = LovHelper.GetSelectedText(Values, _selectedCode);
                AddNewText(selectedText, changed);
            }
        }

        protected virtual void AddNewText(string selectedText, bool changed)
        {
            // The caption is appended as a new line. For example, value "Note" and caption
            // "Broken" give "Note\r\nBroken", and an empty value takes the caption alone.
            if (!selectedText.IsNullOrEmpty() && !_selectedCode.IsNullOrEmpty())
            {
                if (string.IsNullOrEmpty(ValueStr))
                {
                    this.Value = selectedText;
                }
                else
                {
                    Value = $"{ValueStr}\r\n{selectedText}";
                }
            }
            else if (changed)
            {
                // When the code yields no caption, the selection is reset to null later on the UI
                // thread instead of inside this setter.
                MApplication.Instance.PostponeExecuteInUI(() =>
                {
                    SelectedCode = null;
                });
            }
        }

        protected override void SetField(IFormField field)
        {
            base.SetField(field);
            // Clears any selection left from the previous field after the list is reloaded.
            SelectedCode = null;
        }

        public override bool IsValid()
        {
            if (ForceInvalid) return false;

            if (ReadOnly || !Mandatory)
            {
                return true;
            }

            // Any non-empty text satisfies a mandatory field, because the text need not match a
            // code.
            return !ValueStr.IsNullOrEmpty();
        }
    }
}
