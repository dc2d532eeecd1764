/*
 * Keeps list-of-values data in a separate database file attached under the name lovdb. Groups are
 * keyed by mastertype and grouptype; entries belong to a group through group_id and may point to a
 * parent entry through father_id, which forms trees. Bulk insert and delete methods fill the
 * tables, and the query methods count entries, look up single entries or their parents, and
 * search. Find loads matching top-level entries and then walks the trees one level per query.
 * GetMaxHash reports the highest group hash, or -1.
 */
using MOT.Communication.Datatypes.Lov;
using MOT.DB;
using MOT.Sql.lov;
using EvviRel.AppBase;
using EvviRel.AppBase.Db;
using EvviRel.AppBase.Log;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using MOT.Sql.lov;
using static MOT.MLApplication;

namespace MOT.Storage {
    public class LovStorage {
        /// <summary>
        /// Each new instance re-runs the attach and table setup.
        /// </summary>
        public LovStorage() {
            this.Initialize();
        }

        public void Initialize() {
            var mldb = MLInstance.DB;

            try {
                // Attach failures are only logged; table creation below still runs.
                mldb.DatabasePool.AttachOrCleanup("lovdb", MApplication.Instance.Platform.GetDatabasePath("lovdb.database"));
            } catch(Exception e) {
                Logger.error(e);
            }

            InitializeDbTable();
        }

        private void InitializeDbTable() {
            var mldb = MLInstance.DB;
            try{
                // Drops tables of the same names in the main schema; any error here is swallowed.
                MLInstance.DB.DropTable("MAIN.tbloventry");
                MLInstance.DB.DropTable("MAIN.tblovgroup");
            } catch(Exception ){}
            // Each entry belongs to a group via group_id and may point to a parent entry via
            // father_id; Find follows these links to build its trees.
            string newTable =  @"CREATE TABLE lovdb.tbloventry
                    (id INTEGER PRIMARY KEY,
                     group_id INTEGER NOT NULL,
                     text VARCHAR(32),
                     text_it VARCHAR(32),
                     text_en VARCHAR(32),
                     text_fr VARCHAR(32),
                     text_de VARCHAR(32),
                     code VARCHAR(32) NOT NULL,
                     additionalinfo VARCHAR(64),
                     restrictioncode INTEGER,
                     root_id INTEGER,
                     father_id INTEGER,
                     showsequence INTEGER)";
            mldb.CreateTable("lovdb.tbloventry", newTable, 21);
             newTable = @"CREATE TABLE lovdb.tblovgroup
                        (id INTEGER PRIMARY KEY,
                         mastertype VARCHAR(64) NOT NULL,
                         grouptype VARCHAR(64) NOT NULL,
                         hash INTEGER NOT NULL)";
            mldb.CreateTable("lovdb.tblovgroup", newTable, 21);
        }

        /// <summary>
        /// Doubles single quotes so a value fits inside a quoted SQL literal; a null value stays
        /// null and interpolates as an empty literal.
        /// </summary>
        private static string EscapeSql(string value) {
            return value?.Replace("'", "''");
        }

        /// <summary>
        /// Counts the entries of the group given by masterType and groupType, optionally narrowed
        /// by a REGEXP on code and by a parent entry. Returns 0 when the cursor is null or yields
        /// no row.
        /// </summary>
        public int GetLovEntryCount(string masterType, string groupType, string mastervalue = null, string codeRegex = null) {
            var mldb = MLInstance.DB;
            MOT.Communication.Datatypes.Lov.MLOVEntry masterEntry = null;
            if (!string.IsNullOrEmpty(mastervalue)) {
                // Finds the parent entry by its code in the group whose grouptype equals
                // masterType, with any mastertype.
                masterEntry = this.FindSingleEntry(null, masterType, mastervalue);
            }
            // do not convert group to upper caseas inventory release need lowercase group
            var query = $@"SELECT count(*)
                                      FROM lovdb.tblovgroup lg, lovdb.tbloventry le
                                      WHERE le.group_id = lg.id
                                        AND lg.mastertype='{EscapeSql(masterType)}'
                                        AND lg.grouptype='{EscapeSql(groupType)}'";
            if (codeRegex != null) {
                query += " AND le.code REGEXP '" + EscapeSql(codeRegex) + "'";
            }
            // If mastervalue was given but matched no entry, no parent filter is added and the
            // whole group is counted.
            if (masterEntry != null) {
                query += $" AND le.father_id=" + masterEntry.Id.ToString();
            }
            using (IMCursor cursor = mldb.ExecuteQuery(query)) {
                if (cursor != null) while (cursor.Next()) {
                    return cursor.GetInt(0);
                }
            }
            return 0;
        }

