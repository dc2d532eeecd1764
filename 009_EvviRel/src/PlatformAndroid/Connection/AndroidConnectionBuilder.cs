/*
 * Builds Android HTTP message handlers that trust certificates read at construction from a
 * platform key store, plus any added later through TrustCertificate. When given a validation
 * callback, the constructor also installs it process-wide on ServicePointManager.
 * CreateCustomHttpMessageHandler passes the trusted list to a new AndroidMessageHandler and sets a
 * fixed connect timeout and optional gzip decompression.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Security;
using Java.Lang;
using Java.Security;
using Java.Security.Cert;
using Java.Util;
using EvviRel.AppBase.Communication;
using EvviRel.AppBase.Log;
using Xamarin.Android.Net;
using File = Java.IO.File;

namespace EvviRel.PlatformAndroid.Connection
{
    public class AndroidConnectionBuilder : IConnectionBuilder
    {
        /// <summary>
        /// Starts as whatever LoadCertificatesFromStore returned, possibly empty, and is the list
        /// assigned to each new handler's TrustedCerts.
        /// </summary>
        protected List<Certificate> TrustedCerts;

        public AndroidConnectionBuilder(RemoteCertificateValidationCallback connCertificate = null)
        {
            TrustedCerts = LoadCertificatesFromStore("LocalTrust");
            if (connCertificate != null)
            {
                // ServicePointManager's callback is static, so this replaces any earlier callback
                // for the whole process, not only for handlers made by this builder.
                ServicePointManager.ServerCertificateValidationCallback = connCertificate.Invoke;
            }
        }

        protected List<Certificate> LoadCertificatesFromStore(string keyStore)
        {
            var enumsOfAliases = default(IEnumeration);
            var list = new List<Certificate>();
            try
            {
                var ks = KeyStore.GetInstance(keyStore);
                if (ks != null)
                {
                    ks.Load(null, null);
                    enumsOfAliases = ks.Aliases();
                    // Each alias adds one certificate; a Java exception partway through is logged,
                    // and the certificates read so far are still returned.
                    while (enumsOfAliases.HasMoreElements)
                    {
                        var tc = (string)enumsOfAliases.NextElement();
                        var rootCa = ks.GetCertificate(tc);
                        list.Add(rootCa);
                    }
                }
            }
            catch (Java.Lang.Exception e)
            {
                Logger.error(e);
            }

            return list;
        }

        protected Certificate LoadCertificateFromResource(System.Reflection.Assembly assembly, string cert)
        {
            Certificate rootCa = null;
            try
            {
                using (Stream caInput = assembly.GetManifestResourceStream(cert))
                {
                    // Returns null if reading or parsing throws a Java exception; TrustCertificate
                    // ignores null, so the result can be passed to it directly.
                    rootCa = CertificateFactory.GetInstance("X.509").GenerateCertificate(caInput);
                }
            }
            catch (Java.Lang.Exception e)
            {
                Logger.error("Failed to load certificates from APK for: " + cert);
                Logger.error(e);
            }

            return rootCa;
        }

        public void TrustCertificate(Certificate ca)
        {
            if (ca != null)
            {
                TrustedCerts.Add(ca);
            }
        }


        public virtual HttpMessageHandler CreateCustomHttpMessageHandler(bool enableCompression = false)
        {
            var handler = new AndroidMessageHandler();


            handler.TrustedCerts = TrustedCerts;
            try
            {
                handler.CheckCertificateRevocationList = false;
            }
            catch (Java.Lang.Exception e)
            {
                Logger.error(e);
            }

            // TimeSpan(0,0,10) is hours, minutes, seconds, so the connect timeout is 10 seconds.
            handler.ConnectTimeout = new TimeSpan(0,0,10);

            // Only gzip is enabled, and only when the handler reports that it supports automatic
            // decompression.
            if (enableCompression)
            {
                if (handler.SupportsAutomaticDecompression)
                {
                    handler.AutomaticDecompression = DecompressionMethods.GZip;
                }
            }

            return handler;
        }
    }
}
