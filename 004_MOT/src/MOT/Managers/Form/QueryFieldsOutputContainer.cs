/*
 * Adapts a BaseClass query object to keyed field access. The IDictionary members go through its
 * FieldMap, while Get and Set go through GetField and SetField. The dictionary members are
 * explicit interface implementations, reachable only through an IDictionary or ICollection
 * reference, and are marked JsonIgnore so Newtonsoft's serializer skips them. Members tolerate a
 * missing FieldsOutput: reads give false, zero, null, an empty enumeration or default, and writes
 * are dropped.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using EvviRel.AppBase.Utils;
using MOT.Sql;
using Newtonsoft.Json;

namespace MOT.Managers.Form
{
    public class QueryFieldsOutputContainer : BaseFieldsOutputContainer, IDictionary<string, object>
    {

        public BaseClass FieldsOutput { get; set; }

        /// <summary>
        /// Keys and Values give null, not empty collections, when FieldsOutput is null.
        /// </summary>
        [EvviRel.AppBase.Db.Transient]
        [JsonIgnore]
        ICollection<string> IDictionary<string, object>.Keys => FieldsOutput?.FieldMap.Keys;

        [EvviRel.AppBase.Db.Transient]
        [JsonIgnore]
        ICollection<object> IDictionary<string, object>.Values => FieldsOutput?.FieldMap.Values;

        [EvviRel.AppBase.Db.Transient]
        [JsonIgnore]
        int ICollection<KeyValuePair<string, object>>.Count => FieldsOutput?.FieldMap.Count ?? 0;

        /// <summary>
        /// Reports writable even when FieldsOutput is null, in which case writes are silently
        /// ignored.
        /// </summary>
        [EvviRel.AppBase.Db.Transient]
        [JsonIgnore]
        bool ICollection<KeyValuePair<string, object>>.IsReadOnly => false;

        [EvviRel.AppBase.Db.Transient]
        [JsonIgnore]
        object IDictionary<string, object>.this[string key]
        {
            // Gives null when FieldsOutput is null; otherwise a missing key is handled however
            // FieldMap's own indexer handles it.
            get => FieldsOutput?.FieldMap[key];
            set
            {
                if (FieldsOutput == null)
                    return;

                FieldsOutput.FieldMap[key] = value;
            }
        }

        public QueryFieldsOutputContainer()
        {

        }

        public QueryFieldsOutputContainer(BaseClass qry)
        {
            this.FieldsOutput = qry;
        }

        public void CheckAllFieldsPresent(BaseClass other)
        {
        }

        public override bool HasProperty(string key)
        {
            if (FieldsOutput == null)
                return false;

            return FieldsOutput.FieldMap.Keys.Contains(key);
        }

        /// <summary>
        /// Converts the raw field value with Convert.ChangeType, unwrapping Nullable first: for T =
        /// int? and a stored long 5 the target becomes int, giving 5, which then casts to int?.
        /// Without the unwrap, ChangeType would throw InvalidCastException for a nullable target.
        /// Values that are not IConvertible throw as well, and a missing FieldsOutput or a null
        /// value gives default(T).
        /// </summary>
        public override T Get<T>(string key)
        {
            object valueTmp = null;

            if (FieldsOutput == null)
                return default;

            valueTmp = FieldsOutput.GetField(key);
            if (valueTmp == null)
                return default;

            Type t = Nullable.GetUnderlyingType(typeof(T));
            if (t != null)
                return (T)Convert.ChangeType(valueTmp, t);
            return (T)Convert.ChangeType(valueTmp, typeof(T));
        }

        public override void Set(string key, object value)
        {
            if (FieldsOutput == null)
                return;

            FieldsOutput.SetField(key, value);
        }

        void IDictionary<string, object>.Add(string key, object value)
        {
            if (FieldsOutput == null)
                return;

            FieldsOutput.FieldMap.Add(key, value);
        }

        bool IDictionary<string, object>.ContainsKey(string key)
        {
            if (FieldsOutput == null)
                return false;

            return FieldsOutput.FieldMap.ContainsKey(key);
        }

        bool IDictionary<string, object>.Remove(string key)
        {
            if (FieldsOutput == null)
                return false;

            return FieldsOutput.FieldMap.Remove(key);
        }

        bool IDictionary<string, object>.TryGetValue(string key, out object value)
        {
            if (FieldsOutput == null)
            {
                value = null;
                return false;
            }

            return FieldsOutput.FieldMap.TryGetValue(key, out value);
        }

        void ICollection<KeyValuePair<string, object>>.Add(KeyValuePair<string, object> item)
        {
            if (FieldsOutput == null)
                return;

            FieldsOutput.FieldMap.Add(item.Key, item.Value);
        }

        void ICollection<KeyValuePair<string, object>>.Clear()
        {
            if (FieldsOutput == null)
                return;

            FieldsOutput.FieldMap.Clear();
        }

        bool ICollection<KeyValuePair<string, object>>.Contains(KeyValuePair<string, object> item)
        {
            if (FieldsOutput == null)
                return false;

            return FieldsOutput.FieldMap.Contains(item);
        }


        void ICollection<KeyValuePair<string, object>>.CopyTo(KeyValuePair<string, object>[] array, int arrayIndex)
        {
        }

        bool ICollection<KeyValuePair<string, object>>.Remove(KeyValuePair<string, object> item)
        {
            if (FieldsOutput == null)
                return false;

            return FieldsOutput.FieldMap.Remove(item.Key);
        }

        IEnumerator<KeyValuePair<string, object>> IEnumerable<KeyValuePair<string, object>>.GetEnumerator()
        {
            // Returns an empty enumerator when there is no FieldsOutput.
            if (FieldsOutput == null)
                return Enumerable.Empty<KeyValuePair<string, object>>().GetEnumerator();

            return FieldsOutput.FieldMap.GetEnumerator();
        }

        /// <summary>
        /// Casts to the generic interface to reach the explicit implementation, so both enumerators
        /// yield the same FieldMap pairs.
        /// </summary>
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return ((IEnumerable<KeyValuePair<string, object>>)this).GetEnumerator();
        }
    }
}
