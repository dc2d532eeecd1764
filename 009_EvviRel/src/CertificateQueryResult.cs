/*
 * Holds one client credential set as plain settable properties: an X.509 certificate chain, the
 * matching private key and the alias it was stored under, plus a check that all three are present.
 */
using Javax.Net.Ssl;
using Android.Security;
using Javax.Net.Ssl;
using Java.Security;
using Java.Security.Cert;

internal class CertificateQueryResult
{
    private Java.Security.Cert.X509Certificate[] certificateChain;
    private Java.Security.IPrivateKey key;
    private string alias;

    public Java.Security.Cert.X509Certificate[] CertificateChain {
        get {
            return this.certificateChain;
        }
        set {
            this.certificateChain = value;
        }
    }

    public Java.Security.IPrivateKey PrivateKey {
        get {
            return this.key;
        }
        set {
            this.key = value;
        }
    }

    public string Alias {
        get {
            return this.alias;
        }
        set {
            this.alias = value;
        }
    }


    /// <summary>
    /// True only when the chain and key are non-null and the alias is neither null nor empty; an
    /// empty chain array still counts as present.
    /// </summary>
    public bool HasCredentials {
        get {
            if (CertificateChain != null && PrivateKey != null && !string.IsNullOrEmpty(Alias)) {
                return true;
            }
            return false;
        }
    }

}
