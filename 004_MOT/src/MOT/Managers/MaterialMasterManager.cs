/*
 * Searches, looks up and caches material master records, either in the local database or through a
 * remote server query. Every search flows through GetMaterialsAsync: Applyfilter (or an override)
 * turns a FieldSearchMaterialMaster into lists of SQL fragments, which the local branch appends to
 * a base SELECT that computes a van-stock flag per row. The remote branch sends only the filter
 * text, context and match type to the server query. Lookup helpers build a filter object and reuse
 * that search. AddMaterialInSearchCache marks rows as locally cached, and Clean later deletes
 * marked rows that no other table still references.
 */
using Jint;
using EvviRel.AppBase.Db;
using EvviRel.AppBase.Utils;
using MOT.Communication.Datatypes.Warehousing.Materials;
using MOT.DB;
using MOT.Storage;
using MOT.Storage.OM;
using MOT.ViewModel;
using MOT.ViewModel.AvailabilityCheck;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ch.evvirel.mlogistics.core;

namespace MOT.Managers
{
	/// <summary>
	/// Holds the material storage plus the default exclusions and result cap that every search
	/// overload shares; subclasses can reshape queries through the virtual hooks.
	/// </summary>
	public class MaterialMasterManager
	{
		/// <summary>
		/// Created once in the constructor and never replaced, so Storage always returns the same
		/// instance.
		/// </summary>
		private MaterialMasterStorage _Storage;

		/// <summary>
		/// Applied by the FindBy helpers whenever their caller passes no excludedCID of its own;
		/// null means no child CID is excluded.
		/// </summary>
		public int[]? DefaultExcludedCID { get; set; }

		public MaterialMasterStorage Storage
		{
			get
			{
				return _Storage;
			}
		}

		/// <summary>
		/// Row cap used by the overloads that take no explicit size, including the FindBy helpers.
		/// </summary>
		public int MAX_RESULT = 100;

		public MaterialMasterManager()
		{
			_Storage = new MaterialMasterStorage();
		}

		public void Clean()
		{
            // Metadata for every table holding a foreign key to MaterialMaster; each becomes a
            // "still referenced" guard in the delete.
            List<EntityTableMetadata> referenceTable = EntityTableMetadataCache.GetFKReferences(typeof(MaterialMaster));
			// The base condition selects only rows marked in the local search cache, so records
			// not added through AddMaterialInSearchCache are never candidates.
			string delstmt = @"delete from tbmaterialmaster where exists (select 1 from tbmaterialmasterlocalsearch ref where ref.MaterialMasterId = tbmaterialmaster.id) 
";
			foreach (var fk in referenceTable)
			{
				// The cache table is the positive condition above; adding it as a not-exists guard
				// would make the delete match nothing.
				if (fk.TableName != "tbmaterialmasterlocalsearch")
				{
					// Only tables present in this database get a guard, because a subquery on a
					// missing table would make the whole statement fail.
					if (MLApplication.MLInstance.DB.TableExists(fk.TableName))
					{
						// Each guard is ANDed on, so a row is deleted only when no existing
						// referencing table points to it. With two referencing tables A and B, the
						// statement ends "... and not exists (A ...) and not exists (B ...)".
						delstmt = delstmt + "and not exists (select 1 from " + fk.TableName + " where MaterialMasterId = tbmaterialmaster.id) ";
					}
				}
			}

			MLApplication.MLInstance.DB.ExecSql(delstmt);
		}

		/// <summary>
		/// Searches a material
		/// </summary>
		/// <param name="fsmm">Material filter</param>
		/// <param name="localSearch">If true a local search is performed else an on-line (server) search is done</param>
        public List<MaterialMaster> GetMaterials(FieldSearchMaterialMaster fsmm, bool localSearch)
		{
			// Blocks on the async search with the default cap of MAX_RESULT rows.
			return GetMaterialsAsync(fsmm, MAX_RESULT, localSearch).Result;
		}

		/// <summary>
		/// Searches a material 
		/// </summary>
        public List<MaterialMaster> GetMaterials(FieldSearchMaterialMaster fsmm, int maxResultsetSize, bool localSearch, bool allowInactive = false)
		{
			// Blocks the calling thread until the async search completes.
			return GetMaterialsAsync(fsmm, maxResultsetSize, localSearch, allowInactive).Result;
		}

        public async Task<List<MOT.Storage.OM.MaterialMaster>> GetMaterialsAsync(MOT.ViewModel.FieldSearchMaterialMaster fsmm, bool localSearch, bool allowInactive = false)
		{
			return await GetMaterialsAsync(fsmm, MAX_RESULT, localSearch, allowInactive);
		}

