/*
 * Defines the abstract contract for a binding: a named value, registration and removal of
 * property- and collection-change handlers, and string input through SetValue. Dispose calls the
 * virtual Dispose(bool) with true and suppresses finalization, so subclasses release resources by
 * overriding that hook.
 */
using System.Collections.Specialized;
using System.ComponentModel;

namespace EvviRel.AppBase.HtmlBinding;

/// <summary>
/// 绑定类
/// </summary>
public abstract class Bind : System.IDisposable
{
    public abstract string BindName { get; }

    public virtual object? Model { get; set; }

    /// <summary>
    /// 当前绑定对象值发生变化时通知本属性的属性更改处理程序。
    /// </summary>
    public abstract void AddPropertyChangedHandler(System.EventHandler<PropertyChangedEventArgs> value);

    /// <summary>
    /// 当前绑定对象值发生变化时通知本属性的属性更改处理程序。
    /// </summary>
    public abstract void RemovePropertyChangedHandler(System.EventHandler<PropertyChangedEventArgs> value);

    public abstract void AddCollectionChangedHandler(System.EventHandler<NotifyCollectionChangedEventArgs> value);

    public abstract void RemoveCollectionChangedHandler(System.EventHandler<NotifyCollectionChangedEventArgs> value);

    public abstract object? Value { get; }

    /// <summary>
    /// The new value always arrives as a string, so each subclass decides how to convert it to the
    /// bound value.
    /// </summary>
    public abstract void SetValue(string newvalue);

    #region Dispose

    public void Dispose()
    {
        Dispose(true);
        System.GC.SuppressFinalize(this);
    }

    protected virtual void Dispose(bool disposing)
    {
    }
    #endregion
}
