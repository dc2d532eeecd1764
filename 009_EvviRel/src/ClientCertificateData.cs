/*
 * Groups per-host client-certificate state as settable internal properties with no validation: the
 * target URL, a default alias, the credentials found for it and an SSL context.
 */
using Javax.Net.Ssl;
using Android.Security;
using Javax.Net.Ssl;
using Java.Net;

internal class ClientCertificateData
{
    private Java.Net.URL url;
    private string alias;
    private CertificateQueryResult credentials;
    private Javax.Net.Ssl.SSLContext sslContext;

    internal Java.Net.URL Url {
        get {
            return this.url;
        }
        set {
            this.url = value;
        }
    }

    internal string Alias {
        get {
            return this.alias;
        }
        set {
            this.alias = value;
        }
    }

    internal CertificateQueryResult Credentials {
        get {
            return this.credentials;
        }
        set {
            this.credentials = value;
        }
    }

    /// <summary>
    /// Null until something assigns it; ClientCertificateHandler.Reset sets it back to null for
    /// every registered host.
    /// </summary>
    internal SSLContext SslContext {
        get {
            return this.sslContext;
        }
        set {
            this.sslContext = value;
        }
    }
}