        /// <summary>
        /// Applyfilter runs before the branch even for remote searches, because it rewrites
        /// fsmm.Filter with StringUtils.EscapeSqliteSearchString. The remote query therefore
        /// receives the already-escaped text.
        /// </summary>
        public async Task<List<MaterialMaster>> GetMaterialsAsync(FieldSearchMaterialMaster fsmm, int maxResultsetSize, bool localSearch = true, bool allowInactive = false, int synchAlsoThumb = 0)
		{
			//get filter clause list from derived class
			var filterClauseList = Applyfilter(fsmm, localSearch);
			var whereClauseList = filterClauseList["WHERE"];
			var orderClauseList = filterClauseList["SORT"];
			//if on-line search don't use local db
			if (!localSearch)
			{
				// Stays empty; the remote query is narrowed only by the filter text, context and
				// match type read below.
				var remoteWhereClause = new List<string>();
                Dictionary<string, object> prepVals = new Dictionary<string, object>();

				string keyExternalFilter = fsmm.Filter;
				// The context and match type are passed to the server as plain ints.
				int keyExternalFilterContext = fsmm.FilerContext.value;
				int keyExternalMatchType = (int)fsmm.FilterMatchingType;

                var queryResult = await GetMatMasterQuery(maxResultsetSize, localSearch, allowInactive, synchAlsoThumb, keyExternalFilter, keyExternalFilterContext, keyExternalMatchType, remoteWhereClause);

                return queryResult;
            }
			else
			{
				var db = MLApplication.MLInstance.DB;

                // Without a van stock the subquery is replaced by the constant 0, so
                // VanstockAvailable is false for every row.
                string statement = "(0)";
				if (VanstockManager.Instance.Vanstock != null)
				{
					 statement = CreateStatement(fsmm);
				}
                // When AllowedIds is set, Favourite becomes the boolean result of "Id IN(...)" per
                // row. Otherwise it is the constant 0.
                var ids = fsmm.AllowedIds != null ? $" Id IN({fsmm.AllowedIds}) " : "0";

                // "WHERE 1" is always true, so every fragment from Applyfilter can begin with AND.
                // For example, " AND \"Active\"=1" gives "... WHERE 1  AND \"Active\"=1".
                var query = $"SELECT *, ({statement}) as VanstockAvailable, {ids}  as Favourite FROM matmastdb.tbmaterialmaster mm WHERE 1 ";

				foreach (var clause in whereClauseList)
				{
					query = query + clause;
				}
				// Sort fragments are appended after all WHERE fragments, so the ORDER BY ends up
				// last.
				foreach (var clause in orderClauseList)
				{
					query = query + clause;
				}
                // The row cap is passed to the query call rather than written into the SQL.
                var result = db.ExecuteQuery<MaterialMaster>(query, maxResultsetSize);

				return result;
			}
		}

        /// <summary>
        /// Builds the correlated subquery for the VanstockAvailable column. It unions inventory
        /// items and stock rows referencing the outer row mm.id, and "count(*) &gt; 0" turns the
        /// count into a yes/no flag.
        /// </summary>
        protected virtual string CreateStatement(FieldSearchMaterialMaster fsmm)
        {
            // Only stock rows carry the returned filter; inventory items always count toward
            // availability.
            var cExcludeResturned = fsmm.ExcludeReturnedFromAvailableOnVanStock ? " and s.returned = 0" : "";
            var statement = "select count(*) > 0 from (select id from tbinventoryitem i where i.materialmasterid = mm.id union all select id from tbstock s  where s.materialmasterid = mm.id " + cExcludeResturned + ")";
            return statement;
        }

        protected virtual async Task<List<MaterialMaster>> GetMatMasterQuery(int maxResultsetSize, bool localSearch, bool allowInactive, int synchAlsoThumb, string keyExternalFilter, int keyExternalFilterContext, int keyExternalMatchType, List<string> remoteWhereClause)
        {
            // The remote query is synchronous, so it runs on a thread-pool thread.
            // ConfigureAwait(false) lets the rest of the method continue off the caller's context.
            var list = await Task.Run(() =>
            {
                var syncResult = MOT.Sql.materialmaster.QrMaterialMaster.GetListSynchrounous<MOT.Sql.materialmaster.QrMaterialMaster>(null,
                    allowInactive: allowInactive,
                    synchAlsoThumb: synchAlsoThumb,
                    keyExternalFilter: keyExternalFilter,
                    keyExternalFilterContext: keyExternalFilterContext,
                    keyExternalFilterMatchType: keyExternalMatchType,
                    whereClause: remoteWhereClause,
                    maxRec: maxResultsetSize
                );
                return syncResult;
            }).ConfigureAwait(false);

            // Sized to the result count; each remote row is wrapped in a local MaterialMaster
            // entity.
            var result = new List<MaterialMaster>(list.Count);
            foreach (var l in list)
            {
                result.Add(new MaterialMaster(l));
            }

            return result;
        }

