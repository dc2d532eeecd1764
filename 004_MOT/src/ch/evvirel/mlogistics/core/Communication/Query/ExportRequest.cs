/*
 * Describes an export query that is sent as XML and turns the reply into an ExportResult. The
 * constructor creates empty, non-null column lists and replacement maps, a 900 timeout,
 * compression on and a dot decimal separator. Callers then fill in columns and options, and
 * executeSync runs the request synchronously through the inherited ExecuteIntern. Both Serialize
 * overloads produce the same ExportRequest element and fill it through SerializeContent.
 */
using MOT.Query;
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using System.Threading;

namespace ch.evvirel.mlogistics.core.Communication.Query
{
    public class ExportRequest : QueryRequest
    {
        public String CharsetName { get; set; }
        public String DecimalSeparator { get; set; }

        // columns to export
        public List<String> ColumnName { get; set; }
        public List<String> ColumnTitle { get; set; }

        /// <summary>
        /// (OPT) Column wh/ replacement pairs for LOV code replacement
        /// </summary>
        public Dictionary<String, String> LovCodeReplace { get; set; }
        /// <summary>
        /// (OPT) Column wh/ replacement pairs for LOV env code replacement
        /// </summary>
        public Dictionary<String, String> LovEnvCodeReplace { get; set; }

        /// <summary>
        /// (OPT) Date/time format strings for Date/time type columns
        /// </summary>
        public Dictionary<String, String> DateTimeFormatString { get; set; }

        /// <summary>
        /// Compress result. Only suggestion, server might be configured to compress or not.
        /// </summary>
        public Boolean Compress { get; set; }

        public ExportRequest()
        {
            // Collections start empty rather than null, so SerializeContent writes their container
            // elements even when nothing was added.
            this.ColumnName = new List<String>();
            this.ColumnTitle = new List<String>();
            this.LovCodeReplace = new Dictionary<string, string>();
            this.LovEnvCodeReplace = new Dictionary<string, string>();
            this.DateTimeFormatString = new Dictionary<String, String>();

            this.Timeout = 900; // 15 min timeout for EXPORT
            this.Compress = true;
            this.DecimalSeparator = ".";
        }

        protected override IQueryResult QueryResultBuilder(String resultXML)
        {
            // Wraps the reply XML in an ExportResult, which is the type executeSync casts its
            // result to.
            return new ExportResult(this, resultXML);
        }


        public ExportResult executeSync(CancellationToken? ct = null)
        {
            // The as cast yields null rather than throwing if ExecuteIntern returns anything other
            // than an ExportResult.
            return (this.ExecuteIntern(sync: true, ct: ct)) as ExportResult;
        }

        public override string Serialize()
        {
            // Builds a standalone document and returns its text, whereas the XElement overload
            // below appends the same request element to a caller's parent element.
            XDocument doc = new XDocument(new XDeclaration("1.0", "utf-8", "yes"));

            // The empty xmlns places the element in no namespace. The class attribute carries a
            // fixed dotted type name, and namedQuery is always true; both overloads set these
            // identically.
            XElement requestEl = new XElement("ExportRequest",
                                       new XAttribute("xmlns", ""),
                                       new XAttribute("class", "ch.evvirel.mlogistics.dao.query.ExportRequest")
                                     );
            requestEl.SetAttributeValue("namedQuery", "true");
            doc.Add(requestEl);

            this.SerializeContent(requestEl);

            return doc.ToString();
        }

        public override void Serialize(XElement element)
        {
            XElement requestEl = new XElement("ExportRequest",
                                       new XAttribute("xmlns", ""),
                                       new XAttribute("class", "ch.evvirel.mlogistics.dao.query.ExportRequest")
                                     );
            requestEl.SetAttributeValue("namedQuery", "true");
            element.Add(requestEl);

            this.SerializeContent(requestEl);
        }

        public override void SerializeContent(XElement entity)
        {

            // Base content comes first, then the export-specific elements in a fixed order.
            base.SerializeContent(entity);
            
            // A null or empty separator omits the element rather than sending an empty value, and
            // the same holds for charsetName.
            if (!String.IsNullOrEmpty(this.DecimalSeparator))
            {
                entity.Add(new XElement("decimalSeparator", this.DecimalSeparator));
            }

            if (!String.IsNullOrEmpty(this.CharsetName))
            {
                entity.Add(new XElement("charsetName", this.CharsetName));
            }

            // A null list omits the columnName element entirely, while an empty list still writes
            // an empty columnName element.
            if (this.ColumnName != null)
            {
                XElement colNameEl = new XElement("columnName");
                entity.Add(colNameEl);
                foreach(string colName in this.ColumnName)
                {
                    // Column names are upper-cased with the current culture, for example orderId
                    // becomes ORDERID, while titles and map keys below keep their case.
                    colNameEl.Add(new XElement("item", colName.ToUpper()));
                }
            }

            if (this.ColumnTitle != null)
            {
                XElement colTitleEl = new XElement("columnTitle");
                entity.Add(colTitleEl);
                foreach (string colTitle in this.ColumnTitle)
                {
                    colTitleEl.Add(new XElement("item", colTitle));
                }
            }

            // Each map entry becomes one child element with the column in a colName attribute and
            // the replacement as its text. For example, key STATUS with value X gives a
            // lovCodeReplace element with colName STATUS and text X. Entries follow the
            // dictionary's enumeration order.
            if (this.LovCodeReplace != null)
            {
                XElement lovCodeReplacementsEl = new XElement("lovCodeReplacements");
                entity.Add(lovCodeReplacementsEl);

                foreach (String colName in this.LovCodeReplace.Keys)
                {
                    lovCodeReplacementsEl.Add(new XElement("lovCodeReplace",
                                                             new XAttribute("colName", colName),
                                                             this.LovCodeReplace[colName]
                                                             ));
                }
            }
            // Same layout as the LOV code map, under lovEnvCodeReplacements with lovEnvCodeReplace
            // children.
            if (this.LovEnvCodeReplace != null)
            {
                XElement lovCodeReplacementsEl = new XElement("lovEnvCodeReplacements");
                entity.Add(lovCodeReplacementsEl);

                foreach (String colName in this.LovEnvCodeReplace.Keys)
                {
                    lovCodeReplacementsEl.Add(new XElement("lovEnvCodeReplace",
                                                             new XAttribute("colName", colName),
                                                             this.LovEnvCodeReplace[colName]
                                                             ));
                }
            }
            
            // Same per-column layout again, under dateTimeFormatStrings.
            if(this.DateTimeFormatString != null)
            {
                XElement columnFormatEl = new XElement("dateTimeFormatStrings");
                entity.Add(columnFormatEl);

                foreach(String colName in this.DateTimeFormatString.Keys)
                {
                    columnFormatEl.Add(new XElement("dateTimeFormatString",
                                                             new XAttribute("colName", colName),
                                                             this.DateTimeFormatString[colName]
                                                             ));
                }
            }
        }

        /// <summary>
        /// Empty overrides, so finishing an export, successfully or not, triggers no notification
        /// from this class.
        /// </summary>
        public override void notifyOk(IQueryResult result)
        {
        }

        public override void notifyError(IQueryResult result)
        {
        }

    }
}
