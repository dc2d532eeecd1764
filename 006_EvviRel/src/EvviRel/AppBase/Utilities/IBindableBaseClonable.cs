using EvviRel.AppBase.Model;

namespace EvviRel.AppBase.Utilities
{
	/// <summary>
	/// It is necessary for handle the cloning of BindableBase collections
	/// </summary>
    public interface IBindableBaseClonable
    {
	    /// <summary>
	    /// Returns a BindableBase, not the implementing type, so callers cast the result.
	    /// </summary>
	    BindableBase CloneField();
    }
}
