/*
 * Manages the Android action bar for the app: a shared wait dialog, a custom title bar with
 * account and queue panels, and an options menu built from the current screen's commands. The wait
 * dialog is one static reference guarded by a shared lock, so ShowProgressDialog,
 * HideProgressDialog and UI-thread message updates never touch it at the same time. CustomizeApp
 * must run first; it binds the view fields that the title, color, account-label and queue methods
 * later use, and those methods skip or fail when a field is still null. Menu commands register
 * change handlers that call RebuildMenu, which invalidates the options menu so
 * OnPrepareOptionsMenu rebuilds it from the current screen stack.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using EvviRel.AppBase;
using EvviRel.AppBase.Gui;
using EvviRel.AppBase.Gui.Command;
using EvviRel.AppBase.X;
using ZXing.Mobile;
using System.Threading;
using EvviRel.PlatformAndroid.Gui.Proxy;
using EvviRel.PlatformAndroid.Gui.Drawables;
using Android.Graphics.Drawables;
using Android.Graphics;
using Android.Widget;
using Android.Views.InputMethods;
using Android.Content;
using Android.OS;
using Android.Content.Res;
using Android.Views;
using Java.Lang.Reflect;
using Java.Lang;
using EvviRel.AppBase.Utils;

namespace EvviRel.PlatformAndroid.Skin
{
  public abstract class AbstractSkin: Java.Lang.Object
  {
    /// <summary>
    /// Lock object shared by ShowProgressDialog, HideProgressDialog and MessageRunnable.Run, so
    /// reading and replacing the static dialog reference happen one at a time.
    /// </summary>
    private static object wait_sync = "";
    /// <summary>
    /// Static, so at most one wait dialog is tracked across all skin instances. Showing another
    /// dismisses the earlier one and replaces the reference.
    /// </summary>
    private static IProgressDialog dialog;

    /// <summary>The wait dialog shown now, or null.</summary>
    public static IProgressDialog ProgressDialog => dialog;
    /// <summary>
    /// Views bound by CustomizeApp from the action bar's custom view; each stays null until then,
    /// or when the layout has no view with that id.
    /// </summary>
    protected internal ViewGroup titleBar;
    protected internal ViewGroup subTitleBar;
    protected internal TextView titleTV;
    protected internal TextView firstRowHeader;
    protected internal TextView secondRowHeader;
    protected internal LinearLayout queuePanel;
    protected internal LinearLayout panelAccountInfo;
    protected internal QueueDrawable queueDrawable;
    protected internal ProgressBar smallProgressBar;
    public virtual void SetWaitMessage(string message)
    {
      SetProgressMessage(message);
    }

    /// <summary>
    /// Showing returns the new dialog's cancellation token; hiding returns null, so callers get a
    /// token only while a dialog is up.
    /// </summary>
    public virtual CancellationToken? SetWaitVisible(bool visible, bool cancellable)
    {
      if (visible)
      {
        return ShowProgressDialog(cancellable);
      }

      HideProgressDialog();
      return null;
    }

    /// <summary>
    /// Builds and shows the new dialog before dismissing the old one, then stores it. Show errors
    /// are logged and the dialog is still stored, so a token is returned either way. Nested locking
    /// through HideProgressDialog works because C# locks are reentrant on the same thread.
    /// </summary>
    public static CancellationToken? ShowProgressDialog(bool cancellable)
    {
      CancellationToken? result = null;
      lock (wait_sync)
      {
        IProgressDialog progressDialog = GetProgressDialog(cancellable);
        progressDialog.SetSubMessage("");
        progressDialog.SetMessage(MApplication.Translate("221.Ожидание загрузки...", "System", new object[] { }));
        try
        {
          progressDialog.Show();
        }
        catch (System.Exception Ex)
        {
          AppBase.Log.Logger.error("Ошибка отображения диалогового окна ожидания: " + Ex);
        }
        // Still refers to the previous dialog here, so only that one is dismissed; assigning first
        // would dismiss the dialog just shown.
        HideProgressDialog();
        dialog = progressDialog;
        result = progressDialog.CancellationTokenSource.Token;
        // Also publishes the token to the screen context, so code without the return value can
        // observe cancellation.
        ActivityScreenCancellationTokenCtx.CurrentCancellationToken = progressDialog.CancellationTokenSource.Token;
      }
      return result;
    }

    /// <summary>
    /// The finally block clears the reference even if Hide or Dismiss throws, so a broken dialog is
    /// not kept and a later call starts fresh.
    /// </summary>
    public static void HideProgressDialog()
    {
      lock (wait_sync)
      {
        try
        {
          if (dialog != null)
          {
            dialog.Hide();
            dialog.Dismiss();
          }
        }
        catch (System.Exception e)
        {
          AppBase.Log.Logger.error(e.ToString());
        }
        finally
        {
          dialog = null;
        }
      }
    }

    /// <summary>
    /// Picks the dialog class by SDK level: for example API 28 gives CustomProgressDialogPreApi29,
    /// API 29 or higher gives CustomProgressDialog.
    /// </summary>
    private static IProgressDialog GetProgressDialog(bool cancellable)
    {
      if ((int)Build.VERSION.SdkInt < 29)
      {
        return new CustomProgressDialogPreApi29(MainActivity.Instance, cancellable);
      }
      else
      {
        return new CustomProgressDialog(MainActivity.Instance, cancellable);
      }
    }

    /// <summary>
    /// Runnable posted to the UI thread to change the dialog text; it reads the dialog under the
    /// lock when it runs, so if no dialog exists by then the message is dropped.
    /// </summary>
    class MessageRunnable : Java.Lang.Object, Java.Lang.IRunnable
    {
        private string _msg;
        public string Message
        {
            get { return _msg; }
            set { _msg = value; }
        }

        public void Run()
      {
        lock (wait_sync)
        {
          if (dialog != null)
          {
            dialog.SetMessage(this.Message);
          }
        }
      }
    }

    /// <summary>
    /// Returns before the text is applied, since the update runs later on the UI thread.
    /// </summary>
    public static void SetProgressMessage(string msg)
    {

      var callback = new MessageRunnable { Message = msg };

      MainActivity.Instance.RunOnUiThread(callback);

    }

    /// <summary>
    /// Posts msg to the current wait dialog the same way SetProgressMessage does.
    /// </summary>
    public static void AddProgressMessage(string msgid, string msg)
    {

      var callback = new MessageRunnable { Message = msg };

      MainActivity.Instance.RunOnUiThread(callback);

    }
    public virtual void RenewMainActivity(MainActivity a)
    {
    }

    /// <summary>
    /// Custom color components are cast to byte and used as opaque RGB; otherwise the default uint
    /// is reinterpreted as ARGB. Needs titleBar bound by CustomizeApp.
    /// </summary>
    public virtual void UpdateBackgroundComponent()
    {
      if (MApplication.Instance.UseCustomBGColor)
      {
        titleBar.SetBackgroundColor(new Color((byte)MApplication.Instance.CustomColor.Item1,
          (byte)MApplication.Instance.CustomColor.Item2, (byte)MApplication.Instance.CustomColor.Item3));
      }
      else
      {
        titleBar.SetBackgroundColor(new Color((int)MAbstractScreen.DefaultTitleBarColor));
      }
    }

    /// <summary>
    /// Returns with nothing bound when the activity has no action bar, leaving every view field
    /// null. Header rows are bound only for a nonzero first id and a positive second id, so the
    /// two-argument overload (0, -1) binds neither.
    /// </summary>
    public virtual void CustomizeApp(MainActivity a, int titleBarResourceId, int firstRowTextViewResourceId, int secondRowTextViewResourceId)
    {
      if (a.ActionBar == null)
      {
        return;
      }

      a.ActionBar.SetCustomView(titleBarResourceId);

      View view = a.ActionBar.CustomView;

      // Enables home button, home display, custom view and title, without replacing the home icon.
      SetActionBarIconsParameters(a, true, true, true, true, false);

      titleTV = (TextView)view.FindViewById(GetTitleResourceId());
      titleBar = (ViewGroup)view.FindViewById(GetTitleBarLayoutResourceId());
      subTitleBar = (ViewGroup)view.FindViewById(GetSubTitleBarLayoutResourceId());
      panelAccountInfo = (LinearLayout)view.FindViewById(Resource.Id.panel_account_info);

      if (firstRowTextViewResourceId != 0)
      {
        firstRowHeader = (TextView)view.FindViewById(firstRowTextViewResourceId);
      }

      if (secondRowTextViewResourceId > 0)
      {
        secondRowHeader = (TextView)view.FindViewById(secondRowTextViewResourceId);
      }
      
      if (titleTV != null)
      {
        titleTV.SetTextColor(new Android.Graphics.Color(255, 255, 255, 255));
      }
      // A queue panel, when present, gets a QueueDrawable background that UpdateCommDrawable later
      // redraws.
      queuePanel = (LinearLayout)view.FindViewById(GetQueuePanelResourceId());
      View _queuePanel = queuePanel;

      if (_queuePanel == null)
      {
      }
      else
      {
        queueDrawable = new QueueDrawable();
        _queuePanel.SetBackgroundDrawable(queueDrawable);
      }

      customTitleBarInitialized = true;

      ViewConfiguration viewConfig = ViewConfiguration.Get(a);
      // Runs the reflection change only on devices that report a hardware menu key.
      if (viewConfig.HasPermanentMenuKey)
      {
        CheckHerdwareMenuButton(viewConfig);
      }

    }

    public void CustomizeApp(MainActivity a, int titleBarResourceId)
    {
      CustomizeApp(a, titleBarResourceId, 0, -1);
    }

    protected virtual int GetQueuePanelResourceId()
    {
      return Resource.Id.queue_panel;
    }

    protected virtual int GetTitleBarLayoutResourceId()
    {
      return Resource.Id.TitleBarLayout;
    }

    protected virtual int GetSubTitleBarLayoutResourceId()
    {
      return Resource.Id.SubTitleBarLayout;
    }

    protected virtual int GetTitleResourceId()
    {
      return Resource.Id.title;
    }

    protected virtual int GetHomeButtonResourceId()
    {
      return Resource.Drawable.ic_drawer_holo_light;
    }

    protected virtual void SetActionBarIconsParameters(MainActivity a,
      bool HomeButtonEnabled, bool DisplayShowHomeEnabled, bool DisplayShowCustomEnabled, bool DisplayShowTitleEnabled, bool CustomizeHomeButtonIcon)
    {
      a.ActionBar.SetHomeButtonEnabled(HomeButtonEnabled);
      a.ActionBar.SetDisplayShowHomeEnabled(DisplayShowHomeEnabled);
      a.ActionBar.SetDisplayShowCustomEnabled(DisplayShowCustomEnabled);
      a.ActionBar.SetDisplayShowTitleEnabled(DisplayShowTitleEnabled);
      a.CustomizeAppIcon(CustomizeHomeButtonIcon, GetHomeButtonResourceId());
    }

    public void HideShowHomeButton(MainActivity a, bool val)
    {
      a.ActionBar.SetHomeButtonEnabled(val);
      a.ActionBar.SetDisplayShowHomeEnabled(val);
    }

    private void SetPanelAccountInfoParams(string firstRowLabel)
    {
      if (panelAccountInfo != null)
      {
        if (!string.IsNullOrEmpty(firstRowLabel))
        {
          panelAccountInfo.Visibility = ViewStates.Visible;
        }
        else
        {
          panelAccountInfo.Visibility = ViewStates.Gone;
        }
      }
    }


    /// <summary>
    /// Sets the framework's private sHasPermanentMenuKey field to false through Java reflection, so
    /// later HasPermanentMenuKey checks report false. Any exception is swallowed, leaving the value
    /// unchanged where the field is missing or not accessible.
    /// </summary>
    protected void CheckHerdwareMenuButton(ViewConfiguration config)
    {
      try
      {
        Field menuKeyField = config.Class.GetDeclaredField("sHasPermanentMenuKey");
        if (menuKeyField != null)
        {
          menuKeyField.Accessible = true;
          menuKeyField.SetBoolean(config, false);
        }
      }
      catch (Java.Lang.Exception)
      {
      }
      catch (System.Exception)
      {
      }
    }

    public virtual void SetTitle(MainActivity a, string title)
    {
    }

    /// <summary>
    /// An empty first label hides the account panel and clears the first header row.
    /// </summary>
    public virtual void SetHeaderTitle()
    {
      SetUserLabelInTitle("", null);
    }

    /// <summary>
    /// When a second label is given and its view exists, both rows are limited to one line with a
    /// trailing ellipsis. Exceptions are logged, not thrown.
    /// </summary>
    public virtual void SetUserLabelInTitle(string firstRowLabel, string secondRowLabel = null)
    {
      try
      {
        SetPanelAccountInfoParams(firstRowLabel);

        if (firstRowHeader != null)
        {
          firstRowHeader.Text = firstRowLabel;
        }

        if (secondRowLabel != null)
        {
          if (secondRowHeader != null)
          {
            firstRowHeader.SetMaxLines(1);
            firstRowHeader.Ellipsize = Android.Text.TextUtils.TruncateAt.End;

            secondRowHeader.SetMaxLines(1);
            secondRowHeader.Ellipsize = Android.Text.TextUtils.TruncateAt.End;

            secondRowHeader.Text = secondRowLabel;
          }
        }
      }

      catch (System.Exception e)
      {
        AppBase.Log.Logger.error(e);
      }
    }


    /// <summary>
    /// Creates the redraw runnable once and reuses it; posting through the panel runs it on the UI
    /// thread. Does nothing without a queue panel.
    /// </summary>
    public void UpdateCommDrawable()
    {
      if (queuePanel == null)
      {
        return;
      }

      if (qdd == null)
      {
        qdd = new QueueRedrawRunnable();
      }

      queuePanel.Post(qdd);
    }

    /// <summary>
    /// Focuses the current screen's content and applies its title and color; the menu is rebuilt
    /// even when there is no current screen.
    /// </summary>
    public virtual void rebuildScreen(MainActivity a)
    {
      MAbstractScreen scr = a.APlatform.CurrentScreen;
      if (scr != null)
      {
        AScreenProxy proxy = (AScreenProxy)scr.Proxy;
        if (proxy.Content != (View)null)
          proxy.Content.RequestFocus();
        this.SetTitle(a, proxy.MOTScreenTitle());
        this.SetTitleBarColor(scr.TitleBarColor);
      }


      RebuildMenu();
    }

    void OnMenuItemContextChanged(object a, EventArgs b)
    {
      this.RebuildMenu();
    }
    
    /// <summary>
    /// Always clears the menu first, so each call rebuilds it from the screen stack instead of
    /// adding to old items.
    /// </summary>
    public virtual bool OnPrepareOptionsMenu(IMenu menu)
    {
      menu.Clear();

      ScreenStack screens = MainActivity.Instance.APlatform.NavigationHandler.ScreenStack;
      XScreen screen = null;

      if (screens != null)
      {
        // Walks from the top of the stack down to the first screen that is not a context screen;
        // only that screen's menus are shown.
        for (int i = screens.Count - 1; i >= 0; i--)
        {
          if (!screens[i].IsContext)
          {
            screen = screens[i];
            break;
          }
        }

        if (screen != null)
        {

          List<MMenuCommand> commands = screen.Menus;

          int ss = 0;

          foreach (MMenuCommand item in GetMenuListSorted(commands))
          {

            // Handlers are attached before the visibility check, so a hidden item that becomes
            // visible still triggers a rebuild.
            item.IsVisibleChanged.Add(this.OnMenuItemContextChanged);
            item.IsEnabledChanged.Add(this.OnMenuItemContextChanged);
            item.OnArmedChanged.Add(this.OnMenuItemArmedChanged);

            if (!item.Visible)
            {
              continue;
            }

            IMenuItem mi = menu.Add("");
            // With armed color on, the label is drawn as an uppercase icon: white on red when
            // armed, black with no background otherwise. Without it, an armed item "Save" is
            // titled "[Save]".
            if (MainActivity.Instance.EnableArmedColor)
            {
              if (item.Armed == true)
              {
                var drc = new TextDrawable(item.Text.ToUpper(), Color.White, Color.Red);
                mi.SetIcon(drc);
              }
              else
              {
                var dr = new TextDrawable(item.Text.ToUpper(), Color.Black, null);
                mi.SetIcon(dr);
              }
            } else
            {
              if(item.Armed == true)
              {
                mi.SetTitle("[" + item.Text + "]");
              } else
              {
                mi.SetTitle(item.Text);
              }
            }
            mi.SetEnabled(item.IsEnabled);
            mi.SetOnMenuItemClickListener(new MenuItemClickHandler(mi, item));

            // A resolved resource icon (id above 0) replaces any text icon set above.
            if (!item.IconName.IsNullOrEmpty())
            {
              var iconId = AIconProvider.GetResourceIcon(item.IconName);
              if (iconId > 0)
              {
                mi.SetIcon(iconId);
              }
            }

            // ss counts only visible items, so hidden items do not take one of the first
            // action-bar slots.
            CustomizeOptionMenu(mi, item, ss);

            ss++;

          }

        }

      }

      XScreen sc = screens != null ? screens.Last : null;
      if (sc != null)
      {
        AScreenProxy proxy = (AScreenProxy)sc.Proxy;

        {
          List<MMenuCommand> commands = new List<MMenuCommand>(0);


          int ss = 0;

          foreach (var item in GetMenuListSorted(commands))
          {

            item.IsVisibleChanged.Add(this.OnMenuItemContextChanged);
            item.IsEnabledChanged.Add(this.OnMenuItemContextChanged);
            item.OnArmedChanged.Add(this.OnMenuItemArmedChanged);

            if (!item.Visible)
            {
              continue;
            }

            IMenuItem mi = menu.Add("");
            if (MainActivity.Instance.EnableArmedColor)
            {
              if (item.Armed == true)
              {
                var drc = new TextDrawable(item.Text.ToUpper(), Color.White, Color.Red);
                mi.SetIcon(drc);
              }
              else
              {
                var dr = new TextDrawable(item.Text.ToUpper(), Color.Black, null);
                mi.SetIcon(dr);
              }
            }
            else
            {
              if (item.Armed == true)
              {
                mi.SetTitle("[" + item.Text + "]");
              }
              else
              {
                mi.SetTitle(item.Text);
              }
            }
            mi.SetEnabled(item.IsEnabled);

            int cnt = ss;

            CustomizeOptionMenu(mi, item, cnt);

            mi.SetOnMenuItemClickListener(new MenuItemClickHandler(mi, item));

            ss++;

          }

        }

      }

      return true;
    }

    void OnMenuItemArmedChanged(object a, EventArgs b)
    {
      this.RebuildMenu();
    }

    /// <summary>
    /// Puts items with MenuIndex 5000 or more first, then the rest, each group ascending: indices
    /// 10, 5001, 3, 5000 give 5000, 5001, 3, 10.
    /// </summary>
    List<MMenuCommand> GetMenuListSorted(List<MMenuCommand> list)
    {
      List<MMenuCommand> menu = list.Where(a => a.MenuIndex >= 5000).OrderBy(a => a.MenuIndex).ToList();
      menu.AddRange(list.Where(a => a.MenuIndex < 5000).OrderBy(a => a.MenuIndex).ToList());
      return menu;
    }


    /// <summary>
    /// Positions 0 to 2 may show in the action bar if there is room; position 3 and later always go
    /// to the overflow menu.
    /// </summary>
    public virtual void CustomizeOptionMenu(IMenuItem mi, MMenuCommand menuItem, int position)
    {
      if (position < 3)
      {
        mi.SetShowAsAction(Android.Views.ShowAsAction.IfRoom | Android.Views.ShowAsAction.WithText);
      }
      else
      {
        mi.SetShowAsAction(Android.Views.ShowAsAction.Never | Android.Views.ShowAsAction.WithText);
        mi.ExpandActionView();
      }
    }

    /// <summary>
    /// Invalidating makes Android prepare the options menu again; the action bar is also shown.
    /// </summary>
    public virtual void RebuildMenu()
    {
      if (MainActivity.Instance.ActionBar != null)
      {
        MainActivity.Instance.InvalidateOptionsMenu();
        MainActivity.Instance.ActionBar.Show();
      }
    }

    /// <summary>
    /// Paints the title bar's parent when it is a View, so the whole custom area takes the color;
    /// the uint is reinterpreted as ARGB, e.g. 0xFF2196F3 is opaque blue. The title text turns
    /// black and the parent padding is zeroed.
    /// </summary>
    public virtual void SetTitleBarColor(uint value)
    {

      if (this.titleBar == null)
        return;

      View panel = titleBar;
      if (titleBar.Parent != null)
      {
        if (titleBar.Parent is View)
        {
          panel = (View)titleBar.Parent;
        }
      }
      panel.SetBackgroundColor(new Color((int)value));
      if (titleTV != null)
      {
        titleTV.SetTextColor(Android.Graphics.Color.Black);
      }


      if (titleBar.Parent != null)
      {
        if (titleBar.Parent is View)
        {
          ((View)titleBar.Parent).SetPadding(0, 0, 0, 0);
        }
      }

    }

    public virtual void OnAppIconClicked()
    {
    }

    public virtual void OnMenuItemClicked()
    {
    }

    public virtual void HideCustomView(MainActivity a)
    {
    }

    /// <summary>
    /// Set by CustomizeApp once the title-bar views have been bound.
    /// </summary>
    protected bool customTitleBarInitialized = false;
    /// <summary>
    /// Lazily created by UpdateCommDrawable and reused for each later queue redraw.
    /// </summary>
    QueueRedrawRunnable qdd;
  }
}
