/*
 * Downloads conversations, their items and closed-conversation records from the server, hands them
 * to ConversationManager for storage, then advances the stored sync dates. Sync lets one run at a
 * time through a static flag. It reads the last sync dates, fetches closed conversations once
 * their hour period has passed, and queries conversations page by page. It then queries items for
 * the conversation ids the manager returns for that result, and saves all three lists in one call.
 * Step timings are gathered in a string builder and logged when the run ends, whether it succeeded
 * or threw.
 */
using Jint.Native.Function;
using MOT.Query;
using MOT.Sql;
using MOT.Sql.sync.conversation;
using MOT.Synchronization;
using System;
using System.Linq;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;
using ch.evvirel.mlogistics.core;
using EvviRel.AppBase;
using Log = EvviRel.AppBase.Log;
using EvviRel.AppBase.Log;
using EvviRel.AppBase.Utilities;
using EvviRel.AppBase.Utils;

namespace MOT.Messaging
{
	public class ConversationSyncHandler : IQuerySyncHandler
	{
		public const string Conversation = "Conversation";
		public const string ConversationItem = "ConversationItem";
		public const string ClosedConversation = "ClosedConversation";

		/// <summary>
		/// Guards only the _executing flag: the lock is held just for the test-and-set, not for the
		/// whole sync, so a second caller returns at once instead of waiting.
		/// </summary>
		private static readonly object LockExec = new object();

		private static ConversationSyncHandler _instance;

		private static bool _executing;
		
		protected StringBuilder _sb;

		/// <summary>
		/// Static so the static paging loop can read it and show progress text only during a forced
		/// run.
		/// </summary>
		private static bool _forced;
		/// <summary>
		/// Page size: each request covers rows MinRecord to MinRecord + 1999, e.g. the second page
		/// asks for rows 2000 to 3999.
		/// </summary>
		private const int _maxRecord = 2000;

		
		public string GetDisplayLabel()
		{
			return MApplication.Translate("Synchronization.Messages", "Messages");
		}

		public string GetKey()
		{
			return "Messaging";
		}

		/// <summary>
		/// Created on first access through the application factory, which may return a subclass
		/// that overrides the virtual query and result hooks.
		/// </summary>
		public static ConversationSyncHandler Instance => _instance ?? (_instance = CreateInstanceOf());

		private static ConversationSyncHandler CreateInstanceOf()
		{
			return MLApplication.MLInstance.CreateConversationSyncHandler();
		}

		/// <summary>
		/// Returns true only to the caller that turns the flag from false to true; that caller must
		/// call _releaseLock, which Sync does in its finally block.
		/// </summary>
		private static bool _tryToAcquireLock()
		{
			lock (LockExec)
			{
				if (_executing)
				{
					return false;
				}
				_executing = true;
				return true;
			}
		}

		private static void _releaseLock()
		{
			lock (LockExec)
			{
				_executing = false;
			}
		}

		public virtual bool IsEnableLoopSolutionForQuery => true;
		/// <summary>
		/// Returns without work when there is no synchronization manager or another sync holds the
		/// flag; any exception is logged and rethrown, and the flag is released in finally.
		/// </summary>
		public void Sync(bool forced, object pars = null)
		{
			if (MLApplication.MLInstance.MOTModel.SynchronizationManager == null)
			{
				return;
			}
			if (!_tryToAcquireLock())
			{
				return;
			}
			_sb = new StringBuilder();
			_forced = forced;
			try
			{
				if (_forced) {
					MApplication.Instance.SetProgressMessage(MApplication.Translate("Conversation.Download", "Downloading Conversation"), true);
				}
				// A forced run sets the conversation and item dates to DateTime.MinValue, so
				// everything is fetched again.
				LastSyncInfo lastSyncInfo = GetLastSyncInfo(_forced);
				var swTimeL = Stopwatch.StartNew();
				QueryList<QrClosedConversation> closList = GetClosedConversation(lastSyncInfo);
				_sb.AppendLine($"***** GetClosedConversation: '{swTimeL.Elapsed.TotalMilliseconds}' ms");
				swTimeL.Restart();
				ConversationQueriesResult queriesRes = PerformConversationsQry(lastSyncInfo);
				_sb.AppendLine($"***** PerformConversationsQry: '{swTimeL.Elapsed.TotalMilliseconds}' ms");
				if (_forced) {
					MApplication.Instance.SetProgressMessage(MApplication.Translate("Conversation.Saving", "Saving Conversations"), true);
				}

				swTimeL.Restart();
				// Saving happens before the conversation and item dates move, so if saving throws
				// those dates stay put and the next run fetches the same rows again.
				ConversationManager.Instance.SaveSyncResult(queriesRes.Conversations, queriesRes.Items, closList);
				_sb.AppendLine($"***** called ConversationStorage.Instance.SaveSyncResult: '{swTimeL.Elapsed.TotalMilliseconds}' ms");

				// The next sync date is pulled back by twice the paging time, so rows changed on
				// the server while the pages were read are fetched again. Example: newest change
				// at 10:00:00.000 and 300 ms of paging give 09:59:59.400.
				// Conversations without MAX_ITEM_UPDATE_DT are skipped by Max; with none dated the
				// date is not moved.
				DateTime? newest = queriesRes.Conversations.Max(c => c.MAX_ITEM_UPDATE_DT);
				if (newest.HasValue)
				{
					MLApplication.MLInstance.MOTModel.SynchronizationManager
						.RefreshSynchronizationDate(Conversation,
							newest.Value.AddMilliseconds(-queriesRes.ConversationElapsedMsec * 2));
				}

				RefreshSynchDtConversationItem(queriesRes);
			}
			catch (Exception e)
			{
				Log.Logger.error(e);
				throw;
			}
			finally
			{
				Log.Logger.info($"{this}.Sync: LOGGING TIMES *****\n{_sb}\n***************");
				_releaseLock();
			}
		}

