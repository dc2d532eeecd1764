/*
 * Carries the outcome of a host call back to JavaScript as a struct whose three properties
 * serialize under the lowercase JSON names status, value and reason through the Newtonsoft.Json
 * attributes.
 */
namespace EvviRel.AppBase.InteropManager;

using Newtonsoft.Json;

/// <summary>
/// 本对象是【WinForms或WPF宿主程序】提供给【Native端的JS代码】的互操作对象的调用结果类型
/// </summary>
public struct InteropResult
{
    /// <summary>
    /// 内部的Status字段，包含本次调用的状态结果。
    /// </summary>
    [JsonProperty(PropertyName = "status")]
    public string Status
    {
        get; set;
    }

    /// <summary>
    /// 内部的Value字段表示【业务调用者】自行定义的封装在InteropResult对象中，使 之可以Json序列化传递至Js端的业务返回数据对象。
    /// </summary>
    [JsonProperty(PropertyName = "value")]
    public object Value
    {
        get; set;
    }

    /// <summary>
    /// 内部的Reason字段表示【业务调用者】在调用出错时向用户解释返回调用结果出错原因的字符串
    /// </summary>
    [JsonProperty(PropertyName = "reason")]
    public string Reason
    {
        get; set;
    }
}
