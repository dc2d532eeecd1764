namespace EvviRel.AppBase.UIXView.KOBinding.KOItems;

using System.Collections.Generic;
using System.Linq;
using EvviRel.AppBase.Utils;

public class KOLoMobiscroll : KOItem
{
    public const string KOLoMobiscrollKey = "value";
    public MobiscollConfig Config { get; set; }

    public KOLoMobiscroll(string property, MobiscollConfig config)
    {
        Value = property;
        Config = config;
    }

    public override string Renderer()
    {
        var result = new[]
        {
            $"{Key}:{{ {Value}: $data, mobiscroll: {{types: [{string.Join(",", Config.Types.Select(a => $"\"{a.GetTypeStr}\""))}]"
            , Config.MinTime.IsNullOrEmpty() ? "" : ",minTime:\"" + Config.MinTime + "\""
            , Config.MaxTime.IsNullOrEmpty() ? "" : ",maxTime:\"" + Config.MaxTime + "\""
            , Config.MinDate.IsNullOrEmpty() ? "" : ",minDate:\"" + Config.MinDate +"\""
            , Config.MaxDate.IsNullOrEmpty() ? "" : ",maxDate:\"" + Config.MaxDate + "\""
            , Config.StepMinute >= 1 ? $",amount:{Config.StepMinute}" : ""
            , Config.MinAmount.IsNullOrEmpty() ? "" : ",minAmount:\"" + Config.MinAmount + "\""
            , Config.MaxAmount.IsNullOrEmpty() ? "" : ",maxAmount:\"" + Config.MaxAmount + "\""
            , Config.Prefix.IsNullOrEmpty() ? "" : ",prefix:\"" + Config.Prefix + "\""
            , Config.Suffix.IsNullOrEmpty() ? "" : ",suffix:\"" + Config.Suffix + "\""
            , "}}"
        };
        return string.Concat(result);
    }

    protected override string _getKey()
    {
        return "mobiscroll";
    }
}

public class MobiscollConfig
{
    public List<MobiscrollTypes> Types { get; set; } = new List<MobiscrollTypes>();
    public string MinTime { get; set; }
    public string MaxTime { get; set; }
    public string MinDate { get; set; }
    public string MaxDate { get; set; }
    public int StepMinute { get; set; }
    public string MinAmount { get; set; }
    public string MaxAmount { get; set; }
    public string Prefix { get; set; }
    public string Suffix { get; set; }
    public bool NullableDate { get; set; }

    public MobiscollConfig(params MobiscrollTypes[] types)
    {
        Types.AddRange(types);
    }
}

public class MobiscrollTypes
{
    public static MobiscrollTypes Calendar = new MobiscrollTypes("calendar");
    public static MobiscrollTypes Datetime = new MobiscrollTypes("datetime");
    public static MobiscrollTypes Date = new MobiscrollTypes("date");
    public static MobiscrollTypes Time = new MobiscrollTypes("time");
    public static MobiscrollTypes Decimal = new MobiscrollTypes("decimal");
    public static MobiscrollTypes Currency = new MobiscrollTypes("currency");
    public static MobiscrollTypes Timespan = new MobiscrollTypes("timespan");

    private string _type;
    public string GetTypeStr {
        get => _type;
        private set => _type = value;
    }

    public MobiscrollTypes(string type)
    {
        GetTypeStr = type;
    }
}
