/*
 * Builds the text of an HTML data-bind attribute from named binding entries. Each setter or Add
 * call appends one entry, and the indexer reads the first entry whose name matches. ToString joins
 * every entry as "name: value". Entries with a non-Default type are also gathered into one extra
 * "rupp" entry. Because the class is marked obsolete with the error flag set, any use of DataBind
 * fails to compile.
 */
using EvviRel.AppBase.UIXView.KOBinding.KOItems;
using EvviRel.AppBase.UIXView.Renderers.standard;
using EvviRel.AppBase.Utils;
using System;
using System.Collections.Generic;
using System.Linq;

namespace EvviRel.AppBase.UIXView.KOBinding;

[Obsolete("Use KOBinding instead of DataBind", true)]
public class DataBind
{
    /// <summary>
    /// Stays null until the first Add, so readers must allow for a null list.
    /// </summary>
    List<DataBindItem> _Items;
    public List<DataBindItem> Items { get => _Items; private set => _Items = value; }

    public DataBind()
    {
    }

    public void Add(string bindName, string bindValue)
    {
        if (Items == null)
        {
            Items = new List<DataBindItem>();
        }
        Items.Add(new() { Name = bindName, Value = bindValue });
    }

    public void Add(string bindName, string bindValue, DataBindType type)
    {
        if (Items == null)
        {
            Items = new List<DataBindItem>();
        }
        Items.Add(new() { Name = bindName, Value = bindValue, Type = type });
    }

    public string this[string name]
    {
        get
        {
            // Name matching ignores case, and when names repeat the first entry wins; with no
            // match the result is null.
            var itm = Items.OrEmptyIfNull().FirstOrDefault(a => a.Name.Equals(name, StringComparison.OrdinalIgnoreCase));
            if (itm == null)
            {
                return default;
            }
            return itm.Value;
        }
    }

    public string CommandObs
    {
        // Setting the same property twice adds two entries rather than replacing the first.
        set => Add(KOText.KOBind_CommandObs, value);
    }

    public string Css
    {
        set => Add(KOText.css, value);
    }

    /// <summary>
    /// Returns this so that calls can be chained.
    /// </summary>
    public DataBind Command(string observable)
    {
        Add(KOText.command, observable);
        return this;
    }

    public string MarkMenuCommand
    {
        set => Add(KOText.marking_menu_command, value);
    }

    public string Event
    {
        set => Add(DataBinding.Event, value);
    }

    public string Click
    {
        set => Add(DataBinding.Click, value);
    }

    public string ForeachObs
    {
        set => Add(DataBinding.Foreach, value);
    }

    public string MarkingClick
    {
        set => Add(DataBinding.markingClick, value);
    }

    public string Attr
    {
        set => Add(DataBinding.attr, value);
    }

    public string Text
    {
        set => Add(DataBinding.text, value);
    }

    public string Visible
    {
        set => Add(DataBinding.visible, value);
    }

    public (string, DataBindType) Value
    {
        // A non-Default type also puts the value into the rupp entry built by ToString.
        set => Add(DataBinding.value, value.Item1, value.Item2);
    }

    public ValueUpdateEnum ValueUpdate
    {
        set
        {
            switch (value)
            {
                // NewValue writes both quoted words; any enum value not listed here adds nothing.
                case ValueUpdateEnum.NewValue:
                    Add(DataBinding.valueUpdate, "\"AfterKeyDown\", \"NewValue\"");
                    return;
                case ValueUpdateEnum.AfterKeyDown:
                    Add(DataBinding.valueUpdate, "\"AfterKeyDown\"");
                    return;
                default:
                    return;
            }
        }
    }

    public void SetValueUpdate(ValueUpdateEnum[] value)
    {
        // Enum values that are not mapped become empty strings.
        var arr = value.Select(a => a switch
        {
            ValueUpdateEnum.NewValue => "NewValue",
            ValueUpdateEnum.AfterKeyDown => "AfterKeyDown",
            _ => "",
        }).ToArray();

        // For example, {NewValue, AfterKeyDown} gives ['NewValue','AfterKeyDown'], while a single
        // NewValue gives NewValue unquoted; the array must hold at least one element.
        var str = value.Length > 1 ? "['" + string.Join("','", arr) + "']" : arr[0];
        Add(DataBinding.valueUpdate, str);
    }

    public string Options
    {
        set => Add(DataBinding.options, value);
    }

    public string OptionsValue
    {
        set => Add(DataBinding.optionsValue, value);
    }

    public string OptionsText
    {
        set => Add(DataBinding.optionsText, value);
    }

    public override string ToString()
    {
        string bindStr = "";
        // With no entries the result is an empty string, so no attribute is emitted.
        if (Items.OrEmptyIfNull().Any())
        {
            var data = Items.Select(a => a.Name + ": " + a.Value).ToList();

            // For example, an entry with value x and type Number becomes "{ x, number}", and the
            // whole group becomes "rupp: {{ x, number}}".
            var specialData = Items.Where(a => a.Type != DataBindType.Default).Select(a => $"{{ {a.Value}, {a.Type.ToString().ToLower()}}}");
            if (specialData.Any())
            {
                var spec = "rupp: {" + string.Join(",", specialData) + "}";
                data.Add(spec);
            }

            // The leading and trailing spaces let the result be spliced directly into a tag.
            bindStr = @" data-bind=""" + string.Join(",", data) + @""" ";
        }
        return bindStr;
    }
}

public class DataBindItem
{
    public string Name { get; set; }
    public string Value { get; set; }
    /// <summary>
    /// Unless it is set, this holds Default, so the entry is left out of the rupp group.
    /// </summary>
    public DataBindType Type { get; set; }
}

public enum DataBindType
{
    Default,
    Number,
    Bool,
    Function,
}