        /// <summary>
        /// Builds one case-insensitive comparison by lowering both the column and the token. Remote
        /// SQL wraps the column in lower(); local SQL uses FieldSearchMaterialMaster.GetLowerField.
        /// Any match type other than fmtEqual falls through to a contains-LIKE. For example, field
        /// "\"MaterialKey\"", token "AB12" and fmtLike give lower("MaterialKey") LIKE '%ab12%' in
        /// the remote form.
        /// </summary>
        private string FilterCondition(string sqlField, string searchToken, FieldSearchMaterialMaster.FilterMatchType op, bool localSearch)
		{
			switch (op)
			{
				case FieldSearchMaterialMaster.FilterMatchType.fmtEqual:
					{
						if (!localSearch)
						{
							return "lower(" + sqlField + ") = '" + searchToken.ToLowerInvariant() + "'";
						}
						else
						{
							return FieldSearchMaterialMaster.GetLowerField(sqlField) + " = '" + searchToken.ToLowerInvariant() + "'";
						}
					}

				case FieldSearchMaterialMaster.FilterMatchType.fmtLike:
				default:
					{
						if (!localSearch)
						{
							return "lower(" + sqlField + ") LIKE '%" + searchToken.ToLowerInvariant() + "%'";
						}
						else
						{
							return FieldSearchMaterialMaster.GetLowerField(sqlField) + " LIKE '%" + searchToken.ToLowerInvariant() + "%'";
						}
					}
			}
		}


		/// <summary>
		/// Uses the default cap of MAX_RESULT rows.
		/// </summary>
		public List<MaterialMasterSummary> GetSummaryMaterials(FieldSearchMaterialMaster fsmm)
		{
			return GetSummaryMaterials(fsmm, MAX_RESULT);
		}

		/// <summary>
		/// Always searches locally and selects only the columns MaterialMasterSummary needs. It
		/// skips the VanstockAvailable and Favourite columns that GetMaterialsAsync adds.
		/// </summary>
		public List<MaterialMasterSummary> GetSummaryMaterials(FieldSearchMaterialMaster fsmm, int maxResultsetSize)
		{


			var db = MLApplication.MLInstance.DB;

			string statement = @"SELECT id,SerialNumberManaged,MaterialKey,Description,Purchaseable,ExternalId2,StockOnly,AddInfo2 FROM matmastdb.tbmaterialmaster mm WHERE 1 ";

			//get filter clause list from derived class
			var filterClauseList = Applyfilter(fsmm, true);
			var whereClauseList = filterClauseList["WHERE"];
			var orderClauseList = filterClauseList["SORT"];

			foreach (var clause in whereClauseList)
			{
				statement = statement + clause;
			}
			foreach (var clause in orderClauseList)
			{
				statement = statement + clause;
			}
			// Runs after the WHERE and ORDER BY fragments are appended, so an override receives
			// the complete statement.
			statement = CustomizeQuery(statement, fsmm);

			//process statement
			var result = db.ExecuteQuery<MaterialMaster>(statement, maxResultsetSize);

			var returner = new List<MaterialMasterSummary>();
			foreach (var mm in result)
			{
				returner.Add(new MaterialMasterSummary(mm));
			}

			return returner;
		}

		/// <summary>
		/// Extension point for subclasses; the base version returns the query unchanged.
		/// </summary>
		protected virtual string CustomizeQuery(string query, FieldSearchMaterialMaster fsmm)
		{
			return query;
		}

		/// <summary>
		/// Doubles single quotes so a value stays inside its quoted SQL literal: a'b becomes a''b.
		/// A null input returns null.
		/// </summary>
		private static string EscapeSqlLiteral(string value)
		{
			return value?.Replace("'", "''");
		}

