namespace MOT.sso;

/// <summary>
/// Base class for different SSOs
/// eg. KerberosSSO, OidcSSO
/// </summary>
public abstract class SSOAbstract
{
    /// <summary>
    /// Identifies the implementation in log output, for example "KERBEROS" or "OIDC".
    /// </summary>
    public string Key { get;  set; }
    
    public abstract void Execute();

    /// <summary>
    /// Does nothing unless a subclass overrides it.
    /// </summary>
    public virtual void LogoutTest()
    {

    }
}
