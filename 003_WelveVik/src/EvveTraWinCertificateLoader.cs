using Platform_Win.Communication;
using System.Security.Cryptography.X509Certificates;

namespace WelveVik;
public class EvveTraWinCertificateLoader : CertificateLoader
{
    protected override void AddCertificates(X509Store store)
    {
        base.AddCertificates(store);
        // These resource names use "WelveVik", unlike "WelveVik" elsewhere, and must match
        // the embedded names exactly.
        store.Add(LoadCertificate(this.GetType().Assembly.GetManifestResourceStream("WelveVik.QA_GeoTrust_Primary_CA.cer"), null));
        store.Add(LoadCertificate(this.GetType().Assembly.GetManifestResourceStream("WelveVik.QA_RapidSSL_SHA256_CA_G2_GeoTrust_Primary_Certification_Authority_G3_.cer"), null));
    }
}