		/// <summary>
		/// Returns SQL fragments under the keys "WHERE" and "SORT", which both search methods read
		/// by those exact names. Each WHERE fragment starts with AND so it can follow "WHERE 1".
		/// Overrides must keep the keys and this form.
		/// </summary>
		protected virtual Dictionary<string, List<string>> Applyfilter(FieldSearchMaterialMaster fsmm, bool localSearch)
		{
			var whereClauseList = new List<string>();
			var orderClauseList = new List<string>();

			string[]? filters = null;

			if (fsmm.Filter != null)
			{
				// Overwrites the caller's fsmm.Filter with its escaped form, so the change is
				// visible after the call.
				fsmm.Filter = StringUtils.EscapeSqliteSearchString(fsmm.Filter);

				// A null separator array splits on whitespace, and empty entries are dropped. "red
				// pump" yields ["red", "pump"], and a filter of only spaces yields none, which
				// skips the block below.
				filters = fsmm.Filter.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
			}

			if(filters != null)
			if (filters.Length > 0)
			{
				// Collects one OR alternative per column enabled by the filter context. Column
				// matches use the whole filter string; Description and assortment use individual
				// words.
				var clause = "";

				
				if (fsmm.FilerContext.ApplyToContext(FieldSearchMaterialMaster.FilterContextValue.fcMaterialKey))
				{
					clause += FilterCondition("\"MaterialKey\"", fsmm.Filter, fsmm.FilterMatchingType, localSearch);
				}
				if (fsmm.FilerContext.ApplyToContext(FieldSearchMaterialMaster.FilterContextValue.fcExternalId2))
				{
					if (clause != "")
					{ clause += " OR "; }
					clause += FilterCondition("\"ExternalId2\"", fsmm.Filter, fsmm.FilterMatchingType, localSearch);
				}
				if (fsmm.FilerContext.ApplyToContext(FieldSearchMaterialMaster.FilterContextValue.fcAddInfo1))
				{
					if (clause != "")
					{ clause += " OR "; }
					clause += FilterCondition("\"AddInfo1\"", fsmm.Filter, fsmm.FilterMatchingType, localSearch);
				}
				if (fsmm.FilerContext.ApplyToContext(FieldSearchMaterialMaster.FilterContextValue.fcAddInfo2))
				{
					if (clause != "")
					{ clause += " OR "; }
					clause += FilterCondition("\"AddInfo2\"", fsmm.Filter, fsmm.FilterMatchingType, localSearch);
				}
				if (fsmm.FilerContext.ApplyToContext(FieldSearchMaterialMaster.FilterContextValue.fcAddInfo3))
				{
					if (clause != "")
					{ clause += " OR "; }
					clause += FilterCondition("\"AddInfo3\"", fsmm.Filter, fsmm.FilterMatchingType, localSearch);
				}
				if (fsmm.FilerContext.ApplyToContext(FieldSearchMaterialMaster.FilterContextValue.fcAddInfo4))
				{
					if (clause != "")
					{ clause += " OR "; }
					clause += FilterCondition("\"AddInfo4\"", fsmm.Filter, fsmm.FilterMatchingType, localSearch);
				}
				if (fsmm.FilerContext.ApplyToContext(FieldSearchMaterialMaster.FilterContextValue.fcAddInfo6))
				{
					if (clause != "")
					{ clause += " OR "; }
					clause += FilterCondition("\"AddInfo6\"", fsmm.Filter, fsmm.FilterMatchingType, localSearch);
				}

				// The EAN column is searched only when EanCode is explicitly true, independent of
				// the filter context.
				if (fsmm.EanCode != null)
				{
					if (fsmm.EanCode == true)
					{
						if (clause != "")
						{ clause += " OR "; }
						clause += FilterCondition("\"eancode\"", fsmm.Filter, fsmm.FilterMatchingType, localSearch);
					}
				}

				if (fsmm.FilerContext.ApplyToContext(FieldSearchMaterialMaster.FilterContextValue.fcAddInfo7))
				{
					if (clause != "")
					{ clause += " OR "; }
					clause += FilterCondition("\"AddInfo7\"", fsmm.Filter, fsmm.FilterMatchingType, localSearch);
				}
				if (fsmm.FilerContext.ApplyToContext(FieldSearchMaterialMaster.FilterContextValue.fcAddInfo10))
				{
					if (clause != "")
					{ clause += " OR "; }
					clause += FilterCondition("\"AddInfo10\"", fsmm.Filter, fsmm.FilterMatchingType, localSearch);
				}
				if (fsmm.FilerContext.ApplyToContext(FieldSearchMaterialMaster.FilterContextValue.fcAddInfo13))
				{
					if (clause != "")
					{ clause += " OR "; }
					clause += FilterCondition("\"AddInfo13\"", fsmm.Filter, fsmm.FilterMatchingType, localSearch);
				}
				if (fsmm.FilerContext.ApplyToContext(FieldSearchMaterialMaster.FilterContextValue.fcGroup))
				{
					if (clause != "")
					{ clause += " OR "; }
					clause += FilterCondition("\"Group\"", fsmm.Filter, fsmm.FilterMatchingType, localSearch);
				}
				if (fsmm.FilerContext.ApplyToContext(FieldSearchMaterialMaster.FilterContextValue.fcMainGroup))
				{
					if (clause != "")
					{ clause += " OR "; }
					clause += FilterCondition("\"MainGroup\"", fsmm.Filter, fsmm.FilterMatchingType, localSearch);
				}
				if (fsmm.FilerContext.ApplyToContext(FieldSearchMaterialMaster.FilterContextValue.fcCurrentGroup))
				{
					if (clause != "")
					{ clause += " OR "; }
					clause += FilterCondition("\"CurrentGroup\"", fsmm.Filter, fsmm.FilterMatchingType, localSearch);
				}
				if (fsmm.FilerContext.ApplyToContext(FieldSearchMaterialMaster.FilterContextValue.fcCustomerGroup))
				{
					if (clause != "")
					{ clause += " OR "; }
					clause += FilterCondition("\"CustomerGroup\"", fsmm.Filter, fsmm.FilterMatchingType, localSearch);
				}
				// Every word must appear in the description, so the words are ANDed inside
				// parentheses. Filter "red pump" becomes ( desc LIKE '%red%' AND desc LIKE
				// '%pump%' ), always using LIKE whatever the requested match type.
				if (fsmm.FilerContext.ApplyToContext(FieldSearchMaterialMaster.FilterContextValue.fcDescription))
				{
					if (clause != "")
					{ clause += " OR "; }
					clause += " ( ";

					var first = true;
					foreach (string filterItem in filters)
					{
						if (!first)
						{
							clause += " AND ";
						}
						clause += FilterCondition("\"Description\"", filterItem, FieldSearchMaterialMaster.FilterMatchType.fmtLike, localSearch);
						first = false;
					}

					clause += " ) ";
				}

				// Only local searches reach the assortment table. The row matches when each word
				// appears in the description of one of its assortment rows.
				if (localSearch && fsmm.FilerContext.ApplyToContext(FieldSearchMaterialMaster.FilterContextValue.fcAssortmentDesc))
				{
					if (clause != "")
					{ clause += " OR "; }
					clause += " ( ";

					var first = true;
					foreach (string filterItem in filters)
					{
						if (!first)
						{
							clause += " AND ";
						}


						var subq = $" mm.ID IN (SELECT mma.MATERIALMASTER_ID FROM materialassortmentdb.tbmaterialassortment mma " +
							$" WHERE  {FilterCondition("mma.DESCRIPTION", filterItem, FieldSearchMaterialMaster.FilterMatchType.fmtLike, localSearch)})";

						clause += subq;


						first = false;
					}

					clause += " ) ";
				}
				// All alternatives are wrapped in one parenthesised group, so the ORs cannot bind
				// with the surrounding ANDs.
				if (clause != "")
				{
					whereClauseList.Add(" AND (" + clause + ")");
				}
			}

			if (fsmm.OnlyAllowed == true)
			{
                // With OnlyAllowed true and no AllowedIds, the IN list is left empty.
                whereClauseList.Add("AND ( " + "Id" + " IN (" + (fsmm.AllowedIds.IsNullOrEmpty() ? "" : fsmm.AllowedIds) + ")) ");
			}

			// Each key is escaped and quoted, giving IN ('k1', 'k2').
			if (fsmm.OnlyAllowedMaterialKeys == true && !fsmm.AllowedMaterialKeys.IsNullOrEmpty())
			{
				whereClauseList.Add($"AND ( {"MaterialKey"} IN ('{string.Join("', '", fsmm.AllowedMaterialKeys.Select(EscapeSqlLiteral))}')) ");
			}

			if (!fsmm.ForbiddenIds.IsNullOrEmpty())
			{
                whereClauseList.Add("AND ( " + "Id" + " not IN (" + fsmm.ForbiddenIds + ")) ");
			}

			// The nullable flags below filter only when set; null means the column is not checked.
			if (fsmm.Managed != null)
			{
				whereClauseList.Add(" AND " + boolCondition("\"Managed\"", (bool)fsmm.Managed));
			}

			if (fsmm.Stockonly != null)
			{
				whereClauseList.Add(" AND " + boolCondition("\"StockOnly\"", (bool)fsmm.Stockonly));
			}

			if (fsmm.Purchasable != null)
			{
				string cond = boolCondition("\"Purchaseable\"", (bool)fsmm.Purchasable);
				// A purchasable search also accepts a non-purchasable material whose replacement
				// material is purchasable. The local form looks the replacement up in
				// tbmaterialmaster, and the remote form resolves it through a server function on
				// the spare-part table.
				if (fsmm.Purchasable == true)
				{
					string repmat;
					if (localSearch)
					{
						repmat = "1=(select smm.purchaseable from tbmaterialmaster smm where smm.id=replacementmatid)";
					}
					else
					{
						repmat = "1=(select smm.purchaseable from tbsparepartmaster smm where smm.id = monomot_support.matSearchReplacementMat(\"ReplacementMatID\"))";
					}

					whereClauseList.Add($" AND ({cond} or ({repmat}))");
				}
				else
				{
					whereClauseList.Add(" AND " + cond);
				}
			}

			if (fsmm.Consumable != null)
			{
				whereClauseList.Add(" AND " + boolCondition("\"Consumable\"", (bool)fsmm.Consumable));
			}

			if (fsmm.Active != null)
			{
				whereClauseList.Add(" AND " + boolCondition("\"Active\"", (bool)fsmm.Active));
			}

			if (!string.IsNullOrWhiteSpace(fsmm.Type))
			{
				whereClauseList.Add(" AND \"Type\" ='" + EscapeSqlLiteral(fsmm.Type) + "'");
			}

			if (fsmm.ExcludeTypes != null && fsmm.ExcludeTypes.Length > 0)
			{
				var typesToComma = "'" + string.Join("','", fsmm.ExcludeTypes.Select(EscapeSqlLiteral)) + "'";
				whereClauseList.Add(" AND \"Type\"  not in (" + typesToComma + ")");
			}

			var customerMainGrpClause = AddCustomerMainGroupClause(fsmm);
			if (!string.IsNullOrEmpty(customerMainGrpClause))
			{
				whereClauseList.Add(customerMainGrpClause);
			}

			if (!string.IsNullOrWhiteSpace(fsmm.Group))
			{
				whereClauseList.Add(" AND \"customergroup\" ='" + EscapeSqlLiteral(fsmm.Group) + "'");
			}


			if (!string.IsNullOrWhiteSpace(fsmm.SubGroup))
			{
				whereClauseList.Add(" AND \"customersubgroup\" ='" + EscapeSqlLiteral(fsmm.SubGroup) + "'");
			}

			if (!string.IsNullOrWhiteSpace(fsmm.AddInfo2))
			{
				whereClauseList.Add(" AND \"addinfo2\" ='" + EscapeSqlLiteral(fsmm.AddInfo2) + "'");
			}

			if (!string.IsNullOrWhiteSpace(fsmm.AddInfo3))
			{
				whereClauseList.Add(" AND \"addinfo3\" ='" + EscapeSqlLiteral(fsmm.AddInfo3) + "'");
			}

			if (!string.IsNullOrWhiteSpace(fsmm.AddInfo4))
			{
				whereClauseList.Add(" AND \"addinfo4\" ='" + EscapeSqlLiteral(fsmm.AddInfo4) + "'");
			}

			if (!string.IsNullOrWhiteSpace(fsmm.AddInfo5))
			{
				whereClauseList.Add(" AND \"addinfo5\" ='" + EscapeSqlLiteral(fsmm.AddInfo5) + "'");
			}

			if (!string.IsNullOrWhiteSpace(fsmm.AddInfo10))
			{
				whereClauseList.Add(" AND \"addinfo10\" ='" + EscapeSqlLiteral(fsmm.AddInfo10) + "'");
			}

			if (!string.IsNullOrWhiteSpace(fsmm.AddInfo13))
			{
				whereClauseList.Add(" AND \"addinfo13\" ='" + EscapeSqlLiteral(fsmm.AddInfo13) + "'");
			}

			if (!string.IsNullOrWhiteSpace(fsmm.AddInfo7))
			{
				whereClauseList.Add(" AND \"addinfo7\" ='" + EscapeSqlLiteral(fsmm.AddInfo7) + "'");
			}

			if (!string.IsNullOrWhiteSpace(fsmm.AddInfo9))
			{
				whereClauseList.Add(" AND \"addinfo9\" ='" + EscapeSqlLiteral(fsmm.AddInfo9) + "'");
			}

			if (fsmm.BoId != null)
			{
				whereClauseList.Add(" AND \"BoId\" =" + fsmm.BoId.ToString());
			}

			// Only a true value filters. False places no condition, rather than asking for rows
			// without van stock.
			if (fsmm.OnlyVanStock != null)
			{
				if (fsmm.OnlyVanStock == true)
				{
					whereClauseList.Add(" AND " + boolCondition("\"VanstockAvailable\"", (bool)fsmm.OnlyVanStock));
				}
			}

			// The allowed values are joined unquoted, so they are compared as numbers, for example
			// in (1,2).
			if (fsmm.ScappingAllowedType != null && fsmm.ScappingAllowedType.Length> 0)
			{
				var allowedTypeToComma = string.Join(",", fsmm.ScappingAllowedType);
				whereClauseList.Add(" AND \"ScrappingAllowed\" in (" + allowedTypeToComma + ")");
			}


			if (!fsmm.ExcludedCID.IsNullOrEmpty())
			{
				var excludedCIDToComma = string.Join(",", fsmm.ExcludedCID);
				whereClauseList.Add(" AND ( \"CHILDCID\" not in (" + excludedCIDToComma + "))");
			}

			if (!fsmm.Assortment.IsNullOrEmpty())
			{
				whereClauseList.Add($" AND mm.ID IN (SELECT mma.MATERIALMASTER_ID FROM materialassortmentdb.tbmaterialassortment mma " +
					$" WHERE  {FilterCondition("mma.DESCRIPTION", EscapeSqlLiteral(fsmm.Assortment), FieldSearchMaterialMaster.FilterMatchType.fmtLike, localSearch)})");
			}

			if (!fsmm.AllowedChildCID.IsNullOrEmpty())
			{
				whereClauseList.Add($" AND ChildCid in ({String.Join(",", fsmm.AllowedChildCID)})");
			}

			// The fragment is appended after " AND " exactly as given.
			if (!fsmm.AdditionalWhere.IsNullOrEmpty())
			{
				whereClauseList.Add(" AND " + fsmm.AdditionalWhere);
			}


			// Local and remote databases take different ORDER BY texts, so each mode reads its own
			// property. The chosen text is appended as given.
			if (localSearch)
			{
				if (!string.IsNullOrWhiteSpace(fsmm.Ordering))
				{
					// we know our order clause can be directly put in
					orderClauseList.Add(" order by " + fsmm.Ordering);
				}
			}
			else
			{
				if (!string.IsNullOrWhiteSpace(fsmm.OracleOrdering))
				{
					// we know our order clause can be directly put in
					orderClauseList.Add(" order by " + fsmm.OracleOrdering);
				}
			}

			return (new Dictionary<string, List<string>> { { "WHERE", whereClauseList }, { "SORT", orderClauseList } });
		}

