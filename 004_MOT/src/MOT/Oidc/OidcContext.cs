/*
 * Builds the two server URLs of a two-step OIDC login against the selected server. It also holds
 * the state shared between the two steps in a lazily created singleton. GetOidcFirstURL creates
 * 128 random bytes, keeps them, and sends their platform-computed SHA-256 hash plus the app's URI
 * scheme as the return address. GetOidcSecondURL later sends those same bytes as hex to the
 * session endpoint, so it must follow a first-URL call on the same instance. Both methods return
 * null and queue an error message on the UI when the address lacks "https".
 * NotifyOidcFirstResponse runs whatever callback a caller has assigned.
 */
using System;
using System.Security.Cryptography;
using EvviRel.AppBase;
using EvviRel.AppBase.Log;
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Utils;

namespace MOT.Oidc
{
    public class OidcContext
    {
        private static OidcContext _Instance = null;
        /// <summary>
        /// Holds the bytes from the most recent GetOidcHash call. Each first URL overwrites them,
        /// so a second URL always pairs with the latest first URL.
        /// </summary>
        private byte[] _OidcRequestHash;

        public static OidcContext Instance
        {
            get
            {
                if (_Instance == null)
                {
                    _Instance = new OidcContext();
                }
                return _Instance;
            }
        }

        /// <summary>
        /// The next Instance access creates a fresh object, which has no stored bytes and no
        /// callback.
        /// </summary>
        public static void RemoveOidcInstance()
        {
            _Instance = null;
        }

        public Action OidcFirstResponseCallback { get; set; }
        
        private string GetOidcHash()
        {
            var rng = RandomNumberGenerator.Create();

            var bytes = new byte[128];
            rng.GetBytes(bytes);

            _OidcRequestHash = bytes;
            return MLApplication.MLInstance.Platform.SHA256Hash(bytes);
        }

        private byte[] GetOidcFirstByteArray()
        {
            return _OidcRequestHash;
        }

        /// <summary>
        /// Lowercases the scheme and appends ":/", so "MyApp" becomes "myapp:/". A null scheme is
        /// logged and then throws NullReferenceException at ToLower.
        /// </summary>
        private string GetOidcURIScheme()
        {
            string myScheme = MLApplication.MLInstance.Platform.ApplicationURIScheme;
            if (myScheme.IsNullOrEmpty())
            {
                Logger.warn("No OidcURIScheme found!");
            }
            return $"{myScheme.ToLower()}:/";
        }

        public string GetOidcFirstURL()
        {
            string loginHash = GetOidcHash();
            string appIdUri = GetOidcURIScheme();

            string server_url = MLApplication.MLInstance.Preferences.SelectedServerAddress.Trim();
            // This is a substring test on the trimmed address, not a check of its prefix.
            if (!server_url.Contains("https"))
            {
                Logger.error("Only https connection is allowed");
                // The message is queued for the UI thread, and the method returns null straight
                // away.
                MLApplication.MLInstance.PostponeExecuteInUI(() =>
                {
                    MApplication.Instance.ShowMessage(
                        MApplication.Translate("Error", "Error"),
                        MApplication.Translate("OidcLogin_BadProtocol",
                            "The server address to whom you are linked doesn't support this type of functionality, only https url are allowed"),
                        MessageType.Error);
                    return;
                });
                return null;
            }

            // ensure we have no trailing slash
            if (server_url.EndsWith("/"))
            {
                server_url = server_url.Remove(server_url.Length - 1);
            }

            string url = $"{server_url}/MOT/oidc?hash={loginHash}&r={appIdUri}";
            return url;
        }

        public string GetOidcSecondURL()
        {
            // BitConverter gives dash-separated uppercase hex, so bytes 0x0A,0xFF become "0AFF"
            // and 128 bytes give 256 characters. If no first URL was built, the array is null and
            // this throws.
            string code = BitConverter.ToString(GetOidcFirstByteArray()).Replace("-", string.Empty);

            string server_url = MLApplication.MLInstance.Preferences.SelectedServerAddress;
            if (!server_url.Contains("https"))
            {
                Logger.error("Only https connection is allowed");
                MLApplication.MLInstance.PostponeExecuteInUI(() =>
                {
                    MApplication.Instance.ShowMessage(
                        MApplication.Translate("Error", "Error"),
                        MApplication.Translate("OidcLogin_BadProtocol",
                            "The server address to whom you are linked doesn't support this type of functionality, only https url are allowed"),
                        MessageType.Error);
                    return;
                });
                return null;
            }

            // ensure we have no trailing slash
            if (server_url.EndsWith("/"))
            {
                server_url = server_url.Remove(server_url.Length - 1);
            }

            string url = $"{server_url}/MOT/oidc/session?code={code}";
            // Uri parsing normalizes the URL and throws UriFormatException when the address cannot
            // be parsed.
            return new Uri(url).AbsoluteUri;
        }

        /// <summary>
        /// A protected constructor leaves Instance as the way to obtain an object outside
        /// subclasses.
        /// </summary>
        protected OidcContext()
        {
        }

        public void NotifyOidcFirstResponse()
        {
            if (OidcFirstResponseCallback != null)
            {
                OidcFirstResponseCallback();
            }
        }
    }
}
