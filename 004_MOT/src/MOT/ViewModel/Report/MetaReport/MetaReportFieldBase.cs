/*
 * View model for one field of a metareport screen: it wraps the field's MMetaReportField
 * configuration and holds the value the user edits. Assigning the configuration resets the value
 * to the configured default. Value changes schedule the Revalidate callback on the UI thread, and
 * a disabled field ignores changes to its value and dialog state. When opened, a field with a
 * dialog expression evaluates it through MetaReportDialogExpParser and navigates to the dialog
 * found in the report's dialog dictionary; otherwise it opens the hidden screen named by its
 * default value. It also offers range, length and full-match regular expression checks, and finds
 * its initial value in prefill data or a stored report.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

using EvviRel.AppBase.Model;
using MOT.Communication.Datatypes.Metareport.Configuration;
using EvviRel.AppBase.Utils;
using EvviRel.AppBase;
using EvviRel.AppBase.Gui;
using EvviRel.AppBase.X;
using MOT.Communication.Datatypes.Report;
using System.ComponentModel;
using Newtonsoft.Json;
using Log = EvviRel.AppBase.Log;

namespace MOT.ViewModel.Report.MetaReport
{
    public partial class MetaReportFieldBase : BindableBase, IReportField
    {
        [JsonIgnore]
        public MetaReportScreenViewModel Screen { get; set; }
        /// <summary>
        /// Price and free-cost lookups go through Screen, keyed by the configuration Id as text, so
        /// Screen must be set before these are read.
        /// </summary>
        public String TotalCost {
            get
            {
                return this.Screen.GetPriceTotal(this._MMetaReportField.Id.ToString());
            }
        }

        public Boolean IsFreeCost
        {
            get
            {
                return this.Screen.IsFreeCost(this._MMetaReportField.Id.ToString());
            }
        }
        MMetaReportField _MMetaReportField;
        [JsonIgnore]
        public MMetaReportField MMetaReportField
        {
            get { return _MMetaReportField; }
            set
            {
                SetMMetaReportField(value);
            }
        }

        public string Type
        {
            get { return _MMetaReportField.Type; }
        }

        public string ReferenceValue
        {
            get { return _MMetaReportField.ReferenceValue; }
        }

        public String Help
        {
            get { return this._MMetaReportField.Help; }
        }

        public String Name
        {
            get { return _MMetaReportField.Name; }
        }

        /// <summary>
        /// The configuration is stored before InitData runs because InitData reads it. The default
        /// then goes through the Value setter, so a disabled field keeps its old value and an
        /// enabled one schedules revalidation.
        /// </summary>
        public virtual void SetMMetaReportField(MMetaReportField value)
        {
            _MMetaReportField = value;
            InitData();
        }

        protected virtual void InitData()
        {
            Value = MMetaReportField.DefaultValue;
        }

        [JsonIgnore]
        public BaseMetaReportDialog Dialog { get; set; }

        bool _Disabled;
        public bool Disabled
        {
            get { return _Disabled; }
            set { SetProperty(ref _Disabled, value); }
        }

        private bool _Validated;
        public bool Validated
        {
            get
            { return _Validated; }
            set { SetProperty(ref _Validated, value); }
        }
        private bool _DialogActive;
        public BaseDialogSummaryViewModel RenderModel;

        /// <summary>
        /// While Disabled, assignments are dropped without a change notification.
        /// </summary>
        public virtual bool DialogActive
        {
            get { return _DialogActive; }
            set
            {
                if (Disabled)
                    return;
                else
                {
                    SetProperty(ref _DialogActive, value);
                }
            }
        }

        public String Caption
        {
            get
            { return MMetaReportField.GetCaption(Screen.mrVM.Language); }
        }

        private string _Value;

        public virtual void DialogActiveOpen()
        {
            // A non-empty dialog expression opens a dialog; an empty one treats DefaultValue as
            // the name of a hidden screen.
            if (!string.IsNullOrEmpty(MMetaReportField.DialogExpression))
            {

                BaseMetaReportDialog dlg = null;

                DialogExpInfo deinfo = MetaReportDialogExpParser.GetInfo(this, MMetaReportField.DialogExpression);

                // The key is the full dialog text, for example "Photo(2:front)", not just its
                // name. On a miss only an error is logged and no navigation happens.
                if (deinfo.DialogUniqueName.IsNullOrEmpty() || !Screen.mrVM.DialogDictionary.TryGetValue(deinfo.DialogUniqueName, out dlg))
                {
                    Log.Logger.error("Metareport Dialog " + deinfo.DialogUniqueName + " not found !\nCheck Configuration of Field: Name(" + MMetaReportField.Name + ") - (Id:" + MMetaReportField.Id + ")");
                    return;
                }

                XApplication.Instance.BackToPreviousMarker(Screen.MMetaReportScreen.Name, true);


                Log.Logger.info("Metareport: Opening dialog " + deinfo.DialogUniqueName);

                // Removing the handler before adding it keeps exactly one subscription even when
                // the same dialog instance is opened repeatedly.
                dlg.OnReportDone -= dialog_OnReportDone;
                dlg.OnReportDone += dialog_OnReportDone;
                XViewModel _screen = dlg;

                String marker = dlg.GetStackmark();

                XScreen reportDialog = MLApplication.MLInstance.XViewFatory.CreateWebViewScreen(dlg.ViewName, _screen, stackMarker: marker);

                XApplication.Instance.NavigateTo(reportDialog, NavigationType.Back);
            }
            else
            {
                #region Hidden metareport

                XApplication.Instance.BackToPreviousMarker(Screen.MMetaReportScreen.Name, true);

                MetaReportScreenViewModel mrvm = null;

                if (Screen.mrVM.HiddenScreensDictionary.TryGetValue(MMetaReportField.DefaultValue, out mrvm))
                {
                    XScreen _newscreen = MLApplication.MLInstance.XViewFatory.CreateWebViewScreen("/task/report/MetareportScreen.html", mrvm, stackMarker: mrvm.MMetaReportScreen.Name);
                    // This replaces the marker passed at creation with the current screen's name.
                    _newscreen.StackMarker = this.Screen.MMetaReportScreen.Name;

                    XApplication.Instance.NavigateTo(_newscreen, NavigationType.Back);
                }
                else
                {
                    Log.Logger.error("Metareport screen " + MMetaReportField.DefaultValue + " not found in metareport screens definition");
                }
                #endregion
            }
        }


        /// <summary>
        /// When the dialog reports it is done, the field revalidates before navigating back.
        /// </summary>
        void dialog_OnReportDone(object sender, EventArgs e)
        {
            TriggerRevalidate();
            XApplication.Instance.BackToPreviousScreen();
        }

        [JsonIgnore]
        public Action Revalidate { get; set; }
        /// <summary>
        /// Does nothing until a Revalidate callback is assigned.
        /// </summary>
        protected void TriggerRevalidate()
        {
            if (Revalidate != null)
                Revalidate();
        }


        public virtual string Value
        {
            get { return _Value; }
            set
            {
                if (Disabled)
                    return;
                else
                {
                    SetProperty(ref _Value, value);

                    // Revalidation is deferred to the UI thread rather than run inside the setter.
                    EvviRel.AppBase.MApplication.Instance.PostponeExecuteInUI(TriggerRevalidate);
                }
            }
        }

        public String DictionaryKey
        {
            get
            { return MMetaReportField.InternalName; }
        }

        /// <summary>
        /// Writes the backing field directly, with no Disabled check, no change notification and no
        /// revalidation.
        /// </summary>
        public void SetValue(string value)
        {
            _Value = value;
        }


        /// <summary>
        /// A blank value passes only when neither bound is given. Otherwise Convert.ToInt32 gives 0
        /// for null and rejects blank text, so null with min 1 fails and "  " fails as not a
        /// number.
        /// </summary>
        protected virtual bool IsValidRange(string v, int? min, int? max)
        {
            if (string.IsNullOrWhiteSpace(v) && !min.HasValue && !max.HasValue)
                return true;

            int value;

            try
            {
                value = Convert.ToInt32(v);
            }
            catch (FormatException)
            {
                return false;
            }

            if (min.HasValue && value < min)
                return false;

            if (max.HasValue && value > max)
                return false;

            return true;
        }

        public virtual bool IsValidFormat()
        {
            return IsValidRegularExpression();
        }


        public virtual bool IsEmpty()
        {
            return string.IsNullOrEmpty(this.Value);
        }

        /// <summary>
        /// A null string passes whatever the bounds. The bounds are inclusive, so min 2 and max 4
        /// accept "abcd" but not "abcde".
        /// </summary>
        protected static bool IsValidLength(string v, int? min, int? max)
        {
            if (min.HasValue && v != null && v.Length < min)
                return false;
            if (max.HasValue && v != null && v.Length > max)
                return false;
            return true;
        }



        public virtual bool IsValidRegularExpression()
        {
            var _value = GetFieldValue();
            // Passes when no pattern is configured or the value is blank, so blank values are
            // never rejected here.
            if (string.IsNullOrWhiteSpace(MMetaReportField.RegularExpression) || string.IsNullOrWhiteSpace(_value))
                return true;
            return ExactMatch(_value, MMetaReportField.RegularExpression);
        }

        /// <summary>
        /// Indicates whether the regular expression finds a match in the input string using the
        /// regular expression specified in the <paramref name="regex"/> parameter and that match
        /// matches the entire <paramref name="value"/>.
        /// </summary>
        /// <param name="value">String to search for a match.</param>
        /// <param name="regex"><see cref="System.Text.RegularExpressions.Regex"/> to use.</param>
        ///
        /// <returns>
        /// True if the regular expression finds a match and it matches the entire input
        /// string; otherwise false.
        /// </returns>
        protected static bool ExactMatch(string value, Regex regex)
        {
            if (value == null)
            {
                throw new ArgumentNullException("value");
            }

            if (regex == null)
            {
                throw new ArgumentNullException("regex");
            }

            Match match = regex.Match(value);
            // The first match found must span the whole value. With pattern "[0-9]+", "123"
            // passes, while "12a" gives a match of length 2 and fails.
            return match.Success && match.Length == value.Length;
        }

        /// <summary>
        /// Indicates whether the regular expression finds a match in the input string using the
        /// regular expression specified in the <paramref name="pattern"/> parameter and that match
        /// matches the entire <paramref name="value"/>.
        /// </summary>
        /// <param name="value">String to search for a match.</param>
        /// <param name="pattern">Regular expression pattern to match.</param>
        ///
        /// <returns>
        /// True if the regular expression finds a match and it matches the entire input
        /// string; otherwise false.
        /// </returns>
        protected static bool ExactMatch(string value, string pattern)
        {
            if (value == null)
            {
                throw new ArgumentNullException("value");
            }

            if (pattern == null)
            {
                throw new ArgumentNullException("pattern");
            }

            // Applies the same full-length rule as the Regex overload, with the pattern given as
            // text.
            Match match = Regex.Match(value, pattern);
            return match.Success && match.Length == value.Length;
        }

        /// <summary>
        /// Prefill data wins over the stored report. Prefill is keyed by Name plus suffix, and the
        /// report by InternalName, suffix and Id joined, so InternalName "KM", no suffix and Id 7
        /// look up "KM7". Returns null when neither source supplies a value, and logs which source
        /// supplied one.
        /// </summary>
        public object GetInitialValue(Dictionary<string, MReportEntry> reportDictionary, Dictionary<string, object> prefill, string suffix = null)
        {
            object value = null;
            if(prefill!=null)
                prefill.TryGetValue(MMetaReportField.Name+suffix,out value);

            MReportEntry entry = null;
            if (reportDictionary != null)
                reportDictionary.TryGetValue(MMetaReportField.InternalName + suffix + MMetaReportField.Id, out entry);

            object initialValue = value??entry?.Fieldvalue;
            if (initialValue!=null)
                Log.Logger.info((value!=null?"From network":"From storage")+"  - MetaReport Field: [" + MMetaReportField.Name + "]" + MMetaReportField.InternalName + suffix + " = " + initialValue + "");
            return initialValue;
        }
    }
}
