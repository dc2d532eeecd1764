/*
 * Adds storage-type code 1000, which marks tasks held as pending for EIS.
 */
using MOT.Model;

namespace EvveTra.Model
{
	public class WCTaskStorageType : TaskStorageType
	{
		public const int PendingForEis = 1000;

		public WCTaskStorageType(int code) : base(code)
		{ }
	}
}
