/*
 * Evaluates a field condition made of comma-separated parenthesised groups, each a '|'-separated
 * list of name=constraint tests. A group holds when every test in it holds, the whole condition
 * holds when any group does, and a leading "^" wrapper inverts the result. MetaReportExpParser
 * parses the text once in its constructor into lists of FieldExp. IsMatching then looks each
 * test's field up by name in the context dictionary and lets FieldExp.isMatch judge its current
 * value.
 */
using System;
using System.Collections.Generic;

namespace MOT.ViewModel.Report.MetaReport
{
    public class FieldExp
    {
        /// <summary>
        /// These are the types passed to isMatch; only T_INTEGER changes its behaviour.
        /// </summary>
        public const int T_BOOLEAN = 1;
        public const int T_INTEGER = 2;
        public const int T_STRING = 3;

        public string FieldName { get; set; }
        public string Constraints { get; set; }

        public FieldExp(string fieldName, string contraints)
        {
            this.FieldName = fieldName;
            this.Constraints = contraints;
        }

        /// <summary>
        /// Constraint forms: "*" matches anything, "?" matches a missing, blank or "NO VALUE"
        /// field, "[a-b]" is a range, and any other text must equal the value exactly and
        /// case-sensitively.
        /// </summary>
        public bool isMatch(MetaReportFieldBase field, int type)
        {
            if (Constraints.Equals("*"))
                return true;

            if ( Constraints.Equals("?"))
            {
                // With a real value, "?" falls through and is then only compared as plain text.
                if (field == null || String.IsNullOrWhiteSpace(field.GetFieldValue()) || "NO VALUE".Equals(field.GetFieldValue()))
                    return true;
            }

            // Past the wildcard cases, a missing field or an empty value never matches.
            if (field == null || String.IsNullOrEmpty(field.GetFieldValue()))
                return false;

            // "[a-b]" is an inclusive range, e.g. "[1-5]" matches "3". The first '-' is the
            // separator, so negative bounds are not parsed as such, and the closing bracket is
            // dropped from the end text.
            if (Constraints[0] == '[')
            {
                int separator = this.Constraints.IndexOf('-');
                string begin = Constraints.Substring(1, separator - 1);
                string end = Constraints.Substring(separator + 1, (Constraints.Length - (separator + 1))).TrimEnd(']');
                // Non-numeric or out-of-int-range bounds or value fall back to ordinal-like string
                // comparison unless the type is integer, in which case the exception propagates.
                try
                {
                    int _begin = Int32.Parse(begin.Trim());
                    int _end = Int32.Parse(end.Trim());

                    int _value = Int32.Parse(field.GetFieldValue().Trim());
                    return _value >= _begin && _value <= _end;
                }
                catch (Exception e) when (e is FormatException || e is OverflowException)
                {
                    if (type == T_INTEGER)
                        throw;
                }

                // This is reached only after a parse failure, and it compares both bounds with the
                // value as text, so bounds "A" and "C" accept the value "B".
                return ((String.Compare(end,field.GetFieldValue()) >= 0) && (String.Compare(begin,field.GetFieldValue()) <= 0));

            }
            else
            {
                return Constraints.Equals(field.GetFieldValue());
            }

        }
    }

    public class MetaReportExpParser
    {
        /// <summary>
        /// Set while parsing when the condition is wrapped as "^(...)"; it flips every result of
        /// IsMatching except the "true" case.
        /// </summary>
        private bool _invert;

        /// <summary>
        /// Null means the condition is the literal "true"; an empty list means it was blank or
        /// "false".
        /// </summary>
        private List<List<FieldExp>> ListOfRegExp { get; set; }
        private Dictionary<String, MetaReportFieldBase> Context { get; set; }

        string FieldId { get; set; }



        public MetaReportExpParser(string fieldId, string listOfRegExps, Dictionary<string, MetaReportFieldBase> context)
        {
            this.Context = context;
            this.FieldId = fieldId;
            this.ListOfRegExp = GetRegularExpression(listOfRegExps);
        }

