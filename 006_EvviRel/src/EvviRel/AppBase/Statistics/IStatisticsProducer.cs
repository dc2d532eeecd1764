/*
 * Statistics source that fills a caller-supplied list and can reset or close.
 */
using System.Collections.Generic;

namespace EvviRel.AppBase.Statistics
{
	public interface IStatisticsProducer
	{
		void CloseStatistics();
		void ResetStatistics();
		void CollectStatistics(List<Statistic> stats);
	}
}
