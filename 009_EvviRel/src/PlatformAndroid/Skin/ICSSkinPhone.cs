/*
 * Phone skin whose content view is a PhoneDesktopWithNavigationDrawer registered as a screen stack
 * listener. Clicking the app icon toggles the navigation drawer, and clicking a menu item closes
 * it. When the activity is renewed, the title bar is customized again and the same desktop
 * instance is moved into the new activity.
 */
using Android.Graphics;
using Android.Widget;
using EvviRel.AppBase;
using EvviRel.AppBase.Gui;
using Android.Views;

namespace EvviRel.PlatformAndroid.Skin
{
  public class ICSSkinPhone : AbstractSkin
  {
    private PhoneDesktopWithNavigationDrawer desktop;

    private FrameLayout titleContainer;

    public ICSSkinPhone(MainActivity activity)
    {
      this.CustomizeApp(activity);

      this.desktop = new PhoneDesktopWithNavigationDrawer(AApplication.Instance);

      activity.APlatform.NavigationHandler.ScreenStack.AddScreenStackListener(this.desktop);

      activity.SetContentView(this.desktop);
    }

    public PhoneDesktopWithNavigationDrawer Desktop
    {
      get
      {
        return this.desktop;
      }
    }

    public virtual void CustomizeApp(MainActivity activity)
    {
       base.CustomizeApp(activity, Resource.Layout.customized_phone_titlebar, Resource.Id.title_phone, Resource.Id.sub_title_phone);  // Phone-Skin Layout wird geladen

      // Without an action bar or custom view, titleContainer keeps its previous value, which is
      // null on first use.
      if (activity.ActionBar == null)
      {
        return;
      }

      Android.Views.View customView = activity.ActionBar.CustomView;
      if (customView == null)
      {
        return;
      }

      this.titleContainer = (FrameLayout) customView.FindViewById(Resource.Id.title_container);
    }

    public override void RenewMainActivity(MainActivity activity)
    {
       this.CustomizeApp(activity);

      // The desktop is detached and re-added only if it is still attached somewhere, because
      // Android rejects adding a view that already has a parent.
      if (this.desktop.Parent != null)
      {
        ((ViewGroup) this.desktop.Parent).RemoveView(this.desktop);

        activity.APlatform.NavigationHandler.ScreenStack.AddScreenStackListener(this.desktop);

        activity.SetContentView(this.desktop);
      }
    }

    public override void OnAppIconClicked()
    {  // der MenuDrawer

      base.OnAppIconClicked();

      MainActivity.Instance.HideSoftKeyboard();

      this.desktop.SwitchMenuDrawerState();
    }

      public override void OnMenuItemClicked()
    {
      base.OnMenuItemClicked();

      this.desktop.CloseMenuDrawer();
    }

    public override void UpdateBackgroundComponent()
    {

      base.UpdateBackgroundComponent();

      // The dark mode background is near-black (17, 17, 17), and light mode uses white.
      this.desktop.SetBackgroundColor(MApplication.Instance.IsDarkMode() ? new Android.Graphics.Color(17, 17, 17) : new Android.Graphics.Color(255, 255, 255)); 
    }
  }
}
