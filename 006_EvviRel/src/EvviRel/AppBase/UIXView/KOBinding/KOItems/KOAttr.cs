/*
 * Collects property/value pairs and renders them as one object fragment. For example, the pairs
 * (title, t) and (id, x) give Key:{ title:t, id:x }. Values are written exactly as given, without
 * quoting, and an empty list renders as an empty string.
 */
using System.Linq;
using System.Collections.Generic;
using EvviRel.AppBase.Utils;

namespace EvviRel.AppBase.UIXView.KOBinding.KOItems;

public class KOAttr : KOItem
{
    public List<KOAttrItem> Items = new();

    public const string KOAttrKey = "attr";

    protected override string _getKey() => KOConstants.KOAttr;

    public void Add(string property, string value)
    {
        Items.Add(new KOAttrItem(property, value));
    }

    public override string Renderer()
    {
        if(Items.IsNullOrEmpty()) return string.Empty;
        return Key + ":{ " + string.Join(", ", Items) + " }";
    }

    /// <summary>
    /// The lookup ignores case because both sides are lowercased. Add does not reject duplicates,
    /// so the first matching pair wins, and null is returned when nothing matches.
    /// </summary>
    public KOAttrItem? Get(string property) => Items.FirstOrDefault(x => x.Property.ToLower() == property.ToLower());

    public class KOAttrItem
    {
        public string Property { get; set; }

        private readonly string _value;
        public string Value => _value;

        public KOAttrItem(string property, string value)
        {
            Property = property;
            _value = value;
        }

        public override string ToString() => $"{Property}:{Value}";
    }
}
