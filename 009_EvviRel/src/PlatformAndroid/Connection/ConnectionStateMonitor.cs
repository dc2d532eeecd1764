/*
 * Watches for cellular or Wi-Fi networks to become available once Enable registers it with the
 * system connectivity service. For each available network it logs the current Wi-Fi name and link
 * speed, or notes that Wi-Fi is off. It then asks the platform's phone state listener to gather
 * connectivity information about one second later on a pool thread.
 */
using Android.App;
using Android.Content;
using Android.Net;
using Android.Net.Wifi;
using Android.OS;
using Android.Provider;
using EvviRel.AppBase.Log;
using System.Threading.Tasks;

namespace EvviRel.PlatformAndroid.Connection
{
    public class ConnectionStateMonitor : ConnectivityManager.NetworkCallback
    {
        private NetworkRequest networkRequest;

        public ConnectionStateMonitor()
        {
            // The request matches networks that use either transport, so a switch between mobile
            // data and Wi-Fi triggers OnAvailable.
            networkRequest = new NetworkRequest.Builder().AddTransportType(TransportType.Cellular).AddTransportType(TransportType.Wifi).Build();
        }

        public void Enable(Context context)
        {
            ((ConnectivityManager)context.GetSystemService("connectivity")).RegisterNetworkCallback(this.networkRequest, this);
        }

        public override void OnAvailable(Network network)
        {
            var wifiManager = (WifiManager)MainActivity.Instance.GetSystemService("wifi");

            if (wifiManager.IsWifiEnabled == true)
            {
                Logger.info("Current WiFi: " + wifiManager.ConnectionInfo.SSID + " at " + wifiManager.ConnectionInfo.LinkSpeed.ToString() + " mbps.");
            }
            else
            {
                Logger.info("New connection be available because local WiFi was disconnect.");
            }

            // The one-second wait runs on a pool thread, so the callback returns at once instead
            // of blocking.
            Task.Run(() =>
            {
                Task.Delay(1000).Wait();
                PlatformAndroid.APlatform.PhoneStateListener.GatherConnectivityInfos();
            });
        }
    }
}
