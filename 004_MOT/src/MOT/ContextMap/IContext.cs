/*
 * A named context that hands out ContextData, optionally by name, and can be persisted or erased.
 */
namespace MOT.ContextMap
{
    public interface IContext
    {
        ContextData GetData();
        ContextData GetData(string name);
        
        void Persist();

        string ContextName();

        void Erase();
    }
}
