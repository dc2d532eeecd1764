/*
 * Byte order choice, with LittleEndian explicitly 0 and BigEndian 1.
 */
namespace EvviRel.AppBase.IO
{
	public enum Endianness
	{
		LittleEndian = 0,
		BigEndian = 1
	}
}