		/// <summary>
		/// Pulls the item date back by 1.5 times the item paging time, e.g. newest UPDATE_DT
		/// 10:00:00.000 and 400 ms give 09:59:59.400; with no items the date is not moved.
		/// </summary>
		protected virtual void RefreshSynchDtConversationItem(ConversationQueriesResult queriesRes)
		{
			if (queriesRes.Items.Any())
			{
				MLApplication.MLInstance.MOTModel.SynchronizationManager
					.RefreshSynchronizationDate(ConversationItem,
						queriesRes.Items.Max(c => c.UPDATE_DT).AddMilliseconds(-queriesRes.ItemElapsedMsec * 1.5));
			}
		}

		protected ConversationQueriesResult PerformConversationsQry(LastSyncInfo lastSyncInfo)
		{
			// The looping implementation is used unless a subclass overrides
			// IsEnableLoopSolutionForQuery to false.
			return IsEnableLoopSolutionForQuery ? LoopingQueryImp(lastSyncInfo) : MasterAndSubQueryImpl(lastSyncInfo);
		}

		
		/// <summary>
		/// Conversations are paged first; items are queried only when at least one conversation
		/// came back, and only for the ids the manager chooses from them.
		/// </summary>
		private ConversationQueriesResult LoopingQueryImp(LastSyncInfo lastSyncInfo)
		{
			var res = new ConversationQueriesResult()
			{
				Conversations = new List<IConversation>(), Items = new List<IConversationItem>()
			};
			bool inLoop = false;
			var sw = Stopwatch.StartNew();
			var convQParams = ConversationQueryParamsBuilder(lastSyncInfo);
			_loopQuerySkeletonF(GetConversationQueryRequest(convQParams),
								qr => res.Conversations.AddRange(GetConversationQrResult(qr)), ref inLoop);
			var elapsed = sw.Elapsed.TotalMilliseconds;
			_sb.AppendLine($"***** Get Conversation: '{elapsed}' [Conversation]");
			// Elapsed time is kept only when more than one page was read; after a single page it
			// stays 0, so the sync date is set to the newest change without pulling it back.
			if (inLoop)
			{
				res.ConversationElapsedMsec = elapsed;
			}

			// With no conversations the item query is skipped and Items remains the empty list
			// created above.
			if (res.Conversations.IsNullOrEmpty())
			{
				return res;
			}

			inLoop = false;
			sw.Restart();
			var prefConvIds = ConversationManager.Instance.GetPreferredConversationIds(res);
			res.Items = ExecConversationItemQueryLoopF(lastSyncInfo, prefConvIds, sw, ref inLoop)
				.OrEmptyIfNull().ToList();
			if (inLoop)
			{
				// The stopwatch was stopped inside ExecConversationItemQueryLoopF, so this is the
				// item query time only.
				res.ItemElapsedMsec = sw.ElapsedMilliseconds;
			}

			return res;
		}

		// ReSharper disable once UnusedMethodReturnValue.Global
		public IEnumerable<IConversationItem> ExecConversationItemQueryLoopF(LastSyncInfo lastSyncInfo, IEnumerable<long> conversationIds,
			Stopwatch sw, ref bool inLoop)
		{
			// With no conversation ids no request is sent and an empty list comes back; otherwise
			// every page's items are appended in page order.
			var conversItems = new List<IConversationItem>();
			if (conversationIds.Any())
			{
				_loopQuerySkeletonF(GetConversationItemQueryRequestSA(ConversationItemQueryParamsBuilder(lastSyncInfo.ItemDT, conversationIds)),
					qr => conversItems.AddRange(GetConversationItemsSAQrResult(qr)), ref inLoop, MApplication.Translate("Messaging.DownloadConversationItems", "Download Items"));
				sw.Stop();
				_sb.AppendLine($"***** Get Item Conversation: '{sw.ElapsedMilliseconds}' [Items]");
			}

			return conversItems;
		}

