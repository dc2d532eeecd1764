/*
 * Keeps per-host client-certificate state in one shared instance. Setup registers a URL, reads any
 * alias saved in private shared preferences for that URL's authority, and records the result in a
 * map keyed by host. Reset erases every saved alias from those preferences and clears the alias
 * and SSL context of each registered host. The hosts stay registered.
 */
using System.Collections.Generic;
using Javax.Net.Ssl;
using Android.Content;
using Android.Security;
using Java.Lang;
using Java.Net;
using EvviRel.AppBase.Log;
using Exception = System.Exception;

namespace EvviRel.PlatformAndroid.Connection
{
    public class ClientCertificateHandler : Java.Lang.Object
    {
        internal const string KeyChainScheme = "keychain";
        internal const string AliasParameter = "alias";

        private IHostnameVerifier hostnameVerifier;
        private static ClientCertificateHandler _instance;

        /// <summary>
        /// Created on first access and reused after that; the private constructor makes this the
        /// only way to obtain one.
        /// </summary>
        public static ClientCertificateHandler Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new ClientCertificateHandler();
                }

                return _instance;
            }
        }

        private Dictionary<string, ClientCertificateData> hostClientCertificateMap =
            new Dictionary<string, ClientCertificateData>();

        private ClientCertificateHandler()
        {
        }


        public void Setup(URL targeturl, string defaultAlias = null)
        {
            // The preference key is "alias" followed by the authority, so authority host:8443
            // gives key aliashost:8443; a missing entry reads as an empty string.
            var preferences =
                MainActivity.Instance.GetSharedPreferences(KeyChainScheme, FileCreationMode.Private);
            var result = new CertificateQueryResult()
            {
                Alias = preferences.GetString(AliasParameter + targeturl.Authority, "")
            };
            var data = new ClientCertificateData()
            {
                Alias = defaultAlias,
                Url = targeturl,
                Credentials = result
            };

            // Keyed by Host without the port, unlike the preference key; Dictionary.Add throws if
            // the same host is set up twice, and Reset does not remove entries.
            this.hostClientCertificateMap.Add(targeturl.Host, data);

            this.hostnameVerifier = new CustomHostnameVerifier();

            if (string.IsNullOrEmpty(result.Alias))
            {
                Logger.info("Initialized the target host:" + targeturl.Authority + ", but no client alias found.");
            }
            else
            {
                Logger.info("Initialized the target host:" + targeturl.Authority + ", key alias:" + result.Alias);
            }
        }

        public void Reset()
        {
            ISharedPreferencesEditor editor =
                MainActivity.Instance.GetSharedPreferences(KeyChainScheme, FileCreationMode.Private).Edit();
            // Clear removes every key in the keychain preferences file, not only keys of
            // registered hosts; Commit then writes the change synchronously.
            editor.Clear();
            editor.Commit();
            foreach (var item in this.hostClientCertificateMap.Values)
            {
                item.Credentials.Alias = null;
                item.SslContext = null;
            }
        }
    }
}