        /// <summary>
        /// Looks up one entry by code and grouptype; the mastertype condition is added only when
        /// masterType is non-empty. Returns null when ExecuteQuerySingle finds nothing.
        /// </summary>
        public MLOVEntry FindSingleEntry(string masterType, string groupType, string codeValue) {
            var mldb = MLInstance.DB;

            string query = $@"SELECT le.*
                                      FROM lovdb.tblovgroup lg, lovdb.tbloventry le
                                      WHERE le.group_id = lg.id
                                        AND le.code='{EscapeSql(codeValue)}'
                                        AND lg.grouptype='{EscapeSql(groupType)}'";
            if (!string.IsNullOrEmpty(masterType)) {
                // do not convert group to upper caseas inventory release need lowercase group
                query += $" AND lg.mastertype = '{EscapeSql(masterType)}'";
            }

            var dbEntry = mldb.ExecuteQuerySingle<DbLovEntry>(query);
            if (dbEntry == null) {
                return null;
            }

            return this.ToMLOVEntry(dbEntry);
        }

        /// <summary>
        /// Returns the parent of the entry with this code in group (masterType, groupType). The
        /// parent must sit in a group whose grouptype equals the child's masterType: for a child
        /// group with mastertype A and grouptype B, the parent is searched in a group with
        /// grouptype A. Returns null for an empty masterType or when no parent exists.
        /// </summary>
        public MLOVEntry FindMasterEntry(string masterType, string groupType, string codeValue)
        {
            if (string.IsNullOrEmpty(masterType))
                return null;

            var mldb = MLInstance.DB;
            // do not convert group to upper caseas inventory release need lowercase group
            string query = $@"SELECT le_master.*
                                      FROM  lovdb.tblovgroup lg, 
                                            lovdb.tbloventry le, 
                                            lovdb.tblovgroup lg_master, 
                                            lovdb.tbloventry le_master
                                      WHERE le.group_id = lg.id
                                        AND lg.mastertype='{EscapeSql(masterType)}'
                                        AND lg.grouptype='{EscapeSql(groupType)}'
                                        AND le.code='{EscapeSql(codeValue)}'
                                        AND le_master.group_id = lg_master.id
                                        AND lg_master.grouptype='{EscapeSql(masterType)}'
                                        AND le_master.id = le.father_id";
            var dbEntry = mldb.ExecuteQuerySingle<DbLovEntry>(query);
            if (dbEntry == null)
                return null;

            return this.ToMLOVEntry(dbEntry);
        }
        public MLOVEntry FindMasterEntry(int lovEntryId)
        {
            var mldb = MLInstance.DB;
            // An entry whose father_id is null joins no row here, so the method returns null for
            // root entries as well as for unknown ids.
            string query = $@"SELECT le_master.*
                                      FROM  lovdb.tbloventry le, 
                                            lovdb.tbloventry le_master
                                      WHERE le.id='{lovEntryId}'
                                        AND le_master.id = le.father_id";
            var dbEntry = mldb.ExecuteQuerySingle<DbLovEntry>(query);
            if (dbEntry == null)
                return null;

            return this.ToMLOVEntry(dbEntry);
        }
        // sucht in all listen
        public List<MLOVEntry> Find(string masterType, string groupType, string masterValue, int count = 200, bool subLovs = true, string filter = null, bool searchCode = false, bool searchText = true, bool onlyRoot = true, string regExFilter = null) {

            // The filter is upper-cased, and each non-ASCII character is replaced by an
            // underscore, which in LIKE matches any single character; then quotes are doubled.
            if (!string.IsNullOrEmpty(filter)) {
                filter = System.Text.RegularExpressions.Regex.Replace(filter.ToUpperInvariant(), @"[^\u0000-\u007F]", "_");
                filter = filter.Replace("'", "''"); // hack sql-injection sichere version erhalten um sich unnoetige arbeit zu sparen
            }
            if (!string.IsNullOrEmpty(regExFilter)) {
                regExFilter = regExFilter.Replace("'", "''"); // hack sql-injection sichere version erhalten um sich unnoetige arbeit zu sparen
            }

            MOT.Communication.Datatypes.Lov.MLOVEntry masterEntry = null;
            // masterValue is looked up as a code in the group whose grouptype is masterType; its
            // id later limits results to that entry's children.
            if (masterValue != null) {
                masterEntry = this.FindSingleEntry(null, masterType, masterValue);
            }

            var mldb = MLInstance.DB;
            // do not convert group to upper caseas inventory release need lowercase group
            string query = $@"SELECT le.*
                                      FROM tblovgroup lg, tbloventry le
                                      WHERE le.group_id = lg.id
                                        AND lg.mastertype {(masterType == null ? " is null" : " = '" + EscapeSql(masterType) + "' ")}
                                        AND lg.grouptype='{EscapeSql(groupType)}'";
            // If masterValue was given but not found, the query falls back to the onlyRoot rule.
            if (masterEntry != null) {
                query += $" AND le.father_id={masterEntry.Id}";
            } else {
                if (onlyRoot) {
                    query += $" AND le.father_id is null";
                }
            }
            if (!string.IsNullOrEmpty(filter)) {
                // The clause is seeded with 0=1 so every condition can be added with OR; with a
                // filter but neither searchCode nor searchText the clause matches nothing.
                query += $" AND ( 0=1 ";
                if (searchCode) {
                    query += $@" OR upper(le.code) like '%{filter}%'";
                }
                if (searchText) {
                    // Text search needs every whitespace-separated word: filter "RED  WINE" gives
                    // parts RED and WINE, and both must occur in upper(le.text).
                    var filterParts = (from x in new Regex(@"\s+").Split(filter) where !string.IsNullOrEmpty(x) select x);
                    query += $@" OR ( 1=1 ";
                    foreach (var part in filterParts) {
                        query += $@" AND upper(le.text) like '%{part}%'";
                    }
                    query += $@") ";
                }
                query += $@") ";
            }
            // regExFilter is used as given, not upper-cased, and is ORed over code and text in the
            // same way as the plain filter.
            if (!string.IsNullOrEmpty(regExFilter)) {
                query += $" AND ( 0=1 ";
                if (searchCode) {
                    query += $@" OR le.code REGEXP '" + regExFilter + "'";
                }
                if (searchText) {
                    query += $@" OR le.text REGEXP '" + regExFilter + "'";
                }
                query += $@") ";
            }
            query += $@" ORDER BY showsequence , le.text";

            // Only these top-level rows are returned; sub-entries are reached through their
            // SubLOVList.
            var masterEntries = mldb.ExecuteQuery<DbLovEntry>(query, count, 0).Select(ToMLOVEntry).ToList();

            // entries holds the current tree level keyed by id; each pass queries the children of
            // all ids in it at once.
            var entries = masterEntries.ToDictionary(entry => entry.Id);
            // The loop ends when a level yields no children or when subLovs is false; the same
            // count is passed with every child query.
            while (subLovs && entries.Any()) {
                query = $@"SELECT le.*
                                  FROM lovdb.tbloventry le
                                  WHERE le.father_id in ({string.Join(",", entries.Select(e => e.Key))}) 
                                  ORDER BY showsequence, le.text";

                var fathers= entries;
                var childs = mldb.ExecuteQuery<DbLovEntry>(query, count, 0).ToArray();
                entries= new Dictionary<int, MLOVEntry>();

                foreach (var entry in childs) {
                    MLOVEntry father;
                    // FatherId is non-null here because the query selects by father_id; a child
                    // whose father is not in the current level is logged and skipped.
                    if (!fathers.TryGetValue(entry.FatherId.Value, out father)) {
                        Logger.warn("father {0} for loventry {1} not found", entry.FatherId, entry.Id);
                        continue;
                    }

                    var mlEntry = ToMLOVEntry(entry);
                    // Attaching to the father's list mutates objects already in masterEntries,
                    // building the returned tree in place.
                    father.SubLOVList.Add(mlEntry);
                    entries.Add(mlEntry.Id, mlEntry);
                }
            }

            return masterEntries;
        }

