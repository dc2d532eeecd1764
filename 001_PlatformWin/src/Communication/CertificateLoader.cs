/*
 * Opens the current user's trusted root store for writing, lets a subclass add certificates to it
 * through AddCertificates, and then installs CustomValidation as the process-wide server
 * certificate check used by ServicePointManager connections. A failure while opening or filling
 * the store is logged and does not stop the callback from being installed. LoadCertificate builds
 * a certificate from the bytes of a stream, with an optional password.
 */
using EvviRel.AppBase;
using System;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;

namespace Platform_Win.Communication
{
    public class CertificateLoader
    {
        public void LoadSSLCertificate()
        {
            try
            {
                X509Store x509store = new X509Store(StoreName.Root, StoreLocation.CurrentUser);
                x509store.Open(OpenFlags.ReadWrite);
                AddCertificates(x509store);
                x509store.Close();
            }
            catch (Exception ex)
            {
                Log.Logger.error("Problem installing the Example Root CA");
                Log.Logger.error(ex);
            }

            // Runs even when installing into the store failed, so the validation callback is set
            // on every call.
            ServicePointManager.ServerCertificateValidationCallback = new RemoteCertificateValidationCallback(this.CustomValidation);
        }

        /// <summary>
        /// The base version adds nothing. The store arrives already open read-write, and the caller
        /// closes it afterwards.
        /// </summary>
        protected virtual void AddCertificates(X509Store store)
        {
        }

        public static X509Certificate2 LoadCertificate(Stream stream, string password = null)
        {
            if (stream == null)
                return null;

            // The buffer is sized from stream.Length, so the stream must report a length; the
            // whole content is read in one call.
            var s = new byte[stream.Length];
            stream.Read(s, 0, s.Length);
            X509Certificate2 x509certificate = new X509Certificate2(s, password);
            return x509certificate;
        }

        public virtual bool CustomValidation(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
        {
            // Any policy error, such as a name mismatch or an untrusted chain, makes the
            // connection fail after the flags are logged.
            if (sslPolicyErrors == SslPolicyErrors.None)
                return true;

            Log.Logger.error("******** SSL POLICY ERROR ***********");
            Log.Logger.error(sslPolicyErrors.ToString());
            Log.Logger.error("************************************");
            return false;
        }
    }
}
