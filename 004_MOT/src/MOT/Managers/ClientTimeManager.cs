/*
 * Measures the offset between this device's clock and the server clock, and stores it when it
 * improves on the stored value. Measuring runs three probe RPCs in a row. Each probe records the
 * local send and receive times and the server timestamp in a ProbeData. _computeOffset keeps the
 * probe with the smallest round trip. It replaces the shared ClientServerDateTimeAdjustment values
 * and reports the new difference to the server by RPC when no adjustment exists yet, or when the
 * new round trip beats the stored one by more than 1000 ms.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MOT.Communication.Datatypes;
using EvviRel.AppBase.Communication;
using EvviRel.AppBase.Communication.Datatypes;
using EvviRel.AppBase.Log;
using EvviRel.AppBase.Utilities;
using MOT.Utils;

namespace MOT.Managers
{
	public class ClientTimeManager
	{
		public const string UpdateCorrection = "updateCorrection";
		public const int MinTimeIntervalBetweenMeasureMin = 10;
		public const int NumberOfProbePerMeasuremnt = 3;
		public const int DeltaFromPreviousRTTMsec = 1000;
		
		/// <summary>
		/// Any failing probe throws out of this method, so no offset is computed from fewer than
		/// three probes.
		/// </summary>
		public static double Measuring(ICommunicationTransport ct)
		{
			Logger.info("ClientTimeManager.Measuring...");
			var results = new ProbeData[NumberOfProbePerMeasuremnt];
			for (var i = 0; i < NumberOfProbePerMeasuremnt; i++)
				results[i] = _measuring(ct);
			return _computeOffset(results, ct);
		}

		static double _computeOffset(ProbeData[] results, ICommunicationTransport ct)
		{
			// Strict less-than keeps the earlier probe on ties; the array always holds three
			// entries, so Aggregate never sees an empty sequence.
			var probeWithMinRTT = results.Aggregate((min, next) => next.GetRTT() < min.GetRTT() ? next : min);
			var currentTimeDiffMsec = probeWithMinRTT.GetTimeDiffMsec();
			// The server RPC is sent before the local fields change, so if it throws, the stored
			// diff and RTT keep their old values.
			if (ClientServerDateTimeAdjustment.HasValue() == false || _isBetterRTT(probeWithMinRTT))
			{
				Logger.info($"ClientTimeManager.ComputeOffset: Updating TimeDiff: '{currentTimeDiffMsec}' msec." +
					$"\n\t[old: {ClientServerDateTimeAdjustment.ClientServerDiff}] - RTT={probeWithMinRTT.GetRTT()}");
				_sendUpdateRpc(ct, Convert.ToInt64(currentTimeDiffMsec));
				ClientServerDateTimeAdjustment.ClientServerDiff = TimeSpan.FromMilliseconds(currentTimeDiffMsec);
				ClientServerDateTimeAdjustment.RTT = probeWithMinRTT.GetRTT();
			}
			Logger.info($"ClientTimeManager.ComputeOffset: next measuring not before: {DateTime.Now.AddMinutes(MinTimeIntervalBetweenMeasureMin)}");
			// Returns the chosen probe's local send time in milliseconds, not the computed
			// difference.
			return probeWithMinRTT.UTCMotTimestampTxMillis;
		}

		static void _logs(ProbeData probeWithMinRTT)
		{
			Logger.info("ClientTimeManager.ComputeOffset: " +
				(ClientServerDateTimeAdjustment.RTT > 0 ? $"new elapse RTT is smaller then previous ('{ClientServerDateTimeAdjustment.RTT}' > '{probeWithMinRTT.GetRTT()}'). " +
					$"MinDelta was {DeltaFromPreviousRTTMsec} sec.\n\t" : "") +
				"Setting new TimeDiff..");
		}

		static bool _isBetterRTT(ProbeData probeWithMinRTT)
		{
			// Example: stored RTT 1500 and new RTT 300 give 1200 > 1000, so it updates; a new RTT
			// of 600 gives 900, so it does not.
			var isBetterRTT = ClientServerDateTimeAdjustment.RTT - probeWithMinRTT.GetRTT() > DeltaFromPreviousRTTMsec;
			if (isBetterRTT)
				_logs(probeWithMinRTT);
			return isBetterRTT;
		}

		public class ProbeData
		{
			public double UTCMotTimestampTxMillis { get; set; }
			public double UTCMotTimestampRxMillis { get; set; }
			public double UTCServerTimestampMillis { get; set; }
			double _getTimestampAverageBetweenTxAndRx()
			{
				// Worked example: Tx=1000, Rx=1200, server=5100. server_offset is 4100, and
				// GetTimeDiffMsec gives 4100-100=4000, the server time minus the Tx/Rx midpoint.
				double server_offset = UTCServerTimestampMillis - UTCMotTimestampTxMillis;
				return Math.Round(server_offset);
			}

			/// <summary>
			/// Subtracting half the RTT turns the send-time offset into server time minus the Tx/Rx
			/// midpoint.
			/// </summary>
			public double GetTimeDiffMsec() => Math.Round(_getTimestampAverageBetweenTxAndRx() - GetRTT() / 2);
			public double GetRTT() => (UTCMotTimestampRxMillis - UTCMotTimestampTxMillis);
		}

		static void _sendUpdateRpc(ICommunicationTransport ct, long timeDiffMsec)
		{
			ct.SendRpcRequest(new MRpcMessage
			{
				MethodName = UpdateCorrection,
				ParamList = new List<object> { timeDiffMsec },
				Guid = MLApplication.MLInstance.CommunicationGuid
			}, null, MinTimeIntervalBetweenMeasureMin);
		}

		static ProbeData _measuring(ICommunicationTransport _ct)
		{
			var pd = new ProbeData();
			// Tx is taken before the blocking RPC and Rx after it, so the RTT covers the whole
			// request, including server processing.
			pd.UTCMotTimestampTxMillis = DateTimeUtils.ToJavaMillis(DateTime.Now);
			var result = _sendProbeRPC(_ct);
			pd.UTCMotTimestampRxMillis = DateTimeUtils.ToJavaMillis(DateTime.Now);
			if (result.Status != 0)
			{
				Logger.info($"ClientTimeManager.Measuring: failed [Status: {result.Status}]");
				// On a nonzero status, Value is cast to string for the message; on success it is
				// cast to long below.
				throw new Exception((string)result.Value);
			}
			pd.UTCServerTimestampMillis = (long)result.Value;
			return pd;
		}

		static MCommunicationResult _sendProbeRPC(ICommunicationTransport _ct)
			=> _ct.SendRpcRequest(new MRpcMessage
			{
				MethodName = "isConnectionAvailable",
				ParamList = new List<object> { true }
			}, null, MinTimeIntervalBetweenMeasureMin) as MCommunicationResult;
	}
}
