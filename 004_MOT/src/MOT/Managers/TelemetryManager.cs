/*
 * Collects app telemetry as metrics keyed by integer id. Callers time operations with
 * StartMetricTime and FinishMetricTime, while network and voice-call figures come from platform
 * statistics. A 10-second timer counts slots, and every 30 slots it collects the metrics with
 * reset, sends them to the server when online, and rebuilds the metric set. Start and Stop switch
 * the timer and make the manager follow storage change notifications, so the user's telemetry
 * grant can turn it on or off. lockObj guards the metric dictionary and the started flag.
 */
using MOT.Communication;
using MOT.Communication.Datatypes;
using MOT.Storage;
using MOT.Synchronization;
using System;
using System.Collections.Generic;
using System.Linq;
using EvviRel.AppBase.Log;
using EvviRel.AppBase;
using EvviRel.AppBase.Statistics;
using EvviRel.AppBase.Utilities;

namespace MOT.Managers
{
    public class TelemetryManager
    {
        public static readonly int StartupTime = 1001;
        public static readonly int LoginTime = 1002;
        public static readonly int NetOffline = 2001;
        public static readonly int Net3GOrLess = 2002;
        public static readonly int Net4G = 2003;
        public static readonly int NetWiFi = 2004;
        public static readonly int NetWired = 2005;
        public static readonly int NetMobile = 2006;
        public static readonly int VoiceCall = 2007;
        public static readonly int NetTraffic = 2008;
        public static readonly int NetSpeed = 2009;
        public static readonly int MOTVersionMetric = 4004;

        /// <summary>
        /// With 10-second slots and 30 slots per send, metrics are flushed every 300 seconds.
        /// </summary>
        private static readonly int TIMER_SLOT_SECONDS = 10;
        private static readonly int TIMER_LOG_SLOTS = 30;
        private static readonly int TIMER_SEND_SLOTS = 30;

        private int timerSlotsCount;

        private static TelemetryManager _Instance;

        /// <summary>
        /// Maps metric id to its current record. Its contents are discarded and rebuilt by
        /// InitializeMetrics.
        /// </summary>
        protected Dictionary<int, MMetric> Metrics = new Dictionary<int, MMetric>();

        public static TelemetryManager Instance {
            get
            {
                if (_Instance == null)
                {
                    _Instance = new TelemetryManager();

                }
                return _Instance;
            }
        }

        private bool started;

        private EvviRel.AppBase.Utilities.Timer flushTimer = new Timer(TimeSpan.FromSeconds(TIMER_SLOT_SECONDS));

        private readonly object lockObj = new object();


        /// <summary>
        /// The baseline metrics exist from construction on. RaiseAtStartup is set to false, and the
        /// timer only runs after Start.
        /// </summary>
        private TelemetryManager()
        {
            InitializeMetrics();
            flushTimer.Tick += OnTelemetryTimerTick;
            flushTimer.RaiseAtStartup = false;
        }

        /// <summary>
        /// Each storage change re-checks the telemetry grant and starts or stops accordingly. Both
        /// calls return early if already in that state.
        /// </summary>
        private void OnSmallStuffChanged(object sender, SmallStuffStorageChangeArgs e)
        {
            if (MLApplication.MLInstance.UserGrants.IsTelemetryActive())
            {
                Start();
            } else
            {
                Stop();
            }
        }

        /// <summary>
        /// The started flag makes repeated Start calls no-ops. The metrics are reset before the
        /// timer starts.
        /// </summary>
        public void Start()
        {   
            lock (lockObj)
            {
                if(started)
                {
                    return;
                }
                SmallStuffStorage.Instance.StorageEventNotification += OnSmallStuffChanged;
                InitializeMetrics();
                flushTimer.Start();
                started = true;
            }
        }

        public void Stop()
        {
            lock(lockObj)
            {
                if(!started)
                {
                    return;
                }
                flushTimer.Stop();
                started = false;
            }
        }

