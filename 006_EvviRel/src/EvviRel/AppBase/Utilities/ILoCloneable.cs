namespace EvviRel.AppBase.Utilities
{
	/// <summary>
	/// Marks a type whose values Cloner copies deeply instead of sharing the reference.
	/// </summary>
	public interface ILoCloneable
	{
	}
}
