/*
 * Connects a Bind to a WebViewHandler. It forwards the bind's property and collection change
 * events to virtual hooks unless ChangeNotificationDisabled is set. It also serializes the bound
 * value to JSON. When BindStructure is set, a CustContractResolver built from that string limits
 * which properties each type writes. The resolver walks a type's inheritance chain and unions the
 * members configured for each level. Dispose detaches the event handlers added in the constructor
 * and then disposes the Bind.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Newtonsoft.Json;
using EvviRel.AppBase.WebView;
using System.Linq;
using AppBase.Utils;
using EvviRel.AppBase.Log;
using System.Reflection;
using System.Collections;
using System.Collections.Specialized;
using EvviRel.AppBase.HtmlBinding;
using EvviRel.AppBase.Communication;
using EvviRel.AppBase.Serialization;
using EvviRel.AppBase.Utils;
using Newtonsoft.Json.Serialization;
using Newtonsoft.Json.Linq;
namespace EvviRel.AppBase.HtmlBinding
{
    public partial class HtmlChangeHandler : IDisposable
    {

        public partial class CustContractResolver : DefaultContractResolver
        {
            bool debug;
            /// <summary>
            /// Fallback member set for every type that has no entry in hsa; GetSerializableMembers
            /// uses it for such types.
            /// </summary>
            static HashSet<MemberInfo> hs = new HashSet<MemberInfo>();
            /// <summary>
            /// Maps a type to the properties configured for it. Inherited properties are filed
            /// under the type that declares them.
            /// </summary>
            Dictionary<Type, HashSet<MemberInfo>> hsa = new Dictionary<Type, HashSet<MemberInfo>>();
            /// <summary>
            /// Treats two members as equal when they have the same declaring type and name,
            /// whatever their reflected type.
            /// </summary>
            class mieq : IEqualityComparer<MemberInfo>
            {
                public bool Equals(MemberInfo a, MemberInfo b)
                {
                    return (a.DeclaringType == b.DeclaringType) && (a.Name == b.Name);
                }

                public int GetHashCode(MemberInfo member)
                {
                    if (member == null)
                        return 0;
                    int typeHash = member.DeclaringType == null ? 0 : member.DeclaringType.GetHashCode();
                    int nameHash = member.Name == null ? 0 : member.Name.GetHashCode();
                    return typeHash ^ nameHash;
                }
            }
            /// <summary>
            /// Passed to Enumerable.Contains in init, which makes each duplicate check a linear
            /// scan with this comparer; Add itself still uses default equality.
            /// </summary>
            mieq memeq = new mieq();
            public CustContractResolver( object root, string bindStructure, bool enabledebug)
            {

                // The timing is only logged when enabledebug is true.
                DateTime start = DateTime.Now;
                debug = enabledebug;
                Init(root, bindStructure);
                if (debug)
                {
                    TimeSpan delay = DateTime.Now - start;
                    double ms = delay.TotalMilliseconds;
                    Logger.info("create for ms " + ms.ToString());
                }
            }
            /// <summary>
            /// bindStructure holds entries separated by ';', each read by init. "$" as the type
            /// name stands for the type of the bound root object.
            /// </summary>
            void Init(object root, string bindStructure)
            {
                foreach (var item in bindStructure.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    var entry = item.Trim();
                    if (entry.StartsWith("$:") && root != null)
                        entry = root.GetType().FullName + entry.Substring(1);
                    if (entry.Length > 0)
                        init(entry);
                }
            }
            /// <summary>
            /// Parses "TypeName:Prop1,Prop2" or "TypeName:*". The text before the first ':' is
            /// resolved to a Type, and the entry is dropped if that fails. Each entry must contain
            /// a ':' so that items[1] exists.
            /// </summary>
            void init(string entry)
            {
                var items = entry.Split(':');
                Type type = BinarySerializationUtils.ConvertStringToType(items[0]);
                if (type == null)
                    return;
                HashSet<MemberInfo> hs = null;
                if (!hsa.TryGetValue(type, out hs))
                {
                    hs = new HashSet<MemberInfo>();
                    hsa.Add(type, hs);
                }
                var propitems = items[1].Split(',');
                for (int i = 0; i < propitems.Length; i++)
                {
                    if (propitems[i].Trim() == "*")
                    {
                        // "*" adds every instance property GetInstanceProperties returns, skipping
                        // any already present by declaring type and name.
                        foreach (var p in type.GetInstanceProperties())
                            if (!hs.Contains(p, memeq)) hs.Add(p);
                        continue;
                    }
                    // Names that do not match a public property on the type are skipped silently.
                    var prop = type.GetProperty(propitems[i].Trim());
                    if (prop == null)
                        continue;

                    // Example: for "B:Y", where Y is declared on base A, Y is stored under A. It
                    // is then applied to A and to every subtype of A serialized with this
                    // resolver.
                    if (type.GetTypeInfo().IsSubclassOf(prop.DeclaringType))
                    {
                        HashSet<MemberInfo> hss = null;
                        if (!hsa.TryGetValue(prop.DeclaringType, out hss))
                        {
                            hss = new HashSet<MemberInfo>();
                            hsa.Add(prop.DeclaringType, hss);
                        }
                        if (!hss.Contains(prop, memeq))
                            hss.Add(prop);
                    }
                    else
                    {
                        if (!hs.Contains(prop, memeq))
                            hs.Add(prop);
                    }
                }

            }
            /// <summary>
            /// Walks from objectType up to, but not including, object. At each level it adds that
            /// type's configured set, or the static fallback hs when the type has no entry.
            /// Example: B derives from A, with B mapped to {X} and A to {Y}; the result for B is
            /// {X, Y}.
            /// </summary>
            protected override List<MemberInfo> GetSerializableMembers(Type objectType)
            {
                HashSet<MemberInfo> allMembers = new HashSet<MemberInfo>();


                HashSet<MemberInfo> members = null;

                while (objectType != typeof(object) && objectType != null)
                {
                    if (!hsa.TryGetValue(objectType, out members))
                    {
                        members = hs;
                    }
                    allMembers.UnionWith(members);
                    objectType = objectType.GetBaseType();
                }

                return allMembers.ToList();
            }
            /// <summary>
            /// Returns the base result unchanged; in debug mode it also logs each property name
            /// chosen for the type.
            /// </summary>
            protected override IList<JsonProperty> CreateProperties(Type type, MemberSerialization memberSerialization)
            {
                IList<JsonProperty> props = base.CreateProperties(type, memberSerialization);
                if (debug)
                {
                    Logger.info("******************* properties for type " + type.FullName);
                    foreach (JsonProperty p in props)
                    {
                        Logger.info("property " + p.PropertyName + "");
                    }
                }
                return props;
            }
        }
        public WebViewHandler WebViewHnd { get; private set; }
        public Bind Bind { get; private set; }
        /// <summary>
        /// When true, change events from the Bind are received but not forwarded to the Notify
        /// hooks.
        /// </summary>
        public bool ChangeNotificationDisabled { get; set; }
        public string JSObservablePath
        {
            get
            {
                return observablePath;
            }
        }
        public string BindStructure { get; set; }

        public bool BindStructureDebugEnabled { get; set; }
        string observablePath;
        /// <summary>
        /// Default settings: ISO date strings, with date parsing and time zone handling set to
        /// local time. SerializeObject uses them when no member filter applies.
        /// </summary>
        static readonly JsonSerializerSettings settings = new JsonSerializerSettings()
        {
            DateFormatHandling = DateFormatHandling.IsoDateFormat,
            DateParseHandling = DateParseHandling.DateTime,
            DateTimeZoneHandling = DateTimeZoneHandling.Local
        };

        public HtmlChangeHandler(WebViewHandler webViewHnd, Bind bind, string observablePath)
        {

            this.observablePath = observablePath;

            Bind = bind;
            WebViewHnd = webViewHnd;
            // Only a PropertyBind is subscribed to. Other Bind types get no change forwarding, and
            // Dispose checks the same condition before it unsubscribes.
            if ((Bind as PropertyBind) != null)
            {

                (Bind as PropertyBind).PropertyChanged += OnPropertyChanged;
                (Bind as PropertyBind).CollectionChanged += OnCollectionChanged;
            }
        }
        protected void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (ChangeNotificationDisabled != true)
                NotifyCollectionChanged(sender, e);
        }
        protected void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (ChangeNotificationDisabled != true)
                NotifyPropertyChanged(sender, e);
        }
        /// <summary>
        /// Empty here; subclasses override these hooks to react to forwarded changes.
        /// </summary>
        protected virtual void NotifyCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
           
        }
        protected virtual void NotifyPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
        }

        public void MakeBinding(BindingType type)
        {

        }
        public void ExecuteScript(string scriptSrc)
        {
            WebViewHnd.ExecuteScript(scriptSrc);
        }
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                if ((Bind as PropertyBind) != null)
                {

                    (Bind as PropertyBind).PropertyChanged -= OnPropertyChanged;
                    (Bind as PropertyBind).CollectionChanged -= OnCollectionChanged;
                }
                // The Bind is disposed even when it is not a PropertyBind; this handler owns it.
                if (Bind != null)
                    Bind.Dispose();
            }
        }
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        /// <summary>
        /// Returns null without a Bind. Bind.Value is read once, before any retry, so all attempts
        /// serialize the same object.
        /// </summary>
        public string SerializeObject()
        {

            if (Bind == null)
                return null;
            var model = Bind.Value;
            JsonSerializerSettings set = HtmlChangeHandler.settings;
            // An empty BindStructure or "$:$" keeps the shared default settings. Any other value
            // builds a new resolver on each call, and that resolver parses the structure against
            // the current model.
            if (!string.IsNullOrEmpty(BindStructure))
                if ("$:$" != BindStructure)
                {

                    set = new JsonSerializerSettings()
                    {
                        DateFormatHandling = DateFormatHandling.IsoDateFormat,
                        DateParseHandling = DateParseHandling.DateTime,
                        DateTimeZoneHandling = DateTimeZoneHandling.Local,
                        ContractResolver = new CustContractResolver(model, BindStructure, BindStructureDebugEnabled)

                    };
                }
            string result = null;
            int count = 0;
            // Up to five attempts are made. Each failure is logged with its attempt number, 1 to
            // 5, and the fifth failure is rethrown to the caller.
            while (count < 5)
            {
                try
                {
                    result = JsonConvert.SerializeObject(model, set);
                    break;
                }
                catch (Exception e)
                {
                    ++count;
                    Logger.error("SerializeObject " + count.ToString() + " " + e.Message);
                    if (count == 5)
                        throw;
                }
            }
            return result;
        }
    }
}
