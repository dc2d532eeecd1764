/*
 * Tracks the device's call and connectivity state as one Android PhoneStateListener and reports it
 * as named statistics through a StatisticsPool. init must run first: it fetches the telephony and
 * connectivity services. Once READ_PHONE_STATE is granted, either at once or after a permission
 * request, it seeds the statistics and registers for service, call, data-connection and
 * signal-strength callbacks. Call-state callbacks add off-hook seconds to PhoneServiceHoldTime.
 * Data-connection callbacks re-read connectivity one second later on a background task, and
 * signal-strength callbacks only log. Collect and close calls are passed straight to the pool,
 * while reset re-seeds the statistics from the current state.
 */
using Android.Content;
using Android.Telephony;
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;
using Android;
using Android.Net;
using System.Linq;
using EvviRel.AppBase.Statistics;

namespace EvviRel.PlatformAndroid
{
	namespace Utilities
	{
		public class DeprecatedPhoneStateListener : PhoneStateListener, IStatisticsProducer
		{
			/// <summary>
			/// Every other member reads or writes this pool by the six names registered in the
			/// constructor, so keys used elsewhere must match those strings exactly.
			/// </summary>
			private StatisticsPool Statistics = new StatisticsPool();

			/// <summary>
			/// A single instance is created eagerly, and the constructor is private, so all callers
			/// share these statistics and baseline fields.
			/// </summary>
			private static readonly DeprecatedPhoneStateListener instance = new DeprecatedPhoneStateListener();
			public static DeprecatedPhoneStateListener Instance
			{
				get
				{
					return instance;
				}
			}

			private DeprecatedPhoneStateListener()
			{
				// Names are registered here so that later Initialize, Update and Get calls have an
				// entry to act on.
				Statistics.Add("PhoneServiceHoldTime");
				Statistics.Add("PhoneServiceLANDisconnected");
				Statistics.Add("PhoneServiceWLANConnected");
				Statistics.Add("PhoneServiceCellularConnected");
				Statistics.Add("LTE");
				Statistics.Add("3G");
			}

			private TelephonyManager telephonyManager;
			private ConnectivityManager connectivityManager;
			/// <summary>
			/// Baseline for signal-change detection. Both stay at their defaults until
			/// OnSignalStrengthsChanged stores them, which happens only in its pre-N branch.
			/// </summary>
			private NetworkType lastNetworkType;
			private SignalStrength lastSignalStrength;

			/// <summary>
			/// telephonyManager and connectivityManager stay null until this runs, and every other
			/// method dereferences them, so init must come first.
			/// </summary>
			public void init(Context c)
			{
				telephonyManager = (TelephonyManager)c.GetSystemService(Context.TelephonyService);
				connectivityManager = c.GetSystemService(Context.ConnectivityService) as ConnectivityManager;

				// Current state is read before Listen registers for callbacks. Both steps need the
				// phone-state permission, so they are wrapped in an action that can be deferred
				// until the permission is granted.
				Action readOperatorDetails = new Action(() => 
				{
					doReadConnectivityInfos();
					telephonyManager.Listen(this, PhoneStateListenerFlags.ServiceState | PhoneStateListenerFlags.CallState | PhoneStateListenerFlags.DataConnectionState | PhoneStateListenerFlags.SignalStrengths);
				});

				if (MainActivity.Instance.PermissionGranted(Manifest.Permission.ReadPhoneState))
				{
					readOperatorDetails();
				}
				else
				{
					// If the user grants the permission, the same action runs. The two other
					// outcomes are empty actions, which leave the listener unregistered and the
					// statistics unseeded.
					MainActivity.Instance.RequestPermission(Manifest.Permission.ReadPhoneState, EvviRel.AppBase.MApplication.Translate("darMitWizGraPerSta", "permissionDeniedNotice"), readOperatorDetails, new Action(() => { }), new Action(() => { }));

				}
			}

