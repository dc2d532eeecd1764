/*
 * Decides which dialog a metareport field opens, from an expression of the form "START condition
 * THEN dialog END". The first evaluation for a field parses the expression with DIALOG_PATTERN and
 * caches three things on the field's MMetaReportField: whether it matched, the condition text and
 * the dialog text. Later calls read only that cache. The condition is handed to
 * MetaReportExpParser with the field bound as "F". The dialog text is split by
 * DIALOG_ACTION_PATTERN into a name, an optional integer and a text parameter.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace MOT.ViewModel.Report.MetaReport
{
    public class MetaReportDialogExpParser
    {
        /// <summary>
        /// Group 1 is the condition, with its surrounding spaces dropped, and group 2 is the dialog
        /// text with its optional parenthesised part. For "START (F=1) THEN Photo(2:front) END"
        /// they are "(F=1)" and "Photo(2:front)".
        /// </summary>
        static Regex DIALOG_PATTERN = new Regex("^START[ ]*([^ ].+[^ ])[ ]*THEN[ ]+([^ \\(\\)]+([ ]*\\((([0-9]+)\\:)?([^\\:]+)\\))?)[ ]+END\\s*$");
        /// <summary>
        /// The groups are 1 the name, 2 the optional "n:" prefix, 3 its digits and 4 the text
        /// parameter. "Photo(2:front)" gives Photo, "2:", 2 and front, while "Photo(front)" leaves
        /// groups 2 and 3 empty.
        /// </summary>
        static Regex DIALOG_ACTION_PATTERN = new Regex("^([^ ]+)[ ]*\\((([0-9]+)\\:)?([^\\:]+)\\)$");

        public class Evaluation
        {
            public bool Contidion { get; set; }
            public string DialogName { get; set; }

            public Evaluation(bool contidion, string dialogName)
            {
                Contidion = contidion;
                DialogName = dialogName;
            }
        }

        /// <summary>
        /// Returns the dialog text only when the condition holds. It returns null for a blank
        /// expression, for a field cached as not matching, or for a false condition.
        /// </summary>
        public static string evaluate(MetaReportFieldBase value, string expression)
        {
            Evaluation e = evaluateExpr(value, expression);
            if (e == null)
            {
                return null;
            }

            return e.Contidion ? e.DialogName : null;
        }

        public static Evaluation evaluateExpr(MetaReportFieldBase value, string expression)
        {            
            if (String.IsNullOrWhiteSpace(expression))
            {
                return null;
            }

            string matchExpr;
            string dialog;

            // A cached result skips parsing. After the first call DialogExpression holds only the
            // condition, which would not match DIALOG_PATTERN again, and a cached false ends here
            // with null instead of the exception thrown the first time.
            if (value.MMetaReportField.DialogExpressionMatch != null && value.MMetaReportField.DialogExpressionMatch.HasValue)
            {
                if (!value.MMetaReportField.DialogExpressionMatch.Value)
                {
                    return null;
                }
            }
            else
            {
                Match match = DIALOG_PATTERN.Match(expression);

                // The flag is stored before the failure check, so an invalid expression throws
                // once and is silently ignored afterwards.
                value.MMetaReportField.DialogExpressionMatch = match.Success;
                if (!match.Success)
                {
                    throw new Exception("Field " + value.MMetaReportField.Name + " has an invalid dialog expression: " + expression);
                }

                value.MMetaReportField.DialogExpression = match.Groups[1].Value;
                value.MMetaReportField.Dialog = match.Groups[2].Value;
            }

            matchExpr = value.MMetaReportField.DialogExpression;
            dialog = value.MMetaReportField.Dialog;
            
            string FIELD_VALUE_IN_EXP = "F";
            // only the field in focus is put in the expression context
            Dictionary<string, MetaReportFieldBase> exprContext = new Dictionary<string, MetaReportFieldBase>();
            exprContext.Add(FIELD_VALUE_IN_EXP, value);
            MetaReportExpParser parser = new MetaReportExpParser(FIELD_VALUE_IN_EXP, matchExpr, exprContext);
            
            try
            {
                Evaluation em = new Evaluation(parser.IsMatching(), dialog);
                return em;
            }
            catch (Exception e)
            {
                throw new Exception(expression, e);
            }
        }

        /// <summary>
        /// When the condition holds, the info is filled from the dialog text and ConditionTrue is
        /// set; otherwise the new DialogExpInfo is returned as constructed.
        /// </summary>
        public static DialogExpInfo GetInfo(MetaReportFieldBase value, String expression)
        {
            DialogExpInfo deinfo = new DialogExpInfo();

            String dialogName = evaluate(value, expression);
            if (dialogName != null)
            {
                deinfo = getInfoFromDialog(dialogName);

                deinfo.ConditionTrue = true;
            }
           
            return deinfo;
        }

        /// <summary>
        /// Unlike GetInfo, this builds the dialog info whatever the condition's result.
        /// </summary>
        public static DialogExpInfo GetDialogInfo(String expression, MetaReportFieldBase value)
        {
            Evaluation e = evaluateExpr(value, expression);
            return getInfoFromDialog(e.DialogName);
        }

        /// <summary>
        /// Text that doesn't fit DIALOG_ACTION_PATTERN is used whole as DialogName. In both cases
        /// DialogUniqueName keeps the full text, which is the key DialogActiveOpen looks up.
        /// </summary>
        private static DialogExpInfo getInfoFromDialog(String dialog)
        {
            DialogExpInfo deinfo = new DialogExpInfo();
            Match mresult = DIALOG_ACTION_PATTERN.Match(dialog);
            if (mresult.Success)
            {
                try
                {
                    deinfo.DialogName = mresult.Groups[1].Value;
                    // Without an "n:" prefix the integer parameter is 0.
                    deinfo.DialogIntParameter = (!String.IsNullOrWhiteSpace(mresult.Groups[2].Value)) ? Int32.Parse(mresult.Groups[3].Value) : 0;
                    deinfo.DialogParameter = mresult.Groups[4].Value;

                }
                catch (FormatException e)
                {
                    throw new Exception(dialog, e);
                }
            }
            else
            {
                deinfo.DialogName = dialog;
            }
            deinfo.DialogUniqueName = dialog;

            return deinfo;
        }  
    }
}
