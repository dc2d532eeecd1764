/*
 * Holds one report value together with the eight fields that place it: category, field name,
 * sequence, subsequence, field id, dialog name, dialog mapping report type and destination. Key
 * joins all eight into one underscore-separated string with placeholders for nulls, while
 * MReport.GetEntryValue matches on only the first four. The constructors chain, each adding one
 * more value to the previous one.
 */
using EvviRel.AppBase.Db;
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Xml;
using System.Linq;

namespace MOT.Communication.Datatypes.Report
{
    public class MReportEntry : BindableBase, IBean, IReportEntry
    {
        private object _AdditionalInfo;

        private string _Category;

        private string _Destination;

        private int? _DialogMappingReportType;

        private string _DialogName;

        private int? _FieldId;

        private string _Fieldname;

        private string _Fieldvalue;

        private bool _Hidden;

        private int? _Sequence;

        private int? _Subsequence;

        public object AdditionalInfo { get { return _AdditionalInfo; } set { SetProperty(ref _AdditionalInfo, value); } }

        public string Category { get { return _Category; } set { SetProperty(ref _Category, value); } }

        public string Destination { get { return _Destination; } set { SetProperty(ref _Destination, value); } }

        public int? DialogMappingReportType { get { return _DialogMappingReportType; } set { SetProperty(ref _DialogMappingReportType, value); } }

        public string DialogName { get { return _DialogName; } set { SetProperty(ref _DialogName, value); } }

        /// <summary>
        /// A plain auto-property, unlike the others, so it does not pass through SetProperty, and
        /// it is not part of Key.
        /// </summary>
        public bool Edited { get; set; }

        public int? FieldId { get { return _FieldId; } set { SetProperty(ref _FieldId, value); } }

        public string Fieldname { get { return _Fieldname; } set { SetProperty(ref _Fieldname, value); } }

        public string Fieldvalue { get { return _Fieldvalue; } set { SetProperty(ref _Fieldvalue, value); } }

        public bool Hidden { get { return _Hidden; } set { SetProperty(ref _Hidden, value); } }

        /// <summary>
        /// Built on each read from the eight placement fields only, never from Fieldvalue, Hidden,
        /// Edited or AdditionalInfo. With Category "CHOICE", Sequence 2 and the rest null, it
        /// yields
        /// CHOICE_2_NullSubsequence_NullfieldNAme_NullFieldId_NullDlgName_NullDlgMapRepTyp_NullDestination.
        /// </summary>
        [Transient]
        public string Key
        {
            get
            {
                return string.Join("_", new[] {
                    (Category ?? "NullCategory"),
                    (!Sequence.HasValue ? "NullSequence" : Sequence.Value.ToString()),
                    (!Subsequence.HasValue ? "NullSubsequence" : Subsequence.Value.ToString()),
                    (Fieldname ?? "NullfieldNAme"),
                    (!FieldId.HasValue ? "NullFieldId" : FieldId.Value.ToString()),
                    (DialogName ?? "NullDlgName"),
                    (!DialogMappingReportType.HasValue ? "NullDlgMapRepTyp" : DialogMappingReportType.Value.ToString()),
                    (Destination ?? "NullDestination"),
                });
            }
        }

        public int? Sequence { get { return _Sequence; } set { SetProperty(ref _Sequence, value); } }

        public int? Subsequence { get { return _Subsequence; } set { SetProperty(ref _Subsequence, value); } }

        public MReportEntry()
        {
        }

        public MReportEntry(string category, string fieldname, string fieldvalue)
        {
            Category = category;
            Fieldname = fieldname;
            Fieldvalue = fieldvalue;
        }

        /// <summary>
        /// Sequence is a plain int here, so entries made through this constructor or the next never
        /// have a null Sequence, while Subsequence stays null.
        /// </summary>
        public MReportEntry(string category, string fieldname, string fieldvalue, int sequence) : this(category, fieldname, fieldvalue)
        {
            Sequence = sequence;
        }

        public MReportEntry(string category, string fieldname, string fieldvalue, int sequence, bool hidden) : this(category, fieldname, fieldvalue, sequence)
        {
            Hidden = hidden;
        }

        public virtual string getJavaEntityClassName()
        {
            return "ch.evvirel.mlogistics.monomot.comm.datatypes.report.MReportEntry";
        }
    }
}
