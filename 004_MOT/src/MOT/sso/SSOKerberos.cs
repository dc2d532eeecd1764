/*
 * Kerberos sign-in through a web view. Execute opens the server's krb page in a pure web view
 * screen, and the screen hands its page content to OnHtmlResult. That method pulls a JSON object
 * out of the page, reads the user name, profile and token, and reports success or failure through
 * SSOContext.
 */
namespace MOT.sso;

using System;
using Newtonsoft.Json;
using EvviRel.AppBase;
using EvviRel.AppBase.Log;
using EvviRel.AppBase.X;

#region Response Classes

public class KerberosLoginResponse
{
    public string UserName { get; set; }
    public string Profile { get; set; }
    public string Token { get; set; }
}
#endregion

public class SSOKerberos : SSOAbstract
{
    public const string KERBEROS_KEY = "KERBEROS";

    public SSOKerberos()
    {
        Key = KERBEROS_KEY;
    }

    /// <summary>
    /// Gets the active kerberos URL
    /// </summary>
    protected virtual string GetKerberosUrl()
    {
        // Trims the configured server address and adds a trailing slash when it is missing, so
        // "srv" and "srv/" both give "srv/MOT/krb".
        string kerberosQueryUrl = MLApplication.MLInstance.Preferences.SelectedServerAddress.Trim();
        if (!kerberosQueryUrl.EndsWith("/"))
        {
            kerberosQueryUrl += "/";
        }
        kerberosQueryUrl += "MOT/krb";
        return kerberosQueryUrl;
    }

    public override void Execute()
    {
        Logger.info("Try to get Kerberos session token");

        //get the webserver url from preferences
        string kerberosQueryUrl = GetKerberosUrl();

        XScreen webScreen = MApplication.Instance.Platform.CreatePureWebViewScreen(kerberosQueryUrl, OnHtmlResult);

        XApplication.Instance.NavigateTo(webScreen, EvviRel.AppBase.Gui.NavigationType.Back);
    }

    /// <summary>
    /// This function is called when pure web screen returns its value. Should be string containing user token and errors.
    /// </summary>
    protected virtual void OnHtmlResult(string html, string err)
    {
        // An error from the web view is passed on unchanged, and the page is not parsed.
        if (err != null)
        {
            SSOContext.Instance.InvokeErrorCallback(err);
            return;
        }
        try
        {
            // Takes the text from the first '{' to the first '}', inclusive; if '}' comes before
            // '{', the negative length makes Substring throw, which the catch reports as
            // unexpected content.
            int startIndex = html.IndexOf('{');
            int endIndex = html.IndexOf('}');

            if (startIndex < 0 || endIndex < 0)
            {
                SSOContext.Instance.InvokeErrorCallback("Unexpected content: "+html);
                return;
            }

            var response = JsonConvert.DeserializeObject<KerberosLoginResponse>(html.Substring(startIndex, endIndex - startIndex + 1));
            SSOContext.Instance.InvokeSucessCallback(response.UserName, response.Profile, response.Token);
        }
        catch (Exception e)
        {
            SSOContext.Instance.InvokeErrorCallback("Unexpected content: " + html + " (" + e.Message + ")");
        }
    }
}
