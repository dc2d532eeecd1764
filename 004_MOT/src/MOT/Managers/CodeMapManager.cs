using System.Collections.Generic;
using MOT.Communication.Datatypes.Lov;
using MOT.Storage;

namespace MOT.Managers
{
	/// <summary>
    /// obeject manages local storage for CodeMap table
    /// </summary>
    public class CodeMapManager
    {
        private CodeMapStorage _Storage;

        public CodeMapStorage Storage { 
            get 
            {
                return this._Storage;
            }
                
        }

        public CodeMapManager()
        {
            this._Storage = new CodeMapStorage();
        }

		/// <summary>
        /// inizialize db
        /// </summary>
        public void Initialize()
        {
            this._Storage.Initialize();
        }

        /// <summary>
        /// Passes the filter straight to storage, without the blank leading entry that the other
        /// getters add.
        /// </summary>
        public List<CodeMapRow> GetFiltered(SearchFilter filter)
        {
            return this._Storage.GetFiltered(filter);
        }

		/// <summary>
		/// Gets the filtered list by custom filter fields or default filter fields.
		/// </summary>
		/// <returns>The default filtered list.</returns>
		public List<CodeMapRow> GetDefaultFiltered(bool distinct = true, string logicname = null, string field1 = null, string field2 = null, string field3 = null, string field4 = null) 
		{
			// Only the non-null field arguments are added as filter conditions. Passing an empty
			// string still filters on an empty value.
			var filter = new SearchFilter(logicname, distinct);
            if (field1 != null) filter.AddFilter("field1", field1);
            if (field2 != null) filter.AddFilter("field2", field2);
            if (field3 != null) filter.AddFilter("field3", field3);
            if (field4 != null) filter.AddFilter("field4", field4);
            return _Storage.GetFiltered(filter);
		}

		/// <summary>
        /// Gets the distinct param from the DB
        /// </summary>
        /// <param name="fieldName">Field name in CodeMap</param>
        public List<CodeMapEntry> GetDistinct(string fieldName, SearchFilter filter)
        {
            // A blank entry is put first so a picker can offer "no selection".
            var result = new List<CodeMapEntry> { new CodeMapEntry() };
            var lastDistinct = this._Storage.GetDistinct(fieldName, filter);
            // The blank entry is added only when storage returns two or more rows. With zero or
            // one row, or null, the storage result is returned unchanged, possibly null.
            if (lastDistinct != null && lastDistinct.Count > 1) result.AddRange(lastDistinct);
            else return lastDistinct;
            return result;
        }

		/// <summary>
        /// Gets the Lovs from the db
        /// </summary>
        /// <param name="filter">SearchFilter contains the list of parameters for filtering the CodeMap field</param>
        public List<CodeMapEntry> Get(SearchFilter filter)
        {
            var result = new List<CodeMapEntry> { new CodeMapEntry() };
            var lastLOV = this._Storage.GetLastLOV(filter);
            // Storage is queried a second time here, so the appended rows come from a fresh read
            // rather than from lastLOV.
            if (lastLOV != null && lastLOV.Count > 1) result.AddRange(this._Storage.GetLastLOV(filter));
            else return lastLOV;
            return result;
        }

		/// <summary>
        /// Gets the LOVs from the db and converts them as LOVEntry
        /// </summary>
        /// <param name="filter">SearchFilter contains the list of parameters for filtering the CodeMap field</param>
        public List<MLOVEntry> GetAsLOVEntry(SearchFilter filter)
        {
            // The blank entry with an empty Code is always first. A null filter returns only that
            // entry instead of querying storage.
            var result = new List<MLOVEntry> { new MLOVEntry() { Code = "" } };
            if (filter != null) result.AddRange(this._Storage.GetAsLOVEntry(filter));
            return result;
        }
    }
}
