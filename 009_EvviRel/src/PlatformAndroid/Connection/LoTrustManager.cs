/*
 * Validates certificate chains against two trust managers: one built from a key store bundled as
 * an app asset, and one over the platform's default trust anchors. Each check tries the bundled
 * store first. If that throws, it repeats the check with the default manager, so a chain passes
 * when either manager accepts it and fails only when both reject it. The accepted issuers are the
 * combined lists of both managers, computed once in the constructor.
 */
using Android.Runtime;
using Java.Security.Cert;
using Javax.Net.Ssl;
using EvviRel.AppBase.Log;
using System.Collections.Generic;
using Exception = System.Exception;
using IX509TrustManager = Javax.Net.Ssl.IX509TrustManager;

namespace EvviRel.PlatformAndroid.Connection
{
    public class LoTrustManager : Java.Lang.Object, IX509TrustManager
    {
        private IX509TrustManager privateTrustManager;
        private IX509TrustManager defaultTrustManager;
        private X509Certificate[] acceptedIssuers;

        /// <summary>
        /// Returns the first entry that can be cast to IX509TrustManager. JavaCast throws for other
        /// kinds, which are skipped, and null is returned when no entry fits.
        /// </summary>
        private static IX509TrustManager FindX509TrustManager(TrustManagerFactory factory)
        {
            var managers = factory.GetTrustManagers();
            for (var index = 0; index < managers.Length; index++)
            {
                try
                {
                    return Extensions.JavaCast<IX509TrustManager>(managers[index]);
                }
                catch
                {
                }
            }

            return null;
        }

        /// <summary>
        /// Security failures while building the managers are rethrown as a Java RuntimeException,
        /// so construction either finishes with both managers and the issuer array set, or throws.
        /// </summary>
        public LoTrustManager()
        {
            try
            {
                var factory = TrustManagerFactory.GetInstance(TrustManagerFactory.DefaultAlgorithm);
                factory.Init(this.LoadTrustStore());
                this.privateTrustManager = FindX509TrustManager(factory);

                // The bundled store is loaded again here and passed to KeyStoreTrustManager.
                var keyStore = this.LoadTrustStore();
                this.defaultTrustManager = new KeyStoreTrustManager(keyStore);

                // Issuers from the bundled store come first, then the default ones; a certificate
                // present in both stores appears twice.
                var issuers = new List<X509Certificate>();
                var accepted = this.privateTrustManager.GetAcceptedIssuers();
                for (var index = 0; index < accepted.Length; index++)
                {
                    var certificate = accepted[index];
                    issuers.Add(certificate);
                }

                accepted = this.defaultTrustManager.GetAcceptedIssuers();
                for (var index = 0; index < accepted.Length; index++)
                {
                    var certificate = accepted[index];
                    issuers.Add(certificate);
                }

                this.acceptedIssuers = issuers.ToArray();
            }
            catch (Java.Security.GeneralSecurityException exception)
            {
                throw new Java.Lang.RuntimeException(exception);
            }
        }

        /// <summary>
        /// Opens the bundled BKS asset and loads it as a key store. The asset stream is closed in
        /// the finally block whether or not Load succeeds. Any Java exception, including a failed
        /// load, is rethrown wrapped in a RuntimeException.
        /// </summary>
        private Java.Security.KeyStore LoadTrustStore()
        {
            try
            {
                var stream = AApplication.Instance.Resources.Assets.Open("FullTrustStore.bks");
                var keyStore = Java.Security.KeyStore.GetInstance("BKS");
                try
                {
                    keyStore.Load(stream, "trust".ToCharArray());
                }
                finally
                {
                    stream.Close();
                }

                return keyStore;
            }
            catch (Java.Lang.Exception exception)
            {
                throw new Java.Lang.RuntimeException(exception);
            }
        }

        /// <summary>
        /// Any exception from the bundled check, not only a certificate error, sends the chain on
        /// to the default manager. An exception from that manager propagates to the caller as the
        /// rejection.
        /// </summary>
        public void CheckClientTrusted(X509Certificate[] chain, string authType)
        {
            try
            {
                Logger.info("Client private check exception.");
                this.privateTrustManager.CheckClientTrusted(chain, authType);
            }
            catch (Exception)
            {
                Logger.info("Client normal check exception.");
                this.defaultTrustManager.CheckClientTrusted(chain, authType);
            }
        }

        /// <summary>
        /// Same order as the client check: the bundled store is tried first, then the default
        /// manager. For example, a server chain issued by a public CA that is missing from the
        /// bundle fails the first check and passes the second.
        /// </summary>
        public void CheckServerTrusted(X509Certificate[] chain, string authType)
        {
            try
            {
                Logger.info("Server private check exception.");
                this.privateTrustManager.CheckServerTrusted(chain, authType);
            }
            catch (Exception)
            {
                Logger.info("Server normal check exception.");
                this.defaultTrustManager.CheckServerTrusted(chain, authType);
            }
        }

        public X509Certificate[] GetAcceptedIssuers()
        {
            return this.acceptedIssuers;
        }

        /// <summary>
        /// Wraps the platform default trust manager. Initializing the factory with a null key store
        /// selects the system's default trust anchors, and all three interface methods delegate to
        /// the manager found.
        /// </summary>
        private class KeyStoreTrustManager : Java.Lang.Object, IX509TrustManager
        {
            private IX509TrustManager innerTrustManager;

            public KeyStoreTrustManager(Java.Security.KeyStore keyStore)
            {
                try
                {
                    var factory = TrustManagerFactory.GetInstance(TrustManagerFactory.DefaultAlgorithm);
                    factory.Init(null as Java.Security.KeyStore);
                    this.innerTrustManager = LoTrustManager.FindX509TrustManager(factory);

                    // This IllegalStateException is not a GeneralSecurityException, so the catch
                    // below lets it pass through unwrapped.
                    if (this.innerTrustManager == null)
                    {
                        throw new Java.Lang.IllegalStateException("Didn't find a TrustManager!");
                    }
                }
                catch (Java.Security.GeneralSecurityException exception)
                {
                    throw new Java.Lang.RuntimeException(exception);
                }
            }

            void IX509TrustManager.CheckClientTrusted(X509Certificate[] chain, string authType)
            {
                this.innerTrustManager.CheckClientTrusted(chain, authType);
            }

            void IX509TrustManager.CheckServerTrusted(X509Certificate[] chain, string authType)
            {
                this.innerTrustManager.CheckServerTrusted(chain, authType);
            }

            X509Certificate[] IX509TrustManager.GetAcceptedIssuers()
            {
                return this.innerTrustManager.GetAcceptedIssuers();
            }
        }
    }
}
