/*
 * Provides query-backed collections that carry a database row count beside their own item count.
 * QueryObservableCollection adds load events and a snapshot of the query parameters. Init resets
 * it from a successful QueryResult or raises DataErrorEvent on failure, and LoadingComplete stores
 * a row count and raises DataLoadedEvent. Neither method adds items itself.
 */
using MOT;
using EvviRel.AppBase.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
namespace ch.evvirel.mlogistics.core
{
    public class QueryList<T> : List<T>
    {
        /// <summary>
        /// Nullable, so an unset database count can be told apart from zero, while RowCount is
        /// always the number of items currently held.
        /// </summary>
        public Nullable<int> DBRowCount {get;set;}
        public int RowCount { get { return this.Count; } }

        public QueryList() : base() 
        { }
        public QueryList(IEnumerable<T> values) : base(values)
        { }
    }
    public class QueryObservableCollection<T> : ObservableRangeCollection<T>
    {
        public delegate void OnDataLoaded(int dbRowCount, int rowCount);
        public delegate void OnDataError();
        public event OnDataLoaded DataLoadedEvent;  // The event
        public event OnDataError DataErrorEvent;

        public Nullable<int> DBRowCount { get; set; }
        public int RowCount { get { return this.Count; } }

        public Dictionary<string,object> SavedParameters { get; set; }
        public Dictionary<string,Type> NullParameterTypes { get; set; }

        /// <summary>
        /// Listeners receive the given count together with the item count at the moment of this
        /// call.
        /// </summary>
        public void LoadingComplete(int dbRowCount)
        {
            DBRowCount = dbRowCount;

            if (DataLoadedEvent != null)
            {
                DataLoadedEvent(dbRowCount, this.Count);
            }
        }

        public void LoadingError()
        {
            if (DataErrorEvent != null)
            {
                DataErrorEvent();
            }
        }

        /// <summary>
        /// For example, parameters {a: 1, b: null} with a null-type entry b: int give
        /// SavedParameters {a: 1, b: null} and NullParameterTypes {b: int}. A null parameter with
        /// no type entry is still saved, but an error is logged.
        /// </summary>
        public bool Init(MOT.Query.QueryResult qRes)
        {
            if (qRes.ErrorCode == MOT.Query.QueryResult.RESULT_OK)
            {
                this.Clear();
                this.SavedParameters = new Dictionary<string, object>();
                // Reset to null and created only when a null-valued parameter has a known type, so
                // it stays null when there is none.
                this.NullParameterTypes = null;
                if (qRes.queryRequest.Parameters != null)
                {
                    foreach (string pKey in qRes.queryRequest.Parameters.Keys)
                    {
                        object pParamValue = qRes.queryRequest.Parameters[pKey];
                        this.SavedParameters.Add(key:pKey,value:pParamValue);
                        if (pParamValue == null)
                        {
                            Type paramType = null;
                            if (qRes.queryRequest.NullParameterTypes != null && qRes.queryRequest.NullParameterTypes.TryGetValue(pKey,out paramType))
                            {
                                if (NullParameterTypes == null) NullParameterTypes = new Dictionary<string,Type>();
                                NullParameterTypes.Add(pKey, paramType);
                            }
                            else
                            {
                                EvviRel.AppBase.Log.Logger.error(qRes.queryRequest.QueryID + ": param " + pKey + " not found in NullParameterTypes, can't detect its type.");
                            }
                        }

                    }
                }
                
                this.DBRowCount = qRes.RowCount;
                return true;
            }
            else
            {
                // On failure, the items and saved parameters from the previous load are left
                // unchanged.
                LoadingError();
                return false;
            }
        }

    }
}