        private List<List<FieldExp>> GetRegularExpression(string listOfRegExps)
        {
            listOfRegExps = (listOfRegExps == null) ? null : listOfRegExps.Trim();
            if ( !String.IsNullOrWhiteSpace(listOfRegExps) && listOfRegExps.IndexOf("^") == 0 )
            {
                _invert = true;
                // The two leading characters and the last one are cut, so "^((F=1))" leaves
                // "(F=1)".
                listOfRegExps = listOfRegExps.Remove(0, 2);
                listOfRegExps = listOfRegExps.Remove(listOfRegExps.Length - 1);
            }

            List<List<FieldExp>> listOfList = new List<List<FieldExp>>();

            // The inversion flag is already set at this point, so "^(false)" yields an empty list
            // that IsMatching turns into true.
            if (String.IsNullOrWhiteSpace(listOfRegExps) || "false".Equals(listOfRegExps,StringComparison.OrdinalIgnoreCase))
                return listOfList;

            if ("true".Equals(listOfRegExps,StringComparison.OrdinalIgnoreCase))
                return null;



            // Each comma-separated part loses its first and last character, so "(F=1|F=2),(F=3)"
            // becomes the groups "F=1|F=2" and "F=3". A comma inside a constraint splits it as
            // well.
            string[] listOfExps = listOfRegExps.Split(new Char[] { ',' });
            foreach (string exp in listOfExps)
            {
                string _rexp = exp;
                _rexp = _rexp.Substring(1, _rexp.Length - 2);
                listOfList.Add(GetFieldExps(_rexp));
            }

            return listOfList;
        }

        private List<FieldExp> GetFieldExps(string regExp)
        {

            List<FieldExp> listOfExp = new List<FieldExp>();

            if (regExp == null)
                return listOfExp;

            regExp = regExp.Trim();

            string[] parts = regExp.Split(new Char[] { '|' });

            for (int i = 0; i < parts.Length; i++)
            {
                listOfExp.Add(GetFieldExp(parts[i]));
            }

            return listOfExp;    
        }

        /// <summary>
        /// The text before the first '=' names the field and the rest, spaces included, is the
        /// constraint. The name "this" stands for FieldId.
        /// </summary>
        private FieldExp GetFieldExp(string fieldExp)
        {
            int index = fieldExp.IndexOf('=');

            string field = fieldExp.Substring(0, index);
            if ("this".Equals(field.Trim()))
               field = FieldId;


            string constarints = fieldExp.Substring(index + 1);

            FieldExp fieldexp = new FieldExp(field, constarints);

            return fieldexp;
        }



        /// <summary>
        /// Groups are tried in order, and the first one whose tests all hold decides at once.
        /// Inside a group every test is evaluated even after one has failed.
        /// </summary>
        public bool IsMatching()
        {
            bool isReachable = false;
            
            if (ListOfRegExp == null)
               return true;

            foreach (var and_item in ListOfRegExp)
            {
                bool and_result = true;
                foreach (var or_item in and_item)
                {
                    and_result &= or_item.isMatch(GetPropertyValue(or_item.FieldName), GetPropertyType(or_item.FieldName));
                }

                isReachable |= and_result;

                if (isReachable)
                    return !_invert;
            }

            // When no group held the result is false, or true when inverted.
            return _invert;
        }

        protected MetaReportFieldBase GetPropertyValue(String name)
        {
            MetaReportFieldBase _property = null;
            // A name missing from the context yields null, which isMatch treats as no value.
            Context.TryGetValue(name, out _property);

            return _property;
        }

        /// <summary>
        /// Every name is reported as a string, so a range with non-numeric bounds is compared as
        /// text rather than throwing.
        /// </summary>
        protected int GetPropertyType(String name)
        {
            return FieldExp.T_STRING;
        }
    }
}
