  /*
   * Android view that shows the top screen of a ScreenStack in a content frame and the stack's
   * main menu in a left navigation drawer, acting as the stack's listener. Screen, content and
   * invalidation events rebuild the content frame from the last screen's proxy view, while menu
   * events rebuild the drawer. When the stack has no main menu, the drawer is hidden and locked
   * closed. Each content refresh also sets the activity's requested orientation from the top
   * screen's proxy.
   */
  using System.Collections.Generic;
  using System.Linq;
  using Android.Content;
  using Android.Content.Res;
  using Android.OS;
  using Android.Views;
  using Android.Widget;
  using AndroidX.Core.View;
  using AndroidX.DrawerLayout.Widget;
  using AndroidX.Fragment.App;
  using AndroidX.Lifecycle;
  using _Microsoft.Android.Resource.Designer;
  using EvviRel.AppBase;
  using EvviRel.AppBase.Gui;
  using EvviRel.AppBase.Proxy;
  using EvviRel.AppBase.X;
  using EvviRel.PlatformAndroid.Controls;
  using EvviRel.PlatformAndroid.Gui.Proxy;
  using static AndroidX.DrawerLayout.Widget.DrawerLayout;

  namespace EvviRel.PlatformAndroid.Skin
  {
    public class PhoneDesktopWithNavigationDrawer : FrameLayout, IScreenStackListener
    {
      /// <summary>
      /// Set by the constructor from the inflated layout; every later method assumes these three
      /// are non-null.
      /// </summary>
      FrameLayout contentFrame;
      FrameLayout leftDrawer;
      CustomDrawerLayout drawerLayout;
  
      public PhoneDesktopWithNavigationDrawer(Context ctx) :
        base(ctx)
      {
        // Inflating with attachToRoot true makes the layout's views children of this view, which
        // is why the FindViewById calls below find them.
        LayoutInflater.From(ctx).Inflate(Resource.Layout.phonedesktop, this, true);
        contentFrame = (FrameLayout)FindViewById(Resource.Id.content_frame);
        leftDrawer = (FrameLayout)FindViewById(Resource.Id.left_drawer);
        drawerLayout = FindViewById<CustomDrawerLayout>(Resource.Id.drawer_layout);
        drawerLayout.DrawerClosed += DrawerLayout_DrawerClosed;
        // Stays hidden until RefreshMenu finds a main menu.
        leftDrawer.Visibility = ViewStates.Gone;
      }
  
      private void DrawerLayout_DrawerClosed(object sender, DrawerLayout.DrawerClosedEventArgs e)
      {
        // Focus moves to the drawer and then back, so it ends on the content frame.
        BringChildToFront(contentFrame);
        contentFrame.RequestFocus();
        leftDrawer.RequestFocus();
        contentFrame.RequestFocus();
      }
      
      Android.Views.View BuildHeader(IBaseScreenProxy proxy)
      {
        // A proxy that is not an AScreenProxy throws InvalidCastException here.
        return ((AScreenProxy)proxy).Content;
      }

      public void ScreenRemoved(ScreenStack stack, List<XScreen> screens)
      {
        // The list only decides whether to refresh; the content is rebuilt from stack.Last, not
        // from these screens.
        if (screens == null || !screens.Any())
          return;
        RefreshMain(stack);
      }

      public void ScreenAdded(ScreenStack stack, List<XScreen> screens)
      {
        if (screens == null || !screens.Any())
          return;
        RefreshMain(stack);
      }

      public void Detach(ScreenStack stack)
      {

      }

      public void Attach(ScreenStack stack)
      {

      }

      public void MenuAdded(ScreenStack stack, IXMenuScreen menu)
      {
        RefreshMenu(stack);
      }

      public void MenuRemoved(ScreenStack stack)
      {
        RefreshMenu(stack);
      }

      public void ContentChanged(ScreenStack stack)
      {
        RefreshMain(stack);
      }

      public void Invalidated(ScreenStack stack)
      {
        RefreshMain(stack);
      }

      void RefreshMenu(ScreenStack stack)
      {
        // The drawer is rebuilt from scratch on each menu event.
        leftDrawer.RemoveAllViews();
        if (stack.MainMenu == null)
        {
          leftDrawer.Visibility = ViewStates.Gone;
          // Locking closed keeps a swipe from opening an empty drawer.
          SetLockMode(DrawerLayout.LockModeLockedClosed);
          return;
        }

        var menu = BuildHeader(((MAbstractScreen)stack.MainMenu).Proxy);
        menu.SetPadding(0, 0, 0, 0);
        SetLockMode(DrawerLayout.LockModeUnlocked);
        leftDrawer.AddView(menu);
        IDroidWebView wv = menu as IDroidWebView;
        // Only web-view menus get this flag; other menu views are added unchanged.
        if (wv != null)
          wv.CloseMenuDrawerOnTouchUp = true;
        leftDrawer.Visibility = ViewStates.Visible;

      }

      /// <summary>
      /// Rebuilds the content frame from the stack's last screen, then applies that screen's
      /// orientation.
      /// </summary>
      void RefreshMain(ScreenStack stack)
      {
        var s = stack.Last;
        contentFrame.RemoveAllViews();

        if (stack.MainMenu == null)
        {
          // This can hide the drawer but never shows it again; only RefreshMenu makes it visible.
          leftDrawer.Visibility = ViewStates.Gone;
          SetLockMode(DrawerLayout.LockModeLockedClosed);
        }


        if (s != null)
        {
          var header = BuildHeader(((MAbstractScreen)s).Proxy);
          contentFrame.AddView(header);
        }

        else
          MainActivity.Instance.rebuildScreen();

        RefreshSpecialEvents(stack);


        RefreshActionBar();
      }
      
      protected void SetLockMode(int value)
      {
        drawerLayout.SetDrawerLockMode(value);
      }

      private void OpenMenuDrawer()
      {
        drawerLayout.OpenDrawer((int)GravityFlags.Left);
      }

      public void CloseMenuDrawer()
      {
        drawerLayout.CloseDrawers();
      }

      public bool IsDrawerOpen()
      {
        return drawerLayout.IsDrawerOpen();
      }

      public void SwitchMenuDrawerState()
      {
        // Does nothing while the drawer holds no menu view, e.g. after RefreshMenu found no main
        // menu.
        if (leftDrawer.ChildCount <= 0)
          return;
        if (IsDrawerOpen())
          CloseMenuDrawer();
        else
          OpenMenuDrawer();
      }
      
      void RefreshSpecialEvents(ScreenStack stack)
      {
        var s = stack.Last;
        if (s == null)
        {
          // No screen means no orientation preference, which maps to Unspecified below.
          SetOrientation(Android.Content.Res.Orientation.Undefined);
          return;
        }

        var g = ((AScreenProxy)((MAbstractScreen)s).Proxy);
        SetOrientation(g.Orientation);
      }

      void SetOrientation(Android.Content.Res.Orientation a)
      {
        // Values other than these three leave RequestedOrientation as it was.
        if (a == Android.Content.Res.Orientation.Undefined)
          MainActivity.Instance.RequestedOrientation = Android.Content.PM.ScreenOrientation.Unspecified;
        else if (a == Android.Content.Res.Orientation.Landscape)
          MainActivity.Instance.RequestedOrientation = Android.Content.PM.ScreenOrientation.Landscape;
        else if (a == Android.Content.Res.Orientation.Portrait)
          MainActivity.Instance.RequestedOrientation = Android.Content.PM.ScreenOrientation.Portrait;
      }

      void RefreshActionBar()
      {
      }

      /// <summary>
      /// Searches children in order and stops at the first one that is a ScreenHeader or a
      /// ViewGroup; for a ViewGroup it returns that group's recursive result, even null, so later
      /// siblings are not examined.
      /// </summary>
      ScreenHeader FindHeader(ViewGroup owner)
      {
        int i = 0;
        while (i < owner.ChildCount)
        {
          if (owner.GetChildAt(i) is ScreenHeader)
            return (ScreenHeader)owner.GetChildAt(i);
          else if (owner.GetChildAt(i) is ViewGroup)
            return FindHeader((ViewGroup)owner.GetChildAt(i));

          i += 1;
        }

        return null;
      }

      public void ShowDialog(ScreenStack stack, XDialog dlg)
      {

      }

      public void CloseDialog(ScreenStack stack, XDialog dlg)
      {
      }
    }
  }