			private void doReadConnectivityInfos()
			{
				// Hold time is seeded only when READ_PHONE_NUMBERS is granted; true means a call
				// is already off-hook at seeding time.
				if (MainActivity.Instance.PermissionGranted(Manifest.Permission.ReadPhoneNumbers))
				{
					Statistics.Initialize("PhoneServiceHoldTime", telephonyManager.CallState == CallState.Offhook);
				}

				Network networkInfo = connectivityManager.ActiveNetwork;
				// Capabilities are fetched only for a non-null active network. When there is no
				// network, nc stays null and the device counts as offline.
				NetworkCapabilities? nc = networkInfo == null ? null : connectivityManager.GetNetworkCapabilities(networkInfo);

				string networkClass = GetNetworkClass();

				bool isOnline = nc != null;

				bool isWifi = nc != null && nc.HasTransport(TransportType.Wifi);
				bool isCellular = nc != null && nc.HasTransport(TransportType.Cellular);

				Statistics.Initialize("PhoneServiceLANDisconnected", !isOnline);
				Statistics.Initialize("PhoneServiceWLANConnected", isWifi && isOnline);
				Statistics.Initialize("PhoneServiceCellularConnected", isCellular && isOnline);
				// networkClass is null when permission is missing or the type is unmapped, and
				// then both LTE and 3G are false. For example, on Wi-Fi alone isCellular is false,
				// so both are false whatever the class.
				Statistics.Initialize("LTE", isCellular && networkClass == "LTE");
				Statistics.Initialize("3G", isCellular && networkClass == "3G");
			}

			/// <summary>
			/// Uses the same derivation as doReadConnectivityInfos, but it logs the flags and
			/// passes them to Update instead of Initialize.
			/// </summary>
			public void GatherConnectivityInfos()
			{
				Network networkInfo = connectivityManager.ActiveNetwork;
				NetworkCapabilities? nc = networkInfo == null ? null : connectivityManager.GetNetworkCapabilities(networkInfo);

				string networkClass = GetNetworkClass();

				bool isOnline = nc != null;

				bool isWifi = nc != null && nc.HasTransport(TransportType.Wifi);
				bool isCellular = nc != null && nc.HasTransport(TransportType.Cellular);

				EvviRel.AppBase.Log.Logger.info($"online:{isOnline}, wlan:{isWifi}, cellular:{isCellular}, network class:{networkClass}");

				Statistics.Update("PhoneServiceLANDisconnected", !isOnline);
				Statistics.Update("PhoneServiceWLANConnected", isWifi && isOnline);
				Statistics.Update("PhoneServiceCellularConnected", isCellular && isOnline);
				Statistics.Update("LTE", isCellular && networkClass == "LTE");
				Statistics.Update("3G", isCellular && networkClass == "3G");
			}

			/// <summary>
			/// Maps the data network type to "LTE" or "3G". It returns null when
			/// ACCESS_NETWORK_STATE is not granted or the type is in neither group, for example
			/// Unknown. On N and later DataNetworkType is read; earlier versions use the
			/// NetworkType property.
			/// </summary>
			public string GetNetworkClass()
			{
				NetworkType networkType = NetworkType.Unknown;
				if(!MainActivity.Instance.PermissionGranted(Manifest.Permission.AccessNetworkState))
				{
					return null;
				}
				if( Android.OS.Build.VERSION.SdkInt >= Android.OS.BuildVersionCodes.N)
				{
					networkType = telephonyManager.DataNetworkType;
				}
				else
				{
					networkType = telephonyManager.NetworkType;
				}
				switch (networkType)
				{
					//2G:
					case NetworkType.Gprs:
					case NetworkType.Edge:
					case NetworkType.Cdma:
					case NetworkType.OneXrtt:
					case NetworkType.Iden:
						return "3G";
					//3G:
					case NetworkType.Umts:
					case NetworkType.Evdo0:
					case NetworkType.EvdoA:
					case NetworkType.Hsdpa:
					case NetworkType.Hsupa:
					case NetworkType.Hspa:
					case NetworkType.EvdoB:
					case NetworkType.Ehrpd:
					case NetworkType.Hspap:
						return "3G";

					//4G:
					case NetworkType.Lte:
						return "LTE";
					default:
						return null;
				}
			}

			

			public void CollectStatistics(List<Statistic> stats)
			{
				Statistics.CollectStatistics(stats);
			}

			public void CloseStatistics()
			{
				Statistics.CloseStatistics();
			}

