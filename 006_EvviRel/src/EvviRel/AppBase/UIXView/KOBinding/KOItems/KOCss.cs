/*
 * Collects CSS class names, each optionally with a condition, and renders one css binding: a lone
 * unconditional item goes straight after the key, otherwise all items are joined inside braces.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EvviRel.AppBase.Utils;

namespace EvviRel.AppBase.UIXView.KOBinding.KOItems;

public class KOCss : KOItem
{
    public const string KOCssKey = "css";

    protected override string? _getKey()
    {
        return KOCssKey;
    }

    public class KOCssItem
    {
        public string? CssClassName { get; set; }
        public string? Condition { get; }

        public KOCssItem(string className, string condition)
        {
            this.CssClassName = className;
            this.Condition = condition;
        }

        public override string? ToString()
        {
            // A null or empty condition prints the bare name unquoted; otherwise the name is
            // single-quoted and followed by the condition.
            if(Condition.IsNullOrEmpty())
                return this.CssClassName ?? "";
            else
                return "'" + this.CssClassName + "': " + Condition;
        }
    }

    public List<KOCssItem> Items = [];

    public KOCss()
    {
    }

    public KOCss(string className, string value)
    {
        Add(className, value);
    }

    public void Add(string className, string value)
    {
        Items.Add(new KOCssItem(className, value));
    }

    public override string? Renderer()
    {
        if (Items.IsNullOrEmpty())
            return string.Empty;

        // Example: a single item ("active", "") renders as the key then :active, while ("active",
        // "x") renders as the key then :{'active': x}.
        if (Items.Count == 1)
        {
            if (Items.FirstOrDefault().Condition.IsNullOrEmpty())
            {
                return $"{Key}:{Items.FirstOrDefault()}";
            }
        }

        return $"{Key}:{{{String.Join(", ", Items)}}}";
    }
}