		/// <summary>
		/// Virtual hook; returning null or an empty string adds no main-group condition, because
		/// the caller checks before adding.
		/// </summary>
		protected virtual string AddCustomerMainGroupClause(FieldSearchMaterialMaster fsmm)
		{
			if (string.IsNullOrWhiteSpace(fsmm.MainGroup))
			{
				return null;
			}
			else
			{
				return " AND customermaingroup='" + EscapeSqlLiteral(fsmm.MainGroup) + "'";
			}
		}

		/// <summary>
		/// Builds a flag test in which false also matches NULL. For example, ("\"Active\"", false)
		/// gives ("Active"=0 or "Active" is null), while true gives "Active"=1.
		/// </summary>
		private string boolCondition(string colName, bool value)
		{
			if (value)
				return string.Format("{0}=1", colName);
			else
				return string.Format("({0}=0 or {0} is null)", colName);
		}


		/// <summary>
		/// Returns the first exact-key match, or null when there is none.
		/// </summary>
		public MaterialMaster FindByMaterialKey(string materialKey, int boid = -1, int[] excludedCID = null)
		{
			return FindByMaterialKeys(materialKey, boid, excludedCID).FirstOrDefault();
		}

		/// <summary>
		/// Exact, case-insensitive match on the material key in the local database, capped at
		/// MAX_RESULT rows.
		/// </summary>
		public IEnumerable<MaterialMaster> FindByMaterialKeys(string materialKey, int boid = -1, int[] excludedCID = null)
		{
			var fsmm = new FieldSearchMaterialMaster()
			{
				Filter = materialKey,
				FilerContext = FieldSearchMaterialMaster.FilterContext.MatKey,
				FilterMatchingType = FieldSearchMaterialMaster.FilterMatchType.fmtEqual,
				ExcludedCID = excludedCID ?? DefaultExcludedCID

			};

			// The default of -1 and any value of 0 or below leave BoId unfiltered.
			if (boid > 0)
			{
				fsmm.BoId = boid;
			}

			return GetMaterials(fsmm, true);
		}

