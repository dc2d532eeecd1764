/*
 * Drives a credential dialog for the current user. It prefills the username, and also the password
 * when saving is enabled and the user matches the stored last user, then offers login, logout and
 * postpone actions. Login runs on a background thread; it swaps the resource model's user info for
 * a session-based one on success and restores the previous user info on failure. Which of logout
 * and postpone is offered depends on the offline state read at construction and, when online, on a
 * user grant. Menu commands are created only in UIX style and are added to the dialog by
 * AssignMenuCommands.
 */
using EvviRel.AppBase;
using EvviRel.AppBase.Communication.Exceptions;
using EvviRel.AppBase.Gui;
using EvviRel.AppBase.Gui.Command;
using EvviRel.AppBase.Utils;
using static EvviRel.AppBase.Utils.Extentions;
using EvviRel.AppBase.X;
using MOT.Communication.Datatypes;
using MOT.ViewModel;
using MOT.ViewModel.AppUpdate;
using System;
using AppBase.Gui.Command;
using EvviRel.AppBase.Log;

namespace MOT.ViewModel.Login
{
  public class UserAuthenticationViewModel : XViewModel, IXDialogMenuCommandProvider
  {
    public static readonly string STACKMARK = "/settings/UserAuthenticationView.html";
    /// <summary>
    /// Called on the login's background thread after a successful login, once closing the dialog
    /// has been posted to the UI.
    /// </summary>
    protected Action AfterLogin;
    /// <summary>
    /// Read once in the constructor; LogoutAllowed and PostponeAllowed use this value for the
    /// dialog's lifetime.
    /// </summary>
    protected bool OfflineMode;
    private string _errorMsg;
    private string _password;

    public string ErrorMsg
    {
      get
      {
        return this._errorMsg;
      }
      protected set
      {
        this.SetProperty<string>(ref this._errorMsg, value, "ErrorMsg");
      }
    }

    public int NumUnsentMessages { get; protected set; }

    public string Username { get; protected set; }

    public string Password
    {
      get
      {
        return this._password;
      }
      set
      {
        this.SetProperty<string>(ref this._password, value, "Password");
      }
    }

    public MMenuCommand LoginCommand { get; protected set; }

    public MMenuCommand LogoutCommand { get; protected set; }

    public MMenuCommand PostponeCommand { get; protected set; }

    public UserAuthenticationViewModel(int numUnsentMsg, string errorMsg = null, Action afterLogin = null)
    {
      this.AfterLogin = afterLogin;
      if (MLApplication.MLInstance.ResourceModel.UserInfo != null)
        this.Username = MLApplication.MLInstance.ResourceModel.UserInfo.Username;
      if (MLApplication.MLInstance.SaveLastPassword && this.Username == MLApplication.MLInstance.Preferences.GetSecuredStoredValue("LastUser", ""))
        this.Password = MLApplication.MLInstance.Preferences.GetSecuredStoredValue("LastPassword", "");
      this.ErrorMsg = errorMsg;
      this.NumUnsentMessages = numUnsentMsg;
      this.OfflineMode = MLApplication.MLInstance.OfflineManager.IsOffline();
      AppUpdateViewModel.ResetStaticProperties();
      // Without UIX style the commands stay null.
      if (!MApplication.Instance.UIXStyleEnabled)
        return;
      this.LoginCommand = new MMenuCommand(MApplication.GuiTranslate("UserAuthentication_Login", "Login"), (object) null)
      {
        OnEvent = new MEventHandler((MEvent e) =>
        {
          this.OnLogin(null);
          return EventResult.Canceled();
        }),
        Style = CommandStyle.Primary
      };
      this.LogoutCommand = new MMenuCommand(MApplication.GuiTranslate("UserAuthentication_Logout", "Logout"), (object) null)
      {
        OnEvent = new MEventHandler((MEvent e) =>
        {
          this.OnLogout(null);
          return EventResult.Canceled();
        }),
        IsVisible = this.LogoutAllowed && !this.PostponeAllowed
      };
      this.PostponeCommand = new MMenuCommand(MApplication.GuiTranslate("UserAuthentication_Postpone", "Postpone"), (object) null)
      {
        OnEvent = new MEventHandler((MEvent e) =>
        {
          this.PostponeAuthentication(null);
          return EventResult.Canceled();
        }),
        IsVisible = this.PostponeAllowed
      };
    }

    /// <summary>
    /// Enter in the page's password field ($root.onPressEnter): logs in as the Login command does.
    /// </summary>
    public void onPressEnter() => this.OnLogin(null);

