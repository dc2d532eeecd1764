/*
 * Presents a hierarchical list of values as a chain of combo boxes: choosing an entry that has sub
 * entries appends another combo that lists them. Each SqlCombo's Code setter resolves the
 * selection and calls back into Update. Update cuts the chain after the changed combo, adds the
 * next level when one is needed, and sets filled once a leaf entry is chosen. The selected codes
 * are joined into one string for the field value, saved together with per-level code and text
 * entries, and split back into the chain when a report is loaded.
 */
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Utils;
using MOT.Communication.Datatypes.Lov;
using MOT.Communication.Datatypes.Report;
using MOT.Helpers;
using System.Collections.Generic;

namespace MOT.ViewModel.Report.MetaReport
{
    class SqlLovComboBoxMetaReportField : MetaReportFieldBase
    {
        /// <summary>
        /// One level of the chain; changing its selection drives the parent field through Update.
        /// </summary>
        public class SqlCombo : BindableBase
        {
            public MLOVEntry SelectedLovEntry;
            List<MLOVEntry> _values;
            SqlLovComboBoxMetaReportField _field;

            public string Name { get; set; }

            public string Text
            {
                get { return SelectedLovEntry.GetLanguageText(_field.Screen.mrVM.Language); }
            }

            /// <summary>
            /// Prepends a DefaultMLOVEntry to the given list, so the bound list always starts with
            /// that entry before the supplied ones.
            /// </summary>
            public List<MLOVEntry> Values
            {
                get { return _values; }
                set
                {
                    List<MLOVEntry> list = new List<MLOVEntry>();
                    list.Add(new Managers.DefaultMLOVEntry());
                    list.AddRange(value);
                    SetProperty(ref _values, list);
                }
            }

            string _code;
            /// <summary>
            /// If GetByCode throws, the exception is swallowed and SelectedLovEntry keeps its
            /// previous entry. Update runs afterwards on every set, even when the code has not
            /// changed.
            /// </summary>
            public string Code
            {
                get { return _code; }
                set
                {
                    SetProperty(ref _code, value);
                    try
                    {
                        SelectedLovEntry = _values.GetByCode(_code);
                    }
                    catch { }
                    _field.Update(this);
                }
            }

            /// <summary>
            /// Values must be set before Code, because the Code setter looks the code up in
            /// _values. Only the top level, with a null parentLov, takes the field caption as its
            /// name. A combo still under construction is not yet in Combos, so the Update call
            /// triggered by Code resets filled and then returns early.
            /// </summary>
            public SqlCombo(SqlLovComboBoxMetaReportField field, MLOVEntry parentLov, List<MLOVEntry> entries, string code)
            {
                _field = field;
                Values = (entries != null) ? entries : new List<MLOVEntry>();
                Name = (parentLov == null) ? _field.Caption : "";
                Code = code;
            }
        }

        List<MLOVEntry> _mainLov;

        public ObservableRangeCollection<SqlCombo> Combos { get; set; }

        /// <summary>
        /// True only when the last combo's selection has no sub entries; IsEmpty and GetFieldValue
        /// both depend on it.
        /// </summary>
        bool filled;

        public override bool IsEmpty()
        {
            return !filled;
        }

        /// <summary>
        /// Each selected code is followed by the escape character '\x1B', so the codes A and then B
        /// give "A\x1BB\x1B". The result is null until a leaf entry is chosen.
        /// </summary>
        public override string GetFieldValue()
        {
            if (!filled) return null;

            string val = "";
            foreach (var c in Combos)
            {
                if (c.SelectedLovEntry != null)
                {
                    val += c.SelectedLovEntry.Code + '\x1B';
                }
            }

            return val;
        }

        /// <summary>
        /// Combos must exist before the first SqlCombo is built, because that combo's constructor
        /// calls Update, which reads Combos.
        /// </summary>
        protected override void InitData()
        {
            _mainLov = MMetaReportField.Lov;

            Combos = new ObservableRangeCollection<SqlCombo>();
            Combos.Add(new SqlCombo(this, null, _mainLov, null));
        }

        /// <summary>
        /// Also accepts the untouched state: a single combo whose selected entry has no code.
        /// </summary>
        public override bool IsValidFormat()
        {
            return filled || (Combos.Count == 1 && Combos[0].SelectedLovEntry.GetCode() == null);
        }

        /// <summary>
        /// Keeps combos 0 through changedIndex and drops any deeper ones. It then either marks the
        /// field filled, when a leaf is chosen, or appends a combo for the chosen entry's sub list.
        /// Combos.Set replaces the collection's contents in one step. Value is set to a marker or
        /// to null so that the base class can see whether the chain is complete.
        /// </summary>
        void Update(SqlCombo changedCombo)
        {
            filled = false;

            int changedIndex = Combos.IndexOf(changedCombo);
            if (changedIndex < 0) return;

            List<SqlCombo> temp = new List<SqlCombo>();
            for (int i = 0; i <= changedIndex; i++)
            {
                temp.Add(Combos[i]);
            }

            if (Combos[changedIndex].SelectedLovEntry != null)
            {
                if (Combos[changedIndex].SelectedLovEntry.SubLOVList == null || Combos[changedIndex].SelectedLovEntry.SubLOVList.Count == 0)
                {
                    filled = true;
                }
                else
                {
                    temp.Add(new SqlCombo(this, Combos[changedIndex].SelectedLovEntry, Combos[changedIndex].SelectedLovEntry.SubLOVList, null));
                }
            }

            Combos.Set(temp);

            Value = filled ? "Filled" : null;
        }

        /// <summary>
        /// step advances for every combo, so the _CODE and _TEXT suffixes match each combo's
        /// position even when a level has no selection. The hidden entry carries the joined codes
        /// in the same format that InitializeFromReport splits.
        /// </summary>
        public override void SaveReportEntries(MReport report)
        {
            int step = 1;
            foreach (var c in Combos)
            {
                if (c.SelectedLovEntry != null)
                {
                    report.Entries.Add(new MReportEntry()
                    {
                        Fieldname = MMetaReportField.InternalName + "_CODE" + step,
                        Fieldvalue = c.SelectedLovEntry.Code,
                        FieldId = MMetaReportField.Id
                    });

                    report.Entries.Add(new MReportEntry()
                    {
                        Fieldname = MMetaReportField.InternalName + "_TEXT" + step,
                        Fieldvalue = c.SelectedLovEntry.Text,
                        FieldId = MMetaReportField.Id
                    });
                }
                step++;
            }

            report.Entries.Add(new MReportEntry()
            {
                Fieldname = MMetaReportField.InternalName,
                Fieldvalue = GetFieldValue(),
                FieldId = MMetaReportField.Id,
                Hidden = true
            }
            );
        }

        /// <summary>
        /// Splitting "A\x1BB\x1B" yields "A", "B" and a trailing empty string. Setting each Code
        /// runs Update, which may append the next combo, so Combos.Count grows during the loop. The
        /// bound check stops at codes beyond the levels that exist.
        /// </summary>
        public override void InitializeFromReport(Dictionary<string, MReportEntry> reportDictionary, Dictionary<string, object> prefill)
        {
            object value = GetInitialValue(reportDictionary, prefill);
            if (value != null)
            {
                string[] codes = value.ToString().Split('\x1B');

                int step = 0;
                foreach (string c in codes)
                {
                    if (step >= Combos.Count) break;
                    Combos[step].Code = c;
                    step++;
                }
            }
        }
    }
}