		/// <summary>
		/// Like FindByMaterialKeys, but one exact match on either the material key or the external
		/// key is enough.
		/// </summary>
		public IEnumerable<MaterialMaster> FindByMaterialKeyOrExternalKey(string materialKey, int boid = -1, int[] excludedCID = null)
		{
			var fsmm = new FieldSearchMaterialMaster()
			{
				Filter = materialKey,
				FilerContext = FieldSearchMaterialMaster.FilterContext.ExtKeyAndMatKey,
				FilterMatchingType = FieldSearchMaterialMaster.FilterMatchType.fmtEqual,
				ExcludedCID = excludedCID ?? DefaultExcludedCID

			};

			if (boid > 0)
			{
				fsmm.BoId = boid;
			}

			return GetMaterials(fsmm, true);
		}



		public MaterialMaster FindByMaterialId(int id)
		{
			var db = MLApplication.MLInstance.DB;

			// compute Vanstock availaibility for item
            var settings = VanstockStorage.Instance;
			// Makes sure VanstockStorage is initialized before the van-stock flag is computed.
			if (!settings.Initialized)
			{
				settings.Initialize();
			}
			// Computes VanstockAvailable with the same inventory-and-stock subquery as
			// CreateStatement, but never excludes returned stock.
			return db.ExecuteQuerySingle<MaterialMaster>($@"select *, (select count(*) > 0 from (select id from tbinventoryitem i where i.materialmasterid = mm.id union all select id from tbstock s  where s.materialmasterid = mm.id)) as VanstockAvailable from matmastdb.tbmaterialmaster mm where id={id}");
		}


