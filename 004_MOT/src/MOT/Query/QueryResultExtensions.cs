using ch.evvirel.mlogistics.core;
using MOT.Sql;

namespace MOT.Query
{
	/// <summary>
	/// The row parsing of BaseClass, called on the result itself (result.ParseResultList&lt;T&gt;()).
	/// </summary>
	public static class QueryResultExtensions
	{
		public static QueryList<T> ParseResultList<T>(this QueryResult queryResult) where T : BaseClass, new()
		{
			return BaseClass.ParseResultList<T>(queryResult);
		}

		public static T ParseSingleResult<T>(this QueryResult queryResult) where T : BaseClass, new()
		{
			return BaseClass.ParseSingleResult<T>(queryResult);
		}
	}
}
