/*
 * Builds a list of observable/mode entries and renders it either compactly or as an array. The
 * single-argument constructor seeds one compact item, which renders as Key:"mode". Add appends
 * full items, which render as objects inside Key:[ ... ]. An item whose mode is none renders as an
 * empty string.
 */
using System.Linq;
using System.Collections.Generic;
using EvviRel.AppBase.Utils;

namespace EvviRel.AppBase.UIXView.KOBinding.KOItems;

public class KOBindmode : KOItem
{
    public const string BindModeKey = "bindmode";

    private readonly List<KOBindmodeItem> _bindings;

    public List<KOBindmodeItem> Bindings => _bindings;

    protected override string _getKey() => KOConstants.KOBindmode;

    public KOBindmode()
    {
        _bindings = new();
    }

    public KOBindmode(KOBindmodeType bindmode)
    {
        // The compact form applies only while this is the sole binding. A later Add switches
        // Renderer to the list form, where this item appears as a bare quoted mode string.
        _bindings = new() { new KOBindmodeItemCompact(bindmode) };
    }

    public void Add(string property, KOBindmodeType mode, bool deferred = true)
    {
        Bindings.Add(new KOBindmodeItem(property, mode, deferred));
    }

    public override string Renderer()
    {
        if(Bindings.IsNullOrEmpty()) return string.Empty;
        string? res = IsCompact ? RenderCompact() : RenderList();

        if(string.IsNullOrEmpty(res)) return string.Empty;
        return Key + ":" + res;
    }

    private bool IsCompact => Bindings.Count == 1 && Bindings.First() is KOBindmodeItemCompact;

    private string RenderCompact()
    {
        KOBindmodeType type = Bindings.First().Mode;

        // A none mode yields empty here, so Renderer returns an empty string rather than
        // Key:"none".
        if(type == KOBindmodeType.none) return string.Empty;

        return $"\"{type}\"";
    }

    private string RenderList()
    {
        return "[" + string.Join(", ", Bindings) + "]";
    }

    public class KOBindmodeItem
    {
        protected const string _obsConst = "observable";
        protected const string _modeConst = "mode";
        protected const string _deferredConst = "deferred";

        public KOBindmodeType Mode { get; set; } = KOBindmodeType.none;
        public string Property { get; set; }
        public bool Deferred { get; set; }

        public KOBindmodeItem() { }

        public KOBindmodeItem(string property, KOBindmodeType mode, bool deferred)
        {
            Property = property;
            Mode = mode;
            Deferred = deferred;
        }

        public override string ToString()
        {
            if(Mode == KOBindmodeType.none) return string.Empty;

            // Deferred defaults to true and is then omitted, so only false is written. For
            // example, property p, mode m and deferred false give { observable: "p", mode: "m",
            // deferred: false }.
            var defer = Deferred ? null : $", {_deferredConst}: false";

            return $"{{ {_obsConst}: \"{Property}\", {_modeConst}: \"{Mode}\"{defer} }}";
        }
    }

    public class KOBindmodeItemCompact : KOBindmodeItem
    {
        public KOBindmodeItemCompact(KOBindmodeType type)
        {
            Mode = type;
        }
        public override string ToString()
        {
            if(Mode == KOBindmodeType.none) return string.Empty;

            return $"\"{Mode}\"";
        }
    }
}
