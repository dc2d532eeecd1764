/*
 * Collects class-name expressions and renders them as one class binding, joining the items with
 * commas inside braces.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EvviRel.AppBase.Utils;

namespace EvviRel.AppBase.UIXView.KOBinding.KOItems;

public class KOClass : KOItem
{
    public const string KOClassKey = "class";

    protected override string? _getKey()
    {
        return KOClassKey;
    }

    public class KOClassItem
    {
        public string? Expression { get; set; }

        public KOClassItem(string classNameExpr)
        {
            this.Expression = classNameExpr;
        }
        /// <summary>
        /// A null expression prints as empty text, so it leaves a blank slot in the joined list.
        /// </summary>
        public override string? ToString()
        {
            return this.Expression ?? "";
        }
    }


    public List<KOClassItem> Items = [];
    public KOClass()
    {
    }

    public KOClass(string value)
    {
        Add(value);
    }

    public void Add(string value)
    {
        Items.Add(new KOClassItem(value));
    }

    public override string? Renderer()
    {
        // No items yield an empty string rather than empty braces; items a and b render as {a, b}
        // after the key.
        if (!Items.IsNullOrEmpty())
            return $"{Key}: {{{String.Join(", ", Items)}}}";
        else
            return string.Empty;
    }
}
