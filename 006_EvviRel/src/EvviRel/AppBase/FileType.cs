namespace EvviRel.AppBase;

/// <summary>
/// Image is 0, so a value that was never set reads as Image.
/// </summary>
public enum FileType
{
	Image,
	Document
}