		/// <summary>
		/// Finds a list of MaterialMaster Entities that corresponds to the passed ids
		/// </summary>
		/// <param name="ids">the ids to find</param>
		/// <returns>A List of MaterialMaster that correspond the  passed ids</returns>
		public List<MaterialMaster> Find(int[] ids)
		{
			var db = MLApplication.MLInstance.DB;

			// Returns at most 200 rows, however many ids are passed.
			return db.ExecuteQuery<MaterialMaster>(ids, 200);
		}

		/// <summary>
		/// Finds a  MaterialMaster Entity that corresponds to the passed id
		/// </summary>
		/// <param name="id">the id to find</param>
		/// <returns>If found the MaterialMaster that corresponds to the passed id the MaterialMaster is returned, otherwise null</returns>
		public MaterialMaster Find(int id)
		{
			var db = MLApplication.MLInstance.DB;
			return db.FindByID<MaterialMaster>(id);
		}

		/// <summary>
		/// Finds a list of MaterialMaster Entities that corresponds to the passed ids
		/// and transforms the list into a dictionary allowing easy access the the found elements through their index
		/// </summary>
		/// <param name="ids">the ids to find</param>
		/// <returns>A dictionary of the MaterialMaster entities that correspond the passed ids, keyed by id</returns>
		public Dictionary<int,MaterialMaster> FindAsDictionary(int[] ids, int? maxResultsetSize = 200)
		{
			var db = MLApplication.MLInstance.DB;
			var materialMasters = db.ExecuteQuery<MaterialMaster>(ids, maxResultsetSize);
			// ToDictionary throws if two returned rows share an Id.
			return materialMasters.ToDictionary(materialMaster => materialMaster.Id);
		}

		/// <summary>
		/// adds a MaterialMaster Entity to the local cache
		/// if the Entity is already added it will just be updated
		/// </summary>
		/// <param name="mm">the MaterialMaster to add / uodate</param>
		public void AddMaterialInSearchCache(MaterialMaster mm)
		{
			// The marker row records that this material is in the local cache. Clean deletes only
			// marked rows.
			var localMM = new MaterialMasterLocalSearch();
			localMM.MaterialMasterId = mm.Id;
			var db = MLApplication.MLInstance.DB;
			// The second argument is true for both the material and its marker, so the calls are
			// expected to update existing rows instead of duplicating them.
			db.Create(mm, true);
			db.Create(localMM, true);
		}

		public void AddMaterialMasterListToMaterialDB(List<IMaterialMaster> materialMastersToAdd, IEnumerable<int> materialMasterToDelete)
		{
			// Hands both lists unchanged to the storage object created in the constructor.
			_Storage.AddMaterialMasterListToMaterialDB(materialMastersToAdd, materialMasterToDelete);
		}
	}
}
