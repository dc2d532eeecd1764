/*
 * Collects style items and renders them as one binding entry whose body lists each item. Items
 * come in through the constructors or Add and stay in insertion order. Each item renders itself
 * through ToString, where GetCssName maps its property to a name.
 */
using System.Collections.Generic;
using EvviRel.AppBase.HtmlBinding.Converters;
using EvviRel.AppBase.UIXView.Renderers.standard;
using EvviRel.AppBase.Utils;

namespace EvviRel.AppBase.UIXView.KOBinding.KOItems;

public class KOStyle : KOItem
{
    public const string KOStyleKey = "style";

    protected override string _getKey()
    {
        return ac.a(35682);
    }

    /// <summary>
    /// The list is public and mutable, so callers can also change it directly; Renderer reads
    /// whatever it holds at the time of the call.
    /// </summary>
    public List<KOStyleItem> Items = new List<KOStyleItem>();

    public KOStyle()
    {
    }

    public KOStyle(KOStyleProperty property, string value)
    {
        Add(property, value);
    }

    /// <summary>
    /// Duplicates are not merged: adding the same property twice renders both entries, in the order
    /// they were added.
    /// </summary>
    public void Add(KOStyleProperty property, string value)
    {
        Items.Add(new KOStyleItem(property, value));
    }

    public override string Renderer()
    {
        // With no items, the whole binding renders as an empty string rather than as Key with an
        // empty body.
        if (Items.IsNullOrEmpty())
        {
            return string.Empty;
        }

        // string.Join calls ToString on each KOStyleItem, so two items give item1, ac.a(36089),
        // item2, wrapped in ac.a(35604) and ac.a(35842).
        return Key + ac.a(35604) + string.Join(ac.a(36089), Items) + ac.a(35842);
    }

    public class KOStyleItem
    {
        /// <summary>
        /// Unlike Value, this can be set after construction, and a change alters the name ToString
        /// renders.
        /// </summary>
        public KOStyleProperty Property { get; set; }

        private readonly string _value;

        public string Value
        {
            get { return this._value; }
        }

        public KOStyleItem(KOStyleProperty property, string value)
        {
            Property = property;
            this._value = value;
        }

        public override string ToString()
        {
            return
                this.GetCssName() + ac.a(35444) + Value;
        }

        string GetCssName()
        {
            switch (Property)
            {
                case KOStyleProperty.color:
                    return ac.a(35380);
                case KOStyleProperty.background:
                    return ac.a(35592);
                case KOStyleProperty.backgroundColor:
                    return ac.a(36047);
                case KOStyleProperty.borderColor:
                    return ac.a(35947);
                case KOStyleProperty.border:
                    return ac.a(36319);
                case KOStyleProperty.boxShadow:
                    return ac.a(36206);
                case KOStyleProperty.fontWeight:
                    return ac.a(36490);
                case KOStyleProperty.gridRow:
                    return ac.a(36481);
                case KOStyleProperty.gridColumn:
                    return ac.a(36508);
                // Nine listed properties get an ac.a name; any other member falls back to its own
                // enum name.
                default:
                    return Property.ToString();
            }
        }
    }
}
