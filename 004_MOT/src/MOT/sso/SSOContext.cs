/*
 * Holds the active SSO strategy and routes its outcome to a single callback. A caller registers a
 * strategy with SetSSO, then calls StartSSO. The strategy reports back through
 * InvokeSucessCallback or InvokeErrorCallback, which log the result and forward it to
 * OnAuthenticationCallback when one is set.
 */
namespace MOT.sso;

using EvviRel.AppBase.Log;

/// <summary>
/// Controls what SSO Is used when there are multiple options.
/// </summary>
public class SSOContext
{
    
    private SSOAbstract ssoInstance;

    /// <summary>
    /// Callback for when SSO is done.
    /// </summary>
    public AuthenticationCallBackDelegate OnAuthenticationCallback { get; set; }

    private static SSOContext _Instance;
    /// <summary>
    /// Created on first read; the public constructor still allows separate instances, which do not
    /// share the strategy or the callback.
    /// </summary>
    public static SSOContext Instance
    {
        get
        {
            if (_Instance == null)
            {
                _Instance = new SSOContext();
            }
            return _Instance;
        }
    }
    
    
    public SSOContext() { }

    public bool IsSupportedSSO()
    {
        return ssoInstance != null;
    }

    public void SetSSO(SSOAbstract sso)
    {
        ssoInstance = sso;
        if(sso == null)
        {
            Logger.info("No SSO supported");
        }
        else
        {
            Logger.info("SSO " + sso.Key + " is now supported");
        }
        
    }

    public void StartSSO()
    {
        if (ssoInstance == null)
        {
            Logger.error("SSO is not supported!");
            return;
        }
        Logger.info("StartSSO");
        ssoInstance.Execute();
    }
    
   

    public void LogoutTest(){
        ssoInstance.LogoutTest();
    }
    

    /// <summary>
    /// The session token is masked in the log; the callback's error argument is null on success,
    /// and all user fields are null on error.
    /// </summary>
    public void InvokeSucessCallback(string username, string profile, string session)
    {
        Logger.info($"Succesfull SSO Username:{username}, Profile:{profile}, Session:XXXXXXXXXXXXXXXXXXXXXXXX");
        if (OnAuthenticationCallback == null)
        {
            return;
        }

        OnAuthenticationCallback(username, profile, session, null);
    }
    
    public void InvokeErrorCallback(string error)
    {
        Logger.error("Error SSO :" + error);
        if (OnAuthenticationCallback == null)
        {
            return;
        }

        OnAuthenticationCallback(null, null, null, error);
    }
}