    public void OnLogin(object o)
    {
      MLApplication.MLInstance.PostponeExecuteBack(() =>
      {
          // An empty password stops here with an error message; no login call is made and the user
          // info is unchanged.
          if (string.IsNullOrEmpty(this.Password))
          {
              MApplication.Instance.ShowMessage(MApplication.Translate("Error", "Error"), MApplication.Translate("SessionExpired.EmptyPassword", "Password is empty"), MessageType.Error);
          }
          else
          {
              MUserInfo userInfo = MLApplication.MLInstance.ResourceModel.UserInfo;
              // The entered username and password are set in the resource model before DoLogin,
              // whose arguments carry no credentials; the previous profile is kept.
              MLApplication.MLInstance.ResourceModel.SetUserInfo(new MUserInfo()
              {
                  Username = this.Username,
                  Password = this.Password,
                  Profile = userInfo == null ? null : userInfo.Profile
              }, false);
              MApplicationInfo applicationInfo = MLApplication.MLInstance.GetApplicationInfo();
              MDeviceInfo platformInfos = MLApplication.MLInstance.GetPlatformInfos();
              try
              {
                  MOT.Synchronization.NlsSynchronizationHandler.Enabled = true;
                  MLoginInfo mloginInfo = MLApplication.MLInstance.MonoService.DoLogin(applicationInfo, platformInfos);
                  MSessionInfo session = this.CreateSessionInfo(mloginInfo);
                  // On success the user info holds the session token but no password and is set
                  // with true and the new session.
                  MLApplication.MLInstance.ResourceModel.SetUserInfo(new MUserInfo()
                  {
                      Username = this.Username,
                      SessionToken = mloginInfo.SessionToken,
                      Profile = userInfo == null ? null : userInfo.Profile
                  }, true, session);
                  MLApplication.MLInstance.ResourceModel.User = mloginInfo.User;
                  if (mloginInfo.NewPasswordRequired)
                      MLApplication.MLInstance.ResourceModel.UpdateUserPasswordForced();
                  MLApplication.MLInstance.PostponeExecuteInUI(() =>
                  {
                      XApplication.Instance.CloseDialog(this, false);
                  }, null);
                  // AfterLogin runs after the close is posted, not after the close completes.
                  Action afterLogin = this.AfterLogin;
                  if (afterLogin != null)
                      afterLogin();
              }
              catch (CommunicationException ex)
              {
                  // Only the invalid-password code yields Access denied; every other communication
                  // error is reported as no connection. In both cases the previous user info is
                  // restored.
                  this.ErrorMsg = ex.Code != MOT.Communication.ErrorCodes.LOGIN_INVALID_PASSWORD ? MApplication.Translate("No_connection_available", "No connection available!") : MApplication.Translate("AccessDenied", "Access denied");
                  MLApplication.MLInstance.ResourceModel.SetUserInfo(userInfo, false);
              }
              catch (Exception)
              {
                  // Other failures also restore the previous user info, then propagate.
                  MLApplication.MLInstance.ResourceModel.SetUserInfo(userInfo, false);
                  throw;
              }
              finally
              {
                  // Runs after every attempt that reached the login call, whether it succeeded or
                  // not.
                  MLApplication.MLInstance.CheckStartupUserNotifications();
              }
          }
      }, true);
    }

    protected virtual MSessionInfo CreateSessionInfo(MLoginInfo loginResult)
    {
      // The issue time is the device's local time at the moment the session is built.
      return new MSessionInfo(loginResult.RefreshToken, loginResult.SessionToken, loginResult.SessionExpires, DateTime.Now, null);
    }

    public bool LogoutAllowed
    {
      get
      {
        return !this.OfflineMode;
      }
    }

    public void OnLogout(object o)
    {
      this.ExecuteLogout();
    }

    protected virtual void ExecuteLogout()
    {
      Logger.info("UserUatenticationViewModel.OnLogout");
      MLApplication.MLInstance.Logout();
      XApplication.Instance.CloseDialog(this, false);
    }

    public bool PostponeAllowed
    {
      get
      {
        // Offline, postponing is always allowed; online, it needs the postpone grant.
        if (!this.OfflineMode)
          return MLApplication.MLInstance.UserGrants.CanPOSTPONE_AUTHENTICATION_ALLOWED(false);
        return true;
      }
    }

    public void PostponeAuthentication(object o)
    {
      if (!this.PostponeAllowed)
        return;
      // The dialog closes even when there is no main communication manager to notify.
      if (MLApplication.MLInstance.MainCommunicationManager != null)
        MLApplication.MLInstance.MainCommunicationManager.PostponeAuthentication();
      XApplication.Instance.CloseDialog(this, false);
    }

    public void AssignMenuCommands(XDialog xcs)
    {
      // Adds all three commands; their IsVisible values decide which of Logout and Postpone
      // appear.
      if (!MLApplication.MLInstance.UIXStyleEnabled)
        return;
      xcs.AddMenuElement(this.LoginCommand);
      xcs.AddMenuElement(this.LogoutCommand);
      xcs.AddMenuElement(this.PostponeCommand);
    }
  }
}
