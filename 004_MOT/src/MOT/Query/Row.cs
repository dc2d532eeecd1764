/*
 * Holds one result row as a column-name-to-value dictionary; the indexer returns null for unknown
 * names rather than throwing, and its setter adds or overwrites.
 */
using System;
using System.Collections.Generic;

namespace MOT.Query
{
    public class Row
    {
        public Dictionary<String, object> Data = new Dictionary<string, object>();

        public Row()
        {
        }

        /// <summary>
        /// Dictionary.Add throws if two columns share a name.
        /// </summary>
        public Row(IEnumerable<MetaData> metaData)
        {
            foreach (MetaData metaField in metaData)
            {
                Data.Add(metaField.Name, null);
            }
        }

        public object this[string index]
        {
            get
            {
                if (Data.ContainsKey(index))
                    return Data[index];

                return null;
            }
            set
            {
                Data[index] = value;
            }

        }
    }
}
