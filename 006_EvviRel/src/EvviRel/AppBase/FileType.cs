namespace EvviRel.AppBase;

/// <summary>
/// Image is 0, so a value that was never set reads as Image.
/// </summary>
public enum FileType
{
	Image,
	Document,
	/// <summary>
	/// Any kind of file; ALL is the same value.
	/// </summary>
	Any,
	ALL = Any
}
