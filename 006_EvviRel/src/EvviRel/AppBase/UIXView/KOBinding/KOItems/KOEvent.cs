/*
 * Builds an event binding from the handlers collected by Add, rendering them as "event:{...}", or
 * an empty string when there are none. Add keeps duplicates, so adding the same pair twice renders
 * it twice.
 */
namespace EvviRel.AppBase.UIXView.KOBinding.KOItems;

using System.Collections.Generic;
using EvviRel.AppBase.Utils;

public class KOEvent : KOItem
{
    public const string KOEventKey = "event";
    public List<KOEventItem> Items = new List<KOEventItem>();

    protected override string _getKey()
    {
        return KOEventKey;
    }

    public void Add(KOEventType ev, string value)
    {
        Items.Add(new KOEventItem(ev, value));
    }

    public override string Renderer()
    {
        // A null or empty list gives an empty string, so no "event:{}" is emitted.
        if (Items.IsNullOrEmpty())
        {
            return string.Empty;
        }
        // Each item renders through its ToString as "Property:Value", so two items give
        // "event:{<first>,<second>}".
        var item = Key + ":{" + string.Join(",", Items) + "}";
        return item;
    }

    public class KOEventItem
    {
        private KOEventType property;
        private readonly string value;

        public KOEventType Property
        {
            get { return property; }
            set { property = value; }
        }

        public string Value
        {
            get { return value; }
        }

        public KOEventItem(KOEventType property, string value)
        {
            Property = property;
            this.value = value;
        }

        public override string ToString()
        {
            return $"{Property}:{Value}";
        }
    }
}
