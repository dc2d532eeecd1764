/*
 * Shows a content view inside a full-screen, non-cancelable Android AlertDialog built from the
 * dialog layout, with a footer bar of buttons generated from an XDialog's menu commands. SetDialog
 * stores the XDialog, and Show inflates the layout, moves the content view into it and builds the
 * footer before showing. Calling Show on a proxy that is already showing first tears down the old
 * dialog and detaches the content. RebuildMenu rebuilds the footer from scratch and runs again
 * whenever a command's visibility or enabled state changes. The nested dialog adds a barcode item
 * to the text-selection menu over web view edit fields. Hide dismisses the dialog and disposes the
 * content.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Widget;
using Android.Views;
using Android.Graphics;
using EvviRel.AppBase.Gui;
using EvviRel.AppBase.Proxy;
using EvviRel.AppBase.X;
using EvviRel.AppBase.WebView;
using EvviRel.PlatformAndroid.Controls;
using _Microsoft.Android.Resource.Designer;

namespace EvviRel.PlatformAndroid.Gui.Proxy
{
    public class ADialogProxy : Java.Lang.Object, IXDialogProxy
    {
        /// <summary>
        /// When MainActivity.Instance.IsBasrcodeEnabled() is true and the proxy's content is a
        /// DroidWebView, an action mode started over an edit text in that web view gets a barcode
        /// menu item.
        /// </summary>
        public class AAlertDilaog : AlertDialog
        {
            private ADialogProxy proxy;

            public AAlertDilaog(Android.Content.Context Context, ADialogProxy prx) :
                base(Context)
            {
                proxy = prx;
            }

            public override void OnActionModeStarted(ActionMode mode)
            {
                if(MainActivity.Instance.IsBasrcodeEnabled())
                {
                    if(proxy == null)
                        return;

                    DroidWebView wv = proxy.Content as DroidWebView;
                    if(wv == null)
                        return;

                    var hitTestResult = wv.WebView.GetHitTestResult();
                    // Only a hit on an editable field gets the item; other selections keep the
                    // menu that the action mode already has.
                    if(hitTestResult != null && hitTestResult.Type == Android.Webkit.HitTestResult.EditText)
                    {
                        var item = mode.Menu.Add(Resource.String.barcode);
                        item.SetOnMenuItemClickListener(new ABarcodeMenuItemEventHandler(item, wv, null));
                    }
                }

                base.OnActionModeStarted(mode);
            }
        }

        /// <summary>
        /// alertDialog is non-null only between Show and Hide. footerMenuBar stays null until the
        /// first Show, so RebuildMenu does nothing before then.
        /// </summary>
        private AlertDialog alertDialog;
        private LinearLayout footerMenuBar;
        private XDialog xDialog;

        /// <summary>
        /// SetDialog can come before Show: its RebuildMenu call then returns at once, and Show
        /// builds the menu later.
        /// </summary>
        public void SetDialog(XDialog d)
        {
            xDialog = d;

            RebuildMenu();
        }

        private View content;

        public View Content
        {
            get { return content; }
            set { content = value; }
        }

        private WebViewHandler webViewHandler;

        public WebViewHandler WebViewHandler
        {
            get { return webViewHandler; }
            set { webViewHandler = value; }
        }

        public ADialogProxy(View content)
        {
            Content = content;
        }

        public void Show()
        {
            // A second Show replaces the existing dialog. Errors from dismissing it are swallowed
            // so that disposal still happens. The content must leave its old parent, because
            // Android refuses to add a view that already has a parent.
            if(alertDialog != null)
            {
                try
                {
                    alertDialog.Dismiss();
                }
                catch
                {
                }
                alertDialog.Dispose();
                alertDialog = null;

                ((ViewGroup)Content.Parent).RemoveView(Content);
            }

            var lv = LayoutInflater.From(MainActivity.Context).Inflate(Resource.Layout.dialog, null);

            var dialogContent = lv.FindViewById<LinearLayout>(Resource.Id.dialog_content);

            // The content fills the dialog_content container, which is painted white behind it.
            Content.LayoutParameters = new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent);
            dialogContent.AddView(Content);

            dialogContent.SetBackgroundColor(Color.White);

            footerMenuBar = lv.FindViewById<LinearLayout>(Resource.Id.dialog_footermenubar);

            RebuildMenu();

            var dialog = new AAlertDilaog(MainActivity.Context, this);

            alertDialog = dialog;

            alertDialog.SetView(lv);

            // AdjustResize shrinks the window when the soft keyboard opens. SetLayout comes after
            // Show so that the full-screen size is applied to the window that is shown.
            alertDialog.Window.SetSoftInputMode(SoftInput.AdjustResize);
            alertDialog.SetCanceledOnTouchOutside(false);
            alertDialog.Show();
            alertDialog.Window.SetLayout(WindowManagerLayoutParams.MatchParent, WindowManagerLayoutParams.MatchParent);
            // Clearing NotFocusable and AltFocusableIm lets views inside the dialog take focus and
            // bring up the soft keyboard.
            alertDialog.Window.ClearFlags(WindowManagerFlags.NotFocusable | WindowManagerFlags.AltFocusableIm);
            // Together with SetCanceledOnTouchOutside(false), this stops the back key and outside
            // touches from closing the dialog, so only Hide or a new Show removes it.
            alertDialog.SetCancelable(false);
        }

        private void OnMenuStateChanged(object sender, EventArgs e)
        {
            RebuildMenu();
        }

        /// <summary>
        /// Clears the footer and adds one view for each visible command, in SortMenus order. A
        /// command gets a text Button when it has no icon name or when AIconProvider returns an id
        /// of 0 or less; otherwise it gets an ImageButton with that resource. Each view's Tag holds
        /// the command's Uid. xDialog must be set before this runs with a footer present.
        /// </summary>
        public virtual void RebuildMenu()
        {
            if(footerMenuBar == null)
                return;

            footerMenuBar.RemoveAllViews();

            foreach(var mi in SortMenus(xDialog.Menus))
            {
                if(mi.Visible)
                {
                    var resourceIcon = AIconProvider.GetResourceIcon(mi.IconName);
                    if(string.IsNullOrEmpty(mi.IconName) || resourceIcon <= 0)
                    {
                        var buu = new Button(MainActivity.Context);

                        buu.Enabled = mi.IsEnabled;

                        // Visibility and enabled changes each trigger a full rebuild; image
                        // buttons subscribe only to enabled changes.
                        mi.IsVisibleChanged.Add(OnMenuStateChanged);

                        mi.IsEnabledChanged.Add(OnMenuStateChanged);

                        buu.Text = mi.Text;

                        buu.SetOnClickListener(new CommandClickListener(buu, mi));

                        buu.LayoutParameters = new ViewGroup.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);

                        ApplyBackgroundColor(mi, buu);

                        footerMenuBar.AddView(buu);

                        buu.Tag = mi.Uid;
                    }
                    else
                    {
                        var buu = new ImageButton(MainActivity.Context);

                        buu.Enabled = mi.IsEnabled;
                        mi.IsEnabledChanged.Add(OnMenuStateChanged);

                        buu.SetOnClickListener(new CommandClickListener(buu, mi));

                        buu.SetImageResource(resourceIcon);

                        ApplyBackgroundColor(mi, buu);

                        footerMenuBar.AddView(buu);

                        buu.Tag = mi.Uid;
                    }
                }
            }
        }

        /// <summary>
        /// A BackgroundColor of 0 leaves the platform's default background. Any other value is
        /// split by UIntToArgb, and its four bytes are passed in order to Color.Argb as alpha, red,
        /// green and blue. The view must be a Button or an ImageButton.
        /// </summary>
        private void ApplyBackgroundColor(MMenuCommand command, object view)
        {
            if(command.BackgroundColor > 0)
            {
                var er = AppBase.Utilities.Colors.UIntToArgb(command.BackgroundColor);

                if(view is Button)
                    ((Button)view).SetBackgroundColor(Color.Argb(er[0], er[1], er[2], er[3]));
                else
                    ((ImageButton)view).SetBackgroundColor(Color.Argb(er[0], er[1], er[2], er[3]));
            }
        }

        /// <summary>
        /// Commands with MenuIndex 5000 or higher come first, in ascending order, followed by those
        /// below 5000. For example, indexes 10, 5001, 3, 5000 give 5000, 5001, 3, 10. Commands with
        /// equal indexes keep their list order, because OrderBy is stable.
        /// </summary>
        private System.Collections.Generic.List<MMenuCommand> SortMenus(System.Collections.Generic.List<MMenuCommand> menus)
        {
            var ls = menus.Where(m => m.MenuIndex >= 5000).OrderBy(m => m.MenuIndex).ToList();

            ls.AddRange(menus.Where(m => m.MenuIndex < 5000).OrderBy(m => m.MenuIndex).ToList());

            return ls;
        }

        /// <summary>
        /// Assumes Show has already run, since alertDialog is used without a null check. The
        /// content is disposed and set to null, so this proxy cannot be shown again.
        /// </summary>
        public void Hide(bool invalidated)
        {
            alertDialog.Dismiss();

            alertDialog.Dispose();

            alertDialog = null;

            Content.Dispose();
            Content = null;
        }

        /// <summary>
        /// Runs its command with a null argument whenever the button it was attached to is clicked.
        /// </summary>
        private class CommandClickListener : Java.Lang.Object, Android.Views.View.IOnClickListener
        {
            private View view;
            private MMenuCommand command;

            public CommandClickListener(View view, MMenuCommand command)
            {
                this.view = view;
                this.command = command;
            }

            public void OnClick(View v)
            {
                command.Execute(null);
            }
        }
    }
}
