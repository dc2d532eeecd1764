using System.Linq;

namespace MOT.Managers
{
    /// <summary>
    /// Mimic the parameters from {LOVManager::GetLov}
    /// with an object
    /// </summary>
    public class LovParameters
    {
        /// <summary>
        /// Gets or sets the default first value.
        /// </summary>
        /// <value>The default first value.</value>
        public bool defaultFirstValue { get; set; }
        /// <summary>
        /// Gets or sets the default first text.
        /// </summary>
        /// <value>The default first text.</value>
        public string defaultFirstText { get; set; }
        /// <summary>
        /// Gets or sets the master value.
        /// </summary>
        /// <value>The master value.</value>
        public string masterValue { get; set; }
        /// <summary>
        /// Gets or sets the count.
        /// </summary>
        /// <value>The count.</value>
        public int count { get; set; }
        /// <summary>
        /// Gets or sets the sub lovs.
        /// </summary>
        /// <value>The sub lovs.</value>
        public bool subLovs { get; set; }
        /// <summary>
        /// Gets or sets the filter.
        /// </summary>
        /// <value>The filter.</value>
        public string filter { get; set; }
        /// <summary>
        /// Gets or sets the reg ex filter.
        /// </summary>
        /// <value>The reg ex filter.</value>
        public string regExfilter { get; set; }
        /// <summary>
        /// Gets or sets the search code.
        /// </summary>
        /// <value>The search code.</value>
        public bool searchCode { get; set; }
        /// <summary>
        /// Gets or sets the search text.
        /// </summary>
        /// <value>The search text.</value>
        public bool searchText { get; set; }
        /// <summary>
        /// Gets or sets the cached.
        /// </summary>
        /// <value>The cached.</value>
        public bool fromCache { get; set; }
        /// <summary>
        /// Gets or sets the on the root.
        /// </summary>
        /// <value>The on the root.</value>
        public bool onlyRoot { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="MOT.Managers.LovParameters" /> class.
        /// </summary>
        /// <param name="defaultFirstValue">If set to <c>true</c> default first value.</param>
        /// <param name="defaultFirstText">Default first text.</param>
        /// <param name="masterValue">Master value.</param>
        /// <param name="count">Count.</param>
        /// <param name="subLovs">If set to <c>true</c> sub lovs.</param>
        /// <param name="filter">Filter.</param>
        /// <param name="searchCode">If set to <c>true</c> search code.</param>
        /// <param name="searchText">If set to <c>true</c> search text.</param>
        /// <param name="onlyRoot">If set to <c>true</c> on the root.</param>
        /// <param name="fromCache">If set to <c>true</c> cached.</param>
        public LovParameters(bool defaultFirstValue = false, string defaultFirstText = null, string masterValue = null, int count = int.MaxValue, bool subLovs = true, string filter = null, bool searchCode = false, bool searchText = true, bool onlyRoot = true, bool fromCache = false, string regExfilter = null)
        {
            // By default there is no count limit (int.MaxValue), sub-lists and text search are on,
            // code search is off, only root entries are returned and the cache is bypassed.
            this.defaultFirstValue = defaultFirstValue;
            this.defaultFirstText = defaultFirstText;
            this.masterValue = masterValue;
            this.count = count;
            this.subLovs = subLovs;
            // The plain filter and the regex filter are passed to storage as separate arguments.
            // GetLov also shows the plain filter in its log line when a list is missing.
            this.filter = filter;
            this.searchCode = searchCode;
            this.searchText = searchText;
            this.onlyRoot = onlyRoot;
            // fromCache must be set explicitly for GetLov to read or fill its per-key cache. The
            // cache key ignores every other parameter here.
            this.fromCache = fromCache;
            this.regExfilter = regExfilter;
        }

    }
}
