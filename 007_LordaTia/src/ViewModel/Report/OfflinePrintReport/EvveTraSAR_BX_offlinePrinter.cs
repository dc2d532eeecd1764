/*
 * Fills a fixed HTML invoice template with values from a report and a service task and returns the
 * finished HTML text. BuildHtml makes three passes over a working copy of the template. First it
 * expands loop tags into repeated copies of their body, putting each copy's index in place of
 * 'seq'. Then it replaces variable tags with report entry values, and then function tags with
 * values from evaluateFunction. The find helpers cut quoted attribute values out of a tag's text,
 * PullEntryValue and countEntries query the report's entries, and evaluateFunction also reads the
 * task, the clock and application-wide LOV and user data. The loop pass has to run first, because
 * SEQUENCE and PAR values inside loop bodies become numbers only when the loops are expanded.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Net;
using MOT;
using MOT.Communication.Datatypes.Task;
using MOT.Communication.Datatypes.Report;
using EvveTra.Communication.Datatypes.Task;
using MOT.Communication.Datatypes.Lov;
using System.Globalization;


namespace LordaTia.ViewModel.Report.OfflinePrintReport
{
    // template tokens
    // loop opening tag                  <TMP_LOOP ...>
    // variable tag                      <TMP_VAR ...>
    // function tag                      <TMP_FUN FUNCTION=' ' />
    // loop closing tag                  </TMP_LOOP>

    public class EvveTraSAR_BX_offlinePrinter
    {
        #region tokens

        //all tokens include opening and closing tags
        // function tag sample : <TMP_FUN FUNCTION='JOB_NUMBER' PAR1='seq' />

        private const string TK_LOOPSTART = "<TMP_LOOP";
        /// <summary>
        /// Matched without its leading "&lt;", so BuildHtml finds the close tag one character after
        /// that "&lt;" and ends the loop body one character before it.
        /// </summary>
        private const string TK_LOOPSTOP = "/TMP_LOOP>";
        /// <summary>
        /// An opening loop tag containing this text takes its repeat count from evaluateFunction;
        /// any other loop tag counts report entries by CAT and FIELDNAME.
        /// </summary>
        private const string TK_LOOP_WITHFUNCTION = "FUNCTION=";

        private const string TK_VARSTART = "<TMP_VAR";
        private const string TK_VARSTOP = @">";

        private const string TK_FUNSTART = "<TMP_FUN";
        private const string TK_FUNSTOP = @">";

        /// <summary>
        /// Attribute names are matched together with the equals sign, and the value has to follow
        /// it directly in single quotes, as in CAT='SPARE_PART'.
        /// </summary>
        private const string TK_CAT = "CAT=";
        private const string TK_FIELD = "FIELDNAME=";
        private const string TK_SEQUENCE = "SEQUENCE=";

        private const string TK_FUNC = "FUNCTION=";
        /// <summary>
        /// Format pattern for numbered function parameters; findParams fills in 1, 2, 3 and so on
        /// to get PAR1=, PAR2= and the rest.
        /// </summary>
        private const string TK_FUNCPAR = "PAR{0}=";

        /// <summary>
        /// Function names that evaluateFunction recognises; a FUNCTION attribute value is compared
        /// to these exactly, letter case included.
        /// </summary>
        private const string FUNC_JOBNUMBER = "JOBNUMBER";
        private const string FUNC_REPORTTYPE = "REPORTTYPE";

        private const string FUNC_REPORTDATE = "REPORTDATE";

        private const string FUNC_CUSTOMERNUMBER = "TASK_CUSTOMERNUMBER";

        private const string FUNC_TASK_APPLIANCEMASTER_BRAND = "TASK_APPLIANCEMASTER_BRAND";

        private const string FUNC_TASK_ID = "TASK_ID";


        private const string FUNC_TASK_APPLIANCEMASTER_PRODFAMILY = "TASK_APPLIANCEMASTER_PRODFAMILY";
        private const string FUNC_ENGINEER = "ENGINEER";

        private const string FUNC_TASK_APPLIANCEMASTER_COMMERCIALCODE = "TASK_APPLIANCEMASTER_COMMERCIALCODE";

        private const string FUNC_TASK_APPLIANCEMASTER_POSITIONS = "TASK_APPLIANCEMASTER_POSITIONS";

        private const string FUNC_TASK_APPLIANCEMASTER_MASTERKEY12NC = "TASK_APPLIANCEMASTER_MASTERKEY12NC";

        private const string FUNC_TASK_APPLIANCEMASTER_PURCHASEDATE = "TASK_APPLIANCEMASTER_PURCHASEDATE";

        private const string FUNC_TASK_APPLIANCEMASTER_CONTRACTNR = "TASK_APPLIANCEMASTER_CONTRACTNR";

        /// <summary>
        /// The MAT_ and per-visit functions from here on take a row index from PAR1, normally the
        /// number a loop expansion put in place of 'seq'.
        /// </summary>
        private const string FUNC_MAT_DESCR = "MAT_DESCR";
        private const string FUNC_MAT_UNIT_PRICE = "MAT_UNIT_PRICE";
        /// <summary>
        /// This one reads the UNIT_PRICE entry, while MAT_UNIT_PRICE reads UNIT_PRICE_NO_DISCOUNT.
        /// </summary>
        private const string FUNC_MAT_UNIT_PRICE_WITH_DISCOUNT = "UNIT_PRICE_WITH_DISCOUNT";
        private const string FUNC_MAT_TOTPRICE = "MAT_TOTPRICE";
        private const string FUNC_COUNT_HISTORY = "COUNT_HISTORY";
        private const string FUNC_WORKSTART_DATE_ONLY = "WORKSTART_DATE_ONLY";
        private const string FUNC_SAR_REPAIR_CODE = "SAR_REPAIR_CODE";
        private const string FUNC_WORKSTART_TIME_ONLY = "WORKSTART_TIME_ONLY";
        private const string FUNC_WORKEND_TIME_ONLY= "WORKEND_TIME_ONLY";
        private const string FUNC_WT = "WT";
        private const string FUNC_USENAME = "USENAME";
        private const string FUNC_PAYMENTMETHOD = "PAYMENT_METHOD";

        #endregion

        #region methodMatter

        /// <summary>
        /// Each of the three while loops ends once its tag start text no longer occurs. Substituted
        /// values are HTML-encoded, which turns "&lt;" into "&amp;lt;", so a value cannot bring a
        /// new tag back into the text. Tags in other forms, such as the lowercase tmpl_if and
        /// tmpl_var in the template, match none of the case-sensitive searches and stay in the
        /// output as they are.
        /// </summary>
        public string BuildHtml(MReport report, MWCTaskSe wcSeTask)
        {
            // Strings are immutable, so every rewrite below builds a new string and the template
            // field keeps its text for the next call.
            string html = _templateHTML;

            // first process any loop statements
            while (html.Contains(TK_LOOPSTART))
            {
                // MUST start outer loops first as the inner loops are embedded

                int start = html.IndexOf(TK_LOOPSTART);
                // Index just past the first ">" after the tag name, so the opening tag's text ends
                // there; an attribute value must not contain ">" or the tag text would end early.
                int tokenstop = html.IndexOf(@">", start + TK_LOOPSTART.Length) + 1;

                // full open tempate token
                string tkFullStart = html.Substring(start, tokenstop - start);

                // find the close token - to the very end - ignore any other loops it will get done later
                int stop = html.IndexOf(TK_LOOPSTOP, tokenstop + TK_LOOPSTOP.Length);

                // template loop form
                string loop = html.Substring(tokenstop + 1, (stop) - 1 - (tokenstop + 1));

                // so reassemble
                string head = html.Substring(0, start);

                // replace loop inner components for count of iterations
                string replaced = "";

                // The tail starts just after the closing tag's ">", so head, expanded body and
                // tail together drop both loop tags. The body cut above starts on the second
                // character after the opening tag's ">", skipping the line break that follows it
                // in the template. It ends before the "<" of the first close tag found, searching
                // from TK_LOOPSTOP.Length characters after the opening tag.
                string tail = html.Substring(stop + TK_LOOPSTOP.Length); // select the rest 

                // Example: <TMP_LOOP CAT='SPARE_PART' FIELDNAME='MATERIALNR' > has no FUNCTION=
                // and takes the entry count branch, while <TMP_LOOP FUNCTION='COUNT_HISTORY' >
                // takes the function branch.
                if (tkFullStart.Contains(TK_LOOP_WITHFUNCTION) == false)
                {
                    // find element
                    string category = findCategory(tkFullStart);
                    string fieldname = findFieldname(tkFullStart);
                    // countEntries runs again on every test of the condition. It counts entries of
                    // that category and field name whatever their sequence, so three SPARE_PART
                    // MATERIALNR entries give three copies of the body. Zero entries give an empty
                    // replacement, which removes the loop and its body from the output.
                    for (int i = 0; i < countEntries(report, category, fieldname); i++)
                    {
                        // Only the quoted placeholder 'seq' is replaced, quotes included, so copy
                        // i carries SEQUENCE='i' and PAR1='i'. Row i looks up sequence i, so
                        // entries need the numbers 0 to count minus one for every row to find its
                        // values.
                        replaced += loop.Replace("'seq'", string.Format("'{0}'", i)) + "\n";
                    }
                    // rebuild, without loop stop tag
                    html = head + replaced + tail;
                }
                else
                {
                    // find element

                    string function = findFunctionName(tkFullStart);

                    // PAR values on a loop tag are passed on to the count function; the template's
                    // COUNT_HISTORY loop has none.
                    List<string> parameters = findParams(tkFullStart);

                    // The function result must be an integer in invariant format; for
                    // COUNT_HISTORY it is the number of task visits, so "2" gives two rows indexed
                    // 0 and 1. A name evaluateFunction does not know returns the text "function",
                    // which int.Parse cannot read.
                    int count = int.Parse(evaluateFunction(function, parameters, report, wcSeTask), CultureInfo.InvariantCulture);

                    for (int i =0; i < count; i++)
                    {
                        replaced += loop.Replace("'seq'", string.Format("'{0}'", i)) + "\n";
                    }

                    // rebuild, without loop stop tag
                    html = head + replaced + tail;
                }

            }

            // second process any var replacements
            while (html.Contains(TK_VARSTART))
            {
                // Always takes the first remaining variable tag; by now the loop pass has replaced
                // every 'seq', so SEQUENCE holds a number or null.
                int start = html.IndexOf(TK_VARSTART);
                int tokenstop = html.IndexOf(@">", start + TK_VARSTART.Length) + 1;

                // full open tempate token
                string tkFullStart = html.Substring(start, tokenstop - start);

                string category = findCategory(tkFullStart);
                string fieldname = findFieldname(tkFullStart);
                // SEQUENCE='null' selects entries stored without a sequence; a number selects that
                // row.
                int? sequence = findSequence(tkFullStart);

                // string.Replace substitutes every copy of this exact tag text at once, so each
                // repeated field, such as the INCL total that appears twice, is looked up only
                // once. A missing entry or a null value prints as two spaces, the default passed
                // here, instead of the empty string PullEntryValue uses otherwise.
                html = html.Replace(tkFullStart, WebUtility.HtmlEncode(PullEntryValue(report, category, fieldname, sequence, "  ")));

            }

            // then do function stuff 

            while (html.Contains(TK_FUNSTART))
            {
                // Function tags come after variables; the two passes are independent, since the
                // encoded values of one kind cannot form the other's tag.
                int start = html.IndexOf(TK_FUNSTART);
                int tokenstop = html.IndexOf(@">", start + TK_FUNSTART.Length) + 1;

                // full open tempate token
                string tkFullStart = html.Substring(start, tokenstop - start);

                string function = findFunctionName(tkFullStart);

                // Parameters come back as strings in PAR order; the functions that need a row
                // index parse the first one.
                List<string> parameters = findParams(tkFullStart);

                // As in the variable pass, identical tags share one evaluation, so the two
                // REPORTDATE tags print the same value. Rows made by a loop differ in their PAR1
                // value and are evaluated one by one.
                html = html.Replace(tkFullStart, WebUtility.HtmlEncode(evaluateFunction(function, parameters, report, wcSeTask)));
            }
            return html;
        }

        /// <summary>
        /// Compares the name with each known function in turn and returns on the first match; a
        /// name matching none yields the literal text "function", which then appears in the printed
        /// report. Functions that use a row index parse parameters[0] with the current culture, so
        /// they need at least one PAR attribute holding a plain integer.
        /// </summary>
        private string evaluateFunction(string function, List<string> parameters, MReport report, MWCTaskSe wcSeTask)
        {
            if (function == FUNC_JOBNUMBER)
            {
                return wcSeTask.ExternalId2;
            }
            if (function == FUNC_CUSTOMERNUMBER)
            {
                // A task without a customer gives an empty account number.
                return wcSeTask.Customer != null ? wcSeTask.Customer.CustNo : "";
            }
            if (function == FUNC_TASK_APPLIANCEMASTER_BRAND)
            {
                return wcSeTask.ApplianceBrand;
            }
            if (function == FUNC_TASK_APPLIANCEMASTER_PRODFAMILY)
            {
                return wcSeTask.ApplianceProductFamily;
            }
            if (function == FUNC_TASK_ID)
            {
                return wcSeTask.Id.ToString() ?? "";
            }
            if (function == FUNC_TASK_APPLIANCEMASTER_COMMERCIALCODE)
            {
                return wcSeTask.ApplianceCommercialCode;
            }
            if (function == FUNC_TASK_APPLIANCEMASTER_PURCHASEDATE)
            {
                // Dates print as two-digit day, two-digit month and four-digit year, separated by
                // dots.
                return wcSeTask.AppliancePurchaseDate.Value.ToString("dd.MM.yyyy");
            }
            if (function == FUNC_TASK_APPLIANCEMASTER_CONTRACTNR)
            {
                return wcSeTask.ContractData.ContractNumber;
            }
            if (function == FUNC_TASK_APPLIANCEMASTER_MASTERKEY12NC)
            {
                return wcSeTask.ApplianceModelNumber;
            }
            if (function == FUNC_REPORTDATE)
            {
                // Uses the local clock at the moment BuildHtml runs, not a date stored in the
                // report or task.
                return DateTime.Now.ToString("dd.MM.yyyy");
            }
            if (function == FUNC_TASK_APPLIANCEMASTER_POSITIONS)
            {
                // Joins the execution location's name and description with one space.
                return wcSeTask.ExecutionLocation.LocationName + " " + wcSeTask.ExecutionLocation.Description;
            }
            if (function == FUNC_REPORTTYPE)
            {
                // good example of data driven ui / report texts
                string reportTypeCode = PullEntryValue(report, "SAR_CAT", "REPORT_TYPE", default(int?));

                // Takes the coded value stored under SAR_CAT and REPORT_TYPE with no sequence and
                // looks it up in the REPORT_TYPE LOV list for this report's name; the first item
                // with an equal Code supplies the displayed Text.
                return MLApplication.MLInstance.LOVManager.GetLov(report.Name, "REPORT_TYPE").Where(x => x.Code == reportTypeCode).FirstOrDefault().Text;
            }
            if (function == FUNC_ENGINEER)
            {
                // Shows the user signed into the application when the report is built, not the
                // user recorded on a visit; USENAME gives the per-visit user.
                return MLApplication.MLInstance.ResourceModel.UserInfo.Username;
            }
            if (function == FUNC_MAT_DESCR)
            {
                int seq = int.Parse(parameters[0]);
                // Description of spare part row seq; a missing entry gives an empty string.
                return PullEntryValue(report, "SPARE_PART", "MATERIALDESC", seq);
            }
            if (function == FUNC_MAT_UNIT_PRICE)
            {
                int seq = int.Parse(parameters[0]);
                // Reads the undiscounted price field, unlike UNIT_PRICE_WITH_DISCOUNT and
                // MAT_TOTPRICE, which both use UNIT_PRICE.
                return PullEntryValue(report, "SPARE_PART", "UNIT_PRICE_NO_DISCOUNT", seq);
            }
            if (function == FUNC_MAT_UNIT_PRICE_WITH_DISCOUNT)
            {
                int seq = int.Parse(parameters[0]);
                return PullEntryValue(report, "SPARE_PART", "UNIT_PRICE", seq);
            }
            if (function == FUNC_MAT_TOTPRICE)
            {
                // A row total is the UNIT_PRICE entry times the QUANTITY entry, both parsed with
                // the invariant culture so a dot is the decimal separator. Example: UNIT_PRICE
                // "12.50" and QUANTITY "2" give 25.00, written as "25.00" because decimal
                // multiplication keeps the two decimal places.
                int seq = int.Parse(parameters[0]);
                string quantity = PullEntryValue(report, "SPARE_PART", "QUANTITY", seq);
                decimal uPrice = decimal.Parse(PullEntryValue(report, "SPARE_PART", "UNIT_PRICE", seq), System.Globalization.CultureInfo.InvariantCulture);
                decimal quant = decimal.Parse(quantity, System.Globalization.CultureInfo.InvariantCulture);
                return Convert.ToString(uPrice * quant, CultureInfo.InvariantCulture);
                
            }
            if (function == FUNC_COUNT_HISTORY)
            {
                // Returned as text; BuildHtml parses it as the repeat count of the visit loop, and
                // the visit functions then index TaskVisits from 0 to this count minus one.
                return Convert.ToString(wcSeTask.TaskVisits.Count, CultureInfo.InvariantCulture);
            }
            if (function == FUNC_WORKSTART_DATE_ONLY)
            {
                int seq = int.Parse(parameters[0]);
                // The row index picks the visit straight from TaskVisits in the list's own order.
                return wcSeTask.TaskVisits[seq].StartWork.Value.ToString("dd.MM.yyyy"); 
            }
            // Ignores PAR1 and reads the single REPAIR_CODE entry with no sequence in category
            // "-", so every visit row shows the same code.
            if (function == FUNC_SAR_REPAIR_CODE)
            {
                // good example of data driven ui / report texts                
                return PullEntryValue(report, "-", "REPAIR_CODE", default(int?));
            }
            if (function == FUNC_WORKSTART_TIME_ONLY)
            {
                int seq = int.Parse(parameters[0]);
                // Time of day in 24-hour form with seconds.
                return wcSeTask.TaskVisits[seq].StartWork.Value.ToString("HH:mm:ss");
            }
            if (function == FUNC_WORKEND_TIME_ONLY)
            {
                int seq = int.Parse(parameters[0]);
                MTaskVisit visit = wcSeTask.TaskVisits[seq];
                // A visit without an end time shows the current time as its end.
                if (visit.EndWork != null)
                {
                    return visit.EndWork.Value.ToString("HH:mm:ss");
                }
                else return DateTime.Now.ToString("HH:mm:ss");
            }
            if (function == FUNC_WT)
            {
                int seq = int.Parse(parameters[0]);
                MTaskVisit visit = wcSeTask.TaskVisits[seq];
                // Visit length in whole minutes, taking the current time as the end when none is
                // recorded; the int cast drops the fraction. Example: start 09:00:00 and end
                // 10:45:30 give 105.5 minutes, printed as 105. Without a start time the cell stays
                // empty.
                DateTime e = visit.EndWork ?? DateTime.Now;
                if (visit.StartWork != null)
                {
                    return Convert.ToString((int)(e - visit.StartWork.Value).TotalMinutes, CultureInfo.InvariantCulture);
                } 
                else return "";
            }
            if (function == FUNC_USENAME)
            {
                int seq = int.Parse(parameters[0]);
                // User name recorded on the visit itself, unlike ENGINEER.
                return wcSeTask.TaskVisits[seq].User;
            }
            if (function == FUNC_PAYMENTMETHOD)
            {
                // good example of data driven ui / report texts
                string paymentMethodCode = PullEntryValue(report, "CASH_BOOK_CAT", FUNC_PAYMENTMETHOD, default(int?));
                // Same LOV lookup as REPORTTYPE, here with the code from CASH_BOOK_CAT and the
                // PAYMENT_METHOD constant used both as field name and as LOV name.
                return MLApplication.MLInstance.LOVManager.GetLov(report.Name, FUNC_PAYMENTMETHOD).Where(x => x.Code == paymentMethodCode).FirstOrDefault().Text;
            }
            return ("function");
        }

        /// <summary>
        /// Returns the text between the single quotes after CAT=. The opening quote is searched
        /// from the attribute name, and the closing quote from one character past the equals sign,
        /// which skips the opening quote. Example: in CAT='BILL_ADDR', where points at B and next
        /// at the quote after R, giving BILL_ADDR. The attribute must be present in the tag.
        /// </summary>
        private string findCategory(string token)
        {
            int where = token.IndexOf(@"'", token.IndexOf(TK_CAT)) + 1;
            int next = token.IndexOf(@"'", (token.IndexOf(TK_CAT) + TK_CAT.Length) + 1);
            return token.Substring(where, next - where);
        }

        /// <summary>
        /// Same quote search as findCategory, applied to FIELDNAME=.
        /// </summary>
        private string findFieldname(string token)
        {
            int where = token.IndexOf(@"'", token.IndexOf(TK_FIELD)) + 1;
            int next = token.IndexOf(@"'", (token.IndexOf(TK_FIELD) + TK_FIELD.Length) + 1);
            return token.Substring(where, next - where);
        }

        /// <summary>
        /// Same quote search applied to SEQUENCE=. The text null in any letter case gives a null
        /// sequence; anything else is parsed as an integer with the current culture, so an
        /// unexpanded 'seq' cannot be read.
        /// </summary>
        private int? findSequence(string token)
        {
            int where = token.IndexOf(@"'", token.IndexOf(TK_SEQUENCE)) + 1;
            int next = token.IndexOf(@"'", (token.IndexOf(TK_SEQUENCE) + TK_SEQUENCE.Length) + 1);
            string seq = token.Substring(where, next - where);
            if (seq.ToUpper() == "NULL") return null;
            return int.Parse(seq);
        }

        /// <summary>
        /// Same quote search applied to FUNCTION=, used for both function-driven loop tags and
        /// function tags.
        /// </summary>
        private string findFunctionName(string token)
        {
            int where = token.IndexOf(@"'", token.IndexOf(TK_FUNC)) + 1;
            int next = token.IndexOf(@"'", (token.IndexOf(TK_FUNC) + TK_FUNC.Length) + 1);
            return token.Substring(where, next - where);
        }

        /// <summary>
        /// Collects PAR1, PAR2 and onwards in order and stops at the first missing number, so a tag
        /// with PAR1 and PAR3 but no PAR2 yields only the PAR1 value. A tag without parameters
        /// gives an empty list.
        /// </summary>
        private List<string> findParams(string token)
        {
            List<string> rl = new List<string>();
            int i = 1;
            string paramStr = string.Format(TK_FUNCPAR, i);
            while (token.Contains(paramStr))
            {
                int start = token.IndexOf(paramStr);
                // The opening quote is searched from the attribute name and the closing one from
                // one past its equals sign, as in the other find helpers.
                int where = token.IndexOf(@"'", start) + 1;
                int next = token.IndexOf(@"'", (start + paramStr.Length) + 1);
                rl.Add(token.Substring(where, next - where));
                ++i;
                paramStr = string.Format(TK_FUNCPAR, i);
            }
            return rl;
        }

        /// <summary>
        /// Returns the value of the first entry, in list order, whose category, field name and
        /// sequence all equal the arguments. A null sequence matches only entries stored with a
        /// null sequence, since nullable equality treats null as equal only to null. A missing
        /// entry or a null value returns defaultValueIfMissing, which is empty unless the caller
        /// passes another value.
        /// </summary>
        private string PullEntryValue(MReport r, string category, string fieldname, int? sequence, string defaultValueIfMissing = "")
        {
            MReportEntry entry = r.Entries.FirstOrDefault(re => re.Category == category && re.Fieldname == fieldname && re.Sequence == sequence);
            if (entry == null || entry.Fieldvalue == null) return defaultValueIfMissing;
            return entry.Fieldvalue;
        }

        /// <summary>
        /// Counts matching entries across all sequence numbers, null included. BuildHtml uses the
        /// count as the number of rows, so duplicate or skipped sequence numbers change how many
        /// rows print but not which sequences those rows read.
        /// </summary>
        private int countEntries(MReport r, string category, string fieldname)
        {
            return r.Entries.FindAll(re => re.Category == category && re.Fieldname == fieldname ).Count;
        }

        #endregion

        #region templatetext

        /// <summary>
        /// Report layout as a verbatim string, where doubled quotes are single double-quote
        /// characters in the HTML. Two loop bodies repeat rows: task visits, counted by a function,
        /// and spare parts, counted by entries; inside them 'seq' marks where each row's index
        /// goes. The lowercase tmpl_if and tmpl_var tags are not tokens BuildHtml handles and stay
        /// in the returned HTML.
        /// </summary>
        private string _templateHTML = @"
<html>
<head>
  <title>Brightline Report</title>
  <meta http-equiv=""Content-Type"" content=""text/html; charset=UTF-8""/>
  <style type=""text/css"">
    * {font-family:sans-serif}
    table {border-collapse:collapse}
  td {color:black; font-size:0.8em; text-align:left; vertical-align:top; padding-left:5px}
  *.label {font-weight:bold}
  *.value {font-weight:normal; font-family:courier}
  *.cost {font-weight:normal; text-align:right; font-family:courier}
  tr.shaded {background-color:#a0a0a0}
  </style>
  
</head>
  <br>
  <br>
  <br>
  <br>
  <table border=""0"">
    <colgroup>
      <col width=""50"">
      <col width=""800"">
      <col width=""20"">
    </colgroup>
    <tr>
    </tr>
    <tr>
      <td></td>
      <td>
        <table>
          <tr>
            <td><h1><TMP_FUN FUNCTION='REPORTTYPE'/></h1></td>
          </tr>          
          <table>
            <colgroup>
              <col width=""120"">
              <col width=""180"">
              <col width=""120"">
              <col width=""240"">
            </colgroup>
            <tr>
              <td class=""label"">Jobnr</td>
              <td class=""value""><TMP_FUN FUNCTION='JOBNUMBER'/></td>
              <td class=""label"">Faktuur datum</td>
              <td class=""value""><TMP_FUN FUNCTION='REPORTDATE'/></td>
            </tr>
            <tr>
              <td class=""label"">Account</td>
              <td class=""value""><TMP_FUN FUNCTION='TASK_CUSTOMERNUMBER'/></td>
              <td class=""label"">Pagina</td>
              <td class=""value"">1 / 1</td>
            </tr>
          </table>
          
          <p> </p>
          
          <table>
            <colgroup>
              <col width=""120"">
              <col width=""180"">
              <col width=""120"">
              <col width=""240"">
            </colgroup>
            <tr class=""shaded"">
              <td class=""label"" colspan=""2"">Klant Gegevens</td>
              <td class=""label"" colspan=""2"">Factuur Gegevens</td>
            </tr>
            <tr>
              <td class=""label"">Naam</td>
              <td class=""value""><TMP_VAR CAT='CUST_ADDR' FIELDNAME='FIRST_NAME' SEQUENCE='null'/> <TMP_VAR CAT='CUST_ADDR' FIELDNAME='LAST_NAME' SEQUENCE='null'/></td>
              <td class=""label"">Naam</td>
              <td class=""value""><TMP_VAR CAT='BILL_ADDR' FIELDNAME='FIRST_NAME' SEQUENCE='null'/> <TMP_VAR CAT='BILL_ADDR' FIELDNAME='LAST_NAME' SEQUENCE='null'/></td>
            </tr>
            <tr>
              <td class=""label"">Straat, Huisnr.</td>
              <td class=""value""><TMP_VAR CAT='CUST_ADDR' FIELDNAME='STREET' SEQUENCE='null'/> <TMP_VAR CAT='CUST_ADDR' FIELDNAME='HOUSENR' SEQUENCE='null'/></td>
              <td class=""label"">Straat, Huisnr.</td>
              <td class=""value""><TMP_VAR CAT='BILL_ADDR' FIELDNAME='STREET' SEQUENCE='null'/> <TMP_VAR CAT='BILL_ADDR' FIELDNAME='HOUSENR' SEQUENCE='null'/></td>
            </tr>
            <tr>
              <td class=""label"">Postcode, Plaats</td>
              <td class=""value""><TMP_VAR CAT='CUST_ADDR' FIELDNAME='ZIP' SEQUENCE='null'/> <TMP_VAR CAT='CUST_ADDR' FIELDNAME='CITY' SEQUENCE='null'/></td>
              <td class=""label"">Postcode, Plaats</td>
              <td class=""value""><TMP_VAR CAT='BILL_ADDR' FIELDNAME='ZIP' SEQUENCE='null'/> <TMP_VAR CAT='BILL_ADDR' FIELDNAME='CITY' SEQUENCE='null'/></td>
            </tr>
            <tr>
              <td class=""label"">Telefoonnr.</td>
              <td class=""value""><TMP_VAR CAT='CUST_ADDR' FIELDNAME='PHONE' SEQUENCE='null'/></td>
              <td class=""label"">Telefoonnr.</td>
              <td class=""value""><TMP_VAR CAT='BILL_ADDR' FIELDNAME='PHONE' SEQUENCE='null'/></td>
            </tr>
          </table>
          
          <p> </p>
          
          <table>
            <colgroup>
              <col width=""120"">
              <col width=""180"">
              <col width=""120"">
              <col width=""240"">
            </colgroup>
            <tr class=""shaded"">
              <td class=""label"" colspan=""2"">Apparaat Gegevens</td>
              <td class=""label"" colspan=""2"">Job Gegevens</td>
            </tr>
            <tr>
              <td class=""label"">Merk</td>
              <td class=""value""><TMP_FUN FUNCTION='TASK_APPLIANCEMASTER_BRAND'/></td>
              <td class=""label"">Faktuurnr</td>
              <td class=""value""><TMP_FUN FUNCTION='TASK_ID'/></td>
            </tr>
            <tr>
              <td class=""label"">Categorie</td>
              <td class=""value""><TMP_FUN FUNCTION='TASK_APPLIANCEMASTER_PRODFAMILY'/></td>              
              <td class=""label"">Technicus</td>
              <td class=""value""><TMP_FUN FUNCTION='ENGINEER'/></td>              
            </tr>
            <tr>
              <td class=""label"">Modeltype</td>
              <td class=""value""><TMP_FUN FUNCTION='TASK_APPLIANCEMASTER_COMMERCIALCODE'/></td>               
              <td class=""label"">Melding</td>
              <td class=""value""><TMP_FUN FUNCTION='TASK_APPLIANCEMASTER_POSITIONS'/></td>
            </tr>
            <tr>
              <td class=""label"">12nc</td>
              <td class=""value""><TMP_FUN FUNCTION='TASK_APPLIANCEMASTER_MASTERKEY12NC'/></td>
              <td class=""label"">Opdrachtdatum</td>
              <td class=""value""></td>
            </tr>
            <tr>
              <td class=""label"">Aankoopdatum</td>
              <td class=""value""><TMP_FUN FUNCTION='TASK_APPLIANCEMASTER_PURCHASEDATE'/></td>
              <td class=""label"">Bezoekdatum</td>
              <td class=""value""><TMP_FUN FUNCTION='REPORTDATE'/></td>
            </tr>
            <tr>
              <td class=""label"">Contract nr.</td>
              <td class=""value""><TMP_FUN FUNCTION='TASK_APPLIANCEMASTER_CONTRACTNR'/></td>
              <td class=""label"">Opdracht ref. Klant</td>
              <td class=""value""></td>
            </tr>
          </table>
          
          <p> </p>
          
          <table>
            <colgroup>
              <col width=""120"">
              <col width=""180"">
              <col width=""100"">
              <col width=""100"">
              <col width=""80"">
              <col width=""80"">
            </colgroup>
            <tr class=""shaded"">
              <td class=""label"">Bezoek datum</td>
              <td class=""label"">Werkzaamheid</td>
              <td class=""label"">Arbeidstijd van</td>
              <td class=""label"">Arbeidstijd tot</td>
              <td class=""label"">Totaal (min)</td>
              <td class=""label"">Naam</td>
            </tr>
            <TMP_LOOP FUNCTION='COUNT_HISTORY' >
            <tr>
              <td class=""value""><TMP_FUN FUNCTION='WORKSTART_DATE_ONLY' PAR1='seq' /></td>
              <td class=""value""><TMP_FUN FUNCTION='SAR_REPAIR_CODE' PAR1='seq' /></td>
              <td class=""value""><TMP_FUN FUNCTION='WORKSTART_TIME_ONLY' PAR1='seq' /></td>
              <td class=""value""><TMP_FUN FUNCTION='WORKEND_TIME_ONLY' PAR1='seq' /></td>
              <td class=""value""><TMP_FUN FUNCTION='WT' PAR1='seq' /></td>
              <td class=""value""><TMP_FUN FUNCTION='USENAME' PAR1='seq' /></td>
            </tr>
            </TMP_LOOP>
          </table>
          
          <p> </p>
          
          <table>
            <colgroup>
              <col width=""120"">
              <col width=""180"">
              <col width=""200"">
              <col width=""80"">
              <col width=""80"">
            </colgroup>
            <tr class=""shaded"">
              <td class=""label"">Aantal</td>
              <td class=""label"">Omschrijving</td>
              <td class=""label"">Artikel</td>
              <td class=""label"">Prijs Stk</td>
              <td class=""label"">Total</td>
            </tr>
            <TMP_LOOP CAT='SPARE_PART' FIELDNAME='MATERIALNR' >
            <tr>
              <td class=""value""><TMP_VAR CAT='SPARE_PART' FIELDNAME='QUANTITY' SEQUENCE='seq' /></td>
              <td class=""value""><TMP_FUN FUNCTION='MAT_DESCR' PAR1='seq' /></td>
              <td class=""value""><TMP_VAR CAT='SPARE_PART' FIELDNAME='MATERIALNR' SEQUENCE='seq' /></td>
              <td class=""value""><TMP_FUN FUNCTION='UNIT_PRICE_WITH_DISCOUNT' PAR1='seq' /></td>
              <td class=""value""><TMP_FUN FUNCTION='MAT_TOTPRICE' PAR1='seq' /></td>
            </tr>
            </TMP_LOOP>
          </table>
          
          <p> </p>
          
          <table>
            <colgroup>
              <col width=""500"">
            </colgroup>
            <tr>
              <td class=""label"">Werkrapport</td>
            </tr>
            <tr>
              <td class=""value""><TMP_VAR CAT='-' FIELDNAME='WORK_REPORT' SEQUENCE='null' /></td>
            </tr>
          </table>
          
          <p> </p>
                    
          <table>
            <colgroup>
              <col width=""180"">
              <col width=""120"">
              <col width=""60"">
              <col width=""180"">
              <col width=""120"">
            </colgroup>
            <tr>
              <td class=""label"">Totaal onderdelen</td>
              <td class=""cost""><TMP_VAR CAT='COSTS_CAT' FIELDNAME='MATERIALS_COST' SEQUENCE='null' /></td>
              <td></td>
              <td class=""label""><tmpl_if var=""PAGE8.ANYDISCOUNT"" type=""report"" default=""false"">Bruto bedrag</tmpl_if></td>
              <td class=""cost""><tmpl_if var=""PAGE8.ANYDISCOUNT"" type=""report"" default=""false""><TMP_VAR CAT='COSTS_CAT' FIELDNAME='BRUTTO' SEQUENCE='null' /></tmpl_if></td>
            </tr>
            <tr>
              <td class=""label"">Voorrijkosten</td>
              <td class=""cost"" ><TMP_VAR CAT='COSTS_CAT' FIELDNAME='TRAVEL_TOTAL_PRICE' SEQUENCE='null' /></td>
              <td></td>
              <td class=""label"" ><tmpl_if var=""PAGE8.ANYDISCOUNT"" type=""report"" default=""false"">Korting</tmpl_if></td>
              <td class=""cost"" ><tmpl_if var=""PAGE8.ANYDISCOUNT"" type=""report"" default=""false""><TMP_VAR CAT='COSTS_CAT' FIELDNAME='DISCOUNT' SEQUENCE='null' /></tmpl_if></td>
            </tr>
            <tr>
              <td class=""label"">Tarief werk</td>
              <td class=""cost""><TMP_VAR CAT='COSTS_CAT' FIELDNAME='WORK_TOTAL_PRICE' SEQUENCE='null' /></td>
              <td></td>
              <td class=""label"">Te betalen excl. BTW</td>
              <td class=""cost""><TMP_VAR CAT='COSTS_CAT' FIELDNAME='EXCL' SEQUENCE='null' /></td>
            </tr>
            <tr>
              <td class=""label"">Overige kosten</td>
              <td class=""cost""><TMP_VAR CAT='COSTS_CAT' FIELDNAME='ADDITIONAL_COST' SEQUENCE='null' /></td>
              <td></td>
              <td class=""label"">BTW 21.0%</td>
              <td class=""cost""><TMP_VAR CAT='COSTS_CAT' FIELDNAME='TAX' SEQUENCE='null' /></td>
            </tr>
            <tr>
              <td class=""label"">Bruto bedrag</td>
              <td class=""cost""><TMP_VAR CAT='COSTS_CAT' FIELDNAME='BRUTTO' SEQUENCE='null' /></td>
              <td></td>
              <td class=""label"">Te betalen incl. BTW</td>
              <td class=""cost""><TMP_VAR CAT='COSTS_CAT' FIELDNAME='INCL' SEQUENCE='null' /></td>
            </tr>
            <tr><td colspan=""5"">&nbsp; </td> </tr>
            <tr>
              <td style=""text-align:right;"" colspan=""5""><h2>Te betalen (<TMP_FUN FUNCTION='PAYMENT_METHOD' />):
              <TMP_VAR CAT='COSTS_CAT' FIELDNAME='INCL' SEQUENCE='null' /> &euro;</h2></td>
            </tr>
          </table>
          
          <p> </p>
          
          <table>
            <colgroup>
              <col width=""400"">
              <col width=""400"">
            </colgroup>
            <tr> <tmpl_var var=""null.SAR_INVOICE_TEXT"" type=""report"" /></tr>
            <tr height=""50"">            
            </tr>            
            <tr>
              <td>Handtekening klant + Naam klant in blokletters</td>
              <td>De arbeidskosten zijn inclusief de voorrijkosten</td>
            </tr>
            <tr>
              <td>Voor akkoord van het bedrag en de reparatievoorwaarden</td>
              <td>Alle bedragen in EUR</td>
            </tr>
          </table>
      </td>
      <td></td>
    </tr>
    <tr>
    </tr>
  </table>
  
</body>
</html>
";

        #endregion
    }
}
