
namespace EvviRel.AppBase.Communication
{
	/// <summary>
	/// Connection encoding type.
	/// </summary>
	public enum ConnectionEncondig
	{
        /// <summary>
        /// Plain is the first member and so the default encoding.
        /// </summary>
        Plain,
        GZip
	}
}