			/// <summary>
			/// Resetting re-seeds every statistic from the current state through Initialize instead
			/// of clearing stored values.
			/// </summary>
			public void ResetStatistics()
			{
				doReadConnectivityInfos();
			}

			public override void OnServiceStateChanged(ServiceState serviceState)
			{
				base.OnServiceStateChanged(serviceState);

				// Math.Min keeps Substring in range, so the state text is cut to 100 characters
				// and shorter text is logged whole.
				string details = serviceState.ToString();
				EvviRel.AppBase.Log.Logger.info($"serviceState.State:{serviceState.State}, serviceState.OperatorAlphaLong:{serviceState.OperatorAlphaLong} - serviceState:{details.Substring(0, Math.Min(100, details.Length))}");
			}

			public override void OnCallStateChanged(CallState state, string incomingNumber)
			{
				base.OnCallStateChanged(state, incomingNumber);

				EvviRel.AppBase.Log.Logger.info("CallStateChanged:" + state.ToString());
				switch (state)
				{
					case CallState.Idle:
						Statistic stat = Statistics.Get("PhoneServiceHoldTime");
						// StartDt is only set on Offhook, so an Idle that follows no Offhook adds
						// nothing. StartDt is cleared after the span is added, so a second Idle
						// without a new Offhook adds nothing.
						if (stat.StartDt.HasValue)
						{
							// For example, going off-hook at 10:00:00 and idle at 10:02:30 adds
							// 150 seconds to Val.
							stat.Val = stat.Val + (DateTime.Now - stat.StartDt.Value).TotalSeconds;
							stat.StartDt = null;
						}
						break;
					case CallState.Offhook:
						// Marks the start of the hold span, which a later Idle turns into seconds.
						// A second Offhook before any Idle restarts the span from now.
						Statistics.Get("PhoneServiceHoldTime").StartDt = DateTime.Now;
						AppBase.MApplication.Instance.OnCallEnd();
						break;
					case CallState.Ringing:
						AppBase.MApplication.Instance.OnPhoneRinging();
						break;
					default:
						break;
				}

			}

