/*
 * OpenID Connect sign-in in two steps. FirstCall opens the first OIDC URL in the browser on the UI
 * thread and registers a callback on OidcContext. When the first response arrives, SecondCall
 * fetches the second URL over HTTP, stores the session and user info, and posts the success
 * callback back to the UI thread. Failures in the second step are shown as error messages instead
 * of being passed to SSOContext's error callback.
 */
namespace MOT.sso;

using EvviRel.AppBase;
using EvviRel.AppBase.Communication.Exceptions;
using EvviRel.AppBase.Log;
using MOT.Oidc;
using MOT.Communication.Datatypes;
using Newtonsoft.Json;
using System;

public class SSOOidc : SSOAbstract
{
    public const string OIDC_KEY = "OIDC";

    public SSOOidc()
    {
        Key = OIDC_KEY;
    }

    public override void Execute()
    {
        Logger.info("SSOOidc.Execute");
        FirstCall();
    }

    private void FirstCall()
    {
        string oidcFirstURL = OidcContext.Instance.GetOidcFirstURL();
        Logger.info("SSOOidc. oidcFirstURL=" + oidcFirstURL);

        // Without a first URL the flow stops here, and no callback fires.
        if (oidcFirstURL == null)
        {
            return;
        }

        MLApplication.MLInstance.PostponeExecuteInUI(()=>
        {
            // The platform may return a follow-up action; it runs just before the second step, and
            // a null action is skipped.
            Action firstUrlPostAction = MLApplication.MLInstance.Platform.OpenOidcUrlInBrowser(oidcFirstURL);

            OidcContext.Instance.OidcFirstResponseCallback = () =>
            {
                if (firstUrlPostAction != null)
                {
                    firstUrlPostAction();
                }
                SecondCall();
            };
        }, null);
        
    }


    private void SecondCall()
    {
        Logger.info("SSOOidc.SecondCall");

        // Unregisters the callback set in FirstCall before this step goes on.
        OidcContext.Instance.OidcFirstResponseCallback = null;

        //get second url
        var oidcSecondURL = OidcContext.Instance.GetOidcSecondURL();

        MLApplication.MLInstance.InitializeCommunicationManager(false);
        
        try
        {

            //execute
            Logger.info("SSOOidc. oidcSecondURL:" + oidcSecondURL);

            var response = MLApplication.MLInstance.CommunicationTransport.ExecuteHttpRequest(oidcSecondURL);


            //get response
            var oidcResponse = JsonConvert.DeserializeObject<OidcLoginResponse>(response);

            // The token becomes the session token of the new session info, which SetUserInfo
            // receives together with the user data.
            MSessionInfo sessionInfo = MLApplication.MLInstance.CreateSessionInfo(new MSessionInfo { SessionToken = oidcResponse.Token });
            //save user info
            MLApplication.MLInstance.ResourceModel.SetUserInfo(new MUserInfo
            {
                Username = oidcResponse.UserName,
                Profile = oidcResponse.Profile,
                SessionToken = oidcResponse.Token
            }, true, sessionInfo);

            MApplication.Instance.PostponeExecuteInUI(() =>
            {
                SSOContext.Instance.InvokeSucessCallback(oidcResponse.UserName, oidcResponse.Profile, oidcResponse.Token);
            }, null);
        }
        catch (CommunicationException e)
        {
            Logger.error(e);
            var title = MApplication.Translate("Error", "Error");
            var content = "";
            // Client errors in the 400–499 range show a translated access-denied text; other codes
            // show the exception message.
            if (e.Code >= 400 && e.Code < 500)
            {
                content = MApplication.Translate("AccessDenied", "Access denied");
            }
            else
            {
                content = e.Message;
            }
            MApplication.Instance.ShowMessage(title, content, EvviRel.AppBase.MessageType.Error);
        }
        catch (Exception e)
        {
            Logger.error(e);
            var title = MApplication.Translate("Error", "Error");
            var content = e.Message;
            MApplication.Instance.ShowMessage(title, content, EvviRel.AppBase.MessageType.Error);
        }
    }
}