        /// <summary>
        /// Rebuilds the fixed set of metrics: the version and the network and voice ones whose Val
        /// is later filled from platform statistics. Any metric added through StartMetricTime is
        /// dropped.
        /// </summary>
        private void InitializeMetrics()
        {
            var now = DateTime.Now;

            Metrics.Clear();
            Metrics.Add(MOTVersionMetric, new MMetric(TelemetryManager.MOTVersionMetric, now, true) { Key = "Version" }); // Main app. version

            Metrics.Add(NetOffline, new MMetric(TelemetryManager.NetOffline, now, true) { Key = "OFFLINE" });
            Metrics.Add(Net3GOrLess, new MMetric(TelemetryManager.Net3GOrLess, now, true) { Key = "3G" });
            Metrics.Add(Net4G, new MMetric(TelemetryManager.Net4G, now, true) { Key = "4G" });
            Metrics.Add(NetWiFi, new MMetric(TelemetryManager.NetWiFi, now, true) { Key = "WIFI" });
            Metrics.Add(NetMobile, new MMetric(TelemetryManager.NetMobile, now, true) { Key = "MobileDataEnabled" });
            Metrics.Add(VoiceCall, new MMetric(TelemetryManager.VoiceCall, now, true) { Key = "VOICE_CALL" });
        }

        private MMetric FindById(int mid)
        {
            MMetric ret = null;
            if(!Metrics.TryGetValue(mid, out ret))
            {
                return null;
            }
            return ret;
        }   

        /// <summary>
        /// For an existing metric, only StartDt is reset, and the stored ValidIfNotEnded is kept.
        /// An unknown id creates a new metric.
        /// </summary>
        public void StartMetricTime(int metricId, bool validIfnotEnded)
        {
            lock (lockObj)
            {
                if (Metrics.ContainsKey(metricId))
                {
                    Metrics[metricId].StartDt = DateTime.Now;
                }
                else
                {
                    Metrics.Add(metricId, new MMetric() { StartDt = DateTime.Now, MetricId = metricId, ValidIfNotEnded = validIfnotEnded });
                }
            }
        }

        /// <summary>
        /// Val becomes the elapsed milliseconds since StartDt, rounded, so a start 1234.6 ms ago
        /// gives 1235. An unknown id is logged and ignored.
        /// </summary>
        public void FinishMetricTime(int metricId, string text = null)
        {
            lock (lockObj)
            {
                MMetric metric = null;
                if (!Metrics.TryGetValue(metricId, out metric))
                {
                    Logger.info($"FinishMetricTime: metric {metricId} was not started, skipping it!");
                    return;
                }
                double t = (DateTime.Now - metric.StartDt.Value).TotalMilliseconds;

                metric.EndDt = DateTime.Now;
                metric.Val = Math.Round(t);
                metric.Text = text;
            }
        }

        /// <summary>
        /// Every 30th tick collects with reset, sends the data, then rebuilds the metrics, so the
        /// next window starts fresh.
        /// </summary>
        private void OnTelemetryTimerTick(object sender, EventArgs e)
        {
            ++timerSlotsCount;            
            if(timerSlotsCount%TIMER_SEND_SLOTS==0)
            {
                Logger.info($"---- TELEMETRY TICK COUNT {timerSlotsCount} ----");
                var l = CollectTelemetryData(true);            
                FlushTelemetryDataToServer(l);
                InitializeMetrics();
            }
            else if (timerSlotsCount % TIMER_LOG_SLOTS == 0)
            {
                Logger.info($"---- TELEMETRY TICK COUNT {timerSlotsCount} ----");
                var l = CollectTelemetryData(false);
                LogTelemetry(l);
            }
        }



        /// <summary>
        /// Writes one aligned line per metric. Missing dates print as "null".
        /// </summary>
        private void LogTelemetry(List<MMetric> list)
        {
            if (list == null)
                return;

            Logger.info(">>>> TELEMETRY STATUS <<<<");
            foreach (MMetric m in list)
            {
                string s = !m.StartDt.HasValue ? "null" : m.StartDt.Value.ToString("dd/MM/yyyy HH:mm:ss");
                string e = !m.EndDt.HasValue ? "null" : m.EndDt.Value.ToString("dd/MM/yyyy HH:mm:ss");

                Logger.info($"{m.Key,-20} - Start:{s,-20} End:{e,-20} Text:{m.Text,-10} Val:{m.Val,-10} Val2:{m.Val2,-10}");
            }
            Logger.info(">>>>>>>>>>>><<<<<<<<<<<<<<");
        }