        /// <summary>
        /// Copies a row into the transfer type; a null RestrictionCode becomes 0 and SubLOVList
        /// starts empty so Find can append children. GroupId and FatherId are not carried over.
        /// </summary>
        protected MLOVEntry ToMLOVEntry(DbLovEntry entry) {
            return new MLOVEntry {
                Id = entry.Id,
                Code = entry.Code,
                Text = entry.Text,
                Text_it = entry.Text_it,
                Text_en = entry.Text_en,
                Text_fr = entry.Text_fr,
                Text_de = entry.Text_de,
                Additionalinfo = entry.AdditionalInfo,
                Restrictioncode = entry.RestrictionCode.GetValueOrDefault(),
                ShowSequence = entry.ShowSequence,
                SubLOVList = new List<MLOVEntry>()
            };
        }

        /// <summary>
        /// Returns the highest group hash, or -1 when the query yields no row or throws.
        /// </summary>
        public int GetMaxHash() {
            var mldb = MLInstance.DB;
            try {
                using (var cursor = mldb.ExecuteQuery("SELECT MAX(hash) AS hash FROM tblovgroup")) {
                    if (cursor.Next()) {
                        return cursor.GetInt("hash");
                    }
                }
            } catch(Exception){}
            return - 1;
        }

        /// <summary>
        /// Entries of the groups are deleted before the groups themselves; the database is given by
        /// the caller rather than taken from MLInstance.
        /// </summary>
        public void Delete(MLDatabase mldb, List<QrLovGroup> lovGroups) {
            var ids = string.Join(",", lovGroups.Select(x => x.Id));
            mldb.ExecSql(string.Format("DELETE FROM tbloventry WHERE group_id in ({0})", ids));
            mldb.ExecSql(string.Format("DELETE FROM tblovgroup WHERE id in ({0})", ids));
        }

