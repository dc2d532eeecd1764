/*
 * Host name verifier that returns the platform default HttpsURLConnection verifier's answer for
 * every host and session.
 */
using Android.Graphics;
using Java.Security.Cert;
using EvviRel.AppBase.Log;
using Xamarin.Android.Net;
using Application = Android.App.Application;
using Javax.Net.Ssl;

namespace EvviRel.PlatformAndroid.Connection
{
    public class CustomHostnameVerifier : Java.Lang.Object, IHostnameVerifier
    {
        public bool Verify(string hostname, ISSLSession session)
        {
            return HttpsURLConnection.DefaultHostnameVerifier.Verify(hostname, session);
        }
    }
}
