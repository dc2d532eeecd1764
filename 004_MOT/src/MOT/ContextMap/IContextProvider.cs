/*
 * A one-method source of an IContext for code that needs one.
 */
namespace MOT.ContextMap
{
    public interface IContextProvider
    {
        IContext GetContext();
    }
}