        /// <summary>
        /// Maps each group to its table row type and bulk-inserts them without progress reporting.
        /// </summary>
        public void InsertGroups(MLDatabase mldb, IEnumerable<QrLovGroup> lovGroups) {
            mldb.CreateBulk(lovGroups.Select(CreateGroup), null);
        }

        /// <summary>
        /// Maps each entry to its table row type and bulk-inserts them, forwarding the optional
        /// progress callback.
        /// </summary>
        public void InsertEntries(MLDatabase mldb, IEnumerable<QrLovEntry> lovEntries, ProgressDelegate progressDelegate = null) {
            mldb.CreateBulk(lovEntries.Select(CreateLovEntry),progressDelegate);
        }

        private DbLovGroup CreateGroup(QrLovGroup g) {
            return new DbLovGroup { Id = g.Id, MasterType = g.MasterType, GroupType = g.GroupType, Hash = g.Hash };
        }

        /// <summary>
        /// Only the base text column is filled; the per-language text columns are not set from the
        /// source entry.
        /// </summary>
        private DbLovEntry CreateLovEntry(MOT.Sql.lov.QrLovEntry e) {
            return new DbLovEntry {
                Id = e.Id,
                GroupId = e.GroupId,
                FatherId = e.FatherId,
                Code = e.Code,
                Text = e.Text,
                AdditionalInfo = e.AdditionalInfo,
                RestrictionCode = e.RestrictionCode,
                ShowSequence = e.ShowSequence
            };
        }
    }

    /// <summary>
    /// Row type of the group table; Id values come from the source data.
    /// </summary>
    [TableName("lovdb.tblovgroup")]
    [AutoIncrementalId(false)]
    public class DbLovGroup {
        public int Id { get; set; }

        /// <summary>
        /// MasterType and GroupType form the composite index LovGroup_Key, matching the pair that
        /// the lookups filter on.
        /// </summary>
        [Indexed(Name = "LovGroup_Key", Order = 1)]
        public string MasterType { get; set; }

        [Indexed(Name = "LovGroup_Key", Order = 2)]
        public string GroupType { get; set; }

        public long Hash { get; set; }
    }

    /// <summary>
    /// Row type of the entry table; father_id and group_id are indexed for the parent and group
    /// joins.
    /// </summary>
    [TableName("lovdb.tbloventry")]
    [AutoIncrementalId(false)]
    public class DbLovEntry {
        public int Id { get; set; }

        public string Text { get; set; }

        public string Text_it { get; set; }

        public string Text_en { get; set; }

        public string Text_fr { get; set; }

        public string Text_de { get; set; }

        public string Code { get; set; }

        public string AdditionalInfo { get; set; }

        public int? RestrictionCode { get; set; }

        [Column("father_id"), Indexed(Name = "LovEntry_FatherId")]
        public int? FatherId { get; set; }

        [Column("group_id"), Indexed(Name = "LovEntry_GroupId")]
        public int? GroupId { get; set; }

        public int ShowSequence { get; set; }
    }
}