		/// <summary>
		/// Calls handleStepResult for every page, the last one included, and sets inLoop once any
		/// page reports the row limit exceeded; progress text appears only in a forced run with a
		/// message, so only the item loop shows it.
		/// </summary>
		private static void _loopQuerySkeletonF(QueryRequest qr, Action<QueryResult> handleStepResult, ref bool inLoop, string progressMsg = null)
		{
			var index = 0;
			while (true)
			{
				qr.MinRecord = index;
				qr.MaxRecord = index + _maxRecord - 1;
				if (_forced && !string.IsNullOrEmpty(progressMsg))
				{
					MApplication.Instance.SetProgressMessage(progressMsg+$"...\n#{qr.MinRecord} => #{qr.MaxRecord}", true);
				}

				QueryResult qQueryResult = qr.executeSync();
				handleStepResult(qQueryResult);
				if (!qQueryResult.MaxRowExceeded)
				{
					break;
				}
				inLoop = true;
				// Moves the window by one page: 0 to 1999, then 2000 to 3999, and so on until a
				// page fits.
				index = index + _maxRecord;
			}
		}

		private ConversationQueryParams ConversationQueryParamsBuilder(LastSyncInfo lastSyncTime)
		{
			return new ConversationQueryParams() { LastSyncInfo = lastSyncTime };
		}

		private static ConversationItemQueryParams ConversationItemQueryParamsBuilder(DateTime lastSyncTime,
			IEnumerable<long> conversationIds = null)
		{
			// A null id sequence stays null; otherwise the ids are copied into a new list.
			return new ConversationItemQueryParams()
						{
							LastConvSyncDt = lastSyncTime,
							ConversationIds = conversationIds?.ToList()
						};
		}
		
		[Obsolete("Replaced with LoopingQueryImp")]
		private ConversationQueriesResult MasterAndSubQueryImpl(LastSyncInfo lastSyncInfo)
		{
			// Sends one multiple request, with conversations as master and items as sub request,
			// and no paging, so both elapsed times stay 0 and the sync dates are not pulled back.
			var res = new ConversationQueriesResult();
			var mqr = new MultipleQueryRequest()
			{
				MasterRequest = GetConversationQueryRequest(ConversationQueryParamsBuilder(lastSyncInfo))
			};
			_initSyncSubQueries(mqr, new ConversationItemQueryParams() { LastConvSyncDt = lastSyncInfo.ItemDT});

			mqr.ExecuteSync();

			res.Conversations = GetConversationQrResult(mqr)?.ToList();
			res.Items = GetConversationItemsQrResult(mqr)?.ToList();

			var cc = res.Conversations?.Count() ?? 0;
			var ci = res.Items?.Count() ?? 0;
			// More than 800 conversations or items in one response are logged as a warning.
			if (cc > 800 || ci > 800)
			{
				Log.Logger.warn($"{this}.Sync: Conversations: #{cc} - Items: #{ci}");
			}
			return res;
		}
		
		/// <summary>
		/// The closed-conversation date is always read from storage, even in a forced run.
		/// </summary>
		protected virtual LastSyncInfo GetLastSyncInfo(bool forced)
		{
			SynchronizationManager synMgr = MLApplication.MLInstance.MOTModel.SynchronizationManager;
			LastSyncInfo lastSyncTime = new LastSyncInfo()
			{
				ConversationDT = forced ? DateTime.MinValue : synMgr.GetSynchronizationDate(Conversation),
				ItemDT = forced ? DateTime.MinValue : synMgr.GetSynchronizationDate(ConversationItem),
				LastClosedSyncTime = synMgr.GetSynchronizationDate(ClosedConversation),
			};
			return lastSyncTime;
		}

