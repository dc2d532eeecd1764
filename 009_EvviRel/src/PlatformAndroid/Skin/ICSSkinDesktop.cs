/*
 * Tablet skin that creates a TabletDesktopNew as the activity's content view and registers it to
 * receive screen stack changes. When the activity is renewed, the header is customized again and
 * the same desktop is moved into the new activity.
 */
using Android.Graphics;
using Android.Views;
using EvviRel.AppBase;
using EvviRel.AppBase.Gui;

namespace EvviRel.PlatformAndroid.Skin
{
  public class ICSSkinDesktop : AbstractSkin
  {
    private TabletDesktopNew desktop;

    public ICSSkinDesktop(MainActivity activity)
    {
      this.CustomizeApp(activity, Resource.Layout.customized_titlebar, Resource.Id.firstRowTabletHeader, Resource.Id.secondRowTabletHeader);

      this.desktop = new TabletDesktopNew(AApplication.Instance);

      activity.APlatform.NavigationHandler.ScreenStack.AddScreenStackListener(this.desktop);

      activity.SetContentView(this.desktop);
    }

    public virtual void CustomizeApp(MainActivity activity)
    {
      this.CustomizeApp(activity, Resource.Layout.customized_titlebar);  // Layout des Skins
    }

    public override void RenewMainActivity(MainActivity activity)
    {
      this.CustomizeApp(activity, Resource.Layout.customized_titlebar, Resource.Id.title_tablet, Resource.Id.secondRowTabletHeader);
      
      // A view that still has a parent cannot be added elsewhere, so it is detached first. When it
      // has no parent, nothing is reattached.
      if (this.desktop.Parent != null)
      { 
          ((ViewGroup)this.desktop.Parent).RemoveView(this.desktop);

          activity.APlatform.NavigationHandler.ScreenStack.AddScreenStackListener(this.desktop);

          activity.SetContentView(this.desktop);
      }
    }

    public override void UpdateBackgroundComponent()
    {
      base.UpdateBackgroundComponent();

      // Dark mode uses gray (60, 60, 60), and light mode uses white.
      this.desktop.SetBackgroundColor(MApplication.Instance.IsDarkMode() ? new Android.Graphics.Color(60, 60, 60) : new Android.Graphics.Color(255, 255, 255));
    }
  }
}
