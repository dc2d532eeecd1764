/*
 * Entry restrictions grouped by hundreds: integer sign rules from 100, date at 200 and free text
 * at 300.
 */
namespace MOT.Communication.Datatypes.Lov
{
	public enum MLOVEntryRestriction
	{
		None = 0,

		Integer = 100,
		PositiveOnly = 101,
		NegativeOnly = 102,
		ZeroPositiveOnly = 103,
		ZeroNegativeOnly = 104,
		
		Date = 200,

		FreeText = 300
	}
}