		/// <summary>
		/// Returns null when there is nothing to fetch: on the first run with no conversation
		/// update date known, or when the hour period has not yet passed.
		/// </summary>
		private QueryList<QrClosedConversation> GetClosedConversation(LastSyncInfo lastSyncInfo)
		{
			QueryList<QrClosedConversation> closList = null;
			if (lastSyncInfo.LastClosedSyncTime == DateTime.MinValue)
			{
				var minSerDate = ConversationManager.Instance.GetConversationMinUpdateDT();
				if(!minSerDate.HasValue){
					return closList;
				}
				// LastSyncInfo is a struct passed by value, so this assignment changes only this
				// method's copy and is used just for the query below.
				lastSyncInfo.LastClosedSyncTime = minSerDate.Value;
			}
			else if(!_isClosedIntervalElapsed(lastSyncInfo.LastClosedSyncTime))
			{
				return closList;
			}

			// Taken before the request, so closures recorded while the query runs fall after the
			// stored date and are fetched next time.
			var currentTime = DateTime.Now;
			closList = QrClosedConversation.GetListSynchrounous<QrClosedConversation>(lastSyncInfo.LastClosedSyncTime, null, null, null, int.MaxValue);
			if (!closList.IsNullOrEmpty())
			{
				Log.Logger.info($"{this}.GetClosedConversation: to be deleted, ids: {string.Join(", ", closList.Select(c => c.ID))}");
			}

			MLApplication.MLInstance.MOTModel.SynchronizationManager
				.RefreshSynchronizationDate(ClosedConversation, currentTime);
			return closList;
		}

		private static bool _isClosedIntervalElapsed(DateTime lastClosedSync)
		{
			var hourPeriod = ConversationManager.Instance.GetClosedConversationHourPeriod();
			// With a period of 24 hours and a last sync at 08:00, closed conversations are fetched
			// again only once the current time is after 08:00 the next day.
			return DateTime.Now.After(lastClosedSync.AddHours(hourPeriod));
		}

		[Obsolete("see MasterAndSubQueryImpl")]
		private void _initSyncSubQueries(MultipleQueryRequest mqr, ConversationItemQueryParams qrParams)
		{
			mqr.AddSubRequest<QrConversationItem>(GetConversationItemQueryRequest(qrParams));
		}

		protected virtual IEnumerable<IConversation> GetConversationQrResult(MultipleQueryRequest mqr)
		{
			return mqr.GetMasterResult<QrConversation>();
		}

		protected virtual IEnumerable<IConversation> GetConversationQrResult(QueryResult qr)
		{
			return qr.ParseResultList<QrConversation>();
		}

		protected virtual IEnumerable<IConversationItem> GetConversationItemsQrResult(MultipleQueryRequest mqr)
		{
			return mqr.GetQueryList<QrConversationItem>();
		}

		protected virtual IEnumerable<IConversationItem> GetConversationItemsSAQrResult(QueryResult qr)
		{
			return qr.ParseResultList<QrConversationItemStandalone>();
		}

		protected virtual QueryRequest GetConversationQueryRequest(ConversationQueryParams qParams)
		{
			// Conversations are selected with both the conversation date and the item date.
			return QrConversation.GetQueryRequest(qParams.LastSyncInfo.ConversationDT, qParams.LastSyncInfo.ItemDT);
		}
		
		[Obsolete("see MasterAndSubQueryImpl, replace with GetConversationItemQueryRequestSA")]
		private QueryRequest GetConversationItemQueryRequest(ConversationItemQueryParams qParams)
		{
			return QrConversation.GetQueryRequest(qParams.LastConvSyncDt, qParams.LastConvSyncDt, null,null,null, int.MaxValue);
		}
		
		protected virtual QueryRequest GetConversationItemQueryRequestSA(ConversationItemQueryParams qParams)
		{
			// ConversationIds comes from a non-empty id list in the looping path, so ToArray has a
			// list to copy.
			return QrConversationItemStandalone.GetQueryRequest(qParams.LastConvSyncDt, qParams.ConversationIds.ToArray());
		}

		public static void ResetClosedConversationSyncDt()
		{
			// Locking on Instance creates the handler if needed; it does not touch LockExec, so it
			// does not wait for a running Sync.
			lock (Instance)
			{
				//reset synchronization date ClosedConversation
				SynchronizationManager.ResetSynchronizationDate(ClosedConversation);
			}
		}

		public struct ConversationQueryParams
		{
			public LastSyncInfo LastSyncInfo { get; set; }
		}
		
		protected struct ConversationItemQueryParams
		{
			public DateTime LastConvSyncDt { get; set; }
			
			public List<long> ConversationIds { get; set; }
		}

		/// <summary>
		/// Elapsed fields hold milliseconds and stay 0 unless a query needed more than one page.
		/// </summary>
		public struct ConversationQueriesResult
		{
			public List<IConversation> Conversations;
			public List<IConversationItem> Items;
			public double ConversationElapsedMsec;
			public double ItemElapsedMsec;
		}
		
		/// <summary>
		/// A struct, so each method that receives it works on its own copy.
		/// </summary>
		public struct LastSyncInfo
		{
			public DateTime ConversationDT;
			public DateTime ItemDT;
			public DateTime LastClosedSyncTime;
		}
	}
}