			/// <summary>
			/// Doc: https://developer.android.com/reference/android/telephony/SignalStrength
			/// </summary>
			/// <param name="signalStrength"></param>
			public override void OnSignalStrengthsChanged(SignalStrength signalStrength)
			{
				base.OnSignalStrengthsChanged(signalStrength);

				// Logging is skipped when every value that hasChanges compares still matches the
				// stored baseline.
				if (!hasChanges(signalStrength))//android internal may doublegate messages...
				{
					return;
				}

				StringBuilder summary = new StringBuilder();
				summary.Append("\n");

				NetworkType networkType = NetworkType.Unknown;
				// Above N, only a changed network type and, from Q onward, each cell's class,
				// level, dBm and ASU are logged. This branch never stores the baseline, so
				// hasChanges keeps returning true here.
				if (Android.OS.Build.VERSION.SdkInt > Android.OS.BuildVersionCodes.N)
				{
					networkType = telephonyManager.DataNetworkType;
					if (networkType != lastNetworkType)
					{
						summary.Append("NetworkType:" + networkType.ToString());
					}

					if (Android.OS.Build.VERSION.SdkInt >= Android.OS.BuildVersionCodes.Q)
					{
						var cellStrenghts = signalStrength?.CellSignalStrengths;
						if (cellStrenghts != null)
						{
							foreach (var cell in cellStrenghts)
							{
								summary.Append("cell-strength-class" + cell.GetType().Name);
								summary.Append("cell-strength-value" + cell.Level.ToString());
								summary.Append("cell-strength-dbm" + cell.Dbm.ToString());
								summary.Append("cell-strength-asu" + cell.AsuLevel.ToString());
							}
						}
					}
				}
				else
				{
					networkType = telephonyManager.NetworkType;
					if (networkType != lastNetworkType)
					{
						summary.Append("NetworkType:" + networkType.ToString());
					}

					// In this branch each field is appended only when it differs from the
					// baseline, or on every field when no baseline has been stored yet.
					if (lastSignalStrength is null || signalStrength.IsGsm != lastSignalStrength.IsGsm)
					{
						summary.Append("\ngsm:" + signalStrength.IsGsm);
					}

					if (lastSignalStrength is null || signalStrength.GsmSignalStrength != lastSignalStrength.GsmSignalStrength)
					{
						summary.Append("\ngsm-level:" + signalStrength.GsmSignalStrength.ToString());
					}

					if (lastSignalStrength is null || signalStrength.GsmBitErrorRate != lastSignalStrength.GsmBitErrorRate)
					{
						summary.Append("\ngsm-bit_err:" + signalStrength.GsmBitErrorRate.ToString());
					}

					if (lastSignalStrength is null || signalStrength.CdmaDbm != lastSignalStrength.CdmaDbm)
					{
						summary.Append("\ncdma-dbm:" + signalStrength.CdmaDbm.ToString() + "dBm");
					}

					if (lastSignalStrength is null || signalStrength.CdmaEcio != lastSignalStrength.CdmaEcio)
					{
						// Ec/Io is divided by 10.0 to print in dB; a CdmaEcio of -75 prints as
						// -7.5dB.
						summary.Append("\ncdma-ecio:" + (signalStrength.CdmaEcio / 10.0) + "dB");
					}

					if (lastSignalStrength is null || signalStrength.EvdoDbm != lastSignalStrength.EvdoDbm)
					{
						summary.Append("\nevdo-dbm:" + signalStrength.EvdoDbm.ToString() + "dBm");
					}

					if (lastSignalStrength is null || signalStrength.EvdoEcio != lastSignalStrength.EvdoEcio)
					{
						summary.Append("\nevdo-ecio:" + (signalStrength.EvdoEcio / 10.0) + "dB");
					}

					if (lastSignalStrength is null || signalStrength.EvdoSnr != lastSignalStrength.EvdoSnr)
					{
						summary.Append("\nevdo-snr:" + signalStrength.EvdoSnr.ToString());
					}

					// The baseline stored here is what hasChanges and the next callback compare
					// against.
					lastNetworkType = telephonyManager.NetworkType;
					lastSignalStrength = signalStrength;
				}

				EvviRel.AppBase.Log.Logger.info("SignalStrengthsChanged:" + summary.ToString());
			}

			/// <summary>
			/// Returns true when no baseline exists or when the network type or any compared GSM,
			/// CDMA or EVDO field differs. It returns false only when all of them match.
			/// </summary>
			private bool hasChanges(SignalStrength _signalStrength)
			{
				if (lastSignalStrength is null)
				{
					return true;
				}

				if (telephonyManager.NetworkType != lastNetworkType)
				{
					return true;
				}

				if (_signalStrength.IsGsm != lastSignalStrength.IsGsm)
				{
					return true;
				}

				if (_signalStrength.GsmSignalStrength != lastSignalStrength.GsmSignalStrength)
				{
					return true;
				}

				if (_signalStrength.GsmBitErrorRate != lastSignalStrength.GsmBitErrorRate)
				{
					return true;
				}

				if (_signalStrength.EvdoEcio != lastSignalStrength.EvdoEcio)
				{
					return true;
				}

				if (_signalStrength.CdmaEcio != lastSignalStrength.CdmaEcio)
				{
					return true;
				}

				if (_signalStrength.CdmaDbm != lastSignalStrength.CdmaDbm)
				{
					return true;
				}

				if (_signalStrength.EvdoDbm != lastSignalStrength.EvdoDbm)
				{
					return true;
				}

				if (_signalStrength.EvdoSnr != lastSignalStrength.EvdoSnr)
				{
					return true;
				}
				return false;
			}

			public override void OnDataConnectionStateChanged(DataConnectionStatus state, NetworkType networkType)
			{
				base.OnDataConnectionStateChanged(state, networkType);
				EvviRel.AppBase.Log.Logger.info($"OnDataConnectionStateChanged: state={state.ToString()},networkType={networkType.ToString()}");
				// The one-second wait runs on a thread-pool thread, so the callback returns at
				// once and GatherConnectivityInfos reads the state a second after the event
				// instead of inside it.
				Task.Run(() =>
				{
					Task.Delay(1000).Wait();
					GatherConnectivityInfos();
				});
			}
		}
	}
}