        /// <summary>
        /// A null list returns before the try block. An empty list, a missing service or a
        /// connection that is not online ends inside try, so the "Telemetry" synchronization date
        /// is still refreshed in finally.
        /// </summary>
        public void FlushTelemetryDataToServer(List<MMetric> list)
        {
            if (list == null)
                return;

            try
            {
                if (!list.Any())
                    return;

                if ((MLApplication.MLInstance == null) || (MLApplication.MLInstance.MonoService == null))
                    return;

                if (MLApplication.MLInstance.MainCommunicationManager?.Status != CommunicationManager.ConnectionStatus.Online)
                    return;

                // NullResultHandler is passed as the handler for the server call's result.
                MLApplication.MLInstance.MonoService.LogTelemetry(new NullResultHandler(), list);
            }
            finally
            {
                if (MLApplication.MLInstance.MOTModel.SynchronizationManager != null)
                {
                    
                    MLApplication.MLInstance.MOTModel?.SynchronizationManager?.RefreshSynchronizationDate("Telemetry", DateTime.Now);
                }
                   
            }

        }

        /// <summary>
        /// Returns null when there is no application instance or no logged-in user info, so callers
        /// must handle null.
        /// </summary>
        public List<MMetric> CollectTelemetryData(bool reset)
        {
            if (MLApplication.MLInstance == null)
                return null;

            if (MLApplication.MLInstance.ResourceModel.UserInfo == null)
                return null;
            List<MMetric> cResults = new List<MMetric>();
            lock (lockObj)
            {

                if (MApplication.Instance != null && MApplication.Instance.Platform != null)
                {
                    // The version metric always exists here because InitializeMetrics adds it, and
                    // its text is refreshed from the platform on each collection.
                    Metrics[TelemetryManager.MOTVersionMetric].Text = MApplication.Instance.Platform.ApplicationVersion;
                }

                // Only metrics that have ended, or that count even while open, are returned. With
                // reset, open metrics of the second kind get EndDt set to now, which closes them.
                foreach (MMetric m in Metrics.Values.Where(x => x.EndDt != null || x.ValidIfNotEnded))
                {
                    if (reset)
                    {
                        if ((m.EndDt == null) && (m.ValidIfNotEnded))
                        {
                            m.EndDt = DateTime.Now;
                        }
                    }
                    cResults.Add(m);
                }

                // Platform statistics are written into the same MMetric objects already placed in
                // cResults, so the returned list shows these values too.
                var list = MApplication.Instance.Platform.CollecStatistics(reset);
                foreach (Statistic m in list)
                {
                    try
                    {
                        switch (m.Key)
                        {
                            case "VOICE_CALL":
                                // The statistic is scaled by 1000, e.g. 2.5 becomes 2500.
                                // Statistics with other keys are ignored.
                                Metrics[TelemetryManager.VoiceCall].Val = m.Val * 1000.0;
                                break;
                            case "OFFLINE":
                                Metrics[TelemetryManager.NetOffline].Val = m.Val * 1000.0;
                                break;
                            case "MobileDataEnabled":
                                Metrics[TelemetryManager.NetMobile].Val = m.Val * 1000.0;
                                break;
                            case "3G":
                                Metrics[TelemetryManager.Net3GOrLess].Val = m.Val * 1000.0;
                                break;
                            case "4G":
                                Metrics[TelemetryManager.Net4G].Val = m.Val * 1000.0;
                                break;
                            case "WIFI":
                                Metrics[TelemetryManager.NetWiFi].Val = m.Val * 1000.0;
                                break;
                        }
                    }
                    catch (Exception ex)
                    {
                        // A failure on one statistic is logged with its key, and the loop goes on
                        // with the rest.
                        Logger.error(ex);
                        Logger.error(">>> " + m.Key);
                    }
                }
                
            }

            return cResults;
        }




    }
}
