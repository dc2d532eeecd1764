/*
 * Windows platform that restricts connections to TLS 1.2 and loads this program's extra CA
 * certificates.
 */
using Platform_Win;
using Platform_Win.Communication;
using System.Net;

namespace WelveVik;
class EvveTraWinPlatform : WinPlatform
{
    public EvveTraWinPlatform() : base()
    {
        // Process-wide setting, applied each time a platform is constructed.
        ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
    }

    public override CertificateLoader CertificateLoader()
    {
        return new EvveTraWinCertificateLoader();
    }
}
