/*
 * Builds SELECT and WHERE text for queries on the code map table from a logic name and a set of
 * column filters keyed by column name. GetWhereClause joins all conditions with and, and
 * GetSelectClause adds every filtered column to caption and codevalue. GetSQL combines both
 * against codemapdb.tbcodemap, ordered by showSequence and then caption.
 */
using System.Collections.Generic;

namespace MOT.Storage
{
    public class   SearchFilter
    {

        private bool _distinct;

        public string LogicName { get; set; }

        
        class FilterItem
        {
            public string Name { get; set; }

            public bool MatchOnNull { get; set; }

            public string Value { get; set; }

            public FilterItem(string name, string value, bool matchOnNull)
            {
                Name = name;
                Value = value;
                MatchOnNull = matchOnNull;
            }
            public string GetSqlWhereCondition()
            {
                string sql = "";

                // A value of "null" in any letter case tests for SQL NULL instead of matching the
                // text; Value must not be null, since ToLower is called on it.
                if (Value.ToLower() == "null")
                {
                    sql += $"{Name} is null";
                }
                else
                {
                    // Quotes are doubled, so field1 with the value O'Neil and MatchOnNull set
                    // gives (field1 = 'O''Neil' or field1 is null ).
                    sql +=$"{Name} = '{Value.Replace("'", "''")}'";

                    if (MatchOnNull)
                    {
                        sql = $"({sql} or {Name} is null )";
                    }
                }


                return sql;
            }
        }


        
        private Dictionary<string, FilterItem> filters = new Dictionary<string, FilterItem>();
        public SearchFilter(string logicName, bool distinct)
        {
            LogicName = logicName;
            _distinct = distinct;
        }

        /// <summary>
        /// Adds the filter, or replaces the one with the same name, so the last value given for a
        /// column wins.
        /// </summary>
        public void AddFilter(string name, string value, bool matchOnNull = false)
        {
            if (!filters.TryGetValue(name, out _))
                filters.Add(name, new FilterItem(name, value, matchOnNull));
            else
                filters[name] = new FilterItem(name, value, matchOnNull);
        }
        
        public void RemoveFilter(string name)
        {
            filters.Remove(name);
        }

        public void  Clear()
        {
            filters.Clear();
        }


        public string GetSQL()
        {
            var sql = $@"SELECT  {GetSelectClause()}
                      FROM codemapdb.tbcodemap e {GetWhereClause()} order by showSequence, caption ";
            return sql;
        }
        public string GetWhereClause()
        {
            // The always-true start lets each condition be appended with " and "; LogicName X plus
            // a field1 = A filter gives where 1 = 1  and logicname='X' and field1 = 'A'.
            var where = "where 1 = 1 ";

            if (!string.IsNullOrEmpty(LogicName))
            {
                where = where + " and logicname='" + LogicName.Replace("'", "''") + "'";
            }

            foreach (var ff in filters.Keys)
            {
                where = where + " and " + getFieldFilter(ff);
            }
            return where;
        }
        public string GetSelectClause()
        {
            // With distinct set and a field1 filter, this yields distinct
            // caption,codevalue,field1.
            var select = (_distinct) ? "distinct " : " ";
            select += "caption,codevalue";


            foreach (var ff in filters.Keys)
            {
                select = select + "," + ff;
            }

            return select;
        }

        private string getFieldFilter(string fieldName)
        {
            var f = filters[fieldName];
            
            if (f == null)
                return "";

            return f .GetSqlWhereCondition();
        }

    }
}
