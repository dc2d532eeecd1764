/*
 * Two progress dialogs implement IProgressDialog, and each owns a CancellationTokenSource created
 * in its constructor. The dialog cancels that source when the user presses its cancel button or
 * cancels the dialog, and disposes it along with the dialog. CustomProgressDialog builds its own
 * layout with a message text, an animated waiting image and an optional cancel footer.
 * CustomProgressDialogPreApi29 derives from the platform ProgressDialog and uses that dialog's
 * built-in negative button and message area.
 */
using System;
using System.Threading;

using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Views;
using Android.Widget;

using Java.Lang;

using EvviRel.AppBase;

using _Microsoft.Android.Resource.Designer;

using Exception = System.Exception;
using Math = System.Math;

namespace EvviRel.PlatformAndroid
{
    public class CustomProgressDialog : Dialog, IDialogInterfaceOnCancelListener, IDialogInterfaceOnClickListener, IProgressDialog
    {
        /// <summary>
        /// Created once in the constructor, whether or not the dialog is cancellable, so the
        /// property is not null while the dialog is alive.
        /// </summary>
        public CancellationTokenSource CancellationTokenSource { get; private set; }
        View                           _contentView;
        TextView _messageView;

        public CustomProgressDialog(Context context, bool cancellable)
            : base(context)
        {
            // When false, the back key and outside touches do not dismiss the dialog, and the
            // cancel footer is hidden below.
            SetCancelable(cancellable);

            var cancelButtonDescription = MApplication.Translate("Verify:Cancel", "Global:Cancel");

            // Android requires window features to be requested before content is set, so this call
            // has to come before SetContentView.
            RequestWindowFeature(WindowFeatures.NoTitle);
            SetContentView(Resource.Layout.waitdialog);

            CancellationTokenSource = new CancellationTokenSource();

            // A transparent window background leaves only the layout's own drawing visible.
            Window.SetBackgroundDrawable(new ColorDrawable(Color.Transparent));
            
            _messageView = FindViewById<TextView>(Resource.Id.messageView);

            var ani   = FindViewById<ImageView>(Resource.Id.waitImage);
            var frame = FindViewById<View>(Resource.Id.dialog_footermenubar);

            var butCancels = FindViewById<Button>(Resource.Id.cancelButton);

            var frames = FindViewById<View>(Resource.Id.dialog_footermenubar);
            // ViewStates.Gone removes the footer from layout so it takes no space, while Visible
            // shows the translated cancel button wired to the token.
            if (cancellable)
            {
                ((TextView)butCancels).Text  = cancelButtonDescription;
                ((View)butCancels).Click    += EButtonCancelTapped;
                frames.Visibility            = ViewStates.Visible;
                this.SetOnCancelListener(this);
            }
            else
            {
                frames.Visibility = ViewStates.Gone;
            }

            // If the decoded drawable is not an AnimatedImageDrawable, the cast yields null, the
            // image view is cleared, and no animation is started.
            var anim = ImageDecoder.DecodeDrawable(ImageDecoder.CreateSource(((Context)MainActivity.Instance).Resources, Resource.Drawable.waiting)) as AnimatedImageDrawable;
            ani.SetImageDrawable(anim);
            if (anim != null)
            {
                anim.Start();
            }

            // Full width with wrap-content height, applied after the content view so the window
            // size is based on the inflated layout.
            Window.SetLayout(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
        }

        /// <summary>
        /// Repeated taps are harmless because a second Cancel on an already canceled source does
        /// nothing.
        /// </summary>
        void EButtonCancelTapped(object sender, EventArgs e)
        {
            if (CancellationTokenSource != null)
            {
                CancellationTokenSource.Cancel();
            }
        }

        /// <summary>
        /// Only keeps the reference; the view is not added to this dialog's layout.
        /// </summary>
        public void SetView(View view)
        {
            _contentView = view;
        }

        /// <summary>
        /// Registered through SetOnCancelListener, so the back key, an outside touch or Cancel()
        /// also cancel the token.
        /// </summary>
        public void OnCancel(IDialogInterface dialog)
        {
            if (CancellationTokenSource != null)
            {
                CancellationTokenSource.Cancel();
            }
        }

        public void OnClick(IDialogInterface dialog, int which)
        {
            if (CancellationTokenSource != null)
            {
                CancellationTokenSource.Cancel();
            }
        }

        /// <summary>
        /// The token source is disposed after the base dialog, so it must not be canceled after
        /// this point.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            if (CancellationTokenSource != null)
            {
                CancellationTokenSource.Dispose();
            }
        }

        /// <summary>
        /// Writes straight to the messageView found in the constructor.
        /// </summary>
        public void SetMessage(string msg)
        {
            _messageView.Text = msg;
        }

        void IProgressDialog.SetTitle(string v)
        {
            SetTitle(v);
        }
    }

    public class CustomProgressDialogPreApi29 : ProgressDialog, IDialogInterfaceOnCancelListener, IDialogInterfaceOnClickListener, IProgressDialog
    {
        public CancellationTokenSource CancellationTokenSource { get; private set; }
        View _contentView;

        public CustomProgressDialogPreApi29(Context context, bool cancellable)
            : base(context, 16973947)
        {
            SetCancelable(cancellable);

            if (cancellable)
            {
                // Passing this as the listener routes a press on the negative button to OnClick,
                // which cancels the token.
                this.SetButton((int)DialogButtonType.Negative, MApplication.Translate("RFID:EpcManage.Cancel", "Global:Cancel"), this);

                this.SetOnCancelListener(this);
            }

            CancellationTokenSource = new CancellationTokenSource();

            Window.SetLayout(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
        }

        /// <summary>
        /// Hands the view to ProgressDialog so it is shown, and also keeps a reference to it.
        /// </summary>
        public override void SetView(View view)
        {
            base.SetView(view);
            _contentView = view;
        }

        public void OnCancel(IDialogInterface dialog)
        {
            if (CancellationTokenSource != null)
            {
                CancellationTokenSource.Cancel();
            }
        }

        public void OnClick(IDialogInterface dialog, int which)
        {
            if (CancellationTokenSource != null)
            {
                CancellationTokenSource.Cancel();
            }
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            if (CancellationTokenSource != null)
            {
                CancellationTokenSource.Dispose();
            }
        }

        void IProgressDialog.SetTitle(string v)
        {
            SetTitle(v);
        }

        /// <summary>
        /// Uses ProgressDialog's built-in message text rather than a custom view.
        /// </summary>
        void IProgressDialog.SetMessage(string v)
        {
            SetMessage(v);
        }
    }
}
