/*
 * Free-text field fed by a drop-down. Picking a list entry appends its text to the field's value
 * instead of replacing it, and picking a personal text appends that text's additional info. The
 * whole text is stored as one report entry, and numbers in the Range can limit its length.
 * Personal texts are loaded only for users with the matching grant, and they are reloaded when the
 * edited personal text list changes.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using EvviRel.AppBase;
using EvviRel.AppBase.Gui;
using EvviRel.AppBase.Utils;
using EvviRel.AppBase.X;
using MOT.Communication.Datatypes;
using MOT.Communication.Datatypes.Lov;
using MOT.Communication.Datatypes.Report;
using MOT.Helpers;
using MOT.ViewModel.PersonalText;

namespace MOT.ViewModel.Report.MetaReport
{
    internal class ComboBoxWithTextMetaReportField : ComboBoxMetaReportField
    {
        private int? _minimum;
        private int? _maximum;
		public ObservableRangeCollection<MLOVEntry> PersonalTextValues { get; private set; }

		public ComboBoxWithTextMetaReportField()
        {
	        PersonalTextValues = new ObservableRangeCollection<MLOVEntry>();
        }

        public override string SelectedCode
        {
            get => base.SelectedCode;
            set
            {
                // Unlike the base setter, this does not set Value to the code; only a matching
                // entry changes the text.
                SelectedValue = (from r in Values where r.Code == value select r).FirstOrDefault();
				setValue(SelectedValue);
            }
        }

		private string _SelectedPersonalTextCode;
		public string SelectedPersonalTextCode
		{
			get { return _SelectedPersonalTextCode; }
			set
			{
				// The code is stored before the null check, so clearing the selection is still
				// recorded.
				SetProperty(ref _SelectedPersonalTextCode, value);
				if (value == null)
					return;

				if (PersonalTextValues != null)
				{
					// The special add/edit code opens the personal text list instead of appending
					// anything.
					if (value == MLPersonalTextConstants.LOV_PREFIX + MLPersonalTextConstants.ADD_EDIT_PERSONAL_TEXT)
					{
						OpenPersonalTextView();
					}
					else if (value != null)
					{
						setPersonalValue(PersonalTextValues.FirstOrDefault(
							r => r.Code == value));
					}
				}
			}
		}

		private void setValue(MLOVEntry SelectedValue)
		{
			if (SelectedValue != null)
			{
				// A non-blank value gets the new text on a new line, so "A" plus the entry text
				// "B" gives "A\r\nB". A blank value is simply prefixed, so any whitespace in it is
				// kept.
				if (!string.IsNullOrWhiteSpace(Value))
				{
                    Value = Value + "\r\n" + SelectedValue.Text;
				}
                else
                    this.Value = this.Value + SelectedValue.Text;
			}
		}

        private void setPersonalValue(MLOVEntry SelectedValue)
        {
            if (SelectedValue != null)
            {
                if (!string.IsNullOrWhiteSpace(Value))
                {
                    Value = Value + "\r\n" + SelectedValue.Additionalinfo;
                }
                else
                    this.Value = this.Value + SelectedValue.Additionalinfo;
            }
        }


        public override bool IsValidFormat()
        {
			return base.IsValidFormat() && IsValidLength(GetFieldValue(), _minimum, _maximum);
        }	

		public override bool IsEmpty()
		{
			return string.IsNullOrWhiteSpace(GetFieldValue());
		}

        protected override void InitData()
        {
			base.InitData();
			// Base initialisation runs first and loads the list from the first Range part; the
			// later parts are the length limits.
			var limits = ComputeRange(MMetaReportField.Range);
			if (limits != null)
	        {
				if (limits[0].HasValue)
		        {
			        _minimum = limits[0];
		        }
				if (limits[1].HasValue)
		        {
			        _maximum = limits[1];
		        }
	        }

			if (MLApplication.MLInstance.UserGrants.CanPERSONAL_TEXT(false))
		        InitPersonalText();
        }

		public override string GetFieldValue()
        {
            return Value;
        }

        /// <summary>
        /// Returns the value of the maximum and the minimum value as an array.
        /// </summary>
        /// <param name="range"></param>
        /// <returns></returns>
        private int?[] ComputeRange(string range)
        {
            if (string.IsNullOrWhiteSpace(range))
                return null;
            try
            {
                // Part 0 is the list name. "LIST,5,200" gives minimum 5 and maximum 200, and
                // "LIST,,200" leaves the minimum null.
                string[] parts = range.Split(',');
                int?[] ret = new int?[2];
                if (parts.Length > 1 && !string.IsNullOrWhiteSpace(parts[1]))
                {
                    ret[0] = Convert.ToInt32(parts[1].Trim());
                }
                if (parts.Length > 2 && !string.IsNullOrWhiteSpace(parts[2]))
                {
                    ret[1] = Convert.ToInt32(parts[2].Trim());
                }
                return ret;

            }
            catch (FormatException e)
            {
                // A non-numeric limit is reported as an ArgumentException naming the field.
                throw new ArgumentException("One or more range values does not have the expected format! FieldName: " + MMetaReportField.Name, e);
            }
        }

        public override void SaveReportEntries(MReport report)
        {
            // Only the free text is saved, without the base's code and _CODETEXT entries.
            report.Entries.Add(
            new MReportEntry
            {
                Fieldname = MMetaReportField.InternalName,
                Fieldvalue = GetFieldValue(),
                FieldId=MMetaReportField.Id
            });
        }

        public override void InitializeFromReport(Dictionary<string, MReportEntry> reportDictionary, Dictionary<string, Object> prefill)
        {
			object initialValue = GetInitialValue(reportDictionary, prefill);
			if (initialValue == null)
				return;
			// The stored text is set directly rather than through SelectedCode, because it is not
			// a list code.
			SetValue(initialValue.ToString());
        }
		protected void InitPersonalText()
		{
			PersonalTextHelper personelTextHelper = new PersonalTextHelper();
			PersonalTextValues.Set(personelTextHelper.getNameFieldsAsLov(true));
		}
		public void OpenPersonalTextView()
		{
			MLPersonalTextListViewModel vm = MLApplication.MLInstance.MLViewModelFactory.CreatePersonalTextListViewModel();
			// Any change to the edited list reloads the personal texts this field offers.
			vm.PersonalTextList.CollectionChanged += OnPersonalTextCollectionChange;

			var screen = MLApplication.MLInstance.XViewFatory.CreatePersonaleTextListView(vm);

			XApplication.Instance.BackToPreviousMarker("MLPERSONALTEXTLIST", true);
			XApplication.Instance.NavigateTo(screen, NavigationType.Back);
		}

		private void OnPersonalTextCollectionChange(object sender, NotifyCollectionChangedEventArgs e)
		{
			InitPersonalText();
		}
	}
}
